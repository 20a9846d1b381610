/*
 * Builds one TodayTotalCustom row per customer from CustomerService, counting and summing every
 * ticket ExprTicketService returns for that customer, with no date filter applied here. Ticket
 * events find their row by matching the ticket's CustomerCode against the row's Code; null
 * payloads and codes with no row are ignored. Add and remove change the figures by one ticket's
 * Price, while an update asks the service again for the total. The rows live in SumCrmToday, which
 * views can bind to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Services;

namespace com.rentalia.Modules.ExprCRM.SHGL {
    /// <summary>
    /// Keeps a per-customer count and price total of tickets, built once at construction and then
    /// adjusted from ticket and customer events; only an update sums the customer's tickets again.
    /// </summary>
    [Export(typeof(SumCrmViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SumCrmViewModel :NotificationObject{
        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        ExprTicketService ticketService;

        [ImportingConstructor]
        public SumCrmViewModel(
            CustomerService customerService,
            ExprTicketService ticketService,
            IRegionManager regionManager,
            IEventAggregator eventAggregator) {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            this.ticketService = ticketService;

            this.SumCrmToday = new ObservableCollection<TodayTotalCustom>();
            var customers = customerService.Fills();
            TodayTotalCustom todayCustomer = null;
            ObservableCollection<ExprTicket> allTickets = null;
            foreach (var c in customers) {
                todayCustomer = new TodayTotalCustom();
                todayCustomer.Fill(c);
                allTickets = ticketService.Fills(c);
                todayCustomer.TodayCount = allTickets.Count();
                todayCustomer.TodayTotalPrice = allTickets.Sum(t => t.Price);
                this.SumCrmToday.Add(todayCustomer);
            }

            this.eventAggregator.GetEvent<AddNewCustomerEvent>().Subscribe(OnAddNewCustomer);
            this.eventAggregator.GetEvent<RemoveCustomerEvent>().Subscribe(OnRemoveCustomer);

            this.eventAggregator.GetEvent<AddNewExprTicketEvent>().Subscribe(OnAddNewExprTicket);
            this.eventAggregator.GetEvent<UpdateExprTicketEvent>().Subscribe(OnUpdateExprTicket);
            this.eventAggregator.GetEvent<RemoveExprTicketEvent>().Subscribe(OnRemoveExprTicket);
        }

        /// <summary>
        /// No tickets are loaded for the new row, so its count and total stay at the row's defaults
        /// until ticket events change them.
        /// </summary>
        private void OnAddNewCustomer(Customer customer) {
            if (customer == null) {
                return;
            }
            TodayTotalCustom todayCustomer = new TodayTotalCustom();
            todayCustomer.Fill(customer);
            this.SumCrmToday.Add(todayCustomer);
        }

        private void OnRemoveCustomer(Customer customer) {
            if (customer == null) {
                return;
            }
            // When no row has the code, FirstOrDefault yields null and Remove finds nothing, so
            // the collection is unchanged.
            this.SumCrmToday.Remove(this.SumCrmToday.FirstOrDefault(c => c.Code.Equals(customer.Code)));
        }

        private void OnAddNewExprTicket(ExprTicket ticket) {
            if (ticket == null) {
                return;
            }

            var item = this.SumCrmToday.FirstOrDefault(t => t.Code.Equals(ticket.CustomerCode));
            if (item == null) {
                return;
            }
            // Example: a row at 3 tickets and 120 that receives a ticket priced 30 becomes 4 and
            // 150.
            item.TodayCount += 1;
            // Adding uses Price, as the starting totals and removing do.
            item.TodayTotalPrice += ticket.Price;
        }

        private void OnUpdateExprTicket(ExprTicket ticket) {
            if (ticket == null) {
                return;
            }
            var item = this.SumCrmToday.FirstOrDefault(t => t.Code.Equals(ticket.CustomerCode));
            if (item == null) {
                return;
            }
            // The event carries only the new price, so the total is summed again from the saved
            // tickets, which hold the update; the count is unchanged.
            item.TodayTotalPrice = ticketService.Fills(item).Sum(t => t.Price);
        }

        private void OnRemoveExprTicket(ExprTicket ticket) {
            if (ticket == null) {
                return;
            }
            var item = this.SumCrmToday.FirstOrDefault(t => t.Code.Equals(ticket.CustomerCode));
            if (item == null) {
                return;
            }
            // Undoes one add using the price the event carries; the row at 4 and 150 with a ticket
            // of 30 removed goes back to 3 and 120. Nothing stops either value from going below
            // zero.
            item.TodayCount -= 1;
            item.TodayTotalPrice -= ticket.Price;
        }

        public ObservableCollection<TodayTotalCustom> SumCrmToday { get; private set; }

    }
}
