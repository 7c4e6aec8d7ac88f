/*
 * Decodes a mount's firmware version bytes and model bytes into numeric fields and a MOUNT enum
 * value.
 */
namespace BeldaRix.Communication {

    public class MountInfo {

        public int major { get; private set; }
        public int minor { get; private set; }
        public int build { get; private set; }
        public MOUNT name { get; private set; }
        public int hwRev { get; private set; }

        public MountInfo(byte[] version, byte[] model) {
            // A 2-byte version gives major.minor with build 0. Any other length is read as at
            // least four bytes, with build taken big-endian from bytes 2 and 3, so 01 02 00 10
            // gives 1.2 build 16.
            if (version.Length == 2) {
                major = version[0];
                minor = version[1];
                build = 0;
            }
            else {
                major = version[0];
                minor = version[1];
                build = ((version[2] << 8) | (version[3]));
            }

            // The model byte is cast without a check, so a byte with no listed name still becomes
            // a MOUNT value. Byte 1 is the hardware revision.
            name = (MOUNT)model[0];
            hwRev = model[1];
        }

        public enum MOUNT {
            PKG_MCMODEL_NOTSPECIFIED = 0,
            PKG_MCMODEL_NXSGPS = 1,
            PKG_MCMODEL_NXSGPS_NONL = 2,
            PKG_MCMODEL_NXSi = 3,
            PKG_MCMODEL_NXSSE = 4,
            PKG_MCMODEL_CGE = 5,
            PKG_MCMODEL_ASC = 6,
            PKG_MCMODEL_SLT = 7,
            PKG_MCMODEL_LEGEND = 8,
            PKG_MCMODEL_CPC = 9,
            PKG_MCMODEL_GT = 10,
            PKG_MCMODEL_NXS45_SE = 11,
            PKG_MCMODEL_NXS68_SE = 12,
            PKG_MCMODEL_CGEPRO = 13,
            PKG_MCMODEL_CGEM = 14,
            PKG_MCMODEL_LCM = 15,
            PKG_MCMODEL_SKYPRODIGY = 16,
            PKG_MCMODEL_CPC_DELUXE = 17,
            PKG_MCMODEL_GT16 = 18,
            PKG_MCMODEL_ADVANCED_VX_ERROR = 19,
            /// <summary>
            /// Two names share the value 19, so a MOUNT of 19 cannot tell them apart.
            /// </summary>
            PKG_MCMODEL_STARSEEKER = 19,
            PKG_MCMODEL_ADVANCED_VX = 20,
            PKG_MCMODEL_COSMOS = 21,
            PKG_MCMODEL_CEVO = 22,
            PKG_MCMODEL_CGX = 23,
            PKG_MCMODEL_CGXL = 24,
            PKG_MCMODEL_GT_WIFI = 25,
            PKG_MCMODEL_SS_SKYWATCHER_INTERFACE = 26,
            PKG_MCMODEL_CUSTOM = 254
        };


    }
}
