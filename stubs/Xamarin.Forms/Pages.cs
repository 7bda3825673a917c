// Stand-in for Xamarin.Forms (not the real library): pages, navigation stacks, Application and the overlay layer the Host answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    /// <summary>An element's Navigation: the stack of the nearest NavigationPage above it, and the application's modal stack.</summary>
    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) => _owner = owner;

        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }
        }

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application.Current");

        public IReadOnlyList<Page> NavigationStack => (IReadOnlyList<Page>)Nav?.Stack.ToList() ?? new Page[0];
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modal.ToList() ?? new List<Page>();

        public Task PushAsync(Page page)
        {
            RequireNav.Push(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => Task.FromResult(Nav?.Pop());

        public Task PushModalAsync(Page page)
        {
            App.PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => Task.FromResult(App.PopModal());
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);

        bool _appeared;

        public Page() => ToolbarItems = ElementCollection<ToolbarItem>.Owned(this);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }

        internal bool HasAppeared => _appeared;
        internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();

        protected virtual void OnAppearing() { }

        /// <summary>
        /// Calls OnAppearing only, whereas Xamarin.Forms also raises the Appearing event.
        /// </summary>
        public void SendAppearing()
        {
            if (_appeared) return;
            _appeared = true;
            OnAppearing();
            foreach (var child in ShownChildren.Where(c => c != null).ToList()) child.SendAppearing();
        }

        /// <summary>
        /// Clears the flag and passes the call on to the shown children but calls no page hook,
        /// whereas Xamarin.Forms calls OnDisappearing and raises the Disappearing event.
        /// </summary>
        public void SendDisappearing()
        {
            if (!_appeared) return;
            _appeared = false;
            foreach (var child in ShownChildren.Where(c => c != null).ToList()) child.SendDisappearing();
        }

        /// <summary>The hardware back button reaching this page; true when handled.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed()
        {
            for (var e = Parent; e != null; e = e.Parent)
                if (e is NavigationPage nav)
                {
                    if (nav.Stack.Count <= 1) break;
                    nav.Pop();
                    return true;
                }
            if (Parent is Application app && app.Modal.Contains(this))
            {
                app.PopModal();
                return true;
            }
            return false;
        }

        public Task DisplayAlert(string title, string message, string cancel)
            => Overlay.Show(title, message, Buttons(cancel)).Result;

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => Equals(await Overlay.Show(title, message, Buttons(accept, cancel)).Result, accept);

        static IList<string> Buttons(params string[] texts) => texts.Where(t => t != null).ToList();

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(ToolbarItems);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                ((Element)b).Disown((Element)o);
                ((Element)b).Adopt((Element)n);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Append(Content);
    }

    public class NavigationPage : Page
    {
        readonly List<Page> _stack = new List<Page>();

        public NavigationPage(Page root) => Push(root);

        public Page CurrentPage => _stack.LastOrDefault();

        internal IReadOnlyList<Page> Stack => _stack;
        internal override IEnumerable<Page> ShownChildren => new[] { CurrentPage };

        /// <summary>
        /// Adds the page without any check, whereas Xamarin.Forms PushAsync throws when the page
        /// already has a parent.
        /// </summary>
        internal void Push(Page page)
        {
            var old = CurrentPage;
            _stack.Add(page);
            Adopt(page);
            Changed(old);
        }

        internal Page Pop()
        {
            if (_stack.Count <= 1) return null;
            var top = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            Changed(top);
            Disown(top);
            return top;
        }

        void Changed(Page old)
        {
            OnPropertyChanged(nameof(CurrentPage));
            if (!HasAppeared || old == CurrentPage) return;
            old?.SendDisappearing();
            CurrentPage?.SendAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (_stack.Count > 1)
            {
                Pop();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Concat(_stack);
    }

    public class FlyoutPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(FlyoutPage), false);

        Page _flyout, _detail;

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }

        public Page Flyout
        {
            get => _flyout;
            // Any page is accepted here, whereas Xamarin.Forms FlyoutPage throws when the Flyout
            // is null or has no Title.
            set
            {
                Disown(_flyout);
                _flyout = value;
                Adopt(value);
                OnPropertyChanged();
            }
        }

        public Page Detail
        {
            get => _detail;
            // Replacing a set Detail with null is allowed here, whereas Xamarin.Forms throws in
            // that case.
            set
            {
                var old = _detail;
                if (old == value) return;
                bool shown = HasAppeared;
                if (shown) old?.SendDisappearing();
                Disown(old);
                _detail = value;
                Adopt(value);
                OnPropertyChanged();
                if (shown) value?.SendAppearing();
            }
        }

        internal override IEnumerable<Page> ShownChildren => new[] { Detail };

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }
            return Detail != null && Detail.SendBackButtonPressed() || base.OnBackButtonPressed();
        }

        internal override IEnumerable<Element> ChildElements() => base.ChildElements().Append(Flyout).Append(Detail);
    }

    public class Application : Element
    {
        Page _mainPage;
        ResourceDictionary _resources;
        internal readonly List<Page> Modal = new List<Page>();

        public Application() => Current = this;

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                foreach (var m in Modal.AsEnumerable().Reverse().ToList()) m.SendDisappearing();
                foreach (var m in Modal.ToList()) Disown(m);
                Modal.Clear();
                var old = _mainPage;
                old?.SendDisappearing();
                Disown(old);
                _mainPage = value;
                Adopt(value);
                OnPropertyChanged();
                value?.SendAppearing();
            }
        }

        public ResourceDictionary Resources
        {
            get => _resources ?? (_resources = new ResourceDictionary());
            set => _resources = value;
        }

        internal ResourceDictionary ResourcesOrNull => _resources;

        Page TopPage => Modal.Count > 0 ? Modal[Modal.Count - 1] : MainPage;

        internal void PushModal(Page page)
        {
            var covered = TopPage;
            Modal.Add(page);
            Adopt(page);
            covered?.SendDisappearing();
            page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (Modal.Count == 0) return null;
            var page = Modal[Modal.Count - 1];
            Modal.RemoveAt(Modal.Count - 1);
            page.SendDisappearing();
            Disown(page);
            TopPage?.SendAppearing();
            return page;
        }

        protected virtual void OnAppLinkRequestReceived(Uri uri) { }

        public void SendOnAppLinkRequestReceived(Uri uri) => OnAppLinkRequestReceived(uri);

        internal override IEnumerable<Element> ChildElements() => new[] { MainPage }.Concat(Modal);
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>What the phone shows above the pages (alerts), in order of opening, and what the app opened.</summary>
    public static class Overlay
    {
        static readonly List<OverlayItem> s_open = new List<OverlayItem>();

        public static IReadOnlyList<OverlayItem> Open
        {
            get
            {
                lock (s_open) return s_open.ToList();
            }
        }

        public static OverlayItem Show(string title, string message, IList<string> buttons)
        {
            var item = new OverlayItem(title, message, buttons ?? new List<string>());
            lock (s_open) s_open.Add(item);
            return item;
        }

        public static event Action<string, string> Reported;

        public static void Report(string kind, string value) => Reported?.Invoke(kind, value);

        internal static void Remove(OverlayItem item)
        {
            lock (s_open) s_open.Remove(item);
        }
    }

    public class OverlayItem
    {
        readonly TaskCompletionSource<object> _result = new TaskCompletionSource<object>();

        internal OverlayItem(string title, string message, IList<string> buttons)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
        }

        public string Title { get; }
        public string Message { get; }
        public IList<string> Buttons { get; }
        public Task<object> Result => _result.Task;

        public void Close(object result)
        {
            Overlay.Remove(this);
            _result.TrySetResult(result);
        }
    }
}
