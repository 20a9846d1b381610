/*
 * Keeps one shared, observable list of customers in step with the XML store and tells subscribers
 * about changes. The constructor fills Items from the customer service. Each mutating method
 * writes to the store first. Unless AddNew finds a duplicate, it then updates Items, signals a
 * change and publishes an add, update or remove event. Update falls back to AddNew when the code
 * is not listed yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using com.rentalia.Modules.ExprCRM.Services;
using com.rentalia.Modules.ExprCRM.Models;

namespace com.rentalia.Modules.ExprCRM.Provider
{
    [Export(typeof(ObservableCustomer)), PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class ObservableCustomer : NotificationObject
    {
        IEventAggregator eventAggregator;
        CustomerService customerService;
        public ObservableCollection<Customer> Items { get; private set; }
        [ImportingConstructor]
        public ObservableCustomer(CustomerService customerService, IEventAggregator eventAggregator)
            : base()
        {
            this.customerService = customerService;
            this.eventAggregator = eventAggregator;
            Items = this.customerService.Fills();
        }
        /// <summary>
        /// The record is saved before the duplicate check, so a known code still has its file
        /// rewritten while Items and subscribers stay unchanged; passing false skips the lookup.
        /// </summary>
        public void AddNew(Customer user, bool checkIfExists = true)
        {
            customerService.Save(user);
            if(checkIfExists && Exists(user.Code))
            {
                return;
            }
            Items.Insert(0, user);
            RaisePropertyChanged(() => Items);
            eventAggregator.GetEvent<AddNewCustomerEvent>().Publish(user);
        }
        public void Remove(Customer user)
        {
            customerService.Remove(user.Code);
            Items.Remove(user);
            RaisePropertyChanged(() => Items);
            eventAggregator.GetEvent<RemoveCustomerEvent>().Publish(user);
        }
        public void Update(Customer user)
        {
            customerService.Save(user);
            Customer obj = Find(user.Code);
            if(obj != null)
            {
                obj.Fill(user);
                eventAggregator.GetEvent<UpdateCustomerEvent>().Publish(user);
                return;
            }
            // Find has already returned null here, so false spares AddNew a second lookup of the
            // same code.
            AddNew(user, false);
        }
        public Customer Find(String code)
        {
            return Items.FirstOrDefault(u => u.Code.Equals(code));
        }
        public Boolean Exists(String code)

        {
            return Find(code) != null;
        }
    }
}
