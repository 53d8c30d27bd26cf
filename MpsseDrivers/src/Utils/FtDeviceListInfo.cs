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
    /// Pointer-sized, as the native handle is.
    /// </summary>
    public IntPtr ChipHandleAddress; // handle to a device 
  }
}
