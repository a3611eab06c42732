/*
 * Writes batches of log entries, delivered through the messenger as LogCollection messages, to
 * dated text files under the common application data folder. Each message is handed to a
 * background task that waits on a semaphore shared through the global instance, so writes from
 * different messages run one at a time. Before a write, an existing file at or above the
 * configured size limit has its contents copied to a numbered sibling file, and the file is then
 * overwritten instead of appended to. Each entry becomes one line, followed by the exception text
 * when there is one.
 */
using DorriVo.Common;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using NORVITRO.Services.Interfaces;

namespace NORVITRO.Services
{
    public class BulkLoggingService : IBulkLoggingService
    {
        private static IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "BulkLoggingService"
        };

        private BaseGlobalVariables _globalInstance => BaseGlobalVariables.Instance;
        private NorvitroLogging _loggingConfig => _globalInstance.AppConfig.NORVITROLoggingConfig;

        public BulkLoggingService()
        {
            // Ties this instance to the default messenger, so WriteBulkLogData runs for every
            // LogCollection sent after construction.
            Messenger.Default.Register<LogCollection>(this, WriteBulkLogData);
        }

        private void WriteBulkLogData(LogCollection logCollection)
        {
            // The task is not awaited, so the sender returns at once and any failure shows up only
            // through the logging inside WriteLogDataToFile.
            Task.Run(() => WriteLogDataToFile(logCollection));
        }

        private async Task WriteLogDataToFile(LogCollection logCollection)
        {
            //for thread
            await _globalInstance.LoggerSeamaphore.WaitAsync();
            try
            {
                // The path is CommonApplicationData, then the configured folder, then LogFolder,
                // then "{LogFileName}_{today in DatePattern}.log", so a new file starts whenever
                // the formatted date changes.
                var fileLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BaseGlobalVariables.Instance.AppConfig.DorriVoLogFolderName, logCollection.LogFolder, $"{logCollection.LogFileName}_{DateTime.Today.ToString(logCollection.DatePattern)}.log");

                // Creates any missing folders and does nothing if they already exist.
                Directory.CreateDirectory(Path.GetDirectoryName(fileLocation));

                // True means the current contents were just copied to a numbered file, so the
                // writer below opens with append false and truncates this file.
                bool isFileCreated = RotateLogFileIfRequired(fileLocation);

                var contentsToWriteOnFile = FormatLogData(logCollection.LogData);

                Logger.Instance.LogInfoMessage(_entityIdentification, $"Started - Writing contents to LogFile: {fileLocation}, on Process: {Process.GetCurrentProcess().Id}", "WriteLogDataToFile");
                using (StreamWriter writer = new StreamWriter(fileLocation, !isFileCreated))
                {
                    writer.WriteLine(contentsToWriteOnFile);
                }
            }
            catch(Exception ex)
            {
                Logger.Instance.LogException(_entityIdentification, ex, "WriteLogDataToFile");
            }
            finally
            {
                Logger.Instance.LogInfoMessage(_entityIdentification, $"Completed - Writing contents on Process: {Process.GetCurrentProcess().Id}.", "WriteLogDataToFile");
                // Release runs only when the count is zero, so this method never adds a slot while
                // one is already free.
                if (_globalInstance.LoggerSeamaphore.CurrentCount == 0)
                {
                    _globalInstance.LoggerSeamaphore.Release();
                }
            }
        }

        /// <summary>
        /// If log file size reaches then create new file.
        /// </summary>
        /// <param name="logFileName"></param>
        private bool RotateLogFileIfRequired(string logFileName)
        {
            if (File.Exists(logFileName))
            {
                FileInfo fileInfo = new FileInfo(logFileName);
                // Integer division truncates, so a 2047-byte file counts as 1 KB.
                long fileSizeInKB = fileInfo.Length / 1024;   //KB conversion
                var maxFileSizeInKB = GetConfigLogFileSizeInKB();

                //Condition to create new log file
                if (fileSizeInKB >= maxFileSizeInKB)
                {
                    //Find the new log file name.
                    var newLogFileName = GetNewLogFileName(logFileName);

                    //Get the old file content
                    string oldLogContents = GetFileContent(logFileName);

                    //Since File is still open by Logger. So use this and create new file.
                    File.WriteAllText(newLogFileName, oldLogContents);
                    return true;
                }
            }
            return false;
        }

        private string GetFileContent(string logFileName)
        {
            string logFileContents = string.Empty;

            Logger.Instance.LogInfoMessage(_entityIdentification, $"Started - Reading log file contents for FileRotation of File: {logFileName}, on Process: {Process.GetCurrentProcess().Id}.", "GetFileContent");

            //To open a file which already open by another process.
            using (FileStream fileStream = new FileStream(logFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(fileStream))
                {
                    logFileContents = reader.ReadToEnd();
                }
            }

            Logger.Instance.LogInfoMessage(_entityIdentification, $"Completed - Reading log file contents for FileRotation of File: {logFileName}, on Process: {Process.GetCurrentProcess().Id}.", "GetFileContent");

            return logFileContents;
        }

        private long GetConfigLogFileSizeInKB()
        {
            long fileSize = 0;
            // Takes the first run of digits in the setting, so "10 MB" yields "10".
            var size = Regex.Match(_loggingConfig.FileSize, @"\d+").Value;
            // Contains is case-sensitive and "KB" is checked first; a setting with neither unit
            // leaves the result at 0, so every existing file meets the limit in
            // RotateLogFileIfRequired.
            if (_loggingConfig.FileSize.Contains("KB"))
            {
                fileSize = Int64.Parse(size);
            }
            else if (_loggingConfig.FileSize.Contains("MB"))
            {
                fileSize = Int64.Parse(size) * 1024;    //Converted from MB to KB
            }
            return fileSize;
        }

        private string GetNewLogFileName(string logFileName)
        {
            //Get Sub directory name path
            var dirPath = Path.GetDirectoryName(logFileName);
            //Eg: Test Message log
            var fileNameWithoutExt = Path.GetFileNameWithoutExtension(logFileName);
            //Get the number of files which already created by day with filename Ex: log.1, log.2, log.3
            var filesCount = Directory.GetFiles(dirPath, $"{fileNameWithoutExt}.log.*");

            // With "app_D.log.1" and "app_D.log.2" already present the count is 2, so the new name
            // is "app_D.log.3".
            return $"{logFileName}.{filesCount.Length + 1}";
        }

        private string FormatLogData(System.Collections.Generic.List<LogModel> logData)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var log in logData)
            {
                // One line per entry: timestamp, level, entity name, a dash and a tab, then the
                // message.
                stringBuilder.Append($"{log.DateTime} {log.LogLevel} {log.EntityName} - \t{log.LogMessage}");
                if (log.LogException != null)
                {
                    stringBuilder.Append(Environment.NewLine);
                    stringBuilder.Append(log.LogException.ToString());
                }
                stringBuilder.Append(Environment.NewLine);
            }
            return stringBuilder.ToString();
        }
    }
}
