// Stand-ins for Xam.Plugins.Toast (Plugin.Toast), Microsoft.AppCenter.Analytics and
// Amporis.Xamarin.Forms.ColorPicker: a toast and an analytics event each write their line on the phone's
// output; the colour dialog asks the phone's user for a hex colour (asked again until it is one; an empty answer cancels: the default stays).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Stubs;

namespace Plugin.Toast
{
    public static class CrossToastPopUp
    {
        public static ToastPopUp Current { get; } = new();
    }

    public class ToastPopUp
    {
        public void ShowToastSuccess(string message, Abstractions.ToastLength length) => PhoneHost.Show("toast: " + message);
    }
}

namespace Plugin.Toast.Abstractions
{
    public enum ToastLength { Short }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            PhoneHost.Show("analytics: " + name + (properties == null ? "" : " " + string.Join(" ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}

namespace Amporis.Xamarin.Forms.ColorPicker
{
    using Color = global::Xamarin.Forms.Color;

    public class ColorDialogSettings
    {
        public Color BackgroundColor { get; set; }
        public Color DialogColor { get; set; }
        public Color TextColor { get; set; }
        public Color EditorsColor { get; set; }
        public int SliderWidth { get; set; }
    }

    public static class ColorPickerDialog
    {
        public static Task<Color> Show(global::Xamarin.Forms.Layout parent, string title, Color defaultColor, ColorDialogSettings settings)
        {
            string answer;
            do answer = PhoneHost.Ask(title + ": a hex colour (empty line cancels)").Trim();
            while (answer != "" && !Regex.IsMatch(answer, "^#?([0-9A-Fa-f]{3}|[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$"));
            return Task.FromResult(answer == "" ? defaultColor : Color.FromHex(answer));
        }
    }
}
