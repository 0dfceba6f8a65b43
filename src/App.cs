using Xamarin.Forms;

namespace Universal_QR_Code
{
    public class App : Application
    {
        // the decoded text handed to DecodedQR, and whether DecodedQR saves it to the history
        public static string risultato;
        public static bool historydasalvare;

        public App()
        {
            MainPage = new NavigationPage(new NewTabbed());
        }
    }
}
