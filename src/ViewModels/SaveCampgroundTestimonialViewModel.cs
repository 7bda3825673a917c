/*
 * Drives a modal form that submits a testimonial for the campground identified by idNumber. Each
 * of the four form properties carries a Required message, and ValidationHelper checks them before
 * anything is sent. A successful save thanks the user and closes the modal; a failed one shows an
 * alert and keeps the form open so the user can try again.
 */
using MelbeNor.Helpers;
using MelbeNor.Views;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class SaveCampgroundTestimonialViewModel : BaseViewModel
    {
        private DataAccess da;
        private Page _Page;
        private int IdNumber;

        public INavigation Navigation { get; set; }

        public ICommand SaveTestimonialCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        #region Form Properties

        [Required(ErrorMessage = "First Name is required")]
        public string FirstName { get; set; }

        [Required(ErrorMessage = "Last Name is required")]
        public string LastName { get; set; }

        [Required(ErrorMessage = "Email is required")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Testimonial is required")]
        public string Comment { get; set; }

        #endregion Form Properties

        public SaveCampgroundTestimonialViewModel(Page page, int idNumber)
        {
            _Page = page;
            Navigation = page.Navigation;
            da = new DataAccess();
            IdNumber = idNumber;

            // Outside offline mode and without a connection, the main page is replaced and the
            // constructor returns before the save and cancel commands are created.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            SaveTestimonialCommand = new Command(async () =>
            {
                await SaveTestimonial();
            });

            CancelCommand = new Command(async () =>
            {
                await Navigation.PopModalAsync();
            });
        }

        private async Task SaveTestimonial()
        {
            if (!ValidationHelper.IsFormValid(this, _Page))
                return;

            // The DataAccess call reports success as a bool. The modal is popped only after the
            // user dismisses the thank-you alert.
            if (await da.SaveCampgroundTestimonial(IdNumber, FirstName, LastName, Email, Comment))
            {
                await _Page.DisplayAlert("Campground Testimonial", "Thank you, your testimonial has been submitted.", "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await _Page.DisplayAlert("Campground Testimonial", "Unable to save your testimonial, please try again.", "OK");
            }
        }
    }
}
