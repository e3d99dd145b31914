/*
 * Raised by CalculateNode when a division's right operand is zero.
 */
namespace ValleLia.Tools.NumericalExpressions {
	public class ZeroDividException : NumericalExpressionException {
		public ZeroDividException(string message) : base(message) {
		}
	}
}// ValleLia.Tools.NumericalExpressions
