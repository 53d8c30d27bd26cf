using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace StateSignalMapping
{
    /// <summary>
    /// A platform's signals (their bits in the board's signal register) and, for each state type, the
    /// signal values that make each state. The first state whose conditions all hold is the state.
    /// </summary>
    [XmlRoot("PlatformSignalMapping")]
    public class PlatformSignalMapping
    {
        [XmlElement("Signal")]
        public List<SignalBit> Signals = new List<SignalBit>();

        [XmlElement("States")]
        public List<StateMapping> States = new List<StateMapping>();

        public static PlatformSignalMapping Load(string path)
        {
            using (var reader = XmlReader.Create(File.OpenRead(path), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (PlatformSignalMapping)new XmlSerializer(typeof(PlatformSignalMapping)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The name of the state of type stateType that the signals give, or null when none matches.
        /// </summary>
        public string GetStateName(string stateType, BitArray platformSignals)
        {
            var mapping = States.FirstOrDefault(s => s.Type == stateType);
            if (mapping == null)
            {
                return null;
            }
            var state = mapping.States.FirstOrDefault(s => s.Conditions.All(c => GetSignal(c.Signal, platformSignals) == c.Value));
            return state == null ? null : state.Name;
        }

        private bool GetSignal(string name, BitArray platformSignals)
        {
            var signal = Signals.First(s => s.Name == name);
            return signal.Bit < platformSignals.Length && platformSignals[signal.Bit];
        }
    }

    public class SignalBit
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public int Bit;
    }

    public class StateMapping
    {
        [XmlAttribute]
        public string Type;

        [XmlElement("State")]
        public List<StateCondition> States = new List<StateCondition>();
    }

    public class StateCondition
    {
        [XmlAttribute]
        public string Name;

        [XmlElement("Is")]
        public List<SignalCondition> Conditions = new List<SignalCondition>();
    }

    public class SignalCondition
    {
        [XmlAttribute]
        public string Signal;

        [XmlAttribute]
        public bool Value;
    }

    public static class Signals
    {
        /// <summary>
        /// The bits as 0 and 1, highest first, e.g. bits 0 and 2 set of 4 give "0101".
        /// </summary>
        public static string ConvertBitArrayToString(BitArray bits)
        {
            var result = new StringBuilder();
            for (int i = bits.Length - 1; i >= 0; i--)
            {
                result.Append(bits[i] ? '1' : '0');
            }
            return result.ToString();
        }
    }
}
