using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Threading;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Provider;
using com.rentalia.Modules.ExprCRM.Services;
using com.rentalia.Modules.ExprCRM.SHGL;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

// The services read and write files under one temp folder: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.rentalia.Modules.ExprCRM.Tests
{
    /// <summary>
    /// Joins the module's parts as the host does, over one EventAggregator: all of them but the
    /// views and the view models that use WPF, which does not load under Mono.
    /// </summary>
    static class Module
    {
        public static CompositionContainer Compose(IEventAggregator events)
        {
            var container = new CompositionContainer(new TypeCatalog(
                typeof(CustomerService), typeof(ExprTicketService), typeof(ExprTicketSettleService),
                typeof(PriceListService), typeof(LastPriceListService), typeof(ObservableCustomer),
                typeof(ObservableExprTicket), typeof(ObservablePriceList), typeof(SumCrmViewModel),
                typeof(QueryGoodsViewModel)));
            container.ComposeExportedValue<IEventAggregator>(events);
            container.ComposeExportedValue<IRegionManager>(new RegionManager());
            return container;
        }

        public static Customer NewCustomer(string code)
        {
            return new Customer { Code = code, Name = "Name" + code, Mobile = "139" + code, Logo = "", Address = "" };
        }

        public static ExprTicket NewTicket(string code, double price)
        {
            return new ExprTicket { TicketCode = code, Price = price, Destination = "100001", DestDescription = "Beijing" };
        }

        /// <summary>
        /// Reads under a culture whose decimal separator is a comma, as on a machine set to German.
        /// </summary>
        public static T UnderCommaCulture<T>(Func<T> read)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return read();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
