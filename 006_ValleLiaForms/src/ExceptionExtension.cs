/*
 * Turns an exception chain into one text for the user, with one message per line.
 */
using System;
using System.Text;

namespace ValleLia.Forms
{
	/// <summary>
	/// 例外を利用者向けのメッセージにする
	/// </summary>
	public static class ExceptionExtension
	{
		/// <summary>
		/// 例外のメッセージを、内側の例外（AggregateException はその中身すべて）までたどって改行でつなぐ。
		/// 同じ文は 1 度だけ載せる。
		/// </summary>
		public static string ToDisplayMessage(this Exception exception)
		{
			StringBuilder builder = new StringBuilder();
			Append(builder, exception);
			return builder.ToString();
		}

		private static void Append(StringBuilder builder, Exception exception)
		{
			if (exception == null)
				return;
			// For an AggregateException only its inner exceptions are walked; its own message is
			// not added.
			AggregateException aggregate = exception as AggregateException;
			if (aggregate != null)
			{
				foreach (Exception inner in aggregate.InnerExceptions)
					Append(builder, inner);
				return;
			}
			string message = exception.Message;
			// A message is skipped when its text already occurs anywhere in the builder, even as
			// part of a longer earlier message; empty messages are skipped too.
			if (!string.IsNullOrEmpty(message) && builder.ToString().IndexOf(message, StringComparison.Ordinal) < 0)
			{
				if (builder.Length > 0)
					builder.AppendLine();
				builder.Append(message);
			}
			Append(builder, exception.InnerException);
		}
	}
}
