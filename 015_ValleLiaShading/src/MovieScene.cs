/*
 * Keeps an ordered list of MovieFrame objects under a name. It offers lookup by name or index,
 * reordering, naming of new frames, and searches for the nearest frame that carries a scene
 * reference. Name lookups are linear and act on the first frame whose name matches. Copy fills the
 * list with clones of the source frames, not with the same objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValleLia.Shading
{
	[Serializable()]
	public class MovieScene
	{
		List<MovieFrame> movieFrames;
		// 見出し
		public string Name;

		public MovieScene(string name)
		{
			Name = name;
			movieFrames = new List<MovieFrame>();
		}

		public MovieScene()
		{
			movieFrames = new List<MovieFrame>();
		}

		public MovieFrame this[string name]
		{
			get
			{
				// オーソドックスな検索方法。ハッシュにしていないアバウトな状態。ただ、登録数が少ないので速度に関しては問題ないと思う。
				for (var i = 0; i < movieFrames.Count; i++)
				{
					var o = movieFrames[i];
					if (o != null && o.Name == name)
					{
						return o;
					}
				}
				return null;
			}
			// Replaces the first frame with a matching name; if none matches, the value is
			// appended. The value's own Name is not checked against the key.
			set
			{
				for (var i = 0; i < movieFrames.Count; i++)
				{
					var o = movieFrames[i];
					if (o != null && o.Name == name)
					{
						movieFrames[i] = value;
						return;
					}
				}
				movieFrames.Add(value);
			}
		}

		/// <summary>
		/// アイテムを取得または設定します。
		/// </summary>
		public MovieFrame this[int index]
		{
			get => movieFrames[index];
			set => movieFrames[index] = value;
		}

		/// <summary>
		/// 現在登録されている静止画の数を取得します。
		/// </summary>
		public int Count
		{
			get => movieFrames.Count;
		}

		/// <summary>
		/// 静止画を追加します。
		/// </summary>
		public void Add(MovieFrame value)
		{
			movieFrames.Add(value);
		}

		/// <summary>
		/// 指定した位置に静止画を挿入します。
		/// </summary>
		public void Insert(int index, MovieFrame value)
		{
			movieFrames.Insert(index, value);
		}

		/// <summary>
		/// 指定した見出しの静止画をコレクションから削除します。
		/// </summary>
		public void RemoveAt(string name)
		{
			// Removes only the first match; an unknown name does nothing.
			for (var i = 0; i < movieFrames.Count; i++)
			{
				if (movieFrames[i].Name == name)
				{
					movieFrames.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// 指定した静止画をコレクションから削除します。
		/// </summary>
		public void RemoveAt(int index)
		{
			movieFrames.RemoveAt(index);
		}

		/// <summary>
		/// 静止画コレクション内のすべての要素を削除します。
		/// </summary>
		public void Clear()
		{
			movieFrames.Clear();
		}

		/// <summary>
		/// 静止画のコピーを行います
		/// </summary>
		public void Copy(MovieScene source)
		{
			// The list is cleared before cloning, and every source frame is cloned through
			// MovieFrame.Clone.
			movieFrames.Clear();
			foreach (var item in source.movieFrames)
			{
				movieFrames.Add(item.Clone());
			}
			Name = source.Name;
		}
		public MovieScene Clone()
		{
			var clone = new MovieScene();
			clone.Copy(this);
			return clone;
		}
		public string GetNextName()
		{
			// Starts at Count+1 and steps up at most once. With 3 frames, a frame named "フレーム4"
			// gives "フレーム5"; otherwise the result is "フレーム4".
			var n = movieFrames.Count + 1;
			for (var i = 0; i < movieFrames.Count; i++)
			{
				if (movieFrames[i].Name == $"フレーム{n}")
				{
					n++;
					break;
				}
			}
			return $"フレーム{n}";
		}

		public void IndexMove(int index1, int index2)
		{
			if (index1 != index2)
			{
				var movieFrame = movieFrames[index1];
				movieFrames.RemoveAt(index1);
				// index2 is a slot in the list before removal. Moving index 0 to 4 in [A,B,C,D]
				// removes A, lowers index2 to 3, and gives [B,C,D,A]; moving 0 to 3 gives
				// [B,C,A,D].
				if (index1 < index2)
				{
					index2--;
				}
				movieFrames.Insert(index2, movieFrame);
			}
		}

		/// <summary>
		/// Walks from frameIndex itself back toward 0. An index out of range returns null.
		/// </summary>
		public MovieFrame UpwardSearchScene(int frameIndex)
		{
			if (frameIndex >= 0 && frameIndex < movieFrames.Count)
			{
				for (var i = frameIndex; i >= 0; i--)
				{
					var p = movieFrames[i];
					if (p.RefScene != null)
					{
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Walks from frameIndex itself forward to the end, with the same range rule.
		/// </summary>
		public MovieFrame DownwardSearchScene(int frameIndex)
		{
			if (frameIndex >= 0 && frameIndex < movieFrames.Count)
			{
				for (var i = frameIndex; i < movieFrames.Count; i++)
				{
					var p = movieFrames[i];
					if (p.RefScene != null)
					{
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gives the reference in effect at a frame: the frame's own reference, or else the nearest
		/// earlier one. Null when there is none or the index is out of range.
		/// </summary>
		public MovieFrame.Scene GetUpwardRefScene(int frameIndex)
		{
			if (frameIndex >= 0 && frameIndex < movieFrames.Count)
			{
				var p = movieFrames[frameIndex];
				if (p.RefScene == null)
				{
					p = UpwardSearchScene(frameIndex);
				}
				if (!ReferenceEquals(p, null))
				{
					return p.RefScene;
				}
			}
			return null;
		}

		/// <summary>
		/// Lets foreach run over the scene directly; the list's enumerator is boxed and cast to the
		/// interface.
		/// </summary>
		public IEnumerator<MovieFrame> GetEnumerator()
		{
			return (IEnumerator<MovieFrame>)(movieFrames.GetEnumerator());
		}
	}
}
