/*
 * Drives the focuser over the aux bus through a shared AuxCommunicator. Setters send one-way
 * commands. Queries send a request from NEX_REMOTE, wait up to the timeout (250 ms unless
 * SetTimeOut changes it) for the reply, and decode its data bytes. A missing reply comes back as
 * an invalid Optional or a fallback value such as false, -1 or 0. connected and version are set
 * only by Connect.
 */
using System;
using BeldaRix.DataTypes;


namespace BeldaRix.Communication {

    public class FocuserCommunicator {

        public enum DIRECTION {
            UP,
            DOWN,
            LEFT,
            RIGHT,
            /// <summary>
            /// POS and NEG are aliases sharing the values of LEFT and RIGHT.
            /// </summary>
            POS = LEFT,
            NEG = RIGHT
        }

        private AuxCommunicator _comm;

        public bool connected { get; private set; }
        public VersionAuxData version { get; private set; }

        private TimeSpan _timeout = new TimeSpan(0, 0, 0, 0, 250);

        public FocuserCommunicator(AuxCommunicator comm) {
            _comm = comm;
        }

        public void SetTimeOut(TimeSpan timeout) {
            _timeout = timeout;
        }

        public bool Connect() {
            // Asks the focuser for its version; a reply within the timeout counts as connected,
            // and its bytes are read as the version.
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GET_VERSION, true, true),
                _timeout
            );

            connected = resp.isValid;
            if (resp.isValid) {
                version = new VersionAuxData(resp.value.data.bytes);
                return true;
            }
            return false;
        }

        public void SendCommand(AuxPacket p) {
            _comm.Send(p);
        }

        public void SetPosition(int position) {
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_POSITION, new AuxData(AuxCommon.GetBAM(position)));
        }

        public Optional<int> GetPosition() {
            // The reply bytes are decoded by BamAuxData, and its valueBam is returned.
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GET_POSITION, true,true),
                _timeout
            );

            if (resp.isValid) {
                var d = new BamAuxData(resp.value.data.bytes);
                return Optional<int>.GetValid(d.valueBam);
            }
            return Optional<int>.GetInvalid("No response");
        }

        public void Goto(int position) {
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.GOTO, new AuxData(AuxCommon.GetBAM(position)));
        }

        public Optional<bool> IsGotoOver() {
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.IS_GOTO_OVER, true, true),
                _timeout
            );

            if (resp.isValid) {
                // A nonzero first data byte yields true.
                return Optional<bool>.GetValid(resp.value.data.bytes[0] != 0x00);
            }
            return Optional<bool>.GetInvalid("No response");
        }

        public void Slew(DIRECTION dir, int rate) {
            // Only LEFT (POS) selects the positive slew command; UP, DOWN and RIGHT (NEG) all
            // select the negative one.
            AuxCommand cmd = (dir == DIRECTION.LEFT ? AuxMtrCommands.PMSLEW_RATE: AuxMtrCommands.NMSLEW_RATE);
            _comm.Send(AuxDevices.FOCUSER, cmd, new SlewRateAuxDatacs(rate));
        }

        public void Track(decimal rate) {
            AuxCommand cmd = AuxMtrCommands.PTRACK;
            // Zero and negative rates both choose NTRACK and only the magnitude is sent, so a rate
            // of 0 goes out as NTRACK with 0.
            if (rate <= 0.0m) {
                cmd = AuxMtrCommands.NTRACK;
            }
            _comm.Send(AuxDevices.FOCUSER, cmd, new ArcsecPerSecAuxData(Math.Abs(rate)));
        }

        public void SetCustomRate9(decimal rate) {
            // The rate is scaled by 1000, truncated and sent as a big-endian 16-bit value after
            // the enable command. For example, 1.5 becomes 1500 = 0x05DC, sent as 05 DC; bits
            // above 16 are dropped.
            int amt = (int)(rate * 1000.0m);
            byte[] data = new byte[2];
            data[0] = (byte)(amt >> 8);
            data[1] = (byte)(amt & 0xff);
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_CUSTOM_RATE9_ENA, new AuxData((byte)0x01));
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_CUSTOM_RATE9, new AuxData(data));
        }

        public bool SetPid(int kp, int ki, int kd) {
            // The three gains go out as 2-byte big-endian values 5 ms apart. The method returns
            // true without checking any reply.
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_PID_KP, new AuxData(ToBytes(kp, 2)));
            System.Threading.Thread.Sleep(5);
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_PID_KI, new AuxData(ToBytes(ki, 2)));
            System.Threading.Thread.Sleep(5);
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_PID_KD, new AuxData(ToBytes(kd, 2)));
            System.Threading.Thread.Sleep(5);

            return true;
        }

        public bool IsCalibrated() {
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.IS_HS_CALIBRATED, true, true),
                _timeout
            );

            if (resp.isValid) {
                return resp.value.data.bytes[0] != 0;
            }
            return false;
        }

        public int GetCalibrationStep() {
            // Reuses the IS_HS_CALIBRATED query that IsCalibrated sends, but reads the second data
            // byte instead of the first; -1 means no reply.
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.IS_HS_CALIBRATED, true, true),
                _timeout
            );

            if (resp.isValid) {
                return resp.value.data.bytes[1];
            }
            return -1;
        }

        public void SetBacklash(int value) {
            // Only the low 8 bits are sent (300 becomes 44). The same value goes to both positive
            // and negative backlash, with 100 ms pauses.
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_POS_BACKLASH, new AuxData((byte)value));
            System.Threading.Thread.Sleep(100);
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.SET_NEG_BACKLASH, new AuxData((byte)value));
            System.Threading.Thread.Sleep(100);
        }

        public int GetBacklash() {
            // Reads only the positive backlash. No reply returns 0, which looks the same as a real
            // 0.
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GET_POS_BACKLASH, true, true),
                _timeout
            );

            if (resp.isValid) {
                return resp.value.data.bytes[0];
            }
            return 0;
        }

        public void EnableCalibration(bool enable) {
            _comm.Send(AuxDevices.FOCUSER, AuxMtrCommands.HS_CALIBRATION_ENABLE, new AuxData(enable ? (byte)1 : (byte)0));
        }

        /// <summary>
        /// Splits value big-endian into size bytes, keeping the low bytes: ToBytes(1000, 2) gives
        /// 03 E8.
        /// </summary>
        private byte[] ToBytes(int value, int size) {
            byte[] arr = new byte[size];
            for (int j = 0; j < size; j++) {
                arr[j] = (byte)((value >> (size - j - 1) * 8) & 0x0ff);
            }
            return arr;
        }

    }
}
