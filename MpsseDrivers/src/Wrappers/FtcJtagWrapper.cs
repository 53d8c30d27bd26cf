/*
 * Plays an SVF file into the JTAG chain through the native FTCJTAG library. UpdateFpgaCode parses
 * the whole file into statements first, then opens and initializes the device and hands the
 * statements to Play. Play keeps one ScanData per scan kind, so header, trailer and repeated
 * values persist between statements. Each SIR or SDR joins header, data and trailer bits into one
 * buffer and shifts it with JTAG_Write, or with JTAG_WriteRead when an expected TDO must be
 * checked under its mask. Helpers convert between SVF hex text and the LSB-first buffers, and any
 * failure is raised as an exception naming the file and statement line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace FtcDrivers.Wrappers
{
  /// <summary>
  /// Wrapper over FTCJTAG with an SVF player, used to load the FPGA through the APS "A" chip.
  /// Scan buffers hold bit 0 of byte 0 as the first bit shifted, which is the rightmost SVF hex
  /// digit's low bit.
  /// </summary>
  public static class FtcJtagWrapper
  {
    #region Constants
    private const string DLL_NAME = "ftcjtag.dll";
    /// <summary>
    /// Passed once to JTAG_InitDevice; FREQUENCY statements do not change it.
    /// </summary>
    private const uint CLOCK_DIVISOR = 5;
    // FTCJTAG TAP controller states
    private const uint TEST_LOGIC_STATE = 1;
    private const uint RUN_TEST_IDLE_STATE = 2;
    private const uint PAUSE_TEST_DATA_REGISTER_STATE = 3;
    private const uint PAUSE_INSTRUCTION_REGISTER_STATE = 4;
    /// <summary>
    /// For scans longer than this many bits, the hex values are left out of a mismatch message to
    /// keep it short.
    /// </summary>
    private const int MAX_HEX_IN_MESSAGE = 256;
    #endregion

    #region Types
    /// <summary>
    /// An open FTCJTAG device.
    /// </summary>
    public class DeviceHandle
    {
      /// <summary>
      /// The native handle that JTAG_Open returned.
      /// </summary>
      internal uint Handle;

      internal DeviceHandle(uint handle)
      {
        Handle = handle;
      }
    }

    /// <summary>
    /// What SVF remembers for one of SIR, SDR, HIR, HDR, TIR, TDR; TDO is never remembered.
    /// </summary>
    private class ScanData
    {
      /// <summary>
      /// -1 marks a kind that was never given, so its first statement always counts as a length
      /// change; a negative length adds no bits to a scan.
      /// </summary>
      public int Length = -1;
      public byte[] Tdi, Tdo, Mask, Smask;
    }
    #endregion

    #region FTCJTAG DLL Communication
    [DllImport(DLL_NAME)]
    private static extern uint JTAG_Open(out uint handle);

    [DllImport(DLL_NAME)]
    private static extern uint JTAG_InitDevice(uint handle, uint clockDivisor);

    [DllImport(DLL_NAME)]
    private static extern uint JTAG_Write(uint handle, [MarshalAs(UnmanagedType.Bool)] bool instructionRegister, uint numBits,
                                          byte[] writeBuffer, uint numBytesToWrite, uint tapControllerState);

    [DllImport(DLL_NAME)]
    private static extern uint JTAG_WriteRead(uint handle, [MarshalAs(UnmanagedType.Bool)] bool instructionRegister, uint numBits,
                                              byte[] writeBuffer, uint numBytesToWrite, byte[] readBuffer,
                                              out uint numBytesReturned, uint tapControllerState);

    [DllImport(DLL_NAME)]
    private static extern uint JTAG_GenerateClockPulses(uint handle, uint numClockPulses);

    /// <summary>
    /// Imported under another name so that the public JTAG_Close can wrap it with a status check.
    /// </summary>
    [DllImport(DLL_NAME, EntryPoint = "JTAG_Close")]
    private static extern uint NativeClose(uint handle);
    #endregion

    #region Public Methods
    public static void JTAG_Close(DeviceHandle handle)
    {
      Check(NativeClose(handle.Handle), "JTAG_Close");
    }

    /// <summary>
    /// Opens the first JTAG device, plays the SVF file and closes it; a TDO mismatch throws with
    /// the line of the statement.
    /// </summary>
    public static void UpdateFpgaCode(string svfFile)
    {
      // The file is parsed before the device is opened, so a malformed file fails without touching
      // hardware.
      var statements = ReadStatements(svfFile);
      uint handle;
      Check(JTAG_Open(out handle), "JTAG_Open");
      try
      {
        Check(JTAG_InitDevice(handle, CLOCK_DIVISOR), "JTAG_InitDevice");
        Play(handle, statements, Path.GetFileName(svfFile));
      }
      catch
      {
        // On failure the device is closed without checking the status, so a close error cannot
        // replace the original exception.
        NativeClose(handle);
        throw;
      }
      JTAG_Close(new DeviceHandle(handle));
    }
    #endregion

    #region SVF Player
    private static void Check(uint status, string call)
    {
      // Any status other than FtcStatus.OK throws, naming the call and the status.
      if ((FtcStatus)status != FtcStatus.OK)
      {
        throw new Exception("Error: " + call + " failed, status " + (FtcStatus)status);
      }
    }

    /// <summary>
    /// Statements (split at ';', comments from "//" or "!" dropped) as tokens, each with its line.
    /// A value in parentheses is one token without its spaces.
    /// </summary>
    private static List<KeyValuePair<int, List<string>>> ReadStatements(string svfFile)
    {
      var statements = new List<KeyValuePair<int, List<string>>>();
      var text = new StringBuilder();
      int lineNumber = 0, startLine = 0;
      var started = false;
      foreach (var rawLine in File.ReadAllLines(svfFile))
      {
        lineNumber++;
        var line = rawLine;
        // Text is cut at "//" and then at "!", so whichever comes first ends the line's code.
        foreach (var comment in new[] { "//", "!" })
        {
          var index = line.IndexOf(comment, StringComparison.Ordinal);
          line = index >= 0 ? line.Substring(0, index) : line;
        }
        // The added space makes each line end act as whitespace, so tokens on adjacent lines never
        // merge.
        foreach (var c in line + " ")
        {
          if (c == ';')
          {
            var tokens = new List<string>();
            // A token is either a whole parenthesized group or a run of characters that are
            // neither whitespace nor parentheses. Spaces and line breaks inside a group are
            // removed, so "TDI (A" and "5)" on two lines become the tokens TDI and (A5).
            foreach (Match match in Regex.Matches(text.ToString(), @"\([^)]*\)|[^\s()]+"))
            {
              tokens.Add(Regex.Replace(match.Value, @"\s", ""));
            }
            // An empty statement, such as a lone ';', is dropped.
            if (tokens.Count > 0)
            {
              statements.Add(new KeyValuePair<int, List<string>>(startLine, tokens));
            }
            text.Clear();
            started = false;
            continue;
          }
          if (!started && !char.IsWhiteSpace(c))
          {
            // A statement's line is the line of its first non-whitespace character, and error
            // messages report that line.
            startLine = lineNumber;
            started = true;
          }
          text.Append(c);
        }
      }
      // Text left after the last ';' is an unterminated statement.
      if (started)
      {
        throw new Exception("Error: " + Path.GetFileName(svfFile) + " line " + startLine + ": statement without ';'");
      }
      return statements;
    }

    private static void Play(uint handle, List<KeyValuePair<int, List<string>>> statements, string fileName)
    {
      // State is fresh for each file: all six kinds start unset, and both end states start at
      // Run-Test/Idle.
      var scans = new Dictionary<string, ScanData>();
      foreach (var name in new[] { "SIR", "SDR", "HIR", "HDR", "TIR", "TDR" })
      {
        scans[name] = new ScanData();
      }
      uint endIr = RUN_TEST_IDLE_STATE, endDr = RUN_TEST_IDLE_STATE;
      foreach (var statement in statements)
      {
        var tokens = statement.Value;
        var command = tokens[0].ToUpperInvariant();
        try
        {
          switch (command)
          {
            case "SIR":
            case "SDR":
            case "HIR":
            case "HDR":
            case "TIR":
            case "TDR":
              // Every scan statement updates its remembered values, but only SIR and SDR shift,
              // using the current header, trailer and end state.
              Update(scans[command], tokens);
              if (command == "SIR")
              {
                Scan(handle, true, scans["HIR"], scans["SIR"], scans["TIR"], endIr);
              }
              else if (command == "SDR")
              {
                Scan(handle, false, scans["HDR"], scans["SDR"], scans["TDR"], endDr);
              }
              break;
            case "ENDIR":
              // Applies to every later SIR until the next ENDIR.
              endIr = TapState(tokens[1]);
              break;
            case "ENDDR":
              endDr = TapState(tokens[1]);
              break;
            case "RUNTEST":
              RunTest(handle, tokens);
              break;
            case "STATE":
              // FTCJTAG moves the TAP itself: each call starts where the last one left it and ends
              // in the state it is given, so the state path needs no call of its own. FREQUENCY
              // keeps the divisor set at open; TRST has no line here.
            case "FREQUENCY":
            case "TRST":
              break;
            default:
              throw new Exception("unsupported statement " + command);
          }
        }
        catch (Exception ex)
        {
          // Any error, including a missing token, is rethrown with the file name and the
          // statement's line, and the original is kept as the inner exception.
          throw new Exception("Error: " + fileName + " line " + statement.Key + ": " + ex.Message, ex);
        }
      }
    }

    private static uint TapState(string name)
    {
      // Maps the four SVF stable state names, case-insensitively, to FTCJTAG's state numbers; any
      // other name throws.
      switch (name.ToUpperInvariant())
      {
        case "RESET": return TEST_LOGIC_STATE;
        case "IDLE": return RUN_TEST_IDLE_STATE;
        case "DRPAUSE": return PAUSE_TEST_DATA_REGISTER_STATE;
        case "IRPAUSE": return PAUSE_INSTRUCTION_REGISTER_STATE;
        default: throw new Exception("unsupported end state " + name);
      }
    }

    /// <summary>
    /// "XXX length [TDI (hex)] [TDO (hex)] [MASK (hex)] [SMASK (hex)]". A new length resets MASK
    /// and SMASK to all ones and needs a TDI, except for headers and trailers, whose TDI is then
    /// all ones (bypass).
    /// </summary>
    private static void Update(ScanData scan, List<string> tokens)
    {
      // The length must be a decimal integer; the tokens after it come in pairs of a keyword and a
      // parenthesized hex value.
      var length = int.Parse(tokens[1], CultureInfo.InvariantCulture);
      var values = new Dictionary<string, string>();
      for (var i = 2; i < tokens.Count; i += 2)
      {
        if (i + 1 >= tokens.Count || !tokens[i + 1].StartsWith("("))
        {
          throw new Exception("expected a (hex) value after " + tokens[i]);
        }
        // A repeated keyword keeps its last value.
        values[tokens[i].ToUpperInvariant()] = tokens[i + 1];
      }
      if (length != scan.Length)
      {
        // On a length change, SIR and SDR need a new TDI. HIR, HDR, TIR and TDR may omit it and
        // then shift all ones, and a zero length needs no TDI.
        if (!values.ContainsKey("TDI") && length > 0 && tokens[0].ToUpperInvariant().StartsWith("S"))
        {
          throw new Exception("TDI is needed when the length changes");
        }
        scan.Length = length;
        // The three fields share one array, which is never written into afterwards because new
        // values replace the reference.
        scan.Tdi = scan.Mask = scan.Smask = Ones(length);
      }
      // TDO is not remembered, so a statement without TDO shifts without comparing.
      scan.Tdo = null;
      foreach (var pair in values)
      {
        // Each value is converted before its keyword is checked, so a bad hex value is reported
        // ahead of an unknown keyword.
        var bits = Hex(pair.Value, length);
        switch (pair.Key)
        {
          case "TDI": scan.Tdi = bits; break;
          case "TDO": scan.Tdo = bits; break;
          case "MASK": scan.Mask = bits; break;
          case "SMASK": scan.Smask = bits; break;
          default: throw new Exception("unknown parameter " + pair.Key);
        }
      }
    }

    /// <summary>
    /// Header bits are shifted first, then the data, then the trailer; TDO is compared under MASK
    /// wherever a TDO was given.
    /// </summary>
    private static void Scan(uint handle, bool instruction, ScanData header, ScanData data, ScanData trailer, uint endState)
    {
      // An unset header or trailer adds nothing. For example, HIR 2, SIR 8 and TIR 3 give 13 bits
      // in 2 bytes.
      var length = Math.Max(header.Length, 0) + data.Length + Math.Max(trailer.Length, 0);
      var size = (length + 7) / 8;
      byte[] tdi = new byte[size], tdo = new byte[size], mask = new byte[size], read = new byte[size];
      var compare = false;
      var offset = 0;
      // The parts are laid end to end from bit 0: header, then data, then trailer.
      foreach (var part in new[] { header, data, trailer })
      {
        if (part.Length <= 0)
        {
          continue;
        }
        CopyBits(part.Tdi, tdi, offset, part.Length);
        // Mask bits of parts without TDO stay 0, so only the parts that gave a TDO are compared.
        if (part.Tdo != null)
        {
          CopyBits(part.Tdo, tdo, offset, part.Length);
          CopyBits(part.Mask, mask, offset, part.Length);
          compare = true;
        }
        offset += part.Length;
      }
      // A zero-length scan makes no device call.
      if (length == 0)
      {
        return;
      }
      if (!compare)
      {
        Check(JTAG_Write(handle, instruction, (uint)length, tdi, (uint)size, endState), "JTAG_Write");
        return;
      }
      uint returned;
      Check(JTAG_WriteRead(handle, instruction, (uint)length, tdi, (uint)size, read, out returned, endState), "JTAG_WriteRead");
      for (var i = 0; i < length; i++)
      {
        // Bit i is in byte i/8 at bit i%8; for example, bit 10 is byte 1, bit 2. The check fails
        // when the read and expected bits differ and the mask bit is set.
        if (((read[i >> 3] ^ tdo[i >> 3]) & mask[i >> 3] & (1 << (i & 7))) != 0)
        {
          var message = "TDO mismatch in " + (instruction ? "SIR" : "SDR") + " at bit " + i;
          if (length <= MAX_HEX_IN_MESSAGE)
          {
            message += ": expected " + ToHex(tdo, length) + ", read " + ToHex(read, length) + ", mask " + ToHex(mask, length);
          }
          throw new Exception(message);
        }
      }
    }

    /// <summary>
    /// "RUNTEST [run_state] [count TCK|SCK] [time SEC] [MAXIMUM time SEC] [ENDSTATE state]": TCK
    /// counts become clock pulses, a minimum time a sleep.
    /// </summary>
    private static void RunTest(uint handle, List<string> tokens)
    {
      for (var i = 1; i < tokens.Count; i++)
      {
        var word = tokens[i].ToUpperInvariant();
        double value;
        // MAXIMUM skips its time and unit, and ENDSTATE skips its state; neither is acted on.
        if (word == "MAXIMUM" || word == "ENDSTATE")
        {
          i += word == "MAXIMUM" ? 2 : 1;
          continue;
        }
        // A token that is not a number, such as the run state, is passed over.
        if (!double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
          continue; // run_state
        }
        var unit = i + 1 < tokens.Count ? tokens[++i].ToUpperInvariant() : "";
        if (unit == "TCK" && value >= 1)
        {
          // A fractional count is truncated, so 2.5 TCK gives 2 pulses; a count below 1 gives
          // none.
          Check(JTAG_GenerateClockPulses(handle, (uint)value), "JTAG_GenerateClockPulses");
        }
        else if (unit == "SEC")
        {
          // Seconds become milliseconds rounded up, so 0.0005 SEC sleeps 1 ms.
          Thread.Sleep((int)Math.Ceiling(value * 1000));
        }
        else if (unit != "TCK" && unit != "SCK")
        {
          throw new Exception("RUNTEST: unexpected " + unit);
        }
      }
    }

    private static byte[] Hex(string value, int length)
    {
      var digits = value.Trim('(', ')');
      var bits = new byte[(length + 7) / 8];
      for (var i = 0; i < digits.Length; i++)
      {
        // Digits are read from the right, and digit i supplies bits 4i to 4i+3. For example,
        // "(1A)" with length 8 gives byte 0x1A.
        var nibble = "0123456789ABCDEF".IndexOf(char.ToUpperInvariant(digits[digits.Length - 1 - i]));
        if (nibble < 0)
        {
          throw new Exception("bad hex value " + value);
        }
        for (var b = 0; b < 4; b++)
        {
          var bit = 4 * i + b;
          if ((nibble >> b & 1) == 0)
          {
            continue;
          }
          // Zero bits beyond the length are allowed, so leading zeros are accepted, but a set bit
          // past the length throws.
          if (bit >= length)
          {
            throw new Exception("value " + value + " is longer than " + length + " bits");
          }
          bits[bit >> 3] |= (byte)(1 << (bit & 7));
        }
      }
      return bits;
    }

    private static byte[] Ones(int length)
    {
      // A negative length gives an empty array.
      var bits = new byte[(Math.Max(length, 0) + 7) / 8];
      for (var i = 0; i < length; i++)
      {
        bits[i >> 3] |= (byte)(1 << (i & 7));
      }
      return bits;
    }

    private static void CopyBits(byte[] source, byte[] target, int offset, int count)
    {
      for (var i = 0; i < count; i++)
      {
        // Only set bits are ORed in, so the target must be zero where the part lands; Scan's newly
        // allocated arrays meet this.
        if ((source[i >> 3] >> (i & 7) & 1) != 0)
        {
          target[(offset + i) >> 3] |= (byte)(1 << ((offset + i) & 7));
        }
      }
    }

    private static string ToHex(byte[] bits, int length)
    {
      var hex = new StringBuilder();
      // Writes the most significant digit first. The top digit covers only the remaining bits; for
      // example, length 6 gives two digits, the first built from bits 4 and 5.
      for (var digit = (length + 3) / 4 - 1; digit >= 0; digit--)
      {
        var nibble = 0;
        for (var b = 0; b < 4 && 4 * digit + b < length; b++)
        {
          nibble |= (bits[(4 * digit + b) >> 3] >> ((4 * digit + b) & 7) & 1) << b;
        }
        hex.Append("0123456789ABCDEF"[nibble]);
      }
      return hex.ToString();
    }
    #endregion
  }
}
