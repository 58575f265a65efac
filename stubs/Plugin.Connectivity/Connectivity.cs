// Stand-in for Plugin.Connectivity (not served): answers from this machine's network interfaces.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Abstractions.IConnectivity Current { get; } = new MachineConnectivity();
    }

    class MachineConnectivity : Abstractions.IConnectivity
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
