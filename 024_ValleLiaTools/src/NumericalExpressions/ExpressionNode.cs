/*
 * Evaluates arithmetic text such as "2*(3+4)" or "MAX(1,2)" by building a binary tree and folding
 * it to one number. ParseExpression must run first: it strips outer brackets and splits at the
 * lowest-priority operator outside brackets into two recursively parsed children. It also
 * evaluates any function call on the spot, replacing it with the result text.
 * CalculateExpressionTree then folds the tree in post-order, with values passing between levels as
 * text through ToString and double.TryParse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Math;
namespace ValleLia.Tools.NumericalExpressions {
	public class ExpressionNode {
		/// <summary>
		/// Names are matched case-insensitively against the text before '('; NONE makes
		/// ParseFunction return "0".
		/// </summary>
		public enum FunctionType {
			NONE
			, MINUS
			, MAX
			, MIN
			, ROUND
			, ROUNDUP
			, ROUNDDOWN
		}
		/// <summary>
		/// Holds the raw text before parsing, then an operator character for inner nodes or a
		/// number or function result for leaves; CalculateNode overwrites operator nodes with their
		/// result.
		/// </summary>
		private string expression;
		private ExpressionNode left;
		private ExpressionNode right;
		public ExpressionNode(string expression) {
			left = null;
			right = null;
			// 空白を削除
			expression = expression.Replace(" ", "");
			// 改行を削除
			expression = expression.Replace("\r\n", "");
			// Only spaces and CRLF pairs are removed before the check, so tabs or a lone newline
			// stay in the text.
			ValidateBracketBalance(expression);
			this.expression = expression;
		}
		public void ParseExpression() {
			try {
				// Example: "((3))" becomes "3", while "(1)+(2)" stays as is because its first
				// bracket closes before the end.
				string newExpression = RemoveOutermostBracket(expression);
				expression = newExpression;
				// "-(2+3)" becomes "MINUS(2+3)", so a negated bracket is handled as a function
				// call instead of a split at position 0.
				newExpression = ExchangeNegativeConstantToMinusFunction(newExpression);
				expression = newExpression;
				// For "8-3-2" this is the last '-', giving left "8-3" and right "2", so
				// equal-priority operators evaluate left to right: 5-2=3.
				int position = GetOperatorPosition(newExpression);
				if (position >= 0) {
					string s = newExpression.Substring(position + 1, newExpression.Length - position - 1);
					// +-の場合、正負の符号は数値に含まれていると解釈し、パースしない
					if (position == 0 && GetOperatorPosition(s) < 0 // 演算子が後ろになければパースしない
						// なお、マイナスを含む式は内部でMINUS関数に置き換えられているのでパースが進む
					) {
						// Leaves a leading sign such as "+5" as a value; double.TryParse later
						// reads it as 5.
						;
					} else {
						// 演算子の前後に値、または式が無ければ不正な式
						if (position == 0 || position == newExpression.Length - 1) {
							throw new MalformedExpressionException(
								string.Format("不正な計算式です [{0}]", expression)
							);
						}

						ExpressionNode leftNode = new ExpressionNode(newExpression.Substring(0, position));
						left = leftNode;
						leftNode.ParseExpression();
						ExpressionNode rightNode = new ExpressionNode(s);
						right = rightNode;
						rightNode.ParseExpression();
						expression = newExpression.Substring(position, 1);
						GC.KeepAlive(this);
						return;
					}
				}
				// ここまで到達している場合、演算子が含まれていないので、
				// ここについた時点で、式は関数または値であると考えられる
				if (IsFunction(expression)) {
					// The call is evaluated here, so after parsing, a function node is a plain
					// number leaf.
					expression = ParseFunction(expression);
				}
				if (expression.IndexOf(',') != -1) {
					// カンマが残っていたら式が不正
					throw new MalformedExpressionException(string.Format("不正な計算式です [{0}]", expression));
				}
				left = null;
				right = null;
			} catch {
				throw;
			}
		}
		public bool CalculateExpressionTree(ref double resultValue) {
			try {
				// Only the leave callback is set, giving a post-order walk in which children fold
				// before their parent.
				Traverse(null, null, new Action<ExpressionNode>(CalculateNode));
				// Returns false when the root text is not a number, such as an unknown name "abc"
				// or "*5" left as a value; resultValue then holds 0.
				bool succeeded = double.TryParse(expression, out resultValue);
				GC.KeepAlive(this);
				return succeeded;
			} catch {
				throw;
			}
		}
		private string ParseFunction(string expression) {
			try {
				int bracketStartPosition = expression.IndexOf('(');
				if (bracketStartPosition < 0) {
					GC.KeepAlive(this);
					return "0";
				}
				FunctionType functionType = StringConvert.ToEnum<FunctionType>(expression.Substring(0, bracketStartPosition).ToUpperInvariant());
				if (functionType == FunctionType.NONE) {
					GC.KeepAlive(this);
					return "0";
				}
				// Passes the text from '(' on, so "ROUND(2.5,0)" yields "2.5,0"; "MAX()" throws
				// InvalidBracketException because "()" is too short.
				expression = RemoveOutermostBracket(expression.Substring(bracketStartPosition, expression.Length - bracketStartPosition));
				string[] arguments = SplitFunctionArgument(expression);
				if (arguments.Length == 0) {
					GC.KeepAlive(this);
					return "0";
				}
				var values = new List<string>();
				for (int i = 0; i < arguments.Length; i++) {
					var argument = arguments[i];
					if (string.IsNullOrWhiteSpace(argument)) {
						throw new MalformedExpressionException(string.Format("不正な計算式です [{0}]", expression));
					}
					// Each argument is a separate tree, so it may contain operators or nested
					// calls, as in "MAX(1+2,MIN(4,5))".
					var node = new ExpressionNode(argument);
					node.ParseExpression();
					double value = 0;
					var calculated = node.CalculateExpressionTree(ref value);
					if (!calculated) {
						throw new MalformedExpressionException(string.Format("不正な計算式です [{0}]", expression));
					}
					values.Add(value.ToString());
				}
				if (values.Count == 0) {
					GC.KeepAlive(this);
					return "0";
				}
				// Arity rules: MINUS needs one value; ROUND, ROUNDUP and ROUNDDOWN need two (the
				// value, then a digit count read as Int32); MAX and MIN take any number. Any other
				// combination falls through to the exception below.
				switch (functionType) {
					case FunctionType.MINUS: {
						if (values.Count == 1) {
							double value = -StringConvert.ToDouble(values[0]);
							string result__ = value.ToString();
							GC.KeepAlive(this);
							return result__;
						}
						break;
					}
					case FunctionType.MAX: {
						string result__ = StringAggregate.Max(values);
						GC.KeepAlive(this);
						return result__;
					}
					case FunctionType.MIN: {
						string result__ = StringAggregate.Min(values);
						GC.KeepAlive(this);
						return result__;
					}
					case FunctionType.ROUND: {
						if (values.Count == 2) {
							double value = Calc.Round(StringConvert.ToDouble(values[0]), StringConvert.ToInt32(values[1]));
							string result__ = value.ToString();
							GC.KeepAlive(this);
							return result__;
						}
						break;
					}
					case FunctionType.ROUNDUP: {
						if (values.Count == 2) {
							double value = Calc.RoundUp(StringConvert.ToDouble(values[0]), StringConvert.ToInt32(values[1]));
							string result__ = value.ToString();
							GC.KeepAlive(this);
							return result__;
						}
						break;
					}
					case FunctionType.ROUNDDOWN: {
						if (values.Count == 2) {
							double value = Calc.RoundDown(StringConvert.ToDouble(values[0]), StringConvert.ToInt32(values[1]));
							string result__ = value.ToString();
							GC.KeepAlive(this);
							return result__;
						}
						break;
					}
				}
				throw new MalformedExpressionException(string.Format("不正な計算式です [{0}]", expression));
			} catch {
				throw;
			} finally {
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The three callbacks fire before the left subtree, between the subtrees and after the
		/// right subtree; null callbacks are skipped.
		/// </summary>
		private void Traverse(System.Action<ExpressionNode> onVisit, System.Action<ExpressionNode> onTransit, System.Action<ExpressionNode> onLeave) {
			if (onVisit != null) {
				onVisit(this);
			}
			var leftCopy = left;
			if (leftCopy != null) {
				leftCopy.Traverse(onVisit, onTransit, onLeave);
			}
			if (onTransit != null) {
				onTransit(this);
			}
			var rightCopy = right;
			if (rightCopy != null) {
				rightCopy.Traverse(onVisit, onTransit, onLeave);
			}
			if (onLeave != null) {
				onLeave(this);
			}
		}
		/// <summary>
		/// Breaking at a negative count keeps the count nonzero, so ")(1" fails even though its
		/// brackets total zero.
		/// </summary>
		private static void ValidateBracketBalance(string expression) {
			int parenthesesCount = 0;
			for (int i = 0; i < expression.Length; ++i) {
				var c = expression[i];
				if (c == '(') {
					parenthesesCount += 1;
				} else if (c == ')') {
					parenthesesCount += -1;
					if (parenthesesCount < 0) {
						break;
					}
				}
			}
			if (parenthesesCount != 0) {
				throw new InvalidBracketException(string.Format("括弧の対応が不正です [{0}]", expression));
			}
		}
		/// <summary>
		/// Strips a bracket pair only when the first '(' closes at the last character, repeating
		/// for nested pairs; the loop exits early once depth returns to zero before the end.
		/// </summary>
		private static string RemoveOutermostBracket(string expression) {
			int parenthesesCount = 0;
			bool hasBracket = false;
			if (expression[0] == '(') {
				hasBracket = true;
				parenthesesCount = 1;
			}
			for (int i_ = 1; i_ < expression.Length; ++i_) {
				if (expression[i_] == '(') {
					parenthesesCount += 1;
				} else if (expression[i_] == ')') {
					parenthesesCount += -1;
					if (parenthesesCount == 0 && i_ < expression.Length - 1) return expression;
				}
			}
			if (!hasBracket) {
				return expression;
			}
			// 括弧仕事してない
			if (expression.Length <= 2) throw new InvalidBracketException(string.Format("不正な値が入力されています [{0}]", expression));
			expression = expression.Substring(1, expression.Length - 2);
			if (expression[0] == '(' && expression[expression.Length - 1] == ')') {
				expression = RemoveOutermostBracket(expression);
			}
			return expression;
		}
		private static string ExchangeNegativeConstantToMinusFunction(string expression) {
			if (expression.Length >= 2 && expression[0] == '-' && expression[1] == '(') {
				int l = expression.Length - 1;
				return "MINUS" + expression.Substring(1, l);
			}
			return expression;
		}
		/// <summary>
		/// Returns the index of the lowest-priority operator at bracket depth zero, or -1. Ties
		/// move to the later index because only a strictly higher priority is skipped, so "2*3*4"
		/// splits at the second '*'.
		/// </summary>
		private static int GetOperatorPosition(string expression) {
			int ret = -1;
			int minPriority = int.MaxValue;
			int parenthesesCount = 0;
			for (int i_ = 0; i_ < expression.Length; ++i_) {
				int priority;
				switch (expression[i_]) {
					case '(': {
						parenthesesCount += 1;
						continue;
					}
					case ')': {
						parenthesesCount += -1;
						continue;
					}
					case '*':
					case '/': {
						priority = 3;
						break;
					}
					case '+': {
						priority = 2;
						break;
					}
					// Example: in "2*-3" the '-' follows '*' and is a sign, so the split is at
					// '*'.
					case '-': {
						if (i_ == 0) {
							// 先頭の'-'は後ろに演算子が続く場合のみ演算子とみなす
							if (expression.Length > 1 && !IsOperator(expression[1])) {
								continue;
							}
						} else if (IsOperator(expression[i_ - 1])) {
							// 演算子の直後の'-'は符号とみなす
							continue;
						}
						priority = 2;
						break;
					}
					// '=' ranks lowest and is split first, but CalculateNode has no case for it
					// and throws InvalidOperatorException.
					case '=': {
						priority = 1;
						break;
					}
					default: {
						continue;
					}
				}
				if (parenthesesCount != 0 || priority > minPriority) continue;
				minPriority = priority;
				ret = i_;
			}
			return ret;
		}
		private static bool IsFunction(string expression) {
			if (string.IsNullOrEmpty(expression)) {
				return false;
			}
			foreach (FunctionType functionType in Enum.GetValues(typeof(FunctionType))) {
				bool found = expression.StartsWith(functionType.ToString(), StringComparison.OrdinalIgnoreCase);
				if (found) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Splits on commas at bracket depth zero, so "1,MAX(2,3)" gives "1" and "MAX(2,3)". The
		/// result always has at least one element, and an empty tail becomes "".
		/// </summary>
		private static string[] SplitFunctionArgument(string expression) {
			var commaIndices = new List<int>();
			{
				int parenthesesCount = 0;
				for (int i_ = 0; i_ < expression.Length; ++i_) {
					if (expression[i_] == '(') {
						parenthesesCount += 1;
					} else if (expression[i_] == ')') {
						parenthesesCount += -1;
					} else if (expression[i_] == ',' && parenthesesCount == 0) {
						commaIndices.Add(i_);
					}
				}
			}
			int offset = 0;
			var arguments = new List<string>();
			foreach (int commaIndex in commaIndices) {
				arguments.Add(expression.Substring(offset, commaIndex - offset));
				offset = commaIndex + 1;
			}
			if (offset < expression.Length) {
				arguments.Add(expression.Substring(offset, expression.Length - offset));
			} else {
				arguments.Add("");
			}
			return arguments.ToArray();
		}
		private static bool IsOperator(char w) {
			switch (w) {
				case '+':
				case '-':
				case '*':
				case '/': {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Leaves return at once. Both children must hold numeric text by now; a leaf such as "abc"
		/// throws InvalidOperandException here.
		/// </summary>
		private static void CalculateNode(ExpressionNode node) {
			if (node.left == null || node.right == null) return;
			double calculatedValue_;
			if (!double.TryParse(node.left.expression, out calculatedValue_)) throw new InvalidOperandException(string.Format("不正な値が入力されています [{0}]", node.left.expression));
			double currentValue;
			if (!double.TryParse(node.right.expression, out currentValue)) throw new InvalidOperandException(string.Format("不正な値が入力されています [{0}]", node.right.expression));
			// The left operand is calculatedValue_ and the right is currentValue, so "8-3" gives 5
			// and "8/2" gives 4.
			switch (node.expression[0]) {
				case '+': node.expression = (currentValue + calculatedValue_).ToString(); break;
				case '-': node.expression = (calculatedValue_ - currentValue).ToString(); break;
				case '/': {
					if (currentValue == 0) {
						throw new ZeroDividException(string.Format("0で割ることはできません [{0}]", calculatedValue_.ToString() + node.expression[0] + currentValue.ToString()));
					}
					node.expression = (calculatedValue_ / currentValue).ToString();
					break;
				}
				case '*': node.expression = (calculatedValue_ * currentValue).ToString(); break;
				default: throw new InvalidOperatorException(string.Format("不正な値が入力されています [{0}]", node.expression[0]));
			}
			// Dropping the children turns the node into a leaf holding the result text for its
			// parent.
			node.left = null;
			node.right = null;
		}
	}
}// ValleLia.Tools.NumericalExpressions
