/*
 * Builds the card image address from DataAccess.BaseUrl, "idcard/" and the ID number, so ID 123
 * gives BaseUrl followed by idcard/123, unless the app must first move to the no-internet page.
 */
using MelbeNor.Helpers;
using MelbeNor.Views;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class MemberCardPageViewModel : BaseViewModel
    {
        private string _CardImageSource;
        public string CardImageSource
        {
            get
            {
                return _CardImageSource;
            }
            set
            {
                _CardImageSource = value;
                OnPropertyChanged("CardImageSource");
            }
        }

        public MemberCardPageViewModel(int idNumber)
        {
            if (!OfflineMode && IsNotConnected)
            {
                Application.Current.MainPage = new MainPage(new NoInternetPage());
                return;
            }

            CardImageSource = DataAccess.BaseUrl + "idcard/" + idNumber;
        }
    }
}
