/*
 * Plain data holders recording controller numbers and the first port number of each controller, in
 * one form keyed by Bdf and a second form keyed by DeviceUniqueId that also holds a CpuId. Each
 * controllers list starts empty rather than null.
 */
using System.Collections.Generic;

namespace ThunderboltControlApp.Models
{
    internal sealed class ControllersInSystemMapping
    {
        public uint LastAllocatedController;
        public uint LastAllocatedPortNum;
        public List<ControllerData> controllers = new List<ControllerData>();
    }

    internal sealed class ControllerData
    {
        public string Bdf;
        public uint ControllerNum;
        public uint FirstPortNum;
    }

    internal sealed class ControllersInSystemMappingV2
    {
        public uint LastAllocatedController;
        public uint LastAllocatedPortNum;
        public int CpuId;
		public List<ControllerDataV2> controllers = new List<ControllerDataV2>();
	}

	internal sealed class ControllerDataV2
	{
        public string DeviceUniqueId;
        public uint ControllerNum;
        public uint FirstPortNum;
    }
}
