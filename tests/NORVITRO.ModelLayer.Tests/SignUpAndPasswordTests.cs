/*
 * Runs the account flows that the sign-up and password screens use against a fresh local test
 * backend for each test. It then checks what each service returned and what the backend recorded.
 * The constructor points the shared static API address at that backend and clears the shared
 * access token. Dispose clears the token again, so the token set by the change-password test never
 * reaches another test. Replies queued with Reply are handed out in request order. A call with
 * nothing queued still reads as success, which the email sign-up and reset-link tests rely on.
 */
using NORVITRO.Services.Tests;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorriVo.Constant;
using DorriVo.Entities;
using Moq;
using Newtonsoft.Json.Linq;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace NORVITRO.ModelLayer.Tests
{
    /// <summary>
    /// Sign-up by email and by phone, forgot password and change password, through the services
    /// the sign-up, verification and password view models call, against the test backend.
    /// </summary>
    public class SignUpAndPasswordTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly RestClient _client = new RestClient();
        /// <summary>
        /// A loose Moq mock: every member returns its type's default, so the services get a utility
        /// that does nothing.
        /// </summary>
        private readonly IServiceUtility _serviceUtility = new Mock<IServiceUtility>().Object;

        public SignUpAndPasswordTests()
        {
            Constants.BaseEndPoint = _server.Url + "api/";
            DorriVoConstant.Accesstoken = null;
        }

        public void Dispose()
        {
            DorriVoConstant.Accesstoken = null;
            _client.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Parses the body of the i-th recorded request, counting from 0 in arrival order; it
        /// throws if that body is not a JSON object.
        /// </summary>
        private JObject Body(int i) => JObject.Parse(_server.Requests.ElementAt(i).Body);

        [Fact]
        public async Task EmailSignUpSendsTheFormAndIsAccepted()
        {
            var form = new SignupModel { emailId = "ann@corp.test", name = "Ann", lname = "Lee", code = "dummy" };

            var result = await new SignUpService(_client, _serviceUtility).EmailSignup(form, "SignUp", "Email");

            Assert.True(result.Data);
            Assert.Equal("/api/sign/signup", _server.Requests.Single().Path);
            // Joining the three fields with spaces into one string checks emailId, name and lname
            // with a single assertion.
            Assert.Equal("ann@corp.test Ann Lee", $"{Body(0)["emailId"]} {Body(0)["name"]} {Body(0)["lname"]}");
        }

        [Fact]
        public async Task RefusedEmailSignUpReadsAsRefusedWithTheServersMessage()
        {
            // A 400 reply whose errors text becomes the result's Message.
            _server.Reply(400, "{\"errors\":\"This email is already registered\"}");

            var result = await new SignUpService(_client, _serviceUtility).EmailSignup(new SignupModel { emailId = "ann@corp.test" }, "SignUp", "Email");

            // SignUpViewModel goes on to verification only when Data is true.
            Assert.False(result.Data);
            Assert.Equal("This email is already registered", result.Message);
        }

        [Fact]
        public async Task PhoneSignUpAsksForACodeWithTheInviteThenSignsUpWithIt()
        {
            // Two replies in order: an empty one for the code request, then one with tokens for
            // the verification, whose jwt the result exposes.
            _server.Reply(200, "{}").Reply(200, "{\"jwt\":\"access-1\",\"refToken\":\"refresh-1\"}");

            // As SignUpViewModel asks for the code and SignUpVerificationViewModel verifies it.
            Assert.True((await new OttService(_client, _serviceUtility).GetOTP("9000000001", "12345678", "SignUp", "Mobile")).Data);
            var result = await new SignUpService(_client, _serviceUtility).MobileSignup(
                new OttSignUpModel { phoneNo = "9000000001", otp = "123456", username = "Ann", lname = "Lee", code = "dummy" }, "SignUp", "VerifyOTP");

            Assert.Equal(new[] { "/api/getotp", "/api/verifyotp" }, _server.Requests.Select(r => r.Path));
            // The invite passed as GetOTP's second argument goes out as the code field.
            Assert.Equal("12345678", (string)Body(0)["code"]);
            Assert.Equal("123456 Ann", $"{Body(1)["otp"]} {Body(1)["username"]}");
            Assert.Equal("access-1", result.Data.jwt);
        }

        [Fact]
        public async Task ForgotPasswordSendsTheResetLinkRequestForTheEmail()
        {
            var result = await new ProfileService(_client, _serviceUtility).SendPasswordResetLinkAsync("ann@corp.test");

            Assert.True(result.Data);
            Assert.Equal("/api/invokeResetPassword", _server.Requests.Single().Path);
            // The reset request sends emailId as an array, so Single also checks that it holds
            // exactly one address.
            Assert.Equal("ann@corp.test", (string)Body(0)["emailId"].Single());
        }

        [Fact]
        public async Task ChangePasswordSendsTheCurrentAndNewPasswordsAndARefusalCarriesTheServersMessage()
        {
            DorriVoConstant.Accesstoken = "access-1";
            // The first change gets 200 and the second gets 400, so one service object is checked
            // for both outcomes.
            _server.Reply(200, "{}").Reply(400, "{\"message\":\"Current password is wrong\"}");
            var service = new ProfileService(_client, _serviceUtility);

            // ChangePasswordViewModel builds the model from its Password and NewPassword fields.
            Assert.True((await service.ChangePassword(new ChangePasswordModel("Old-pass1", "New-pass1!"))).Data);
            var refused = await service.ChangePassword(new ChangePasswordModel("Bad-pass1", "New-pass1!"));

            Assert.Equal("/api/changePassword", _server.Requests.First().Path);
            Assert.Equal("Old-pass1 New-pass1!", $"{Body(0)["oldPassword"]} {Body(0)["newPassword"]}");
            // A refused change reads as an error carrying the reply's message field, where the
            // refused sign-up above reads its errors field.
            Assert.True(refused.HasError);
            Assert.Equal("Current password is wrong", refused.Message);
        }
    }
}
