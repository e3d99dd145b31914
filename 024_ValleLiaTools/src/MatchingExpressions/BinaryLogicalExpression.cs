/*
 * Base for logical expressions that combine two inner expressions: it stores them, compares them
 * for equality, and gives subclasses a guard that rejects a missing one.
 */
using System;

namespace ValleLia.Tools.MatchingExpressions
{
	/// <summary>
	/// 内側に論理照合式を二つ保有する論理照合式クラスです。
	/// </summary>
	public abstract class BinaryLogicalExpression : LogicalExpression
	{
		/// <summary>
		/// 内側の論理照合式を二つ指定して作成します。
		/// </summary>
		protected BinaryLogicalExpression( MatchingExpression expression1, MatchingExpression expression2 )
		{
			// Nulls are accepted here and left to ThrowIfInnerExpressionNull.
			InnerExpression1 = expression1;
			InnerExpression2 = expression2;
		}

		/// <summary>
		/// 内側の一つ目の論理照合式を取得します。
		/// </summary>
		public MatchingExpression InnerExpression1 { get; set; }

		/// <summary>
		/// 内側の二つ目の論理照合式を取得します。
		/// </summary>
		public MatchingExpression InnerExpression2 { get; set; }

		/// <summary>
		/// 指定した照合式との等価性を判定します。
		/// </summary>
		/// <param name="expression">照合式</param>
		/// <returns>判定結果</returns>
		public override bool Equals( MatchingExpression expression )
		{
			BinaryLogicalExpression unaryLoginicalExpression = expression as BinaryLogicalExpression;
			if( unaryLoginicalExpression == null )
			{
				return false;
			}
			// Compares first with first and second with second, and two null inners count as
			// equal. The other side's inner Equals is called with this side's inner as the
			// argument. Only the BinaryLogicalExpression base type is checked, not the concrete
			// subclass.
			var inner = unaryLoginicalExpression.InnerExpression1;
			if( inner != null )
			{
				MatchingExpression matchingExpression = InnerExpression1;
				if( !inner.Equals( matchingExpression ) )
				{
					GC.KeepAlive( this );
					return false;
				}
			}
			else if( InnerExpression1 != null )
			{
				return false;
			}
			inner = unaryLoginicalExpression.InnerExpression2;
			if( inner != null )
			{
				MatchingExpression matchingExpression = InnerExpression2;
				if( !inner.Equals( matchingExpression ) )
				{
					GC.KeepAlive( this );
					return false;
				}
			}
			else if( InnerExpression2 != null )
			{
				return false;
			}
			return true;
		}
		protected void ThrowIfInnerExpressionNull()
		{
			// Checks the first inner before the second; either failure throws
			// InvalidOperationException with no message.
			if( InnerExpression1 == null )
			{
				throw new InvalidOperationException();
			}
			if( InnerExpression2 == null )
			{
				throw new InvalidOperationException();
			}
		}
	}
}
