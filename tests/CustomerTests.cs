/*
 * Composes the module's services over a fresh EventAggregator and checks that customers are
 * registered, updated in place, announced and removed. The checks cover the list, the stored file
 * read back through CustomerService, and the today totals in SumCrmViewModel.
 */
using System.Linq;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Provider;
using com.rentalia.Modules.ExprCRM.Services;
using com.rentalia.Modules.ExprCRM.SHGL;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace com.rentalia.Modules.ExprCRM.Tests
{
    public class CustomerTests
    {
        [Fact]
        public void RegisteredCustomerIsSavedListedFirstAndAnnounced()
        {
            // A new aggregator per test keeps subscriptions from other tests from firing here.
            var events = new EventAggregator();
            var container = Module.Compose(events);
            var customers = container.GetExportedValue<ObservableCustomer>();
            Customer announced = null;
            // Subscribing before Update is what lets the announcement be caught.
            events.GetEvent<AddNewCustomerEvent>().Subscribe(c => announced = c);

            var customer = Module.NewCustomer("REG1");
            customers.Update(customer);

            // Assert.Same checks identity, so the very instance passed in must sit at index 0.
            Assert.Same(customer, customers.Items[0]);
            Assert.Same(customer, announced);
            Assert.Equal("NameREG1", container.GetExportedValue<CustomerService>().Load("REG1").Name);

            // This is a second instance with the same code. The test expects the listed instance
            // to take the new name, and the list to keep one entry for "REG1".
            var changed = Module.NewCustomer("REG1");
            changed.Name = "Renamed";
            customers.Update(changed);

            Assert.Equal("Renamed", customer.Name);
            Assert.Single(customers.Items, c => c.Code == "REG1");
        }

        [Fact]
        public void RemovedCustomerLeavesItsFileTheListAndTheTotals()
        {
            var events = new EventAggregator();
            var container = Module.Compose(events);
            var customers = container.GetExportedValue<ObservableCustomer>();
            var sums = container.GetExportedValue<SumCrmViewModel>();
            var customer = Module.NewCustomer("REM1");
            customers.Update(customer);
            Assert.Contains(sums.SumCrmToday, row => row.Code == "REM1");

            customers.Remove(customer);

            // After Remove, Load returns null for that code.
            Assert.Null(container.GetExportedValue<CustomerService>().Load("REM1"));
            Assert.DoesNotContain(customer, customers.Items);
            Assert.DoesNotContain(sums.SumCrmToday, row => row.Code == "REM1");
        }
    }
}
