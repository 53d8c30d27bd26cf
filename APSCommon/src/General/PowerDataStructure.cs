using System;

namespace PowerDataStructure
{
    public enum SystemState { On, Sleep, Hibernate, Off, na }

    public enum MeState { M0, M3, MOff, na }

    public enum PgState { Good, Bad, na }

    public enum DeepSleepState { DeepSx, NotDeepSx, na }

    public enum S0IxState { S0i0, S0i3, na }

    public enum PlatformType
    {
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
