using System;
using System.Runtime.InteropServices;

namespace FtcDrivers.Wrappers
{
  /// <summary>
  /// Static wrapper over the FTDI D2XX calls used for the APS "B" chip: device list, register
  /// access and the EEPROM user area. Every nonzero status is turned into an exception naming it.
  /// </summary>
  public static class FtcUsbWrapper
  {
    #region Constants
    private const string DLL_NAME = "ftd2xx.dll";
    private const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
    private const int APS_DATA_SIZE = 3;
    #endregion

    #region Types
    /// <summary>
    /// One FTDI chip; SerialNumber and Description hold exactly the text, without padding NULs.
    /// </summary>
    public struct FT_DEVICE_LIST_INFO_NODE
    {
      public uint Flags;
      public uint Type;
      public uint ID;
      public uint LocId;
      public char[] SerialNumber;
      public char[] Description;
      public IntPtr ftHandle;
    }

    /// <summary>
    /// An open D2XX chip.
    /// </summary>
    public class NETDeviceHandle
    {
      internal IntPtr Handle;

      internal NETDeviceHandle(IntPtr handle, string serialNumber)
      {
        Handle = handle;
        SerialNumber = serialNumber;
      }

      public string SerialNumber { get; private set; }
    }

    /// <summary>
    /// The native FT_DEVICE_LIST_INFO_NODE: four 32-bit values, 16 and 64 bytes of text, a handle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct NativeNode
    {
      public uint Flags;
      public uint Type;
      public uint ID;
      public uint LocId;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] SerialNumber;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
      public byte[] Description;
      public IntPtr ftHandle;
    }
    #endregion

    #region D2XX DLL Communication
    [DllImport(DLL_NAME)]
    private static extern uint FT_CreateDeviceInfoList(out uint numDevices);

    [DllImport(DLL_NAME)]
    private static extern uint FT_GetDeviceInfoList([In, Out] NativeNode[] list, ref uint numDevices);

    [DllImport(DLL_NAME, CharSet = CharSet.Ansi)]
    private static extern uint FT_OpenEx(string serialNumber, uint flags, out IntPtr handle);

    [DllImport(DLL_NAME)]
    private static extern uint FT_Close(IntPtr handle);

    [DllImport(DLL_NAME)]
    private static extern uint FT_Write(IntPtr handle, byte[] buffer, uint bytesToWrite, out uint bytesWritten);

    [DllImport(DLL_NAME)]
    private static extern uint FT_Read(IntPtr handle, byte[] buffer, uint bytesToRead, out uint bytesReturned);

    [DllImport(DLL_NAME)]
    private static extern uint FT_EE_UASize(IntPtr handle, out uint size);

    [DllImport(DLL_NAME)]
    private static extern uint FT_EE_UARead(IntPtr handle, byte[] data, uint dataLength, out uint bytesRead);

    [DllImport(DLL_NAME)]
    private static extern uint FT_EE_UAWrite(IntPtr handle, byte[] data, uint dataLength);

    [DllImport(DLL_NAME)]
    private static extern uint FT_Rescan();
    #endregion

    #region Private Methods
    private static void ThrowExceptionIfNeeded(uint status, string call)
    {
      if ((FtcStatus)status != FtcStatus.OK)
      {
        throw new Exception("Error: " + call + " failed, status " + (FtcStatus)status);
      }
    }

    private static char[] ToChars(byte[] text)
    {
      var length = Array.IndexOf(text, (byte)0);
      return System.Text.Encoding.ASCII.GetChars(text, 0, length < 0 ? text.Length : length);
    }

    private static void Write(NETDeviceHandle handle, byte[] buffer)
    {
      uint written;
      ThrowExceptionIfNeeded(FT_Write(handle.Handle, buffer, (uint)buffer.Length, out written), "FT_Write");
      if (written != buffer.Length)
      {
        throw new Exception("Error: FT_Write wrote " + written + " of " + buffer.Length + " bytes");
      }
    }

    private static uint UserAreaSize(NETDeviceHandle handle)
    {
      uint size;
      ThrowExceptionIfNeeded(FT_EE_UASize(handle.Handle, out size), "FT_EE_UASize");
      return size;
    }
    #endregion

    #region Public Methods
    public static FT_DEVICE_LIST_INFO_NODE[] FT_NET_GetDeviceInfoList()
    {
      uint count;
      ThrowExceptionIfNeeded(FT_CreateDeviceInfoList(out count), "FT_CreateDeviceInfoList");
      var nodes = new NativeNode[count];
      if (count > 0)
      {
        ThrowExceptionIfNeeded(FT_GetDeviceInfoList(nodes, ref count), "FT_GetDeviceInfoList");
      }
      var list = new FT_DEVICE_LIST_INFO_NODE[Math.Min(count, nodes.Length)];
      for (var i = 0; i < list.Length; i++)
      {
        list[i].Flags = nodes[i].Flags;
        list[i].Type = nodes[i].Type;
        list[i].ID = nodes[i].ID;
        list[i].LocId = nodes[i].LocId;
        list[i].SerialNumber = ToChars(nodes[i].SerialNumber);
        list[i].Description = ToChars(nodes[i].Description);
        list[i].ftHandle = nodes[i].ftHandle;
      }
      return list;
    }

    public static void FT_NET_ReloadAllUsbDrivers()
    {
      ThrowExceptionIfNeeded(FT_Rescan(), "FT_Rescan");
    }

    public static void FT_NET_InitSpecificUSB(string serialNumber, out NETDeviceHandle handle)
    {
      IntPtr nativeHandle;
      ThrowExceptionIfNeeded(FT_OpenEx(serialNumber, FT_OPEN_BY_SERIAL_NUMBER, out nativeHandle), "FT_OpenEx(" + serialNumber + ")");
      handle = new NETDeviceHandle(nativeHandle, serialNumber);
    }

    public static void FT_NET_Close(NETDeviceHandle handle)
    {
      ThrowExceptionIfNeeded(FT_Close(handle.Handle), "FT_Close");
      handle.Handle = IntPtr.Zero;
    }

    /// <summary>
    /// buffer is [opCode, d2, d1, d0], sent as one write.
    /// </summary>
    public static void FT_NET_WriteAPS(NETDeviceHandle handle, byte[] buffer)
    {
      if (buffer == null || buffer.Length != APS_DATA_SIZE + 1)
      {
        throw new ArgumentException("Error: an APS write is 4 bytes: opcode and 3 data bytes");
      }
      Write(handle, buffer);
    }

    /// <summary>
    /// Sends the opcode and returns the 3 bytes the board answers, in the order it sends them.
    /// </summary>
    public static void FT_NET_ReadAPS(NETDeviceHandle handle, byte opCode, out byte[] readBuffer)
    {
      uint read;
      Write(handle, new[] { opCode });
      readBuffer = new byte[APS_DATA_SIZE];
      ThrowExceptionIfNeeded(FT_Read(handle.Handle, readBuffer, APS_DATA_SIZE, out read), "FT_Read");
      if (read != APS_DATA_SIZE)
      {
        throw new Exception("Error: FT_Read returned " + read + " of " + APS_DATA_SIZE + " bytes");
      }
    }

    public static byte[] FT_NET_EEReadUserArea(NETDeviceHandle handle)
    {
      uint read;
      var data = new byte[UserAreaSize(handle)];
      ThrowExceptionIfNeeded(FT_EE_UARead(handle.Handle, data, (uint)data.Length, out read), "FT_EE_UARead");
      Array.Resize(ref data, (int)Math.Min(read, (uint)data.Length));
      return data;
    }

    /// <summary>
    /// Writes the whole user area: data, then zeros up to the user area size.
    /// </summary>
    public static void FT_NET_EEWriteUserArea(NETDeviceHandle handle, byte[] data)
    {
      var area = new byte[UserAreaSize(handle)];
      if (data.Length > area.Length)
      {
        throw new ArgumentException("Error: " + data.Length + " bytes do not fit the " + area.Length + "-byte EEPROM user area");
      }
      Array.Copy(data, area, data.Length);
      ThrowExceptionIfNeeded(FT_EE_UAWrite(handle.Handle, area, (uint)area.Length), "FT_EE_UAWrite");
    }
    #endregion
  }
}
