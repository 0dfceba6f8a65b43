/*
 * A settings page that loads stored preferences into its controls and writes each user change back
 * to Preferences. The keys are "toggledlink" for opening links automatically, "steppervalue" for
 * the QR image resolution and "backColorQR" for the QR background color as a hex string. The
 * constructor runs CheckSettings, and the justlaunched flag keeps stepper events from saving until
 * that load is done. OnAppearing relabels the PRO button from the "unlocked" preference, and that
 * button opens the unlock page modally. Link-toggle changes, color changes and unlock-page visits
 * are logged to App Center and, through a null-conditional call, to Firebase.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Amporis.Xamarin.Forms.ColorPicker;
using Microsoft.AppCenter.Analytics;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using ZXing.Common;
using ZXing;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProSettings : ContentPage
    {
        /// <summary>
        /// Stays true until CheckSettings has set the stepper, so a ValueChanged raised by that
        /// assignment doesn't write the preference back or relabel.
        /// </summary>
        bool justlaunched = true;

        /// <summary>
        /// Holds the current QR background color. It is the picker's starting color and the
        /// baseline for deciding whether the user picked something new.
        /// </summary>
        Color defaultColor;

        public ProSettings()
        {
            InitializeComponent();

            On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FormSheet);

            CheckSettings();
            MainPage.checkedSub = true;
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // With a default of false, a missing key shows the red "PRO - REMOVE ADS" label.
                if (Xamarin.Essentials.Preferences.Get("unlocked", false))
                {
                    switchSUB.Text = "PRO VERSION is UNLOCKED";
                    switchSUB.BackgroundColor = Color.DarkGreen;
                }
                else
                {
                    switchSUB.Text = "PRO - REMOVE ADS and more";
                    switchSUB.BackgroundColor = Color.DarkRed;
                }

            }
            catch (Exception)
            {

            }
        }

        void CheckSettings()
        {
            //Switch open url automatically
            bool toggledlink = Xamarin.Essentials.Preferences.Get("toggledlink", true);
            openlinkswitch.IsToggled = toggledlink;

            //Stepper for QR image size
            double defaultvalstep = 300;
            // With nothing stored, 300 is used, so the label reads "Image Resolution 300x300".
            double steppervalue = Xamarin.Essentials.Preferences.Get("steppervalue", defaultvalstep);
            valuestepper.Value = steppervalue;
            labelvaluestepper.Text = $"Image Resolution {steppervalue}x{steppervalue}";
            // This is cleared only after the stepper has been loaded, so every later stepper
            // change is saved.
            justlaunched = false;

            //Default color QR
            defaultColor = Color.White;
            string backgroundColorQR = Xamarin.Essentials.Preferences.Get("backColorQR", defaultColor.ToHex());
            // The stored hex string is parsed back into a Color. On first run it is White's own
            // hex, so defaultColor stays White.
            defaultColor = Color.FromHex(backgroundColorQR);
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                Xamarin.Essentials.Preferences.Set("toggledlink", e.Value);


                //Log event that user changed state
                try
                {
                    Analytics.TrackEvent("changed_toggle_openlink");
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("changed_toggle_openlink");
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
            {

            }
        }

        private void Stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {

            // Events fired while the stored value is being loaded are ignored here.
            if (!justlaunched)
            {
                double newValue = e.NewValue;
                labelvaluestepper.Text = $"Image Resolution {newValue}x{newValue}";
                Xamarin.Essentials.Preferences.Set("steppervalue", newValue);
            }

        }

        async void colorPicker_Clicked(object sender, EventArgs e)
        {
            var settings = new ColorDialogSettings
            {
                BackgroundColor = Color.Black,
                DialogColor = Color.FromHex("#003366"),
                TextColor = Color.White,
                EditorsColor = Color.Black,
                SliderWidth = 200

            };

            var color = await ColorPickerDialog.Show(gridParent, "Color Picker", defaultColor, settings);

            // Only a color that differs from the current one is saved and logged. Confirming the
            // same color writes nothing.
            if (color != defaultColor)
            {
                Xamarin.Essentials.Preferences.Set("backColorQR", color.ToHex());
                // Updating this makes the next picker open on the saved color and compare against
                // it.
                defaultColor = color;
                //Log event that user changed color for QR
                try
                {
                    Analytics.TrackEvent("backcolor_qr_scelto");
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("backcolor_qr_scelto");
                }
                catch (Exception)
                {
                }

            }

        }

        private void OkBUTTON_Clicked(object sender, EventArgs e)
        {
        }

        private void CancelBUTTON_Clicked(object sender, EventArgs e)
        {
        }

        async void switchSUB_Clicked(object sender, EventArgs e)
        {
            // The analytics event is sent only after the modal push has been awaited.
            await Navigation.PushModalAsync(new UnlockPRO());
            try
            {
                Analytics.TrackEvent("unlockpro_page");
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("unlockpro_page");
            }
            catch (Exception)
            {
            }


        }

        async void permissionAll_Toggled(object sender, ToggledEventArgs e)
        {
            // The three checks are awaited one after another.
            var statusCamera = await MainPage.CheckPermissionAsync<Permissions.Camera>(new Permissions.Camera());
            var statusStorageRead = await MainPage.CheckPermissionAsync<Permissions.StorageRead>(new Permissions.StorageRead());
            var statusStorageWrite = await MainPage.CheckPermissionAsync<Permissions.StorageWrite>(new Permissions.StorageWrite());

            // If any of the three is not granted, the app's system settings screen opens. The
            // switch's new value is never read, so this runs on every toggle, on or off.
            if (statusCamera != PermissionStatus.Granted || statusStorageRead != PermissionStatus.Granted || statusStorageWrite != PermissionStatus.Granted)
            {
                AppInfo.ShowSettingsUI();
            }


        }
    }
}
