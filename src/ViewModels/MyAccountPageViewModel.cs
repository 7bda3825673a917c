/*
 * Drives a member account screen. On construction it checks the inherited OfflineMode and
 * IsNotConnected flags and then does one of three things: it replaces the root page, it shows an
 * offline custom layout state, or it wires up the commands and starts loading the account. Loading
 * reads the logged-in user from LoginDatabase, fetches the member through DataAccess, copies the
 * member into bindable properties, and then switches CurrentState to Success. The contact section
 * and the address section each run their own edit cycle: Edit snapshots the current values and
 * enables the fields, Cancel restores the snapshot, and Save posts a typed update payload and then
 * reloads and repopulates from the fetched member. Choosing a country filters the visible state
 * list from a full state list kept from the first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using MelbeNor.Models;
using Newtonsoft.Json;
using MelbeNor.Helpers;
using MelbeNor.Views;
using System.Security.Cryptography;

namespace MelbeNor.ViewModels
{
    /// <summary>
    /// Every bindable value is a property that raises a change notification by its own name, so the
    /// bound page refreshes when code assigns it. Initialization, required by IAsyncInitialization,
    /// is assigned only on the connected, online branch of the constructor.
    /// </summary>
    public class MyAccountPageViewModel : BaseViewModel, IAsyncInitialization
    {
        Page _Page;

        /// <summary>
        /// Created once in the constructor and shared by the initial member fetch, both save
        /// commands and the re-fetch that follows each save.
        /// </summary>
        DataAccess da;

        /// <summary>
        /// Snapshots that Edit writes and Cancel reads back. Each Edit overwrites the previous
        /// snapshot, so Cancel always restores the values from the latest Edit.
        /// </summary>
        Member RevertMember;
        Address RevertAddress;

        /// <summary>
        /// Assigned in InitializeAsync. Its LoginId and IdNumber feed the member fetch, both
        /// payloads and the pages pushed by the navigation commands, so those paths need
        /// initialization to have assigned it first.
        /// </summary>
        UserAccount UserAccount;
        /// <summary>
        /// Unfiltered state list taken from the first member load. States is rebuilt from it
        /// whenever SelectedCountry is set, so it must be filled before any country is selected.
        /// </summary>
        ObservableCollection<State> AllStates;

        /// <summary>
        /// Resolved through DependencyService in the constructor and used here only for the logout
        /// confirmation dialog.
        /// </summary>
        readonly IMessageService _messageService;

        // Initialize
        Color _AccountEntryBackgroundColor = Color.LightGray;
        /// <summary>
        /// These start as LightGray, the same value the enable setters assign when controls are
        /// disabled, so the read-only look is in place before any edit toggles it.
        /// </summary>
        Color _AccountPickerBackgroundColor = Color.LightGray;
        Color _AddressEntryBackgroundColor = Color.LightGray;
        Color _AddressPickerBackgroundColor = Color.LightGray;

        Color _StatusBackgroundColor;
        string _StatusText;
        string _AccountNumber;
        string _MemberSince;
        string _ExpiresOn;
        string _FirstName;
        string _MiddleName;
        string _LastName;
        string _SpouseFirstName;
        string _SpouseMiddleName;
        string _SpouseLastName;

        string _EmailAddress;
        bool _IsEmailAddressEnabled;
        /// <summary>
        /// Filled by SetupPickersData with values 0, 1 and 2. Code always picks the selected option
        /// out of this list by its Value rather than creating a new option object.
        /// </summary>
        List<EmailSubscribeOption> _EmailSubscribeOptions;
        EmailSubscribeOption _SelectedEmailSubscribeOption;
        bool _IsEmailSubscribeOptionsEnabled;
        string _LoginEmailAddress;

        string _HomePhone;
        bool _IsHomePhoneEnabled;
        string _CellPhone;
        bool _IsCellPhoneEnabled;
        string _AltPhone;
        bool _IsAltPhoneEnabled;

        string _StreetOne;
        bool _IsStreetOneEnabled;
        string _StreetTwo;
        bool _IsStreetTwoEnabled;
        string _City;
        bool _IsCityEnabled;
        ObservableCollection<Country> _Countries;
        Country _SelectedCountry;
        bool _IsCountriesEnabled;
        ObservableCollection<State> _States;
        State _SelectedState;
        bool _IsStatesEnabled;
        string _Zipcode;
        bool _IsZipcodeEnabled;

        /// <summary>
        /// Edit buttons start visible and save frames start hidden. Both Cancel and Save return
        /// each section to this state.
        /// </summary>
        bool _IsEditAccountButtonVisible = true;
        bool _IsSaveAccountButtonFrameVisible;
        bool _IsEditAddressButtonVisible = true;
        bool _IsSaveAddressButtonFrameVisible;
        bool _IsPendingAccountUpdatesVisible;
        bool _IsPendingAddressUpdatesVisible;

        bool _IsMemberCardButtonVisible;

        /// <summary>
        /// Starts at Loading, so the state view shows its loading layout until PopulateMemberData
        /// sets Success or the offline branch sets Custom.
        /// </summary>
        LayoutState _CurrentState = LayoutState.Loading;
        string _CustomState;
        string _ToolBarItemText;

        // Commands
        public ICommand EditAccountCommand { get; set; }
        public ICommand SaveAccountCommand { get; set; }
        public ICommand CancelAccountCommand { get; set; }
        public ICommand EditAddressCommand { get; set; }
        public ICommand SaveAddressCommand { get; set; }
        public ICommand CancelAddressCommand { get; set; }
        public ICommand ViewAccountUpdatesCommand { get; set; }
        public ICommand ViewFavoritesCommand { get; set; }
        public ICommand ViewOrdersCommand { get; set; }
        public ICommand ViewCommissionsCommand { get; set; }
        public ICommand ViewTripRoutesCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand ViewMemberCardCommand { get; set; }
        public ICommand OfflineDataSettingsCommand { get; set; }

        //Account Part
        public Color AccountEntryBackgroundColor { 
            get
            {
                return _AccountEntryBackgroundColor;
            }
            set
            {
                _AccountEntryBackgroundColor = value;
                OnPropertyChanged("AccountEntryBackgroundColor");
            }
        }
        public Color AccountPickerBackgroundColor
        {
            get
            {
                return _AccountPickerBackgroundColor;
            }
            set
            {
                _AccountPickerBackgroundColor = value;
                OnPropertyChanged("AccountPickerBackgroundColor");
            }
        }
        public Color AddressEntryBackgroundColor
        {
            get
            {
                return _AddressEntryBackgroundColor;
            }
            set
            {
                _AddressEntryBackgroundColor = value;
                OnPropertyChanged("AddressEntryBackgroundColor");
            }
        }
        public Color AddressPickerBackgroundColor
        {
            get
            {
                return _AddressPickerBackgroundColor;
            }
            set
            {
                _AddressPickerBackgroundColor = value;
                OnPropertyChanged("AddressPickerBackgroundColor");
            }
        }

        public Color StatusBackgroundColor
        {
            get
            {
                return _StatusBackgroundColor;
            }
            set
            {
                _StatusBackgroundColor = value;
                OnPropertyChanged("StatusBackgroundColor");
            }
        }
        public string StatusText
        {
            get
            {
                return _StatusText;
            }
            set
            {
                _StatusText = value;
                OnPropertyChanged("StatusText");
            }
        }
        public string AccountNumber
        {
            get
            {
                return _AccountNumber;
            }
            set
            {
                _AccountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }
        public string MemberSince
        {
            get
            {
                return _MemberSince;
            }
            set
            {
                _MemberSince = value;
                OnPropertyChanged("MemberSince");
            }
        }
        public string ExpiresOn
        {
            get
            {
                return _ExpiresOn;
            }
            set
            {
                _ExpiresOn = value;
                OnPropertyChanged("ExpiresOn");
            }
        }
        public string FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                _FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }
        public string MiddleName
        {
            get
            {
                return _MiddleName;
            }
            set
            {
                _MiddleName = value;
                OnPropertyChanged("MiddleName");
            }
        }
        public string LastName
        {
            get
            {
                return _LastName;
            }
            set
            {
                _LastName = value;
                OnPropertyChanged("LastName");
            }
        }
        public string SpouseFirstName
        {
            get
            {
                return _SpouseFirstName;
            }
            set
            {
                _SpouseFirstName = value;
                OnPropertyChanged("SpouseFirstName");
            }
        }
        public string SpouseMiddleName
        {
            get
            {
                return _SpouseMiddleName;
            }
            set
            {
                _SpouseMiddleName = value;
                OnPropertyChanged("SpouseMiddleName");
            }
        }
        public string SpouseLastName
        {
            get
            {
                return _SpouseLastName;
            }
            set
            {
                _SpouseLastName = value;
                OnPropertyChanged("SpouseLastName");
            }
        }

        public string EmailAddress
        {
            get
            {
                return _EmailAddress;
            }
            set
            {
                _EmailAddress = value;
                OnPropertyChanged("EmailAddress");
            }
        }
        public bool IsEmailAddressEnabled
        {
            get
            {
                return _IsEmailAddressEnabled;
            }
            set
            {
                _IsEmailAddressEnabled = value;

                // The email field's enabled flag also sets the background colors for the whole
                // account section. EnableAccountControls and DisableAccountControls toggle it
                // together with the phone flags, so the phone entries follow these colors even
                // though their own flags change no color.
                if(_IsEmailAddressEnabled)
                {
                    AccountEntryBackgroundColor = Color.White;
                    AccountPickerBackgroundColor = Color.Transparent;
                }
                else
                {
                    AccountEntryBackgroundColor = Color.LightGray;
                    AccountPickerBackgroundColor = Color.LightGray;
                }

                OnPropertyChanged("IsEmailAddressEnabled");
            }
        }
        public List<EmailSubscribeOption> EmailSubscribeOptions
        {
            get
            {
                return _EmailSubscribeOptions;
            }
            set
            {
                _EmailSubscribeOptions = value;
                OnPropertyChanged("EmailSubscribeOptions");
            }
        }
        public EmailSubscribeOption SelectedEmailSubscribeOption
        {
            get
            {
                return _SelectedEmailSubscribeOption;
            }
            set
            {
                _SelectedEmailSubscribeOption = value;
                OnPropertyChanged("SelectedEmailSubscribeOption");
            }
        }
        public bool IsEmailSubscribeOptionsEnabled
        {
            get
            {
                return _IsEmailSubscribeOptionsEnabled;
            }
            set
            {
                _IsEmailSubscribeOptionsEnabled = value;
                OnPropertyChanged("IsEmailSubscribeOptionsEnabled");
            }
        }

        public string LoginEmailAddress
        {
            get
            {
                return _LoginEmailAddress;
            }
            set
            {
                _LoginEmailAddress = value;
                OnPropertyChanged("LoginEmailAddress");
            }
        }

        public string HomePhone
        {
            get
            {
                return _HomePhone;
            }
            set
            {
                _HomePhone = value;
                OnPropertyChanged("HomePhone");
            }
        }
        public bool IsHomePhoneEnabled
        {
            get
            {
                return _IsHomePhoneEnabled;
            }
            set
            {
                _IsHomePhoneEnabled = value;
                OnPropertyChanged("IsHomePhoneEnabled");
            }
        }
        public string CellPhone
        {
            get
            {
                return _CellPhone;
            }
            set
            {
                _CellPhone = value;
                OnPropertyChanged("CellPhone");
            }
        }
        public bool IsCellPhoneEnabled
        {
            get
            {
                return _IsCellPhoneEnabled;
            }
            set
            {
                _IsCellPhoneEnabled = value;
                OnPropertyChanged("IsCellPhoneEnabled");
            }
        }
        public string AltPhone
        {
            get
            {
                return _AltPhone;
            }
            set
            {
                _AltPhone = value;
                OnPropertyChanged("AltPhone");
            }
        }
        public bool IsAltPhoneEnabled
        {
            get
            {
                return _IsAltPhoneEnabled;
            }
            set
            {
                _IsAltPhoneEnabled = value;
                OnPropertyChanged("IsAltPhoneEnabled");
            }
        }

        // Address Part
        public string StreetOne
        {
            get
            {
                return _StreetOne;
            }
            set
            {
                _StreetOne = value;
                OnPropertyChanged("StreetOne");
            }
        }
        public bool IsStreetOneEnabled
        {
            get
            {
                return _IsStreetOneEnabled;
            }
            set
            {
                _IsStreetOneEnabled = value;

                // As with the email flag, street line one's enabled flag colors the whole address
                // section. The other address flags only raise their own notification.
                if(_IsStreetOneEnabled)
                {
                    AddressEntryBackgroundColor = Color.White;
                    AddressPickerBackgroundColor = Color.Transparent;
                }
                else
                {
                    AddressEntryBackgroundColor = Color.LightGray;
                    AddressPickerBackgroundColor = Color.LightGray;
                }

                OnPropertyChanged("IsStreetOneEnabled");
            }
        }
        public string StreetTwo
        {
            get
            {
                return _StreetTwo;
            }
            set
            {
                _StreetTwo = value;
                OnPropertyChanged("StreetTwo");
            }
        }
        public bool IsStreetTwoEnabled
        {
            get
            {
                return _IsStreetTwoEnabled;
            }
            set
            {
                _IsStreetTwoEnabled = value;
                OnPropertyChanged("IsStreetTwoEnabled");
            }
        }
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                _City = value;
                OnPropertyChanged("City");
            }
        }
        public bool IsCityEnabled
        {
            get
            {
                return _IsCityEnabled;
            }
            set
            {
                _IsCityEnabled = value;
                OnPropertyChanged("IsCityEnabled");
            }
        }

        public ObservableCollection<Country> Countries
        {
            get
            {
                return _Countries;
            }
            set
            {
                _Countries = value;
                OnPropertyChanged("Countries");
            }
        }
        public Country SelectedCountry
        {
            get
            {
                return _SelectedCountry;
            }
            set
            {
                _SelectedCountry = value;
                // Rebuilds States before notifying, so bindings that react to the country change
                // already see the new list. A null country falls back to id 0, which keeps only
                // states whose CountryId is 0.
                GetStatesByCountryId(_SelectedCountry?.Id ?? 0);
                OnPropertyChanged("SelectedCountry");
            }
        }
        public bool IsCountriesEnabled
        {
            get
            {
                return _IsCountriesEnabled;
            }
            set
            {
                _IsCountriesEnabled = value;
                OnPropertyChanged("IsCountriesEnabled");
            }
        }

        public ObservableCollection<State> States
        {
            get
            {
                return _States;
            }
            set
            {
                _States = value;
                OnPropertyChanged("States");
            }
        }
        public State SelectedState
        {
            get
            {
                return _SelectedState;
            }
            set
            {
                // The value is not checked against States. Callers pick it out of States after
                // setting the country, so the chosen state belongs to the current list.
                _SelectedState = value;
                OnPropertyChanged("SelectedState");
            }
        }
        public bool IsStatesEnabled
        {
            get
            {
                return _IsStatesEnabled;
            }
            set
            {
                _IsStatesEnabled = value;
                OnPropertyChanged("IsStatesEnabled");
            }
        }
        public string Zipcode
        {
            get
            {
                return _Zipcode;
            }
            set
            {
                _Zipcode = value;
                OnPropertyChanged("Zipcode");
            }
        }
        public bool IsZipcodeEnabled
        {
            get
            {
                return _IsZipcodeEnabled;
            }
            set
            {
                _IsZipcodeEnabled = value;
                OnPropertyChanged("IsZipcodeEnabled");
            }
        }

        // Buttons
        public bool IsEditAccountButtonVisible
        {
            get
            {
                return _IsEditAccountButtonVisible;
            }
            set
            {
                _IsEditAccountButtonVisible = value;
                OnPropertyChanged("IsEditAccountButtonVisible");
            }
        }
        public bool IsSaveAccountButtonFrameVisible
        {
            get
            {
                return _IsSaveAccountButtonFrameVisible;
            }
            set
            {
                _IsSaveAccountButtonFrameVisible = value;
                OnPropertyChanged("IsSaveAccountButtonFrameVisible");
            }
        }
        public bool IsEditAddressButtonVisible
        {
            get
            {
                return _IsEditAddressButtonVisible;
            }
            set
            {
                _IsEditAddressButtonVisible = value;
                OnPropertyChanged("IsEditAddressButtonVisible");
            }
        }
        public bool IsSaveAddressButtonFrameVisible
        {
            get
            {
                return _IsSaveAddressButtonFrameVisible;
            }
            set
            {
                _IsSaveAddressButtonFrameVisible = value;
                OnPropertyChanged("IsSaveAddressButtonFrameVisible");
            }
        }

        public bool IsPendingAccountUpdatesVisible
        {
            get
            {
                return _IsPendingAccountUpdatesVisible;
            }
            set
            {
                _IsPendingAccountUpdatesVisible = value;
                OnPropertyChanged("IsPendingAccountUpdatesVisible");
            }
        }
        public bool IsPendingAddressUpdatesVisible
        {
            get
            {
                return _IsPendingAddressUpdatesVisible;
            }
            set
            {
                _IsPendingAddressUpdatesVisible = value;
                OnPropertyChanged("IsPendingAddressUpdatesVisible");
            }
        }

        public bool IsMemberCardButtonVisible
        {
            get
            {
                return _IsMemberCardButtonVisible;
            }
            set
            {
                _IsMemberCardButtonVisible = value;
                OnPropertyChanged("IsMemberCardButtonVisible");
            }
        }


        // CommunityToolkit State view
        public LayoutState CurrentState
        {
            get
            {
                return _CurrentState;
            }
            set
            {
                _CurrentState = value;
                OnPropertyChanged("CurrentState");
            }
        }
        public string CustomState
        {
            get
            {
                return _CustomState;
            }
            set
            {
                _CustomState = value;
                OnPropertyChanged("CustomState");
            }
        }

        public string ToolBarItemText
        {
            get
            {
                return _ToolBarItemText;
            }
            set
            {
                _ToolBarItemText = value;
                OnPropertyChanged("ToolBarItemText");
            }
        }

        public INavigation Navigation { get; set; }
        /// <summary>
        /// The constructor assigns this only on the online branch. On the no-connection and offline
        /// branches it stays null.
        /// </summary>
        public Task Initialization { get; private set; }

        /// <summary>
        /// Exactly one of three branches runs. The branch depends on OfflineMode and IsNotConnected
        /// as they read at construction time, and nothing re-checks them later.
        /// </summary>
        public MyAccountPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;

            da = new DataAccess();
            _messageService = DependencyService.Get<IMessageService>();

            // Not in offline mode but with no connection: the root page is replaced, every command
            // stays null, and CurrentState stays Loading.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
            }
            else if (OfflineMode)
            {
                // Offline mode wires only this command and loads no member data. The custom state
                // key picks which custom layout the toolkit state view shows.
                OfflineDataSettingsCommand = new Command(() =>
                {
                    Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
                });

                CurrentState = LayoutState.Custom;
                CustomState = "InOfflineMode";
            }
            else
            {
                ToolBarItemText = "Logout";

                // The snapshot has to be taken before the fields are enabled, so that Cancel
                // restores the values as they stood when editing began.
                EditAccountCommand = new Command(() => {
                    StoreMemberInformation();
                    EnableAccountControls();
                    IsEditAccountButtonVisible = false;
                    IsSaveAccountButtonFrameVisible = true;
                });

                // Restores the snapshot from the last Edit, then returns the section to read-only
                // with the Edit button showing again.
                CancelAccountCommand = new Command(() => {
                    RevertMemberInformation();
                    DisableAccountControls();
                    IsEditAccountButtonVisible = true;
                    IsSaveAccountButtonFrameVisible = false;
                });

                // Same order as the account edit: snapshot first, then enable. Cancel rebuilds the
                // state list from the stored country.
                EditAddressCommand = new Command(() => {
                    StoreAddressInformation();
                    EnableAddressControls();
                    IsEditAddressButtonVisible = false;
                    IsSaveAddressButtonFrameVisible = true;
                });

                CancelAddressCommand = new Command(() => {
                    RevertAddressInformation();
                    DisableAddressControls();
                    IsEditAddressButtonVisible = true;
                    IsSaveAddressButtonFrameVisible = false;
                });

                // Disables the fields before the awaited calls, so the values cannot change while
                // the payload is posted and the member is re-fetched. The buttons are reset only
                // after every await has completed.
                SaveAccountCommand = new Command(async () => {
                    DisableAccountControls();

                    var payload = BuildSaveAccountPayload();
                    await da.SaveMemberAccountUpdate(payload);

                    // Repopulates from a fresh fetch rather than keeping the typed values, so
                    // status, pending-update flags and fields show whatever the returned member
                    // holds.
                    Member returnedMember = await GetMemberData();

                    PopulateMemberData(returnedMember);

                    IsEditAccountButtonVisible = true;
                    IsSaveAccountButtonFrameVisible = false;
                });

                // The address counterpart of the account save. It sends only the address fields
                // and then repopulates the whole page from the re-fetched member.
                SaveAddressCommand = new Command(async () => {
                    DisableAddressControls();

                    var payload = BuildSaveAddressPayload();
                    await da.SaveMemberAccountUpdate(payload);

                    Member returnedMember = await GetMemberData();

                    PopulateMemberData(returnedMember);

                    IsEditAddressButtonVisible = true;
                    IsSaveAddressButtonFrameVisible = false;
                });

                ViewAccountUpdatesCommand = new Command(async () => {
                    // Like the orders, commissions and member card commands, this reads
                    // UserAccount.IdNumber, which InitializeAsync assigns.
                    await Navigation.PushAsync(new AccountUpdatesPage(UserAccount.IdNumber));
                });

                ViewFavoritesCommand = new Command(async () => {
                    await Navigation.PushAsync(new FavoritesPage());
                });

                ViewOrdersCommand = new Command(async () => {
                    await Navigation.PushAsync(new MemberOrdersPage(UserAccount.IdNumber));
                });

                ViewCommissionsCommand = new Command(async () => {
                    await Navigation.PushAsync(new MemberCommissionsPage(UserAccount.IdNumber));
                });

                ViewTripRoutesCommand = new Command(async () => {
                    await Navigation.PushAsync(new SavedTripRoutesPage());
                });

                ViewMemberCardCommand = new Command(async () => {
                    // Only the Tablet idiom gets the tablet card page; phones and every other
                    // idiom get MemberCardPage.
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        await Navigation.PushAsync(new TabletMemberCardPage(UserAccount.IdNumber));
                    }
                    else
                    {
                        await Navigation.PushAsync(new MemberCardPage(UserAccount.IdNumber));
                    }
                });

                LogoutCommand = new Command(async () => {
                    // Nothing happens unless the user confirms. On confirmation, the login record
                    // is cleared before the root page is replaced.
                    var answer = await _messageService.ShowConfirmationDialogAsync("Logout", "Are you sure you want to logout of your account?");

                    if (answer)
                    {
                        LoginDatabase loginDatabase = new LoginDatabase();
                        await loginDatabase.Logout();

                        //Go to the correct home page
                        if (Device.Idiom == TargetIdiom.Phone)
                        {
                            // Here only the Phone idiom gets HomePage, and tablets and every other
                            // idiom get TabletHomePage. For example, a Desktop idiom gets
                            // MemberCardPage from the card command but TabletHomePage on logout.
                            Application.Current.MainPage = new MainPage(new HomePage());
                        }
                        else
                        {
                            Application.Current.MainPage = new MainPage(new TabletHomePage());
                        }
                    }
                });

                // Stored rather than awaited, because a constructor cannot await. A caller can
                // await Initialization to learn whether loading finished or threw.
                Initialization = InitializeAsync();
            }
        }

        /// <summary>
        /// The order is required. The subscribe options must exist before PopulateMemberData looks
        /// one up by value, and UserAccount must be set before GetMemberData reads its LoginId and
        /// IdNumber.
        /// </summary>
        async Task InitializeAsync()
        {
            SetupPickersData();

            UserAccount = await GetLoggedInUser();
            Member member = await GetMemberData();

            PopulateMemberData(member);
        }

        async Task<UserAccount> GetLoggedInUser()
        {
            LoginDatabase loginDatabase = new LoginDatabase();

            return await loginDatabase.GetUserAccountAsync();
        }

        /// <summary>
        /// The values 0, 1 and 2 are the codes that PopulateMemberData and RevertMemberInformation
        /// map to, and that BuildSaveAccountPayload sends as EmailSubscribe.
        /// </summary>
        void SetupPickersData()
        {
            var options = new List<EmailSubscribeOption>();
            options.Add(new EmailSubscribeOption("Receive all emails", 0));
            options.Add(new EmailSubscribeOption("Receive renewal notices only", 1));
            options.Add(new EmailSubscribeOption("No emails", 2));
            EmailSubscribeOptions = options;
        }

        async Task<Member> GetMemberData()
        {
            // Depends on UserAccount already being assigned by GetLoggedInUser.
            return await da.GetMemberData(UserAccount.LoginId, UserAccount.IdNumber);
        }

        void GetStatesByCountryId(int countryId)
        {
            // Example: if AllStates holds states with CountryId 1, 1 and 2 and countryId is 1,
            // States becomes a new collection of the two matching states. A fresh collection is
            // built on every call rather than changing the old one.
            var TheseStates = AllStates.Where(x => x.CountryId == countryId).ToList();
            States = new ObservableCollection<State>(TheseStates);
        }

        /// <summary>
        /// Copies one member into every bound field and finally sets CurrentState to Success. Both
        /// initialization and each save call it, so it must tolerate being run more than once.
        /// </summary>
        void PopulateMemberData(Member member)
        {
            // An expiration strictly after the current local time counts as active. An expiration
            // equal to or before now shows EXPIRED and hides the member card button.
            if (member.ExpirationDate > DateTime.Now)
            {
                StatusText = "ACTIVE";
                StatusBackgroundColor = Color.FromHex("#28a745");
                IsMemberCardButtonVisible = true;
            }
            else
            {
                StatusText = "EXPIRED";
                StatusBackgroundColor = Color.FromHex("#ea2627");
                IsMemberCardButtonVisible = false;
            }
            // Example: MemberType "F" and Account 1234 give the text "F-1234".
            AccountNumber = member.MemberType + "-" + member.Account;
            MemberSince = member.JoinDate.ToShortDateString();
            ExpiresOn = member.ExpirationDate.ToShortDateString();
            FirstName = member.FirstName;
            MiddleName = member.MiddleName;
            LastName = member.LastName;
            SpouseFirstName = member.SpouseFirstName;
            SpouseMiddleName = member.SpouseMiddleName;
            SpouseLastName = member.SpouseLastName;
            EmailAddress = member.Email;
            IsPendingAccountUpdatesVisible = member.PendingContactUpdate;
            IsPendingAddressUpdatesVisible = member.PendingAddressUpdate;

            // Subscribe flag and email together choose the option. Subscribed with an email gives
            // option 0, unsubscribed with an email gives option 1, and an email equal to "" gives
            // option 2 whatever the flag says.
            if (member.EmailSubscribe && member.Email != "")
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 0).FirstOrDefault();
            }
            else if (!member.EmailSubscribe && member.Email != "")
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 1).FirstOrDefault();
            }
            else
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 2).FirstOrDefault();
            }

            LoginEmailAddress = member.LoginEmail;

            // Cleared first so a phone type missing from this member blanks any number left over
            // from an earlier populate. Each type is matched by Contains on PhoneType, and Find
            // returns the first match in list order.
            HomePhone = "";
            CellPhone = "";
            AltPhone = "";
            if (member.PhoneNumbers.Find(x => x.PhoneType.Contains("Home")) != null)
            {
                HomePhone = member.PhoneNumbers.Find(x => x.PhoneType.Contains("Home")).Number;
            }
            if (member.PhoneNumbers.Find(x => x.PhoneType.Contains("Cell")) != null)
            {
                CellPhone = member.PhoneNumbers.Find(x => x.PhoneType.Contains("Cell")).Number;
            }
            if (member.PhoneNumbers.Find(x => x.PhoneType.Contains("Alt")) != null)
            {
                AltPhone = member.PhoneNumbers.Find(x => x.PhoneType.Contains("Alt")).Number;
            }

            StreetOne = member.Address.Street1;
            StreetTwo = member.Address.Street2;
            City = member.Address.City;

            // Countries and States don't need to be reset, just first time around
            if(Countries == null)
            {
                Countries = member.Countries;
            }

            if (AllStates == null)
            {
                AllStates = member.States;
            }

            // Order matters. Countries and AllStates are assigned first because the country setter
            // filters AllStates, and the state lookup comes after the country because that setter
            // replaces States. If no country matches, FirstOrDefault yields null and States is
            // filtered by id 0.
            SelectedCountry = Countries.Where(x => x.Id == member.Address.Country.Id).FirstOrDefault();

            SelectedState = States.Where(x => x.Id == member.Address.State.Id).FirstOrDefault();

            Zipcode = member.Address.Zipcode;

            // Reached only after every field is filled, so the success layout never appears
            // half-populated.
            CurrentState = LayoutState.Success;
        }

        void EnableAccountControls()
        {
            // Setting the email flag also switches the account section's background colors to
            // their editable values.
            IsEmailAddressEnabled = true;
            IsEmailSubscribeOptionsEnabled = true;
            IsHomePhoneEnabled = true;
            IsCellPhoneEnabled = true;
            IsAltPhoneEnabled = true;
        }

        void DisableAccountControls()
        {
            // Clearing the email flag returns the account section's colors to LightGray.
            IsEmailAddressEnabled = false;
            IsEmailSubscribeOptionsEnabled = false;
            IsHomePhoneEnabled = false;
            IsCellPhoneEnabled = false;
            IsAltPhoneEnabled = false;
        }

        void StoreMemberInformation()
        {
            // Snapshots only the names, email, subscribe flag and phones; the address has its own
            // snapshot in RevertAddress. The subscribe choice is kept as a bool, true only for
            // option 0, and RevertMemberInformation rebuilds the option from that bool and the
            // email. For example, option 2 with a non-empty email stores false and comes back as
            // option 1.
            RevertMember = new Member();

            RevertMember.FirstName = FirstName;
            RevertMember.MiddleName = MiddleName;
            RevertMember.LastName = LastName;

            RevertMember.SpouseFirstName = SpouseFirstName;
            RevertMember.SpouseMiddleName = SpouseMiddleName;
            RevertMember.SpouseLastName = SpouseLastName;

            RevertMember.Email = EmailAddress;

            // Reads Value, so an option must be selected. PopulateMemberData always selects one of
            // the three options from the fixed list before any Edit can run.
            if(SelectedEmailSubscribeOption.Value == 0)
            {
                RevertMember.EmailSubscribe = true;
            }
            else
            {
                RevertMember.EmailSubscribe = false;
            }

            var phonenumbers = new List<PhoneNumber>();

            // Phones equal to "" are left out of the snapshot. On revert, the reset to "" then
            // brings those fields back empty.
            if(HomePhone != "")
            {
                var home = new PhoneNumber();
                // The type strings "Home", "Cell" and "Alt" are exactly what the revert lookups
                // search for with Contains, so stored numbers round-trip to the same fields.
                home.PhoneType = "Home";
                home.Number = HomePhone;
                phonenumbers.Add(home);
            }

            if (CellPhone != "")
            {
                var cell = new PhoneNumber();
                cell.PhoneType = "Cell";
                cell.Number = CellPhone;
                phonenumbers.Add(cell);
            }

            if (AltPhone != "")
            {
                var alt = new PhoneNumber();
                alt.PhoneType = "Alt";
                alt.Number = AltPhone;
                phonenumbers.Add(alt);
            }

            RevertMember.PhoneNumbers = phonenumbers;
        }

        /// <summary>
        /// Mirrors the mapping in PopulateMemberData, but reads the snapshot instead of a fetched
        /// member. Names are restored even though no account command enables their fields.
        /// </summary>
        void RevertMemberInformation()
        {
            FirstName = RevertMember.FirstName;
            MiddleName = RevertMember.MiddleName;
            LastName = RevertMember.LastName;
            SpouseFirstName = RevertMember.SpouseFirstName;
            SpouseMiddleName = RevertMember.SpouseMiddleName;
            SpouseLastName = RevertMember.SpouseLastName;
            EmailAddress = RevertMember.Email;

            // Uses the restored EmailAddress, not the snapshot's own field; the two hold the same
            // value because the email is assigned just above.
            if (RevertMember.EmailSubscribe && EmailAddress != "")
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 0).FirstOrDefault();
            }
            else if (!RevertMember.EmailSubscribe && EmailAddress != "")
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 1).FirstOrDefault();
            }
            else
            {
                SelectedEmailSubscribeOption = EmailSubscribeOptions.Where(x => x.Value == 2).FirstOrDefault();
            }

            HomePhone = "";
            CellPhone = "";
            AltPhone = "";
            if (RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Home")) != null)
            {
                HomePhone = RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Home")).Number;
            }
            if (RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Cell")) != null)
            {
                CellPhone = RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Cell")).Number;
            }
            if (RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Alt")) != null)
            {
                AltPhone = RevertMember.PhoneNumbers.Find(x => x.PhoneType.Contains("Alt")).Number;
            }
        }

        /// <summary>
        /// Setting the street line one flag first also switches the address section's colors to
        /// their editable values.
        /// </summary>
        void EnableAddressControls()
        {
            IsStreetOneEnabled = true;
            IsStreetTwoEnabled = true;
            IsCityEnabled = true;
            IsStatesEnabled = true;
            IsCountriesEnabled = true;
            IsZipcodeEnabled = true;
        }

        void DisableAddressControls()
        {
            IsStreetOneEnabled = false;
            IsStreetTwoEnabled = false;
            IsCityEnabled = false;
            IsStatesEnabled = false;
            IsCountriesEnabled = false;
            IsZipcodeEnabled = false;
        }

        void StoreAddressInformation()
        {
            // Keeps the selected state and country by reference along with the current States
            // collection. Cancel puts these same objects back into the pickers.
            RevertAddress = new Address();
            RevertAddress.Street1 = StreetOne;
            RevertAddress.Street2 = StreetTwo;
            RevertAddress.City = City;
            RevertAddress.State = SelectedState;
            RevertAddress.Country = SelectedCountry;
            RevertAddress.Zipcode = Zipcode;
            RevertAddress.RevertStates = States;
        }

        void RevertAddressInformation()
        {
            StreetOne = RevertAddress.Street1;
            StreetTwo = RevertAddress.Street2;
            City = RevertAddress.City;
            // The country is restored before the state because setting it rebuilds States from
            // AllStates. The stored state is then selected again in that rebuilt list.
            SelectedCountry = RevertAddress.Country;
            SelectedState = RevertAddress.State;
            Zipcode = RevertAddress.Zipcode;
        }

        MemberAccountUpdatePayload BuildSaveAccountPayload()
        {
            // A "Contact" update carries only contact fields. The address text fields go as "" and
            // the state and country ids as 0. Text values pass through EmptyIfNull, and
            // EmailSubscribe sends the chosen option's Value, which is 0, 1 or 2.
            return new MemberAccountUpdatePayload
            {
                IdNumber = UserAccount.IdNumber,
                UpdateType = "Contact",

                FirstName = FirstName.EmptyIfNull(),
                MiddleName = MiddleName.EmptyIfNull(),
                LastName = LastName.EmptyIfNull(),
                SpouseFirstName = SpouseFirstName.EmptyIfNull(),
                SpouseMiddleName = SpouseMiddleName.EmptyIfNull(),
                SpouseLastName = SpouseLastName.EmptyIfNull(),
                Email = EmailAddress.EmptyIfNull(),
                EmailSubscribe = SelectedEmailSubscribeOption.Value,

                HomePhone = HomePhone.EmptyIfNull(),
                CellPhone = CellPhone.EmptyIfNull(),
                AltPhone = AltPhone.EmptyIfNull(),

                Street1 = "",
                Street2 = "",
                City = "",
                StateId = 0,
                CountryId = 0,
                Zipcode = ""
            };
        }

        MemberAccountUpdatePayload BuildSaveAddressPayload()
        {
            // An "Address" update carries only address fields, with every contact field sent as ""
            // and EmailSubscribe as 0. A null state or country selection sends id 0 through the
            // null-conditional fallback.
            return new MemberAccountUpdatePayload {
                IdNumber = UserAccount.IdNumber,
                UpdateType = "Address",

                FirstName = "",
                MiddleName = "",
                LastName = "",
                SpouseFirstName = "",
                SpouseMiddleName = "",
                SpouseLastName = "",
                Email = "",
                EmailSubscribe = 0,

                HomePhone = "",
                CellPhone = "",
                AltPhone = "",

                Street1 = StreetOne.EmptyIfNull(),
                Street2 = StreetTwo.EmptyIfNull(),
                City = City.EmptyIfNull(),
                StateId = SelectedState?.Id ?? 0,
                CountryId = SelectedCountry?.Id ?? 0,
                Zipcode = Zipcode.EmptyIfNull()
            };
        }
    }
}
