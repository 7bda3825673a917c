using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutMenuPage : ContentPage
    {
        public FlyoutMenuPage()
        {
            // Creates lblCopyright, so it must run before the label is set.
            InitializeComponent();
            lblCopyright.Text = "Copyright (c) 1992-" + DateTime.Now.Year;
            BindingContext = new FlyoutMenuPageViewModel();
        }
    }
}
