/*
 * Checks an address and sends an email invite to an external contact, and passes listing, accept
 * and reject requests straight through to the external contacts service. The invite path runs in a
 * fixed order: blank check, format check on the lower-cased address, connection check, a search by
 * email in ValidateEmail, then the invite request. It stops with an OK dialog at the first check
 * that fails. The other three methods return the service's result directly, and build their own
 * fallback result only when the service call throws, logging the exception. The class keeps no
 * state beyond its two injected services and a shared logging identity.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NORVITRO.ModelLayer
{
    /// <summary>
    /// Model for the External Contacts Page, which fetches the external contacts data.
    /// </summary>
    public class ExternalContactsModel : IExternalContactsModel
    {
        #region Private Member

        /// <summary>
        /// Shared by all instances and passed to every Logger call in this class, so log entries
        /// name this model as their source.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = nameof(ExternalContactsModel)
        };
        private readonly IDialogService _dialogService;
        private readonly IExternalContactsService _externalContacts;

        #endregion Private Member

        #region Constructor

        /// <summary>
        /// External Contact Model constructor for dependency injection
        /// </summary>
        /// <param name="dialogService">This object is used to invoke Error Dialog</param>
        /// <param name="externalContacts">This object is used to call the external contacts service</param>
        public ExternalContactsModel(IDialogService dialogService, IExternalContactsService externalContacts)
        {
            _dialogService = dialogService;
            _externalContacts = externalContacts;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// This method to trigger the Email Invite for the External Contacts.
        /// </summary>
        public async Task<ServiceResult<bool>> InviteViaEmailContact(string email)
        {
            // Data starts as false, so a blank address, a badly formatted one, no connection or a
            // caught exception all return false without an invite being sent.
            var result = new ServiceResult<bool> { Data = false };
            try
            {
                if (CustomValidation.IsEmpty(email))
                {
                    await _dialogService.ShowOkDialog(Resources.LoginEmailEmptyMsg, Resources.ExternalContact, true);
                    return result;
                }

                // The lower-cased but untrimmed address is what gets searched and invited. Trim is
                // applied only inside the format check, so surrounding spaces still reach the
                // service.
                email = email.ToLower();
                //If Email Not Valid
                if (!CustomValidation.IsValidEmailFormat(email.Trim()))
                {
                    await _dialogService.ShowOkDialog(Resources.LoginEmailAdressWrongMsg, Resources.ExternalContact, true);
                    return result;
                }

                //Check Internet
                bool KeepGoing = CheckingInternet.IsConnectedToInternet();
                // With no connection, KeepGoing stays false and both the search and the invite are
                // skipped. The caller gets the default false result.
                if (KeepGoing)
                {

                    // ValidateEmail shows its own dialog and returns false when the address is
                    // already invited or the search reports an error, which skips the invite
                    // below. Any other search outcome, including a null or non-OK response, lets
                    // the invite go ahead.
                    KeepGoing = await ValidateEmail(email,result);
                }
                if (KeepGoing)
                { 
                    // The request carries a list of addresses; here the single address is wrapped
                    // in a one-item list.
                    var inviteByEmailList = new List<InviteByEmail>();
                    inviteByEmailList.Add(new InviteByEmail() { email = email });
                    var inviteByEmail = new InviteByEmailRequest();

                    inviteByEmail.emails = inviteByEmailList;
                    // On this path the service's own result is returned unchanged, so Data then
                    // reflects the service rather than the false default.
                    return await _externalContacts.InviteViaEmail(inviteByEmail,GAConstants.GA_AddContact, GAConstants.GA_Contactsuccess);


                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialogs, the validation or the service calls end here, are
                // logged, and fall through to the false result.
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Contacts, GAConstants.GA_Contactsuccess, ex);
            }
            return result;
        }

        /// <summary>
        /// Returns true when the invite may proceed. Only an OK response is inspected. An invited
        /// flag shows the already-present dialog; otherwise a non-empty errors text is shown after
        /// being lowered and title-cased, e.g. "USER NOT FOUND" appears as "User Not Found". In
        /// both of those cases result.Data is set to false and false is returned.
        /// </summary>
        private async Task<bool> ValidateEmail(string email,ServiceResult<bool> result)
        {
            var searchByEmail = await _externalContacts.GetSearchByEmail(email, GAConstants.GA_AddContact, GAConstants.GA_Contactsuccess);
            if (searchByEmail != null && searchByEmail.Data.StatusCode == System.Net.HttpStatusCode.OK)

            {
                if (searchByEmail.Data != null && (bool)searchByEmail.Data?.invited)
                {
                    await _dialogService.ShowOkDialog(Resources.EmailAlreadyPresent, Resources.ExternalContact, true);
                    result.Data = false;
                    return false;
                }
                if (searchByEmail.Data != null)
                {
                    if (!string.IsNullOrEmpty(searchByEmail.Data?.errors))
                    {
                        await _dialogService.ShowOkDialog(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(searchByEmail.Data?.errors.ToLower()), Resources.ExternalContact, true);
                        result.Data = false;
                        return false;

                    }
                }
                
            }
            return true;
        }

        /// <summary>
        /// External Contacts.
        /// </summary>
        /// <param name="searchText">searchText</param>
        /// <param name="page">page</param>
        public async Task<ServiceResult<ExternalContactsResponse>> ExternalContacts(string searchText = null, int page = 0)
        {
            ExternalContactsResponse externalContacts = null;
            // This fallback is returned only when the service call throws. Its Data is null, so
            // callers must handle a null payload.
            ServiceResult<ExternalContactsResponse> data = new ServiceResult<ExternalContactsResponse> { Data = externalContacts };
            try
            {
                var response = await _externalContacts.ExternalContacts(searchText, page, GAConstants.GA_ContactRequests, GAConstants.GA_ContactRequestsClick);
                return response;
            }

            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_ContactRequests, "Contact Requests Clicked", e);
            }
            // Reached only after an exception, because the try block returns directly on success.
            Logger.Instance.Info(_entityIdentification, "Email search End", false);
            return data;
        }

        /// <summary>
        /// Acceptance for External Contacts.
        /// </summary>
        /// <param name="userId">userId</param>
        public async Task<ServiceResult<bool>> AcceptInvite(string userId)
        {
            // Data starts as true and this result is returned only when the service call throws,
            // so a failed call still reports Data true to the caller.
            ServiceResult<bool> result = new ServiceResult<bool>() { Data = true };

            try
            {
                return await _externalContacts.AcceptInvite(userId, GAConstants.GA_ContactRequests, GAConstants.GA_AcceptContactRequest);

                
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }
            // Reached only after an exception, because the try block returns the service result
            // directly.
            Logger.Instance.Info(_entityIdentification, "ExternalContactsService  AcceptInvite Completed", false);

            return result;
        }

        /// <summary>
        /// Reject For External Contacts.
        /// </summary>
        /// <param name="userId">userId</param>
        public async Task<ServiceResult<bool>> RejectInvite(string userId)
        {
            // Same pattern as AcceptInvite: Data true is returned only when the service call
            // throws; otherwise the service's result is passed back.
            ServiceResult<bool> result = new ServiceResult<bool>();
            result.Data = true;
            try
            {
                return await _externalContacts.RejectInvite(userId,GAConstants.GA_ContactRequests, GAConstants.GA_RejectContactRequest);
            }

            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, ex);
            }

            Logger.Instance.Info(_entityIdentification, "ExternalContactsService  RejectInvite Completed", false);

            return result;
        }

        #endregion Public Methods
    }
}
