// The stand-in phone: makes its folders under $HOME, starts new App() on the main loop, prints the screen
// and runs the commands of shared/DESIGN.md (tap, set, menu, back, camera).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StbImageSharp;
using Stubs;
using Universal_QR_Code;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace ConsolePhone
{
    public class Phone
    {
        readonly MainLoop loop = new();
        public App App { get; private set; }

        public Phone(Action<string> show, Func<string, string> ask)
        {
            PhoneHost.Show = show;
            PhoneHost.Ask = ask;
            PhoneHost.Loop = loop;
        }

        public string Start()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Directory.CreateDirectory(Path.Combine(home, "Pictures"));
            SynchronizationContext.SetSynchronizationContext(loop);
            App = new App();
            loop.RunUntilIdle();
            return Screen();
        }

        NavigationPage Navigation => (NavigationPage)App.MainPage;
        Page Top => App.ModalStack.Count > 0 ? App.ModalStack[^1] : Navigation.CurrentPage;
        ContentPage Current => Top is TabbedPage tabs ? (ContentPage)tabs.CurrentPage : (ContentPage)Top;

        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var done = words[0] switch
            {
                "tap" => Tap(rest),
                "set" => Set(rest.Split(' ', 2)[0], rest.Contains(' ') ? rest.Split(' ', 2)[1] : ""),
                "menu" => Menu(rest),
                "back" => Back(),
                "camera" => Camera(rest),
                _ => false,
            };
            loop.RunUntilIdle();
            return (done ? "" : $"(nothing to do for '{command}')\n") + Screen();
        }

        bool Back()
        {
            // With no modal open and only the root page left, back does nothing here, whereas the
            // Android back button on a root page leaves the app.
            _ = App.ModalStack.Count > 0 ? Top.Navigation.PopModalAsync() : Navigation.Navigation.PopAsync();
            return true;
        }

        bool Camera(string file)
        {
            if (!File.Exists(file)) return false;
            var picture = File.ReadAllBytes(file);
            var pages = Navigation.NavigationStack.SelectMany(p => p is TabbedPage t ? t.Children : new[] { p }).OfType<ContentPage>();
            foreach (var scanner in pages.SelectMany(p => Visible(p.Content)).OfType<ZXingScannerView>().ToList())
                scanner.SendFrame(picture);
            return true;
        }

        bool Tap(string name)
        {
            foreach (var (names, act) in Targets(Visible(Current.Content)))
                if (names.Contains(name)) { act(); return true; }
            if (Top is TabbedPage tabs)
                foreach (var tab in tabs.Children)
                    if (tab.Title == name || tab.GetType().Name == name) { tabs.CurrentPage = tab; return true; }
            return false;
        }

        // What can be tapped, with the names it goes by: x:Name and text.
        IEnumerable<(string[] Names, Action Act)> Targets(IEnumerable<View> views)
        {
            foreach (var view in views)
            {
                if (view is Button button) yield return (new[] { button.StyleId, button.Text }, button.SendClicked);
                if (view.GestureRecognizers.Count > 0)
                    yield return (Labels(Visible(view)).Append(view.StyleId).ToArray(), () => { foreach (var g in view.GestureRecognizers) g.SendTapped(view); });
                if (view is ListView list)
                    foreach (var row in Rows(list)) yield return (Labels(Visible(row.View)).ToArray(), () => list.SendItemTapped(row.Item));
                if (view is CollectionView collection)
                    foreach (var target in Targets(Rows(collection).SelectMany(r => Visible(r.View)))) yield return target;
            }
        }

        bool Set(string name, string value)
        {
            var view = Visible(Current.Content).FirstOrDefault(v => v.StyleId == name);
            switch (view)
            {
                case Entry entry: entry.Text = value; return true;
                case Switch toggle: toggle.IsToggled = value == "on"; return true;
                case Stepper stepper when double.TryParse(value, out var number): stepper.Value = number; return true;
                case Picker picker when picker.ItemsSource.Contains(value): picker.SelectedItem = value; return true;
                default: return false;
            }
        }

        bool Menu(string rowAndAction)
        {
            var split = rowAndAction.LastIndexOf(' ');
            if (split < 0) return false;
            var (row, action) = (rowAndAction[..split], rowAndAction[(split + 1)..]);
            var cell = Visible(Current.Content).OfType<ListView>().SelectMany(Rows).FirstOrDefault(r => Text(Visible(r.View)) == row).Cell;
            var item = cell?.ContextActions.FirstOrDefault(m => m.Text == action);
            item?.Activate();
            return item != null;
        }

        static IEnumerable<(object Item, View View, ViewCell Cell)> Rows(View list)
        {
            var (items, template) = list is ListView l ? (l.ItemsSource, l.ItemTemplate) : (((CollectionView)list).ItemsSource, ((CollectionView)list).ItemTemplate);
            foreach (var item in items ?? Array.Empty<object>())
            {
                var content = template.CreateContent(item);
                yield return (item, content as View ?? ((ViewCell)content).View, content as ViewCell);
            }
        }

        // Each visible element in order, its visible children after it.
        static IEnumerable<View> Visible(View view)
        {
            if (view == null || !view.IsVisible) yield break;
            yield return view;
            var children = view switch { Layout l => l.Children, ContentView c => new[] { c.Content }, _ => new View[0] };
            foreach (var child in children)
                foreach (var shown in Visible(child)) yield return shown;
        }

        static IEnumerable<string> Labels(IEnumerable<View> views) => views.OfType<Label>().Select(l => l.Text);
        static string Text(IEnumerable<View> views) => string.Join(" ", Labels(views));

        public string Screen()
        {
            var page = Top;
            var titleView = NavigationPage.GetTitleView(page);
            var lines = new List<string> { "=== " + (titleView != null ? Text(Visible(titleView)) : page.Title) + " ===" };
            if (page is TabbedPage tabs)
                lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"[{t.Title}]" : t.Title)));
            foreach (var view in Visible(Current.Content))
            {
                switch (view)
                {
                    case Label label: lines.Add(label.Text); break;
                    case Button button: lines.Add($"[{button.Text}]"); break;
                    case Entry entry: lines.Add($"{entry.StyleId}: " + (entry.Text ?? $"({entry.Placeholder})")); break;
                    case Switch toggle: lines.Add($"{toggle.StyleId}: " + (toggle.IsToggled ? "on" : "off")); break;
                    case Stepper stepper: lines.Add($"{stepper.StyleId}: {stepper.Value}"); break;
                    case Picker picker: lines.Add($"{picker.StyleId}: " + (picker.SelectedItem ?? $"({picker.Title})")); break;
                    case Image image: lines.Add(Describe(image.Source)); break;
                    case ActivityIndicator busy when busy.IsRunning: lines.Add("(busy)"); break;
                    case AdMobView or Test1.AdMobMedView: lines.Add("[ad]"); break;
                    case ZXingScannerView: lines.Add("[camera]"); break;
                    case ListView or CollectionView:
                        lines.AddRange(Rows(view).Select(r => "- " + Text(Visible(r.View))));
                        break;
                }
            }
            return string.Join("\n", lines.Where(l => l != null));
        }

        static string Describe(ImageSource source)
        {
            if (source?.Stream == null) return $"(image {source?.File})";
            using var stream = source.Stream();
            var info = ImageInfo.FromStream(stream);
            return info == null ? "(image: not a picture)" : $"(image {info.Value.Width}x{info.Value.Height} px)";
        }
    }
}
