/*
 * Tests for parcel tickets. ObservableExprTicket adds, updates and removes tickets while keeping
 * the store, its Items and the customer's row for today in step. Filter lists only tickets that
 * are not checked out, and a settled ticket is not changed. HasError flags each missing field, and
 * Fill(null) resets a ticket.
 */
using System;
using System.Linq;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Provider;
using com.rentalia.Modules.ExprCRM.Services;
using com.rentalia.Modules.ExprCRM.SHGL;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace com.rentalia.Modules.ExprCRM.Tests
{
    public class TicketTests
    {
        [Fact]
        public void ReceivedParcelIsSavedListedOnceAndCountedForItsCustomer()
        {
            var container = Module.Compose(new EventAggregator());
            var customer = Module.NewCustomer("REC1");
            container.GetExportedValue<ObservableCustomer>().Update(customer);
            var tickets = container.GetExportedValue<ObservableExprTicket>();
            // The row is taken once before any ticket is added, and the later asserts read that
            // same object, so it must be updated in place.
            var row = container.GetExportedValue<SumCrmViewModel>().SumCrmToday.Single(r => r.Code == customer.Code);

            // Priced twice, so its MetaPrice (2.5) is not its price.
            var ticket = Module.NewTicket("REC1-1", 10);
            ticket.Price = 12.5;
            tickets.AddNew(customer, ticket);
            // A second AddNew with the same code leaves one listed item and one counted ticket.
            tickets.AddNew(customer, Module.NewTicket("REC1-1", 12.5));

            var service = container.GetExportedValue<ExprTicketService>();
            Assert.Equal(12.5, Module.UnderCommaCulture(() => service.Load(customer, "REC1-1")).Price);
            Assert.Single(tickets.Items);
            Assert.Equal(1, row.TodayCount);
            Assert.Equal(12.5, row.TodayTotalPrice);

            tickets.Update(customer, Module.NewTicket("REC1-1", 15));
            // Updating twice to 15 leaves the total at 15, so an update replaces the old price
            // rather than adding to it.
            tickets.Update(customer, Module.NewTicket("REC1-1", 15));
            Assert.Equal(15, row.TodayTotalPrice);

            // Removing with the first object, whose price is still 12.5, clears both the count and
            // the total.
            tickets.Remove(customer, ticket);

            Assert.Empty(tickets.Items);
            Assert.Equal(0, row.TodayCount);
            Assert.Equal(0, row.TodayTotalPrice);
        }

        [Fact]
        public void FilterListsOpenTicketsAndASettledTicketIsNotChanged()
        {
            var container = Module.Compose(new EventAggregator());
            var service = container.GetExportedValue<ExprTicketService>();
            var tickets = container.GetExportedValue<ObservableExprTicket>();
            var customer = Module.NewCustomer("OPEN1");
            var settled = Module.NewTicket("OPEN1-S", 20);
            settled.Checkouted = true;
            service.Save(customer, settled);
            service.Save(customer, Module.NewTicket("OPEN1-O", 10));

            tickets.Filter(customer);
            Assert.Equal("OPEN1-O", Assert.Single(tickets.Items).TicketCode);

            tickets.AddNew(customer, settled);
            var changed = Module.NewTicket("OPEN1-S", 99);
            changed.Checkouted = true;
            // The change to 99 is ignored for a checked-out ticket, both in the list and in the
            // store.
            tickets.Update(customer, changed);

            Assert.Equal(20, tickets.Find("OPEN1-S").Price);
            Assert.Equal(20, service.Load(customer, "OPEN1-S").Price);
        }

        [Fact]
        public void HasErrorForEachMissingFieldAndForNoWeightOrPrice()
        {
            // Each action breaks exactly one field: three are blanked, and weight or price is set
            // to zero.
            Action<ExprTicket>[] faults =
            {
                t => t.TicketCode = "", t => t.CustomerCode = "", t => t.Destination = "",
                t => t.Weight = 0, t => t.Price = 0,
            };
            var valid = Module.NewTicket("ERR1", 12);
            // CustomerCode is set so the baseline has no error, which makes each fault below the
            // only one.
            valid.CustomerCode = "C";
            Assert.False(valid.HasError());

            foreach (var fault in faults)
            {
                var ticket = new ExprTicket();
                ticket.Fill(valid);
                fault(ticket);
                Assert.True(ticket.HasError());
            }
        }

        [Fact]
        public void FillWithNullResetsAndMetaPriceIsTheLastChange()
        {
            var ticket = Module.NewTicket("META1", 12);
            ticket.Weight = 3;
            ticket.Price = 15;
            // The 3 matches the last change, 15 − 12, just as 2.5 matched 12.5 − 10 in the receive
            // test.
            Assert.Equal(3, ticket.MetaPrice);

            // Fill with null resets the ticket to empty codes, weight 1 and price 0 rather than
            // failing.
            ticket.Fill(null);

            Assert.Equal("", ticket.TicketCode);
            Assert.Equal("", ticket.Destination);
            Assert.Equal(1, ticket.Weight);
            Assert.Equal(0, ticket.Price);
        }
    }
}
