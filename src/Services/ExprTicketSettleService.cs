/*
 * Persists a customer's settlement tickets as XML files under Customers\Settles in the temp
 * directory, with one folder per customer code and one file per ticket code. Fills loads every
 * ticket file of a customer, Load reads one, Save creates or overwrites one and Remove deletes
 * one. Each file holds a Data root with a single Ticket element whose attributes carry the ticket
 * fields. On both load and save, the customer passed in sets the ticket's customer code.
 */
using com.rentalia.Modules.ExprCRM.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace com.rentalia.Modules.ExprCRM.Services
{
    [Export(typeof(ExprTicketSettleService)), PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class ExprTicketSettleService
    {
        String DataPath = System.IO.Path.GetTempPath();
        public ExprTicketSettleService()
        {
        }

        public ObservableCollection<ExprTicket> Fills(Customer customer)
        {
            // A customer with no folder yet has no tickets, so an empty collection comes back
            // instead of an error.
            var path = String.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers\\Settles", customer.Code);
            if (!Directory.Exists(path))
            {
                return new ObservableCollection<ExprTicket>();
            }

            // File names minus .xml are ticket codes passed to Load with the same customer, so
            // T1.xml under customer C001 is reloaded from that exact path.
            var items = new ObservableCollection<ExprTicket>(Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly)
                  .Select(file => new FileInfo(file)).Select(info => info.Name.Replace(".xml", string.Empty)).Select(id => Load(customer, id)).ToList());
            return items;
        }
        public ExprTicket Load(Customer customer, string ticketCode)
        {
            // Ticket files sit at <temp>ralmelix-express\Customers\Settles\<customer code>\<ticket
            // code>.xml.
            var path = String.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers\\Settles", customer.Code, ticketCode);
            if (!File.Exists(path))
            {
                return null;
            }
            XDocument xDoc = XDocument.Load(path);
            // Expects a Data root holding a Ticket element; any absent attribute leaves that
            // property as a new ExprTicket sets it.
            XElement root = xDoc.Element("Data").Element("Ticket");
            var obj = new ExprTicket();
            if (root.Attribute("TicketCode") != null)
            {
                obj.TicketCode = root.Attribute("TicketCode").Value;
            }
            if (root.Attribute("CustomerCode") != null)
            {
                obj.CustomerCode = root.Attribute("CustomerCode").Value;
            }
            if (root.Attribute("CreateDate") != null)
            {
                // The parses use the invariant culture that Save's XAttribute writes in, so a file
                // reads back under any culture.
                obj.CreateDate = DateTime.Parse(root.Attribute("CreateDate").Value, CultureInfo.InvariantCulture);
            }
            if (root.Attribute("Weight") != null)
            {
                obj.Weight = double.Parse(root.Attribute("Weight").Value, CultureInfo.InvariantCulture);
            }
            if (root.Attribute("Price") != null)
            {
                obj.Price = double.Parse(root.Attribute("Price").Value, CultureInfo.InvariantCulture);
            }
            if (root.Attribute("Destination") != null)
            {
                obj.Destination = root.Attribute("Destination").Value;
            }
            if (root.Attribute("DestDescription") != null)
            {
                obj.DestDescription = root.Attribute("DestDescription").Value;
            }
            if (root.Attribute("Checkouted") != null)
            {
                // Boolean.Parse ignores case, so it accepts the lower-case true or false that
                // XAttribute writes for a bool.
                obj.Checkouted = Boolean.Parse(root.Attribute("Checkouted").Value);
            }
            // Whatever CustomerCode the file held is replaced by the folder owner's code.
            obj.CustomerCode = customer.Code;
            return obj;
        }

        public void Save(Customer user, ExprTicket ticket)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            var path = String.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers\\Settles", user.Code);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The ticket code is the file name, so saving a ticket whose code already exists for
            // this customer replaces that file.
            var file=String.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers\\Settles", user.Code,ticket.TicketCode);
            var xDoc= File.Exists(file) ? XDocument.Load(file) : new XDocument();
            var data = xDoc.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                xDoc.Add(data);
            }
            else
            {
                // Clearing Data leaves one Ticket element per file rather than one per save.
                data.RemoveAll();
            }
            // This writes the owner's code back into the caller's ticket, so object and file agree
            // after the save.
            ticket.CustomerCode = user.Code;
            // XAttribute throws on null values, so the ticket's string fields must all be set
            // before saving.
            XElement node = new XElement("Ticket", new XAttribute("TicketCode", ticket.TicketCode),
            new XAttribute("CustomerCode", ticket.CustomerCode),
            new XAttribute("CreateDate", ticket.CreateDate),
            new XAttribute("Weight", ticket.Weight),
            new XAttribute("Price", ticket.Price),
            new XAttribute("Destination", ticket.Destination),
            new XAttribute("DestDescription", ticket.DestDescription),
            new XAttribute("Checkouted",ticket.Checkouted));
            data.Add(node);

            xDoc.Save(file);
        }

        public void Remove(Customer user, ExprTicket ticket)
        {
            var path = String.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers\\Settles", user.Code);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            var file = String.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers\\Settles", user.Code, ticket.TicketCode);
            // A missing ticket file is ignored; the customer's folder is still created if absent.
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }
    }
}
