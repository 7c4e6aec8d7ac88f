/*
 * Converts between decimal degrees and the three-byte big-endian Binary Angle Measure, where a
 * full turn is 0x1000000 units, and formats such bytes as degrees, minutes and seconds.
 */
using System;

namespace BeldaRix.DataTypes {
	public static class AuxCommon {
		/**
      	* Converts a decimal representation of an angle into a
      	* Binary Angle Measure (BAM) representation.
      	*/
		public static byte[] GetBAM(decimal angle) {
			var bytes = new byte[3];

			// Truncates toward zero: 90 gives 0x400000, bytes 40 00 00; -90 wraps to C0 00 00,
			// which reads back as 270.
			var bams = (int)(angle * 0x01000000 / 360);
			bytes[0] = (byte)( (bams >> 16) & 0xFF);
			bytes[1] = (byte)( (bams >>  8) & 0xFF);
			bytes[2] = (byte)( (bams >>  0) & 0xFF);

			return bytes;
		}

		public static byte[] GetBAM(int bamInt) {
			byte[] bytes = {	(byte)(( bamInt >> 16 ) & 0xFF),
								(byte)(( bamInt >>  8 ) & 0xFF), 
								(byte)(( bamInt >>  0 ) & 0xFF) 
							};
 
			return bytes;
		}

		public static decimal GetAngle(byte[] BAM) {
			return ((decimal)((BAM[0] << 16) + (BAM[1] << 8) + BAM[2]) * 360 / 0x01000000);
		}

		public static string BamToString(byte[] bam) {
			decimal angle = GetAngle(bam);
			int deg = (int)angle;
			// 12.5 degrees gives 12, 30 and 0, printed as 12* 30' 0".
			int min = (int)(Math.Abs(((angle - deg) * 60)));
			int sec = (int)(Math.Abs((((angle-deg)*60)-min)*60));

			return deg.ToString() + "* " + min.ToString() + "' " + sec.ToString() + "\"";
		}
	}
}
