/*
 * Lists the five commands shared by the RA_SENSOR, DEC_SENSOR and AG_SENSOR devices in AuxDevices.
 * Each of those devices holds its own instance, but the commands are static fields, so every
 * instance enumerates the same objects.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxATL300_400Commands : AuxCommands
    {
        /// <summary>
        /// Yields the commands in declaration order. A new static command shows up in enumeration
        /// only once it is also yielded here.
        /// </summary>
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxATL300_400Commands.GET_STATUS;
            yield return AuxATL300_400Commands.ACTIVATE_PEC;
            yield return AuxATL300_400Commands.STOP_TALKING;
            yield return AuxATL300_400Commands.ENTER_BOOT_LOADER;
            yield return AuxATL300_400Commands.GET_VERSION;
        }

        public static readonly AuxCommand GET_STATUS = new AuxCommand(1, "GET_STATUS", "Returns the state of the pins");
        public static readonly AuxCommand ACTIVATE_PEC = new AuxCommand(2, "ACTIVATE_PEC", "If DATA0 is true the PEC turns on, if FALSE then it turns off");
        public static readonly AuxCommand STOP_TALKING = new AuxCommand(3, "STOP_TALKING", "data byte is a boolen, this command will enable/disable keep alive");

        public static readonly AuxCommand ENTER_BOOT_LOADER = new AuxCommand(0x8A, "ENTER_BOOT_LOADER", "Resets the sensor into the bootloader");
        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Returns the version information"); 
    }
}
