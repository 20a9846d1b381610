/*
 * Backs a settlement view: a customer is chosen directly or by keyword, their unsettled tickets
 * created within a date range are listed and their prices totalled, and settling marks them
 * settled, saves them, exports them to a spreadsheet and reloads the list. The range defaults to
 * the current month. LoadTickets is the single path that refreshes TicketList and TotalMoney,
 * reached from a customer change, the filter command, a keyword match and the end of a settle.
 * Customer add and update events from the aggregator keep the Customers collection in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using StockTraderRI.Infrastructure;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Services;
using System.Windows.Input;
using System.Windows.Media;
using com.rentalia.Utils;
using System.Windows;
using com.rentalia.Modules.ExprCRM.Provider;
using System.Threading;
using System.Globalization;

namespace com.rentalia.Modules.ExprCRM.SHGL {
    [Export(typeof(CountGoodsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CountGoodsViewModel : NotificationObject {

        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        ObservableExprTicket observableExprTicket;

        [ImportingConstructor]
        public CountGoodsViewModel(
            CustomerService customerService,
            ExprTicketService ticketService,
            ObservableExprTicket observableExprTicket,
            IRegionManager regionManager,
            IEventAggregator eventAggregator) {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;

            this.Customers = customerService.Fills();
            this.FilterCustomerCommand = new DelegateCommand<string>(OnFilterCustomer);
            
            this.eventAggregator.GetEvent<UpdateCustomerEvent>().Subscribe(OnUpdateCustomerEvent);
            this.eventAggregator.GetEvent<AddNewCustomerEvent>().Subscribe(OnAddNewCustomerEvent);

            this.ticketService = ticketService;
            this.observableExprTicket = observableExprTicket;
            this.eventAggregator.GetEvent<TabSelectedEvent>().Subscribe(OnMainTabSelected);

            //default set month DateRange from current date
            StartDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01"));
            // The day count comes from the UI culture's calendar; with a Gregorian calendar in
            // February 2024 it is 29.
            int days = Thread.CurrentThread.CurrentUICulture.Calendar.GetDaysInMonth(DateTime.Now.Year, DateTime.Now.Month );
            // Continuing the example, the format becomes "yyyy-MM-29" and EndDate is 2024-02-29 at
            // midnight, so the range end is the start of the last day; LoadTickets allows one
            // extra day to cover it.
            EndDate = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}", days < 10 ? "0" + days.ToString() : days.ToString() )));

            this.FilterOrderCommand = new DelegateCommand(OnFilterOrder);
            this.SettleCommand = new DelegateCommand(OnSettle);
        }

        #region OnMainTabSelected

        /// <summary>
        /// Matches on Code and refreshes the existing object in place; an update for a code not in
        /// the list is ignored.
        /// </summary>
        private void OnUpdateCustomerEvent(Customer customer) {
            var old = Customers.FirstOrDefault(c => c.Code.Equals(customer.Code));
            if (old != null) {
                old.Fill(customer);
            }
        }

        private void OnAddNewCustomerEvent(Customer customer) {
            this.Customers.Add(customer);
        }

        private void OnMainTabSelected(string headerinfo) {
            headerinfo.Equals(this.HeaderInfo);
        }

        #endregion

        #region FilterOrder=conditionBar2

        private DateTime startDate = DateTime.Now;
        public DateTime StartDate {
            get { return startDate; }
            set {
                if (startDate != value) {
                    startDate = value;
                    RaisePropertyChanged(() => StartDate);
                }
            }
        }

        private DateTime endDate = DateTime.Now;
        public DateTime EndDate {
            get { return endDate; }
            set {
                if (endDate != value) {
                    endDate = value;
                    RaisePropertyChanged(() => EndDate);
                }
            }
        }

        public ICommand FilterOrderCommand { get; private set; }

        private void OnFilterOrder() {
            LoadTickets(this.CurrentCustomer);
        }

        #endregion

        public ObservableCollection<Customer> Customers { get; private set; }

        public ICommand FilterCustomerCommand { get; private set; }

        private Customer currentCustomer;
        /// <summary>
        /// CustomerLogo is derived from the current customer, so its change is raised too, and the
        /// ticket list reloads only when the customer actually changes.
        /// </summary>
        public Customer CurrentCustomer {
            get { return currentCustomer; }
            set {
                if (currentCustomer != value) {
                    currentCustomer = value;
                    RaisePropertyChanged(() => this.CurrentCustomer);
                    RaisePropertyChanged(() => this.CustomerLogo);
                    LoadTickets(this.CurrentCustomer);
                }
            }
        }

        /// <summary>
        /// Matching is an ordinal, case-sensitive substring test on Code, Mobile or Name, and the
        /// first match wins. LoadTickets is called again after setting CurrentCustomer because the
        /// setter skips reloading when the match is the customer already selected.
        /// </summary>
        private void OnFilterCustomer(string keyword) {
            if (this.Customers == null) {
                return;
            }
            if (string.IsNullOrEmpty(keyword)) {
                return;
            }
            if (this.Customers == null || this.Customers.Count() == 0) {
                return;
            }
            IEnumerable<Customer> result = this.Customers.Where(i => i.Code.Contains(keyword)
                                                || i.Mobile.Contains(keyword)
                                                || i.Name.Contains(keyword));
            var first = result.FirstOrDefault();
            if (first != null) {
                this.CurrentCustomer = first;
                LoadTickets(this.CurrentCustomer);
            }
        }

        private ExprTicketService ticketService { get; set; }

        public ObservableCollection<ExprTicket> TicketList { get; private set; }

        /// <summary>
        /// 加载客户的消费记录
        /// </summary>
        private void LoadTickets(Customer customer) {
            if (customer == null) {
                // With no customer the list is null rather than empty, and the total reads "0.00".
                this.TicketList = null;
                RaisePropertyChanged(() => this.TicketList);
                this.CalcTotalMoney();
                return;
            }
            var list = ticketService.Fills(customer);
            // Keeps unsettled tickets from StartDate onward up to one day past EndDate. With
            // EndDate 2024-02-29 00:00, a ticket at 2024-02-29 18:00 gives 0.75 days and is kept;
            // one at 2024-03-01 00:00 gives exactly 1.0 and is also kept.
            this.TicketList = new ObservableCollection<ExprTicket>(list.Where(t =>!t.Checkouted && t.CreateDate.Subtract(this.StartDate).TotalDays >=0   && t.CreateDate.Subtract(this.EndDate).TotalDays <=1 ));
            RaisePropertyChanged(() => this.TicketList);
            this.CalcTotalMoney();
        }

        /// <summary>
        /// Starts Hidden; unlike the other setters this one raises the change even when the value
        /// is the same.
        /// </summary>
        private Visibility showCountView = Visibility.Hidden;
        public Visibility ShowCountView {
            get {
                return showCountView;
            }
            set {
                showCountView = value;
                RaisePropertyChanged(() => ShowCountView);
            }
        }

        /// <summary>
        /// Looks for the customer's Logo as a png under the temp folder's Customer directory and
        /// falls back to the app's Person\default.png when there is no customer or no such file.
        /// </summary>
        public ImageSource CustomerLogo {
            get {
                if (CurrentCustomer == null) {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri(string.Format("{0}\\Person\\{1}.png", Util.AppPath, "default")));
                }
                string path = string.Format("{0}\\Customer\\{1}.png", System.IO.Path.GetTempPath(), this.CurrentCustomer.Logo);
                if (!System.IO.File.Exists(path)) {
                    path = string.Format("{0}\\Person\\{1}.png", Util.AppPath, "default");
                }
                return new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            }
        }

        private string totalMoney;
        public string TotalMoney {
            get {
                return totalMoney;
            }
            set {
                if (totalMoney != value) {
                    totalMoney = value;
                    RaisePropertyChanged(() => TotalMoney);
                }
            }
        }

        private void CalcTotalMoney() {
            if (this.TicketList != null) {
                // "C" formats with the current culture's currency symbol, whereas the null case
                // gives a plain "0.00".
                this.TotalMoney = this.TicketList.Sum(t => t.Price).ToString("C");
            } else {
                this.TotalMoney = "0.00";
            }
        }

        public ICommand SettleCommand { get; private set; }

        /// <summary>
        /// Runs between ShowWaitEvent and HideWaitEvent. Each listed ticket is copied into one
        /// reused ExprTicket, marked settled both on the copy and in the list, then saved and
        /// settled through the service.
        /// </summary>
        private void OnSettle() {
            if (CurrentCustomer == null) {
                return;
            }
            eventAggregator.GetEvent<ShowWaitEvent>().Publish(string.Empty);
            ExprTicket exprTicket = new ExprTicket();
            foreach (var item in this.TicketList) {
                exprTicket.Fill(item);
                exprTicket.Checkouted = true;
                item.Checkouted = true;
                ticketService.Save(CurrentCustomer, exprTicket);
                ticketService.Settle(CurrentCustomer, exprTicket);
            }

            ExportToExcel<ExprTicket, ExprTickets> exporter = new ExportToExcel<ExprTicket, ExprTickets>() {
                dataToPrint = new List<ExprTicket>(this.TicketList),
                sumData = new List<string>() { "总额:", this.TotalMoney },
                SheetName = string.Format("{0}({1})={2}", this.CurrentCustomer.Name, this.CurrentCustomer.Mobile, this.TotalMoney),
            };
            exporter.GenerateReport();

            // Reloading drops the tickets just marked Checkouted, because LoadTickets keeps only
            // unsettled ones, and TotalMoney is recalculated from what remains.
            OnFilterOrder();
            // Assigns a new, empty collection to the shared ObservableExprTicket's Items.
            observableExprTicket.Items = new ObservableCollection<ExprTicket>();
            eventAggregator.GetEvent<HideWaitEvent>().Publish(string.Empty);
            this.ShowCountView = Visibility.Hidden;
        }

        public string HeaderInfo {
            get {
                return "CountGoodsView";
            }
        }
    }
}
