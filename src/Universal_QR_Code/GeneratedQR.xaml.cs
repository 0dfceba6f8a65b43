/*
 * Shows a QR code image made earlier by GenerateQR and lets the user save or share it. The
 * constructor copies GenerateQR's static byte array and binds it to the image view. Saving always
 * goes through saveQRCODE. On Android that method writes a file under the public pictures folder
 * and records its path in savedFile, which Android sharing then reads. On other platforms the
 * bytes go to the IShareorSave service. Each action is reported to two analytics services, and
 * errors there are ignored.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Universal_QR_Code.GenerateQR;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneratedQR : ContentPage
    {
        /// <summary>
        /// Set only by the Android branch of saveQRCODE. If the write throws before the assignment,
        /// it keeps its previous value.
        /// </summary>
        String savedFile;

        /// <summary>
        /// Starts empty. The constructor replaces it with the bytes from GenerateQR.
        /// </summary>
        byte[] qrCodeImage = new byte[0];
        public GeneratedQR()
        {
            this.InitializeComponent();

                qrCodeImage = GenerateQR.qrCodeImage;

            // The factory builds a new MemoryStream each time the image loads, so a stream is
            // never read again after it is consumed.
            qrcodeImageView.Source = ImageSource.FromStream(() =>
            {
                return new MemoryStream(qrCodeImage);
            });
        }
        #region SIMPLEQR
        
        private async void saveqr_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A file is written only once write permission is granted. On denial the user gets
                // an alert and nothing is saved.
                if (await MainPage.CheckAndRequestPermissionAsync(new Permissions.StorageWrite()) == PermissionStatus.Granted)
                {
                    saveQRCODE();
                    await DisplayAlert("Saved", "QR Code image has been correctly saved in your image folder.", "cancel");
                    #region analyticsPULSANTE


                    // Analytics errors are caught here, so a failing service never reaches the
                    // outer handler.
                    try
                    {
                        #region analyticsCUSTOM
                        Analytics.TrackEvent("saved_generated_qr_riuscito");
                        #endregion
                        #region analyticsPULSANTE
                        // The null-conditional call skips logging when no implementation is
                        // registered.
                        DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("saved_generated_qr_riuscito");
                        #endregion

                    }
                    catch (Exception)
                    {

                    }
                    #endregion

                }
                else
                {
                    await DisplayAlert("Permission needed", "To save QR Code, We need your permission.", "cancel");
                }

            }
            catch (Exception) { }
            
        }
        private void saveQRCODE()
        {
           try
            {
                    if (Device.RuntimePlatform == "Android")
                {
                    String picturesFolder = DependencyService.Get<IShareorSave>().GetFolderImagePublic();
                    // The current tick count makes each name distinct. For example, ticks "123456"
                    // give "123456qr.jpg" inside the QRCode subfolder.
                    string myFilename = DateTime.Now.Ticks.ToString();

                    string folderName = "QRCode";
                    string folderPath = picturesFolder + "/" + folderName;

                    // Does nothing if the folder already exists, so repeated saves don't fail.
                    Directory.CreateDirectory(folderPath);

                    savedFile = Path.Combine(folderPath, myFilename + "qr.jpg");
                    File.WriteAllBytes(savedFile, qrCodeImage);
                    // Hands the newly written path to the platform service once the bytes are on
                    // disk.
                    DependencyService.Get<IShareorSave>().UpdateFolderStatus(savedFile);

                }
                else
                {
                    DependencyService.Get<IShareorSave>().SaveQR(qrCodeImage);

                }
            }
            catch (Exception) { }
        }

private async void share_Clicked(object sender, EventArgs e)
{
    try
    {
        if (Device.RuntimePlatform == "Android")
        {

            // Android sharing needs a real file, so the image is saved first and then shared by
            // its path.
            if (await MainPage.CheckAndRequestPermissionAsync(new Permissions.StorageWrite()) == PermissionStatus.Granted)
            {
                saveQRCODE();

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "QR Code",
                    File = new ShareFile(savedFile)



                });
            }

            else
            {
                await DisplayAlert("Permission needed", "To SHARE QR Code, We need permission", "cancel");
            }


        }
        else if (Device.RuntimePlatform == "iOS")
        {
            // On iOS the bytes go straight to the platform service, with no permission check or
            // file.
            DependencyService.Get<IShareorSave>().ShareQR(qrCodeImage);

        }

            #region analyticsPULSANTE


// Runs whichever platform branch was taken.
try
{
                #region analyticsCUSTOM
                Analytics.TrackEvent("shared_generated_qr_riuscito");
                #endregion
                #region analyticsPULSANTE
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("shared_generated_qr_riuscito");
                #endregion

            }
            catch (Exception)
            {

            }
            #endregion
        }catch(Exception) { }
    }
    #endregion
}
}
