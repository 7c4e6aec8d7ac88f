/*
 * Defines the motor controller command codes shared by the AZM, ALT and FOCUSER devices and yields
 * them as each device's command set. Each command is a static readonly AuxCommand holding a code,
 * a name and a description. GetEnumerator yields them in declaration order, grouped by feature
 * rather than by code, so GET_VERSION (254) comes before PROGRAMMER_ENABLE (138). The descriptions
 * record payload layouts and reply values as plain text that nothing here checks. A command that
 * is declared but not yielded is missing from every enumeration.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxMtrCommands : AuxCommands
    {
        /// <summary>
        /// All yielded codes are distinct, and codes such as 15, 40 and 41 are not defined. A new
        /// command needs an unused code and must be added both as a field and as a yield here.
        /// </summary>
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxMtrCommands.GET_POSITION;
            yield return AuxMtrCommands.GOTO;
            yield return AuxMtrCommands.SET_POSITION;

            yield return AuxMtrCommands.GET_MODEL;

            yield return AuxMtrCommands.PTRACK;
            yield return AuxMtrCommands.NTRACK;

            yield return AuxMtrCommands.SWITCH_KEEP_ALIVE;
            yield return AuxMtrCommands.SWITCH_STATE_CHANGE;
            yield return AuxMtrCommands.AG_STATE_CHANGE;
            yield return AuxMtrCommands.MVSWITCH;
            yield return AuxMtrCommands.PECTRAIN;
            yield return AuxMtrCommands.PECPLAY;
            yield return AuxMtrCommands.GET_PEC_BIN;
            yield return AuxMtrCommands.SET_POS_BACKLASH;
            yield return AuxMtrCommands.SET_NEG_BACKLASH;
            yield return AuxMtrCommands.IS_MVSWITCH_OVER;
            yield return AuxMtrCommands.IS_GOTO_OVER;
            yield return AuxMtrCommands.PEC_STATE_CHANGE;
            yield return AuxMtrCommands.IS_PECTRAIN_OVER;

            yield return AuxMtrCommands.CANCEL_PECTRAIN;
            yield return AuxMtrCommands.GOTO2;
            yield return AuxMtrCommands.INDEX_FOUND;
            yield return AuxMtrCommands.FIND_INDEX;

            yield return AuxMtrCommands.SET_USER_LIMIT_MIN;
            yield return AuxMtrCommands.SET_USER_LIMIT_MAX;
            yield return AuxMtrCommands.GET_USER_LIMIT_MIN;
            yield return AuxMtrCommands.GET_USER_LIMIT_MAX;
            yield return AuxMtrCommands.IS_USER_LIMIT_ENABLED;
            yield return AuxMtrCommands.SET_USER_LIMIT_ENABLED;
            yield return AuxMtrCommands.SET_CUSTOM_RATE9;
            yield return AuxMtrCommands.GET_CUSTOM_RATE9;
            yield return AuxMtrCommands.SET_CUSTOM_RATE9_ENA;
            yield return AuxMtrCommands.GET_CUSTOM_RATE9_ENA;
            yield return AuxMtrCommands.PMSLEW_RATE;
            yield return AuxMtrCommands.NMSLEW_RATE;
            yield return AuxMtrCommands.AUX_GUIDE;
            yield return AuxMtrCommands.IS_AUX_GUIDE_ACTIVE;

            yield return AuxMtrCommands.HS_CALIBRATION_ENABLE;
            yield return AuxMtrCommands.IS_HS_CALIBRATED;

            yield return AuxMtrCommands.EEPROM_READ;
            yield return AuxMtrCommands.EEPROM_WRITE;
            yield return AuxMtrCommands.PROGRAM_READ;

            yield return AuxMtrCommands.CORDWRAP_ON;
            yield return AuxMtrCommands.CORDWRAP_OFF;
            yield return AuxMtrCommands.SET_CORDWRAP_POSITION;
            yield return AuxMtrCommands.IS_CORDWRAP_ON;
            yield return AuxMtrCommands.GET_CORDWRAP_POSITION;

            yield return AuxMtrCommands.SET_SHUTTER;
            yield return AuxMtrCommands.SETCENTERREF;
            yield return AuxMtrCommands.GETCENTERREF;
            yield return AuxMtrCommands.GET_POS_BACKLASH;
            yield return AuxMtrCommands.GET_NEG_BACKLASH;
            yield return AuxMtrCommands.SET_AUTOGUIDE_RATE;
            yield return AuxMtrCommands.GET_AUTOGUIDE_RATE;
            yield return AuxMtrCommands.SET_SWITCH_CALIBRATION;
            yield return AuxMtrCommands.GET_SWITCH_CALIBRATION;
            yield return AuxMtrCommands.SET_PRN_VALUE;
            yield return AuxMtrCommands.GET_PRN_VALUE;
            yield return AuxMtrCommands.SET_BAUD;

            yield return AuxMtrCommands.SET_PID_KP;
            yield return AuxMtrCommands.SET_PID_KI;
            yield return AuxMtrCommands.SET_PID_KD;

            yield return AuxMtrCommands.SET_HARDSWITCH_ENABLE;
            yield return AuxMtrCommands.GET_HARDSWITCH_ENABLE;

            yield return AuxMtrCommands.GET_CHIPVERSION;
            yield return AuxMtrCommands.GET_BOOTVERSION;

            yield return AuxMtrCommands.IS_APPROACH_DIR_NEG;
            yield return AuxMtrCommands.SET_APPROACH_DIR_NEG;

            yield return AuxMtrCommands.GET_VERSION;

            yield return AuxMtrCommands.PROGRAMMER_ENABLE;

            yield return AuxMtrCommands.DEBUG2;
            yield return AuxMtrCommands.DEBUG3;
            yield return AuxMtrCommands.DEBUG_SENDINT;
            yield return AuxMtrCommands.UNRECOGNIZED_COMMAND;
        }

        /// <summary>
        /// In 24-bit BAM a full turn is 2^24 counts: 0x400000 is 90 degrees and 0xC00000 is 270.
        /// </summary>
        public static readonly AuxCommand GET_POSITION = new AuxCommand(1, "GET_POSITION", "returns 24 bit BAM position");
        /// <summary>
        /// GOTO and GOTO2 share one payload form; GOTO is the coarse approach and GOTO2 the fine
        /// one. Per the descriptions, sending either during a goto cancels that goto.
        /// </summary>
        public static readonly AuxCommand GOTO = new AuxCommand(2, "GOTO", "Coarse,follow by 16 bit BAM position,cancels goto if in a goto");
        /// <summary>
        /// A 16-bit BAM is the top two bytes of the 24-bit form, so 0x4000 and 0x400000 both mean
        /// 90 degrees.
        /// </summary>
        public static readonly AuxCommand SET_POSITION = new AuxCommand(4, "SET_POSITION", "follow by 16/24 bit BAM of a new cout to reset to");

        public static readonly AuxCommand GET_MODEL = new AuxCommand(5, "GET_MODEL", "return the model number of the telescope");

        /// <summary>
        /// Speed is in units of 1/1024 of sidereal rate, so 1024 is one sidereal rate and 512 is
        /// half. Words from 0xFFFD to 0xFFFF are marked special rather than speeds.
        /// </summary>
        public static readonly AuxCommand PTRACK = new AuxCommand(6, "PTRACK", "follow by 16 bit speed [sidereal/1024] + track rate, or ... [0xFFFD,0xFFFF] are special");
        /// <summary>
        /// Same encoding as PTRACK, in the negative direction.
        /// </summary>
        public static readonly AuxCommand NTRACK = new AuxCommand(7, "NTRACK", "follow by 16 bit speed [sidereal/1024] - track rate, or ... [0xFFFD,0xFFFF] are special");

        /// <summary>
        /// These three carry empty descriptions, so any description display for them is blank.
        /// </summary>
        public static readonly AuxCommand SWITCH_KEEP_ALIVE = new AuxCommand(8, "SWITCH_KEEP_ALIVE", "");
        public static readonly AuxCommand SWITCH_STATE_CHANGE = new AuxCommand(9, "SWITCH_STATE_CHANGE", "");
        public static readonly AuxCommand AG_STATE_CHANGE = new AuxCommand(10, "AG_STATE_CHANGE", "");
        public static readonly AuxCommand MVSWITCH = new AuxCommand(11, "MVSWITCH", "altitude only, finds downstop switch");
        /// <summary>
        /// PECTRAIN and PECPLAY need EQ North/South mode on first and apply to azimuth only, even
        /// though ALT and FOCUSER enumerate them too.
        /// </summary>
        public static readonly AuxCommand PECTRAIN = new AuxCommand(12, "PECTRAIN", "Azm only, EQNorth/South must be on before sending this command");
        public static readonly AuxCommand PECPLAY = new AuxCommand(13, "PECPLAY", "Azm only, EQNorth/South must be on before sending this command");
        public static readonly AuxCommand GET_PEC_BIN = new AuxCommand(14, "GET_PEC_BIN", "gets PEC bin");
        /// <summary>
        /// Range 0–99: 0 turns backlash compensation off and 99 is the maximum.
        /// </summary>
        public static readonly AuxCommand SET_POS_BACKLASH = new AuxCommand(16, "SET_POS_BACKLASH", "positive backlash, followed by 1 byte (0-99) 0=Off, 99=Max");
        public static readonly AuxCommand SET_NEG_BACKLASH = new AuxCommand(17, "SET_NEG_BACKLASH", "negative backlash, followed by 1 byte (0-99) 0=Off, 99=Max");
        /// <summary>
        /// The reply is FALSE once the downstop search is over and TRUE while it is still running.
        /// </summary>
        public static readonly AuxCommand IS_MVSWITCH_OVER = new AuxCommand(18, "IS_MVSWITCH_OVER", "downstop over? returns FALSE for over, TRUE otherwise");
        /// <summary>
        /// Yes/no replies here use 0 and 255, unlike the user-limit and Rate9 queries, which use 0
        /// and 1.
        /// </summary>
        public static readonly AuxCommand IS_GOTO_OVER = new AuxCommand(19, "IS_GOTO_OVER", "goto over? returns 0 for no 255 for yes");
        public static readonly AuxCommand PEC_STATE_CHANGE = new AuxCommand(20, "PEC_STATE_CHANGE", "send by a remote pec sensor when a change of state occurs");
        public static readonly AuxCommand IS_PECTRAIN_OVER = new AuxCommand(21, "IS_PECTRAIN_OVER", "pectraining over? returns 0 for no, 255 for yes");

        public static readonly AuxCommand CANCEL_PECTRAIN = new AuxCommand(22, "CANCEL_PECTRAIN", "cancel training pec");
        public static readonly AuxCommand GOTO2 = new AuxCommand(23, "GOTO2", "fine,follow by 16 bit BAM position,cancels goto if in a goto");
        /// <summary>
        /// Three-state reply: 0 means still searching, 255 means found, 128 means the index is
        /// invalid.
        /// </summary>
        public static readonly AuxCommand INDEX_FOUND = new AuxCommand(24, "INDEX_FOUND", "index found? returns a 0 for finding, 255 for found, and a 128 for index invalid");
        public static readonly AuxCommand FIND_INDEX = new AuxCommand(25, "FIND_INDEX", "Find worm index, azm only");
        // Slew limits
        public static readonly AuxCommand SET_USER_LIMIT_MIN = new AuxCommand(26, "SET_USER_LIMIT_MIN", "followed by 16 bit number in counts (represents bytes 2 and 3 of 32 bit position)");
        /// <summary>
        /// Same 16-bit form as SET_USER_LIMIT_MIN, carrying only two bytes of the 32-bit position.
        /// </summary>
        public static readonly AuxCommand SET_USER_LIMIT_MAX = new AuxCommand(27, "SET_USER_LIMIT_MAX", "followed by 16 bit number in counts (represents bytes 2 and 3 of 32 bit position)");
        /// <summary>
        /// Replies with the stored 16-bit limit followed by the controller's count for 90 degrees,
        /// which lets the caller convert counts to degrees.
        /// </summary>
        public static readonly AuxCommand GET_USER_LIMIT_MIN = new AuxCommand(28, "GET_USER_LIMIT_MIN", "MC should return 16 bit number (recieved from SET_SLEW_LIMIT), and COUNTS_IN_90_DEGREES");
        public static readonly AuxCommand GET_USER_LIMIT_MAX = new AuxCommand(29, "GET_USER_LIMIT_MAX", "MC should return 16 bit number (recieved from SET_SLEW_LIMIT), and COUNTS_IN_90_DEGREES");
        /// <summary>
        /// These use 1 for true and 0 for false.
        /// </summary>
        public static readonly AuxCommand IS_USER_LIMIT_ENABLED = new AuxCommand(30, "IS_USER_LIMIT_ENABLED", "returns true(1) if user slew limits are enabled, false(0) otherwise");
        public static readonly AuxCommand SET_USER_LIMIT_ENABLED = new AuxCommand(31, "SET_USER_LIMIT_ENABLED", "followed by true(1)/false(0) if user slew limits should be enabled/disabled");

        /// <summary>
        /// The unit is milli-degrees per second, so 5000 is 5 degrees per second and the 16-bit
        /// maximum of 65535 is about 65.5.
        /// </summary>
        public static readonly AuxCommand SET_CUSTOM_RATE9 = new AuxCommand(32, "SET_CUSTOM_RATE9", "followed by new user defined Rate9 as 16 bit [milli-degree/s]");
        /// <summary>
        /// The reply holds two 16-bit values: the user rate first, then the maximum.
        /// </summary>
        public static readonly AuxCommand GET_CUSTOM_RATE9 = new AuxCommand(33, "GET_CUSTOM_RATE9", "MC returns two 16bit numbers[mdeg/s] for current User defined Rate9 and Maximum Rate9");
        public static readonly AuxCommand SET_CUSTOM_RATE9_ENA = new AuxCommand(34, "SET_CUSTOM_RATE9_ENA", "followed by TRUE(1)/FALSE(0) if user defined Rate9 should be enabled/disasbled");
        public static readonly AuxCommand GET_CUSTOM_RATE9_ENA = new AuxCommand(35, "GET_CUSTOM_RATE9_ENA", "MC returns TRUE(1) if user defined Rate9 is enambled, FALSE(0) otherwise");

        /// <summary>
        /// Takes one value from 0 to 9.
        /// </summary>
        public static readonly AuxCommand PMSLEW_RATE = new AuxCommand(36, "PMSLEW_RATE", "followed by 0-9");
        public static readonly AuxCommand NMSLEW_RATE = new AuxCommand(37, "NMSLEW_RATE", "followed by 0-9");

        /// <summary>
        /// Example: velocity -50 with duration 200 guides at half sidereal rate in the negative
        /// sense for 2 seconds. The signed byte limits velocity to -128..127 percent.
        /// </summary>
        public static readonly AuxCommand AUX_GUIDE = new AuxCommand(38, "AUX_GUIDE", "followed by signed char: velocity [% siderial]; and unsigned char: duration [10 ms units]");
        /// <summary>
        /// Poll this after AUX_GUIDE; it replies TRUE(1) once that command's interval has elapsed.
        /// </summary>
        public static readonly AuxCommand IS_AUX_GUIDE_ACTIVE = new AuxCommand(39, "IS_AUX_GUIDE_ACTIVE", "MC returns TRUE(1) if last AUX_GUIDE command's time interval is complete.");

        public static readonly AuxCommand HS_CALIBRATION_ENABLE = new AuxCommand(42, "HS_CALIBRATION_ENABLE", "");
        public static readonly AuxCommand IS_HS_CALIBRATED = new AuxCommand(43, "IS_HS_CALIBRATED", "");

        /// <summary>
        /// The address is one byte, so only 0–255 can be reached; PROGRAM_READ takes two bytes,
        /// covering 0–65535.
        /// </summary>
        public static readonly AuxCommand EEPROM_READ = new AuxCommand(48, "EEPROM_READ", "followed by 8 bit address to return");
        /// <summary>
        /// Two data bytes in order: the address, then the value.
        /// </summary>
        public static readonly AuxCommand EEPROM_WRITE = new AuxCommand(49, "EEPROM_WRITE", "followed by 8 bit address to write to and 8 bit value to write");
        public static readonly AuxCommand PROGRAM_READ = new AuxCommand(50, "PROGRAM_READ", "followed by 16 bit address to return");

        public static readonly AuxCommand CORDWRAP_ON = new AuxCommand(56, "CORDWRAP_ON", "turn on cordwarp");
        public static readonly AuxCommand CORDWRAP_OFF = new AuxCommand(57, "CORDWRAP_OFF", "turn off cordwrap");
        /// <summary>
        /// The position may be a 16-bit or a 24-bit BAM, as for SET_POSITION.
        /// </summary>
        public static readonly AuxCommand SET_CORDWRAP_POSITION = new AuxCommand(58, "SET_CORDWRAP_POSITION", "followed by 16/24 bit BAM that is the position not to pass through");
        public static readonly AuxCommand IS_CORDWRAP_ON = new AuxCommand(59, "IS_CORDWRAP_ON", "return 0 for cordwarp off 0xff for cordwrap on");
        /// <summary>
        /// Its description says the hand controller does not use it, yet it is still yielded and
        /// stays in the command set.
        /// </summary>
        public static readonly AuxCommand GET_CORDWRAP_POSITION = new AuxCommand(60, "GET_CORDWRAP_POSITION", "NOT USED BY HC. return 24 bit BAM");

        public static readonly AuxCommand SET_SHUTTER = new AuxCommand(61, "SET_SHUTTER", "command shutter release (on / off)");
        public static readonly AuxCommand SETCENTERREF = new AuxCommand(62, "SETCENTERREF", "sets the center reference for AIS camera");
        public static readonly AuxCommand GETCENTERREF = new AuxCommand(63, "GETCENTERREF", "gets the center reference for AIS camera");

        public static readonly AuxCommand GET_POS_BACKLASH = new AuxCommand(64, "GET_POS_BACKLASH", "return the current + cordwarp setting");
        public static readonly AuxCommand GET_NEG_BACKLASH = new AuxCommand(65, "GET_NEG_BACKLASH", "return the current - cordwrap setting");

        public static readonly AuxCommand SET_AUTOGUIDE_RATE = new AuxCommand(70, "SET_AUTOGUIDE_RATE", "followed by 8 byte autoguide rate in 1/256th's of sidereal rate ");
        public static readonly AuxCommand GET_AUTOGUIDE_RATE = new AuxCommand(71, "GET_AUTOGUIDE_RATE", "returns 8 byte autoguide rate in 1/256th's of sidereal rate");

        /// <summary>
        /// SET_SWITCH_CALIBRATION and GET_SWITCH_CALIBRATION carry the same 24-bit value: one
        /// stores it and the other reads it back.
        /// </summary>
        public static readonly AuxCommand SET_SWITCH_CALIBRATION = new AuxCommand(72, "SET_SWITCH_CALIBRATION", "saves the 24 bit bam to the switch calibration");
        public static readonly AuxCommand GET_SWITCH_CALIBRATION = new AuxCommand(73, "GET_SWITCH_CALIBRATION", "returns a 24 bit number from the switch calibration");

        public static readonly AuxCommand SET_PRN_VALUE = new AuxCommand(74, "SET_PRN_VALUE", "takes a 4 byte number");
        public static readonly AuxCommand GET_PRN_VALUE = new AuxCommand(75, "GET_PRN_VALUE", "returns a 4 byte number");

        /// <summary>
        /// A four-byte integer such as 9600 or 115200. The PTE set's SET_AUX_BAUD uses the same
        /// code, 0x51, and the same payload.
        /// </summary>
        public static readonly AuxCommand SET_BAUD = new AuxCommand(81, "SET_BAUD", "data is a four byte INT containing the baud rate to set the aux IO to");

        /// <summary>
        /// Each of the three gain setters carries one 16-bit integer.
        /// </summary>
        public static readonly AuxCommand SET_PID_KP = new AuxCommand(91, "SET_PID_KP", "Modifies the PID value (16bit integer)"); 
        public static readonly AuxCommand SET_PID_KI = new AuxCommand(92, "SET_PID_KI", "Modifies the PID value (16bit integer)");
        public static readonly AuxCommand SET_PID_KD = new AuxCommand(93, "SET_PID_KD", "Modifies the PID value (16bit integer)");
        
        /// <summary>
        /// The hardswitch pair uses 0xEF to set and 0xEE to read, with 1 for on and 0 for off.
        /// </summary>
        public static readonly AuxCommand SET_HARDSWITCH_ENABLE = new AuxCommand(0xEF, "SET_HARDSWITCH_ENABLE", "follow by 1 to turn hardstop switch on 0 to turn it off");
        public static readonly AuxCommand GET_HARDSWITCH_ENABLE = new AuxCommand(0xEE, "GET_HARDSWITCH_ENABLE", "returns 1 if hardstop swithc is on 0 if it is off"); 

        /// <summary>
        /// Codes 0xFA through 0xFE form one contiguous block of version and approach-direction
        /// commands.
        /// </summary>
        public static readonly AuxCommand GET_CHIPVERSION = new AuxCommand(0xFA, "GET_CHIPVERSION", "return the version of the chip");
        public static readonly AuxCommand GET_BOOTVERSION = new AuxCommand(0xFB, "GET_BOOTVERSION", "return the version of the boot loader");

        /// <summary>
        /// Approach direction uses 1 for negative and 0 for positive.
        /// </summary>
        public static readonly AuxCommand IS_APPROACH_DIR_NEG = new AuxCommand(0xFC, "IS_APPROACH_DIR_NEG", "returns 1 if direction of final approach is to be negative, 0 if positive");
        public static readonly AuxCommand SET_APPROACH_DIR_NEG = new AuxCommand(0xFD, "SET_APPROACH_DIR_NEG", "followed by 1 if the direction of final approach is to be negative, 0 if positive");

        /// <summary>
        /// 254 is 0xFE, the GET_VERSION code also used by the ATL, DCP, GPS, lamp, NXS, power and
        /// RTC sets.
        /// </summary>
        public static readonly AuxCommand GET_VERSION = new AuxCommand(254, "GET_VERSION", "return the version of the motor control");
 
        /// <summary>
        /// 138 is 0x8A, the same code as the sensors' ENTER_BOOT_LOADER and the hand controller's
        /// DROP_TO_BOOT_LOADER.
        /// </summary>
        public static readonly AuxCommand PROGRAMMER_ENABLE = new AuxCommand(138, "PROGRAMMER_ENABLE", "goto bootloader");
        /// <summary>
        /// DEBUG2 and DEBUG3 describe themselves only by their codes.
        /// </summary>
        public static readonly AuxCommand DEBUG2 = new AuxCommand(225, "DEBUG2", "225");
        public static readonly AuxCommand DEBUG3 = new AuxCommand(226, "DEBUG3", "226");
        /// <summary>
        /// Most significant byte first, so a 16-bit value 0x1234 is sent as 0x12 then 0x34.
        /// </summary>
        public static readonly AuxCommand DEBUG_SENDINT = new AuxCommand(241, "DEBUG_SENDINT", "Sends a single integer, MSB first");
        /// <summary>
        /// Declared and yielded after DEBUG_SENDINT even though its code, 240, is lower, because
        /// enumeration follows declaration, not code.
        /// </summary>
        public static readonly AuxCommand UNRECOGNIZED_COMMAND = new AuxCommand(240, "UNRECOGNIZED_COMMAND", "Command set to Motor Controller was not recognized"); 
    }
}
