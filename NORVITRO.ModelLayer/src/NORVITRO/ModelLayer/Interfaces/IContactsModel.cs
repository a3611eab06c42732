/*
 * Declares the contacts model: paged loading of people and phone contacts, counts, in-progress
 * flags, whether more people exist, and events raised when the contacts or directory lists update.
 * Both events use the parameterless LoadContactsCompleted delegate declared at the end. Recent
 * call history is fetched by string offset and limit, then converted into an observable list.
 */
namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities.DTOs;
    using DorriVo.Entities.ResponseModels;
    using DorriVo.Entities.Ui.Contacts;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    /// <summary>
    /// ContactsModel Instance
    /// </summary>
    public interface IContactsModel
    {
        event LoadContactsCompleted ContactsListUpdateEvent;
        event LoadContactsCompleted DirectoryListUpdateEvent;
        int AllPeopleCount
        {
            get;
        }
        int AllPhoneContactsCount
        {
            get;
        }
        bool IsPeoplesLoadInprogress
        {
            get;
        }
        bool IsPhoneContactsLoadInprogress
        {
            get;
        }
        bool IsMorePeopleAvailable
        {
            get;
        }

        /// <summary>
        /// Every parameter is optional: searchString is null, nextSet is false, currentPage is 0
        /// and isPhoneContacts is false.
        /// </summary>
        Task<ObservableCollection<UserNodeDto>> LoadActiveUsersList(string searchString = null, bool nextSet = false, int currentPage = 0, bool isPhoneContacts = false);

        /// <summary>
        /// Matches the BackgroundWorker DoWork handler signature (object, DoWorkEventArgs), so it
        /// can be attached to that event.
        /// </summary>
        void OnContactsOnline_DoWork(object sender, DoWorkEventArgs e);

        void LoadContactsInBackground();

        /// <summary>
        /// Load People From Node API in background
        /// </summary>
        void LoadDirectoryInBackground();

        void ResetValues();

        /// <summary>
        /// GetRecentCallHistoryAsync
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        Task<RecentCallHistoryDataModel> GetRecentCallHistoryAsync(string offset, string limit);

        /// <summary>
        /// UpdateRecentCallDetailsModel
        /// </summary>
        /// <param name="recentCallHistoryDataModel"></param>
        /// <returns></returns>
        ObservableCollection<RecentCallDetailsModel> UpdateRecentCallDetailsModel(
                        RecentCallHistoryDataModel recentCallHistoryDataModel);

        /// <summary>
        /// page defaults to 0. Returns a List, not the ObservableCollection returned by
        /// LoadActiveUsersList.
        /// </summary>
        Task<List<UserNodeDto>> GetMorePeopleFromNodeAPI(int page = 0);
    }

    /// <summary>
    /// Takes no arguments and returns void, so subscribers receive no data and must read the
    /// model's count and flag properties.
    /// </summary>
    public delegate void LoadContactsCompleted();
}
