/*
 * Holds one material code and up to three joint path strings, and converts the paths to and from a
 * '$'-joined string. Paths come in through the constructors, Set or the indexer, and each of these
 * keeps at most three. GetFormatedString writes the joined form that Set(string) reads back.
 * GetDisplayText and GetJointName turn paths into names through a PartsSheets lookup, and
 * SheetIDByLanguage rewrites the stored paths in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>異種材継手ノード</summary>
	public class ConnectionNode : IEnumerable
	{
		/// <summary>材質記号</summary>
		private string material;

		/// <summary>標準継手階層</summary>
		private List<string> jointPaths;

		/// <summary>コンストラクタ</summary>
		/// <param name="material">材質記号</param>
		/// <param name="paths">標準継手階層配列</param>
		public ConnectionNode(string material, params string[] paths)
		{
			// The list is created before Set runs, and every constructor leaves a non-null list,
			// so GetEnumerator can use it directly.
			this.jointPaths = new List<string>();

			this.material = material;
			this.Set(paths);
		}

		/// <summary>コンストラクタ</summary>
		/// <param name="material">材質記号</param>
		/// <param name="formatedString">標準継手階層文字列</param>
		public ConnectionNode(string material, string formatedString)
		{
			this.jointPaths = new List<string>();

			this.material = material;
			this.Set(formatedString);
		}

		/// <summary>コンストラクタ</summary>
		/// <param name="source">異種材継手ノード</param>
		public ConnectionNode(ConnectionNode source)
		{
			// jointPaths is still null here, so Copy takes its create branch and builds a fresh
			// list with the source's paths.
			this.Copy(source);
		}

		/// <summary>コンストラクタ</summary>
		public ConnectionNode()
		{
			this.jointPaths = new List<string>();
		}

		/// <summary>材質記号</summary>
		public string Material
		{
			get { return this.material; }
			set { this.material = value; }
		}

		/// <summary>Count</summary>
		public int Count
		{
			get
			{
				if (this.jointPaths == null)
				{
					return 0;
				}

				return this.jointPaths.Count;
			}
		}

		/// <summary>標準継手階層</summary>
		/// <param name="index">インデックス</param>
		/// <returns>標準継手階層</returns>
		[System.Runtime.CompilerServices.IndexerName("JointPath")]
		public string this[int index]
		{
			// Any index at or past Count yields null instead of throwing.
			get { return (this.jointPaths != null && this.jointPaths.Count > index) ? this.jointPaths[index] : null; }
			set
			{
				if (this.jointPaths == null)
				{
					this.jointPaths = new List<string>();
				}

				// Writes past the third slot are ignored, and within it only an existing slot or
				// the next free one is accepted: with one path, [1] appends, [0] replaces and [2]
				// is dropped because it would leave a gap.
				if (index <= 2)
				{
					if (this.jointPaths.Count == index)
					{
						this.jointPaths.Add(value);
					}
					else if(index < this.jointPaths.Count)
					{
						this.jointPaths[index] = value;
					}
				}
			}
		}

		/// <summary>表示設定を行う</summary>
		/// <param name="paths">標準継手階層配列</param>
		/// <returns>成行 true</returns>
		public bool Set(params string[] paths)
		{
			if (this.jointPaths != null)
			{
				this.jointPaths.Clear();
			}
			else
			{
				this.jointPaths = new List<string>();
			}

			// Only the first three values are kept, because the break comes after adding index 2,
			// so four values yield three paths. Null or empty input leaves the node empty and
			// still returns true.
			if (paths != null && paths.Length > 0)
			{
				for (int i = 0; i < paths.Length; i++)
				{
					this.jointPaths.Add(paths[i]);
					if (i >= 2)
					{
						break;
					}
				}

				return true;
			}

			return true;
		}

		/// <summary>表示設定を行う</summary>
		/// <param name="formatedString">標準継手階層文字列</param>
		/// <returns>OK:true</returns>
		public bool Set(string formatedString)
		{
			if (this.jointPaths != null)
			{
				this.jointPaths.Clear();
			}
			else
			{
				this.jointPaths = new List<string>();
			}

			if (string.IsNullOrEmpty(formatedString) == true)
			{
				return true;
			}

			// Split keeps empty pieces, so "a$$c" gives three paths with an empty middle one,
			// while "a$b$c$d" keeps only a, b and c.
			string[] texts = formatedString.Split('$');
			if (texts != null && texts.Length > 0)
			{
				for (int i = 0; i < texts.Length; i++)
				{
					this.jointPaths.Add(texts[i]);
					if (i >= 2)
					{
						break;
					}
				}

				return true;
			}

			return true;
		}

		/// <summary>継手品番に変換された文字列を取得する</summary>
		/// <returns>文字列</returns>
		public string GetFormatedString()
		{
			// Joining with '$' is the inverse of Set(string) for up to three paths that contain no
			// '$' themselves.
			if (this.Count == 0)
			{
				return "";
			}

			return string.Join("$", this.jointPaths.ToArray());
		}

		/// <summary>表示文字列を取得する</summary>
		/// <param name="sheets">図番シートのコレクション</param>
		/// <returns>文字列</returns>
		public string GetDisplayText(PartsSheets sheets)
		{
			if (this.Count == 0 || sheets == null)
			{
				return "";
			}

			string name = "";
			// Paths with no matching folder are skipped, so the result lists only the names found,
			// separated by commas, e.g. "X,Z" when the middle path is unknown.
			foreach (string key in this.jointPaths)
			{
				PartsFolder folder = sheets.GetPartsFolder(key);
				if (folder != null)
				{
					if (string.IsNullOrEmpty(name))
					{
						name = folder.GetPropertyValue("名称");
					}
					else
					{
						const string spliter = ",";
						name += spliter + folder.GetPropertyValue("名称");
					}
				}
			}

			return name;
		}

		/// <summary>IEnumerator を取得する</summary>
		/// <returns>列挙型</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return this.jointPaths.GetEnumerator();
		}

		/// <summary>コピーを行う</summary>
		/// <param name="source">異種材継手ノード</param>
		public void Copy(ConnectionNode source)
		{
			// Paths are copied one by one into this node's own list, so later edits to either
			// node's list do not affect the other.
			this.material = source.material;
			if (this.jointPaths == null)
			{
				this.jointPaths = new List<string>();
			}
			else
			{
				this.jointPaths.Clear();
			}

			if (source.jointPaths != null)
			{
				foreach (string path in source.jointPaths)
				{
					this.jointPaths.Add(path);
				}
			}
		}

		/// <summary>継手の名称を取得する</summary>
		/// <param name="index">インデックス</param>
		/// <param name="sheets">図番シートのコレクション</param>
		/// <returns>継手の名称、見つからない場合は ""</returns>
		public string GetJointName(int index, PartsSheets sheets)
		{
			if (sheets == null)
			{
				return "";
			}

			// For an index past Count the indexer returns null, and that null is passed straight
			// to GetPartsFolder.
			PartsFolder folder = sheets.GetPartsFolder(this[index]);
			if (folder == null)
			{
				return "";
			}

			return folder.GetPropertyValue("名称");
		}

		/// <summary>言語によって図番を変換する</summary>
		public void SheetIDByLanguage()
		{
			if (this.jointPaths != null)
			{
				// Only the first three slots are visited, matching the cap kept by Set and the
				// indexer, and null or empty paths are left unchanged.
				for (int i = 0; i < this.jointPaths.Count && i < 3; i++)
				{
					if (!string.IsNullOrEmpty(this.jointPaths[i]))
					{
						PartsID partsID = new PartsID(this.jointPaths[i]);
						//言語によって正規化する
						partsID = partsID.GetPartsIDByLanguage();

						//格納されている図番と異なっている場合は登録しなおす
						this.jointPaths[i] = partsID.FolderFullID;
					}
				}
			}
		}
	}
}
