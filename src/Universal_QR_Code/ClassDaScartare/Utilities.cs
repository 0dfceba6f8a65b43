/*
 * Keeps a history as an XML document in History.txt under the user's documents folder, with one
 * child element of the Items root per HistoryItem. SaveToStorage stores each item's text and image
 * URI as attributes and puts the newest entry first. RemoveItemFromList deletes an entry by
 * element name. Both methods read the whole file, change it with LINQ to XML and write it back.
 * Removal finds an entry only when nomeNodo holds the name that saving gave it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Xamarin.Forms;
using System.Runtime.Serialization;
using Plugin.Media.Abstractions;
using System.Text.RegularExpressions;


namespace Universal_QR_Code
{
    class SalvaHistory
    {
        
        /// <summary>
        /// Strips control characters below 0x20 except tab, line feed and carriage return, plus
        /// DEL, since XML 1.0 does not allow them in attribute text.
        /// </summary>
        static string ReplaceHexadecimalSymbols(string txt)
        {
            string r = "[\x00-\x08\x0B\x0C\x0E-\x1F\x7F]";
            return Regex.Replace(txt, r, "", RegexOptions.Compiled);
        }
        public static void RemoveItemFromList(object item)
        {
            // Any failure is caught and ignored, so the caller gets no signal. This covers an
            // argument that is not a HistoryItem, no element with that name (Element returns
            // null), or an unreadable file.
            try
            {
                HistoryItem historyItem = item as HistoryItem;
                string path =  System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "History.txt");

                if (System.IO.File.Exists(path))
                {
                   

                    XDocument xml = XDocument.Parse(System.IO.File.ReadAllText(path));
                    // Element returns only the first child with that name. Once the last entry is
                    // removed, the root serializes as "<Items />", which SaveToStorage treats as
                    // an empty history.
                    xml.Root.Element(historyItem.nomeNodo).Remove();
                    System.IO.File.WriteAllText(path, xml.ToString());
                }
            }
            catch (Exception)
            {

            }

        }

        public static void  SaveToStorage(object item)
        {
            try
            {
                HistoryItem historyItem = item as HistoryItem;
                XElement XmlItems = new XElement("Items");
                // The name is "Item" plus the current tick count, so it starts with letters as XML
                // element names require and differs between saves made at different ticks.
                var nomeElemento = "Item" + DateTime.Now.Ticks;


                var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "History.txt");

                string final = "";
                if (!System.IO.File.Exists(path))
                {
                    // File.Create only makes the empty file, and the using block closes its handle
                    // before WriteAllText reopens the path below.
                    using (System.IO.File.Create(path))
                    {
                        var titolo = ReplaceHexadecimalSymbols(historyItem.LinkOTesto);
                        var xmlDoc = new XDocument();
                        XmlItems.Add(new XElement(nomeElemento,
                            new XAttribute("titolo", titolo),
                            new XAttribute("ImageUri", historyItem.ImageUri)));
                        xmlDoc.Add(XmlItems);
                        final = xmlDoc.ToString();
                    }
                }
                else
                {
                    string s = System.IO.File.ReadAllText(path);
                    // When ImageUri is null the XAttribute constructor throws, and the catch below
                    // swallows it, so nothing is written.
                    if (s == "" || s == "<Items />") // se il file ha un contenuto irrilevante allora crealo
                    {
                        var titolo = ReplaceHexadecimalSymbols(historyItem.LinkOTesto);
                        var xmlDoc = new XDocument();
                        XmlItems.Add(new XElement(nomeElemento,
                            new XAttribute("titolo", titolo),
                            new XAttribute("ImageUri", historyItem.ImageUri)));
                        xmlDoc.Add(XmlItems);
                        final = xmlDoc.ToString();
                    }
                    else
                    {
                        var titolo = ReplaceHexadecimalSymbols(historyItem.LinkOTesto);
                        var xmlDoc = XDocument.Parse(s); // aggiunge un nodo in cima
                        xmlDoc.Root.FirstNode.AddBeforeSelf(new XElement(nomeElemento,
                            new XAttribute("titolo", titolo),
                            new XAttribute("ImageUri", historyItem.ImageUri)));
                        final = xmlDoc.ToString();
                    }
                }

                // Every branch replaces the whole file with the rebuilt document.
                System.IO.File.WriteAllText(path, final);


            }
            catch (Exception)
            {

            }
        }
    }


  
    /// <summary>
    /// Holds one history entry. SaveToStorage writes LinkOTesto as the titolo attribute and
    /// ImageUri as the ImageUri attribute, and RemoveItemFromList reads nomeNodo as the element
    /// name to delete.
    /// </summary>
    class HistoryItem
    {
        
        [DataMember]
        public bool link { get; set; }
        [DataMember]
        public string LinkOTesto { get; set; }
        [DataMember]
        public Uri ImageUri { get; set; }
        [DataMember]
        public Image ImageUri1 { get; set; }
        [DataMember]
        public ImageSource ImageUri2 { get; set; }
        [DataMember]
        public string nomeNodo { get; set; }

    }


}
