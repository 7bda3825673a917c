/*
 * Loads one member's commissions once at construction and moves the layout state from Loading to
 * Success or Empty, depending on whether any commissions came back. With offline mode off and no
 * connection, it instead switches the app to the no-internet page and starts no load.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class MemberCommissionsPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;
        private int IdNumber;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        private ObservableCollection<Commission> _Commissions;
        public ObservableCollection<Commission> Commissions
        {
            get
            {
                return _Commissions;
            }
            set
            {
                _Commissions = value;
                OnPropertyChanged("Commissions");
            }
        }

        /// <summary>
        /// Starts at Loading, so the view shows its loading layout until InitializeAsync sets the
        /// final state.
        /// </summary>
        private LayoutState _CurrentState = LayoutState.Loading;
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

        public MemberCommissionsPageViewModel(INavigation navigation, Page page, int idNumber)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            // The ID is stored before the connectivity check so InitializeAsync can read it later.
            IdNumber = idNumber;

            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            // Stays null on the early-return path, since no load is started there.
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            Commissions = await da.GetMemberCommissions(IdNumber);

            // Count is read right after the assignment; an empty list gives Empty and anything
            // else gives Success.
            if (Commissions.Count > 0)
            {
                CurrentState = LayoutState.Success;
            }
            else
            {
                CurrentState = LayoutState.Empty;
            }
        }
    }
}
