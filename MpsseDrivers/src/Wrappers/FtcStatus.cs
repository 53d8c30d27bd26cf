namespace FtcDrivers.Wrappers
{
  /// <summary>
  /// Status codes of the FTDI libraries: 0 to 19 are the D2XX codes, which libMPSSE returns too;
  /// from 20 on are the codes the FTC libraries (FTCJTAG, FTCSPI) add.
  /// </summary>
  public enum FtcStatus : uint
  {
    OK = 0,
    InvalidHandle = 1,
    DeviceNotFound = 2,
    DeviceNotOpened = 3,
    IoError = 4,
    InsufficientResources = 5,
    InvalidParameter = 6,
    InvalidBaudRate = 7,
    DeviceNotOpenedForErase = 8,
    DeviceNotOpenedForWrite = 9,
    FailedToWriteDevice = 10,
    EepromReadFailed = 11,
    EepromWriteFailed = 12,
    EepromEraseFailed = 13,
    EepromNotPresent = 14,
    EepromNotProgrammed = 15,
    InvalidArgs = 16,
    NotSupported = 17,
    OtherError = 18,
    DeviceListNotReady = 19,
    FailedToCompleteCommand = 20,
    FailedToSynchronizeDeviceMpsse = 21,
    InvalidDeviceNameIndex = 22,
    NullDeviceNameBufferPointer = 23,
    DeviceNameBufferTooSmall = 24,
    InvalidDeviceName = 25,
    InvalidLocationId = 26,
    DeviceInUse = 27,
    TooManyDevices = 28,
    InvalidClockDivisor = 29,
    NullWriteDataBufferPointer = 30,
    NullReadDataBufferPointer = 31,
    InvalidNumberBits = 32,
    NumberBytesTooSmall = 33,
    InvalidTapControllerState = 34
  }
}
