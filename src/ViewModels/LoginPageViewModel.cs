/*
 * Handles sign-in by validating email and password and sending them with the attempt count last
 * returned by the server. On success it saves the account locally as logged in. It then offers,
 * one at a time, to upload local favorites, notes and visited campgrounds to the account, and
 * deletes each local set only when the user accepts that transfer. Finally it replaces the main
 * page with the account page. The constructor picks the layout state from offline mode and wires
 * the navigation commands, or switches to the no-internet page and stops.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private Page _Page;
        private DataAccess da;
        /// <summary>
        /// Starts at 0 and is overwritten with the server's count after each ordinary failure, so
        /// the next call reports it; lockout and success leave it unchanged.
        /// </summary>
        private int Attempts;
        public ICommand NavigateToLocateAccount { get; set; }
        public ICommand AttemptLoginCommand { get; set; }
        public ICommand ForgotPasswordCommand { get; set; }
        public ICommand OfflineDataSettingsCommand { get; set; }
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Resolved through DependencyService and used for the three yes/no transfer prompts.
        /// </summary>
        readonly IMessageService _messageService;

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

        /// <summary>
        /// Starts as Success; offline mode switches it to Custom with CustomState set to
        /// InOfflineMode, so the view can show its offline layout.
        /// </summary>
        private LayoutState _CurrentState = LayoutState.Success;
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

        private string _CustomState;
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

        [Required(ErrorMessage = "Email Address is required")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }

        public LoginPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            // Resolved before the connectivity check, so the service is looked up even when the
            // constructor returns early.
            _messageService = Xamarin.Forms.DependencyService.Get<IMessageService>();

            // With offline mode off and no connection, the app moves to the no-internet page and
            // all four commands stay null.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            if (OfflineMode)
            {
                CurrentState = LayoutState.Custom;
                CustomState = "InOfflineMode";
            }                
            else
            {
                CurrentState = LayoutState.Success;
            }

            NavigateToLocateAccount = new Command(async () =>
            {
                await Navigation.PushAsync(new LocateAccountPage());
            });

            ForgotPasswordCommand = new Command(async () =>
            {
                await Navigation.PushAsync(new ForgotPasswordPage());
            });

            // The command awaits the public AttemptUserLogin, which can also be called and awaited
            // directly.
            AttemptLoginCommand = new Command(async () =>
            {
                await AttemptUserLogin();
            });

            OfflineDataSettingsCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
            });
        }

        public async Task AttemptUserLogin()
        {
            // Returns without calling the server when the Required checks on Email or Password
            // fail.
            bool isFormValid = ValidationHelper.IsFormValid(this, _Page);

            if (!isFormValid)
                return;

            // The server reply carries success, lockout, the updated attempt count and, on
            // success, the user account.
            AttemptLogin response = await da.AttemptLogin(Email, Password, Attempts);

            if (response.Success)
            {
                ErrorMessage = "";
                IsErrorMessageVisible = false;
                UserAccount account = response.UserAccount;
                // The account is marked logged in and stamped with today's date, which has no time
                // part, before it is saved locally.
                account.IsLoggedIn = true;
                account.LastLoginDate = System.DateTime.Today;

                LoginDatabase loginDatabase = new LoginDatabase();
                await loginDatabase.SaveUserAccountAsync(account);

                // Check if they have Campground Favorites to save to server

                FavoriteDatabase favoriteDatabase = new FavoriteDatabase();

                ObservableCollection<Favorite> favorites = await favoriteDatabase.GetFavorites();

                // All three transfers follow one pattern. They ask only when the local store has
                // items, upload one item at a time, and delete the local set only after every
                // upload call has returned. If an upload throws, the delete is never reached.
                if (favorites.Count > 0)
                {
                    // The prompt includes the count, so three stored favorites give "You have 3
                    // favorite(s)...".
                    bool doTransfer = await _messageService.ShowConfirmationDialogAsync("Favorites", "You have " + favorites.Count.ToString() + " favorite(s) stored to your local device. Would you like to transfer them to your RennoNor account?");

                    if (doTransfer)
                    {
                        foreach (Favorite favorite in favorites)
                        {
                            await da.SaveFavorite(account.LoginId, favorite.IdNumber);
                        }

                        await favoriteDatabase.DeleteAllFavorites();
                    }
                }

                // Check if they have Notes to save to server

                NotesDatabase notesDatabase = new NotesDatabase();

                ObservableCollection<Note> notes = await notesDatabase.GetAllNotes();

                if (notes.Count > 0)
                {
                    bool doTransfer = await _messageService.ShowConfirmationDialogAsync("My Campground Notes", "You have " + notes.Count.ToString() + " note(s) stored to your local device. Would you like to transfer them to your RennoNor account?");

                    if (doTransfer)
                    {
                        foreach (Note note in notes)
                        {
                            UserCampgroundNotePayload payload = new UserCampgroundNotePayload();
                            // Each note is sent with NoteId 0; only the login, campground number
                            // and text come from the local record.
                            payload.NoteId = 0;
                            payload.LoginId = account.LoginId;
                            payload.IdNumber = note.IdNumber;
                            payload.NoteText = note.NoteText;

                            await da.SaveUserCampgroundNote(payload);
                        }

                        await notesDatabase.DeleteAllNotes();
                    }
                }

                // Check if they have Recently Visited Campgrounds to save to server

                RecentlyVisitedDatabase recentlyVisitedCGDatabase = new RecentlyVisitedDatabase();

                ObservableCollection<UserRecentlyVisitedCG> userRecentlyVisitedCGs = await recentlyVisitedCGDatabase.GetUserRecentlyVisitedCGs();

                if (userRecentlyVisitedCGs.Count > 0)
                {
                    bool doTransfer = await _messageService.ShowConfirmationDialogAsync("My Visited Campgrounds", "You have " + userRecentlyVisitedCGs.Count.ToString() + " visited campgrounds(s) stored to your local device. Would you like to transfer them to your RennoNor account?");

                    if (doTransfer)
                    {
                        foreach (UserRecentlyVisitedCG userRecentlyVisitedCG in userRecentlyVisitedCGs)
                        {
                            await da.SaveUserRecentlyVisitedCG(account.LoginId, userRecentlyVisitedCG.IdNumber);
                        }

                        // Every prompt is shown and handled whatever was chosen at the earlier
                        // prompts.
                        await recentlyVisitedCGDatabase.DeleteAllUserRecentlyVisitedCGs();
                    }
                }

                // Replacing MainPage rather than pushing a page means the login page is no longer
                // on the navigation stack.
                Application.Current.MainPage = new MainPage(new MyAccountPage());
            }
            else if (response.LockedOut)
            {
                // Attempts is not updated on lockout, so a retry sends the count from the last
                // ordinary failure.
                ErrorMessage = "Your login has been locked out from too many login attempts. Please contact (800) 555-0100.";
                IsErrorMessageVisible = true;
            }
            else
            {
                // Stores the server's count so the next attempt passes it back.
                Attempts = response.Attempts;
                ErrorMessage = "Login failed, please check your email and password and try again.";
                IsErrorMessageVisible = true;
            }
        }
    }
}
