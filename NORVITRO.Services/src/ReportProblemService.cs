/*
 * Collects local diagnostic files into a timestamped folder, zips it, uploads the zip as a
 * multipart form, and then posts the problem report as JSON. SendReport drives the flow: when the
 * model asks for a file, UploadLogsAndUpdateFileIdAsync calls UploadZipFile, which calls
 * GetLogsFile to build the archive, and the returned id is written into the same model before it
 * is serialized. GetLogsFile copies app, media, SutraLogs, audio-dump, dxdiag, event-log and
 * install files, zips the folder and clears the working copies. Uploads are serialized through the
 * shared logger semaphore on BaseGlobalVariables, which also supplies the user, device and call
 * ids sent with the zip.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Common.Properties;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using RestSharp;
using IRestClient = NORVITRO.Services.Interfaces.IRestClient;
using Constants = DorriVo.Constant.Constants;

namespace NORVITRO.Services
{
    public class ReportProblemService : IReportProblemService
    {
        /// <summary>
        /// Static identity shared by every instance and used to tag all log entries written here.
        /// </summary>
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(ReportProblemService) };
        /// <summary>
        /// Client used only for the final JSON post in SendReport; the zip upload builds its own
        /// RestSharp client.
        /// </summary>
        protected readonly IRestClient client;

        /// <summary>
        /// ReportProblemService
        /// </summary>
        /// <param name="restClient"> Service Client</param>
        public ReportProblemService(IRestClient restClient)
        {
            client = restClient;
        }

        /// <summary>
        /// Send Report
        /// </summary>
        /// <param name="problemDateTime"></param>
        /// <param name="reportProblem">Problem content</param>
        /// <param name="eventCategory">event category for GA</param>
        /// <param name="eventAction">event action for GA</param>
        /// <param name="includeVidyoLog">Is to include Vidyo Log</param>
        /// <returns>Returns response from api</returns>
        public async Task<ServiceResult<bool>> SendReport(ReportProblemModel reportProblem, DateTime problemDateTime, string eventCategory = null, string eventAction = null, bool includeVidyoLog = true)
        {
            // Starts as success and is switched to false only by a failed post; exceptions are
            // turned into an error result by LogGenericException.
            ServiceResult<bool> result = new ServiceResult<bool>() { Data = true };
            HttpResponseMessage response = null;
            Logger.Instance.Info(_entityIdentification, "Log Reporting Start", isLogInRelease: true, methodName: nameof(SendReport));

            string uri = string.Empty;
            try
            {
                // The return value is ignored because the method updates reportProblem in place;
                // this must run before serialization so fileId and IsIncludeFile are part of the
                // JSON.
                await UploadLogsAndUpdateFileIdAsync(problemDateTime, includeVidyoLog, reportProblem);
                // Null properties are left out of the payload, so an unset fileId is omitted
                // rather than sent as null.
                JObject jObject = JObject.FromObject(reportProblem, new JsonSerializer()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                uri = Constants.BaseEndPoint + DorriVo.Constant.Constants.LogUpload;
                var content = new StringContent(jObject.ToString(), Encoding.UTF8, "application/json");
                response = await client.PostAsync(uri, content, jObject.ToString(), eventCategory, eventAction);
                // Only a 200 counts as success: a 201 or 204 passes IsSuccessStatusCode but still
                // fails the OK check and is reported as an error.
                if (response == null || !response.IsSuccessStatusCode || response.StatusCode != HttpStatusCode.OK)
                {
                    result.Data = false;
                    result.HasError = true;
                    // With no response at all, an empty string is handed to GetErrorMessage
                    // instead of a body.
                    string jsonData = response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty;
                    result.Message = CommonUtility.GetErrorMessage(jsonData);
                }
            }
            catch (Exception ex)
            {
                LogGenericException(result, ex, eventCategory, eventAction, uri);
            }
            Logger.Instance.Info(_entityIdentification, "Log Reporting End", isLogInRelease: true, methodName: nameof(SendReport));
            return result;
        }

        /// <summary>
        /// UploadZipFile
        /// </summary>
        /// <param name="problemDateTime"></param>
        /// <param name="includeVidyoLog"></param>
        /// <returns></returns>
        private async Task<ServiceResult<ReportLogResponseModel>> UploadZipFile(DateTime problemDateTime, bool includeVidyoLog = true)
        {
            // Taken before any work so that only one log collection and upload runs at a time; the
            // early return below still goes through the finally block that releases it.
            await BaseGlobalVariables.Instance.LoggerSeamaphore.WaitAsync();
            ReportLogResponseModel result = new ReportLogResponseModel();
            // Data starts as an empty model, so any path that does not parse a server reply leaves
            // id null, which the caller reads as "no file attached".
            ServiceResult<ReportLogResponseModel> response = new ServiceResult<ReportLogResponseModel>() { Data = result };
            Logger.Instance.Info(_entityIdentification, "uploading Zip Start", isLogInRelease: true, methodName: nameof(UploadZipFile));

            string uri = string.Empty;
            try
            {
                string logFileName = string.Empty;
                string logFilPath = string.Empty;

                GetLogsFile(problemDateTime, out logFileName, out logFilPath, includeVidyoLog);

                // GetLogsFile returns an empty path when neither the media nor the app log source
                // folder exists, or when it threw, and then nothing is uploaded.
                if (string.IsNullOrEmpty(logFilPath))
                {
                    return response;
                }

                if (File.Exists(logFilPath))
                {
                    uri = "https://" + AppConfigSettings.HostName + "/upload/stream";
                    var logClient = new RestSharp.RestClient(uri) { Timeout = -1 };
                    var request = new RestRequest(Method.POST);

                    // Authorization is added only when a token exists and ServiceUtility reports
                    // it valid; otherwise the upload is still sent, just without the header.
                    if (!string.IsNullOrEmpty(DorriVoConstant.Accesstoken))
                    {
                        bool isTokenValid = await ServiceUtility.ValidateRefreshTokenAsync(nameof(ReportProblemService) + "=>" + nameof(UploadZipFile));
                        if (isTokenValid)
                            request.AddHeader("Authorization", DorriVoConstant.Accesstoken);
                    }

                    request.AddFile("myfile", logFilPath);
                    // Without a loaded profile the guest id is sent for both the user and the
                    // uploader fields.
                    request.AddParameter("userId", BaseGlobalVariables.Instance?.UserProfile?._id ?? DorriVoConstant.GuestUserId);
                    request.AddParameter("uploadedby", BaseGlobalVariables.Instance?.UserProfile?._id ?? DorriVoConstant.GuestUserId);
                    request = AddParametersToUploadZipFileRequest(request);

                    logClient.UserAgent = "DorriVoWindows";
                    var restResponse = await logClient.ExecutePostTaskAsync(request);
                    response = ParseUploadZipFileResponse(restResponse, response);
                    // The zip is removed after the request whatever the response, so a failed
                    // upload is not retried from the same file.
                    if (File.Exists(logFilPath))
                    {
                        File.Delete(logFilPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogGenericException(response, ex, DorriVo.Constant.GAConstants.GA_ReportProblem, nameof(UploadZipFile), uri);
            }
            finally
            {
                // Releases only when the count is zero, so a release is skipped whenever the count
                // is already above zero.
                if (BaseGlobalVariables.Instance.LoggerSeamaphore.CurrentCount == 0)
                    BaseGlobalVariables.Instance.LoggerSeamaphore.Release();
            }
            Logger.Instance.Info(_entityIdentification, "Uploading Zip End", isLogInRelease: true, methodName: nameof(UploadZipFile));
            return response;
        }

        /// <summary>
        /// GetLogsFile
        /// </summary>
        /// <param name="problemDateTime"></param>
        /// <param name="logFileName"></param>
        /// <param name="logFilePath"></param>
        /// <param name="includeVidyoLog"></param>
        private void GetLogsFile(DateTime problemDateTime, out string logFileName, out string logFilePath, bool includeVidyoLog = true)
        {
            string reportFileName = string.Empty;
            string reportFilePath = string.Empty;

            string mediaSourceDirectory = string.Empty;
            try
            {
                Logger.Instance.Info(_entityIdentification, $"GetLogsFile - {problemDateTime}", isLogInRelease: true, methodName: nameof(GetLogsFile));
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                mediaSourceDirectory = appDataPath + @"\NORVITRO\AgoraLogs\";
                string logSourcePath = appDataPath + @"\NORVITRO\NORVITROLogs\";
                string dxDiagDirectory = appDataPath + @"\NORVITRO\dxdiag.txt";
                string windowsLogDirectory = appDataPath + @"\NORVITRO\eventLogs.txt";
                string installLogPath = appDataPath + @"\NORVITRO\Install.log";
                string sutraLoggerDirectory = appDataPath + @"\NORVITRO\SutraLogs\";
                // Unlike the other sources, this audio-dump folder is cleared after zipping, not
                // just copied.
                string dumpSourceFoder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\NORVITRO\\AudioDump";

                // The timestamp is appended directly with no separator, giving a folder named
                // ReportLog followed by yyyy-MM-dd-HH-mm-ss-fff, one per problem time down to the
                // millisecond.
                string reportDirectoryPath = appDataPath + @"\NORVITRO\ReportLog" + problemDateTime.ToString("yyyy-MM-dd-HH-mm-ss-fff");
                DirectoryInfo reportDirectory = new DirectoryInfo(reportDirectoryPath);

                // copy logs
                reportFileName = (BaseGlobalVariables.Instance?.UserProfile?.FullName ?? string.Empty) + reportDirectory.Name;
                reportFileName = reportFileName.Replace(@" ", @"_");
                reportDirectory.Create();
                CopyDirectory(logSourcePath, reportDirectoryPath + "\\NORVITROLogs\\");
                CopyMediaLogs(includeVidyoLog, reportDirectoryPath, mediaSourceDirectory);
                RetryCopyFiles(reportDirectory, dxDiagDirectory, @"\dxdiag.txt");
                CopyAudioDumpFiles(dumpSourceFoder, reportDirectoryPath + "\\AudioDump\\");
                CopyDirectory(sutraLoggerDirectory, reportDirectoryPath + "\\SutaLogs\\");
                // Must run before the copy on the next line, since it writes the file that is then
                // copied into the report folder.
                GenerateEventLogs(windowsLogDirectory);
                RetryCopyFiles(reportDirectory, windowsLogDirectory, @"\eventLogs.txt");
                RetryCopyFiles(reportDirectory, installLogPath, @"\Install.log");

                // Zipping happens after every copy so the archive holds the complete folder; the
                // folder's contents are cleared right after.
                FolderZip(reportDirectory);
                // The zip path is reported only when a media or app log source folder exists, even
                // though the zip itself is created regardless.
                reportFilePath = (Directory.Exists(mediaSourceDirectory) || Directory.Exists(logSourcePath)) ? reportDirectory.FullName + ".zip" : string.Empty;
                DeleteDirectoryFiles(reportDirectory.FullName);
                DeleteDirectoryFiles(dumpSourceFoder);

                Logger.Instance.Info(_entityIdentification, "GetLogsFile End", isLogInRelease: true, methodName: nameof(GetLogsFile));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GetLogsFile));
            }
            logFileName = reportFileName;
            logFilePath = reportFilePath;
        }

        /// <summary>
        /// GenerateEventLogs
        /// </summary>
        /// <param name="destFile"></param>
        private void GenerateEventLogs(string destFile)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Reads the local machine's Application event log.
                EventLog appLog = new EventLog("Application", ".");
                // Keeps only .NET Runtime and Application Error entries from the last seven days
                // that mention DorriVo.
                List<EventLogEntry> eventList = appLog.Entries.Cast<EventLogEntry>().Where(
                                                                entry => (entry.Source == ".NET Runtime" || entry.Source == "Application Error") && entry.TimeGenerated >= DateTime.Now.AddDays(-7)
                                                                && entry.Message.Contains("DorriVo")).ToList();
                foreach (EventLogEntry eventEntry in eventList)
                {
                    stringBuilder.AppendLine("Message:" + eventEntry.Message);
                    stringBuilder.AppendLine("TimeGenerated:" + eventEntry.TimeGenerated);
                }
                appLog.Close();
                // When no entry matches, no file is written at destFile.
                if (stringBuilder.Length > 0)
                {
                    Logger.Instance.Info(_entityIdentification, $"GenerateEventLogs - Destination: {destFile}", isLogInRelease: true, methodName: nameof(GenerateEventLogs));
                    File.WriteAllText(destFile, stringBuilder.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(GenerateEventLogs));
            }
        }

        /// <summary>
        /// CopyDirectory
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        private void CopyDirectory(string source, string destination, string rollUpAppender = "log.")
        {
            // Failures are logged and swallowed, so a missing or locked folder never stops the
            // rest of the collection.
            try
            {
                DirectoryInfo directory = new DirectoryInfo(source);
                if (directory.Exists)
                {
                    Logger.Instance.Info(_entityIdentification, $"CopyDirectory - Source: {source}, Destination: {destination}", isLogInRelease: true, methodName: nameof(CopyDirectory));
                    var dirFiles = directory.GetFiles();
                    foreach (FileInfo fileInfo in dirFiles)
                    {
                        if (IsFileDeleteRequired(fileInfo))
                        {
                            // Each copy gets up to three retries, waiting 2, 4 and 8 seconds (2
                            // raised to the attempt number) before them.
                            var fallbackPolicy = Polly.Policy.Handle<Exception>().WaitAndRetry(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
                            fallbackPolicy.Execute(() =>
                            {
                                // The destination path is formed by swapping the source folder
                                // prefix for the destination folder in the file's full path.
                                FileCopy(fileInfo.FullName, fileInfo.FullName.Replace(source, destination), destination);
                            });
                        }
                    }
                    // Second pass removes, from the source, only recent non-empty files whose
                    // names contain rollUpAppender; with the default "log.", a rolled file such as
                    // "app.log.1" is deleted while the active "app.log" is kept.
                    foreach (FileInfo fileInfo in directory.GetFiles())
                    {
                        if (IsFileDeleteRequired(fileInfo) && fileInfo.Name.Contains(rollUpAppender))
                        {
                            DeleteFile(fileInfo.FullName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(CopyDirectory));
            }
        }

        /// <summary>
        /// Is file non-empty and created or modified within the last 12 hours
        /// </summary>
        /// <param name="fileInfo"></param>
        private bool IsFileDeleteRequired(FileInfo fileInfo)
        {
            // Empty files are never selected; otherwise a file qualifies if either its creation or
            // last-write time falls within the last 12 hours.
            if (fileInfo.Length > 0)
            {
                return fileInfo.CreationTime > DateTime.Now.AddHours(-12) || fileInfo.LastWriteTime > DateTime.Now.AddHours(-12);
            }
            return false;
        }

        /// <summary>
        /// FileCopy
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="destinationFilePath"></param>
        /// <param name="targetDir"></param>
        private void FileCopy(string sourceFilePath, string destinationFilePath, string targetDir)
        {
            try
            {
                if (!File.Exists(sourceFilePath))
                {
                    return;
                }

                // Creates the target folder on demand, since callers pass destinations that may
                // not exist yet.
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }
                Logger.Instance.Info(_entityIdentification, $"FileCopy SourcePath: {sourceFilePath}, DestinationPath: {destinationFilePath}", isLogInRelease: true, methodName: nameof(FileCopy));
                // FileShare.ReadWrite allows reading log files that another process still has open
                // for writing.
                using (FileStream stream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // FileMode.Create overwrites an existing destination file of the same name.
                    using (FileStream destinationStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write))
                    {
                        // Copies the raw bytes so binary files are kept intact.
                        stream.CopyTo(destinationStream);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(FileCopy));
            }
        }

        /// <summary>
        /// FolderZip
        /// </summary>
        /// <param name="reportDirectory"></param>
        private void FolderZip(DirectoryInfo reportDirectory)
        {
            string zipPath = reportDirectory.FullName + ".zip";
            try
            {
                if (Directory.Exists(reportDirectory.FullName))
                {
                    Logger.Instance.Info(_entityIdentification, $"FolderZip - {zipPath}", isLogInRelease: true, methodName: nameof(FolderZip));
                    // Any earlier zip at this path is removed first, because CreateZipFile does
                    // nothing when the file already exists.
                    DeleteFile(zipPath);
                    CreateZipFile(reportDirectory.FullName, zipPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(FolderZip));
            }
        }

        private async Task<ReportProblemModel> UploadLogsAndUpdateFileIdAsync(DateTime problemDateTime, bool includeVidyoLog, ReportProblemModel reportProblem)
        {
            // Without IsIncludeFile the model passes through unchanged and no logs are collected.
            if (reportProblem.IsIncludeFile)
            {
                var fileResponse = await this.UploadZipFile(problemDateTime, includeVidyoLog);
                reportProblem.fileId = fileResponse.Data.id;
                // IsIncludeFile is cleared when the upload produced no id, so the report never
                // claims an attachment that was not stored.
                reportProblem.IsIncludeFile = fileResponse.Data.id != null;
            }

            return reportProblem;
        }

        private RestRequest AddParametersToUploadZipFileRequest(RestRequest request)
        {
            // Each id is added as a form field only when it is non-empty, so the server sees
            // absent fields rather than blank ones.
            if (!string.IsNullOrEmpty(BaseGlobalVariables.Instance?.DorrivoId))
            {
                request.AddParameter("dorrivoId", BaseGlobalVariables.Instance.DorrivoId);
            }

            if (!string.IsNullOrEmpty(BaseGlobalVariables.Instance?.HistoryId))
            {
                request.AddParameter("callhistoryid", BaseGlobalVariables.Instance.HistoryId);
            }

            if (!string.IsNullOrEmpty(BaseGlobalVariables.Instance?.DeviceUUid))
            {
                request.AddParameter("deviceid", BaseGlobalVariables.Instance.DeviceUUid);
            }

            return request;
        }

        private ServiceResult<ReportLogResponseModel> ParseUploadZipFileResponse(IRestResponse response, ServiceResult<ReportLogResponseModel> result)
        {
            // Only a 200 reply is deserialized into the result; any other status or a null
            // response sets the generic error and leaves the empty model in place.
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string responseContent = response.Content;
                result.Data = JsonConvert.DeserializeObject<ReportLogResponseModel>(responseContent);
            }
            else
            {
                result.HasError = true;
                result.Message = Resources.GeneralErrorMsg;
            }

            return result;
        }

        private void CopyMediaLogs(bool includeVidyoLog, string reportDirectoryPath, string mediaSourceDirectory)
        {
            // When media logs are excluded, no AgoraLogs folder is created in the report.
            if (includeVidyoLog)
            {
                Logger.Instance.Info(_entityIdentification, $"CopyMediaLogs - Source: {mediaSourceDirectory}, Destination: {reportDirectoryPath}", isLogInRelease: true, methodName: nameof(CopyMediaLogs));
                // Read from the per-user local application data folder, unlike the other sources,
                // which sit under common application data.
                string agoraMeetingLogDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Agora\\DorriVo";
                // Created up front so the AgoraLogs folder exists in the report even when neither
                // source folder has files to copy.
                Directory.CreateDirectory(reportDirectoryPath + @"\AgoraLogs");
                CopyDirectory(mediaSourceDirectory, reportDirectoryPath + "\\AgoraLogs\\");
                CopyDirectory(agoraMeetingLogDirectory, reportDirectoryPath + "\\AgoraLogs\\");
            }
        }

        /// <summary>
        /// Copies one named file into the report folder when it exists, with the same three retries
        /// and 2, 4, 8 second waits used by CopyDirectory.
        /// </summary>
        private void RetryCopyFiles(DirectoryInfo reportDirectory, string address, string fileName)
        {
            if (File.Exists(address))
            {
                Logger.Instance.Info(_entityIdentification, $"RetryCopyFiles - Source: {address}, Destination: {reportDirectory.FullName}", isLogInRelease: true, methodName: nameof(RetryCopyFiles));
                var fallbackPolicy = Polly.Policy.Handle<Exception>().WaitAndRetry(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
                fallbackPolicy.Execute(() =>
                {
                    FileCopy(address, reportDirectory.FullName + fileName, reportDirectory.FullName);
                });
            }
        }

        private void CopyAudioDumpFiles(string dumpSourceFoder, string reportDirectoryPath)
        {
            if (Directory.Exists(dumpSourceFoder))
            {
                Logger.Instance.Info(_entityIdentification, $"CopyAudioDumpFiles - Source: {dumpSourceFoder}, Destination: {reportDirectoryPath}", isLogInRelease: true, methodName: nameof(CopyAudioDumpFiles));
                CopyDirectory(dumpSourceFoder, reportDirectoryPath + "\\AudioDump\\");
            }
        }

        /// <summary>
        /// Only acts when the folder exists; the actual clearing is done by
        /// ServiceUtility.DeleteAllFiles with the "*.*" pattern.
        /// </summary>
        private void DeleteDirectoryFiles(string fullName)
        {
            if (System.IO.Directory.Exists(fullName))
            {
                ServiceUtility.DeleteAllFiles(new DirectoryInfo(fullName), "*.*");
            }
        }

        /// <summary>
        /// Never throws: access-denied errors are logged as warnings, all others as errors.
        /// </summary>
        private void DeleteFile(string fileName)
        {
            try
            {
                Logger.Instance.Info(_entityIdentification, $"DeleteFile - {fileName}", methodName: nameof(DeleteFile));
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Instance.LogWarningMessage(_entityIdentification, ex.Message, nameof(DeleteFile));
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex, nameof(DeleteFile));
            }
        }

        private void CreateZipFile(string fullName, string zipPath)
        {
            Logger.Instance.Info(_entityIdentification, $"CreateZipFile - Source:{fullName}, Destination{zipPath}", methodName: nameof(CreateZipFile));
            if (!File.Exists(zipPath))
            {
                // includeBaseDirectory is true, so entries inside the archive sit under the report
                // folder's own name.
                ZipFile.CreateFromDirectory(fullName, zipPath, CompressionLevel.Optimal, true);
            }
        }

        /// <summary>
        /// Takes the result as dynamic so it can mark any ServiceResult type; HasError and Message
        /// are resolved at run time.
        /// </summary>
        private void LogGenericException(dynamic result, Exception ex, string eventCategory = null, string eventAction = null, string uri = null)
        {
            result.HasError = true;
            result.Message = Resources.GeneralErrorMsg;
            Logger.Instance.Error(_entityIdentification, eventCategory, eventAction, ex, uri, nameof(LogGenericException));
        }
    }
}
