/*
 * Runs EnvironmentSwitchModel through each environment of the sign-in menu with a mocked dialog
 * service and service utility. The GetAppConfig mock records Constants.BaseEndPoint at the moment
 * it is called, which shows the endpoint had already switched before the fetch. Choosing the
 * current environment again must not fetch and must show one OK dialog. The finally block resets
 * AppConfigSettings to its default environment.
 */
using System.Threading.Tasks;
using DorriVo.Common;
using DorriVo.Constant;
using Moq;
using NORVITRO.ModelLayer;
using NORVITRO.Services.Interfaces;
using Xunit;

namespace DorriVo.Tests
{
    /// <summary>
    /// The sign-in screen's environment menu over the client's App.config environments.
    /// </summary>
    public class EnvironmentSwitchTests
    {
        [Fact]
        public async Task EachEnvironmentOfTheMenuPointsTheClientAtItsServerBeforeTheConfigIsFetched()
        {
            var dialog = new Mock<IDialogService>();
            var serviceUtility = new Mock<IServiceUtility>();
            string fetchedFrom = null;
            // The callback fires only for the exact arguments (true, true, false); a call with
            // other arguments would leave fetchedFrom null.
            serviceUtility.Setup(s => s.GetAppConfig(true, true, false)).Callback(() => fetchedFrom = Constants.BaseEndPoint);
            var model = new EnvironmentSwitchModel(dialog.Object, serviceUtility.Object);
            try
            {
                // LoginViewModel's menu entries.
                foreach (var env in new[] { Constants.STAGE1, Constants.PRESTAGE, Constants.STAGE2, Constants.REPLICA, Constants.PREPROD, Constants.DR, Constants.Dev, Constants.PRO })
                {
                    // Cleared each time, so a value from the previous environment cannot satisfy
                    // the assert.
                    fetchedFrom = null;
                    await model.SwitchEnvironment(env);

                    Assert.Equal(env, BaseGlobalVariables.Instance.CurrentEnvironment);
                    // In this App.config only PRO points at localhost; every other menu entry uses
                    // 127.0.0.1.
                    Assert.Equal(env == Constants.PRO ? "https://localhost/api/" : "https://127.0.0.1/api/", fetchedFrom);
                    Assert.Equal(env.ToLower(), AppConfigSettings.Env);
                }

                // Choosing the current one again only says so.
                await model.SwitchEnvironment(Constants.PRO);
                // Eight fetches, one per menu entry; the repeated PRO, already current after the
                // loop, added none.
                serviceUtility.Verify(s => s.GetAppConfig(true, true, false), Times.Exactly(8));
                // One OK dialog in total, shown only for the repeat.
                dialog.Verify(d => d.ShowOkDialog(It.IsAny<string>(), It.IsAny<string>(), true, ""), Times.Once());
            }
            finally
            {
                AppConfigSettings.EnvChange(AppConfigSettings.DefaultEnv);
            }
        }
    }
}
