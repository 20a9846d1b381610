/*
 * Five string properties, each backed by a private field. A setter compares the new value with the
 * stored one and, only when they differ, stores it and raises PropertyChanged, naming the property
 * through a lambda. Fill sets the properties through these setters, so bound views hear only about
 * fields that really changed.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace com.rentalia.Modules.ExprCRM.Models
{
    /// <summary>
    /// Customer bound to the UI; each setter raises PropertyChanged only on a real change.
    /// </summary>
    public class Customer : NotificationObject
    {
        private string code;
        public string Code
        {
            get { return code; }
            set
            {
                // String != compares by value, so null and "" count as different and raise a
                // change.
                if (code != value)
                {
                    code = value;
                    // The lambda's member name, here "Code", becomes the PropertyChanged name.
                    RaisePropertyChanged(() => Code);
                }
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        private string mobile;
        public string Mobile
        {
            get { return mobile; }
            set
            {
                if (mobile != value)
                {
                    mobile = value;
                    RaisePropertyChanged(() => Mobile);
                }
            }
        }

        private string logo;
        public string Logo
        {
            get { return logo; }
            set
            {
                if (logo != value)
                {
                    logo = value;
                    RaisePropertyChanged(() => Logo);
                }
            }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set
            {
                if (address != value)
                {
                    address = value;
                    RaisePropertyChanged(() => Address);
                }
            }
        }

        /// <summary>
        /// Copies every field from another customer, so an instance that views are bound to can be
        /// updated in place.
        /// </summary>
        public void Fill(Customer customer)
        {
            // For example, filling from a customer that differs only in Name raises a single
            // PropertyChanged, for "Name".
            Code = customer.Code;
            Name = customer.Name;
            Mobile = customer.Mobile;
            Logo = customer.Logo;
            Address = customer.Address;
        }
    }
}
