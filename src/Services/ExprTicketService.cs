/*
 * Stores express tickets as one XML file per ticket inside a per-customer folder under the system
 * temp path. Save writes or rewrites a ticket's file, and Load reads one file back into an
 * ExprTicket. Fills loads every file in a customer's folder through Load, and Remove deletes a
 * file. Settle copies a checked-out ticket's saved file into the parallel settled folder, so the
 * ticket must be saved before it is settled.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using com.rentalia.Modules.ExprCRM.Models;
using System.Xml.Linq;

namespace com.rentalia.Modules.ExprCRM.Services
{
    /// <summary>
    /// One shared instance. Each ticket lives in
    /// &lt;temp&gt;ralmelix-express\Customers\&lt;Code&gt;\&lt;TicketCode&gt;.xml, and settled
    /// copies go to Customers\Settles\&lt;Code&gt;\.
    /// </summary>
    [Export(typeof(ExprTicketService))]
    //同时使用PartCreationPolicy属性可以设置为共享(Shared)或者非共享(NonShared)
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExprTicketService
    {
        /// <summary>
        /// GetTempPath ends with a directory separator, and the format strings below rely on this
        /// by placing the next part straight after it.
        /// </summary>
        string DataPath = Path.GetTempPath();
        public ExprTicketService()
        {

        }

        //结算
        public void Settle(Customer customer, ExprTicket ticket)
        {
            // Both the settled and the working customer folders are created if missing. The copy
            // happens only when the in-memory ticket is flagged Checkouted, and it overwrites any
            // earlier settled copy. If the working file was never saved, File.Copy throws
            // FileNotFoundException.
            string settlesDirectory = string.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers\\Settles", customer.Code);
            if (!Directory.Exists(settlesDirectory))
            {
                Directory.CreateDirectory(settlesDirectory);
            }
            string settledFile = string.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers\\Settles", customer.Code, ticket.TicketCode);

            string fullpath = string.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers", customer.Code);
            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }
            string ticketFile = string.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers", customer.Code, ticket.TicketCode);
            if (ticketFile != null && ticket.Checkouted)
            {
                File.Copy(ticketFile, settledFile, true);
            }
        }

        //填单record
        public ObservableCollection<ExprTicket> Fills(Customer customer)
        {
            // A customer without a folder has no tickets. Otherwise each top-level .xml file name,
            // with .xml removed, is passed to Load as the ticket code, so every file is parsed
            // once per call.
            string fullpath = string.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers", customer.Code);
            if (!Directory.Exists(fullpath))
            {
                return new ObservableCollection<ExprTicket>();
            }
            var tickets = new ObservableCollection<ExprTicket>(Directory.GetFiles(fullpath, "*.xml", SearchOption.TopDirectoryOnly)
                .Select(file => new FileInfo(file))
                .Select(info => info.Name.Replace(".xml", string.Empty))
                .Select(id => Load(customer, id)).ToList()
                );

            return tickets;
        }

        //填单load
        public ExprTicket Load(Customer customer, string ticketCode)
        {
            // Returns null for a blank code or a missing file rather than throwing.
            if (string.IsNullOrWhiteSpace(ticketCode))
                return null;

            string path = string.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers", customer.Code, ticketCode);
            if (!File.Exists(path))
                return null;

            var doc = XDocument.Load(path);
            // The file must have a Data root with a Ticket child; otherwise these chained calls
            // throw NullReferenceException.
            var ticketElement = doc.Element("Data").Element("Ticket");

            // Each attribute is optional, and an absent one leaves the property as a new
            // ExprTicket holds it.
            var ticket = new ExprTicket();
            if (ticketElement.Attribute("TicketCode") != null)
            {
                ticket.TicketCode = ticketElement.Attribute("TicketCode").Value;
            }
            if (ticketElement.Attribute("CustomerCode") != null)
            {
                ticket.CustomerCode = ticketElement.Attribute("CustomerCode").Value;
            }
            if (ticketElement.Attribute("CreateDate") != null)
            {
                // Dates and numbers are parsed in the XML invariant form that XAttribute in Save
                // writes them in, whatever the current culture.
                ticket.CreateDate = DateTime.Parse(ticketElement.Attribute("CreateDate").Value, CultureInfo.InvariantCulture);
            }
            if (ticketElement.Attribute("Weight") != null)
            {
                ticket.Weight = double.Parse(ticketElement.Attribute("Weight").Value, CultureInfo.InvariantCulture);
            }
            if (ticketElement.Attribute("Price") != null)
            {
                ticket.Price = double.Parse(ticketElement.Attribute("Price").Value, CultureInfo.InvariantCulture);
            }
            if (ticketElement.Attribute("Destination") != null)
            {
                ticket.Destination = ticketElement.Attribute("Destination").Value;
            }
            if (ticketElement.Attribute("DestDescription") != null)
            {
                ticket.DestDescription = ticketElement.Attribute("DestDescription").Value;
            }
            if (ticketElement.Attribute("Checkouted") != null)
            {
                // bool.Parse accepts true or false in any letter case, which covers the way
                // XAttribute writes booleans.
                ticket.Checkouted = bool.Parse(ticketElement.Attribute("Checkouted").Value);
            }
            // The folder's customer code always replaces the stored CustomerCode attribute.
            ticket.CustomerCode = customer.Code;
            return ticket;
        }

        //填单save
        public void Save(Customer user, ExprTicket ticket)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            string fullpath = string.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers", user.Code);
            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }
            string ticketFile = string.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers", user.Code, ticket.TicketCode);

            // An existing file is reopened and its Data element is emptied of attributes and
            // children, so after saving the file holds exactly one Ticket element.
            var doc = File.Exists(ticketFile) ? XDocument.Load(ticketFile) : new XDocument();

            var data = doc.Element("Data");
            if (data == null)
            {
                data = new XElement("Data");
                doc.Add(data);
            }
            else
            {
                data.RemoveAll();
            }
            // The caller's ticket object changes too: its CustomerCode becomes the owning
            // customer's code.
            ticket.CustomerCode = user.Code;
            // XAttribute rejects null values with ArgumentNullException, so TicketCode,
            // Destination and DestDescription must be set before saving.
            var node = new XElement("Ticket",
               new XAttribute("TicketCode", ticket.TicketCode),
               new XAttribute("CustomerCode", ticket.CustomerCode),
               new XAttribute("CreateDate", ticket.CreateDate),
               new XAttribute("Weight", ticket.Weight),
               new XAttribute("Price", ticket.Price),
               new XAttribute("Destination", ticket.Destination),
               new XAttribute("DestDescription", ticket.DestDescription),
               new XAttribute("Checkouted", ticket.Checkouted));
            data.Add(node);
            doc.Save(ticketFile);
        }


        /// <summary>
        /// A missing file is ignored, but the customer folder is still created if absent, and any
        /// settled copy of the ticket is left in place.
        /// </summary>
        public void Remove(Customer user, ExprTicket ticket)
        {
            string fullpath = string.Format("{0}{1}\\{2}\\{3}", DataPath, "ralmelix-express", "Customers", user.Code);
            if (!Directory.Exists(fullpath))
            {
                Directory.CreateDirectory(fullpath);
            }
            string ticketFile = string.Format("{0}{1}\\{2}\\{3}\\{4}.xml", DataPath, "ralmelix-express", "Customers", user.Code, ticket.TicketCode);

            if (File.Exists(ticketFile))
            {
                File.Delete(ticketFile);
            }
        }
    }
}
