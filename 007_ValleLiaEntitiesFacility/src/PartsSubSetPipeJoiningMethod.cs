/*
 * Stores one pipe joining method for a parts subset: the joint-side and pipe-side fitting
 * attributes, up to three joint paths, and an optional pipe-size limit. Values move between
 * instances through Copy, to and from a keyed dictionary through Read and Write, and to and from
 * the Info type through the Get/SetPartsSubSetPipeJoiningMethodInfo pair. CanConnect first applies
 * the size limit to the route size, then passes the joint attributes to the connected item for the
 * final decision. The Joints property and Copy recreate a missing joint array with three slots,
 * and both ConvertParts overloads rewrite the stored paths in place.
 */
using System;
using System.Text;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using PartsMapping = ValleLia.Tools.PartsID;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// クラス PartsSubSetPipeJoiningMethod は パーツサブセットに設定された配管継手方式リストの内の
	/// 1つの継手方式の情報を記憶します。
	/// </summary>
	[Serializable]
	public class PartsSubSetPipeJoiningMethod
	{
		/// <summary>
		/// Joint paths are backslash-separated, and an empty slot ends the list for JointCount. The
		/// array has three slots unless SetPartsSubSetPipeJoiningMethodInfo supplies an array of
		/// another length.
		/// </summary>
		private string[] joints;
		public int MethodNo;
		/// <summary>
		/// 配管継手方式の名称
		/// </summary>
		public string Method;
		/// <summary>
		/// 配管の継手形状
		/// </summary>
		public string Construction;
		/// <summary>
		/// 配管の継手性別
		/// </summary>
		public string Gender;
		/// <summary>
		/// 配管の継手材質
		/// </summary>
		public string Material;
		/// <summary>
		/// 配管の継手分岐角度
		/// </summary>
		public string Angle;
		/// <summary>
		/// 配管自身の方式名
		/// </summary>
		public string PipeConstruction;
		/// <summary>
		/// 配管自身のオスメス
		/// </summary>
		public string PipeGender;
		/// <summary>
		/// 配管自身の材質
		/// </summary>
		public string PipeMaterial;
		/// <summary>
		/// 配管の加工方法
		/// </summary>
		public string ProcessingMethod;
		/// <summary>
		/// 配管径による適用区分
		/// </summary>
		public LimitTypes LimitType;
		/// <summary>
		/// LimitType使用時の径
		/// </summary>
		public double LimitSize;
		/// <summary>
		/// 配管径による適用区分
		/// </summary>
		public enum LimitTypes
		{
			/// <summary>
			/// 区分無し
			/// </summary>
			None,
			/// <summary>
			/// 以上径
			/// </summary>
			UpperEqual,
			/// <summary>
			/// 以下径
			/// </summary>
			LowerEqual,
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="source"></param>
		public PartsSubSetPipeJoiningMethod(PartsSubSetPipeJoiningMethod source)
		{
			// The parameterless constructor does not run here, so joints is still null, and Copy
			// allocates the three-slot array before it fills it.
			Copy(source);
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsSubSetPipeJoiningMethod()
		{
			joints = new string[3];
			LimitType = LimitTypes.None;
		}
		/// <summary>
		/// 継手関係
		/// </summary>
		public string[] Joints
		{
			get
			{
				// Allocating on demand gives callers a non-null array with three slots, so index 0
				// to 2 can be read whenever no array was set.
				if (null == this.joints)
				{
					this.joints = new string[3];
				}
				return this.joints;
			}
		}
		/// <summary>
		/// 継手短縮表示名称
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("JointShortName")]
		public string this[int index]
		{
			get
			{
				// A null or empty slot reads as "" rather than null. An index outside the array
				// throws from the array access.
				if (string.IsNullOrEmpty(this.Joints[index]))
				{
					return "";
				}
				// Keeps only the last three path segments. For example, "A\B\C\D" gives last=4 and
				// "D", then "C\D", then "B\C\D". "X" stays "X".
				string[] names = this.Joints[index].Split('\\');
				int last = names.Length;
				string jointName = names[last - 1];
				if (last > 1)
				{

					jointName = names[last - 2] + "\\" + jointName;
				}
				if (last > 2)
				{
					jointName = names[last - 3] + "\\" + jointName;
				}
				return jointName;
			}
		}
		/// <summary>
		/// 継手数
		/// </summary>
		public int JointCount
		{
			get
			{
				if (null == this.joints)
				{
					return 0;
				}
				// Counts the leading non-empty slots and stops at the first empty one, so
				// {"a","","c"} gives 1.
				for (int index = 0; index < this.joints.Length; index++)
				{
					if (string.IsNullOrEmpty(joints[index]))
					{
						return index;
					}
				}
				// Reached only when no slot is empty.
				return 3;
			}
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <returns></returns>
		public PartsSubSetPipeJoiningMethod Copy()
		{
			PartsSubSetPipeJoiningMethod obj = new PartsSubSetPipeJoiningMethod();
			obj.Copy(this);
			return obj;
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source"></param>
		public void Copy(PartsSubSetPipeJoiningMethod source)
		{
			this.MethodNo = source.MethodNo;
			this.Method = source.Method;
			this.Construction = source.Construction;
			this.Gender = source.Gender;
			this.Material = source.Material;
			this.Angle = source.Angle;
			this.PipeConstruction = source.PipeConstruction;
			this.PipeGender = source.PipeGender;
			this.PipeMaterial = source.PipeMaterial;
			this.ProcessingMethod = source.ProcessingMethod;
			if (null == this.joints)
			{
				this.joints = new string[3];
			}
			// Copies slots 0 to 2 into this object's own array, so the two instances share the
			// strings but not the array.
			for (int index = 0; index < 3; index++)
			{
				string joint = source.Joints[index];
				this.joints[index] = joint;
			}
			this.LimitType = source.LimitType;
			this.LimitSize = source.LimitSize;
		}
		/// <summary>
		/// 読込み
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="key"></param>
		public void Read(DictionaryReader reader, string key)
		{
			// Each slot is set to "" before the read, and it keeps that value unless ReadString
			// assigns through the ref argument.
			this.joints = new string[3];
			for (int index = 0; index < 3; index++)
			{
				this.joints[index] = "";
				reader.ReadString(key + ".Joint." + index, ref this.joints[index]);
			}
			// The other fields are read through ref as well, so any field the reader does not
			// assign keeps its current value.
			reader.ReadInt32(key + ".MethodNo", ref this.MethodNo);
			reader.ReadString(key + ".Method", ref this.Method);
			reader.ReadString(key + ".Construction", ref this.Construction);
			reader.ReadString(key + ".Gender", ref this.Gender);
			reader.ReadString(key + ".Material", ref this.Material);
			reader.ReadString(key + ".Angle", ref this.Angle);
			reader.ReadString(key + ".PipeConstruction", ref this.PipeConstruction);
			reader.ReadString(key + ".PipeGender", ref this.PipeGender);
			reader.ReadString(key + ".PipeMaterial", ref this.PipeMaterial);
			// ProcessingMethod is stored under ".Processing". Write uses the same key, and the two
			// must stay matched.
			reader.ReadString(key + ".Processing", ref this.ProcessingMethod);
			reader.ReadEnum<LimitTypes>(key + ".LimitType", ref this.LimitType);
			reader.ReadDouble(key + ".LimitSize", ref this.LimitSize);
		}
		/// <summary>
		/// 書込み
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="key"></param>
		public void Write(DictionaryWriter writer, string key)
		{
			// 継手
			if (this.joints != null)
			{
				// Writes three keys, key.Joint.0 to key.Joint.2. No joint keys are written when
				// joints is null.
				for (int index = 0; index < 3; index++)
				{
					string joint = this.joints[index];
					writer.WriteString(key + ".Joint." + index, joint);
				}
			}
			int mNo = this.MethodNo;
			writer.WriteInt32(key + ".MethodNo", mNo);
			string s = this.Method;
			writer.WriteString(key + ".Method", s);
			s = this.Construction;
			writer.WriteString(key + ".Construction", s);
			s = this.Gender;
			writer.WriteString(key + ".Gender", s);
			s = this.Material;
			writer.WriteString(key + ".Material", s);
			s = this.Angle;
			writer.WriteString(key + ".Angle", s);
			s = this.PipeConstruction;
			writer.WriteString(key + ".PipeConstruction", s);
			s = this.PipeGender;
			writer.WriteString(key + ".PipeGender", s);
			s = this.PipeMaterial;
			writer.WriteString(key + ".PipeMaterial", s);
			s = this.ProcessingMethod;
			writer.WriteString(key + ".Processing", s);
			LimitTypes limitType = this.LimitType;
			writer.WriteEnum(key + ".LimitType", limitType);
			double limitSize = this.LimitSize;
			writer.WriteDouble(key + ".LimitSize", limitSize);
		}
		/// <summary>
		/// 方式名
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns the method name, which may be null.
			return this.Method;
		}
		/// <summary>
		/// 管継手接続可能判定
		/// </summary>
		/// <param name="construction0"></param>
		/// <param name="gender0"></param>
		/// <param name="material0"></param>
		/// <param name="construction1"></param>
		/// <param name="gender1"></param>
		/// <param name="material1"></param>
		/// <returns></returns>
		private static bool CanConnect(string construction0, string gender0, string material0, string construction1, string gender1, string material1)
		{
			//
			// 方式一致チェック
			//
			if (construction0 != construction1)
			{
				// Reached only when the constructions differ. Equal constructions pass, including
				// two empty ones. "A" against "" is rejected.
				if (string.IsNullOrEmpty(construction0) || string.IsNullOrEmpty(construction1))
				{
					// どちらかの方式が空文字なら非接続
					return false;
				}
				if (construction0 != construction1)
				{
					// 方式一致しなければ非接続
					return false;
				}
			}
			//
			// 性別チェック (オスVSメス)
			//
			if (!string.IsNullOrEmpty(gender0) && !string.IsNullOrEmpty(gender1))
			{ 
				// Genders are checked only when both are given, and one side must be "オス" while
				// the other is "メス". Two identical genders are rejected. A gender missing on
				// either side acts as a wildcard.
				if ((gender0 == "オス" && gender1 == "メス") || (gender0 == "メス" && gender1 == "オス"))
				{
				}
				else
				{
					return false;
				}
			}
			//
			// 材質チェック
			//
			if (material0!=material1  && !string.IsNullOrEmpty(material0) && !string.IsNullOrEmpty(material1))
			{
				// Different materials reject only when both are non-empty, so an empty material on
				// either side matches anything.
				return false;
			}
			return true;
		}
		/// <summary>
		/// 管継手接続可能判定
		/// </summary>
		/// <param name="item"></param>
		/// <param name="routeSize"></param>
		/// <returns></returns>
		public bool CanConnect(ChainedItem item, Size routeSize)
		{
			// A null routeSize skips the size limit entirely. For example, with LowerEqual and
			// LimitSize 50, Value1 65 returns false. Value1 50 passes on to the item check.
			if (this.LimitType != LimitTypes.None)
			{
				if (routeSize != null)
				{
					if (this.LimitType == LimitTypes.LowerEqual)
					{
						if (routeSize.Value1 > this.LimitSize)
						{
							return false;
						}
					}
					if (this.LimitType == LimitTypes.UpperEqual)
					{
						if (routeSize.Value1 < this.LimitSize)
						{
							return false;
						}
					}
				}
			}
			// Only the joint-side Construction, Gender and Material are passed to the item, so the
			// pipe-side fields do not affect the result.
			bool ret = item.CanConnectSubset(this.Construction, this.Gender, this.Material);
			return ret;
		}
		/// <summary>
		/// 条件が等価か
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public bool IsEqualCondition(PartsSubSetPipeJoiningMethod m)
		{
			bool ret;
			// Only Construction, Gender and Angle are compared. Material, the pipe-side fields,
			// the joints and the limit are ignored.
			int d = (this.Construction == m.Construction) && (this.Gender == m.Gender) && (this.Angle == m.Angle) ? 1 : 0;
			ret = d != 0;
			return ret;
		}
		/// <summary>
		/// 番号体系を指定言語の番号体系に変換する
		/// </summary>
		/// <param name="language"></param>
		public void ConvertParts(SpotPartsTreeLanguage language)
		{
			if (this.joints != null && this.joints.Length > 0)
			{
				for (int i = 0; i < this.joints.Length; ++i)
				{
					if (!string.IsNullOrEmpty(joints[i]))
					{
						// Each non-empty path is parsed as a PartsID and replaced with the
						// FolderFullID of the same part in the given language. Empty slots are
						// left unchanged.
						PartsID partsID = new PartsID(joints[i]);
						PartsMapping newMap = partsID.GetPartsIDByLanguage(language);
						joints[i] = newMap.FolderFullID;
					}
				}
			}
		}
		/// <summary>
		/// 番号体系を変換する
		/// </summary>
		/// <param name="infos"></param>
		public void ConvertParts(PathConvertInfos infos)
		{
			if (this.joints != null && this.joints.Length > 0)
			{
				for (int i = 0; i < this.joints.Length; ++i)
				{
					// Every slot is passed through infos.Convert, including null and empty ones.
					joints[i] = infos.Convert(this.joints[i]);
				}
			}
		}
		/// <summary>
		/// 等価判定
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			PartsSubSetPipeJoiningMethod pj = obj as PartsSubSetPipeJoiningMethod;
			if (pj == null)
			{
				return false;
			}
			// Every field except the Method name takes part in this comparison.
			if (this.MethodNo != pj.MethodNo)
			{
				return false;
			}
			if (this.Construction != pj.Construction) return false;
			if (this.Gender != pj.Gender) return false;
			if (this.Material != pj.Material) return false;
			if (this.Angle != pj.Angle) return false;
			if (this.PipeConstruction != pj.PipeConstruction) return false;
			if (this.PipeGender != pj.PipeGender) return false;
			if (this.PipeMaterial != pj.PipeMaterial) return false;
			if (this.ProcessingMethod != pj.ProcessingMethod) return false;
			// Reading through Joints gives a null array three null slots, so it compares equal to
			// an array of three nulls.
			int len = pj.Joints.Length;
			if (this.Joints.Length != len)
			{
				return false;
			}
			for (int index = 0; index < this.Joints.Length; ++index)
			{
				string joint = pj.Joints[index];
				if (this.Joints[index] != joint)
				{
					return false;
				}
			}
			LimitTypes lt = this.LimitType;
			if (lt != pj.LimitType) return false;
			// LimitSize counts only when a limit is active, so two entries with None and different
			// sizes are equal.
			if (lt != LimitTypes.None)
			{
				if (LimitSize != pj.LimitSize) return false;
			}
			return true;
		}
		/// <summary>
		/// 制限区分無し判定
		/// </summary>
		/// <returns></returns>
		public bool IsLimitNone()
		{
			bool ret = this.LimitType == LimitTypes.None ? true : false;
			return ret;
		}
		/// <summary>
		/// 制限区分上限(以上)判定
		/// </summary>
		/// <returns></returns>
		public bool IsLimitUpperEqual()
		{
			bool ret = this.LimitType == LimitTypes.UpperEqual ? true : false;
			return ret;
		}
		/// <summary>
		/// 制限区分下限(以下)判定
		/// </summary>
		/// <returns></returns>
		public bool IsLimitLowerEqual()
		{
			bool ret = this.LimitType == LimitTypes.LowerEqual ? true : false;
			return ret;
		}
		/// <summary>
		/// 制限表示
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public string GetLimitText(string unit)
		{
			// With LimitSize 50 and unit "mm", LowerEqual gives "50mm以下". The number is formatted
			// by double.ToString under the current culture.
			if (this.LimitType == LimitTypes.None)
			{
				return "";
			}
			else if (this.LimitType == LimitTypes.LowerEqual)
			{
				string s = "以下";
				return this.LimitSize.ToString() + unit + s;
			}
			else if (this.LimitType == LimitTypes.UpperEqual)
			{
				string s = "以上";
				return this.LimitSize.ToString() + unit + s;
			}
			return "";
		}
		/// <summary>
		/// 指定した継手パスが登録済みか
		/// </summary>
		/// <param name="jointPath"></param>
		/// <returns></returns>
		public bool Contains(string jointPath)
		{
			// A null or empty jointPath returns false. Otherwise slots are matched by exact string
			// equality.
			if (null == joints || 0 == joints.Length || string.IsNullOrEmpty(jointPath))
			{
				return false;
			}
			string[] names = this.joints;
			for (int index = 0; index < names.Length; ++index)
			{
				if (names[index] == jointPath)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// パーツサブセットの継手方式情報を取得する
		/// </summary>
		/// <returns></returns>
		public PartsSubSetPipeJoiningMethodInfo GetPartsSubSetPipeJoiningMethodInfo()
		{
			PartsSubSetPipeJoiningMethodInfo info = new PartsSubSetPipeJoiningMethodInfo();
			if (null != this.joints)
			{
				// The array is cloned, so later edits to info do not reach this object. A null
				// joints array leaves info.Joints at whatever value info was created with.
				info.Joints = (string[])this.joints.Clone();
			}
			info.MethodNo = this.MethodNo;
			info.Method = this.Method;
			info.Construction = this.Construction;
			info.Gender = this.Gender;
			info.Material = this.Material;
			info.Angle = this.Angle;
			info.PipeConstruction = this.PipeConstruction;
			info.PipeGender = this.PipeGender;
			info.PipeMaterial = this.PipeMaterial;
			info.ProcessingMethod = this.ProcessingMethod;
			// The value is converted by member name, so both LimitTypes enums need the same names,
			// or Enum.Parse throws ArgumentException.
			info.LimitType =(PartsSubSetPipeJoiningMethodInfo.LimitTypes)Enum.Parse(typeof(PartsSubSetPipeJoiningMethodInfo.LimitTypes), ((PartsSubSetPipeJoiningMethod.LimitTypes)this.LimitType).ToString());
			info.LimitSize = this.LimitSize;
			return info;
		}
		/// <summary>
		/// パーツサブセットの継手方式情報を適用する
		/// </summary>
		/// <param name="info"></param>
		public bool SetPartsSubSetPipeJoiningMethodInfo(PartsSubSetPipeJoiningMethodInfo info)
		{
			// A null info returns false and leaves this object unchanged.
			if (null == info)
				return false;
			if (null != info.Joints)
			{
				// A null info.Joints keeps the current joints. A non-null array is cloned whatever
				// its length.
				this.joints = (string[])info.Joints.Clone();
			}
			this.MethodNo = info.MethodNo;
			this.Method = info.Method;
			this.Construction = info.Construction;
			this.Gender = info.Gender;
			this.Material = info.Material;
			this.Angle = info.Angle;
			this.PipeConstruction = info.PipeConstruction;
			this.PipeGender = info.PipeGender;
			this.PipeMaterial = info.PipeMaterial;
			this.ProcessingMethod = info.ProcessingMethod;
			// The conversion works by name, the same way as in
			// GetPartsSubSetPipeJoiningMethodInfo.
			this.LimitType = (PartsSubSetPipeJoiningMethod.LimitTypes)Enum.Parse(typeof(PartsSubSetPipeJoiningMethod.LimitTypes), ((PartsSubSetPipeJoiningMethodInfo.LimitTypes)info.LimitType).ToString());
			this.LimitSize = info.LimitSize;
			return true;
		}
		
	}
}
