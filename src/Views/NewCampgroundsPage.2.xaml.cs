using MelbeNor.Models;
using MelbeNor.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCampgroundsPage : ContentPage
    {
        private MagicService _magicService = new MagicService();
        private List<AmpgroundItem> _allNewCampgrounds = new List<AmpgroundItem>();
        private List<AmpgroundItem> _filteredCampgrounds = new List<AmpgroundItem>();

        public NewCampgroundsPage()
        {
            InitializeComponent();

            lvCampgrounds.ItemsSource = _filteredCampgrounds;
        }
    }
}
