using System;
using System.Runtime.InteropServices;

namespace MpsseDrivers.Utils
{
  /// <summary>
  /// The layout must match the native channel info record: four uints, then fixed 16- and
  /// 64-character strings, then the handle.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct FtDeviceListInfo
  {
    public uint Flags;
    public uint Type;
    public uint ID;
    public uint LocId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string SerialNumber;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string Description;
    /// <summary>
    /// Declared as a 32-bit uint, so this layout matches a native handle only where pointers are 32
    /// bits.
    /// </summary>
    public uint ChipHandleAddress; // handle to a device 
  }
}
