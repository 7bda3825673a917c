/*
 * Drives the create-login form for a member who has already been located; its IdNumber and
 * LocatedAccount text come from the response passed in. Register validates the form, applies
 * CheckPassword, and calls RegisterAccount. On success it sends the user to LoginPage; otherwise
 * it fills ErrorMessage and sets IsErrorMessageVisible. CheckPassword and LoginExistsMessage are
 * public static and are also used by ActivatePageViewModel.
 */
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class CreateLoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared with ActivatePageViewModel, so both forms show the same text for an account that
        /// already has a login.
        /// </summary>
        public const string LoginExistsMessage = "A login already exists for this account.";

        private DataAccess da;
        private Page _Page;
        private int IdNumber;

        public INavigation Navigation { get; set; }

        public ICommand RegisterCommand { get; set; }

        #region Bindable Properties

        public string LocatedAccount { get; set; }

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

        private bool _IsErrorMessageVisible;
        public bool IsErrorMessageVisible
        {
            get { return _IsErrorMessageVisible; }
            set
            {
                _IsErrorMessageVisible = value;
                OnPropertyChanged(nameof(IsErrorMessageVisible));
            }
        }

        #endregion Bindable Properties

        public CreateLoginPageViewModel(INavigation navigation, Page page, LocateMemberResponse locatedMember)
        {
            Navigation = navigation;
            _Page = page;
            da = new DataAccess();
            // The response is read before any other check, so a null locatedMember throws here.
            IdNumber = locatedMember.IdNumber;
            LocatedAccount = locatedMember.LocatedAccount;

            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            RegisterCommand = new Command(async () =>
            {
                await Register();
            });
        }

        // The rules CreateLoginPage states; "" when the password passes.
        public static string CheckPassword(string password, string confirmPassword)
        {
            // Needs at least 8 characters, including a lowercase letter, an uppercase letter, a
            // digit and one of $!%*?&@; the dot does not match a line break. "Abcdef1!" passes,
            // while "abcdef1!" fails for lack of an uppercase letter. A null password throws
            // ArgumentNullException, and both callers reach this only after IsFormValid returns
            // true.
            if (!Regex.IsMatch(password, @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[$!%*?&@]).{8,}$"))
                return "Your password does not meet the minimum password requirements.";

            // Strength is checked first, so a weak password reports the requirements message even
            // when the two entries differ.
            if (password != confirmPassword)
                return "Your passwords do not match.";

            return "";
        }

        private async Task Register()
        {
            if (!ValidationHelper.IsFormValid(this, _Page))
                return;

            // An empty string means the password passed; the message label is then hidden, and
            // registration continues.
            ErrorMessage = CheckPassword(Password, ConfirmPassword);
            IsErrorMessageVisible = ErrorMessage != "";

            if (IsErrorMessageVisible)
                return;

            RegisterResponse response;

            try
            {
                response = await da.RegisterAccount(new RegisterAccountPayload { IdNumber = IdNumber, Email = EmailAddress, Password = Password });
            }
            catch (Exception)
            {
                // The exception is swallowed and replaced by an empty response, which is then
                // judged like a failed reply.
                response = new RegisterResponse();
            }

            if (response.Success)
            {
                Application.Current.MainPage = new MainPage(new LoginPage());
                return;
            }

            // On failure, HasLogin chooses between the login-exists message and a general retry
            // message.
            ErrorMessage = response.HasLogin ? LoginExistsMessage : "Unable to create your login, please try again.";
            IsErrorMessageVisible = true;
        }
    }
}
