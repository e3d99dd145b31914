/*
 * Raised by ExpressionNode for unbalanced brackets or an empty bracket pair.
 */
namespace ValleLia.Tools.NumericalExpressions {
	public class InvalidBracketException : NumericalExpressionException {
		public InvalidBracketException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
