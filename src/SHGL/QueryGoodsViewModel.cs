/*
 * Drives a customer ticket query screen: it holds the customer list, a chosen customer and a date
 * range, and shows that customer's checked-out tickets in the range along with their summed price.
 * Choosing a customer, directly or through the keyword filter, reloads the tickets at once, while
 * date changes take effect only when FilterOrderCommand runs. Customer add and update events from
 * the event aggregator keep the list in step with other screens. The export command writes the
 * shown tickets and total to an Excel report between wait-indicator events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using StockTraderRI.Infrastructure;

namespace com.rentalia.Modules.ExprCRM.SHGL
{ 
    [Export(typeof(QueryGoodsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryGoodsViewModel : NotificationObject
    {
        IRegionManager regionManager;
        IEventAggregator eventAggregator;
        [ImportingConstructor]
        public QueryGoodsViewModel(CustomerService customerService, ExprTicketSettleService ticketService,
            IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            // The customer list is taken once here; later changes reach it only through the add
            // and update event handlers below.
            this.Customers = customerService.Fills();
            FilterCustomerCommand = new DelegateCommand<string>(OnFilterCustomer);
            this.eventAggregator.GetEvent<UpdateCustomerEvent>().Subscribe(OnUpdateCustomerEvent);
            this.eventAggregator.GetEvent<AddNewCustomerEvent>().Subscribe(OnAddNewCustomerEvent);

            this.ticketService = ticketService;

            this.eventAggregator.GetEvent<TabSelectedEvent>().Subscribe(OnMainTabSelected);

            // The default range is the current month: StartDate is midnight of day 1 and EndDate
            // is midnight of the last day, because digits in a custom format string are copied
            // literally.
            StartDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01"));
            // For a 29-day month the format becomes yyyy-MM-29, so EndDate parses to midnight on
            // the 29th; the zero padding would apply only to counts under 10.
            int days = Thread.CurrentThread.CurrentUICulture.Calendar.GetDaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            EndDate = DateTime.Parse(DateTime.Now.ToString(string.Format("yyyy-MM-{0}",days<10?"0"+days.ToString():days.ToString())));
            FilterOrderCommand = new DelegateCommand(OnFilterOrder);

            ExportToExcelCommand = new DelegateCommand(OnExportToExcel);
        }

        /// <summary>
        /// Finds the listed customer with the same Code and copies the incoming values into it, so
        /// the existing object stays in the list; codes not in the list are ignored.
        /// </summary>
        void OnUpdateCustomerEvent(Customer customer)
        {
            var find = Customers.FirstOrDefault(c => c.Code.Equals(customer.Code));
            if (find != null)
            {
                find.Fill(customer);
            }
        }

        /// <summary>
        /// Appends the published customer as given, with no check against codes already listed.
        /// </summary>
        void OnAddNewCustomerEvent(Customer customer)
        {
            Customers.Add(customer);
        }

        private void OnMainTabSelected(string headerinfo)
        {
            headerinfo.Equals(this.HeaderInfo);
        }

        DateTime startDate = DateTime.Now;
        public DateTime StartDate
        {
            get { return startDate; }
            set
            {
                if (startDate != value)
                {
                    startDate = value;
                    RaisePropertyChanged(() => StartDate);
                }
            }
        }
        DateTime endDate = DateTime.Now;
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if (endDate != value)
                {
                    endDate = value;
                    RaisePropertyChanged(() => EndDate);
                }
            }
        }
        public ICommand FilterOrderCommand { get; private set; }
        /// <summary>
        /// Editing the dates reloads nothing by itself, so this command reapplies StartDate and
        /// EndDate to the current customer.
        /// </summary>
        private void OnFilterOrder()
        {
            LoadTickets(CurrentCustomer);
        }

        public ObservableCollection<Customer> Customers { get; private set; }
        public ICommand FilterCustomerCommand { get; private set; }

        Customer currentCustomer;
        /// <summary>
        /// Assigning a different customer reloads the ticket list and total; assigning the same one
        /// again does nothing.
        /// </summary>
        public Customer CurrentCustomer
        {
            get { return currentCustomer; }
            set
            {
                if (currentCustomer != value)
                {
                    currentCustomer = value;
                    RaisePropertyChanged(() => CurrentCustomer);
                    LoadTickets(CurrentCustomer);
                }
            }
        }

        /// <summary>
        /// Selects the first customer whose Code, Mobile or Name contains the keyword, compared
        /// case-sensitively; an empty keyword or no match leaves the selection unchanged.
        /// </summary>
        private void OnFilterCustomer(string keyword)
        {
            if (Customers == null) return;
            if (string.IsNullOrEmpty(keyword)) return;
            if (Customers == null || Customers.Count() == 0) return;
            var filters = Customers.Where((Customer i) => i.Code.Contains(keyword) || i.Mobile.Contains(keyword) || i.Name.Contains(keyword));

            var find = filters.FirstOrDefault();
            if (find != null)
            {
                CurrentCustomer = find;
                LoadTickets(CurrentCustomer);
            }
        }


        ExprTicketSettleService ticketService { get; set; }
        public ObservableCollection<ExprTicket> TicketList { get; private set; }
        /// <summary>
        /// A null customer clears the list and the total. Otherwise only checked-out tickets whose
        /// CreateDate falls between StartDate and one day after EndDate are kept.
        /// </summary>
        void LoadTickets(Customer customer)
        {
            if (customer == null)
            {
                TicketList = null;
                RaisePropertyChanged(() => TicketList);
                CalcTotalMoney();
                return;
            }
            var tickets = ticketService.Fills(customer);
            // With EndDate at midnight of the 29th, a ticket at 18:00 that day gives 0.75 and is
            // kept, while one two days later gives 2 and is dropped, so the whole last day is
            // covered.
            TicketList = new ObservableCollection<ExprTicket>(
                tickets.Where(t => t.Checkouted && t.CreateDate.Subtract(StartDate).TotalDays >= 0 && t.CreateDate.Subtract(EndDate).TotalDays <= 1));
            RaisePropertyChanged(() => TicketList);
            CalcTotalMoney();
        }

        string totalMoney;
        public string TotalMoney
        {
            get { return totalMoney; }
            set
            {
                if (totalMoney != value)
                {
                    totalMoney = value;
                    RaisePropertyChanged(() => TotalMoney);
                }
            }
        }

        /// <summary>
        /// The sum uses the current culture's currency format, whereas the empty case uses the
        /// fixed text 0.00 without a symbol.
        /// </summary>
        void CalcTotalMoney()
        {
            if (TicketList != null)
            {
                TotalMoney = TicketList.Sum(t => t.Price).ToString("C");
            }
            else TotalMoney = "0.00";
        }


        /// <summary>
        /// 导出为EXCEL
        /// </summary>
        public ICommand ExportToExcelCommand { get; private set; }
        /// <summary>
        /// Does nothing when no customer is selected. The sheet is named from the customer's name,
        /// mobile and formatted total, and a summary row pairs a label with the total.
        /// </summary>
        private void OnExportToExcel()
        {
            if (CurrentCustomer == null) return;
            eventAggregator.GetEvent<ShowWaitEvent>().Publish("");
            List<string> strs = new List<string>();
            strs.Add("总额:");
            strs.Add(TotalMoney);
            ExportToExcel<ExprTicket, ExprTickets> excel = new ExportToExcel<ExprTicket, ExprTickets>()
            {
                dataToPrint = new List<ExprTicket>(TicketList),
                sumData = strs,
                SheetName = string.Format("{0}({1})={2}", CurrentCustomer.Name, CurrentCustomer.Mobile, TotalMoney)
            };
            excel.GenerateReport();
            eventAggregator.GetEvent<HideWaitEvent>().Publish("");
        }

        public string HeaderInfo
        {
            get { return "QueryGoodsView"; }
        }
    }
}
