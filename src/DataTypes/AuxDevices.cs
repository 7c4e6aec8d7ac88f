/*
 * Holds the fixed table of known bus devices as static fields and exposes them through a single
 * instance built by the private constructor, reached through Get() and the static lookups. Has and
 * Get scan that instance's enumerator in yield order. They compare the byte value or the exact,
 * case-sensitive name and stop at the first match. A lookup that misses returns a newly built
 * placeholder device instead of null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BeldaRix.DataTypes
{
    public class AuxDevices : IEnumerable<AuxDevice>
    {
        /// <summary>
        /// Yield order is also the search order for Has and Get. Every value and every name in this
        /// table is distinct, so the order affects only how soon a match is found.
        /// </summary>
        public IEnumerator<AuxDevice> GetEnumerator()
        {
            yield return AuxDevices.AZM;
            yield return AuxDevices.ALT;
            yield return AuxDevices.FOCUSER;
            yield return AuxDevices.NXS_HC;
            yield return AuxDevices.SS;
            yield return AuxDevices.GPS;
            yield return AuxDevices.RTC;
            yield return AuxDevices.SSA_CAMERA;
            yield return AuxDevices.WIFI;
            yield return AuxDevices.POWER;
            yield return AuxDevices.DCP;
            yield return AuxDevices.SSI_BOX;
            yield return AuxDevices.LAMP;
            yield return AuxDevices.RA_SENSOR;
            yield return AuxDevices.DEC_SENSOR;
            yield return AuxDevices.AG_SENSOR;
            yield return AuxDevices.NEX_REMOTE;
            yield return AuxDevices.PHONE_APP;
            yield return AuxDevices.PTE;
        }
        /// <summary>
        /// Private, so the static devices field is the only instance.
        /// </summary>
        private AuxDevices() { }
        public static AuxDevices Get() { return AuxDevices.devices; }

        /// <summary>
        /// Each motor axis gets its own AuxMtrCommands instance, and all of them enumerate the same
        /// static command fields.
        /// </summary>
        public static readonly AuxDevice AZM = new AuxDevice(0x10, "AZM", Color.Red, new AuxMtrCommands());
        public static readonly AuxDevice ALT = new AuxDevice(0x11, "ALT", Color.DarkRed, new AuxMtrCommands());
        public static readonly AuxDevice FOCUSER = new AuxDevice(0x12, "FOCUSER", Color.IndianRed, new AuxMtrCommands());
        public static readonly AuxDevice NXS_HC = new AuxDevice(0x0D, "NXS_HC", Color.Green, new AuxNXS215Commands());
        public static readonly AuxDevice SS = new AuxDevice(0x0E, "SS", Color.DarkGreen, new AuxNXW217Commands());
        public static readonly AuxDevice GPS = new AuxDevice(0xB0, "GPS", Color.HotPink, new AuxGpsCommands());
        public static readonly AuxDevice RTC = new AuxDevice(0xB2, "RTC", Color.LightCoral, new AuxRtcCommands());
        public static readonly AuxDevice SSA_CAMERA = new AuxDevice(0xB4, "SSA_CAMERA", Color.Salmon, new AuxSSCommands());
        public static readonly AuxDevice WIFI = new AuxDevice(0xB5, "WIFI", Color.Indigo, new AuxWifiCommands());
        public static readonly AuxDevice POWER = new AuxDevice(0xB6, "POWER", Color.Goldenrod, new AuxPowerCommands());
        public static readonly AuxDevice DCP = new AuxDevice(0xB7, "DCP", Color.Yellow, new AuxDcpCommands());
        /// <summary>
        /// Built without a command set, as are NEX_REMOTE and PHONE_APP.
        /// </summary>
        public static readonly AuxDevice SSI_BOX = new AuxDevice(0xB8, "SSI_BOX", Color.SeaGreen); 
        public static readonly AuxDevice LAMP = new AuxDevice(0xBF, "LAMP", Color.Gold, new AuxLampCommands());
        public static readonly AuxDevice RA_SENSOR = new AuxDevice(0x30, "RA_SENSOR", Color.Blue, new AuxATL300_400Commands());
        public static readonly AuxDevice DEC_SENSOR = new AuxDevice(0x31, "DEC_SENSOR", Color.DarkBlue, new AuxATL300_400Commands());
        public static readonly AuxDevice AG_SENSOR = new AuxDevice(0x32, "AG_SENSOR", Color.DodgerBlue, new AuxATL300_400Commands());
        public static readonly AuxDevice NEX_REMOTE = new AuxDevice(0x22, "NEX_REMOTE", Color.DarkOliveGreen);
        public static readonly AuxDevice PHONE_APP = new AuxDevice(0x20, "PHONE_APP", Color.ForestGreen); 
        public static readonly AuxDevice PTE = new AuxDevice(0x00, "PTE", Color.BlueViolet, new AuxPteCommands());
        public static bool Has(byte value) { foreach (AuxDevice item in AuxDevices.devices) { if (item.value == value) return true; } return false; }
        public static bool Has(string name) { foreach (AuxDevice item in AuxDevices.devices) { if (item.name == name) return true; } return false; }

        /// <summary>
        /// On a miss, Get(0x5A) returns a new black device named "UNKNOWN: 5A". X2 pads to two
        /// uppercase hex digits, so 0x0B gives "UNKNOWN: 0B". Each miss allocates a fresh object,
        /// so two misses never return the same reference.
        /// </summary>
        public static AuxDevice Get(byte value) { foreach (AuxDevice item in AuxDevices.devices) { if (item.value == value) return item;} return new AuxDevice(value, "UNKNOWN: " + value.ToString("X2"), Color.Black); }
        /// <summary>
        /// A miss yields value 0x00, the same byte PTE uses, so only the name tells this
        /// placeholder apart from PTE.
        /// </summary>
        public static AuxDevice Get(string name) { foreach (AuxDevice item in AuxDevices.devices) { if (item.name == name) return item;} return new AuxDevice(0x00, "UNKNOWN: " + name, Color.Black); }

        /// <summary>
        /// Initialized after the device fields, and the iterator reads those fields only when it
        /// runs, so every lookup sees all devices.
        /// </summary>
        private static AuxDevices devices = new AuxDevices();
 
        private System.Collections.IEnumerator GetEnumeratorPrivate()
        { return GetEnumerator(); }
        
        /// <summary>
        /// Non-generic enumeration is routed through here to the generic iterator, so both views
        /// yield the same sequence.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        { return GetEnumeratorPrivate(); }

    }
}
