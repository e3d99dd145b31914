/*
 * Raised when an operator node's child is not a parsable number.
 */
namespace ValleLia.Tools.NumericalExpressions {
	public class InvalidOperandException : NumericalExpressionException {
		public InvalidOperandException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
