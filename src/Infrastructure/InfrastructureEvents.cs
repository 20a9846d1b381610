using Microsoft.Practices.Prism.Events;

namespace StockTraderRI.Infrastructure
{
    /// <summary>
    /// The host publishes the header of the tab that was selected.
    /// </summary>
    public class TabSelectedEvent : CompositePresentationEvent<string>
    {
    }

    /// <summary>
    /// Published around a long task (settling, exporting) so that the host shows, then clears, the
    /// wait cursor.
    /// </summary>
    public class ShowWaitEvent : CompositePresentationEvent<string>
    {
    }
    public class HideWaitEvent : CompositePresentationEvent<string>
    {
    }
}
