/*
 * Controls a two-axis mount over the aux bus through a shared AuxCommunicator, mapping axes and
 * directions onto the ALT and AZM motor devices. Motion and tuning calls send one-way packets
 * carrying Angle bytes or rates. Connect and IsGotoOver send requests and wait for replies.
 * Connect asks only the ALT motor for its version and sets connected and version from that one
 * reply.
 */
using BeldaRix.DataTypes;
using System;
using System.Threading;

namespace BeldaRix.Communication {

    public class TelescopeCommunicator {

        public enum AXIS {
            ALT,
            AZM
        }

        public enum DIRECTION {
            UP,
            DOWN,
            LEFT,
            RIGHT
        }

        private AuxCommunicator _comm;

        public bool connected { get; private set; }
        public VersionAuxData version { get; private set; }

        public TelescopeCommunicator(AuxCommunicator comm) {
            _comm = comm;
        }

        public bool Connect() {
            Optional<AuxPacket> resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.ALT, AuxMtrCommands.GET_VERSION, true, true),
                new TimeSpan(0, 0, 1)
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

        public void SetPosition(AXIS axis, Angle position) {
            AuxDevice d = (axis == AXIS.ALT ? AuxDevices.ALT : AuxDevices.AZM);
            _comm.Send(d, AuxMtrCommands.SET_POSITION, new AuxData(position.bam));
        }

        public void Goto(AXIS axis, Angle position) {
            AuxDevice d = (axis == AXIS.ALT ? AuxDevices.ALT : AuxDevices.AZM);
            _comm.Send(d, AuxMtrCommands.GOTO, new AuxData(position.bam));
        }

        public void Goto(Angle azm, Angle alt) {
            // Azimuth is commanded first; the two sends go back to back with no reply awaited.
            _comm.Send(AuxDevices.AZM, AuxMtrCommands.GOTO, new AuxData(azm.bam));
            _comm.Send(AuxDevices.ALT, AuxMtrCommands.GOTO, new AuxData(alt.bam));
        }

        public Optional<bool> IsGotoOver() {
            // The axes are asked in turn, each allowed 250 ms, so a silent mount takes about half
            // a second. The result is valid only if both axes reply, and true only if both first
            // bytes are nonzero.
            Optional<AuxPacket> azm_resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.AZM, AuxMtrCommands.IS_GOTO_OVER, true, true),
                new TimeSpan(0, 0, 0, 0, 250)
            );
            Optional<AuxPacket> alt_resp = _comm.GetResponse(
                new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.ALT, AuxMtrCommands.IS_GOTO_OVER, true, true),
                new TimeSpan(0, 0, 0, 0, 250)
            );

            if (azm_resp.isValid && alt_resp.isValid) {
                bool azm = azm_resp.value.data.bytes[0] != 0x00;
                bool alt = alt_resp.value.data.bytes[0] != 0x00;
                return Optional<bool>.GetValid(azm && alt);
            }
            return Optional<bool>.GetInvalid("No response");
        }

        public void Slew(DIRECTION dir, int rate) {
            // UP and DOWN move ALT, while LEFT and RIGHT move AZM. UP and RIGHT take the positive
            // slew command; DOWN and LEFT take the negative one.
            AuxDevice d = (dir == DIRECTION.UP || dir == DIRECTION.DOWN ? AuxDevices.ALT : AuxDevices.AZM);
            AuxCommand cmd = (dir == DIRECTION.UP || dir == DIRECTION.RIGHT ? AuxMtrCommands.PMSLEW_RATE : AuxMtrCommands.NMSLEW_RATE);
            _comm.Send(d, cmd, new SlewRateAuxDatacs(rate));
        }

        public void Track(AXIS axis, decimal rate) {
            AuxDevice dev = (axis == AXIS.ALT ? AuxDevices.ALT : AuxDevices.AZM);
            AuxCommand cmd = AuxMtrCommands.PTRACK;
            // Zero and negative rates both choose NTRACK and the magnitude is sent, so a rate of 0
            // goes out as NTRACK with 0.
            if (rate <= 0.0m) {
                cmd = AuxMtrCommands.NTRACK;
            }
            _comm.Send(dev, cmd, new ArcsecPerSecAuxData(Math.Abs(rate)));
        }

        public void SetCustomRate9(AXIS axis, decimal rate) {
            AuxDevice dev = (axis == AXIS.ALT ? AuxDevices.ALT : AuxDevices.AZM);
            // The rate is scaled by 1000, truncated and sent big-endian in two bytes after the
            // enable command: 0.25 becomes 250 = 0x00FA.
            int amt = (int)(rate * 1000.0m);
            byte[] data = new byte[2];
            data[0] = (byte)(amt >> 8);
            data[1] = (byte)(amt & 0xff);
            _comm.Send(dev, AuxMtrCommands.SET_CUSTOM_RATE9_ENA, new AuxData((byte)0x01));
            _comm.Send(dev, AuxMtrCommands.SET_CUSTOM_RATE9, new AuxData(data));
        }

        public bool SetPid(AXIS axis, int kp, int ki, int kd) {
            AuxDevice dev = (axis == AXIS.ALT ? AuxDevices.ALT : AuxDevices.AZM);
            // Gains go out as 2-byte big-endian values 5 ms apart; true is returned without
            // checking any reply.
            _comm.Send(dev, AuxMtrCommands.SET_PID_KP, new AuxData(ToBytes(kp, 2)));
            System.Threading.Thread.Sleep(5);
            _comm.Send(dev, AuxMtrCommands.SET_PID_KI, new AuxData(ToBytes(ki, 2)));
            System.Threading.Thread.Sleep(5);
            _comm.Send(dev, AuxMtrCommands.SET_PID_KD, new AuxData(ToBytes(kd, 2)));
            System.Threading.Thread.Sleep(5);

            return true;
        }

        public void DisableSwitches() {
            // Sends 0 to the hard-switch enable of ALT and then AZM, 5 ms apart.
            _comm.Send(AuxDevices.ALT, AuxMtrCommands.SET_HARDSWITCH_ENABLE, new AuxData((byte)0));
            System.Threading.Thread.Sleep(5);
            _comm.Send(AuxDevices.AZM, AuxMtrCommands.SET_HARDSWITCH_ENABLE, new AuxData((byte)0));
            System.Threading.Thread.Sleep(5);
        }

        /// <summary>
        /// Keeps the low size bytes of value, most significant first: ToBytes(-1, 2) gives FF FF.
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
