/*
 * Builds a MEF container from the assembly that holds ExprCRMModule, then exports one shared
 * EventAggregator and a RegionManager into it. Views come from two sources: exports whose
 * "RegionName" metadata is "MainRegion", followed by three views fetched by type. The shell wraps
 * each view in a tab and hooks tab selection and the wait events to the aggregator before the
 * window runs. The aggregator must be composed before any export is pulled, since the parts import
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.rentalia.Modules.ExprCRM;
using com.rentalia.Modules.ExprCRM.SHGL;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using StockTraderRI.Infrastructure;

namespace Shell
{
    /// <summary>
    /// Does the host's part for the module: composes its parts, shows its views as tabs of the
    /// "MainRegion" TabControl, announces the selected tab and shows the wait cursor on request.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ExprCRMModule).Assembly));
            var events = new EventAggregator();
            // The same instance is kept in events, so the host's handlers below share event
            // objects with every part that imports the aggregator.
            container.ComposeExportedValue<IEventAggregator>(events);
            container.ComposeExportedValue<IRegionManager>(new RegionManager());

            // Comparing from the literal means a null metadata value simply fails to match.
            var views = container.GetExports<object, IDictionary<string, object>>()
                .Where(export => "MainRegion".Equals(export.Metadata["RegionName"]))
                .Select(export => export.Value)
                .Concat(new object[] {
                    container.GetExportedValue<CountGoodsView>(),
                    container.GetExportedValue<QueryGoodsView>(),
                    container.GetExportedValue<SumCrmView>() });
            var tabs = new TabControl { Name = "MainRegion" };
            foreach (var view in views)
            {
                // The header text is whatever the view's ToString returns, and it is also the
                // payload announced on selection.
                tabs.Items.Add(new TabItem { Header = view.ToString(), Content = view });
            }
            tabs.SelectionChanged += (sender, e) =>
            {
                // SelectionChanged is a routed event that also bubbles up from selectors inside a
                // tab, so only changes whose source is the TabControl itself are announced.
                if (e.Source == tabs)
                {
                    events.GetEvent<TabSelectedEvent>().Publish(((TabItem)tabs.SelectedItem).Header.ToString());
                }
            };
            // OverrideCursor applies to the whole application until it is set back to null, which
            // restores each element's own cursor; the payload is ignored.
            events.GetEvent<ShowWaitEvent>().Subscribe(payload => Mouse.OverrideCursor = Cursors.Wait);
            events.GetEvent<HideWaitEvent>().Subscribe(payload => Mouse.OverrideCursor = null);

            new Application().Run(new Window { Title = "ExprCRM", Content = tabs });
        }
    }
}
