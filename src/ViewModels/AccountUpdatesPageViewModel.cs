/*
 * Loads a member's account updates for the id passed to the constructor and lets the user delete
 * one after a confirmation dialog. The constructor either redirects to a no-internet page, when
 * not in offline mode and not connected, or creates the delete command and starts the first load,
 * keeping the task in Initialization. Loading and deleting both finish by fetching the whole list
 * again from DataAccess. They then map its count to a Success or Empty layout state for the view.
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
    public class AccountUpdatesPageViewModel : BaseViewModel, IAsyncInitialization
    {
        DataAccess da;
        public INavigation Navigation { get; set; }
        private Page _Page;
        /// <summary>
        /// Member id that scopes every fetch in this class; it is set once, in the constructor.
        /// </summary>
        private int IdNumber;
        private readonly IMessageService _messageService;
        private ObservableCollection<MemberAccountUpdate> _AccountUpdates;
        public ICommand DeleteAccountUpdateCommand { get; set; }
        public Task Initialization { get; private set; }

        #region Properties
        public ObservableCollection<MemberAccountUpdate> AccountUpdates
        {
            get => _AccountUpdates;
            set
            {
                _AccountUpdates = value;
                OnPropertyChanged(nameof(AccountUpdates));
            }
        }
        /// <summary>
        /// Starts at Loading so the view shows its loading layout until InitializeAsync or a delete
        /// sets Success or Empty.
        /// </summary>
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
        #endregion

        public AccountUpdatesPageViewModel(INavigation navigation, Page page, int idNumber)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            IdNumber = idNumber;
            _messageService = DependencyService.Get<IMessageService>();
            // In the no-connection branch the main page is replaced and neither
            // DeleteAccountUpdateCommand nor Initialization is assigned, so both stay null.
            if (!OfflineMode)
            {
                if (IsNotConnected)
                {
                    Application.Current.MainPage = new MainPage(new NoInternetPage());
                }
                else
                {
                    DeleteAccountUpdateCommand = new Command<int>(async (x) => await DeleteAccountUpdateAsync(x));
                    Initialization = InitializeAsync();
                }
            }
            else
            {
                DeleteAccountUpdateCommand = new Command<int>(async (x) => await DeleteAccountUpdateAsync(x));
                Initialization = InitializeAsync();
            }
        }
        /// <summary>
        /// Declining the dialog changes nothing. After a confirmed delete, the list is fetched
        /// again from da instead of the item being removed locally, so the displayed list is
        /// whatever GetMemberAccountUpdates returns.
        /// </summary>
        private async Task DeleteAccountUpdateAsync(int accountUpdateId)
        {
            var confirm = await _messageService.ShowConfirmationDialogAsync("Account Updates", "Are you sure you want to delete?");
            if (confirm)
            {
                CurrentState = LayoutState.Loading;
                await da.DeleteMemberAccountUpdate(accountUpdateId);
                AccountUpdates = await da.GetMemberAccountUpdates(IdNumber);
                // Count above zero gives Success; for example, deleting the only update leaves a
                // count of 0 and gives Empty.
                if (AccountUpdates.Count > 0)
                    CurrentState = LayoutState.Success;
                else
                    CurrentState = LayoutState.Empty;
            }
        }
        /// <summary>
        /// Runs from the constructor; awaiting Initialization waits for AccountUpdates and
        /// CurrentState to be set.
        /// </summary>
        private async Task InitializeAsync()
        {
            AccountUpdates = await da.GetMemberAccountUpdates(IdNumber);
            if (AccountUpdates.Count > 0)
                CurrentState = LayoutState.Success;
            else
                CurrentState = LayoutState.Empty;
        }
    }
}
