/*
 * Holds one angle in two forms, decimal degrees and the byte form kept in bam, building either one
 * from the other through AuxCommon, and splits it into whole degrees, minutes and seconds. The
 * operators work on the decimal value and build a fresh Angle, so the bytes are always recomputed.
 */
using System;
using BeldaRix.DataTypes;

namespace BeldaRix.Communication {

    public class Angle {

        public byte[] bam { get; private set; }
        public bool isPositive { get; private set; }
        public decimal angle { get; private set; }
        public int deg { get; private set; }
        public int min { get; private set; }
        public int sec { get; private set; }

        public Angle(byte[] bam) {
            this.bam = bam;
            angle = AuxCommon.GetAngle(bam);
            // deg truncates toward zero, while minutes and seconds use the absolute remainder. So
            // -10.5 gives deg -10, min 30 and sec 0, and for -0.5 only isPositive keeps the sign.
            // isPositive is false for zero.
            deg = (int)angle;
            min = (int)(Math.Abs(angle - deg) * 60.0m);
            sec = (int)((((Math.Abs(angle - deg) * 60.0m) - min) * 60.0m));
            isPositive = angle > 0.0m;
        }

        public Angle(decimal angle) {
            this.bam = AuxCommon.GetBAM(angle);
            this.angle = angle;
            deg = (int)angle;
            min = (int)(Math.Abs(angle - deg) * 60.0m);
            sec = (int)((((Math.Abs(angle - deg) * 60.0m) - min) * 60.0m));
            isPositive = angle > 0.0m;
        }

        public static Angle operator +(Angle a1, Angle a2) {
            return new Angle(a1.angle + a2.angle);
        }

        public static Angle operator -(Angle a1, Angle a2) {
            return new Angle(a1.angle - a2.angle);
        }

        public static Angle operator /(Angle a, decimal d) {
            return new Angle(a.angle / d);
        }

        public override string ToString() {
            return (deg.ToString() + "* " + min.ToString() + "' " + sec.ToString() + "\"");
        }

    }
}
