// Stand-in for Plugin.DeviceInfo (not served): the device facts come from this machine's OS, whose
// platform is none the plugin names (Unknown).
using System;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform { Unknown }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        string Version { get; }
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new MachineDeviceInfo();
    }

    class MachineDeviceInfo : IDeviceInfo
    {
        public string Id => Environment.MachineName;
        public string Model => RuntimeInformation.OSDescription;
        public string Version => Environment.OSVersion.Version.ToString();

        public Platform Platform => Platform.Unknown;
    }
}
