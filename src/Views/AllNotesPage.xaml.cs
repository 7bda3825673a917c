/*
 * Shows the notes list: the view model gets this page's navigation and the page itself, and
 * tapping a note pushes an edit page for that note.
 */
using MelbeNor.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelbeNor.Models;

namespace MelbeNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllNotesPage : ContentPage
    {
        public AllNotesPage()
        {
            InitializeComponent();
            BindingContext = new AllNotesPageViewModel(Navigation, this);
        }

        private async void lvNotes_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvNotes.SelectedItem != null)
            {
                var note = e.SelectedItem as Note;
                if (note != null)
                {
                    await Navigation.PushAsync(new AddEditNotePage(note));
                    // Clearing the selection lets the same note be tapped again; the null
                    // selection event this raises re-enters the handler and stops at the null
                    // check.
                    lvNotes.SelectedItem = null;
                }
            }
        }
    }
}
