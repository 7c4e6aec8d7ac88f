/*
 * Defines the PTE device's three commands at 0x51–0x53, yielded in code order. Unlike most sets
 * here, it has no GET_VERSION.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxPteCommands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            // SET_AUX_BAUD shares code 0x51 and its four-byte baud payload with the motor set's
            // SET_BAUD.
            yield return AuxPteCommands.SET_AUX_BAUD;
            yield return AuxPteCommands.SET_ENABLED_PTE;
            yield return AuxPteCommands.PING_OUTSIDE_BUS;
        }

        /// <summary>
        /// The payload is a four-byte integer baud rate.
        /// </summary>
        public static readonly AuxCommand SET_AUX_BAUD = new AuxCommand(0x51, "SET_AUX_BAUD", "data is a four byte INT containing the baud rate to set the aux IO to");
        /// <summary>
        /// A single boolean byte turns the PTE on or off.
        /// </summary>
        public static readonly AuxCommand SET_ENABLED_PTE = new AuxCommand(0x52, "SET_ENABLED_PTE", "data is one byte boolean, true = enabled, false = disabled"); 
        public static readonly AuxCommand PING_OUTSIDE_BUS = new AuxCommand(0x53, "PING_OUTSIDE_BUS", "send a message to outside connection (only) of the PTE containing the platform number");
    }
}
