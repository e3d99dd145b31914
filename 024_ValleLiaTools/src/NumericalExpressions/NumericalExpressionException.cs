/*
 * Common base of the expression errors, so callers can catch them together.
 */
using System;
namespace ValleLia.Tools.NumericalExpressions {
	public class NumericalExpressionException : Exception {
		public NumericalExpressionException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
