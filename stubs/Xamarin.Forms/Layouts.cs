// Stand-in for Xamarin.Forms (not the real library): layouts (StackLayout, Grid, RelativeLayout, AbsoluteLayout, ScrollView, ContentView, Frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() => Children = ElementCollection<T>.Owned(this);

        public IList<T> Children { get; }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(Children);
    }

    public enum StackOrientation { Vertical, Horizontal }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public sealed class ColumnDefinition
    {
        public GridLength Width { get; set; } = GridLength.Star;
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; } = GridLength.Star;
    }

    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public sealed class RowDefinitionCollection : List<RowDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
    }

    /// <summary>The Grid and RelativeLayout forms of Children.Add.</summary>
    public static class LayoutChildrenExtensions
    {
        public static void Add(this IList<View> children, View view, int left, int top)
        {
            Grid.SetColumn(view, left);
            Grid.SetRow(view, top);
            children.Add(view);
        }

        public static void Add(this IList<View> children, View view, Constraint xConstraint = null, Constraint yConstraint = null,
            Constraint widthConstraint = null, Constraint heightConstraint = null)
        {
            // The x and y constraints are ignored in this stub, unlike Xamarin.Forms, where this
            // overload also applies them to the view.
            RelativeLayout.SetWidthConstraint(view, widthConstraint);
            RelativeLayout.SetHeightConstraint(view, heightConstraint);
            children.Add(view);
        }
    }

    public sealed class Constraint
    {
        /// <summary>
        /// The measure is dropped and an empty Constraint is returned, so nothing is ever measured
        /// here, unlike Xamarin.Forms, where the constraint keeps the function and evaluates it
        /// against the parent during layout.
        /// </summary>
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint();
    }

    public enum ConstraintType { RelativeToParent }

    public sealed class ConstraintExpression : IMarkupExtension<Constraint>
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; } = 1;

        public Constraint ProvideValue(IServiceProvider serviceProvider)
        {
            var property = Property;
            return Constraint.RelativeToParent(p => Factor * Convert.ToDouble(typeof(RelativeLayout).GetProperty(property)?.GetValue(p) ?? 0d));
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);

        public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);
    }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        /// <summary>
        /// Only these three values exist in this stub; Xamarin.Forms also defines XProportional,
        /// YProportional, WidthProportional, HeightProportional and SizeProportional, whose bits
        /// make up these values.
        /// </summary>
        None = 0, PositionProportional = 3, All = 15
    }

    /// <summary>
    /// This stub has no GetLayoutBounds, SetLayoutBounds or flag accessors, unlike Xamarin.Forms,
    /// so these attached properties are reached only through GetValue and SetValue.
    /// </summary>
    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, -1, -1));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None);
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) =>
            {
                ((Element)b).Disown((Element)o);
                ((Element)b).Adopt((Element)n);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Append(Content);
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    /// <summary>
    /// This stub lacks the Never value that Xamarin.Forms's ScrollBarVisibility also has.
    /// </summary>
    public enum ScrollBarVisibility { Default, Always }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) =>
            {
                ((Element)b).Disown((Element)o);
                ((Element)b).Adopt((Element)n);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Append(Content);
    }
}
