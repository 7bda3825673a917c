/*
 * Builds the page's whole UI in code. A grid acts as a state layout, with its current state and
 * custom state key bound to the view model, and switches among loading, success, empty, error and
 * a custom "NoOfflineData" view. The success view stacks a bound map, the campground list (with a
 * count-and-filter header) and a filter frame of three pickers. OnBindingContextChanged stores the
 * view model, and both it and OnAppearing clear the list selection once one exists.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using MelbeNor.ViewModels;
using Xamarin.Forms.Maps;
using MelbeNor.Models;
using MelbeNor.Controls;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;

namespace MelbeNor.Views
{
    public partial class DiscountedTentsPage : ContentPage
    {
        /// <summary>
        /// The list is kept in a field so SetPageState can clear its selection after construction.
        /// </summary>
        ListView lvCampgrounds;
        CustomPicker ddlCountries, ddlStates, ddlSort;
        Button btnApply, btnCancel;
        DiscountedTentsPageViewModel theViewModel;

        /// <summary>
        /// Every binding here is a path on the page's BindingContext, so the pickers, list and map
        /// stay empty until a view model is assigned.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "InvertedBoolConverter", new InvertedBoolConverter() }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Title = "Discounted Tents";

            ToolbarItem toolbarItem = new ToolbarItem();
            toolbarItem.SetBinding(MenuItem.TextProperty, "ToolBarItemText");
            toolbarItem.SetBinding(MenuItem.CommandProperty, "ToolBarItemCommand");
            ToolbarItems.Add(toolbarItem);

            Grid stateGrid = new Grid();
            stateGrid.SetBinding(StateLayout.CurrentStateProperty, "CurrentState");
            stateGrid.SetValue(StateLayout.AnimateStateChangesProperty, true);
            stateGrid.BackgroundColor = Color.White;
            stateGrid.SetBinding(StateLayout.CurrentCustomStateKeyProperty, "CustomState");

            // Loading
            StateView loadingView = new StateView
            {
                StateKey = LayoutState.Loading,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new ActivityIndicator
                {
                    IsRunning = true,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Color = (Color)Application.Current.Resources["PARed"]
                }
            };
            StateLayout.GetStateViews(stateGrid).Add(loadingView);

            // Success
            StateView successView = new StateView
            {
                StateKey = LayoutState.Success,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout successLayout = new StackLayout();

            ContentView mapView = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
            mapView.SetBinding(ContentView.ContentProperty, "Map");
            mapView.SetBinding(VisualElement.IsVisibleProperty, "IsMapVisible");
            successLayout.Children.Add(mapView);

            Grid listGrid = new Grid();
            listGrid.SetBinding(VisualElement.IsVisibleProperty, "IsListVisible");
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            listGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lvCampgrounds = new ListView { HasUnevenRows = true };
            lvCampgrounds.SetBinding(ListView.SelectedItemProperty, "SelectedCampground");
            lvCampgrounds.SetBinding(ListView.ItemsSourceProperty, "DisplayCampgrounds");
            lvCampgrounds.SelectionMode = ListViewSelectionMode.Single;
            lvCampgrounds.ItemSelected += lvCampgrounds_ItemSelected;
            Grid.SetRow(lvCampgrounds, 0);
            Grid.SetColumn(lvCampgrounds, 0);

            StackLayout listHeader = new StackLayout();
            Label lblCampgroundCount = new Label
            {
                Padding = new Thickness(5),
                TextColor = Color.Black,
                BackgroundColor = Color.FromHex("#E9ECEF"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            lblCampgroundCount.SetBinding(Label.TextProperty, "CampgroundCount");
            listHeader.Children.Add(lblCampgroundCount);

            Button btnFilterSort = new Button
            {
                Margin = new Thickness(10, 0, 10, 0),
                Text = "Filter and Sort"
            };
            btnFilterSort.SetBinding(Button.CommandProperty, "FilterSortCommand");
            btnFilterSort.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
            listHeader.Children.Add(btnFilterSort);
            lvCampgrounds.Header = listHeader;

            CampgroundItemTemplate campgroundTemplateLoader = new CampgroundItemTemplate();
            DataTemplate campgroundTemplate = new DataTemplate(campgroundTemplateLoader.LoadDataTemplate);
            campgroundTemplateLoader.parentValues = new object[] { campgroundTemplate, lvCampgrounds, listGrid, successLayout, successView, stateGrid, this };
            campgroundTemplateLoader.root = this;
            lvCampgrounds.ItemTemplate = campgroundTemplate;
            listGrid.Children.Add(lvCampgrounds);

            StackLayout listOfflineBanner = CreateOfflineBanner();
            Grid.SetColumn(listOfflineBanner, 0);
            Grid.SetRow(listOfflineBanner, 1);
            listGrid.Children.Add(listOfflineBanner);
            successLayout.Children.Add(listGrid);

            CustomFrame filterFrame = new CustomFrame
            {
                Margin = new Thickness(10),
                CornerRadius = 5,
                HasShadow = true
            };
            filterFrame.SetBinding(VisualElement.IsVisibleProperty, "IsFilterVisible");

            StackLayout filterLayout = new StackLayout();

            ddlCountries = new CustomPicker();
            filterLayout.Children.Add(CreateFilterSection("Country", ddlCountries, "Countries", "Name", "SelectedCountry"));

            ddlStates = new CustomPicker();
            filterLayout.Children.Add(CreateFilterSection("State", ddlStates, "States", "Name", "SelectedState"));

            ddlSort = new CustomPicker();
            filterLayout.Children.Add(CreateFilterSection("Sort by", ddlSort, "Sorts", "Text", "SelectedSort"));

            Grid buttonGrid = new Grid { Margin = new Thickness(0, 10, 0, 0) };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            btnApply = new Button
            {
                Text = "Apply Filter",
                Style = (Style)Application.Current.Resources["RedButtonStyle"]
            };
            btnApply.SetBinding(Button.CommandProperty, "ApplyFilterCommand");
            buttonGrid.Children.Add(btnApply, 0, 0);

            btnCancel = new Button
            {
                Text = "Cancel",
                Style = (Style)Application.Current.Resources["RedButtonStyle"]
            };
            btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
            buttonGrid.Children.Add(btnCancel, 1, 0);

            filterLayout.Children.Add(buttonGrid);
            filterFrame.Content = filterLayout;
            successLayout.Children.Add(filterFrame);

            successView.Content = successLayout;
            StateLayout.GetStateViews(stateGrid).Add(successView);

            // Empty
            StateView emptyView = new StateView
            {
                StateKey = LayoutState.Empty,
                Content = new Label
                {
                    Text = "No campgrounds found",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                }
            };
            StateLayout.GetStateViews(stateGrid).Add(emptyView);

            // Error
            StateView errorView = new StateView
            {
                StateKey = LayoutState.Error,
                Content = new Label
                {
                    Text = "There was an error loading the data, please try again.",
                    TextColor = (Color)Application.Current.Resources["PARed"],
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16
                }
            };
            StateLayout.GetStateViews(stateGrid).Add(errorView);

            // No offline data
            StateView noOfflineDataView = new StateView
            {
                StateKey = LayoutState.Custom,
                CustomStateKey = "NoOfflineData",
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout noOfflineDataLayout = new StackLayout();

            StackLayout noOfflineDataMessage = new StackLayout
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

            Button btnOfflineSettings = new Button
            {
                Text = "Offline Data Settings",
                Style = (Style)Application.Current.Resources["RedButtonStyle"],
                Margin = new Thickness(10, 0, 10, 0)
            };
            btnOfflineSettings.SetBinding(Button.CommandProperty, "OfflineModeSettingsCommand");
            noOfflineDataMessage.Children.Add(btnOfflineSettings);
            noOfflineDataLayout.Children.Add(noOfflineDataMessage);

            noOfflineDataLayout.Children.Add(CreateOfflineBanner());

            noOfflineDataView.Content = noOfflineDataLayout;
            StateLayout.GetStateViews(stateGrid).Add(noOfflineDataView);

            Content = stateGrid;
        }

        /// <summary>
        /// Builds a caption over a framed picker from binding paths, so one helper serves all three
        /// pickers; for example, "Sorts" items are shown by their "Text" and bound to
        /// "SelectedSort".
        /// </summary>
        private StackLayout CreateFilterSection(string caption, CustomPicker picker, string itemsPath, string displayPath, string selectedPath)
        {
            StackLayout section = new StackLayout();
            section.Children.Add(new Label
            {
                Text = caption,
                FontSize = 16,
                TextColor = Color.Black
            });

            picker.HeightRequest = 40;
            picker.SetValue(CustomPicker.ImageProperty, "caret_down");
            picker.FontSize = 16;
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.ItemDisplayBinding = new Binding(displayPath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath);

            section.Children.Add(new Frame
            {
                Style = (Style)Application.Current.Resources["CustomEntryFrameStyle"],
                Content = picker
            });

            return section;
        }

        private StackLayout CreateOfflineBanner()
        {
            // Each call makes a new banner because a view can have only one parent, and both the
            // list grid and the no-offline view show one.
            StackLayout banner = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["ExpiredColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };
            banner.SetBinding(VisualElement.IsVisibleProperty, "InOfflineMode");

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "OfflineModeSettingsCommand");
            banner.GestureRecognizers.Add(tapGesture);

            StackLayout messageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            messageLayout.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "You are in offline mode.",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
            messageLayout.Children.Add(new Label
            {
                TextColor = Color.Black,
                Text = "Tap here to access offline data settings.",
                HorizontalTextAlignment = TextAlignment.Center
            });
            banner.Children.Add(messageLayout);

            return banner;
        }

        protected override void OnAppearing()
        {
            // theViewModel stays null until OnBindingContextChanged assigns it, and SetPageState
            // needs a view model to exist.
            if (theViewModel != null)
            {
                SetPageState();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A direct cast, so a binding context of any other type throws InvalidCastException,
            // while null passes through.
            theViewModel = (DiscountedTentsPageViewModel)BindingContext;

            if (theViewModel != null)
            {
                SetPageState();
            }
        }

        // The list shows no selection when the page comes back from a campground.
        private void SetPageState()
        {
            lvCampgrounds.SelectedItem = null;
        }
    }
}
