using System;
using System.ComponentModel.Composition;

namespace StockTraderRI.Infrastructure
{
    /// <summary>
    /// Exports a view with the name of the region it is meant for, so that the host can find the
    /// views of each region among its exports.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute
    {
        public ViewExportAttribute()
            : base(typeof(object))
        {
        }

        public string RegionName { get; set; }
    }
}
