/*
 * Shows the given photo strings in a collection view and closes by popping the modal stack, so it
 * expects to have been pushed modally.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoViewerPage : ContentPage
    {
        public PhotoViewerPage(List<string> photos)
        {
            InitializeComponent();
            cvPhotos.ItemsSource = photos;
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
