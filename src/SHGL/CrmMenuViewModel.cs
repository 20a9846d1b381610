/*
 * Supplies a MEF-exported view model, with a new instance for each import, that takes the Prism
 * event aggregator through its constructor and keeps it in a field.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace com.rentalia.Modules.ExprCRM.SHGL
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(CrmMenuViewModel))]
    public class CrmMenuViewModel : NotificationObject
    {
        private readonly IEventAggregator eventAggregator;
        [ImportingConstructor]
        public CrmMenuViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }   
    }
}
