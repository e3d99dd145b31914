/*
 * Keeps the stored attributes of one drawing layer and a matching ValleLia.Drawing.Layer in
 * Database.Layers, found by the same ID, in step. Most setters skip unchanged values, call Backup,
 * write the field, copy it to the drawing layer when FindLayer returns one, and for display values
 * flag shading or layer-based redraws. The _NoBackup setters, the Init methods, Copy and Read
 * write fields with fewer of these steps or none of them. The add, remove and restore database
 * events create, drop or refill the drawing layer. Read and Write persist the fields except
 * division, and GetParameter and SetParameter expose the scalar attributes by name.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    /// <summary>レイヤのデータクラス
    /// </summary>
    [Serializable]
    public class Layer : SystemEntity
    {
        #region インスタンス変数

        /// <summary>名称
        /// </summary>
        private string name;

        /// <summary>色
        /// </summary>
        private short penColor;

        /// <summary>線幅
        /// </summary>
        private short penWidth;

        /// <summary>線の模様
        /// </summary>
        private short penPattern;

        /// <summary>切り合い確認色
        /// </summary>
        private uint cgColor;

        /// <summary>線情報(共通仕様書付録Ｆ用途別線の意味ＩＤ)
        /// </summary>
        private uint purposeID;

        /// <summary>線情報(共通仕様書付録Ｇ用途別線の意味ＩＤ)
        /// </summary>
        private uint partsSubSetID;

        /// <summary>実線線幅
        /// </summary>
        private short singlePenWidth;

        /// <summary>実線線模様
        /// </summary>
        private short singlePenPattern;

        /// <summary>レイヤカテゴリ
        /// </summary>
        private ValleLia.Drawing.Layer.LayerCategory category;

        /// <summary>グループ名称
        /// </summary>
        private Dictionary<string, string> groupNames;

        /// <summary>ファイル名
        /// </summary>
        private string filename;

        /// <summary>分課名
        /// </summary>
        private string division;

        /// <summary>バックアップ用に保持する元名称
        /// </summary>
        private string oldName;

        /// <summary>
        /// Whether the layer is a target of the intersection-point search, as InitSearchPoint
        /// describes. The setter raises the layer-based redraw flag and passes the value on to the
        /// drawing layer.
        /// </summary>
        private bool searchPoint;

        /// <summary>
        /// Copied to the drawing layer and persisted like the other flags. Unlike most display
        /// settings, changing it through its property raises no redraw flag.
        /// </summary>
        private bool hideOfCreateLayout;

        /// <summary>
        /// Paired with notSearchColor. SetNotSearchColorInfo changes both under a single Backup and
        /// can skip the redraw flag, while each individual property setter raises that flag
        /// whenever its value changes.
        /// </summary>
        private bool useNotSearchColor;

        /// <summary>
        /// Colour number used together with useNotSearchColor. The constructor does not set it, so
        /// a new layer starts at 0.
        /// </summary>
        private short notSearchColor;
        
        #endregion

        #region 生成と破棄

        /// <summary>新インスタンスを生成する。
        /// </summary>
        public Layer()
        {
            // Defaults are an empty name and file name, pen colour 7, width and pattern 1, and
            // solid-line width and pattern 0. The group dictionary is created here so that Read
            // can clear and fill it on a freshly constructed instance. The constructor does not
            // set category, cgColor, partsSubSetID, oldName, division or the four flags, so they
            // keep the language defaults of zero, false or null.
            name = string.Empty;
            penColor = 7;
            penWidth = 1;
            penPattern = 1;
            purposeID = 0;
            singlePenWidth = 0;
            singlePenPattern = 0;
            groupNames = new Dictionary<string, string>();
            filename = "";
        }

        #endregion


        #region プロパティ

        /// <summary>レイヤ名を取得または設定する。
        /// </summary>
        public string Name
        {
            get
            {
                return (this.name);
            }
            set
            {
                // An equal name returns before Backup, so assigning the same name records nothing.
                // A real change is backed up first, then written and pushed to the drawing layer
                // with the same ID. Unlike the pen properties, no redraw flag is raised.
                if (this.name == value)
                {
                    // GC.KeepAlive keeps this instance reachable up to this call. It has no effect
                    // on the value stored or returned.
                    GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.name = value;
                var layer = this.Database.Layers.FindLayer(this.ID);
                if (layer != null)
                {
                    layer.Name = this.name;
                }
            }
        }

        /// <summary>
        /// Write-only path that skips the change check, Backup and the drawing layer, so the
        /// drawing layer keeps its previous name until another update reaches it.
        /// </summary>
        public string Name_NoBackup
        {
            set
            {
                this.name = value;
            }
        }


        /// <summary>元のレイヤ名を取得または設定する。
        /// </summary>
        public string OldName
        {
            get
            {
                return (this.oldName);
            }
            set
            {
                // Backed up like Name but never pushed to the drawing layer. oldName exists only
                // on this entity and in the stored data under the key OldName.
                if (this.oldName == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.oldName = value;
            }
        }

        /// <summary>
        /// Reads and writes oldName without Backup. Copy also transfers this value, while CopyLayer
        /// leaves it unchanged.
        /// </summary>
        public string OldName_NoBackup
        {
            get { return (this.oldName); }
            set { this.oldName = value; }
        }

        /// <summary>ペン色を取得または設定する。
        /// </summary>
        public short PenColor
        {
            get
            {
                return this.penColor;
            }
            set
            {
                // Only a different value goes through Backup. The drawing layer receives the new
                // colour, and both the shading flag and the layer-based redraw flag are raised.
                // For example, changing 7 to 1 marks shaded and drawn entities for update, while
                // setting 7 again does nothing.
                if (this.penColor != value)
                {
                    this.Backup();
                    this.penColor = value;
                    ValleLia.Drawing.Layer layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.PenColor = this.penColor;
                    }
                    this.Database.SetUpdateShadingEntity();
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>ペン幅を取得または設定する。
        /// </summary>
        public short PenWidth
        {
            get
            {
                return (this.penWidth);
            }
            set
            {
                // Follows the same sequence as PenColor: change check, Backup, field, drawing
                // layer, then both the shading flag and the layer-based redraw flag.
                if (this.penWidth != value)
                {
                    this.Backup();
                    this.penWidth = value;
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.PenWidth = this.penWidth;
                    }
                    this.Database.SetUpdateShadingEntity();
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>ペンパターンを取得または設定する。
        /// </summary>
        public short PenPattern
        {
            get
            {
                return (this.penPattern);
            }
            set
            {
                // Follows the same sequence as PenColor. ReplacedPatternNo can also change this
                // field, but it does so without raising either redraw flag.
                if (this.penPattern != value)
                {
                    this.Backup();
                    this.penPattern = value;
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.PenPattern = this.penPattern;
                    }
                    this.Database.SetUpdateShadingEntity();
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>CG 切り合い確認用の色を取得または設定する。
        /// </summary>
        public uint CGColor
        {
            get
            {
                return (this.cgColor);
            }
            set
            {
                // Only the shading update flag is raised here, not the layer-based draw flag that
                // the pen properties also set.
                if (this.cgColor != value)
                {
                    // バックアップ
                    this.Backup();
                    this.cgColor = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.CGColor = this.cgColor;
                    }
                    this.Database.SetUpdateShadingEntity();

                    GC.KeepAlive(this);
                }
            }
        }


        /// <summary>用途別線の意味ＩＤ(共通仕様書付録Ｆ用途別線の意味ＩＤ)  を取得または設定する。
        /// </summary>
        public uint PurposeID
        {
            get { return (this.purposeID); }
            set
            {
                // Besides mirroring the ID, the setter recomputes EnabledSinglePen on the drawing
                // layer, because that value depends on finding an IPurpose entity under PurposeID.
                // No redraw flag is raised. For example, if a Facility layer's purpose has
                // UseSingle true and PurposeID moves to 0, EnabledSinglePen becomes false on the
                // drawing layer.
                if (this.purposeID != value)
                {
                    // バックアップ
                    this.Backup();
                    this.purposeID = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.PurposeID = this.purposeID;
                        layer.EnabledSinglePen = this.EnabledSinglePen;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the ID without Backup, mirroring or an EnabledSinglePen refresh, so the drawing
        /// layer keeps the previous ID until a later update.
        /// </summary>
        public uint PurposeID_NoBackup
        {
            set
            {
                // バックアップではなくて別のデータ
                this.purposeID = value;
            }
        }

        /// <summary>用途別線の意味ＩＤ(共通仕様書付録Ｇ部品別線の意味ＩＤ)  を取得または設定する。
        /// </summary>
        public uint PartsSubSetID
        {
            get { return (this.partsSubSetID); }
            set
            {
                // Mirrors the parts ID but, unlike PurposeID, leaves EnabledSinglePen alone,
                // because EnabledSinglePen does not read partsSubSetID. No redraw flag is raised.
                if (this.partsSubSetID != value)
                {
                    // バックアップ
                    this.Backup();
                    this.partsSubSetID = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.PartsSubSetID = partsSubSetID;
                    }
                }
            }
        }

        /// <summary>
        /// Writes partsSubSetID directly, with no Backup and no mirroring.
        /// </summary>
        public uint PartsSubSetID_NoBackup
        {
            set
            {
                // バックアップではなくて別のデータ
                this.partsSubSetID = value;
            }
        }

        /// <summary>実線線幅を取得または設定する。
        /// </summary>
        public short SinglePenWidth
        {
            get
            {
                // The getter masks the stored width: any category other than Facility reads as 0
                // even when the field holds a value. For example, a General layer storing 3
                // reports 0 here and through GetParameter, while GetLayerInfo, Write and the
                // drawing layer use the stored 3.
                if (Category == ValleLia.Drawing.Layer.LayerCategory.Facility)
                {
                    return (this.singlePenWidth);
                }
                else
                {
                    return 0;
                }
                
            }
            set
            {
                // The setter compares against the stored field, not the masked getter, so setting
                // 3 on a non-Facility layer that already stores 3 does nothing. A real change is
                // backed up and mirrored, and raises only the layer-based redraw flag.
                if (this.singlePenWidth != value)
                {
                    // バックアップ
                    this.Backup();
                    this.singlePenWidth = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.SinglePenWidth = singlePenWidth;
                    }
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Stores the width without Backup, mirroring or redraw flags.
        /// </summary>
        public short SinglePenWidth_NoBackup
        {
            set
            {
                // バックアップではなくて別のデータ
                this.singlePenWidth = value;
            }
        }


        /// <summary>実線の線模様を取得または設定する。
        /// </summary>
        public short SinglePenPattern
        {
            get
            {
                // Applies the same masking as SinglePenWidth: a non-Facility layer reports pattern
                // 0 while the field keeps its stored number.
                if (Category == ValleLia.Drawing.Layer.LayerCategory.Facility)
                {
                    return (this.singlePenPattern);
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Compares against the stored field, not the masked getter. A change is backed up
                // and mirrored, and raises only the layer-based redraw flag.
                if (this.singlePenPattern != value)
                {
                    // バックアップ
                    this.Backup();
                    this.singlePenPattern = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.SinglePenPattern = singlePenPattern;
                    }
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Writes singlePenPattern directly, with no Backup, mirroring or redraw flag.
        /// </summary>
        public short SinglePenPattern_NoBackup
        {
            set
            {
                // バックアップではなくて別のデータ
                this.singlePenPattern = value;
            }
        }

        /// <summary>実線が有効か否かを取得する。
        /// </summary>
        public bool EnabledSinglePen
        {
            get
            {
                ValleLia.Drawing.Layer.LayerCategory layerType;

                layerType = this.Category;
                // True only when three conditions all hold: the category is Facility, PurposeID is
                // not 0, and FindEntity returns an IPurpose for that ID whose UseSingle is true.
                // Every other case yields false, including a lookup that finds an entity that is
                // not an IPurpose. The value is computed on each read. The PurposeID and Category
                // setters, CopyLayer and the add and restore events copy it to the drawing layer.
                if (layerType == ValleLia.Drawing.Layer.LayerCategory.Facility)
                {
                    if (this.PurposeID != 0)
                    {
                        var entity = this.FindEntity(this.PurposeID);
                        if (entity is IPurpose lineInfo)
                        {
                            bool useSingle = lineInfo.UseSingle;
                            GC.KeepAlive(this);
                            return useSingle;
                        }
                    }
                }

                GC.KeepAlive(this);
                return false;
            }
        }

        /// <summary>レイヤカテゴリを取得または設定する。
        /// </summary>
        public ValleLia.Drawing.Layer.LayerCategory Category
        {
            get { return (this.category); }
            set
            {
                // A change is backed up, written and mirrored. EnabledSinglePen on the drawing
                // layer is recomputed because it can be true only for Facility. Moving a layer
                // from Facility to General therefore turns EnabledSinglePen off and makes the
                // single-pen getters report 0. No redraw flag is raised here.
                if (this.category != value)
                {
                    // バックアップ
                    this.Backup();
                    this.category = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.Category = category;
                        layer.EnabledSinglePen = this.EnabledSinglePen;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the category directly. EnabledSinglePen on the drawing layer is not recomputed,
        /// and no Backup is taken.
        /// </summary>
        public ValleLia.Drawing.Layer.LayerCategory Category_NoBackup
        {
            set
            {
                // バックアップではなくて別のデータ
                this.category = value;
            }
        }

        /// <summary>ファイル名を取得または設定する。
        /// </summary>
        public string Filename
        {
            get
            {
                return (this.filename);
            }
            set
            {
                // Follows the same pattern as Name: an equal value returns early, otherwise the
                // setter calls Backup, writes the field and mirrors it without a redraw flag.
                // KeyName joins this value with Name.
                if (this.filename == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.filename = value;
                var layer = this.Database.Layers.FindLayer(this.ID);
                if (layer != null)
                {
                    layer.Filename = this.filename;
                }
            }
        }

        /// <summary>
        /// Writes the file name directly, with no Backup or mirroring.
        /// </summary>
        public string Filename_NoBackup
        {
            set
            {
                this.filename = value;
            }
        }

        /// <summary>グループ名称を取得または設定する。
        /// </summary>
        public string GroupName
        {
            get
            {
                // Shortcut for the indexer with the fixed key グループ, so it shares the placeholder
                // handling, Backup and mirroring of the indexer.
                return this["グループ"];
            }
            set
            {
                this["グループ"] = value;
            }
        }

        /// <summary>グループ名称を取得または設定する。
        /// </summary>
        public string this[string key]
        {
            get
            {
                // Returns the placeholder text グループ未設定 when the dictionary is null, the key is
                // absent, or the stored value is null or empty. Only a non-empty stored value is
                // returned as it is.
                if (groupNames != null && groupNames.ContainsKey(key))
                {
                    if (string.IsNullOrEmpty(this.groupNames[key]))
                    {
                        GC.KeepAlive(this);
                        return "グループ未設定";
                    }
                    string result = this.groupNames[key];
                    GC.KeepAlive(this);
                    return (result);
                }
                else
                {
                    GC.KeepAlive(this);
                    return "グループ未設定";
                }
            }
            set
            {
                // 何も変わっていない場合
                if (this[key] == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // バックアップ
                this.Backup();

                // 初期化していない場合
                if (this.groupNames == null)
                {
                    this.groupNames = new Dictionary<string, string>();
                }

                // 表示未設定の場合
                if (value == "グループ未設定")
                {
                    this.groupNames[key] = "";
                }
                else
                {
                    this.groupNames[key] = value;
                }

                // 既に追加しているレイヤに対しても、適応する
                var layer = this.Database.Layers.FindLayer(this.ID);
                if (layer != null)
                {
                    layer.GroupNames[key] = this.groupNames[key];
                }


                GC.KeepAlive(this);
            }
        }

        /// <summary>グループ名称キーを取得する。
        /// </summary>
        public Dictionary<string, string>.KeyCollection GroupNameKeys
        {
            get
            {
                // Returns the dictionary's live key view, so later additions and ClearGroupNames
                // show through it. As with any Dictionary, changing the entries while enumerating
                // this view makes the enumeration throw.
                var result = this.groupNames.Keys;
                GC.KeepAlive(this);
                return (result);
            }
        }

        /// <summary>
        /// Writes the グループ entry exactly as given, skipping the indexer's placeholder conversion,
        /// change check, Backup and mirroring. It creates the dictionary first if the dictionary is
        /// null.
        /// </summary>
        public string GroupName_NoBackup
        {
            set
            {
                // 初期化していない場合
                if (this.groupNames == null)
                {
                    this.groupNames = new Dictionary<string, string>();
                }

                this.groupNames["グループ"] = value;

                GC.KeepAlive(this);
            }
        }

        /// <summary>分課名を取得する。
        /// </summary>
        public string DivisionKey
        {
            get
            {
                // With a purpose set, the label comes from the purpose's
                // PurposeCategory.GroupName. A missing IPurpose or a null category falls back to
                // 汎用. Without a purpose, Architecture layers yield 建築 and every other category
                // yields 汎用. The division field set by SetLayerInfo is not read here.
                if (PurposeID != 0)
                {
                    PurposeCategory purposeCategory = null;
                    if (FindEntity(this.PurposeID) is IPurpose lineInfo)
                    {
                        purposeCategory = lineInfo.PurposeCategory;
                        if (purposeCategory != null)
                        {
                            GC.KeepAlive(this);
                            return purposeCategory.GroupName;
                        }
                    }
                    return "汎用";
                }
                else if (category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                {
                    return "建築";
                }
                else
                {
                    return "汎用";
                }
            }
        }

        public bool SearchPoint
        {
            get { return searchPoint; }
            set
            {
                // A change is backed up and mirrored, and raises the layer-based redraw flag.
                // InitSearchPoint writes the same field without the Backup or the redraw flag.
                if (this.searchPoint != value)
                {
                    // バックアップ
                    this.Backup();
                    this.searchPoint = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = this.Database.Layers.FindLayer(this.ID);
                    if (layer != null)
                    {
                        layer.SearchPoint = searchPoint;
                    }
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        public bool HideOfCreateLayout
        {
            get { return hideOfCreateLayout; }
            set
            {
                // A change is backed up and mirrored. This setter does not call GC.KeepAlive,
                // unlike its neighbours.
                if (this.hideOfCreateLayout != value)
                {
                    // バックアップ
                    this.Backup();
                    this.hideOfCreateLayout = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = Database.Layers.FindLayer(ID);
                    if (layer != null)
                    {
                        layer.HideOfCreateLayout = hideOfCreateLayout;
                    }
                    // 画面更新は、しない（設計行為ではない）
                }
            }
        }

        /// <summary>キー名
        /// </summary>
        public string KeyName
        {
            get
            {
                // Joins Filename and Name with a single backslash. For example, Filename plan and
                // Name walls give plan\walls. A null part is concatenated as empty, so a null file
                // name gives \walls.
                string key = "\\";
                var result = Filename + key + Name;
                GC.KeepAlive(this);
                return result;
            }
        }

        public bool UseNotSearchColor
        {
            get { return useNotSearchColor; }
            set
            {
                // A change made through this setter always raises the layer-based redraw flag.
                // SetNotSearchColorInfo changes this value together with NotSearchColor under one
                // Backup.
                if (this.useNotSearchColor != value)
                {
                    // バックアップ
                    this.Backup();
                    this.useNotSearchColor = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = Database.Layers.FindLayer(ID);
                    if (layer != null)
                    {
                        layer.UseNotSearchColor = useNotSearchColor;
                    }
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        public short NotSearchColor
        {
            get { return notSearchColor; }
            set
            {
                // Works the same way as UseNotSearchColor: change check, Backup, field, mirror,
                // then the layer-based redraw flag.
                if (this.notSearchColor != value)
                {
                    // バックアップ
                    Backup();
                    this.notSearchColor = value;

                    // 既に追加しているレイヤに対しても、適応する
                    var layer = Database.Layers.FindLayer(ID);
                    if (layer != null)
                    {
                        layer.NotSearchColor = notSearchColor;
                    }
                    this.Database.SetUpdateDrawEntityByLayer();

                    GC.KeepAlive(this);
                }
            }
        }

        #endregion

        #region レイヤ設定ダイアログとのインターフェイス

        /// <summary>初期設計のペン色線幅模様を設定する。
        /// </summary>
        /// <param name="penColor">ペン色・ペン色番号等ペン色を指定する短整数型変数。
        /// </param>
        /// <param name="penWidth">ペン幅を指定する短整数型変数。
        /// </param>
        /// <param name="penPattern">ペンの模様を指定する短整数型変数。
        /// </param>
        /// <param name="singlePenWidth">実線のペン幅を指定する短整数型変数。
        /// </param>
        /// <param name="singlePenPattern">実線の模様を指定する短整数型変数。
        /// </param>
        /// <param name="cgColor">切り合い確認用の色を指定する符号無し整数型変数。
        /// </param>
        public void InitDesign(short penColor, short penWidth, short penPattern, short singlePenWidth, short singlePenPattern, uint cgColor)
        {
            // Sets all six design values at once, without a change check, Backup or redraw flags,
            // then pushes them to the drawing layer if it exists. Single-pen values are stored
            // even on a non-Facility layer, where the getters still report 0.
            this.penColor = penColor;
            this.penWidth = penWidth;
            this.penPattern = penPattern;
            this.singlePenWidth = singlePenWidth;
            this.singlePenPattern = singlePenPattern;
            this.cgColor = cgColor;

            ValleLia.Drawing.Layer layer = this.Database.Layers.FindLayer(this.ID);
            if (layer != null)
            {
                layer.PenColor = this.penColor;
                layer.PenWidth = this.penWidth;
                layer.PenPattern = this.penPattern;
                layer.SinglePenWidth = this.singlePenWidth;
                layer.SinglePenPattern = this.singlePenPattern;
                layer.CGColor = this.cgColor;
            }
        }

        /// <summary>交点探索対象か、否かを設定する。（設計用）
        /// </summary>
        /// <param name="searchPoint">探索対象
        /// </param>
        public void InitSearchPoint(bool searchPoint)
        {
            // Writes the field directly and mirrors it, without the Backup or the redraw flag that
            // the SearchPoint setter adds.
            this.searchPoint = searchPoint;

            ValleLia.Drawing.Layer layer = this.Database.Layers.FindLayer(this.ID);
            if (layer != null)
            {
                layer.SearchPoint = this.searchPoint;
            }
        }

        #endregion

        #region グループ情報を登録する。
        /// <summary>グループ名称情報を初期化する。
        /// </summary>
        public void ClearGroupNames()
        {
            // Empties the dictionary without Backup and without clearing the drawing layer's group
            // names, so the two sets differ until group names are mirrored again.
            this.groupNames.Clear();
            GC.KeepAlive(this);
        }
        #endregion

        #region レイヤの情報をコピーする。
        /// <summary>レイヤの情報をコピーする。
        /// </summary>
        /// <param name="layer">コピー元オブジェクト
        /// </param>
        public void CopyLayer(Layer layer)
        {
            // Copies every attribute field from another Layer except oldName and division. It
            // takes no Backup and does not touch the base entity data, then pushes the full set to
            // this entity's drawing layer.
            this.name = layer.name;
            this.penColor = layer.penColor;
            this.penWidth = layer.penWidth;
            this.penPattern = layer.penPattern;
            this.cgColor = layer.cgColor;
            this.purposeID = layer.purposeID;
            this.partsSubSetID = layer.partsSubSetID;
            this.singlePenWidth = layer.singlePenWidth;
            this.singlePenPattern = layer.singlePenPattern;
            this.category = layer.category;
            // Group names are copied entry by entry into this layer's own dictionary, so the two
            // layers never share a dictionary and later edits on one leave the other unchanged. A
            // null source dictionary yields an empty set.
            if (this.groupNames == null)
            {
                this.groupNames = new Dictionary<string, string>();
            }

            this.groupNames.Clear();
            if (layer.groupNames != null)
            {
                foreach (string groupKey in layer.groupNames.Keys)
                {
                    this.groupNames[groupKey] = layer.groupNames[groupKey];
                }
            }

            this.filename = layer.filename;
            this.searchPoint = layer.searchPoint;
            this.hideOfCreateLayout = layer.hideOfCreateLayout;
            this.useNotSearchColor = layer.useNotSearchColor;
            this.notSearchColor = layer.notSearchColor;

            // 既に追加しているレイヤに対しても、適応する
            ValleLia.Drawing.Layer l = this.Database.Layers.FindLayer(this.ID);
            if (l != null)
            {
                l.PenColor = this.penColor;
                l.PenWidth = this.penWidth;
                l.PenPattern = this.penPattern;
                l.CGColor = this.cgColor;
                l.Name = this.name;
                l.PurposeID = this.purposeID;
                l.PartsSubSetID = this.partsSubSetID;
                l.EnabledSinglePen = this.EnabledSinglePen;
                l.SinglePenWidth = this.singlePenWidth;
                l.SinglePenPattern = this.singlePenPattern;
                l.Category = this.category;

                // The drawing layer's group names are replaced rather than merged, so any key it
                // held that the source lacks is removed.
                l.GroupNames.Clear();
                if (groupNames != null)
                {
                    foreach (string groupKey in groupNames.Keys)
                    {
                        l.GroupNames[groupKey] = groupNames[groupKey];
                    }
                }

                l.Filename = this.filename;
                l.SearchPoint = this.searchPoint;
                l.HideOfCreateLayout = this.hideOfCreateLayout;
                l.UseNotSearchColor = this.useNotSearchColor;
                l.NotSearchColor = this.notSearchColor;
            }
        }
        #endregion

        #region 画面に表示するデータを取得する。
        /// <summary>画面に表示するデータを取得する。
        /// </summary>
        public LayerInfo GetLayerInfo()
        {
            LayerInfo info;

            // Builds a detached snapshot for the dialog from the stored fields. Single-pen values
            // are therefore reported unmasked, whatever the category.
            string pName = null;
            string dName = null;

            info = new LayerInfo();
            info.Name = this.name;
            info.PenColor = this.penColor;
            info.PenWidth = this.penWidth;
            info.PenPattern = this.penPattern;
            info.CgColor = this.cgColor;
            var pId = this.purposeID;
            // Purpose and parts names are looked up through FindEntity and the Name parameter.
            // When an ID is 0, or no entity or name is found, that name on info is left as
            // LayerInfo constructed it.
            if (pId != 0)
            {
                pName = null;
                var purpose = FindEntity(pId);
                if (purpose != null && purpose.GetParameter("Name", ref pName))
                {
                    info.PurposeName = pName;
                }
            }
            var partsId = this.partsSubSetID;
            if (partsId != 0)
            {
                dName = null;
                var parts = FindEntity(partsId);
                if (parts != null && parts.GetParameter("Name", ref dName))
                {
                    info.PartsSubSetName = dName;
                }
            }
            info.SinglePenWidth = this.singlePenWidth;
            info.SinglePenPattern = this.singlePenPattern;
            // Categories are converted by member name, so both enums must share their names.
            // Enum.Parse throws ArgumentException for a name the target enum lacks.
            info.Category = (LayerInfo.LayerCategory)Enum.Parse(typeof(LayerInfo.LayerCategory), this.category.ToString());
            // A new dictionary is filled with copies of the entries, so editing info.GroupNames
            // does not alter this layer. Stored empty strings stay empty rather than becoming the
            // placeholder.
            info.GroupNames = new Dictionary<string, string>();
            if (this.groupNames != null && this.groupNames.Count > 0)
            {
                foreach (string gKey in this.groupNames.Keys)
                {
                    info.GroupNames[gKey] = this.groupNames[gKey];
                }
            }
            info.Filename = this.filename;
            // division only passes between this field and LayerInfo; no property of this class
            // exposes it.
            info.Division = this.division;
            info.SearchPoint = this.searchPoint;
            info.HideOfCreateLayout = this.hideOfCreateLayout;
            info.UseNotSearchColor = this.useNotSearchColor;
            info.NotSearchColor = this.notSearchColor;

            return info;
        }
        #endregion

        #region 画面で入力されたデータをセットする。
        /// <summary>画面で入力されたデータをセットする。
        /// </summary>
        public bool SetLayerInfo(uint purposeID, uint subSetID, LayerInfo info)
        {
            // A null info returns false and changes nothing. Otherwise one Backup is taken before
            // any change, and each value is then assigned through its property, so each setter
            // still decides on its own whether to back up, mirror and raise redraw flags.
            if (info == null)
            {
                return false;
            }
            this.Backup();

            // 画面で入力された値を適応する
            this.Name = info.Name;
            this.PenColor = info.PenColor;
            this.PenWidth = info.PenWidth;
            this.PenPattern = info.PenPattern;
            this.CGColor = info.CgColor;
            // PurposeID is assigned before Category. The PurposeID setter mirrors EnabledSinglePen
            // using the old category, and the Category setter, if the category changes, recomputes
            // it with both new values. The IDs come from the parameters, not from info, so the
            // purpose and parts names on info are not read back.
            this.PurposeID = purposeID;
            this.PartsSubSetID = subSetID;
            // These setters compare against the stored fields, so values for a non-Facility layer
            // are still stored even though the getters report 0.
            this.SinglePenWidth = info.SinglePenWidth;
            this.SinglePenPattern = info.SinglePenPattern;
            this.Category = (ValleLia.Drawing.Layer.LayerCategory)Enum.Parse(typeof(ValleLia.Drawing.Layer.LayerCategory), info.Category.ToString());
            // The dictionary is replaced before the incoming entries are applied. Keys the dialog
            // did not return are therefore gone. Because the replacement is empty, the per-key
            // setters below back up and mirror each entry. Keys that are missing or set to the
            // placeholder are not mirrored by the setters, so the displayed layer's group names
            // are cleared here as well.
            this.groupNames = new Dictionary<string, string>();
            var groupLayer = this.Database.Layers.FindLayer(this.ID);
            if (groupLayer != null)
            {
                groupLayer.GroupNames.Clear();
            }
            if (info.GroupNames != null && info.GroupNames.Count > 0)
            {
                foreach (string gKey in info.GroupNames.Keys)
                {
                    this[gKey] = info.GroupNames[gKey];
                }
            }

            this.Filename = info.Filename;
            // division has no setter, so it is written straight to the field, without Backup or
            // mirroring.
            this.division = info.Division;
            this.SearchPoint = info.SearchPoint;
            this.HideOfCreateLayout = info.HideOfCreateLayout;
            this.UseNotSearchColor = info.UseNotSearchColor;
            this.NotSearchColor = info.NotSearchColor;
 
            // true means the values were applied; it does not report whether anything actually
            // changed.
            return true;
        }
        #endregion

        #region 最背面優先表示属性をセットする
        public void SetNotSearchColorInfo(bool isUseNotSearchColor, short notSearchColorNo, bool isUpdateDraw)
        {
            // One Backup covers both values and is taken only when at least one differs. For
            // example, with false and 3 stored, a call with false, 5 and isUpdateDraw false stores
            // 5, mirrors both values and leaves the redraw flag unset. A second call with the same
            // values does nothing.
            if (this.useNotSearchColor != isUseNotSearchColor || this.notSearchColor != notSearchColorNo)
            {
                // バックアップ
                this.Backup();
                // 値を変更する
                this.useNotSearchColor = isUseNotSearchColor;
                this.notSearchColor = notSearchColorNo;

                // 既に追加しているレイヤに対しても、適応する
                var layer = this.Database.Layers.FindLayer(this.ID);
                if (layer != null)
                {
                    layer.UseNotSearchColor = useNotSearchColor;
                    layer.NotSearchColor = notSearchColor;
                }

                if (isUpdateDraw)
                {
                    this.Database.SetUpdateDrawEntityByLayer();
                }

                GC.KeepAlive(this);
            }

        }
        #endregion

        #region EntityTreeViewで使用する
        /// <summary>要素の種類を取得する。
        /// </summary>
        public override string EntityType
        {
            get { return "Drawing.Layer.Layer"; }
        }

        /// <summary>EntityTreeViewでレイヤを表示する使用するか否かを取得する。
        /// </summary>
        public override bool IsNeedForEntityTreeRecreate
        {
            get { return true; }
        }
        #endregion

        #region クローンを生成する
        /// <summary>クローンを生成する。現オブジェクトのクローン（シンボル情報はコピーしない）
        /// </summary>
        /// <returns>生成したクローン
        /// </returns>
        public override DbEntity Clone()
        {
            // The new Layer gets its own empty dictionary from the constructor, and Copy then
            // fills it, so the clone shares no group dictionary with the source.
            var entity = new Layer();
            entity.Copy(this);
            return (entity);
        }
        #endregion

        #region 情報をコピーする。
        /// <summary>情報をコピーする。
        /// </summary>
        /// <param name="sourceEntity">コピー元要素オブジェクト
        /// </param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base data are copied first. The Layer fields follow only when the source is a Layer;
            // otherwise only the base part is copied. Unlike CopyLayer this includes oldName, but
            // division is not copied, and nothing is backed up or pushed to the drawing layer.
            base.Copy(sourceEntity);

            var layer = sourceEntity as Layer;
            if (layer != null)
            {
                this.name = layer.name;
                this.penColor = layer.penColor;
                this.penWidth = layer.penWidth;
                this.penPattern = layer.penPattern;
                this.cgColor = layer.cgColor;
                this.purposeID = layer.purposeID;
                this.partsSubSetID = layer.partsSubSetID;
                this.singlePenWidth = layer.singlePenWidth;
                this.singlePenPattern = layer.singlePenPattern;
                this.category = layer.category;
                if (this.groupNames == null)
                {
                    this.groupNames = new Dictionary<string, string>();
                }

                // Clearing before copying makes the target's group set equal to the source's
                // rather than a merge of the two.
                this.groupNames.Clear();
                if (layer.groupNames != null)
                {
                    foreach (string groupKey in layer.groupNames.Keys)
                    {
                        this.groupNames[groupKey] = layer.groupNames[groupKey];
                    }
                }

                this.filename = layer.filename;
                this.oldName = layer.oldName;
                this.searchPoint = layer.searchPoint;
                this.hideOfCreateLayout = layer.hideOfCreateLayout;
                this.useNotSearchColor = layer.useNotSearchColor;
                this.notSearchColor = layer.notSearchColor;
                return;
            }
        }

        #endregion

        #region 直列化関連

        #region Readerから情報を読み取る。
        /// <summary>Readerから情報を読み取る。
        /// </summary>
        /// <param name="reader">読み込みクラスオブジェクト
        /// </param>
        /// <exception cref="System.IO.IOException">入力エラー
        /// </exception>
        public override void Read(DictionaryReader reader)
        {
            // Reads the base data, then each field under the key that Write uses, in the same
            // order: pen and category values, the group-name block, then file name, old name and
            // the flags.
            int entryIndex;
            string key;
            int count;

            // 親クラスの情報を読む
            base.Read(reader);

            // データを取得する。
            reader.ReadString("Name", ref this.name);
            reader.ReadInt16("PenColor", ref this.penColor);
            reader.ReadInt16("PenWidth", ref this.penWidth);
            reader.ReadInt16("PenPattern", ref this.penPattern);
            reader.ReadUInt32("CGColor", ref this.cgColor);
            reader.ReadUInt32("PurposeID", ref this.purposeID);
            reader.ReadUInt32("PartsSubSetID", ref this.partsSubSetID);
            reader.ReadInt16("SinglePenWidth", ref this.singlePenWidth);
            reader.ReadInt16("SinglePenPattern", ref this.singlePenPattern);
            reader.ReadEnum<ValleLia.Drawing.Layer.LayerCategory>("Category", ref this.category);

            // グループ名称情報を取得する
            groupNames.Clear();
            // count starts at 0, so if the reader leaves the ref value untouched, the loop below
            // is skipped. Entries are read as GroupNames.Key0 and GroupNames.Value0 up to count
            // minus one. With count 2, the keys Key0, Value0, Key1 and Value1 are read.
            count = 0;
            reader.ReadInt32("GroupNames.Count", ref count);
            entryIndex = 0;
            if (0 < count)
            {
                do
                {
                    // Both strings start empty on each pass, so if the reader leaves either ref
                    // untouched, the entry is stored with an empty string in that place. A later
                    // duplicate key overwrites the earlier value.
                    string keyString = "";
                    string stringData = keyString;
                    key = keyString;
                    // stringData receives the group key and key receives the group value, so the
                    // dictionary is filled with stringData mapped to key.
                    reader.ReadString("GroupNames.Key" + entryIndex, ref stringData);
                    reader.ReadString("GroupNames.Value" + entryIndex, ref key);

                    groupNames[stringData] = key;
                    entryIndex++;
                } while (entryIndex < count);
            }

            // 用途が設定されていない標準レイヤは汎用として扱う
            if (this.category == ValleLia.Drawing.Layer.LayerCategory.Facility && this.purposeID == 0 && this.partsSubSetID == 0 )
            {
                // A Facility layer with neither a purpose ID nor a parts ID is loaded as General.
                // For example, a stored Facility layer with both IDs 0 comes back as General, and
                // its single-pen values read as 0. This rule applies only on load; the setters do
                // not apply it.
                this.category = ValleLia.Drawing.Layer.LayerCategory.General;
            }

            // ファイル名,元名称
            reader.ReadString("FileName", ref this.filename);
            reader.ReadString("OldName", ref this.oldName);
            reader.ReadBoolean("SearchPoint", ref this.searchPoint);
            reader.ReadBoolean("HideOfCreateLayout", ref this.hideOfCreateLayout);
            reader.ReadBoolean("UseNotSearchColor", ref this.useNotSearchColor);
            reader.ReadInt16("NotSearchColor", ref this.notSearchColor);
            GC.KeepAlive(this);
        }
        #endregion

        #region Writerへ情報を書き込む。
        /// <summary>Writerへ情報を書き込む。
        /// </summary>
        /// <param name="writer">書き込みクラスオブジェクト
        /// </param>
        /// <exception cref="System.IO.IOException">出力エラー
        /// </exception>
        public override void Write(DictionaryWriter writer)
        {
            // Writes keys in the order Read expects. The count is written before the pairs so that
            // Read knows how many indexed keys to fetch.
            string key;
            string tempkey;
            base.Write(writer);

            // 名称など
            writer.WriteString("Name", this.name);
            writer.WriteInt16("PenColor", this.penColor);
            writer.WriteInt16("PenWidth", this.penWidth);
            writer.WriteInt16("PenPattern", this.penPattern);
            writer.WriteUInt32("CGColor", this.cgColor);
            writer.WriteUInt32("PurposeID", this.purposeID);
            writer.WriteUInt32("PartsSubSetID", this.partsSubSetID);
            writer.WriteInt16("SinglePenWidth", this.singlePenWidth);
            writer.WriteInt16("SinglePenPattern", this.singlePenPattern);
            writer.WriteEnum<ValleLia.Drawing.Layer.LayerCategory>("Category", this.category);

            // グループ名称情報
            if (this.groupNames != null)
            {
                // Entries are numbered from 0 in the dictionary's enumeration order, and the index
                // is the only link between a key and its value. Two entries produce
                // GroupNames.Count 2, then GroupNames.Key0, GroupNames.Value0, GroupNames.Key1 and
                // GroupNames.Value1.
                tempkey = "GroupNames.Count";
                writer.WriteInt32(tempkey, groupNames.Count);
                int keyNumber = 0;
                foreach (string groupKey in groupNames.Keys)
                {
                    writer.WriteString("GroupNames.Key" + keyNumber, groupKey);
                    var dataDictionary = this.groupNames;
                    key = "GroupNames.Value";
                    writer.WriteString(key + keyNumber, dataDictionary[groupKey]);
                    keyNumber++;
                }
            }
            else
            {
                // A null dictionary is saved as count 0, which Read loads as an empty set.
                writer.WriteInt32("GroupNames.Count", 0);
            }

            // ファイル名 および 元 名称
            writer.WriteString("FileName", this.filename);
            writer.WriteString("OldName", this.oldName);
            writer.WriteBoolean("SearchPoint", this.searchPoint);
            writer.WriteBoolean("HideOfCreateLayout", this.hideOfCreateLayout);
            writer.WriteBoolean("UseNotSearchColor", this.useNotSearchColor);
            writer.WriteInt16("NotSearchColor", this.notSearchColor);

            GC.KeepAlive(this);
        }
        #endregion

        #region 名称と値で値取得
        /// <summary>名称と値で値取得
        /// </summary>
        /// <param name="name">名称
        /// </param>
        /// <param name="value">値
        /// </param>
        /// <returns>bool
        /// </returns>
        public override bool GetParameter(string name, ref string value)
        {
            // 親クラスで成功しているか
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            // After the base class declines, names are matched exactly and case-sensitively, and
            // each match returns true with value taken from the property getter. SinglePenWidth
            // and SinglePenPattern therefore report 0 on non-Facility layers, and booleans come
            // out as True or False.
            bool handled = false;
            if (name == "Name")
            {
                handled = true;
                value = this.Name;
                return handled;
            }
            else
            {
                if (name == "PenColor")
                {
                    handled = true;
                    short penColorValue = this.PenColor;
                    value = penColorValue.ToString();
                    return handled;
                }
                else
                {
                    if (name == "PenWidth")
                    {
                        handled = true;
                        short penWidthValue = this.PenWidth;
                        value = penWidthValue.ToString();
                        return handled;
                    }
                    else
                    {
                        if (name == "PenPattern")
                        {
                            handled = true;
                            short penPatternValue = this.PenPattern;
                            value = penPatternValue.ToString();
                            return handled;
                        }
                        else
                        {
                            if (name == "CGColor")
                            {
                                handled = true;
                                var cgColorValue = this.CGColor;
                                value = cgColorValue.ToString();
                                return handled;
                            }
                            else
                            {
                                if (name == "PurposeID")
                                {
                                    handled = true;
                                    var purposeIdValue = this.PurposeID;
                                    value = purposeIdValue.ToString();
                                    return handled;
                                }
                                else
                                {
                                    if (name == "PartsSubSetID")
                                    {
                                        handled = true;
                                        var subSetIdValue = this.PartsSubSetID;
                                        value = subSetIdValue.ToString();
                                        return handled;
                                    }
                                    else
                                    {
                                        if (name == "SinglePenWidth")
                                        {
                                            handled = true;
                                            var singleWidthValue = this.SinglePenWidth;
                                            value = singleWidthValue.ToString();
                                            return handled;
                                        }
                                        else
                                        {
                                            if (name == "SinglePenPattern")
                                            {
                                                handled = true;
                                                var singlePatternValue = this.SinglePenPattern;
                                                value = singlePatternValue.ToString();
                                                return handled;
                                            }
                                            else
                                            {
                                                // The parameter name here is Filename, while Read
                                                // and Write use the key FileName.
                                                if (name == "Filename")
                                                {
                                                    handled = true;
                                                    value = this.Filename;
                                                    return handled;
                                                }
                                                else
                                                {
                                                    if (name == "Category")
                                                    {
                                                        handled = true;
                                                        // The int cast and cast back give the same enum
                                                        // value, so value is the member name, such as
                                                        // General.
                                                        var categoryValue = (int)this.Category;
                                                        value = ((ValleLia.Drawing.Layer.LayerCategory)categoryValue).ToString();
                                                        return handled;
                                                    }
                                                    else
                                                    {
                                                        if (name == "OldName")
                                                        {
                                                            handled = true;
                                                            value = this.OldName;
                                                            return handled;
                                                        }
                                                        else
                                                        {
                                                            if (name == "SearchPoint")
                                                            {
                                                                handled = true;
                                                                var searchPointValue = this.SearchPoint;
                                                                value = searchPointValue.ToString();
                                                                return handled;
                                                            }
                                                            else
                                                            {
                                                                if (name == "HideOfCreateLayout")
                                                                {
                                                                    handled = true;
                                                                    var hideValue = this.HideOfCreateLayout;
                                                                    value = hideValue.ToString();
                                                                    return handled;
                                                                }
                                                                else
                                                                {
                                                                    if (name == "UseNotSearchColor")
                                                                    {
                                                                        handled = true;
                                                                        var useNotSearchValue = this.UseNotSearchColor;
                                                                        value = useNotSearchValue.ToString();
                                                                        return handled;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (name == "NotSearchColor")
                                                                        {
                                                                            handled = true;
                                                                            var notSearchColorValue = this.NotSearchColor;
                                                                            value = notSearchColorValue.ToString();
                                                                            return handled;
                                                                        }
                                                                        else
                                                                        {
                                                                            // An unknown name returns false and leaves value as
                                                                            // the caller passed it.
                                                                            return handled;
                                                                        }

                                                                    }
                                                                }
                                                            }
                                                        }

                                                    }

                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            }
        }
        #endregion

        #region 名称と値で値設定
        /// <summary>名称と値で値設定
        /// </summary>
        /// <param name="name">名称
        /// </param>
        /// <param name="value">値
        /// </param>
        /// <returns>bool
        /// </returns>
        public override bool SetParameter(string name, string value)
        {
            // 親クラスで成功しているか
            if (base.SetParameter(name, value))
            {
                return true;
            }

            // Names are tested against the same set as GetParameter, but through a chain of
            // inequalities, so each name is handled in the else branch where it first matches.
            // Each match converts the string with StringConvert and assigns through the property,
            // so change checks, Backup, mirroring and redraw flags all apply.
            bool known = false;
            if (name != "Name")
            {
                if (name != "PenColor")
                {
                    if (name != "PenWidth")
                    {
                        if (name != "PenPattern")
                        {
                            if (name != "CGColor")
                            {
                                if (name != "PurposeID")
                                {
                                    if (name != "PartsSubSetID")
                                    {
                                        if (name != "SinglePenWidth")
                                        {
                                            if (name != "SinglePenPattern")
                                            {
                                                if (name != "Filename")
                                                {
                                                    if (name != "Category")
                                                    {
                                                        if (name != "OldName")
                                                        {
                                                            if (name != "SearchPoint")
                                                            {
                                                                if (name != "HideOfCreateLayout")
                                                                {
                                                                    if (name != "UseNotSearchColor")
                                                                    {
                                                                        // Only NotSearchColor is tested with equality at the
                                                                        // innermost level. Any other name that reaches here
                                                                        // leaves known false, and the method returns false.
                                                                        if (name == "NotSearchColor")
                                                                        {
                                                                            known = true;
                                                                            this.NotSearchColor = StringConvert.ToInt16(value);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        known = true;
                                                                        this.UseNotSearchColor = StringConvert.ToBoolean(value);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    known = true;
                                                                    this.HideOfCreateLayout = StringConvert.ToBoolean(value);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                known = true;
                                                                this.SearchPoint = StringConvert.ToBoolean(value);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            known = true;
                                                            this.OldName = value;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        known = true;
                                                        // Category is assigned through its setter, so the
                                                        // drawing layer's EnabledSinglePen is recomputed.
                                                        this.Category = StringConvert.ToEnum<ValleLia.Drawing.Layer.LayerCategory>(value);
                                                    }
                                                }
                                                else
                                                {
                                                    known = true;
                                                    this.Filename = value;
                                                }
                                            }
                                            else
                                            {
                                                known = true;
                                                this.SinglePenPattern = StringConvert.ToInt16(value);
                                            }
                                        }
                                        else
                                        {
                                            known = true;
                                            this.SinglePenWidth = StringConvert.ToInt16(value);
                                        }
                                    }
                                    else
                                    {
                                        known = true;
                                        this.PartsSubSetID = StringConvert.ToUInt32(value);
                                    }
                                }
                                else
                                {
                                    known = true;
                                    this.PurposeID = StringConvert.ToUInt32(value);
                                }
                            }
                            else
                            {
                                known = true;
                                this.CGColor = StringConvert.ToUInt32(value);
                            }
                        }
                        else
                        {
                            known = true;
                            this.PenPattern = StringConvert.ToInt16(value);
                        }
                    }
                    else
                    {
                        known = true;
                        this.PenWidth = StringConvert.ToInt16(value);
                    }
                }
                else
                {
                    known = true;
                    this.PenColor = StringConvert.ToInt16(value);
                }
            }
            else
            {
                known = true;
                this.Name = value;
            }

            return known;
        }
        #endregion

        #region パターン番号置き換えに対応する
        /// <summary>パターン番号置き換えに対応する
        /// </summary>
        /// <param name="patternNoDictionary">番号辞書
        /// </param>
        public override void ReplacedPatternNo(Int16Dictionary patternNoDictionary)
        {
            short number1;
            // number2 carries penPattern and number1 carries singlePenPattern through the mapping.
            // Each number is replaced by its entry in patternNoDictionary when present. Otherwise
            // it is kept if the pattern table accepts it as an index, and reset to 1 if not. For
            // example, penPattern 5 with the entry 5 to 12 becomes 12, and singlePenPattern 9,
            // absent and rejected by IsEnableIndex, becomes 1.
            short number2 = penPattern;
            number1 = singlePenPattern;
            if (patternNoDictionary.ContainsKey(number2))
            {
                number2 = patternNoDictionary[number2];
            }
            else
            {
                short pNo = (base.Patterns.Patterns.IsEnableIndex(number2)) ? number2 : (short)1;
                number2 = pNo;
            }

            if (patternNoDictionary.ContainsKey(number1))
            {
                number1 = patternNoDictionary[number1];
            }
            else
            {
                short spNo = (base.Patterns.Patterns.IsEnableIndex(number1)) ? number1 : (short)1;
                number1 = spNo;
            }
            // One Backup covers both patterns and is taken only when either changes. The fields
            // are written directly and mirrored, and no redraw flag is raised.
            if (number2 != this.penPattern || number1 != this.singlePenPattern)
            {
                // バックアップ
                this.Backup();

                this.penPattern = number2;
                this.singlePenPattern = number1;

                // 既に追加しているレイヤに対しても、適応する
                var layer = this.Database.Layers.FindLayer(this.ID);
                if (layer != null)
                {
                    layer.PenPattern = this.penPattern;
                    layer.SinglePenPattern = this.singlePenPattern;
                }
            }
        }
        #endregion

        #region エンティティIDを変更する。
        /// <summary>エンティティIDを変更する。
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            // After the base remapping, both IDs are looked up in info.Dictionary, and an ID
            // without an entry becomes 0. For example, purposeID 40 with the entry 40 to 75
            // becomes 75, and partsSubSetID 33 with no entry becomes 0. Assignment goes through
            // the setters, so each change is backed up and mirrored, and a purpose change
            // refreshes EnabledSinglePen on the drawing layer.
            base.ReplacedEntityID(info);

            uint entityID;
            var idPurpose = this.purposeID;
            if (info.Dictionary.TryGetValue(idPurpose, out entityID))
            {
                this.PurposeID = entityID;
            }
            else
            {
                this.PurposeID = 0;
            }
            var idSubSet = this.partsSubSetID;
            if (info.Dictionary.TryGetValue(idSubSet, out entityID))
            {
                this.PartsSubSetID = entityID;
            }
            else
            {
                this.PartsSubSetID = 0;
            }
        }
        #endregion

        #endregion

        #region データベースへのイベント
        /// <summary>データベースに追加された時のイベント
        /// </summary>
        /// <param name="arg">データベースイベント引数
        /// </param>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Creates the drawing-side layer for this entity under the same ID and fills it from
            // the stored fields. EnabledSinglePen is computed from the category and purpose as
            // they stand at this moment.
            ValleLia.Drawing.Layer layer = new ValleLia.Drawing.Layer();
            layer.ID = base.ID;
            layer.Name = this.name;
            layer.PenColor = this.penColor;
            layer.PenWidth = this.penWidth;
            layer.PenPattern = this.penPattern;
            layer.CGColor = this.cgColor;
            layer.PurposeID = this.purposeID;
            layer.PartsSubSetID = this.partsSubSetID;
            // ルールと、客先情報から線種が有効になっている
            layer.EnabledSinglePen = this.EnabledSinglePen;
            layer.SinglePenWidth = this.singlePenWidth;
            layer.SinglePenPattern = this.singlePenPattern;
            layer.Category = this.category;
            // A null dictionary is replaced by an empty one first so that the copy loop below can
            // enumerate it.
            if (this.groupNames == null)
            {
                this.groupNames = new Dictionary<string, string>();
            }

            layer.GroupNames.Clear();
            foreach (string groupKey in groupNames.Keys)
            {
                layer.GroupNames[groupKey] = groupNames[groupKey];
            }

            // The layer is added to Database.Layers before its file name, colour settings and
            // flags are assigned. From this point FindLayer returns it, so setters called later on
            // this entity mirror to it.
            this.Database.Layers.AddLayer(layer);
            layer.Filename = this.filename;
            layer.UseNotSearchColor = this.useNotSearchColor;
            layer.NotSearchColor = this.notSearchColor;
            layer.SearchPoint = this.searchPoint;
            layer.HideOfCreateLayout = this.hideOfCreateLayout;
            // The layer bar lists the new layer at the next idle, once the command has named it.
            this.Database.LayersPanel?.SetUpdateItemsInIdle();
        }
        #endregion

        #region データベースから削除する。
        /// <summary>データベースから削除する。
        /// </summary>
        /// <param name="arg">データベースイベント引数
        /// </param>
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Removes the drawing layer by ID and drops the ID from the layouts and viewports as
            // well. The entity's own fields are kept, and RestoreToDatabaseEvent rebuilds the
            // drawing layer from them.
            Database.Layers.RemoveLayer(this.ID);
            // レイアウトおよびビューボートに追加されているレイヤを削除する
            Database.Layouts.RemoveDrawLayer(this.ID);
            Database.Viewports.RemoveDrawLayer(this.ID);
            Database.LayersPanel?.SetUpdateItemsInIdle();

            GC.KeepAlive(this);
        }
        #endregion

        #region データベースへ復旧する。
        /// <summary>データベースへ復旧する。
        /// </summary>
        /// <param name="arg">データベースイベント引数
        /// </param>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Reuses the drawing layer if one with this ID is still registered; otherwise it
            // creates one and adds it. Every attribute is then overwritten from the stored fields,
            // and the group names are replaced as a whole.
            ValleLia.Drawing.Layer layer = Database.Layers.FindLayer(this.ID);
            if (layer == null)
            {
                layer = new ValleLia.Drawing.Layer();
                layer.ID = this.ID;
                Database.Layers.AddLayer(layer);
            }
            layer.Name = this.name;
            layer.PenColor = this.penColor;
            layer.PenWidth = this.penWidth;
            layer.PenPattern = this.penPattern;
            layer.CGColor = this.cgColor;
            layer.PurposeID = this.purposeID;
            layer.PartsSubSetID = this.partsSubSetID;
            // ルールと、客先情報から線種が有効になっている
            layer.EnabledSinglePen = this.EnabledSinglePen;
            layer.SinglePenWidth = this.singlePenWidth;
            layer.SinglePenPattern = this.singlePenPattern;
            layer.Category = this.category;
            layer.GroupNames.Clear();
            if (this.groupNames != null)
            {
                foreach (string groupKey in groupNames.Keys)
                {
                    layer.GroupNames[groupKey] = groupNames[groupKey];
                }
            }

            // Restoring can bring back different pen and colour values, so both the shading flag
            // and the layer-based redraw flag are raised.
            Database.SetUpdateShadingEntity();
            Database.SetUpdateDrawEntityByLayer();

            // バックアップは不要
            layer.Filename = this.filename;
            layer.SearchPoint = this.searchPoint;
            layer.HideOfCreateLayout = this.hideOfCreateLayout;
            layer.UseNotSearchColor = this.useNotSearchColor;
            layer.NotSearchColor = this.notSearchColor;
        }
        #endregion
    }
}
