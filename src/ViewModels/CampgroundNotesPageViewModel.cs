/*
 * Backs a page that lists one campground's notes, reading them either from the local NotesDatabase
 * or through DataAccess. The constructor wires the add and delete commands, subscribes to a
 * "notesRefresh" message and starts InitializeAsync, whose task is exposed as Initialization.
 * Notes load locally when OfflineMode is set or when LoginDatabase has no logged-in account;
 * otherwise DataAccess returns them by the campground's IdNumber and the account's LoginId. Each
 * load ends by setting CurrentState to Success or Empty from the note count, which moves the
 * layout out of Loading.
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
    public class CampgroundNotesPageViewModel :  BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        #region Properties
        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }
        public ICommand DeleteNoteCommand { get; set; }
        public ICommand AddNoteCommand { get; set; }
        /// <summary>
        /// Starts as Loading, so the page shows its loading view until the first load sets Success
        /// or Empty.
        /// </summary>
        private LayoutState _CurrentState = LayoutState.Loading;
        private Page _Page;
        /// <summary>
        /// Set only by InitializeAsync when not in OfflineMode, so it stays null until that load
        /// reaches GetLoggedInUser; the commands treat null like a logged-out account.
        /// </summary>
        private UserAccount UserAccount;
        private readonly IMessageService _messageService;
        Campground Campground;
        public LayoutState CurrentState
        {
            get { return _CurrentState; }
            set
            {
                this._CurrentState = value;
                OnPropertyChanged("CurrentState");
            }
        }
        private string _CustomState;

        public string CustomState
        {
            get { return _CustomState; }
            set
            {
                _CustomState = value;
                OnPropertyChanged("CustomState");
            }
        }
        private ObservableCollection<Note> _Notes;

        public ObservableCollection<Note> Notes
        {
            get { return _Notes; }
            set { _Notes = value;
                OnPropertyChanged("Notes");
            }
        }
        private Note _SelectedNote;

        public Note SelectedNote
        {
            get { return _SelectedNote; }
            set { _SelectedNote = value;
                OnPropertyChanged("SelectedNote");
            }
        }



        #endregion
        public CampgroundNotesPageViewModel(INavigation navigation, Page page, Campground campground)
        {
            this.Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            _messageService = DependencyService.Get<IMessageService>();
            Campground = campground;
            
            // Online mode without a connection swaps the main page and returns early, so the
            // commands, the refresh subscription and Initialization are never set for this
            // instance.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }
            // The command parameter is the id of the note to delete.
            DeleteNoteCommand = new Command<int>(async x => await DeleteNote(x));
            // Builds an unsaved note, with NoteId 0, that is prefilled from the campground, then
            // opens the editor on it.
            AddNoteCommand = new Command(async () =>
            {
                Note Note = new Note();
                Note.NoteId = 0;
                // LoginId gets the account's id only when not offline and the account exists and
                // is logged in; every other case gives 0, which matches the cases that read notes
                // from the local database.
                if(OfflineMode)
                {
                    Note.LoginId = 0;
                }
                else
                {
                    if(UserAccount != null)
                    {
                        if (UserAccount.IsLoggedIn)
                        {
                            Note.LoginId = UserAccount.LoginId;
                        }
                        else
                        {
                            Note.LoginId = 0;
                        }
                    }
                    else
                    {
                        Note.LoginId = 0;
                    }
                }
                Note.IdNumber = Campground.IdNumber;
                Note.NoteText = "";
                Note.DateSaved = DateTime.Now;
                Note.StrDateSaved = Note.DateSaved.ToShortDateString();
                Note.State = Campground.Abrv;
                Note.City = Campground.City;
                Note.Campground = Campground.Name;
                // For example, City "Springfield" and Abrv "IL" give "Springfield, IL".
                Note.Location = Campground.City + ", " + Campground.Abrv;
                Note.RegRates = Campground.RegRates;
                Note.PARates = Campground.PARates;
                // The campground's first photo becomes the note's image; with no photos, the
                // bundled logo file is used instead.
                if(Campground.Photos.Count > 0)
                {
                    Note.Photo = Campground.Photos[0];
                }
                else
                {
                    Note.Photo = "circle_logo.png";
                }
                await Navigation.PushAsync(new AddEditNotePage(Note));
            });
            

            

            // When the editor's view model sends "notesRefresh", the notes reload, and
            // Initialization is replaced by the new load's task.
            MessagingCenter.Subscribe<AddEditNotePageViewModel>(this, "notesRefresh", (sender) =>
            {
                Initialization = InitializeAsync();
            });   
         

            
            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Picks the same store that AddNoteCommand and DeleteNote pick, so the list matches where
        /// notes are saved and deleted.
        /// </summary>
        private async Task InitializeAsync()
        {
            if (OfflineMode)
            {
                await PopulateNotesOffline();
            }
            else
            {
                UserAccount = await GetLoggedInUser();
                if(UserAccount != null)
                {
                    if(UserAccount.IsLoggedIn)
                    {
                        // The remote list is keyed by both campground and login, so it holds only
                        // this user's notes for this campground.
                        Notes = await da.GetNotesByCampgroundId(Campground.IdNumber, UserAccount.LoginId);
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
                        await PopulateNotesOffline();
                    }
                }
                else
                {
                    await PopulateNotesOffline();
                }
            }
            
        }

        /// <summary>
        /// Does nothing unless the user confirms. After a confirmed delete, the note is removed
        /// from the store chosen by the same OfflineMode and login checks as InitializeAsync, and
        /// the list is then reloaded from that store.
        /// </summary>
        private async Task DeleteNote(int noteId)
        {
            bool answer = await _messageService.ShowConfirmationDialogAsync("Campground Notes", "Are you sure you want to delete this note?");
            if (answer)
            {
                // Shows the loading view while the delete and reload run; each branch below ends
                // by setting Success or Empty.
                CurrentState = LayoutState.Loading;
                if (OfflineMode)
                {
                    var notedb = new NotesDatabase();
                    await notedb.DeleteNote(noteId);
                    await PopulateNotesOffline();
                }
                else
                {
                    if(UserAccount != null)
                    {
                        if (UserAccount.IsLoggedIn)
                        {
                            await da.DeleteUserCampgroundNote(noteId);
                            Notes = await da.GetNotesByCampgroundId(Campground.IdNumber, UserAccount.LoginId);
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
                            var notedb = new NotesDatabase();
                            await notedb.DeleteNote(noteId);
                            await PopulateNotesOffline();
                        }
                    }
                    else
                    {
                        var notedb = new NotesDatabase();
                        await notedb.DeleteNote(noteId);
                        await PopulateNotesOffline();
                    }
                    
                }
                
            }
           
        }

        /// <summary>
        /// Reads every locally stored note for this campground, with no login filter, and sets
        /// Success or Empty from the count.
        /// </summary>
        private async Task PopulateNotesOffline()
        {
            NotesDatabase db = new NotesDatabase();
            Notes = await db.GetNotesForCampgroundId(Campground.IdNumber);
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
        /// Returns the account stored in LoginDatabase; callers treat a null result the same as a
        /// logged-out account.
        /// </summary>
        private async Task<UserAccount> GetLoggedInUser()
        {
            LoginDatabase db = new LoginDatabase();
            return await db.GetUserAccountAsync();
        }
    }
}
