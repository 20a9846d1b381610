/*
 * Defines an express-delivery ticket record for data binding, a list type for it, and three Prism
 * events that carry a ticket. Each setter raises PropertyChanged only when the value actually
 * differs. CreateDate also notifies CreateDateFormat, its yyyy-MM-dd text form. ExportToExcel
 * turns the properties marked with a DescriptionAttribute into columns, using the description as
 * the header. Fill and Default overwrite every field through the setters and then raise
 * ChangedEventHandler, so listeners get per-property notifications as well as a whole-object
 * notification.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.ComponentModel;


namespace com.rentalia.Modules.ExprCRM.Models
{
    /// <summary>
    /// A named list of tickets; it satisfies the U : List&lt;T&gt; constraint of ExportToExcel.
    /// </summary>
    public class ExprTickets : List<ExprTicket>
    {

    }

    public class ExprTicket : NotificationObject
    {
        private string ticketCode;

        [Description("快件单号")]
        public string TicketCode
        {
            get { return ticketCode; }
            set
            {
                if (ticketCode != value)
                {
                    ticketCode = value;
                    RaisePropertyChanged(() => TicketCode);
                }
            }
        }

        private string customerCode;

        public string CustomerCode
        {
            get { return customerCode; }
            set
            {
                if (customerCode != value)
                {
                    customerCode = value;
                    RaisePropertyChanged(() => CustomerCode);
                }
            }
        }

        /// <summary>
        /// New tickets are dated at construction time.
        /// </summary>
        private DateTime createDate = DateTime.Now;

        public DateTime CreateDate
        {
            get { return createDate; }
            set
            {
                if (createDate != value)
                {
                    createDate = value;
                    RaisePropertyChanged(() => CreateDate);
                    RaisePropertyChanged(() => CreateDateFormat);
                }
            }
        }

        [Description("日期")]
        public string CreateDateFormat
        {
            // The getter formats the date, and the setter parses text in the current culture. Text
            // that does not parse leaves CreateDate unchanged.
            get { return CreateDate.ToString("yyyy-MM-dd"); }
            set
            {
                DateTime date = DateTime.Now;
                if (DateTime.TryParse(value, out date))
                {
                    this.CreateDate = date;
                }
            }
        }

        /// <summary>
        /// Starts at 1, the same value Default restores.
        /// </summary>
        private double weight = 1;

        [Description("重量")]
        public double Weight
        {
            get { return weight; }
            set
            {
                if (weight != value)
                {
                    weight = value;
                    RaisePropertyChanged(() => Weight);
                }
            }
        }

        private double price;
        /// <summary>
        /// Holds the difference between the new price and the previous one at the last change.
        /// Example: 10 set to 15 gives 5, then setting 12 gives -3; setting an equal value leaves
        /// it as it was.
        /// </summary>
        private double metaPrice;

        [Description("价格")]
        public double Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    metaPrice = value - price;
                    price = value;
                    RaisePropertyChanged(() => Price);
                }
            }
        }

        private string destination;

        public string Destination
        {
            get { return destination; }
            set
            {
                if (destination != value)
                {
                    destination = value;
                    RaisePropertyChanged(() => Destination);
                }
            }
        }

        private string destDescription;

        [Description("目的地")]
        public string DestDescription
        {
            get { return destDescription; }
            set
            {
                if (destDescription != value)
                {
                    destDescription = value;
                    RaisePropertyChanged(() => DestDescription);
                }
            }
        }

        private bool checkouted;

        [Description("是否结算")]
        public bool Checkouted
        {
            get { return checkouted; }
            set
            {
                if (checkouted != value)
                {
                    checkouted = value;
                    RaisePropertyChanged(() => Checkouted);
                }
            }
        }

        /// <summary>
        /// Copies through the setters so that each changed property notifies. The Price setter
        /// computes metaPrice against this ticket's current price.
        /// </summary>
        private void SetData(ExprTicket ticket)
        {
            this.TicketCode = ticket.TicketCode;
            this.CustomerCode = ticket.CustomerCode;
            this.CreateDate = ticket.CreateDate;
            this.Weight = ticket.Weight;
            this.Price = ticket.Price;
            this.Destination = ticket.Destination;
            this.DestDescription = ticket.DestDescription;
            this.Checkouted = ticket.Checkouted;
            RaiseChangedEvent();
        }

        /// <summary>
        /// A null source resets the ticket to defaults instead of copying.
        /// </summary>
        public void Fill(ExprTicket ticket)
        {
            if (ticket != null)
            {
                SetData(ticket);
            }
            else
            {
                Default();
            }

            RaiseChangedEvent();
        }

        public void Default()
        {
            this.TicketCode = "";
            this.CustomerCode = "";
            this.CreateDate = DateTime.Now;
            this.Weight = 1;
            this.Price = 0;
            this.Destination = "";
            this.DestDescription = "";
            this.Checkouted = false;
            RaiseChangedEvent();
        }

        public double MetaPrice
        {
            get
            {
                return metaPrice;
            }
        }

        /// <summary>
        /// True when the ticket code, customer code or Destination is empty, or when Weight or
        /// Price is zero or negative; DestDescription is not checked.
        /// </summary>
        public bool HasError()
        {
            return string.IsNullOrEmpty(TicketCode) || string.IsNullOrEmpty(CustomerCode) || Weight <= 0 || Price <= 0 || string.IsNullOrEmpty(Destination);
        }

        /// <summary>
        /// Raised by SetData, Fill and Default after they overwrite the fields.
        /// </summary>
        public event EventHandler ChangedEventHandler;

        private void RaiseChangedEvent()
        {
            if (ChangedEventHandler != null)
                ChangedEventHandler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// ObservableExprTicket publishes this event after adding a ticket; the Update and Remove
    /// events below follow the same pattern.
    /// </summary>
    public class AddNewExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
    public class UpdateExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
    public class RemoveExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
}
