/*
 * Holds the leader-line shape settings for an electric wire symbol: symbol, base, arrow and
 * arrow-direction types, the upper and lower line lengths, two IDs, an ArticleMarkDetail, and an
 * arrow angle for each viewport ID. Callers read the shape through the Is* predicates, duplicate
 * it with Clone or Copy, compare it with IsNearShape, and persist it with Read and Write. Read and
 * Write use the same key suffixes and the same order, so a change to one needs the same change in
 * the other. When viewports are replaced or copied, ReplacedEntityID and CopyViewportInfo remap
 * the per-viewport angle dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using System.Windows.Forms;

namespace ValleLia.Entities.FacilityItems { 
    /// <summary>
    /// Because the class is Serializable, the runtime serializer includes every field, including
    /// the angle dictionary and the ArticleMarkDetail object, so ArticleMarkDetail must be
    /// serializable as well.
    /// </summary>
    [Serializable]
	public class ElectricWireSymbolData {
		// シンボル線形状タイプ
		public enum SymbolShapeType {
			ToUpper = 0, // 上に向かうタイプ
			ToLower = 1, // 下に向かうタイプ
			LowerToUpper = 2, // 下から上に向かうタイプ
			HeightChange = 3, // 高さが変わるタイプ
			None = 4, // 標準の形状なし
			// 呼び出し側が使う名前
			Up = ToUpper,
			Dn = ToLower,
			UpDn = LowerToUpper,
		};
		// 基点部形状タイプ
		public enum BaseShapeType {
			SingleCircle = 0,	// シングルサークルタイプ
			DoubleCircle = 1,	// ダブルサークルタイプ
			None = 2,			// 基点なし
			TwoSingleCircle = 3,	// シングルサークル２つタイプ 
			TwoDoubleCircle = 4,	// ダブルサークル２つタイプ 
			Line = 5,			// 線のみ
			Fire = 6,			// 防災（耐火）
			DownFire = 7,		// 防災（下り）
			UpFire = 8,			// 防災（上り）
		};
		// 矢印形状タイプ
		public enum ArrowShapeType {
			Arrow = 0, // 矢印
			TriangleArrow = 1, // 三角矢印
			/// <summary>
			/// Triangle has the same value as TriangleArrow, so IsTriangleArrow returns true
			/// whichever name the caller used.
			/// </summary>
			Triangle = TriangleArrow, // 呼び出し側が使う名前
			None = 2, // 矢印なし
		};
		// 矢印方向タイプ
		public enum ArrowDirectionType {
			FromCircleArrow = 0, // 円から矢印が出る。
			ToCircleArrow = 1, // 矢印に向かって円が出る。
			None = 2, // 矢印なし
			Straight = 3, // 端をまっすぐに
			Bevel = 4, // 端を斜めに
		};
		private SymbolShapeType symbolType; // シンボル線形状タイプ
		private BaseShapeType baseType; // 基点部形状タイプ
		private ArrowShapeType arrowType; // 矢印形状タイプ
		private ArrowDirectionType arrowDirType; // 矢印方向タイプ
		/// <summary>
		/// When this length is near zero, IsUpLine reports no upper line. UpArticleMarkMoveVector
		/// uses half of it.
		/// </summary>
		private double upperLength; // 上部分の線形の長さ
		/// <summary>
		/// When this length is near zero, IsDnLine reports no lower line. DnArticleMarkMoveVector
		/// uses half of it.
		/// </summary>
		private double lowerLength; // 下部分の線形の長さ
		private uint articleMarkInfoID; // 品目記号指示線情報ID
		/// <summary>
		/// The four ArticleMark* properties read and write through this object, so assigning a new
		/// detail changes what they return, and a null detail makes them throw
		/// NullReferenceException.
		/// </summary>
		private ArticleMarkDetail articleMarkDetail; // 品目記号指示線詳細
		private uint constructDivisionID; // 工事区分ID
		// ビューポート毎の矢印方向
		private Dictionary<uint,double> arrowAngleDic; // アングル辞書

		// 初期化
		public ElectricWireSymbolData(SymbolShapeType type1,BaseShapeType type2,ArrowShapeType type3,ArrowDirectionType type4,double length1,double length2,uint markInfoID,ArticleMarkDetail detail,uint divisionID) {
			// シンボル線形状タイプ
			this.symbolType = type1;
			// 基点部形状タイプ
			this.baseType = type2;
			// 矢印形状タイプ
			this.arrowType = type3;
			// 矢印方向タイプ
			this.arrowDirType = type4;
			// 上部分の線形の長さ
			this.upperLength = length1;
			// 下部分の線形の長さ
			this.lowerLength = length2;
			// 品目記号指示線情報ID
			this.articleMarkInfoID = markInfoID;
			// 品目記号指示線詳細
			this.articleMarkDetail = detail;
			// 工事区分ID
			this.constructDivisionID = divisionID;
			// ビューポート毎の矢印方向
			this.arrowAngleDic = new Dictionary<uint,double>();
		}
		// コンストラクタ
		public ElectricWireSymbolData() {
			// シンボル線形状タイプ
			this.symbolType = SymbolShapeType.ToUpper;
			// 基点部形状タイプ
			this.baseType = BaseShapeType.SingleCircle;
			// 矢印形状タイプ
			this.arrowType = ArrowShapeType.Arrow;
			// 矢印方向タイプ
			this.arrowDirType = ArrowDirectionType.FromCircleArrow;
			// 上部分の線形の長さ
			this.upperLength = 0.0;
			// 下部分の線形の長さ
			this.lowerLength = 0.0;
			// 品目記号指示線情報ID
			this.articleMarkInfoID = 0;
			// 品目記号指示線詳細
			this.articleMarkDetail = new ArticleMarkDetail();
			// 工事区分ID
			this.constructDivisionID = 0;
			// ビューポート毎の矢印方向
			this.arrowAngleDic = new Dictionary<uint,double>();
		}

		// プロパティー

		// シンボル線形状タイプ
		public SymbolShapeType SymbolType {
			get { return this.symbolType; }
			set { this.symbolType = value; }
		}
		// 基点部形状タイプ
		public BaseShapeType BaseType {
			get { return this.baseType; }
			set { this.baseType = value; }
		}
		// 矢印形状タイプ
		public ArrowShapeType ArrowType {
			get { return this.arrowType; }
			set { this.arrowType = value; }
		}
		// 矢印方向タイプ
		public ArrowDirectionType ArrowDirType {
			get { return this.arrowDirType; }
			set { this.arrowDirType = value; }
		}
		// 上部分の線形の長さ
		public double UpperLength {
			get { return this.upperLength; }
			set { this.upperLength = value; }
		}
		// 下部分の線形の長さ
		public double LowerLength {
			get { return this.lowerLength; }
			set { this.lowerLength = value; }
		}
		// 品目記号指示線情報ID
		public uint ArticleMarkInfoID {
			get { return this.articleMarkInfoID; }
			set { this.articleMarkInfoID = value; }
		}
		// 品目記号指示線配線空配線
		public bool ArticleMarkEmptyPlumbing {
			// The setter changes the shared detail object directly, so every holder of the same
			// ArticleMarkDetail reference sees the change.
			get { return this.articleMarkDetail.EmptyPlumbing; }
			set { this.articleMarkDetail.EmptyPlumbing = value; }
		}
		// 品目記号指示線動力線配列
		public short[] ArticleMarkPowerLines {
			get { return this.articleMarkDetail.PowerLines; }
			set { this.articleMarkDetail.PowerLines = value; }
		}
		// 品目記号指示線接地配列
		public short[] ArticleMarkEarthLines {
			get { return this.articleMarkDetail.EarthLines; }
			set { this.articleMarkDetail.EarthLines = value; }
		}
		// 品目記号指示線配線方式
		public string ArticleMarkSubScript {
			get { return this.articleMarkDetail.Subscript; }
			set { this.articleMarkDetail.Subscript = value; }
		}
		// 品目記号指示線詳細
		public ArticleMarkDetail ArticleMarkDetail {
			// The setter stores the reference as given, so the caller and this object share the
			// detail until Copy replaces it with a clone.
			get { return this.articleMarkDetail; }
			set { this.articleMarkDetail = value; }
		}
		// 工事区分ID
		public uint ConstructDivisionID {
			get { return this.constructDivisionID; }
			set { this.constructDivisionID = value; }
		}
		// 矢印アングル
		[IndexerName("ArrowAngle")]
		public double this[uint id] {
			// A viewport with no entry reads as 0.0 and no entry is added, so a stored angle of
			// 0.0 looks the same as a missing one.
			get {
				// 保存している場合キー（ビューポートID）の値を返却、保存いない場合0を返却
				return ((this.arrowAngleDic.ContainsKey(id)) ? this.arrowAngleDic[id] : 0.0);
			}
			// Assigning through the indexer adds a new viewport entry or overwrites the existing
			// one.
			set {
				// 値（アングル）を保存
				this.arrowAngleDic[id] = value;
			}
		}

		// メソッド
		// ラベルがアップタイプかどうか
		public bool IsUpType() {
			return (this.symbolType == SymbolShapeType.ToUpper ? true : false);
		}
		// ラベルがダウンタイプかどうか
		public bool IsDnType() {
			return (this.symbolType == SymbolShapeType.ToLower ? true : false);
		}
		// ラベルがアップダウンタイプかどうか
		public bool IsUpDnType() {
			return (this.symbolType == SymbolShapeType.LowerToUpper ? true : false);
		}
		// ラベルが高さ変更タイプかどうか
		public bool IsHeightChangeType() {
			return (this.symbolType == SymbolShapeType.HeightChange ? true : false);
		}
		// ラベルが基点標記無しかどうか
		public bool IsNoneCircle() {
			return (this.baseType == BaseShapeType.None ? true : false);
		}
		// ラベルが基点線円ダブルかどうか
		public bool IsDoubleCircle() {
			return (this.baseType == BaseShapeType.DoubleCircle ? true : false);
		}
		// ラベルが基点線円シングル２つかどうか
		public bool IsTwoSingleCircle() {
			return (this.baseType == BaseShapeType.TwoSingleCircle ? true : false);
		}
		// ラベルが基点線円ダブル２つかどうか
		public bool IsTwoDoubleCircle() {
			return (this.baseType == BaseShapeType.TwoDoubleCircle ? true : false);
		}
		// 矢印が無しかどうか
		public bool IsNoneArrow() {
			return (this.arrowType == ArrowShapeType.None ? true : false);
		}
		// 矢印が三角矢印かどうか
		public bool IsTriangleArrow() {
			return (this.arrowType == ArrowShapeType.TriangleArrow ? true : false);
		}
		// 矢印方向が円から矢印が出るかどうか
		public bool IsFromCircleArrow() {
			return (this.arrowDirType == ArrowDirectionType.FromCircleArrow ? true : false);
		}
		// 矢印方向が矢印に向かって円が出るかどうか
		public bool IsToCircleArrow() {
			return (this.arrowDirType == ArrowDirectionType.ToCircleArrow ? true : false);
		}
		// 基点が２つかどうか（引出線が橋形か判別に利用）
		public bool IsTwoCircles() {
			// 基点線形状が２つの単円、２つの複円のいずれかかどうかを返す。
			if (this.baseType == BaseShapeType.TwoSingleCircle ||
				this.baseType == BaseShapeType.TwoDoubleCircle) {
				return true;
			}
			return false;
		}
		// 上に引出線があるかどうか
		public bool IsUpLine() {
			// タイプがTOにLOWERだったら常にfalse
			if (this.symbolType == SymbolShapeType.ToLower) return false;
			// ビューポート番号、ビューポートIDには依存しない動作	
			if (Calc.IsNearZero(this.upperLength)) return false;
			// Traces: LowerToUpper with upperLength 5 returns true, ToUpper with upperLength 0
			// returns false, and ToLower returns false whatever the length. HeightChange and None
			// also return true when the length is not near zero.
			return true;
		}
		// 下に引出線があるかどうか
		public bool IsDnLine() {
			// タイプがTOにUPPERだったら常にfalse
			if (this.symbolType == SymbolShapeType.ToUpper) return false;
			// ビューポート番号、ビューポートIDには依存しない動作	
			if (Calc.IsNearZero(this.lowerLength)) return false;
			// This mirrors IsUpLine: only ToUpper is excluded outright, and otherwise the result
			// depends on lowerLength not being near zero according to Calc.IsNearZero.
			return true;
		}
		// ArticleMarkの座標は線の中間地点に付与する
		public Point UpArticleMarkMoveVector() {
			// The vector sets only the third component, to half the upper length; for example,
			// upperLength 10 gives (0, 0, 5). It does not check the symbol type.
			return (new Point(0.0, 0.0, this.upperLength*0.5));
		}
		public Point DnArticleMarkMoveVector() {
			// The offset is negative so the mark moves down to the midpoint of the lower line; for
			// example, lowerLength 10 gives (0, 0, -5).
			return (new Point(0.0, 0.0, -this.lowerLength*0.5));
		}

		// データコピー
		public void Copy(ElectricWireSymbolData data) {
			// シンボル線形状タイプ
			this.symbolType = data.symbolType;
			// 基点部形状タイプ
			this.baseType = data.baseType;
			// 矢印形状タイプ
			this.arrowType = data.arrowType;
			// 矢印方向タイプ
			this.arrowDirType = data.arrowDirType;
			// 上部分の線形の長さ
			this.upperLength = data.upperLength;
			// 下部分の線形の長さ
			this.lowerLength = data.lowerLength;
			// 品目記号指示線情報ID
			this.articleMarkInfoID = data.articleMarkInfoID;
			// 品目記号指示線詳細
			this.articleMarkDetail = data.articleMarkDetail.Clone();
			// 工事区分ID
			this.constructDivisionID = data.constructDivisionID;
			// ビューポート毎の矢印方向
			this.arrowAngleDic = new Dictionary<uint,double>();
			// Copy builds a new dictionary and copies the entries into it, and it clones the
			// detail above. After a copy, angle or detail edits on one object do not reach the
			// other.
			if (data.arrowAngleDic!=null && data.arrowAngleDic.Count > 0) {
				foreach(var id in data.arrowAngleDic.Keys) {
					// Add cannot throw here, because the keys come from another dictionary and are
					// therefore unique.
					this.arrowAngleDic.Add(id,data.arrowAngleDic[id]);
				}
			}
		}
		// データクローン
		public ElectricWireSymbolData Clone() {
			// The default constructor's values do not survive, because Copy then overwrites every
			// field, including the detail and the angle dictionary.
			ElectricWireSymbolData data = new ElectricWireSymbolData();
			// データコピー
			data.Copy(this);
			return (data);
		}
		// ベースクラスと固有プロパティーに差があるか判定する。
		// 形状タイプが違うか
		public bool IsNearShape(ElectricWireSymbolData data) {
			// シンボル線形状タイプ
			if (this.symbolType != data.symbolType) return false;
			// 基点部形状タイプ
			if (this.baseType != data.baseType) return false;
			// 矢印形状タイプ
			if (this.arrowType != data.arrowType) return false;
			// 矢印方向タイプ
			if (this.arrowDirType != data.arrowDirType) return false;
			// 上部分の線形の長さ
			if (this.upperLength != data.upperLength) return false;
			// 下部分の線形の長さ
			if (this.lowerLength != data.lowerLength) return false;
			// 品目記号指示線情報ID
			if (this.articleMarkInfoID != data.articleMarkInfoID) return false;
			// 工事区分ID
			if (this.constructDivisionID != data.constructDivisionID) return false;
			// The lengths are compared with exact inequality, without a tolerance. The
			// ArticleMarkDetail contents and the per-viewport angles are not compared, so two
			// objects that differ only in those still return true.
			return true;
		}
		// レコードを読み込む
		public void Read(DictionaryReader reader,string key) {
			// シンボル線形状タイプ
			reader.ReadEnum<SymbolShapeType>(key + "Symbol",ref this.symbolType);
			// 基点部形状タイプ
			reader.ReadEnum<BaseShapeType>(key + "Base",ref this.baseType);
			// 矢印形状タイプ
			reader.ReadEnum<ArrowShapeType>(key + "Arrow",ref this.arrowType);
			// 矢印方向タイプ
			reader.ReadEnum<ArrowDirectionType>(key + "ArrowDir",ref this.arrowDirType);
			// 上部分の線形の長さ
			reader.ReadDouble(key + "UpLen",ref this.upperLength);
			// 下部分の線形の長さ
			reader.ReadDouble(key + "DnLen",ref this.lowerLength);
			// 品目記号指示線情報ID
			reader.ReadUInt32(key + "ArticleMarkInfoID",ref this.articleMarkInfoID);
			// 工事区分ID
			reader.ReadUInt32(key + "ConstructDivisionID",ref this.constructDivisionID);
			// 品目記号指示線詳細
			string power = string.Empty;
			// The four article-mark entries use fixed keys without the key prefix. Write uses the
			// same fixed keys, so the two methods must stay in step.
			string earth = string.Empty;
			string sub = string.Empty;
			bool empty = false;
			reader.ReadBoolean("ArticleMarkEmptyPlumbing",ref empty);
			reader.ReadString("ArticleMarkPowerLines",ref power);
			reader.ReadString("ArticleMarkEarthLines",ref earth);
			reader.ReadString("ArticleMarkSubscript",ref sub);
			// The values go into the existing detail object rather than a new one, so any
			// reference obtained from ArticleMarkDetail sees the loaded values.
			this.articleMarkDetail.EmptyPlumbing = empty;
			// StringConvert.ToInt16Array parses the strings that Write produces with
			// StringConvert.ToString.
			this.articleMarkDetail.PowerLines = StringConvert.ToInt16Array(power);
			this.articleMarkDetail.EarthLines = StringConvert.ToInt16Array(earth);
			this.articleMarkDetail.Subscript = sub;
			// ビューポート毎の矢印方向
			this.arrowAngleDic = new Dictionary<uint,double>();
			// Entries are read from index 0 up to angleCount minus 1. For example, key "W" and i 2
			// give the keys "W2.ViewportID" and "W2.Angle".
			int angleCount = 0;
			reader.ReadInt32(key + "AngleCount", ref angleCount);
			uint viewportID = 0;
			double angle = 0.0;
			for (int i = 0 ; i < angleCount; i++) {
				reader.ReadUInt32(key + i + ".ViewportID", ref viewportID);
				reader.ReadDouble(key + i + ".Angle", ref angle);
				// The dictionary was reset above, so earlier angles are discarded. If two records
				// carry the same viewport ID, Add throws ArgumentException.
				this.arrowAngleDic.Add(viewportID,angle);
			}
		}
		// レコードを書き込む
		public void Write(DictionaryWriter writer,string key) {
			// シンボル線形状タイプ
			writer.WriteEnum<SymbolShapeType>(key + "Symbol",this.symbolType);
			// 基点部形状タイプ
			writer.WriteEnum<BaseShapeType>(key + "Base",this.baseType);
			// 矢印形状タイプ
			writer.WriteEnum<ArrowShapeType>(key + "Arrow",this.arrowType);
			// 矢印方向タイプ
			writer.WriteEnum<ArrowDirectionType>(key + "ArrowDir",this.arrowDirType);
			// 上部分の線形の長さ
			writer.WriteDouble(key + "UpLen",this.upperLength);
			// 下部分の線形の長さ
			writer.WriteDouble(key + "DnLen",this.lowerLength);
			// 品目記号指示線情報ID
			writer.WriteUInt32(key + "ArticleMarkInfoID",this.articleMarkInfoID);
			// 工事区分ID
			writer.WriteUInt32(key + "ConstructDivisionID",this.constructDivisionID);
			// 品目記号指示線詳細
			writer.WriteBoolean("ArticleMarkEmptyPlumbing",this.articleMarkDetail.EmptyPlumbing);
			writer.WriteString("ArticleMarkPowerLines",StringConvert.ToString(this.articleMarkDetail.PowerLines));
			writer.WriteString("ArticleMarkEarthLines",StringConvert.ToString(this.articleMarkDetail.EarthLines));
			writer.WriteString("ArticleMarkSubscript",this.articleMarkDetail.Subscript);
			// ビューポート毎の矢印方向
			int count = 0;

			// Entries are numbered from 0 in enumeration order. An empty or null dictionary writes
			// no pairs and a count of 0.
			if (this.arrowAngleDic!=null && this.arrowAngleDic.Count > 0) {
				foreach(var id in this.arrowAngleDic.Keys) {
					writer.WriteUInt32(key + count + ".ViewportID",id);
					writer.WriteDouble(key + count + ".Angle", this.arrowAngleDic[id]);
					count++;

				}
			}

			// The count is written after the loop so that it equals the number of pairs written,
			// which Read relies on.
			writer.WriteInt32(key + "AngleCount", count);
		}
		///====================================
		/// <summary>
		/// ビューポート毎の矢印アングル
		/// </summary>
		/// <param name="info"></param>
		/// <updateHistory>
		/// データベース毎に同じ名前のビューポートが出来て混線してしまうのを修正
		/// </updateHistory>
		public void ReplacedEntityID(ReplacedInformation info) {
			// An empty dictionary is left unchanged. Otherwise the old map is kept in dic and
			// rebuilt, and any viewport ID missing from info.Dictionary is dropped.
			if (this.arrowAngleDic!=null && this.arrowAngleDic.Count > 0) {
    			bool duplicated = false;
    			Dictionary<uint,double> dic = this.arrowAngleDic;
    			double angle = 0.0;
    			this.arrowAngleDic = new Dictionary<uint,double>();
    			foreach(var key in dic.Keys) {
					// This comparison uses the old ID before remapping. The angle of
					// CopyViewportID is remembered for the same-name step below, and at most one
					// key can match.
					if (key == info.CopyViewportID) {
    					angle = dic[key];
    					duplicated = true;
					}
    				if (info.Dictionary.ContainsKey(key)) { // ビューポートID
    					// The new dictionary is filled by indexer assignment, so if two old IDs
    					// map to the same new ID, the one enumerated later wins. For example,
    					// {5:30, 7:45} with map {5→12} becomes {12:30}.
    					this.arrowAngleDic[info.Dictionary[key]] = dic[key];
					}
    			}
    			// 複写ビューポートがある時は複写ビューポートと同じ座標番号のビューポートは削除、複写ビューポートと同じ名称は複写
				if (info.CopyViewportID != 0) {
    				// This step runs only when CopyViewportID is nonzero. If the copy viewport had
    				// an angle, every nonzero ID in ViewportSameNameIDs receives that angle;
    				// otherwise those IDs are removed.
    				if (duplicated) {
						foreach(var id in info.ViewportSameNameIDs) {
							// ID 0 is skipped both here and in the removal branch.
							if (id != 0) {
    							this.arrowAngleDic[id] = angle;
    						}
						}
					}
					else {
						foreach(var id in info.ViewportSameNameIDs) {
							if (id != 0 && this.arrowAngleDic.ContainsKey(id)) {
								this.arrowAngleDic.Remove(id);
							}
						}
					}
				}
			}
    	}

	///============================================
	/// <summary>
	/// レイアウトの複写でビューポートIDが変わったときにビューポートに対応するアングルの修正
	/// </summary>
	/// <param name="sourceViewportID">複写元ビューポートID</param>
	/// <param name="copyViewportID">複写先ビューポートID</param>
	public void CopyViewportInfo(uint sourceViewportID, uint copyViewportID) {
		// An empty dictionary is left unchanged, even when the source ID has meaning elsewhere.
		if (this.arrowAngleDic!=null && this.arrowAngleDic.Count > 0) {
			// 複写元ビューポートのIDが存在する場合は複写先ビューポートへアングルをコピー
			if (this.arrowAngleDic.ContainsKey(copyViewportID)) {
				// The existing entry for the copy target is removed first so that the Add below
				// cannot throw for a duplicate key. If the source then has no entry, the target
				// ends up with no angle.
				this.arrowAngleDic.Remove(copyViewportID);
			}
			if (this.arrowAngleDic.ContainsKey(sourceViewportID)) {
				// Trace: {3:90, 8:10} with source 3 and copy 8 gives {3:90, 8:90}. When the source
				// and copy IDs are equal, the entry is removed above and not re-added.
				this.arrowAngleDic.Add(copyViewportID,this.arrowAngleDic[sourceViewportID]);
			}
		}
    }
	}

}
