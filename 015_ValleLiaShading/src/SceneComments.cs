/*
 * Holds an ordered list of scene comments and provides indexing, case-insensitive lookup by GUID,
 * sorting by date, status updates and flat key/value persistence under a key prefix. Add and
 * Insert skip null comments and any comment whose GUID is already present. SortByDate stores its
 * direction in a field that CompareByDate reads, so that field must be set before the sort runs.
 * Many members call GC.KeepAlive(this) after touching the inner list, which keeps this object
 * reachable until that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Math;
using ValleLia.Drawing;

namespace ValleLia.Shading
{
	[Serializable]
	public class SceneComments : System.Collections.IEnumerable
	{
		private List<SceneComment> sceneComments;
		/// <summary>
		/// Set by SortByDate just before sorting and read only by CompareByDate. It is not
		/// serialized.
		/// </summary>
		[NonSerialized]
		private bool isNewToOld = false;



		public SceneComments()
		{
			sceneComments = new List<SceneComment>();
		}
		public SceneComment this[int index]
		{
			get
			{
				SceneComment retVal = sceneComments[index];
				GC.KeepAlive(this);
				return retVal;
			}
			set
			{
				sceneComments[index] = value;
				GC.KeepAlive(this);
			}
		}



		public int Count
		{
			get
			{
				int retVal = sceneComments.Count;
				GC.KeepAlive(this);
				return (retVal);
			}
		}



		/// <summary>
		/// If isNewToOld is false, the sign flips the result to DateTime.Compare(a, b), which sorts
		/// oldest first. If it is true, the result is Compare(b, a), which sorts newest first. For
		/// example, with a on day 1 and b on day 2, false yields -1, so a comes before b.
		/// </summary>
		private int CompareByDate(SceneComment a, SceneComment b)
		{
			int sgn = 1;

			if (isNewToOld == false)
				sgn = -sgn;

			return (DateTime.Compare(b.Date, a.Date) * sgn);
		}


		/// <summary>
		/// A comment whose GUID is already present is ignored without any signal to the caller.
		/// </summary>
		public void Add(SceneComment value)
		{
			if (value != null && Contains(value.Guid) == false)
			{
				sceneComments.Add(value);
				GC.KeepAlive(this);
			}
		}

		public void Insert(int index, SceneComment value)
		{
			if (value != null && Contains(value.Guid) == false)
			{
				sceneComments.Insert(index, value);
				GC.KeepAlive(this);
			}
		}

		public void RemoveAt(int index)
		{
			sceneComments.RemoveAt(index);
			GC.KeepAlive(this);
		}

		public void Clear()
		{
			sceneComments.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Comparison is by position using SceneComment.Equals, so the same comments in a different
		/// order are not equal.
		/// </summary>
		public bool Equals(SceneComments source)
		{
			if (sceneComments.Count != source.sceneComments.Count)
			{
				GC.KeepAlive(this);
				return false;
			}

			for (int i = 0; i < sceneComments.Count; ++i)
			{
				if (sceneComments[i].Equals(source.sceneComments[i]) == false)
				{
					return (false);
				}
			}
			GC.KeepAlive(this);
			return (true);
		}

		/// <summary>
		/// Returns the first comment whose GUID matches case-insensitively, or null if none
		/// matches.
		/// </summary>
		public SceneComment Find(String guid)
		{
			foreach (SceneComment comment in sceneComments)
			{
				if (string.Compare(comment.Guid, guid, true) == 0)
				{
					GC.KeepAlive(this);
					return (comment);
				}
			}
			return (null);
		}

		public bool Contains(String guid)
		{
			foreach (SceneComment comment in sceneComments)
			{
				if (string.Compare(comment.Guid, guid, true) == 0)
				{
					GC.KeepAlive(this);
					return (true);
				}
			}
			return (false);
		}

		public bool HasCaptureImages()
		{
			foreach (SceneComment comment in sceneComments)
			{
				if (comment.Thumbnail != null)
				{
					GC.KeepAlive(this);
					return (true);
				}
			}
			return (false);
		}


		/// <summary>
		/// Puts the image file (a BCF snapshot) on the newest comment as its picture. The image is
		/// copied, so the file is not kept open.
		/// </summary>
		public void SetCaptureImage(string fileName)
		{
			if (sceneComments.Count == 0 || string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
			{
				return;
			}
			// Only a strictly later Date replaces the candidate, so when dates tie, the earliest
			// comment in list order receives the image.
			SceneComment newest = sceneComments[0];
			foreach (SceneComment comment in sceneComments)
			{
				if (comment.Date > newest.Date)
				{
					newest = comment;
				}
			}
			using (System.Drawing.Image image = System.Drawing.Image.FromFile(fileName))
			{
				newest.Thumbnail = new System.Drawing.Bitmap(image);
			}
		}

		public void SortByDate(bool isNewToOld)
		{
			Comparison<SceneComment> f_CompareByDate = CompareByDate;

			this.isNewToOld = isNewToOld;
			sceneComments.Sort(f_CompareByDate);
			GC.KeepAlive(this);
		}


		public void SetAllStatus(String status, SceneComment.TopicTypes type)
		{
			// A null or empty status is replaced by a single space before it is passed to each
			// comment.
			if (String.IsNullOrEmpty(status))
			{ status = " "; }

			foreach (SceneComment obj in sceneComments)
			{ obj.SetStatus(status, type); }

			GC.KeepAlive(this);
		}


		#region System.Collections.IEnumerable メンバ

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			System.Collections.IEnumerator retVal = sceneComments.GetEnumerator();
			GC.KeepAlive(this);
			return retVal;
		}

		#endregion

		/// <summary>
		/// The copy has its own list but holds the same comment objects. Adding or removing is
		/// independent, but editing a comment shows in both collections.
		/// </summary>
		public SceneComments Clone()
		{
			SceneComments clone = new SceneComments();

			foreach (SceneComment item in sceneComments)
			{
				clone.sceneComments.Add(item);
			}

			GC.KeepAlive(this);
			return (clone);
		}


		/// <summary>
		/// Clears the list first, then reads the entries under key + "comment." + index + ".".
		/// Items are added directly rather than through Add, so no GUID check is made.
		/// </summary>
		public void Read(ValleLia.Tools.DictionaryReader reader, String key)
		{
			sceneComments.Clear();

			Int32 count = 0;
			reader.ReadInt32(key + "SceneCommentCount", ref count);
			for (int pos = 0; pos < count; ++pos)
			{
				SceneComment comment = new SceneComment();
				comment.Read(reader, key + "comment." + pos + ".");
				sceneComments.Add(comment);
			}
			GC.KeepAlive(this);
		}

		public void Write(ValleLia.Tools.DictionaryWriter writer, String key)
		{
			// The count goes under SceneCommentCount, the same name that Read uses.
			writer.WriteInt32(key + "SceneCommentCount", this.Count);
			for (int i = 0; i < this.Count; i++)
			{
				ValleLia.Shading.SceneComment comment = this.sceneComments[i]; GC.KeepAlive(this);
				comment.Write(writer, key + "comment." + i + ".");
			}
			GC.KeepAlive(this);
		}
	}
}
