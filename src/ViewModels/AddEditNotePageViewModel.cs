/*
 * Edits an existing campground note or creates a new one, reading and saving through either
 * DataAccess or the local NotesDatabase. A NoteId of 0 marks a new note: nothing is loaded and the
 * view goes straight to Success. Otherwise offline mode, a missing user account or a logged-out
 * user reads from the local database, and a logged-in user reads by id through da. SaveNote
 * follows the same routing after a confirmation dialog. It then shows a toast, sends
 * "notesRefresh" and pops the page. The choice between remote and local saving depends on the
 * UserAccount that InitializeAsync stored.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class AddEditNotePageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        /// <summary>
        /// Filled by InitializeAsync only when not in offline mode; SaveNote saves locally whenever
        /// this is null or not logged in.
        /// </summary>
        private UserAccount UserAccount;
        private Note note;
        private readonly IMessageService _messageService;
        public Task Initialization { get; private set; }
        public INavigation Navigation { get; set; }
        public ICommand SaveNoteCommand { get; set; }
        private Note _Note;

        public Note Note
        {
            get { return _Note; }
            set
            {
                _Note = value;
                OnPropertyChanged(nameof(Note));
            }
        }
        /// <summary>
        /// Text the user edits, kept apart from Note: a remote save sends it in the payload, while
        /// a local save first copies it into Note.
        /// </summary>
        private string _NoteText;

        public string NoteText
        {
            get { return _NoteText; }
            set
            {
                _NoteText = value;
                OnPropertyChanged(nameof(NoteText));
            }
        }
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

        /// <summary>
        /// The note passed in must not be null, because InitializeAsync reads Note.NoteId before
        /// anything else.
        /// </summary>
        public AddEditNotePageViewModel(INavigation navigation, Note note)
        {
            Note = note;
            da = new DataAccess();
            Navigation = navigation;
            _messageService = DependencyService.Get<IMessageService>();

            if (!OfflineMode)
            {
                if (IsNotConnected)
                {
                    Application.Current.MainPage = new MainPage(new NoInternetPage());
                }
                else
                {
                    SaveNoteCommand = new Command(async () => await SaveNote());
                    Initialization = InitializeAsync();
                }
            }
            else
            {
                SaveNoteCommand = new Command(async () => await SaveNote());
                Initialization = InitializeAsync();
            }
        }
        private async Task InitializeAsync()
        {
            // Non-zero ids load an existing note; zero skips loading, so a new note starts with
            // empty NoteText.
            if(Note.NoteId != 0)
            {
                if (OfflineMode) //offline mode
                {
                    await GetLocalNote();
                }
                else
                {
                    UserAccount = await GetLoggedInUser();
                    if (UserAccount != null)
                    {
                        if (UserAccount.IsLoggedIn)
                        {
                            // Note is replaced by the fetched note. If that is null, NoteText
                            // becomes null through the null-conditional and the state becomes
                            // Empty.
                            Note = await da.GetUserCampgroundNoteById(Note.NoteId);
                            NoteText = Note?.NoteText;
                            if (Note != null)
                            {
                                CurrentState = LayoutState.Success;
                            }
                            else
                            {
                                CurrentState = LayoutState.Empty;
                            }
                        }
                        else //get local note if user is not logged in
                        {
                            await GetLocalNote();
                        }
                    }
                    else //get local note
                    {
                        await GetLocalNote();
                    }
                }
            }
            else
            {
                // For a new note the user account is still loaded when online, so SaveNote can
                // choose the remote path; in offline mode UserAccount stays null.
                if(!OfflineMode)
                {
                    UserAccount = await GetLoggedInUser();
                }
                CurrentState = LayoutState.Success;
            }
        }
        private async Task<UserAccount> GetLoggedInUser()
        {
            var logindb = new LoginDatabase();
            return await logindb.GetUserAccountAsync();
        }
        private async Task GetLocalNote()
        {
            var notesdb = new NotesDatabase();
            // Looks the note up by the current Note's id; a null result replaces Note with null
            // and shows Empty.
            Note = await notesdb.GetNoteById(Note.NoteId);
            NoteText = Note?.NoteText;
            if (Note != null)
            {
                CurrentState = LayoutState.Success;
            }
            else
            {
                CurrentState = LayoutState.Empty;
            }
        }
        private async Task SaveNote()
        {
            var confirm = await _messageService.ShowConfirmationDialogAsync("Campground Note", "Are you sure you want to save?");
            if(confirm)
            {
                if (OfflineMode) // Offline mode, local notes
                {
                    await SaveLocalNote();
                }
                else
                {
                    if (UserAccount != null)
                    {
                        if (UserAccount.IsLoggedIn)
                        {
                            // The payload takes the ids from Note and the text from NoteText; the
                            // Note object itself keeps its old text on this path.
                            UserCampgroundNotePayload up = new UserCampgroundNotePayload();
                            up.NoteId = Note.NoteId;
                            up.LoginId = UserAccount.LoginId;
                            up.IdNumber = Note.IdNumber;
                            up.NoteText = NoteText;
                            await da.SaveUserCampgroundNote(up);
                            DependencyService.Get<IToastService>().LongAlert("Note saved!");
                            // AllNotesPageViewModel subscribes to this message and reloads its
                            // list, so the message is sent before leaving the page.
                            MessagingCenter.Send<AddEditNotePageViewModel>(this, "notesRefresh");
                            await Navigation.PopAsync();
                        }
                        else // User is not logged in, save locally
                        {
                            await SaveLocalNote();
                        }
                    }
                    else // User not logged in, save locally
                    {
                        await SaveLocalNote();
                    }
                }                
            }
        }
        private async Task SaveLocalNote()
        {
            var notesdb = new NotesDatabase();
            // The local store saves the whole Note, so the edited text has to be copied in before
            // SaveNote.
            Note.NoteText = NoteText;
            await notesdb.SaveNote(Note);
            DependencyService.Get<IToastService>().LongAlert("Note saved!");
            MessagingCenter.Send<AddEditNotePageViewModel>(this, "notesRefresh");
            await Navigation.PopAsync();
        }
    }
}
