/*
 * Lets tests play the device end of a link. TestPort records each send, echoes it to observers as
 * transmitted data, and passes on bytes handed in as received. Collector gathers all three
 * observer callbacks, locking on itself so tests can read it under the same lock.
 */
using System;
using System.Collections.Generic;
using BeldaRix.Communication;
using BeldaRix.DataTypes;

namespace FocuserCalibrationProgram.Tests {
	/// <summary>
	/// A port whose received bytes the test hands in; sends are kept, echoed as transmitted and
	/// may be answered.
	/// </summary>
	public class TestPort : Port {
		public List<byte[]> sent = new List<byte[]>();
		/// <summary>
		/// Replies from answer are delivered inside Send after the echo, so observers see the
		/// request before its answers; by default there are none.
		/// </summary>
		public Func<byte[], IEnumerable<byte[]>> answer = sent => new byte[0][];

		public TestPort() : base(PortConfiguration.TYPE.FAKE, "TEST", 1) { isOpen = true; }

		public override bool Open() { isOpen = true; return true; }
		public override bool Close() { isOpen = false; return true; }

		public override bool Send(byte[] data) {
			sent.Add(data);
			NotifyNewData(new RawDataPacket(data, true));
			foreach (var reply in answer(data)) Receive(reply);
			return true;
		}

		public void Receive(params byte[] data) {
			NotifyNewData(new RawDataPacket(data, false));
		}
	}

	public class Collector : IAuxObserver, IDataObserver, IRawDataObserver {
		public List<AuxPacket> aux = new List<AuxPacket>();
		public List<DataPacket> data = new List<DataPacket>();
		public List<RawDataPacket> raw = new List<RawDataPacket>();
		public void NewData(AuxPacket value) { lock (this) aux.Add(value); }
		public void NewData(DataPacket value) { lock (this) data.Add(value); }
		public void NewData(RawDataPacket value) { lock (this) raw.Add(value); }
	}
}
