/*
 * Signs in to a cloud service, keeps the resulting tokens in the shared BaseGlobalVariables
 * instance, and computes MD5 hashes of files. TaltalixCloudLoging builds a "userId#timestamp#Y|N"
 * string, has the service encrypt it and logs in with device info. It then stores the refresh,
 * access and encrypted session tokens, derives the authorization token, and decrypts the session
 * token through the same service. GetEncyptedToken serves both directions through its mode, "enc"
 * or "dec". GetAuthorizationToken and TaltalixCloudLoging call each other: the login fills the
 * access token before asking for the authorization token, and a call made with no access token
 * runs the login.
 */
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using DorriVo.Common.Properties;

namespace NORVITRO.ModelLayer
{
    public class TaltalixCloudLoginModel : BaseModel, ITaltalixCloudLoginModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "TaltalixCloudLoginModel" };
        private readonly ITaltalixCloudService _taltalixCloudService;
        private readonly IDialogService _dialogService;

        public TaltalixCloudLoginModel(ITaltalixCloudService taltalixCloudService, IDialogService dialogService)
        {
            _taltalixCloudService = taltalixCloudService;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Returns false only when the cloud feature is disabled. Once it proceeds, it returns true
        /// even when login or decryption fails, logging the failure.
        /// </summary>
        public async Task<bool> TaltalixCloudLoging()
        {
            if (!ServiceUtility.IsTaltalixCloudEnabled())
            {
                return false;
            }

            //For server time stamp
            TimeSpan ts = await _taltalixCloudService.GetUtcDateTime() - new DateTime(1970, 1, 1, 0, 0, 0);
            // Milliseconds since the Unix epoch by the server's clock; a server time one second
            // past the epoch gives 1000.
            var timeStamp = Convert.ToInt64(ts.TotalMilliseconds);

            //Store "Y" if this is domain user. Other than domain user store "N"
            var isDomainUser = GlobalInstance.UserProfile?.isDomainSystem == true ? "Y" : "N";
            // For example, user id 42, timestamp 1000 and a non-domain user give "42#1000#N"; a
            // null profile also gives "N". The encrypted result is stored as returned, so it is
            // null when encryption fails.
            var strForConverstion = $"{GlobalInstance.BpUserId}#{timeStamp}#{isDomainUser}";
            GlobalInstance.EncryptDecryptToken = await GetEncyptedToken(strForConverstion, "enc");

            var taltalixCloudUserInfo = ServiceUtility.DeviceInfo();
            var jiocloudLoginResult = await _taltalixCloudService.TaltalixCloudLogin(taltalixCloudUserInfo, GAConstants.GA_SignUp, GAConstants.GA_SignupEmail);
            if (jiocloudLoginResult.HasError)
            {
                Logger.Instance.LogError(_entityIdentification, $"Jiocloud login failed :{jiocloudLoginResult.Message}", "TaltalixCloudLoging");
                return true;
            }
            else if (jiocloudLoginResult.Data != null)
            {
                // The access token is stored before GetAuthorizationToken is called, because that
                // method reads it; a non-empty token returns its Base64 form instead of starting
                // another login.
                GlobalInstance.TaltalixCloudRefreshToken = jiocloudLoginResult.Data.authToken.refreshToken;
                GlobalInstance.TaltalixCloudAccessToken = jiocloudLoginResult.Data.authToken.accessToken;
                GlobalInstance.EncSessionToken = jiocloudLoginResult.Data.authToken.encSessionToken;
                GlobalInstance.AuthorizationToken = await GetAuthorizationToken();
                string decryptText = await GetEncyptedToken(jiocloudLoginResult.Data.authToken.encSessionToken, "dec");
                if (decryptText == null)
                {
                    Logger.Instance.LogError(_entityIdentification, $"decypted token is null", "TaltalixCloudLoging");
                    return true;
                }
                // The session token is the second '#'-separated field of the decrypted text, e.g.
                // "a#b#c" gives "b".
                GlobalInstance.SessoinToken = decryptText?.Split('#')[1];
            }
            return true;

        }

        /// <summary>
        /// Sends the text and mode ("enc" or "dec") to the service and returns its Data. An error
        /// response or an exception is logged and yields null, which callers must handle.
        /// </summary>
        public async Task<string> GetEncyptedToken(string strForConverstion, string mode)
        {
            try
            {
                ConverationEncyDecryResponseModel model = new ConverationEncyDecryResponseModel
                {
                    mode = mode,
                    text = strForConverstion
                };
                var response = await _taltalixCloudService.EncryptDecryptToken(model, GAConstants.GA_TaltalixCloud, GAConstants.GA_TaltalixCloudSessionToken_Home_EncDcry);
                if (response.HasError)
                {
                    Logger.Instance.Info(_entityIdentification, "Not able to enc/decypte the token");
                    return null;
                }
                return response.Data;

            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_EncryptionTokenErr, GAConstants.GA_EncryptionTokenMessage, ex);
                return null;
            }
        }

        /// <summary>
        /// Hashes the whole file through a stream and returns the MD5 as 32 uppercase hex
        /// characters, since BitConverter.ToString gives "0A-1B-..." before the dashes are removed.
        /// An IOException also shows a file-permission dialog; it and any other exception return an
        /// empty string.
        /// </summary>
        public string CalculateMD5(string filename)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        var hash = md5.ComputeHash(stream);
                        return BitConverter.ToString(hash).Replace("-", "");
                    }
                }
            }
            catch (IOException ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(),"CalculateMD5");
                _dialogService.ShowOkDialog(Resources.FilePermissionIssue, Resources.GeneralErrorMessage, true);
                    return string.Empty;
            }
                catch (Exception ex) 
            {
                    Logger.Instance.Error(_entityIdentification, Resources.GeneralErrorMsg, "FileAccessIssue", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the whole file into memory, skips fromByte bytes and hashes the next toByte bytes,
        /// so (100, 50) hashes bytes 100 to 149. Fewer bytes are hashed if the file ends first.
        /// Output format and failure handling match CalculateMD5.
        /// </summary>
        public string CalculateMD5FromByte(string filename, int fromByte, int toByte)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    byte[] resBytes = (File.ReadAllBytes(filename)).Skip(fromByte).Take(toByte).ToArray();
                    var hash = md5.ComputeHash(resBytes);
                    return BitConverter.ToString(hash).Replace("-", "");
                }
            }
            catch (IOException ex)
            {
                Logger.Instance.Error(_entityIdentification, Resources.GeneralErrorMsg, "FileAccessIssue", ex);
                _dialogService.ShowOkDialog(Resources.FilePermissionIssue, Resources.GeneralErrorMessage, true);
                return string.Empty;
            }
                catch (Exception ex) 
            {
                    Logger.Instance.Error(_entityIdentification, Resources.GeneralErrorMsg, "FileAccessIssue", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the Base64 of the access token's ASCII bytes, e.g. "ab" gives "YWI=". With no
        /// access token it runs TaltalixCloudLoging and returns null, so the token is returned only
        /// by a later call.
        /// </summary>
        public async Task<string> GetAuthorizationToken()
        {
            if (!string.IsNullOrEmpty(GlobalInstance.TaltalixCloudAccessToken))
            {
                return await Task.FromResult(Convert.ToBase64String(Encoding.ASCII.GetBytes(GlobalInstance.TaltalixCloudAccessToken)));
            }
            await TaltalixCloudLoging();
            return null;
        }
    }
}
