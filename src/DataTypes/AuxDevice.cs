/*
 * Describes an aux bus device by its byte address, name, display color and the command set it
 * understands, which command lookups and the message text formatting consult.
 */
using System;
using System.Drawing;

namespace BeldaRix.DataTypes {
	public class AuxDevice {
		public String name {get;private set;}
    	public byte value {get;private set;}
    	public Color color {get;private set;}
    	public AuxCommands commands {get;private set;}

		public AuxDevice(byte value, string name, Color color) {
			this.name = name;
			this.value = value;
			this.color = color;
			// Without a given set the device gets an empty one, so commands is not null and its
			// lookups return placeholders.
			commands = new NoAuxCommands();
		}

		public AuxDevice(byte value, string name, Color color, AuxCommands commands) {
			this.name = name;
			this.value = value;
			this.color = color;
			this.commands = commands;
		}

		public bool Equals(AuxDevice other) {
			// Equality compares code and name only; GetHashCode takes the code, so equal devices
			// hash alike.
			return other.value == value && other.name == name;
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			else
				return obj is AuxDevice && Equals((AuxDevice)obj);
		}

		public override int GetHashCode() {
 			 return value.GetHashCode();
		}

		public override string ToString() {
			return name;
		}
	}
}
