/*
 * Defines the DCP device's two commands, STATUS and GET_VERSION, and yields them in that order
 * when the device's command set is enumerated.
 */
using System;
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxDcpCommands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxDcpCommands.STATUS;
            yield return AuxDcpCommands.GET_VERSION;
        }

        public static readonly AuxCommand STATUS = new AuxCommand(0x10, "STATUS", "AuxBus command to set or return wifi enable bit");

        public static readonly AuxCommand GET_VERSION = new AuxCommand(0xFE, "GET_VERSION", "Version information");
    }
}
