/*
 * Checks that a ticket saved and settled for a saved customer appears in QueryGoodsViewModel only
 * when its creation date lies between StartDate and EndDate. It also checks that the total is
 * shown as currency and that the settle record keeps the ticket's price.
 */
using System;
using com.rentalia.Modules.ExprCRM.Services;
using com.rentalia.Modules.ExprCRM.SHGL;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace com.rentalia.Modules.ExprCRM.Tests
{
    public class SettleQueryTests
    {
        [Fact]
        public void SettledTicketIsListedByTheQueryWithinItsDates()
        {
            var container = Module.Compose(new EventAggregator());
            var customer = Module.NewCustomer("SET1");
            container.GetExportedValue<CustomerService>().Save(customer);
            var service = container.GetExportedValue<ExprTicketService>();
            var inside = Module.NewTicket("SET1-IN", 12.5);
            var outside = Module.NewTicket("SET1-OUT", 30);
            // Created ten days ago, so the one-day range set below leaves this ticket out.
            outside.CreateDate = DateTime.Now.AddDays(-10);
            foreach (var ticket in new[] { inside, outside })
            {
                // As CountGoodsViewModel.OnSettle does.
                ticket.Checkouted = true;
                service.Save(customer, ticket);
                service.Settle(customer, ticket);
            }
            var query = container.GetExportedValue<QueryGoodsViewModel>();
            query.StartDate = DateTime.Today.AddDays(-1);
            query.EndDate = DateTime.Today;

            query.FilterCustomerCommand.Execute("SET1");
            // The empty filter that follows must leave SET1 as CurrentCustomer, as asserted below.
            query.FilterCustomerCommand.Execute("");

            Assert.Equal("SET1", query.CurrentCustomer.Code);
            Assert.Equal("SET1-IN", Assert.Single(query.TicketList).TicketCode);
            // Only the inside ticket counts, and the total uses the current culture's currency
            // format.
            Assert.Equal(12.5.ToString("C"), query.TotalMoney);
            var settles = container.GetExportedValue<ExprTicketSettleService>();
            Assert.Equal(12.5, Module.UnderCommaCulture(() => settles.Load(customer, "SET1-IN")).Price);
        }
    }
}
