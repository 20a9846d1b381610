using System.ComponentModel.Composition;
using System.Windows.Controls;
using com.rentalia.Modules.ExprCRM.Models;

namespace com.rentalia.Modules.ExprCRM.SHGL
{
    /// <summary>
    /// Interaction logic for IntroCrmView.xaml
    /// </summary>
    [Export(typeof(IntroCrmView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class IntroCrmView : UserControl
    {
        /// <summary>
        /// The NonShared export gives each import its own view. The XAML holds an empty Grid.
        /// </summary>
        public IntroCrmView()
        {
            InitializeComponent();
        }
    }
}
