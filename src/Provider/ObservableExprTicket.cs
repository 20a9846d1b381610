/*
 * Keeps a shared in-memory list of a customer's unsettled tickets in step with ExprTicketService
 * and announces changes through the Prism event aggregator. Filter reloads Items from the service.
 * AddNew, Update and Remove write to the service first, then change Items and publish the matching
 * event. Tickets are matched by TicketCode.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Services;
using Microsoft.Practices.Prism.Events;

namespace com.rentalia.Modules.ExprCRM.Provider
{
    /// <summary>
    /// MEF gives every importer this one shared instance, so they all see the same Items.
    /// </summary>
    [Export(typeof(ObservableExprTicket))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ObservableExprTicket : NotificationObject
    {
        private IEventAggregator eventAggregator;
        private ExprTicketService exprTicketService;

        public ObservableCollection<ExprTicket> Items { get; set; }

        [ImportingConstructor]
        public ObservableExprTicket(ExprTicketService exprTicketService, IEventAggregator eventAggregator)
        {
            this.exprTicketService = exprTicketService;
            this.eventAggregator = eventAggregator;
            Items = new ObservableCollection<ExprTicket>();
        }

        public ObservableCollection<ExprTicket> Filter(Customer customer)
        {
            Items.Clear();

            // Settled (Checkouted) tickets are left out of the list.
            var tickets = exprTicketService.Fills(customer).Where(e => !e.Checkouted);

            Array.ForEach(tickets.ToArray(), ticket => Items.Add(ticket));

            RaisePropertyChanged(() => Items);

            return Items;
        }

        public void AddNew(Customer user, ExprTicket ticket, bool checkIfExists = true)
        {
            // Saving happens before the duplicate check, so a code already in Items is still
            // saved, but it is neither inserted nor published.
            exprTicketService.Save(user, ticket);

            if (checkIfExists)
            {
                //防止重复
                if (Exists(ticket.TicketCode))
                {
                    return;
                }
            }

            // New tickets go to the top of the list.
            Items.Insert(0, ticket);
            RaisePropertyChanged(() => Items);
            eventAggregator.GetEvent<AddNewExprTicketEvent>().Publish(ticket);
        }

        public void Remove(Customer user, ExprTicket ticket)
        {
            exprTicketService.Remove(user, ticket);
            Items.Remove(ticket);
            RaisePropertyChanged(() => Items);
            eventAggregator.GetEvent<RemoveExprTicketEvent>().Publish(ticket);
        }

        public void Update(Customer user, ExprTicket ticket)
        {
            ExprTicket found = Find(ticket.TicketCode);
            if (found != null)
            {
                if (!found.Checkouted)   //已结算的快递，修改无效。
                {
                    exprTicketService.Save(user, ticket);
                    // Copies the values into the instance already in Items so bound views update
                    // in place; the published event carries the passed ticket, not found.
                    found.Fill(ticket);
                    eventAggregator.GetEvent<UpdateExprTicketEvent>().Publish(ticket);
                }
            }
            else
            {
                // The Find above already showed that the code is absent, so the duplicate check is
                // skipped.
                AddNew(user, ticket, false);
            }
        }

        public ExprTicket Find(string ticketCode)
        {
            // Ordinal equality on TicketCode, returning the first match or null.
            return Items.FirstOrDefault(u => u.TicketCode.Equals(ticketCode));
        }

        public bool Exists(string ticketCode)
        {
            return Find(ticketCode) != null;
        }
    }
}
