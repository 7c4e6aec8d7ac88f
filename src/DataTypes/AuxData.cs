/*
 * Holds the payload bytes of an aux message together with a short readable text, named brief. The
 * base class chooses the text from the command and destination device, with a hyphenated hex dump
 * as the fallback, and each subclass decodes one value kind, such as a BAM angle, a tracking rate,
 * a flag or a version, keeping the decoded number beside bytes and brief. Subclasses either set
 * bytes and brief themselves through the protected parameterless constructor or start from the hex
 * text of the byte[] constructor and overwrite it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BeldaRix.DataTypes {
	public class AuxData {
		public byte[] bytes { get; protected set; }
		public string brief { get; protected set; }

		public AuxData(AuxDevice src, AuxDevice dst, AuxCommand cmd, IEnumerable<byte> data) {
			bytes = data.ToArray();
			// dst is read only for the yes/no query commands and the status flags; src is not
			// read.
			brief = _Get(src, dst, cmd, data.ToArray());
		}

		public AuxData(byte[] bytes) {
			this.bytes = bytes;
			brief = _GetDataRaw(bytes);
		}

		public AuxData(byte[] bytes, string brief) {
			this.bytes = bytes;
			this.brief = brief;
		}

		protected AuxData() { }

		public AuxData(byte value) {
			bytes = new byte[1];
			bytes[0] = value;
			brief = _GetDataRaw(bytes);
		}
	    
		private static String _Get(AuxDevice src, AuxDevice dst, AuxCommand cmd, byte[] data) {
			// Empty data gives empty text for every command, so branches that read only data[0]
			// need no length test.
			if (data.Length == 0 || cmd == null) {
				return "";
			} else if (cmd == AuxMtrCommands.IS_APPROACH_DIR_NEG ||
				cmd == AuxMtrCommands.IS_AUX_GUIDE_ACTIVE ||
				cmd == AuxMtrCommands.IS_CORDWRAP_ON ||
				cmd == AuxMtrCommands.IS_GOTO_OVER ||
				cmd == AuxMtrCommands.IS_MVSWITCH_OVER ||
				cmd == AuxMtrCommands.IS_PECTRAIN_OVER ||
				cmd == AuxMtrCommands.IS_USER_LIMIT_ENABLED) {
				// Contains compares by code and name; when the destination's command set lists the
				// command the text is empty, else a zero first byte reads NO and any other YES.
				if (dst.commands.Contains(cmd))
					return "";
				else
					return (data[0] == 0) ? "NO" : "YES";
			} else if (cmd == AuxMtrCommands.PTRACK || cmd == AuxMtrCommands.NTRACK) {
				// Tracking rates are 24-bit big-endian counts of 1/10240 arc-second per second: 00
				// 3C 00 is 15360, shown as 1.5. Any other length falls through to the hex dump at
				// the end, as in the other length-tested branches.
				if (data.Length == 3) {
					int value = (data[0] << 16) | (data[1] << 8) | (data[2] << 0);
					return ((decimal)value / 10240).ToString("0.##") + " arc-sec / sec";
				}
			} else if (cmd == AuxMtrCommands.GET_POSITION ||
				cmd == AuxMtrCommands.SET_POSITION ||
				cmd == AuxMtrCommands.GOTO ||
				cmd == AuxMtrCommands.GOTO2 ||
				cmd == AuxMtrCommands.SET_POS_BACKLASH ||
				cmd == AuxMtrCommands.SET_NEG_BACKLASH) {
				if (data.Length == 3) {
					return _FromBam(data);
				}
			} else if (cmd == AuxMtrCommands.SET_CUSTOM_RATE9_ENA ||
				cmd == AuxMtrCommands.SET_HARDSWITCH_ENABLE ||
				cmd == AuxMtrCommands.GET_CUSTOM_RATE9_ENA ||
				cmd == AuxMtrCommands.GET_HARDSWITCH_ENABLE ||
				cmd == AuxMtrCommands.SET_USER_LIMIT_ENABLED) {
				// Only the first byte decides; extra bytes are ignored.
				return (data[0] != 0) ? "Enabled" : "Disabled";
			} else if (cmd == AuxMtrCommands.SET_CUSTOM_RATE9) {
				if (data.Length == 2) {
					// Big-endian count of 1/10000 degree per second: 27 10 is 10000, shown as 1.
					int value = (data[0] << 8) | (data[1]);
					return ((decimal)value / 10000).ToString() + " deg / sec";
				}
			} else if (cmd == AuxMtrCommands.GET_CUSTOM_RATE9) {
				if (data.Length == 4) {
					// Four bytes hold two such rates, negative direction first.
					int valueNegative = (data[0] << 8) | (data[1]);
					int valuePositive = (data[2] << 8) | (data[3]);
					return ((decimal)valueNegative / 10000).ToString() + " deg / sec : "
						+ ((decimal)valuePositive / 10000).ToString() + " deg / sec";
				}
			} else if (cmd == AuxMtrCommands.PMSLEW_RATE || cmd == AuxMtrCommands.NMSLEW_RATE) {
				return "Rate " + data[0].ToString();
			} else if (cmd == AuxMtrCommands.SET_PID_KP || cmd == AuxMtrCommands.SET_PID_KI || cmd == AuxMtrCommands.SET_PID_KD) {
				if (data.Length == 2) {
					// The short cast makes the gain signed: FF FE reads -2.
					var value = (short)((data[0] << 8) | (data[1]));
					return "Gain: " + value.ToString();
				}
			} else if (cmd == AuxPowerCommands.STATUS) {
				String type;
				switch(data[0]) {
					case 0: type = "discharging"; break;
					case 1: type = "charging"; break;
					case 2: type = "charged"; break;
					case 3: type = "charge fault"; break;
					default: type = "unknown"; break;
				}
				String level;
				switch(data[1]) {
					case 0: level = "LOW"; break;
					case 1: level = "MID"; break;
					case 2: level = "HIGH"; break;
					default: level = "unknown"; break;
				}
				String timeStr;
				// Six bytes: state, level, then a big-endian 32-bit count of 1/10000000 volt; 07
				// 27 0E 00 is 120000000, shown as 12V.
				int time = (data[2]<<24) | (data[3]<<16) | (data[4]<<8) | (data[5]);
				timeStr = ((decimal)time / 10000000).ToString() + "V";
				return "State: " + type + " - Level: " + level + " " + timeStr;
			} else if (cmd == AuxATL300_400Commands.ACTIVATE_PEC ||
						cmd == AuxATL300_400Commands.STOP_TALKING) {
				return (data[0] != 0) ? "Enabled" : "Disabled";
			} else if (cmd == AuxATL300_400Commands.GET_STATUS) {
				// Bit 0x04 gives the home direction, 0x01 and 0x02 the hardstops, and 0x08 the PEC
				// block only for RA_SENSOR; 0x05 reads "Home is in Positive Direction : Positive
				// Hardstop Reached".
				var type = "Home is in " + ((data[0] & 0x04) != 0 ? "Positive" : "Negative") + " Direction";
				if ((data[0] & 0x01) != 0)
					type += " : Positive Hardstop Reached";
				if ((data[0] & 0x02) != 0)
					type += " : Negative Hardstop Reached";
				if (dst == AuxDevices.RA_SENSOR) {
					if ((data[0] & 0x08) != 0)
						type += " : PEC is Blocked";
					else
						type += " : PEC is NOT Blocked";
				}
				return type;
			} else if (cmd == AuxWifiCommands.STATUS) {
				// One byte is a set request, two bytes a mode and connection state reply.
				if (data.Length == 1)
					return (data[0] != 0) ? "Enable Module" : "Disable Module";

				if (data.Length == 2) {
					var type = (data[0] != 0) ? "Direct Connect" : "Access Point (WLAN)";
					String status;
					switch(data[1]) {
						case 0: status = "Disabled"; break;
						case 1: status = "Not Connected"; break;
						case 2: status = "Network Connected"; break;
						case 3: status = "App Connected"; break;
						default: status = "Unknown"; break;
					}
					return type + " - " + status;
				}
			} else if (cmd == AuxWifiCommands.GET_VERSION) {
				// Reads four bytes in the machine's byte order.
				return "Version: " + BitConverter.ToInt32(data, 0).ToString();
			} else if (cmd == AuxWifiCommands.MODULE_ID) {
				switch (data[0]) {
					case 1: return "Roving Networks";
					case 2: return "AckMe";
					case 3: return "AMW106 off-the-shelf";
					// Unlisted ids fall through to the hex dump.
					default: break;
				}
			} else if ("READY" == cmd.name) {
				return (data[0] != 0) ? "Ready" : "Not ready";
			} else if ("LAT" == cmd.name || "LONG" == cmd.name) {
				return _FromBam(data);
			} else if ("DATE" == cmd.name) {
				var months = new String[] { "-",
						"Jan", "Feb", "Mar", "Apr", "May", "Jun",
						"Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
				// Index 0 is a placeholder, so months 1 to 12 map to their abbreviations.
				return months[data[0]] + " " + data[1].ToString();
			} else if ("YEAR" == cmd.name) {
				return ((data[0] << 8) | data[1]).ToString();
			} else if ("RAW_TIME" == cmd.name) {
				return data[0].ToString() + ":" + data[1].ToString() + ":" + data[2].ToString();
			} else if ("DATETIME" == cmd.name) {
				var months = new string[] { "-",
						"Jan", "Feb", "Mar", "Apr", "May", "Jun",
						"Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
				// Bytes run seconds, minutes, hours, then day, month index and year.
				var time = data[2].ToString() + ":" + data[1].ToString() + ":" + data[0].ToString();
				var date = months[data[4]] + " " + data[3].ToString() + ", " + data[5].ToString();
				return date + " " + time;
			} else if ("GET_VERSION" == cmd.name) {
				if (data.Length == 2) {
					return "Major " + data[0].ToString() +
														" : Minor " + data[1].ToString();
				} else if (data.Length == 4) {
					// Build is a big-endian 16-bit value in the last two bytes.
					int build = (data[2] << 8) | (data[3]);
					return "Major " + data[0].ToString() +
							  " : Minor " + data[1].ToString() +
							  " : Build " + build.ToString();
				}
			}

			// Fallback text, two upper-case hex digits per byte joined by hyphens, e.g.
			// "01-A0-FF".
			return BitConverter.ToString(data.ToArray());
		}

		private String _GetDataRaw(byte[] data) {
			String ret = "";
    
			// Same format as the fallback above; an empty array gives an empty string.
			for (int k = 0; k < data.Length; k++) {
				String byte_ = data[k].ToString("X2");
				ret += byte_;
				if (k < data.Length - 1)
					ret += "-";
			}
    
			return ret;
		}

		private static String _FromBam(byte[] bam) {
			decimal angle = AuxCommon.GetAngle(bam);
			int deg = (int)angle;
			int min = (int)(Math.Abs(((angle - deg) * 60)));
			int sec = (int)(Math.Abs((((angle-deg)*60)-min)*60));

			return deg.ToString() + "* " + min.ToString() + "' " + sec.ToString() + "\"";
		}
	}

	public class ArcsecPerSecAuxData : AuxData {
		public decimal rate { get; private set; }


		public ArcsecPerSecAuxData(byte[] bytes) {
			// Any other length leaves bytes and brief null and rate zero.
			if (bytes.Length == 3) {
				var value = (bytes[0] << 16) | (bytes[1] << 8) | (bytes[2] << 0);
				rate = (decimal)value / 10240;
				this.bytes = bytes;
				brief = rate.ToString("0.##") + " arc-sec / sec";
			}
	    }

		public ArcsecPerSecAuxData(decimal rate) {
			this.rate = rate;
			// Encoding truncates: 1.5 gives 15360, bytes 00 3C 00.
			var value = (int)(rate * 10240);
			this.bytes = new byte[3];
			this.bytes[0] = (byte)(value >> 16);
			this.bytes[1] = (byte)(value >> 8);
			this.bytes[2] = (byte)(value);
			this.brief = rate.ToString("0.##") + " arc-sec / sec";
		}
	}

	public class BamAuxData : AuxData {
		public decimal valueDeg { get; private set; }
		public int valueBam { get; private set; }

		/// <summary>
		/// The base constructor writes a hex brief first; it is replaced by degrees, minutes and
		/// seconds. At least three bytes are needed.
		/// </summary>
		public BamAuxData(byte[] bytes) : base(bytes) {
			this.brief = _BamToString(bytes);
			this.valueDeg = _GetAngle(bytes);
			// Raw 24-bit unsigned count, 0 to 0xFFFFFF.
			this.valueBam = (bytes[0] << 16) + (bytes[1] << 8) + bytes[2];
		}

		public BamAuxData(decimal value) : base(_GetBam(value)) {
			this.brief = _BamToString(bytes);
			// Keeps the requested angle, not the truncated value the bytes hold.
			this.valueDeg = value;
			this.valueBam = (bytes[0] << 16) + (bytes[1] << 8) + bytes[2];
		}

		private static string _BamToString(byte[] bam) {
			decimal angle = AuxCommon.GetAngle(bam);
			int deg = (int)angle;
			int min = (int)(Math.Abs(((angle - deg) * 60)));
			int sec = (int)(Math.Abs((((angle - deg) * 60) - min) * 60));

			return deg.ToString() + "* " + min.ToString() + "' " + sec.ToString() + "\"";
		}

		private static String _BamToAngle(byte[] bam) {
			decimal angle = AuxCommon.GetAngle(bam);
			int deg = (int)angle;
			int min = (int)(Math.Abs(((angle - deg) * 60)));
			int sec = (int)(Math.Abs((((angle-deg)*60)-min)*60));

			return deg.ToString() + "* " + min.ToString() + "' " + sec.ToString() + "\"";
		}

		/// <summary>
		/// Same arithmetic as AuxCommon.GetAngle and GetBAM.
		/// </summary>
		public static decimal _GetAngle(byte[] bam) {
			return ((decimal)((bam[0] << 16) + (bam[1] << 8) + bam[2]) * 360 / 0x01000000);
		}

		public static byte[] _GetBam(decimal angle) {
			var ret = new byte[3];
			int bams = (int)(angle * 0x01000000 / 360 );

			ret[0] = (byte)((bams >> 16) & 0xFF);
			ret[1] = (byte)((bams >>  8) & 0xFF);
			ret[2] = (byte)((bams >>  0) & 0xFF);

			return ret;
		}
	}

	class DegPerSecAuxData : AuxData {
		public decimal rate { get; private set; }

		public DegPerSecAuxData(byte[] bytes) {
			// Big-endian count of 1/10000 degree per second.
			this.rate = (decimal)((bytes[0] << 8) | (bytes[1])) / 10000;
			this.bytes = bytes;
			this.brief = rate.ToString() + " deg / sec";
		}

		public DegPerSecAuxData(decimal rate) {
			this.rate = rate;
			this.brief = rate.ToString() + " deg / sec";
			this.bytes = new byte[2];
			// 1.5 gives 15000, bytes 3A 98; only the low 16 bits are kept.
			var value = (int)(rate * 10000);
			this.bytes[0] = (byte)(value >> 8);
			this.bytes[1] = (byte)(value);
		}
	}

	public class EnableAuxData : AuxData {
		public bool enabled { get; private set; }

		public EnableAuxData(byte[] bytes) {
			this.bytes = bytes;
			// Any nonzero first byte counts as enabled.
			this.enabled = bytes[0] != 0;
			this.brief = enabled ? "ENABLED" : "DISABLED";
		}

		public EnableAuxData(bool enabled) : this(new byte[] { enabled ? (byte)1 : (byte)0 }) {}
	}

	public class PlateListAuxData {
		public PlateListAuxData() { }
	}

	public class SlewRateAuxDatacs : AuxData {
		public int rate { get; private set; }

		public SlewRateAuxDatacs(byte[] bytes) {
			this.rate = bytes[0];
			this.bytes = bytes;
			this.brief = "RATE " + rate.ToString();
		}

		public SlewRateAuxDatacs(int rate) {
			this.rate = rate;
			this.brief = "RATE " + rate.ToString();
			this.bytes = new byte[1];
			// Only the low eight bits are sent, so 256 becomes 0 while rate keeps 256.
			this.bytes[0] = (byte)rate;
		}
	}

	public class VersionAuxData : AuxData {
		public int major { get; private set; }
		public int minor { get; private set; }
		public int build { get; private set; }

		public VersionAuxData(byte[] bytes) : base(bytes) {
			// Other lengths keep the hex brief from the base constructor and leave major, minor
			// and build at zero.
			if (bytes.Length == 2) {
				this.major = bytes[0];
				this.minor = bytes[1];
				this.brief = "Major " + major.ToString() + " : Minor " + minor.ToString();
			} else if (bytes.Length == 4) {
				this.major = bytes[0];
				this.minor = bytes[1];
				this.build = bytes[2] << 8 | bytes[3];
				this.brief = "Major " + major.ToString() + " : Minor " + minor.ToString() + " : Build " + build.ToString();
			}
		}
	}

	public class YesNoAuxData : AuxData {
		public bool yes { get; private set; }

		public YesNoAuxData(byte[] bytes) {
			this.bytes = bytes;
			this.yes = bytes[0] != 0;
			// Reads ENABLED or DISABLED, like EnableAuxData.
			this.brief = yes ? "ENABLED" : "DISABLED";
		}

		public YesNoAuxData(bool yes) : this(new byte[] { yes ? (byte)1 : (byte)0 }) {}
	}
}
