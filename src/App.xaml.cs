/*
 * Sets up the app root by registering the message and toast services, choosing a tablet or phone
 * home page inside MainPage, and swapping the main page when an app link arrives.
 */
using MelbeNor.Helpers;
using MelbeNor.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Services are registered before any page below is constructed.
            DependencyService.Register<IMessageService, MessageService>();
            DependencyService.Register<IToastService, ToastService>();

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainPage = new MainPage(new TabletHomePage());
            }
            else
            {
                MainPage = new MainPage(new HomePage());
            }
        }

        // App links: .../activate/{magstripId} opens the card activation, .../amenitysearch the amenity search
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // For example "/activate/12345/" trims to "activate/12345" and splits into two
            // segments; an empty path yields one empty segment, which matches nothing.
            var segments = uri.AbsolutePath.Trim('/').Split('/');

            if (segments.Length == 2 && segments[0].Equals("activate", StringComparison.OrdinalIgnoreCase))
            {
                MainPage = new MainPage(new ActivatePage(segments[1]));
            }
            else if (segments[0].Equals("amenitysearch", StringComparison.OrdinalIgnoreCase))
            {
                // Only the first segment is checked here, so extra segments are ignored; any other
                // link leaves MainPage unchanged.
                MainPage = new MainPage(new AmenitySearchPage());
            }
        }
    }
}
