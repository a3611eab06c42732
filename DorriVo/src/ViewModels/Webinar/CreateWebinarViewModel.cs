/*
 * Drives the form that creates or edits a webinar, on top of the meeting scheduling base class.
 * Loading the view fetches event categories, tags and expected attendee counts, caching each list
 * on GlobalInstance so later instances reuse it. Picking a category clears the chosen tags and
 * gates tag entry. Typed search text filters that category's tags into SearchTagsList, and picking
 * a suggestion moves it into SelectedTags up to a configured maximum; leftover text can be kept as
 * an invalid tag. HandleValidation enables scheduling only with a nonzero category and at least
 * one tag. The overrides fill a ScheduleWebinarModel from the form, turn create or edit responses
 * into mail content, and copy a loaded webinar back into the form for editing.
 */
namespace NORVITRO.ViewModels.Webinar
{
  #region

  using GalaSoft.MvvmLight.Command;
  using GalaSoft.MvvmLight.Ioc;
  using GalaSoft.MvvmLight.Messaging;
  using DorriVo.Common;
  using DorriVo.Common.Properties;
  using DorriVo.Constant;
  using DorriVo.Entities;
  using DorriVo.Entities.Meetings;
  using DorriVo.Entities.Messages;
  using DorriVo.Entities.Ui.Meetings;
  using NORVITRO.ModelLayer;
  using NORVITRO.ModelLayer.Interfaces;
  using NORVITRO.Services.Interfaces;
  using NORVITRO.ViewModels.Meeting;
  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Input;
  using Webinar = DorriVo.Entities.Webinar;
  using Ticker = DorriVo.Entities.Ticker;
  using Options = DorriVo.Entities.Options;
  using Registration = DorriVo.Entities.Registration;
  using WebinarPortal = DorriVo.Entities.WebinarPortal;

  #endregion

  /// <summary>
  /// CreateWebinarViewModel class provides view model for Create Webinar Screen
  /// </summary>
  /// <seealso cref="NORVITRO.ViewModels.Meeting.CreateMeetingViewModel" />
  public class CreateWebinarViewModel : CreateMeetingViewModel
  {
    /// <summary>
    /// Upper limit on selected tags, read once per instance from the app config. It falls back to 5
    /// when the lookup yields null, as when AppConfig is null. Every tag-count check in this class
    /// compares against it.
    /// </summary>
    private readonly int _maxTags = BaseGlobalVariables.Instance.AppConfig?.MaxTags ?? 5;

    #region Fields

    /// <summary>
    /// One static logging identity shared by all instances and passed to Logger.Instance.Error in
    /// each catch block.
    /// </summary>
    private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(CreateWebinarViewModel) };

    /// <summary>
    /// Holds the inverse of the server's options.allowGuests: loading stores !allowGuests, and
    /// BindFormDataToObject writes !IsAuthenticationAttendees back.
    /// </summary>
    private bool _isAuthenticationAttendees;

    /// <summary>
    /// One of three publish-type flags, with _IsPrivate and _isPublic. Loading clears all three and
    /// sets at most one. Saving checks Private first, then Limited, then Public.
    /// </summary>
    private bool _isLimited;

    /// <summary>
    /// New webinars default to private. When editing, only the Is* flag matching the server
    /// publishType is set; the others are cleared.
    /// </summary>
    private bool _IsPrivate = true;

    private bool _isPublic;

    /// <summary>
    /// True only while ClearTagSearchText runs. SearchTagsMethod returns early when it is set, so
    /// clearing the text neither rebuilds SearchTagsList nor changes IsTagPanelOpen.
    /// </summary>
    private bool _isClearing = false;

    /// <summary>
    /// The event tagslist
    /// </summary>
    private List<EventTag> _eventTagslist;

    /// <summary>
    /// Registration state is filled only from a loaded webinar and from resets, with no bindable
    /// property here. It is always sent as webinar.registration.
    /// </summary>
    private bool _isRegistrationRequired;

    /// <summary>
    /// A full reset sets this to true. Loading a webinar whose autoApprove is null sets it to
    /// false.
    /// </summary>
    private bool _isAutomaticApproval;

    /// <summary>
    /// Sent as registration.closeBeforeDays. It is 0 when the loaded webinar has no value.
    /// </summary>
    private int _selectedRegistrationDays;

    /// <summary>
    /// The Q and A option
    /// </summary>
    private bool _qAndAOption;

    /// <summary>
    /// The is comments
    /// </summary>
    private bool _isComments;

    /// <summary>
    /// The is ticker text
    /// </summary>
    private bool _isTickerText;

    /// <summary>
    /// The ticker text
    /// </summary>
    private string _tickerText;

    /// <summary>
    /// The is thanks message
    /// </summary>
    private bool _isThanksMessage;

    /// <summary>
    /// The thanks message text
    /// </summary>
    private string _thanksMessageText = string.Empty;

    /// <summary>
    /// Carried unchanged from a loaded webinar into webinar.logoUrl when saving.
    /// </summary>
    private string _logoUrl;

    /// <summary>
    /// The event category list
    /// </summary>
    private List<EventType> _eventCategoryList;

    /// <summary>
    /// The selected category
    /// </summary>
    private EventType _selectedCategory;

    /// <summary>
    /// The search tags list
    /// </summary>
    private List<Searchtags> _searchTagsList;

    /// <summary>
    /// The selected search tag
    /// </summary>
    private Searchtags _selectedSearchTag;

    /// <summary>
    /// Slecte selected tags
    /// </summary>
    private ObservableCollection<Searchtags> _selectedTags;

    /// <summary>
    /// The tag border
    /// </summary>
    private string _tagBorderBrush = Constants.ValidBorderBrush;

    /// <summary>
    /// Shows the invalid-tag message; it is always set together with TagBorderBrush.
    /// </summary>
    private bool _invalidTagsVisibility;

    /// <summary>
    /// Tag TextEnble
    /// </summary>
    private bool _isTagEditable = false;

    /// <summary>
    /// Maxtagslabel
    /// </summary>
    private string _maxtagslabel = string.Format(DorriVo.Common.Properties.Resources.StrMaxTags, BaseGlobalVariables.Instance.AppConfig?.MaxTags ?? 5);

    /// <summary>
    /// Tag SearchText
    /// </summary>
    private string _tagSearchText = string.Empty;

    /// <summary>
    /// IsAddNewTagEnable
    /// </summary>
    private bool _isAddTagEnable = true;

    /// <summary>
    /// Is tag panel open
    /// </summary>
    private bool _isTagPanelOpen = false;

    /// <summary>
    /// The webinar description
    /// </summary>
    private string _webinarDescription;

    /// <summary>
    /// The time zones
    /// </summary>
    private ObservableCollection<TimeZones> _timeZones;

    /// <summary>
    /// The m selected time zone
    /// </summary>
    private TimeZones _selectedTimeZone;

    /// <summary>
    /// Filled by GetExpectedAttendeeCountTypes. The selection is matched by expectedCount when
    /// editing and sent as melriTo.expectedAttendeeCount.
    /// </summary>
    private List<ExpectedAttendeeCount> _attendeeCountList;

    private ExpectedAttendeeCount _selectedAttendeeCount;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateWebinarViewModel" /> class.
    /// </summary>
    /// <param name="iScheduleService">The schedule service.</param>
    /// <param name="globalSearchModel">The global search model.</param>
    /// <param name="scheduleModel">The schedule model.</param>
    /// <param name="dialogService">The dialog service</param>
    /// <param name="profileService"></param>
    [PreferredConstructor]
    public CreateWebinarViewModel(IScheduleService iScheduleService, IGlobalSearchModel globalSearchModel, IScheduleModel scheduleModel, IDialogService dialogService, IProfileService profileService, IServiceUtility serviceUtility)
      : base(iScheduleService, globalSearchModel, scheduleModel, dialogService, profileService)
    {
    }

    #region Properties

    /// <summary>
    /// Set from the GlobalInstance cache or from a fresh fetch, and never changed in place.
    /// </summary>
    public List<ExpectedAttendeeCount> AttendeeCountList
    {
      get => _attendeeCountList;
      set
      {
        _attendeeCountList = value;
        RaisePropertyChanged(nameof(AttendeeCountList));
      }
    }

    public ExpectedAttendeeCount SelectedAttendeeCount
    {
      get => _selectedAttendeeCount;
      set
      {
        _selectedAttendeeCount = value;
        RaisePropertyChanged(nameof(SelectedAttendeeCount));
      }
    }

    /// <summary>
    /// Gets or sets the event category list.
    /// </summary>
    /// <value>The event category list.</value>
    public List<EventType> EventCategoryList
    {
      set
      {
        _eventCategoryList = value;
        RaisePropertyChanged(nameof(EventCategoryList));
      }

      get => _eventCategoryList;
    }

    /// <summary>
    /// Gets or sets the selected category.
    /// </summary>
    /// <value>The selected category.</value>
    public EventType SelectedCategory
    {
      set
      {
        _selectedCategory = value;
        RaisePropertyChanged(nameof(SelectedCategory));
        // Tag suggestions come from the selected category's own tag list, so tags chosen under a
        // previous category are dropped. UpdateTagStatus then recomputes IsAddTagEnable and the
        // schedule button.
        SelectedTags?.Clear();
        // IsTagEditable becomes false only when the selected category has code 0. A null category
        // leaves it true, because a null code compares unequal to 0.
        IsTagEditable = _selectedCategory?.code != 0;
        UpdateTagStatus();
      }

      get => _selectedCategory;
    }

    /// <summary>
    /// Gets or sets the search tags list.
    /// </summary>
    /// <value>The search tags list.</value>
    public List<Searchtags> SearchTagsList
    {
      set
      {
        _searchTagsList = value;
        RaisePropertyChanged(nameof(SearchTagsList));
      }

      get => _searchTagsList;
    }

    /// <summary>
    /// Gets or sets the selected search tag.
    /// </summary>
    /// <value>The selected search tag.</value>
    public Searchtags SelectedSearchTag
    {
      set
      {
        _selectedSearchTag = value;
        RaisePropertyChanged(nameof(SelectedSearchTag));
        // A non-null pick is added to SelectedTags straight away. A null pick instead clears any
        // typed search text.
        SelectedSearchTagMethod();
      }
      get => _selectedSearchTag;
    }

    /// <summary>
    /// Gets or sets the tag border brush.
    /// </summary>
    /// <value>The tag border brush.</value>
    public string TagBorderBrush
    {
      get => _tagBorderBrush;

      set
      {
        _tagBorderBrush = value;
        RaisePropertyChanged(nameof(TagBorderBrush));
      }
    }

    /// <summary>
    /// Gets or sets the selected tags.
    /// </summary>
    /// <value>The selected tags.</value>
    public ObservableCollection<Searchtags> SelectedTags
    {
      get => _selectedTags;

      set
      {
        _selectedTags = value;
        RaisePropertyChanged(nameof(SelectedTags));
        // Only replacing the whole collection revalidates here. Add and Remove calls bypass this
        // setter, so the code that makes them calls UpdateTagStatus afterwards.
        HandleValidation();
      }
    }

    public string Maxtagslabel
    {
      set
      {
        _maxtagslabel = value;
        RaisePropertyChanged(nameof(Maxtagslabel));
      }

      get => _maxtagslabel;
    }

    /// <summary>
    /// Gets or sets the invalid tag visibility.
    /// </summary>
    /// <value>The invalid tag visibility.</value>
    public bool InvalidTagsVisibility
    {
      set
      {
        _invalidTagsVisibility = value;
        RaisePropertyChanged(nameof(InvalidTagsVisibility));
      }
      get => _invalidTagsVisibility;
    }

    /// <summary>
    /// Gets or sets the is Tag Editable.
    /// </summary>
    /// <value>The is Editable.</value>
    public bool IsTagEditable
    {
      set
      {
        _isTagEditable = value;
        RaisePropertyChanged(nameof(IsTagEditable));
      }
      get => _isTagEditable;
    }

    /// <summary>
    /// Gets or sets the is tag search text.
    /// </summary>
    /// <value>The is tag search text.</value>
    public string TagSearchText
    {
      set
      {

        // The text is always stored, but suggestions refresh only below the limit. With a limit of
        // 5 and 5 tags chosen, the else branch runs and IsAddTagEnable turns false. A null
        // SelectedTags makes the comparison false, so it also takes the else branch.
        if (SelectedTags?.Count < _maxTags)
        {
          _tagSearchText = value;
          SearchTagsMethod();
        }
        else
        {
          _tagSearchText = value;
          IsAddTagEnable = false;
        }
        // IsTagClearBtnVisible is derived from TagSearchText, so its change notice is raised here
        // by hand.
        RaisePropertyChanged(nameof(IsTagClearBtnVisible));
        RaisePropertyChanged(nameof(TagSearchText));
      }
      get => _tagSearchText;
    }

    /// <summary>
    /// Gets or sets is add tag enable.
    /// </summary>
    /// <value>Whether a new tag can be added.</value>
    public bool IsAddTagEnable
    {
      set
      {
        _isAddTagEnable = value;
        RaisePropertyChanged(nameof(IsAddTagEnable));
      }
      get => _isAddTagEnable;
    }

    /// <summary>
    /// Gets or sets is  tag panel open.
    /// </summary>
    /// <value>Whether the tag panel is open.</value>
    public bool IsTagPanelOpen
    {
      set
      {
        _isTagPanelOpen = value;
        RaisePropertyChanged(nameof(IsTagPanelOpen));
      }
      get => _isTagPanelOpen;
    }

    /// <summary>
    /// Gets a value indicating whether [IsTagSearchClearBtnVisible].
    /// </summary>
    /// <value><c>true</c> if the search text is not empty; otherwise, <c>false</c>.</value>
    public bool IsTagClearBtnVisible => !string.IsNullOrWhiteSpace(TagSearchText);

    /// <summary>
    /// Gets or sets the webinar description.
    /// </summary>
    /// <value>The webinar description.</value>
    public string WebinarDescription
    {
      get => _webinarDescription;

      set
      {
        // A null value keeps the previous description but still raises notices and marks the form
        // changed. Other values pass through CustomValidation.RemoveEmoj before being stored.
        if (value != null)
        {
          _webinarDescription = CustomValidation.RemoveEmoj(value);
        }

        RaisePropertyChanged(nameof(WebinarDescription));
        HandleValidation();
        // This is set on every assignment, including those made while loading and resetting.
        IsChanged = true;
      }
    }

    /// <summary>
    /// Gets or sets the time zones.
    /// </summary>
    /// <value>The time zones.</value>
    public ObservableCollection<TimeZones> TimeZones
    {
      set
      {
        _timeZones = value;
        RaisePropertyChanged(nameof(TimeZones));
      }

      get => _timeZones;
    }

    /// <summary>
    /// Gets or sets the selected time zone.
    /// </summary>
    /// <value>The selected time zone.</value>
    public TimeZones SelectedTimeZone
    {
      set
      {
        _selectedTimeZone = value;
        RaisePropertyChanged(nameof(SelectedTimeZone));
      }
      get => _selectedTimeZone;
    }

    /// <summary>
    /// Gets or sets the ticker flow document.
    /// </summary>
    /// <value>The ticker flow document.</value>
    public FlowDocument TickerFlowDocument { get; set; }

    public bool IsAuthenticationAttendees
    {
      get => _isAuthenticationAttendees;
      set
      {
        _isAuthenticationAttendees = value;
        RaisePropertyChanged(nameof(IsAuthenticationAttendees));
        IsChanged = true;
      }
    }

    public string ThanksMessageText
    {
      get => _thanksMessageText;
      set
      {
        // Only leading and trailing carriage returns and line feeds are trimmed, so "\r\nThanks\n"
        // becomes "Thanks". Spaces and inner line breaks stay, and null stays null.
        _thanksMessageText = value?.Trim(new char[] { '\r', '\n' });
        RaisePropertyChanged(nameof(ThanksMessageText));
        IsChanged = true;
      }
    }

    /// <summary>
    /// Gets or sets is Private.
    /// </summary>
    /// <value>Whether the webinar is private.</value>
    public bool IsPrivate
    {
      set
      {
        _IsPrivate = value;
        RaisePropertyChanged(nameof(IsPrivate));
      }
      get => _IsPrivate;
    }

    /// <summary>
    /// Gets or sets is Limited.
    /// </summary>
    /// <value>Whether the webinar is limited.</value>
    public bool IsLimited
    {
      set
      {
        _isLimited = value;
        RaisePropertyChanged(nameof(IsLimited));
      }
      get => _isLimited;
    }

    /// <summary>
    /// Gets or sets is Public.
    /// </summary>
    /// <value>Whether the webinar is public.</value>
    public bool IsPublic
    {
      set
      {
        _isPublic = value;
        RaisePropertyChanged(nameof(IsPublic));
      }
      get => _isPublic;
    }

    #endregion

    #region Commands
    /// <summary>
    /// Each read of this property builds a new command. The false argument is MvvmLight's
    /// keepTargetAlive flag.
    /// </summary>
    public ICommand RemoveSelectedtagCommand => new RelayCommand<Searchtags>(RemoveSelectedSearchTagMethod, false);

    public ICommand ClearTagSearchCommand => new RelayCommand(() => { ClearTagSearchText(); });

    /// <summary>
    /// Gets the Add Update Webinar command.
    /// </summary>
    /// <value>The Add Update Webinar command.</value>
    public ICommand AddUpdateWebinarCommand => new RelayCommand(() => { AddOrUpdateMeetingMethod(true); }, CanExecuteCommand, false);

    /// <summary>
    /// Loads the three lookup lists when the view loads. Each fetch method catches and logs its own
    /// exceptions.
    /// </summary>
    public RelayCommand LoadedCommand => new RelayCommand(async () => await ViewLoadAsync());

    #endregion

    #region Methods

    /// <summary>
    /// Searches the tags.
    /// </summary>
    public void SearchTagsMethod()
    {  
      if (_isClearing)
      {
        return;
      }

      try
      {
        // Needs _eventTagslist loaded by GetEventTags and a category selected. Only the tag entry
        // whose code equals the category's code supplies suggestions.
        var uiTagList = _eventTagslist.FirstOrDefault(x => x.code == _selectedCategory.code)
          .tags;

        if (uiTagList != null)
        {
          SearchTagsList = new List<Searchtags>();
          // SelectedTags must exist before AddSearchTagsList reads _selectedTags.
          SelectedTags = SelectedTags ?? new ObservableCollection<Searchtags>();

          // A case-insensitive substring filter. The text "dev" keeps both "DevOps" and "Web Dev",
          // and empty text keeps every tag.
          uiTagList = uiTagList.FindAll(x => x.ToLower()
            .Contains(_tagSearchText.ToLower()));

          AddSearchTagsList(uiTagList);
        }

        // Rebuilt as a new sorted list so the binding sees a new reference. When the category has
        // no tag list, the previous suggestions are just re-sorted.
        SearchTagsList = new List<Searchtags>(SearchTagsList.OrderBy(a => a.Name));

        // The panel stays open while there is a suggestion or any typed text, so text that matches
        // nothing still leaves it open.
        IsTagPanelOpen = SearchTagsList.Any() || !string.IsNullOrEmpty(TagSearchText);
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, exception, nameof(SearchTagsMethod));
      }
    }

    /// <summary>
    /// Adds only names not already chosen. The check uses exact, case-sensitive string equality
    /// against SelectedTags, which the caller has already ensured is non-null.
    /// </summary>
    private void AddSearchTagsList(List<string> tempTagsList)
    {
      if (tempTagsList == null || !tempTagsList.Any())
      {
        return;
      }

      foreach (var tag in tempTagsList)
      {
        if (_selectedTags.FirstOrDefault(st => st.Name.Equals(tag)) == null)
        {
          SearchTagsList.Add(new Searchtags { Name = tag });
        }
      }
    }
    /// <summary>
    /// Selecteds the tag method.
    /// </summary>
    private void SelectedSearchTagMethod()
    {
      try
      {
        if (_selectedSearchTag != null)
        {
          // This adds the tag and already rebuilds the suggestions using the old search text.
          UpdateSelectedTags();
          // The text is cleared through the field with a manual notice, bypassing the
          // TagSearchText setter, so suggestions are not recomputed for empty text.
          _tagSearchText = string.Empty;
          RaisePropertyChanged(nameof(TagSearchText));

          // The panel closes only once the count reaches the limit exactly.
          if (_selectedTags.Count == _maxTags)
          {
            IsTagPanelOpen = false;
          }
        }
        else if (!string.IsNullOrEmpty(TagSearchText))
        {
          // Uses the setter, which refreshes suggestions when below the limit.
          TagSearchText = string.Empty;
        }

        // Runs for both branches, and also when neither branch applies.
        UpdateTagStatus();
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, exception, nameof(SelectedSearchTagMethod));
      }
    }

    private void UpdateSelectedTags()
    {
      //Adding Searchtag name in selectedTags
      if (_selectedTags.Count < _maxTags)
      {
        // Only Name is copied into a new Searchtags; other values on the suggestion are not
        // carried over.
        SelectedTags.Add(new Searchtags { Name = _selectedSearchTag.Name });
        // The list is changed in place, so the notice below is raised by hand.
        if (SearchTagsList.Contains(_selectedSearchTag))
        {
          SearchTagsList.Remove(_selectedSearchTag);
        }
        RaisePropertyChanged(nameof(SearchTagsList));
        SearchTagsMethod();
      }
      else
      {
        // At the limit, a dialog is shown instead of adding the tag.
        DialogService.ShowOkDialog(Resources.StrMaxselectTags, Resources.StrMaxTagsHeader, true, string.Empty);
      }
    }

    private void RemoveSelectedSearchTagMethod(Searchtags parameter)
    {
      if (parameter == null)
      {
        return;
      }

      // Removes by reference from the bound collection.
      SelectedTags.Remove(parameter);
      UpdateTagStatus();
      // While any remaining tag is still marked invalid, the invalid border and message stay.
      // Otherwise both clear, and the suggestion panel reopens if the removed tag was valid.
      if (_selectedTags?.Any(x => x.IsInValid) == true)
      {
        TagBorderBrush = Constants.InvalidBorderBrush;
        InvalidTagsVisibility = true;
      }
      else
      {
        TagBorderBrush = Constants.ValidBorderBrush;
        InvalidTagsVisibility = false;
        CheckTagPanelStatus(parameter);
      }
    }

    private void ClearTagSearchText()
    {
      // The flag brackets the setter call so SearchTagsMethod returns at once. The setter still
      // raises its notices and may turn IsAddTagEnable off at the limit.
      _isClearing = true;
      TagSearchText = string.Empty;
      _isClearing = false;
    }
    /// <summary>
    /// Turns leftover typed text into a tag flagged IsInValid with its own colour values, so
    /// ValidateWebinar rejects the form until that tag is removed. With empty text, it only closes
    /// the panel.
    /// </summary>
    public void HandleInvalidTag()
    {
      IsTagPanelOpen = false;
      if (!string.IsNullOrEmpty(_tagSearchText))
      {
        SelectedTags = SelectedTags ?? new ObservableCollection<Searchtags>();
        SelectedTags.Add(new Searchtags { Name = TagSearchText, BgColor = "#D8E9FD", BorderBrush = "#96181C", Background = "#FFDBDC", IsInValid = true });
        _tagSearchText = string.Empty;
        RaisePropertyChanged(nameof(TagSearchText));
        IsTagPanelOpen = false;
        UpdateTagStatus();
      }
    }

    /// <summary>
    /// With a limit of 5, 4 tags enable adding and 5 disable it. A null collection also gives
    /// false. HandleValidation then recomputes the schedule button.
    /// </summary>
    private void UpdateTagStatus()
    {
      IsAddTagEnable = _selectedTags?.Count < _maxTags;
      HandleValidation();
    }

    /// <summary>
    /// View Meeting
    /// </summary>
    /// <param name="meetingDetail"></param>
    public override void ViewMeeting(MeetingDetailDto meetingDetail)
    {
      // Basic details come first, then the time zone list is built before the advanced options.
      // Category, tags and publish type are applied last by an asynchronous call.
      SetBasicViewMeetingDetails(meetingDetail);
      PopulateTimeZones();
      SetAdvanceOptionsViewMeetingDetails(meetingDetail);
      SetEventmelriToOptions(meetingDetail);
    }

    /// <summary>
    /// Sets the advance options view meeting details.
    /// </summary>
    /// <param name="meetingDetail">The meeting detail.</param>
    protected override void SetAdvanceOptionsViewMeetingDetails(MeetingDetailDto meetingDetail)
    {
      // The base fills the shared fields first, then the button text becomes the save label.
      base.SetAdvanceOptionsViewMeetingDetails(meetingDetail);
      ScheduleText = Resources.strSave;
      if (meetingDetail != null)
      {
        // This goes through the setter, so the description is filtered and the form is marked
        // changed.
        WebinarDescription = meetingDetail.description;
        if (meetingDetail.Webinar != null)
        {
          UpdateOptionnalValues(meetingDetail);
          if (meetingDetail.Webinar.registration != null)
          {
            // Registration values go straight to fields, so no change notices are raised and
            // IsChanged is not set.
            _isRegistrationRequired = meetingDetail.Webinar.registration.enabled;
            _isAutomaticApproval = meetingDetail?.Webinar?.registration?.autoApprove ?? false;
            _selectedRegistrationDays = meetingDetail.Webinar.registration?.closeBeforeDays ?? 0;
          }
          _logoUrl = meetingDetail?.Webinar?.logoUrl;
        }
      }
    }

    private void UpdateOptionnalValues(MeetingDetailDto meetingDetail)
    {
      // Without options, Q&A, comments, ticker and thank-you keep their current values.
      if (meetingDetail.Webinar.options == null) return;

      _qAndAOption = meetingDetail.Webinar.options.quesAns;
      // Stored inverted: allowing guests means attendees are not authenticated.
      IsAuthenticationAttendees = !meetingDetail.Webinar.options.allowGuests;
      _isComments = meetingDetail.Webinar.options.comments;
      if (meetingDetail.Webinar.options.ticker != null)
      {
        _isTickerText = meetingDetail.Webinar.options.ticker.enabled;
        // Ticker text is stored raw here; saving later converts or encodes it.
        _tickerText = meetingDetail.Webinar.options?.ticker.text;
      }
      if (meetingDetail.Webinar.options.thankYouMsg != null)
      {
        _isThanksMessage = meetingDetail.Webinar.options.thankYouMsg.enabled;
        // Set through the property, so it is trimmed and the form is marked changed.
        ThanksMessageText = meetingDetail.Webinar.options?.thankYouMsg.text;
      }
    }
    protected override void CustomResetParams(bool isDateReset = false)
    {
      // Every reset delegates to ResetParams, passing on whether only the date is being reset.
      ResetParams(isDateReset);
    }

    private void ResetParams(bool isDateReset = false)
    {
      // These lines run on every reset, date-only ones included. Q&A and comments default to on.
      _qAndAOption = true;
      _isComments = true;
      IsAuthenticationAttendees = true;
      IsAuthenticationAttendees = false;
      WebinarDescription = string.Empty;
      IsRepeatMeeting = false;
      TagSearchText = string.Empty;
      InvalidTagsVisibility = false;
      IsAddTagEnable = true;
      IsTagPanelOpen = false;
      TagBorderBrush = Constants.ValidBorderBrush;
      // A date-only reset keeps registration, ticker, thank-you, category, tag and publish-type settings. Only a
      // full reset restores their defaults.
      if (!isDateReset)
      {
        IsWaitingRoom = false;
        IsScheduleBtnEnabled = false;
        _isRegistrationRequired = false;
        _isAutomaticApproval = true;
        _isTickerText = false;
        _tickerText = string.Empty;
        _isThanksMessage = false;
        ThanksMessageText = string.Empty;
        // Picks the first cached category, or null if none are cached. The setter clears tags and
        // recomputes button state, and the next line then starts a fresh tag collection.
        SelectedCategory = GlobalInstance.EventCategoryTypes?.FirstOrDefault();
        SelectedTags = new ObservableCollection<Searchtags>();
        IsPrivate = true;
        // Restores the private default that matches _IsPrivate's initial value.
        IsLimited = IsPublic = false;
      }
    }

    /// <summary>
    /// apopulates default topic text
    /// </summary>
    protected override void PopulateDefaultTopicText()
    {
      // The topic text is prefixed with the user's full name. With no profile, null concatenates
      // as empty, leaving a leading space before the text.
      DefaultTopicText = GlobalInstance.UserProfile?.FullName + " " + Resources.WebinarDefaultTopicText;
    }

    /// <summary>
    /// Gets the schedule webinar model.
    /// </summary>
    /// <returns>ScheduleMeetingModel</returns>
    protected override ScheduleMeetingModel GetScheduleMeetingModel()
    {
      // Supplies the webinar-specific model; BindFormDataToObject later casts back to this type.
      return new ScheduleWebinarModel();
    }

    /// <summary>
    /// Refresh Meetings
    /// </summary>
    protected override void MeetingMessageRefresh()
    {
      Messenger.Default.Send(new MeetingMessage("meetings", true, false, false));
    }

    /// <summary>
    /// Binds the form data to object.
    /// </summary>
    /// <param name="meetingDetail">The meeting detail.</param>
    protected override void BindFormDataToObject(ScheduleMeetingModel meetingDetail)
    {
      // Any other model type is left untouched.
      if (!(meetingDetail is ScheduleWebinarModel scheduleMeetingModel)) return;

      // _id is copied only when Id has text, so a new webinar leaves it unset.
      if (!string.IsNullOrWhiteSpace(Id))
      {
        scheduleMeetingModel._id = Id;
      }

      // Advanced options and the category, tag and publish data are filled before the webinar
      // block.
      PopulateAdvanceOptions(scheduleMeetingModel);

      EventmelriToOptions(scheduleMeetingModel);

      scheduleMeetingModel.description = WebinarDescription;

      scheduleMeetingModel.webinar = new DorriVo.Entities.Webinar();
      scheduleMeetingModel.webinar.enabled = true;
      var tickerText = _tickerText;
      // When the ticker is on and a FlowDocument is bound, the document's converted HTML replaces
      // the stored text.
      if (TickerFlowDocument != null && _isTickerText)
      {
        tickerText = CommonUtility.SimpleConvertRtfToHtml(TickerFlowDocument);
      }
      // A disabled ticker collapses to empty text before encoding.
      tickerText = _isTickerText ? CustomValidation.RemoveEmoj(tickerText) : string.Empty;
      var tickerXml = CommonUtility.EncodeOrDecodeString(tickerText, string.Empty, true);

      DorriVo.Entities.Ticker ticker = null;
      // The ticker object is sent only when it is enabled and its encoded text is not blank;
      // otherwise options.ticker stays null.
      if(_isTickerText && !string.IsNullOrWhiteSpace(tickerXml))
      {
        ticker = new DorriVo.Entities.Ticker
        {
          enabled = _isTickerText,
          text = tickerXml
        };
      }

      // The thank-you message is always sent, even when disabled, and reuses the Ticker type.
      DorriVo.Entities.Ticker thankYouMsg = new DorriVo.Entities.Ticker
      {
        enabled = _isThanksMessage,
        text = ThanksMessageText
      };
      // practiceSession, record and onDemand are always sent as true. allowGuests is the inverse
      // of IsAuthenticationAttendees.
      scheduleMeetingModel.webinar.options = new DorriVo.Entities.Options
      {
        quesAns = _qAndAOption,
        practiceSession = true,
        record = true,
        allowGuests = !IsAuthenticationAttendees,
        onDemand = true,
        ticker = ticker,
        comments = _isComments,
        thankYouMsg = thankYouMsg
      };
      scheduleMeetingModel.webinar.registration = new DorriVo.Entities.Registration
      {
        enabled = _isRegistrationRequired,
        autoApprove = _isAutomaticApproval,
        closeBeforeDays = _selectedRegistrationDays
      };
      scheduleMeetingModel.webinar.logoUrl = _logoUrl;
      // The webinar portal is always sent disabled.
      scheduleMeetingModel.webinar.webinarPortal = new DorriVo.Entities.WebinarPortal { enabled = false };
    }

    /// <summary>
    /// Parses the Create meeting response.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns>The parsed string.</returns>
    protected override Task<string> ParseCreateMeetingResponse(string response)
    {
      var meetingResponse = JsonConvert.DeserializeObject<CreateWebinarResponseScheduleDto>(response);
      var meetingDetails = meetingResponse.meetingDetails;
      var meetingUrl = (meetingDetails).meetingUrl;
      // scheduledDuration is in milliseconds. For example, 5400000 gives "90" followed by
      // Resources.strMins, and 5430000 gives "90.5".
      var durationMinute = $"{TimeSpan.FromMilliseconds((meetingResponse.meetingDetails).scheduledDuration).TotalMinutes} {Resources.strMins}";

      var mailContent = new MailBody
      {
        Url = meetingUrl,
        Extension = (meetingDetails).dorrivoId ?? string.Empty,
        Pin = (meetingDetails).pin,
        GatewayIp = (meetingDetails).gatewayIp ?? string.Empty,
        Topic = (meetingDetails).topic,
        StartTime = GetCreateMeetingStartTime(meetingDetails, meetingResponse),
        MeetingId = (meetingDetails).dorrivoId,
        EndTime = GetCreateMeetingEndTime(meetingDetails, meetingResponse),
        WebinarUrl = GetWebinarUrl(meetingDetails),
        AddToJmtUrl = (meetingDetails).addToJmtUrl,
        LegacyConnectDetail = (meetingDetails).legacyConnect,
        CallDuration = durationMinute,
        IsWebinar = meetingDetails?.webinar?.enabled == true
      };

      // The mail content must be set on ScheduleModel before both mail texts are read back from
      // it.
      ScheduleModel.SetMailContent(mailContent);
      GlobalInstance.MeetingDetails = meetingDetails;
      MailContent = ScheduleModel.MailContent;
      AttendeeMailContent = ScheduleModel.AttendeeMailContent;
      // No asynchronous work happens, so the result is wrapped in a completed task.
      return Task.FromResult(meetingUrl);
    }

    /// <summary>
    /// Starts from the detail's end time, shown in local time as a full date with suffix plus the
    /// culture's short time. When the response carries a payload, its end time in short form is
    /// used instead.
    /// </summary>
    private string GetCreateMeetingEndTime(WebinarDetailModel meetingDetails, CreateWebinarResponseScheduleDto meetingResponse)
    {
      string endDateTime = $"{CommonUtility.GetFullDateFormatWithSuffix((meetingDetails).endTime.ToLocalTime(), false)} {CommonUtility.GetCultureShortTimeFormat((meetingDetails).endTime.ToLocalTime())}";
      if (meetingResponse.payload != null)
      {
        endDateTime = CommonUtility.ToShortDateTime(meetingResponse.payload.endTime);
      }
      return endDateTime;
    }

    /// <summary>
    /// Same rule as GetCreateMeetingEndTime, applied to the start time.
    /// </summary>
    private string GetCreateMeetingStartTime(WebinarDetailModel meetingDetails, CreateWebinarResponseScheduleDto meetingResponse)
    {
      string startDateTime = $"{CommonUtility.GetFullDateFormatWithSuffix((meetingDetails).startTime.ToLocalTime(), false)} {CommonUtility.GetCultureShortTimeFormat((meetingDetails).startTime.ToLocalTime())}";
      if (meetingResponse.payload != null)
      {
        startDateTime = CommonUtility.ToShortDateTime(meetingResponse.payload.startTime);
      }
      return startDateTime;
    }

    /// <summary>
    /// Picks the first non-blank URL among activation, then registration, then the meeting URL. For
    /// example, an activation block with a blank URL falls through to a registration URL.
    /// </summary>
    private string GetWebinarUrl(WebinarDetailModel meetingDetails)
    {
      string webinarUrl = string.Empty;
      if (meetingDetails?.webinar?.activation != null && !string.IsNullOrWhiteSpace(meetingDetails.webinar.activation.url))
      {
        webinarUrl = meetingDetails.webinar.activation.url;
      }
      else if (meetingDetails?.webinar?.registration != null && !string.IsNullOrWhiteSpace(meetingDetails.webinar.registration.url))
      {
        webinarUrl = meetingDetails.webinar.registration.url;
      }
      else
      {
        webinarUrl = meetingDetails?.meetingUrl;
      }
      return webinarUrl;
    }

    /// <summary>
    /// Parses the Edit meeting response.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns>The parsed string.</returns>
    protected override string ParseEditMeetingResponse(string response)
    {
      var meetingDetailResponse = JsonConvert.DeserializeObject<UpdateWebinarScheduleDto>(response);
      // A null parse returns an empty string and updates nothing else.
      if (meetingDetailResponse == null) return string.Empty;

      var meetingUrl = (meetingDetailResponse).meetingUrl;
      var mailContent = new MailBody
      {
        Url = meetingUrl,
        Extension = (meetingDetailResponse).dorrivoId ?? string.Empty,
        Pin = (meetingDetailResponse).pin,
        GatewayIp = (meetingDetailResponse).gatewayIp ?? string.Empty,
        Topic = (meetingDetailResponse).topic,
        StartTime = (meetingDetailResponse).startTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
        MeetingId = (meetingDetailResponse).dorrivoId,
        EndTime = (meetingDetailResponse).endTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
        WebinarUrl = GetEditWebinarUrl(meetingDetailResponse),
        AddToJmtUrl = (meetingDetailResponse).addToJmtUrl,
        IsWebinar = meetingDetailResponse.webinar?.enabled ?? false
      };


      ScheduleModel.SetMailContent(mailContent);
      MailContent = ScheduleModel.MailContent;
      AttendeeMailContent = ScheduleModel.AttendeeMailContent;
      // Only start, end, topic and URL are kept in GlobalInstance.MeetingDetails after an edit.
      GlobalInstance.MeetingDetails = new MeetingDetailDto
      {
        startTime = (meetingDetailResponse).startTime,
        endTime = (meetingDetailResponse).endTime,
        topic = (meetingDetailResponse).topic,
        meetingUrl = (meetingDetailResponse).meetingUrl,
      };

      return meetingUrl;
    }

    /// <summary>
    /// Same precedence as GetWebinarUrl, read from the update response type.
    /// </summary>
    private string GetEditWebinarUrl(UpdateWebinarScheduleDto meetingDetails)
    {
      string webinarUrl = string.Empty;
      if (meetingDetails?.webinar?.activation != null && !string.IsNullOrWhiteSpace(meetingDetails.webinar.activation.url))
      {
        webinarUrl = meetingDetails.webinar.activation.url;
      }
      else if (meetingDetails?.webinar?.registration != null && !string.IsNullOrWhiteSpace(meetingDetails.webinar.registration.url))
      {
        webinarUrl = meetingDetails.webinar.registration.url;
      }
      else
      {
        webinarUrl = meetingDetails?.meetingUrl;
      }
      return webinarUrl;
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Populates the time zones.
    /// </summary>
    private void PopulateTimeZones()
    {
      // IDs are numbered from 1 in the order the system returns its zones.
      TimeZones = new ObservableCollection<TimeZones>();
      ReadOnlyCollection<TimeZoneInfo> originalColl = TimeZoneInfo.GetSystemTimeZones();
      var id = 1;
      foreach (TimeZoneInfo tzi in originalColl)
      {
        TimeZones.Add(new TimeZones { ID = id, Value = tzi.DisplayName, TZInfo = tzi });
        id++;
      }

      foreach (var zoneInfo in TimeZones)
      {
        // Selects the first zone whose standard name matches the local zone's, ignoring case. If
        // none match, SelectedTimeZone keeps its previous value.
        if (zoneInfo.TZInfo != null && zoneInfo.TZInfo.StandardName.Equals(TimeZone.CurrentTimeZone.StandardName, StringComparison.InvariantCultureIgnoreCase))
        {
          SelectedTimeZone = zoneInfo;
          break;
        }
      }
    }

    /// <summary>
    /// Gets the event category types.
    /// </summary>
    public async Task GetEventCategoryTypes()
    {
      try
      {
        // The list is cached on GlobalInstance and shared with later instances. A null response is
        // not cached, so the next call fetches again.
        if (GlobalInstance.EventCategoryTypes != null)
        {
          EventCategoryList = GlobalInstance.EventCategoryTypes;
          return;
        }
        var eventCategoryTypes = await ScheduleModel.GetEventCategoryTypes(GAConstants.GA_StartEvent, GAConstants.GA_EventCategorytypes);
        if (eventCategoryTypes != null)
        {
          GlobalInstance.EventCategoryTypes = eventCategoryTypes.eventTypes;
          EventCategoryList = GlobalInstance.EventCategoryTypes;
        }
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, GAConstants.GA_StartEvent, GAConstants.GA_EventCategorytypes, exception, null, nameof(GetEventCategoryTypes));
      }
    }

    /// <summary>
    /// Gets the event tags.
    /// </summary>
    public async Task GetEventTags()
    {
      try
      {
        // Tags are cached like categories. _eventTagslist is assigned even when the fetch returns
        // null.
        if (GlobalInstance.EventTags == null)
        {
          var eventTags = await ScheduleModel.GetEventTags(GAConstants.GA_StartEvent, GAConstants.GA_EventTags);

          if (eventTags != null)
          {
            GlobalInstance.EventTags = eventTags.eventTags;
          }
          _eventTagslist = eventTags?.eventTags;
        }
        else
        {
          _eventTagslist = GlobalInstance.EventTags;
        }
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, GAConstants.GA_StartEvent, GAConstants.GA_EventTags, exception, null, nameof(GetEventTags));
      }
    }

    private async Task SetEventmelriToOptions(MeetingDetailDto meetingDetail)
    {
      // The save label is set before the null check, so it applies even without webinar data.
      ScheduleText = Resources.strSave;
      if (meetingDetail?.Webinar == null)
      {
        return;
      }

      var selectedEventType = new EventType();
      // This throws when melriTo is null even though Webinar is present. The exception is
      // lost because the task is not awaited.
      selectedEventType.displayName = meetingDetail.melriTo.eventType;

      // The lookups load only when categories are missing, so the matching below has lists to
      // search.
      if (EventCategoryList == null)
      {
        await GetEventCategoryTypes();
        await GetEventTags();

        await GetExpectedAttendeeCountTypes();
      }
      // The category is matched by display name and the attendee count by expectedCount; no match
      // leaves the selection null.
      SelectedCategory = EventCategoryList?.FirstOrDefault(x => x.displayName == meetingDetail.melriTo.eventType);
      SelectedAttendeeCount = AttendeeCountList?.FirstOrDefault(x => x.expectedCount == meetingDetail.melriTo.expectedAttendeeCount);
      if (meetingDetail.melriTo.tags != null)
      {
        // Chosen tags are rebuilt from the server's names and then revalidated.
        SelectedTags = new ObservableCollection<Searchtags>();

        foreach (var tag in meetingDetail.melriTo.tags)
        {
          SelectedTags.Add(new Searchtags { Name = tag });
        }
        UpdateTagStatus();
      }

      // All three flags are cleared first. An unrecognised publishType leaves every flag false.
      IsPrivate = IsLimited = IsPublic = false;
      if (meetingDetail.melriTo.publishType == Constants.Private)
      {
        IsPrivate = true;
      }
      else if (meetingDetail.melriTo.publishType == Constants.Limited)
      {
        IsLimited = true;
      }
      else if (meetingDetail.melriTo.publishType == Constants.Public)
      {
        IsPublic = true;
      }

      // This marks the incoming detail object itself.
      meetingDetail.melriTo.createdFromMelriTo = true;
    }

    private void EventmelriToOptions(ScheduleMeetingModel meetingDetail)
    {
      try
      {
        // A fresh object is built on every bind, so values from an earlier save never linger.
        meetingDetail.melriTo = new MelriTo();
        // This throws if no category is selected (validation requires one). The catch logs it,
        // leaving melriTo partly filled. The attendee count is optional and is left null.
        meetingDetail.melriTo.eventType = SelectedCategory.displayName;
        var tagsList = new List<string>();
        // Only tag names are sent; a null collection sends an empty list.
        _selectedTags?.ToList().ForEach(t => tagsList.Add(t.Name));
        meetingDetail.melriTo.tags = tagsList;
        meetingDetail.melriTo.expectedAttendeeCount = SelectedAttendeeCount?.expectedCount;
        // Private takes priority, then Limited, then Public. If none is set, publishType keeps its
        // default.
        if (IsPrivate)
        {
          meetingDetail.melriTo.publishType = Constants.Private;
        }
        else if (IsLimited)
        {
          meetingDetail.melriTo.publishType = Constants.Limited;
        }
        else if (IsPublic)
        {
          meetingDetail.melriTo.publishType = Constants.Public;
        }
        meetingDetail.melriTo.createdFromMelriTo = true;
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, exception, nameof(EventmelriToOptions));
      }
    }

    private async Task ViewLoadAsync()
    {
      // The lambda is an Action, so this await finishes once the dispatcher has run it up to its
      // first pending await. The three fetches then continue in order on the UI thread.
      await App.Current.Dispatcher.BeginInvoke(new Action(async () =>
      {
        await GetEventCategoryTypes();
        await GetEventTags();
        await GetExpectedAttendeeCountTypes();
      }));
    }

    #endregion

    #region Validation

    protected override bool ValidateWebinar()
    {
      // An empty tag collection fails validation.
      if (_selectedTags != null)
      {
        if (_selectedTags?.Count <= 0)
        {
          return false;
        }
      }

      // Any tag flagged invalid fails validation and shows the invalid border and message.
      if (_selectedTags.Any(x => x.IsInValid))
      {
        TagBorderBrush = Constants.InvalidBorderBrush;
        InvalidTagsVisibility = _selectedTags.Any(t => t.IsInValid);
        return false;
      }
      return true;
    }


    /// <summary>
    /// Handles the validation.
    /// </summary>
    public override void HandleValidation()
    {
      // Scheduling needs a category with a nonzero code and at least one tag. Code 3 with no tags
      // gives false, and code 0 gives false whatever the tags. Invalid tags are left to
      // ValidateWebinar.
      IsScheduleBtnEnabled = _selectedCategory != null && _selectedCategory.code != 0;
      if (IsScheduleBtnEnabled)
      {
        IsScheduleBtnEnabled = _selectedTags?.Count > 0;
      }
    }
    private void CheckTagPanelStatus(Searchtags parameter)
    {
      // Removing a valid tag reopens the suggestion panel; removing an invalid one does not.
      if (!parameter.IsInValid)
      {
        IsTagPanelOpen = true;
      }
    }

    #endregion

    #region attendeecount
    /// <summary>
    /// Gets the expected attendee count types.
    /// </summary>
    public async Task GetExpectedAttendeeCountTypes()
    {
      try
      {
        // Uses the GlobalInstance cache shared across instances when it is present.
        if (GlobalInstance.ExpectedAttendeeCounts != null)
        {
          AttendeeCountList = GlobalInstance.ExpectedAttendeeCounts;
          return;
        }
        var expectedAttendeeCountTypes = await ScheduleModel.GetExpectedAttendeeCountTypes(GAConstants.GA_StartEvent, GAConstants.GA_ExpectedAttendee);
        AttendeeCountTypes(expectedAttendeeCountTypes);
      }
      catch (Exception exception)
      {
        Logger.Instance.Error(_entityIdentification, GAConstants.GA_StartEvent, GAConstants.GA_ExpectedAttendee, exception, null, nameof(GetExpectedAttendeeCountTypes));
      }
    }

    /// <summary>
    /// A null response leaves the list unset and uncached, so a later call retries.
    /// </summary>
    private void AttendeeCountTypes(ExpectedAttendeeCountTypes attendeeCountTypes)
    {
      if (attendeeCountTypes != null)
      {
        GlobalInstance.ExpectedAttendeeCounts = attendeeCountTypes.expectedAttendeeCount;
        AttendeeCountList = GlobalInstance.ExpectedAttendeeCounts;
      }
    }
    #endregion

    public void UpdatePageHeader(MeetingDetailDto meetingModel)
    {
      // With no model, the form is reset for a new webinar. Otherwise the edit header is shown and
      // the webinar is loaded into the form.
      if (meetingModel == null)
      {
        ResetProperties();
        PageHeader = Resources.strScheduleWebinar;
        return;
      }
      PageHeader = Resources.EditwebinarText;
      ViewMeeting(meetingModel);
    }
  }

}
