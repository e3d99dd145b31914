namespace ValleLia.Tools.MatchingExpressions
{
	/// <summary>
	/// 内側に照合式を保有し、その結果を論理演算する照合式の基底クラスです（not, and, or, xor）。
	/// </summary>
	public abstract class LogicalExpression : MatchingExpression
	{
	}
}
