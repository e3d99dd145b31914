/*
 * Raised for misplaced operators, stray commas, bad function arguments or arity.
 */
namespace ValleLia.Tools.NumericalExpressions {
	public class MalformedExpressionException : NumericalExpressionException {
		public MalformedExpressionException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
