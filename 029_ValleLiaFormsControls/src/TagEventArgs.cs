using System;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// タグを追加するときのイベントデータを表します。
	/// </summary>
	public class TagAddingEventArgs : CancelEventArgs
	{
		private string text;
		/// <summary>
		/// Null until a handler sets it; a handler can supply its own tag to add instead of the
		/// plain text.
		/// </summary>
		private ITag customTag;

		/// <summary>
		/// 指定した文字列で初期化します。
		/// </summary>
		/// <param name="text">追加する文字列。</param>
		public TagAddingEventArgs(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// 追加する文字列を取得します。
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
		}

		/// <summary>
		/// 追加するタグを取得・設定します。
		/// </summary>
		public ITag CustomTag
		{
			get
			{
				return customTag;
			}
			set
			{
				customTag = value;
			}
		}
	}

	/// <summary>
	/// タグを削除するときのイベントデータを表します。
	/// </summary>
	public class TagRemovingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Setting Cancel on these arguments lets a handler stop the removal.
		/// </summary>
		private ITag tag;

		/// <summary>
		/// 指定したタグで初期化します。
		/// </summary>
		/// <param name="tag">削除するタグ。</param>
		public TagRemovingEventArgs(ITag tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// 削除するタグを取得します。
		/// </summary>
		public ITag Tag
		{
			get
			{
				return tag;
			}
		}
	}

	/// <summary>
	/// タグに関するイベントデータを表します。
	/// </summary>
	public class TagEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the affected tag after the fact; unlike the adding and removing arguments it
		/// cannot be cancelled.
		/// </summary>
		private ITag tag;

		/// <summary>
		/// 指定したタグで初期化します。
		/// </summary>
		/// <param name="tag">対象のタグ。</param>
		public TagEventArgs(ITag tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// 対象のタグを取得します。
		/// </summary>
		public ITag Tag
		{
			get
			{
				return tag;
			}
		}
	}
}
