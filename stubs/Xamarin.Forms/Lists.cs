// Stand-in for Xamarin.Forms (not the real library): DataTemplate, cells, ListView and CollectionView (one cell/view built per item).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) => LoadTemplate = loadTemplate;

        public Func<object> LoadTemplate { get; set; }

        /// <summary>
        /// Without a LoadTemplate this stub returns null, unlike Xamarin.Forms, which throws an
        /// InvalidOperationException.
        /// </summary>
        public object CreateContent() => LoadTemplate?.Invoke();

        /// <summary>Content for one item: a selector picks its template first.</summary>
        internal object CreateFor(object item, BindableObject container)
            => (this is DataTemplateSelector s ? s.SelectTemplate(item, container) : this)?.CreateContent();
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        protected Cell() => ContextActions = ElementCollection<MenuItem>.Owned(this);

        public IList<MenuItem> ContextActions { get; }

        internal override IEnumerable<Element> ChildElements() => ContextActions;
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;

        public View View
        {
            get => _view;
            set
            {
                Disown(_view);
                _view = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Append(View);
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) => SelectedItem = selectedItem;

        public object SelectedItem { get; }
    }

    public enum ListViewSelectionMode { None, Single }
    public enum SeparatorVisibility { Default, None }

    /// <summary>Shared part of ListView and CollectionView: watches ItemsSource and rebuilds one child per item.</summary>
    public abstract class ItemsViewBase : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsViewBase), null,
            propertyChanged: (b, o, n) => ((ItemsViewBase)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsViewBase), null,
            propertyChanged: (b, o, n) => ((ItemsViewBase)b).Rebuild());

        readonly List<Element> _built = new List<Element>();
        List<object> _items = new List<object>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        /// <summary>The items of ItemsSource, in order, as last built.</summary>
        public IReadOnlyList<object> Items => _items;

        internal IReadOnlyList<Element> Built => _built;

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newSource is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            foreach (var e in _built) Disown(e);
            _built.Clear();
            _items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var item in _items)
            {
                var child = Wrap(ItemTemplate?.CreateFor(item, this), item);
                child.BindingContext = item;
                Adopt(child);
                _built.Add(child);
            }
            OnPropertyChanged("Built");
        }

        internal abstract Element Wrap(object content, object item);

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(_built);
    }

    public class ListView : ItemsViewBase
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) =>
            {
                ((Element)b).Disown(o as Element);
                ((Element)b).Adopt(n as Element);
            });

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        /// <summary>The cells built from ItemsSource and ItemTemplate, one per item, in order.</summary>
        public IReadOnlyList<Cell> Cells => Built.Cast<Cell>().ToList();

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        /// <summary>A tap on row <paramref name="index"/>: selects its item (unless SelectionMode is None).</summary>
        public void NotifyRowTapped(int index)
        {
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = Items[index];
        }

        void OnSelectedItemChanged(object item)
            => ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));

        /// <summary>
        /// With no template, this stub wraps a Label showing item.ToString() in a ViewCell, whereas
        /// the Xamarin.Forms ListView builds a TextCell with that text.
        /// </summary>
        internal override Element Wrap(object content, object item)
            => content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };

        internal override IEnumerable<Element> ChildElements() => (Header is Element h ? new[] { h } : Enumerable.Empty<Element>()).Concat(base.ChildElements());
    }

    /// <summary>
    /// Only None exists in this stub; the library's SelectionMode also has Single and Multiple.
    /// </summary>
    public enum SelectionMode { None }
    /// <summary>
    /// Only Vertical exists in this stub; the library also has Horizontal.
    /// </summary>
    public enum ItemsLayoutOrientation { Vertical }

    [TypeConverter(typeof(ItemsLayoutTypeConverter))]
    public interface IItemsLayout { }

    public class LinearItemsLayout : IItemsLayout
    {
        public LinearItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;
        public ItemsLayoutOrientation Orientation { get; }
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
    }

    public class GridItemsLayout : IItemsLayout
    {
        public GridItemsLayout(int span, ItemsLayoutOrientation orientation)
        {
            Span = span;
            Orientation = orientation;
        }

        /// <summary>
        /// Any span is accepted here, whereas the library rejects a span below 1.
        /// </summary>
        public int Span { get; set; }
        public ItemsLayoutOrientation Orientation { get; }
    }

    public sealed class ItemsLayoutTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = (value ?? "").Split(',');
            var kind = parts[0].Trim();
            int span = parts.Length > 1 ? int.Parse(parts[1].Trim()) : 1;
            // Only "VerticalGrid" is converted here, with an optional span such as "VerticalGrid,
            // 2" giving a span of 2. The library also accepts VerticalList, HorizontalList and
            // HorizontalGrid, and these throw in this stub.
            switch (kind)
            {
                case "VerticalGrid": return new GridItemsLayout(span, ItemsLayoutOrientation.Vertical);
            }
            throw new InvalidOperationException($"Cannot convert \"{value}\" into IItemsLayout");
        }
    }

    public class CollectionView : ItemsViewBase
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(CollectionView), LinearItemsLayout.Vertical);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(CollectionView), SelectionMode.None);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(CollectionView), ScrollBarVisibility.Default);

        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        /// <summary>The views built from ItemsSource and ItemTemplate, one per item, in order.</summary>
        public IReadOnlyList<View> ItemViews => Built.Cast<View>().ToList();

        internal override Element Wrap(object content, object item) => content as View ?? new Label { Text = item?.ToString() };
    }
}
