/*
 * Builds the entries of the app's flyout navigation menu, each pairing a title and icon with the
 * page type to open. The constructor builds the list once and then rebuilds it whenever an
 * OfflineDataSettingsPageViewModel sends a "reload" message, so the menu follows the OfflineMode
 * value inherited from the base view model. Both modes produce the same ten entries in the same
 * order. Offline mode differs only in tagging three of them with a visible "ONLINE ONLY" label,
 * while still keeping their target pages.
 */
using MelbeNor.Models;
using MelbeNor.Views;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace MelbeNor.ViewModels
{
    public class FlyoutMenuPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field, replaced by a new collection on every rebuild rather than cleared.
        /// </summary>
        private ObservableCollection<FlyoutPageItem> _FlyoutPageItems;

        /// <summary>
        /// The setter raises a change notification for the whole property, so a view bound to it
        /// picks up the new collection. Individual additions are signalled by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<FlyoutPageItem> FlyoutPageItems
        {
            get { return _FlyoutPageItems; }
            set
            {
                _FlyoutPageItems = value;
                OnPropertyChanged(nameof(FlyoutPageItems));
            }
        }

        #region Constructors

        /// <summary>
        /// Builds the menu before subscribing, so the list is populated even if no settings message
        /// ever arrives.
        /// </summary>
        public FlyoutMenuPageViewModel()
        {
            SetupFlyoutMenu();

            // Listen for settings change and rebuild menu when they change
            MessagingCenter.Subscribe<OfflineDataSettingsPageViewModel>(this, "reload", (sender) =>
            {
                // The sender is ignored and OfflineMode is read again at this moment, so the
                // message must be sent after the setting has changed for the menu to reflect it.
                SetupFlyoutMenu();
            });
        }

        #endregion

        /// <summary>
        /// Public, so it can also be called directly. Each call discards the previous list along
        /// with any state held on its items.
        /// </summary>
        public void SetupFlyoutMenu()
        {
            // Assigning through the property, not the field, notifies bindings before any item is
            // added. The following Add calls then raise collection-change events on the new
            // instance.
            FlyoutPageItems = new ObservableCollection<FlyoutPageItem>();

            // OfflineMode is read once per rebuild, and no entry checks it again afterwards.
            if (OfflineMode)
            {

                #region AvailableOffline

                // In this branch, the entries that need a connection (Find Parks Nearby, Trip
                // Routing, My Account) are still added with their target page. They are only
                // marked by SecondaryText with IsSecondaryTextVisible set, and nothing here
                // disables them.
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Home",
                    IconSource = "nav_home.png",
                    TargetType = typeof(HomePage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Campgrounds",
                    IconSource = "nav_campgrounds.png",
                    TargetType = typeof(CountriesPage)
                });

                // Unavailable
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Find Parks Nearby",
                    IconSource = "nav_parksnearby.png",
                    TargetType = typeof(ParksNearbyPage),
                    SecondaryText = "ONLINE ONLY",
                    IsSecondaryTextVisible = true
                });

                // Unavailable
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Trip Routing",
                    IconSource = "nav_triprouting.png",
                    TargetType = typeof(TripRoutingPage),
                    SecondaryText = "ONLINE ONLY",
                    IsSecondaryTextVisible = true
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Favorites",
                    IconSource = "nav_favorites.png",
                    TargetType = typeof(FavoritesPage)
                });

                // Unvailable
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "My Account",
                    IconSource = "nav_login.png",
                    TargetType = typeof(LoginPage),
                    SecondaryText = "ONLINE ONLY",
                    IsSecondaryTextVisible = true
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "My Campground Notes",
                    IconSource = "nav_notes.png",
                    TargetType = typeof(AllNotesPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Visited Campgrounds",
                    IconSource = "nav_visited.png",
                    TargetType = typeof(MyRecentlyVisitedCGs)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Offline Data Settings",
                    IconSource = "nav_settings.png",
                    TargetType = typeof(OfflineDataSettingsPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "More",
                    IconSource = "nav_more.png",
                    TargetType = typeof(MorePage)
                });

                #endregion

            }
            else
            {

                #region Online

                // Mirrors the offline list entry for entry, without secondary text, so each page
                // keeps the same index in both modes.
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Home",
                    IconSource = "nav_home.png",
                    TargetType = typeof(HomePage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Campgrounds",
                    IconSource = "nav_campgrounds.png",
                    TargetType = typeof(CountriesPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Find Parks Nearby",
                    IconSource = "nav_parksnearby.png",
                    TargetType = typeof(ParksNearbyPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Trip Routing",
                    IconSource = "nav_triprouting.png",
                    TargetType = typeof(TripRoutingPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Favorites",
                    IconSource = "nav_favorites.png",
                    TargetType = typeof(FavoritesPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "My Account",
                    IconSource = "nav_login.png",
                    TargetType = typeof(LoginPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "My Campground Notes",
                    IconSource = "nav_notes.png",
                    TargetType = typeof(AllNotesPage)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Visited Campgrounds",
                    IconSource = "nav_visited.png",
                    TargetType = typeof(MyRecentlyVisitedCGs)
                });

                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "Offline Data Settings",
                    IconSource = "nav_settings.png",
                    TargetType = typeof(OfflineDataSettingsPage)
                });

                // Last entry in both lists. A new page has to be added to both branches to keep
                // the two menus aligned.
                FlyoutPageItems.Add(new FlyoutPageItem
                {
                    Title = "More",
                    IconSource = "nav_more.png",
                    TargetType = typeof(MorePage)
                });

                #endregion

            }
        }
    }
}
