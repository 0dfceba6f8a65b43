// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): the members Codex calls, plus what the console phone needs
// to drive them (SendClicked, SendItemTapped, SendTapped, Activate, StyleId, SendAppearing). Nothing draws
// pixels here: attributes for layout and look only have no member. See shared/DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Forms
{
    public class Element
    {
        public Element Parent { get; set; }
        public string StyleId { get; set; }
        /// <summary>
        /// Setting BindingContext here affects only this element, while Xamarin.Forms passes it on
        /// to child elements that have none of their own.
        /// </summary>
        public object BindingContext { get; set; }
    }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public Color BackgroundColor { get; set; }
        /// <summary>
        /// Nothing lays views out in this stub, so Width stays at -1 and SizeChanged is never
        /// raised, while on a device both change once the view is measured.
        /// </summary>
        public double Width { get; set; } = -1;
        public event EventHandler SizeChanged;
    }

    public class View : VisualElement
    {
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public class Layout : View
    {
        /// <summary>
        /// Adding a view to Children leaves its Parent unset here, unlike Xamarin.Forms, which
        /// makes the layout its parent; ContentView.Content below does the same.
        /// </summary>
        public IList<View> Children { get; } = new List<View>();
    }

    public class StackLayout : Layout { }
    public class Grid : Layout { }
    public class ContentView : View { public View Content { get; set; } }
    public class ScrollView : ContentView { }
    public class Frame : ContentView { public Color BorderColor { get; set; } }
    public class BoxView : View { }
    public class Label : View { public string Text { get; set; } }
    /// <summary>
    /// Setting Text raises no TextChanged event in this stub, while Xamarin.Forms raises one
    /// whenever the text changes.
    /// </summary>
    public class Entry : View { public string Text { get; set; } public string Placeholder { get; set; } }
    public class Image : View { public ImageSource Source { get; set; } }
    public class ActivityIndicator : View { public bool IsRunning { get; set; } }

    public class Picker : View
    {
        public string Title { get; set; }
        public IList ItemsSource { get; set; }
        public object SelectedItem { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public event EventHandler Clicked;
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Switch : View
    {
        bool isToggled;
        public event EventHandler<ToggledEventArgs> Toggled;
        public bool IsToggled
        {
            get => isToggled;
            set { if (isToggled == value) return; isToggled = value; Toggled?.Invoke(this, new ToggledEventArgs(value)); }
        }
    }

    public class Stepper : View
    {
        double value, minimum, maximum = 100;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
        public double Minimum { get => minimum; set { minimum = value; Value = this.value; } }
        public double Maximum { get => maximum; set { maximum = value; Value = this.value; } }
        public double Value
        {
            get => value;
            set
            {
                var kept = Math.Clamp(value, minimum, maximum);
                if (kept == this.value) return;
                this.value = kept;
                ValueChanged?.Invoke(this, new ValueChangedEventArgs(kept));
            }
        }
    }

    // Content made for one item: the XAML loader hands the factory in.
    public class DataTemplate
    {
        readonly Func<object, object> create;
        public DataTemplate(Func<object, object> create) => this.create = create;
        public object CreateContent(object item) => create(item);
    }

    public class ListView : View
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        /// <summary>
        /// Only ItemTapped is raised here, while a tap on a Xamarin.Forms ListView also selects the
        /// row and raises ItemSelected, which this stub lacks.
        /// </summary>
        public void SendItemTapped(object item) => ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
    }

    public class CollectionView : View
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public object ItemsLayout { get; set; }
        /// <summary>
        /// Never raised in this stub, while Xamarin.Forms raises it when the user selects an item.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class GridItemsLayout { public int Span { get; set; } }

    public class ViewCell : Element
    {
        public View View { get; set; }
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();
    }

    public class MenuItem : Element
    {
        public string Text { get; set; }
        public object CommandParameter { get; set; }
        public event EventHandler Clicked;
        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class TapGestureRecognizer : Element
    {
        public object CommandParameter { get; set; }
        public event EventHandler Tapped;
        public void SendTapped(View sender) => Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
    }

    public class TappedEventArgs : EventArgs { public TappedEventArgs(object parameter) => Parameter = parameter; public object Parameter { get; } }
    public class ToggledEventArgs : EventArgs { public ToggledEventArgs(bool value) => Value = value; public bool Value { get; } }
    public class ItemTappedEventArgs : EventArgs { public ItemTappedEventArgs(object item) => Item = item; public object Item { get; } }
    public class SelectionChangedEventArgs : EventArgs { public IReadOnlyList<object> CurrentSelection { get; } = new List<object>(); }

    public class ValueChangedEventArgs : EventArgs { public ValueChangedEventArgs(double newValue) => NewValue = newValue; public double NewValue { get; } }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public event EventHandler Disappearing;
        public NavigationProxy Navigation => new NavigationProxy(this);
        // A container page passes appearing on to the page it shows.
        protected virtual Page Shown => null;
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        public void SendAppearing() { OnAppearing(); Shown?.SendAppearing(); }
        public void SendDisappearing() { Shown?.SendDisappearing(); OnDisappearing(); Disappearing?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// Returns the page itself, unlike Xamarin.Forms, which returns a platform-specific
        /// configuration object.
        /// </summary>
        public Page On<T>() => this;

        /// <summary>
        /// Writes one line and completes at once, while Xamarin.Forms shows a dialog whose task
        /// completes only when the user dismisses it.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            PhoneHost.Show($"alert: {title} | {message} | {cancel}");
            return Task.CompletedTask;
        }
    }

    public class ContentPage : Page { public View Content { get; set; } }

    public class TabbedPage : Page
    {
        Page current;
        public TabbedPage() => Children = new PageList(this);
        public IList<Page> Children { get; }
        protected override Page Shown => CurrentPage;
        public Page CurrentPage
        {
            get => current ?? Children.FirstOrDefault();
            set { CurrentPage.SendDisappearing(); current = value; value.SendAppearing(); }
        }

        class PageList : Collection<Page>
        {
            readonly Page owner;
            public PageList(Page owner) => this.owner = owner;
            protected override void InsertItem(int index, Page item) { item.Parent = owner; base.InsertItem(index, item); }
        }
    }

    public class NavigationPage : Page
    {
        static readonly ConditionalWeakTable<Page, View> titleViews = new();
        readonly List<Page> stack = new();

        public NavigationPage(Page root) { root.Parent = this; stack.Add(root); }
        public IReadOnlyList<Page> NavigationStack => stack;
        public Page CurrentPage => stack[^1];
        protected override Page Shown => CurrentPage;

        public static void SetTitleView(Page page, View view) => titleViews.AddOrUpdate(page, view);
        public static View GetTitleView(Page page) => titleViews.TryGetValue(page, out var view) ? view : null;

        internal Task Push(Page page)
        {
            CurrentPage.SendDisappearing();
            page.Parent = this;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task Pop()
        {
            if (stack.Count == 1) return Task.CompletedTask;
            CurrentPage.SendDisappearing();
            stack.RemoveAt(stack.Count - 1);
            CurrentPage.SendAppearing();
            return Task.CompletedTask;
        }
    }

    // Page.Navigation: the stack of the NavigationPage the page stands in (directly or as a tab), and the app's modal stack.
    public class NavigationProxy
    {
        readonly Page page;
        public NavigationProxy(Page page) => this.page = page;

        NavigationPage Host
        {
            get { Element e = page; while (e != null && e is not NavigationPage) e = e.Parent; return (NavigationPage)e; }
        }

        public IReadOnlyList<Page> NavigationStack => Host?.NavigationStack ?? new[] { page };
        /// <summary>
        /// Outside a NavigationPage, PushAsync here fails with a NullReferenceException and
        /// PopAsync does nothing, while Xamarin.Forms on Android throws InvalidOperationException
        /// for both.
        /// </summary>
        public Task PushAsync(Page next) => Host.Push(next);
        public Task PopAsync() => Host?.Pop() ?? Task.CompletedTask;
        public Task PushModalAsync(Page next) => Application.Current.PushModal(next);
        public Task PopModalAsync() => Application.Current.PopModal();
    }

    public class Application : Element
    {
        Page mainPage;
        readonly List<Page> modals = new();

        public Application() => Current = this;
        public static Application Current { get; private set; }
        public IReadOnlyList<Page> ModalStack => modals;
        Page Visible => modals.Count > 0 ? modals[^1] : mainPage;

        public Page MainPage
        {
            get => mainPage;
            set { mainPage = value; value.Parent = this; value.SendAppearing(); }
        }

        internal Task PushModal(Page page)
        {
            Visible.SendDisappearing();
            modals.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task PopModal()
        {
            if (modals.Count == 0) return Task.CompletedTask;
            Visible.SendDisappearing();
            modals.RemoveAt(modals.Count - 1);
            Visible.SendAppearing();
            return Task.CompletedTask;
        }
    }

    public static class Device
    {
        /// <summary>
        /// Always Android in this stub, while Xamarin.Forms reports the platform the app runs on.
        /// </summary>
        public static string RuntimePlatform => "Android";
        public static void BeginInvokeOnMainThread(Action action) => PhoneHost.Loop.Post(_ => action(), null);
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new();

        // The class that an [assembly: Dependency(typeof(X))] names, one instance; null where none.
        public static T Get<T>() where T : class
        {
            if (instances.TryGetValue(typeof(T), out var made)) return (T)made;
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (type == null) return null;
            return (T)(instances[typeof(T)] = Activator.CreateInstance(type));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) => Implementor = implementor;
        public Type Implementor { get; }
    }

    public class ImageSource
    {
        public string File { get; private init; }
        public Func<Stream> Stream { get; private init; }
        public static ImageSource FromFile(string file) => new() { File = file };
        public static ImageSource FromStream(Func<Stream> stream) => new() { Stream = stream };
    }

    public readonly record struct Color(double R, double G, double B, double A)
    {
        public static readonly Color Black = FromHex("#000000"), White = FromHex("#FFFFFF"), Green = FromHex("#008000"),
            WhiteSmoke = FromHex("#F5F5F5"), DarkGreen = FromHex("#006400"), DarkRed = FromHex("#8B0000"),
            DimGray = FromHex("#696969"), LightSlateGray = FromHex("#778899"), Transparent = FromHex("#00FFFFFF");

        // #RGB, #RRGGBB or #AARRGGBB
        public static Color FromHex(string hex)
        {
            // A four-digit #ARGB string is not expanded here, unlike Xamarin.Forms: "#8F00" is
            // read as 0x8F00, giving R 0, G 0x8F/255, B 0 and alpha 0.
            var digits = hex.TrimStart('#');
            if (digits.Length == 3) digits = string.Concat(digits.Select(c => $"{c}{c}"));
            if (digits.Length == 6) digits = "FF" + digits;
            var v = Convert.ToUInt32(digits, 16);
            return new Color((v >> 16 & 255) / 255.0, (v >> 8 & 255) / 255.0, (v & 255) / 255.0, (v >> 24) / 255.0);
        }

        public string ToHex() => "#" + string.Concat(new[] { A, R, G, B }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")));
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Compile = 2 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class XamlCompilationAttribute : Attribute { public XamlCompilationAttribute(XamlCompilationOptions options) { } }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public enum UIModalPresentationStyle { FormSheet }

    // iOS only: no effect on the Android stand-in phone.
    public static class PageExtensions
    {
        public static Xamarin.Forms.Page SetModalPresentationStyle(this Xamarin.Forms.Page page, UIModalPresentationStyle style) => page;
    }
}
