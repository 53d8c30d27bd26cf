/*
 * Exposes the native libMPSSE SPI calls as static methods and turns each returned status other
 * than OK into an exception. The static constructor initializes the library once. Callers then
 * count channels, open one to get a handle and initialize it with a ChannelConfig. After that they
 * move bytes with Read and Write, and finally close the channel and call CleanUp. Each status is
 * cast to FtcStatus and checked by ThrowExceptionIfNeeded, which fetches the message text from
 * ftcspi.dll. Several methods also drive GPIO lines through FT_WriteGPIO using fixed direction and
 * value bytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using FtcDrivers.Wrappers;
using MpsseDrivers.Utils;

namespace MpsseDrivers
{
  public static class MpsseSpiWrapper
  {
    #region Constants
    /// <summary>
    /// These are option bits OR-ed into the last argument of SPI_Read and SPI_Write; the begin and
    /// end bits combine freely, so 0x2 | 0x4 = 0x6.
    /// </summary>
    private const uint READ_WRITE_IN_BITS = 0x1;
    private const uint READ_WRITE_IN_BYTES = 0x0;
    private const uint ASSERT_BEFORE_BEGIN = 0x2;
    private const uint ASSERT_AFTER_END = 0x4;
    private const uint DEFAULT_PINS_VALUE = 0x0;
    private const string LIB_DLL_NAME = "libMPSSE.dll";
    private const string FTC_DLL_NAME = "ftcspi.dll";
    private const CallingConvention CALLING_CONVENTION = CallingConvention.Cdecl;
    #endregion
    #region Locker
    /// <summary>
    /// Guards only the two channel enumeration calls; opening, transfers and GPIO writes are not
    /// serialized by it.
    /// </summary>
    private static readonly object _locker;
    #endregion

    #region Libmpsse DLL Communication
    [DllImport(LIB_DLL_NAME, EntryPoint = "Init_libMPSSE")]
    private static extern void Init_libMPSSE();

    [DllImport(LIB_DLL_NAME, EntryPoint = "Cleanup_libMPSSE")]
    private static extern void Cleanup_libMPSSE();

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_GetNumChannels", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_GetNumChannels(out uint numChannels);

    [DllImport(LIB_DLL_NAME, CharSet = CharSet.Ansi, EntryPoint = "SPI_GetChannelInfo", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_GetChannelInfo(uint index, out FtDeviceListInfo channelInfo);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_OpenChannel", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_OpenChannel(uint index, out uint deviceHandle);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_InitChannel", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_InitChannel(uint deviceHandle, ref ChannelConfig config);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_CloseChannel", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_CloseChannel(uint deviceHandle);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_Read", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_Read(uint deviceHandle, byte[] buffer, uint sizeToRead, out uint readSize, uint readOption);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_Write", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_Write(uint deviceHandle, byte[] buffer, uint sizeToWrite, out uint writtenSize, uint writeOption);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_IsBusy", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_IsBusy(uint deviceNameIndex, out bool state);

    [DllImport(LIB_DLL_NAME, EntryPoint = "SPI_ChangeCS", CallingConvention = CALLING_CONVENTION)]
    private static extern uint SPI_ChangeCS(uint deviceNameIndex, uint configOption);

    [DllImport(FTC_DLL_NAME, EntryPoint = "SPI_GetErrorCodeString")]
    private static extern uint SPI_GetErrorCodeString(string language, uint statusCode, byte[] pErrorMessage, uint bufferSize);

    [DllImport(LIB_DLL_NAME, EntryPoint = "FT_WriteGPIO", CallingConvention = CALLING_CONVENTION)]
    private static extern uint FT_WriteGPIO(uint deviceNameIndex, byte directions, byte values);   
    #endregion

    /// <summary>
    /// Runs once, before the first use of any member, so the library is initialized before any
    /// channel call.
    /// </summary>
    static MpsseSpiWrapper()
    {
      _locker = new object();
      Init_libMPSSE();
    }

    #region Private Methods
    /// <summary>
    /// Returns at once for OK. Otherwise it builds "Status Code(name) - message" from a 300-byte
    /// buffer decoded as ASCII, then cuts everything from the first NUL, which drops the unused
    /// tail of the buffer. The error-string call's own status is not checked.
    /// </summary>
    private static void ThrowExceptionIfNeeded(FtcStatus status)
    {
      if (status == FtcStatus.OK)
      {
        return;
      }

      var buffer = new byte[300];
      var exceptionStr = "Status Code(" + status + ") - ";
      SPI_GetErrorCodeString("EN", (uint) status, buffer, 300);
      exceptionStr += Encoding.ASCII.GetString(buffer);
      var endIndex = exceptionStr.IndexOf('\0');
      if (endIndex >= 0)
      {
        exceptionStr = exceptionStr.Substring(0, endIndex);
      }
      throw new Exception("Error: " + exceptionStr);
    }
    #endregion

    #region Public Methods
    public static uint GetConnectedChannelsNum()
    {
      uint numChannels;
      FtcStatus ftstatus;
      lock (_locker)
      {
        ftstatus = (FtcStatus)SPI_GetNumChannels(out numChannels);
      }
      ThrowExceptionIfNeeded(ftstatus);
      return numChannels;
    }
    
    public static FtDeviceListInfo GetChannelInfo(uint index)
    {
      FtDeviceListInfo channelInfo;
      FtcStatus status;
      lock (_locker)
      {
        status = (FtcStatus)SPI_GetChannelInfo(index, out channelInfo);
      }
      ThrowExceptionIfNeeded(status);
      return channelInfo;
    }

    /// <summary>
    /// The returned handle is what every later call on this channel takes as handleAddress.
    /// </summary>
    public static uint OpenChannel(uint index)
    {
      uint deviceHandle;
      var status = (FtcStatus) SPI_OpenChannel(index, out deviceHandle);
      ThrowExceptionIfNeeded(status);
      return deviceHandle;
    }

    /// <summary>
    /// Overwrites Pins with 0 and LatencyTimer with 255 before the call; because the struct is
    /// passed by ref, the caller's copy keeps those values afterwards.
    /// </summary>
    public static void InitChannel(uint handleAddress, ref ChannelConfig channelConfig)
    {
      channelConfig.Pins = DEFAULT_PINS_VALUE;
      channelConfig.LatencyTimer = 255;
      var status = (FtcStatus) SPI_InitChannel(handleAddress, ref channelConfig);
      ThrowExceptionIfNeeded(status);
    }

    /// <summary>
    /// Writes direction 0x0F with value 0x0B; SpiCloseBuffer and CloseChannel write 0x0F to return
    /// the lines to their other state.
    /// </summary>
    public static void SpiOpenBuffer(uint handleAddress)
    {
        var status = (FtcStatus)FT_WriteGPIO(handleAddress, 0x0F, 0x0B);
        ThrowExceptionIfNeeded(status);
    }

    public static void SpiCloseBuffer(uint handleAddress)
    {
        var status = (FtcStatus)FT_WriteGPIO(handleAddress, 0x0F, 0x0F);
        ThrowExceptionIfNeeded(status);
    }

    public static void CloseChannel(uint handleAddress)
    {
        // The GPIO lines are set back to 0x0F before the channel is closed; the channel is closed
        // even if that write fails, and the write's error is reported first.
        var status = (FtcStatus)FT_WriteGPIO(handleAddress, 0x0F, 0x0F);
        var closeStatus = (FtcStatus)SPI_CloseChannel(handleAddress);
        ThrowExceptionIfNeeded(status);
        ThrowExceptionIfNeeded(closeStatus);
    }

    /// <summary>
    /// Always sets the end bit and adds the begin bit only when isWriteRead is false: true gives
    /// 0x4 and false gives 0x6. So Write(..., true) followed by Read(..., true) puts begin on the
    /// write and end on the read.
    /// </summary>
    public static uint Read(uint handleAddress, byte[] readBytes, uint count, bool isWriteRead)
    {
      uint sizeTransferred;
      var optionsBitMap = ASSERT_AFTER_END;
      if (!isWriteRead)
      {
        optionsBitMap |= ASSERT_BEFORE_BEGIN;
      }
      var status = (FtcStatus) SPI_Read(handleAddress, readBytes, count, out sizeTransferred, optionsBitMap);
      ThrowExceptionIfNeeded(status);
      return sizeTransferred;
    }

    /// <summary>
    /// Mirrors Read: it always sets the begin bit and adds the end bit only for a standalone write,
    /// so true gives 0x2 and false gives 0x6.
    /// </summary>
    public static uint Write(uint handleAddress, byte[] bytesToWrite, uint count, bool isWriteRead )
    {
      uint sizeTransferred;
      var optionsBitMap = ASSERT_BEFORE_BEGIN;
      if (!isWriteRead)
      {
        optionsBitMap |= ASSERT_AFTER_END;
      }
      var status = (FtcStatus) SPI_Write(handleAddress, bytesToWrite, count, out sizeTransferred, optionsBitMap);
      ThrowExceptionIfNeeded(status);
      return sizeTransferred;
    }

    /// <summary>
    /// Frames two buffers as one transfer, with the begin bit only on the first write and the end
    /// bit only on the second. If the first write fails, the exception is thrown before the second
    /// is sent. The result is the sum of both reported sizes.
    /// </summary>
    public static uint WriteAfterWrite(uint handleAddress, byte[] firstBytesToWrite, uint firstCount,
                                           byte[] secondBytesToWrite, uint secondCount)
    {
        uint sizeTransferredFirst, sizeTransferredSecond;
        var status = (FtcStatus)SPI_Write(handleAddress, firstBytesToWrite, firstCount, out sizeTransferredFirst, ASSERT_BEFORE_BEGIN);
        ThrowExceptionIfNeeded(status);
        status = (FtcStatus)SPI_Write(handleAddress, secondBytesToWrite, secondCount, out sizeTransferredSecond, ASSERT_AFTER_END);
        ThrowExceptionIfNeeded(status);
        return sizeTransferredFirst + sizeTransferredSecond;
    }

    /// <summary>
    /// Only ConfigOptions is passed on, and the struct itself is left unchanged.
    /// </summary>
    public static void ChangeCs(uint handleAddress, ref ChannelConfig channelConfig)
    {
      var status = (FtcStatus)SPI_ChangeCS(handleAddress, channelConfig.ConfigOptions);
      ThrowExceptionIfNeeded(status);
    }

    /// <summary>
    /// The static constructor runs only once, so Init_libMPSSE is not called again after this in
    /// the same process.
    /// </summary>
    public static void CleanUp()
    {
      Cleanup_libMPSSE();
    }

    /// <summary>
    /// Writes 0x0E and then 0x0F with the same direction byte, leaving the lines at 0x0F; if the
    /// first write fails, the second is skipped.
    /// </summary>
    public static void FpgaReset(uint handleAddress)
    {
      var status = (FtcStatus)FT_WriteGPIO(handleAddress, 0x0f, 0x0E);
      ThrowExceptionIfNeeded(status);
      status = (FtcStatus)FT_WriteGPIO(handleAddress, 0x0f, 0x0F);
      ThrowExceptionIfNeeded(status);
    }
    #endregion
  }
}
