/*
 * Decides how imported IFC elements land in the drawing: the layer and layer group of each
 * element, its line and CG colors, its paint flag, and which drawing entity is built from its
 * shape item (an architectural member, a sweep or a polygon mesh). Layer and color choices depend
 * on shared instance state: importSettings, the InfiPoints and FromFilder mode flags, the
 * InfiPoints color numbers, and shapeItemColors, which is keyed by the ids in each shape item.
 * CreateIfcEntityArr dispatches on the shape type. Whenever a shape cannot become an editable
 * member, it sets the item's AutoCreateMesh flag and records a reason in the Excel report the
 * first time. SetClippings trims a sweep item's base point and depth for parallel half-space
 * clippings, or hands the item to mesh generation. Most built entities are then moved by
 * importSettings.MoveArg.
 */
using static ValleLia.Application;
using ValleLia.Commands.DWGdirect;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// IFC 直接読み込み用のコマンドクラスです。
    /// </summary>
    public partial class Import : ValleLia.Commands.DWGdirect.Import
    {
        /// <summary>
        /// IFC 直接インポート用の親レイヤー グループ名。
        /// </summary>
        private string layerGrpName;
        /// <summary>
        /// IFC インポート用設定。
        /// </summary>
        private ImportSettings importSettings;
        /// <summary>
        /// 図形ごとの色情報リスト。
        /// </summary>
		private Dictionary<string, uint> shapeItemColors;
        /// <summary>
        /// Infi-Points リンク読込か。
        /// </summary>
        private bool isInfiPoints;
        /// <summary>
        /// 既存面取（IFC）情報のカラー番号。
        /// </summary>
        private short infiPointsFactIFCColorNo;
        /// <summary>
        /// リべ部材（IFC）情報のカラー番号。
        /// </summary>
        private short infiPointsIFCColorNo;
        /// <summary>
        /// リンク図形の「ペイント」フラグに設定する値
        /// </summary>
        /// <remarks>
        /// false の場合「OFF」、true の場合「ON」
        /// </remarks>
        private bool infiPointsPaintFlag;
        /// <summary>
        /// FromFilderからのアクセスか。
        /// </summary>
        private bool isFromFilder = false;


        /// <summary>
        /// 基礎図形の認識建物階高のデフォルト設定名取得。
        /// </summary>
        /// <param name="ifcEntity">
        /// IFCエンティティ情報
        /// </param>
        /// <returns>
        /// 基礎の認識建物階高のデフォルト設定名
        /// </returns>
        private string GetSelectBaseFloorName(IfcEntity ifcEntity)
        {
            // The floor name is chosen in this order: the entity's own sort entry, then the
            // unassigned-floor label if FloorHeightNew contains it, otherwise the level name that
            // GetReviceHeight writes for the value 0.
            string selectBaseFloor = "";
            SortItem item = null;
            if (importSettings.SortEntity.TryGetValue(ifcEntity.P21ID, out item))
            {
                selectBaseFloor = item.FloorName;
            }
            else
            {
                if (this.importSettings.FloorHeightNew.Contains("フロア未設定"))
                {
                    selectBaseFloor = "フロア未設定";
                }
                else
                {
                    double dummyHeight = 0.0f; // ここで求めるのはレベル名のみ。

                    // レベル名を求める。
                    importSettings.FloorHeightNew.GetReviceHeight(0, ref selectBaseFloor, ref dummyHeight);
                }
            }

            // GC.KeepAlive keeps this instance reachable up to this point; the same call closes
            // most methods here.
            GC.KeepAlive(this);

            return selectBaseFloor;
        }

        ///<summary>
        ///IFCエンティティに割り当てるレイヤーを決定する
        ///</summary>
        ///<param name="ifcEntity">IFCエンティティ。IFCファイルを読み込む手続きを経て生成されます。</param>
        ///<param name="item">整形済みの図形情報。</param>
        ///<param name="autoMesh">自動でポリゴンメッシュを生成するおそれがあるか。</param>
        ///<param name="category">図面の属性区分。</param>
        ///<param name="isImportGeneral">IfcBuildingElementProxy(汎用モデル図形)を取り込んだか。</param>
        ///<param name="isSetSleeve">IfcBuildingElementProxy(汎用モデル図形)に対してスリーブを解釈するか。</param>
        private uint GetIfcLayerID(IfcEntity ifcEntity, IfcShapeItem item, bool autoMesh, Layer.LayerCategory category, bool isImportGeneral, bool isSetSleeve)
        {
            // Builds the layer name first, then the line color and the CG color, then resolves a
            // Plan-versus-Model name clash, and finally gets the layer ID from the group that
            // matches the current mode; the name and both colors go into GetLayerID together.
            string layerName = "";
            short layerColor;
            SortItem sortItem = null;
            string sheetName = null;

            // A proxy counts as a provision for void when either ObjectType or PredefinedType says
            // so; such elements never get the general-shape suffix below.
            bool isProvisionForVoid = false;
            string objectType = ifcEntity.GetString("ObjectType");
            string predefinedType = ifcEntity.GetString("PredefinedType");
            if(objectType == "ProvisionForVoid" || predefinedType == ".PROVISIONFORVOID.")
            {
                isProvisionForVoid = true;
            }

            // InfiPoints links ignore the import settings for naming: general shapes go to a
            // "structure" layer and everything else to "その他(ダクト)", both inside the group
            // layerGrpName + ".RebroLinkFromInfiPoints".
            if (isInfiPoints)
            {
                if (isImportGeneral)
                {
                    layerName = "structure";
                    ValleLia.Entities.Drawing.Layer newLayer = FindLayerEntity(layerName, layerGrpName + ".RebroLinkFromInfiPoints");
                    // Numbering starts at 2, and the loop stops at the first name that either does
                    // not exist or already has the matching pen color. Example: "structure" exists
                    // with another color and "structure(2)" does not exist, so "structure(2)" is
                    // chosen and will be created.
                    int renban = 2;
                    string layerNameTemp = layerName;
                    while (newLayer != null)
                    {
                        //色番号と一致する既存レイヤ名が出るまで、連番を増やす。
                        if (newLayer.PenColor == infiPointsIFCColorNo)
                        {
                            break;
                        }
                        // The base name is kept in layerNameTemp, so each suffix replaces the
                        // previous one instead of stacking: "structure(2)", then "structure(3)".
                        layerName = string.Format("{0}({1})", layerNameTemp, renban);
                        renban++;
                        newLayer = FindLayerEntity(layerName, layerGrpName + ".RebroLinkFromInfiPoints");
                    }

                }
                else
                {
                    layerName = "その他" + "(" + "ダクト" + ")";
                    // Same search as above, matched against infiPointsFactIFCColorNo instead.
                    ValleLia.Entities.Drawing.Layer newLayer = FindLayerEntity(layerName, layerGrpName + ".RebroLinkFromInfiPoints");
                    int renban = 2;
                    string layerNameTemp = layerName;
                    while (newLayer != null)
                    {
                        //色番号と一致する既存レイヤ名が出るまで、連番を増やす。
                        if (newLayer.PenColor == infiPointsFactIFCColorNo)
                        {
                            break;
                        }
                        layerName = string.Format("{0}({1})", layerNameTemp, renban);
                        renban++;
                        newLayer = FindLayerEntity(layerName, layerGrpName + ".RebroLinkFromInfiPoints");
                    }

                }
            }
            else
            {
                // When layers are loaded from the file, the name comes from the entity's sort
                // entry; IfcSpace is excluded and always takes the entity-name path below.
                if (importSettings.FlagLoadLayer && ifcEntity.EntityClass != "IfcSpace")
                {
                    if (importSettings.SortEntity.TryGetValue(ifcEntity.P21ID, out sortItem))
                    {
                        layerName = sortItem.LayerName;
                    }
                    else
                    {
                        layerName = "レイヤー未設定";
                    }
                    // The general-shape suffix is added only for Model-category proxies that are
                    // not provisions for void.
                    if (category == Layer.LayerCategory.Model && isImportGeneral && !isProvisionForVoid)
                    {
                        layerName = layerName + " (汎用図形)";
                    }
                }
                else
                {
                    // Without loaded layers, the name is the entity name (or "その他" when it is
                    // empty), then the optional suffix, then the class. Example: EntityName "壁"
                    // with class IfcWall gives "壁 - IfcWall".
                    if (string.IsNullOrEmpty(ifcEntity.EntityName))
                    {
                        layerName = layerName + "その他";
                    }
                    else
                    {
                        layerName = layerName + ifcEntity.EntityName;
                    }
                    if (category == Layer.LayerCategory.Model && isImportGeneral && !isProvisionForVoid)
                    {
                        layerName = layerName + " (汎用図形)";
                    }
                    layerName = layerName + " - " + ifcEntity.EntityClass; //レイヤと要素の種類
                }
            }

            // On a miss, TryGetValue leaves sheetName null; string concatenation treats null as
            // empty, so the names and groups built later then start directly with the layer or
            // layerGrpName.
            sheetName = "";
            if (importSettings.TfasSheetName.TryGetValue(ifcEntity.P21ID, out sheetName))
            {
                layerName = sheetName + layerName;

            }


            ImportSettings setting = importSettings;
            //色(線色)
            layerColor = setting.ColorLayer;

            // Per-element line colors apply only when layers are not loaded from the file. Names
            // are compared exactly, and any other name falls to ColorOther. With FlagLoadLayer on,
            // ColorLayer stays for every entity.
            if (!setting.FlagLoadLayer && ifcEntity.EntityName == "梁")
            {
                layerColor = importSettings.ColorBeam;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "柱")
            {
                layerColor = importSettings.ColorColumn;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "壁")
            {
                layerColor = importSettings.ColorWall;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "床")
            {
                layerColor = importSettings.ColorSlab;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "屋根")
            {
                layerColor = importSettings.ColorRoof;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "天井")
            {
                layerColor = importSettings.ColorCeiling;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "フーチング")
            {
                layerColor = importSettings.ColorFooting;
            }
            else if (!setting.FlagLoadLayer)
            {
                layerColor = importSettings.ColorOther;
            }


            // This override touches only the line color; the CG color below is still picked by the
            // normal rules.
            if (ifcEntity.EntityClass == "IfcSpace")
            {
                //Entity種別がIfcSpaceの場合は「灰色」にする
                layerColor = 30;
            }

            //CG色
            uint cgColor;

            // The CG color follows the same selection as the line color, using the CG-prefixed
            // settings.
            setting = importSettings;
            cgColor = setting.CGColorLayer;

            if (!setting.FlagLoadLayer && ifcEntity.EntityName == "梁")
            {
                cgColor = importSettings.CGColorBeam;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "柱")
            {
                cgColor = importSettings.CGColorColumn;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "壁")
            {
                cgColor = importSettings.CGColorWall;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "床")
            {
                cgColor = importSettings.CGColorSlab;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "屋根")
            {
                cgColor = importSettings.CGColorRoof;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "天井")
            {
                cgColor = importSettings.CGColorCeiling;
            }
            else if (!setting.FlagLoadLayer && ifcEntity.EntityName == "フーチング")
            {
                cgColor = importSettings.CGColorFooting;
            }
            else if (!setting.FlagLoadLayer)
            {
                cgColor = importSettings.CGColorOther;
            }

            // InfiPoints mode replaces both colors last, so it wins over the settings and the
            // IfcSpace override; the CG value is the palette entry's ARGB taken as uint.
            if (isInfiPoints)
            {
                if (isImportGeneral)
                {
                    layerColor = infiPointsIFCColorNo;
                    cgColor = (uint)Colors[infiPointsIFCColorNo].Color.ToArgb();
                }
                else
                {
                    layerColor = infiPointsFactIFCColorNo;
                    cgColor = (uint)Colors[infiPointsFactIFCColorNo].Color.ToArgb();
                }
            }

            //PropertySetLongKeyValueの値など関係なく判定する。
            if (isSetSleeve)
            {
                // The sleeve suffix is appended after the InfiPoints numbering search, so that
                // search never sees it.
                layerName += "(スリーブ)";
            }

            // This lookup is by name only. When a Plan layer is wanted and the name already
            // belongs to a Model layer, the suffixes (2) to (1000) are tried, and the first name
            // that is free or belongs to a Plan layer is used; if none qualifies, the name stays
            // as it was.
            ValleLia.Entities.Drawing.Layer findLayer = FindLayerEntity(layerName);
            //レイヤ名と要素の種類は3Dレイヤのままで平面レイヤと重複する可能性を解消する
            if (findLayer != null)
            {
                //カテゴリによって、取得するレイヤが異なる（本来はそのレイヤを取得するIDだけ分ければよい）
                if (category == Layer.LayerCategory.Plan && findLayer.Category == Layer.LayerCategory.Model)
                {
                    if (findLayer.Category != Layer.LayerCategory.Plan)
                    {
                        var newLayerCandidateName = layerName + "(2)";
                        // Trace: idx 2 tests "name(2)" and then prepares "name(3)" for idx 3, and
                        // so on until "name(1000)" is tested.
                        for (int idx = 2; idx <= 1000; idx++)
                        {
                            var fLayer = FindLayerEntity(newLayerCandidateName);
                            if (fLayer == null || fLayer.Category == Layer.LayerCategory.Plan)
                            {
                                layerName = newLayerCandidateName;

                                break;
                            }
                            newLayerCandidateName = layerName + "(" + (idx + 1) + ")";
                        }
                    }
                }
            }

            uint layerID;
            //自動的 MESH化されるおそれがある場合、任意でポリゴンメッシュのレイヤーに収容させる
            if (importSettings.DebugAutoMesh && autoMesh)
            {
                // Elements that may be meshed go into the "IfcEngine" group when DebugAutoMesh is
                // on; this branch is checked before the InfiPoints and FromFilder modes.
                layerID = GetLayerID(category, layerName, "IfcEngine", layerColor, 1, 1, 0, 0, cgColor, "IfcEngine.ifc");
            }
            else if (isInfiPoints)
            {
                //親レイヤグループ名をインターフェイスフラグに応じて、切り替える
                layerID = GetLayerID(category, layerName, sheetName + layerGrpName + ".RebroLinkFromInfiPoints", layerColor, 1, 1, 0, 0, cgColor, sheetName + layerGrpName + ".RebroLinkFromInfiPoints");

            }
            else if (isFromFilder)
            {
                //Dictionaryに対象のIFCエンティティがあるか確認
                ValleLia.Tools.FromFilderPsetSheetInfo ifcSheetInfo = null;

                // In FromFilder mode the parent group comes from the entity's sheet info. Entities
                // without an entry land on a fixed Model layer "変換エラー" in group "汎用", whatever
                // category was asked for.
                if (FromFilderInfo.IfcSheetInfoDic.TryGetValue(ifcEntity.P21ID, out ifcSheetInfo))
                {
                    //親レイヤグループ名を生成する
                    var parentLayer = ifcSheetInfo.CreateModelLayerGroupName();

                    //存在する場合、レイヤ生成
                    layerID = GetLayerID(category, layerName, parentLayer, layerColor, 1, 1, 0, 0, cgColor, parentLayer);

                }
                else
                {
                    //(変換エラー)-(汎用)のレイヤを用意する
                    layerID = GetLayerID(Layer.LayerCategory.Model, "変換エラー", "汎用", 1, 1, 1, 0, 0, 0, "");
                }

            }
            else
            {
                // By default the group is the sheet prefix plus layerGrpName + ".ifc".
                layerID = GetLayerID(category, layerName, sheetName + layerGrpName + ".ifc", layerColor, 1, 1, 0, 0, cgColor, sheetName + layerGrpName + ".ifc");
            }

            // Plan-category layers, including ones just created, get SearchPoint enabled; Model
            // layers are left as they are.
            ValleLia.Entities.Drawing.Layer layerEntity = FindLayerEntity(layerID);
            if (layerEntity.Category == Layer.LayerCategory.Plan)
            {
                layerEntity.SearchPoint = true;
            }

            GC.KeepAlive(this);
            return layerID;
        }

        ///<summary>
        ///図面カラーを、個別スタイルに求める
        ///</summary>
        ///<param name="item">整形済みの図形情報。</param>
        private short GetDrawColor(IfcShapeItem item)
        {
            // Returns a palette index only when individual draw colors are enabled and the item
            // has a nonzero color, and 0 otherwise. The uint is reinterpreted as ARGB bits, and
            // only R, G and B reach NearIndexOf, so alpha has no effect.
            if(!importSettings.FlagByLayerColorDraw)
            {
                var cgColor = GetColor(item); 
                if (cgColor > 0)
                {
                    Color systemColor = Color.FromArgb((int)cgColor);

                    return (short)Colors.NearIndexOf(systemColor.R, systemColor.G, systemColor.B);
                }
            }
            return 0;
        }
        ///<summary>
        ///図面カラーを、個別スタイルに求める
        ///</summary>
        ///<param name="cgColor">色。</param>
        private short GetDrawColor(uint cgColor)
        {
            // Same conversion for a color value that is already known; a value of 0 gives 0, just
            // like a missing color.
            if (!importSettings.FlagByLayerColorDraw && cgColor > 0)
            {
                Color systemColor = Color.FromArgb((int)cgColor);

                return (short)Colors.NearIndexOf(systemColor.R, systemColor.G, systemColor.B);
            }
            return 0;
        }

        ///<summary>
        ///CGカラーを、個別スタイルに求める
        ///</summary>
        ///<param name="item">整形済みの図形情報。</param>
        private uint GetCGColor(IfcShapeItem item)
        {
            // When CG colors follow the layer, this returns 0 instead of the item's color.
            if(!importSettings.FlagByLayerColorCG)
            { 
                return GetColor(item);
            }
            return 0;
        }

        ///<summary>
        ///CGカラーを、個別スタイルに求める
        ///</summary>
        ///<param name="cgColor">色。</param>
        private uint GetCGColor(uint cgColor)
        {
            // Same rule for a known value: 0 when CG follows the layer, the value unchanged
            // otherwise.
            return (uint)(importSettings.FlagByLayerColorCG ? 0 : cgColor);
        }

        ///<summary>
        ///カラー情報を取得する
        ///</summary>
        ///<param name="item">整形済みの図形情報。</param>
        private uint GetColor(IfcShapeItem item)
        {
            // Scans the item's P21IDs in order and returns the first stored color, skipping empty
            // ids. A null dictionary, no match and a stored value of 0 all come back as 0, so
            // callers cannot tell them apart.
            if (shapeItemColors != null)
            {
                foreach (string stylePack in item.P21IDs)
                {
                    uint colorValue = 0;
                    if (string.IsNullOrEmpty(stylePack) is false
                        && shapeItemColors.TryGetValue(stylePack, out colorValue))
                    {
                        return colorValue;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// IFCエンティティに割り当てるペイントプロパティを決定する
        /// </summary>
        /// <param name="ifcEntity">IFCエンティティ。IFCファイルを読み込む手続きを経て生成されます。</param>
        /// <returns>
        /// ドローイングのペイント プロパティ
        /// </returns>
        private PaintFlags GetPaintFlag(IfcEntity ifcEntity)
        {
            // InfiPoints mode uses one fixed flag for every entity; other entities are looked up
            // by a class key.
            if (isInfiPoints)
            {
                //常設されたpaintFlag値
                return infiPointsPaintFlag ? PaintFlags.ON : PaintFlags.OFF;
            }
            else
            {
                //ペイントフラグ初期化
                string ifcEntityClass = ifcEntity.EntityClass;
                // Ceiling coverings and provision-for-void proxies get their own keys, such as
                // "IfcCovering(Ceiling)", so they can be painted independently of their base
                // class.
                if (ifcEntity.EntityClass == "IfcCovering")
                {
                    if (ifcEntity.GetString("PredefinedType") == ".CEILING.")
                    {
                        //天井を仮想のエンティティと見なし、一つペイントオプションを追加する。
                        ifcEntityClass += "(Ceiling)";
                    }
                }
                else if (ifcEntity.EntityClass == "IfcBuildingElementProxy")
                {
                    //EntityClassが「IfcBuildingElementProxy」に対しても上記と同様の処理を行う。
                    var objectType = ifcEntity.GetString("ObjectType");
                    var predefinedType = ifcEntity.GetString("PredefinedType");
                    if (objectType == "ProvisionForVoid" || predefinedType == ".PROVISIONFORVOID.")
                    {
                        ifcEntityClass += "(ProvisionForVoid)";
                    }
                }

                ImportSettings settings = importSettings;

                //コントローラから「OK」を押下した場合 - その時点の値を基準にする
                if (settings.OpenMode == ImportSettings.OpenModes.Manual)
                {
                    // In Manual mode, a class missing from the tree-view dictionary counts as
                    // unchecked, so it is not painted.
                    if (settings.TreeViewPaintCheckDic.ContainsKey(ifcEntityClass) &&
                        importSettings.TreeViewPaintCheckDic[ifcEntityClass])
                    {
                        return PaintFlags.ON;  //ペイントオン

                    }
                    else
                    {
                        return PaintFlags.OFF; //ペイントオフ
                    }
                }
                else
                {
                    //それ以外の場合 - パラメータに保存された値を基準にする
                    string ENTITYCLASS = "Cmd.ImportSettingsPaintDialog.Paint.";
                    // Otherwise the stored parameter is read, for example
                    // "Cmd.ImportSettingsPaintDialog.Paint.IfcCovering(Ceiling)", with false as
                    // the default.
                    if(Application.Parameters.GetBoolean(ENTITYCLASS + ifcEntityClass, false))
                    {
                        return PaintFlags.ON; //ペイントオン
                    }else
                    {
                        return PaintFlags.OFF; //ペイントオフ
                    }
                }
            }
        }

        /// <summary>
        /// ビューポートのフィット
        /// </summary>
        private void SetViewFit()
        {
            // Without a current layout nothing happens. Each viewport is fitted only when
            // GetFitRange reports a range and its viewport entity can be found; the rectangle is
            // reset for every viewport before GetFitRange fills it.
            Layout layout = CurrentLayout;
            if (layout != null)
            {
                ValleLia.Entities.Drawing.Viewport viewportEntity;
                RectangleF rectangle;
                foreach (Viewport viewport in layout.ViewportList.List)
                {
                    rectangle = new RectangleF();
                    if (GetFitRange(viewport, ref rectangle))
                    {
                        viewportEntity = FindEntity(viewport.ViewportID) as ValleLia.Entities.Drawing.Viewport;
                        if (viewportEntity != null)
                        {
                            viewportEntity.Fit(rectangle, true);
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ベースメッシュの作成
        /// </summary>
        /// <param name="layerGroup">レイヤグループ名</param>
        /// <param name="layerName">レイヤ名</param>
        /// <param name="colorNo">色番号</param>
        /// <param name="groupID">debugExternalIdGroup名</param>
        /// <param name="ifcEntity">IFCエンティティ</param>
        private void CreateDebugBaseMesh(string layerGroup, string layerName, short colorNo, uint groupID, IfcEntity ifcEntity)
        {
            // Creates one PolygonMesh entity for each mesh the IFC engine returns for the entity,
            // all sharing groupID.
            PolygonMesh mesh;
            Color color;
            foreach (ValleLia.Math.PolygonMesh polygonMesh
                in ifcEntity.CreateMeshByIfcEngine(null, false, false))
            {
                mesh = (PolygonMesh)CreateEntity(typeof(PolygonMesh));
                mesh.SetCommonMode(CurrentLayout, CurrentViewport, default(ModelMode));
                color = Color.FromArgb(255, 130, 130, 130);
                // The layer's CG color is a fixed opaque gray, while the entity's own pen color
                // and CG color are both set to colorNo, the CG value being that number cast to
                // uint.
                mesh.LayerID = GetLayerID(Layer.LayerCategory.Model, layerName, layerGroup, colorNo, 17, 0, 0, 0, (uint)color.ToArgb(), layerGrpName + ".Debug.ifc");
                mesh.PenColor = colorNo;
                mesh.CGColor = (uint)colorNo;
                mesh.PenWidth = 0;
                mesh.PenPattern = (short)0;
                mesh.Paint = PaintFlags.ON;
                mesh.GroupID = groupID;
                // The shape is set before Move, so the MoveArg offset applies to the new geometry.
                mesh.SetShape(polygonMesh);
                mesh.Move(importSettings.MoveArg);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// For sweep items only, draws a closed, painted polyline from the bottom outline, with
        /// each point passed through clipping.Project with the sweep vector; other shape types
        /// create nothing. The count check before the do-while keeps an empty outline from being
        /// indexed and leaves an empty polyline.
        /// </summary>
        private void CreateDebugClippings(string layerGroup, string layerName, short colorNo, uint groupID, IfcShapeItem item, Plane clipping)
        {
            if (item.ShapeType == IfcShapeItem.ShapeTypes.Sweep)
            {
                Polyline polyline;
                polyline = (Polyline)CreateEntity(typeof(Polyline));
                polyline.SetCommonMode(CurrentLayout, CurrentViewport, default(ModelMode));
                polyline.LayerID = GetLayerID(layerName, layerGroup, colorNo, 17, 0);
                polyline.PenColor = colorNo;
                polyline.CGColor = (uint)colorNo;
                polyline.PenWidth = 0;
                polyline.PenPattern = (short)0;
                polyline.Closed = true;
                polyline.Paint = PaintFlags.ON;
                polyline.GroupID = groupID;
                int i = 0;
                if (0 < item.LinesBottom.Count)
                {
                    do
                    {
                        Point point = item.LinesBottom[i];
                        polyline.Add(clipping.Project(point, item.SweepVector));
                        i++;
                    } while (i < item.LinesBottom.Count);
                }
                polyline.Move(importSettings.MoveArg);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns true when the item can stay a sweep, possibly trimmed, and false after marking
        /// it for mesh generation. A report row is added only when AutoCreateMesh was not already
        /// set, so each item is reported once. Items that are not clipped sweeps pass through
        /// unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetClippings(IfcEntity ifcEntity, IfcShapeItem item)
        {
            double d1 = 0.0, d2 = 0.0;
            bool b = false;
            // A boolean clipping result goes straight to mesh generation without a report entry.
            if (item.ClippingBooleanResult)
            {
                item.AutoCreateMesh = true;
                return false;
            }
            else if (item.ShapeType == IfcShapeItem.ShapeTypes.Sweep && item.Clipping)
            {
                bool clippingBox = item.ClippingBox;
                // Only pure half-space clippings can be trimmed; boxed and polygonal-bounded ones
                // fall through to the report below.
                if (!clippingBox && !item.ClippingPolygonalBoundedHalf)
                {
                    if (item.ClippingHalf)
                    {
                        // f3 and f4 record whether any same-direction or opposite-direction plane
                        // was seen, so the first value is taken even when it is negative; after
                        // that, only larger values replace d1 and d2.
                        bool f3 = false;
                        bool f4 = false;
                        double d3;
                        foreach (Plane clipping in item.Clippings)
                        {
                            // An empty normal, or a plane not parallel to the sweep vector, sends
                            // the item to a mesh; for parallel planes, the IsParallel out flag b
                            // chooses which end the plane trims.
                            if (clipping.Normal.IsEmpty())
                            {
                                item.AutoCreateMesh = true;
                                return false;
                            }
                            else if (!clipping.Normal.IsParallel(item.SweepVector, ref b))
                            {
                                //非平行軸のクリッピング
                                if (!item.AutoCreateMesh)
                                {
                                    string reason = "";
                                    importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Clipping_HalfSpaceSolid, reason);
                                }
                                item.AutoCreateMesh = true;
                                return false;
                            }
                            else if (!b)
                            {
                                //平行軸で方位が同じクリッピング
                                d3 = Point.Valvavan(clipping.Point - item.BasePoint, item.SweepVector);
                                // d1 ends as the largest Point.Valvavan value taken from the base
                                // point to the plane points with the sweep vector.
                                if (!f3 || d3 > d1)
                                {
                                    d1 = d3;
                                    f3 = true;
                                }
                            }
                            else
                            {
                                //平行軸で方位が反対のクリッピング
                                Point vector = item.SweepVector * item.SweepDepth;
                                // For opposite planes, the measure starts from the far end,
                                // BasePoint + SweepVector * SweepDepth, toward the plane point.
                                double d5 = Point.Valvavan(item.BasePoint + vector - clipping.Point, item.SweepVector);
                                if (!f4 || d5 > d2)
                                {
                                    d2 = d5;
                                    f4 = true;
                                }
                            }
                        }
                        // Only positive amounts trim. Example: with depth 3000, d1 200 and d2 500,
                        // the base point and bottom outline move 200 along the sweep vector, and
                        // the depth becomes 3000 - 200 - 500 = 2300. If ClippingHalf is set with
                        // no planes, nothing changes and true is returned.
                        if (f3 && d1 > 0)
                        {
                            item.BasePoint += item.SweepVector * d1;
                            item.LinesBottom += item.SweepVector * d1;
                            item.SweepDepth -= d1;
                        }
                        if (f4 && d2 > 0)
                        {
                            item.SweepDepth -= d2;
                        }
                        return true;
                    }
                    // Clippings that are neither half-space, box nor polygonal-bounded are
                    // reported as Clipping_Otherwise.
                    if (!item.AutoCreateMesh)
                    {
                        string reason = "";
                        importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Clipping_Otherwise, reason);
                    }
                    item.AutoCreateMesh = true;
                    return false;
                }
                if (!item.AutoCreateMesh)
                {
                    if (clippingBox)
                    {
                        string reason = "";
                        importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Clipping_BoxedHalfSpace, reason);
                    }
                    else
                    {
                        string reason = "";
                        importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Clipping_PolygonalBoundedHalfSpace, reason);
                    }
                }
                item.AutoCreateMesh = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// IFCエンティティを生成する
        /// </summary>
        /// <param name="ifcEntity">IFCエンティティ。IFCファイルを読み込む手続きを経て生成されます。</param>
        /// <param name="item">図形情報</param>
        /// <param name="ifcRelVoidsItems">開口図形情報</param>
        /// <param name="ifcError">入出力エラー情報
        /// <remarks>ファイルを入出力している間に発生したエラーが詰め込まれます。</remarks>
        /// </param>
        private Entity[] CreateIfcEntityArr(IfcEntity ifcEntity, IfcShapeItem item, IfcRelVoidsItems ifcRelVoidsItems, Dictionary<string, string> ifcError)
        {
            // Builds zero or more entities for one shape item. Whenever none can be built, the
            // item gets AutoCreateMesh so that a mesh is produced instead; the entities that were
            // built are validated and moved before they are returned.
            Entity entity;
            List<Entity> list = new List<Entity>();
            switch (item.ShapeType)
            {
                case IfcShapeItem.ShapeTypes.None:
                    {
						// Items without a shape are logged once per element class and item class
						// pair, keyed by the first P21ID seen; items already marked for meshing
						// are not logged.
						if (item.AutoCreateMesh == false)
						{
                            string lblKeyName = "×要素 " + ifcEntity.EntityClass + " - " + item.EntityClass;
							if (!ifcError.ContainsKey(lblKeyName))
							{
                                ifcError[lblKeyName] = ifcEntity.P21ID;
							}
						}
					}
                    break;

                case IfcShapeItem.ShapeTypes.Mesh:
                    {
						// Mesh shapes that have voids are not built here; they are only marked for
						// mesh generation.
						if (ifcRelVoidsItems != null)
						{
							if (item.AutoCreateMesh == false)
							{
								string reason = "";
								importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Otherwise, reason);
							}
							item.AutoCreateMesh = true;
						}
						else
						{
							list.AddRange(CreateMeshEntityArr(ifcEntity, item));
						}
					}

					break;

                case IfcShapeItem.ShapeTypes.Sweep:
                    {
                        bool voidsNotLoaded;
                        // voidsNotLoaded is true when the element has voids but openings are not
                        // imported. Columns, beams and footings are then not built as members,
                        // while walls, slabs, ceilings and roofs always receive the void items.
                        if (!importSettings.FlugLoadArchitectureOpening && ifcRelVoidsItems != null)
                        {
                            voidsNotLoaded = true;
                        }
                        else
                        {
                            voidsNotLoaded = false;
                        }
                        bool ifcMap = voidsNotLoaded;
                        bool failureAdded = false;
                        entity = null;
                        // The ifcMap guard applies only to columns, beams and footings, whose
                        // builders take no void items.
                        if (ifcEntity.IsColumn() && ifcMap == false)
                        {
                            entity = CreateAPillar(ifcEntity, item);
                        }
                        else if (ifcEntity.IsBeam() && ifcMap == false)
                        {
                            entity = CreateABeam(ifcEntity, item);
                        }
                        else if (ifcEntity.IsWall())
                        {
                            entity = CreateAWall(ifcEntity, item, ifcRelVoidsItems, ref failureAdded);
                        }
                        else if (ifcEntity.IsSlab())
                        {
                            entity = CreateAFloor(ifcEntity, item, ifcRelVoidsItems, ref failureAdded);
                        }
                        else if (ifcEntity.IsCeiling())
                        {
                            entity = CreateACeiling(ifcEntity, item, ifcRelVoidsItems, ref failureAdded);
                        }
                        else if (ifcEntity.IsRoof())
                        {
                            entity = CreateARoof(ifcEntity, item, ifcRelVoidsItems, ref failureAdded);
                        }
                        else if (ifcEntity.IsFooting() && ifcMap == false)
                        {
                            entity = CreateAFooting(ifcEntity, item);
                        }

                        if (entity == null)
                        {
                            // failureAdded set by a creator means it declined on purpose, so no generic
                            // sweep is made. Other voided, non-opening elements also skip the
                            // sweep, because it cannot carry the voids.
                            if (failureAdded == false)
                            {
                                //梁、柱、壁、床、天井、基礎以外
                                if (ifcRelVoidsItems != null
                                    && ifcEntity.IsOpeningElement() == false)
                                {
                                    // failureAdded marks a deliberate skip, so no sweep is built;
                                    // the mesh fallback below still applies because entity stays
                                    // null.
                                    failureAdded = true;
                                }
                                else
                                {
                                    entity = CreateSweepEntity(ifcEntity, item);
                                }
                            }
                            // If nothing was produced, the item is sent to mesh generation and
                            // reported once.
                            if (entity == null && list.Count == 0)
                            {
                                if (item.AutoCreateMesh == false)
                                {
                                    string reason = "";
                                    importSettings.ExcelReport.AddEntity(ifcEntity, ImportExcelReport.PolygonMeshByIfcEngineReason.Otherwise, reason);
                                }
                                item.AutoCreateMesh = true;
                            }
                        }
                        if (entity != null)
                        {
                            list.Add(entity);
                        }
                    }
                    break;
            }

            // Each built entity is validated. On failure, debug mode keeps it on a
            // "CheckParameters" layer; otherwise it is deleted and its slot becomes null, so the
            // returned array can contain nulls. Only entities that pass are moved by MoveArg.
            for (int i = 0; i < list.Count; i++)
            {
                StringCollection stringCollection = new StringCollection();
                Entity ent = list[i];
                if (!ent.CheckParameters(stringCollection))
                {
                    if (importSettings.DebugMode)
                    {
                        var reason = "";
                        var layerName = "CheckParameters";
                        ent.LayerID = GetLayerID(Layer.LayerCategory.Model, layerName, reason, 1, 1, 1, 0, 0, 0, layerGrpName + ".ifc");
                    }
                    else
                    {
                        ent.Delete();
                        list[i] = null;
                    }
                    foreach (string name in stringCollection)
                    {
                        // Each failed parameter adds two error entries: one keyed by class and
                        // name that holds the P21ID, and a counter keyed by name, class and
                        // parameter.
                        string lblKey = "CheckParameters[" + ifcEntity.EntityClass + "-" + ifcEntity.EntityName + "] " + name;
                        ifcError[lblKey] = ifcEntity.P21ID;
                        //スキーマごとのerrorCount数
						string errorKey = "Check:" + ifcEntity.EntityName + " - " + ifcEntity.EntityClass + " ( " + name + " ) ";
                        string errorCount = "";
                        ifcError.TryGetValue(errorKey, out errorCount);
						
                        // The count is kept as text: a stored "2" becomes "3".
                        ifcError[errorKey] = (StringConvert.ToInt32(errorCount)+1).ToString();
                    }
                }
                else
                {
                    IMove move = ent as IMove;
                    if (move != null)
                    {
                        move.Move(importSettings.MoveArg);
                    }
                }
            }
            Entity[] array = list.ToArray();
            GC.KeepAlive(this);
            return array;
        }

        ///<summary>
        /// EntityClassに対し、主要な部材を得られた場合に図形を置き換える
        ///</summary>
        ///<param name="ifcEntity">IFCエンティティ。IFCファイルを読み込む手続きを経て生成されます。</param>
        ///<param name="item">整形済みの図形情報。</param>
        ///<param name="mesh">見出し図形ポリゴンメッシュ順序データの集合。</param>
        private Entity ReplacePolygonMeshToFrameEntity(IfcEntity ifcEntity, IfcShapeItem item, ValleLia.Math.PolygonMesh mesh)
        {
            // Only frame elements are replaced. The mesh's box becomes a member, tested in the
            // order wall, beam, column, footing, slab, ceiling, roof; null is returned when the
            // box cannot be obtained or no type matches.
            Entity entity = null;
            if (ifcEntity.IsFrame())
            {
                Box box = new Box();
                if (!mesh.TryGetBox(ref box))
                    return null;

                if (ifcEntity.IsWall())
                {
                    entity = ReplaceBoxToAWall(box);
                }
                else if (ifcEntity.IsBeam())
                {
                    entity = ReplaceBoxToABeam(box);
                }
                else if (ifcEntity.IsColumn())
                {
                    entity = ReplaceBoxToAPillar(box);
                }
                else if (ifcEntity.IsFooting())
                {
                    entity = ReplaceBoxToAFooting(box);
                }
                else if (ifcEntity.IsSlab())
                {
                    entity = ReplaceBoxToAFloor(box);
                }
                else if (ifcEntity.IsCeiling())
                {
                    entity = ReplaceBoxToACeiling(box);
                }
                else if (ifcEntity.IsRoof())
                {
                    entity = ReplaceBoxToARoof(box);
                }
            }

            // レイヤ-を差し替える
            if (entity != null)
            {
                bool sleeveLayer = false;
                // The layer is chosen again for the new entity, starting from the Plan category. A
                // resulting Plan category counts as a general import, and autoMesh is passed as
                // false.
                Layer.LayerCategory cat = GetCreateLayerCategory(ifcEntity, Layer.LayerCategory.Plan, ref sleeveLayer);
                bool isImportGeneral = (cat == Layer.LayerCategory.Plan) ? true : false;
                entity.LayerID = GetIfcLayerID(ifcEntity, item, false, cat, isImportGeneral, sleeveLayer);
            }

            GC.KeepAlive(this);
            return entity;
        }

        ///<summary>
        ///アーキテクチャ図形 - 壁
        ///</summary>
        ///<param name="box">直方体ボックス</param>
        private AWall ReplaceBoxToAWall(Box box)
        {
            AWall wall;

            // The wall's base is the box center, and its depth is copied from the box along the
            // box normal.
            wall = (AWall)CreateEntity(typeof(AWall));
            wall.Type = AWall.WallType.Single;
            wall.BasePoint = box.Center;
            wall.Normal = box.Normal;
            wall.Depth = box.Depth;

            // 長いほうは壁長で、短いほうが壁厚
            if (box.Width > box.Height)
            {
                // Example: width 5000 and height 200 give Vector = box.Vector, breadth 5000 and
                // thickness 200; equal sides take the YVector branch.
                wall.Vector = box.Vector;
                wall.BreadthOfWall = box.Width;
                wall.ThicknessOfWall = box.Height;
            }
            else
            {
                var yVector = box.YVector;
                wall.Vector = yVector;
                wall.BreadthOfWall = box.Height;
                wall.ThicknessOfWall = box.Width;
            }

            GC.KeepAlive(this);

            return wall;
        }

        ///<summary>
        ///アーキテクチャ図形 - 梁
        ///</summary>
        ///<param name="box">直方体ボックス</param>
        private ABeam ReplaceBoxToABeam(Box box)
        {
            ABeam beam;

            beam = (ABeam)CreateEntity(typeof(ABeam));
            beam.Type = ABeam.BeamType.Rectangular;
            Point p, vector;
            vector = (box.Normal * box.Depth);
            // The beam base sits one full box depth along the normal from the center, and
            // BackOfBeam takes that depth. Example: center (0,0,0), normal (0,0,1) and depth 600
            // give base (0,0,600).
            p = box.Center + vector;
            beam.BasePoint = p;
            beam.Normal = box.Normal;
            beam.BackOfBeam = box.Depth;

            // 長いほうは部材長さで、短いほうが部材幅
            if (box.Width > box.Height)
            {
                // Length follows the longer side and breadth the shorter; equal sides use YVector.
                beam.Vector = box.Vector;
                beam.Length = box.Width;
                beam.BreadthOfBeam = box.Height;
            }
            else
            {
                var yVector = box.YVector;
                beam.Vector = yVector;
                beam.Length = box.Height;
                beam.BreadthOfBeam = box.Width;
            }

            GC.KeepAlive(this);

            return beam;
        }
    }
}
