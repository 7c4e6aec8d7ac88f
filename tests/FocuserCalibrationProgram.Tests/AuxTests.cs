/*
 * Checks the AUX frame layer without hardware: building a frame and parsing it back, skipping
 * malformed input, AuxBus and BackOfHcBus turning port traffic into packets, and
 * AuxCommunicator.GetResponse picking the right reply. TestPort plays the link: its sent list
 * holds each frame written, Receive feeds bytes in as if read, and answer supplies frames in reply
 * to what is sent. Collector keeps every packet a bus reports in seen.aux.
 */
using System;
using System.Linq;
using System.Threading;
using BeldaRix;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class AuxTests {
		private static readonly AuxPacket GOTO = new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GOTO, new AuxData(new byte[] { 1, 2, 3 }), true, true);

		[Fact]
		public void BuiltFrameParsesBackWholeSplitOrSeveral() {
			var frame = GOTO.ToBinary();
			// Start 0x3B, length 6 (source, destination, command and three data bytes), 0x22,
			// 0x12, command 2, data 1 2 3, then the checksum: 6+0x22+0x12+2+1+2+3 = 0x42, and
			// 0x100 - 0x42 = 0xBE.
			Assert.Equal(new byte[] { 0x3B, 6, 0x22, 0x12, 2, 1, 2, 3, 0xBE }, frame);
			Assert.False(GOTO.Equals(frame));

			var parser = new AuxParser();
			// Four bytes are less than a frame, so nothing is queued yet; the second Add finishes
			// it and carries a whole second copy, giving two packets.
			parser.Add(frame.Take(4).ToArray());
			Assert.False(parser.ItemParsed());
			parser.Add(frame.Skip(4).Concat(frame).ToArray());
			foreach (var i in new[] { 1, 2 }) {
				var p = parser.Get();
				// The casts make each element an int like the literals, since object equality
				// treats a boxed int and a boxed value of another type as unequal.
				Assert.Equal(new object[] { 0x22, 0x12, 2 }, new object[] { (int)p.source, (int)p.destination, (int)p.command });
				Assert.Equal(new byte[] { 1, 2, 3 }, p.data);
			}
			Assert.False(parser.ItemParsed());
			// xUnit's Throws demands the exact type, so Get on an empty queue throws
			// SystemException itself.
			Assert.Throws<SystemException>(() => parser.Get());
		}

		[Fact]
		public void BadStartLengthOrChecksumIsDropped() {
			var frame = GOTO.ToBinary();
			var badChecksum = frame.ToArray();
			// XOR with 0xFF turns the checksum 0xBE into 0x41, so the sum check fails and the
			// frame is dropped.
			badChecksum[8] ^= 0xFF;
			var parser = new AuxParser();
			parser.Add(new byte[] { 0x00, 0x55 });                  // bad start bytes
			parser.Add(new byte[] { 0x3B, 0x02 });                  // length under 3
			parser.Add(new byte[] { 0x3B, 0x0C });                  // length over 11
			parser.Add(badChecksum);
			parser.Add(new byte[] { 0x3C, 0, 0, 0, 3, 5, 0xF8 });  // extended frame, not queued
			Assert.False(parser.ItemParsed());
			parser.Add(frame.Take(5).ToArray());
			// Reset throws away the five buffered bytes, so the full frame that follows is read
			// from its own start byte.
			parser.Reset();
			parser.Add(frame);
			Assert.Equal(new byte[] { 1, 2, 3 }, parser.Get().data);
			Assert.False(parser.ItemParsed());
		}

		[Fact]
		public void AuxBusParsesBothDirectionsAndTellsCommandFromResponse() {
			var port = new TestPort();
			var bus = new AuxBus(port);
			var seen = new Collector();
			bus.Assign(seen);

			bus.Send(GOTO);
			Assert.Equal(GOTO.ToBinary(), port.sent.Single());
			var sent = seen.aux.Single();
			Assert.True(sent.isTx && sent.isCmd);
			Assert.Same(AuxMtrCommands.GOTO, sent.command);

			// Tables: NEX_REMOTE has no commands, so a motor command from the focuser is a response.
			port.Receive(new AuxPacket(AuxDevices.FOCUSER, AuxDevices.NEX_REMOTE, AuxMtrCommands.GET_POSITION, new AuxData(new byte[] { 0x40, 0, 0 }), false, false).ToBinary());
			var response = seen.aux.Last();
			Assert.False(response.isTx || response.isCmd);
			Assert.Same(AuxDevices.FOCUSER, response.source);
			// The data bytes 0x40 0 0 are the position 0x400000, a quarter of the 24-bit circle,
			// so the brief shows 90 degrees.
			Assert.Equal("90* 0' 0\"", response.data.brief);

			// Both motors know the command: the first is a command, its reverse within 200 ms a
			// response, and after 200 ms the same frame is a command again.
			var toAlt = new AuxPacket(AuxDevices.AZM, AuxDevices.ALT, AuxMtrCommands.IS_GOTO_OVER, false, false).ToBinary();
			var fromAlt = new AuxPacket(AuxDevices.ALT, AuxDevices.AZM, AuxMtrCommands.IS_GOTO_OVER, new AuxData((byte)0xFF), false, false).ToBinary();
			port.Receive(toAlt);
			Assert.True(seen.aux.Last().isCmd);
			port.Receive(fromAlt);
			Assert.False(seen.aux.Last().isCmd);
			Thread.Sleep(250);
			port.Receive(fromAlt);
			Assert.True(seen.aux.Last().isCmd);

			port.Close();
			bus.Send(GOTO);
			Assert.Single(port.sent);
		}

		[Fact]
		public void BackOfHcBusSendsPassthroughAndTakesEightBytesAndHashAsResponse() {
			var port = new TestPort();
			var bus = new BackOfHcBus(port);
			var seen = new Collector();
			bus.Assign(seen);

			bus.Send(GOTO);
			// 0x50, then 4 (three data bytes + 1), destination 0x12, command 2, data 1 2 3, and
			// the closing 0x08.
			Assert.Equal(new byte[] { 0x50, 4, 0x12, 2, 1, 2, 3, 0x08 }, port.sent.Single());
			port.Receive(1, 2, 3, 4);
			// The bus joins the two pieces into one response of eight bytes ended by 0x23 ('#'),
			// and takes source and command from the GOTO it sent.
			port.Receive(5, 6, 7, 8, 0x23);
			var p = seen.aux.Single();
			Assert.Same(AuxDevices.FOCUSER, p.source);
			Assert.Same(AuxDevices.NEX_REMOTE, p.destination);
			Assert.Same(AuxMtrCommands.GOTO, p.command);
			Assert.False(p.isCmd || p.isTx);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, p.data.bytes);

			// A reply of another length is dropped, and the next one is still taken.
			port.Receive(1, 2, 3, 4, 5, 6, 7, 8, 9, 0x23);
			port.Receive(8, 7, 6, 5, 4, 3, 2, 1, 0x23);
			Assert.Equal(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 }, seen.aux.Last().data.bytes);
		}

		[Fact]
		public void GetResponseMatchesReplyIgnoringEchoAndOthersOrTimesOut() {
			var port = new TestPort();
			var comm = new AuxCommunicator(new AuxBus(port));
			var query = new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.FOCUSER, AuxMtrCommands.GET_POSITION, true, true);
			// Only the third frame matches both the queried device and the command: the first
			// comes from the focuser with another command, the second from ALT.
			port.answer = sent => new[] {
				new AuxPacket(AuxDevices.FOCUSER, AuxDevices.NEX_REMOTE, AuxMtrCommands.IS_GOTO_OVER, new AuxData((byte)0), false, false).ToBinary(),
				new AuxPacket(AuxDevices.ALT, AuxDevices.NEX_REMOTE, AuxMtrCommands.GET_POSITION, new AuxData(new byte[] { 9, 9, 9 }), false, false).ToBinary(),
				new AuxPacket(AuxDevices.FOCUSER, AuxDevices.NEX_REMOTE, AuxMtrCommands.GET_POSITION, new AuxData(new byte[] { 0, 1, 2 }), false, false).ToBinary()
			};
			var reply = comm.GetResponse(query, TimeSpan.FromMilliseconds(200));
			Assert.True(reply.isValid);
			Assert.Equal(new byte[] { 0, 1, 2 }, reply.value.data.bytes);

			port.answer = sent => new byte[0][];
			var start = DateTime.Now;
			var none = comm.GetResponse(query, TimeSpan.FromMilliseconds(200));
			Assert.False(none.isValid);
			Assert.Equal("no response detected", none.errorMessage);
			Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(200));

			// Replies keep being found while the port's thread delivers them among other traffic.
			var other = new AuxPacket(AuxDevices.ALT, AuxDevices.NEX_REMOTE, AuxMtrCommands.GET_POSITION, false, false);
			var answer = new AuxPacket(AuxDevices.FOCUSER, AuxDevices.NEX_REMOTE, AuxMtrCommands.GET_POSITION, false, false);
			bool asking = true;
			// Another thread keeps calling NewData while this one queries 2000 times, so every
			// query must find its answer among the ALT packets.
			var delivery = System.Threading.Tasks.Task.Run(() => { while (asking) { comm.NewData(other); comm.NewData(answer); } });
			for (int i = 0; i < 2000; i++) Assert.True(comm.GetResponse(query, TimeSpan.FromMilliseconds(200)).isValid);
			asking = false;
			delivery.Wait();
		}
	}
}
