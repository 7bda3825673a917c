/*
 * Loads the testimonials for one campground id through DataAccess and reports Success or Empty
 * through CurrentState. When online mode is on and there is no connection, the constructor swaps
 * the main page for NoInternetPage and never sets Initialization.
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
    public class CampgroundTestimonialsPageViewModel : BaseViewModel, IAsyncInitialization
    {
        private DataAccess da;
        private int IdNumber;

        public Task Initialization { get; private set; }

        #region Bindable Properties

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

        private ObservableCollection<Testimonial> _Testimonials;
        public ObservableCollection<Testimonial> Testimonials
        {
            get { return _Testimonials; }
            set
            {
                _Testimonials = value;
                OnPropertyChanged(nameof(Testimonials));
            }
        }

        #endregion Bindable Properties

        public CampgroundTestimonialsPageViewModel(int idNumber)
        {
            da = new DataAccess();
            IdNumber = idNumber;

            // Only online mode is blocked here; in offline mode InitializeAsync still calls
            // DataAccess.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            Initialization = InitializeAsync();
        }

        /// <summary>
        /// There is no try/catch, so a failure in the call faults the Initialization task and
        /// CurrentState stays at Loading.
        /// </summary>
        private async Task InitializeAsync()
        {
            Testimonials = await da.GetCampgroundTestimonials(IdNumber);
            // Zero testimonials gives the Empty layout instead of an empty list.
            CurrentState = Testimonials.Count > 0 ? LayoutState.Success : LayoutState.Empty;
        }
    }
}
