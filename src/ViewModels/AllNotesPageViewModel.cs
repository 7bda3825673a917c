/*
 * Lists the user's campground notes and deletes them after confirmation. A logged-in user outside
 * offline mode gets them from DataAccess; every other case uses the local NotesDatabase. The
 * constructor copies OfflineMode into InOfflineMode for binding, creates the commands, and
 * subscribes to "notesRefresh" from AddEditNotePageViewModel so that a saved note reloads the
 * list. It then starts the first load, unless online mode finds no connection, in which case it
 * only redirects. InitializeAsync stores UserAccount, and DeleteNote uses it to choose the same
 * store the list came from. Each load ends by mapping the note count to Success or Empty.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class AllNotesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        private Page _Page;
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Set by InitializeAsync; it stays null in offline mode, and DeleteNote then takes a local
        /// branch.
        /// </summary>
        private UserAccount UserAccount;
        private readonly IMessageService _messageService;
        private LayoutState _CurrentState = LayoutState.Loading;

        public LayoutState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                _CurrentState = value;
                OnPropertyChanged(nameof(CurrentState));
            }
        }
        #region Commands
        public ICommand DeleteNoteCommand { get; set; }
        public ICommand OfflineModeSettingsCommand { get; set; }
        #endregion
        public Task Initialization { get; private set; }
        private string _CustomState;

        public string CustomState
        {
            get { return _CustomState; }
            set
            {
                _CustomState = value;
                OnPropertyChanged(nameof(CustomState));
            }
        }

        private ObservableCollection<Note> _Notes;

        public ObservableCollection<Note> Notes
        {
            get { return _Notes; }
            set
            {
                _Notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }
        private Note _SelectedNote;

        public Note SelectedNote
        {
            get { return _SelectedNote; }
            set
            {
                _SelectedNote = value;
                OnPropertyChanged(nameof(SelectedNote));
            }
        }
        /// <summary>
        /// Set only in the constructor, so it reflects OfflineMode as it was when this view model
        /// was created.
        /// </summary>
        private bool _InOfflineMode;

        public bool InOfflineMode
        {
            get { return _InOfflineMode; }
            set
            {
                _InOfflineMode = value;
                OnPropertyChanged(nameof(InOfflineMode));
            }
        }

        public AllNotesPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            _messageService = DependencyService.Get<IMessageService>();
            InOfflineMode = OfflineMode;

            if (!OfflineMode)
            {
                if (IsNotConnected)
                {
                    Application.Current.MainPage = new MainPage(new NoInternetPage());
                }
                else
                {
                    // Replaces the whole application main page instead of pushing a page onto
                    // Navigation.
                    OfflineModeSettingsCommand = new Command(() =>
                    {
                        Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
                    });                    
                    DeleteNoteCommand = new Command<int>(async (x) => await DeleteNote(x));
                    // Each refresh message starts a new load and overwrites Initialization with
                    // its task; earlier load tasks are not awaited here.
                    MessagingCenter.Subscribe<AddEditNotePageViewModel>(this, "notesRefresh", (sender) =>
                    {
                        Initialization = InitializeAsync();
                    });
                    Initialization = InitializeAsync();
                }
            }
            else
            {
                OfflineModeSettingsCommand = new Command(() =>
                {
                    Application.Current.MainPage = new MainPage(new OfflineDataSettingsPage());
                });
                DeleteNoteCommand = new Command<int>(async (x) => await DeleteNote(x));
                MessagingCenter.Subscribe<AddEditNotePageViewModel>(this, "notesRefresh", (sender) =>
                {
                    Initialization = InitializeAsync();
                });
                Initialization = InitializeAsync();
            }
        }
        /// <summary>
        /// Routing: offline mode, a null account or a logged-out user read local notes; only a
        /// logged-in user reads remote notes by LoginId.
        /// </summary>
        private async Task InitializeAsync()
        {
            if (OfflineMode) //offline mode
            {
                await GetLocalNotes();
            }
            else
            {
                UserAccount = await GetLoggedInUser();
                if (UserAccount != null)
                {
                    if (UserAccount.IsLoggedIn)
                    {
                        // Remote notes are fetched for this LoginId; a count of 0 gives Empty.
                        Notes = await da.GetAllUserCampgroundNotes(UserAccount.LoginId);
                        if (Notes.Count > 0)
                        {
                            CurrentState = LayoutState.Success;
                        }
                        else
                        {
                            CurrentState = LayoutState.Empty;
                        }
                    }
                    else //get local notes if user is not logged in
                    {
                        await GetLocalNotes();
                    }
                }
                else //get local notes
                {
                    await GetLocalNotes();
                }
            }
                
        }
        /// <summary>
        /// Reads every note in the local database, with no filter by user.
        /// </summary>
        private async Task GetLocalNotes()
        {
            NotesDatabase notesdb = new NotesDatabase();
            Notes = await notesdb.GetAllNotes();
            if (Notes.Count > 0)
            {
                CurrentState = LayoutState.Success;
            }
            else
            {
                CurrentState = LayoutState.Empty;
            }
        }
        /// <summary>
        /// Sets Loading only after confirmation, then deletes from the same store the list was
        /// loaded from and reloads from that store. For example, a logged-in user deletes through
        /// da and the list is fetched again by LoginId.
        /// </summary>
        private async Task DeleteNote(int noteId)
        {
            var confirm = await _messageService.ShowConfirmationDialogAsync("Campground Notes", "Are you sure you want to delete this note?");
            if(confirm)
            {
                CurrentState = LayoutState.Loading;
                if(OfflineMode)
                {
                    NotesDatabase notesdb = new NotesDatabase();
                    await notesdb.DeleteNote(noteId);
                    await GetLocalNotes();
                }
                else
                {
                    if (UserAccount != null)
                    {
                        if (UserAccount.IsLoggedIn)
                        {
                            await da.DeleteUserCampgroundNote(noteId);
                            Notes = await da.GetAllUserCampgroundNotes(UserAccount.LoginId);
                            if (Notes.Count > 0)
                            {
                                CurrentState = LayoutState.Success;
                            }
                            else
                            {
                                CurrentState = LayoutState.Empty;
                            }
                        }
                        else
                        {
                            NotesDatabase notesdb = new NotesDatabase();
                            await notesdb.DeleteNote(noteId);
                            await GetLocalNotes();
                        }
                    }
                    else
                    {
                        NotesDatabase notesdb = new NotesDatabase();
                        await notesdb.DeleteNote(noteId);
                        await GetLocalNotes();
                    }
                }                
            }            
        }
        /// <summary>
        /// A new LoginDatabase is created on each call, and the stored account is returned as is,
        /// possibly null.
        /// </summary>
        private async Task<UserAccount> GetLoggedInUser()
        {
            var logindb = new LoginDatabase();
            return await logindb.GetUserAccountAsync();
        }
    }
}
