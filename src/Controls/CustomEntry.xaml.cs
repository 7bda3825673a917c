/*
 * Wraps an Entry inside a Frame and exposes text, placeholder, password, keyboard, return type and
 * font size as bindable properties. The inner Entry takes this control as its binding context, so
 * it can bind directly to those properties. The Entry's Completed event is re-raised as this
 * control's own Completed event.
 */
using System;
using Xamarin.Forms;

namespace MelbeNor.Controls
{
    public partial class CustomEntry : ContentView
    {
        /// <summary>
        /// Binds two-way by default, so text typed into the inner Entry flows back to whatever Text
        /// is bound to.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEntry), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomEntry), null);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(CustomEntry), Keyboard.Default);

        public static readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(CustomEntry), ReturnType.Default);

        /// <summary>
        /// FontSize is copied into the inner Entry by this callback rather than through a binding,
        /// and the callback runs only when the value changes.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CustomEntry), 16d,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomEntry)bindable).InnerEntry.FontSize = (double)newValue);

        public event EventHandler Completed;

        /// <summary>
        /// Expects the content to be a Frame holding an Entry; any other layout makes this cast
        /// throw InvalidCastException.
        /// </summary>
        Entry InnerEntry => (Entry)((Frame)Content).Content;

        public CustomEntry()
        {
            InitializeComponent();
            // Makes the inner Entry's bindings resolve against this control's properties instead
            // of the context it would otherwise inherit.
            InnerEntry.BindingContext = this;
            // Re-raises the event with this control as the sender, so handlers receive the
            // CustomEntry rather than the inner Entry.
            InnerEntry.Completed += (sender, e) => Completed?.Invoke(this, e);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Because `new` hides VisualElement.Focus, focus reaches the inner Entry only when the
        /// call is made through a CustomEntry reference; a call through a VisualElement reference
        /// runs the base method.
        /// </summary>
        public new bool Focus()
        {
            return InnerEntry.Focus();
        }

        public new void Unfocus()
        {
            InnerEntry.Unfocus();
        }
    }
}
