/*
 * Lets the user pick a photo from the device gallery, decodes a QR code from it and hands the text
 * on to the DecodedQR page. The button handler starts OpenFilePicker, which reads the picked
 * file's bytes and passes them to TryDecode. TryDecode builds a ZXing reader through GetReader,
 * turns the bytes into a native bitmap through the platform IShareorSave service, and on success
 * calls CheckResult. CheckResult stores the text in static App fields and then pushes DecodedQR.
 * The static DecodedQR.decodepage flag is set when this page is built and cleared when it
 * disappears, and any decode failure shows an alert and pops this page.
 */
using static Universal_QR_Code.GenerateQR;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecodedQRfromFILE : ContentPage
    {
        public DecodedQRfromFILE()
        {
            InitializeComponent();
            // Shared static flag that stays true until OnDisappearing clears it.
            DecodedQR.decodepage = true;

            // The spinner stays hidden until a photo pick starts.
            loadingBar.IsVisible = false; //loading
            loadingBar.IsRunning = false;
        }

        protected override void OnDisappearing()
        {
            // Undoes the flag set in the constructor whenever this page leaves the screen.
            DecodedQR.decodepage = false; 
            
        }

        protected override void OnAppearing()
        {
        }

        private async void OpenFilePicker()
        {
          

            try
            {
                // The spinner starts running before the picker opens, so it keeps turning while
                // the photo is read and decoded.
                loadingBar.IsRunning = true;
                await Plugin.Media.CrossMedia.Current.Initialize();
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Full,
                    SaveMetaData = true,
                });


                // A null file means the user closed the picker without choosing, so the method
                // returns quietly with no alert.
                if (file == null)
                {
                    loadingBar.IsVisible = false; //loading
                    
                    return;
                }

                var data = File.ReadAllBytes(file.Path);

               

                 // PURE_BARCODE tells ZXing to expect an image that holds only the barcode, rather
                 // than a code somewhere inside a larger scene.
                 var aditionalHints = new KeyValuePair<DecodeHintType, object>(DecodeHintType.PURE_BARCODE, "TRUE");
                 

                // TryDecode is async void and is not awaited, so its errors never reach the catch
                // below and are handled inside TryDecode.
                TryDecode(data, file.Path, ZXing.BarcodeFormat.QR_CODE, new KeyValuePair<DecodeHintType, object>[] { aditionalHints }); 
            }
            catch (Exception)
            {
                
            }
        }

 

        private async void TryDecode(byte[] data, string file, BarcodeFormat? format = null, KeyValuePair<DecodeHintType, object>[] aditionalHints = null)
        {
            try
            {
                // Setup reader according to parameters
                var reader = GetReader(format, aditionalHints);

                // Convert to Bitmap first
                var sourceBitmap = DependencyService.Get<IShareorSave>().ReadQR(data);

                // read from source  (native image) 
                var result = reader.decode(sourceBitmap);



                // A null result means no QR code was found, so an alert is shown and the page is
                // popped back.
                if (result != null)
                {

                    loadingBar.IsVisible = false; //loading
                    loadingBar.IsRunning = false;
                    CheckResult(result.Text);
                }
                else
                {
                    
                    loadingBar.IsVisible = false; //loading
                    loadingBar.IsRunning = false;

                    await DisplayAlert("No QR Code", "We try to decode this image but seems to not contain a valid QR CODE.", "cancel");
                    await Navigation.PopAsync();
                   
                   
                }

            }
            catch (Exception)
            {
            
                // Exceptions from the bitmap conversion or the decoding land here and end the same
                // way as a null result.
                loadingBar.IsVisible = false; //loading
                loadingBar.IsRunning = false;

                await DisplayAlert("No QR Code", "We try to decode this image but seems to not contain a valid QR CODE, or it might be too big.", "cancel");
                await Navigation.PopAsync();
            }
        }


        /// <summary>
        /// Gets the reader.
        /// </summary>
        /// <returns>The reader.</returns>
        /// <param name="format">Format.</param>
        /// <param name="aditionalHints">Aditional hints.</param>
        private MultiFormatReader GetReader(BarcodeFormat? format, KeyValuePair<DecodeHintType, object>[] aditionalHints)
		{
			// Build reader
			var reader = new MultiFormatReader();

			// Build our collection of hints (if any)
			var dictionary = new Dictionary<DecodeHintType, object>();

			// Check if we've defined a format to look for
			if (format != null)
				dictionary.Add(DecodeHintType.POSSIBLE_FORMATS, new List<BarcodeFormat> { format.Value });

			// Check if we have additional hints to add
			if (aditionalHints != null)
				foreach (var hint in aditionalHints)
					dictionary.Add(hint.Key, hint.Value);

			// Set the hints if we have any
			reader.Hints = dictionary;
			// For a call with QR_CODE and one PURE_BARCODE hint, the dictionary ends up with two
			// entries. A hint whose key is already present would make Dictionary.Add throw.
			return reader;
        }

        public async void CheckResult(string text)
        {
            // DecodedQR takes its input from these static App fields, so they must be set before
            // the push.
            App.historydasalvare = true;
            App.risultato = text;
            await Navigation.PushAsync(new DecodedQR());
        }
      

        private void pickPhoto_Clicked(object sender, EventArgs e)
        {
            // OpenFilePicker is async void, so this handler returns at once and the picking
            // carries on in the background.
            OpenFilePicker();
        }
    }
}
