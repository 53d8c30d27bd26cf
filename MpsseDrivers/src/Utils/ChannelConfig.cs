/*
 * Holds the channel settings handed by ref to SPI_InitChannel, with the fields marshaled in
 * declaration order, so reordering them changes what the native side reads. SpiMode, ChipSelect
 * and ChipSelectActiveState each edit their own bits of ConfigOptions in place: bits 0–1, bits 2–4
 * and bit 5.
 */
using System;

namespace MpsseDrivers.Utils
{
  public enum SpiMode
  {
    SpiMode0 = 0x0,
    SpiMode1 = 0x1,
    SpiMode2 = 0x2,
    SpiMode3 = 0x3
  }

  public enum ChipSelect
  {
    FlashChip1 = 0x0C,
    FlashChip2 = 0x10,
    DummyFlashChip = 0x0
  }

  public struct ChannelConfig
  {
    /// <summary>
    /// At the limit of 30000 kHz, ClockRate becomes 30,000,000, which still fits a uint.
    /// </summary>
    private const uint LIMIT_CLOCK_RATE_K_HZ = 30000;

    public uint ClockRate;
    public byte LatencyTimer;
    public uint ConfigOptions;
    public uint Pins;
    public ushort Reserved;

    public SpiMode SpiMode
    {
      get
      {
        return (SpiMode)(ConfigOptions & 0x3u);
      }
      set
      {
        // Clears only the two mode bits.
        ConfigOptions &= ~0x3u;
        ConfigOptions |= (uint)value;
      }
    }

    public ChipSelect ChipSelect
    {
      get
      {
        return (ChipSelect)(ConfigOptions & 0x1Cu);
      }
      set
      {
        ConfigOptions &= ~0x1Cu;
        ConfigOptions |= (uint)value;
      }
    }

    public bool ChipSelectActiveState
    {
      get
      {
        // Reads bit 5 alone, whatever the higher bits hold.
        var activeStateBit = (ConfigOptions >> 5) & 1u;
        // A set bit 5 reads as false, so the stored bit is the inverse of the property.
        return activeStateBit != 1u;
      }
      set
      {
        if (!value)
        {
          ConfigOptions |= 0x20u;
        }
        else
        {
          ConfigOptions &= ~0x20u;
        }
      }
    }

    public uint ClockRateKhz
    {
      get
      {
        // The division is integer, so a ClockRate of 1500 reads back as 1 kHz.
        return ClockRate/1000u;
      }
      set
      {
        if (value > LIMIT_CLOCK_RATE_K_HZ)
        {
          throw new Exception("Error:Clock rate value is not valid");
        }
        
        ClockRate = value*1000u;
      }
    }

    /// <summary>
    /// Builds the same word the three setters would produce; for example, SpiMode3, FlashChip2 and
    /// false give 0x3 | 0x10 | 0x20 = 0x33.
    /// </summary>
    public static uint SetConfigOptions(SpiMode spiMode, ChipSelect chipSelect, bool chipSelectActiveState)
    {
      var configOptions = (uint)spiMode | (uint)chipSelect;
      if (!chipSelectActiveState)
      {
        configOptions |=  0x20u;
      }
      return configOptions;
    }
  }
}
