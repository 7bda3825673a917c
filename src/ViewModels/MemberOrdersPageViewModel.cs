/*
 * Fetches one member's orders once at construction and switches the layout from Loading to Success
 * when orders exist, or to Empty when none do. With offline mode off and no connection, it
 * switches the app to the no-internet page and skips the fetch.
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
    public class MemberOrdersPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private Page _Page;
        private int IdNumber;

        public INavigation Navigation { get; set; }
        public Task Initialization { get; private set; }

        private ObservableCollection<MemberOrder> _MemberOrders;
        public ObservableCollection<MemberOrder> MemberOrders
        {
            get
            {
                return _MemberOrders;
            }
            set
            {
                _MemberOrders = value;
                OnPropertyChanged("MemberOrders");
            }
        }

        /// <summary>
        /// Begins at Loading so the loading layout shows while the orders request is in flight.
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

        public MemberOrdersPageViewModel(INavigation navigation, Page page, int idNumber)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            // Saved for InitializeAsync, which reads it after the constructor has started the
            // task.
            IdNumber = idNumber;

            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            // Left unset when the constructor returns early, because no fetch is started on that
            // path.
            Initialization = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            MemberOrders = await da.GetMemberOrders(IdNumber);

            // The list is checked as soon as it is assigned; zero orders select Empty and one or
            // more select Success.
            if (MemberOrders.Count > 0)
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
