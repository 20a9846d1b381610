/*
 * Extends Customer with a count and a price total; each setter stores the value and raises a
 * change notification for that property only when the new value differs from the stored one.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace com.rentalia.Modules.ExprCRM.Models
{
    public class TodayTotalCustom : Customer
    {
        int todayCount;
        public int TodayCount
        {
            get { return todayCount; }
            set { if (todayCount != value) { todayCount = value; RaisePropertyChanged(() => TodayCount); } }
        }

        double todayTotalPrice;
        public double TodayTotalPrice
        {
            get { return todayTotalPrice; }
            set { if (todayTotalPrice != value) { todayTotalPrice = value; RaisePropertyChanged(() => TodayTotalPrice); } }
        }
    }
}
