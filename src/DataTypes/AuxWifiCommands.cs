/*
 * Defines a second command set with four codes, written in decimal. Codes only have meaning inside
 * one class: GET_VERSION's 254 is 0xFE, the same byte as VERSION in AuxSSCommands.
 */
using System;
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxWifiCommands : AuxCommands
    {
        public static readonly AuxCommand    STATUS = new AuxCommand(16, "STATUS", "AuxBus command to set or return wifi enable bit");
        public static readonly AuxCommand    RESET = new AuxCommand(18, "RESET", "AuxBus command to reset the WIFI module");
        public static readonly AuxCommand    MODULE_ID = new AuxCommand(19, "MODULE_ID", "AuxBus command to return a module ID of type Wifip::MODULE_ID");
        public static readonly AuxCommand GET_VERSION = new AuxCommand(254, "GET_VERSION", "Version information");


        /// <summary>
        /// The yield order is the enumeration order. Any new field must also be added here to be
        /// seen.
        /// </summary>
        override public IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return STATUS;
            yield return RESET;
            yield return MODULE_ID;
            yield return GET_VERSION;
        }

    }
}
