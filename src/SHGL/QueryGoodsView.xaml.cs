using System.ComponentModel.Composition;
using System.Windows.Controls;
using com.rentalia.Modules.ExprCRM.Models;

namespace com.rentalia.Modules.ExprCRM.SHGL
{
    /// <summary>
    /// Interaction logic for QueryGoodsView.xaml
    /// </summary>
    [Export(typeof(QueryGoodsView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class QueryGoodsView : UserControl
    {
        /// <summary>
        /// The NonShared export gives each import its own view; the view model arrives through the
        /// MEF property import below, after this constructor runs.
        /// </summary>
        public QueryGoodsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// MEF sets this import by assigning the view model as DataContext, so the XAML bindings
        /// see it.
        /// </summary>
        [Import]
        private QueryGoodsViewModel ViewModel
        {
            get { return DataContext as QueryGoodsViewModel; }
            set { DataContext = value; }
        }
        public override string ToString()
        {
            return ViewModel.HeaderInfo;
        }
    }
}
