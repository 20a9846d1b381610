/*
 * Code-behind for a view exported into MainRegion, covering ticket entry, destination price setup,
 * user fields and barcode printing. Its ViewModel is imported by MEF into DataContext and carries
 * EditTicket, EditPrice and the Show… visibility flags, and most handlers just flip a flag or call
 * a model method. Enter-key handlers walk focus through ticket code, destination, weight, price
 * and save. OnGenBarcode draws a Code39 barcode on mainCanvas. OnSaveBarcodeAndClose writes its
 * text into both EditTicket.Destination and EditPrice.Barcode.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using StockTraderRI.Infrastructure;
using System.ComponentModel.Composition;
using com.rentalia.Modules.ExprCRM.Barcode;
namespace com.rentalia.Modules.ExprCRM.SHGL
{
    /// <summary>
    /// Interaction logic for RecGoodsView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewExport(RegionName="MainRegion")]
    public partial class RecGoodsView : UserControl
    {
        public RecGoodsView()
        {
            InitializeComponent();

            btnDestMgr.Click += new RoutedEventHandler(btnDestMgr_Click);
            this.Loaded += new RoutedEventHandler(RecGoodsView_Loaded);
        }

        /// <summary>
        /// Subscribed on Loaded rather than in the constructor because ViewModel comes from the MEF
        /// import, which is not set until after construction. The handler is removed first, so a
        /// repeated Loaded keeps one subscription.
        /// </summary>
        void RecGoodsView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.EditTicket.ChangedEventHandler -= new EventHandler(EditTicket_ChangedEventHandler);
            ViewModel.EditTicket.ChangedEventHandler += new EventHandler(EditTicket_ChangedEventHandler);
        }

        void EditTicket_ChangedEventHandler(object sender, EventArgs e)
        {
            // Empties the destination box on each EditTicket change notice so it does not keep
            // text from before the change.
            txtDest.Text = "";
        }

        public void OnDestMgrClose(object sender,RoutedEventArgs e)
        {
            ViewModel.ShowDestSettingView = System.Windows.Visibility.Hidden;
        }

        public void OnDestMgrAddNew(object sender,RoutedEventArgs e)
        {
            // Resets EditPrice to its defaults to begin a new entry.
            ViewModel.EditPrice.Default();
        }

        public void OnDestMgrSave(object sender, RoutedEventArgs e)
        {
            ViewModel.SavePrice();
        }

        public void OnCustomerClose(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowUserSettingView = Visibility.Hidden;
        }

        public void OnCustomerSave(object sender, RoutedEventArgs e)
        {
        }

        void btnDestMgr_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowDestSettingView = Visibility.Visible;
            ViewModel.EditPrice.Default();
            // Removes any barcode drawn earlier so the panel opens on an empty canvas.
            mainCanvas.Children.Clear();
        }
        [Import]
        private RecGoodsViewModel ViewModel
        {
            get { return DataContext as RecGoodsViewModel; }
            set { DataContext = value; }
        }
        public override string ToString()
        {
            return ViewModel.HeaderInfo;
        }

        private void OnShowTicketBoard(object sender, RoutedEventArgs e)
        {
            // The panel is shown only when the storyboard resource exists; TryFindResource returns
            // null instead of throwing.
            System.Windows.Media.Animation.Storyboard sb = this.TryFindResource("OpenTicketMgrPanel") as System.Windows.Media.Animation.Storyboard;
            if (sb != null)
            {
                panTicketBoard.Visibility = System.Windows.Visibility.Visible;
                sb.Begin();
            }
        }
        private void OnHideTicketBoard(object sender, RoutedEventArgs e)
        {
            System.Windows.Media.Animation.Storyboard sb = this.TryFindResource("CloseTicketMgrPanel") as System.Windows.Media.Animation.Storyboard;
            if (sb != null)
            {
                panTicketBoard.Visibility = System.Windows.Visibility.Visible;
                sb.Begin();
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The typed text is used as a code lookup, then swapped for the description. So the
            // box shows DestDescription while not focused, and the got-focus handler swaps the raw
            // Destination back in for editing.
            ViewModel.SelectPriceByCode(txtDest.Text);          
            txtDest.Text = ViewModel.EditTicket.DestDescription;
            txtWeight.Focus();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            txtDest.Text = ViewModel.EditTicket.Destination;
            lstDest.Visibility = System.Windows.Visibility.Visible;
        }

        private void lstDest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstDest.SelectedItem != null)
            {
                // Picking an item applies it and closes the list. A null selection only closes it.
                ViewModel.SelectPrice(lstDest.SelectedItem);
                txtDest.Text = ViewModel.EditTicket.DestDescription;
            }
            lstDest.Visibility = System.Windows.Visibility.Hidden;
        }

        private void OnUserMgrTextBoxKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Tab)
            {
                Control control = sender as Control;
                // Each user field holds its order number in Tag, and Parse throws if Tag is
                // missing or not numeric. Tag 3 moves focus to textBoxUserMgr4. Tag 5, or any
                // number outside 1–4, wraps to textBoxUserMgr1.
                int currentField = int.Parse(control.Tag.ToString());
                if (currentField >= 1 && currentField <= 4)
                {
                    object nextControl = this.FindName(string.Format("textBoxUserMgr{0}", currentField + 1));
                    (nextControl as Control).Focus();
                }
                else
                {
                    (this.FindName("textBoxUserMgr1") as Control).Focus();
                }
            }
        }
        public void OnButtonUserMgrClick(object sender, RoutedEventArgs e)
        {
            ViewModel.ShowUserSettingView = Visibility.Visible;
            (this.FindName("textBoxUserMgr1") as Control).Focus();
        }

        private void OnDest_Ticket_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Start of the Enter-key chain: ticket code, destination, weight, price, then the save
            // button.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                txtDest.Focus();
            }
        }

        private void txtDest_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                txtWeight.Focus();
            }
        }

        private void txtWeight_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                txtPrice.Focus();
            }
        }

        private void txtPrice_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnSave.Focus();
            }
        }

        private void btnSave_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any key on the save button, not only Enter, returns focus to the ticket code box,
            // closing the chain.
            txtTicketCode.Focus();
        }

        public void OnGenBarcode(object sender, RoutedEventArgs e)
        {
            // A new code is made only while EditPrice has no barcode, as after Default. Ticks are
            // taken as decimal text and the last six digits kept; a tick count ending …012345
            // gives Code "012345".
            if (ViewModel.EditPrice.Barcode == null)
            {
                string barcode = DateTime.Now.Ticks.ToString();

                ViewModel.EditPrice.Code = barcode.Substring(barcode.Length - 6);
            }
            
            Barcodes encoder = new Barcodes();
            
            encoder.BarcodeType = Barcodes.BarcodeEnum.Code39;
            
            encoder.Data = ViewModel.EditPrice.Code;
            encoder.CheckDigit = Barcodes.YesNoEnum.Yes;
            encoder.encode();

            // Narrow elements are 3 units wide and wide elements 9.
            int barWidth = 3;
            int wideBarWidth = barWidth * 3;
            string encodedData = encoder.EncodedData;
            string humanText = encoder.HumanText;

            mainCanvas.Children.Clear();
            
            // x is the running left position and top the top margin; both start 10 units from the
            // canvas edge.
            int x = 10;
            int top = 10;
            int stripe = 0;
            for (int i = 0; i < encodedData.Length; i++)
            {
                System.Windows.Shapes.Rectangle rec = new System.Windows.Shapes.Rectangle();
                rec.Height = 100;
                // Colour toggles on every element, whatever its letter, so even indexes are black
                // bars and odd indexes white gaps.
                if (stripe == 0)
                {
                    stripe = 1;
                    rec.Fill = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    stripe = 0;
                    rec.Fill = new SolidColorBrush(Colors.White);
                }
                Canvas.SetLeft(rec, x);
                Canvas.SetTop(rec, top);

                // 't' means a narrow element and 'w' a wide one; any other character adds a
                // rectangle with no set width and does not advance x.
                if (encodedData[i] == 't')
                {
                    rec.Width = barWidth;

                    // x moves right by each element's width. For example, "tw" from 10 reaches 13,
                    // then 22.
                    x = x + barWidth;
                }
                else if (encodedData[i] == 'w')
                {
                    rec.Width = wideBarWidth;
                    x = x + wideBarWidth;
                }
                mainCanvas.Children.Add(rec);
            }

            // txtData keeps the printed text. The save handler treats it being empty as "no
            // barcode generated yet".
            txtData.Text = humanText;

            TextBlock textBlock = new TextBlock();
            textBlock.Text = humanText;
            textBlock.FontSize = 16;
            textBlock.Foreground = new SolidColorBrush(Colors.Black);
            textBlock.FontFamily = new System.Windows.Media.FontFamily("Courier New");
            Rect r = new Rect(0, 0, 0, 0);
            textBlock.Arrange(r);
            // Centres the text under the bars: x is the right edge after the last bar, so (x -
            // width) / 2 is the start x.
            Canvas.SetLeft(textBlock, (x - textBlock.ActualWidth) / 2);
            // Bars are 100 high, so the code text sits 5 below them, and the address below that at
            // 120.
            Canvas.SetTop(textBlock, top + 105);
            mainCanvas.Children.Add(textBlock);


            textBlock = new TextBlock();
            textBlock.Text = ViewModel.EditPrice.Address;
            textBlock.Foreground = new SolidColorBrush(Colors.Black);
            textBlock.FontSize = 16;

            r = new Rect(0, 0, 0, 0);
            textBlock.Arrange(r);
            Canvas.SetLeft(textBlock, (x - textBlock.ActualWidth) / 2);
            Canvas.SetTop(textBlock, top + 120);
            mainCanvas.Children.Add(textBlock);
        }

        public void OnGenBarcodeClose(object sender, RoutedEventArgs e)
        {
            // Closing goes through the same save path, so it too refuses to close before a barcode
            // exists.
            OnSaveBarcodeAndClose(this, e);
        }

        public void OnSaveBarcodeAndClose(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrWhiteSpace(txtData.Text))
            {
                System.Windows.MessageBox.Show("请先生成条码.","提示");
                return;
            }

            ViewModel.ShowBarcodeView = Visibility.Hidden;
            // Asterisks are removed so only the encoded value is stored.
            string barcodeData = txtData.Text.Replace("*", "");

            // The same value goes into the ticket and into EditPrice.Barcode. Once Barcode is set,
            // a later generate keeps the current Code.
            ViewModel.EditTicket.Destination = barcodeData;
            ViewModel.EditPrice.Barcode = barcodeData;
        }

        public void OnPrintBarcode(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PrintDialog pdialog = new PrintDialog();
            bool? ret = pdialog.ShowDialog();
            // A null result (dialog not answered) and false both skip printing. Only an OK result
            // prints mainCanvas.
            if (ret.GetValueOrDefault(false) && ret.HasValue)
            {
                pdialog.PrintVisual(mainCanvas, "目的地条码打印");
            }
        }
    }
}
