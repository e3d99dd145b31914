/*
 * Raised when an operator node's symbol, such as '=', has no calculation.
 */
namespace ValleLia.Tools.NumericalExpressions {
	public class InvalidOperatorException : NumericalExpressionException {
		public InvalidOperatorException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
