/*
 * Represents one pipe subset entry under a parent subset. Its assembly path, in the form
 * "GUID\sheet\folder", names a parts folder that is resolved through the parent's PartsSheets, and
 * nearly every query reads properties, item IDs or items from that folder. Setting AssemblyPath
 * caches the sheet and folder IDs and the default folder and size category; GetSizeType returns
 * that cached category, and the many Is... checks and the Find methods branch on it. The Find
 * methods turn a requested Size into an item ID by scanning the folder's size lists according to
 * the size type. Joining methods are rebuilt from numbered folder properties and can be reordered
 * or size-limited for weld or threaded priority. Custom data holds per-subset overrides (cut
 * lengths, duct thickness, refrigerant outside diameters) that are consulted before the folder's
 * own values, and Read, Write, Copy and the Info methods persist or transfer the state.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配管サブセット
	/// </summary>
	[Serializable]
	public class PartsSubSetPipe
	{
		private string name;
		/// <summary>
		/// Expected in the form "GUID\sheetID\folderID"; GetPartsFolder(bool) and the static
		/// GetPartsFolder resolve a folder only when the path has exactly three backslash-separated
		/// segments and the first is "GUID".
		/// </summary>
		private string assemblyPath;
		/// <summary>
		/// Created lazily by the JoiningMethods getter, rebuilt by Read, SetDefaultJoiningMethod
		/// and SetPartsSubSetPipeInfo, and reordered in place by the GivePriority methods.
		/// </summary>
		private List<PartsSubSetPipeJoiningMethod> joiningMethods;
		/// <summary>
		/// Holds overrides keyed by strings such as "定尺長さ", "DuctCutLength.*", "DuctThickness.*"
		/// and "RefrigerantPipeOutSize.*"; the getters read these first and fall back to folder
		/// values when a key is absent.
		/// </summary>
		private SettingsProvider customData;
		private PartsSubSetPipeCondition condition;
		/// <summary>
		/// Source of the PartsSheets used to resolve the assembly path; when it is null,
		/// GetPartsFolder returns null and every folder-based query takes its no-folder branch.
		/// </summary>
		private PartsSubSet parent;

		/// <summary>
		/// Cached copies of path segments 1 and 2; the SheetID and FolderID getters re-derive them
		/// from assemblyPath only while they are null or empty.
		/// </summary>
		private string sheetID;
		private string folderID;

		/// <summary>
		/// Cached results of GetDefaultFolderAndSizeCategory; pipeSizeCategory is what GetSizeType
		/// returns, so all category checks see an empty category until one of the setters, Read or
		/// SetPartsSubSetPipeInfo fills it.
		/// </summary>
		private string pipeDefaultFolder;
		private string pipeSizeCategory;

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="subset">親サブセット</param>
		public PartsSubSetPipe(PartsSubSet subset)
		{
			// The parent is set only here; Copy, Read and SetPartsSubSetPipeInfo leave it
			// unchanged.
			this.parent = subset;
		}

		#endregion // コンストラクタ

		#region プロパティ

		/// <summary>
		/// サブセット名称
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// アセンブリパス
		/// </summary>
		public string AssemblyPath
		{
			get { return this.assemblyPath; }
			// Changing the path clears the cached default folder and size category before
			// recomputing them, otherwise SetDefaultFolderAndSizeCategory would return early on
			// the old values.
			set
			{
				this.assemblyPath = value;
				this.pipeDefaultFolder = ""; // パーツフォルダが変更された場合、初期値を見つけなおす。
				this.pipeSizeCategory = ""; // パーツフォルダが変更された場合、初期値を見つけなおす。
				if (!String.IsNullOrEmpty(value))
				{
					// For "GUID\S1\F1" the segments are ["GUID","S1","F1"], giving sheetID "S1"
					// and folderID "F1"; with fewer than three segments the earlier cached IDs are
					// left as they were.
					string[] keys = this.assemblyPath.Split('\\');
					if (keys != null && keys.Length >= 3)
					{
						this.sheetID = keys[1];
						this.folderID = keys[2];
					}
					// Runs only for a non-empty path, so assigning null or "" leaves both cached
					// defaults empty and GetSizeType returns "".
					SetDefaultFolderAndSizeCategory();
				}
			}
		}

		/// <summary>
		/// アセンブリの材料名称
		/// </summary>
		public string MaterialName
		{
			// Reads the folder's "名称" property, returning "" when the folder cannot be resolved or
			// the property is missing.
			get
			{
				// パーツ図の名称 材料の名称とパーツ図のビルトインプロパティの名称が違う
				PartsFolder pf = this.GetPartsFolder();
				if (pf == null)
				{
					return "";
				}
				return pf.GetPropertyValue("名称", "");
			}
		}

		/// <summary>
		/// 接合方法
		/// </summary>
		public List<PartsSubSetPipeJoiningMethod> JoiningMethods
		{
			get
			{
				// Lazy creation means this getter never returns null, which Equals and the
				// priority methods rely on when they read Count.
				if (this.joiningMethods == null)
				{
					this.joiningMethods = new List<PartsSubSetPipeJoiningMethod>();
				}
				return (this.joiningMethods);
			}
		}

		/// <summary>
		/// カスタムデータ
		/// </summary>
		public SettingsProvider CustomData
		{
			get { return this.customData; }
			set { this.customData = value; }
		}

		/// <summary>
		/// 配管サブセットの条件情報
		/// </summary>
		public PartsSubSetPipeCondition Condition
		{
			get { return this.condition; }
			set { this.condition = value; }
		}

		/// <summary>
		/// 親サブセットを取得め返す
		/// </summary>
		public PartsSubSet Parent
		{
			get
			{
				return this.parent;
			}
		}

		/// <summary>
		/// Fills the cache from segment 1 of the path on first use; for "GUID\S1\F1" this yields
		/// "S1", and for a path without a backslash it stays empty.
		/// </summary>
		public string SheetID
		{
			get
			{
				if (String.IsNullOrEmpty(this.sheetID))
				{
					if (!String.IsNullOrEmpty(this.assemblyPath))
					{
						string[] keys = this.assemblyPath.Split('\\');
						if (keys != null && keys.Length > 1)
						{
							this.sheetID = keys[1];
						}
					}
				}
				return this.sheetID;
			}
		}

		/// <summary>
		/// Same lazy fill as SheetID, taking segment 2; for "GUID\S1" there is no segment 2 and the
		/// cached value stays empty.
		/// </summary>
		public string FolderID
		{
			get
			{
				if (String.IsNullOrEmpty(this.folderID))
				{
					if (!String.IsNullOrEmpty(this.assemblyPath))
					{
						string[] keys = this.assemblyPath.Split('\\');
						if (keys != null && keys.Length > 2)
						{
							this.folderID = keys[2];
						}
					}
				}
				return this.folderID;
			}
		}

		/// <summary>
		/// サイズ種類、種別値は配管サブセットファイルを読み込んだ初期時に算出するので、取得時のみ呼んでもよい
		/// </summary>
		public string PipeDefaultFolder
		{
			// Built as "\" + key[1] + "\" + key[2] from the folder's DefaultFolderKey, or the
			// cast-iron fallback when no usable folder is found.
			get { return this.pipeDefaultFolder; }
		}

		/// <summary>
		/// サイズ種類及び部分サブセットに記載している初期の線を取得する
		/// 種別値として、サイズ種類は配管サブセットファイルを読み込んだ初期時に算出するので、取得時のみ呼んでもよい
		/// </summary>
		public string PipeSizeCategory
		{
			get { return this.pipeSizeCategory; }
		}

		#endregion // プロパティ

		#region public メソッド


		/// <summary>
		/// パスを元にパーツフォルダを返す。
		/// </summary>
		/// <param name="partsSheets">PartsSheetクラス</param>
		/// <param name="path">パス</param>
		/// <returns>パーツフォルダ</returns>
		public static PartsFolder GetPartsFolder(PartsSheets partsSheets, string path)
		{
			// Resolves a path only when it is exactly "GUID\sheet\folder"; any other shape, a null
			// path or null partsSheets gives null.
			if (!String.IsNullOrEmpty(path))
			{
				if (partsSheets != null)
				{
					string[] keys = path.Split('\\');
					if (keys.Length == 3)
					{
						if (keys[0] == "GUID")
						{
							return (partsSheets.GetPartsFolder(keys[1], keys[2]));
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// パスを元にパーツフォルダを返す。
		/// </summary>
		/// <returns>パーツフォルダ</returns>
		public PartsFolder GetPartsFolder(bool exeLangage)
		{
			// The instance lookup applies the same three-segment "GUID" rule as the static
			// overload but takes the PartsSheets from the parent.
			if (String.IsNullOrEmpty(this.assemblyPath))
			{
				return null;
			}
			string[] keys = this.assemblyPath.Split('\\');
			if (keys.Length == 3)
			{
				if (keys[0] == "GUID")
				{
					var parent = this.parent;
					if (parent != null)
					{
						PartsSheets ps = parent.GetPartsSheets();
						if (ps == null)
						{
							return null;
						}
						// When exeLangage is true the sheet ID is replaced by
						// PartsID.GetSheetIDByLanguage before the lookup, so the folder may come
						// from a different language sheet than the stored path names.
						if (exeLangage)
						{
							keys[1] = PartsID.GetSheetIDByLanguage(keys[1]);
						}
						ps.GetPartsFolder(keys[1], keys[2]);
						// The local array is modified, so assemblyPath itself is not changed by
						// the language substitution.
						return ps.GetPartsFolder(keys[1], keys[2]);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// パスを元にパーツフォルダを返す。
		/// </summary>
		/// <returns>パーツフォルダ</returns>
		public PartsFolder GetPartsFolder()
		{
			// The plain overload never applies the language conversion.
			return this.GetPartsFolder(false);
		}
		/// <summary>
		/// 言語情報を取得する。
		/// </summary>
		/// <param name="languageType">言語情報確認する言語、SpotPartsTreeLanguageタイプ</param>
		/// <returns>言語情報と引数が一致するか、一致するとtrue、違うとfalse</returns>
		public bool IsEqualLanguage(SpotPartsTreeLanguage languageType)
		{
			// Compares the language derived from SheetID, so the result depends on the lazily
			// cached sheet ID rather than re-parsing the path.
			bool isEqualLanguage = PartsID.GetPartsLanguage(this.SheetID) == languageType;
			return isEqualLanguage;
		}


		/// <summary>
		/// 管材の既定値を返す
		/// </summary>
		/// <param name="defaultFolder">デフォルトフォルダ</param>
		/// <param name="sizeCategory">サイズ種類</param>
		public void GetDefaultFolderAndSizeCategory(ref string defaultFolder, ref string sizeCategory)
		{
			// A folder whose DefaultFolderKey has fewer than three entries is treated as unusable
			// and a second lookup is made.
			PartsFolder pf = this.GetPartsFolder(false);
			if (pf == null || pf.DefaultFolderKey == null || pf.DefaultFolderKey.Count < 3)
			{
				if (this.parent != null)
				{
					// The retry converts the assembly path to its language-specific PartsID and
					// resolves that folder through the parent's sheets.
					PartsID partsID = new PartsID(this.assemblyPath);
					partsID = partsID.GetPartsIDByLanguage();
					pf = PartsSubSetPipe.GetPartsFolder(this.parent.GetPartsSheets(), partsID.FolderFullID);
				}
			}
			if (pf != null && pf.DefaultFolderKey != null && pf.DefaultFolderKey.Count > 2)
			{
				// For DefaultFolderKey ["a","配管材料","鋼管"] the result is "\配管材料\鋼管"; element 0 is
				// not used, and the size category comes from the same folder's "サイズ種類" property or
				// "".
				defaultFolder = "\\" + pf.DefaultFolderKey[1] + "\\" + pf.DefaultFolderKey[2];
				sizeCategory = pf.GetPropertyValue("サイズ種類", "");
			}
			else
			{
				// Both outputs are overwritten in this branch, so callers always receive non-null
				// values.
				defaultFolder = "\\配管材料\\鋳鉄管"; //サブセットが見つからない場合既定の配管材質とサイズ種類を代入
				sizeCategory = "鋳鉄管系";
			}
		}

		/// <summary>
		/// サイズ種類を取得し、サイズ種類が選定できないパーツに対しての暫定対応置き場
		/// </summary>
		public void SetDefaultFolderAndSizeCategory()
		{
			//サイズ種類が存在する場合にはそこから
			if (!String.IsNullOrEmpty(this.pipeDefaultFolder) && !String.IsNullOrEmpty(this.pipeSizeCategory))
			{
				// Nothing is recomputed while both cached values are non-empty; the AssemblyPath
				// setter clears them first so that a path change forces a new lookup.
				return;
			}
			// The fields are passed by ref, so the lookup writes directly into the cache.
			this.GetDefaultFolderAndSizeCategory(ref this.pipeDefaultFolder, ref this.pipeSizeCategory);
		}

		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="source">複写元</param>
		public void Copy(PartsSubSetPipe source)
		{
			// Everything except parent is copied; the cached IDs and defaults are copied as-is
			// rather than recomputed from the new path.
			this.name = source.name;
			this.assemblyPath = source.assemblyPath;
			this.sheetID = source.sheetID;
			this.folderID = source.folderID;
			this.pipeDefaultFolder = source.pipeDefaultFolder;
			this.pipeSizeCategory = source.pipeSizeCategory;

			// JoiningMethods is never null here because of its lazy getter; each source entry is
			// duplicated through the copy constructor so the two subsets do not share method
			// objects.
			if (this.JoiningMethods != null)
			{
				this.JoiningMethods.Clear();
				var source_ = source.joiningMethods;
				if (source_ != null)
				{
					foreach (PartsSubSetPipeJoiningMethod method in source_)
					{
						this.JoiningMethods.Add(new PartsSubSetPipeJoiningMethod(method));
					}
				}
			}

			// When the source has no custom data the target keeps its own customData unchanged.
			var sourceCustom = source.customData;
			if (sourceCustom != null)
			{
				this.customData = sourceCustom.Clone();
			}

			// The condition is copied into a new object, or set to null when the source has none.
			var sourceCondition = source.condition;
			if (sourceCondition != null)
			{
				var cloneSourceCondition = sourceCondition;
				PartsSubSetPipeCondition pipeCondition = new PartsSubSetPipeCondition();
				pipeCondition.Copy(cloneSourceCondition);
				this.condition = pipeCondition;
			}
			else
			{
				this.condition = null;
			}
		}

		/// <summary>
		/// 読み込む。
		/// </summary>
		/// <param name="reader">DictionaryReader</param>
		/// <param name="key">文字列</param>
		public void Read(DictionaryReader reader, string key)
		{
			// Keys are formed as key + ".Name", key + ".Path" and so on; ReadString takes the
			// target by ref, so a field whose key is missing presumably keeps its prior value.
			reader.ReadString(key + ".Name", ref this.name);
			reader.ReadString(key + ".Path", ref this.assemblyPath);
			reader.ReadString(key + ".SheetID", ref this.sheetID);
			reader.ReadString(key + ".FolderID", ref this.folderID);
			reader.ReadString(key + ".PipeDefaultFolder", ref this.pipeDefaultFolder);
			reader.ReadString(key + ".PipeSizeCategory", ref this.pipeSizeCategory);
			
			// The list is always replaced, so entries held before Read are discarded even if no
			// ".Count" key is found.
			this.joiningMethods = new List<PartsSubSetPipeJoiningMethod>();
			var joiningMethodCount = 0;
			// Write emits ".Count" only for a non-empty list, so a missing key here means zero
			// methods; each method is read from key + "." + i, e.g. "Pipe.0", "Pipe.1".
			if (reader.ReadInt32(key + ".Count", ref joiningMethodCount))
			{
				if (joiningMethodCount > 0)
				{
					int i = 0;
					for (; i < joiningMethodCount; ++i)
					{
						var joiningMethod = new PartsSubSetPipeJoiningMethod();
						joiningMethod.Read(reader, key + "." + i);
						this.joiningMethods.Add(joiningMethod);
					}
				}
			}
			// customData is always replaced by a new provider, empty unless the ".Custom" flag is
			// true, so after Read it is never null.
			this.customData = new SettingsProvider();
			var isCustomData = false;
			reader.ReadBoolean(key + ".Custom", ref isCustomData);
			if (isCustomData)
			{
				this.customData.Read(reader, key + ".Custom");
			}
			// The condition is only assigned when the ".Condition" flag is true; otherwise the
			// field is not touched here.
			var isCondition = false;
			reader.ReadBoolean(key + ".Condition", ref isCondition);
			if (isCondition)
			{
				this.condition = new PartsSubSetPipeCondition();
				this.condition.Read(reader, key + ".Condition");
			}
		}

		/// <summary>
		/// 書き込む。
		/// </summary>
		/// <param name="writer">DictionaryWriter</param>
		/// <param name="key">文字列</param>
		public void Write(DictionaryWriter writer, string key)
		{
			// The write order differs from Read's order, which does not matter because entries are
			// looked up by key.
			string value = this.name;
			writer.WriteString(key + ".Name", value);
			value = this.assemblyPath;
			writer.WriteString(key + ".Path", value);
			value = this.pipeDefaultFolder;
			writer.WriteString(key + ".PipeDefaultFolder", value);
			value = this.pipeSizeCategory;
			writer.WriteString(key + ".PipeSizeCategory", value);
			value = this.sheetID;
			writer.WriteString(key + ".SheetID", value);
			value = this.folderID;
			writer.WriteString(key + ".FolderID", value);


			// Count is written before the items; individual null entries are skipped on write.
			var joiningMethods = this.joiningMethods;
			if (joiningMethods != null)
			{
				if (joiningMethods.Count > 0)
				{
					writer.WriteInt32(key + ".Count", joiningMethods.Count);
					for (int i = 0; i < this.joiningMethods.Count; ++i)
					{
						if (this.joiningMethods[i] != null)
						{
							this.joiningMethods[i].Write(writer, key + "." + i);
						}
					}
				}
			}
			// A boolean flag precedes each optional block so Read knows whether to load it.
			if (this.customData != null)
			{
				writer.WriteBoolean(key + ".Custom", true);
				this.customData.Write(writer, key + ".Custom");
			}
			else
			{
				writer.WriteBoolean(key + ".Custom", false);
			}
			if (this.condition != null)
			{
				writer.WriteBoolean(key + ".Condition", true);
				this.condition.Write(writer, key + ".Condition");
			}
			else
			{
				writer.WriteBoolean(key + ".Condition", false);
			}
		}

		/// <summary>
		/// アセンブリから動作タイプを取得する
		/// </summary>
		/// <param name="value">動作タイプ</param>
		/// <returns>動作タイプがあればtrue、なければfalse。</returns>
		public bool GetMovementTypeFromAssembly(ref string value)
		{
			// value receives the property even when it is empty; it is untouched only when the
			// folder cannot be resolved.
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				var MovementType = pf.GetPropertyValue("動作タイプ");
				value = MovementType;
				if (System.String.IsNullOrEmpty(MovementType) == false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// アセンブリから形状タイプを取得する
		/// </summary>
		/// <param name="value">形状タイプ</param>
		/// <returns>形状タイプがS(F)であればtrue、そうでなければfalse。</returns>
		public bool GetShapeTypeFromAssembly(ref string value)
		{
			// Returns true only when the shape property is exactly "S(F)"; any other non-empty
			// value is still passed back through value.
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				var shapeType = pf.GetPropertyValue("形状タイプ");
				value = shapeType;
				if (System.String.IsNullOrEmpty(shapeType) == false && value == "S(F)")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// アセンブリからサイズを取得する
		/// </summary>
		/// <param name="value">サイズ種類</param>
		/// <returns>サイズ種類があればtrue、なければfalse。</returns>
		public bool GetSizeCategory(ref string value)
		{
			// Reads the folder's "サイズ種類" directly, unlike GetSizeType which returns the cached
			// pipeSizeCategory.
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				var sizeCateGory = pf.GetPropertyValue("サイズ種類");
				value = sizeCateGory;
				if (System.String.IsNullOrEmpty(sizeCateGory) == false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// アセンブリからデフォルト継手を取得する
		/// </summary>
		/// <param name="value">デフォルト継手</param>
		/// <returns>デフォルト継手があればtrue、なければfalse。</returns>
		public bool GetDefaultJoint(ref string value)
		{
			// Same pattern as the other property getters: value set whenever a folder exists, true
			// only for a non-empty result.
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				var defaultJoiningMethod = pf.GetPropertyValue("デフォルト継手");
				value = defaultJoiningMethod;
				if (System.String.IsNullOrEmpty(defaultJoiningMethod) == false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// アセンブリから設計サイズを取得する
		/// </summary>
		/// <returns>設計サイズ</returns>
		public Size GetDefaultPlanSize()
		{
			// The plan size is read from the folder only when the folder itself carries a size
			// category; otherwise the cached category is used with a null plan size.
			System.String sizeCategory = null;
			Size size = new Size();
			sizeCategory = null;
			System.String sizeValue = null;
			if (this.GetSizeCategory(ref sizeCategory)) //種類の属性がない場合にはGetSizeTypeで実態を取得
			{
				var pf = this.GetPartsFolder(false);
				if (pf != null)
				{
					sizeValue = pf.GetPropertyValue("設計サイズ");
				}
			}
			else
			{
				sizeCategory = this.GetSizeType();
				sizeValue = null;
			}
			// When neither source yields a category the returned Size is left as newly
			// constructed.
			if (String.IsNullOrEmpty(sizeCategory) == false)
			{
				size.Category = sizeCategory;
				size.SetPlanSize(sizeValue);
			}
			return size;
		}

		/// <summary>
		/// フォルダから全てのサイズをソートしないで取得する。
		/// </summary>
		/// <param name="partsSheets">PartsSheetsクラス</param>
		/// <param name="path">パス</param>
		/// <returns>文字列のリストを返す。</returns>
		public static List<string> GetSizeAll(PartsSheets partsSheets, string path)
		{
			// Returns the item IDs in folder order without filtering; an unresolvable path gives
			// an empty list rather than null.
			List<string> sizeList = new List<string>();
			var pf = PartsSubSetPipe.GetPartsFolder(partsSheets, path);
			if (pf != null)
			{
				//リストに追加する
				sizeList.AddRange(pf.ItemIDs);
			}
			return sizeList;
		}

		/// <summary>
		/// フォルダから全てのサイズをソートしないで取得する。
		/// </summary>
		/// <returns>文字列のリストを返す。</returns>
		public List<string> GetSizeAll()
		{
			// Unlike the static overload this one drops items whose "部材配置の非表示" property equals
			// "TRUE" exactly.
			List<string> sizeList = new List<string>();
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				//リストに追加する
				sizeList.AddRange(pf.ItemIDs);
				// The copy in sizeList is what gets modified, so iterating pf.ItemIDs is not
				// disturbed by the removals; Remove drops the first matching ID.
				foreach (string itemID in pf.ItemIDs)
				{
					PartsItem pi = pf.GetPartsItem(itemID);
					if (pi != null)
					{
						var Dnc = "TRUE";
						if (pi.GetPropertyValue("部材配置の非表示") == Dnc)
						{
							sizeList.Remove(itemID);
						}
					}
				}
			}
			return sizeList;
		}

		/// <summary>
		/// 配管フォルダから全てのサイズをソートして取得する。
		/// </summary>
		/// <param name="partsSheets">PartsSheetsクラス</param>
		/// <param name="path">パス</param>
		/// <returns>配管サイズのリストを返す。</returns>
		public static List<double> GetSizeAllPipe(PartsSheets partsSheets, string path)
		{
			List<string> sizes = PartsSubSetPipe.GetSizeAll(partsSheets, path);
			List<double> sizeList = new List<double>();
			foreach (string size in sizes)
			{
				sizeList.Add(StringConvert.ToDouble(size));
			}
			//リストを昇順にソートする。
			sizeList.Sort();
			return sizeList;
		}

		/// <summary>
		/// 配管フォルダから全てのサイズを、ソートして取得する。
		/// </summary>
		/// <returns>配管サイズのリストを返す。</returns>
		public List<double> GetSizeAllPipe()
		{
			List<string> sizes = this.GetSizeAll();
			List<double> sizeList = new List<double>();
			// Same conversion and ascending numeric sort as the static overload, applied to the
			// list with hidden items already removed.
			foreach (string size in sizes)
			{
				sizeList.Add(StringConvert.ToDouble(size));
			}
			//リストを昇順にソートする。
			sizeList.Sort();
			return sizeList;
		}

		/// <summary>
		/// 配管フォルダから、未使用サイズを除外して全てのサイズをソートして取得する。
		/// </summary>
		/// <param name="unusedSizeTable">未使用サイズテーブル</param>
		/// <returns>配管サイズのリストを返す。</returns>
		public List<double> GetSizeAllPipeWithoutUnuseSize(UnusedSizeTable unusedSizeTable)
		{
			// With a null table or an empty list the sorted list is returned unchanged.
			List<double> sizeList = this.GetSizeAllPipe();
			if (unusedSizeTable != null && sizeList != null && sizeList.Count > 0)
			{
				string sizeType = this.GetSizeType();
				List<double> uncUseSizeList = unusedSizeTable.GetUnuseSizeList(sizeType);
				// Removal walks the list and steps back after RemoveAt so the element shifted into
				// position i is checked; sizes 15, 20, 25 with unused {20} leave 15, 25.
				if (uncUseSizeList != null && uncUseSizeList.Count > 0)
				{
					for (int i = 0; i < sizeList.Count; ++i)
					{
						if (uncUseSizeList.Contains(sizeList[i]))
						{
							sizeList.RemoveAt(i);
							--i;
						}
					}
				}
				// If every size was marked unused, the full list is fetched again so callers never
				// get an empty list from a non-empty folder; unused {15, 20, 25} returns 15, 20,
				// 25.
				if (sizeList.Count == 0)
				{
					sizeList = this.GetSizeAllPipe();
				}
			}
			return sizeList;
		}

		/// <summary>
		/// ダクトフォルダから内径・外径のサイズを全て取得してソートする。
		/// </summary>
		/// <returns>ダクトサイズのリストを返す。</returns>
		public List<KeyValuePair<double, double>> GetSizeAllDuct()
		{
			// Each ID is split at the first "～": "300～500" becomes (300, 500) and a plain "400"
			// becomes (400, 0).
			List<string> sizes = this.GetSizeAll();
			int pos;
			List<KeyValuePair<double, double>> sizeList = new List<KeyValuePair<double, double>>();
			double sizeInside, sizeOutside;
			KeyValuePair<double, double> sizeItem;

			foreach (string size in sizes)
			{
				pos = size.IndexOf("～");
				if (pos >= 0)
				{
					sizeInside = StringConvert.ToDouble(size.Substring(0, pos));
					sizeOutside = StringConvert.ToDouble(size.Substring(pos + 1));
				}
				else
				{
					sizeInside = StringConvert.ToDouble(size);
					sizeOutside = 0.0;
				}
				sizeItem = new KeyValuePair<double, double>(sizeInside, sizeOutside);
				sizeList.Add(sizeItem);
			}
			// Sorted by the first value, then by the second, so (300, 500) precedes (300, 600) and
			// (400, 0).
			sizeList.Sort((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value));
			return sizeList;
		}

		/// <summary>
		/// ダクトフォルダからバスダクトの内径・外径のサイズを順序をそのままで全て取得てソートしない。
		/// </summary>
		/// <returns>ダクトサイズのリストを返す。</returns>
		public List<KeyValuePair<double, double>> GetSizeAllFixBusduct()
		{
			// Each ID is split at the first comma: "100,200" becomes (100, 200); IDs without a
			// comma are dropped and folder order is kept, which the instance Find relies on when
			// it picks the first or last entry.
			List<string> sizes = this.GetSizeAll();
			int pos;
			List<KeyValuePair<double, double>> sizeList = new List<KeyValuePair<double, double>>();
			double sizeInside, sizeOutside;
			KeyValuePair<double, double> sizeItem;

			foreach (string size in sizes)
			{
				pos = size.IndexOf(",");
				if (pos >= 0)
				{
					sizeInside = StringConvert.ToDouble(size.Substring(0, pos));
					sizeOutside = StringConvert.ToDouble(size.Substring(pos + 1));
					sizeItem = new KeyValuePair<double, double>(sizeInside, sizeOutside);
					sizeList.Add(sizeItem);
				}
			}
			return sizeList;
		}

		/// <summary>
		/// 冷媒フォルダから全てのサイズを取得する。
		/// </summary>
		/// <param name="partsSheets">PartsSheetsクラス</param>
		/// <param name="path">パス</param>
		/// <returns>冷媒のサイズリストを返す。</returns>
		public static List<double[]> GetSizeAllRefrigerantPipe(PartsSheets partsSheets, string path)
		{

			// Each ID is expected as "gas×liquid", e.g. "9.52×15.88" gives [9.52, 15.88]; Find
			// treats element 0 as gas and element 1 as liquid.
			List<string> sizes = PartsSubSetPipe.GetSizeAll(partsSheets, path);
			List<double[]> sizeList = new List<double[]>();
			try
			{
				foreach (string size in sizes)
				{
					double[] sizeItem = new double[2];
					// An ID without "×" makes IndexOf return -1 and Substring throw; the catch
					// then logs, and the pairs already parsed are returned while later IDs are
					// skipped.
					sizeItem[0] = StringConvert.ToDouble(size.Substring(0, size.IndexOf("×"))); //区切り文字がバラバラ
					int div = size.IndexOf("×") + 1; //区切り文字がバラバラ
					sizeItem[1] = StringConvert.ToDouble(size.Substring(div));
					sizeList.Add(sizeItem);
				}
			}
			catch (Exception ex)
			{
				Application.Message.Debug("冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ）"
				   + ex.Message);
			}
			return sizeList;
		}

		/// <summary>
		/// 冷媒フォルダから全てのサイズを取得する。
		/// </summary>
		/// <returns>冷媒のサイズリストを返す。</returns>
		public List<double[]> GetSizeAllRefrigerantPipe()
		{

			// Same parsing and failure handling as the static overload, but over the list with
			// hidden items removed.
			List<string> sizes = this.GetSizeAll();
			List<double[]> sizeList = new List<double[]>();
			try
			{
				foreach (string size in sizes)
				{
					double[] sizeItem = new double[2];
					sizeItem[0] = StringConvert.ToDouble(size.Substring(0, size.IndexOf("×"))); //区切り文字がバラバラ
					int div = size.IndexOf("×") + 1; //区切り文字がバラバラ
					sizeItem[1] = StringConvert.ToDouble(size.Substring(div));
					sizeList.Add(sizeItem);
				}
			}
			catch (Exception ex)
			{
				Application.Message.Debug("冷媒の全サイズ取得に失敗しました。（ PartsSubSet.cpp:PartsSubSetPipe::GetSizeAllRefrigerantPipe() ）"
				   + ex.Message);
			}

			return sizeList;
		}

		/// <summary>
		/// サイズリストを読み込んで外径を返す。
		/// </summary>
		/// <param name="partsSheets">PartsSheetsクラス</param>
		/// <param name="inSize">内径</param>
		/// <returns>外径</returns>
		public static double GetVinylOutSize(PartsSheets partsSheets, double inSize)
		{
			//パス付きパーツ図名
			PartsFolder pf = partsSheets.GetPartsFolder(ValleLia.Tools.PartsID.GetVinylVuFolderPartsID());
			// The item is looked up by inSize.ToString(), so 20.0 is looked up as "20"; a missing
			// folder or item returns inSize unchanged.
			if (pf != null)
			{
				// パーツ図名
				PartsItem pi = pf.GetPartsItem(((inSize).ToString()));
				if (pi == null)
				{
					return inSize;
				}
				Size outSize = new Size();
				double[] sizeInside = new double[] { inSize };
				outSize.Set(sizeInside);
				PartsSubSet.GetPipeSize(pi, outSize);
				// PartsSubSet.GetPipeSize fills outSize from the item; an outside value of 0 is
				// taken as absent and the inside value is returned instead.
				if (outSize.Outside == 0.0)
				{
					return outSize.Inside;
				}
				else
				{
					return outSize.Outside;
				}
			}
			else
			{
				return inSize;
			}
		}



		/// <summary>
		/// 電線管のサイズリスト
		/// </summary>
		/// <returns>サイズのリスト</returns>
		public List<string> GetElPipeSizeList()
		{
			List<string> sizelist = new List<string>();
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				// The property is a comma-separated list, e.g. "16,22,28" gives ["16","22","28"];
				// no trimming or numeric conversion is done.
				string sizes = pf.GetPropertyValue("サイズリスト(電線管)");
				if (String.IsNullOrEmpty(sizes) == false)
				{
					char[] delimiterChars = { ',' };
					sizelist.AddRange(sizes.Split(delimiterChars));
				}
			}
			return sizelist;
		}

		/// <summary>
		/// サイズリスト(電線管)があるかどうかを調べ返す。
		/// </summary>
		/// <returns>ある場合はtrueを返す</returns>
		public bool HasElPipeSizeList()
		{
			var pf = this.GetPartsFolder(false);
			if (pf == null)
			{
				return false;
			}
			return pf.ContainsProperty("サイズリスト(電線管)");
		}

		/// <summary>
		/// 配管フォルダからバスダクトのサイズリストを取得する。
		/// </summary>
		/// <returns>バスダクトのサイズリスト</returns>
		public List<BusductSizeInfo> GetBusductSizeList()
		{
			// The three busduct size-list properties are tried in a fixed order and the first
			// non-empty one decides the result; with none set, the list is empty.
			string sizes;
			List<BusductSizeInfo> sizeInfoList = new List<BusductSizeInfo>();

			var pf = this.GetPartsFolder(false);
			if (pf == null)
			{
				return sizeInfoList;
			}

			// The first two properties are plain comma lists of numbers, each wrapped in a
			// single-value BusductSizeInfo.
			sizes = pf.GetPropertyValue("シュナイダーサイズリスト(バスダクト)");

			List<string> sizeList = new List<string>();
			if (String.IsNullOrEmpty(sizes) == false)
			{
				char[] delimiterChars = { ',' };
				sizeList.AddRange(sizes.Split(delimiterChars));
				foreach (string size in sizeList)
				{
					sizeInfoList.Add(new BusductSizeInfo(StringConvert.ToDouble(size)));
				}
				return sizeInfoList;
			}

			sizes = pf.GetPropertyValue("その他サイズリスト(バスダクト)");
			if (String.IsNullOrEmpty(sizes) == false)
			{
				char[] delimiterChars = { ',' };
				sizeList.AddRange(sizes.Split(delimiterChars));
				foreach (string size in sizeList)
				{
					sizeInfoList.Add(new BusductSizeInfo(StringConvert.ToDouble(size)));
				}
				return sizeInfoList;
			}

			// The fixed-size property holds records separated by "|", each "name,a,b";
			// "A,100,200|B,150,250" gives two entries, and each record needs at least three fields
			// or the indexer throws.
			sizes = pf.GetPropertyValue("固定サイズリスト(バスダクト)");
			if (String.IsNullOrEmpty(sizes) == false)
			{
				List<string> fixSizeList = new List<string>();
				char[] delimiterChars0 = { '|' };
				fixSizeList.AddRange(sizes.Split(delimiterChars0));
				for (int i = 0; i < fixSizeList.Count; ++i)
				{
					List<string> listItems = new List<string>();
					char[] delimiterChars1 = { ',' };
					listItems.AddRange(fixSizeList[i].Split(delimiterChars1));
					sizeInfoList.Add(new BusductSizeInfo(listItems[0], StringConvert.ToDouble(listItems[1]), StringConvert.ToDouble(listItems[2])));
				}
				return sizeInfoList;
			}
			return sizeInfoList;
		}

		/// <summary>
		/// サイズリスト(バスダクト)があるかどうかを調べ返す。
		/// </summary>
		/// <returns>ある場合はtrueを返す</returns>
		public bool HasBusductSizeList()
		{
			var pf = this.GetPartsFolder(false);
			if (pf == null)
			{
				return false;
			}
			// Reports true if any one of the three busduct size-list properties exists, even with
			// an empty value.
			return (pf.ContainsProperty("シュナイダーサイズリスト(バスダクト)") || pf.ContainsProperty("その他サイズリスト(バスダクト)") || pf.ContainsProperty("固定サイズリスト(バスダクト)"));
		}

		/// <summary>
		/// キーになる内径一覧を返す
		/// </summary>
		/// <returns>keyになる内径値一覧</returns>
		public Dictionary<string, double> GetAllInnerSize()
		{
			// Maps each item ID to its "内径" property; when the property is missing the item ID
			// itself is the default, so item "50" maps to 50.
			Dictionary<string, double> sizes = new Dictionary<string, double>();
			PartsID matchedSize = null;

			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				for (int i = 0; matchedSize == null && i < 2; ++i)
				{
					double matchDiameter;
					foreach (string itemID in pf.ItemIDs)
					{
						PartsItem pi = pf.GetPartsItem(itemID);
						if (pi != null)
						{
							//配管のキーが内径サイズ
							matchDiameter = StringConvert.ToDouble(pi.GetPropertyValue("内径", itemID));
							// Assigning through the indexer overwrites rather than throwing, so
							// each item ID appears once regardless of how many passes run.
							sizes[itemID] = matchDiameter;
						}
					}
				}
			}
			return sizes;
		}


		/// <summary>
		/// 保温厚さを取得する。
		/// </summary>
		/// <param name="partsItem">パーツ図のパーツアイテム</param>
		/// <returns>保温厚さを返す。</returns>
		public double GetNewhopeInsulationThickness(PartsItem partsItem)
		{
			// Thickness is half the difference between the insulated outside and the bare outside;
			// 60.5 and 34 give 13.25.
			if (partsItem == null)
			{
				return 0.0;
			}
			//保温外径				
			double outsideWithInsulation = StringConvert.ToDouble(partsItem.GetPropertyValue("保温外径", "0"));
			// A missing or zero insulated outside, or a missing or zero bare outside, yields 0,
			// which callers treat as no insulation.
			if (outsideWithInsulation == 0.0)
			{
				return 0.0;
			}
			double outside = StringConvert.ToDouble(partsItem.GetPropertyValue("外径", "0"));
			if (outside == 0.0)
			{
				return 0.0;
			}
			return (outsideWithInsulation - outside) * 0.5;
		}

		/// <summary>
		/// 保温厚さを取得する。
		/// </summary>
		/// <param name="size">管のサイズ</param>
		/// <returns>保温厚さを返す。</returns>
		public double GetNewhopeInsulationThickness(Size size)
		{
			// Only non-empty pipe-type sizes are considered; the item is looked up by Value1 as a
			// string, e.g. 25.0 as "25".
			if (size != null && size.IsPipeType() && !size.IsEmpty())
			{
				var pf = this.GetPartsFolder(false);
				if (pf == null)
				{
					return 0.0;
				}
				// パーツ図のパーツアイテムを取得する。
				var value1 = size.Value1;
				return this.GetNewhopeInsulationThickness(pf.GetPartsItem(value1.ToString()));
			}
			return 0.0;
		}

		/// <summary>
		/// 外径を取得する。
		/// </summary>
		/// <param name="inSize">内径</param>
		/// <returns>外径を返す。</returns>
		public Size GetOutSize(Size inSize)
		{
			// The result carries this subset's own category with the dimensions of inSize; it is
			// null when the folder or the item for Value1 is missing.
			Size size = new Size();
			string defSizeCategory = null;
			this.GetSizeCategory(ref defSizeCategory);
			size.Category = defSizeCategory; //自配管サブセット
			size.Set(inSize); //対象の配管サブセット
			PartsFolder pf = this.GetPartsFolder(false);
			if (pf == null)
			{
				return null;
			}
			// Duct sizes such as "1500×1200" do not match a single-value item ID, so they end up
			// in the null branch.
			PartsItem pi = pf.GetPartsItem(size.Value1.ToString());
			if (pi == null) //ダクト、布ダクト対応(ex:1500×1200)
			{
				return null;
			}
			// The item fills the size first, then polygon cardboard and refrigerant overrides
			// adjust the outside; the order matters because each later step overwrites Outside.
			PartsSubSet.GetPipeSize(pi, size);
			//ポリゴン紙ダクト、冷媒配管の外径を更新する。
			this.UpdatePolygonCardboardDuctOutSize(pi, size);
			this.UpdateRefrigerantPipeOutSize(size);
			// 保温仕様がある場合は厚さを求め、外径に足しこむ。
			double dThick = this.GetNewhopeInsulationThickness(pi);
			// With insulation, Outside grows by four times the thickness plus 100; a thickness of
			// 13.25 adds 53 + 100 = 153.
			if (dThick > 0.0)
			{
				size.Outside += (dThick * 4.0) + 100.0;
			}
			return size;
		}

		/// <summary>
		/// キーパーツが中に存在しているか確認する。
		/// </summary>
		/// <param name="sizetable">寸法変換</param>
		/// <param name="keySize">キーの管サイズ</param>
		/// <returns>存在していた場合true,存在していない場合false。</returns>
		public bool IsExistPipeSize(SizeTable sizetable, Size keySize)
		{
			// Non-pipe key sizes are reported as existing without any lookup.
			System.String sizeCategory = null;
			if (keySize.IsPipeType() == false)
			{
				return true;
			}
			var pf = this.GetPartsFolder(false);
			Size size = new Size();
			sizeCategory = null;
			// The subset's own category must also be a pipe category, otherwise the answer is
			// false.
			this.GetSizeCategory(ref sizeCategory);
			size.Category = sizeCategory;
			if (size.IsPipeType() == false)
			{
				return false;
			}
			// The key's Value1 is converted from its own category into this subset's category
			// before the item lookup, so the same nominal size can map to a different item ID.
			double keySize1 = Size.ExchangeSizeCategory(sizetable, keySize.Value1, keySize.Category, sizeCategory);
			if (pf == null)
			{
				return false;
			}
			return pf.GetPartsItem(keySize1.ToString()) != null;
		}

		/// <summary>
		/// 接合方法が変更された場合に呼ばれる。
		/// 接合方法から初期値を再算出する。
		/// </summary>
		public void SetDefaultJoiningMethod()
		{
			// The current list is cleared before rebuilding; if the folder cannot be resolved
			// GetAllJointingMethod returns null and the list stays empty.
			this.JoiningMethods.Clear();
			var allJoint = this.GetAllJointingMethod();
			if (allJoint != null)
			{
				for (int i = 0; i < allJoint.Count; ++i)
				{
					// Methods lacking either a construction or a method value are dropped.
					if (String.IsNullOrEmpty(allJoint[i].Construction) == false &&
						   String.IsNullOrEmpty(allJoint[i].Method) == false)
					{
						this.JoiningMethods.Add(allJoint[i]);
					}
				}
			}
		}

		/// <summary>
		/// 継手がANDの場合、はじかれないため
		/// </summary>
		/// <param name="joiningMethods">接合方法のリスト</param>
		/// <returns>共通部分をまとめた接合方法</returns>
		public static PartsSubSetPipeJoiningMethod GetJoiningMethod(List<PartsSubSetPipeJoiningMethod> joiningMethods)
		{
			// Empty input returns null; otherwise the result starts as a copy of the first method.
			PartsSubSetPipeJoiningMethod subsetPipeJoiningMethod = null;
			foreach (PartsSubSetPipeJoiningMethod thisMethod in joiningMethods)
			{
				if (subsetPipeJoiningMethod == null)
				{
					subsetPipeJoiningMethod = new PartsSubSetPipeJoiningMethod();
					subsetPipeJoiningMethod.Copy(thisMethod);
				}
				else
				{
					// Each of the three pipe fields is blanked once any later method differs; for
					// PipeMaterial "A","A" it stays "A", for "A","B" it becomes "".
					if (subsetPipeJoiningMethod.PipeConstruction != thisMethod.PipeConstruction)
					{
						subsetPipeJoiningMethod.PipeConstruction = "";
					}
					if (subsetPipeJoiningMethod.PipeGender != thisMethod.PipeGender)
					{
						subsetPipeJoiningMethod.PipeGender = "";
					}
					if (subsetPipeJoiningMethod.PipeMaterial != thisMethod.PipeMaterial)
					{
						subsetPipeJoiningMethod.PipeMaterial = "";
					}
				}
			}
			return subsetPipeJoiningMethod;
		}

		/// <summary>
		/// 接合方法の共通部分を返す。
		/// </summary>
		/// <returns>接合方法</returns>
		public PartsSubSetPipeJoiningMethod GetJoiningMethod()
		{
			var joiningMethod = PartsSubSetPipe.GetJoiningMethod(this.JoiningMethods);
			return joiningMethod;
		}

		/// <summary>
		/// 丸鋼管用継ぎ手 クリックされた時これが呼ばれる
		/// </summary>
		/// <param name="ConstructionName">丸鋼管用継ぎ手クリックされた時文字列</param>
		/// <returns>リストの継ぎ手</returns>
		public PartsSubSetPipeJoiningMethod GetJoiningMethod(string ConstructionName)
		{
			// Returns the first method whose Construction equals the given name exactly, or null.
			foreach (PartsSubSetPipeJoiningMethod method in this.JoiningMethods)
			{
				if (method.Construction == ConstructionName)
				{
					return method;
				}
			}
			return null;
		}

		/// <summary>
		/// itemを条件に一致している継ぎ手を返す
		/// </summary>
		/// <param name="item">継ぎ手</param>
		/// <param name="routeSize">サイズ</param>
		/// <returns>継ぎ手</returns>
		public PartsSubSetPipeJoiningMethod GetJoiningMethod(ChainedItem item, Size routeSize)
		{
			if (item == null)
			{
				return null;
			}
			foreach (PartsSubSetPipeJoiningMethod method in this.JoiningMethods)
			{
				// Methods whose Construction contains "形キャンバス)" are passed over; the first
				// remaining method whose CanConnect accepts the item and size wins, so list order
				// sets priority.
				if (!method.Construction.Contains(@"形キャンバス)")) //形キャンバスはタッチ対象外
				{
					if (method.CanConnect(item, routeSize))
					{
						return method;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// itemを条件に一致している継ぎ手を返す(媒介部材を含む)
		/// </summary>
		/// <param name="item">継ぎ手</param>
		/// <param name="routeSize">サイズ</param>
		/// <returns>継ぎ手</returns>
		public PartsSubSetPipeJoiningMethod GetJoiningMethodWithParts(ChainedItem item, Size routeSize)
		{
			// Unlike the previous overload no method is excluded by name, and the subset's own
			// list is searched first.
			if (item == null)
			{
				return null;
			}
			foreach (PartsSubSetPipeJoiningMethod method in this.JoiningMethods)
			{
				if (method.CanConnect(item, routeSize))
				{
					return method;
				}
			}
			// If none of the selected methods fits, every method defined on the folder is tried,
			// so a match may come from outside the selection.
			List<PartsSubSetPipeJoiningMethod> allMethods = this.GetAllJointingMethod();
			if (allMethods != null && allMethods.Count > 0)
			{
				foreach (PartsSubSetPipeJoiningMethod method in allMethods)
				{
					if (method.CanConnect(item, routeSize))
					{
						return method;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 接合方法の全てを取得する。
		/// </summary>
		public List<PartsSubSetPipeJoiningMethod> GetAllJointingMethod()
		{
			// Returns null when the folder cannot be resolved, not an empty list.
			List<PartsSubSetPipeJoiningMethod> jointingMethods;
			jointingMethods = PartsSubSetPipe.GetAllJointingMethod(this.GetPartsFolder(false));
			return jointingMethods;
		}

		/// <summary>
		/// 接合方法の全てを取得する。
		/// </summary>
		///<param name="partsFolder">パーツフォルダ</param>
		public static List<PartsSubSetPipeJoiningMethod> GetAllJointingMethod(PartsFolder partsFolder)
		{
			// The list is allocated before the null check, but a null folder still returns null.
			List<PartsSubSetPipeJoiningMethod> jointingMethods = new List<PartsSubSetPipeJoiningMethod>();
			if (partsFolder == null)
			{
				return null;
			}

			// Keys end in "{n}" with a 1-based number; "接合方法{2}" sets Method on the second entry,
			// and the list is grown as needed so properties can arrive in any order.
			foreach (string key in partsFolder.GetPropertyKeys())
			{
				if (key.StartsWith("接合方法{") == true)
				{
					// ReviceJointingMethod returns n and guarantees the list has at least n
					// entries, so index n - 1 is valid for n of 1 or more.
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Method = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合工法タイプ(媒介含む){"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Construction = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合凹凸タイプ(媒介含む){"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Gender = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合材料タイプ(媒介含む){"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Material = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合角度タイプ(媒介含む){"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Angle = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合工法タイプ{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].PipeConstruction = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合凹凸タイプ{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].PipeGender = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("接合材料タイプ{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].PipeMaterial = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("管端の加工方法{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].ProcessingMethod = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("媒介部材1{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Joints[0] = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("媒介部材2{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Joints[1] = partsFolder.GetPropertyValue(key);
				}
				else if (key.StartsWith("媒介部材3{"))
				{
					int no = PartsSubSetPipe.ReviceJointingMethod(key, jointingMethods);
					jointingMethods[no - 1].Joints[2] = partsFolder.GetPropertyValue(key);
				}
			}

			return (jointingMethods);
		}

		/// <summary>
		/// サイズから型番を取得する。
		/// </summary>
		/// <param name="sizetable">寸法変換</param>
		/// <param name="partsSheets">パーツ図DBからパーツシートを取得するクラス</param>
		/// <param name="partsID">パスつき型番特定クラス</param>
		/// <param name="size">管サイズ</param>
		/// <returns>型番特定クラスを返す。</returns>
		public static PartsID Find(SizeTable sizetable, PartsSheets partsSheets, PartsID partsID, Size size)
		{
			// Static form: the folder comes from partsID.FolderFullID and the returned PartsID is
			// a copy of partsID with ItemID replaced.
			if (partsID == null)
			{
				return null;
			}
			switch (size.Type)
			{
				// Pipe sizes are matched after optional conversion into the folder's "接続口種類"
				// category.
				case SizeType.Pipe:
					List<double> l = PartsSubSetPipe.GetSizeAllPipe(partsSheets, partsID.FolderFullID);
					PartsFolder pf = PartsSubSetPipe.GetPartsFolder(partsSheets, partsID.FolderFullID);
					Size target;
					if (pf != null && !String.IsNullOrEmpty(pf.GetPropertyValue("接続口種類")))
					{
						target = size.ExchangeSizeCategory(sizetable, pf.GetPropertyValue("接続口種類"));
					}
					else
					{
						target = size;
					}

					//配管サブセットのサイズリスト走査
					foreach (double s in l)
					{
						// The list is ascending, so this picks the smallest size not below the
						// target; with 15, 20, 25 and a target of 18 the item ID becomes "20".
						if (s >= target.Value1)
						{
							PartsID sizePid = new PartsID(partsID);
							sizePid.ItemID = s.ToString();
							return sizePid;
						}
					}

					// If every size is smaller than the target the switch falls through to null.
					break;
				// Rectangular and circular ducts are matched on the larger of the two dimensions
				// after Calc.RoundUp to zero digits.
				case SizeType.RectDuct:
				case SizeType.CircleDuct:
					//配管サブセットのサイズ取得
					double temp = System.Math.Max(size.Value1, size.Value2);

					//配管サブセットのサイズ再取得
					temp = Calc.RoundUp(temp, 0);

					//配管サブセットのサイズリスト走査
					var dl = PartsSubSetPipe.GetSizeAll(partsSheets, partsID.FolderFullID);
					// Each ID is a range "a～b", an open range "a～" (upper bound double.MaxValue)
					// or a single value used as both bounds.
					foreach (string d in dl)
					{
						double size1;
						double size2;
						int pos = d.IndexOf("～");
						if (pos >= 0)
						{
							size1 = StringConvert.ToDouble(d.Substring(0, pos));
							if (d.EndsWith("～"))
							{
								size2 = double.MaxValue;
							}
							else
							{
								size2 = StringConvert.ToDouble(d.Substring(pos + 1));
							}
						}
						else
						{
							size1 = StringConvert.ToDouble(d);
							size2 = StringConvert.ToDouble(d);
						}
						// A zero bound is not checked; with "0～300","300～600","600～" and a value
						// of 450, the first fails on 300 < 450 and "300～600" is returned.
						if (size1 != 0)
						{
							if (size1 > temp)
							{
								continue;
							}
						}
						if (size2 != 0)
						{
							if (size2 < temp)
							{
								continue;
							}
						}

						//作成したIDをセット
						PartsID sizePid = new PartsID(partsID);
						sizePid.ItemID = d;

						//ＩＤを返して処理終了
						return sizePid;
					}
					// No range containing the value leads to null.
					break;
				case SizeType.RefrigerantPipe:

					List<double[]> l2 = PartsSubSetPipe.GetSizeAllRefrigerantPipe(partsSheets, partsID.FolderFullID);
					double dMin = double.MaxValue;
					string selectItemID = "";
					foreach (double[] i in l2)
					{
						// The pair with the smallest sum of absolute gas and liquid differences
						// wins; ties keep the earlier pair.
						double liquidDiff = System.Math.Abs(i[1] - size.LiquidInside);
						double gasDiff = System.Math.Abs(i[0] - size.GasInside);
						double d = gasDiff + liquidDiff;
						if (d < dMin)
						{
							dMin = d;
							// The ID is rebuilt with two decimals, so [6.4, 12.7] becomes
							// "6.40×12.70".
							selectItemID = String.Format("{0:0.00}×{1:0.00}", i[0], i[1]);
						}
						// Scanning stops early once an exact match is reached.
						if (Calc.IsNearZero(dMin))
						{
							break;
						}
					}
					// An empty list still returns a PartsID, with ItemID "".
					PartsID sizePid2 = new PartsID(partsID);
					sizePid2.ItemID = selectItemID;
					return sizePid2;
			}
			return null;
		}

		/// <summary>
		/// サイズから型番を取得する。
		/// </summary>
		/// <param name="sizetable">寸法変換</param>
		/// <param name="unusedSizeTable">未使用サイズテーブル</param>
		/// <param name="size">管サイズ</param>
		/// <param name="sizeUp">見つかったサイズからサイズを変更をする場合は移動量</param>
		/// <returns>型番特定クラスを返す。</returns>
		public PartsID Find(SizeTable sizetable, UnusedSizeTable unusedSizeTable, Size size, int sizeUp)
		{
			// Instance form: the ID is built from the cached SheetID and FolderID through
			// GetPartsFullPath.
			if (size == null)
			{
				return null;
			}

			switch (size.Type)
			{
				case SizeType.RectDuct:
				case SizeType.CircleDuct:
					// Fixed-size busducts use the "k,v" pairs from GetSizeAllFixBusduct in folder
					// order.
					if (this.IsElFixSizeBusduct())
					{
						List<KeyValuePair<double, double>> sizes = this.GetSizeAllFixBusduct();
						if (sizes.Count > 0)
						{
							double diameter;
							// If one dimension equals the first pair's key, the other dimension is
							// matched; otherwise the larger dimension is used.
							if (sizes[0].Key == size.Value1)
							{
								diameter = size.Value2;
							}
							else if (sizes[0].Key == size.Value2)
							{
								diameter = size.Value1;
							}
							else
							{
								if (size.Value1 <= size.Value2)
								{
									diameter = size.Value2;
								}
								else
								{
									diameter = size.Value1;
								}
							}
							// With pairs (100,200),(100,300) and sizes 100 × 250, diameter is 250
							// and "100,300" is returned; values are formatted with no decimals.
							for (int i = 0; i < sizes.Count; ++i)
							{
								if (sizes[i].Value >= diameter)
								{
									KeyValuePair<double, double> sizeItem = sizes[i];
									KeyValuePair<double, double> size0 = sizes[i];
									string changeKye = String.Format("{0:0},{1:0}", size0.Key, sizeItem.Value);
									return this.GetPartsFullPath(changeKye);
								}
							}
							//最大値
							KeyValuePair<double, double> sizeValue = sizes[sizes.Count - 1];
							// If no pair's second value reaches the diameter, the last pair is
							// used.
							KeyValuePair<double, double> size1 = sizes[sizes.Count - 1];
							string changeKye1 = String.Format("{0:0},{1:0}", size1.Key, sizeValue.Value);
							return this.GetPartsFullPath(changeKye1);
						}
						// Reached only with an empty pair list, which leaves the switch and
						// returns null.
						break;
					}
					//配管サブセットのサイズ取得
					double temp = System.Math.Max(size.Value1, size.Value2);

					//配管サブセットのサイズ再取得
					temp = Calc.RoundUp(temp, 0);

					//配管サブセットのサイズリスト走査
					var dl = this.GetSizeAll();
					//0の扱い、特に下限の0を無視する処理を追加
					for (var i = 0; i < dl.Count; ++i)
					{
						// Folder order decides the first and last entry here, not a sort.
						var d = dl[i];
						double size1;
						double size2;
						int pos = d.IndexOf("～");
						if (pos >= 0)
						{
							size1 = StringConvert.ToDouble(d.Substring(0, pos));
							// The first range's lower bound is forced to 0 so values below it
							// still match the first entry.
							if (i == 0)
							{
								size1 = 0f;
							}
							if (d.EndsWith("～"))
							{
								size2 = double.MaxValue;
							}
							else
							{
								size2 = StringConvert.ToDouble(d.Substring(pos + 1));
								// The last range's upper bound is forced to double.MaxValue; with
								// "100～300","300～600", a value of 800 matches "300～600" and 50
								// matches "100～300".
								if (i == dl.Count - 1)
								{
									size2 = double.MaxValue;
								}
							}
						}
						else
						{
							size1 = StringConvert.ToDouble(d);
							size2 = StringConvert.ToDouble(d);
						}
						// A zero bound, whether parsed or forced, is not checked; a plain value
						// such as "400" matches only 400.
						if ((size1 == 0 || size1 <= temp) && (size2 == 0 || size2 >= temp))
						{
							return this.GetPartsFullPath(d);
						}
					}
					break;
				case SizeType.RefrigerantPipe:
					List<double[]> l2 = this.GetSizeAllRefrigerantPipe();
					double dMin = double.MaxValue;
					string selectItemID = "";
					foreach (double[] i in l2)
					{
						double liquidDiff = System.Math.Abs(i[1] - size.LiquidInside);
						double gasDiff = System.Math.Abs(i[0] - size.GasInside);
						double d = gasDiff + liquidDiff;
						if (d < dMin)
						{
							dMin = d;
							selectItemID = String.Format("{0:0.00}×{1:0.00}", i[0], i[1]);
						}
						if (Calc.IsNearZero(dMin))
						{
							break;
						}
					}
					// The same nearest-pair search as the static Find, returning "" as the item ID
					// when the list is empty.
					return this.GetPartsFullPath(selectItemID);
				// Three-pipe refrigerant subsets always return the fixed item ID "0×0×0".
				case SizeType.RefrigerantPipe3:
					return this.GetPartsFullPath("0×0×0");
				case SizeType.Pipe:
					string sizeType = this.GetSizeType();
					// Pipe sizes are skipped for refrigerant categories and return null.
					if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(sizeType) == false && ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(sizeType) == false)
					{
						// With a null table this is the full sorted list.
						var l = GetSizeAllPipeWithoutUnuseSize(unusedSizeTable);
						if (l != null && l.Count != 0)
						{
							//サイズ種類を変換
							Size target = size.ExchangeSizeCategory(sizetable, sizeType);

							//リスト走査
							for (int i = 0; i < l.Count; ++i)
							{
								// The first size not below the converted target is chosen, then
								// shifted by sizeUp.
								double d = l[i];
								if (d >= target.Value1)
								{
									// sizeUp moves along the list and is clamped to its ends; with
									// 15, 20, 25, 32 and target 18, sizeUp +1 gives 25, +5 gives
									// 32 and -3 gives 15.
									if (sizeUp != 0)
									{
										i += sizeUp;
										if (i < 0)
										{
											i = 0;
										}
										else if (i >= l.Count)
										{
											i = l.Count - 1;
										}
										d = l[i];
									}

									//ＩＤを返して処理終了
									return this.GetPartsFullPath(d.ToString());
								}
							}
							//最大値
							double dmax = l[l.Count - 1];
							// When every size is below the target the largest is returned, and
							// sizeUp is not applied.
							return this.GetPartsFullPath(dmax.ToString());
						}
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// サイズから型番を取得する。
		/// </summary>
		/// <param name="sizetable">寸法変換</param>
		/// <param name="size">管サイズ</param>
		/// <returns>型番特定クラスを返す。</returns>
		public PartsID Find(SizeTable sizetable, Size size)
		{
			// No unused-size filtering and no size step.
			return this.Find(sizetable, null, size, 0);
		}

		/// <summary>
		/// ShowSelectDrawPipeFormで内径によるパーツの検索に使用します。
		/// </summary>
		/// <param name="innerSize">内径</param>
		/// <returns>内径が最も近いパーツ</returns>
		public PartsID FindByInnerSize(double innerSize)
		{
			// Unused sizes come from the application settings each call.
			UnusedSizeTable unused = new UnusedSizeTable();
			unused.Load(ValleLia.Application.Settings);
			double minInnerSize = -1;
			PartsID matchedPathID = null;
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				// The first pass skips sizes the unused table rejects; a second pass without that
				// filter runs only when the first found nothing.
				for (int i = 0; matchedPathID == null && i < 2; ++i)
				{
					double matchedInnerSize;
					foreach (string itemID in pf.ItemIDs)
					{
						PartsItem pi = pf.GetPartsItem(itemID);
						if (pi != null)
						{
							// The "サイズ" property defaults to the item ID, so item "25" without the
							// property is checked as 25.
							double size = StringConvert.ToDouble(pi.GetPropertyValue("サイズ", itemID));
							string sizeCategory = pf.GetPropertyValue("サイズ種類", "");
							if (i == 0 && !unused.CanUse(sizeCategory, size))
							{
								continue;
							}
							matchedInnerSize = StringConvert.ToDouble(pi.GetPropertyValue("内径", itemID));
							// Only inner sizes strictly greater than the request count; with 16.1,
							// 21.6, 27.6 and a request of 20 the item with 21.6 wins, and an exact
							// 20 would not match.
							if (matchedInnerSize > innerSize)
							{
								if (minInnerSize < 0)
								{
									minInnerSize = matchedInnerSize - innerSize;
									matchedPathID = pi.PartsID;
								}
								else
								{
									double dif = matchedInnerSize - innerSize;
									if (minInnerSize > dif)
									{
										minInnerSize = dif;
										matchedPathID = pi.PartsID;
									}
								}
							}
						}
					}
				}
			}
			return matchedPathID;
		}

		/// <summary>
		/// 配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>配管であればtrue、配管でなければfalse。</returns>
		public bool IsPipe()
		{
			// A subset counts as pipe only when its cached category is non-empty and is neither
			// electrical nor duct.
			var sizeType = this.GetSizeType(); //配管継ぎ手などに対応するため、種類を優先
			if (String.IsNullOrEmpty(sizeType))
			{
				return false;
			}
			return (false == Size.IsElCategory(sizeType)) && (false == Size.IsDuctCategory(sizeType));
		}

		/// <summary>
		/// 電気部材であるかどうかを調べ返す。
		/// </summary>
		/// <returns>電気部材であればtrue、電気部材でなければfalse。</returns>
		public bool IsElectric()
		{
			// The sheet ID is checked first, so wire and machine sheets count as electrical
			// whatever the category.
			if (PartsID.IsElWire(this.SheetID) || PartsID.IsElMachine(this.SheetID))
			{
				return true;
			}
			return Size.IsElCategory(this.GetSizeType());
		}

		/// <summary>
		/// 配電盤であるかどうかを調べ返す。
		/// </summary>
		/// <returns>配電盤であればtrue、配電盤でなければfalse。</returns>
		public bool IsElRect()
		{
			return Size.IsElRectCategory(this.GetSizeType());
		}

		/// <summary>
		/// ラックであるかどうかを調べ返す。
		/// </summary>
		/// <returns>ラックであればtrue、ラックでなければfalse。</returns>
		public bool IsElRack()
		{
			return Size.IsElRackCategory(this.GetSizeType());
		}

		/// <summary>
		/// 電気ダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>電気ダクトであればtrue、電気ダクトでなければfalse。</returns>
		public bool IsElDuct()
		{
			return Size.IsElDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// レースウェイであるかどうかを調べ返す。
		/// </summary>
		/// <returns>レースウェイであればtrue、レースウェイでなければfalse。</returns>
		public bool IsElLaceway()
		{
			return Size.IsElLacewayCategory(this.GetSizeType());
		}

		/// <summary>
		/// バスダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>バスダクトであればtrue、バスダクトでなければfalse。</returns>
		public bool IsElBusduct()
		{
			return Size.IsElBusductCategory(this.GetSizeType());
		}

		/// <summary>
		/// バスダクト(固定サイズ)であるかどうかを調べ返す。
		/// </summary>
		/// <returns>バスダクト(固定サイズ)であればtrue、バスダクト(固定サイズ)でなければfalse。</returns>
		public bool IsElFixSizeBusduct()
		{
			// Requires a busduct category and then the presence of the fixed-size list property.
			if (!Size.IsElBusductCategory(this.GetSizeType()))
			{
				return false;
			}
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				return pf.ContainsProperty("固定サイズリスト(バスダクト)");
			}
			return false;
		}

		/// <summary>
		/// 屋外型バスダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>屋外型バスダクトであればtrue、屋外型バスダクトでなければfalse。</returns>
		public bool IsElOutdoorBusduct()
		{
			if (!this.IsElFixSizeBusduct())
			{
				return false;
			}
			var ps = this.GetPartsFolder(false);
			// The installation property must equal "屋外" exactly.
			if (ps != null && ps.GetPropertyValue("設置区分(バスダクト)") == "屋外")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// シュナイダーバスダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>シュナイダーバスダクトであればtrue、シュナイダーバスダクトでなければfalse。</returns>
		public bool IsElSchneiderBusduct()
		{
			// Busduct category plus presence of the first of the three size-list properties tried
			// by GetBusductSizeList.
			if (!Size.IsElBusductCategory(this.GetSizeType()))
			{
				return false;
			}
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				return pf.ContainsProperty("シュナイダーサイズリスト(バスダクト)");
			}
			return false;
		}

		/// <summary>
		/// その他メーカーバスダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>その他メーカーバスダクトであればtrue、その他メーカーバスダクトでなければfalse。</returns>
		public bool IsElOtherBusduct()
		{
			if (!Size.IsElBusductCategory(this.GetSizeType()))
			{
				return false;
			}
			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				return pf.ContainsProperty("その他サイズリスト(バスダクト)");
			}
			return false;
		}

		/// <summary>
		/// 電線管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>電線管であればtrue、電線管でなければfalse。</returns>
		public bool IsElPipe()
		{
			return Size.IsElPipeCategory(this.GetSizeType());
		}

		/// <summary>
		/// 細い電線管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>細い電線管であればtrue、細い電線管でなければfalse。</returns>
		public bool IsElPipeThin()
		{
			return Size.IsElPipeThinCategory(this.GetSizeType());
		}

		/// <summary>
		/// 太い電線管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>太い電線管であればtrue、太い電線管でなければfalse。</returns>
		public bool IsElPipeThick()
		{
			return Size.IsElPipeThickCategory(this.GetSizeType());
		}

		/// <summary>
		/// 可とう電線管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>可とう電線管であればtrue、可とう電線管でなければfalse。</returns>
		public bool IsElFlexibleFreeSizePipe()
		{
			return Size.IsElFlexibleFreeSizePipeCategory(this.GetSizeType());
		}

		/// <summary>
		/// 可とう電線管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>可とう電線管であればtrue、可とう電線管でなければfalse。</returns>
		public bool IsElFlexibleFixSizePipe()
		{
			return Size.IsElFlexibleFixSizePipeCategory(this.GetSizeType());
		}

		/// <summary>
		/// ケーブル配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>ケーブル配管であればtrue、ケーブル配管でなければfalse。</returns>
		public bool IsElCablePipe()
		{
			return Size.IsElCablePipeCategory(this.GetSizeType());
		}

		/// <summary>
		/// 電線であるかどうかを調べ返す。
		/// </summary>
		/// <returns>電線であればtrue、電線でなければfalse。</returns>
		public bool IsElWire()
		{
			return PartsID.IsElWire(this.SheetID);
		}

		/// <summary>
		/// 電気機器であるかどうかを調べ返す。
		/// </summary>
		/// <returns>電気機器であればtrue、電気機器でなければfalse。</returns>
		public bool IsElMachine()
		{
			return PartsID.IsElMachine(this.SheetID);
		}

		/// <summary>
		/// 電気金属管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>電気金属管であればtrue、電気金属管でなければfalse。</returns>
		public bool IsElMetalPipe()
		{
			// Requires an electrical pipe category and a "電線管種類" of exactly "金属管".
			if (!Size.IsElPipeCategory(this.GetSizeType()))
			{
				return false;
			}

			var pf = this.GetPartsFolder(false);
			if (pf != null)
			{
				var conduitType = pf.GetPropertyValue("電線管種類");
				//電線管種類を参照し、金属管かどうかを判定する。
				if (String.IsNullOrEmpty(conduitType) == false && conduitType == "金属管")
				{
					return true;
				}

			}
			return false;
		}

		/// <summary>
		/// ダクト系統であるかどうかを調べ返す。
		/// </summary>
		/// <returns>ダクト系統であればtrue、ダクト系統でなければfalse。</returns>
		public bool IsDuct()
		{
			return Size.IsDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// 角型ダクト系統であるかどうかを調べ返す。
		/// </summary>
		/// <returns>角型ダクト系統であればtrue、角型ダクト系統でなければfalse。</returns>
		public bool IsRectDuct()
		{
			return Size.IsRectDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// 角型メタルダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>角型メタルダクトであればtrue、それ以外の場合はfalse</returns>
		public bool IsRectMetalDuct()
		{
			return Size.IsRectMetalDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// スパイラルダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>スパイラルダクトであればtrue、それ以外の場合はfalse</returns>
		public bool IsSpiraDuct()
		{
			var sizeType = this.GetSizeType();
			// Flexible parts are excluded before the category test.
			if (this.IsShapeFlexible())
			{
				return false;
			}
			return Size.IsSpiralDuctCategory(sizeType);
		}

		/// <summary>
		/// 硬質ビニルダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>硬質ビニルダクトであればtrue、それ以外の場合はfalse</returns>
		public bool IsPipeDuct()
		{
			return Size.IsVinylDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// 丸型(スパイラルダクトを含む)ダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>丸型(スパイラルダクトを含む)ダクトであればtrue、丸型(スパイラルダクトを含む)ダクトでなければfalse。</returns>
		public bool IsCircleDuct()
		{
			return Size.IsCircleDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// 角型厚紙ダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>角型厚紙ダクトであればtrue、角型厚紙ダクトでなければfalse。</returns>
		public bool IsRectCardboardDuct()
		{
			return Size.IsRectCardboardDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// ポリゴン厚紙ダクトであるかどうかを調べ返す。
		/// </summary>
		/// <returns>ポリゴン厚紙ダクトであればtrue、ポリゴン厚紙ダクトでなければfalse。</returns>
		public bool IsPolygonCardboardDuct()
		{
			return Size.IsPolygonCardboardDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// 冷媒配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>冷媒配管であればtrue、冷媒配管でなければfalse。</returns>
		public bool IsRefrigerantPipe()
		{
			// True for either the two-pipe or three-pipe refrigerant category.
			var sizeType = this.GetSizeType();
			if (Size.IsRefrigerantPipe2Category(sizeType) || Size.IsRefrigerantPipe3Category(sizeType))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 冷媒2管配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>冷媒2管配管であればtrue、冷媒2管配管でなければfalse。</returns>
		public bool IsRefrigerantPipe2()
		{
			var sizeType = this.GetSizeType();
			return Size.IsRefrigerantPipe2Category(sizeType);
		}

		/// <summary>
		/// 冷媒3管配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>冷媒3管配管であればtrue、冷媒3管配管でなければfalse。</returns>
		public bool IsRefrigerantPipe3()
		{
			var sizeType = this.GetSizeType();
			return Size.IsRefrigerantPipe3Category(sizeType);
		}

		/// <summary>
		/// 銅冷媒配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>銅冷媒配管であればtrue、銅冷媒配管でなければfalse。</returns>
		public bool IsCopperRefrigerantPipe()
		{
			var sizeType = this.GetSizeType();
			return Size.IsCopperRefrigerantPipeCategory(sizeType);
		}

		/// <summary>
		/// ポリブテン配管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>ポリブテン配管であればtrue、ポリブテン配管でなければfalse。</returns>
		public bool IsPolyPipe()
		{
			var sizeType = this.GetSizeType();
			return Size.IsPolyPipeCategory(sizeType);
		}

		/// <summary>
		/// 最小曲げ半径を管理する鋼管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>最小曲げ半径を管理する鋼管であればtrue、最小曲げ半径を管理する鋼管でなければfalse。</returns>
		public bool IsBendMinRadiusPipe()
		{
			var sizeType = this.GetSizeType();
			return Size.IsBendMinRadiusPipeCategory(sizeType);
		}

		/// <summary>
		/// ベンダー管であるかどうかを調べ返す。
		/// </summary>
		/// <returns>ベンダー管であればtrue、ベンダー管でなければfalse。</returns>
		public bool IsBenderPipeCategory()
		{
			var sizeType = this.GetSizeType();
			return Size.IsBenderPipeCategory(sizeType);
		}

		/// <summary>
		/// サイズの種類を文字列を返す。
		/// </summary>
		/// <returns>サイズの種類を文字列を返す。</returns>
		public string GetSizeType()
		{
			// Never returns null; an unset cache gives "", which every Size category check
			// receives as is.
			if (!String.IsNullOrEmpty(this.pipeSizeCategory))
			{
				return this.pipeSizeCategory;
			}
			return "";
		}

		/// <summary>
		/// 屈曲可能品であるかどうかを調べ返す。
		/// </summary>
		/// <returns>屈曲可能品であればtrue、そうでなければfalse。</returns>
		public bool IsShapeFlexible()
		{
			// Judged from the assembly path rather than the folder's properties.
			PartsID path = new PartsID(this.assemblyPath);
			return path.IsNewhope() || path.IsDuctFlexible();
		}

		/// <summary>
		/// 器具接続に必要なニューホープ部品の配管サブセットであるかどうかを調べ返す。
		/// </summary>
		/// <returns>器具接続に必要なニューホープ部品の配管サブセットであればtrue、それ以外の場合はfalse</returns>
		public bool IsNewhope()
		{
			PartsID path = new PartsID(this.assemblyPath);
			return path.IsNewhope();
		}

		/// <summary>
		/// 屈曲可能品のスプリンクラーヘッド系配管サブセットであるかどうかを調べ返す。
		/// </summary>
		/// <returns>屈曲可能品のスプリンクラーヘッド系配管サブセットであればtrue、それ以外の場合はfalse</returns>
		public bool IsSprinklerFlex()
		{
			PartsID path = new PartsID(this.assemblyPath);
			return path.IsSprinklerFlex();
		}

		/// <summary>
		/// ドレンホース基本品配管サブセットであるかどうかを調べ返す。
		/// </summary>
		/// <returns>ドレンホース基本品配管サブセットであればtrue、それ以外の場合はfalse</returns>
		public bool IsDrainHose()
		{
			PartsID path = new PartsID(this.assemblyPath);
			return path.IsDrainHose();
		}

		/// <summary>
		/// カップ型の継手を使用しているか
		/// </summary>
		/// <returns>カップ型の継手を使っている時はtrue それ以外はfalse</returns>
		/// パーサブ(配管パーツ図サブセット) -> パーツフォルダ(パーツ図フォルダ) -> パーツアイテム(パーツ図)
		public bool IsCupTypePipe()
		{
			PartsFolder pf = this.GetPartsFolder(false);
			// When the folder cannot be resolved this reports true.
			if (pf == null) //pfクラスがないならtrue(マクロ配管描きが抜けるため)
			{
				return true;
			}

			//両方の管端図形が存在していれば比較結果を返す
			String propertyA = null;
			String propertyB = null;
			propertyA = pf.GetPropertyValue("管端図形①");
			propertyB = pf.GetPropertyValue("管端図形②");
			// True only when both end shapes are present and differ; a missing shape on either end
			// gives false.
			if (String.IsNullOrEmpty(propertyA) == false && String.IsNullOrEmpty(propertyB) == false)
			{
				return propertyA != propertyB;
			}
			return false;
		}

		/// <summary>
		/// ルート直接接続が有効か
		/// </summary>
		/// <param name="partsFolder">ルート直接接続を設定しているパーツフォルダ</param>
		/// <returns>ルート直接接続が有効なら true 、無効なら false 、引数 partsFolder が無効なら true</returns>
		public static bool IsRouteJoinTypePipe(PartsFolder partsFolder)
		{
			// A null folder counts as enabled; otherwise the property must equal "TRUE" exactly.
			if (partsFolder == null)
			{
				return true;
			}
			return partsFolder.GetPropertyValue("ルート直接接続") == "TRUE";
		}

		/// <summary>
		/// ルート直接接続が有効か
		/// </summary>
		/// <returns>ルート直接接続が有効なら true 、無効なら false 、および、パーツフォルダ取得に失敗したら true </returns>
		public bool IsRouteJoinTypePipe()
		{
			return PartsSubSetPipe.IsRouteJoinTypePipe(this.GetPartsFolder(false));
		}

		/// <summary>
		/// 配管がフランジ継手かどうか判定する。
		/// </summary>
		/// <returns>配管がフランジ継手ならtrue、それ以外は false</returns>
		public bool IsFlangedPipe()
		{
			// The merged method blanks PipeConstruction when the selected methods disagree, so
			// mixed constructions are judged on "".
			PartsSubSetPipeJoiningMethod joiningMethod = PartsSubSetPipe.GetJoiningMethod(this.JoiningMethods);
			if (joiningMethod == null)
			{
				return false;
			}
			// An empty method list or a non-pipe category gives false.
			if (this.IsPipe() == false)
			{ // 管類以外はfalse
				return false;
			}
			return ChainedItem.IsPackingConnectType(joiningMethod.PipeConstruction);
		}
		/// <summary>
		/// パスが既知の情報でPartsIDクラスを作成して返す
		/// </summary>
		/// <param name="partsName">実態取得用パーツ図</param>
		/// <returns>パーツ図を含むPartsIDクラス</returns>
		public PartsID GetPartsFullPath(string partsName)
		{
			// Combines the cached IDs with the given item ID; nothing is checked against the
			// folder.
			PartsID path = new PartsID();
			path.SheetID = this.SheetID;
			path.FolderID = this.FolderID;
			path.ItemID = partsName;
			return path;
		}
		#endregion

		#region CustomFunction
		/// <summary>
		/// 部材のアクセスキー変換
		/// </summary>
		public void ConvertParts(SpotPartsTreeLanguage language)
		{
			// Anything after the last '.' is cut when a dot exists past position 0, e.g.
			// "GUID\S1\F1.x" becomes "GUID\S1\F1".
			string originalAssemblyPath = this.assemblyPath;
			// パスを拡張子までで統一する
			if (!String.IsNullOrEmpty(originalAssemblyPath) && originalAssemblyPath.LastIndexOf('.') > 0)
			{
				originalAssemblyPath = originalAssemblyPath.Substring(0, originalAssemblyPath.LastIndexOf('.'));
			}
			// The path is replaced by the language-specific folder path for the given language.
			PartsID partsId = new PartsID(originalAssemblyPath);
			this.assemblyPath = partsId.GetPartsIDByLanguage(language).FolderFullID;
			// 丸投げしないために初期化
			this.sheetID = null;
			// Both caches are cleared before the getters run so that the IDs are derived from the
			// new path instead of the previous one.
			this.folderID = null;
			this.sheetID = this.SheetID; //取得時にパスから取得するのでアセンブリが変更されてい状態で取得し直すことが必要
			this.folderID = this.FolderID; //取得時にパスから取得するのでアセンブリが変更されてい状態で取得し直すことが必要
			// The name is taken from the newly resolved folder's "名称"; if the folder is not found
			// the old name stays.
			PartsFolder pf = this.GetPartsFolder();
			if (pf != null)
			{
				name = pf.GetPropertyValue("名称");
			}

			// Joining methods convert their own paths with the same language.
			var joiningMethods = this.joiningMethods;
			if (joiningMethods != null)
			{
				foreach (var joiningMethod in joiningMethods)
				{
					joiningMethod.ConvertParts(language);
				}
			}
		}

		/// <summary>
		/// 部材のアクセスキー変換
		/// </summary>
		public void ConvertParts(PathConvertInfos infos)
		{
			// Same steps as the language overload, but the path is rewritten through the
			// conversion table.
			string originalAssemblyPath = this.assemblyPath;
			// アイテムIDだとIDに使えない文字などが入っても確実に置換できないので、Pathに置き換える
			// パスを拡張子までで統一する
			if (!String.IsNullOrEmpty(originalAssemblyPath) && originalAssemblyPath.LastIndexOf('.') > 0)
			{
				originalAssemblyPath = originalAssemblyPath.Substring(0, originalAssemblyPath.LastIndexOf('.'));
			}
			// The result of infos.Convert replaces the path before the ID caches are refreshed.
			this.assemblyPath = infos.Convert(originalAssemblyPath);
			// 丸投げしないために初期化
			this.sheetID = null;
			this.folderID = null;
			this.sheetID = this.SheetID; //取得時にパスから取得するのでアセンブリが変更されてい状態で取得し直すことが必要
			this.folderID = this.FolderID; //取得時にパスから取得するのでアセンブリが変更されてい状態で取得し直すことが必要
			PartsFolder pf = this.GetPartsFolder();
			if (pf != null)
			{
				name = pf.GetPropertyValue("名称");
			}

			// Each joining method is converted with the same table.
			var joiningMethods = this.joiningMethods;
			if (joiningMethods != null)
			{
				foreach (var joiningMethod in joiningMethods)
				{
					joiningMethod.ConvertParts(infos);
				}
			}
		}
		#endregion

		/// <summary>
		/// 指定オブジェクトと比較し、等しいかどうかをかえす。
		/// </summary>
		/// <param name="obj">比較するオブジェクト</param>
		/// <returns>指定オブジェクトと等しい場合は真。そうでない場合は偽。</returns>
		public override bool Equals(object obj)
		{
			// Compares name, assembly path, custom data and joining methods; condition, cached IDs
			// and cached defaults are not part of equality.
			if (obj == null)
			{
				return false;
			}

			if (Object.ReferenceEquals(this, obj))
			{
				return true;
			}

			PartsSubSetPipe other = obj as PartsSubSetPipe;
			if (other == null)
			{
				return false;
			}

			{
				string v1 = this.name;
				string v2 = other.name;
				if (v1 != v2)
				{
					return false;
				}
			}
			{
				string v1 = this.assemblyPath;
				string v2 = other.assemblyPath;
				if (v1 != v2)
				{
					return false;
				}
			}
			{
				// SettingsProvider.Equal is used so that two null providers can compare equal.
				SettingsProvider v1 = this.customData;
				SettingsProvider v2 = other.customData;
				if (!SettingsProvider.Equal(v1, v2))
				{
					return false;
				}
			}
			{
				// JoiningMethods is used rather than the field so a never-created list counts as
				// empty.
				int v1 = this.JoiningMethods.Count;
				int v2 = other.JoiningMethods.Count;
				if (v1 != v2)
				{
					return false;
				}
			}
			{
				// Order does not matter: each method here only needs some equal method in the
				// other list.
				for (int v1 = 0; v1 < this.JoiningMethods.Count; ++v1)
				{
					bool find_one = false;
					for (int v2 = 0; v2 < other.JoiningMethods.Count; ++v2)
					{
						if (this.JoiningMethods[v1].Equals(other.JoiningMethods[v2]))
						{
							find_one = true;
							break;
						}
					}
					if (!find_one)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 溶接を優先する
		/// </summary>
		public void GivePriorityWeld()
		{
			if (this.JoiningMethods != null)
			{
				// Flange-construction methods whose pipe construction is weld are pulled out and
				// then inserted at the front in their original relative order; [N, W1, X, W2]
				// becomes [W1, W2, N, X].
				List<PartsSubSetPipeJoiningMethod> pipeJoiningMethods = new List<PartsSubSetPipeJoiningMethod>();
				for (int i = 0; i < this.JoiningMethods.Count; ++i)
				{
					if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction) &&
					   ChainedItem.IsWeldConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						pipeJoiningMethods.Add(this.JoiningMethods[i]);
						// Stepping i back after RemoveAt keeps the element that shifted into
						// position i from being skipped.
						this.JoiningMethods.RemoveAt(i);
						--i;
					}
				}
				// Both branches place the collected methods at the front of the list.
				if (this.JoiningMethods.Count > 0)
				{
					this.JoiningMethods.InsertRange(0, pipeJoiningMethods);
				}
				else
				{
					this.JoiningMethods.AddRange(pipeJoiningMethods);
				}
			}
		}

		/// <summary>
		/// ねじ込みを優先する
		/// </summary>
		public void GivePriorityNeji()
		{
			// Same reordering as GivePriorityWeld, selecting threaded pipe constructions instead.
			if (this.JoiningMethods != null)
			{
				List<PartsSubSetPipeJoiningMethod> pipeJoiningMethods = new List<PartsSubSetPipeJoiningMethod>();
				for (int i = 0; i < this.JoiningMethods.Count; ++i)
				{
					if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction) &&
					   ChainedItem.IsNejiConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						pipeJoiningMethods.Add(this.JoiningMethods[i]);
						this.JoiningMethods.RemoveAt(i);
						--i;
					}
				}
				if (this.JoiningMethods.Count > 0)
				{
					this.JoiningMethods.InsertRange(0, pipeJoiningMethods);
				}
				else
				{
					this.JoiningMethods.AddRange(pipeJoiningMethods);
				}
			}
		}

		/// <summary>
		/// 配管仕様をサイズで優先する
		/// </summary>
		public void GivePriorityBySize(double weldSize)
		{
			if (this.JoiningMethods != null)
			{
				// The threaded limit is the largest listed size strictly below weldSize; sizes 15,
				// 20, 25, 32, 40 with weldSize 40 give 32, and no smaller size leaves 0.
				List<double> sizes = this.GetSizeAllPipe();
				double neji = 0;
				for (int i = 0; i < sizes.Count; ++i)
				{
					if (sizes[i] < weldSize)
					{
						neji = sizes[i];
					}
					else
					{
						break;
					}
				}
				// Only flange-construction methods receive limits; the list order is not changed.
				for (int i = 0; i < this.JoiningMethods.Count; ++i)
				{
					if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction))
					{
						if (ChainedItem.IsWeldConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
						{
							// Weld methods apply from weldSize upward.
							this.JoiningMethods[i].LimitType = PartsSubSetPipeJoiningMethod.LimitTypes.UpperEqual;
							this.JoiningMethods[i].LimitSize = weldSize;
						}
						else if (ChainedItem.IsNejiConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
						{
							// Threaded methods apply up to the largest size below the weld limit,
							// so the two ranges do not overlap on listed sizes.
							this.JoiningMethods[i].LimitType = PartsSubSetPipeJoiningMethod.LimitTypes.LowerEqual;
							this.JoiningMethods[i].LimitSize = neji;
						}
					}
				}
			}
		}

		/// <summary>
		/// 溶接優先かを調べる
		/// </summary>
		public bool IsPriorityWeld()
		{
			// The first flange method that is either weld or threaded decides the answer, so list
			// order from GivePriorityWeld or GivePriorityNeji determines it.
			for (int i = 0; i < this.JoiningMethods.Count; ++i)
			{
				if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction))
				{
					if (ChainedItem.IsWeldConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						return true;
					}
					if (ChainedItem.IsNejiConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// ねじ込み優先かを調べる
		/// </summary>
		public bool IsPriorityNeji()
		{
			// Mirror of IsPriorityWeld: the first flange method that is weld or threaded decides.
			for (int i = 0; i < this.JoiningMethods.Count; ++i)
			{
				if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction))
				{
					if (ChainedItem.IsWeldConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						return false;
					}
					if (ChainedItem.IsNejiConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// サイズによる優先判定
		/// </summary>
		public bool IsPriorityBySize(ref double limitSize)
		{
			// Looks for a flange weld method carrying an upper-equal limit above zero, as set by
			// GivePriorityBySize, and returns its limit through limitSize.
			for (int i = 0; i < this.JoiningMethods.Count; ++i)
			{
				if (ChainedItem.IsFlangeConnectType_JoiningMethod(this.JoiningMethods[i].Construction))
				{
					if (ChainedItem.IsWeldConnectType_JoiningMethod(this.JoiningMethods[i].PipeConstruction) &&
						 this.JoiningMethods[i].LimitType == PartsSubSetPipeJoiningMethod.LimitTypes.UpperEqual &&
						 this.JoiningMethods[i].LimitSize > 0)
					{
						limitSize = this.JoiningMethods[i].LimitSize;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 接合方法内含チェック
		/// </summary>
		public bool ContainsJoiningMethods(string jointPath)
		{
			// Each method is asked through its own Contains; a null or empty list gives false.
			if (this.joiningMethods == null || this.joiningMethods.Count == 0)
			{
				return false;
			}
			foreach (var joint in this.joiningMethods)
			{
				if (joint.Contains(jointPath))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ダクトサブセットかどうかを調べ返す。
		/// </summary>
		/// <returns>ダクトサブセットである場合には、trueを返す。そうでない場合は、falseを返す。</returns>
		public bool IsGetCutLength()
		{
			return Size.IsDuctCategory(this.GetSizeType());
		}

		/// <summary>
		/// ダクトサブセットから定尺を取得する。
		/// </summary>
		/// <param name="getRectMetal">角型メタルダクトである場合取得指示を出すため</param>
		/// <returns>定尺を返す。</returns>
		public double GetCutLength(bool getRectMetal)
		{
			// Non-duct categories give 0; rectangular metal ducts give 0 unless getRectMetal is
			// true.
			if (!Size.IsDuctCategory(GetSizeType()))
			{
				return 0.0;
			}
			if (!getRectMetal && Size.IsRectMetalDuctCategory(GetSizeType()))
			{
				return 0.0;
			}

			// A non-empty custom "定尺長さ" takes precedence over the folder.
			if (customData != null && customData.ContainsKey("定尺長さ"))
			{
				var len = customData["定尺長さ"];
				if (!string.IsNullOrEmpty(len))
				{
					return StringConvert.ToDouble(len);
				}
			}
			PartsFolder pf = GetPartsFolder(false);
			// The folder's first item supplies the value, defaulting to 0; an empty folder gives
			// 0.
			if (pf != null && pf.Count > 0)
			{
				PartsItem pi = pf.GetPartsItem(pf.ItemIDs[0]);
				if (pi != null)
				{
					return StringConvert.ToDouble(pi.GetPropertyValue("定尺長さ", "0"));
				}
			}
			return 0.0;
		}

		/// <summary>
		/// Rectangular metal ducts therefore return 0 from this overload.
		/// </summary>
		public double GetCutLength()
		{
			return this.GetCutLength(false);
		}

		/// <summary>
		/// ダクトサブセットから定尺リストを取得する。
		/// </summary>
		/// <returns>定尺を返す。</returns>
		public DuctThicknessList GetCutLengthList()
		{
			// Only rectangular metal ducts yield entries; other categories get an empty list.
			DuctThicknessList ductCutLengthList = new DuctThicknessList();
			if (!Size.IsRectMetalDuctCategory(GetSizeType()))
			{
				return ductCutLengthList;
			}
			// A custom cut length becomes one entry with DuctSize 0.
			if (customData != null && customData.ContainsKey("定尺長さ"))
			{
				var len = customData["定尺長さ"];
				if (!string.IsNullOrEmpty(len))
				{
					var cut = new DuctThicknessItem();
					cut.DuctSize = 0.0; // 仮
					cut.Thickness = StringConvert.ToDouble(len);
					ductCutLengthList.Add(cut);
					return (ductCutLengthList);
				}
			}
			string key;
			{
				string value = null; //プロパティの値(複数存在する可能性があるので外でクリアが必要)
				string size = null; //受け取り用(DuctSize)(複数存在する可能性があるので外でクリアが必要)

				PartsFolder pf = GetPartsFolder(false);
				if (pf != null && pf.Count > 0)
				{
					PartsItem pi = pf.GetPartsItem(pf.ItemIDs[0]);
					if (pi != null)
					{

						// Numbered pairs "定尺長さ_サイズ1"/"定尺長さ_長さ1", "…2" and so on are read from the
						// first item until either key of a pair is missing, for at most 99 pairs.
						for (int i = 1; i < 100; ++i)
						{
							size = null; //クリア必須
							value = null; //クリア必須

							//定尺長さ_サイズ
							key = "定尺長さ_サイズ" + i.ToString();
							// Both output variables are reset each round so a failed lookup cannot
							// leave an earlier value behind.
							if (!(pi.TryGetPropertyValue(key, ref size)))
							{
								break;
							}
							//定尺長さ_長さ
							key = "定尺長さ_長さ" + i.ToString();
							if (!(pi.TryGetPropertyValue(key, ref value)))
							{
								break;
							}
							var cut = new DuctThicknessItem();
							cut.DuctSize = StringConvert.ToDouble(size);
							cut.Thickness = StringConvert.ToDouble(value);
							ductCutLengthList.Add(cut);
						}

						//他(定尺長さ)が片方(_長さ)だけないときにすべての定尺を削除してしまう問題のため(安全側)
						if (ductCutLengthList.Count == 0)
						{
							// With no numbered pairs, the single "定尺長さ" property is used as one
							// entry with DuctSize 0.
							var len = pi.GetPropertyValue("定尺長さ", "");
							if (!string.IsNullOrEmpty(len))
							{
								var cut = new DuctThicknessItem();
								cut.DuctSize = 0.0; // 仮
								cut.Thickness = StringConvert.ToDouble(len);
								ductCutLengthList.Add(cut);
							}
						}
					}
				}
			}
			return (ductCutLengthList);
		}

		/// <summary>
		/// ダクトサブセットに定尺を登録する。
		/// </summary>
		/// <param name="length">定尺長さ。mmで指定する。</param>
		public void SetCutLength(double length)
		{
			// The value is stored as a string and takes precedence in GetCutLength and
			// GetCutLengthList.
			if (this.customData == null)
			{
				this.customData = new SettingsProvider();
			}
			this.customData["定尺長さ"] = length.ToString();
		}

		/// <summary>
		/// ダクトサブセットからダクトサイズ毎の定尺を取得し返す。
		/// </summary>
		/// <param name="size">単位は、資源に依存する。</param>
		/// <param name="defCutLength">デフォルトの定尺値</param>
		/// <returns>ダクトサイズに合致する定尺。</returns>
		public double GetDuctCutLength(double size, double defCutLength)
		{
			// Categories other than rectangular metal ducts use the single cut length.
			if (!Size.IsRectMetalDuctCategory(GetSizeType()))
			{
				return GetCutLength();
			}
			DuctThicknessList ductCutLengthList = GetDuctCutLengthList();
			for (int i = 0; i < ductCutLengthList.Count; ++i)
			{
				// The first entry whose DuctSize reaches the requested size supplies the length;
				// with (500, 1820),(1000, 1500) and size 600 the result is 1500, and a size beyond
				// every entry returns defCutLength.
				if (ductCutLengthList[i].DuctSize >= size)
				{
					return ductCutLengthList[i].Thickness;
				}
			}
			return defCutLength;
		}

		/// <summary>
		/// ダクトサブセットから内フチサイズに適切なダクトサイズ毎の定尺を取得し返します。
		/// </summary>
		/// <returns>ダクトサイズに合致する定尺。</returns>
		public double GetDuctCutLength(Size size, double defCutLength)
		{
			// Null or non-duct sizes return the default; otherwise the larger dimension from
			// MaxSize is used.
			if (size == null)
			{
				return defCutLength;
			}
			if (!size.IsDuctCategory())
			{
				return defCutLength;
			}
			return (GetDuctCutLength(size.MaxSize, defCutLength));
		}

		/// <summary>
		/// ダクトサブセットからダクトサイズ毎の定尺リストを取得し返す。
		/// </summary>
		/// <returns>ダクトサイズに合致する定尺のリスト。</returns>
		public DuctThicknessList GetDuctCutLengthList()
		{
			DuctThicknessList ductCutLengthList = new DuctThicknessList();
			if (!Size.IsRectMetalDuctCategory(GetSizeType()))
			{
				return ductCutLengthList;
			}
			// A count of -1, the default when the key is missing, means no custom list, so the
			// folder-based list is used.
			if (customData != null && customData.GetInt32("DuctCutLength.Count", -1) != -1)
			{
				int count = customData.GetInt32("DuctCutLength.Count", -1);
				for (int i = 0; i < count; ++i)
				{
					DuctThicknessItem item = new DuctThicknessItem();
					item.DuctSize = customData.GetDouble("DuctCutLength.Size." + i.ToString(), 0.0);
					item.Thickness = customData.GetDouble("DuctCutLength.CutLength." + i.ToString(), 0.0);
					ductCutLengthList.Add(item);
				}
			}
			else
			{
				//ダクト厚さ初期値用
				ductCutLengthList = GetCutLengthList();
			}
			// SortSize is applied before returning, and GetDuctCutLength relies on that order for
			// its first-match scan.
			ductCutLengthList.SortSize();
			return ductCutLengthList;
		}

		/// <summary>
		/// ダクトサブセットにダクトサイズ毎の定尺を登録する。
		/// </summary>
		/// <param name="ductCutLengthList">ダクト定尺リスト</param>
		public void SetDuctCutLengthList(DuctThicknessList ductCutLengthList)
		{
			if (customData == null)
			{
				customData = new SettingsProvider();
			}
			// Reading is driven by the stored count, so keys left from a longer earlier list
			// beyond the new count are not read.
			customData.set_Int32("DuctCutLength.Count", ductCutLengthList.Count);
			for (int i = 0; i < ductCutLengthList.Count; ++i)
			{
				DuctThicknessItem item = ductCutLengthList[i];
				customData.set_Double("DuctCutLength.Size." + i.ToString(), item.DuctSize);
				customData.set_Double("DuctCutLength.CutLength." + i.ToString(), item.Thickness);
			}
		}

		/// <summary>
		/// ダクトサブセットからダクトサイズ毎の厚みを取得し返す。
		/// </summary>
		/// <param name="size">単位は、資源に依存する。</param>
		/// <param name="defThickness">デフォルトの厚み</param>
		/// <returns>ダクトサイズに合致する厚み。</returns>
		public double GetDuctThickness(double size, double defThickness)
		{
			// Same first-match scan as GetDuctCutLength, over the thickness list, but without a
			// category restriction.
			DuctThicknessList thicknessList = GetDuctThicknessList();
			for (int i = 0; i < thicknessList.Count; ++i)
			{
				if (thicknessList[i].DuctSize >= size)
				{
					return thicknessList[i].Thickness;
				}
			}
			return defThickness;
		}

		/// <summary>
		/// ダクトサブセットから内フチサイズに適切なダクトサイズ毎の厚みを取得し返します。
		/// </summary>
		/// <returns>ダクトサイズに合致する厚み。</returns>
		public double GetDuctThickness(Size size, double defThickness)
		{
			// Null or non-duct sizes return the default; otherwise the scan uses MaxSize.
			if (size == null)
			{
				return defThickness;
			}
			if (!size.IsDuctCategory())
			{
				return defThickness;
			}
			return GetDuctThickness(size.MaxSize, defThickness);
		}

		/// <summary>
		/// ダクトサブセットからダクトサイズ毎の厚みリストを取得し返す。
		/// </summary>
		/// <returns>ダクトサイズに合致する厚みのリスト。</returns>
		public DuctThicknessList GetDuctThicknessList()
		{
			DuctThicknessList ductThicknessList = new DuctThicknessList();
			// Custom thickness entries override the folder's thickness list entirely.
			if (customData != null && customData.GetInt32("DuctThickness.Count", -1) != -1)
			{
				int count = customData.GetInt32("DuctThickness.Count", -1);
				for (int i = 0; i < count; ++i)
				{
					DuctThicknessItem item = new DuctThicknessItem();
					item.DuctSize = customData.GetDouble("DuctThickness.Size." + i.ToString(), 0.0);
					item.Thickness = customData.GetDouble("DuctThickness.Thickness." + i.ToString(), 0.0);
					ductThicknessList.Add(item);
				}
			}
			else
			{
				var pf = GetPartsFolder(false);
				if (pf != null)
				{
					ductThicknessList = pf.GetDuctThicknessList();
				}
			}
			// The list is passed through SortSize so the first-match scan in GetDuctThickness sees
			// it in that order.
			ductThicknessList.SortSize();
			return ductThicknessList;
		}

		/// <summary>
		/// ダクトサブセットにダクトサイズ毎の厚みを登録する。
		/// </summary>
		/// <param name="ductThicknessList">ダクト厚リスト</param>
		public void SetDuctThicknessList(DuctThicknessList ductThicknessList)
		{
			// The count and each Size/Thickness pair are written under indexed keys starting at 0.
			if (customData == null)
			{
				customData = new SettingsProvider();
			}
			customData.set_Int32("DuctThickness.Count", ductThicknessList.Count);
			for (int i = 0; i < ductThicknessList.Count; ++i)
			{
				DuctThicknessItem item = ductThicknessList[i];
				customData.set_Double("DuctThickness.Size." + i.ToString(), item.DuctSize);
				customData.set_Double("DuctThickness.Thickness." + i.ToString(), item.Thickness);
			}
		}

		/// <summary>
		/// ダクトサブセットから冷媒配管外径リストを取得し返す。
		/// </summary>
		/// <param name="noDefaultList">既定の非表示が有効ではない部品だけを対象とする場合 true </param>
		/// <returns>冷媒配管外径のリスト。</returns>
		public DuctThicknessList GetRefrigerantPipeOutSizeList(bool noDefaultList)
		{
			// Non-refrigerant subsets always get an empty list; DuctSize holds the inner size and
			// Thickness the outside diameter.
			DuctThicknessList refrigerantPipeOutSizeList = new DuctThicknessList();
			if (!IsRefrigerantPipe())
			{
				return refrigerantPipeOutSizeList;
			}
			// Custom entries, when present, replace the folder defaults.
			if (customData != null && customData.GetInt32("RefrigerantPipeOutSize.Count", -1) != -1)
			{
				int count = customData.GetInt32("RefrigerantPipeOutSize.Count", -1);
				for (int i = 0; i < count; ++i)
				{
					DuctThicknessItem item = new DuctThicknessItem();
					item.DuctSize = customData.GetDouble("RefrigerantPipeOutSize.Size." + i.ToString(), 0.0);
					item.Thickness = customData.GetDouble("RefrigerantPipeOutSize.OutSize." + i.ToString(), 0.0);
					refrigerantPipeOutSizeList.Add(item);
				}
				// With noDefaultList, a custom list identical to the default list is cleared, so
				// only real overrides are reported.
				if (noDefaultList) // コンソールの配管外形スケジュールからくる場合、既定フォルダの値は非表示とするため
				{
					var partsSubSet = this.parent;
					if (PartsSubSet.GetRefrigerantPipeDefaultOutSizeList(new PartsID(assemblyPath), partsSubSet.GetPartsSheets()).IsEquals(refrigerantPipeOutSizeList))
					{
						refrigerantPipeOutSizeList.Clear();
					}
				}
			}
			else if (!noDefaultList)
			{
				// 指定外径が存在しない場合は、既定フォルダに保持する外径リストを返す
				var partsSubSet = this.parent;
				// Without custom entries the default list is returned, or an empty list when
				// noDefaultList is true.
				refrigerantPipeOutSizeList = PartsSubSet.GetRefrigerantPipeDefaultOutSizeList(new PartsID(assemblyPath), partsSubSet.GetPartsSheets());
			}
			return refrigerantPipeOutSizeList;
		}
		/// <summary>
		/// The parameterless form includes default values.
		/// </summary>
		public DuctThicknessList GetRefrigerantPipeOutSizeList() => GetRefrigerantPipeOutSizeList(false);

		/// <summary>
		/// ダクトサブセットに冷媒配管外径のリストを登録する。
		/// </summary>
		/// <param name="refrigerantPipeSizeOutList">冷媒配管外径のリスト。</param>
		public void SetRefrigerantPipeOutSizeList(DuctThicknessList refrigerantPipeSizeOutList)
		{
			if (customData == null)
			{
				customData = new SettingsProvider();
			}
			// Writes the count and each inner/outside pair; GetRefrigerantPipeOutSizeList reads
			// the same keys.
			customData.set_Int32("RefrigerantPipeOutSize.Count", refrigerantPipeSizeOutList.Count);
			for (int i = 0; i < refrigerantPipeSizeOutList.Count; ++i)
			{
				DuctThicknessItem item = refrigerantPipeSizeOutList[i];
				customData.set_Double("RefrigerantPipeOutSize.Size." + i.ToString(), item.DuctSize);
				customData.set_Double("RefrigerantPipeOutSize.OutSize." + i.ToString(), item.Thickness);
			}
		}

		/// <summary>
		/// ダクトサブセットに記載のある冷媒配管外径のリストをクリアする。
		/// </summary>
		public void ClearRefrigerantPipeOutSizeList()
		{
			if (customData != null)
			{
				// Removes the count key and the indexed keys up to the stored count; with no count
				// key nothing is removed.
				int count = customData.GetInt32("RefrigerantPipeOutSize.Count", -1);
				if (count != -1)
				{
					customData.Remove("RefrigerantPipeOutSize.Count");
					for (int i = 0; i < count; ++i)
					{
						customData.Remove("RefrigerantPipeOutSize.Size." + i.ToString());
						customData.Remove("RefrigerantPipeOutSize.OutSize." + i.ToString());
					}
				}
			}
		}

		/// <summary>
		/// 外径を更新する。
		/// </summary>
		/// <param name="partsItem">パーツ図のパーツアイテム</param>
		/// <param name="size">管径</param>
		public void UpdateOutSize(PartsItem partsItem, Size size)
		{
			// Polygon cardboard duct first, then refrigerant overrides; each method returns early
			// for sizes it does not handle.
			UpdatePolygonCardboardDuctOutSize(partsItem, size);
			UpdateRefrigerantPipeOutSize(size);
		}

		/// <summary>
		/// 多角形紙ダクト外径を更新する。
		/// </summary>
		/// <param name="partsItem">パーツ図のパーツアイテム</param>
		/// <param name="size">管径</param>
		public void UpdatePolygonCardboardDuctOutSize(PartsItem partsItem, Size size)
		{
			if (!size.IsPolygonCardboardDuctCategory())
			{
				return;
			}
			if (partsItem == null)
			{
				return;
			}
			// Without a "角数" property on the item the outside is left unchanged.
			string keyAngleNum = partsItem.GetPropertyValue("角数");
			if (string.IsNullOrEmpty(keyAngleNum))
			{
				return;
			}
			double outsizeWithInsulation;
			// The thickness for this size comes from the duct thickness list, with 13 used when no
			// entry reaches the size.
			double ductThickness = GetDuctThickness(size, 13.0);
			// An inside of 300 and thickness 13 gives 326, which is passed with the corner count
			// to Polygon.GetCircumradius, and the result is rounded with Calc.RoundUp to zero
			// digits.
			outsizeWithInsulation = size.Inside + (ductThickness * 2.0);
			size.Outside = Calc.RoundUp(Polygon.GetCircumradius(StringConvert.ToInt32(keyAngleNum), outsizeWithInsulation), 0);
		}

		/// <summary>
		/// 冷媒配管の外径を更新する。
		/// </summary>
		/// <param name="size">管径</param>
		public void UpdateRefrigerantPipeOutSize(Size size)
		{
			if (customData != null)
			{
				// Only explicit custom entries trigger an update; folder defaults alone leave the
				// size unchanged.
				if (customData.GetInt32("RefrigerantPipeOutSize.Count", -1) != -1)
				{
					DuctThicknessList outsizelist = GetRefrigerantPipeOutSizeList(false);
					if (outsizelist != null && outsizelist.Count != 0)
					{
						// Three-pipe sizes update gas, liquid and second gas outsides, each looked
						// up by its own inner size with the current outside passed along.
						if (size.IsRefrigerantPipe3Category())
						{
							size.GasOutside = outsizelist.GetOutSize(size.GasInside, size.GasOutside);
							size.LiquidOutside = outsizelist.GetOutSize(size.LiquidInside, size.LiquidOutside);
							size.Gas2Outside = outsizelist.GetOutSize(size.Gas2Inside, size.Gas2Outside);
						}
						else if (size.IsRefrigerantPipe2Category())
						{
							// Two-pipe sizes update only gas and liquid.
							size.GasOutside = outsizelist.GetOutSize(size.GasInside, size.GasOutside);
							size.LiquidOutside = outsizelist.GetOutSize(size.LiquidInside, size.LiquidOutside);

						}
					}
				}
			}
		}

		/// <summary>
		/// パーツサブセット情報を取得する。
		/// </summary>
		/// <returns>パーツサブセット情報</returns>
		public PartsSubSetPipeInfo GetPartsSubSetPipeInfo()
		{
			PartsSubSetPipeInfo info = new PartsSubSetPipeInfo();
			info.Name = name;
			// The joining-method list is always created, possibly empty, so consumers can iterate
			// it without a null check.
			info.JoiningMethods = new List<PartsSubSetPipeJoiningMethodInfo>();
			if (this.joiningMethods != null && this.joiningMethods.Count > 0)
			{
				for (int i = 0; i < this.joiningMethods.Count; ++i)
				{
					info.JoiningMethods.Add(this.joiningMethods[i].GetPartsSubSetPipeJoiningMethodInfo());
				}
			}
			if (this.customData != null)
			{
				info.CustomData = this.customData.Clone();
			}
			if (this.condition != null)
			{
				PartsSubSetPipeConditionInfo conditionInfo = new PartsSubSetPipeConditionInfo();
				info.Condition = conditionInfo;
				conditionInfo.Limit = this.condition.Limit;
				info.Condition.ComparisonOperator = this.condition.ComparisonOperator;
			}
			// The ID getters are used so that IDs derived lazily from the path are included.
			info.SheetID = this.SheetID;
			info.FolderID = this.FolderID;
			info.PipeDefaultFolder = this.pipeDefaultFolder;
			info.PipeSizeCategory = this.pipeSizeCategory;
			return (info);
		}

		/// <summary>
		/// パーツサブセット情報を設定する。
		/// </summary>
		/// <param name="info">パーツサブセット情報</param>
		/// <returns>正しく設定できたらtrue,できなかったらfalse。</returns>
		public bool SetPartsSubSetPipeInfo(PartsSubSetPipeInfo info)
		{
			// Returns false only for null input.
			if (info == null)
			{
				return (false);
			}
			this.name = info.Name;
			// The path is rebuilt as "GUID\sheet\folder" directly, bypassing the AssemblyPath
			// setter and its default recomputation.
			this.assemblyPath = "GUID" + "\\" + info.SheetID + "\\" + info.FolderID;
			// When info carries no joining methods, custom data or condition, the current values
			// of those fields are left as they were.
			if (info.JoiningMethods != null && info.JoiningMethods.Count > 0)
			{
				this.joiningMethods = new List<PartsSubSetPipeJoiningMethod>();
				for (int i = 0; i < info.JoiningMethods.Count; ++i)
				{
					PartsSubSetPipeJoiningMethod joiningMethod = new PartsSubSetPipeJoiningMethod();
					joiningMethod.SetPartsSubSetPipeJoiningMethodInfo(info.JoiningMethods[i]);
					this.joiningMethods.Add(joiningMethod);
				}
			}
			if (info.CustomData != null)
			{
				this.customData = info.CustomData.Clone();
			}
			if (info.Condition != null)
			{
				PartsSubSetPipeCondition condition = new PartsSubSetPipeCondition();
				this.condition = condition;
				condition.Limit = info.Condition.Limit;
				condition.ComparisonOperator = info.Condition.ComparisonOperator;
			}
			// The cached IDs and defaults are taken verbatim from info instead of being derived.
			this.sheetID = info.SheetID;
			this.folderID = info.FolderID;
			this.pipeDefaultFolder = info.PipeDefaultFolder;
			this.pipeSizeCategory = info.PipeSizeCategory;
			return true;
		}

		/// <summary>
		/// 単位を返す
		/// </summary>
		/// <returns>画面表示単位</returns>
		public string GetSizeUnit()
		{
			string unit = "";
			var pf = GetPartsFolder();
			if (pf != null)
			{
				// The folder's size category defaults to "鋼管系" when missing; no folder or no size
				// list gives "".
				var sizeTypeName = pf.GetPropertyValue("サイズ種類", "鋼管系");
				if (!String.IsNullOrEmpty(sizeTypeName))
				{
					var sizeList = Application.SizeTable.get_SizeLists(sizeTypeName);
					if (sizeList != null)
					{
						var sizeFormatName = sizeList.SizeFormatName;
						unit = Application.Settings.GetString(sizeFormatName, @"画面表示単位を取得できませんでした。");
						// Everything up to and including the last "{#/Link#}" tag, which is 9
						// characters long, is cut; "A{#/Link#}mm" gives index 1 and Substring(10)
						// returns "mm".
						var i = unit.LastIndexOf(@"{#/Link#}");
						if (unit.Length > 9) // タグ有無で受け取る場合の設計崩れに対応、タグが存在していた場合9文字存在しているため
						{
							unit = unit.Substring(i + 9);
						}
					}
				}
			}
			return unit;
		}

		/// <summary>
		/// バスダクトの条長記号を取得
		/// </summary>
		/// <returns>条長記号</returns>
		public string GetBusductShortKey(string defKey)
		{
			// Only busduct and rack categories are handled; everything else returns defKey.
			if (!Size.IsElBusductCategory(GetSizeType()) && !Size.IsElRackCategory(GetSizeType()))
			{
				return defKey;
			}

			// The language-converted folder is used, so properties come from the sheet matching
			// the sheet ID's language.
			PartsFolder pf = GetPartsFolder(true);
			if (pf == null)
			{
				return defKey;
			}
			string valuePathJP = pf.GetPropertyValue("材料サブセット階層_JP", defKey);
			string valuePath = null;
			// Chinese and English sheets read their own hierarchy property; any other language
			// reads the Japanese one again.
			SpotPartsTreeLanguage langageType = PartsID.GetPartsLanguage(this.SheetID);
			if (langageType == SpotPartsTreeLanguage.CN)
			{
				valuePath = pf.GetPropertyValue("材料サブセット階層_CN", defKey);
			}
			else if (langageType == SpotPartsTreeLanguage.EN)
			{
				valuePath = pf.GetPropertyValue("材料サブセット階層_EN", defKey);
			}
			else
			{
				valuePath = pf.GetPropertyValue("材料サブセット階層_JP", defKey);
			}
			if (String.IsNullOrEmpty(valuePathJP) == false && String.IsNullOrEmpty(valuePath) == false)
			{
				string[] stringSeparators = { @"\" };
				string[] keysJP = valuePathJP.Split(stringSeparators, StringSplitOptions.None);
				string[] keys = valuePath.Split(stringSeparators, StringSplitOptions.None);
				int depthJP = keysJP.Length;
				if (depthJP > 0)
				{
					int nums = keys.Length;
					// When both paths have the same depth, only the last segment of the Japanese
					// path is replaced by the language's last segment; "A\B\C" and "X\Y\Z" give
					// "A\B\Z", while a depth mismatch returns defKey.
					if (depthJP == nums)
					{
						keysJP[depthJP - 1] = keys[nums - 1];
						string langValue = keysJP[0];
						for (int segmentIndex = 1; segmentIndex < keysJP.Length; segmentIndex++)
						{
							langValue += @"\" + keysJP[segmentIndex];
						}
						return langValue;
					}
				}
				return defKey;
			}
			else
			{
				return defKey;
			}
		}

		/// <summary>
		/// バスダクトの特別なサイズ取得
		/// </summary>
		/// <returns>サイドカバーサイズ</returns>
		public double GetBusducSizeKey()
		{
			// Non-fixed-size busducts and unresolved folders give 0; otherwise the side cover
			// property defaults to "0.0".
			if (!this.IsElFixSizeBusduct())
			{
				return 0.0;
			}

			PartsFolder pf = GetPartsFolder(false);
			if (pf == null)
			{
				return 0.0;
			}
			return StringConvert.ToDouble(pf.GetPropertyValue(@"サイドカバーサイズ", @"0.0"));
		}

		/// <summary>
		/// リストにkeyと対応する要素を作成する。
		/// </summary>
		/// <param name="key">型番を探す補助キー</param>
		/// <param name="list">配列</param>
		/// <returns>キーの番号</returns>
		private static int ReviceJointingMethod(string key, List<PartsSubSetPipeJoiningMethod> list)
		{
			// { より後を対象とする。
			key = key.Substring(key.LastIndexOf(@"{") + 1);
			// 右の余分な } を削除します。
			key = key.TrimEnd('}');
			// The number after the last "{" with trailing "}" trimmed is parsed; "接合方法{3}" yields
			// 3, and a non-numeric remainder makes int.Parse throw FormatException.
			int no = int.Parse(key);
			int count = list.Count;
			// Missing entries are appended with MethodNo set to their 1-based position; a list of
			// one grows by entries numbered 2 and 3 for n = 3.
			if (count < no)
			{
				do
				{
					var method = new PartsSubSetPipeJoiningMethod();
					var key1 = count + 1;
					method.MethodNo = key1;
					list.Add(method);
					count = key1;
				} while (count < no);
			}
			// The 1-based number is returned, and callers index with n - 1.
			return no;
		}
	}
}
