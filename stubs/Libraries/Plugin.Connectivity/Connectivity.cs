// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity). The app only imports these namespaces
// and calls nothing, so each holds one placeholder type to make the namespace exist.
namespace Plugin.Connectivity
{
    /// <summary>Placeholder: the app never reads CrossConnectivity.Current.</summary>
    public static class CrossConnectivity { }
}

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>Placeholder: the app never uses IConnectivity.</summary>
    public interface IConnectivity { }
}
