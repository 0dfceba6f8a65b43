/*
 * Runs a live camera scanner that turns the first QR result into shared app state and opens a
 * decode page, plus buttons that open the generator, history, file decoding and settings pages and
 * log each visit to analytics. LoadCamera asks for camera permission once and afterwards only
 * checks it, then picks whether the scanner or the enable-camera button is shown. OnAppearing
 * turns scanning back on each time the page shows again. On its first run in the process it also
 * sets the ad banner from stored and store purchase state. A resolution selector picks a camera
 * resolution that matches the display shape.
 */
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using System.Linq;
using System.Threading.Tasks;
using static Xamarin.Essentials.Permissions;
using Microsoft.AppCenter.Analytics;

namespace Universal_QR_Code
{
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            // Cleared here and set back to true in OnAppearing, so it is false only between
            // construction and the page's first appearance.
            DecodedQR.decodepage = false;

            // On any other platform the ad unit keeps whatever the XAML gave it.
            if (Device.RuntimePlatform == "iOS")
            {
                admobview.AdUnitId = "<admob-ios-ad-unit-id>";
            }
            else if (Device.RuntimePlatform == "Android")
            {
                admobview.AdUnitId = "<admob-android-ad-unit-id>";
            }

            // LoadCamera is async void, so the constructor returns before any permission result
            // changes the visible controls.
            LoadCamera();

        }

        /// <summary>
        /// Static, so it is shared by every MainPage and overwritten on each selector call. It ends
        /// null when no resolution matches.
        /// </summary>
        public static ZXing.Mobile.CameraResolution cameraResolution;

        /// <summary>
        /// Keeps only resolutions whose width/height is within 0.1 of the display's long/short
        /// ratio, then returns the one whose height is closest to the display's long side. Example:
        /// a 1080x2340 portrait display gives a ratio of 2.167. 1920x1080 (1.778) is dropped;
        /// 1280x600 and 2560x1200 (both 2.133) pass, and 2560x1200 wins because |1200-2340| = 1140
        /// beats 1740.
        /// </summary>
        public ZXing.Mobile.CameraResolution SelectLowestResolutionMatchingDisplayAspectRatio(List<ZXing.Mobile.CameraResolution> availableResolutions)
        {
            cameraResolution = null;
            double aspectTolerance = 0.1;
            //calculate our target aspect ratio


            double tmpHeight = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width;
            double tmpWidth = DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait ? DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height;
            var targetRatio = tmpHeight / tmpWidth;
            var goal = tmpHeight;
            var minDiff = double.MaxValue;

            // The cast to double keeps the ratio from being integer division.
            foreach (var r in availableResolutions.Where(r => Math.Abs((double)r.Width / r.Height - targetRatio) < aspectTolerance))
            {
                // Strict less-than means that on a tie the earlier entry in the list is kept.
                if (Math.Abs(r.Height - goal) < minDiff)
                {
                    minDiff = Math.Abs(r.Height - goal);
                    cameraResolution = r;
                }
            }

            return cameraResolution;
        }

        /// <summary>
        /// Prompts only when the current status isn't Granted, and returns the status after the
        /// prompt.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
        where T : BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status;
        }

        /// <summary>
        /// Checks only and never shows a prompt.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissionAsync<T>(T permission)
        where T : BasePermission
        {
            return await permission.CheckStatusAsync();
        }
        private async void LoadCamera() {
            try
            {
                // Once the preference records a past request, the user is never prompted again. A
                // denied status shows the enable-camera button instead of the scanner.
                if (Preferences.Get("cameraPermissionR", false))
                {
                    var statusCH = await CheckPermissionAsync(new Camera());
                    if (statusCH == PermissionStatus.Granted)
                    {
                        enableCamera.IsVisible = false;
                        scannerQRControl.IsVisible = true;
                    }
                    else
                    {
                        enableCamera.IsVisible = true;
                        scannerQRControl.IsVisible = false;
                    }
                    return;
                }
                var status = await CheckAndRequestPermissionAsync(new Camera());
                // Stored whatever the answer, so a denial on the first run is not asked again on
                // later launches.
                Preferences.Set("cameraPermissionR", true);
                if (status != PermissionStatus.Granted)
                {
                    // On a first-run denial neither control's visibility is touched, so both keep
                    // their XAML values.
                    return;
                }
            enableCamera.IsVisible = false;
                scannerQRControl.IsVisible = true;
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Static and set false by CheckAdDisplay, so the ad check runs once per process, not once
        /// per page.
        /// </summary>
        public static bool checkedSub = true;
        /// <summary>
        /// Handles a result only while this page is the only one on the stack and still analyzing.
        /// Turning analysis off first drops later frames until OnAppearing turns it back on. The
        /// text goes through App.risultato for the decode page to read.
        /// </summary>
        async void ScannerQRControl_OnScanResult(Result result) {
            try
            {
                if (Navigation.NavigationStack.Count <= 1 && scannerQRControl.IsAnalyzing)
                {
                    scannerQRControl.IsAnalyzing = false;
                    App.historydasalvare = true;
                    App.risultato = result.Text;
                    // Navigation is marshalled onto the main thread before the decode page is
                    // pushed.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var paginaDecode = new DecodedQR();
                        paginaDecode.Disappearing += PaginaDecode_Disappearing;
                        await Navigation.PushAsync(paginaDecode);

                    });
                }
            }
            catch (Exception) { }
        }

        private void PaginaDecode_Disappearing(object sender, EventArgs e) {
        }

        private async void generate_Clicked(object sender, EventArgs e)
        {

            // The page is pushed before logging, so a failure in either analytics service, which
            // is swallowed, cannot block navigation. If no Firebase implementation is registered,
            // only the App Center event is sent.
            await Navigation.PushAsync(new GenerateQR());
            try {
                Analytics.TrackEvent("generate_qr_page");

                IFirebaseAnalyticsService firebaseAnalyticsService =
                    DependencyService.Get<IFirebaseAnalyticsService>();
                if (firebaseAnalyticsService == null)
                {
                    return;
                }
                firebaseAnalyticsService.LogEvent("generate_qr_page");
            }
            catch (System.Exception) { }
        }

        private async void history_Clicked(object sender, EventArgs e)
        {

            // Same push-then-log pattern as generate_Clicked.
            await Navigation.PushAsync(new QRHistory());
            try {
                Analytics.TrackEvent("qr_history_page");

                IFirebaseAnalyticsService firebaseAnalyticsService =
                    DependencyService.Get<IFirebaseAnalyticsService>();
                if (firebaseAnalyticsService == null)
                {
                    return;
                }
                firebaseAnalyticsService.LogEvent("qr_history_page");
            }
            catch (System.Exception) { }
        }

        private async void scanpicture_Clicked(object sender, EventArgs e)
        {

            var isTotalyUnlocked = Preferences.Get("unlocked", false);


            // Same push-then-log pattern as generate_Clicked.
            await Navigation.PushAsync(new DecodedQRfromFILE());
            try {
                Analytics.TrackEvent("decode_qr_code_fromfile_page");

                IFirebaseAnalyticsService firebaseAnalyticsService =
                    DependencyService.Get<IFirebaseAnalyticsService>();
                if (firebaseAnalyticsService == null)
                {
                    return;
                }
                firebaseAnalyticsService.LogEvent("decode_qr_code_fromfile_page");
            }
            catch (System.Exception) { }
        }

        private async void settingsPRO_Clicked(object sender, EventArgs e)
        {

            var isTotalyUnlocked = Preferences.Get("unlocked", false);



            // Same push-then-log pattern as generate_Clicked.
            await Navigation.PushAsync(new ProSettings());
            try {
                Analytics.TrackEvent("settings_page");

                IFirebaseAnalyticsService firebaseAnalyticsService =
                DependencyService.Get<IFirebaseAnalyticsService>();
                if (firebaseAnalyticsService == null)
                {
                    return;
                }
                firebaseAnalyticsService.LogEvent("settings_page");
            }
            catch (System.Exception) { }

        }

        /// <summary>
        /// Also runs when a pushed page is popped, which is what turns scanning back on after a
        /// decode.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                DecodedQR.decodepage = true;
                scannerQRControl.IsAnalyzing = true;
                CheckAdDisplay();
            }
            catch (Exception) { }
        }

        private void CheckAdDisplay()
        {
            try
            {
                var isTotalyUnlocked = Preferences.Get("unlocked", false);

                // Both branches call DoubleCheckInappPayments; the stored flag only sets how the
                // banner looks until that call finishes.
                if (checkedSub)
                {
                    if (isTotalyUnlocked)
                    {
                        checkedSub = false;
                        admobview.IsVisible = false;

                        DoubleCheckInappPayments();
                    }
                    else
                    {
                        checkedSub = false;
                        admobview.IsVisible = true;

                        DoubleCheckInappPayments();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Checks subscription ids "10", "11" and "12" one after another, and any purchase marks
        /// the app as bought and hides the banner. With no purchase, the stored flag is cleared but
        /// the banner is left as it was. An exception leaves both unchanged.
        /// </summary>
        public async void DoubleCheckInappPayments()
        {
            try
            {
                var completed = await UnlockPRO.WasItemPurchasedSub("10");
                var completed1 = await UnlockPRO.WasItemPurchasedSub("11");
                var completed2 = await UnlockPRO.WasItemPurchasedSub("12");

                if (completed1 || completed || completed2)
                {
                    UnlockPRO.SettaComeAcquistato(true);
                    admobview.IsVisible = false;

                }
                else
                {
                    UnlockPRO.SettaComeAcquistato(false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Never prompts again: if permission is still missing it opens the app's system settings,
        /// and the user must come back and tap again.
        /// </summary>
        private async void enableCamera_Clicked(object sender, EventArgs e)
        {
            
            var statusCH = await CheckPermissionAsync(new Camera());
            if (statusCH == PermissionStatus.Granted)
            {
                enableCamera.IsVisible = false;
                scannerQRControl.IsVisible = true;
            }
            else
            {
                AppInfo.ShowSettingsUI();

            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Assigns a new scanner view to the field, set to decode QR codes only and to choose
            // its resolution with the selector above.
            scannerQRControl = new ZXingScannerView();


                        scannerQRControl.Options = new ZXing.Mobile.MobileBarcodeScanningOptions
                        {
                            PossibleFormats = new List<BarcodeFormat>
                        {

                            BarcodeFormat.QR_CODE
                        },

                            CameraResolutionSelector = SelectLowestResolutionMatchingDisplayAspectRatio

                        };

        }
    }
}
