// Stand-in for the Microsoft App Center SDK: starting its services and naming the signed-in user. A
// plain stand-in: it remembers what it is given and reports nothing to any server.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> StartedServices = new List<Type>();

        public static string AppSecret { get; private set; }

        public static string UserId { get; private set; }

        public static IReadOnlyList<Type> Services => StartedServices;

        /// <summary>Starts the given services (such as typeof(Analytics), typeof(Crashes)) for the app secret.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            foreach (Type service in services)
            {
                if (!StartedServices.Contains(service))
                {
                    StartedServices.Add(service);
                }
            }
        }

        /// <summary>The user the events and crash reports that follow belong to.</summary>
        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>The analytics service, started through AppCenter.Start.</summary>
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>The crash reporting service, started through AppCenter.Start.</summary>
    public static class Crashes
    {
    }
}
