/*
 * Builds the page's view tree in code. A grid, switched by StateLayout, shows one of five views
 * (loading, success, empty, error, or the custom "NoOfflineData" view), chosen by the bound
 * CurrentState and CustomState. Data and commands come from the binding context through bound
 * property paths. The fields lvCampgrounds, ddlCities, ddlSort, btnApply and btnCancel exist only
 * after InitializeComponent runs. CreateOfflineBanner is called twice because a view can have only
 * one parent.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using FFImageLoading.Forms;
using MelbeNor.Controls;
using MelbeNor.ViewModels;
namespace MelbeNor.Views
{
    public partial class StatePage : ContentPage
    {
        public StatePage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InvertedBoolConverter", new InvertedBoolConverter());
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var toolbarItem = new ToolbarItem();
            toolbarItem.SetBinding(MenuItem.TextProperty, "ToolBarItemText");
            toolbarItem.SetBinding(MenuItem.CommandProperty, "ToolBarItemCommand");
            ToolbarItems.Add(toolbarItem);

            var mainGrid = new Grid { BackgroundColor = Color.White };
            mainGrid.SetBinding(StateLayout.CurrentStateProperty, "CurrentState");
            mainGrid.SetBinding(StateLayout.CurrentCustomStateKeyProperty, "CustomState");
            mainGrid.SetValue(StateLayout.AnimateStateChangesProperty, true);
            var stateViews = (IList<StateView>)mainGrid.GetValue(StateLayout.StateViewsProperty);

            // Loading
            var loadingView = new StateView { StateKey = LayoutState.Loading, VerticalOptions = LayoutOptions.FillAndExpand };
            loadingView.Content = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)Application.Current.Resources["PARed"]
            };
            stateViews.Add(loadingView);

            // Success
            var successView = new StateView { StateKey = LayoutState.Success, VerticalOptions = LayoutOptions.FillAndExpand };
            var successLayout = new StackLayout();

            var mapView = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
            mapView.SetBinding(ContentView.ContentProperty, "Map");
            mapView.SetBinding(IsVisibleProperty, "IsMapVisible");
            successLayout.Children.Add(mapView);

            var listGrid = new Grid();
            listGrid.SetBinding(IsVisibleProperty, "IsListVisible");
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lvCampgrounds = new ListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.Single };
            lvCampgrounds.SetBinding(ListView.SelectedItemProperty, "SelectedCampground");
            lvCampgrounds.SetBinding(ListView.ItemsSourceProperty, "DisplayCampgrounds");
            lvCampgrounds.ItemSelected += lvCampgrounds_ItemSelected;
            Grid.SetRow(lvCampgrounds, 0);
            Grid.SetColumn(lvCampgrounds, 0);

            var headerLayout = new StackLayout();
            var countLabel = new Label
            {
                Padding = new Thickness(5),
                TextColor = Color.Black,
                BackgroundColor = Color.FromRgb(233, 236, 239),
                HorizontalTextAlignment = TextAlignment.Center
            };
            countLabel.SetBinding(Label.TextProperty, "CampgroundCount");
            headerLayout.Children.Add(countLabel);
            var filterSortButton = new Button
            {
                Margin = new Thickness(10, 0, 10, 0),
                Text = "Filter and Sort",
                Style = (Style)Application.Current.Resources["GrayButtonStyle"]
            };
            filterSortButton.SetBinding(Button.CommandProperty, "FilterSortCommand");
            headerLayout.Children.Add(filterSortButton);
            lvCampgrounds.Header = headerLayout;
            lvCampgrounds.ItemTemplate = new DataTemplate(new CampgroundTemplate(this).LoadDataTemplate);
            listGrid.Children.Add(lvCampgrounds);

            var listOfflineBanner = CreateOfflineBanner();
            Grid.SetColumn(listOfflineBanner, 0);
            Grid.SetRow(listOfflineBanner, 1);
            listGrid.Children.Add(listOfflineBanner);

            var bannerImage = new CachedImage { VerticalOptions = LayoutOptions.End };
            bannerImage.SetBinding(CachedImage.SourceProperty, "InHouseBanner.ImageURL");
            Grid.SetRow(bannerImage, 1);
            Grid.SetColumn(bannerImage, 0);
            var bannerTap = new TapGestureRecognizer();
            bannerTap.SetBinding(TapGestureRecognizer.CommandProperty, "BannerAdTappedCommand");
            bannerImage.GestureRecognizers.Add(bannerTap);
            listGrid.Children.Add(bannerImage);
            successLayout.Children.Add(listGrid);

            var filterFrame = new CustomFrame { Margin = new Thickness(10), CornerRadius = 5, HasShadow = true };
            filterFrame.SetBinding(IsVisibleProperty, "IsFilterVisible");
            var filterLayout = new StackLayout();

            var cityLayout = new StackLayout();
            cityLayout.Children.Add(new Label { Text = "City", FontSize = 16, TextColor = Color.Black });
            ddlCities = new CustomPicker { HeightRequest = 40, FontSize = 16 };
            ddlCities.SetValue(CustomPicker.ImageProperty, "caret_down");
            ddlCities.SetBinding(Picker.ItemsSourceProperty, "Cities");
            ddlCities.ItemDisplayBinding = new Binding(".");
            ddlCities.SetBinding(Picker.SelectedItemProperty, "SelectedCity");
            cityLayout.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["CustomEntryFrameStyle"],
                Content = ddlCities
            });
            filterLayout.Children.Add(cityLayout);

            var sortLayout = new StackLayout();
            sortLayout.Children.Add(new Label { Text = "Sort by", FontSize = 16, TextColor = Color.Black });
            ddlSort = new CustomPicker { HeightRequest = 40, FontSize = 16 };
            ddlSort.SetValue(CustomPicker.ImageProperty, "caret_down");
            ddlSort.SetBinding(Picker.ItemsSourceProperty, "Sorts");
            ddlSort.ItemDisplayBinding = new Binding("Text");
            ddlSort.SetBinding(Picker.SelectedItemProperty, "SelectedSort");
            sortLayout.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["CustomEntryFrameStyle"],
                Content = ddlSort
            });
            filterLayout.Children.Add(sortLayout);

            var buttonGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnApply = new Button
            {
                Text = "Apply Filter",
                Style = (Style)Application.Current.Resources["RedButtonStyle"]
            };
            Grid.SetRow(btnApply, 0);
            Grid.SetColumn(btnApply, 0);
            btnApply.SetBinding(Button.CommandProperty, "ApplyFilterCommand");
            buttonGrid.Children.Add(btnApply);

            btnCancel = new Button
            {
                Text = "Cancel",
                Style = (Style)Application.Current.Resources["RedButtonStyle"]
            };
            Grid.SetRow(btnCancel, 0);
            Grid.SetColumn(btnCancel, 1);
            btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
            buttonGrid.Children.Add(btnCancel);
            filterLayout.Children.Add(buttonGrid);

            filterFrame.Content = filterLayout;
            successLayout.Children.Add(filterFrame);
            successView.Content = successLayout;
            stateViews.Add(successView);

            // Empty
            var emptyView = new StateView { StateKey = LayoutState.Empty };
            emptyView.Content = new Label
            {
                Text = "No campgrounds found",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            stateViews.Add(emptyView);

            // Error
            var errorView = new StateView { StateKey = LayoutState.Error };
            errorView.Content = new Label
            {
                Text = "There was an error loading the data, please try again.",
                TextColor = (Color)Application.Current.Resources["PARed"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16
            };
            stateViews.Add(errorView);

            // No offline data
            var noOfflineDataView = new StateView
            {
                StateKey = LayoutState.Custom,
                CustomStateKey = "NoOfflineData",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var noOfflineDataLayout = new StackLayout();
            var noOfflineDataMessage = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            noOfflineDataMessage.Children.Add(new Label
            {
                Text = "No offline data found. Please connect to the internet and update your offline data.",
                TextColor = Color.Black,
                Padding = new Thickness(10),
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            });
            var offlineSettingsButton = new Button
            {
                Text = "Offline Data Settings",
                Style = (Style)Application.Current.Resources["RedButtonStyle"],
                Margin = new Thickness(10, 0, 10, 0)
            };
            offlineSettingsButton.SetBinding(Button.CommandProperty, "OfflineModeSettingsCommand");
            noOfflineDataMessage.Children.Add(offlineSettingsButton);
            noOfflineDataLayout.Children.Add(noOfflineDataMessage);
            noOfflineDataLayout.Children.Add(CreateOfflineBanner());
            noOfflineDataView.Content = noOfflineDataLayout;
            stateViews.Add(noOfflineDataView);

            Content = mainGrid;
        }

        /// <summary>
        /// Returns a new banner on each call. It is visible only while InOfflineMode is true, and a
        /// tap anywhere on it runs OfflineModeSettingsCommand.
        /// </summary>
        private View CreateOfflineBanner()
        {
            var banner = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["ExpiredColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };
            banner.SetBinding(IsVisibleProperty, "InOfflineMode");
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "OfflineModeSettingsCommand");
            banner.GestureRecognizers.Add(tap);

            // Centers both lines of text within the banner's requested 60-unit height.
            var textLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            textLayout.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "You are in offline mode.",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
            textLayout.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "Tap here to access offline data settings.",
                HorizontalTextAlignment = TextAlignment.Center
            });
            banner.Children.Add(textLayout);
            return banner;
        }
    }
}
