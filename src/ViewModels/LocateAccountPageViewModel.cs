/*
 * Drives a form that finds an existing membership so the user can go on to create a login. The
 * constructor either switches the app to the no-internet page and stops, or wires the two commands
 * and starts loading the membership type and country lists. Choosing a country then loads that
 * country's states in the background. Next checks the annotated properties through
 * ValidationHelper against the page and turns some membership types away locally. It then asks the
 * server to locate the member and either shows a message or pushes the login-creation page with
 * the server's response.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    /// <summary>
    /// Implements IAsyncInitialization by exposing the loading task as Initialization, so callers
    /// can await the combo data before relying on MembershipTypes or Countries.
    /// </summary>
    public class LocateAccountPageViewModel : BaseViewModel, IAsyncInitialization
    {
        /// <summary>
        /// One DataAccess instance, created in the constructor, serves every server call made by
        /// this view model.
        /// </summary>
        private DataAccess da;
        /// <summary>
        /// Handed to ValidationHelper.IsFormValid so validation results are reported against this
        /// page.
        /// </summary>
        private Page _Page;

        public INavigation Navigation { get; set; }

        public ICommand NextButtonCommand { get; set; }
        public ICommand NavigateToLogin { get; set; }
        
        /// <summary>
        /// Set only on the connected path; when the constructor returns early it stays null.
        /// </summary>
        public Task Initialization { get; private set; }

        #region Bindable Properties

        private ObservableCollection<MembershipType> _MembershipTypes;
        public ObservableCollection<MembershipType> MembershipTypes
        {
            get
            {
                return _MembershipTypes;
            }
            set
            {
                _MembershipTypes = value;
                OnPropertyChanged("MembershipTypes");
            }
        }

        private MembershipType _selectedMembershipType;

        /// <summary>
        /// The Required attributes on these properties are what ValidationHelper checks in Next,
        /// and their messages are the text it reports.
        /// </summary>
        [Required(ErrorMessage = "Membership Type is required")]
        public MembershipType SelectedMembershipType
        {
            get
            {
                return _selectedMembershipType;
            }
            set
            {
                _selectedMembershipType = value;
                OnPropertyChanged("SelectedMembershipType");
            }
        }

        private ObservableCollection<Country> _Countries;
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

        private Country _SelectedCountry;

        [Required(ErrorMessage = "Country is required")]
        public Country SelectedCountry
        {
            get
            {
                return _SelectedCountry;
            }
            set
            {
                _SelectedCountry = value;
                // Each country change starts a state load that the setter does not wait for; the
                // new value is stored first so GetStatesByCountryId can compare against it when
                // its reply arrives.
                GetStatesByCountryId(_SelectedCountry.Id);
                OnPropertyChanged("SelectedCountry");
            }
        }

        private ObservableCollection<State> _States;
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

        private State _SelectedState;

        [Required(ErrorMessage = "State is required")]
        public State SelectedState
        {
            get
            {
                return _SelectedState;
            }
            set
            {
                _SelectedState = value;
                OnPropertyChanged("SelectedState");
            }
        }

        [Required(ErrorMessage = "IDNumber is required")]
        public string IDNumber { get; set; }

        [Required(ErrorMessage = "First Name is required")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last Name is required")]
        public string LastName { get; set; }

        /// <summary>
        /// Stays false until the first state list arrives, then remains true for later country
        /// changes, since nothing here sets it back to false.
        /// </summary>
        private bool _IsStatesEnabled;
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

        private string _ErrorMessage;
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                _ErrorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        private bool _IsErrorMessageVisible;
        public bool IsErrorMessageVisible
        {
            get
            {
                return _IsErrorMessageVisible;
            }
            set
            {
                _IsErrorMessageVisible = value;
                OnPropertyChanged("IsErrorMessageVisible");
            }
        }
        /// <summary>
        /// Turned on only when the server reports that the account already has a login, alongside
        /// the error message.
        /// </summary>
        private bool _IsNavigateToLoginVisible;
        public bool IsNavigateToLoginVisible
        {
            get
            {
                return _IsNavigateToLoginVisible;
            }
            set
            {
                _IsNavigateToLoginVisible = value;
                OnPropertyChanged("IsNavigateToLoginVisible");
            }
        }
        #endregion Bindable Properties

        public LocateAccountPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();

            // With offline mode off and no connection, the whole app moves to the no-internet page
            // and neither commands nor loading are set up.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            NextButtonCommand = new Command(() =>
            {
                Next();
            });
            NavigateToLogin = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new LoginPage()); 
            });
            // Stored rather than awaited, so loading continues after the constructor returns and
            // the view can await it.
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            // Both lists come back from a single call.
            LocateAccountComboData comboData = await da.GetLocateAccountComboData();
            MembershipTypes = comboData.MembershipTypes;
            // Preselects the type named R; First throws InvalidOperationException when no entry
            // has that name, and the exception surfaces through Initialization.
            SelectedMembershipType = MembershipTypes.First(x => x.Name == "R");
            Countries = comboData.Countries;
        }

        /// <summary>
        /// Declared async void, so the property setter that calls it returns before the states
        /// arrive.
        /// </summary>
        private async void GetStatesByCountryId(int countryId)
        {
            var states = await da.GetStatesForCountryId(countryId);
            // Drops a stale reply. For example, if the user picks country 1, then country 2, and
            // the reply for 1 arrives last, that reply is ignored and States keeps the list for 2.
            if (SelectedCountry.Id != countryId)
                return;
            // SelectedState is not cleared here, so an earlier choice stays set when the list is
            // replaced.
            States = states;
            IsStatesEnabled = true;
        }

        /// <summary>
        /// Declared async void and invoked from NextButtonCommand, so the command does not wait for
        /// the lookup to finish.
        /// </summary>
        private async void Next()
        {
            bool isFormValid = ValidationHelper.IsFormValid(this, _Page);

            if (!isFormValid)
                return;

            // Clears the outcome of any earlier attempt so only this attempt's result is shown.
            ErrorMessage = "";
            IsErrorMessageVisible = false;
            IsNavigateToLoginVisible = false;

            // Membership type names that are turned away with a message and no server call;
            // Contains compares the names exactly and case-sensitively.
            string[] invalidMemberTypes = { "C", "CV", "CY", "WH", "GS", "C537", "CML","FMCA", "FRETZ", "VRC" };

            if (invalidMemberTypes.Contains(SelectedMembershipType.Name))
            {
                ErrorMessage = "The information you provided is for a member of our Florida office. Please visit www.campclub.example to create an account.";
                IsErrorMessageVisible = true;
                return;
            }

            // Sends the selected type's name, the typed ID number and names, and the selected
            // state's Id.
            LocateMemberResponse response = await da.LocateMember(SelectedMembershipType.Name, IDNumber, FirstName, LastName, SelectedState.Id);

            if (response.Success)
            {
                if (response.HasLogin)
                {
                    ErrorMessage = "A login already exists for this account. Please click the button below to login.";
                    IsErrorMessageVisible = true;
                    IsNavigateToLoginVisible = true;
                }
                else if (response.IdNumber == 0)
                {
                    // A successful reply whose IdNumber is 0 counts as no match and shows the same
                    // message as a failed call.
                    ErrorMessage = "Unable to locate your account, please try again.";
                    IsErrorMessageVisible = true;
                }
                else
                {
                    // Reached only for a matched member without a login; the whole response is
                    // handed to the next page.
                    await Navigation.PushAsync(new CreateLoginPage(response));
                }
            }
            else
            {
                ErrorMessage = "Unable to locate your account, please try again.";
                IsErrorMessageVisible = true;
            }            
        }
    }
}
