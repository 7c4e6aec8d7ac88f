/*
 * Defines the real-time clock's getters and setters for date, year and time, plus a version query,
 * yielded with all getters before the setters.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxRtcCommands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxRtcCommands.GET_DATE;
            yield return AuxRtcCommands.GET_YEAR;
            yield return AuxRtcCommands.GET_TIME;
            yield return AuxRtcCommands.SET_DATE;
            yield return AuxRtcCommands.SET_YEAR;
            yield return AuxRtcCommands.SET_TIME;
            yield return AuxRtcCommands.GET_VERSION;
        }

        /// <summary>
        /// GET_DATE and GET_YEAR reuse the GPS set's DATE and YEAR codes, 0x03 and 0x04, with the
        /// same layouts.
        /// </summary>
        public static readonly AuxCommand GET_DATE = new AuxCommand(0x03, "GET_DATE", "8 bit month, 8 bit day");
        public static readonly AuxCommand GET_YEAR = new AuxCommand(0x04, "GET_YEAR", "16 bit year");
        /// <summary>
        /// A 32-bit count of seconds from the stated epoch, so 86400 is one day after it.
        /// </summary>
        public static readonly AuxCommand GET_TIME = new AuxCommand(0x33, "GET_TIME", "32 bit time in second since March 1st 2000");
        /// <summary>
        /// Each setter is its getter's code with bit 0x80 set: 0x03 becomes 0x83, 0x04 becomes
        /// 0x84, and 0x33 becomes 0xB3.
        /// </summary>
        public static readonly AuxCommand SET_DATE = new AuxCommand(0x83, "SET_DATE", "8 bit month, 8 bit day");
        public static readonly AuxCommand SET_YEAR = new AuxCommand(0x84, "SET_YEAR", "16 bit year");
        public static readonly AuxCommand SET_TIME = new AuxCommand(0xB3, "SET_TIME", "32 bit time in second since March 1st 2000");

        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Returns the version information");
    }
}
