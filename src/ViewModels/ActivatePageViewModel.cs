/*
 * Drives an activation form that starts from a magstrip id passed in by the caller; the user then
 * enters an email address and a password twice. Activate validates the form and looks up the
 * member. It stops if the member has no id, already has a login, or the password fails
 * CreateLoginPageViewModel.CheckPassword, and otherwise registers the account. On success the
 * activate view is hidden and the confirm view shown; each failure writes ErrorMessage and reveals
 * the page's label named lblError through ShowError.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class ActivatePageViewModel : BaseViewModel
    {
        private DataAccess da;
        private Page _Page;

        public INavigation Navigation { get; set; }

        public ICommand ActivateCommand { get; set; }
        public ICommand LoginCommand { get; set; }

        #region Bindable Properties

        [Required(ErrorMessage = "Magstrip ID is required")]
        public string MagstripId { get; set; }

        [Required(ErrorMessage = "Email Address is required")]
        public string EmailAddress { get; set; }

        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }

        [Required(ErrorMessage = "Confirm Password is required")]
        public string ConfirmPassword { get; set; }

        private string _ErrorMessage;
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                _ErrorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private bool _IsActivateViewVisible = true;
        public bool IsActivateViewVisible
        {
            get { return _IsActivateViewVisible; }
            set
            {
                _IsActivateViewVisible = value;
                OnPropertyChanged(nameof(IsActivateViewVisible));
            }
        }

        private bool _IsConfirmViewVisible;
        public bool IsConfirmViewVisible
        {
            get { return _IsConfirmViewVisible; }
            set
            {
                _IsConfirmViewVisible = value;
                OnPropertyChanged(nameof(IsConfirmViewVisible));
            }
        }

        #endregion Bindable Properties

        public ActivatePageViewModel(INavigation navigation, Page page, string magstripId)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            MagstripId = magstripId;

            // Online mode without a connection swaps the main page and returns before the commands
            // are created, so ActivateCommand and LoginCommand stay null.
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            ActivateCommand = new Command(async () =>
            {
                await Activate();
            });

            LoginCommand = new Command(() =>
            {
                Application.Current.MainPage = new MainPage(new LoginPage());
            });
        }

        private async Task Activate()
        {
            // An invalid form stops the attempt here, before any network call is made.
            if (!ValidationHelper.IsFormValid(this, _Page))
                return;

            // Clears the previous error and hides the label, so an old message is not left on
            // screen while the lookup runs.
            ErrorMessage = "";
            _Page.FindByName<Label>("lblError").IsVisible = false;

            LocateMemberResponse member;

            // Any exception from the lookup is handled the same way as a member that was not
            // found.
            try
            {
                member = await da.GetMemberByMagstripId(MagstripId);
            }
            catch (Exception)
            {
                member = null;
            }

            // An IdNumber of 0 also counts as not found, even when Success is true.
            if (member == null || !member.Success || member.IdNumber == 0)
            {
                ShowError("Unable to locate your account, please try again.");
                return;
            }

            // This check runs before the password check, so an existing login is reported whatever
            // password was typed.
            if (member.HasLogin)
            {
                ShowError(CreateLoginPageViewModel.LoginExistsMessage);
                return;
            }

            // CheckPassword returns an empty string when both its rules pass.
            string passwordError = CreateLoginPageViewModel.CheckPassword(Password, ConfirmPassword);

            if (passwordError != "")
            {
                ShowError(passwordError);
                return;
            }

            RegisterResponse response;

            try
            {
                response = await da.RegisterAccount(new RegisterAccountPayload { IdNumber = member.IdNumber, Email = EmailAddress, Password = Password });
            }
            catch (Exception)
            {
                // The exception is swallowed and replaced by an empty response, which the checks
                // below then handle.
                response = new RegisterResponse();
            }

            if (response.Success)
            {
                // These two flags switch the form out and the confirmation in.
                IsActivateViewVisible = false;
                IsConfirmViewVisible = true;
                return;
            }

            // When registration fails, HasLogin decides between the shared login-exists message
            // and a general retry message.
            ShowError(response.HasLogin ? CreateLoginPageViewModel.LoginExistsMessage : "Unable to create your login, please try again.");
        }

        /// <summary>
        /// Relies on the page containing a Label named lblError; FindByName returns null otherwise,
        /// and setting IsVisible would then throw NullReferenceException.
        /// </summary>
        private void ShowError(string message)
        {
            ErrorMessage = message;
            _Page.FindByName<Label>("lblError").IsVisible = true;
        }
    }
}
