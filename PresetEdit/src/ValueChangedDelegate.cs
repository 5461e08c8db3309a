/*
 * Callback signatures used by controls: each passes the value's numeric index and the new value as
 * a bool, double or uint.
 */
using System;
using PresetEdit;

namespace PresetEdit
{
    public class ValueChangedDelegate
    {
        public delegate void ValueChangedBool(uint nValueIndex, bool bValue);
        public delegate void ValueChangedDouble(uint nValueIndex, double dValue);
        public delegate void ValueChangedUint(uint nValueIndex, UInt32 nValue);
    }
}
