// Plain implementations of the app's IAdmobInterstitialAds and IFirebaseAnalyticsService on the stand-in
// phone (the phone projects held the real ones): each writes its line on the phone's output.
using Stubs;
using Universal_QR_Code;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConsolePhone.InterstitialAds))]
[assembly: Dependency(typeof(ConsolePhone.FirebaseAnalytics))]

namespace ConsolePhone
{
    public class InterstitialAds : IAdmobInterstitialAds
    {
        public void ShowAd() => PhoneHost.Show("interstitial ad");
    }

    public class FirebaseAnalytics : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId) => PhoneHost.Show("firebase: " + eventId);
        public void LogEvent(string eventId, string paramName, string value) => PhoneHost.Show($"firebase: {eventId} {paramName}={value}");
    }
}
