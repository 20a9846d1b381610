/*
 * Holds one price entry (code, barcode, address, and a first-weight price plus a rate for weight
 * beyond it) as a bindable object. Each setter raises a property change only when the value
 * differs, and OperType raises none. Default and Fill assign every property through those setters
 * and then raise ChangedEventHandler once, so listeners get one coarse notice after a bulk change.
 * CountPrice turns a weight into a charge using the same fields.
 */
using System;

using Microsoft.Practices.Prism.ViewModel;
using System.Linq.Expressions;

namespace com.rentalia.Modules.ExprCRM.Models
{
    public class RefPrice : NotificationObject
    {
        private string code;
        public OperTypes OperType { get; set; }
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;
                    RaisePropertyChanged(() => this.Code);
                }
            }
        }

        private string barcode;
        public string Barcode
        {
            get { return barcode; }
            set
            { 
                if (barcode != value)
                { 
                    barcode = value;
                    this.RaisePropertyChanged(() => this.Barcode);
                }
            }
        }
        private string address;
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                if (address != value)
                {
                    address = value;
                    RaisePropertyChanged(() => Address);
                }
            }
        }

        private double firstKG;
        public double FirstKG
        {
            get
            {
                return firstKG;
            }
            set
            {
                if (firstKG != value)
                {
                    firstKG = value;
                    RaisePropertyChanged(() => FirstKG);
                }
            }
        }

        private double firstPrice;
        public double FirstPrice
        {
            get
            {
                return firstPrice;
            }
            set
            {
                if (firstPrice != value)
                {
                    firstPrice = value;
                    RaisePropertyChanged(() => FirstPrice);
                }
            }
        }

        private double remainKG;
        public double RemainKG
        {
            get
            {
                return remainKG;
            }
            set
            {
                if (remainKG != value)
                {
                    remainKG = value;
                    RaisePropertyChanged(() => RemainKG);
                }
            }
        }

        private double remainPrice;
        public double RemainPrice
        {
            get
            {
                return remainPrice;
            }
            set
            {
                if (remainPrice != value)
                {
                    remainPrice = value;
                    RaisePropertyChanged(()=>RemainPrice);
                }
            }
        }
        /// <summary>
        /// The first FirstKG cost FirstPrice flat, and a weight at or below FirstKG costs just
        /// FirstPrice. The rest is charged at RemainPrice per RemainKG, and the extra money, not
        /// the weight, is rounded up to a whole unit. With the defaults (1, 10.0, 1.0, 1.0), 3.2
        /// gives 10 + ceil(2.2) = 13. With RemainKG 0.5 and RemainPrice 2, 1.3 gives 10 + ceil(0.3
        /// * 4) = 12.
        /// </summary>
        public double CountPrice(double weight)
        {
            double extraWeight = weight - FirstKG;
            if (extraWeight < 0)
                extraWeight = 0;
            return FirstPrice + Math.Ceiling(extraWeight*(RemainPrice/remainKG));
        }

        public void Default()
        {
            // Code and Address become empty but Barcode becomes null. The barcode handler treats a
            // null Barcode as a sign to draw a fresh Code.
            Code = "";
            this.Barcode = null;
            Address = "";
            FirstKG = 1;
            FirstPrice = 10.0;
            RemainKG = 1.0;
            RemainPrice = 1.0;
            OperType = OperTypes.None;
            RaiseChangedEvent();
        }


        /// <summary>
        /// Copies every value from price, including OperType, and throws on a null price. The
        /// single change event fires only after all fields are copied.
        /// </summary>
        public void Fill(RefPrice price)
        {
            Code = price.Code;
            this.Barcode = price.Barcode;
            Address = price.Address;
            FirstKG = price.FirstKG;
            FirstPrice = price.FirstPrice;
            RemainKG = price.RemainKG;
            RemainPrice = price.RemainPrice;
            OperType = price.OperType;
            RaiseChangedEvent();
        }

        /// <summary>
        /// This event is raised only by Default and Fill, never by a single setter.
        /// </summary>
        public event EventHandler ChangedEventHandler;
        private void RaiseChangedEvent()
        {
            if (ChangedEventHandler != null)
                ChangedEventHandler(this, EventArgs.Empty);
        }
    }
}
