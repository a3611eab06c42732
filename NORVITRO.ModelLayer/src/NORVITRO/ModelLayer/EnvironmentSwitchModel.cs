/*
 * Switches the app to another environment. If env already equals the current environment (an
 * exact, case-sensitive string match), it shows an "already on" dialog and stops. Otherwise it
 * changes the environment setting and then forces a reload of the app configuration. Any exception
 * is logged and not rethrown, so callers see no difference between a failed switch and a
 * successful one.
 */
using DorriVo.Common;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using System;
using System.Threading.Tasks;

namespace NORVITRO.ModelLayer
{
    public class EnvironmentSwitchModel : BaseModel, IEnvironmentSwitchModel
    {
        private static readonly IEntityIdentification entityIdentification = new EntityIdentification { EntityName = "EnvironmentSwitchModel" };
        private readonly IDialogService _dialogService;
        private readonly IServiceUtility _serviceUtility;

        public EnvironmentSwitchModel(IDialogService dialogService, IServiceUtility serviceUtility)
        {
            _dialogService = dialogService;
            _serviceUtility = serviceUtility;
        }

        public async Task SwitchEnvironment(string env)
        {
            try
            {
                if (GlobalInstance.CurrentEnvironment == env)
                {
                    await _dialogService.ShowOkDialog(
                        DorriVo.Common.Properties.Resources.strYouAreAlreadyOn + env,
                        DorriVo.Common.Properties.Resources.DorriVoTitle,
                        true);
                    return;
                }
                // EnvChange runs first so that the forced GetAppConfig reload comes after the
                // environment has changed.
                AppConfigSettings.EnvChange(env);
                await _serviceUtility.GetAppConfig(true, true, false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, "SwitchEnvironment");
            }
        }
    }
}
