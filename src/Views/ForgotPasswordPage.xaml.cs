using MelbeNor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ForgotPasswordPage : ContentPage
{
	public ForgotPasswordPage()
	{
		InitializeComponent();
		BindingContext = new ForgotPasswordPageViewModel(Navigation, this);
	}

	protected override bool OnBackButtonPressed()
	{
	    // Check if there are pages in the navigation stack
	    if (Navigation.NavigationStack.Count > 1)
	    {
	        return base.OnBackButtonPressed(); // Perform default back navigation
	    }
        else
        {
        ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
	    // Returning true consumes the back press, so the root page opens the flyout menu instead
	    // of closing the app.
	    return true;
	    }
	}
}
}
