/*
 * Defines three commands in the 0xB0–0xB2 range for the SS device, yielded in code order. Unlike
 * most sets here, it has no GET_VERSION entry.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxNXW217Commands : AuxCommands
    {
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return AuxNXW217Commands.GOTODBOBJ;
            yield return AuxNXW217Commands.GETALIGNDATA;
            yield return AuxNXW217Commands.GETALIGNREF;
        }

        public static readonly AuxCommand GOTODBOBJ = new AuxCommand(0xB0, "GOTODBOBJ", "goto db object (indexed)");
        public static readonly AuxCommand GETALIGNDATA = new AuxCommand(0xB1, "GETALIGNDATA", "set CCD center reference for LISA");
        /// <summary>
        /// The request carries an index and an enum value, and the reply is a double.
        /// </summary>
        public static readonly AuxCommand GETALIGNREF = new AuxCommand(0xB2, "GETALIGNREF", "gets the alignment ref (data: [index,enum (below)] , response is double)");
    }
}
