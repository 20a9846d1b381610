using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Provider;

namespace com.rentalia.Modules.ExprCRM.SHGL {
    /// <summary>
    /// View model for receiving parcels: picks or registers a customer, keeps that customer's
    /// destination prices, and enters the customer's tickets, each priced from its destination.
    /// </summary>
    [Export(typeof(RecGoodsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RecGoodsViewModel : NotificationObject {

        IEventAggregator eventAggregator;
        ObservableCustomer observableCustomer;
        ObservableExprTicket observableExprTicket;
        ObservablePriceList observablePriceList;

        /// <summary>
        /// The destination price of the ticket being entered; a change of weight is priced again
        /// from it.
        /// </summary>
        RefPrice selectedPrice;

        [ImportingConstructor]
        public RecGoodsViewModel(
            ObservableCustomer observableCustomer,
            ObservableExprTicket observableExprTicket,
            ObservablePriceList observablePriceList,
            IEventAggregator eventAggregator) {
            this.observableCustomer = observableCustomer;
            this.observableExprTicket = observableExprTicket;
            this.observablePriceList = observablePriceList;
            this.eventAggregator = eventAggregator;

            this.EditTicket = new ExprTicket();
            this.EditTicket.PropertyChanged += OnEditTicketPropertyChanged;
            this.EditPrice = new RefPrice();
            this.EditPrice.Default();
            // Save writes every field as an attribute, so the strings start empty, not null.
            this.EditCustomer = new Customer() { Code = "", Name = "", Mobile = "", Logo = "", Address = "" };

            this.FilterCustomerCommand = new DelegateCommand<string>(OnFilterCustomer);
            this.SaveCustomerCommand = new DelegateCommand(OnSaveCustomer);
            this.AddNewTicketCommand = new DelegateCommand(OnAddNewTicket);
            this.SaveTicketCommand = new DelegateCommand(OnSaveTicket);
        }

        public ObservableCollection<Customer> Customers {
            get { return observableCustomer.Items; }
        }

        public ObservableCollection<ExprTicket> Tickets {
            get { return observableExprTicket.Items; }
        }

        public ObservableCollection<RefPrice> Prices {
            get { return observablePriceList.Items; }
        }

        public ICommand FilterCustomerCommand { get; private set; }

        private Customer currentCustomer;
        public Customer CurrentCustomer {
            get { return currentCustomer; }
            set {
                // A new customer lists its open tickets and its prices, and is copied into the
                // customer form.
                if (currentCustomer != value) {
                    currentCustomer = value;
                    observableExprTicket.Filter(currentCustomer);
                    observablePriceList.Filter(currentCustomer);
                    EditCustomer.Fill(currentCustomer);
                    RaisePropertyChanged(() => this.CurrentCustomer);
                    RaisePropertyChanged(() => this.Tickets);
                }
            }
        }

        /// <summary>
        /// Selects the first customer whose code, mobile or name contains the keyword
        /// (case-sensitive). An empty keyword or no match leaves the selection unchanged.
        /// </summary>
        private void OnFilterCustomer(string keyword) {
            if (string.IsNullOrEmpty(keyword)) {
                return;
            }
            var first = this.Customers.FirstOrDefault(i => i.Code.Contains(keyword)
                                                || i.Mobile.Contains(keyword)
                                                || i.Name.Contains(keyword));
            if (first != null) {
                this.CurrentCustomer = first;
            }
        }

        public Customer EditCustomer { get; private set; }

        public ICommand SaveCustomerCommand { get; private set; }

        /// <summary>
        /// A copy of the form is saved, so that the form is not the listed instance; the listed
        /// customer with that code becomes the current one.
        /// </summary>
        private void OnSaveCustomer() {
            if (string.IsNullOrEmpty(EditCustomer.Code)) {
                return;
            }
            Customer customer = new Customer();
            customer.Fill(EditCustomer);
            observableCustomer.Update(customer);
            this.CurrentCustomer = observableCustomer.Find(customer.Code);
        }

        public ExprTicket EditTicket { get; private set; }

        public RefPrice EditPrice { get; private set; }

        void OnEditTicketPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "Weight" && selectedPrice != null) {
                EditTicket.Price = selectedPrice.CountPrice(EditTicket.Weight);
            }
        }

        /// <summary>
        /// item is a RefPrice from the destination list: the ticket goes to its barcode and is
        /// priced for its weight.
        /// </summary>
        public void SelectPrice(object item) {
            selectedPrice = (RefPrice)item;
            EditTicket.Destination = selectedPrice.Barcode;
            EditTicket.DestDescription = selectedPrice.Address;
            EditTicket.Price = selectedPrice.CountPrice(EditTicket.Weight);
        }

        /// <summary>
        /// Looks for the code among the customer's prices, then among the last-used prices of all
        /// customers. Not found, the destination is emptied, so HasError keeps the ticket from
        /// being saved.
        /// </summary>
        public void SelectPriceByCode(string code) {
            var price = observablePriceList.Items.FirstOrDefault(p => p.Code == code || p.Barcode == code)
                ?? observablePriceList.AllItems.FirstOrDefault(p => p.Code == code || p.Barcode == code);
            if (price != null) {
                SelectPrice(price);
                return;
            }
            selectedPrice = null;
            EditTicket.Destination = "";
            EditTicket.DestDescription = "";
        }

        /// <summary>
        /// A price needs its barcode first: without one the barcode view opens to generate it.
        /// </summary>
        public void SavePrice() {
            if (CurrentCustomer == null) {
                return;
            }
            if (string.IsNullOrEmpty(EditPrice.Barcode)) {
                ShowBarcodeView = Visibility.Visible;
                return;
            }
            RefPrice price = new RefPrice();
            price.Fill(EditPrice);
            observablePriceList.Update(CurrentCustomer, price);
        }

        public ICommand AddNewTicketCommand { get; private set; }

        private void OnAddNewTicket() {
            selectedPrice = null;
            EditTicket.Default();
        }

        public ICommand SaveTicketCommand { get; private set; }

        /// <summary>
        /// A copy of the form is added or updated, then the form is cleared for the next parcel.
        /// </summary>
        private void OnSaveTicket() {
            if (CurrentCustomer == null) {
                return;
            }
            EditTicket.CustomerCode = CurrentCustomer.Code;
            if (EditTicket.HasError()) {
                return;
            }
            ExprTicket ticket = new ExprTicket();
            ticket.Fill(EditTicket);
            observableExprTicket.Update(CurrentCustomer, ticket);
            OnAddNewTicket();
        }

        private Visibility showDestSettingView = Visibility.Hidden;
        public Visibility ShowDestSettingView {
            get { return showDestSettingView; }
            set {
                showDestSettingView = value;
                RaisePropertyChanged(() => ShowDestSettingView);
            }
        }

        private Visibility showUserSettingView = Visibility.Hidden;
        public Visibility ShowUserSettingView {
            get { return showUserSettingView; }
            set {
                showUserSettingView = value;
                RaisePropertyChanged(() => ShowUserSettingView);
            }
        }

        private Visibility showBarcodeView = Visibility.Hidden;
        public Visibility ShowBarcodeView {
            get { return showBarcodeView; }
            set {
                showBarcodeView = value;
                RaisePropertyChanged(() => ShowBarcodeView);
            }
        }

        public string HeaderInfo {
            get {
                return "RecGoodsView";
            }
        }
    }
}
