/*
 * Stores one reference price per customer and barcode as a small XML file under
 * <temp>demo-courier\Customers\<customer code>\Price. Fills loads every .xml file in a customer's
 * folder by using each file name as the barcode for Load. Save replaces the file's Data content
 * with a single Price element, and Remove deletes the file. Load reads back the Data/Price
 * attribute layout that Save writes.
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
    [Export(typeof(PriceListService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PriceListService
    {
        public PriceListService()
        {
        }

        /// <summary>
        /// GetTempPath ends with a separator, so the formatted paths append to it directly.
        /// </summary>
        private string DataPath = System.IO.Path.GetTempPath();

        public ObservableCollection<RefPrice> Fills(Customer customer)
        {
            // Example: customer code C01 maps to <temp>demo-courier\Customers\C01\Price; if that
            // folder is missing, the result is an empty collection.
            var dataFolder = string.Format(@"{0}{1}\{2}\{3}\Price", DataPath, "demo-courier", "Customers",customer.Code);
            if (!Directory.Exists(dataFolder))
            {
                return new ObservableCollection<RefPrice>();
            }

            // Each file name minus ".xml" is used as the barcode, so P100.xml is read through
            // Load(customer, "P100").
            var prices = new ObservableCollection<RefPrice>(Directory.GetFiles(dataFolder, "*.xml", SearchOption.TopDirectoryOnly)
                .Select(file => new FileInfo(file))
                .Select(info => info.Name.Replace(".xml", string.Empty))
                .Select(id => Load(customer, id))
                .ToList());

            return prices;
        }

        public RefPrice Load(Customer customer, string barcode)
        {
            // Returns null when this customer has no file for the barcode; otherwise expects a
            // Data root holding a Price element.
            var dataFilePath = string.Format(@"{0}{1}\{2}\{3}\Price\{4}.xml", DataPath, "demo-courier", "Customers", customer.Code,barcode);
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


            // Absent attributes leave RefPrice defaults; values are parsed in the invariant
            // culture and throw when malformed.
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

        public void Save(Customer user, RefPrice price)
        {
            // The null check runs before any folder or file is touched.
            if (user == null)
                throw new ArgumentNullException("user");

            var dataFolder = string.Format(@"{0}{1}\{2}\{3}\Price", DataPath, "demo-courier", "Customers",user.Code);
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            var dataFilePath = string.Format(@"{0}{1}\{2}\{3}\Price\{4}.xml", DataPath, "demo-courier", "Customers",user.Code,price.Barcode);

            // An existing file is reused and a missing one starts as an empty document.
            XDocument xmlDoc = File.Exists(dataFilePath) ? XDocument.Load(dataFilePath) : new XDocument();
            XElement data = xmlDoc.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                xmlDoc.Add(data);
            }
            else
            {
                // Clears the previous Price element and any attributes on Data, so the file ends
                // up holding exactly one Price.
                data.RemoveAll();
            }

            // Written with invariant number formatting, which Load parses back.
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

        public void Remove(Customer user, RefPrice price)
        {
            var dataFolder = string.Format(@"{0}{1}\{2}\{3}\Price", DataPath, "demo-courier", "Customers",user.Code);
            if (!Directory.Exists(dataFolder))
            {
                Directory.CreateDirectory(dataFolder);
            }

            var dataFilePath = string.Format(@"{0}{1}\{2}\{3}\Price\{4}.xml", DataPath, "demo-courier", "Customers",user.Code, price.Barcode);

            // Deleting a barcode that has no file for this customer does nothing.
            if (File.Exists(dataFilePath))
            {
                File.Delete(dataFilePath);
            }
        }
    }
}
