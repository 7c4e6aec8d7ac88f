/*
 * Checks the aux protocol library's payload and catalogue types against fixed byte arrays. Each
 * Briefs row is wrapped in an AuxData and must give an expected brief text and return its bytes
 * unchanged. The facts decode and re-encode typed payloads, convert angles to and from three-byte
 * binary angles, and read mount version replies. They also look devices and commands up by value
 * and by name, and check both sides of Optional. Each test builds its own values, so no state is
 * shared between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeldaRix;
using BeldaRix.Communication;
using BeldaRix.DataTypes;
using Xunit;

namespace FocuserCalibrationProgram.Tests {
	public class DataTypeTests {
		/// <summary>
		/// Each row holds destination, command, payload and expected brief; the row helper fixes
		/// the destination to NEX_REMOTE, so only the rows written out in full name another device.
		/// </summary>
		public static IEnumerable<object[]> Briefs() {
			var remote = AuxDevices.NEX_REMOTE;
			Func<AuxCommand, byte[], string, object[]> row = (cmd, data, brief) => new object[] { remote, cmd, data, brief };
			// Worked rows: 0x40 0 0 is 0x400000 of a 0x1000000 full turn, a quarter, so 90
			// degrees; 0 0x28 0 is 10240, read as 1 arc-sec per second; 0 100 is 100 hundredths,
			// so 0.01 deg per second; 0xFF 0xFE is -2 as a signed 16-bit value; 0x07 0xEA reads
			// big-endian as 2026. IS_GOTO_OVER sent to FOCUSER gives an empty brief, so the brief
			// depends on the destination as well as the command.
			return new[] {
				row(AuxMtrCommands.IS_GOTO_OVER, new byte[] { 0xFF }, "YES"),
				row(AuxMtrCommands.IS_CORDWRAP_ON, new byte[] { 0 }, "NO"),
				new object[] { AuxDevices.FOCUSER, AuxMtrCommands.IS_GOTO_OVER, new byte[] { 0xFF }, "" },
				row(AuxMtrCommands.PTRACK, new byte[] { 0, 0x28, 0 }, "1 arc-sec / sec"),
				row(AuxMtrCommands.GET_POSITION, new byte[] { 0x40, 0, 0 }, "90* 0' 0\""),
				row(AuxMtrCommands.SET_HARDSWITCH_ENABLE, new byte[] { 1 }, "Enabled"),
				row(AuxMtrCommands.SET_CUSTOM_RATE9, new byte[] { 0, 100 }, "0.01 deg / sec"),
				row(AuxMtrCommands.GET_CUSTOM_RATE9, new byte[] { 0, 100, 0, 200 }, "0.01 deg / sec : 0.02 deg / sec"),
				row(AuxMtrCommands.NMSLEW_RATE, new byte[] { 9 }, "Rate 9"),
				row(AuxMtrCommands.SET_PID_KD, new byte[] { 0xFF, 0xFE }, "Gain: -2"),
				row(AuxPowerCommands.STATUS, new byte[] { 1, 2, 0, 0x7A, 0x12, 0 }, "State: charging - Level: HIGH 0.8V"),
				row(AuxATL300_400Commands.ACTIVATE_PEC, new byte[] { 0 }, "Disabled"),
				new object[] { AuxDevices.RA_SENSOR, AuxATL300_400Commands.GET_STATUS, new byte[] { 0x05 }, "Home is in Positive Direction : Positive Hardstop Reached : PEC is NOT Blocked" },
				row(AuxATL300_400Commands.GET_STATUS, new byte[] { 0x0A }, "Home is in Negative Direction : Negative Hardstop Reached"),
				row(AuxWifiCommands.STATUS, new byte[] { 1 }, "Enable Module"),
				row(AuxWifiCommands.STATUS, new byte[] { 0, 3 }, "Access Point (WLAN) - App Connected"),
				row(AuxWifiCommands.GET_VERSION, BitConverter.GetBytes(1234), "Version: 1234"),
				row(AuxWifiCommands.MODULE_ID, new byte[] { 2 }, "AckMe"),
				row(AuxGpsCommands.READY, new byte[] { 0 }, "Not ready"),
				row(AuxGpsCommands.LAT, new byte[] { 0x20, 0, 0 }, "45* 0' 0\""),
				row(AuxGpsCommands.DATE, new byte[] { 3, 14 }, "Mar 14"),
				row(AuxGpsCommands.YEAR, new byte[] { 0x07, 0xEA }, "2026"),
				row(AuxGpsCommands.RAW_TIME, new byte[] { 21, 5, 9 }, "21:5:9"),
				row(AuxGpsCommands.DATETIME, new byte[] { 9, 5, 21, 14, 12, 26 }, "Dec 14, 26 21:5:9"),
				row(AuxMtrCommands.GET_VERSION, new byte[] { 7, 11 }, "Major 7 : Minor 11"),
				row(AuxMtrCommands.GET_VERSION, new byte[] { 7, 11, 0x04, 0xD2 }, "Major 7 : Minor 11 : Build 1234"),
				row(AuxMtrCommands.GOTO, new byte[] { 1, 2 }, "01-02"),
				row(AuxMtrCommands.GOTO, new byte[0], ""),
			};
		}

		[Theory]
		[MemberData(nameof(Briefs))]
		public void AuxDataBriefFollowsCommandKind(AuxDevice dst, AuxCommand cmd, byte[] data, string brief) {
			// The source is always NEX_REMOTE; the payload must come back through bytes with the
			// same content after the brief is built.
			var d = new AuxData(AuxDevices.NEX_REMOTE, dst, cmd, data);
			Assert.Equal(brief, d.brief);
			Assert.Equal(data, d.bytes);
		}

		/// <summary>
		/// Every typed payload is checked both ways, from bytes to value and from value to bytes:
		/// 2.5 arc-sec per second times 10240 is 25600, 0x006400, so 0 0x64 0; 1.5 deg per second
		/// is 15000 hundredths, 0x3A98.
		/// </summary>
		[Fact]
		public void TypedPayloadsDecodeAndEncode() {
			var bam = new BamAuxData(new byte[] { 0x40, 0, 0 });
			Assert.Equal(new object[] { 90m, 0x400000, "90* 0' 0\"" }, new object[] { bam.valueDeg, bam.valueBam, bam.brief });
			Assert.Equal(new byte[] { 0x20, 0, 0 }, new BamAuxData(45m).bytes);

			var version = new VersionAuxData(new byte[] { 7, 11, 0x04, 0xD2 });
			Assert.Equal(new[] { 7, 11, 1234 }, new[] { version.major, version.minor, version.build });
			Assert.Equal("Major 7 : Minor 11", new VersionAuxData(new byte[] { 7, 11 }).brief);
			Assert.Equal("01", new VersionAuxData(new byte[] { 1 }).brief);

			var rate = new ArcsecPerSecAuxData(new byte[] { 0, 0x28, 0 });
			Assert.Equal(1m, rate.rate);
			Assert.Equal(new byte[] { 0, 0x28, 0 }, rate.bytes);
			// The packet around the three-byte rate serializes to 9 bytes, so 6 bytes of it are
			// framing with these settings.
			Assert.Equal(9, new AuxPacket(AuxDevices.NEX_REMOTE, AuxDevices.AZM, AuxMtrCommands.PTRACK, rate, true, true).ToBinary().Length);
			// A one-byte payload is the wrong length for this type and is expected to leave bytes
			// null rather than throw.
			Assert.Null(new ArcsecPerSecAuxData(new byte[] { 1 }).bytes);
			var sent = new ArcsecPerSecAuxData(2.5m).bytes;
			Assert.Equal(new object[] { new byte[] { 0, 0x64, 0 }, 2.5m }, new object[] { sent, new ArcsecPerSecAuxData(sent).rate });

			Assert.Equal(new object[] { 5, "RATE 5" }, new object[] { new SlewRateAuxDatacs(new byte[] { 5 }).rate, new SlewRateAuxDatacs(5).brief });
			Assert.Equal(new byte[] { 5 }, new SlewRateAuxDatacs(5).bytes);
			Assert.Equal(new[] { "ENABLED", "DISABLED" }, new[] { new EnableAuxData(true).brief, new EnableAuxData(false).brief });
			Assert.Equal(new[] { "ENABLED", "DISABLED" }, new[] { new YesNoAuxData(true).brief, new YesNoAuxData(false).brief });
			Assert.False(new YesNoAuxData(new byte[] { 0 }).yes);

			var degrees = new DegPerSecAuxData(new byte[] { 0, 100 });
			Assert.Equal(new object[] { 0.01m, "0.01 deg / sec" }, new object[] { degrees.rate, degrees.brief });
			Assert.Equal(new byte[] { 0x3A, 0x98 }, new DegPerSecAuxData(1.5m).bytes);
		}

		[Fact]
		public void AnglesAndBamConvert() {
			// Angle splits decimal degrees by truncation: 0.5125 × 60 = 30.75 gives 30 minutes,
			// and 0.75 × 60 = 45 seconds; zero counts as not positive.
			var angle = new Angle(10.5125m);
			Assert.Equal(new[] { 10, 30, 45 }, new[] { angle.deg, angle.min, angle.sec });
			Assert.Equal("10* 30' 45\"", angle.ToString());
			Assert.True(angle.isPositive);
			Assert.False(new Angle(0m).isPositive);
			Assert.Equal(90m, new Angle(new byte[] { 0x40, 0, 0 }).angle);
			Assert.Equal(30m, (new Angle(10m) + new Angle(20m)).angle);
			Assert.Equal(-10m, (new Angle(10m) - new Angle(20m)).angle);
			Assert.Equal(5m, (new Angle(10m) / 2m).angle);
			Assert.Equal(new byte[] { 0x40, 0, 0 }, (new Angle(45m) + new Angle(45m)).bam);

			// The decimal overload takes degrees and the integer overload takes the raw count,
			// written as three big-endian bytes. Worked case for BamToString: 0x078000 is 491520
			// of 16777216, or 10.546875 degrees; 0.546875 × 60 = 32.8125 minutes and 0.8125 × 60 =
			// 48.75 seconds, truncated to 10* 32' 48".
			Assert.Equal(new byte[] { 0x40, 0, 0 }, AuxCommon.GetBAM(90m));
			Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, AuxCommon.GetBAM(0x123456));
			Assert.Equal(180m, AuxCommon.GetAngle(new byte[] { 0x80, 0, 0 }));
			Assert.Equal("10* 32' 48\"", AuxCommon.BamToString(new byte[] { 0x07, 0x80, 0 }));
		}

		[Fact]
		public void MountInfoReadsShortAndLongVersions() {
			var shortInfo = new MountInfo(new byte[] { 4, 2 }, new byte[] { 23, 1 });
			Assert.Equal(new[] { 4, 2, 0, 1 }, new[] { shortInfo.major, shortInfo.minor, shortInfo.build, shortInfo.hwRev });
			Assert.Equal(MountInfo.MOUNT.PKG_MCMODEL_CGX, shortInfo.name);
			var longInfo = new MountInfo(new byte[] { 7, 11, 0x04, 0xD2 }, new byte[] { 99, 3 });
			Assert.Equal(new[] { 7, 11, 1234, 3 }, new[] { longInfo.major, longInfo.minor, longInfo.build, longInfo.hwRev });
			Assert.Equal((MountInfo.MOUNT)99, longInfo.name);
		}

		[Fact]
		public void CataloguesLookUpKnownAndUnknown() {
			Assert.Equal(19, AuxDevices.Get().Count());
			Assert.Same(AuxDevices.FOCUSER, AuxDevices.Get(0x12));
			Assert.Same(AuxDevices.WIFI, AuxDevices.Get("WIFI"));
			Assert.True(AuxDevices.Has(0xB6) && AuxDevices.Has("LAMP"));
			Assert.False(AuxDevices.Has(0x5A) || AuxDevices.Has("NONE"));
			Assert.Equal("UNKNOWN: 5A", AuxDevices.Get(0x5A).name);
			Assert.Empty(AuxDevices.Get(0x5A).commands);
			Assert.Equal(0, AuxDevices.Get("NONE").value);
			Assert.True(AuxDevices.Get((byte)0x12).Equals(new AuxDevice(0x12, "FOCUSER", System.Drawing.Color.Black)));

			Assert.Same(AuxMtrCommands.IS_HS_CALIBRATED, AuxDevices.FOCUSER.commands.Get(43));
			Assert.Same(AuxGpsCommands.LAT, AuxDevices.GPS.commands.Get("LAT"));
			Assert.Same(AuxRtcCommands.SET_TIME, AuxDevices.RTC.commands.Get(0xB3));
			Assert.True(AuxDevices.POWER.commands.Has("FORCE_SLEEP"));
			Assert.False(AuxDevices.SSI_BOX.commands.Has(1));
			Assert.Equal("UNKNOWN: 0x3A", AuxDevices.WIFI.commands.Get(0x3A).name);
			Assert.Equal(0, AuxDevices.LAMP.commands.Get("NONE").value);
			// Each command of each device must resolve by its own value to that same instance, so
			// no two commands of one device share a value.
			foreach (var device in AuxDevices.Get())
				Assert.All(device.commands, c => Assert.Same(c, device.commands.Get(c.value)));

			Assert.Same(PlusRequests.PASSTHROUGH, PlusRequests.Get(0x08));
			Assert.True(PlusRequests.Has("EXECUTE") && !PlusRequests.Has(0x0B));
			Assert.Equal("UNKNOWN: 0B", PlusRequests.Get(0x0B).name);
			Assert.Equal(0, PlusRequests.Get("NONE").value);
			Assert.Same(PlusTypes.ERROR, PlusTypes.Get("ERROR"));
			Assert.True(PlusTypes.Has(0x09) && !PlusTypes.Has(0x03) && !PlusTypes.Has("NONE"));
			Assert.Equal("UNKNOWN: 03", PlusTypes.Get(0x03).name);
			Assert.Equal(new PlusType(0x02, "REQUEST", ""), PlusTypes.Get(0x02));
			Assert.Equal(11, PlusRequests.Get().Count());
			Assert.Equal(9, PlusTypes.Get().Count());
		}

		[Fact]
		public void OptionalHoldsOneSideAndRefusesTheOther() {
			var valid = Optional<int>.GetValid(5);
			Assert.True(valid.isValid);
			Assert.Equal(5, valid.value);
			Assert.Throws<Exception>(() => valid.errorMessage);
			var invalid = Optional<int>.GetInvalid("no response");
			Assert.False(invalid.isValid);
			Assert.Equal("no response", invalid.errorMessage);
			Assert.Throws<Exception>(() => invalid.value);
		}
	}
}
