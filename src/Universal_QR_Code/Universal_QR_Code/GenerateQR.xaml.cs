/*
 * Builds a QR code from form input for the payload kind chosen on the list page, read from
 * CreateQRList.typeQRname. The constructor reveals the input panel for that kind, and
 * generateQR_Clicked switches on the same lowercased name to pick a generator. Text and URL go to
 * the platform IShareorSave.GenerateQR with the stored size and background colour; the other kinds
 * build a QRCoder payload string and render it in generalGenerator. Both paths store the bytes in
 * the static qrCodeImage and push a GeneratedQR page whose BindingContext is those bytes.
 */
using Plugin.Toast;
using static QRCoder.PayloadGenerator;
using System;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using ZXing;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateQR : ContentPage
    {
        public String parametro="text";
        /// <summary>
        /// Static, so the last generated image is shared by every instance; the constructor resets
        /// it to empty so a new page starts without an old code.
        /// </summary>
        public static byte[] qrCodeImage = new byte[0];
        bool flag = true;
        /// <summary>
        /// Resolved through DependencyService, so each platform supplies its own implementation of
        /// imaging, saving and sharing.
        /// </summary>
        public interface IShareorSave
        {
            string GetFolderImagePublic();
            ZXing.BinaryBitmap ReadQR(byte[] value);
            void UpdateFolderStatus(string path);
            void DoSpecialTask();
            void SaveQR(byte[] image);
            void ShareQR(byte[] value);
            void CheckSizeCamera();
            /// <summary>
            /// Here value is the text to encode, size comes from the steppervalue preference and
            /// backColorQR is the stored hex string, passed on without trimming.
            /// </summary>
            byte[] GenerateQR(string value,int size, string backColorQR);
        }
            public GenerateQR()
        {
            InitializeComponent();
            qrCodeImage = new byte[0];
            title1.Text = "QR Type: " +  CreateQRList.typeQRname.ToLower();
            // The lowercased name must equal one of the case labels; any other name shows no input
            // panel, so the page has no fields to fill.
            parametro = CreateQRList.typeQRname.ToLower();
            switch(parametro)
            {
                case "text":
                    textlink.IsVisible = true;
                    break;
                case "url":
                    textlink.IsVisible = true;
                    break;
                case "email":
                    mail.IsVisible = true;
                    break;
                case "phone":
                    phone.IsVisible = true;
                    break;
                case "message":
                    message.IsVisible = true;
                    break;
                case "vcard":
                    vcard.IsVisible = true;
                    break;
                case "wifi":
                    wifi.IsVisible = true;
                    break;
                default:
                    Console.WriteLine("Default case");
                    break;
            }


        }
        void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                
                // A non-null BindingContext asks for generation as soon as the page appears; it is
                // then cleared so that appearing again, for example after returning from
                // GeneratedQR, does not generate a second time.
                if (BindingContext != null)
                {
                   
                    generateQR_Clicked(null,null);
                    BindingContext = null;
                }
            }
            catch (Exception)
            {

            }
        }

        private void generateQR_Clicked(object sender, EventArgs e)
        {
            try {

                // The name is read again here so the dispatch uses the current selection, matching
                // the panel the constructor revealed.
                parametro = CreateQRList.typeQRname.ToLower();

                switch (parametro)
                {
                    case "text":
                        GeneraQRCode(entryText.Text);
                        break;
                    case "url":
                        GeneraQRCode(entryText.Text);
                        break;
                    case "email":
                        mailGeneratorQR();
                        break;
                    case "phone":
                        PhoneGenerateQR();
                        break;
                    case "message":
                        smsGeneratorQR();
                        break;
                    case "vcard":
                        vcardGeneratorQR();
                        break;
                    case "wifi":
                        wifiGeneratorQR();
                        break;
                    default:
                        Console.WriteLine("Default case");
                        break;
                }
                // This also runs for the default case, but it is skipped if a generator throws
                // before its first await.
                Analytics.TrackEvent("QR Type " + parametro + " generated success");
            }
            catch (Exception)
            {

            }
            try
            {
                // The interstitial ad is requested only while the unlocked preference is false;
                // any failure to show it is ignored.
                if(Xamarin.Essentials.Preferences.Get("unlocked", false) == false) { 
                DependencyService.Get<IAdmobInterstitialAds>().ShowAd();
                }
            }
            catch (Exception)
            {

            }
        }
        async void generalGenerator(string payload)
        {
            try
            {
                var qr = new QRCoder.QRCodeGenerator().CreateQrCode(payload, QRCoder.QRCodeGenerator.ECCLevel.M);
                var q = new QRCoder.BitmapByteQRCode(qr);
                // Color.ToHex gives #AARRGGBB, and removing two characters at index 1 drops the
                // alpha, so the default white #FFFFFFFF becomes #FFFFFF.
                string backColorQR = Preferences.Get("backColorQR", Color.White.ToHex()).Remove(1, 2);
                // Draws 20 pixels per module with a black foreground on the trimmed background
                // colour.
                qrCodeImage = q.GetGraphic(20, "#000000", backColorQR);

                GeneratedQR generatedPage = new GeneratedQR();
                generatedPage.BindingContext = qrCodeImage;
                await Navigation.PushAsync(generatedPage);
            }
            catch (Exception)
            {

            }
        }

        async void GeneraQRCode(string value)
        {
            try
            {
                var defaultvalstep = 300d;
                // Falls back to 300 when unset; Convert.ToInt32 rounds to the nearest integer, so
                // a stored 300.6 becomes 301.
                var steppervalue = Preferences.Get("steppervalue", defaultvalstep);
                var backColorQR = Preferences.Get("backColorQR", Color.White.ToHex());
                qrCodeImage = DependencyService.Get<IShareorSave>().GenerateQR(value, Convert.ToInt32(steppervalue),backColorQR);
                GeneratedQR generatedPage = new GeneratedQR();
                generatedPage.BindingContext = qrCodeImage;
                await Navigation.PushAsync(generatedPage);
                try
                {
                Analytics.TrackEvent("generated_qr_riuscito");
                var firebaseService = DependencyService.Get<IFirebaseAnalyticsService>();
                // This return leaves only the analytics step; the generated page has already been
                // pushed.
                if (firebaseService == null)
                    return;
                firebaseService.LogEvent("generated_qr_riuscito");
                }
                catch (Exception)
                {

                }
            }
            catch (Exception)
            {

            }
        }

        private void copy_Clicked(object sender, EventArgs e)
        {

        }
        private void PhoneGenerateQR()
        {
            var dataQR = new PhoneNumber(phoneNumber.Text);
            generalGenerator(dataQR.ToString());
        }

        void wamessageGeneratorQR()
        {
            var dataQR = new WhatsAppMessage(WAphoneNumberSMS.Text, WAMessageBody.Text);
            generalGenerator(dataQR.ToString());
        }

        void wifiGeneratorQR()
        {
            // Stays nopass when no item is selected or the selected text matches no case.
            WiFi.Authentication authentication = WiFi.Authentication.nopass;
            switch (authenticationMode.SelectedItem?.ToString())
            {
                case "WPA":
                    authentication = WiFi.Authentication.WPA;
                    break;
                case "WEP":
                    authentication = WiFi.Authentication.WEP;
                    break;
                case "WPA2":
                    authentication = WiFi.Authentication.WPA;
                    break;
            }

            var dataQR = new WiFi(ssid.Text, password.Text, authentication);
            generalGenerator(dataQR.ToString());
        }
        void vcardGeneratorQR()
        {

            // The null fills the argument slot between the email and website values; the address
            // parts are joined in QRCoder's default order.
            var dataQR = new ContactData(ContactData.ContactOutputType.VCard3,
nameV.Text, surnameV.Text, nicknameV.Text, phoneV.Text, mobilePhoneV.Text, workPhoneV.Text,
emailV.Text, null, websiteV.Text, streetV.Text, houseNumberV.Text, cityV.Text, zipCodeV.Text,
countryV.Text, noteV.Text, stateRegionV.Text,
ContactData.AddressOrder.Default);
            generalGenerator(dataQR.ToString());
        }
        void mailGeneratorQR()
        {
            var dataQR = new Mail(tomail.Text, subjectmail.Text, bodymail.Text);
            generalGenerator(dataQR.ToString());
        }
        void smsGeneratorQR()
        {
            // SMSTO selects the SMSTO form of the message payload that QRCoder writes.
            var dataQR = new SMS(phoneNumberSMS.Text, MessageBody.Text, SMS.SMSEncoding.SMSTO);
            generalGenerator(dataQR.ToString());
        }
    }
}
