/*
 * Describes aux commands as a byte code with a name and info text, and gives command sets a lookup
 * by code or name that subclasses supply only by enumerating their commands. Lookups scan in
 * enumeration order, so with duplicates the first match wins, and a miss yields a made-up
 * placeholder command instead of null.
 */
using System.Collections.Generic;

namespace BeldaRix.DataTypes {
	public class AuxCommand {
		public string name{get;private set;}
		public string info{get;private set;}
		public byte value {get;private set;}

		public AuxCommand(byte value, string name, string info) {
			this.name =name;
			this.info =info;
			this.value =value;
		}

		/// <summary>
		/// Two commands are equal when both code and name match; info is ignored, and the hash uses
		/// the code alone, so equal commands hash alike.
		/// </summary>
		public bool Equals(AuxCommand other) {
			return other.value == value && other.name == name;
		}

		public override int GetHashCode() {
 			 return value.GetHashCode();
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			else
				return obj is AuxCommand && Equals((AuxCommand)obj);
		}

		public override string ToString() {
			return name;
		}
	}

	public abstract class AuxCommands : IEnumerable<AuxCommand> {

		public abstract IEnumerator<AuxCommand> GetEnumerator();

		public bool Has(byte value) {
			foreach (AuxCommand command in this) {
				if (command.value == value)
					return true;
			}
			return false;
		}

		public bool Has(string name) {
			foreach (AuxCommand command in this) {
				if (command.name == name)
					return true;
			}
			return false;
		}

		public AuxCommand Get(byte value) {
			foreach (AuxCommand command in this) {
				if (command.value == value)
					return command;
			}
			// Placeholder for an unlisted code, e.g. 0x1F gives the name "UNKNOWN: 0x1F".
			return new AuxCommand(value, "UNKNOWN: 0x" + value.ToString("X2"), "COMMAND NOT KNOWN");
		}

		public AuxCommand Get(string name) {
			foreach (AuxCommand command in this) {
				if (command.name == name)
					return command;
			}
			// A name miss gives a placeholder with code 0; since no listed command has that name,
			// it equals none of them.
			return new AuxCommand(0, name, "COMMAND NOT KNOWN");
		}

		private System.Collections.IEnumerator GetEnumeratorPrivate() {
			return GetEnumerator();
		}

#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumeratorPrivate();
		}

#endregion
	}

	public class NoAuxCommands : AuxCommands {
		/// <summary>
		/// Enumerates nothing, so Has is false and Get always returns a placeholder.
		/// </summary>
		public override IEnumerator<AuxCommand> GetEnumerator() {
			yield break;
		}
	}
}
