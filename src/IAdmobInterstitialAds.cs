/*
 * Declares the single call that other code makes to display an interstitial ad.
 */
namespace Universal_QR_Code
{
    public interface IAdmobInterstitialAds
    {
        void ShowAd();
    }
}
