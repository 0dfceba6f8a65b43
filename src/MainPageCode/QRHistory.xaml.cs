/*
 * Shows the scan history stored as XML in History.txt in the documents folder. Each time the page
 * appears, the file is parsed into an observable collection that is bound to the list, and each
 * entry gets a link or text icon. Any element named Item1 is renamed and the file is rewritten.
 * Deleting an entry removes it from the collection and passes it to SalvaHistory. Tapping an entry
 * stores its text in App.risultato and pushes DecodedQR.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Universal_QR_Code
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRHistory : ContentPage
    {
        public QRHistory()
        {

            InitializeComponent();

        }
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Reloads on every appearance, so the list matches the file's current contents.
                SyncIOList();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reused across appearances, which is why the reload clears it first so entries are not
        /// duplicated.
        /// </summary>
        ObservableCollection<HistoryItem> listaHistory = new ObservableCollection<HistoryItem>();

        public async void SyncIOList()
        {
            try
            {

                string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "History.txt");
                if (File.Exists(filename) == true)
                {

                    // With a file present the list is shown and the empty-history label is hidden.
                    listhistory.IsVisible = true;
                    labelHistory.IsVisible = false;

                    listaHistory.Clear();

                    XDocument doc = XDocument.Parse(File.ReadAllText(filename));
                    bool renamedItem1 = false;
                    // Counter for renaming Item1 elements: two Item1 nodes become Item2 and Item3,
                    // in document order.
                    int x = 2;
                    foreach (XElement node in doc.Root.Nodes().ToArray())
                    {

                        // Each entry's link or text is the value of the element's first attribute.
                        string link = node.FirstAttribute.Value;
                        // Checked before any prefix is added, so the classification below sees the
                        // raw value.
                        bool linkWellFormed = Uri.IsWellFormedUriString(link, UriKind.Absolute);
                        if (link.ToLower().Contains("http") == false && link.ToLower().Contains(".") == true && Uri.IsWellFormedUriString("http://" + link, UriKind.Absolute) == true)
                        {
                            link = "http://" + link;
                        }
                        HistoryItem historyItem = new HistoryItem();
                        historyItem.LinkOTesto = link;
                        // Treated as a link if the raw value was an absolute URI or contains one
                        // of these fragments, for example "hello.it" matches ".it".
                        if (linkWellFormed == true || link.ToLower().Contains("www.") == true || link.ToLower().Contains("http:") == true || link.ToLower().Contains(".it") == true || link.ToLower().Contains(".com") == true)
                        {
                            historyItem.ImageUri2 = ImageSource.FromFile("link48.png");
                            historyItem.link = true;
                        }
                        else
                        {
                            historyItem.ImageUri2 = ImageSource.FromFile("text48.png");
                            historyItem.link = false;
                        }
                        if (node.Name.ToString() == "Item1")
                        {
                            renamedItem1 = true;
                            node.Name = "Item" + x++;
                        }
                        // Taken after any rename, so it matches the element name written back to
                        // the file.
                        historyItem.nomeNodo = node.Name.ToString();

                        listaHistory.Add(historyItem);
                    }
                    listhistory.ItemsSource = listaHistory;

                    // The file is rewritten only when at least one element was renamed.
                    if (renamedItem1 == true)
                    {
                        // if exsits at least one item1

                        File.WriteAllText(filename, doc.ToString());

                    }
                    // Analytics errors are caught here so the list still shows the loaded entries.
                    try
                    {
                            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("lista_history_items", new Dictionary<string, string> { { "items", listaHistory.Count.ToString() } });


                            var FBAnalytics = DependencyService.Get<IFirebaseAnalyticsService>();
                            if (FBAnalytics != null)
                            {
                                FBAnalytics.LogEvent("lista_history_items", "items", listaHistory.Count.ToString());
                            }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    // Without a history file, only the empty-history label is visible.
                    listhistory.IsVisible = false;
                    labelHistory.IsVisible = true;
                }
            }
            catch (Exception)
            {

            }
        }
        private void OnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The context-menu item's CommandParameter carries the bound HistoryItem.
                var historyItem = ((MenuItem)sender).CommandParameter as HistoryItem;

                // remove item from collection and synchronize 
                listaHistory.Remove(historyItem);
                listhistory.ItemsSource = listaHistory;
                SalvaHistory.RemoveItemFromList(historyItem);
            }
            catch (Exception)
            {

            }

        }

        private void FixNodeNames(XDocument xdoc)
        {

            foreach (XNode node in xdoc.Root.Nodes())
            {
                XElement firstNode = (XElement)node;
            }
        }

        private async void listhistory_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                App.historydasalvare = false;

                App.risultato = (e.Item as HistoryItem).LinkOTesto;


                // Sets the two App fields first, then opens DecodedQR for the tapped entry.
                await Navigation.PushAsync(new DecodedQR());
            }
            catch (Exception)
            {

            }
        }
    }
}
