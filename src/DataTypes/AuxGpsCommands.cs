/*
 * Defines the GPS device's command codes and yields them when its command set is enumerated.
 * Formatted readings sit at 0x01–0x09, raw receiver data at 0x30–0x35, and the status codes
 * follow. Each description gives that command's payload layout.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxGpsCommands : AuxCommands
    {
        /// <summary>
        /// Yield order is grouped, not numeric: INIT (0x36) and READY (0x37) come after ERROR
        /// (0x55).
        /// </summary>
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxGpsCommands.LAT;
            yield return AuxGpsCommands.LONG;
            yield return AuxGpsCommands.DATE;
            yield return AuxGpsCommands.YEAR; 
            yield return AuxGpsCommands.MSG_TYPE;
            yield return AuxGpsCommands.SAT_DATA;
            yield return AuxGpsCommands.RCVR_STAT; 
            yield return AuxGpsCommands.DATETIME;
            yield return AuxGpsCommands.RAW_LAT;
            yield return AuxGpsCommands.RAW_LONG;
            yield return AuxGpsCommands.RAW_TIME;
            yield return AuxGpsCommands.RAW_SAT_DATA; 
            yield return AuxGpsCommands.RAW_RCVR_DATA;

            yield return AuxGpsCommands.ERROR;
            yield return AuxGpsCommands.INIT;
            yield return AuxGpsCommands.READY;
            yield return AuxGpsCommands.GET_VERSION;
        }

        /// <summary>
        /// In 24-bit BAM a full turn is 2^24 counts, so 0x400000 is 90 degrees and 0x800000 is 180.
        /// </summary>
        public static readonly AuxCommand LAT = new AuxCommand(0x01, "LAT", "24 bit BAMs");
        public static readonly AuxCommand LONG = new AuxCommand(0x02, "LONG", "24 bit BAMs");
        public static readonly AuxCommand DATE = new AuxCommand(0x03, "DATE", "8 bit month, 8 bit day");
        public static readonly AuxCommand YEAR = new AuxCommand(0x04, "YEAR", "16 bit year");
        public static readonly AuxCommand MSG_TYPE = new AuxCommand(0x06, "MSG_TYPE", "4 characters denoting GPS message output");
        public static readonly AuxCommand SAT_DATA = new AuxCommand(0x07, "SAT_DATA", "16 bits: # sat visible, #sat tracking");
        public static readonly AuxCommand RCVR_STAT = new AuxCommand(0x08, "RCVR_STAT", "16 bits of GPS receiver status");
        /// <summary>
        /// Six single-byte fields, seconds first and year last.
        /// </summary>
        public static readonly AuxCommand DATETIME = new AuxCommand(0x09, "DATETIME", "6 bytes: <sec> <min> <hr> <day> <month> <year> ");

        public static readonly AuxCommand RAW_LAT = new AuxCommand(0x30, "RAW_LAT", "4 bytes");
        public static readonly AuxCommand RAW_LONG = new AuxCommand(0x31, "RAW_LONG", "4 bytes");
        /// <summary>
        /// 0x33 is also the RTC set's GET_TIME code, so a code alone does not name one command
        /// across devices.
        /// </summary>
        public static readonly AuxCommand RAW_TIME = new AuxCommand(0x33, "RAW_TIME", "3 bytes:hours, minutes, seconds");
        public static readonly AuxCommand RAW_SAT_DATA = new AuxCommand(0x34, "RAW_SAT_DATA", "2 bytes: #visible/#tracked sat's");
        public static readonly AuxCommand RAW_RCVR_DATA = new AuxCommand(0x35, "RAW_RCVR_DATA", "2 bytes");

        public static readonly AuxCommand ERROR = new AuxCommand(0x55, "ERROR", "message to GPS board not understood");
        /// <summary>
        /// For INIT and READY, a zero reply means not initialized or not ready.
        /// </summary>
        public static readonly AuxCommand INIT = new AuxCommand(0x36, "INIT", "0=not initialized");
        public static readonly AuxCommand READY = new AuxCommand(0x37, "READY", "0=not ready");
        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Returns the version information");
    }
}
