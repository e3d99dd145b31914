/*
 * Holds a named set of pipe and joint selection rules, plus options and a comment, and answers
 * which part ID fits a joint shape or a pipe size. Setters call Backup() before they change a
 * value and skip it when nothing changes. A joint search by part ID first tries joints whose Path
 * equals the part folder's joint group name, then a temporary joint with default nodes, then the
 * type-only Find, which scans every joint by priority and may fall back to a free-joint
 * placeholder. A pipe search picks a pipe entry by size, resolves it to a part ID, and the *Size
 * variants write the part's category and diameters back into the caller's Size.
 */
namespace ValleLia.Entities.Facility
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Databases;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Math;
	using ValleLia.Tools;

	/// <summary>
	/// 部品サブセットクラス
	/// </summary>
	[Serializable]
	public partial class PartsSubSet : SystemEntity, IComparable
	{
		/// <summary>
		/// 部品群名
		/// </summary>
		private string name;

		/// <summary>
		/// 直管部品情報
		/// </summary>
		private List<PartsSubSetPipe> pipes;

		/// <summary>
		/// 継手部品情報
		/// </summary>
		private List<PartsSubSetJoint> joints;

		/// <summary>
		/// オプション情報
		/// </summary>
		private SettingsProvider option;

		/// <summary>
		/// コメント
		/// </summary>
		private string comment;

		/// <summary>
		/// Initializes a new instance of the <see cref="PartsSubSet"/> class.
		/// </summary>
		public PartsSubSet()
		{
		}

		/// <summary>
		/// Gets or sets 配管材料情報
		/// </summary>
		private WiringMaterialInfo WiringMaterial
		{
			// Rebuilt from the first pipe's CustomData on every read. Returns null when there are
			// no pipes, the first pipe has no CustomData, or the loaded info is empty.
			get
			{
				if (Pipes != null && Pipes.Count != 0 && Pipes[0].CustomData != null)
				{
					WiringMaterialInfo wiringMaterial = new WiringMaterialInfo();
					string owner = string.Empty;

					wiringMaterial.Load(Pipes[0].CustomData, owner, 0);
					if (wiringMaterial.IsEmpty())
					{
						return null;
					}

					return wiringMaterial;
				}

				return null;
			}

			// A null value, or an empty pipe list, is ignored. Missing CustomData is created and
			// the value is always saved. Otherwise the save and the Backup are skipped when the
			// stored info already equals the value.
			set
			{
				if (value != null && Pipes != null && Pipes.Count != 0)
				{
					if (Pipes[0].CustomData == null)
					{
						Pipes[0].CustomData = new SettingsProvider();
					}
					else
					{
						WiringMaterialInfo wiringMaterial = WiringMaterial;
						if (wiringMaterial != null && wiringMaterial.Equals(value))
						{
							return;
						}
					}

					Backup();
					string owner = string.Empty;
					value.Save(Pipes[0].CustomData, owner, 0);
				}
			}
		}

		/// <summary>
		/// Gets or sets 直管部品情報
		/// </summary>
		public List<PartsSubSetPipe> Pipes
		{
			// Created lazily, so callers never get null from here. The search methods read the
			// field directly, so they see null until this getter or the setter has run.
			get
			{
				if (pipes == null)
				{
					pipes = new List<PartsSubSetPipe>();
				}

				return pipes;
			}

			set
			{
				// Compares references, so assigning the same list instance does not call Backup.
				// Assigning null is accepted, and the next read replaces it with a new empty list.
				if (pipes != value)
				{
					Backup();
					pipes = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets 継手部品情報
		/// </summary>
		public List<PartsSubSetJoint> Joints
		{
			get
			{
				if (joints == null)
				{
					joints = new List<PartsSubSetJoint>();
				}

				return joints;
			}

			set
			{
				// Compares references, like Pipes. Both Find overloads read the field directly
				// rather than through this property.
				if (joints != value)
				{
					Backup();
					joints = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets 部品群名
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				// Plain string equality: setting an equal name leaves the backup state alone.
				if (name == value)
				{
					return;
				}

				Backup();
				name = value;
			}
		}

		/// <summary>
		/// Gets or sets コメント
		/// </summary>
		public string Comment
		{
			get
			{
				return comment;
			}

			set
			{
				if (comment == value)
				{
					return;
				}

				Backup();
				comment = value;
			}
		}

		/// <summary>
		/// Gets オプション情報
		/// </summary>
		public SettingsProvider Option
		{
			// Created on first read. There is no setter, so callers change the returned provider
			// in place.
			get
			{
				if (option == null)
				{
					option = new SettingsProvider();
				}

				return option;
			}
		}

		#region 継手

		/// <summary>
		/// パーツ情報に基づいて継手部品を検索
		/// </summary>
		/// <param name="partsID">部品ID</param>
		/// <param name="jointType">継手タイプ</param>
		/// <param name="items">継手情報リスト</param>
		/// <param name="parentNo">親情報№</param>
		/// <param name="usePacking">段ボール包装を使用する場合はTrue</param>
		/// <param name="noUseFreeJoint">フリー継手を使用しない場合はTrue</param>
		/// <param name="reverse">逆継手の場合はTrueがセットされる</param>
		/// <returns>継手部品ID</returns>
		public PartsID Find(PartsID partsID, string jointType, ChainedItems items, short parentNo, [MarshalAs(UnmanagedType.U1)] bool usePacking, [MarshalAs(UnmanagedType.U1)] bool noUseFreeJoint, ref bool reverse)
		{
			// Returns null for a missing part ID, an empty full ID, an empty joint type or null
			// items. In that case reverse is left untouched.
			if (partsID == null || string.IsNullOrEmpty(partsID.FullID) || string.IsNullOrEmpty(jointType) || items == null)
			{
				return null;
			}

			string jtype = jointType;
			// "S(S)" is searched as "S". The type-only overload applies the same mapping, so
			// delegating to it with an already mapped type changes nothing.
			if (jointType == "S(S)")
			{
				jtype = "S";
			}

			string exceptionName = null;
			// May rewrite jtype and parentNo and set reverse. When it returns true, its name wins
			// over every subset rule.
			if (ExceptionJointPartsPath(ref jtype, items, ref parentNo, ref exceptionName, ref reverse))
			{
				return new PartsID(exceptionName);
			}

			// Without a folder, or a folder joint group name, the search falls back to the
			// type-only overload, which scans all joints.
			PartsFolder folder = GetPartsFolder(partsID.FolderFullID);
			if (folder == null)
			{
				return Find(jtype, items, parentNo, usePacking, noUseFreeJoint, ref reverse);
			}

			string jointGroupName = folder.JointGroupName;
			if (string.IsNullOrEmpty(jointGroupName))
			{
				return Find(jtype, items, parentNo, usePacking, noUseFreeJoint, ref reverse);
			}

			// Read from the field, not the property. So when no joint list was ever created, the
			// result is null and there is no fallback search.
			List<PartsSubSetJoint> joints = this.joints;
			if (joints == null)
			{
				return null;
			}

			// Only joints whose Path equals the group name are tried. For each one, the post
			// exception check comes first, then a concrete non-placeholder match. If the joint has
			// no nodes for the type or its first letter, the type-only search takes over;
			// otherwise the loop moves on and later the default joint is tried.
			foreach (PartsSubSetJoint joint in joints)
			{
				if (joint.Path == jointGroupName)
				{
					// Passed by ref into joint.Find, but here only the returned ID is used, not
					// the result kind.
					PartsSubSetJointData.FindResult findResult = PartsSubSetJointData.FindResult.Match;
					PartsID matchPartsID = joint.Find(Size.GetSizeTable(DocumentSettings), jtype, items, parentNo, ref reverse, ref findResult, false);
					if (ExceptionJointPartsPathAfter(matchPartsID, jtype, items, usePacking, noUseFreeJoint, ref exceptionName, ref reverse))
					{
						return new PartsID(exceptionName);
					}

					if (matchPartsID != null && !matchPartsID.IsQuestionDispPartsID())
					{
						return new PartsID(matchPartsID);
					}

					List<PartsSubSetJointTypeNode> jointTypes = joint[jtype];
					if (jointTypes == null || jointTypes.Count == 0)
					{
						// Falls back to nodes keyed by the type's first letter; for "S(H)" that is
						// "S".
						string sameType = jtype.Substring(0, 1);
						jointTypes = joint[sameType];
					}

					if (jointTypes == null || jointTypes.Count == 0)
					{
						return Find(jtype, items, parentNo, usePacking, noUseFreeJoint, ref reverse);
					}
				}
			}

			// パスデータがない場合
			PartsSubSetJoint newJoints = new PartsSubSetJoint(this);
			// Reached when no joint has this path, or a matching joint had nodes but gave no
			// concrete ID. The temporary joint has this subset as its owner and receives the group
			// name as its path.
			newJoints.Path = jointGroupName;
			// Default nodes depend on whether connection 1 is a rectangular duct. When there is no
			// connection numbered 1, SetNodesDefault is skipped.
			if (items.Count > 0 && items.Dictionary.ContainsKey(1))
			{
				newJoints.SetNodesDefault(items[1].Size.IsRectDuctType());
			}

			List<PartsSubSetJointTypeNode> defualtTypes = newJoints[jtype];
			if (defualtTypes == null || defualtTypes.Count == 0)
			{
				string sameType = jtype.Substring(0, 1);
				defualtTypes = newJoints[sameType];
			}

			if (defualtTypes != null && defualtTypes.Count != 0)
			{
				PartsSubSetJointData.FindResult matchFindResult = PartsSubSetJointData.FindResult.Match;
				PartsID joint = newJoints.Find(Size.GetSizeTable(DocumentSettings), jtype, items, parentNo, ref reverse, ref matchFindResult, false);

				// Only in plan mode does a non-exact or null result get the post exception check.
				// Otherwise the default joint's result is returned as it is, even when it is null
				// or a placeholder.
				if (Application.PlanMode)
				{
					if (matchFindResult != PartsSubSetJointData.FindResult.Match || joint == null)
					{
						if (ExceptionJointPartsPathAfter(joint, jtype, items, usePacking, noUseFreeJoint, ref exceptionName, ref reverse))
						{
							return new PartsID(exceptionName);
						}
					}
				}

				return joint;
			}

			// The default joint has nodes for neither the type nor its first letter.
			return Find(jtype, items, parentNo, usePacking, noUseFreeJoint, ref reverse);
		}

		/// <summary>
		/// 継手情報に基づいて継手部品を検索
		/// </summary>
		/// <param name="jointType">継手タイプ</param>
		/// <param name="items">継手情報リスト</param>
		/// <param name="parentNo">親№情報</param>
		/// <param name="usePacking">段ボール包装を使用する場合はTrue</param>
		/// <param name="noUseFreeJoint">フリー継手を使用しない場合はTrue</param>
		/// <param name="reverse">逆継手の場合はTrueがセットされる</param>
		/// <returns>部品ID情報</returns>
		public PartsID Find(string jointType, ChainedItems items, short parentNo, [MarshalAs(UnmanagedType.U1)] bool usePacking, [MarshalAs(UnmanagedType.U1)] bool noUseFreeJoint, ref bool reverse)
		{
			// Returns null for an empty type, null items or no connections. Unlike the part ID
			// overload, reverse is reset to false before any search.
			if (string.IsNullOrEmpty(jointType) || items == null || items.Count <= 0)
			{
				return null;
			}

			reverse = false;

			if (Application.Debug)
			{
				Application.Message.Debug("継手検索表示", "　");
				Application.Message.Debug("継手検索表示", "継手の検索を開始します(材料=" + Name + "、形状=" + jointType + ")");
				// Connections are indexed by number from 1 to Count, so the numbers are expected
				// to run consecutively from 1.
				for (int i = 1; i <= items.Count; i++)
				{
					short itemNo = (short)i;
					Application.Message.Debug("継手検索表示", "\t接続口[" + i + "]=" + items[itemNo].Size.ToString() + " " + items[itemNo].ConnectTypeName + " " + items[itemNo].InsertTypeName + " " + items[itemNo].PipeTypeName);
				}
			}

			string jtype = jointType;
			if (jointType == "S(S)")
			{
				jtype = "S";
			}

			string exceptionName = null;
			if (ExceptionJointPartsPath(ref jtype, items, ref parentNo, ref exceptionName, ref reverse))
			{
				return new PartsID(exceptionName);
			}

			// The search starts from a placeholder ID. With a single connection it starts from
			// null instead, so an unmatched single-ended search yields null, subject to the post
			// exception check.
			PartsID findPartsID = PartsID.GetQuestionPartsID(GetJointLanguage());
			if (items.Count == 1)
			{
				findPartsID = null;
			}

			List<PartsSubSetJoint> joints = this.joints;
			if (joints != null && joints.Count > 0)
			{
				PartsSubSetJointData.FindResult findResult = PartsSubSetJointData.FindResult.Match;
				bool same = false;
				// For "S(H)", same becomes true when any joint has nodes for that exact type, and
				// it is passed to every joint.Find below.
				if (jtype == "S(H)")
				{
					foreach (PartsSubSetJoint joint in this.joints)
					{
						List<PartsSubSetJointTypeNode> sameJointType = joint[jtype];
						if (sameJointType != null && sameJointType.Count > 0)
						{
							same = true;
							break;
						}
					}
				}

				// First pass over joints whose IsMatch accepts the items; the reverse2 flag is
				// discarded here. An exact match from a non-bend joint wins at once. A bend
				// joint's exact match wins only when no concrete result is held; otherwise
				// findResult becomes NotFound. A non-exact result is kept only while nothing
				// concrete is held, and the scan goes on. findResult and reverse are shared across
				// iterations, so they reflect the last joint.Find call.
				foreach (PartsSubSetJoint joint in this.joints)
				{
					bool reverse2 = false;
					if (joint.IsMatch(items, ref reverse2))
					{
						PartsID matchPartsID = joint.Find(Size.GetSizeTable(DocumentSettings), jtype, items, parentNo, ref reverse, ref findResult, same);
						if (matchPartsID != null && !matchPartsID.IsQuestionDispPartsID())
						{
							if (findResult == PartsSubSetJointData.FindResult.Match)
							{
								if (joint.IsBendJoint())
								{
									if (findPartsID != null && !findPartsID.IsQuestionDispPartsID())
									{
										findResult = PartsSubSetJointData.FindResult.NotFound;
									}
									else
									{
										// Ｓ／Ｓ①
										findPartsID = matchPartsID;
										break;
									}
								}
								else
								{
									// Ｓ／Ｓ②
									findPartsID = matchPartsID;
									break;
								}
							}
							else
							{
								if (findPartsID == null || findPartsID.IsQuestionDispPartsID())
								{
									// Ｓ／Ｓ③
									findPartsID = matchPartsID;
								}
							}
						}
					}
				}

				// Free joint: after a size-up or not-found result, in plan mode with free joints
				// allowed, 2 to 4 connections and a type starting with S, L, T or X, the result is
				// reset to the placeholder and the second pass is skipped. Example: 3 connections,
				// type "T", last result Sizeuped gives the placeholder.
				bool freeJoint = false;
				if (findResult == PartsSubSetJointData.FindResult.Sizeuped || findResult == PartsSubSetJointData.FindResult.NotFound)
				{
					if (!noUseFreeJoint && Application.PlanMode && items.Count > 1 && items.Count < 5)
					{
						if (jtype.StartsWith("S") || jtype.StartsWith("L") || jtype.StartsWith("T") || jtype.StartsWith("X"))
						{
							findPartsID = PartsID.GetQuestionPartsID(GetJointLanguage());
							freeJoint = true;
						}
					}
				}

				// Second pass, only for at most 2 connections, types not starting with B and no
				// exact match yet. It also accepts joints that match only when reversed
				// (reverse2). Only exact matches replace the result here.
				if (!freeJoint && findResult != PartsSubSetJointData.FindResult.Match && items.Count < 3 && !jtype.StartsWith("B"))
				{
					foreach (PartsSubSetJoint joint in this.joints)
					{
						bool reverse2 = false;
						if (joint.IsMatch(items, ref reverse2) || reverse2)
						{
							PartsID matchPartsID = joint.Find(Size.GetSizeTable(DocumentSettings), jtype, items, parentNo, ref reverse, ref findResult, same);
							if (matchPartsID != null && !matchPartsID.IsQuestionDispPartsID())
							{
								if (findResult == PartsSubSetJointData.FindResult.Match)
								{
									if (joint.IsBendJoint())
									{
										if (findPartsID != null && !findPartsID.IsQuestionDispPartsID())
										{
											findResult = PartsSubSetJointData.FindResult.NotFound;
										}
										else
										{
											// Ｓ／Ｓ④
											findPartsID = matchPartsID;
											break;
										}
									}
									else
									{
										// Ｓ／Ｓ⑤
										findPartsID = matchPartsID;
										break;
									}
								}
							}
						}
					}
				}
			}

			// Runs on every outcome, including null and the placeholder, and its name replaces the
			// result.
			if (ExceptionJointPartsPathAfter(findPartsID, jtype, items, usePacking, noUseFreeJoint, ref exceptionName, ref reverse))
			{
				if (Application.Debug)
				{
					Application.Message.Debug("継手検索表示", "検索結果=" + exceptionName);
				}

				return new PartsID(exceptionName);
			}

			if (Application.Debug)
			{
				Application.Message.Debug("継手検索表示", "検索結果=" + findPartsID);
			}

			return findPartsID;
		}

		#endregion 継手

		#region 直線

		/// <summary>
		/// 直管部品情報を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <returns>直管部品情報</returns>
		public PartsSubSetPipe FindPartsSubSetPipe(Size size)
		{
			// With one entry, that entry is returned without checking its Condition. Otherwise
			// entries are walked in order until one has no Condition or matches Value1; when none
			// matches, the last is returned unchecked. Example: 3 entries, none matching: pipe0,
			// then pipe1, then pipe2 is returned. The field is read directly, so a list never
			// created gives null.
			if (size != null && pipes != null && pipes.Count > 0)
			{
				PartsSubSetPipe pipe = pipes[0];
				int index = 1;
				if (1 < pipes.Count)
				{
					while (pipe.Condition != null && !pipe.Condition.IsMatch(size.Value1))
					{
						pipe = pipes[index];
						index++;
						if (index >= pipes.Count)
						{
							break;
						}
					}
				}

				return pipe;
			}

			return null;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="partsID">部品ＩＤ</param>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipe(PartsID partsID, Size size)
		{
			if (partsID == null || string.IsNullOrEmpty(partsID.FullID) || size == null)
			{
				return null;
			}

			// Neck parts use the static lookup with the parts sheets and the given ID. Any other
			// partsID is ignored and the search goes by size alone.
			if (partsID.IsNeck())
			{
				PartsID partID = PartsSubSetPipe.Find(Size.GetSizeTable(DocumentSettings), GetPartsSheets(), partsID, size);
				return partID;
			}

			return FindPipe(size);
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipe(Size size)
		{
			PartsSubSetPipe pipe = FindPartsSubSetPipe(size);
			if (pipe == null)
			{
				return null;
			}

			SizeTable sizeTable = Size.GetSizeTable(DocumentSettings);
			// No unused-size table and no size-up, so this is the plain lookup.
			PartsID pipeID = pipe.Find(sizeTable, null, size, 0);
			return pipeID;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <param name="sizeUp">口径ＵＰ数</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipeWithoutUnuse(Size size, int sizeUp)
		{
			PartsSubSetPipe pipe = FindPartsSubSetPipe(size);
			if (pipe == null)
			{
				return null;
			}

			// The unused-size table is loaded from the application settings on every call. sizeUp
			// is passed to pipe.Find.
			UnusedSizeTable unusedSize = new UnusedSizeTable();
			unusedSize.Load(Application.Settings);
			PartsID pipeID = pipe.Find(Size.GetSizeTable(DocumentSettings), unusedSize, size, sizeUp);
			return pipeID;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipeWithoutUnuse(Size size)
		{
			return FindPipeWithoutUnuse(size, 0);
		}

		/// <summary>
		/// 枝管位置を求める場合の幹管口径を求める
		/// 部品特定後のサイズ種類を取得してサイズ情報書き換え
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindJunctionSize(Size size)
		{
			// size must not be null; it is dereferenced here. Only pipe and refrigerant pipe types
			// are handled.
			if (!size.IsPipeType() && !size.IsRefrigerantPipeType())
			{
				return null;
			}

			PartsSubSetPipe subSetPipe = FindPartsSubSetPipe(size);
			if (subSetPipe == null)
			{
				return null;
			}

			string categoryName = null;
			// The pipe entry must yield a size category whose type equals the caller's size type;
			// otherwise the result is null.
			if (!subSetPipe.GetSizeCategory(ref categoryName))
			{
				return null;
			}

			if (size.Type != Size.GetSizeType(categoryName))
			{
				return null;
			}

			SizeTable sizeTable = Size.GetSizeTable(DocumentSettings);
			PartsID partsID = subSetPipe.Find(sizeTable, null, size, 0);
			if (partsID == null)
			{
				return null;
			}

			// The part's dimensions go into a working Size, so the caller's size stays untouched
			// when the part has no usable size data.
			Size wSize = new Size();
			PartsSheets partsSheets = GetPartsSheets();
			if (partsSheets != null)
			{
				PartsItem item = partsSheets.GetPartsItem(partsID);
				GetPipeSize(item, wSize);
				if (wSize != null && !wSize.IsEmpty())
				{
					UpdateOutSize(item, wSize);
				}
				else
				{
					return null;
				}
			}

			// The working size is converted back to the caller's category through the size table
			// before being copied in. The caller keeps its category but gets the part's
			// dimensions.
			size.Set(wSize.ExchangeSizeCategory(Size.GetSizeTable(DocumentSettings), size.Category));
			return partsID;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="partsID">部品ＩＤ</param>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipeSize(PartsID partsID, Size size)
		{
			if (partsID == null)
			{
				return null;
			}

			PartsID pipeID = FindPipe(partsID, size);
			if (pipeID == null)
			{
				return null;
			}

			// Overwrites the caller's size in place with the part's category and diameters. Unlike
			// FindJunctionSize, this happens even when the part gives no diameters.
			PartsSheets partsSheets = GetPartsSheets();
			if (partsSheets != null)
			{
				PartsItem item = partsSheets.GetPartsItem(pipeID);
				GetPipeSize(item, size);
				UpdateOutSize(item, size);
			}

			return pipeID;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipeSize(Size size)
		{
			PartsID pipeID = FindPipe(size);
			if (pipeID == null)
			{
				return null;
			}

			PartsSheets partsSheets = GetPartsSheets();
			if (partsSheets != null)
			{
				PartsItem item = partsSheets.GetPartsItem(pipeID);
				GetPipeSize(item, size);
				UpdateOutSize(item, size);
			}

			return pipeID;
		}

		/// <summary>
		/// 直管部品を検索
		/// </summary>
		/// <param name="size">配管の口径情報</param>
		/// <param name="sizeUp">配管の口径ＵＰ数</param>
		/// <returns>部品ＩＤ</returns>
		public PartsID FindPipeWithoutUnuseSize(Size size, int sizeUp)
		{
			PartsID pipeID = FindPipeWithoutUnuse(size, sizeUp);
			if (pipeID == null)
			{
				return null;
			}

			PartsSheets partsSheets = GetPartsSheets();
			if (partsSheets != null)
			{
				PartsItem item = partsSheets.GetPartsItem(pipeID);
				GetPipeSize(item, size);
				UpdateOutSize(item, size);
			}

			return pipeID;
		}

		/// <summary>
		/// 外径を取得
		/// </summary>
		/// <param name="item">部品項目</param>
		/// <param name="size">配管の口径情報</param>
		public static void GetPipeSize(PartsItem item, Size size)
		{
			// Does nothing when item is null or the part has no size category. The category is
			// written first, so the type checks below use the part's category. Each branch writes
			// only when all its properties are present, so partial data leaves the diameters as
			// they were.
			if (item == null)
			{
				return;
			}

			string sizeStringCategory = item.GetPropertyValue("サイズ種類", string.Empty);
			if (string.IsNullOrEmpty(sizeStringCategory))
			{
				return;
			}

			size.Category = sizeStringCategory;
			if (size.IsPipeType())
			{
				string sizeString = item.GetPropertyValue("サイズ", string.Empty);
				string outsideString = item.GetPropertyValue("外径", string.Empty);
				if (!string.IsNullOrEmpty(sizeString) && !string.IsNullOrEmpty(outsideString))
				{
					size.Inside = StringConvert.ToDouble(sizeString);
					size.Outside = StringConvert.ToDouble(outsideString);
				}
			}
			else if (size.IsRefrigerantPipe2Type())
			{
				string gSizeString = item.GetPropertyValue("サイズ①", string.Empty);
				string lSizeString = item.GetPropertyValue("サイズ②", string.Empty);
				string gOutString = item.GetPropertyValue("外径①", string.Empty);
				string lOutString = item.GetPropertyValue("外径②", string.Empty);
				if (!string.IsNullOrEmpty(gSizeString) && !string.IsNullOrEmpty(lSizeString) && !string.IsNullOrEmpty(gOutString) && !string.IsNullOrEmpty(lOutString))
				{
					size.GasInside = StringConvert.ToDouble(gSizeString);
					size.LiquidInside = StringConvert.ToDouble(lSizeString);
					size.GasOutside = StringConvert.ToDouble(gOutString);
					size.LiquidOutside = StringConvert.ToDouble(lOutString);
				}
			}
			else if (size.IsRefrigerantPipe3Type())
			{
				// Each current inside diameter is snapped into the part's list, and its outside
				// diameter is read under a key built from the snapped value. Example: list
				// "10|15|20" with gas inside 12 snaps to 15 and reads "外径[15]".
				string sizeListString = item.GetPropertyValue("サイズリスト", string.Empty);
				List<double> sizelist = GetRefrigerantPipe3SizeList(sizeListString);

				double gs = GetRefrigerantPipe3Size(sizelist, size.GasInside);
				string gSizeString = gs.ToString();
				double ls = GetRefrigerantPipe3Size(sizelist, size.LiquidInside);
				string lSizeString = ls.ToString();
				double g2s = GetRefrigerantPipe3Size(sizelist, size.Gas2Inside);
				string g2SizeString = g2s.ToString();
				string gOutString = item.GetPropertyValue("外径[" + gSizeString + "]", string.Empty);
				string lOutString = item.GetPropertyValue("外径[" + lSizeString + "]", string.Empty);
				string g2OutString = item.GetPropertyValue("外径[" + g2SizeString + "]", string.Empty);

				// The three size strings come from double.ToString and are never empty, so in
				// effect only the outside-diameter properties decide.
				if (!string.IsNullOrEmpty(gSizeString) && !string.IsNullOrEmpty(lSizeString) && !string.IsNullOrEmpty(g2SizeString) &&
				    !string.IsNullOrEmpty(gOutString) && !string.IsNullOrEmpty(lOutString) && !string.IsNullOrEmpty(g2OutString))
				{
					size.GasInside = StringConvert.ToDouble(gSizeString);
					size.LiquidInside = StringConvert.ToDouble(lSizeString);
					size.Gas2Inside = StringConvert.ToDouble(g2SizeString);
					size.GasOutside = StringConvert.ToDouble(gOutString);
					size.LiquidOutside = StringConvert.ToDouble(lOutString);
					size.Gas2Outside = StringConvert.ToDouble(g2OutString);
				}
			}
			else if (size.IsElBusductCategory())
			{
				// If Value1 equals W, only Value2 becomes H. If Value2 equals W, Value1 becomes H.
				// Otherwise W and H replace both, keeping the existing order: W,H when Value1 <=
				// Value2, else H,W. Example: 800x400 with W 400 and H 600 gives 600x400.
				string sizeString1 = item.GetPropertyValue("サイズW", string.Empty);
				string sizeString2 = item.GetPropertyValue("サイズH", string.Empty);
				if (!string.IsNullOrEmpty(sizeString1) && !string.IsNullOrEmpty(sizeString2))
				{
					double value1 = StringConvert.ToDouble(sizeString1);
					double value2 = StringConvert.ToDouble(sizeString2);
					if (size.Value1 == value1)
					{
						size.Value2 = value2;
					}
					else if (size.Value2 == value1)
					{
						size.Value1 = value2;
					}
					else if (size.Value1 <= size.Value2)
					{
						size.Value1 = value1;
						size.Value2 = value2;
					}
					else
					{
						size.Value1 = value2;
						size.Value2 = value1;
					}
				}
			}
		}

		/// <summary>
		/// 冷媒配管３種用のサイズリストを取得
		/// </summary>
		/// <param name="sizeList">サイズリスト</param>
		/// <returns>サイズリスト</returns>
		public static List<double> GetRefrigerantPipe3SizeList(string sizeList)
		{
			// Splits on '|' and converts every piece. A null or empty input gives an empty list.
			List<double> list = new List<double>();
			string[] strings = null;
			if (!string.IsNullOrEmpty(sizeList))
			{
				strings = sizeList.Split('|');
			}

			if (strings != null)
			{
				int count = strings.Length;
				if (count != 0)
				{
					for (int index = 0; index < count; index++)
					{
						list.Add(StringConvert.ToDouble(strings[index]));
					}

					return list;
				}
			}

			return list;
		}

		/// <summary>
		/// 冷媒配管３種の場合、サイズテーブル内のサイズに置き換える
		/// </summary>
		/// <param name="sizelist">口径リスト</param>
		/// <param name="size">口径</param>
		/// <returns>口径</returns>
		public static double GetRefrigerantPipe3Size(List<double> sizelist, double size)
		{
			// Returns the first entry, in list order, that is at least the given size. When none
			// is, the last entry is returned. Example with [10,15,20]: 12 gives 15, 25 gives 20. A
			// null or empty list returns size unchanged.
			double s = size;
			if (sizelist != null && sizelist.Count != 0)
			{
				int index = 0;
				while (index < sizelist.Count)
				{
					s = sizelist[index];
					if (s >= size)
					{
						break;
					}

					index++;
				}

				return s;
			}

			return size;
		}

		#endregion 直管

		#region 渦巻継手検索

		/// <summary>
		/// 渦巻継手を検索
		/// </summary>
		/// <param name="jointType">継手タイプ</param>
		/// <param name="itemCount">口径情報数</param>
		/// <param name="size">口径</param>
		/// <returns>継手部品</returns>
		public PartsID FindSpiralJoint(string jointType, int itemCount, double size)
		{
			// Builds itemCount connections numbered from 1, all with Value1 = size. It then runs
			// the type-only search with parent 0 and both flags false, and discards reverse. An
			// itemCount of 0 gives null.
			ChainedItems items = new ChainedItems();
			for (int index = 0; index < itemCount; index++)
			{
				ChainedItem item = new ChainedItem();
				item.No = (short)(index + 1);
				Size wSize = new Size();
				item.Size = wSize;
				wSize.Value1 = size;
				items.Add(item);
			}

			bool reverse = false;
			PartsID partVsID = Find(jointType, items, 0, false, false, ref reverse);
			return partVsID;
		}

		#endregion 渦巻継手検索

		#region パス指定

		/// <summary>
		/// パス情報で指定された部品を口径指定で取得
		/// </summary>
		/// <param name="sizetable">サイズテーブル</param>
		/// <param name="partsID">部品ID</param>
		/// <param name="items">口径リスト</param>
		/// <param name="partsSheets">部品シート</param>
		/// <returns>部品ID</returns>
		public static PartsID FindByPath(SizeTable sizetable, PartsID partsID, ChainedItems items, PartsSheets partsSheets)
		{
			// Builds a one-off node whose joint data points at the part's folder and runs
			// node.Find with parent 0 and the flag true. The match count and size-up value are
			// discarded. partsID must not be null.
			PartsID matchPartsID = null;
			PartsSubSetJointTypeNode node = new PartsSubSetJointTypeNode(partsSheets);
			PartsSubSetJointData findData = new PartsSubSetJointData(partsSheets);
			findData.JointName = "name";
			findData.AssemblyPath = partsID.FolderFullID;
			findData.UpdateFromParts(findData.GetPartsFolder(partsSheets));
			node.JointData = findData;
			matchPartsID = null;
			int matchCount = 0;
			double sizeUpSize = 0.0;
			node.Find(sizetable, items, 0, ref matchPartsID, ref sizeUpSize, true, ref matchCount);
			return matchPartsID;
		}

		/// <summary>
		/// パス情報で指定された部品を口径指定で取得
		/// </summary>
		/// <param name="partsID">部品ID</param>
		/// <param name="sizelist">口径リスト</param>
		/// <returns>部品ID</returns>
		public PartsID FindByPath(PartsID partsID, List<Size> sizelist)
		{
			// Same as the static overload, but owned by this subset and using the document's size
			// table. Connections are numbered from 1 in list order, and each takes the Size object
			// from the list.
			PartsID matchPartsID = null;
			PartsSubSetJointTypeNode node = new PartsSubSetJointTypeNode(this);
			PartsSubSetJointData findData = new PartsSubSetJointData(this);
			findData.JointName = "name";
			findData.AssemblyPath = partsID.FolderFullID;
			PartsFolder findFolder = findData.GetPartsFolder();
			findData.UpdateFromParts(findFolder);
			node.JointData = findData;
			matchPartsID = null;
			int matchCount = 0;
			double sizeUpSize = 0.0;
			ChainedItems items = new ChainedItems();
			for (int index = 0; index < sizelist.Count; index++)
			{
				ChainedItem item = new ChainedItem();
				item.No = (short)(index + 1);
				item.Size = sizelist[index];
				items.Add(item);
			}

			node.Find(Size.GetSizeTable(DocumentSettings), items, 0, ref matchPartsID, ref sizeUpSize, true, ref matchCount);
			return matchPartsID;
		}

		#endregion パス指定
	}
}
