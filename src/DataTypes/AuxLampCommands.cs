/*
 * Defines the lamp device's BRIGHTNESS and GET_VERSION commands, yielded in that order.
 */
using System;
using System.Collections.Generic;


namespace BeldaRix.DataTypes
{
    public class AuxLampCommands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxLampCommands.BRIGHTNESS;
            yield return AuxLampCommands.GET_VERSION;
        }

        /// <summary>
        /// Two data bytes: a lamp selector from 0 to 2, then a brightness from 0 to 255. For
        /// example, 1, 128 sets the wifi lamp to about half.
        /// </summary>
        public static readonly AuxCommand BRIGHTNESS = new AuxCommand(0x10, "BRIGHTNESS", "First value if the lamp (0: tray 1: wifi 2: logo), second value is the 8bit brightness");

        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Version information");
    }
}
