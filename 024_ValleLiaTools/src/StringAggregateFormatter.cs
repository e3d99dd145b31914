/*
 * Reformats numeric text with a stored .NET format string such as "F2", turning "3.14159" into
 * "3.14"; null, empty or unparsable text is returned unchanged.
 */
using System;

namespace ValleLia.Tools {
	public class StringAggregateFormatter {
		private string format;

		public StringAggregateFormatter(string format) {
			this.format = format;
		}

		public string Format(string s) {
			if (string.IsNullOrEmpty(s)) {
                GC.KeepAlive(this);
                return s;
			}
			double value;
			bool success = double.TryParse(s, out value);
			if (!success) {
                GC.KeepAlive(this);
                return s;
			}
			string ret = value.ToString(format);
			GC.KeepAlive(this);
			return ret;
		}
	}
}
