/*
 * Logs the commit hash stamped into this assembly as AssemblyMetadata under the key GitHash.
 */
using DorriVo.Common;
using System;
using System.Linq;
using System.Reflection;

namespace NORVITRO.Shared.Utilities
{
    internal static class GitVersion
    {
        private static IEntityIdentification entityIdentification = new EntityIdentification()
        {
            EntityName = "GitVersion"
        };

        public static void PrintCurrentGitHash()
        {
            try
            {
                // The first attribute with that key wins. With none, hash is null and the logged
                // message ends after the colon. Any exception is logged, not rethrown.
                var hash = typeof(GitVersion).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                    .FirstOrDefault(a => a.Key == "GitHash")?.Value;

                Logger.Instance.Info(entityIdentification,
                    $"Current commit: {hash}", true, nameof(PrintCurrentGitHash));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, nameof(PrintCurrentGitHash));
            }
        }
    }
}
