using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;

namespace com.rentalia.Modules.ExprCRM.Models
{
    /// <summary>
    /// Prism events carrying the ticket that was added, changed or removed.
    /// </summary>
    public class AddNewExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
    public class UpdateExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
    public class RemoveExprTicketEvent : CompositePresentationEvent<ExprTicket>
    {
    }
}
