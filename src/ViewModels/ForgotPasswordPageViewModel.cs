/*
 * Backs the forgot-password screen. The command validates the entered email address and asks
 * DataAccess to save a password token for it. On success it swaps the reset form for a
 * confirmation view; otherwise it shows an error message. The two visibility flags are always
 * changed together.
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
    public class ForgotPasswordPageViewModel : BaseViewModel
    {
        #region Properties

        public INavigation Navigation { get; set; }
        private Page _Page;
        private DataAccess da;

        #region Commands

        public ICommand PasswordResetCommand { get; set; }
        #endregion

        #region Form Properties

        [Required(ErrorMessage = "Email address is required")]
        public string EmailAddress { get; set; }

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

        private bool _IsResetViewVisible;

        public bool IsResetViewVisible
        {
            get { return _IsResetViewVisible; }
            set
            {
                _IsResetViewVisible = value;
                OnPropertyChanged(nameof(IsResetViewVisible));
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


        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// If online mode is in use without a connection, the main page is replaced and the
        /// constructor returns early. This leaves both views hidden and PasswordResetCommand
        /// unassigned.
        /// </summary>
        public ForgotPasswordPageViewModel(INavigation navigation, Page page)
        {
            Navigation = navigation;
            _Page = page;

            da = new DataAccess();

            // Show the no-internet page when online mode is used without a connection
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            IsResetViewVisible = true;
            IsConfirmViewVisible = false;

            PasswordResetCommand = new Command(async () =>
            {
                await Submit();
            });
        }

        #endregion

        #region Methods

        private async Task Submit()
        {
            // When validation fails nothing else runs, so an earlier error message stays as it
            // was.
            if (!ValidationHelper.IsFormValid(this, _Page))
                return;

            // Clears any earlier error before the await, so a stale message is not shown while the
            // request is pending.
            ErrorMessage = "";
            IsErrorMessageVisible = false;

            var tokenSaved = await da.SavePasswordToken(EmailAddress);

            // Only a true result switches views. A false result leaves the reset form in place and
            // shows the message below it.
            if (tokenSaved)
            {
                IsResetViewVisible = false;
                IsConfirmViewVisible = true;
                return;
            }

            ErrorMessage = "Unable to locate your account, please check your email address and try again.";
            IsErrorMessageVisible = true;
        }

        #endregion
    }
}
