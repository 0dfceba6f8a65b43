using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Toast;
using Xamarin.Essentials;
using Plugin.Toast.Abstractions;
using Microsoft.AppCenter.Analytics;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecodedQR : ContentPage
    {
        /// <summary>
        /// Starts true and is cleared when the page disappears; nothing here sets it back to true.
        /// </summary>
        public static bool decodepage = true;

        public DecodedQR()
        {
            InitializeComponent();

            loadingBar.IsVisible = true;
            loadingBar.IsRunning = true;

            // The raw text appears first; CheckResult may later replace it with the prefixed URL.
            testoresult.Text = App.risultato;
            if (Device.RuntimePlatform == "iOS")
            {
                admobview.AdUnitId = "ca-app-pub-0000000000000000/0000000001";
            }
            else if (Device.RuntimePlatform == "Android")
            {
                admobview.AdUnitId = "ca-app-pub-0000000000000000/0000000002";

            }

            try
            {
                if (Preferences.Get("unlocked", false) == false)
                {
                    admobview.IsVisible = true;

                }
            }
            catch (Exception)
            {

            }

            // CheckResult is async void, so the constructor returns before its awaited steps
            // finish; it lowercases the text before any try block, so App.risultato must not be
            // null.
            CheckResult(App.risultato);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

           
        }

        protected override void OnDisappearing()
        {
            decodepage = false;     

        }





        public async void CheckResult(string text)
        {
            bool risultatoURI = false;
            string lowerText = text.ToLower();
            if (lowerText.Contains("http") == false && lowerText.Contains("."))
            {
                risultatoURI = Uri.IsWellFormedUriString("http://" + text, UriKind.Absolute);

                if (risultatoURI)
                {
                    text = "http://" + text;
                }
                else
                {
                    openlink.IsVisible = false;
                }


            }
            // lowerText still holds the original text, not the prefixed one, so the "www" and
            // "http" checks look at what was scanned, always requiring it to have no spaces.
            if (Uri.IsWellFormedUriString(text, UriKind.Absolute) || risultatoURI == true || (lowerText.Contains("www") && lowerText.Contains(" ") == false) || (lowerText.Contains("www") && lowerText.Contains("http") && text.Contains(" ") == false) || (lowerText.Contains("http") && text.Contains(" ") == false))
            {
                testoresult.Text = text;
                openlink.IsVisible = true;

            }
            else
            {
                openlink.IsVisible = false;

            }

            HistoryItem historyItem = new HistoryItem();
            historyItem.LinkOTesto = text;
            // The icon test uses looser substring checks than the button test. For example,
            // "note.com draft" hides the button because of its space, yet it still gets the link
            // icon through ".com".
            if (risultatoURI || lowerText.Contains("www.") || lowerText.Contains("http:") || lowerText.Contains(".it") || lowerText.Contains(".com"))
            {

                historyItem.ImageUri = new Uri("ms-appx:///Assets/Microsoft_Edge_logo.png");

            }
            else
            {

                historyItem.ImageUri = new Uri("ms-appx:///Assets/default_textlogo.png");

            }

            loadingBar.IsRunning = false;
            loadingBar.IsVisible = false;


            if (App.historydasalvare)
            {
                SalvaHistory.SaveToStorage(historyItem);
            }


            try
            {
                if (openlink.IsVisible && IsWebLink(testoresult.Text) && Preferences.Get("toggledlink", true) == true)
                {
                    await Task.Delay(2000);

                    // If TryOpenAsync reports false, OpenAsync is tried next; exceptions from
                    // either are discarded.
                    if (!await Launcher.TryOpenAsync(testoresult.Text))
                    {
                        await Launcher.OpenAsync(testoresult.Text);

                    }
                }
            }
            catch (Exception)
            {

            }
            try
            {
                // The interstitial ad comes after any attempt to open the link, and a missing ad
                // service is ignored.
                if (Preferences.Get("unlocked", false) == false)
                {
                    DependencyService.Get<IAdmobInterstitialAds>().ShowAd();
                }
            }
            catch (Exception)
            {

            }
            try
            {
                Analytics.TrackEvent("decoded_qr_riuscito");
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("decoded_qr_riuscito");
            }
            catch (Exception)
            {

            }

            loadingBar.IsRunning = false;
            loadingBar.IsVisible = false;
        }


        /// <summary>
        /// Accepts only absolute URIs whose scheme is http or https.
        /// </summary>
        private static bool IsWebLink(string text)
        {
            return Uri.TryCreate(text, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Opens the label text as shown, which can lack a scheme when only the www rule made the
        /// button visible.
        /// </summary>
        private async void openlink_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!await Launcher.TryOpenAsync(testoresult.Text))
                {
                    await Launcher.OpenAsync(testoresult.Text);

                }

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// If the toast throws, the button itself turns green and reads "COPIED" instead; analytics
        /// errors don't stop the toast.
        /// </summary>
        private async void copy_Clicked(object sender, EventArgs e)
        {
            try
            {

                await Clipboard.SetTextAsync(testoresult.Text);
                try
                {
                    Analytics.TrackEvent("copied_qr");
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("copied_qr");
                }
                catch (Exception)
                {

                }
                try
                {
                    CrossToastPopUp.Current.ShowToastSuccess("Copied", ToastLength.Short);

                }
                catch (Exception)
                {
                    copy.Text = "COPIED";
                    copy.BackgroundColor = Color.Green;
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The same text goes in as both Text and Uri, and analytics run only after the share
        /// request returns without error.
        /// </summary>
        private async void share_Clicked(object sender, EventArgs e)
        {
            try
            {

                await Share.RequestAsync(new ShareTextRequest
                {
                    Subject = "From QR Code scan",
                    Text = testoresult.Text,
                    Title = "From QR Code scan",
                    Uri = testoresult.Text
                });
                try
                {
                    Analytics.TrackEvent("shared_qr");
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("shared_qr");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
