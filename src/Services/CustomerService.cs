/*
 * Persists customers as one XML file per customer code in a fixed folder under the user's temp
 * directory. Each file holds a Data root with one Customer element whose attributes carry code,
 * name, mobile, logo and address. Fills rebuilds the whole list by loading every file, Load reads
 * one, Save creates or overwrites one, and Remove deletes one. No state besides the folder
 * location is kept between calls.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.rentalia.Modules.ExprCRM.Models;

namespace com.rentalia.Modules.ExprCRM.Services
{
    [Export(typeof(CustomerService))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class CustomerService
    {
        /// <summary>
        /// GetTempPath returns a path ending in a separator, which is why the formats append the
        /// folder name straight after it.
        /// </summary>
        String DataPath = System.IO.Path.GetTempPath();

        public CustomerService()
        {
        }

        public ObservableCollection<Customer> Fills()
        {
            // Customer files are <temp>ralmelix-express\Customers\<code>.xml; the Settles subfolder
            // is skipped because the search is top-level only.
            var path = String.Format("{0}{1}\\{2}", DataPath, "ralmelix-express", "Customers");
            if(!Directory.Exists(path))
            {
                return new ObservableCollection<Customer>();
            }

            // Each file name minus .xml is taken as the code and fed back to Load, so C001.xml
            // becomes code C001 and is read from that same file.
            var items = new ObservableCollection<Customer>(Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly)
                  .Select(file => new FileInfo(file)).Select(info => info.Name.Replace(".xml", string.Empty)).Select(id => Load(id)).ToList());
            return items;
        }

        public Customer Load(String code)
        {
            var path = String.Format("{0}{1}\\{2}\\{3}.xml", DataPath, "ralmelix-express", "Customers", code);
            if(!File.Exists(path))
            {
                return null;
            }
            // The file must contain a Data root holding a Customer element; an absent attribute
            // leaves the matching property as a new Customer has it.
            XDocument xDoc = XDocument.Load(path);
            XElement root = xDoc.Element("Data").Element("Customer");
            var obj = new Customer();
            if(root.Attribute("Code") != null)
            {
                obj.Code = root.Attribute("Code").Value;
            }
            if(root.Attribute("Name") != null)
            {
                obj.Name = root.Attribute("Name").Value;
            }
            if(root.Attribute("Mobile") != null)
            {
                obj.Mobile = root.Attribute("Mobile").Value;
            }
            if(root.Attribute("Logo") != null)
            {
                obj.Logo = root.Attribute("Logo").Value;
            }
            if(root.Attribute("Address") != null)
            {
                obj.Address = root.Attribute("Address").Value;
            }
            return obj;
        }

        public void Save(Customer user)
        {
            if(user == null)
            {
                throw new ArgumentNullException("user");
            }
            var path =  String.Format("{0}{1}\\{2}", DataPath, "ralmelix-express", "Customers");
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var file = String.Format("{0}{1}\\{2}\\{3}.xml", DataPath, "ralmelix-express", "Customers",user.Code);
            var xDoc= File.Exists(file) ? XDocument.Load(file) : new XDocument();
            var data = xDoc.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                xDoc.Add(data);
            }
            else
            {
                // Clearing Data keeps a single Customer element per file instead of appending
                // another one on each save.
                data.RemoveAll();
            }
            // XAttribute rejects null values, so all five properties must be non-null or Save
            // throws before anything is written.
            XElement node = new XElement("Customer", new XAttribute("Code", user.Code),
            new XAttribute("Name", user.Name),
            new XAttribute("Mobile", user.Mobile),
            new XAttribute("Logo", user.Logo),
            new XAttribute("Address", user.Address));
            data.Add(node);
         
            xDoc.Save(file);
        }

        public void Remove(String code)
        {
            var path = String.Format("{0}{1}\\{2}", DataPath, "ralmelix-express", "Customers");
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var file = String.Format("{0}{1}\\{2}\\{3}.xml", DataPath, "ralmelix-express", "Customers", code);
            // An absent file is ignored, so removing an unknown code only ensures the folder
            // exists.
            if(File.Exists(file))
            {
                File.Delete(file);
            }
        }
    }
}
