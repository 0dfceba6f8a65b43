using Xamarin.Forms;

namespace Universal_QR_Code
{
    // The banner ad; the phone's platform code renders it.
    public class AdMobView : View
    {
        public string AdUnitId { get; set; }
    }
}
