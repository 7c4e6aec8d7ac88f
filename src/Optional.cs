/*
 * Carries either a value or an error message, chosen by the two factory methods; isValid tells
 * which, and reading the side that is absent throws.
 */
using System;

namespace BeldaRix {
	public class Optional<T> {
		private T _value;
		private string _errorMessage;

		public bool isValid {get; private set;}

		public T value {
			// Callers test isValid first; the focuser program treats an invalid reading as a lost
			// connection.
			get { if (isValid) return _value; else throw new Exception("This item is not valid and therefore can not be read"); }
			private set { _value = value;}
		}

		public string errorMessage {
			get { if (!isValid) return _errorMessage; else throw new Exception("This item is valid and therefore has no error message"); }
			private set { _errorMessage = value; }
		}

		private Optional(T value) {
			this.value = value;
			this.isValid = true;
		}

		private Optional(string errorMessage) {
			this.errorMessage = errorMessage;
			this.isValid = false;
		}

		public static Optional<T> GetValid(T value) {
			return new Optional<T>(value);
		}

		public static Optional<T> GetInvalid(string errorMessage) {
			return new Optional<T>(errorMessage);
		}
	}
}
