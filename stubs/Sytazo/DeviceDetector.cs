// Stand-in for the maker's Sytazo library: device enumeration belongs to the Windows device host,
// so this plain stand-in finds no device.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Windows.Devices
{
    /// <summary>
    /// Lists present devices of a setup class; none here.
    /// </summary>
    public static class DeviceDetector
    {
        public static IEnumerable<DeviceInfo> GetPresentDeviceInfoEnumerable(Guid setupClass, string enumerator)
        {
            return Enumerable.Empty<DeviceInfo>();
        }
    }

    public class DeviceInfo
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// Windows' device setup class GUIDs.
    /// </summary>
    public static class DeviceSetupClasses
    {
        public static readonly Guid GUID_DEVCLASS_MONITOR = new Guid("4d36e96e-e325-11ce-bfc1-08002be10318");
    }
}
