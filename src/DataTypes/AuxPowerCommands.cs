/*
 * Defines the power device's commands for status, current limit, forced sleep and version, yielded
 * in code order.
 */
using System;
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxPowerCommands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxPowerCommands.STATUS;
            yield return AuxPowerCommands.CURRENT_LIMIT;
            yield return AuxPowerCommands.FORCE_SLEEP;
            yield return AuxPowerCommands.GET_VERSION;
        }

        /// <summary>
        /// Code 0x10 is STATUS here and on the DCP set, and BRIGHTNESS on the lamp set, so a code
        /// alone does not name one command across devices.
        /// </summary>
        public static readonly AuxCommand STATUS = new AuxCommand(0x10, "STATUS", "AuxBus command returns charge status, level, and voltage");
        public static readonly AuxCommand CURRENT_LIMIT = new AuxCommand(0x18, "CURRENT_LIMIT", "set/get setting for Current Capacity of external power");
        public static readonly AuxCommand FORCE_SLEEP = new AuxCommand(0x19, "FORCE_SLEEP", "Puts the mount into sleep mode regardless of switch state");

        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Version information");
    }
}
