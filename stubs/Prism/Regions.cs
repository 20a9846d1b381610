// Stand-in for Prism 4's region manager: the view models take one and call nothing on it.
namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionManager
    {
    }

    /// <summary>
    /// What a host hands in as the IRegionManager.
    /// </summary>
    public class RegionManager : IRegionManager
    {
    }
}
