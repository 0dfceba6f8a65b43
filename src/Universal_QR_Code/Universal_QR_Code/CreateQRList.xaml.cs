/*
 * Shows a grid of QR code types from a fixed list, and selecting or tapping one stores its
 * lowercased name in the public static typeQRname before pushing a new GenerateQR page. The grid's
 * column count is recomputed from the page width whenever the list view is resized.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateQRList : ContentPage
    {
        /// <summary>
        /// Static, so the choice is shared across instances; starts as "text" and is overwritten
        /// before each navigation.
        /// </summary>
        public static string typeQRname = "text";
        /// <summary>
        /// Last page width used to set the span; stays 0 until a resize wider than 400.
        /// </summary>
        double width = 0;

        public CreateQRList()
        {
            InitializeComponent();

            // Text uses a plain letter with an empty FontStyle, while the other entries pair a
            // glyph code with the "Fluent" font style.
            MySource = new ObservableCollection<DataModel>
            {
                new DataModel { Title = "Text", BgImageSource = "T", FontStyle = "" },
                new DataModel { Title = "Url", BgImageSource = "\uE71B", FontStyle = "Fluent" },
                new DataModel { Title = "WiFi", BgImageSource = "\uE701", FontStyle = "Fluent" },
                new DataModel { Title = "Phone", BgImageSource = "\uE717", FontStyle = "Fluent" },
                new DataModel { Title = "Message", BgImageSource = "\uE8BD", FontStyle = "Fluent" },
                new DataModel { Title = "Email", BgImageSource = "\uE715", FontStyle = "Fluent" },
                new DataModel { Title = "VCard", BgImageSource = "\uE779", FontStyle = "Fluent" },
            };

            listView.ItemsSource = MySource;
            listView.SizeChanged += ListView_SizeChanged;
        }

        public ObservableCollection<DataModel> MySource { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void ListView_SizeChanged(object sender, System.EventArgs e)
        {
            double wi = contentPagesize.Width;
            // Widths of 400 or less keep the current span, and a repeated width is skipped; for
            // example, 1000 gives 1000/160 = 6.25, so the span becomes 6.
            if (wi > 400 && wi != width)
            {
                width = wi;
                itemsLayout.Span = Convert.ToInt32(wi / 160);
            }
        }

        async void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads only the first selected item, so "WiFi" becomes "wifi".
            typeQRname = (e.CurrentSelection[0] as DataModel).Title.ToLower();
            await Navigation.PushAsync(new GenerateQR());
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            string param = (e as TappedEventArgs).Parameter.ToString();
            Frame selezionato = sender as Frame;
            // Flashes the border for 100 ms as tap feedback before navigating.
            selezionato.BorderColor = Color.WhiteSmoke;
            await Task.Delay(100);
            selezionato.BorderColor = Color.Black;
            typeQRname = param.ToLower();
            await Navigation.PushAsync(new GenerateQR());
        }
    }

    public class DataModel
    {
        public string Title { get; set; }
        public string BgImageSource { get; set; }
        public string FontStyle { get; set; }
    }
}
