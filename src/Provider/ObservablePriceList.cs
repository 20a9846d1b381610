/*
 * Holds the price list shown for one customer in Items, plus a wider AllItems collection loaded
 * once from LastPriceListService when the instance is built. Filter swaps in a customer's prices;
 * Update and Remove write through PriceListService first and then bring Items into line, and
 * Update also saves to LastPriceListService. Entries are matched by Barcode in every lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using com.rentalia.Modules.ExprCRM.Models;
using com.rentalia.Modules.ExprCRM.Services;

namespace com.rentalia.Modules.ExprCRM.Provider {
    /// <summary>
    /// Shared creation policy means every importer from the container gets this one instance, so
    /// Items and AllItems are the same collections across views.
    /// </summary>
    [Export(typeof(ObservablePriceList))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ObservablePriceList : NotificationObject {

        IEventAggregator eventAggregator;
        PriceListService priceListService;
        LastPriceListService lastPriceListService;

        public ObservableCollection<RefPrice> Items { get; set; }
        public ObservableCollection<RefPrice> AllItems { get; private set; }

        [ImportingConstructor]
        public ObservablePriceList(
            PriceListService priceListService,
            LastPriceListService lastPriceListService,
            IEventAggregator eventAggregator) {

            this.priceListService = priceListService;
            this.lastPriceListService = lastPriceListService;
            this.eventAggregator = eventAggregator;

            Items = new ObservableCollection<RefPrice>();
            AllItems = this.lastPriceListService.Fills();
        }

        /// <summary>
        /// Clears and refills the existing Items collection instead of assigning a new one, so
        /// views bound to it keep watching the same object; the filled collection is also returned.
        /// </summary>
        public ObservableCollection<RefPrice> Filter(Customer customer) {
            Items.Clear();
            Array.ForEach(priceListService.Fills(customer).ToArray(), delegate(RefPrice item) {
                Items.Add(item);
            });
            RaisePropertyChanged(() => Items);
            return Items;
        }

        /// <summary>
        /// Only Update calls this, and it passes checkIfExists as false because Find has just
        /// returned null. New prices go to index 0 so they show first; AllItems gains the price
        /// only when no entry there has its barcode.
        /// </summary>
        private void AddNew(Customer user, RefPrice price, bool checkIfExists = true) {
            if (checkIfExists) {
                if (this.Exists(price.Barcode)) {
                    return;
                }
            }
            this.Items.Insert(0,price);
            if (AllItems.FirstOrDefault(i => i.Barcode.Equals(price.Barcode)) == null) {
                AllItems.Add(price);
            }
            RaisePropertyChanged(() => Items);
        }

        /// <summary>
        /// Removes from Items only; AllItems keeps the entry.
        /// </summary>
        public void Remove(Customer user, RefPrice price) {
            priceListService.Remove(user, price);
            this.Items.Remove(price);
            RaisePropertyChanged(() => Items);
        }

        /// <summary>
        /// A barcode already in Items is updated in place through Fill, so the same object stays in
        /// the list and its bindings see the change; an unknown barcode is inserted as new.
        /// </summary>
        public void Update(Customer user, RefPrice price) {
            priceListService.Save(user, price);
            lastPriceListService.Save(price);
            var old = this.Find(price.Barcode);
            if (old != null) {
                old.Fill(price);
            } else {
                this.AddNew(user, price, false);
            }
        }

        public RefPrice Find(string barcode) {
            return this.Items.FirstOrDefault(u => u.Barcode.Equals(barcode));
        }

        public bool Exists(string barcode) {
            return this.Find(barcode) != null;
        }

    }

}
