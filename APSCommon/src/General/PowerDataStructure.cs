/*
 * Names the platform states that a signal mapping resolves to, and the platform types, each tagged
 * with a display name and whether it has a battery.
 */
using System;

namespace PowerDataStructure
{
    /// <summary>
    /// Each state enum starts with na, the value APS3Driver.GetState falls back to when the mapping
    /// names no state.
    /// </summary>
    public enum SystemState { na, On, Sleep, Hibernate, Off }

    public enum MeState { na, M0, M3, MOff }

    public enum PgState { na, Good, Bad }

    public enum DeepSleepState { na, DeepSx, NotDeepSx }

    public enum S0IxState { na, S0i0, S0i3 }

    public enum PlatformType
    {
        /// <summary>
        /// Desktop is marked without a battery, Mobile with one.
        /// </summary>
        [FieldName("Desktop", false)]
        Desktop,
        [FieldName("Mobile", true)]
        Mobile
    }

    /// <summary>
    /// Names a platform type and tells whether it has a battery.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldNameAttribute : Attribute
    {
        public FieldNameAttribute(string name, bool hasBattery)
        {
            Name = name;
            HasBattery = hasBattery;
        }

        public string Name { get; private set; }
        public bool HasBattery { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
