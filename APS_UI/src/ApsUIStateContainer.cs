/*
 * Holds one snapshot of fixture states for display. It stores the platform signal bits and the
 * system state, plus string forms of the deep sleep, ME, S0ix and power-good states, the POST code
 * and five Inex signal values. The enum-backed string properties map the text N/A to each enum's
 * na member and parse any other text case-insensitively, so text naming no member throws. IsSameAs
 * compares two snapshots by their display text. SystemState's setter records whether its latest
 * assignment changed the state.
 */
using System;
using System.Collections;
using PowerDataStructure;
using StateSignalMapping;
using APSCommon.General;

namespace APS_UI
{
    public class ApsUIStateContainer
    {
        
        #region Fields
        /// <summary>
        /// Slot count for Inex1Str to Inex5Str; GetCurrentStates sizes its array with it.
        /// </summary>
        public const int NUM_OF_INEX_SIGNALS = 5;

        private SystemState _systemState;
        private MeState _meState = MeState.na;
        private PgState _pgState = PgState.na;
        private DeepSleepState _deepSleepState;
        private S0IxState _s0ixState;
        #endregion
       
        #region Calc Methods Public
        public Boolean UpdateInexesStr(String[] inexesValue)
        {
            // Null arrays or arrays shorter than five are rejected and leave the properties
            // unchanged; entries past the fifth are ignored.
            if(inexesValue == null || inexesValue.Length < NUM_OF_INEX_SIGNALS)
            {
                return false;
            }
            int i=0;
            Inex1Str = inexesValue[i++];
            Inex2Str = inexesValue[i++];
            Inex3Str = inexesValue[i++];
            Inex4Str = inexesValue[i++];
            Inex5Str = inexesValue[i++];
            return true;
        }
        #endregion

        #region C'Tor
        internal ApsUIStateContainer()
        {
            // Every display string starts as N/A so an unfilled or failed snapshot still renders.
            // PgStateStr reads N/A through the na initialiser of _pgState, while SystemState
            // starts at its enum's default value.
            Inex1Str = "N/A";
            S0IxStateStr = "N/A";
            Inex2Str = "N/A";
            Inex3Str = "N/A";
            Inex4Str = "N/A";
            Inex5Str = "N/A";
            DeepSxStr = "N/A";
            MeStateStr = "N/A";
            SystemPostCodeStr = "N/A";
            PlatformSignals = null;
        }
        #endregion

        #region Calc Methods internal
        /// <summary>
        /// Check if the values of the given container are same as those of this container
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal bool IsSameAs(ApsUIStateContainer value)
        {
            // Compares display strings plus the SystemState value; IsSystemStateChanged is not
            // compared, and the argument must not be null. PlatformSignalsStr is empty when
            // signals are missing, so two containers without signals match on that field.
            return this.S0IxStateStr.Equals(value.S0IxStateStr) &&
                   this.Inex1Str.Equals(value.Inex1Str) &&
                   this.Inex2Str.Equals(value.Inex2Str) &&
                   this.Inex3Str.Equals(value.Inex3Str) &&
                   this.Inex4Str.Equals(value.Inex4Str)&&
                   this.Inex5Str.Equals(value.Inex5Str)&&
                   this.SystemState.Equals(value.SystemState)&&
                   this.MeStateStr.Equals(value.MeStateStr)&&
                   this.PgStateStr.Equals(value.PgStateStr)&&
                   this.SystemPostCodeStr.Equals(value.SystemPostCodeStr)&&
                   this.PlatformSignalsStr.Equals(value.PlatformSignalsStr)&&
                   this.DeepSxStr.Equals(value.DeepSxStr);
        }
        #endregion

        #region Properies Internal
        internal BitArray PlatformSignals { get; set; }
        internal Boolean IsSystemStateChanged { get; set; }

        internal string DeepSxStr
        {
            get
            {
                if (_deepSleepState == DeepSleepState.na)
                {
                    return "N/A";
                }
                return _deepSleepState.ToString();

            }
            set
            {
                if(value == "N/A")
                {
                    _deepSleepState = DeepSleepState.na;
                    return;
                }
                // ignoreCase true lets a name in any case, such as a name from Enum.GetName, parse
                // back. Text naming no member throws ArgumentException.
                _deepSleepState = (DeepSleepState)Enum.Parse(typeof(DeepSleepState), value, true);
            }
        }

        internal string S0IxStateStr
        {
            get
            {
                if (_s0ixState == S0IxState.na)
                {
                    return "N/A";
                }
                return _s0ixState.ToString();

            }
            set
            {
                if(value == "N/A")
                {
                    _s0ixState = S0IxState.na;
                    return;
                }      
                _s0ixState = (S0IxState)Enum.Parse(typeof(S0IxState), value, true);
            }
        }

        internal string PgStateStr
        {
            get
            {
                if (_pgState == PgState.na)
                {
                    return "N/A";
                }
                return _pgState.ToString();

            }
            set
            {
                if(value == "N/A")
                {
                    _pgState = PgState.na;
                    return;
                }
                _pgState = (PgState)Enum.Parse(typeof(PgState), value, true); 
            }
        }

        internal String Inex1Str { get; set; }
        internal String Inex2Str { get; set; }
        internal String Inex3Str { get; set; }
        internal String Inex4Str { get; set; }
        internal String Inex5Str { get; set; }
      

        internal String SystemStateStr
        {
            get
            {
                if(_systemState == SystemState.na)
                {
                    return "N/A";
                }
                return _systemState.ToString();

            }
        }

        internal String MeStateStr
        {
            get
            {
                if (_meState == MeState.na)
                {
                    return "N/A";
                }
                return _meState.ToString();

            }
            set
            {
                if(value=="N/A")
                {
                    _meState = MeState.na;
                    return;
                }
                _meState = (MeState) Enum.Parse(typeof(MeState),value,true);
            }
        }

        internal String SystemPostCodeStr { get; set; }

        internal String PlatformSignalsStr
        {
            get
            {
                if(PlatformSignals==null)
                    return String.Empty;
                // Signals are shown in brackets. Because IsSameAs compares this text, equal bits
                // held in different BitArray instances still match.
                return "(" + Signals.ConvertBitArrayToString(PlatformSignals) + ")";
            }
        }

        internal SystemState SystemState
        {
            get
            {
                return _systemState;
            }
            set
            {
                // The flag reflects only the latest assignment. For example, setting S0 on a
                // container holding another state makes it true, and setting S0 again makes it
                // false.
                if (_systemState != value)
                {
                    _systemState = value;
                    IsSystemStateChanged = true;
                }
                else
                {
                    IsSystemStateChanged =false;
                }
            }
        }
        #endregion
    }
}
