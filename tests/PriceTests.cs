/*
 * Tests for price records. One checks that a price kept through ObservablePriceList can be loaded
 * by barcode from both PriceListService and LastPriceListService, is listed after Filter, and is
 * changed in place by a later Update. The other checks CountPrice on a default price.
 */
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Provider;
using com.rentalia.Modules.ExprCRM.Services;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace com.rentalia.Modules.ExprCRM.Tests
{
    public class PriceTests
    {
        [Fact]
        public void KeptPriceIsStoredListedAndChangedInPlace()
        {
            var container = Module.Compose(new EventAggregator());
            var prices = container.GetExportedValue<ObservablePriceList>();
            var customer = Module.NewCustomer("PRC1");
            var price = new RefPrice();
            price.Default();
            price.Code = "PRC1";
            price.Barcode = "PRC1B";
            price.Address = "Shanghai";
            price.FirstKG = 0.5;

            // Update stores the price for the customer, and Filter then fills Items, so the single
            // listed entry below comes from what was kept.
            prices.Update(customer, price);
            prices.Filter(customer);

            Assert.Equal("Shanghai", container.GetExportedValue<PriceListService>().Load(customer, "PRC1B").Address);
            Assert.Equal("Shanghai", container.GetExportedValue<LastPriceListService>().Load("PRC1B").Address);
            // Loading again through Module.UnderCommaCulture checks that FirstKG still reads back
            // as 0.5 there.
            Assert.Equal(0.5, Module.UnderCommaCulture(() => container.GetExportedValue<PriceListService>().Load(customer, "PRC1B")).FirstKG);
            Assert.Equal(0.5, Module.UnderCommaCulture(() => container.GetExportedValue<LastPriceListService>().Load("PRC1B")).FirstKG);
            var listed = Assert.Single(prices.Items);
            Assert.Equal("PRC1", listed.Code);

            var changed = new RefPrice();
            changed.Fill(price);
            changed.FirstPrice = 15;
            prices.Update(customer, changed);

            // Same rather than Equal: a second Update with the same code changes the listed object
            // instead of adding or replacing one.
            Assert.Same(listed, Assert.Single(prices.Items));
            Assert.Equal(15, listed.FirstPrice);
        }

        [Fact]
        public void CountPriceChargesFirstPriceThenRoundsTheRestUp()
        {
            var price = new RefPrice();
            price.Default();

            // With the defaults, 0.5 costs only the first price of 10, while 2.3 costs 12, with
            // the extra 2 coming from the rest rounded up.
            Assert.Equal(12, price.CountPrice(2.3));
            Assert.Equal(10, price.CountPrice(0.5));
        }
    }
}
