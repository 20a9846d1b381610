/*
 * Hosts a view created fresh for each MEF import. The SumCrmViewModel import is stored as the
 * DataContext for XAML bindings and read back from it.
 */
using System.Windows.Controls;
using System.Windows;
using StockTraderRI.Infrastructure;
using System.ComponentModel.Composition;
namespace com.rentalia.Modules.ExprCRM.SHGL
{
    /// <summary>
    /// Interaction logic for SumCrmView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(SumCrmView))]
    public partial class SumCrmView : UserControl
    {
        public SumCrmView()
        {
            InitializeComponent();
        }
        [Import]
        private SumCrmViewModel ViewModel
        {
            // Returns null if DataContext holds anything other than a SumCrmViewModel.
            get { return DataContext as SumCrmViewModel; }
            set { DataContext = value; }
        }
    }
}
