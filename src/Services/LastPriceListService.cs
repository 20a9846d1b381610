/*
 * Stores one reference price per barcode as a small XML file in a fixed folder under the user's
 * temp directory, shared by all customers. Fills reads every .xml file there by turning each file
 * name back into a barcode and calling Load. Save rewrites a file's Data element with a single
 * Price element, and Remove deletes the file. Each file has the shape Data/Price with the price
 * fields as attributes, which is what Load reads back.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System;
using com.rentalia.Modules.ExprCRM.Models;

namespace com.rentalia.Modules.ExprCRM.Services
{
    [Export(typeof(LastPriceListService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LastPriceListService
    {
        public LastPriceListService()
        {
        }

        /// <summary>
        /// GetTempPath ends with a directory separator, so the formatted paths append to it
        /// directly, giving &lt;temp&gt;demo-courier\Customers\LastPriceList.
        /// </summary>
        private string DataPath = System.IO.Path.GetTempPath();

        public ObservableCollection<RefPrice> Fills()
        {
            // A missing folder gives an empty collection; reading never creates it.
            var dataFolder = string.Format(@"{0}{1}\{2}\LastPriceList", DataPath, "demo-courier", "Customers");
            if (!Directory.Exists(dataFolder))
            {
                return new ObservableCollection<RefPrice>();
            }

            // Example: the file ABC.xml yields the barcode "ABC", and Load("ABC") builds the entry
            // from that file.
            var prices = new ObservableCollection<RefPrice>(Directory.GetFiles(dataFolder, "*.xml", SearchOption.TopDirectoryOnly)
                .Select(file => new FileInfo(file))
                .Select(info => info.Name.Replace(".xml", string.Empty))
                .Select(id => Load(id))
                .ToList());

            return prices;
        }

        /// <summary>
        /// Returns null when no file exists for the barcode; otherwise expects a Data root with a
        /// Price child.
        /// </summary>
        public RefPrice Load(string barcode)
        {
            var dataFilePath = string.Format(@"{0}{1}\{2}\LastPriceList\{3}.xml", DataPath, "demo-courier", "Customers", barcode);
            if (!File.Exists(dataFilePath))
            {
                return null;
            }

            var xmlDoc = XDocument.Load(dataFilePath);
            var priceElement = xmlDoc.Element("Data").Element("Price");

            var price = new RefPrice();

            if (priceElement.Attribute("Code") != null)
            {
                price.Code = priceElement.Attribute("Code").Value;
            }

            if (priceElement.Attribute("Barcode") != null)
            {
                price.Barcode = priceElement.Attribute("Barcode").Value;
            }

            if (priceElement.Attribute("Address") != null)
            {
                price.Address = priceElement.Attribute("Address").Value;
            }

            // Missing attributes keep the RefPrice defaults; present numbers are parsed in the
            // invariant culture and throw if they do not parse.
            if (priceElement.Attribute("FirstKG") != null)
            {
                price.FirstKG = double.Parse(priceElement.Attribute("FirstKG").Value, CultureInfo.InvariantCulture);
            }

            if (priceElement.Attribute("FirstPrice") != null)
            {
                price.FirstPrice = double.Parse(priceElement.Attribute("FirstPrice").Value, CultureInfo.InvariantCulture);
            }

            if (priceElement.Attribute("RemainKG") != null)
            {
                price.RemainKG = double.Parse(priceElement.Attribute("RemainKG").Value, CultureInfo.InvariantCulture);
            }

            if (priceElement.Attribute("RemainPrice") != null)
            {
                price.RemainPrice = double.Parse(priceElement.Attribute("RemainPrice").Value, CultureInfo.InvariantCulture);
            }

            return price;
        }

        public void Save(RefPrice price)
        {
            var dataFolder = string.Format(@"{0}{1}\{2}\LastPriceList", DataPath, "demo-courier", "Customers");
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            var dataFilePath = string.Format(@"{0}{1}\{2}\LastPriceList\{3}.xml", DataPath, "demo-courier", "Customers", price.Barcode);

            // An existing file is loaded and reused, and a new document is created otherwise.
            XDocument xmlDoc = File.Exists(dataFilePath) ? XDocument.Load(dataFilePath) : new XDocument();
            XElement data = xmlDoc.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                xmlDoc.Add(data);
            }
            else
            {
                // RemoveAll drops the old Price element and any attributes on Data, so the file
                // ends up holding exactly one Price.
                data.RemoveAll();
            }

            // Numbers are written with invariant formatting, which Load parses back under any
            // culture.
            XElement node = new XElement("Price",
                                         new XAttribute("Code", price.Code),
                                         new XAttribute("Barcode", price.Barcode),
                                         new XAttribute("Address", price.Address),
                                         new XAttribute("FirstKG", price.FirstKG),
                                         new XAttribute("FirstPrice", price.FirstPrice),
                                         new XAttribute("RemainKG", price.RemainKG),
                                         new XAttribute("RemainPrice", price.RemainPrice)
                );
            data.Add(node);

            xmlDoc.Save(dataFilePath);
        }

        public void Remove(RefPrice price)
        {
            var dataFolder = string.Format(@"{0}{1}\{2}\LastPriceList", DataPath, "demo-courier", "Customers");
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            var dataFilePath = string.Format(@"{0}{1}\{2}\LastPriceList\{3}.xml", DataPath, "demo-courier", "Customers", price.Barcode);

            // Removing a barcode that has no file does nothing.
            if (File.Exists(dataFilePath))
            {
                File.Delete(dataFilePath);
            }
        }
    }
}
