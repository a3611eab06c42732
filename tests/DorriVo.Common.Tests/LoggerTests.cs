/*
 * Points the shared Logger at a fresh temp folder, writes a kept info entry, a debug-only entry,
 * an error and a media entry, flushes them with the exit write, and checks which text lands in
 * which dated file.
 */
using DorriVo.Common;
using DorriVo.Entities.ResponseModels;
using System;
using System.IO;
using Xunit;

namespace DorriVo.Common.Tests
{
    /// <summary>
    /// Uses the same collection name as ServiceWireTests, and xUnit never runs tests of one
    /// collection in parallel.
    /// </summary>
    [Collection("Logger")]
    public class LoggerTests
    {
        private static readonly IEntityIdentification Entity = new EntityIdentification { EntityName = "LoggerTests" };

        [Fact]
        public void WritesBufferedEntriesToTheDatedFilesOnExit()
        {
            // A GUID-named folder keeps runs apart; it is deleted at the end only when every
            // assert has passed.
            var folder = Path.Combine(Path.GetTempPath(), "dorrivo-log-" + Guid.NewGuid().ToString("N"));
            Logger.Instance.Configure(new AppConfig { DorriVoLogFolderName = folder, IsBulkLogEnabled = false });

            Logger.Instance.Info(Entity, "kept in release", true);
            // Without the true flag this entry stays out of the file, as the DoesNotContain below
            // shows.
            Logger.Instance.Info(Entity, "debug only");
            Logger.Instance.Error(Entity, new InvalidOperationException("boom"));
            Logger.Instance.MediaInfo(Entity, "media entry", true);
            Logger.Instance.OnExitWriteLogDataToFile();

            // Log files carry the local date in yyyyMMdd form after a fixed prefix.
            var day = DateTime.Today.ToString("yyyyMMdd");
            var appLog = File.ReadAllText(Path.Combine(folder, "NORVITROLogs", $"NORVITRO_{day}.log"));
            // The expected text includes the calling method name, so renaming this test changes
            // the line it must find.
            Assert.Contains("INFO LoggerTests - \tWritesBufferedEntriesToTheDatedFilesOnExit: kept in release", appLog);
            Assert.DoesNotContain("debug only", appLog);
            Assert.Contains("ERROR LoggerTests", appLog);
            Assert.Contains("System.InvalidOperationException: boom", appLog);
            Assert.Contains("media entry", File.ReadAllText(Path.Combine(folder, "AgoraLogs", $"AgoraClient_{day}.log")));
            Directory.Delete(folder, true);
        }
    }
}
