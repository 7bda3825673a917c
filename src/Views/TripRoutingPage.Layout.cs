/*
 * Builds the trip routing page in code as a StateLayout grid bound to CurrentState and
 * CustomState. The grid holds loading, success, empty, error and offline views, and the offline
 * view appears only when CustomState equals "InOfflineMode".
 */
using MelbeNor.Controls;
using MelbeNor.Helpers;
using MelbeNor.Models;
using MelbeNor.ViewModels;
using System;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelbeNor.Views
{
    public partial class TripRoutingPage : ContentPage
    {
        CustomEntry txtFrom, txtTo, txtDistanceRadius;
        CustomEditor edAdditionalStops;
        ListView lvCampgrounds;
        Button btnSave, btnCancel;

        private void InitializeComponent()
        {
            var appResources = Application.Current.Resources;

            Resources = new ResourceDictionary
            {
                { "InvertedBoolConverter", new InvertedBoolConverter() }
            };
            Title = "Trip Routing";
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var stateGrid = new Grid { BackgroundColor = Color.White };
            stateGrid.SetBinding(StateLayout.CurrentStateProperty, "CurrentState");
            stateGrid.SetValue(StateLayout.AnimateStateChangesProperty, true);
            stateGrid.SetBinding(StateLayout.CurrentCustomStateKeyProperty, "CustomState");

            // Loading state
            var loadingIndicator = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)appResources["PARed"]
            };
            StateLayout.GetStateViews(stateGrid).Add(new StateView
            {
                StateKey = LayoutState.Loading,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = loadingIndicator
            });

            // Success state
            var successLayout = new StackLayout();

            var mapView = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
            mapView.SetBinding(ContentView.ContentProperty, "Map");
            mapView.SetBinding(IsVisibleProperty, "IsMapVisible");
            successLayout.Children.Add(mapView);

            var optionsGrid = new Grid();
            optionsGrid.SetBinding(IsVisibleProperty, "IsOptionsVisible");

            var optionsLayout = new StackLayout();

            optionsLayout.Children.Add(new Label { Text = "From", FontSize = 16, TextColor = Color.Black });
            txtFrom = new CustomEntry { Placeholder = "Atlanta, GA", FontSize = 16 };
            txtFrom.SetBinding(CustomEntry.TextProperty, "From");
            txtFrom.Style = (Style)appResources["CustomEntryStyle"];
            optionsLayout.Children.Add(new Frame { Style = (Style)appResources["CustomEntryFrameStyle"], Content = txtFrom });

            optionsLayout.Children.Add(new Label { Text = "To", FontSize = 16, TextColor = Color.Black });
            txtTo = new CustomEntry { Placeholder = "Houston, TX", FontSize = 16 };
            txtTo.SetBinding(CustomEntry.TextProperty, "To");
            txtTo.Style = (Style)appResources["CustomEntryStyle"];
            optionsLayout.Children.Add(new Frame { Style = (Style)appResources["CustomEntryFrameStyle"], Content = txtTo });

            var includeParksLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 10, 0, 5)
            };
            var includeParksCheckBox = new CheckBox();
            includeParksCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IncludePAParks");
            includeParksLayout.Children.Add(includeParksCheckBox);
            includeParksLayout.Children.Add(new Label { Text = "Include RennoNor parks on your trip?", FontSize = 16, TextColor = Color.Black });
            optionsLayout.Children.Add(includeParksLayout);

            var distanceFrame = new Frame
            {
                Style = (Style)appResources["CustomEntryFrameStyle"],
                Margin = new Thickness(0, 0, 0, 10)
            };
            txtDistanceRadius = new CustomEntry { Placeholder = "How many miles from your route?", FontSize = 16 };
            txtDistanceRadius.SetBinding(CustomEntry.TextProperty, "DistanceRadius");
            txtDistanceRadius.Style = (Style)appResources["CustomEntryStyle"];
            txtDistanceRadius.SetBinding(IsEnabledProperty, "IsDistanceRadiusEnabled");
            txtDistanceRadius.Keyboard = Keyboard.Numeric;
            txtDistanceRadius.Behaviors.Add(new NumericValidationHelper());
            distanceFrame.Content = txtDistanceRadius;
            optionsLayout.Children.Add(distanceFrame);

            optionsLayout.Children.Add(new Label
            {
                Text = "Please enter any additional stops you would like to include on this trip in the box below.",
                FontSize = 16,
                TextColor = Color.Black
            });
            edAdditionalStops = new CustomEditor { FontSize = 16 };
            edAdditionalStops.SetBinding(Editor.TextProperty, "AdditionalStops");
            edAdditionalStops.HeightRequest = 200;
            optionsLayout.Children.Add(new Frame { Style = (Style)appResources["CustomEntryFrameStyle"], Content = edAdditionalStops });

            optionsLayout.Children.Add(new Label
            {
                Text = "Enter only one location per line. Max 10 locations.",
                FontSize = 14,
                FontAttributes = FontAttributes.Italic,
                HorizontalTextAlignment = TextAlignment.Center
            });

            var routeTripButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = "Route Trip"
            };
            routeTripButton.SetBinding(Button.CommandProperty, "RouteTripCommand");
            routeTripButton.Style = (Style)appResources["RedButtonStyle"];
            optionsLayout.Children.Add(routeTripButton);

            var optionsFrame = new CustomFrame { CornerRadius = 5, HasShadow = true, Content = optionsLayout };
            var optionsScrollView = new ScrollView { Padding = new Thickness(10), Content = optionsFrame };
            optionsGrid.Children.Add(optionsScrollView);
            successLayout.Children.Add(optionsGrid);

            lvCampgrounds = new ListView();
            lvCampgrounds.SetBinding(IsVisibleProperty, "IsListVisible");
            lvCampgrounds.HasUnevenRows = true;
            lvCampgrounds.SetBinding(ListView.SelectedItemProperty, "SelectedCampground");
            lvCampgrounds.SetBinding(ListView.ItemsSourceProperty, "DisplayCampgrounds");
            lvCampgrounds.SelectionMode = ListViewSelectionMode.Single;
            lvCampgrounds.ItemSelected += lvCampgrounds_ItemSelected;
            lvCampgrounds.ItemTemplate = new DataTemplate(new CampgroundItemTemplate { root = this }.LoadDataTemplate);
            successLayout.Children.Add(lvCampgrounds);

            var directionsListView = new ListView();
            directionsListView.SetBinding(IsVisibleProperty, "IsDirectionsVisible");
            directionsListView.HasUnevenRows = true;
            directionsListView.SetBinding(ListView.ItemsSourceProperty, "Directions");
            directionsListView.SelectionMode = ListViewSelectionMode.None;
            directionsListView.ItemTemplate = CreateRouteStepTemplate();
            successLayout.Children.Add(directionsListView);

            var saveRouteFrame = new CustomFrame
            {
                Margin = new Thickness(10),
                CornerRadius = 5,
                HasShadow = true
            };
            saveRouteFrame.SetBinding(IsVisibleProperty, "IsSaveTripRouteVisible");

            var saveRouteLayout = new StackLayout();

            var titleLayout = new StackLayout();
            var titleHeaderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            titleHeaderLayout.Children.Add(new Label { Text = "Title", TextColor = Color.Black, FontSize = 16 });
            titleHeaderLayout.Children.Add(new Label { Text = "(max 100 characters)", FontSize = 16, FontAttributes = FontAttributes.Italic });
            var titleCountLabel = new Label();
            titleCountLabel.SetBinding(Label.TextProperty, "TitleCount");
            titleCountLabel.TextColor = Color.Black;
            titleCountLabel.FontSize = 16;
            titleCountLabel.FontAttributes = FontAttributes.Bold;
            titleCountLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            titleHeaderLayout.Children.Add(titleCountLabel);
            titleLayout.Children.Add(titleHeaderLayout);

            var titleEntry = new CustomEntry();
            titleEntry.SetBinding(CustomEntry.TextProperty, "TripTitle");
            titleEntry.FontSize = 16;
            titleEntry.Style = (Style)appResources["CustomEntryStyle"];
            titleLayout.Children.Add(new Frame { Style = (Style)appResources["CustomEntryFrameStyle"], Content = titleEntry });
            saveRouteLayout.Children.Add(titleLayout);

            var descriptionLayout = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };
            var descriptionHeaderLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            descriptionHeaderLayout.Children.Add(new Label { Text = "Description", TextColor = Color.Black, FontSize = 16 });
            descriptionHeaderLayout.Children.Add(new Label { Text = "(max 500 characters)", FontSize = 16, FontAttributes = FontAttributes.Italic });
            var descriptionCountLabel = new Label();
            descriptionCountLabel.SetBinding(Label.TextProperty, "DescriptionCount");
            descriptionCountLabel.TextColor = Color.Black;
            descriptionCountLabel.FontSize = 16;
            descriptionCountLabel.FontAttributes = FontAttributes.Bold;
            descriptionCountLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            descriptionHeaderLayout.Children.Add(descriptionCountLabel);
            descriptionLayout.Children.Add(descriptionHeaderLayout);

            var descriptionEntry = new CustomEntry();
            descriptionEntry.SetBinding(CustomEntry.TextProperty, "TripDescription");
            descriptionEntry.FontSize = 16;
            descriptionEntry.Style = (Style)appResources["CustomEntryStyle"];
            descriptionLayout.Children.Add(new Frame { Style = (Style)appResources["CustomEntryFrameStyle"], Content = descriptionEntry });
            saveRouteLayout.Children.Add(descriptionLayout);

            var buttonGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnSave = new Button { Text = "Save" };
            Grid.SetRow(btnSave, 0);
            Grid.SetColumn(btnSave, 0);
            btnSave.Style = (Style)appResources["RedButtonStyle"];
            btnSave.SetBinding(Button.CommandProperty, "SaveCommand");
            buttonGrid.Children.Add(btnSave);

            btnCancel = new Button { Text = "Cancel" };
            Grid.SetRow(btnCancel, 0);
            Grid.SetColumn(btnCancel, 1);
            btnCancel.Style = (Style)appResources["RedButtonStyle"];
            btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
            buttonGrid.Children.Add(btnCancel);

            saveRouteLayout.Children.Add(buttonGrid);
            saveRouteFrame.Content = saveRouteLayout;
            successLayout.Children.Add(saveRouteFrame);

            StateLayout.GetStateViews(stateGrid).Add(new StateView
            {
                StateKey = LayoutState.Success,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = successLayout
            });

            // Empty state
            StateLayout.GetStateViews(stateGrid).Add(new StateView
            {
                StateKey = LayoutState.Empty,
                Content = new Label
                {
                    Text = "No campgrounds found",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                }
            });

            // Error state
            StateLayout.GetStateViews(stateGrid).Add(new StateView
            {
                StateKey = LayoutState.Error,
                Content = new Label
                {
                    Text = "There was an error loading the data, please try again.",
                    TextColor = (Color)appResources["PARed"],
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                }
            });

            // Offline state
            var offlineGrid = new Grid();
            offlineGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            offlineGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            var offlineMessageLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(offlineMessageLayout, 0);
            Grid.SetColumn(offlineMessageLayout, 0);
            offlineMessageLayout.Children.Add(new Label
            {
                Text = "This feature is unavailable in offline mode.",
                FontSize = 16,
                TextColor = Color.Black
            });
            offlineGrid.Children.Add(offlineMessageLayout);

            var offlineBanner = new StackLayout
            {
                BackgroundColor = (Color)appResources["ExpiredColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 60
            };
            Grid.SetColumn(offlineBanner, 0);
            Grid.SetRow(offlineBanner, 1);
            var offlineSettingsTap = new TapGestureRecognizer();
            offlineSettingsTap.SetBinding(TapGestureRecognizer.CommandProperty, "OfflineModeSettingsCommand");
            offlineBanner.GestureRecognizers.Add(offlineSettingsTap);

            var offlineBannerText = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            offlineBannerText.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "You are in offline mode.",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
            offlineBannerText.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "Tap here to access offline data settings.",
                HorizontalTextAlignment = TextAlignment.Center
            });
            offlineBanner.Children.Add(offlineBannerText);
            offlineGrid.Children.Add(offlineBanner);

            StateLayout.GetStateViews(stateGrid).Add(new StateView
            {
                StateKey = LayoutState.Custom,
                CustomStateKey = "InOfflineMode",
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = offlineGrid
            });

            Content = stateGrid;
        }
    }
}
