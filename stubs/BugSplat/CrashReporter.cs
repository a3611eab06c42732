// Stand-in for the BugSplat crash reporter: the client hooks its handlers to the app's unhandled
// exception events. A plain stand-in: each exception it receives goes to exceptionHandled (the client
// logs it) and no report is uploaded; unless ExitOnError is set, the app goes on running.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BugSplat
{
    public enum MinidumpType
    {
        Normal,
        FullMemory
    }

    public static class CrashReporter
    {
        /// <summary>Raised with each exception the reporter receives.</summary>
        public static event Action<Exception> exceptionHandled;

        public static string Database { get; private set; }

        public static string Application { get; private set; }

        public static string Version { get; private set; }

        public static string Email { get; set; }

        public static string User { get; set; }

        /// <summary>No dialog is shown to the user before a report (the stand-in never shows one).</summary>
        public static bool QuietMode { get; set; }

        /// <summary>The process ends after a crash has been reported.</summary>
        public static bool ExitOnError { get; set; } = true;

        public static MinidumpType MinidumpType { get; set; }

        public static void Init(string database, string application, string version)
        {
            Database = database;
            Application = application;
            Version = version;
        }

        public static void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Report(e.ExceptionObject as Exception);
        }

        public static void TaskSchedulerUnobservedTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Report(e.Exception);
            e.SetObserved();
        }

        public static void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Report(e.Exception);
            e.Handled = true;
        }

        public static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        private static void Report(Exception exception)
        {
            if (exception != null)
            {
                exceptionHandled?.Invoke(exception);
            }
            if (ExitOnError)
            {
                Environment.Exit(1);
            }
        }
    }
}
