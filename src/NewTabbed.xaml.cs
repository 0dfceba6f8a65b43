/*
 * Code-behind for a Xamarin.Forms tabbed page whose tabs are declared in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewTabbed : TabbedPage
    {
        public NewTabbed()
        {
            // Loads the XAML-declared tabs; without this call the page has none.
            InitializeComponent();
        }
    }
}
