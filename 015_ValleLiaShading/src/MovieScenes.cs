/*
 * Keeps an ordered list of MovieScene tabs. Lookup by name is linear and returns the first match;
 * lookup by index goes straight to the list. GetNextName proposes a tab name that is not yet in
 * use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ValleLia.Shading
{
	[Serializable()]
	public class MovieScenes
	{
		List<MovieScene> movieScenes;

		public MovieScenes()
		{
			movieScenes = new List<MovieScene>();
		}

		public MovieScene this[string key]
		{
			get
			{
				// オーソドックスな検索方法。ハッシュにしていないアバウトな状態。ただ、登録数が少ないので速度に関しては問題ないと思う。
				for (var i = 0; i < movieScenes.Count; i++)
				{
					var o = movieScenes[i];
					if (o != null && o.Name == key)
					{
						return o;
					}
				}
				return null;
			}
			// Replaces the first tab with a matching name, or appends when none matches; the
			// value's Name is not compared with the key.
			set
			{
				for (var i = 0; i < movieScenes.Count; i++)
				{
					var o = movieScenes[i];
					if (o != null && o.Name == key)
					{
						movieScenes[i] = value;
						return;
					}
				}
				movieScenes.Add(value);
			}
		}

		/// <summary>
		/// アイテムを取得または設定します。
		/// </summary>
		public MovieScene this[int index]
		{
			get => movieScenes[index];
			set => movieScenes[index] = value;
		}

		/// <summary>
		/// 現在登録されているタブの数を取得します。
		/// </summary>
		public int Count
		{
			get => movieScenes.Count;
		}

		/// <summary>
		/// タブを追加します。
		/// </summary>
		public void Add(MovieScene value)
		{
			movieScenes.Add(value);
		}

		/// <summary>
		/// 指定した位置にタブを挿入します。
		/// </summary>
		public void Insert(int index, MovieScene value)
		{
			movieScenes.Insert(index, value);
		}

		/// <summary>
		/// 指定した見出しのタブをコレクションから削除します。
		/// </summary>
		public void RemoveAt(string key)
		{
			// Removes only the first tab with that name; an unknown name is ignored.
			for (var i = 0; i < movieScenes.Count; i++)
			{
				if (movieScenes[i].Name == key)
				{
					movieScenes.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// 指定したタブをコレクションから削除します。
		/// </summary>
		public void RemoveAt(int index)
		{
			movieScenes.RemoveAt(index);
		}

		/// <summary>
		/// タブコレクション内のすべての要素を削除します。
		/// </summary>
		public void Clear()
		{
			movieScenes.Clear();
		}

		/// <summary>
		/// タブのネーミング
		/// </summary>
		public string GetNextName()
		{
			// Collects the current names so each candidate can be tested.
			var names = new StringCollection();
			for (var i = 0; i < movieScenes.Count; i++)
			{
				names.Add(movieScenes[i].Name);
			}
			int n = 1;
			// Finds the smallest n from 1 whose "タブ(n)" is free. With タブ(1) and タブ(2) in use, the
			// result is タブ(3). The search stops at 1000 and returns タブ(1000) even if that name is
			// taken.
			while (true)
			{
				if (!names.Contains("タブ" + "(" + n + ")"))
				{
					break;
				}
				n++;
				if (n >= 1000)
				{
					break;
				}
			}
			return "タブ" + "(" + n + ")";
		}

		/// <summary>
		/// Enables foreach over the collection by boxing the list's enumerator.
		/// </summary>
		public IEnumerator<MovieScene> GetEnumerator()
		{
			return (IEnumerator<MovieScene>)(movieScenes.GetEnumerator());
		}
	}

}
