// Stand-in for Xamarin.Essentials: preferences and granted permissions persist in $HOME/.preferences.json,
// permission prompts go through the phone's question hook, and launcher, clipboard, share and the settings
// screen each write their line on the phone's output. The display is a portrait phone's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Stubs;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".preferences.json");

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();

        public static T Get<T>(string key, T defaultValue) =>
            Read().TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

        public static void Set<T>(string key, T value)
        {
            var all = Read();
            all[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }
    }

    /// <summary>
    /// Only two states exist in this stub; the library's PermissionStatus also has Unknown,
    /// Disabled and Restricted.
    /// </summary>
    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            string Key => "permission." + GetType().Name;

            public Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Preferences.Get(Key, false) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public Task<PermissionStatus> RequestAsync()
            {
                if (!Preferences.Get(Key, false) && PhoneHost.Ask($"Allow Codex to use {GetType().Name}? (y/n)").Trim().ToLower().StartsWith("y"))
                    Preferences.Set(Key, true);
                return CheckStatusAsync();
            }
        }

        public class Camera : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI() => PhoneHost.Show("settings screen opened");
    }

    public static class Launcher
    {
        /// <summary>
        /// Always reports success in this stub; the library's TryOpenAsync gives false when no app
        /// can open the address.
        /// </summary>
        public static Task<bool> TryOpenAsync(string uri) { PhoneHost.Show("link opened: " + uri); return Task.FromResult(true); }
        public static Task OpenAsync(string uri) => TryOpenAsync(uri);
        public static Task OpenAsync(Uri uri) => TryOpenAsync(uri.ToString());
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text) { PhoneHost.Show("clipboard set: " + text); return Task.CompletedTask; }
    }

    public class ShareTextRequest
    {
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) { PhoneHost.Show("text shared: " + request.Text); return Task.CompletedTask; }
        public static Task RequestAsync(ShareFileRequest request) { PhoneHost.Show("file shared: " + request.File.FullPath); return Task.CompletedTask; }
    }

    public enum DisplayOrientation { Portrait, Landscape }

    /// <summary>
    /// This stub lacks the library's Density and Rotation members.
    /// </summary>
    public readonly record struct DisplayInfo(double Width, double Height, DisplayOrientation Orientation);

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new(1080, 1920, DisplayOrientation.Portrait);
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android in this stub, whatever system runs the code; the library reports the
        /// actual platform.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
