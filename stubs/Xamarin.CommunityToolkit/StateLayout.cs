// Stand-in for Xamarin.CommunityToolkit (not the real library): LayoutState, StateLayout attached properties (GetVisibleView for the Host) and StateView.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum LayoutState { None, Loading, Success, Error, Empty, Custom }

    public static class StateLayout
    {
        /// <summary>
        /// Setting CurrentState only stores the value, and no code here swaps the layout's
        /// children, whereas the toolkit's StateLayout shows the matching StateView whenever the
        /// state changes.
        /// </summary>
        public static readonly BindableProperty CurrentStateProperty =
            BindableProperty.CreateAttached("CurrentState", typeof(LayoutState), typeof(StateLayout), LayoutState.None);
        public static readonly BindableProperty CurrentCustomStateKeyProperty =
            BindableProperty.CreateAttached("CurrentCustomStateKey", typeof(string), typeof(StateLayout), null);
        public static readonly BindableProperty AnimateStateChangesProperty =
            BindableProperty.CreateAttached("AnimateStateChanges", typeof(bool), typeof(StateLayout), true);
        public static readonly BindableProperty StateViewsProperty =
            BindableProperty.CreateAttached("StateViews", typeof(IList<StateView>), typeof(StateLayout), null,
                defaultValueCreator: CreateStateViews);

        // The state views belong to the layout's logical tree, so they inherit its BindingContext.
        static object CreateStateViews(BindableObject layout)
        {
            var views = new ObservableCollection<StateView>();
            views.CollectionChanged += (s, e) =>
            {
                foreach (StateView view in e.NewItems ?? new StateView[0])
                {
                    ((Element)layout).AddLogicalChild(view);
                }
            };
            return views;
        }

        public static IList<StateView> GetStateViews(BindableObject b) => (IList<StateView>)b.GetValue(StateViewsProperty);

        public static StateView GetVisibleView(BindableObject layout)
        {
            var state = (LayoutState)layout.GetValue(CurrentStateProperty);
            var key = (string)layout.GetValue(CurrentCustomStateKeyProperty);
            return GetStateViews(layout).FirstOrDefault(v => v.StateKey == state && (state != LayoutState.Custom || v.CustomStateKey == key));
        }
    }

    public class StateView : ContentView
    {
        public LayoutState StateKey { get; set; }
        public string CustomStateKey { get; set; }
    }
}
