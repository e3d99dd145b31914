/*
 * Models one joint type with a path, up to four material nodes and an optional size, and converts
 * it to and from one string. The string has '|'-separated fields: first the joint type followed by
 * each node's material, joined with '$'; then the path; then one '$'-joined path list per node;
 * then the size. Set parses this layout into ConnectionNode objects and GetFormatedString writes
 * it back. IsMatch compares the type and materials for searches, and SheetIDByLanguage rewrites
 * the path and then each node's paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>異種材継手</summary>
	public class DifferentConnection : IEnumerable
	{
		/// <summary>継手種類</summary>
		private string jointType;

		/// <summary>標準継手の品番系統</summary>
		private string jointPath;

		/// <summary>継手寸法</summary>
		private double size;

		/// <summary>ステンレス系統</summary>
		private List<ConnectionNode> nodes;

		/// <summary>コンストラクタ</summary>
		/// <param name="formatedString">継手品番に変換された文字列</param>
		public DifferentConnection(string formatedString)
		{
			this.nodes = new List<ConnectionNode>();
			this.Set(formatedString);
		}

		/// <summary>コンストラクタ</summary>
		/// <param name="source">異種材継手</param>
		public DifferentConnection(DifferentConnection source)
		{
			// nodes is null at this point, so Copy creates the list before adding copies of the
			// source nodes.
			this.Copy(source);
		}

		/// <summary>コンストラクタ</summary>
		public DifferentConnection()
		{
			this.nodes = new List<ConnectionNode>();
		}

		/// <summary>継手種類</summary>
		public string JointType
		{
			get { return this.jointType; }
			set { this.jointType = value; }
		}

		/// <summary>標準継手の品番系統</summary>
		public string JointPath
		{
			get { return this.jointPath; }
			set { this.jointPath = value; }
		}

		/// <summary>継手寸法</summary>
		public double Size
		{
			get { return this.size; }
			set { this.size = value; }
		}

		/// <summary>Count</summary>
		public int Count
		{
			get
			{
				if (this.nodes == null)
				{
					return 0;
				}

				return this.nodes.Count;
			}
		}

		/// <summary>ステンレス系統</summary>
		/// <param name="index">インデックス</param>
		/// <returns>ステンレスノード</returns>
		[System.Runtime.CompilerServices.IndexerName("Node")]
		public ConnectionNode this[int index]
		{
			get
			{
				if (this.nodes == null)
				{
					this.nodes = new List<ConnectionNode>();
				}

				// An index past the end yields null, and the getter also creates the list when it
				// is missing.
				return (this.nodes.Count > index) ? this.nodes[index] : null;
			}
			set
			{
				if (this.nodes == null)
				{
					this.nodes = new List<ConnectionNode>();
				}

				// Missing slots are filled with empty nodes first: with one node, setting [3] adds
				// three nodes (3 - 1 + 1) and then replaces the last one. Unlike Add, no four-node
				// limit applies here.
				if (this.nodes.Count <= index)
				{
					int total = index - this.nodes.Count + 1;
					for (int i = 0; i < total; i++)
					{
						this.nodes.Add(new ConnectionNode());
					}
				}

				this.nodes[index] = value;
			}
		}

		/// <summary>表示設定を行う</summary>
		/// <param name="formatedString">継手品番に変換された文字列</param>
		/// <returns>成功:true</returns>
		public bool Set(string formatedString)
		{
			// Clear runs first, so a false return leaves the connection empty rather than holding
			// its old values.
			this.Clear();

			string[] texts = formatedString.Split('|');
			// Set needs at least four '|' fields, and a first field holding the type plus two
			// materials, or it fails.
			if (texts != null && texts.Length >= 4)
			{
				string[] jointTypes = texts[0].Split('$');

				if (jointTypes != null && jointTypes.Length >= 3)
				{
					this.jointType = jointTypes[0];
					this.jointPath = texts[1];

					int materialIndex = 0;
					// One node is built per material after the type, up to four. Node k takes
					// material jointTypes[k] and path field texts[k+1], or an empty path when that
					// field does not exist. Example: "T$S$C|P|a$b|c|25" gives nodes (S, "a$b") and
					// (C, "c").
					while (materialIndex < jointTypes.Length - 1)
					{
						if (materialIndex < texts.Length - 2)
						{
							int index = materialIndex + 1;
							this.nodes.Add(new ConnectionNode(jointTypes[index], texts[index + 1]));
						}
						else
						{
							int index = materialIndex + 1;
							this.nodes.Add(new ConnectionNode(jointTypes[index], ""));
						}

						materialIndex = materialIndex + 1;
						if (materialIndex >= 4)
						{
							break;
						}
					}

					// The size field follows the type field, the path field and one field per
					// material, so it sits at index jointTypes.Length + 1. In the example above
					// that is index 4, which gives 25.
					int total = jointTypes.Length + 1;
					if( texts.Length > total )
					{
						this.size = StringConvert.ToDouble(texts[total]);
					}

					return true;
				}

				return false;
			}

			return false;
		}

		/// <summary>継手品番に変換された文字列を取得する</summary>
		/// <returns>文字列</returns>
		public string GetFormatedString()
		{
			// Nothing is written unless a type is set and there are at least two nodes, the same
			// minimum Set needs when reading.
			if (string.IsNullOrEmpty(this.jointType) == false && this.Count >= 2)
			{
				string formatedString = this.jointType;
				foreach (ConnectionNode node  in this.nodes)
				{
					formatedString += "$" + node.Material;
				}

				formatedString += "|" + this.jointPath;

				foreach( ConnectionNode node in nodes )
				{
					formatedString += "|" + node.GetFormatedString();
				}

				// A zero size is left out, and Set leaves size at 0.0 when the field is missing,
				// so zero survives a round trip.
				if (size != 0.0)
				{
					formatedString += "|" + size;
				}

				return formatedString;
			}

			return "";
		}

		/// <summary>クリアする</summary>
		public void Clear()
		{
			jointType = "";
			jointPath = "";
			if (nodes != null)
			{
				nodes.Clear();
			}
			else
			{
				nodes = new List<ConnectionNode>();
			}
			size = 0.0;
		}

		/// <summary>IEnumerator を取得する</summary>
		/// <returns>列挙型</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return this.nodes.GetEnumerator();
		}

		/// <summary>ノードを追加する</summary>
		/// <param name="material">材質記号</param>
		/// <param name="paths">標準継手階層配列</param>
		/// <returns>成功:true</returns>
		public bool Add(string material, params string[] paths)
		{
			return this.Add(new ConnectionNode(material, paths));
		}

		/// <summary>ノードを追加する</summary>
		/// <param name="material">材質記号</param>
		/// <param name="formatedString">標準継手階層文字列</param>
		/// <returns>成功:true</returns>
		public bool Add(string material, string formatedString)
		{
			return this.Add(new ConnectionNode(material, formatedString));
		}

		/// <summary>ノードを追加する</summary>
		/// <param name="node">ステンレスノード</param>
		/// <returns>成功:true</returns>
		public bool Add(ConnectionNode node)
		{
			if (this.nodes == null)
			{
				this.nodes = new List<ConnectionNode>();
			}
			else if (this.nodes.Count > 3)
			{
				return false;
			}

			this.nodes.Add(node);
			return true;
		}

		/// <summary>ノードを削除する</summary>
		/// <param name="no">要素番号</param>
		public void RemoveAt(int no)
		{
			if (this.nodes != null && no >= 0 && no < this.nodes.Count)
			{
				this.nodes.RemoveAt(no);
			}
		}

		/// <summary>材質が一致しているかチェックする</summary>
		/// <param name="jointType">継手種類</param>
		/// <param name="materials">材質配列</param>
		/// <returns>一致:true</returns>
		public bool IsMatch(string jointType, params string[] materials)
		{
			if (jointType != this.jointType)
			{
				return false;
			}

			// Empty or null entries in materials match any node, but a non-empty entry with no
			// node at its position fails. Example: IsMatch("T", "", "C") needs type T and a node 1
			// with material C.
			for (int i = 0; i < materials.Length; i++)
			{
				if (string.IsNullOrEmpty(materials[i]) == false)
				{
					if (this.Count > i)
					{
						string material = materials[i];
						if (this.nodes[i].Material != material)
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>異種材継手をコピーする</summary>
		/// <param name="source">異種材継手</param>
		public void Copy(DifferentConnection source)
		{
			this.jointType = source.jointType;
			this.jointPath = source.jointPath;

			if (this.nodes == null)
			{
				this.nodes = new List<ConnectionNode>();
			}
			else
			{
				this.nodes.Clear();
			}
			if (source.nodes != null)
			{
				foreach (ConnectionNode node in source.nodes)
				{
					// Each node is copied through the ConnectionNode copy constructor, so the two
					// connections share no node objects.
					this.nodes.Add(new ConnectionNode(node));
				}
			}
			this.size = source.size;
		}

		/// <summary>材質記号配列を取得する</summary>
		/// <returns>材質記号配列</returns>
		public string[] GetMaterialArray()
		{
			string[] text = new string[this.Count];
			for (int i = 0; i < this.Count; i++)
			{
				// A null node leaves a null entry, so the array length always equals Count.
				if (this[i] != null)
				{
					text[i] = this[i].Material;
				}
			}

			return text;
		}

		/// <summary>継手の名称を取得する</summary>
		/// <param name="sheets">図番シートのコレクション</param>
		/// <returns>継手の名称、見つからない場合は ""</returns>
		public string GetJointName(PartsSheets sheets)
		{
			if (sheets == null)
			{
				return "";
			}

			string fullPath = this.jointPath;
			PartsFolder folder = sheets.GetPartsFolder(fullPath);
			if (folder == null)
			{
				return "";
			}

			return folder.GetPropertyValue("名称");
		}

		/// <summary>言語によって図番を変換する</summary>
		public void SheetIDByLanguage()
		{
			// The path is rewritten even when it is empty, and each non-null node then rewrites
			// its own paths.
			PartsID partsID = new PartsID(this.jointPath);
			//言語によって正規化する
			partsID = partsID.GetPartsIDByLanguage();
			//格納されている図番と異なっている場合は登録しなおす
			this.jointPath = partsID.FolderFullID;

			for (int i = 0; i < this.Count; i++)
			{
				if (this[i] != null)
				{
					this[i].SheetIDByLanguage();
				}
			}
		}
	}
}
