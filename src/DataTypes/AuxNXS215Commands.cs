/*
 * Defines the hand controller's four commands, yielded in declaration order: version 254,
 * bootloader 0x8A, then warning 80 and error 81.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxNXS215Commands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxNXS215Commands.GET_VERSION;
            yield return AuxNXS215Commands.DROP_TO_BOOT_LOADER;
            yield return AuxNXS215Commands.GET_WARNING;
            yield return AuxNXS215Commands.GET_ERROR;
        }

        public static readonly AuxCommand GET_VERSION = new AuxCommand(254, "GET_VERSION", "Returns the version of the hand controller");
        /// <summary>
        /// 0x8A is the same byte the sensor and motor sets use for entering their bootloaders.
        /// </summary>
        public static readonly AuxCommand DROP_TO_BOOT_LOADER = new AuxCommand(0x8A, "DROP_TO_BOOT_LOADER", "Tells the hand controller to use the Aux Bus instead of the RS232");
        /// <summary>
        /// On the motor set, the neighbouring code 81 is SET_BAUD rather than an error query.
        /// </summary>
        public static readonly AuxCommand GET_WARNING = new AuxCommand(80, "GET_WARNING", "Returns the warning value");
        public static readonly AuxCommand GET_ERROR = new AuxCommand(81, "GET_ERROR", "Returns the error value");
    }
}
