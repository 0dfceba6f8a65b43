using Xamarin.Forms;

namespace Test1
{
    // The medium ad on the decoded page; the phone's platform code renders it.
    public class AdMobMedView : View
    {
        public string AdUnitId { get; set; }
    }
}
