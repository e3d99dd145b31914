/*
 * Base for logical expressions wrapping one inner expression, with equality defined by that inner
 * expression and a guard subclasses can call to reject a null one.
 */
using System;

namespace ValleLia.Tools.MatchingExpressions
{
	/// <summary>
	/// 内側に照合式を保有する論理照合式クラスです。
	/// </summary>
	public abstract class UnaryLogicalExpression : LogicalExpression
	{
		/// <summary>
		/// 内側の照合式を指定して作成します。
		/// </summary>
		protected UnaryLogicalExpression( MatchingExpression expression )
		{
			// Null is accepted here; ThrowIfInnerExpressionNull is what rejects it.
			InnerExpression = expression;
		}

		/// <summary>
		/// 内側の照合式を取得します。
		/// </summary>
		public MatchingExpression InnerExpression { get; set; }

		/// <summary>
		/// 指定した照合式との等価性を判定します。
		/// </summary>
		/// <param name="expression">照合式</param>
		/// <returns>判定結果</returns>
		public override bool Equals( MatchingExpression expression )
		{
			UnaryLogicalExpression unaryLoginicalExpression = expression as UnaryLogicalExpression;
			if( unaryLoginicalExpression == null )
			{
				return false;
			}

			// Equal when both inners are null or the other's inner Equals this one's; only the
			// UnaryLogicalExpression base type is checked, not the concrete subclass.
			var inner = unaryLoginicalExpression.InnerExpression;
			if( inner != null )
			{
				MatchingExpression matchingExpression = InnerExpression;
				if( !inner.Equals( matchingExpression ) )
				{
					GC.KeepAlive( this );
					return false;
				}
			}
			else if( InnerExpression != null )
			{
				return false;
			}

			return true;
		}

		protected void ThrowIfInnerExpressionNull()
		{
			if( InnerExpression == null )
			{
				throw new InvalidOperationException();
			}
		}
	}
}
