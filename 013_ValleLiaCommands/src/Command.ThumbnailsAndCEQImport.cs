/*
 * Builds preview, thumbnail and shading bitmaps for parts, layers and layouts, and drives the
 * import of externally supplied equipment files into drawing entities. The bitmap methods mostly
 * set up an argument object or a temporary dummy PartsEntity and hand the real drawing to the
 * database object. The import part saves several shared drawing and application settings, forces
 * them to fixed values, and creates, connects and adjusts items category by category. It then puts
 * the saved values back before architecture items are built. Report methods print per-category
 * counts and conversion problems, and the coordinate helpers turn comma-separated text into
 * points, shifting them by the item's base floor when one is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using Application = ValleLia.Application;

using SpreadsheetGear;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Returns null when either bitmap dimension is zero or negative, or when no dummy entity
        /// can be built from the item. Otherwise it renders the entity at a scale taken from
        /// arg.ViewScale, or at a scale derived from the entity's bounding box when that value is
        /// not positive.
        /// </summary>
        public Bitmap CreatePreviewBitmap(PartsItem partsItem, PreviewBitmapArg arg, PreviewBitmapPartsItemArg itemArg)
        {
            if (arg.BitmapSize.Width <= 0 || arg.BitmapSize.Height <= 0)
            {
                return null;
            }

            //作成したPartsEntityの図形領域が存在しない場合
            PartsEntity partsEntity = CreateDummyPartsEntity(partsItem, itemArg.Single, itemArg.Params, itemArg.Matrix);
            if (partsEntity == null)
            {
                return null;
            }

            if (itemArg.Paint)
            {
                // With itemArg.Paint set, the dummy entity is drawn with the yellow paint flag
                // instead of its normal colour.
                partsEntity.Paint = PaintFlags.Yellow;
            }

            // size becomes the largest of the bounding box width (only if positive), height and
            // depth; for a 200 x 80 x 30 box it ends at 200.
            double size = 0;
            Box box = partsEntity.GetBoundingBox();
            double width = box.Width;
            if (0 < width)
            {
                size = width;
            }
            double height = box.Height;
            if (size < height)
            {
                size = height;
            }
            double depth = box.Depth;
            if (size < depth)
            {
                size = depth;
            }

            double scale = arg.ViewScale;
            // Automatic scaling only runs when no positive scale was given and the box has some
            // extent. Sizes below 50 are raised to 50 first: size 200 gives scale 10/200 = 0.05,
            // and size 20 is clamped to 50 for a scale of 0.2. The clamped size is also the
            // MinSize passed on below.
            if (scale <= 0 && 0 < size)
            {
                if (size < 50)
                {
                    size = 50;
                }
                scale = 10 / size;
            }

            //円の分割角度を24(15℃)に変更する
            int defaultDivideAngle = Calc.DefaultDivideSetting.Maximum;
            // The shared circle-division maximum is lowered to 24 just for this render, and the
            // saved value is written back right after database.CreateBitmap returns. Any other
            // code using Calc.DefaultDivideSetting in between sees 24.
            Calc.DefaultDivideSetting.Maximum = 24;

            CreateBitmapArg bitmapArg = new CreateBitmapArg();
            bitmapArg.View = arg.View;
            bitmapArg.ViewScale = scale;
            bitmapArg.MinSize = size;
            bitmapArg.BitmapSize = arg.BitmapSize;
            bitmapArg.BackColor = arg.BackColor;
            bitmapArg.Hidden = arg.Hidden;
            bitmapArg.ShowChainNo = itemArg.ShowNo;
            bitmapArg.ShowBasepoint = arg.ShowBasepoint;

            Bitmap result = database.CreateBitmap(partsEntity, bitmapArg);

            //円の分割角度を戻す
            Calc.DefaultDivideSetting.Maximum = defaultDivideAngle;

            // GC.KeepAlive keeps this Command instance reachable until the database call has
            // returned; the same pattern follows the other database calls in this file.
            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Passes straight through to the database; the layer IDs choose which layers of the layout
        /// appear in the thumbnail.
        /// </summary>
        public Bitmap CreateLayerThumbnail(ValleLia.Drawing.Layout layout, uint externalID, UInt32Collection layerIDs, Size bitmapSize)
        {
            Bitmap result = database.CreateLayerThumbnail(layout, externalID, layerIDs, bitmapSize);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Loads the layout data under the name "Layout", renders it through the Layouts collection
        /// by its ID, then calls CancelUpdateEntities. Returns null when loading gives no layout.
        /// </summary>
        public Bitmap CreateLayoutThumbnail(LayoutInfo info, DbEntities viewportEntities, DbEntities layerEntities,
            DbEntities entities, Size bitmapSize)
        {
            // The tab-panel update is switched off while the temporary layout exists. It is
            // switched back on whether or not a layout was loaded, and only after
            // CancelUpdateEntities has run.
            database.DisabledUpdateTabPanel = true;
            ValleLia.Entities.Drawing.Layout lo = LoadLayout("Layout", info, viewportEntities, layerEntities, entities, true);
            Bitmap result = null;
            if (lo != null)
            {
                result = database.CreateLayoutThumbnail(Layouts[lo.ID], bitmapSize);
            }
            CancelUpdateEntities();
            database.DisabledUpdateTabPanel = false;
            return result;
        }
        
        /// <summary>
        /// ﾚｲｱｳﾄﾌｧｲﾙから画像を取り込める
        /// </summary>
        /// <param name="layoutFilename"></param>
        /// <param name="bitmapSize"></param>
        /// <returns></returns>
        public Bitmap CreateLayoutThumbnail(string layoutFilename, Size bitmapSize)
        {
            // Same sequence as the overload above, except the layout comes from a file name
            // instead of in-memory entity collections.
            database.DisabledUpdateTabPanel = true;
            ValleLia.Entities.Drawing.Layout lo = LoadLayout("Layout", layoutFilename, true);
            Bitmap result = null;
            if (lo != null)
            {
                result = database.CreateLayoutThumbnail(Layouts[lo.ID], bitmapSize);
            }
            CancelUpdateEntities();
            database.DisabledUpdateTabPanel = false;
            return result;
        }

        public Bitmap CreateBitmap(DbEntities entities, ValleLia.Drawing.Layout layout, ValleLia.Drawing.Viewport viewport, Size bitmapSize, Color backColor)
        {
            Bitmap result = database.CreateBitmap(entities, layout, viewport, bitmapSize, backColor);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Uses a fixed view of (0, 0, 0), a transparent background, no hidden-line mode and no
        /// chain numbers. The caller's viewScale goes to the database unchanged, with none of the
        /// bounding-box scaling that CreatePreviewBitmap does.
        /// </summary>
        public Bitmap CreateBitmap(PartsItem partsItem, bool isSingle, Size bitmapSize, Matrix matrix, double viewScale, SettingsProvider @params,
            bool showBasepoint)
        {
            PartsEntity entity = CreateDummyPartsEntity(partsItem, isSingle, @params, matrix);
            if (entity == null)
            {
                return null;
            }

            CreateBitmapArg arg = new CreateBitmapArg();
            arg.View = new View(0, 0, 0);
            arg.ViewScale = viewScale;
            arg.MinSize = 0;
            arg.BitmapSize = bitmapSize;
            arg.BackColor = Color.Transparent;
            arg.Hidden = false;
            arg.ShowChainNo = false;
            arg.ShowBasepoint = showBasepoint;

            Bitmap result = database.CreateBitmap(entity, arg);

            GC.KeepAlive(this);

            return result;
        }

        public Bitmap CreateBitmap(PartsItem partsItem, bool isSingle, Size bitmapSize, Matrix matrix, SettingsProvider @params, 
            bool showBasepoint)
        {
            // Delegates with viewScale 0; the database receives that 0 directly.
            return CreateBitmap(partsItem, isSingle, bitmapSize, matrix, 0, @params, showBasepoint);
        }

        public void UpdateDrawEntityByLayerThumbnail(ValleLia.Drawing.Layout layout)
        {
            database.UpdateDrawEntityByLayerThumbnail(layout);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Chooses between a true shading render and a line preview. A user part with no Front-view
        /// primitives, or any other part with no Shading-view primitives, gets a yellow hidden-line
        /// preview at view (30, 70, 0). That preview is auto-scaled and always has a transparent
        /// background, so backColor is ignored on that path.
        /// </summary>
        public Bitmap CreateShadingPreviewBitmap(PartsItem partsItem, Size size, Color backColor)
        {
            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }

            if (partsItem.IsUserParts())
            {
                if (!partsItem.IsExistsPrimitiveByViewMask(Databases.Part.ViewMaskFlags.Front))
                {
                    PreviewBitmapArg arg = new PreviewBitmapArg();
                    arg.View = new View(30, 70, 0);
                    arg.ViewScale = 0;
                    arg.BitmapSize = size;
                    arg.BackColor = Color.Transparent;
                    arg.Hidden = true;
                    arg.ShowBasepoint = false;

                    PreviewBitmapPartsItemArg itemArg = new PreviewBitmapPartsItemArg();
                    itemArg.Matrix = Matrix.Identity;
                    itemArg.Params = null;
                    itemArg.Paint = true;
                    itemArg.Single = false;
                    itemArg.ShowNo = false;

                    GC.KeepAlive(this);

                    return CreatePreviewBitmap(partsItem, arg, itemArg);
                }
            }
            else
            {
                if (!partsItem.IsExistsPrimitiveByViewMask(Databases.Part.ViewMaskFlags.Shading))
                {
                    PreviewBitmapArg arg = new PreviewBitmapArg();
                    arg.View = new View(30, 70, 0);
                    arg.ViewScale = 0;
                    arg.BitmapSize = size;
                    arg.BackColor = Color.Transparent;
                    arg.Hidden = true;
                    arg.ShowBasepoint = false;

                    PreviewBitmapPartsItemArg itemArg = new PreviewBitmapPartsItemArg();
                    itemArg.Matrix = Matrix.Identity;
                    itemArg.Params = null;
                    itemArg.Paint = true;
                    itemArg.Single = false;
                    itemArg.ShowNo = false;

                    GC.KeepAlive(this);

                    return CreatePreviewBitmap(partsItem, arg, itemArg);
                }
            }

            // When the shading panel cannot be initialised, the method returns null instead of
            // falling back to a line preview.
            if (!ShadingImageCreator.InitializeShadingPanel())
            {
                GC.KeepAlive(this);

                return null;
            }

            //座標を設定して部材を表示する 
            Matrix matrix = Matrix.Identity;
            PartsEntity partsEntity = CreateDummyPartsEntity(partsItem, false, null, matrix);

            GC.KeepAlive(this);

            if (partsEntity == null)
            {
                return null;
            }

            //Facilityだったら色をつける
            FacilityEntity entity = partsEntity as FacilityEntity;
            // Only facility entities are coloured. The colour comes from the aggregate group found
            // by their bunrui and group keys, and the entity keeps its own colour when no group
            // matches.
            if (entity != null)
            {
                AggregateInfosGroup group = Application.AggregateInfos[entity.AggregateBunruiKey, entity.AggregateGroupKey];
                if (group != null)
                {
                    partsEntity.CGColor = group.PreviewCGColor;
                }
            }

            Bitmap result = database.CreateShadingBitmap(partsEntity, size, backColor);

            GC.KeepAlive(this);

            return result;
        }

        #region CEQ-Import
        /// <summary>
        /// 設備部材すべてを生成する
        /// </summary>
        /// <param name="ceqFile"></param>
        protected void CEQImport_CreateItemsAll(CEQImportFile ceqFile)
        {
            // Parts are loaded before anything else, since every later step works on the item
            // collections of ceqFile.
            ceqFile.LoadParts();

            //電気の部材セットを取得する
            foreach (DbEntity subSetEntity in FindEntities(typeof(PartsSubSet)))
            {
                PartsSubSet ps = subSetEntity as PartsSubSet;
                // Only electric subsets are considered. GetElectricitySubSetByLanguage returns 0
                // when there is no language-specific counterpart, and those subsets, like IDs with
                // no matching entity, are skipped.
                if (ps != null && ps.IsElectric())
                {
                    uint id = GetElectricitySubSetByLanguage(ceqFile.SpotPartsTreeLanguage, ps.ID);
                    if (id != 0)
                    {
                        DbEntity entity = FindEntity(id);
                        if (entity != null)
                        {
                            ceqFile.PartsSubSets.Add(entity);
                        }
                    }
                }
            }

            //さや管ダクトを作成しない
            bool defAutomaticDivisionDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true);
            // Each automatic-division flag is saved and then forced to false for the rest of the
            // import. The pipe flag lives in Application.Settings with a default of false; the
            // duct and electrical flags live in DrawingSettings with a default of true. All of
            // them are written back after the item creation and notch replacement steps.
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", false);

            //さや管配管を作成しない
            const string defAutomaticDivisionPipeKey = "StaticSettings.Facility.AutomaticDivisionPipe";
            bool defAutomaticDivisionPipe = Application.Settings.GetBoolean(defAutomaticDivisionPipeKey, false);
            Application.Settings.set_Boolean(defAutomaticDivisionPipeKey, false);

            bool defAutomaticDivisionElBusDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", false);

            // The value read from the ElRack key is stored in the variable named ElRackDuct and
            // restored to that same key later.
            bool defAutomaticDivisionElRackDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRack", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", false);

            bool defAutomaticDivisionElDuct = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElDuct", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", false);

            bool defAutomaticDivisionElRaceway = DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionElRaceway", true);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", false);

            //電線管のコーナー半径を最小に変更する
            const string defFlexRCornerRadiusMin = "StaticSettings.Facility.FlexRCornerRadiusMin";
            double defFlexibleCornerRMin = DrawingSettings.GetDouble(defFlexRCornerRadiusMin, 1.0);
            // The minimum corner radius setting is held at 0.5 during the import (read with a
            // default of 1.0) and restored once the facility items are built.
            DrawingSettings.set_Double(defFlexRCornerRadiusMin, 0.5);

            //部材の管径を設定する(配管)
            CEQImport_SetSize0(ceqFile.PipeItems);

            //部材の管径を設定する(ダクト)
            CEQImport_SetSize0(ceqFile.DuctItems);

            //電気のケーブルラック幅Rはアイテムの管径Rを変更する
            ceqFile.SetDuctParameters(ceqFile.DuctItems);
            // Duct and electric parameters are set before any part creation below, so the create
            // steps see the adjusted sizes.
            ceqFile.SetElectricParameters(ceqFile.ElectricItems);

            //配管部材を生成（配管のプロパティ.部材だけ生成）
            CEQImport_CreatePipe(ceqFile.PipeItems, ceqFile.PaintPipe);

            //ダクト部材を生成
            CEQImport_CreateDuct(ceqFile.DuctItems, ceqFile.PaintDuct);

            //空調器具(制気口)
            CEQImport_CreateDiffuser(ceqFile.DiffuserItems, ceqFile.PaintDiffuser);

            //電気部材を生成
            CEQImport_CreateElectric(ceqFile.ElectricItems, ceqFile.PaintElectric);

            //機器部材を生成
            CEQImport_CreateMachine(ceqFile.MachineItems, ceqFile.PaintMachine);

            //配管部材の接続点を設定する
            ceqFile.SetConnectItems(ceqFile.PipeItems);

            //ダクト部材の接続点を設定する
            ceqFile.SetConnectItems(ceqFile.DuctItems);

            //空調器具の接続点を設定する
            ceqFile.SetConnectItems(ceqFile.DiffuserItems);

            //電気部材の接続点を設定する
            ceqFile.SetConnectItems(ceqFile.ElectricItems);

            //機器部材の接続点を設定する
            ceqFile.SetConnectItems(ceqFile.MachineItems);

            //配管部材のセパレータポイントを設定する
            ceqFile.SetSeparatorPoint(ceqFile.PipeItems);

            //結合ﾌﾗｸﾞがONのアイテムが単体で作成されていなければ新規で作成する(配管)
            ceqFile.CheckUnionItem(ceqFile.PipeItems);

            //結合ﾌﾗｸﾞがONのアイテムが単体で作成されていなければ新規で作成する(ダクト)
            ceqFile.CheckUnionItem(ceqFile.DuctItems);

            //結合ﾌﾗｸﾞがONのアイテムが単体で作成されていなければ新規で作成する(電気)
            ceqFile.CheckUnionItem(ceqFile.ElectricItems);

            //さや管ダクトを作成する
            ceqFile.ConvertDuctItems(ceqFile.DuctItems);

            //のど首ダクトの変換
            ceqFile.SetCollarConnectItems(ceqFile.DuctItems);

            //エルボの杯フランジ系を表示しない
            ceqFile.ConvertCapConnectType(ceqFile.DuctItems);

            // The second round of item creation runs only after connection points, separator
            // points, union items and the duct conversions have been applied to the collections.
            // Pipe items go first and machine items last, in the same category order as the first
            // round.
            CEQImport_CreateItems(ceqFile.PipeItems, ceqFile.PaintPipe);
            CEQImport_CreateItems(ceqFile.DuctItems, ceqFile.PaintDuct);
            CEQImport_CreateItems(ceqFile.DiffuserItems, ceqFile.PaintDiffuser);
            CEQImport_CreateItems(ceqFile.ElectricItems, ceqFile.PaintElectric);
            CEQImport_CreateItems(ceqFile.MachineItems, ceqFile.PaintMachine);

            //ｱﾝｸﾞﾙﾊﾞﾙﾌﾞのテーパー継手は入口管径からとする
            CEQImport_ReviseAngleValveItems(ceqFile.PipeItems);

            //機器との接続部は反復して描かれているためNotchに置き換える
            if (!ceqFile.IsRevitLoad)
            {
                // Notch replacement on pipe and duct items is skipped when ceqFile.IsRevitLoad is
                // set.
                CEQImport_CreateMachine_ReplaceNotch(ceqFile.PipeItems);
                CEQImport_CreateMachine_ReplaceNotch(ceqFile.DuctItems);
            }
                       
            //管路表示フラグを元に戻す
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionDuct", defAutomaticDivisionDuct);

            //管路表示フラグを元に戻す
            Application.Settings.set_Boolean(defAutomaticDivisionPipeKey, defAutomaticDivisionPipe);

            //管路表示フラグを元に戻す
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElBusDuct", defAutomaticDivisionElBusDuct);

            // The remaining electrical flags are restored with the values read at the start, so
            // the import leaves these settings as it found them.
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRack", defAutomaticDivisionElRackDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElDuct", defAutomaticDivisionElDuct);
            DrawingSettings.set_Boolean("StaticSettings.Facility.AutomaticDivisionElRaceway", defAutomaticDivisionElRaceway);

            //電線管のコーナー半径を元に戻す
            DrawingSettings.set_Double(defFlexRCornerRadiusMin, defFlexibleCornerRMin);
            
            //建築の部材を生成
            CEQImport_CreateItemsArchitecture(ceqFile);

            //Entitiesの中からスプリンクラを取得し、属性を付与する
            foreach (DbEntity entity in FindEntities())
            {
                // Sprinkler entities are found by the exact EntityType string among whatever
                // FindEntities() returns, and each one receives attributes from the import file.
                if (entity.EntityType == "Facility.Valve.Sprinkler")
                {
                    SetAttributeToSplinklerEntities(ceqFile, entity);
                }
            }
        }

        /// <summary>
        /// BE-Bridge部材読み込み時のメッセージを表示する
        /// </summary>
        /// <param name="items"></param>
        protected void CEQImport_ShowMsg(CEQItems items)
        {
            //○変換できなかった部材(？ﾏｰｸ)
            int count = items.QuestionCount;
            // Each of the four report sections prints only when its count is positive, and ends
            // with an indented blank warning line as a separator.
            if (0 < count)
            {
                const int messageSize = 2;
                string[] message = new string[messageSize];
                message[0] = string.Concat("　○変換できなかった部材(？ﾏｰｸ)\t", count, " 点");
                message[1] = "　　レブロの部材に置き換えましたが､サイズや継手角度が合致しないため表示されません";

                Application.Message.Warning(message[0]);
                // The second line gets a newline appended to it, which sets this section off from
                // the next.
                Application.Message.Warning(message[1] + '\n');
            }

            //○変換できなかった部材
            count = items.NoneCount;
            if (0 < count)
            {
                // Prints the number of distinct types (the dictionary size) and the total item
                // count, then one line per type with its count. For example, two types with 3 and
                // 4 items print "2 種類 7 点".
                Application.Message.Warning("　○変換できなかった部材\t" + items.NoneMessages.Count + " 種類 " + count + " 点");
                Application.Message.Warning("　　レブロの部材に相応しいものがなかったため、元図で表示されています");
                foreach (string type in items.NoneMessages.Keys)
                {
                    Application.Message.Warning("　　・" + type + " [" + items.NoneMessages[type] + " 点]");
                }
                Application.Message.Warning("　　");
            }

            //○類似製品に置換された部材
            count = items.ChangeCount;
            if (0 < count)
            {
                Application.Message.Warning("　○類似製品に置換された部材\t" + items.ChangeMessages.Count + " 種類 " + count + " 点");
                Application.Message.Warning("　　レブロに合致する部材がなかったため、類似した部材に置き換えました");
                foreach (string type in items.ChangeMessages.Keys)
                {
                    Application.Message.Warning("　　・" + type + " [" + items.ChangeMessages[type] + " 点]");
                }
                Application.Message.Warning("　　");
            }
            
            //○変換時のエラー
            if (0 < items.ExceptionMessages.Count)
            {
                Application.Message.Warning("　○変換時のエラー\t\t" + items.ExceptionMessages.Count + " 件");
                Application.Message.Warning("　　変換時に予期しないエラーが発生しました");
                // The individual exception texts are listed only when Application.Debug is set;
                // otherwise only the count is reported.
                if (Application.Debug)
                {
                    foreach (string s in items.ExceptionMessages)
                    {
                        Application.Message.Warning("　　・" + s);
                    }
                }
                Application.Message.Warning("　　");
            }
        }

        /// <summary>
        /// BE-Bridge部材読み込み時のメッセージを表示する
        /// </summary>
        /// <param name="ceqFile"></param>
        protected void CEQImport_ShowMsg(CEQImportFile ceqFile)
        {
            //読み込みデータの件数（合計値）
            if (ceqFile.TotalDataCount == 0)
            {
                // Nothing at all is printed when the file contributed no data.
                return;
            }

            // The header is chosen by IsIfcLoad first and IsRevitLoad second, so a file with both
            // flags set gets the IFC header.
            if (ceqFile.IsIfcLoad)
            {
                Application.Message.Information("\n" + "[設備IFCデータ利用標準の読み込み]");
            }
            else if (ceqFile.IsRevitLoad)
            {
                Application.Message.Information("\n" + "[Revitリンク入力]");
            }
            else
            {
                Application.Message.Information("\n" + "[BE-Bridgeファイルの読み込み]");
            }

            //配管部材
            int count = ceqFile.PipeItems.DataCount;
            // Each category prints its total and then the per-category detail from the CEQItems
            // overload, but only when it holds data; empty categories print nothing.
            if (count > 0)
            {
                Application.Message.Information("■配管部材数\t" + count + " 点");
                CEQImport_ShowMsg(ceqFile.PipeItems);
                Application.Message.Information("\n");
            }

            //ダクト部材
            count = ceqFile.DuctItems.DataCount;
            if (count > 0)
            {
                Application.Message.Information("■ダクト部材数\t" + count + " 点");
                CEQImport_ShowMsg(ceqFile.DuctItems);
                Application.Message.Information("\n");
            }

            //空調器具(制気口)
            count = ceqFile.DiffuserItems.DataCount;
            if (count > 0)
            {
                Application.Message.Information("■空調器具(制気口)\t" + count + " 点");
                CEQImport_ShowMsg(ceqFile.DiffuserItems);
                Application.Message.Information("\n");
            }

            //電気部材
            count = ceqFile.ElectricItems.DataCount;
            if (count > 0)
            {
                Application.Message.Information("■電気部材\t" + count + " 点");
                CEQImport_ShowMsg(ceqFile.ElectricItems);
                Application.Message.Information("\n");
            }

            //機器部材
            count = ceqFile.MachineItems.DataCount;
            if (count > 0)
            {
                Application.Message.Information("■機器部材\t" + count + " 点");
                // Machine details are reported only for IFC loads, Revit loads, or file versions
                // of 6.1 and above. Any other file gets a single not-supported warning in place of
                // the detail.
                if (!ceqFile.IsIfcLoad && !ceqFile.IsRevitLoad && !(ceqFile.Version >= 6.1))
                {
                    Application.Message.Warning("　　機器部材の読み込みには現在対応しておりません。\n");
                }
                else
                {
                    CEQImport_ShowMsg(ceqFile.MachineItems);
                    Application.Message.Information("\n");
                }
            }

            //建築部材
            count = ceqFile.ArchitectureItems.DataCount;
            if (count > 0)
            {
                Application.Message.Information("■建築部材\t" + count + " 点");
                CEQImport_ShowMsg(ceqFile.ArchitectureItems);
                Application.Message.Information("\n");
            }

            // The report ends with a newline sent through the Error message channel.
            Application.Message.Error("\n");
        }

        /// <summary>
        /// BE-Bridge部材読み込み時のデータからDotCADのﾎﾟｰﾄ用文字列に変換する
        /// </summary>
        /// <param name="file"></param>
        /// <param name="item"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        protected List<string> CEQImport_ConvertPortsArray(CEQImportFile file, CEQItem item, string line)
        {
            // Returns an empty list for a null or empty line. Otherwise each port record becomes
            // one string, whose first part is the converted point from CEQImport_GetPoint followed
            // by the record's remaining fields.
            List<string> items = new List<string>();
            if (!string.IsNullOrEmpty(line))
            {
                string[] data = line.Split(',');

                // In this layout a record has 14 fields, and i points at the second field of the
                // current record. The condition i + 12 < Length ensures data[i + 12], the record's
                // last field, exists. With 28 fields, i = 1 covers fields 0 to 13, i = 15 covers
                // 14 to 27, and i = 29 stops the loop.
                if ((file.PsetVersion >= 1.2) || (file.Version >= 6.1))
                {
                    for (int i = 1;i + 12 < data.Length;i += 14)
                    {
                        string s = CEQImport_GetPoint(item, data[i - 1] + "," + data[i] + "," + data[i + 1]).ToString();

                        // Fields 3 to 13 of the record, that is data[i + 2] through data[i + 12],
                        // are appended after the converted point, so every output keeps all 14
                        // source values with the first three replaced by the point.
                        for (int j = 3;j < 14;j++)
                        {
                            s += "," + data[i - 1 + j];
                        }

                        items.Add(s);
                    }
                }
                else
                {
                    // For this vendor code and version pair, records are 4 fields long. Only the
                    // first three (the point) are used, and four empty fields are appended so the
                    // output has the same point-plus-four shape as the 7-field layout.
                    if (file.IsIfcLoad && file.VenderCode == "DI" && file.VenderVersion == "009")
                    {
                        for (int i = 0, length = data.Length;i < length;i += 4)
                        {
                            string s = CEQImport_GetPoint(item, data[i] + "," + data[i + 1] + "," + data[i + 2]).ToString();

                            for (int j = 0; j < 4; j++)
                            {
                                s += ",";
                            }
                            items.Add(s);
                        }
                    }
                    else
                    {
                        // Default layout: 7 fields per record, the first three forming the point
                        // and data[i + 3] to data[i + 6] copied after it. For 14 fields, i takes
                        // the values 0 and 7.
                        for (int i = 0, length = data.Length; i < length; i += 7)
                        {
                            string s = CEQImport_GetPoint(item, data[i] + "," + data[i + 1] + "," + data[i + 2]).ToString();

                            for (int j = 3; j < 7; j++)
                            {
                                s += "," + data[j + i];
                            }

                            items.Add(s);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// ValvavanCADの点データに変換する
        /// </summary>
        /// <param name="item"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        protected ValleLia.Math.Point CEQImport_GetPoint(CEQItem item, string line)
        {
            // line is parsed as a point, such as the three comma-joined fields built by
            // CEQImport_ConvertPortsArray. When the item has no IFC base floor, the parsed point
            // is returned unchanged.
            ValleLia.Math.Point point = ValleLia.Math.Point.Parse(line);

            //IFCﾌｧｲﾙの場合、基準階の座標を加算する
            if (!string.IsNullOrEmpty(item.IfcBaseFloor))
            {
                //Issue No.30040 VenderCode == NSの場合は高さの変換をしない
                if (!(item.VenderCode == "NS")
                    || string.IsNullOrEmpty(item.VenderVersion)
                    || (StringConvert.GetVersion(item.VenderVersion) >= 17105920))
                {
                    //Z値に床高を反映する
                    FloorHeightSetting fhs = database.FloorHeightSetting;

                    point.Z = fhs.GetHeight(item.IfcBaseFloor, point.Z);
                }

                // X and Y are always offset by the base floor point whenever a base floor is set,
                // even when the Z conversion was skipped.
                point.X = item.IfcBaseFloorPoint.X + point.X;
                point.Y = item.IfcBaseFloorPoint.Y + point.Y;
            }

            GC.KeepAlive(this);

            return point;
        }
        #endregion
    }
}
