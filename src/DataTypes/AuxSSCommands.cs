/*
 * Defines one device's command set. Each command is a one-byte code with a name and a description,
 * kept as a static AuxCommand, and GetEnumerator yields every one of them in declaration order.
 * Codes are unique within this class. A lookup by byte, such as the commands.Has and commands.Get
 * calls in AuxBus, can therefore match at most one entry. Codes are not contiguous: 0x98 and 0x9A
 * to 0x9D are absent, so those bytes do not appear in this set.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes
{
    public class AuxSSCommands : AuxCommands
    {
        /// <summary>
        /// Each value is the single command byte written at index 4 of the frame built by
        /// AuxPacket.ToBinary.
        /// </summary>
        public static readonly AuxCommand SETCENTERREF = new AuxCommand(0x3e, "SETCENTERREF", "sets the center reference for AIS camera");
        public static readonly AuxCommand GETCENTERREF = new AuxCommand(0x3f, "GETCENTERREF", "gets the center reference for AIS camera");
        public static readonly AuxCommand STARTCAPTURE = new AuxCommand(0x90, "STARTCAPTURE", " start capture");
        public static readonly AuxCommand GETSTATUS = new AuxCommand(0x91, "GETSTATUS", " get capture status");
        public static readonly AuxCommand GETPLATELIST = new AuxCommand(0x92, "GETPLATELIST", "gets the plate list (extended response)");
        public static readonly AuxCommand SETGAIN = new AuxCommand(0x93, "SETGAIN", "sets the CCD gain");
        public static readonly AuxCommand PROCESSIMAGE = new AuxCommand(0x94, "PROCESSIMAGE", "command to start the image processing");
        public static readonly AuxCommand PROCESSIMAGEPRGS = new AuxCommand(0x95, "PROCESSIMAGEPRGS", "gets the progress of image processing");
        public static readonly AuxCommand PROCESSIMAGERESULT = new AuxCommand(0x96, "PROCESSIMAGERESULT", "get result of image processing");
        public static readonly AuxCommand GETBRIGHTEST = new AuxCommand(0x97, "GETBRIGHTEST", "get's location of brightest star");
        public static readonly AuxCommand BUMPUSB = new AuxCommand(0x99, "BUMPUSB", "cycle USB to allow PC to re-sync");
        public static readonly AuxCommand BOOTSWAP = new AuxCommand(0x9E, "BOOTSWAP", "force swap update of starsense program");
        public static readonly AuxCommand RESET = new AuxCommand(0x9F, "RESET", "reset the state of AIS camera");
        public static readonly AuxCommand VERSION = new AuxCommand(0xFE, "VERSION", "StarSense camera version");

        /// <summary>
        /// The list is written out by hand. A command declared above but left out here is invisible
        /// to anything that enumerates this set.
        /// </summary>
        public override IEnumerator<AuxCommand> GetEnumerator()
        {
            yield return SETCENTERREF;
            yield return GETCENTERREF;
            yield return STARTCAPTURE;
            yield return GETSTATUS;
            yield return GETPLATELIST;
            yield return SETGAIN;
            yield return PROCESSIMAGE;
            yield return PROCESSIMAGEPRGS;
            yield return PROCESSIMAGERESULT;
            yield return GETBRIGHTEST;
            yield return BUMPUSB;
            yield return BOOTSWAP;
            yield return RESET;
            yield return VERSION;
        }           
    }
}
