/*
 * Prism events, each carrying a Customer, that the event aggregator looks up by type to share
 * customer changes.
 */
using Microsoft.Practices.Prism.Events;

namespace com.rentalia.Modules.ExprCRM.Models
{
    public class AddNewCustomerEvent : CompositePresentationEvent<Customer>
    {
    }
    public class UpdateCustomerEvent : CompositePresentationEvent<Customer>
    {
    }
    public class RemoveCustomerEvent : CompositePresentationEvent<Customer>
    {
    }
}
