/*
 * Base class for every entity stored in a database. It holds the entity number, a GUID, a byte of
 * session flags, an edit status and per-viewport hidden-line sets, and it passes most settings and
 * lookups straight to the owning Database. Links run in both directions. An entity that reads
 * values from another keeps a LinkageItem with that source's id, and the source records the
 * reader's id in linkedEntities. NotifyLinked on a source therefore walks those ids and calls
 * ChangedLinkageEntity on each reader, which hands each matching item to the virtual
 * NotifyLinkage. Many methods that change links or hidden lines call Backup first, and Read and
 * Write persist ids, links and current hidden lines under fixed dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using static ValleLia.Drawing.DrawingResource;
using static ValleLia.Drawing.ViewportClip;
using CutTypes = ValleLia.Drawing.ViewportClip.CutTypes;
using ValleLia.Primitives;
using ValleLia.Shading;
using StringConvert = ValleLia.Math.StringConvert;
using Database = ValleLia.Databases.Database;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Matrix = ValleLia.Math.Matrix;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Databases
{
	/// <summary>
	/// データベースに登録さているエンティティの情報を表すクラスです。
	/// </summary>
	[Serializable()]
	public abstract partial class DbEntity : IEntity
	{

		#region 型定義

		/// <summary>
		/// エンティティの複製モードの指定値
		/// </summary>
		public enum CopyHiddenLinesMode
		{

			/// <summary>
			/// 見え隠れ線データをコピーしません。
			/// </summary>
			None,

			/// <summary>
			/// 見え隠れ線データを移動します。
			/// </summary>
			Move,

			/// <summary>
			/// 見え隠れ線データを共有します。
			/// </summary>
			Shared,

			/// <summary>
			/// 見え隠れ線データをクローンします。
			/// </summary>
			Clone,
			/// <summary>
			/// External is fixed at 4. None of the switches in this class has a case for it, so
			/// Clone, Copy and RestoreHiddenLines treat it the same as None.
			/// </summary>
			External = 4,
		}

		/// <summary>
		/// State a property can report through GetPropertyState. Within this class only None and
		/// ReadOnly are returned, and the explicit numbers fix the stored value of each member from
		/// 3 upward.
		/// </summary>
		public enum PropertyState
		{
			None,
			ReadOnly,
			Normal,
			All_Access = 3,
			Compound = 4,
			Default = 5,
			DefaultValue = 6,
			Disable = 7,
			Enable = 8,
			F = 9,
			Hide = 10,
			Linked = 11,
			Modified = 12,
			NoChange = 13,
			Nothing = 14,
			Off = 15,
			Only_Read = 16,
			Read_And_Write = 17,
			UNUSED = 18,
			UnDefined = 19,
			Value = 20,
			ValueExists = 21,
		}

		/// <summary>
		/// データベースの追加、削除、復元イベントで渡される引数です
		/// </summary>
		public enum DatabaseEventArg
		{

			/// <summary>
			/// 特殊な状況で何のモードでもない。
			/// </summary>
			None,

			/// <summary>
			/// エンティティを作成した。
			/// </summary>
			Create,

			/// <summary>
			/// エンティティを削除した。
			/// </summary>
			Delete,

			/// <summary>
			/// エンティティが復元を行った。
			/// </summary>
			Restore,

			/// <summary>
			/// ファイルを開いた。
			/// </summary>
			OpenFile,

			/// <summary>
			/// ファイルを閉じた。
			/// </summary>
			CloseFile,

			/// <summary>
			/// 元に戻すで復元した。
			/// </summary>
			Undo,

			/// <summary>
			/// やり直しで復元した。
			/// </summary>
			Redo

		}

		#endregion

		#region 定数

		/// <summary>
		/// 連携時に指定するパラメータ名の接頭句
		/// </summary>
		public const string ParameterLink = "ParameterLink.";

		#endregion

		#region フィールド

		/// <summary>
		/// エンティティ番号
		/// </summary>
		/// <remarks>
		/// プロジェクト判別用にBIT31は常に「0」です。
		/// </remarks>
		internal uint id;

		/// <summary>
		/// エンティティ番号
		/// </summary>
		internal string guid;

		/// <summary>
		/// 連携しているエンティティリスト
		/// </summary>
		/// <remarks>
		/// 削除する時に連携が切れます。
		/// </remarks>
		internal List<uint> linkedEntities;

		/// <summary>
		/// 連携情報
		/// </summary>
		internal List<LinkageItem> linkageItems;

		/// <summary>
		/// 見え隠れ線ディクショナリ
		/// </summary>
		internal HiddenLinesDictionary hiddenLinesDictionary;

		/// <summary>
		/// ビューポートバーの見え隠れ線ディクショナリ
		/// </summary>
		[NonSerialized()]
		internal HiddenLinesDictionary hiddenLinesDictionaryOfViewportBar;

		/// <summary>
		/// データベース
		/// </summary>
		[NonSerialized()]
		internal Database database;

		/// <summary>
		/// バックアップエンティティ
		/// </summary>
		[NonSerialized()]
		internal DbEntity backup;

		/// <summary>
		/// 塗りつぶしの色
		/// </summary>
		[NonSerialized()]
		internal short fixColor;

		/// <summary>
		/// Per-session bits, not serialized: 0x01 notify linked, 0x02 selected, 0x04 drawings
		/// comparison, 0x08 force fix color, 0x10 non-clip. Each bit has an internal read-write
		/// property and a public view.
		/// </summary>
		[NonSerialized()]
		internal byte flags;

		/// <summary>
		/// Edit status. Write it through the status property so that StatusChanged runs; the
		/// IsStatus properties read it directly.
		/// </summary>
		[NonSerialized()]
		private EntityStatus state;

		#endregion

		#region オブジェクト構築／解体

		/// <summary>
		/// クラスのインスタンスを初期化します。
		/// </summary>
		public DbEntity() { }

		/// <summary>
		/// Derived classes return a new instance of their own type. Clone(CopyHiddenLinesMode)
		/// builds on this result and then decides how the hidden-line dictionary is carried over.
		/// </summary>
		public abstract DbEntity Clone();

		#endregion

		#region プロパティ

		/// <summary>
		/// エンティティの種類の値を取得します。
		/// </summary>
		public abstract string EntityType { get; }

		/// <summary>
		/// 連携しているエンティティに変更を通知するかの値を取得するか設定します。
		/// </summary>
		/// <value>
		/// 連携しているエンティティに変更を通知する値。
		/// </value>
		internal bool notifyLinked
		{
			// Set by every Backup overload, by BackupNoRubber and by Delete. Cleared at the start
			// of NotifyLinked and NotifyDeletedLinked.
			get { return (flags & 0x01) != 0; }
			set
			{
				if (value) {
					flags |= 0x01;
				} else {
					// ~0x01 is the int -2, and the unchecked byte cast turns it into 0xFE, so only
					// bit 0 is cleared. For example, flags 0x03 becomes 0x02.
					flags &= unchecked((byte)~0x01);
				}
			}
		}

		/// <summary>
		/// 選択されているかの値を取得するか設定します。
		/// </summary>
		/// <value>
		/// 選択されていれば <c>true</c> 。それ以外は <c>false</c> 。
		/// </value>
		internal bool selected
		{
			// Bit 0x02. The public Selected property reads the same bit by shifting it down, so
			// flags 0x02 reads as selected.
			get { return (flags & 0x02) != 0; }
			set
			{
				if (value) {
					flags |= 0x02;
				} else {
					flags &= unchecked((byte)~0x02);
				}
			}
		}

		/// <summary>
		/// 図面比較モードの値を取得するか設定します。
		/// </summary>
		/// <value>
		/// 図面比較モードのとき <c>true</c> それ以外のとき <c>false</c> 。
		/// </value>
		internal bool drawingsComparison
		{
			// Bit 0x04. While it is set, IsDrawSelectColor reports false even for a selected
			// entity.
			get { return (flags & 0x04) != 0; }
			set
			{
				if (value) {
					flags |= 0x04;
				} else {
					flags &= unchecked((byte)~0x04);
				}
			}
		}

		/// <summary>
		/// Bit 0x08, exposed read-write through ForceFixColor.
		/// </summary>
		internal bool forceFixColor
		{
			get { return (flags & 0x08) != 0; }
			set
			{
				if (value) {
					flags |= 0x08;
				} else {
					flags &= unchecked((byte)~0x08);
				}
			}
		}

		/// <summary>
		/// Bit 0x10, exposed read-write through NonClip. Its setter leaves the other four bits
		/// untouched.
		/// </summary>
		internal bool nonClip
		{
			get { return (flags & 0x10) != 0; }
			set
			{
				if (value) {
					flags |= 0x10;
				} else {
					flags &= unchecked((byte)~0x10);
				}
			}
		}

		/// <summary>
		/// 通知メソッドの遅延実行を行うときは、この値に状態値を保持します。
		/// </summary>
		[NonSerialized()]
		public object ParallelBuffer = null;

		/// <summary>
		/// エンティティの状態を表す値を取得するか設定します。
		/// </summary>
		/// <value>
		/// エンティティの状態を表す値。
		/// </value>
		internal EntityStatus status
		{
			get { return this.state; }
			set
			{
				// The value is stored first and StatusChanged runs afterwards, even when the new
				// value equals the old one. An override therefore sees the new state on every
				// assignment.
				this.state = value;
				this.StatusChanged();
			}
		}

		/// <summary>
		/// 状態が変更された時に呼び出される処理を記述します。
		/// </summary>
		public virtual void StatusChanged() { }

		/// <summary>
		/// クラス名の値を取得します。
		/// </summary>
		/// <value>
		/// クラス名。
		/// </value>
		public string ClassName
		{
			get
			{
				// GetType().Name gives the name of the runtime subclass, not DbEntity.
				string value = this.GetType().Name;
				// GC.KeepAlive(this) only keeps the entity reachable up to this call and changes
				// no value. The same pattern recurs throughout the class.
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// アセンブリ名の値を取得します。
		/// </summary>
		/// <value>
		/// アセンブリ名。
		/// </value>
		public string AssemblyName
		{
			get
			{
				string value = this.GetType().Namespace;
				// Only the last segment of the namespace is kept: a class in
				// ValleLia.Entities.Elec gives Elec. A namespace without a period is returned
				// whole.
				int index = value.LastIndexOf('.');
				if (index >= 0) value = value.Remove(0, index + 1);
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// データベースで管理する番号の値を取得します。
		/// </summary>
		/// <value>
		/// データベースで管理する番号。
		/// </value>
		public uint ID { get { return this.id; } }

		/// <summary>
		/// 外部データベース番号を含んだエンティティキーの値を取得するか設定します。
		/// </summary>
		/// <value>
		/// 外部データベース番号を含んだエンティティキー。
		/// </value>
		public EntityKey EntityKey { get { EntityKey value = new EntityKey(this.ExternalID, this.id); GC.KeepAlive(this); return value; } }

		/// <summary>
		/// GUID値を取得するか設定します。
		/// </summary>
		/// <value>GUID値。</value>
		public string GUID
		{
			get { return this.guid; }
			set {
				// Backup runs before the comparison. Assigning the same GUID therefore still backs
				// the entity up and raises the notify flag.
				this.Backup();
				if (this.guid == value) GC.KeepAlive(this);
				else this.guid = value; }
		}

		/// <summary>
		/// プロパティ格納用のGUID値を取得します。
		/// </summary>
		/// <value>GUID値。</value>
		public string GUIDForProperty
		{
			get
			{
				// Entity types that do not enable GUIDs get an empty string rather than their
				// stored guid.
				if (!this.EnableGUID) return "";
				DbEntity controlEntity = this;
				// A derived class may swap in a parent entity whose GUID stands for this one. The
				// base version returns false and leaves controlEntity as this.
				this.TryGetParentGUIDEntity(ref controlEntity);
				string value = null;
				// An entry in the GUID exchange setting takes precedence over the stored guid;
				// TryGetExchangeGUID builds the lookup key.
				if (controlEntity.TryGetExchangeGUID(ref value)) { GC.KeepAlive(this); return value; }
				string guid = controlEntity.guid;
				GC.KeepAlive(this);
				return guid;
			}
		}

		/// <summary>
		/// Rebro to goのキーを取得します。
		/// </summary>
		/// <value>Rebro to goのキー。</value>
		public string RebroToGoGUID
		{
			get
			{
				Database database = this.database;
				// The key is the external database number padded to three digits, followed by the
				// entity number padded to nineteen. ExternalID 2 and id 15 give 002 followed by
				// 0000000000000000015. An entity without a database gets an empty string.
				if (database != null) { Database databaseValue; uint idValue = this.id; databaseValue = database; string value = String.Format("{0:000}{1:0000000000000000000}", databaseValue.ExternalID, idValue); GC.KeepAlive(this); return value; }
				GC.KeepAlive(this);
				return "";
			}
		}

		/// <summary>
		/// Rebro to goモードの値を取得します。
		/// </summary>
		/// <value>Rebro to goモード。</value>
		public bool RebroToGoMode
		{
			get
			{
				if (this.database == null) return false;
				// A local entity checks its own document's to-go info, and an external one checks
				// the parent database's document instead. An entity without a database is never in
				// this mode.
				if (!this.IsExternal) { GC.KeepAlive(this); return ((this.database.Document != null) && (this.database.Document.ToRebroToGoInfo != null)); }
				GC.KeepAlive(this);
				return ((this.database.ParentDatabase != null) && (this.database.ParentDatabase.Document != null) && (this.database.ParentDatabase.Document.ToRebroToGoInfo != null));
			}
		}

		/// <summary>
		/// GUIDを有効にする値を取得します。
		/// </summary>
		/// <value>
		/// GUIDを有効にする値。
		/// </value>
		public virtual bool EnableGUID { get { return false; } }

		/// <summary>
		/// エンティティが登録されているデータベースの参照の値を取得します。
		/// </summary>
		/// <value>
		/// エンティティが登録されているデータベースの参照。
		/// </value>
		public Database Database { get { return this.database; } }

		/// <summary>
		/// 選択されているかの値を取得します。
		/// </summary>
		/// <value>
		/// 選択されているかの値。
		/// </value>
		public bool Selected { get { return ((flags >> 1) & 0x01) != 0; } }

		/// <summary>
		/// 図面比較モードの値を取得するか設定します。
		/// </summary>
		/// <value>
		/// 図面比較モードのとき <c>true</c> それ以外のとき <c>false</c> 。
		/// </value>
		public bool DrawingsComparison
		{
			// Reads bit 0x04 by shifting it down. The setter goes through the internal property,
			// so only that bit changes.
			get { return ((flags >> 2) & 0x01) != 0; }
			set {
				this.drawingsComparison = value;
			}
		}

		public bool ForceFixColor
		{
			get { return ((flags >> 3) & 0x01) != 0; }
			set { this.forceFixColor = value; }
		}

		/// <summary>
		/// The base type ignores clip cuts. IsClipCutEntity passes this value to the viewport's
		/// clip, so a subclass must override it to be cut.
		/// </summary>
		public virtual CutTypes ClipCutType { get { return CutTypes.IgnoreCut; } }

		public bool NonClip
		{
			get { return ((flags >> 4) & 0x01) != 0; }
			set { this.nonClip = value; }
		}

		/// <summary>
		/// ステータスが「削除」の値を取得します。
		/// </summary>
		/// <value>
		/// ステータスが「削除」の値。
		/// </value>
		public bool IsStatusDelete { get { return (this.state == EntityStatus.Delete); } }

		/// <summary>
		/// ステータスが「編集」の値を取得します。
		/// </summary>
		/// <value>
		/// ステータスが「編集」の値。
		/// </value>
		public bool IsStatusEdit { get { return (this.state == EntityStatus.Edit); } }

		/// <summary>
		/// ステータスが「作成」の値を取得します。
		/// </summary>
		/// <value>
		/// ステータスが「作成」の値。
		/// </value>
		public bool IsStatusCreate { get { return (this.state == EntityStatus.Create); } }

		/// <summary>
		/// ステータスが「なし」の値を取得します。
		/// </summary>
		/// <value>
		/// ステータスが「なし」の値。
		/// </value>
		public bool IsStatusNormal { get { return (this.state == EntityStatus.Normal); } }

		/// <summary>
		/// 探索が可能なステータスの値を取得します。
		/// </summary>
		/// <value>
		/// 探索が可能なステータス。
		/// </value>
		public bool IsStatusSearch
		{
			get
			{
				// True only for Normal and Edit; Create, Delete and any other state are not
				// searched.
				return ((this.state != EntityStatus.Normal) ? ((this.state == EntityStatus.Edit) || false) : true);
			}
		}

		/// <summary>
		/// 点の探索を行うステータスの値を取得します。
		/// </summary>
		/// <value>
		/// 点の探索を行うステータス。
		/// </value>
		public bool IsStatusSearchPoint
		{
			get
			{
				// True for Normal, Edit and Delete. Deleted entities still offer points, while
				// created ones do not.
				return ((this.state != EntityStatus.Normal) ? ((this.state == EntityStatus.Edit) || ((this.state == EntityStatus.Delete) || false)) : true);
			}
		}

		/// <summary>
		/// 有効なステータスの値を取得します。
		/// </summary>
		/// <value>
		/// 有効なステータスの値。
		/// </value>
		public bool IsStatusEnable
		{
			get
			{
				// True for Normal, Create and Edit. Delete and any other state are not enabled.
				return ((this.state != EntityStatus.Normal) ? ((this.state != EntityStatus.Create) ? (this.state == EntityStatus.Edit) : true) : true);
			}
		}

		/// <summary>
		/// ツールチップテキストの値を取得します。
		/// </summary>
		/// <value>
		/// ツールチップテキスト。
		/// </value>
		public string ToolTipText
		{
			get
			{
				// Parts are added in this order: appellation, tooltip message, IFC name, optional
				// import-file info and the layer line; finally an external-reference header goes
				// on top. An entity named Pipe with no message and layer P1 without a filename
				// gives Pipe, a newline, then the layer line.
				string value;
				string appellationValue;
				// HideAppellationInToolTipText lets a subclass start from an empty string instead
				// of the appellation.
				if (this.HideAppellationInToolTipText) appellationValue = String.Empty; else appellationValue = this.Appellation;
				value = appellationValue;
				string toolTipMessage = this.ToolTipMessage;
				if (!String.IsNullOrEmpty(toolTipMessage)) {
					// A newline separates appellation and message only when both exist, so an
					// empty appellation leaves no leading blank line.
					if (!String.IsNullOrEmpty(appellationValue)) value = appellationValue + "\n"; else value = appellationValue;
					value += toolTipMessage;
				}
				string toolTipIfcName = this.ToolTipIfcName;
				if (!String.IsNullOrEmpty(toolTipIfcName)) {
					if (!String.IsNullOrEmpty(value)) value += "\n";
					value += toolTipIfcName;
				}
				// With the extended option on, the import-file text is added between newlines for
				// every type except a Facility type that already supplied a message. A null
				// import-file text adds just the two newlines.
				if (Application.PartsOptionSettings.ExtendedInfoToolTip) {
					string FacilityPrefix = "Facility";
					if ((!this.EntityType.StartsWith(FacilityPrefix)) || String.IsNullOrEmpty(toolTipMessage)) {
						value += "\n" + this.GetToolTipMessageForImportFileType() + "\n";
					}
				}
				string layerName = this.LayerName;
				if (!String.IsNullOrEmpty(layerName)) {
					if (!String.IsNullOrEmpty(value)) value += "\n";
					// For an external entity, the layer filename is shown only when the reference
					// name ends in .reb or .areb, compared without case. Other external references
					// show the bare layer name.
					if (this.IsExternal) {
						if (!(this.database.ExternalReferenceName.ToLower().EndsWith(".reb") || this.database.ExternalReferenceName.ToLower().EndsWith(".areb"))) {
							value += "レイヤー：" + layerName;
						}
						else {
							string layerFilename = this.LayerFilename;
							if (String.IsNullOrEmpty(layerFilename)) value += "レイヤー：" + layerName;
							else value += "レイヤー：" + layerName + " [" + layerFilename + "]";
						}
					}
					else {
						string layerFilename = this.LayerFilename;
						if (String.IsNullOrEmpty(layerFilename)) value += "レイヤー：" + layerName;
						else value += "レイヤー：" + layerName + " [" + layerFilename + "]";
					}
				}
				// The external header is put in front of everything built so far, even when
				// nothing else was built.
				if (this.IsExternal) value = "外部参照[" + this.database.ExternalReferenceName + "]\n" + value;
				GC.KeepAlive(this);
				return value;
			}
		}

		public short FixColor { get { return this.fixColor; } }

		public virtual bool BehindExternal { get { return false; } set { } }

		public string EntityCategory
		{
			get
			{
				// Each EntityInfo lookup here uses the registered info for the type. A type
				// without an entry falls back to an empty string, or to CategoryTypes.Member for
				// the category type.
				EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return String.Empty; }
				return entityInfo.Category;
			}
		}

		public EntityInfo.CategoryTypes EntityCategoryType
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return EntityInfo.CategoryTypes.Member; }
				return entityInfo.CategoryType;
			}
		}

		public string EntityGroup
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return String.Empty; }
				// Periods in the display category become slashes: a category Pipe.Fitting reads
				// Pipe/Fitting.
				string value = entityInfo.DisplayCategory.Replace(".", "/");
				GC.KeepAlive(this);
				return value;
			}
		}

		public string EntityName
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return String.Empty; }
				return entityInfo.Name;
			}
		}

		/// <summary>
		/// Modules report their module type, so the Target properties below describe the module
		/// rather than the member entity.
		/// </summary>
		public string TargetEntityType { get { return (this.IsModule) ? this.ModuleType : this.EntityType; } }

		public string TargetEntityCategory
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.TargetEntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return String.Empty; }
				return entityInfo.Category;
			}
		}

		public EntityInfo.CategoryTypes TargetEntityCategoryType
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.TargetEntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return EntityInfo.CategoryTypes.Member; }
				return entityInfo.CategoryType;
			}
		}

		public string TargetEntityName
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.TargetEntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return String.Empty; }
				return entityInfo.Name;
			}
		}

		/// <summary>
		/// 外部参照のエンティティかの値を取得します。
		/// </summary>
		/// <value>
		/// 外部参照のエンティティなら <c>true</c> 。それ以外は <c>false</c> 。
		/// </value>
		public bool IsExternal
		{
			get
			{
				bool value;
				// An entity not yet in a database reads as not external. The pass-through
				// properties that follow dereference database directly and need one.
				Database database = this.database; if (database == null) value = false; else value = database.IsExternal;
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// 枠外参照のエンティティかの値を取得します。
		/// </summary>
		/// <value>
		/// 枠外参照のエンティティなら <c>true</c> 。それ以外は <c>false</c> 。
		/// </value>
		public bool IsFrameExternal { get { bool value = this.database.IsFrameExternal; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 外部参照の識別番号を取得するか設定します。
		/// </summary>
		/// <value>
		/// 識別番号。
		/// </value>
		public uint ExternalID { get { uint value = this.database.ExternalID; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 外部参照の情報を取得するか設定します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の外部参照の設定情報。
		/// </value>
		public ExternalReferenceSetting.Item ExternalSettingItem { get { ExternalReferenceSetting.Item value = this.database.ExternalReferenceSettingItem; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 外部参照で配置したときの名前を取得するか設定します。
		/// </summary>
		/// <value>
		/// 名前。
		/// </value>
		public string ExternalName { get { string value = this.database.ExternalReferenceName; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 外部参照で配置したときに基準とする座標を取得するか設定します。
		/// </summary>
		/// <value>
		/// 座標。
		/// </value>
		public Point ExternalBasePoint { get { Point value = this.database.ExternalReferenceBasePoint; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// カラーパターンコレクションの参照を取得します。
		/// </summary>
		/// <value>
		/// 色のコレクションの参照。
		/// </value>
		public Colors Colors { get { Colors value = this.database.Colors; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 線幅コレクションの参照を取得します。
		/// </summary>
		/// <value>
		/// 線幅のコレクションの参照。
		/// </value>
		public Widths Widths { get { Widths value = this.database.Widths; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 線種パターンコレクションの参照を取得します。
		/// </summary>
		/// <value>
		/// 線種パターンコレクションの参照。
		/// </value>
		public PatternsEx Patterns { get { PatternsEx value = this.database.Patterns; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定情報の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定情報の参照。
		/// </value>
		public SettingsProvider Settings { get { SettingsProvider value = this.database.Settings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// モデルプロパティのフォーマットで使用する図面情報ビルダーの参照を取得します。
		/// </summary>
		/// <value>
		/// モデルプロパティのフォーマットで使用する図面情報ビルダーの参照。
		/// </value>
		public SettingsProvider DrawingSettings { get { SettingsProvider value = this.database.DrawingSettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// モデルプロパティのフォーマットで使用する図面集情報ビルダーの参照を取得します。
		/// </summary>
		/// <value>
		/// モデルプロパティのフォーマットで使用する図面集情報ビルダーの参照。
		/// </value>
		public SettingsProvider DocumentSettings { get { SettingsProvider value = this.database.DocumentSettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// フロア高さ情報の参照を取得します。
		/// </summary>
		/// <value>
		/// フロア高さ情報の参照。
		/// </value>
		public FloorHeightSetting FloorHeightSetting { get { FloorHeightSetting value = this.database.FloorHeightSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 基準線リストを取得するインデクサです。
		/// </summary>
		/// <value>
		/// 基準線リスト。
		/// </value>
		public ArchiBaseLineList this[uint id] { get { ArchiBaseLineList value = this.database.get_ArchiBaseLineList(id); GC.KeepAlive(this); return value; } }

		/// <summary>
		/// The base line list of the viewport, under the name the entities' own code calls it by.
		/// </summary>
		public ArchiBaseLineList get_ArchiBaseLineList(uint id) { return this[id]; }

		/// <summary>
		/// プロジェクト設定の線描画設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 線描画設定の参照。
		/// </value>
		public SingleLineSetting SingleLineSetting { get { SingleLineSetting value = this.database.SingleLineSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の冷媒管サイズ設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 冷媒管サイズ設定。
		/// </value>
		public RefrigerantSizeSetting RefrigerantSizeSetting { get { RefrigerantSizeSetting value = this.database.RefrigerantSizeSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の機器記号設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 機器記号設定の参照。
		/// </value>
		public ArticleMarkSetting ArticleMarkSetting { get { ArticleMarkSetting value = this.database.ArticleMarkSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の配線マーク設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 配線マーク設定の参照。
		/// </value>
		public WiringMarkSetting WiringMarkSetting { get { WiringMarkSetting value = this.database.WiringMarkSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の配線見え線設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 配線見え線設定設定の参照。
		/// </value>
		public WiringHiddenLineSetting WiringHiddenLineSetting { get { WiringHiddenLineSetting value = this.database.WiringHiddenLineSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の構造区分線設定の参照を取得します。
		/// </summary>
		/// <value>
		/// 構造区分線設定。
		/// </value>
		public ConstructDivisionSetting ConstructDivisionSetting { get { ConstructDivisionSetting value = this.database.ConstructDivisionSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定のSPlusBIM物件連携属性情報の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定のSPlusBIM物件連携属性情報。
		/// </value>
		public CaltaNoBimProperties CaltaNoBimProperties { get { CaltaNoBimProperties value = this.database.CaltaNoBimProperties; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定のカスタムプロパティ設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定のカスタムプロパティ設定。
		/// </value>
		public CustomPropertySettings CustomPropertySettings { get { CustomPropertySettings value = this.database.CustomPropertySettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の図面集ドキュメントカスタムプロパティ設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の図面集ドキュメントカスタムプロパティ設定。
		/// </value>
		public CustomPropertySettings DocumentInfoPropertySettings { get { CustomPropertySettings value = this.database.DocumentInfoPropertySettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の図面情報ドキュメントカスタムプロパティ設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の図面情報ドキュメントカスタムプロパティ設定。
		/// </value>
		public CustomPropertySettings DrawingInfoPropertySettings { get { CustomPropertySettings value = this.database.DrawingInfoPropertySettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の設計用外気条件ドキュメントカスタムプロパティ設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の設計用外気条件ドキュメントカスタムプロパティ設定。
		/// </value>
		public CustomPropertySettings DesignOutdoorConditionSettings { get { CustomPropertySettings value = this.database.DesignOutdoorConditionSettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の外部参照図面ドキュメントカスタムプロパティデータの参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の外部参照図面ドキュメントカスタムプロパティデータ。
		/// </value>
		public ExternalDocumentPropertyData ExternalDocumentPropertyData { get { ExternalDocumentPropertyData value = this.database.ExternalDocumentPropertyData; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の外部参照設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の外部参照設定。
		/// </value>
		public ExternalPropertySettings ExternalPropertySettings { get { ExternalPropertySettings value = this.database.ExternalPropertySettings; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の外部参照データの参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の外部参照データ。
		/// </value>
		public ExternalPropertyData ExternalPropertyData { get { ExternalPropertyData value = this.database.ExternalPropertyData; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定のゾーン設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定のゾーン設定。
		/// </value>
		public ZoneSetting ZoneSetting { get { ZoneSetting value = this.database.ZoneSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の電気分電盤制御用形番区分設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の電気分電盤制御用形番区分設定。
		/// </value>
		public ElectricBoardTypeSetting ElectricBoardTypeSetting { get { ElectricBoardTypeSetting value = this.database.ElectricBoardTypeSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の電気分電盤管理情報の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の電気分電盤管理情報。
		/// </value>
		public ElectricBoardManagementInfo ElectricBoardManagementInfo { get { ElectricBoardManagementInfo value = this.database.ElectricBoardManagementInfo; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の排煙設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の排煙設定。
		/// </value>
		public SmokeExhaustAreaSetting SmokeExhaustAreaSetting { get { SmokeExhaustAreaSetting value = this.database.SmokeExhaustAreaSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の開口判定のチェックモード可否の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の開口判定のチェックモード可否。
		/// </value>
		public virtual bool CheckMode { get { bool value = this.database.CheckMode; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// プロジェクト設定の点検設定の参照を取得します。
		/// </summary>
		/// <value>
		/// プロジェクト設定の点検設定。
		/// </value>
		public virtual CheckModeSetting CheckModeSetting { get { CheckModeSetting value = this.database.CheckModeSetting; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// アクティブな領域管理の参照を取得します。
		/// </summary>
		/// <value>
		/// アクティブな領域管理。
		/// </value>
		public DrawingPanel CurrentDrawingPanel { get { DrawingPanel value = this.database.CurrentDrawingPanel; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 選択されたレイアウトの参照を取得します。
		/// </summary>
		/// <value>
		/// 選択されたレイアウトの参照。
		/// </value>
		public Layout CurrentLayout { get { Layout value = this.database.CurrentLayout; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// アクティブなビューポートの参照を取得します。
		/// </summary>
		/// <value>
		/// アクティブなビューポートの参照。
		/// </value>
		public Viewport CurrentViewport { get { Viewport value = this.database.CurrentViewport; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 選択されたレイアウトの番号を取得します。
		/// </summary>
		/// <value>
		/// 選択されたレイアウトの番号。
		/// </value>
		public uint CurrentLayoutID { get { uint value = this.database.CurrentLayoutID; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// アクティブなビューポートの番号を取得します。
		/// </summary>
		/// <value>
		/// アクティブなビューポートの番号。
		/// </value>
		public uint CurrentViewportID { get { uint value = this.database.CurrentViewportID; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// 干渉対象エンティティ選択領域の参照を取得します。
		/// </summary>
		/// <value>
		/// 干渉対象エンティティ選択領域の参照。
		/// </value>
		public InterferencePanel InterferencePanel { get { InterferencePanel value = this.database.InterferencePanel; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// シミュレーション対象エンティティに指定するエンティティ選択領域の参照を取得します。
		/// </summary>
		/// <value>
		/// シミュレーション対象エンティティに指定するエンティティ選択領域の参照。
		/// </value>
		public SimulationPanel SimulationPanel { get { SimulationPanel value = this.database.SimulationPanel; GC.KeepAlive(this); return value; } }

		/// <summary>
		/// マーキング対象エンティティ選択領域の参照を取得します。
		/// </summary>
		/// <value>
		/// マーキング対象エンティティ選択領域の参照。
		/// </value>
		public MarkerPanel MarkerPanel { get { MarkerPanel value = this.database.MarkerPanel; GC.KeepAlive(this); return value; } }

		#endregion

		#region メソッド

		/// <summary>
		/// Rebro to goのスクリプトの為のパラメータを取得します
		/// </summary>
		public virtual void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
		{

		}

		#region 内部メソッド

		/// <summary>
		/// 連携しているエンティティがノーティファイを行うと通知する処理を実行します。
		/// </summary>
		private void ChangedLinkageEntity(DbEntity senderEntity)
		{
			if (this.linkageItems != null)
			{
				// The items are copied to an array first because NotifyLinkage overrides may add
				// or remove linkage items while the loop runs.
				LinkageItem[] linkageItems = this.linkageItems.ToArray();
				for (int index = 0; index < linkageItems.Length; index++)
				{
					LinkageItem linkageItem = linkageItems[index];
					if (linkageItem.ID == senderEntity.id)
					{
						this.NotifyLinkage(linkageItem.Name, senderEntity, linkageItem.Parameter1, linkageItem.Parameter2);
						// After each matching item, processing stops if the entity is Normal,
						// Delete or Backup. In any other state, such as Edit or Create, later
						// items from the same sender are notified too.
						switch (this.state)
						{
							case EntityStatus.Normal:
							case EntityStatus.Delete:
							case EntityStatus.Backup:
								GC.KeepAlive(this);
								return;
						}
					}
				}
			}
		}

		/// <summary>
		/// 連携しているエンティティが削除時に通知を行うと通知する処理を実行します。
		/// </summary>
		private void DeletedLinkageEntity(DbEntity senderEntity)
		{
			if (this.linkageItems != null)
			{
				LinkageItem[] linkageItems = this.linkageItems.ToArray();
				for (int index = 0; index < linkageItems.Length; index++)
				{
					LinkageItem linkageItem = linkageItems[index];
					if (linkageItem.ID == senderEntity.id)
					{
						this.NotifyDeletedLinkage(linkageItem.Name, senderEntity, linkageItem.Parameter1, linkageItem.Parameter2);
						switch (this.state)
						{
							case EntityStatus.Normal:
							case EntityStatus.Delete:
							case EntityStatus.Backup:
								GC.KeepAlive(this);
								return;
						}
					}
				}
				// Reached only when no early return fired. Every item pointing at the deleted
				// sender is dropped, with a backup before each removal, and index-- revisits the
				// slot the next item shifts into.
				for (int index = 0; index < this.linkageItems.Count; index++)
				{
					if (this.linkageItems[index].ID == senderEntity.id)
					{
						this.Backup();
						this.linkageItems.RemoveAt(index--);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// エンティティの連携リストに有効なエンティティの番号を追加する処理を実行します。
		/// </summary>
		private void AddLinked(uint entityID)
		{
			// Records that entity entityID reads from this one. Duplicates are ignored so each
			// reader appears once, and Backup runs only when the list actually grows.
			if (this.linkedEntities == null) this.linkedEntities = new List<uint>();
			foreach (uint value in this.linkedEntities) {
				if (value == entityID) { GC.KeepAlive(this); return; }
			}
			this.Backup();
			this.linkedEntities.Add(entityID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンティティの連携リストから有効なエンティティの番号を削除する処理を実行します。
		/// </summary>
		private void DeleteLinked(uint entityID)
		{
			if (this.linkedEntities != null) {
				// Every occurrence of the id is removed; index-- keeps the loop on the slot the
				// next element moves into.
				for (int index = 0; index < this.linkedEntities.Count; index++) {
					if (this.linkedEntities[index] == entityID) {
						this.Backup();
						this.linkedEntities.RemoveAt(index--);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 連携しているエンティティの参照に対して変更する通知を行います。
		/// </summary>
		internal void NotifyLinked()
		{
			// The flag is cleared before any reader is called. Readers are then found by id, and
			// ids that no longer resolve in the database are skipped.
			this.notifyLinked = false;
			if (this.linkedEntities != null) {
				// A snapshot of the reader ids is walked, so readers that change this entity's
				// links during the call do not disturb the loop.
				uint[] linkids = this.linkedEntities.ToArray();
				for (int index = 0; index < linkids.Length; index++) {
					uint entityId = linkids[index];
					DbEntity linkEntity = this.database.FindEntity(entityId);
					GC.KeepAlive(this);
					if (linkEntity != null) {
						linkEntity.ChangedLinkageEntity(this);
					}
				}
			}
		}

		/// <summary>
		/// 連携しているエンティティの参照に対して削除をした通知を行います。
		/// </summary>
		internal void NotifyDeletedLinked()
		{
			this.notifyLinked = false;
			if (this.linkedEntities != null) {
				uint[] linkids = this.linkedEntities.ToArray();
				for (int index = 0; index < linkids.Length; index++) {
					uint entityId = linkids[index];
					DbEntity linkEntity = this.database.FindEntity(entityId);
					GC.KeepAlive(this);
					if (linkEntity != null) {
						linkEntity.DeletedLinkageEntity(this);
					}
				}
			}
			// After telling its readers, the entity withdraws itself from the linkedEntities of
			// every source it reads from, so those sources stop listing it.
			if (this.linkageItems != null) {
				foreach (LinkageItem item in this.linkageItems) {
					DbEntity linkEntity = this.database.FindEntity(item.ID);
					GC.KeepAlive(this);
					if (linkEntity != null) {
						linkEntity.DeleteLinked(this.id);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 現在のエンティティの参照を複製したエンティティの参照を作成して返します。
		/// </summary>
		/// <returns>複製したエンティティの参照。</returns>
		internal DbEntity Clone(CopyHiddenLinesMode mode)
		{
			DbEntity clone = this.Clone();
			switch (mode)
			{
				case CopyHiddenLinesMode.Move:
					// Move hands the dictionary to the clone and clears this entity's own and
					// viewport-bar dictionaries. Afterwards only the clone holds the hidden lines.
					clone.hiddenLinesDictionary = this.hiddenLinesDictionary;
					this.hiddenLinesDictionary = null;
					this.hiddenLinesDictionaryOfViewportBar = null;
					break;
				// Shared leaves both entities pointing at one dictionary instance, so a change
				// through either one is seen by both.
				case CopyHiddenLinesMode.Shared:
					clone.hiddenLinesDictionary = this.hiddenLinesDictionary;
					break;
				// Clone gives the copy its own dictionary. None and External leave whatever the
				// subclass Clone produced.
				case CopyHiddenLinesMode.Clone:
					if (this.hiddenLinesDictionary != null) clone.hiddenLinesDictionary = this.hiddenLinesDictionary.Clone(); else clone.hiddenLinesDictionary = null;
					break;
			}
			GC.KeepAlive(this);
			return clone;
		}

		/// <summary>
		/// 他のエンティティの参照からすべての情報をこのエンティティの参照にコピーする処理を実行します。
		/// </summary>
		/// <param name="sourceEntity">作成元になるエンティティの参照。</param>
		public virtual void Copy(DbEntity sourceEntity)
		{
			// The target's existing list objects are reused and refilled rather than replaced, and
			// a null source list makes the target null too.
			if (sourceEntity.linkedEntities == null) this.linkedEntities = null;
			else
			{
				List<uint> targetList = this.linkedEntities;
				if (targetList == null) this.linkedEntities = new List<uint>();
				else targetList.Clear();
				this.linkedEntities.AddRange(sourceEntity.linkedEntities);
			}
			if (sourceEntity.linkageItems == null) this.linkageItems = null;
			else
			{
				List<LinkageItem> targetList = this.linkageItems;
				if (targetList == null) this.linkageItems = new List<LinkageItem>();
				else targetList.Clear();
				// AddRange copies references, so both entities hold the same LinkageItem objects
				// afterwards. ReplacedEntityID replaces an item with a copy before it changes the
				// item's ID.
				this.linkageItems.AddRange(sourceEntity.linkageItems);
			}
			// The id is not copied, so the target keeps its own entity number; CopyByCopyPaste
			// copies both.
			this.guid = sourceEntity.guid;
		}

		/// <summary>
		/// 他のエンティティの参照からすべての情報をこのエンティティの参照にコピーする処理を実行します。
		/// </summary>
		/// <param name="sourceEntity">作成元になるエンティティの参照。</param>
		/// <param name="mode">コピーのモード。</param>
		internal void Copy(DbEntity sourceEntity, CopyHiddenLinesMode mode)
		{
			// Links and GUID come first through the virtual Copy, so subclass data is copied
			// before the hidden lines are settled.
			this.Copy(sourceEntity);
			switch (mode)
			{
				// Move takes the source's dictionary and clears it on the source, and it drops
				// this entity's viewport-bar dictionary.
				case CopyHiddenLinesMode.Move:
					this.hiddenLinesDictionary = sourceEntity.hiddenLinesDictionary;
					this.hiddenLinesDictionaryOfViewportBar = null;
					sourceEntity.hiddenLinesDictionary = null;
					break;
				case CopyHiddenLinesMode.Shared:
					this.hiddenLinesDictionary = sourceEntity.hiddenLinesDictionary;
					break;
				case CopyHiddenLinesMode.Clone:
					HiddenLinesDictionary clone = sourceEntity.hiddenLinesDictionary;
					if (clone != null) this.hiddenLinesDictionary = clone.Clone(); else this.hiddenLinesDictionary = null;
					break;
			}
		}

		/// <summary>
		/// Creates an entity from the type's full name in the type's own assembly, which needs a
		/// public parameterless constructor. Any failure, including a type that is not a DbEntity,
		/// shows the exception message and returns null.
		/// </summary>
		internal static DbEntity CreateInstance(Type type)
		{
			DbEntity entity = null;
			try
			{
				entity = (DbEntity)type.Assembly.CreateInstance(type.FullName);
			}
			catch (Exception exc)
			{
				entity = null;
				Application.MessageBox.Show(exc.Message);
			}
			return entity;
		}

		internal static DbEntity CreateInstance(string projectName, string className)
		{
			DbEntity entity;
			const string assemblyNameBase = "ValleLia.Entities";
			string assemblyName;
			// The assembly name is "ValleLia.Entities", optionally with ".projectName" appended,
			// and the class is looked up inside it. Project "Elec" with class "Lamp" resolves to
			// "ValleLia.Entities.Elec.Lamp". Any failure gives null without a message.
			if (String.IsNullOrEmpty(projectName)) assemblyName = assemblyNameBase;
			else
			{
				assemblyName = assemblyNameBase + "." + projectName;
			}
			string instanceName = assemblyName + "." + className;
			entity = null;
			try
			{
				// The as cast gives null for an object that is not an entity, without throwing.
				entity = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, instanceName) as DbEntity;
			}
			catch (Exception)
			{
				entity = null;
			}
			return entity;
		}

		/// <summary>
		/// Builds an assembly-qualified name whose assembly matches the namespace. Project Elec and
		/// class Lamp give ValleLia.Entities.Elec.Lamp, ValleLia.Entities.Elec.
		/// </summary>
		internal static Type GetInstanceType(string projectName, string className)
		{
			string assemblyNameBase;
			if (String.IsNullOrEmpty(projectName)) assemblyNameBase = "ValleLia.Entities";
			else assemblyNameBase = "ValleLia.Entities." + projectName;
			// Type.GetType with this overload returns null when the type or assembly cannot be
			// found, so callers must check for null.
			return Type.GetType(assemblyNameBase + "." + className + ", " + assemblyNameBase);
		}

		/// <summary>
		/// 指定したパーツフォルダオブジェクトへの参照を取得します。
		/// </summary>
		/// <returns>パーツフォルダオブジェクトへの参照。</returns>
		protected PartsFolder GetPartsFolder(string folderFullID)
		{ PartsFolder value = this.database.GetPartsFolder(folderFullID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したパーツフォルダオブジェクトへの参照を取得します。
		/// </summary>
		/// <returns>パーツフォルダオブジェクトへの参照。</returns>
		protected PartsFolder GetPartsFolder(string sheetID, string folderID)
		{ PartsFolder value = this.database.GetPartsFolder(sheetID, folderID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したパーツオブジェクトへの参照を取得します。
		/// </summary>
		/// <returns>パーツオブジェクトへの参照。</returns>
		protected PartsItem GetPartsItem(PartsID partsID)
		{ PartsItem value = this.database.GetPartsItem(partsID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したパーツオブジェクトへの参照を取得します。
		/// </summary>
		/// <returns>パーツオブジェクトへの参照。</returns>
		protected PartsItem GetPartsItem(string fullID)
		{ PartsItem value = this.database.GetPartsItem(fullID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したパーツオブジェクトへの参照を取得します。
		/// </summary>
		/// <returns>パーツオブジェクトへの参照。</returns>
		protected PartsItem GetPartsItem(string sheetID, string folderID, string partsID)
		{ PartsItem value = this.database.GetPartsItem(sheetID, folderID, partsID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定するコードのエンティティの参照を取得します。
		/// </summary>
		/// <param name="type">エンティティの種類</param>
		/// <returns>指定するコードのエンティティの参照。見つからないときは null。</returns>
		protected DbEntity FindEntity(Type type)
		{ DbEntity value = this.database.FindEntity(type); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定する識別番号のエンティティの参照を取得します。
		/// </summary>
		/// <param name="id">取得するエンティティの識別番号。</param>
		/// <returns>指定する識別番号のエンティティの参照。見つからないときは null。</returns>
		protected DbEntity FindEntity(uint id)
		{ DbEntity value = this.database.FindEntity(id); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定する外部データベースの識別番号と識別番号を含んだエンティティの参照を取得します。
		/// </summary>
		/// <param name="externalID">外部データベースの識別番号。</param>
		/// <param name="id">識別番号。</param>
		/// <returns>識別番号を含んだエンティティの参照。見つからないときは null。</returns>
		protected DbEntity FindEntity(uint externalID, uint id)
		{ DbEntity value = this.database.FindEntity(externalID, id); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定するオブジェクトの値と同じ識別番号のエンティティの参照を列挙します。
		/// </summary>
		/// <param name="find">検索で使用する値のオブジェクト。</param>
		/// <returns>検索で見つかったエンティティの参照を含むエンティティリスト。</returns>
		protected DbEntities FindEntities(FindEntities find)
		{ DbEntities value = this.database.FindEntities(find); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したコールバック関数を使い、検索された識別番号のエンティティの参照を列挙します。
		/// </summary>
		/// <param name="callback">識別番号を検索する処理を実行するコールバック関数。</param>
		/// <returns>検索で見つかったエンティティの参照を含むエンティティリスト。</returns>
		protected DbEntities FindEntities(FindEntitiesCallback callback)
		{ DbEntities value = this.database.FindEntities(callback); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したコードの配列に含まれ、除外するコードに含まれないエンティティの参照を取得します。
		/// </summary>
		/// <param name="types">エンティティの種類の配列。</param>
		/// <param name="exclusionTypes">除外するエンティティの種類の配列。使用しないときは null。</param>
		/// <returns>検索で見つかったエンティティの参照を含むエンティティリスト。</returns>
		protected DbEntities FindEntities(Type[] types, Type[] exclusionTypes)
		{ DbEntities value = this.database.FindEntities(types, exclusionTypes); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したコードを含み、除外するコードに含まれないエンティティの参照を取得します。
		/// </summary>
		/// <param name="type">エンティティの種類。</param>
		/// <param name="exclusionTypes">除外するエンティティの種類の配列。使用しないときは null。</param>
		/// <returns>検索で見つかったエンティティの参照を含むエンティティリスト。</returns>
		protected DbEntities FindEntities(Type type, Type[] exclusionTypes)
		{ DbEntities value = this.database.FindEntities(type, exclusionTypes); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定したコードを含むエンティティの参照を取得します。
		/// </summary>
		/// <param name="type">エンティティの種類。</param>
		/// <returns>検索で見つかったエンティティの参照を含むエンティティリスト。</returns>
		protected DbEntities FindEntities(Type type)
		{ DbEntities value = this.database.FindEntities(type); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 全てのエンティティの参照を取得します。
		/// </summary>
		/// <returns>全てのエンティティ。</returns>
		protected DbEntities FindEntities()
		{ DbEntities value = this.database.FindEntities(); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定するエンティティを作成して処理を実行します。
		/// </summary>
		/// <param name="entity">作成するエンティティ。</param>
		/// <returns>作成したエンティティ。</returns>
		protected DbEntity CreateEntity(DbEntity entity)
		{ DbEntity value = this.database.CreateEntity(entity); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定するクラスのエンティティを作成して処理を実行します。
		/// </summary>
		/// <param name="type">作成するエンティティのクラスを表す値。</param>
		/// <returns>作成したエンティティ。</returns>
		protected DbEntity CreateEntity(Type type)
		{ DbEntity value = this.database.CreateEntity(type); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 指定するクラスのエンティティを作成して処理を実行します。
		/// </summary>
		/// <param name="projectName">プロジェクト名。</param>
		/// <param name="className">作成するエンティティのクラス名。</param>
		/// <returns>作成したエンティティ。</returns>
		protected DbEntity CreateEntity(string projectName, string className)
		{ DbEntity value = this.database.CreateEntity(projectName, className); GC.KeepAlive(this); return value; }

		/// <summary>
		/// エンティティをコピーして元のエンティティの参照に基づいめエンティティを生成する機能を実行します。
		/// </summary>
		/// <param name="entities">エンティティの参照が格納されたエンティティリスト。</param>
		/// <param name="info">新規配置で複数あった場合に使用する置き換え情報を保持した置き換え情報</param>
		/// <returns>生成したエンティティの情報。</returns>
		protected DbEntities CreateEntities(DbEntities entities, ReplacedInformation info)
		{ DbEntities value = this.database.CreateEntities(entities, info); GC.KeepAlive(this); return value; }

		/// <summary>
		/// エンティティをコピーして元のエンティティの参照に基づいめエンティティを生成する機能を実行します。
		/// </summary>
		/// <param name="entities">エンティティ情報。情報の中からタイプ情報でコピーを行う属性情報を識別して情報を複製します。</param>
		/// <returns>生成したエンティティの参照。</returns>
		protected DbEntities CreateEntities(DbEntities entities)
		{ DbEntities value = this.database.CreateEntities(entities); GC.KeepAlive(this); return value; }

		/// <summary>
		/// 連携する属性情報を変更して整合性を保つ処理を実行します。
		/// </summary>
		/// <param name="linkedEntityId">連携を行っているエンティティの識別番号。</param>
		/// <param name="oldParameter1">連携要素の入力元文字列。</param>
		/// <param name="newEntityID">新しい連携先の識別番号。</param>
		/// <param name="newParameter1">新しい連携要素の入力先文字列。</param>
		protected void ChangeLinkedItem(uint linkedEntityId, string oldParameter1, uint newEntityID, string newParameter1)
		{
			// Both ends are looked up first. If either the reader or the new source is missing,
			// nothing changes.
			DbEntity linkedEntityTemp = this.database.FindEntity(linkedEntityId);
			GC.KeepAlive(this);
			DbEntity newEntity = this.database.FindEntity(newEntityID);
			GC.KeepAlive(this);
			if (linkedEntityTemp != null && newEntity != null) {
				// Each item on the reader that points at this entity with the old source parameter
				// is re-added under the same name. The new item points at the new entity, carries
				// the new parameter and keeps the old Parameter2. AddLinkageItem puts the
				// replacement at the end of the list, and the count is re-read on every pass.
				for (int linkageIndex = 0; linkageIndex < linkedEntityTemp.CountLinkageItem(); linkageIndex++) {
					LinkageItem linkageItem = linkedEntityTemp.GetLinkageItem(linkageIndex);
					if (linkageItem.ID == this.id) {
						if (linkageItem.Parameter1 == oldParameter1) {
							linkedEntityTemp.DeleteLinkageItem(linkageItem.Name);
							linkedEntityTemp.AddLinkageItem(linkageItem.Name, newEntity, newParameter1, linkageItem.Parameter2);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 連携する属性情報を変更して整合性を保つ処理を実行します。
		/// </summary>
		/// <param name="oldParameter1">連携要素の入力元文字列。</param>
		/// <param name="newEntityID">新しい連携先の識別番号。</param>
		/// <param name="newParameter1">新しい連携要素の入力先文字列。</param>
		protected void ChangeLinkedItem(string oldParameter1, uint newEntityID, string newParameter1)
		{
			// Applies the change to every entity that reads from this one. GetLinkedList returns
			// null when there are no readers.
			List<uint> entities = this.GetLinkedList();
			if (entities != null) {
				foreach (uint id in entities) {
					this.ChangeLinkedItem(id, oldParameter1, newEntityID, newParameter1);
				}
			}
		}

		/// <summary>
		/// 連携する属性情報を変更して整合性を保つ処理を実行します。
		/// </summary>
		/// <param name="oldParameter1">連携要素の入力元文字列。</param>
		/// <param name="newParameter1">連携要素の入力先文字列。</param>
		protected void ChangeLinkedItem(string oldParameter1, string newParameter1)
		{
			// Keeps this entity as the source and only renames the source parameter, for example
			// from Size to Diameter.
			this.ChangeLinkedItem(oldParameter1, this.id, newParameter1);
		}

		/// <summary>
		/// 連携しているエンティティのパラメータ一覧を取得する処理を実行します。
		/// </summary>
		/// <param name="linkedIds">連携エンティティのID一覧。</param>
		/// <param name="linkedParameters">連携エンティティのパラメータ一覧。</param>
		protected void GetLinkedItemParameters(List<uint> linkedIds, StringCollection linkedParameters)
		{
			// Fills the two lists in parallel. For each reader item that points at this entity,
			// the reader's id goes into linkedIds and the item's Parameter1 into linkedParameters
			// at the same position. A reader with two such items appears twice.
			List<uint> entities = this.GetLinkedList();
			if (entities != null) {
				foreach (uint id in entities) {
					DbEntity temp = this.database.FindEntity(id);
					GC.KeepAlive(this);
					if (temp != null) {
						for (int i = 0; i < temp.CountLinkageItem(); ++i) {
							LinkageItem item = temp.GetLinkageItem(i);
							if (item.ID == this.id) {
								linkedIds.Add(temp.id);
								linkedParameters.Add(item.Parameter1);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 画層の参照を取得します。
		/// </summary>
		/// <value>
		/// 画層の参照、または null。
		/// </value>
		protected Layer FindLayer(uint layerID)
		{ Layer value = this.database.Layers.FindLayer(layerID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// レイアウトの参照を取得します。
		/// </summary>
		/// <value>
		/// レイアウトの参照、または null。
		/// </value>
		protected Layout FindLayout(uint layoutID)
		{ Layout value = this.database.Layouts[layoutID]; GC.KeepAlive(this); return value; }

		/// <summary>
		/// ビューポートの参照を取得します。
		/// </summary>
		/// <value>
		/// ビューポートの参照、または null。
		/// </value>
		protected Viewport FindViewport(uint viewportID)
		{ Viewport value = this.database.Viewports[viewportID]; GC.KeepAlive(this); return value; }

		/// <summary>
		/// 現在有効で使用できる見え隠れ線の参照を取得します。
		/// </summary>
		/// <returns>現在有効で使用できる見え隠れ線の参照。</returns>
		protected HiddenLinesDictionary FindHiddenLines()
		{
			// Builds a dictionary of the sets that are current only. A set counts when its No
			// equals the viewport's HiddenLineNo, and viewport bars and auto-hidden-line viewports
			// are skipped. Write saves this result, and the dictionary holds the stored
			// HiddenLines objects, not clones.
			if (this.hiddenLinesDictionary != null && this.database != null) {
				HiddenLinesDictionary dictionary = new HiddenLinesDictionary();
				foreach (Viewport viewport in this.database.Viewports.Values) {
					if ((!viewport.IsViewportBar) && (!viewport.AutoHiddenLine)) {
						HiddenLines target = hiddenLinesDictionary[viewport.ID];
						if (target != null && target.No == viewport.HiddenLineNo) dictionary.Add(viewport.ID, target);
					}
				}
				GC.KeepAlive(this);
				return dictionary;
			}
			// Null without a dictionary or a database. An empty dictionary is returned when no set
			// is current.
			return null;
		}

		/// <summary>
		/// 現在ビューポートに有効で使用できる見え隠れ線の参照を取得します。
		/// </summary>
		/// <returns>現在ビューポートに有効で使用できる見え隠れ線の参照。</returns>
		protected HiddenLines FindHiddenLines(IDrawingSurface drawingSurface)
		{
			// Only viewports carry hidden lines; any other drawing surface gives null.
			Viewport viewport = drawingSurface as Viewport;
			if (viewport == null) return null;
			// An auto-hidden-line viewport supplies its own sets and this entity's are not
			// consulted. Only a Normal entity asks it for one.
			if (viewport.AutoHiddenLine) {
				if (this.IsStatusNormal) {
					HiddenLines dictionaryAutoHiddenLines = viewport.FindAutoHiddenLines(this.ExternalID, this.id);
					if (dictionaryAutoHiddenLines != null) { GC.KeepAlive(this); return dictionaryAutoHiddenLines; }
				}
			}
			else if (viewport.IsViewportBar) {
				if (this.hiddenLinesDictionaryOfViewportBar != null) {
					// Viewport bars use the separate, non-serialized dictionary. As everywhere
					// here, a set whose No differs from the viewport's HiddenLineNo is stale and
					// ignored.
					HiddenLines dictionaryOfViewportBar = this.hiddenLinesDictionaryOfViewportBar[viewport.ID];
					if (dictionaryOfViewportBar != null && dictionaryOfViewportBar.No == viewport.HiddenLineNo) { GC.KeepAlive(this); return dictionaryOfViewportBar; }
				}
			}
			else if (this.hiddenLinesDictionary != null) {
				// Unlike GetHiddenLines, this returns the stored object, not a clone, so changes
				// to it affect the entity.
				HiddenLines dictionary = this.hiddenLinesDictionary[viewport.ID];
				if (dictionary != null && dictionary.No == viewport.HiddenLineNo) { GC.KeepAlive(this); return dictionary; }
			}
			return null;
		}

		/// <summary>
		/// 基本情報の見え線エンティティの参照を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画領域の参照。</param>
		/// <param name="gap">遮へい時のギャップ値。</param>
		/// <returns>基本情報の見え線エンティティの参照。</returns>
		protected HiddenEntity CreateBasicHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			Viewport viewport = drawingSurface as Viewport;
			if (viewport == null) return null;
			if (viewport.IsViewportBar) {
				// On a viewport bar, a type whose opacity setting is 0 gets no hidden entity at
				// all.
				if (Application.EntityTypeOpacitySetting.get_Opacity(TargetEntityType) == 0) { GC.KeepAlive(this); return null; }
			}
			// GetHiddenLines returns a clone, so the HiddenEntity holds its own copy of the stored
			// set.
			HiddenLines hiddenLines = this.GetHiddenLines(viewport);
			HiddenEntity value = new HiddenEntity();
			value.ExternalID = this.ExternalID;
			value.ID = this.id;
			value.Gap = gap;
			// FinishedHiddenLine records whether a current set already exists for this viewport.
			if (hiddenLines != null) {
				value.FinishedHiddenLine = true;
				value.HiddenLines.Add(hiddenLines);
			}
			else value.FinishedHiddenLine = false;
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// エンティティツリーのチェックモード使用時の色を取得します。
		/// </summary>
		/// <param name="color">色</param>
		/// <returns>色が設定されているかどうか</returns>
		protected bool GetEntityTreeCheckModeColor(ref Color color)
		{
			bool result;
			uint colorValue = 0;
			// An external entity's folder color comes from the parent document's entity tree,
			// keyed by its external number. A local entity uses external number 0 in its own
			// document, and a module member is looked up by its module id.
			if (this.IsExternal) {
				uint folderViewID;
				if (this.IsModule) folderViewID = this.ModuleID; else folderViewID = this.id;
				result = this.database.ParentDatabase.Document.EntityTreePanel.GetFolderColor(this.ExternalID, folderViewID, ref colorValue);
			}
			else {
				uint folderViewID;
				if (this.IsModule) folderViewID = this.ModuleID; else folderViewID = this.id;
				result = this.database.Document.EntityTreePanel.GetFolderColor(0, folderViewID, ref colorValue);
			}
			// colorValue is read as ARGB, so 0xFF00FF00 gives opaque green. Without a folder color
			// the result is Color.Empty.
			if (!result) color = Color.Empty;
			else color = Color.FromArgb((int)colorValue);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 外部参照の状態を表す値を取得します。
		/// </summary>
		/// <param name="externalID">外部参照のエンティティの識別番号。</param>
		/// <returns>外部参照の状態を表す値。</returns>
		protected ExternalReferenceStatus GetExternalReferenceStatus(uint externalID)
		{ ExternalReferenceStatus value = this.database.GetExternalReferenceStatus(externalID); GC.KeepAlive(this); return value; }

		/// <summary>
		/// エンティティの見え隠れ線情報をコピーします。
		/// </summary>
		/// <param name="sourceViewportID">元のビューポートID</param>
		/// <param name="copyViewportID">コピー後のビューポートID</param>
		protected void CopyViewportInfoOfEntity(uint sourceViewportID, uint copyViewportID)
		{
			// Delegates to the database with both viewport numbers; this entity's own fields are
			// not touched here.
			this.database.CopyViewportInfoOfEntity(sourceViewportID, copyViewportID);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// バックアップエンティティ側の描画情報を更新します。
		/// </summary>
		public void UpdateDrawEntity()
		{
			// Asks the database to refresh the drawing data kept for this entity's backup.
			this.database.UpdateDrawEntityInBackup(this);
		}
		/// <summary>
		/// 編集用のページに作図するように変更します。
		/// </summary>
		public void DummyEdit()
		{
			// Registers the id in the database's dummy-edit set, which IsDrawEditingColor also
			// consults.
			this.database.AddDummyEditEntity(this.id);
			GC.KeepAlive(this);

		}

		/// <summary>
		/// エンティティを編集状態にして見え隠れ線のデータを上書きする機能を実行します。
		/// </summary>
		public void Backup(BackupHiddenLinesMode backupHiddenLinesMode)
		{
			// Each Backup overload raises the notify flag and asks the database to back the entity
			// up. They pass false as the last argument, whereas BackupNoRubber passes true.
			this.notifyLinked = true;
			this.database.BackupEntity(this, backupHiddenLinesMode, false);
		}

		/// <summary>
		/// エンティティを編集状態にして見え隠れ線のデータを上書きする機能を実行します。
		/// </summary>
		public void Backup([MarshalAs(UnmanagedType.U1)] bool copyHiddenLines)
		{
			this.notifyLinked = true;
			// true maps to BackupHiddenLinesMode.Clone and false to Move; the hidden-line methods
			// below pass true.
			if (copyHiddenLines)
				this.database.BackupEntity(this, BackupHiddenLinesMode.Clone, false);
			else
				this.database.BackupEntity(this, BackupHiddenLinesMode.Move, false);
		}

		/// <summary>
		/// エンティティを編集状態にして見え隠れ線のデータを上書きする機能を実行します。
		/// </summary>
		public void Backup()
		{
			// The plain overload uses Move. It is the one that the link and GUID methods in this
			// class call.
			this.notifyLinked = true;
			this.database.BackupEntity(this, BackupHiddenLinesMode.Move, false);
		}

		/// <summary>
		/// Same as Backup() except that true is passed as the database's last argument.
		/// </summary>
		public void BackupNoRubber()
		{
			this.notifyLinked = true;
			this.database.BackupEntity(this, BackupHiddenLinesMode.Move, true);
		}

		/// <summary>
		/// Does not raise the notify flag; it only passes the container number to the database.
		/// </summary>
		public void BackupContainerID(uint containerID)
		{
			this.database.BackupContainerID(this, containerID);
		}

		/// <summary>
		/// Returns false for an entity without a database instead of throwing.
		/// </summary>
		public bool GetBackupContainerID(ref uint containerID)
		{
			Database db = this.database;
			if (db == null) {
				return false;
			}
			return db.GetBackupContainerID(this, ref containerID);
		}

		/// <summary>
		/// エンティティを編集状態にして、削除フラグを設定する機能を実行します。
		/// </summary>
		public void Delete()
		{
			// The notify flag is raised even when nothing is deleted. Entities already in Delete
			// or Backup state are not deleted again.
			this.notifyLinked = true;
			if (this.state != EntityStatus.Delete && this.state != EntityStatus.Backup) {
				database.DeleteEntity(this.id);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 連携を行う属性情報を追加します (no parameters to pass on).
		/// </summary>
		public void AddLinkageItem(string linkageName, DbEntity entity)
		{
			// Both parameters are null, so the link carries only its name and source id.
			this.AddLinkageItem(linkageName, entity, null, null);
		}

		/// <summary>
		/// 連携を行う属性情報を設定する値を追加する機能を実行します。
		/// </summary>
		/// <param name="linkageName">属性情報を連携する時に指定する名前。</param>
		/// <param name="entity">連携を行うエンティティの参照。</param>
		/// <param name="parameter1">連携要素の入力元文字列。</param>
		/// <param name="parameter2">連携要素の入力先文字列。
		/// NULLを可能とした場合はNULLを許可する文字列、
		/// NULLを可能としなかった場合は作成時の既定値を代入して初期化。</param>
		public void AddLinkageItem(string linkageName, DbEntity entity, string parameter1, string parameter2)
		{
			// A null source entity adds nothing and makes no backup.
			if (entity != null) {
				this.Backup();
				if (this.linkageItems == null) this.linkageItems = new List<LinkageItem>();
				// Any existing item with the same name is removed first. Names therefore stay
				// unique within one entity, and re-adding a name replaces its source.
				this.DeleteLinkageItem(linkageName);
				LinkageItem item = new LinkageItem();
				item.Name = linkageName;
				item.ID = entity.id;
				item.Parameter1 = parameter1;
				item.Parameter2 = parameter2;
				this.linkageItems.Add(item);
				// The reverse link is recorded on the source, so that the source's NotifyLinked
				// reaches this entity.
				entity.AddLinked(this.id);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 連携を行う属性情報を設定する値の名称を差し替える機能を行います。
		/// </summary>
		/// <param name="linkageName">属性情報の名前。</param>
		/// <param name="newLinkageName">新しい連携属性の名前。</param>
		public void RenameLinkageItem(string linkageName, string newLinkageName)
		{
			// Only the first item with the old name is renamed, with a backup just before. Reverse
			// links hold ids, not names, so they are unaffected.
			if (this.linkageItems != null) {
				foreach (LinkageItem item in this.linkageItems) {
					if (item.Name == linkageName) {
						this.Backup();
						item.Name = newLinkageName;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 連携を行う属性情報を設定した値を削除する機能を実行します。
		/// </summary>
		/// <param name="targetID">属性情報を連携する対象のエンティティの識別番号。</param>
		/// <param name="linkageName">属性情報を連携する時に指定する名前。</param>
		public void DeleteLinkageItem(uint targetID, string linkageName)
		{
			// Works on the other entity: on entity targetID, it removes the items that point at
			// this entity and whose Parameter1, not Name, equals linkageName.
			DbEntity temp = this.database.FindEntity(targetID);
			GC.KeepAlive(this);
			if (temp != null) {
				// The count is taken once before the loop and the items are walked from the end,
				// so a removal never shifts an item that is still to be visited. The null check
				// covers an index that GetLinkageItem cannot resolve.
				int count = temp.CountLinkageItem();
				for (int index = count - 1; index >= 0; index--) {
					LinkageItem item = temp.GetLinkageItem(index);
					if (item != null) {
						if (this.id == item.ID && linkageName == item.Parameter1) {
							temp.DeleteLinkageItem(item.Name);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 連携を行う属性情報を設定した値を削除する機能を実行します。
		/// </summary>
		/// <param name="linkageName">属性情報を連携する時に指定する名前。</param>
		public void DeleteLinkageItem(string linkageName)
		{
			// Only the first item with the name is removed. The loop breaks or returns right after
			// Remove, so the foreach never continues over the changed list.
			if (this.linkageItems != null) {
				foreach (LinkageItem linkageItem in this.linkageItems) {
					if (linkageItem.Name == linkageName) {
						this.Backup();
						this.linkageItems.Remove(linkageItem);
						uint id = linkageItem.ID;
						// The source's reverse link to this entity is withdrawn only when no
						// remaining item still points at that source, and id 0 skips this step.
						// Example: items Size and Length both read from entity 7; deleting Size
						// keeps 7's reverse link, and deleting Length next removes it.
						if (id != 0) {
							foreach (LinkageItem item in this.linkageItems) {
								if (item.ID == id) {
									GC.KeepAlive(this);
									return;
								}
							}
							DbEntity temp = this.database.FindEntity(id);
							GC.KeepAlive(this);
							if (temp != null) temp.DeleteLinked(this.id);
							GC.KeepAlive(this);
							return;
						}
						break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 指定したエンティティの識別番号を持つ、連携する属性情報を設定した値を削除する機能を実行します。
		/// </summary>
		/// <param name="targetID">属性情報を連携する対象のエンティティの識別番号。</param>
		/// <remarks>
		/// 連携情報が見つからなかったときには、パラメータには
		/// 空のリンクであるが、存在している情報として処理され再生成
		/// されないように注意してください。
		/// </remarks>
		public void DeleteLinkageItems(uint targetID)
		{
			if (linkageItems != null) {
				// Names are gathered first because DeleteLinkageItem removes from the same list.
				var itemNames = new List<string>();
				foreach (LinkageItem item in linkageItems) {
					if (item.ID == targetID) itemNames.Add(item.Name);
				}
				foreach (string itemName in itemNames) {
					this.DeleteLinkageItem(itemName);
				}
			}
		}

		/// <summary>
		/// 連携を行っている属性情報をすべて削除する機能を実行
		/// </summary>
		public void ClearLinkageItem()
		{
			// Each source's reverse link is withdrawn before the backup and clear. An empty list
			// makes no backup.
			if (this.linkageItems != null) {
				if (this.linkageItems.Count <= 0) GC.KeepAlive(this);
				else {
					foreach (LinkageItem item in this.linkageItems) {
						uint id = item.ID;
						DbEntity temp = this.database.FindEntity(id);
						GC.KeepAlive(this);
						if (temp != null) temp.DeleteLinked(this.id);
					}
					this.Backup();
					this.linkageItems.Clear();
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 連携を行っているの属性情報の総数を取得する機能を実行します。
		/// </summary>
		/// <returns>属性情報の総数。</returns>
		public int CountLinkageItem()
		{
			// A null list counts as 0, consistent with GetLinkageItem(int), which then returns
			// null for any index.
			if (this.linkageItems == null) return 0;
			int value = this.linkageItems.Count;
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 連携を行う属性情報を設定した値を含んでいるかの値を取得する処理を実行します。
		/// </summary>
		/// <param name="linkageName">調べる属性情報の名前。</param>
		/// <returns>属性情報を含んでいる場合は <c>true</c> 。それ以外は <c>false</c> 。</returns>
		public bool ContainsLinkageItem(string linkageName)
		{
			if (this.linkageItems == null) return false;
			foreach (LinkageItem item in this.linkageItems) {
				if (item.Name == linkageName) { GC.KeepAlive(this); return true; }
			}
			return false;
		}

		/// <summary>
		/// 連携を行う属性情報を設定した値を指定して取得する機能を実行します。
		/// </summary>
		/// <param name="linkageName">使用する属性情報の名前。</param>
		/// <returns>属性情報の参照。</returns>
		public LinkageItem GetLinkageItem(string linkageName)
		{
			if (this.linkageItems == null) return null;
			foreach (LinkageItem item in this.linkageItems) {
				if (item.Name == linkageName) {
					// Returns a copy, so editing the result does not change the stored item. The
					// first item with the name wins.
					LinkageItem linkageItem = new LinkageItem();
					linkageItem.Name = item.Name;
					linkageItem.ID = item.ID;
					linkageItem.Parameter1 = item.Parameter1;
					linkageItem.Parameter2 = item.Parameter2;
					GC.KeepAlive(this);
					return linkageItem;
				}
			}
			return null;
		}

		/// <summary>
		/// 連携を行う属性情報を設定した値を指定して取得する機能を実行します。
		/// </summary>
		/// <param name="index">属性情報のインデックス。</param>
		/// <returns>属性情報の参照。</returns>
		public LinkageItem GetLinkageItem(int index)
		{
			if (this.linkageItems == null) return null;
			// An out-of-range index gives null rather than throwing.
			if (index >= 0 && index < this.linkageItems.Count) {
				LinkageItem item = this.linkageItems[index];
				LinkageItem linkageItem = new LinkageItem();
				linkageItem.Name = item.Name;
				linkageItem.ID = item.ID;
				linkageItem.Parameter1 = item.Parameter1;
				linkageItem.Parameter2 = item.Parameter2;
				GC.KeepAlive(this);
				return linkageItem;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 連携を行っている属性情報をすべて取得する機能を実行します。
		/// </summary>
		/// <returns>属性情報のリスト。</returns>
		public List<LinkageItem> GetLinkageItems()
		{
			// Always returns a list, empty when there are no items, and each element is a copy.
			List<LinkageItem> list = new List<LinkageItem>();
			if (this.linkageItems != null && this.linkageItems.Count > 0) {
				foreach (LinkageItem item in this.linkageItems) {
					LinkageItem linkageItem = new LinkageItem();
					linkageItem.Name = item.Name;
					linkageItem.ID = item.ID;
					linkageItem.Parameter1 = item.Parameter1;
					linkageItem.Parameter2 = item.Parameter2;
					list.Add(linkageItem);
				}
				GC.KeepAlive(this);
				return list;
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// 連携を行っているかの値を取得する機能を実行します。
		/// </summary>
		/// <returns>連携を行っている場合は <c>true</c> 。それ以外は <c>false</c> 。</returns>
		public bool IsLinked()
		{
			// True when at least one other entity reads from this one.
			if (this.linkedEntities == null) return false;
			bool value = (this.linkedEntities.Count > 0);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 連携しているエンティティの識別番号のリストを取得する機能を実行します。
		/// </summary>
		/// <returns>エンティティの識別番号のリスト。</returns>
		/// <remarks>
		/// 取得操作は高コストなので頻繁な利用はできる限り避けてください。
		/// </remarks>
		public List<uint> GetLinkedList()
		{
			// Returns a fresh copy of the reader ids, or null when the list was never created. An
			// existing empty list gives an empty copy.
			List<uint> list = new List<uint>();
			if (list != null) {
				List<uint> temp = this.linkedEntities;
				if (temp != null) {
					foreach (uint item in temp) { list.Add(item); }
					GC.KeepAlive(this);
					return list;
				}
			}
			return null;
		}

		/// <summary>
		/// 存在する連携のみにする処理を実行します。
		/// </summary>
		public void DeleteLinkNotExist()
		{
			// Keeps only links whose ids the database still contains. Each list is replaced, with
			// a backup, only when something was dropped, so an intact entity is left untouched.
			if (this.linkageItems != null) {
				var newItems = new List<LinkageItem>();
				foreach (LinkageItem linkItem in this.linkageItems) {
					if (this.database.ContainsEntity(linkItem.ID)) {
						newItems.Add(linkItem);
					}
				}
				if (this.linkageItems.Count != newItems.Count) {
					this.Backup();
					this.linkageItems = newItems;
				}
			}
			if (this.linkedEntities != null) {
				var newLinks = new List<uint>();
				foreach (uint linkedId in this.linkedEntities) {
					if (this.database.ContainsEntity(linkedId)) {
						newLinks.Add(linkedId);
					}
				}
				if (this.linkedEntities.Count != newLinks.Count) {
					this.Backup();
					this.linkedEntities = newLinks;
				}
			}
		}

		/// <summary>
		/// パラメータリンクの機能で連携を行う属性情報を設定する値を追加する機能を実行します。
		/// </summary>
		/// <param name="parameterName">属性情報を連携する対象のエンティティのパラメータ名。</param>
		/// <param name="linkEntity">連携を行うエンティティの参照。</param>
		/// <param name="linkParameterName">連携を行うエンティティの属性情報名。</param>
		public void AddLinkageItemOfParameterLink(string parameterName, DbEntity linkEntity, string linkParameterName)
		{
			// Name is ParameterLink. followed by this entity's parameter, Parameter1 is the
			// source's parameter and Parameter2 is this one's. parameterName Size and
			// linkParameterName Diameter give item ParameterLink.Size with P1 Diameter and P2
			// Size.
			this.AddLinkageItem(ParameterLink + parameterName, linkEntity, linkParameterName, parameterName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータリンクの機能で連携を行う属性情報を設定する値を削除する機能を実行します。
		/// </summary>
		/// <param name="parameterName">属性情報を連携する時に指定する名前。</param>
		public void DeleteLinkageItemOfParameterLink(string parameterName)
		{
			// Uses the same prefix as the add method, so the parameter name alone identifies the
			// item.
			this.DeleteLinkageItem(ParameterLink + parameterName);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータリンクの機能で連携を行っている属性情報をすべて削除する機能を実行します。
		/// </summary>
		public void ClearLinkageItemOfParameterLink()
		{
			// The names come from a newly built collection, so deleting items while walking the
			// names does not disturb the enumeration.
			foreach (string name in this.GetLinkageParameterNamesOfParameterLink()) {
				this.DeleteLinkageItemOfParameterLink(name);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータリンクの機能の連携情報を取得します。
		/// </summary>
		public LinkageItem GetLinkageItemOfParameterLink(string parameterName)
		{
			LinkageItem value = this.GetLinkageItem(ParameterLink + parameterName);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// パラメータリンクの機能で連携を行っている連携先のパラメータの名前一覧を取得する機能を実行
		/// </summary>
		public StringCollection GetLinkageParameterNamesOfParameterLink()
		{
			StringCollection list = new StringCollection();
			if (this.linkageItems != null) {
				foreach (LinkageItem item in this.linkageItems) {
					// Parameter2 holds this entity's parameter name, which is what
					// DeleteLinkageItemOfParameterLink expects.
					if (item.Name.StartsWith(ParameterLink)) {
						list.Add(item.Parameter2);
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// このエンティティが持つ連携する値を再通知します。
		/// </summary>
		public void ReNewLinkedParameters()
		{
			// Values are pulled again only in a state other than Normal, Delete or Backup; those
			// three return at once.
			switch (this.state)
			{
				case EntityStatus.Normal:
				case EntityStatus.Delete:
				case EntityStatus.Backup: return;
			}
			// Each item goes to NotifyLinkage with its current source, as if that source had just
			// changed. Sources that no longer exist are skipped.
			if (this.linkageItems != null) {
				foreach (LinkageItem item in this.linkageItems) {
					uint id = item.ID;
					DbEntity senderEntity = this.database.FindEntity(id);
					GC.KeepAlive(this);
					if (senderEntity != null) this.NotifyLinkage(item.Name, senderEntity, item.Parameter1, item.Parameter2);
				}
			}
		}

		/// <summary>
		/// For each entity that reads from this one, captures its items whose name starts with
		/// DragPoint and that point at this entity. The point value of Parameter1 at call time is
		/// stored with each item, and UpdateMeasureLinkItems compares against it later.
		/// </summary>
		public MeasureLinkItems GetMeasureLinkItems()
		{
			MeasureLinkItems value = new MeasureLinkItems();
			string parameter = null;
			List<uint> linkedIDs = this.GetLinkedList();
			if (linkedIDs != null) {
				foreach (uint measureID in linkedIDs) {
					DbEntity measureEntity = this.database.FindEntity(measureID);
					GC.KeepAlive(this);
					if (measureEntity != null) {
						for (int i = 0; i < measureEntity.linkageItems.Count; ++i) {
							LinkageItem linkItem = measureEntity.linkageItems[i];
							if (linkItem.ID == this.id && linkItem.Name.StartsWith("DragPoint")) {
								MeasureLinkItem item = new MeasureLinkItem();
								item.MeasureID = measureID;
								item.TargetID = this.id;
								item.Name = linkItem.Name;
								item.Parameter1 = linkItem.Parameter1;
								item.Parameter2 = linkItem.Parameter2;
								parameter = "";
								// When the parameter cannot be read, the item keeps its default
								// Point.
								if (this.GetParameter(linkItem.Parameter1, ref parameter)) {
									Point point = Point.Parse(parameter);
									item.Point = point;
								}
								value.Add(item);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// For each saved item, a non-empty parameter from GetNewParameterOfMeasureLink re-adds the
		/// link under the same name, replacing the old item. An empty one puts the item in the
		/// result and, when it targeted this entity, removes the link from the measuring entity.
		/// </summary>
		public MeasureLinkItems UpdateMeasureLinkItems(MeasureLinkItems items)
		{
			MeasureLinkItems remainItems = new MeasureLinkItems();
			foreach (MeasureLinkItem item in items) {
				string parameter = this.GetNewParameterOfMeasureLink(item);
				if (!String.IsNullOrEmpty(parameter)) {
					DbEntity measureEntity = this.FindEntity(item.MeasureID);
					if (measureEntity != null) {
						measureEntity.AddLinkageItem(item.Name, this, parameter, item.Parameter2);
					}
				}
				else {
					remainItems.Add(item);
					if (item.TargetID == this.id) {
						DbEntity measureEntity = this.FindEntity(item.MeasureID);
						if (measureEntity != null) {
							measureEntity.DeleteLinkageItem(item.Name);
						}
					}
				}
			}
			GC.KeepAlive(this);
			return remainItems;
		}

		/// <summary>
		/// In the base rule, a link stays on the same parameter if its point is still near the
		/// saved point; otherwise the result is null. Subclasses can map the link to a different
		/// parameter.
		/// </summary>
		public virtual string GetNewParameterOfMeasureLink(MeasureLinkItem item)
		{
			string parameter = null;
			if (this.GetParameter(item.Parameter1, ref parameter)) {
				Point point = Point.Parse(parameter);
				if (item.Point.IsNear(point)) {
					GC.KeepAlive(this);
					return item.Parameter1;
				}
			}
			return null;
		}

		/// <summary>
		/// Registers this entity with the database for a recall notification.
		/// </summary>
		public void SetRecallNotifyLinkage()
		{
			this.database.SetRecallNotifyLinkage(this);
		}

		/// <summary>
		/// ソースコードタイプで属性情報をリンクさせます。
		/// </summary>
		public void AddLinkageItemOfStringFormat(string stringFormat)
		{
			int index;
			StringCollection originalFormats = new StringCollection();
			StringCollection types = new StringCollection();
			StringCollection texts = new StringCollection();
			StringCollection lefts = new StringCollection();
			StringCollection rights = new StringCollection();
			// DivStringFormat fills five parallel collections. Here the second is read as an
			// entity number, and the first, the original segment text, becomes the link name.
			StringConvert.DivStringFormat(stringFormat, originalFormats, types, texts, lefts, rights);
			for (index = 0; index < originalFormats.Count; index++) {
				// Segments without an original text or a number are skipped. A number that finds
				// no entity adds nothing.
				if (!string.IsNullOrEmpty(originalFormats[index]) && !string.IsNullOrEmpty(types[index])) {
					uint linkEntityID = StringConvert.ToUInt32(types[index]);
					DbEntity linkEntity = this.database.FindEntity(linkEntityID);
					GC.KeepAlive(this);
					if (linkEntity != null) {
						this.AddLinkageItem(originalFormats[index], linkEntity, null, null);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ソースコードタイプで属性情報のリンクを解除します。
		/// </summary>
		public void DeleteLinkageItemOfStringFormat(string stringFormat)
		{
			int index;
			StringCollection originalFormats = new StringCollection();
			StringCollection types = new StringCollection();
			StringCollection texts = new StringCollection();
			StringCollection lefts = new StringCollection();
			StringCollection rights = new StringCollection();
			// Removal needs only the segment text, since that text was the link name when the link
			// was added.
			StringConvert.DivStringFormat(stringFormat, originalFormats, types, texts, lefts, rights);
			for (index = 0; index < originalFormats.Count; index++) {
				if (!string.IsNullOrEmpty(originalFormats[index])) {
					this.DeleteLinkageItem(originalFormats[index]);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定した見え隠れ線の参照を取得します。
		/// </summary>
		/// <param name="viewport">現在の見え隠れ線を作成したビューポートの参照。</param>
		/// <returns>指定した見え隠れ線の参照。</returns>
		public HiddenLines GetHiddenLines(Viewport viewport)
		{
			// Returns a clone of the current set for the viewport, or null when there is none or
			// the set is stale because its No differs from the viewport's HiddenLineNo. Bars and
			// other viewports use separate dictionaries.
			if (viewport.IsViewportBar) {
				HiddenLinesDictionary dictionaryHiddenLinesDictionaryOfViewportBar = this.hiddenLinesDictionaryOfViewportBar;
				if (dictionaryHiddenLinesDictionaryOfViewportBar != null) {
					HiddenLines hiddenLines = dictionaryHiddenLinesDictionaryOfViewportBar[viewport.ID];
					if (hiddenLines != null && hiddenLines.No == viewport.HiddenLineNo) { HiddenLines hiddenLinesValue = hiddenLines.Clone(); GC.KeepAlive(this); return hiddenLinesValue; }
				}
			}
			else {
				HiddenLinesDictionary dictionaryHiddenLinesDictionary = this.hiddenLinesDictionary;
				if (dictionaryHiddenLinesDictionary != null) {
					HiddenLines hiddenLines = this.hiddenLinesDictionary[viewport.ID];
					if (hiddenLines != null && hiddenLines.No == viewport.HiddenLineNo) { HiddenLines hiddenLinesValue = hiddenLines.Clone(); GC.KeepAlive(this); return hiddenLinesValue; }
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 見え隠れ線の参照を設定します。
		/// </summary>
		public void SetHiddenLines(uint viewportID, uint hiddenLineNo, HiddenLines hiddenLines)
		{
			// The viewport number decides which dictionary is used. Bar entries are session-only
			// and change without a backup.
			if (Viewport.IsViewportBarID((int)viewportID)) {
				if (hiddenLines == null) {
					HiddenLinesDictionary dictionaryHiddenLinesDictionaryOfViewportBar = this.hiddenLinesDictionaryOfViewportBar;
					if (dictionaryHiddenLinesDictionaryOfViewportBar != null && dictionaryHiddenLinesDictionaryOfViewportBar.Contains(viewportID)) {
						this.hiddenLinesDictionaryOfViewportBar.Remove(viewportID);
					}
				}
				else {
					if (this.hiddenLinesDictionaryOfViewportBar == null) this.hiddenLinesDictionaryOfViewportBar = new HiddenLinesDictionary();
					// The set is stamped with hiddenLineNo, so lookups treat it as current only
					// while the viewport's HiddenLineNo matches.
					hiddenLines.No = hiddenLineNo;
					this.hiddenLinesDictionaryOfViewportBar.Add(viewportID, hiddenLines);
				}
			}
			else {
				if (hiddenLines == null) {
					HiddenLinesDictionary dictionaryHiddenLinesDictionary = this.hiddenLinesDictionary;
					if (dictionaryHiddenLinesDictionary != null && dictionaryHiddenLinesDictionary.Contains(viewportID)) {
						// A local entity is backed up with cloned hidden lines before the change,
						// while an external one is changed in place.
						if (!this.IsExternal) this.Backup(true);
						this.hiddenLinesDictionary.Remove(viewportID);
					}
				}
				else {
					if (!this.IsExternal) this.Backup(true);
					if (this.hiddenLinesDictionary == null) this.hiddenLinesDictionary = new HiddenLinesDictionary();
					hiddenLines.No = hiddenLineNo;
					this.hiddenLinesDictionary.Add(viewportID, hiddenLines);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定ビューポートの見え隠れ線の参照を削除します。
		/// </summary>
		/// <param name="viewportID">リセットする見え隠れ線が使用されているビューポートの参照。</param>
		/// <returns>リセットに成功したときは true、失敗したときは false。</returns>
		public bool ResetHiddenLines(uint viewportID)
		{
			// Returns true only when a set for the viewport existed and was removed. A missing
			// dictionary or entry gives false and makes no backup.
			bool reset = false;
			if (Viewport.IsViewportBarID((int)viewportID)) {
				HiddenLinesDictionary dictionaryHiddenLinesDictionaryOfViewportBar = this.hiddenLinesDictionaryOfViewportBar;
				if (dictionaryHiddenLinesDictionaryOfViewportBar != null) {
					if (dictionaryHiddenLinesDictionaryOfViewportBar[viewportID] != null) {
						this.hiddenLinesDictionaryOfViewportBar.Remove(viewportID);
						reset = true;
					}
				}
			}
			else {
				HiddenLinesDictionary dictionaryHiddenLinesDictionary = this.hiddenLinesDictionary;
				if (dictionaryHiddenLinesDictionary != null) {
					if (dictionaryHiddenLinesDictionary[viewportID] != null) {
						if (!this.IsExternal) this.Backup(true);
						this.hiddenLinesDictionary.Remove(viewportID);
						reset = true;
					}
				}
			}
			GC.KeepAlive(this);
			return reset;
		}

		/// <summary>
		/// 見え隠れ線の参照を空にする処理を実行します。
		/// </summary>
		public void ResetHiddenLines()
		{
			// A local entity goes through Backup(), which passes BackupHiddenLinesMode.Move to the
			// database, while an external one drops its dictionary directly. The bar dictionary is
			// cleared in either case.
			if (this.hiddenLinesDictionary != null) {
				if (!this.IsExternal) this.Backup();
				else this.hiddenLinesDictionary = null;
			}
			this.hiddenLinesDictionaryOfViewportBar = null;
		}

		/// <summary>
		/// 見え隠れ線の参照をコピーします。
		/// </summary>
		public void RestoreHiddenLines(CopyHiddenLinesMode mode)
		{
			// Takes the dictionary back from the backup entity according to the mode. Without a
			// backup nothing changes, and a backup without hidden lines leaves this entity with
			// none.
			DbEntity backup = this.backup;
			if (backup != null) {
				HiddenLinesDictionary dictionary = backup.hiddenLinesDictionary;
				if (dictionary != null) {
					switch (mode)
					{
						// Move clears the backup's reference, so only this entity holds the
						// dictionary. None and External have no case and change nothing.
						case CopyHiddenLinesMode.Move:
							this.hiddenLinesDictionary = dictionary;
							backup.hiddenLinesDictionary = null;
							break;
						case CopyHiddenLinesMode.Shared:
							this.hiddenLinesDictionary = dictionary;
							break;
						case CopyHiddenLinesMode.Clone:
							this.hiddenLinesDictionary = dictionary.Clone();
							break;
					}
				}
				else this.hiddenLinesDictionary = null;
			}
		}

		/// <summary>
		/// 見え隠れ線の参照を移動する処理を実行します。
		/// </summary>
		public void OffsetHiddenLines(Point vector)
		{
			HiddenLines hiddenLines;
			Viewport viewport;
			CurveInfo curveInfo;
			// Shifts every stored set by the same model-space vector, converted into each
			// viewport's paper space.
			if (this.hiddenLinesDictionary != null) {
				foreach (uint viewportID in this.hiddenLinesDictionary.Dictionary.Keys) {
					viewport = this.database.Viewports[viewportID];
					if (viewport != null) {
						// The vector is multiplied by the viewport's transform and then its scale.
						// With an identity transform and scale 0.01, a vector of (1000, 0, 0)
						// becomes (10, 0, 0).
						Matrix matrix = viewport.TransformMatrix;
						Point temp = vector * matrix * viewport.Scale;
						hiddenLines = this.hiddenLinesDictionary[viewportID];
						if (hiddenLines != null && hiddenLines.Items.Count > 0) {
							foreach (HiddenLine item in hiddenLines.Items) {
								foreach (HiddenLine.Vertexs vertex in item.Items) {
									foreach (HiddenLine.Vertex vertexBuff in vertex) {
										// Vertices hold single-precision points, so the offset is
										// cast down before it is added; arc centers take the
										// double value.
										vertexBuff.Point += (ValleLia.Math.PointF)temp;
									}
									curveInfo = vertex.CurveInfo;
									if (curveInfo != null) {
										curveInfo.Center += temp;
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プロパティ名称より文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyText(PropertyInfo info, string formatName, StringCollection propertyIDs, [MarshalAs(UnmanagedType.U1)] bool propertyDataOnlyGet)
		{
			// A null info gives an empty string.
			if (info == null) return "";

			// When a list of allowed property IDs is given and this ID is not in it, a sibling
			// with the same category and name that is in the list replaces it. For example, with a
			// list holding only Pipe.SizeB and info Pipe.SizeA sharing its category and name,
			// Pipe.SizeB is used.
			if (propertyIDs != null) {
				if (!propertyIDs.Contains(info.ID)) {
					string id = info.Name;
					string category = info.Category;
					foreach (string idChild in Application.PropertyInfos.GetIDs(category, id)) {
						PropertyInfo infoChild = Application.PropertyInfos[idChild];
						if (infoChild != null && infoChild != info) {
							if (propertyIDs.Contains(infoChild.ID)) {
								info = infoChild;
								break;
							}
						}
					}
					// With propertyDataOnlyGet set, a property still outside the list gives an
					// empty string instead of falling back to the original info.
					if (propertyDataOnlyGet) {
						if (!propertyIDs.Contains(info.ID)) {
							GC.KeepAlive(this);
							return "";
						}
					}
				}
			}
			return this.GetPropertyText(info, formatName);
		}

		/// <summary>
		/// プロパティ名称より文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyText(PropertyInfo info, string formatName)
		{
			if (info == null) return "";
			string value = null;
			// The raw value comes from GetParameter under info.ParameterName. Unless
			// NonFormatPropertyText is set, the database formats it with formatName. An unknown
			// parameter or an empty result gives an empty string.
			if (this.GetParameter(info.ParameterName, ref value)) {
				if (!info.NonFormatPropertyText) {
					value = this.database.GetPropertyText(info, formatName, value);
				}
				if (!String.IsNullOrEmpty(value)) {
					GC.KeepAlive(this);
					return value;
				}
			}
			return "";
		}

		/// <summary>
		/// プロパティ名称より文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyText(PropertyInfo info)
		{
			// a is the default format name in every overload that takes none.
			return GetPropertyText(info, "a");
		}

		/// <summary>
		/// プロパティ名称より文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyText(string propertyID, string formatName)
		{
			string value = GetPropertyText(Application.PropertyInfos[propertyID], formatName);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// プロパティ名称より文字列を返す
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyText(string propertyID)
		{
			string formatName = "a";
			string value = GetPropertyText(Application.PropertyInfos[propertyID], formatName);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// The text of a property value as the CSV export writes it: the value in the property's
		/// display format; the value itself for an unknown property.
		/// </summary>
		public virtual string GetPropertyTextForCSVExportFormat(string propertyID, string value)
		{
			// An unknown property returns the raw value, or an empty string for null. A known
			// property is formatted by the database with format a.
			PropertyInfo info = Application.PropertyInfos[propertyID];
			if (info == null) { GC.KeepAlive(this); return value ?? string.Empty; }
			string text = this.database.GetPropertyText(info, "a", value);
			GC.KeepAlive(this);
			return text ?? string.Empty;
		}

		/// <summary>
		/// エンティティをCSVに出力した際のプロパティの文字列を返す機能
		/// </summary>
		/// <returns>文字列</returns>
		public virtual string GetPropertyTextForCSVExport(string propertyID)
		{
			PropertyInfo info;
			string value = null;
			info = Application.PropertyInfos[propertyID];
			if (info == null) { GC.KeepAlive(this); return string.Empty; }
			value = null;
			// A parameter that cannot be read returns an empty string without reaching the virtual
			// formatting method.
			if (!this.GetParameter(info.ParameterName, ref value)) {
				return string.Empty;
			}
			return this.GetPropertyTextForCSVExportFormat(propertyID, value);
		}

		/// <summary>
		/// エンティティをCSVに出力した際のプロパティの文字列を返す機能
		/// （エンティティが持つ中で指定されたプロパティが存在していないと、プロパティを文字列を返さない）
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyTextForCSVExport(StringCollection propertyIDs, GetPropertyIDsArg arg, [MarshalAs(UnmanagedType.U1)] bool nullStrIfEmpty)
		{
			string propertyID = null;
			StringCollection entityPropertyIDs;
			entityPropertyIDs = this.GetPropertyIDs(arg);
			// Load capacity columns match across units. An entity with KVA also matches a VA
			// column and the reverse, and the same holds for W and KW. Only one of each pair is
			// added, so the first branch wins when both are present.
			if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityKVA")) {
				entityPropertyIDs.Add("ElAppliances.ElLoadCapacityVA");
			}
			else if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityVA")) {
				entityPropertyIDs.Add("ElAppliances.ElLoadCapacityKVA");
			}
			if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityW")) {
				entityPropertyIDs.Add("ElAppliances.ElLoadCapacityKW");
			}
			else if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityKW")) {
				entityPropertyIDs.Add("ElAppliances.ElLoadCapacityW");
			}
			// The first of the entity's own IDs, in its own order, that the requested list
			// contains is the one exported.
			foreach (string id in entityPropertyIDs) {
				if (propertyIDs.Contains(id)) {
					propertyID = id;
					break;
				}
			}
			// When no ID matches, the result is the marker [NULL] if nullStrIfEmpty is set,
			// otherwise an empty string.
			if (propertyID == null) {
				if (nullStrIfEmpty) { GC.KeepAlive(this); return "[NULL]"; }
				else return string.Empty;
			}
			else {
				return this.GetPropertyTextForCSVExport(propertyID);
			}
		}

		/// <summary>
		/// エンティティをCSVに出力した際のプロパティの文字列を返す機能
		/// （エンティティが持つ中で指定されたプロパティが存在していないと、プロパティを文字列を返さない）
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyTextForCSVExport(StringCollection propertyIDs, [MarshalAs(UnmanagedType.U1)] bool nullStrIfEmpty)
		{
			return GetPropertyTextForCSVExport(propertyIDs, new GetPropertyIDsArg(), nullStrIfEmpty);
		}

		/// <summary>
		/// 属性指定の書式設定方法（配管シェーディング情報）
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyTextForShadingRouteInfomation(string stringFormat)
		{
			string value;
			string typeName;
			string modeform = null;
			string unit = null;

			// The document may rewrite the format for this entity before it is split.
			Document document = GetCurrentDocument();
			if (document != null) {
				stringFormat = document.ModifyStringFormatToEntityavailable(this, stringFormat);
			}

			StringCollection originalFormats = new StringCollection();
			StringCollection linkIDs = new StringCollection();
			StringCollection types = new StringCollection();
			StringCollection modeforms = new StringCollection();
			StringCollection texts = new StringCollection();
			// Splitting gives five parallel collections per segment: types holds a property ID,
			// modeforms the format name and texts the output. Segments with no type keep their
			// literal text.
			StringConvert.DivStringFormat(stringFormat, originalFormats, linkIDs, types, modeforms, texts);
			for (int i = 0; i < texts.Count; i++) {
				if (!String.IsNullOrEmpty(types[i])) {
					typeName = types[i];
					// Slope-with-symbol types are read through Route slope properties. The bare
					// symbol type is emptied, so its segment prints nothing.
					if (typeName == "FormatedString.SlopeWithSymbol") { typeName = "Route.Slope"; }
					else if (typeName == "FormatedString.FormatedSlopeWithSymbol") { typeName = "Route.FormatedSlope"; }
					else if (typeName == "FormatedString.FormatedSlopeSymbol") { typeName = ""; }
					if (!String.IsNullOrEmpty(typeName)) {
						PropertyInfo propety = Application.PropertyInfos[typeName];
						if (propety != null) {
							// When the document can express the value relative to the base floor,
							// it supplies the text directly and may update the segment's format;
							// otherwise the normal property text is used.
							if (document != null) {
								modeform = modeforms[i];
								unit = null;
								bool result = document.TryGetValueByRelativeBaseFloor(this, propety, ref modeform, ref unit);
								modeforms[i] = modeform;
								if (result) {
									texts[i] = unit;
									continue;
								}
							}
							texts[i] = GetPropertyText(propety, modeforms[i]);
						}
					}
					else {
						texts[i] = "";
					}
				}
			}

			value = StringConvert.JoinStringFormat(texts);
			// Empty parentheses, half- or full-width, are removed, followed by trailing spaces and
			// spaces before a newline. A result of DN50 () becomes DN50.
			value = value.Replace("()", "");
			value = value.Replace("（）", "");
			value = value.TrimEnd();

			// スペース＋改行を削除
			value = value.Replace(" \n", "\n");
			value = value.Replace(" \r\n", "\r\n");

			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 指定した書式での文字列を取得する
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyTextByFormat(string stringFormat, [MarshalAs(UnmanagedType.U1)] bool propertyDataOnlyGet)
		{
			string value;
			int index;
			StringCollection originalFormats = new StringCollection();
			StringCollection linkIDs = new StringCollection();
			StringCollection types = new StringCollection();
			StringCollection modeforms = new StringCollection();
			StringCollection texts = new StringCollection();
			StringCollection original;
			StringConvert.DivStringFormat(stringFormat, originalFormats, linkIDs, types, modeforms, texts);
			// Property text is limited to this entity's own property IDs. GetPropertyText may
			// therefore switch to a sibling ID or, with propertyDataOnlyGet, blank the segment.
			original = GetPropertyIDs(new GetPropertyIDsArg());
			for (index = 0; index < texts.Count; index++) {
				if (!String.IsNullOrEmpty(types[index])) {
					texts[index] = GetPropertyText(Application.PropertyInfos[types[index]], modeforms[index],
						original, propertyDataOnlyGet);
				}
			}
			value = StringConvert.JoinStringFormat(texts);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 指定した書式での文字列を取得する
		/// </summary>
		/// <returns>文字列</returns>
		public string GetPropertyTextByFormat(string stringFormat)
		{
			// Without the flag, an ID outside the entity's list still falls back to its own info.
			return this.GetPropertyTextByFormat(stringFormat, false);
		}

		/// <summary>
		/// 呼称を取得する処理を実行します（世代管理用）
		/// </summary>
		/// <param name="entityType">エンティティのタイプ</param>
		/// <returns>呼称。</returns>
		public string GetAppellation(string entityType)
		{
			object[] parameters;
			int index;
			EntityInfo entityInfo;
			string[] format;
			string value;
			int count;

			string Appellation = null;
			value = null;
			// Fallbacks for entity 42: without an EntityInfo the result is (42), and an info with
			// no format or an empty one gives its name followed by (42), such as Pipe (42).
			entityInfo = Application.EntityInfos[entityType];
			if (entityInfo != null) {
				format = entityInfo.AppellationFormat;
				if (format != null) {
					count = format.Length;
					// Element 0 of the format is a composite format string and the rest are its
					// arguments. An argument containing a valvavan is a property ID, anything else is a
					// raw parameter name. For { "{0} {1}", "Size", "Common.Annotation" }, "Size"
					// is read through GetParameter.
					if (count >= 2) {
						parameters = new object[count - 1];
						for (index = 1; index < count; index++) {
							if (format[index].IndexOf('.') >= 0) {
								parameters[index - 1] = this.GetPropertyText(entityInfo.AppellationFormat[index]);
							}
							else {
								string key = entityInfo.AppellationFormat[index];
								Appellation = null;
								if (!this.GetParameter(key, ref Appellation)) {
									Appellation = string.Empty;
								}
								parameters[index - 1] = Appellation;
							}
						}
						// A first argument naming an unset pipe or duct, in Japanese, English or
						// Chinese, is replaced by the unset prefix in the same language. Any other
						// first argument is kept.
						if (parameters.Length > 0 && parameters[0] != null) {
							string parameter = parameters[0].ToString();
							if (parameter == "未設定の配管" || parameter == "未設定のダクト") {
								parameters[0] = "未設定の";
							}
							else if (parameter == "Unset pipe" || parameter == "Unset duct") {
								parameters[0] = "Unset ";
							}
							else if (parameter == "未设置配管" || parameter == "未设置风管") {
								parameters[0] = "未设置";
							}
						}
						// The format must not refer past argument count - 1, otherwise
						// string.Format throws a FormatException.
						value = string.Format(entityInfo.AppellationFormat[0], parameters);
					}
					else if (count >= 1) {
						// A one-element format is used as fixed text.
						value = format[0];
					}
					else value = entityInfo.Name + " (" + this.id.ToString() + ")";
				}
				else value = entityInfo.Name + " (" + this.id.ToString() + ")";
			}
			else value = "(" + this.id.ToString() + ")";
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 指定したビューポートに対してエンティティの描画範囲が重なっている値を取得する処理を実行します。
		/// </summary>
		/// <param name="viewport">ビューポートの参照。</param>
		/// <returns>描画範囲が重なっていれば <c>true</c> 。それ以外は <c>false</c> 。</returns>
		/// <remarks>
		/// ビューポート上で隠れ線処理を行っている、クリッピングマスクを適用している
		/// エンティティはこの機能を正しく動作しないことがあります。
		/// </remarks>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DrawRangeIntersectViewport(Viewport viewport)
		{
			bool compare = false;
			// Resets the viewport's draw-entity mode before the test, as GetDrawRangeInfos does
			// for each viewport.
			viewport.CreateDrawEntityMode = CreateDrawEntityMode.None;
			if (!this.IsExternal) {
				if (this.IsDraw(viewport)) {
					RectangleF range = this.GetDrawRange(viewport);
					// A negative width or height marks an entity with no drawable range.
					if (range.Width >= 0 && range.Height >= 0) {
						RectangleF viewportRange;
						// Entities that clip to the margin are tested against the margin range;
						// the base IsMarginClip is true for any viewport.
						if (this.IsMarginClip(viewport)) viewportRange = viewport.MarginRange; else viewportRange = viewport.Range;
						if (viewportRange.IntersectsWith(range)) compare = true;
					}
				}
			}
			else {
				ExternalReferenceSetting.Item setting = this.database.ExternalReferenceSettingItem;
				GC.KeepAlive(this);
				uint viewportID = setting.ReferenceViewportID;
				// BeginExternal switches the viewport to the referenced viewport's settings.
				// EndExternal in finally restores it even if drawing code throws.
				viewport.BeginExternal(this.database.Viewports[viewportID], setting);
				try {
					if (this.IsDraw(viewport)) {
						RectangleF range = this.GetDrawRange(viewport);
						if (range.Width >= 0 && range.Height >= 0) {
							Matrix external = viewport.ToPaperMatrix;
							// The external base point is converted into a paper offset by the
							// paper matrix and the scale, and the range is shifted by it before
							// the test.
							Point basePointTemp = setting.BasePoint * external * viewport.Scale;
							PointF offset = (PointF)basePointTemp;
							range.Offset(offset);
							RectangleF viewportRange;
							if (this.IsMarginClip(viewport)) viewportRange = viewport.MarginRange; else viewportRange = viewport.Range;
							if (viewportRange.IntersectsWith(range)) compare = true;
						}
					}
				}
				finally {
					viewport.EndExternal();
				}
			}
			GC.KeepAlive(this);
			return compare;
		}

		/// <summary>
		///指定したレイアウトのビューポートに対してエンティティの描画範囲が重なっているかを調査して、必要な情報を持たせる。
		/// </summary>
		public Viewport FindDrawRangeIntersectViewport(uint[] layoutIDs)
		{
			// Among intersecting viewports on visible layouts, one with CommonTopPlane beats one
			// without. With equal CommonTopPlane the larger Scale wins, and ties keep the earlier
			// viewport.
			Viewport result = null;
			for (int index = 0; index < layoutIDs.Length; index++) {
				uint layoutID = layoutIDs[index];
				Layout layout = this.database.Layouts[layoutID];
				if (layout != null && layout.TabHide == false) {
					foreach (Viewport viewport in layout.ViewportList.List) {
						if (this.DrawRangeIntersectViewport(viewport)) {
							if (result == null) result = viewport;
							else {
								if ((!result.CommonTopPlane && viewport.CommonTopPlane) || (result.CommonTopPlane == viewport.CommonTopPlane && result.Scale < viewport.Scale))
									result = viewport;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 現在のエンティティが持つデータリンクプロパティ情報IDを
		/// 取得する。
		/// </summary>
		/// <remarks>
		/// プロパティ情報が存在しなかった場合は、空文字列が返却される。
		/// </remarks>
		/// <param name="propetyID">元に引っ掛ける対象のプロパティID</param>
		/// <param name="isIgnoreLoadCapacityUnit">
		/// "ElAppliances.ElLoadCapacityKVA"、"ElAppliances.ElLoadCapacityKW"は、
		/// 位置情報やダクト情報に同等のIDが存在している為、同じように探索する。
		/// </param>
		/// <returns>該当したプロパティ情報のID</returns>
		public string GetDataLinkPropertyIDPerEntity(string propetyID,
			[MarshalAs(UnmanagedType.U1)] bool isIgnoreLoadCapacityUnit)
		{
			GetPropertyIDsArg arg = new GetPropertyIDsArg();
			// IgnoreNonAggregate is passed on to GetPropertyIDs, whose derived versions decide
			// what it excludes.
			arg.IgnoreNonAggregate = true;
			StringCollection entityPropertyIDs = this.GetPropertyIDs(arg);
			if (isIgnoreLoadCapacityUnit) {
				if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityKVA")) {
					entityPropertyIDs.Add("ElAppliances.ElLoadCapacityVA");
				}
				else if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityVA")) {
					entityPropertyIDs.Add("ElAppliances.ElLoadCapacityKVA");
				}
				if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityW")) {
					entityPropertyIDs.Add("ElAppliances.ElLoadCapacityKW");
				}
				else if (entityPropertyIDs.Contains("ElAppliances.ElLoadCapacityKW")) {
					entityPropertyIDs.Add("ElAppliances.ElLoadCapacityW");
				}
			}
			// IDs treated as the same as propetyID are tried in the order GetSameIDs gives them,
			// and the first one this entity has wins.
			foreach (string itemId in Application.PropertyInfos.GetSameIDs(propetyID)) {
				if (entityPropertyIDs.Contains(itemId)) {
					if (itemId.StartsWith("Zone.ZoneProperty_")) {
						// 18 is the length of Zone.ZoneProperty_, so Zone.ZoneProperty_Area maps
						// to Zone.DependZoneProperty_Area.
						const int CutLength = 18;
						string commonStr = itemId.Substring(CutLength);
						string setId = "Zone.DependZoneProperty_" + commonStr;
						GC.KeepAlive(this);
						return setId;
					}
					else {
						GC.KeepAlive(this);
						return itemId;
					}

				}
			}
			GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// 描画処理が行われているか値を取得する機能
		/// </summary>
		/// <param name="viewport">ビューポートのインスタンス</param>
		/// <returns>描画処理が行われていれば <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDrawForExternal(Viewport viewport)
		{
			// A local entity is tested directly. An external one is tested inside a
			// BeginExternal/EndExternal pair on the referenced viewport.
			if (!this.IsExternal)
				return this.IsDraw(viewport);
			ExternalReferenceSetting.Item item = this.database.ExternalReferenceSettingItem;
			GC.KeepAlive(this);
			byte result;
			uint viewportID = item.ReferenceViewportID;
			viewport.BeginExternal(this.database.Viewports[viewportID], item);
			try {
				GC.KeepAlive(this);
				result = IsDraw(viewport) ? (byte)1 : (byte)0;
			}
			finally {
				viewport.EndExternal();
			}
			return result != 0;
		}

		/// <summary>
		/// エンティティツリーで関連性を持たせるエンティティを検索して取得する処理を実行します。
		/// </summary>
		/// <returns>エンティティの識別キー一覧。</returns>
		/// <remarks>
		/// 自分自身のエンティティが含まれてくるため対象から除外してください。
		/// </remarks>
		public virtual EntityKeys GetEntityTreeRelatedEntityKeys()
		{
			// The base entity has no related keys. Subclass results may include the entity's own
			// key.
			return new EntityKeys();
		}

		/// <summary>
		/// チェックする処理を実行します。
		/// </summary>
		public virtual void DebugValidate(StringCollection errs)
		{ }

		/// <summary>
		/// チェックする処理を実行します。
		/// </summary>
		/// <returns>検証エラーがあるときは <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DebugValidate()
		{
			// Returns true when the validating override reported errors. It first writes a header
			// with the id in hex and decimal, so id 255 gives 0x000000FF(255), and then the error
			// lines.
			StringCollection errs = new StringCollection();
			this.DebugValidate(errs);
			if (errs.Count == 0) { GC.KeepAlive(this); return false; }
			uint id = this.id;
			Application.Message.Normal(string.Format("検証エラー 0x{0:X8}({1}) {2}",
				id, id, this.EntityName));
			Application.Message.Normal(errs);
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 旧データの場合はGUIDを交換する際キーとなるGUIDを取得する。
		/// </summary>
		/// <param name="guid">取得できた場合に代わりに使用されるGUID</param>
		/// <returns>交換用のキーがあった場合はtrueが返る</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool TryGetExchangeGUID(ref string guid)
		{
			// An entity with a non-zero external number and a parent database uses the parent's
			// exchange setting instead of its own database's.
			GuidExchangeSetting exchange = this.database.GUIDExchangeSetting;
			if (this.ExternalID > 0 && this.database.ParentDatabase != null) {
				exchange = this.database.ParentDatabase.GUIDExchangeSetting;
			}
			string guidtemp;
			guidtemp = this.guid;
			{
				// The lookup key combines id, external number and the stored guid. On a hit the
				// mapped GUID is written to guid; otherwise guid is left as passed.
				string key = GuidExchangeSetting.CreateExchangeKey(this.id, this.ExternalID, guidtemp);

				if (exchange.Settings.ContainsKey(key)) {
					guid = exchange.Settings[key];
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// エンティティの重なりチェックを行うときに使用する基準点を取得
		/// </summary>
		public virtual PointArray GetBasePointForOverlapEntity()
		{
			//重なりチェックで使用する基準点を返す。必要なEntityへOverrideして下さい
			return new PointArray();
		}

		/// <summary>
		/// エンティティの重なりチェックで基本的な距離だけでなく、頂点数が一致しているかを判定
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNearDesign(DbEntity dbEntity)
		{ return false; }

		/// <summary>
		/// エンティティの重なりチェックを行うときの取得を取得
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{ return false; }

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
		{ return false; }
		#endregion

		/// <summary>
		/// 外部参照ビューポート設定を行います。
		/// </summary>
		/// <param name="viewport">ビューポート。</param>
		/// <remarks>
		/// 終了のメソッドと合わせて使うことで、「EntityKey」から
		/// 変換対照となっている「ExternalBasePoint」を参照することが出来るようになります。
		/// </remarks>
		public void BeginExternalViewport(Viewport viewport)
		{
			// Only external entities change the viewport; local ones leave it as it is.
			// EndExternalViewport has to see the same IsExternal result to restore it.
			if (this.IsExternal) {
				ExternalReferenceSetting.Item setting = this.database.ExternalReferenceSettingItem;
				GC.KeepAlive(this);
				uint viewportID = setting.ReferenceViewportID;
				viewport.BeginExternal(this.database.Viewports[viewportID], setting);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 外部参照ビューポート設定を解除します。
		/// </summary>
		/// <param name="viewport">ビューポート。</param>
		/// <remarks>
		/// 開始のメソッドと合わせて使うことで、「EntityKey」から
		/// 変換対照となっている「ExternalBasePoint」を参照することが出来るようになります。
		/// </remarks>
		public void EndExternalViewport(Viewport viewport)
		{
			if (this.IsExternal) {
				viewport.EndExternal();
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// クリップ切り欠きの対象のエンティティであるかを判定する
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsClipCutEntity(Viewport viewport)
		{
			// Without a clip nothing is cut. An external entity is cut only when the clip targets
			// externals, and then the entity's ClipCutType decides.
			if (viewport.Clip != null) {
				if (this.IsExternal && !viewport.Clip.TargetExternal) {
					GC.KeepAlive(this);
					return false;
				}
				if (viewport.Clip.IsCut(this.ClipCutType)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// External entities report the parent database's document, and an entity without a
		/// database gives null.
		/// </summary>
		public Document GetCurrentDocument()
		{
			Database db = this.database;
			if (db != null) {
				if (db.IsExternal) {
					Document result = this.database.ParentDatabase.Document;
					GC.KeepAlive(this);
					return result;
				}
				else {
					Document result = this.database.Document;
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return null;
		}
		#region プロパティメソッド

		/// <summary>
		/// Decimal text of the id, which GetParameter returns for the name ID; id 42 gives 42.
		/// </summary>
		public virtual string EntityIDForProperty
		{
			get
			{
				uint temp = this.id;
				string result = temp.ToString();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Entity types whose entities must receive database events before this one; null or empty
		/// means no waiting. AddToDatabaseEventEntities and RestoreToDatabaseEventEntities apply
		/// it.
		/// </summary>
		public virtual string[] DependentEntityTypes
		{
			get
			{
				return null;
			}
		}

		public virtual bool PerforatedEntityInShading
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Types without an EntityInfo entry default to Permit.
		/// </summary>
		public virtual HiddenStates.CategoryTypes HiddenCategoryType
		{
			get
			{
				EntityInfo entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo == null) { GC.KeepAlive(this); return HiddenStates.CategoryTypes.Permit; }
				return entityInfo.HiddenCategoryType;
			}
		}

		public virtual bool HideAppellationInToolTipText
		{
			get
			{
				return false;
			}
		}

		public virtual string ToolTipMessage
		{
			get
			{
				return null;
			}
		}

		public virtual string ToolTipIfcName
		{
			get
			{
				return null;
			}
		}

		public virtual uint LayerID
		{
			get
			{
				return 0;
			}
			// An entity without a layer keeps none; Entity overrides both accessors.
			set
			{
			}
		}

		/// <summary>
		/// A null or empty layer name leaves the layer line out of ToolTipText.
		/// </summary>
		public virtual string LayerName
		{
			get
			{
				return null;
			}
		}

		public virtual string LayerGroupName
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// A non-empty layer filename appears in brackets after the layer name in ToolTipText.
		/// </summary>
		public virtual string LayerFilename
		{
			get
			{
				return null;
			}
		}

		public virtual Layer.LayerCategory LayerCategory
		{
			get
			{
				return Layer.LayerCategory.None;
			}
		}

		public virtual bool EnabledBaseFloor
		{
			get
			{
				return false;
			}
		}

		public virtual string BaseFloor
		{
			get
			{
				return null;
			}
			set
			{ }
		}

		/// <summary>
		/// IsModule switches the Target properties and the entity-tree folder id to ModuleType and
		/// ModuleID.
		/// </summary>
		public virtual bool IsModule
		{
			get
			{
				return false;
			}
		}

		public virtual uint ModuleID
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		public virtual bool IsModuleBase
		{
			get
			{
				return false;
			}
		}

		public virtual bool EditingModule
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public virtual string ModuleType
		{
			get
			{
				return null;
			}
		}

		public virtual string ModuleTypeName
		{
			get
			{
				return null;
			}
		}

		public virtual string ModuleToolTipText
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Virtual, so a subclass can replace the whole naming. The base builds the name from the
		/// type's AppellationFormat through GetAppellation.
		/// </summary>
		public virtual string Appellation
		{
			get { return this.GetAppellation(this.EntityType); }
		}

		/// <summary>
		/// Follows the GetAppellation rules applied to PartsSearchName1. A missing info or format
		/// gives an empty string instead of a name with the id.
		/// </summary>
		public virtual string PartsSearchName1
		{
			get
			{
				object[] parameters;
				int index;
				string[] format;
				EntityInfo entityInfo;
				string result;
				int count;
				string PartsSearchName1 = null;
				result = null;
				entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo != null) {
					format = entityInfo.PartsSearchName1;
					if (format != null) {
						count = format.Length;
						if (count >= 2) {
							parameters = new object[count - 1];
							for (index = 1; index < count; index++) {
								if (format[index].IndexOf('.') >= 0) {
									parameters[index - 1] = this.GetPropertyText(entityInfo.PartsSearchName1[index]);
								}
								else {
									string key = entityInfo.PartsSearchName1[index];
									PartsSearchName1 = null;
									if (!this.GetParameter(key, ref PartsSearchName1)) {
										PartsSearchName1 = string.Empty;
									}
									parameters[index - 1] = PartsSearchName1;
								}
							}
							if (parameters.Length > 0 && parameters[0] != null) {
								string parameter = parameters[0].ToString();
								if (parameter == "未設定の配管" || parameter == "未設定のダクト") {
									parameters[0] = "未設定の";
								}
								else if (parameter == "Unset pipe" || parameter == "Unset duct") {
									parameters[0] = "Unset ";
								}
								else if (parameter == "未设置配管" || parameter == "未设置风管") {
									parameters[0] = "未设置";
								}
							}
							result = string.Format(entityInfo.PartsSearchName1[0], parameters);
						}
						else if (count >= 1) {
							result = format[0];
						}
					}
				}
				if (result == null) result = "";
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Same as PartsSearchName1, but using the second search format.
		/// </summary>
		public virtual string PartsSearchName2
		{
			get
			{
				object[] parameters;
				int index;
				string[] format;
				EntityInfo entityInfo;
				string result;
				int count;
				string PartsSearchName2 = null;
				result = null;
				entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo != null) {
					format = entityInfo.PartsSearchName2;
					if (format != null) {
						count = format.Length;
						if (count >= 2) {
							parameters = new object[count - 1];
							for (index = 1; index < count; index++) {
								if (format[index].IndexOf('.') >= 0) {
									parameters[index - 1] = this.GetPropertyText(entityInfo.PartsSearchName2[index]);
								}
								else {
									string key = entityInfo.PartsSearchName2[index];
									PartsSearchName2 = null;
									if (!this.GetParameter(key, ref PartsSearchName2)) {
										PartsSearchName2 = string.Empty;
									}
									parameters[index - 1] = PartsSearchName2;
								}
							}
							if (parameters.Length > 0 && parameters[0] != null) {
								string parameter = parameters[0].ToString();
								if (parameter == "未設定の配管" || parameter == "未設定のダクト") {
									parameters[0] = "未設定の";
								}
								else if (parameter == "Unset pipe" || parameter == "Unset duct") {
									parameters[0] = "Unset ";
								}
								else if (parameter == "未设置配管" || parameter == "未设置风管") {
									parameters[0] = "未设置";
								}
							}
							result = string.Format(entityInfo.PartsSearchName2[0], parameters);
						}
						else if (count >= 1) {
							result = format[0];
						}
					}
				}
				if (result == null) result = "";
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Like GetAppellation but without the unset substitution. A missing info or format gives
		/// an empty string.
		/// </summary>
		public virtual string Annotation
		{
			get
			{
				string value;
				int index;
				string[] format;
				EntityInfo entityInfo;
				int count;
				object[] parameters;
				string Annotation = null;
				value = string.Empty;
				entityInfo = Application.EntityInfos[this.EntityType];
				if (entityInfo != null) {
					format = entityInfo.AnnotationFormat;
					if (format != null) {
						count = format.Length;
						if (count >= 2) {
							parameters = new object[count - 1];
							for (index = 1; index < count; index++) {
								if (format[index].IndexOf('.') >= 0) {
									parameters[index - 1] = this.GetPropertyText(entityInfo.AnnotationFormat[index]);
								}
								else {
									string key = entityInfo.AnnotationFormat[index];
									Annotation = null;
									if (!this.GetParameter(key, ref Annotation)) {
										Annotation = string.Empty;
									}
									parameters[index - 1] = Annotation;
								}
							}
							value = string.Format(entityInfo.AnnotationFormat[0], parameters);
						}
						else if (count >= 1) {
							value = format[0];
						}
					}
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		public virtual int LoadFactor
		{
			get
			{
				return 1;
			}
		}

		public virtual SelectBarType SelectBarType
		{
			get
			{
				return SelectBarType.ExtendedSelection;
			}
		}

		/// <summary>
		/// 探索対象にしない値を取得します。
		/// 属性一覧の探索エンティティ取得時のみの対応です
		/// </summary>
		/// <value>探索対象にしない場合は<c>true</c> それ以外のとき <c>false</c> 。</value>
		public virtual bool NotSearch
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// シェーディング時に探索対象にしない値を取得します。
		/// ビューポートバーに使いたい時のみの対応です
		/// 一部対応できていない機能があります<br/>
		/// シェーディングでリセットボタンを押すと、固定ビューポート他をいくつか開閉しないと
		/// 反映されない、一度表示したエンティティにはビューポートバーは適用されない他
		/// </summary>
		/// <value>探索対象にしない場合は<c>true</c> それ以外のとき <c>false</c> 。</value>
		public virtual bool NotSearchForShadingOfViewportBar
		{
			get
			{
				return false;
			}
		}

		public virtual bool NotFit
		{
			get
			{
				return false;
			}
		}

		public virtual bool NotFitForViewportBar
		{
			get
			{
				return false;
			}
		}

		public virtual bool NotUseLayerBySearchPoint
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// ポイントの探索を行いたい時に特定のエンティティの探索優先順位を域値
		/// (基準はEntityInfo.SearchPointRank.)から置き換え可能
		/// </summary>
		public virtual int SearchPointRank
		{
			get
			{
				//デフォルトは3
				return 3;
			}
		}

		/// <summary>
		/// Comparison mode suppresses the selection color. Otherwise the selected bit, or the
		/// database's dummy selection of this id, turns it on.
		/// </summary>
		public bool IsDrawSelectColor
		{
			get { return !this.DrawingsComparison && ((this.flags >> 1 & 0x01) != 0 || this.database.IsDummySelectEntity(this.id)); }
		}

		/// <summary>
		/// Deleted or edited entities, and ids in the dummy-edit set, use the editing color.
		/// </summary>
		public bool IsDrawEditingColor
		{
			get { return this.IsStatusDelete || this.IsStatusEdit || this.database.IsDummyEditEntity(this.id); }
		}

		public virtual bool UpdateDrawEntityInUpdateDrawLayer
		{
			get
			{
				return false;
			}
		}

		public virtual bool UseIntersectsInIsSearchPoint
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// ビューポートの移動、拡大、ビューポート位置リセット、図面領域外のスクロール終了時に
		/// このエンティティをアップデートするか
		/// </summary>
		public virtual bool UpdateDrawEntityInViewportScroll
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// AutoCAD2004出力時の描画順
		/// マイナス値の時は自動的に図面所属集の総数の値になり、最後方に並ぶ
		/// </summary>
		public virtual int SortNoForExport2D
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// AutoCAD2004出力時の描画順
		/// マイナス値の時は自動的に図面所属集の総数の値になり、最後方に並ぶ
		/// </summary>
		public virtual int PaintSortNoForExport2D
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// AutoCAD3D出力時の描画順
		/// マイナス値の時は自動的に図面所属集の総数の値になり、最後方に並ぶ
		/// </summary>
		public virtual int SortNoForExport3D
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// AutoCAD2004出力時に最後方に配置させるよう指示する
		/// </summary>
		/// <returns>AutoCAD出力時のZ値</returns>
		public virtual double GetZOrderForExport2D(Viewport viewport)
		{
			// The base Z order is the Z of an empty point.
			Point p = Point.Empty;
			GC.KeepAlive(this);
			return p.Z;
		}

		/// <summary>
		/// 属性一覧でツールチップの表示を行う取り込んだページかを判別する際に使います。<br/>
		/// 属性情報一覧の取り込んだページかの判別よりも優先されます。<br/>
		/// ページの判別は見やすさも関係しているので、エンティティの構造を大きく変えた場合場合は<br/>
		/// リクエストにより配慮する可能性があります。
		/// </summary>
		/// <value>取り込んだページの場合<c>null以外の文字列</c>、<c>それ以外はnull</c></value>
		public virtual string GetToolTipMessageForImportFileType()
		{
			return null;
		}

		public virtual bool IsNeedForEntityTreeRecreate
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// コマンド情報の一部を見え消してエンティティを作成する必要があるか取得します
		/// </summary>
		/// <value>見え消し処理を行う場合は true 必要ない場合は false</value>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsHideEntityInCommand(HideEntityInCommandFlags flags)
		{
			return false;
		}

		/// <summary>
		/// ガイドグループに編集権がある場合、編集可能な親エンティティを取得します
		/// </summary>
		/// <value>ガイドグループの編集権がある場合は親エンティティを返し true
		/// 親エンティティでガイドグループの編集権がない場合は自身を返し、true
		/// ガイドグループの編集権はなく、親エンティティのみある場合は自身を返し、false</value>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool TryGetParentGUIDEntity(ref DbEntity entity)
		{
			// The base returns false and leaves entity unchanged, so GUIDForProperty uses this
			// entity's own GUID.
			return false;
		}

		public virtual string DuctShapeType
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Null means this type has no copy-paste clone.
		/// </summary>
		public virtual DbEntity CloneByCopyPaste()
		{
			return null;
		}

		public virtual void CopyByCopyPaste(DbEntity sourceEntity)
		{
			// Unlike Copy, copy-paste carries over the entity number as well as the GUID.
			this.id = sourceEntity.id;
			this.guid = sourceEntity.guid;
		}

		public virtual uint GetContainerID()
		{
			return 0;
		}

		public virtual void RestoreContainerID(uint newContainerID)
		{ }

		/// <summary>
		/// 辞書オブジェクトからプロパティの情報を読み込む処理を実行します。
		/// </summary>
		/// <param name="reader">辞書データリーダーの参照。</param>
		public virtual void Read(DictionaryReader reader)
		{
			// Keys read: ID, GUID, LE.Count with LE.0, LE.1 and so on, LI.Count with LI.n.Name,
			// .ID, .P1 and .P2, and hidden lines under HL. Write produces the same layout.
			reader.ReadUInt32("ID", ref this.id);
			reader.ReadString("GUID", ref this.guid);
			{
				int count = 0;
				// A missing count stays 0, so an entity saved with no list or with an empty one
				// reads back with a null list.
				reader.ReadInt32("LE.Count", ref count);
				if (count > 0) {
					this.linkedEntities = new List<uint>();
					for (int index = 0; index < count; index++) {
						string key = string.Format("LE.{0}", index);
						uint entityID = 0;
						reader.ReadID(key, ref entityID);
						this.linkedEntities.Add(entityID);
					}
				}
				else this.linkedEntities = null;
			}
			{
				int count = 0;
				reader.ReadInt32("LI.Count", ref count);
				if (count > 0) {
					LinkageItem item;
					string key;
					this.linkageItems = new List<LinkageItem>();
					for (int index = 0; index < count; index++) {
						key = string.Format("LI.{0}", index);
						item = new LinkageItem();
						reader.ReadString(key + ".Name", ref item.Name);
						reader.ReadID(key + ".ID", ref item.ID);
						reader.ReadString(key + ".P1", ref item.Parameter1);
						reader.ReadString(key + ".P2", ref item.Parameter2);
						this.linkageItems.Add(item);
					}
				}
				else this.linkageItems = null;
			}
			{
				// The dictionary is assigned before reading and dropped again if nothing was read,
				// so an entity without hidden lines ends up with null.
				HiddenLinesDictionary hidden = new HiddenLinesDictionary();
				this.hiddenLinesDictionary = hidden;
				hidden.Read(reader, "HL.");
				if (this.hiddenLinesDictionary.Count <= 0) this.hiddenLinesDictionary = null;
			}
		}

		/// <summary>
		/// 辞書オブジェクトにプロパティの情報を書き込む処理を実行します。
		/// </summary>
		/// <param name="writer">辞書データライタの参照。</param>
		public virtual void Write(DictionaryWriter writer)
		{
			writer.WriteUInt32("ID", this.id);
			writer.WriteString("GUID", this.guid);
			// A null list writes no count at all, which Read treats the same as zero.
			if (this.linkedEntities != null) {
				string key;
				writer.WriteInt32("LE.Count", this.linkedEntities.Count);
				for (int index = 0; index < this.linkedEntities.Count; index++) {
					key = string.Format("LE.{0}", index);
					writer.WriteID(key, this.linkedEntities[index]);
				}
			}
			if (this.linkageItems != null) {
				string baseKey, name, par1, par2;
				uint entityId;
				writer.WriteInt32("LI.Count", this.linkageItems.Count);
				for (int index = 0; index < this.linkageItems.Count; index++) {
					baseKey = string.Format("LI.{0}", index);
					name = this.linkageItems[index].Name;
					writer.WriteString(baseKey + ".Name", name);
					entityId = this.linkageItems[index].ID;
					writer.WriteID(baseKey + ".ID", entityId);
					par1 = this.linkageItems[index].Parameter1;
					writer.WriteString(baseKey + ".P1", par1);
					par2 = this.linkageItems[index].Parameter2;
					writer.WriteString(baseKey + ".P2", par2);
				}
			}
			// Only current hidden-line sets are written, as FindHiddenLines selects them, and
			// nothing is written when none are current.
			var hidden = this.FindHiddenLines();
			if (hidden != null && hidden.Count > 0) {
				hidden.Write(writer, "HL.");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定する値に対応した設定をプロパティに取得する処理を実行します。
		/// </summary>
		/// <param name="name">プロパティに設定する名前。</param>
		/// <param name="value">設定する値を取得して返します。</param>
		/// <returns>設定できたときは <c>true</c> 。それ以外は <c>false</c> 。</returns>
		/// <remarks>
		/// フレームエンティティ、ページ番号のフレームエンティティで使用されている
		/// 特殊テキストの機能を使用しています。
		/// </remarks>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool GetParameter(string name, ref string value)
		{
			// Unknown names return false and leave value as passed, so derived classes can test
			// their own names and then fall back to this one.
			bool complete = false;
			if (name == "ID") {
				complete = true;
				value = this.EntityIDForProperty;
			}
			else if (name == "EntityCategory") {
				complete = true;
				value = this.EntityCategory;
			}
			else if (name == "EntityName") {
				complete = true;
				value = this.EntityName;
			}
			else if (name == "Appellation") {
				complete = true;
				value = this.Appellation;
			}
			else if (name == "Annotation") {
				complete = true;
				value = this.Annotation;
			}
			else if (name == "ExternalName") {
				complete = true;
				// ExternalName and ExternalBasePoint read the database directly and need one even
				// for local entities.
				string externalName = this.database.ExternalReferenceName;
				GC.KeepAlive(this);
				value = externalName;
			}
			else if (name == "ExternalBasePoint") {
				complete = true;
				Point externalBasePoint = this.ExternalBasePoint;
				value = externalBasePoint.ToString();
			}
			else if (name == "ToolTipText") {
				complete = true;
				value = this.ToolTipText;
			}
			else if (name == "RebroToGoGUID") {
				complete = true;
				value = this.RebroToGoGUID;
			}
			else if (name == "DuctShapeType")
			{
				complete = true;
				value = this.DuctShapeType;
			}
			return complete;
		}

		/// <summary>
		/// 指定する値に対応した設定をプロパティに取得する処理を実行します。
		/// </summary>
		/// <param name="name">プロパティに設定する名前。</param>
		/// <returns>設定できたときは <c>true</c> 。それ以外は <c>false</c> 。</returns>
		public string GetParameter(string name)
		{
			string value = null;
			// An unknown name gives an empty string, which callers cannot tell apart from an empty
			// value.
			if (!this.GetParameter(name, ref value)) value = string.Empty;
			return value;
		}

		/// <summary>
		/// 指定する値の設定を取得する処理を実行します。
		/// </summary>
		/// <param name="name">プロパティに設定する名前。</param>
		/// <param name="value">設定する値。</param>
		/// <returns>設定できたときは <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetParameter(string name, string value)
		{
			// The base accepts no names; derived classes report true for the names they write.
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetPointParameter(string name, string value)
		{
			// value is comma-separated X, Y and Z, and a missing or unparsable part keeps the
			// current coordinate. Value 100 on a point whose current value parses to (5, 6, 7)
			// sets (100, 6, 7). If some part is missing and the current value cannot be read,
			// nothing is set and false is returned.
			string[] values = value.Split(',');
			Point point = new Point();
			bool x = false, y = false, z = false;
			// Double.TryParse uses the current culture, so the decimal separator follows the
			// system setting.
			if (values.Length >= 1) x = Double.TryParse(values[0], out point.X);
			if (values.Length >= 2) y = Double.TryParse(values[1], out point.Y);
			if (values.Length >= 3) z = Double.TryParse(values[2], out point.Z);
			if (!x || !y || !z) {
				string parameter = null;
				if (this.GetParameter(name, ref parameter)) {
					Point buff = Point.Parse(parameter);
					if (!x) point.X = buff.X;
					if (!y) point.Y = buff.Y;
					if (!z) point.Z = buff.Z;
				}
				else { GC.KeepAlive(this); return false; }
			}
			bool result = this.SetParameter(name, point.ToString());
			GC.KeepAlive(this);
			return result;
		}

		public virtual double GetParameterDouble(string name)
		{
			double value;
			string valueString = null;
			this.GetParameter(name, ref valueString);
			value = StringConvert.ToDouble(valueString);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// Null when the name is unknown, the value is empty or it does not parse, so 0 is returned
		/// only for a real zero.
		/// </summary>
		public virtual Double? GetParameterNullableDouble(string name)
		{
			string valueString = null;
			if (this.GetParameter(name, ref valueString)) {
				if (!String.IsNullOrEmpty(valueString)) {
					double buff = 0;
					if (Double.TryParse(valueString, out buff)) {
						GC.KeepAlive(this);
						return buff;
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		public virtual string GetParameterUnit(string name)
		{
			return "";
		}

		/// <summary>
		/// ドキュメントサムネールでのパラメータの比較を行います。
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool CheckParameters(StringCollection errs)
		{
			return true;
		}

		/// <summary>
		/// パラメータリンクの機能で使用できるパラメータの名前一覧を取得します。
		/// </summary>
		public virtual StringCollection GetParameterNamesOfParameterLink()
		{
			return new StringCollection();
		}

		/// <summary>
		/// エンティティ数量確認で使うGUID情報。
		/// Entityが持つGUIDの値を作成する。複数場合は複数取得する。
		/// </summary>
		public StringCollection GetPropertyIDs()
		{
			return GetPropertyIDs(new GetPropertyIDsArg());
		}

		/// <summary>
		/// エンティティが持つパラメータの名称
		/// </summary>
		/// <returns>パラメータ名称のコレクション</returns>
		public virtual StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Appellation and Annotation are always listed. External properties are added only for
			// external entities, and the identification GUID only while that mode is on.
			StringCollection result;
			result = new StringCollection();
			result.Add("Common.Appellation");
			result.Add("Common.Annotation");
			if (this.IsExternal) {
				result.Add("External.ExternalName");
				result.Add("External.ExternalBasePoint");
			}
			if (this.RebroToGoMode) {
				result.Add("Identification.RebroToGoGUID");
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Mirrors GetPropertyIDs: listed IDs are read-only, and anything else, including the
		/// external IDs on a local entity, is None.
		/// </summary>
		public virtual PropertyState GetPropertyState(string propertyID)
		{
			var state = PropertyState.None;
			if (propertyID == "Common.Appellation") {
				state = PropertyState.ReadOnly;
			}
			else if (propertyID == "Common.Annotation") {
				state = PropertyState.ReadOnly;
			}
			else if (propertyID == "External.ExternalName") {
				if (this.IsExternal) {
					state = PropertyState.ReadOnly;
				}
			}
			else if (propertyID == "External.ExternalBasePoint") {
				if (this.IsExternal) {
					state = PropertyState.ReadOnly;
				}
			}
			else if (propertyID == "Identification.RebroToGoGUID") {
				state = this.RebroToGoMode ? PropertyState.ReadOnly : PropertyState.None;
			}
			return state;
		}

		public virtual StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			return new StringCollection();
		}

		/// <summary>
		/// モデルの線種パターン番号の使用リストを作成する処理を実行します。
		/// </summary>
		/// <param name="patternNoCollection">使用する線種番号のコレクション。</param>
		public virtual void GetPatternNo(Int16Collection patternNoCollection)
		{
			short temp;
			string value = null;
			// Adds the PenPattern number once; entities without that parameter add nothing.
			if (this.GetParameter("PenPattern", ref value)) {
				temp = StringConvert.ToInt16(value);
				if (!patternNoCollection.Contains(temp)) patternNoCollection.Add(temp);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// モデルの線種パターン番号の置き換えを行う処理を実行します。
		/// </summary>
		/// <param name="patternNoDictionary">線種パターンが使用されている辞書。</param>
		public virtual void ReplacedPatternNo(Int16Dictionary patternNoDictionary)
		{
			short temp;
			string value = null;
			string name;
			if (this.GetParameter("PenPattern", ref value)) {
				temp = StringConvert.ToInt16(value);
				// A mapped number is replaced. An unmapped number that the pattern table does not
				// accept as an index is reset to 0.
				if (patternNoDictionary.ContainsKey(temp)) {
					short newPatternNo = patternNoDictionary[temp];
					name = "PenPattern";
					this.SetParameter(name, newPatternNo.ToString());
				}
				else {
					PatternsEx value2 = this.database.Patterns;
					GC.KeepAlive(this);
					if (value2.Patterns.IsEnableIndex(temp)== false) {
						this.SetParameter("PenPattern", "0");
					}
				}
			}
		}

		/// <summary>
		/// エンティティの置き換えを行う処理を実行します。
		/// </summary>
		/// <param name="info">置き換え情報。</param>
		public virtual void ReplacedEntityID(ReplacedInformation info)
		{
			// Backs up first, then remaps every stored id through info.Dictionary and drops ids
			// that are not in the map. With map {5 → 12}, linkedEntities [5, 7] becomes [12].
			this.Backup();
			int index;
			if (this.linkedEntities != null && this.linkedEntities.Count > 0) {
				for (index = 0; index < this.linkedEntities.Count; index++) {
					uint before = this.linkedEntities[index];
					uint after;
					if (info.Dictionary.TryGetValue(before, out after)) {
						this.linkedEntities[index] = after;
					}
					else {
						// index - 1 makes the loop revisit the slot the next id has just moved
						// into.
						this.linkedEntities.RemoveAt(index);
						index = index - 1;
					}
				}
			}
			if (this.linkageItems != null && this.linkageItems.Count > 0) {
				for (index = 0; index < this.linkageItems.Count; index++) {
					uint before = this.linkageItems[index].ID;
					uint after;
					if (info.Dictionary.TryGetValue(before, out after)) {
						// The item is replaced by a copy before its ID changes. Copy shares
						// LinkageItem objects between entities, so changing the shared object
						// would alter the other entity as well.
						this.linkageItems[index] = new LinkageItem(this.linkageItems[index]);
						this.linkageItems[index].ID = after;
					}
					else {
						this.linkageItems.RemoveAt(index);
						index = index - 1;
					}
				}
			}
			// Ids inside the hidden-line dictionary are remapped only when the operation moves or
			// copies hidden lines.
			if (info.MoveHiddenLines || info.CopyHiddenLines) {
				if (this.hiddenLinesDictionary != null) {
					this.hiddenLinesDictionary.ReplaceIDs(info.Dictionary);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 連携を行っているエンティティから連携を行う通知を受け取る処理を実行します。
		/// </summary>
		/// <param name="linkageName">属性情報を連携する時に指定する名前。</param>
		/// <param name="senderEntity">連携を行っているエンティティの参照。</param>
		/// <param name="parameter1">連携要素の入力元文字列。</param>
		/// <param name="parameter2">連携要素の入力先文字列。
		/// NULLを可能とした場合はNULLを許可する文字列、
		/// NULLを可能としなかった場合は作成時の既定値を代入して初期化。</param>
		/// <returns>ノーティファイが実行されたら <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// Only parameter-link items are handled here. Any text up to and including the first
			// valvavan is stripped, so "Pipe.Size" becomes "Size". The value is written only when both
			// sides can supply it and they differ.
			if (linkageName.StartsWith(ParameterLink)) {
				string value1 = null, value2 = null;
				int index;
				index = parameter1.IndexOf('.');
				if (index >= 0) {
					parameter1 = parameter1.Substring(index + 1);
				}
				index = parameter2.IndexOf('.');
				if (index >= 0) {
					parameter2 = parameter2.Substring(index + 1);
				}
				value1 = null;
				value2 = null;
				if (senderEntity.GetParameter(parameter1, ref value1) && this.GetParameter(parameter2, ref value2)) {
					if (value1 != value2) {
						this.SetParameter(parameter2, value1);
					}
				}
				// Returns true for every parameter-link item, whether or not a value was written.
				// Other names fall through to false for subclasses to handle.
				return true;
			}
			return false;
		}

		/// <summary>
		/// 連携を行っているエンティティから呼び出し操作で連携を行う通知を受け取る処理を実行します。
		/// </summary>
		public virtual void RecallNotifyLinkage()
		{ }

		/// <summary>
		/// 連携を行っているエンティティから連携を行う削除通知を受け取る処理を実行します。
		/// </summary>
		/// <param name="linkageName">属性情報を連携する時に指定する名前。</param>
		/// <param name="senderEntity">連携を行っているエンティティの参照。</param>
		/// <param name="parameter1">連携要素の入力元文字列。</param>
		/// <param name="parameter2">連携要素の入力先文字列。
		/// NULLを可能とした場合はNULLを許可する文字列、
		/// NULLを可能としなかった場合は作成時の既定値を代入して初期化。</param>
		/// <returns>ノーティファイが実行されたら <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// The base entity takes no action on a deleted source; DeletedLinkageEntity still
			// removes the links afterwards.
			return false;
		}

		/// <summary>
		/// エンティティへの通知が終了した場合に行う処理を記述する。
		/// </summary>
		public virtual void AfterNotifyLinkage(DbEntity senderEntity)
		{ }

		/// <summary>
		/// 連携しているエンティティすべてに通知したあと行う処理を記述する。
		/// </summary>
		public virtual void AfterNotifyLinkedEntity()
		{ }

		/// <summary>
		/// 選択ツールでエンティティをドローイング処理を行う描画モードかの値を取得する処理を実行します。
		/// </summary>
		/// <param name="drawingMode">描画モード。</param>
		/// <returns>選択ツールでエンティティをドローイング処理を行う場合は <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsSelectDrawingMode(DrawingMode drawingMode)
		{
			return false;
		}

		/// <summary>
		/// 連携を展開して選択を行う情報をセットします。
		/// </summary>
		/// <param name="info">使用する選択で使われた情報。</param>
		/// <returns>展開に使用することが出来ると <c>true</c> 。使用できないときは <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SetExpandSelectInfo(ExpandSelectInfo info)
		{
			return false;
		}

		/// <summary>
		/// 指定する情報を使用して連携を展開して選択を行う機能を実行します。
		/// </summary>
		/// <param name="infos">展開に使用できる情報のコレクション。</param>
		/// <returns>展開に使用することができると <c>true</c> 。使用できないときは <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsExpandSelect(ExpandSelectInfos infos)
		{
			// Infos are tried in order. Each one applies to every database when AllDatabase is
			// set, and otherwise only to this entity's external number.
			foreach (ExpandSelectInfo item in infos) {
				if (infos.AllDatabase || item.ExternalID == this.ExternalID) {
					if (this.IsExpandSelect(item)) {
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 指定する情報を使用して連携を展開して選択を行う機能を実行します。
		/// </summary>
		/// <param name="info">展開に使用できる情報。</param>
		/// <returns>展開に使用することができると <c>true</c> 。使用できないときは <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsExpandSelect(ExpandSelectInfo info)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool CanSelectAll(IDrawingSurface drawingSurface)
		{
			return false;
		}

		/// <summary>
		/// エンティティが描画処理の行われる状態を持っているかの値を取得する機能を実行します。
		/// </summary>
		/// <param name="drawingSurface">描画領域の参照。</param>
		/// <returns>状態を持っていれば <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsDraw(IDrawingSurface drawingSurface)
		{
			return false;
		}

		/// <summary>
		/// エンティティが印刷を行う状態を持っているかの値を取得する機能を実行します。
		/// </summary>
		/// <param name="drawingSurface">印刷の描画領域の参照。</param>
		/// <returns>状態を持っていれば <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsPrint(IDrawingSurface drawingSurface)
		{
			// Printing follows drawing unless a subclass separates them.
			return this.IsDraw(drawingSurface);
		}

		public virtual RectangleF GetDrawRange(IDrawingSurface drawingSurface)
		{
			return RectangleF.Empty;
		}

		public virtual Box GetBoundingBox()
		{
			Box box = new Box();
			return box;
		}

		public virtual Point GetBasePoint()
		{
			Point value = Point.Empty;
			GC.KeepAlive(this);
			return value;
		}

		public virtual Box GetBoundingBoxForMeasureTracker(Viewport viewport, Point point)
		{
			return this.GetBoundingBox();
		}

		public virtual Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
		{
			return this.GetBoundingBox();
		}

		public virtual Point GetAlignmentBasePoint()
		{
			return this.GetBasePoint();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsMarginClip(Viewport viewport)
		{
			// Any non-null viewport uses its margin range in the range tests.
			return (viewport != null);
		}

		/// <summary>
		/// 描画処理が行われるエンティティを新しく生成します。
		/// </summary>
		/// <param name="drawingSurface">描画領域の参照。</param>
		/// <param name="axis">軸独自性をもたせる場合は <c>true</c> 。それ以外は <c>false</c> 。</param>
		/// <returns>描画エンティティ。</returns>
		public virtual DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool axis)
		{
			return null;
		}

		public virtual DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			return null;
		}

		public virtual DrawEntity CreateChainNoDrawEntity(IDrawingSurface drawingSurface, double bitmapScale)
		{
			return null;
		}

		public virtual SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			return null;
		}

		/// <summary>
		/// 編集中のエンティティの探索領域を作成する関数を実行します。
		/// </summary>
		public SearchPoints CreateSearchPointsBeforeEditing(IDrawingSurface drawingSurface)
		{
			SearchPoints drawEntity = null;
			// The database's FindBackupEntityMode is on only for the duration of the build.
			this.database.FindBackupEntityMode = true;
			switch (this.state)
			{
				// An edited entity builds from its backup, which holds the state before editing.
				// Without a backup, or in Backup or any other unlisted state, the result is null.
				case EntityStatus.Edit:
					if (this.backup != null) {
						drawEntity = this.backup.CreateSearchPoints(drawingSurface);
					}
					break;
				case EntityStatus.Normal:
				case EntityStatus.Create:
					drawEntity = this.CreateSearchPoints(drawingSurface);
					break;
				case EntityStatus.Delete:
					drawEntity = this.CreateSearchPoints(drawingSurface);
					break;
			}
			this.database.FindBackupEntityMode = false;
			return drawEntity;
		}

		/// <summary>
		/// 外部参照用の描画を行うエンティティの探索領域を作成します。
		/// </summary>
		/// <param name="layout">外部参照用の描画を行うレイアウトの参照。</param>
		/// <returns>作成した外部参照用の描画を行うエンティティの探索領域。</returns>
		public SearchPoints CreateExternalSearchPoints(Layout layout)
		{
			uint id;
			SearchPoints result = null;
			id = layout.ID;
			try {
				// The layout's ID is swapped for the external draw layout's and the source ID
				// recorded only while the points are built. finally restores the ID and leaves
				// ReferenceSourceID at 0.
				layout.ID = layout.ExternalDrawEntitiesLayoutID;
				layout.ReferenceSourceID = id;
				result = this.CreateSearchPoints(layout);
			}
			finally {
				layout.ID = id;
				layout.ReferenceSourceID = 0;
			}
			return result;
		}

		/// <summary>
		/// 外部参照用の描画を行うエンティティの探索領域を作成します。（枠外編集用）
		/// </summary>
		/// <param name="viewport">外部参照用の描画を行うビューポートの参照。</param>
		/// <param name="basePoint">外部参照時の送り元の位置情報。</param>
		/// <param name="offset">外部参照時に使用しているビューポートの中心からのオフセット。</param>
		/// <returns>作成した外部参照用の描画を行うエンティティの探索領域。</returns>
		public SearchPoints CreateExternalSearchPoints(Viewport viewport, Point basePoint, PointF offset)
		{
			SearchPoints value = null;
			Point location;
			uint viewportID, layoutID;
			viewportID = viewport.ID;
			layoutID = viewport.Layout.ID;
			try {
				// uint.MaxValue - 0x7FFFFFFF is 0x80000000, so bit 31 is set on the viewport and
				// layout ids while the points are built; viewport 3 becomes 0x80000003.
				// CopyViewportInfoOfExternal clears the same bit with int.MaxValue.
				viewport.ID = viewport.ID | (uint.MaxValue - 0x7FFFFFFF);
				Layout targetLayout = viewport.Layout;
				targetLayout.ID = targetLayout.ID | (uint.MaxValue - 0x7FFFFFFF);
				value = this.CreateSearchPoints(viewport);
			}
			finally {
				viewport.ID = viewportID;
				viewport.Layout.ID = layoutID;
			}
			if (value != null) {
				location = (Point)offset;
				// The built points are then moved from the reference base point to the offset
				// location.
				value.Move(basePoint, location);
			}
			GC.KeepAlive(this);
			return value;
		}

		public virtual uint GetSingleIdOfSearchPoints()
		{
			return 0;
		}

		/// <summary>
		/// 編集中のエンティティの探索領域の単一の識別番号を取得する関数を実行します。
		/// </summary>
		public uint GetSingleIdOfSearchPointsBeforeEditing()
		{
			// Same state rules and backup mode as CreateSearchPointsBeforeEditing, returning 0
			// where that method returns null.
			uint value = 0;
			this.database.FindBackupEntityMode = true;
			switch (this.state) {
				case EntityStatus.Edit:
					if (this.backup != null) {
						value = this.backup.GetSingleIdOfSearchPoints();
					}
					break;
				case EntityStatus.Normal:
				case EntityStatus.Create:
					value = this.GetSingleIdOfSearchPoints();
					break;
				case EntityStatus.Delete:
					value = this.GetSingleIdOfSearchPoints();
					break;
			}
			this.database.FindBackupEntityMode = false;
			return value;
		}

		public virtual string PrimitivePointToParameterName(Point point)
		{
			return string.Empty;
		}

		public virtual Point ParameterNameToPrimitivePoint(string paraName)
		{
			Point point = Point.Empty;
			GC.KeepAlive(this);
			return point;
		}

		public virtual HyperLinks GetHyperLinks()
		{
			return null;
		}

		public virtual ImageProperties GetImageProperties()
		{
			return null;
		}

		public virtual void ClearImageProperties()
		{ }

		/// <summary>
		/// レイアウトを切り替えた時にエンティティがどこの描画されているかの範囲情報を取得する
		/// </summary>
		/// <returns>エンティティの描画範囲情報のリスト</returns>
		public List<DrawEntityRangeInfo> GetDrawRangeInfos()
		{
			// Collects one record for each viewport on a visible tab whose range the entity's draw
			// range intersects, using the tests of DrawRangeIntersectViewport. External entities
			// walk the parent database's layouts.
			List<DrawEntityRangeInfo> list = new List<DrawEntityRangeInfo>();
			Viewport viewport;
			DrawEntityRangeInfo drawInfo;
			Layout renderingLayout;
			if (!this.IsExternal) {
				// Layouts are visited in LayoutOrder, so the records come out in that order.
				uint[] renderingLayoutIDs = this.database.LayoutOrder;
				for (int index = 0; index < renderingLayoutIDs.Length; index++) {
					uint renderID = renderingLayoutIDs[index];
					renderingLayout = this.database.Layouts[renderID];
					if (renderingLayout != null && renderingLayout.TabHide == false) {
						foreach (Viewport result in renderingLayout.ViewportList.List) {
							viewport = result;
							viewport.CreateDrawEntityMode = CreateDrawEntityMode.None;
							if (this.IsDraw(viewport)) {
								RectangleF drawingEntityRange = this.GetDrawRange(viewport);
								if (drawingEntityRange.Width >= 0 && drawingEntityRange.Height >= 0) {
									RectangleF viewportRange;
									if (this.IsMarginClip(viewport)) viewportRange = viewport.MarginRange; else viewportRange = viewport.Range;
									if (viewportRange.IntersectsWith(drawingEntityRange)) {
										drawInfo = new DrawEntityRangeInfo();
										drawInfo.ExternalID = this.ExternalID;
										drawInfo.EntityID = this.id;
										drawInfo.Layout = renderingLayout;
										drawInfo.Viewport = viewport;
										drawInfo.Range = drawingEntityRange;
										list.Add(drawInfo);
									}
								}
							}
						}
					}
				}
			}
			else {
				ExternalReferenceSetting.Item setting = this.database.ExternalReferenceSettingItem;
				GC.KeepAlive(this);
				ExternalReferenceSetting.Item item = setting;
				uint[] renderingLayoutIDs = this.database.ParentDatabase.LayoutOrder;
				for (int index = 0; index < renderingLayoutIDs.Length; index++) {
					uint renderID = renderingLayoutIDs[index];
					renderingLayout = this.database.ParentDatabase.Layouts[renderID];
					if (renderingLayout != null && renderingLayout.TabHide == false) {
						foreach (Viewport result in renderingLayout.ViewportList.List) {
							viewport = result;
							viewport.CreateDrawEntityMode = CreateDrawEntityMode.None;
							uint viewportID = item.ReferenceViewportID;
							// Each viewport is switched to the referenced viewport's settings
							// around the test and restored in finally.
							viewport.BeginExternal(this.database.Viewports[viewportID], item);
							try {
								if (this.IsDraw(viewport)) {
									RectangleF drawingEntityRange = this.GetDrawRange(viewport);
									if (drawingEntityRange.Width >= 0 && drawingEntityRange.Height >= 0) {
										Matrix external = viewport.ToPaperMatrix;
										Point basePointTemp = item.BasePoint * external * viewport.Scale;
										PointF offset = (PointF)basePointTemp;
										// The range is shifted by the external base point in paper
										// space before the intersection test, as in
										// DrawRangeIntersectViewport.
										drawingEntityRange.Offset(offset);
										RectangleF viewportRange;
										if (this.IsMarginClip(viewport)) viewportRange = viewport.MarginRange; else viewportRange = viewport.Range;
										if (viewportRange.IntersectsWith(drawingEntityRange)) {
											drawInfo = new DrawEntityRangeInfo();
											drawInfo.ExternalID = this.ExternalID;
											uint id = this.id;
											drawInfo.EntityID = id;
											drawInfo.Layout = renderingLayout;
											drawInfo.Viewport = viewport;
											drawInfo.Range = drawingEntityRange;
											list.Add(drawInfo);
										}
									}
								}
							}
							finally {
								viewport.EndExternal();
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		public virtual CustomProperties GetCustomProperties()
		{
			return null;
		}

		public virtual void RemoveCustomProperties(string categoryName, string propertyName)
		{ }

		public virtual MoveEntityInfo GetMoveEntityInfo()
		{
			return null;
		}

		public virtual ShadingColorAndOpacityInfo GetShadingColorAndOpacityInfo()
		{
			return null;
		}

		public virtual uint GetGroupID()
		{
			return 0;
		}

		public virtual DbEntities GetGroupEntities()
		{
			return null;
		}

		public virtual DbEntities GetRootEntities(GetRootEntitiesArg arg)
		{
			return null;
		}

		public virtual DbEntity GetModuleBaseEntity()
		{
			return null;
		}

		public virtual DbEntities GetModuleEntities()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsEqualPartsSheetID(string sheetID)
		{
			return false;
		}

		public virtual void GetArchiBaseLine(Viewport viewport, ArchiBaseLineList list)
		{}

		/// <summary>
		/// エンティティの見え隠れ線情報をコピーするメソッド
		/// </summary>
		/// <param name="sourceViewportID">元のビューポートID</param>
		/// <param name="copyViewportID">コピー後のビューポートID</param>
		public virtual void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			// Copies the current set from one viewport to another only when both viewports exist
			// with the same scale and view. The copy is stamped with the target's HiddenLineNo, so
			// it counts as current there; a stale source set is not copied.
			if (this.hiddenLinesDictionary != null) {
				if (this.hiddenLinesDictionary.Contains(sourceViewportID)) {
					Viewport sourceViewport = this.database.Viewports[sourceViewportID];
					Viewport copyViewport = this.database.Viewports[copyViewportID];
					if (sourceViewport != null && copyViewport != null) {
						if (sourceViewport.Scale == copyViewport.Scale && sourceViewport.View == copyViewport.View) {
							HiddenLines sourceHiddenLines = this.hiddenLinesDictionary[sourceViewportID];
							if (sourceHiddenLines.No == sourceViewport.HiddenLineNo) {
								// A local copy backs up with cloned hidden lines first, whereas
								// the external variant below changes the dictionary in place.
								this.Backup(true);
								HiddenLines copyHiddenLines = sourceHiddenLines.Clone();
								copyHiddenLines.No = copyViewport.HiddenLineNo;
								this.hiddenLinesDictionary.Add(copyViewportID, copyHiddenLines);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// エンティティの見え隠れ線情報をコピーする（外部参照）メソッド
		/// </summary>
		/// <param name="sourceViewportID">元のビューポートID</param>
		/// <param name="copyViewportID">コピー後のビューポートID</param>
		public virtual void CopyViewportInfoOfExternal(uint sourceViewportID, uint copyViewportID)
		{
			if (this.hiddenLinesDictionary != null) {
				if (this.hiddenLinesDictionary.Contains(sourceViewportID)) {
					// Entries are keyed by the full id, but the parent's viewport list is looked
					// up with bit 31 cleared: 0x80000003 & 0x7FFFFFFF is 3.
					Viewport sourceViewport = this.database.ParentDatabase.Viewports[sourceViewportID & int.MaxValue];
					Viewport copyViewport = this.database.ParentDatabase.Viewports[copyViewportID & int.MaxValue];
					if (sourceViewport != null && copyViewport != null) {
						if (sourceViewport.Scale == copyViewport.Scale && sourceViewport.View == copyViewport.View) {
							HiddenLines sourceHiddenLines = this.hiddenLinesDictionary[sourceViewportID];
							if (sourceHiddenLines.No == sourceViewport.HiddenLineNo) {
								HiddenLines copyHiddenLines = sourceHiddenLines.Clone();
								copyHiddenLines.No = copyViewport.HiddenLineNo;
								this.hiddenLinesDictionary.Add(copyViewportID, copyHiddenLines);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// ゾーンの指定属性かの値を取得する処理を実行します。
		/// </summary>
		/// <returns>ゾーンの指定属性なら <c>true</c> 。それ以外は <c>false</c> 。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsZone(string categoryName)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsFireCompartment()
		{
			return false;
		}

		public virtual Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
		{
			// The base ignores the point and forwards to the one-argument overload.
			return this.CreateTrackers(drawingSurface);
		}
		public virtual Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			return null;
		}

		public virtual HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			return null;
		}

		public virtual HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			// The gap comes from the settings through GetGap(false) and is passed to the float
			// overload.
			HiddenEntity value = this.CreateHiddenEntity(drawingSurface, hiddenLineSettings.GetGap(false));
			GC.KeepAlive(this);
			return value;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsShading(Viewport viewport)
		{
			return false;
		}

		public virtual ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument, Viewport viewport)
		{
			return this.CreateShadingEntity(shadingDocument);
		}

		public virtual ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			return null;
		}

		public virtual ValleLia.Shading.ArchiBaseLineItem CreateShadingArchiBaseLineItem(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			return null;
		}

		public virtual ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			return null;
		}

		public virtual ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool useSingleByLayer)
		{
			return this.GetExportPrimitives(drawingSurface);
		}

		public virtual void UseParts(StringCollection partsNames)
		{ }

		public virtual void UsePDFDocument(ValleLia.Tools.StringCollection pdfIDs)
		{ }

		public virtual void UseEmbeddedImageInfo(ValleLia.Tools.StringCollection imageIDs)
		{ }

		public virtual void CheckParts()
		{ }

		public virtual void ConvertParts(SpotPartsTreeLanguage language)
		{ }

		public virtual void ConvertParts(PathConvertInfos infos)
		{ }

		public virtual void ConvertGUID(Dictionary<string, string> parametricTxt) {
		}

		public virtual void AddToDatabaseEvent(DatabaseEventArg arg)
		{
		}

		public virtual void RemoveToDatabaseEvent(DatabaseEventArg arg)
		{ }

		public virtual void RestoreToDatabaseEvent(DatabaseEventArg arg)
		{ }

		public virtual void ChangeViewportScale(uint viewportID)
		{}

		public virtual void BeginBufferingContainerNode()
		{ }

		public virtual void EndBufferingContainerNode()
		{ }

		public virtual string GetLpKey()
		{
			return null;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool IsAvailableLayerID(uint layerID)
		{
			return true;
		}

		public virtual bool HasDrill
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return false;
			}
		}

		public virtual Point DrillCenterPoint
		{
			get
			{
				Point p = Point.Empty;
				GC.KeepAlive(this);
				return p;
			}
		}

		public virtual ValleLia.Primitives.Primitive CreateDrillPrimitive()
		{
			return null;
		}

		public virtual void UpdateExternalProperties(UpdateExternalPropertiesBuffer buffer)
		{
		}

		/// <summary>
		/// Sends the add event so that an entity waits until every type it depends on, among the
		/// types present in the batch, has been notified. Entities without dependencies go first,
		/// in batch order.
		/// </summary>
		internal static void AddToDatabaseEventEntities(DbEntities entities, DatabaseEventArg arg)
		{
			DbEntity entity;
			List<DbEntity> list = new List<DbEntity>();
			HashSet<string> arrivalEntityTypes = new HashSet<string>();
			HashSet<string> entityTypes = new HashSet<string>();
			foreach (DbEntity item in entities) {
				if (item.DependentEntityTypes != null && item.DependentEntityTypes.Length >= 1) {
					list.Add(item);
				}
				else {
					item.AddToDatabaseEvent(arg);
					if (!arrivalEntityTypes.Contains(item.EntityType)) arrivalEntityTypes.Add(item.EntityType);
				}
				// Every type in the batch is recorded, so a dependency on a type absent from the
				// batch never blocks.
				entityTypes.Add(item.EntityType);
			}
			// Passes over the waiting list repeat until it is empty. With Valve depending on
			// Fitting, Fitting on Pipe, and a batch of all three, Pipe goes first. In the first
			// pass Valve waits and Fitting goes, and the second pass sends Valve.
			if (list.Count != 0) {
				do {
					int index = 0;
					while (index < list.Count) {
						entity = list[index];
						string[] dependents = entity.DependentEntityTypes;
						bool waiting = false;
						for (int dependIndex = 0; dependIndex < dependents.Length; dependIndex++) {
							string dependent = dependents[dependIndex];
							// A dependency blocks only while its type has no notified entity yet
							// and does occur in the batch.
							if (!arrivalEntityTypes.Contains(dependent) && entityTypes.Contains(dependent)) {
								waiting = true;
								break;
							}
						}
						if (waiting) {
							index++;
							continue;
						}
						entity.AddToDatabaseEvent(arg);
						if (!arrivalEntityTypes.Contains(entity.EntityType)) arrivalEntityTypes.Add(entity.EntityType);
						// Removing at index leaves index on the next waiting entity, so types that
						// arrive during a pass can release entities later in the same pass.
						list.RemoveAt(index);
					}
				} while (list.Count != 0);
			}
		}

		/// <summary>
		/// Remove events have no dependency ordering; entities are notified in batch order.
		/// </summary>
		internal static void RemoveToDatabaseEventEntities(DbEntities entities, DatabaseEventArg arg)
		{
			foreach (DbEntity entity in entities) {
				entity.RemoveToDatabaseEvent(arg);
			}
		}

		internal static void RestoreToDatabaseEventEntities(DbEntities entities, DatabaseEventArg arg, [MarshalAs(UnmanagedType.U1)] bool isBackupEntity)
		{
			DbEntity entity;
			List<DbEntity> dependentEntities = new List<DbEntity>();
			HashSet<string> arrivalEntityTypes = new HashSet<string>();
			HashSet<string> entityTypes = new HashSet<string>();
			foreach (DbEntity item in entities) {
				if (item.DependentEntityTypes != null && item.DependentEntityTypes.Length >= 1) {
					dependentEntities.Add(item);
				}
				else {
					// With isBackupEntity the event goes to each entity's backup instead of the
					// entity, in the same dependency order as the add event.
					if (isBackupEntity) item.backup.RestoreToDatabaseEvent(arg);
					else item.RestoreToDatabaseEvent(arg);
					if (!arrivalEntityTypes.Contains(item.EntityType)) arrivalEntityTypes.Add(item.EntityType);
				}
				entityTypes.Add(item.EntityType);
			}
			if (dependentEntities.Count != 0) {
				do {
					int index = 0;
					while (index < dependentEntities.Count) {
						entity = dependentEntities[index];
						string[] dependents = entity.DependentEntityTypes;
						bool waiting = false;
						for (int dependIndex = 0; dependIndex < dependents.Length; dependIndex++) {
							string dependent = dependents[dependIndex];
							if (!arrivalEntityTypes.Contains(dependent) && entityTypes.Contains(dependent)) {
								waiting = true;
								break;
							}
						}
						if (waiting) {
							index++;
							continue;
						}
						if (isBackupEntity) entity.backup.RestoreToDatabaseEvent(arg);
						else entity.RestoreToDatabaseEvent(arg);
						if (!arrivalEntityTypes.Contains(entity.EntityType)) arrivalEntityTypes.Add(entity.EntityType);
						dependentEntities.RemoveAt(index);
					}
				} while (dependentEntities.Count != 0);
			}
		}

		#endregion

		#endregion

	}

}
