/*
 * Hosts a view whose CountGoodsViewModel comes from a MEF import. The import setter stores it as
 * the DataContext, and the getter reads it back from there. A button toggles the model's
 * ShowCountView, and ToString returns the model's HeaderInfo.
 */
using System.Windows.Controls;
using System.Windows;
using StockTraderRI.Infrastructure;
using System.ComponentModel.Composition;
namespace com.rentalia.Modules.ExprCRM.SHGL
{
    /// <summary>
    /// Interaction logic for CountGoodsView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(CountGoodsView))]
    public partial class CountGoodsView : UserControl
    {
        public CountGoodsView()
        {
            InitializeComponent();
        }
        [Import]
        private CountGoodsViewModel ViewModel
        {
            get { return DataContext as CountGoodsViewModel; }
            set { DataContext = value; }
        }
        public override string ToString()
        {
            return ViewModel.HeaderInfo;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Any value other than Hidden, including Collapsed, is switched to Hidden, so the
            // toggle settles into Hidden/Visible.
            if (ViewModel.ShowCountView == System.Windows.Visibility.Hidden)
                ViewModel.ShowCountView = System.Windows.Visibility.Visible;
            else
                ViewModel.ShowCountView = System.Windows.Visibility.Hidden;
        }
    }
}
