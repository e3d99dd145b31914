/*
 * Builds one paper layout per duct fabrication unit from a saved composite drawing. OnStart loads
 * a temporary drawing file into the current document, groups its numbered ducts by system, and for
 * every output unit clones the layout named "Template", copies and turns the unit's entities into
 * it, fills placeholder texts and fits the viewports. Loading goes through LoadFile, LoadDatabase
 * and CompositeProc, which paste patterns, layers, parts subsets, purposes and viewport mappings
 * before the entities, so the ID mapping in ReplacedInformation is ready when the entities arrive.
 * Many helpers filter through callbacks that read the layoutID field, so each caller sets that
 * field just before calling FindEntities. Afterwards the template, the pasted source entities and
 * their load layers are removed, the first new layout is selected, and the document is optionally
 * saved and then purged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;
using View = ValleLia.Math.View;
using Rectangle = ValleLia.Entities.General.Rectangle;
using Circle = ValleLia.Entities.General.Circle;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Runs as a command: OnInitialize reads the arguments, then OnStart does all of the work in
    /// one call and ends the command itself before issuing the save and purge commands.
    /// </summary>
    public class YUnitChartDuctLoad : YFabricateCommand
    {
        #region public

        public YUnitChartDuctLoad()
        {
        }

        /// <returns>true: 成功 / false: 失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is cleared and not read again. Only args[1] is checked, so "NoSave"
            // takes effect only as the second argument: args {cmd, "NoSave"} skips the final save,
            // while {"NoSave"} alone does not.
            selectEntity.Clear();
            if ((args.Length > 1) && (args[1] == "NoSave"))
            {
                this.noSave = true;
            }

            // Initialization never fails: true is returned for any argument list, and the length
            // test keeps args[1] from being read when there are fewer than two entries.
            return true;
        }

        public override void OnStart()
        {
            // LoadFile must run first because it fills loadDatabase and loadEntities, which the
            // output settings, text filling, cleanup and the Close call below all use. On failure
            // the command ends before the template or systems are touched.
            if (!this.LoadFile()) // 合成図面の読み込みを行う
            {
                Application.Message.Error("保存したダクト部材図の図面を開くことができませんでした。");
                this.CommandEnd();
                return;
            }

            // A layout named exactly "Template" is required; it is the source that CopyLayout
            // clones for every unit and that DeleteTemplate removes at the end.
            var template = this.GetTemplateLayout();
            if (template == null)
            {
                Application.Message.Error(
                    "テンプレートのレイアウトが見つかりませんでした。レイアウト名が\"Template\"のレイアウトが必要です。");
                this.CommandEnd();
                return;
            }

            var systematics = new YSystematicsDuct();

            // Only entities accepted by the systematics' numbering callback are added. Output
            // flags come from the loaded file's settings rather than the current document's, so
            // loadDatabase must still be open at this point.
            var entities = this.FindEntities(systematics.FindEntitiesCallbackNumberinged);
            systematics.Add(entities);
            systematics.LoadOutputSettings(this.loadDatabase.Settings);

            // 系統の並び順作成
            SystematicOrder order = null;
            // The first SystematicOrder found in enumeration order decides the order of systems
            // and any others are ignored; when the document has none, a new one is created so Sort
            // always receives a DuctOrder.
            var orders = this.FindEntities(typeof(SystematicOrder));
            if (orders is {Count: > 0})
            {
                var entity = orders.Values.GetEnumerator();
                if (entity.MoveNext())
                {
                    order = (SystematicOrder)entity.Current;
                }
            }

            if (order == null)
            {
                order = (SystematicOrder)this.CreateEntity(typeof(SystematicOrder));
            }

            // Sorting before the loop fixes the order in which layouts are created, and therefore
            // which layout is created first and selected at the end.
            systematics.Sort(order.DuctOrder);
            // backID keeps the ID of the first layout created and stays 0 if no unit produced one,
            // in which case 0 is passed to SelectLayout. layouts and layerIDs are shared across
            // all units so that each per-unit layer made in CopyEntities can be hidden on the
            // other units' layouts.
            uint backID = 0;
            var layouts = new List<Layout>();
            var layerIDs = new List<uint>();
            if (systematics.SystematicsDic.Count > 0)
            {
                var systematicName = systematics.SystematicsDic.Values.GetEnumerator();
                if (systematicName.MoveNext()) // ( 系統-N )でループ
                {
                    do
                    {
                        var systematic = systematicName.Current;
                        // Systems whose Output flag is off are skipped; continue inside a do-while
                        // jumps to the MoveNext condition, so the loop still advances.
                        if (!systematic.Output)
                        {
                            continue;
                        }

                        {
                            var unitChartInfo = systematic.GetOutputList().GetEnumerator();
                            if (unitChartInfo.MoveNext())
                            {
                                // ( ダクト単品図番-N )でループ
                                do
                                {
                                    var duct = unitChartInfo.Current;
                                    // Units that report IsWedge get no layout of their own; wedge
                                    // pieces of a duct are copied together with that duct in
                                    // CopyEntities.
                                    if (duct.IsWedge())
                                    {
                                        continue;
                                    }

                                    // Each unit gets its own layout named by the unit code and
                                    // placed in a tab group named after the unit name, so units
                                    // with equal names share a tab group.
                                    var newLayouts = this.CopyLayout(template, duct.Code, duct.Name);
                                    // The order matters: CopyEntities fills the layout and fits
                                    // its viewports, SetText then replaces placeholders, and
                                    // DeleteFormatText last removes any text still holding one.
                                    // The boolean from CopyEntities is not checked, so a layout
                                    // without viewports is still kept and labelled.
                                    this.CopyEntities(newLayouts, duct, layouts, layerIDs);
                                    this.SetText(newLayouts, duct);
                                    if (backID == 0)
                                    {
                                        backID = newLayouts;
                                    }

                                    this.DeleteFormatText(newLayouts);
                                } while (unitChartInfo.MoveNext()); // ( ダクト単品図番-N )でループ
                            }
                        }
                    } while (systematicName.MoveNext()); // ( 系統-N )でループ
                }
            }
            else
            {
                // With no systems the error is shown, but the cleanup below still runs, so the
                // template and the pasted source entities are still removed.
                Application.Message.Error("ダクト部材図を作成する系統がありません。");
            }

            // After Close every later step works only on the current document; the loadDatabase
            // field keeps its reference but is not read again in this method.
            this.loadDatabase.Close();
            // Cleanup order: the template layout goes first, then the pasted source entities and
            // their load layers, and FlushUpdateEntities is called after all creations and
            // deletions, before the layout is selected and the document saved.
            this.DeleteTemplate();
            this.DeleteOriginalFacilityEntity();
            this.FlushUpdateEntities();
            this.SelectLayout(backID);
            var key = "Application.Version";
            // The application's version text is written into the document settings under
            // "Application.Version"; CompositeProc reads the same key from a loaded file to choose
            // which parts-subset conversions to run.
            this.Settings.set_String(key, Application.Info.VersionText);
            // CommandEnd is called before the save and purge commands are issued, so those are
            // sent to the main form only after this command has been ended.
            this.CommandEnd();
            if (!this.noSave)
            {
                var name = "Doc.SaveDocument";
                Application.MainForm.OnCommand(name);
            }

            // Purge is issued whether or not the document was saved.
            var name1 = "Doc.Purge";
            Application.MainForm.OnCommand(name1);
            GC.KeepAlive(this);
        }

        #endregion

        #region private

        /// <summary>
        /// Predicate for FindEntities: accepts only CommonEntity objects whose LayoutID equals the
        /// layoutID field and rejects every other record. Because the filter value lives in a
        /// field, CopyLayout, SetText and DeleteFormatText each set layoutID right before
        /// searching.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindEntitiesCallback(DbEntity entity)
        {
            var commonEntity = entity as CommonEntity;
            if (commonEntity == null)
            {
                return false;
            }

            var id = this.layoutID;
            return commonEntity.LayoutID == id;
        }


        /// <summary>
        /// Same layout filter as FindEntitiesCallback but limited to Viewport entities; both
        /// GetViewport overloads use it to list the viewports placed on one layout.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindViewportEntitiesCallback(DbEntity entity)
        {
            var viewport = entity as Viewport;
            if (viewport == null)
            {
                return false;
            }

            var id = this.layoutID;
            return viewport.LayoutID == id;
        }

        /// <summary>
        /// Matches a viewport by the viewportName field instead of by layout, using exact,
        /// case-sensitive string equality; the field must be set before FindEntities runs this
        /// callback.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool FindViewportEntitiesCallback2(DbEntity entity)
        {
            var viewport = entity as Viewport;
            if (viewport == null)
            {
                return false;
            }

            var name = this.viewportName;
            if (viewport.Name == name)
            {
                GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clones the template layout into a new layout and returns its ID, or 0 when
        /// templateLayout is null. The paper size is read from the template and set again after
        /// CreateEntity, then the name, tab group and visible tab are set. The template's viewports
        /// are then recreated on the new layout property by property, the entities placed on the
        /// template and their groups are copied across, and the new layout is inserted into the
        /// layout order relative to the template and selected.
        /// </summary>
        private uint CopyLayout(Layout templateLayout, string newLayoutName, string groupName)
        {
            var size = new System.Drawing.SizeF();
            if (templateLayout != null)
            {
                size.Height = templateLayout.PaperHeight;
                size.Width = templateLayout.PaperWidth;
                var layout = (Layout)this.CreateEntity(templateLayout);
                layout.Name = newLayoutName;
                layout.PaperSize = size;
                layout.TabHide = false;
                layout.TabGroup = groupName;

                // Viewports come from the template's entry in the Layouts collection; each listed
                // ID is looked up again, and entries that no longer resolve to a Viewport are
                // skipped.
                var linkedList = this.Layouts[templateLayout.ID];
                var viewport = linkedList.ViewportList.List.GetEnumerator();
                if (viewport.MoveNext())
                {
                    // ビューポートの複写
                    do
                    {
                        var current = viewport.Current;
                        var baseViewport = this.FindEntity(current.ID) as Viewport;
                        if (baseViewport == null)
                        {
                            continue;
                        }

                        // Each viewport is created fresh with LayoutID pointing at the new layout.
                        // Its Name stays identical to the template's; CopyEntities later appends
                        // the unit code so names differ between layouts.
                        var newViewport = (Viewport)this.CreateEntity(typeof(Viewport));
                        newViewport.LayoutID = layout.ID;
                        newViewport.Name = baseViewport.Name;
                        newViewport.Scale = baseViewport.Scale;
                        var view = baseViewport.View;
                        newViewport.View = view;
                        var range = baseViewport.Range;
                        newViewport.Range = range;
                        newViewport.MarginLeft = baseViewport.MarginLeft;
                        newViewport.MarginTop = baseViewport.MarginTop;
                        newViewport.MarginRight = baseViewport.MarginRight;
                        newViewport.MarginBottom = baseViewport.MarginBottom;
                        var offset = baseViewport.Offset;
                        newViewport.Offset = offset;
                        // SortNo is recomputed on every pass from the template list's current
                        // maximum plus one; for example, with a maximum of 4 the copy gets 5.
                        newViewport.SortNo = linkedList.ViewportList.GetMaximumSortNo() + 1;
                        newViewport.EnabledGrid = baseViewport.EnabledGrid;
                        newViewport.GridPitchPaperMode = baseViewport.GridPitchPaperMode;
                        newViewport.GridPitch = baseViewport.GridPitch;
                        var gridOrigin = baseViewport.GridOrigin;
                        newViewport.GridOrigin = gridOrigin;
                        newViewport.EnabledPlanBasePoint = baseViewport.EnabledPlanBasePoint;
                        newViewport.EnabledFloorHeightLine = baseViewport.EnabledFloorHeightLine;
                        newViewport.ReferenceViewportNames = baseViewport.ReferenceViewportNames;
                        var layerMask = baseViewport.LayerMask;
                        newViewport.LayerMask = layerMask;
                        var externalLayerMask = baseViewport.ExternalLayerMask;
                        newViewport.ExternalLayerMask = externalLayerMask;
                        newViewport.Clip = baseViewport.Clip;
                        newViewport.HideEntityIDs = baseViewport.HideEntityIDs;
                        newViewport.ShowEntityIDs = baseViewport.ShowEntityIDs;
                        newViewport.Lock = baseViewport.Lock;
                        var floorMask = baseViewport.FloorMask;
                        newViewport.FloorMask = floorMask;
                        var externalFloorMask = baseViewport.ExternalFloorMask;
                        newViewport.ExternalFloorMask = externalFloorMask;
                        newViewport.EnablePrint = baseViewport.EnablePrint;
                        newViewport.FramePenColor = baseViewport.FramePenColor;
                        newViewport.FramePenWidth = baseViewport.FramePenWidth;
                        newViewport.FramePenPattern = baseViewport.FramePenPattern;
                        newViewport.EnableViewportNamePrint = baseViewport.EnableViewportNamePrint;
                        newViewport.ViewportNamePrint = baseViewport.ViewportNamePrint;
                        newViewport.ViewportNamePosition = baseViewport.ViewportNamePosition;
                        newViewport.ViewportNameColor = baseViewport.ViewportNameColor;
                        newViewport.ViewportNameFontName = baseViewport.ViewportNameFontName;
                        newViewport.ViewportNameSize = baseViewport.ViewportNameSize;
                        newViewport.ViewportNameFontRatio = baseViewport.ViewportNameFontRatio;
                        newViewport.ViewportNameBold = baseViewport.ViewportNameBold;
                        newViewport.ViewportNameItalic = baseViewport.ViewportNameItalic;
                        newViewport.ViewportNameDecoration = baseViewport.ViewportNameDecoration;
                        newViewport.ViewportNameMargin = baseViewport.ViewportNameMargin;

                        // Called after all copied properties, so the hidden-line setting comes
                        // from the application settings rather than from the template viewport.
                        newViewport.SetAutoHiddenLineFromSettings();
                    } while (viewport.MoveNext());
                }

                // レイアウトにある図形エンティティ
                this.layoutID = templateLayout.ID;
                // layoutID is pointed at the template first, so the callback returns the entities
                // placed on the template layout, which are the ones copied to the new layout.
                var entities = this.FindEntities(this.FindEntitiesCallback);

                // Group IDs are collected without duplicates: a group shared by several entities
                // is added once, and a GroupID of 0 means no group.
                var list = new UInt32Collection();
                var entityList = entities.Values.GetEnumerator();
                // 図面に配置された図形エンティティのグループIDをグループのリストに登録する
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current as Entity;
                        if (entity is {GroupID: > 0u} && !list.Contains(entity.GroupID))
                        {
                            list.Add(entity.GroupID);
                        }
                    } while (entityList.MoveNext());
                }

                // The groups are added to the entity set only after the enumeration of that set
                // has finished, so the dictionary is not changed while it is being walked.
                var iterator = list.GetEnumerator();
                try
                {
                    while (iterator.MoveNext())
                    {
                        var id = iterator.Current;
                        // グループエンティティを複写対象に登録する
                        if (this.FindEntity(id) is Group group)
                        {
                            entities.Add(group);
                        }
                    }
                }
                finally
                {
                    iterator?.Dispose();
                }

                // ReplaceLayout with DefaultLayout set to the new layout moves the copies onto it,
                // and ReplaceGroup gives the copied groups new IDs; layers are not replaced, so
                // the copies stay on the template's layers.
                var replacedInformation = new ReplacedInformation();
                replacedInformation.ReplaceLayer = false;
                replacedInformation.ReplaceGroup = true;
                replacedInformation.ReplaceLayout = true;
                replacedInformation.ReplacePrivateViewport = false;
                replacedInformation.DefaultLayout = layout.ID;
                this.CreateEntities(entities, replacedInformation);
                {
                    // レイアウト順の挿入を実行
                    this.InsertLayoutOrder(templateLayout.ID, layout.ID);
                    // レイアウトを選択する
                    this.SelectLayout(layout.ID);
                }

                var layoutId = layout.ID;
                GC.KeepAlive(this);
                return layoutId;
            }

            GC.KeepAlive(this);
            return 0;
        }

        /// <summary>
        /// Fills placeholder texts on the given layout with values of the unit. A text is handled
        /// only when its type is exactly Text, so subclasses are skipped, and when its StringFormat
        /// starts with "**". The document name comes from the loaded file's settings, the date from
        /// today, fixed keys from the unit, and any other "***" key from the loaded settings.
        /// Returns false only when the layout holds no entities at all.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetText(uint newLayoutID, YFabricateDuct unit)
        {
            layoutID = newLayoutID;
            var textList = this.FindEntities(this.FindEntitiesCallback);
            if (textList is {Count: > 0})
            {
                // keyLength is 3, the length of the "***" prefix, so Substring(keyLength) strips
                // it: "***Note" becomes the settings key "UnitChartDuct.Note".
                var keyLength = "***".Length;
                var entities = textList.Values.GetEnumerator();
                while (entities.MoveNext())
                {
                    var entity = (Entity)entities.Current;
                    if (entity.GetType() != typeof(Text))
                    {
                        continue;
                    }

                    var text = (Text)entity;
                    if (!text.StringFormat.StartsWith("**") &&
                        !text.StringFormat.StartsWith("***"))
                    {
                        continue;
                    }

                    // This branch needs the loaded database; when it is null, the text falls
                    // through the chain unchanged and is later removed by DeleteFormatText. A
                    // missing setting yields a single space, not an empty string.
                    if (text.StringFormat == "**図面名" && this.loadDatabase != null)
                    {
                        var documentName = this.loadDatabase.Settings.GetString("UnitChartDuct.DocumentName", " ");
                        text.StringFormat = documentName;
                        continue;
                    }

                    if (text.StringFormat == "**日付")
                    {
                        // Today's local date is written with a year-month-day pattern without zero
                        // padding, so month 3 and day 9 appear as 3 and 9, not 03 and 09.
                        var settingsDate = DateTime.Today.ToString("yyyy年M月d日");
                        text.StringFormat = settingsDate;
                        continue;
                    }

                    // Each fixed key maps to one unit property. The chain is if/else, so at most
                    // one replacement is made per text, and these branches do not continue, which
                    // lets the empty check below catch null or empty unit values.
                    if (text.StringFormat == "**系統名")
                    {
                        text.StringFormat = unit.Name;
                    }
                    else if (text.StringFormat == "**系統番号")
                    {
                        var number = unit.Number;
                        text.StringFormat = number.ToString();
                    }
                    else if (text.StringFormat == "**個数")
                    {
                        var count = unit.Count;
                        text.StringFormat = count.ToString();
                    }
                    else if (text.StringFormat == "**名称")
                    {
                        text.StringFormat = unit.UnitName;
                    }
                    else if (text.StringFormat == "**サイズ")
                    {
                        text.StringFormat = unit.SizeText;
                    }
                    else if (text.StringFormat == "**基準フロア")
                    {
                        text.StringFormat = unit.FloorName;
                    }
                    else if (text.StringFormat == "**用途")
                    {
                        text.StringFormat = unit.PurposeName;
                    }
                    else if (text.StringFormat == "**仕様")
                    {
                        text.StringFormat = unit.DuctPressure;
                    }
                    else if (text.StringFormat == "**工法")
                    {
                        text.StringFormat = unit.DuctMethod;
                    }
                    else if (text.StringFormat == "**材質")
                    {
                        text.StringFormat = unit.DuctMaterial;
                    }
                    else if (text.StringFormat == "**板厚")
                    {
                        // Thickness and flange size are written only when not near zero; otherwise
                        // the text keeps its placeholder and DeleteFormatText removes it, so no
                        // "0mm" appears. A thickness of 0.8 gives "0.8mm".
                        if (!Calc.IsNearZero(unit.DuctThickness))
                        {
                            text.StringFormat = $"{unit.DuctThickness}mm";
                        }
                    }
                    else if (text.StringFormat == "**フランジサイズ")
                    {
                        if (!Calc.IsNearZero(unit.DuctFlangeSize))
                        {
                            text.StringFormat = $"{unit.DuctFlangeSize}mm";
                        }
                    }
                    else if (this.loadDatabase != null
                        && text.StringFormat.Length > keyLength
                        && this.loadDatabase.Settings.ContainsKey("UnitChartDuct." + text.StringFormat.Substring(keyLength)))
                    {
                        text.StringFormat = this.loadDatabase.Settings.GetString("UnitChartDuct." + text.StringFormat.Substring(keyLength), "　　");
                    }

                    // Any replacement that produced null or an empty string becomes two full-width
                    // spaces, so the text survives DeleteFormatText, which deletes empty texts as
                    // well as leftover placeholders.
                    if (string.IsNullOrEmpty(text.StringFormat))
                    {
                        text.StringFormat = "　　";
                    }
                }

                GC.KeepAlive(this);
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Removes from the layout every plain Text whose StringFormat is empty or still starts
        /// with "**", meaning a placeholder SetText did not resolve. Matches are collected into
        /// deleteList first and deleted afterwards, so the dictionary from FindEntities is not
        /// changed while it is enumerated. Example: "**板厚" on a unit with zero thickness is left
        /// alone by SetText and deleted here.
        /// </summary>
        private void DeleteFormatText(uint newLayoutID)
        {
            layoutID = newLayoutID;
            var textList = this.FindEntities(this.FindEntitiesCallback);
            var deleteList = new List<Entity>();
            {
                foreach (var dbEntity in textList.Values)
                {
                    var entity = (Entity)dbEntity;
                    if (entity.GetType() != typeof(Text))
                    {
                        continue;
                    }

                    var text = (Text)entity;
                    if (!string.IsNullOrEmpty(text.StringFormat))
                    {
                        if (!text.StringFormat.StartsWith("**")
                            && !text.StringFormat.StartsWith("***"))
                        {
                            continue;
                        }
                    }

                    deleteList.Add(entity);
                }
            }
            {
                var i = 0;
                var length = deleteList.Count;
                if (0 < length)
                {
                    do
                    {
                        deleteList[i].Delete();
                        i++;
                    } while (i < length);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Copies the given source entities, with their groups, containers and linked single lines,
        /// onto the unit's layout. With updateView, the layout's viewports are first renamed with
        /// the unit code, and if the layout has none, null is returned before anything is copied.
        /// After the copy the containers are repaired, duct ends are trimmed by insert length,
        /// connection outlines are added, flow display and insulation are turned off, and each copy
        /// moves to a per-unit copy of its layer. Returns the created entities, including the added
        /// outlines.
        /// </summary>
        private DbEntities CopyEntities(uint newLayoutID, YFabricateDuct unit, DbEntities entities,
            List<Layout> layouts, List<uint> layerIDs, [MarshalAs(UnmanagedType.U1)] bool updateView)
        {
            if (updateView)
            {
                // ビューポートの名称に図番を付ける
                var newViewport1 = this.GetViewport(newLayoutID);
                if (newViewport1 is {Count: > 0})
                {
                    foreach (var v in newViewport1)
                    {
                        // Names gain "(" + ToViewportName(code) + ")", so viewports that share a
                        // name on the template differ per layout; unit.Code is also passed below
                        // as PrivateViewportName.
                        v.Name += "(" + this.ToViewportName(unit.Code) + ")";
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            // 複写元のエンティティと関連するエンティティを複写データにまとめる
            var duplicationData = new DbEntities();
            // The source set is expanded into duplicationData, not in place, so the caller's
            // entities still hold only the chosen items, which ExtendRouteByInsertLength and the
            // connection step below walk.
            this.AddEntitiesAndRelatedEntities(entities, duplicationData);
            // Unlike in CopyLayout, ReplacePrivateViewport is on here, with unit.Code as
            // PrivateViewportName; layers are still kept, and each copy is moved to a per-unit
            // layer further down.
            var replacedInformation = new ReplacedInformation();
            replacedInformation.ReplaceLayer = false;
            replacedInformation.ReplaceGroup = true;
            replacedInformation.ReplaceLayout = true;
            replacedInformation.ReplacePrivateViewport = true;
            replacedInformation.DefaultLayout = newLayoutID;
            replacedInformation.PrivateViewportName = unit.Code;

            {
                // IDが変わらないように同じIDを登録しておく
                var entityDic = this.FindEntities(typeof(PartsSubSet));
                if (entityDic != null)
                {
                    var entityList = entityDic.Values.GetEnumerator();
                    if (entityList.MoveNext())
                    {
                        do
                        {
                            var entity = entityList.Current;
                            replacedInformation.SetNewID(entity.ID, entity.ID);
                        } while (entityList.MoveNext());
                    }
                }
            }
            {
                // IDが変わらないように同じIDを登録しておく
                var entityDic = this.FindEntities(typeof(Purpose));
                if (entityDic != null)
                {
                    var entityList = entityDic.Values.GetEnumerator();
                    if (entityList.MoveNext())
                    {
                        do
                        {
                            var entity = entityList.Current;
                            replacedInformation.SetNewID(entity.ID, entity.ID);
                        } while (entityList.MoveNext());
                    }
                }
            }

            {
                // IDが変わらないように同じIDを登録しておく
                var entityDic = this.FindEntities(typeof(Viewport));
                if (entityDic != null)
                {
                    var entityList = entityDic.Values.GetEnumerator();
                    if (entityList.MoveNext())
                    {
                        do
                        {
                            var entity = entityList.Current;
                            replacedInformation.SetNewID(entity.ID, entity.ID);
                        } while (entityList.MoveNext());
                    }
                }
            }
            
            // 複写先の図面にエンティティを配置する
            var createEntity = this.CreateEntities(duplicationData, replacedInformation);
            if (createEntity != null)
            {
                this.ReviseFacilityContainer(createEntity);
            }

            // Trimming needs both sets: it walks the source ducts and finds their copies through
            // the mapping that CreateEntities filled in replacedInformation.
            this.ExtendRouteByInsertLength(createEntity, entities, replacedInformation);
            
            {
                // Connection outlines are built from the source facility entities, not from the
                // copies, and appended to the created set, so they are later turned and fitted
                // together with the copies.
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var baseEntity = entityList.Current as FacilityEntity;
                        if (baseEntity != null)
                        {
                            var insertEntities = this.CreateConnectEntity(baseEntity);
                            if (insertEntities is {Count: > 0})
                            {
                                createEntity.Add(insertEntities);
                            }
                        }
                    } while (entityList.MoveNext());
                }
            }
            {
                // Every created facility entity has flow display turned off. Insulation is removed
                // from all except silent elbows and silencers, and chambers are handled separately
                // below.
                var entityList = createEntity.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        {
                            var another = entity as FacilityEntity;
                            if (another != null)
                            {
                                another.FlowDisp = false;
                                if (another.GetType() == typeof(Chamber))
                                {
                                    var chamber = (Chamber)another;
                                    // Only chambers with InsulationType set are changed. Their
                                    // systematic name and number are read before the insulation is
                                    // cleared and written back afterwards, so those values survive
                                    // the change, and then YFablicateDuctUnit is set.
                                    if (chamber.InsulationType)
                                    {
                                        // 系統名と系統番号を保持したまま保温を外す
                                        var numberingType = default(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag);
                                        var name = chamber.get_SystematicName(numberingType);
                                        var number = chamber.get_SystematicNumber(numberingType);
                                        chamber.IsInsulation = false;
                                        chamber.InsulationThickness = 0;
                                        chamber.set_SystematicName(numberingType, name);
                                        chamber.set_SystematicNumber(numberingType, number);
                                        chamber.YFablicateDuctUnit = true;
                                    }
                                }
                                else if (another.GetType() != typeof(SilentElbow) &&
                                         another.GetType() != typeof(Silencer))
                                {
                                    another.IsInsulation = false;
                                }
                            }
                        }

                        {
                            var childEntity = entity as Entity;
                            if (childEntity != null)
                            {
                                // Each copied entity is moved to a per-unit layer named layer(unit
                                // name-unit number); for example, layer "Duct", unit "SA" and
                                // number 3 give "Duct(SA-3)". A layer that already has that name
                                // is reused.
                                if (this.FindEntity(childEntity.LayerID) is Layer layer)
                                {
                                    // 作図単位のレイヤ名称はレイヤ名+系統名-系統番号にする
                                    var name = $"{layer.Name}({unit.Name}-{unit.Number})";
                                    {
                                        var findLayer = this.FindLayerEntity(name);
                                        if (findLayer == null)
                                        {
                                            // 新規レイヤの登録
                                            var createLayer = (Layer)this.CreateEntity(layer);
                                            createLayer.Name = name;
                                            createLayer.Filename = "";
                                            childEntity.LayerID = createLayer.ID;
                                            var baseLayouts = (Layout)this.FindEntity(newLayoutID);
                                            // Layer visibility is kept per layout. When this
                                            // layout is met for the first time, every per-unit
                                            // layer created earlier is hidden on it. The if
                                            // statement governs only the foreach that follows it.
                                            var mask = baseLayouts.LayerMask;
                                            if (!layouts.Exists(l => l.ID == newLayoutID))
                                            foreach (var layerID in layerIDs)
                                            {
                                                mask.set_Display(layerID, false);
                                            }

                                            baseLayouts.LayerMask = mask;

                                            {
                                                // The new layer is then hidden on every other layout
                                                // already recorded. Example: with layouts A and B
                                                // done, a new layer for C is hidden on A and B, and
                                                // the layers made for A and B are hidden on C.
                                                foreach (var baseLayout in layouts)
                                                {
                                                    if (baseLayout.ID == newLayoutID)
                                                    {
                                                        continue;
                                                    }

                                                    var layoutMask = baseLayout.LayerMask;
                                                    layoutMask.set_Display(createLayer.ID, false);
                                                    baseLayout.LayerMask = layoutMask;
                                                }
                                            }

                                            // Both lists grow by one entry for each created layer
                                            // and are shared across all units by OnStart.
                                            layouts.Add(baseLayouts);
                                            layerIDs.Add(createLayer.ID);
                                        }
                                        else
                                        {
                                            childEntity.LayerID = findLayer.ID;
                                        }
                                    }
                                }
                            }
                        }
                    } while (entityList.MoveNext());
                }
            }

            GC.KeepAlive(this);
            return createEntity;
        }

        /// <summary>
        /// Builds the chart contents for one unit on its layout. Only the unit's first entity and,
        /// for a duct, its wedge pieces are copied; collar wedges are copied in a second pass. The
        /// result is turned into a plane set by a reference entity, and the viewports are fitted
        /// and given one common scale. Returns false only when the first copy returns null, which
        /// happens when the layout has no viewports.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CopyEntities(uint newLayoutID, YFabricateDuct unit, List<Layout> layouts, List<uint> layerIDs)
        {
            var baseEntities = new DbEntities();
            var collarEntities = new DbEntities();
            // 作図単位の先頭のエンティティ
            var unitEntities = unit.Entities.GetEnumerator();
            if (unitEntities.MoveNext())
            {
                var entity = unitEntities.Current;
                baseEntities.Add(entity);
                var duct = entity as Duct;
                if (duct != null)
                {
                    foreach (var wedgeFacilityEntity in duct.GetWedgeEntities(false))
                    {
                        // カラー以外は本体と一緒に複写し、カラーは別に複写する
                        if (!wedgeFacilityEntity.PartsID.IsDuctTCollarFolder() && !wedgeFacilityEntity.IsCardboardCollar())
                        {
                            baseEntities.Add(wedgeFacilityEntity);
                        }
                        else
                        {
                            collarEntities.Add(wedgeFacilityEntity);
                        }
                    }
                }
            }

            // ダクト部材図のエンティティ共通処理
            var createEntities = this.CopyEntities(newLayoutID, unit, baseEntities, layouts, layerIDs, true);
            if (createEntities == null)
            {
                return false;
            }

            // カラーのエンティティ共通処理
            if (collarEntities.Count > 0)
            {
                // updateView is false for the collar pass because the viewports were already
                // renamed in the first pass; a null result is ignored here.
                var createCollarEntities = this.CopyEntities(newLayoutID, unit, collarEntities, layouts, layerIDs, false);
                if (createCollarEntities != null)
                {
                    createEntities.Add(createCollarEntities);
                }
            }

            var newViewport = this.GetViewport(newLayoutID);
            // The first facility entity among the copies, in enumeration order of the created set,
            // becomes the reference for orientation.
            FacilityEntity baseEntity = null;
            var entityDic = createEntities.Values.GetEnumerator();
            if (entityDic.MoveNext())
            {
                do
                {
                    baseEntity = entityDic.Current as FacilityEntity;
                    if (baseEntity != null)
                    {
                        break;
                    }
                } while (entityDic.MoveNext());
            }

            if (baseEntity != null)
            {
                // The rotation takes the reference's own vector and normal unless a chained end
                // gives the axis. A separator uses end 3. With ends 1 and 2 both rectangular, the
                // larger Area wins, e.g. 60000 at end 2 against 20000 at end 1 picks end 2, and
                // equal areas pick end 1. If only end 2 is rectangular, end 2 is used; otherwise
                // end 1. The chosen end's vector is negated.
                var originPoint = new RotateArg();
                var vector = baseEntity.Vector;
                var yVector = baseEntity.Normal;
                if ((baseEntity.IsSeparater() || baseEntity.IsSeparater3()) &&
                    baseEntity.get_ChainedItem((short)3) != null)
                {
                    // 反転まではしなく、ベクトルのみ反転で良い
                    vector = -baseEntity.get_ChainedItem((short)3).Vector;
                    yVector = baseEntity.get_ChainedItem((short)3).Normal;
                }
                else if (baseEntity.get_ChainedItem((short)1) != null && baseEntity.get_ChainedItem((short)2) != null)
                {
                    if (baseEntity.get_ChainedItem((short)1).Size.IsRectDuctCategory() &&
                        baseEntity.get_ChainedItem((short)2).Size.IsRectDuctCategory())
                    {
                        var area = baseEntity.get_ChainedItem((short)1).Size.Area;
                        if (area < baseEntity.get_ChainedItem((short)2).Size.Area)
                        {
                            // 反転まではしなく、ベクトルのみ反転で良い
                            vector = -baseEntity.get_ChainedItem((short)2).Vector;
                            yVector = baseEntity.get_ChainedItem((short)2).Normal;
                        }
                        else
                        {
                            // 反転まではしなく、ベクトルのみ反転で良い
                            vector = -baseEntity.get_ChainedItem((short)1).Vector;
                            yVector = baseEntity.get_ChainedItem((short)1).Normal;
                        }
                    }
                    else if (baseEntity.get_ChainedItem((short)2).Size.IsRectDuctCategory())
                    {
                        // 反転まではしなく、ベクトルのみ反転で良い
                        vector = -baseEntity.get_ChainedItem((short)2).Vector;
                        yVector = baseEntity.get_ChainedItem((short)2).Normal;
                    }
                    else
                    {
                        // 反転まではしなく、ベクトルのみ反転で良い
                        vector = -baseEntity.get_ChainedItem((short)1).Vector;
                        yVector = baseEntity.get_ChainedItem((short)1).Normal;
                    }
                }
                else if (baseEntity.get_ChainedItem((short)1) != null)
                {
                    // 反転まではしなく、ベクトルのみ反転で良い
                    vector = -baseEntity.get_ChainedItem((short)1).Vector;
                    yVector = baseEntity.get_ChainedItem((short)1).Normal;
                }

                // The matrix from ToPlane and the reference's BasePoint together form the
                // RotateArg applied to every copy.
                var matrix = Matrix.ToPlane(yVector, vector);
                originPoint.RotateMatrix = matrix;
                var point = baseEntity.BasePoint;
                originPoint.BasePoint = point;
                {
                    var containEntityList = createEntities.Values.GetEnumerator();
                    if (containEntityList.MoveNext())
                    {
                        do
                        {
                            var entity = containEntityList.Current;
                            // Only enabled entities that implement IRotate are turned; disabled
                            // entities are skipped.
                            if (entity.IsStatusEnable)
                            {
                                var rotateEntity = entity as IRotate;
                                rotateEntity?.Rotate(originPoint);
                            }
                        } while (containEntityList.MoveNext());
                    }
                }

                // Containers are turned separately after the entities, with the same RotateArg and
                // the member entities that GetContainerEntities grouped under each container ID.
                var containers = Container.GetContainerEntities(createEntities);
                var containerList = containers.Keys.GetEnumerator();
                if (containerList.MoveNext())
                {
                    do
                    {
                        var id = containerList.Current;
                        // コンテナ
                        var container = this.FindEntity(id) as Container;
                        if (container != null)
                        {
                            // 親子関係のエンティティを回転する
                            container.RotateContainer(containers[id], originPoint, null, false);
                        }
                    } while (containerList.MoveNext());
                }
            }

            // requireScale ends as the smallest scale among the fitted viewports, so one common
            // scale is used for all of them; 0 means no viewport has been seen yet.
            var requireScale = 0d;
            {
                // 配置したエンティティがビューポートに収まる縮尺
                var viewportEnumerator = newViewport.GetEnumerator();
                if (viewportEnumerator.MoveNext())
                {
                    do
                    {
                        var current = viewportEnumerator.Current;
                        var currentViewport = this.Viewports[current.ID];
                        var range = new System.Drawing.RectangleF();
                        {
                            // GetFitRange computes the range of the created entities within this
                            // viewport. Fit is called only when a range is found, but the
                            // viewport's current scale is compared either way.
                            if (this.GetFitRange(createEntities, currentViewport, ref range))
                            {
                                current.Fit(range, true);
                            }
                        }
                        if (requireScale == 0d || current.Scale < requireScale)
                        {
                            requireScale = current.Scale;
                        }
                    } while (viewportEnumerator.MoveNext());
                }
                if (requireScale != 0d)
                {
                    var key = "ScaleDenominator";
                    var scales = Application.ValueLists[key];
                    if (scales != null)
                    {
                        // 1/requireScale is the scale denominator, looked up as text in the
                        // "ScaleDenominator" value list. If it is found and is not the last entry,
                        // the next entry's value is used instead. Example: scale 0.02 gives "50";
                        // if "50" is at index 4 of a longer list, the scale becomes 1 divided by
                        // the value at index 5. A denominator that does not print exactly like an
                        // entry, such as 33.333..., is left as it is.
                        var basePoint = 1d / requireScale;
                        // 縮尺の分母が一覧にあれば、一つ小さい縮尺にする
                        var findIndex = scales.get_IndexOfValue(basePoint.ToString());
                        if ((findIndex >= 0) && (findIndex < scales.Count - 1))
                        {
                            requireScale = 1d / StringConvert.ToDouble(scales[findIndex + 1].Value);
                        }
                    }

                    // 縮尺の上限は1/10とする
                    if (requireScale > 0.1)
                    {
                        requireScale = 0.1;
                    }

                    viewportEnumerator = newViewport.GetEnumerator();
                    if (viewportEnumerator.MoveNext())
                    {
                        do
                        {
                            viewportEnumerator.Current.Scale = requireScale;
                        } while (viewportEnumerator.MoveNext());
                    }
                }
            }

            // Standard scales are refreshed for the whole document after the viewports have their
            // final scale, since the values are taken from each drawing surface's transform scale.
            this.UpdateStandardScaleEntities();

            return true;
        }

        /// <summary>
        /// Copies every entity into copyDataEntities together with its group and its facility
        /// container, then pulls in the single-line and center-line entities that the container
        /// nodes of the source entities refer to. Does nothing when entities is null. The source
        /// set itself is only read, except that source facility entities found as nodes get their
        /// ContainerID set to that container.
        /// </summary>
        private void AddEntitiesAndRelatedEntities(DbEntities entities, DbEntities copyDataEntities)
        {
            if (entities == null)
            {
                return;
            }

            {
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var duplicationEntity = entityList.Current;
                        {
                            copyDataEntities.Add(duplicationEntity);
                        }

                        {
                            // 図面データのグループエンティティを登録
                            var duplicationGroupEntity = duplicationEntity as Entity;
                            if (duplicationGroupEntity != null)
                            {
                                this.AddGroupEntity(duplicationGroupEntity, copyDataEntities);
                            }
                        }

                        {
                            // 図面データのコンテナを登録
                            var duplicationContainerEntity = duplicationEntity as FacilityEntity;
                            if (duplicationContainerEntity != null)
                            {
                                this.AddFacilityContainer(duplicationContainerEntity, copyDataEntities);
                            }
                        }
                    } while (entityList.MoveNext());
                }
            }

            // 複写データにあるコンテナのノードから、関連する単線を複写データに取り込む
            var appendEntities = new DbEntities();
            {
                // The second pass walks copyDataEntities while new items go into appendEntities;
                // they are merged only at the end, so the set being enumerated is never changed.
                var entityList = copyDataEntities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var duplicationEntity = entityList.Current;
                        if (duplicationEntity is not Container duplicationContainer)
                        {
                            continue;
                        }

                        // コンテナにある全ノードから、複写元に含まれるノードを取得する
                        var entryNodes = duplicationContainer.Nodes.GetAllNodes();
                        var singleNodes = new List<ContainerNode>();
                        var nodeList = entryNodes.GetEnumerator();
                        if (nodeList.MoveNext())
                        {
                            do
                            {
                                var node = nodeList.Current;
                                if (entities.Contains(node.ID))
                                {
                                    singleNodes.Add(node);
                                }
                            } while (nodeList.MoveNext());
                        }

                        var duplicationIDs = new List<uint>();
                        var singleNodeList = singleNodes.GetEnumerator();
                        if (singleNodeList.MoveNext())
                        {
                            do
                            {
                                var singleNode = singleNodeList.Current;
                                if (singleNode.ID != 0 && !duplicationIDs.Contains(singleNode.ID))
                                {
                                    duplicationIDs.Add(singleNode.ID);
                                }
                            } while (singleNodeList.MoveNext());
                        }

                        {
                            var nodeList2 = entryNodes.GetEnumerator();
                            if (nodeList2.MoveNext())
                            {
                                do
                                {
                                    var node = nodeList2.Current;
                                    // Every node of the container gets WorkID set to its own ID
                                    // and the FindB flag, including nodes whose entity is not
                                    // being copied.
                                    node.WorkID = node.ID;
                                    node.FlagOr = ContainerNode.WorkFlag.FindB;
                                    if (duplicationIDs.Contains(node.ID))
                                    {
                                        if ((node.ID != 0u) && (entities.Contains(node.ID) == false))
                                        {
                                            var dataBase = this.FindEntity(node.ID);
                                            if (dataBase != null)
                                            {
                                                appendEntities.Add(dataBase);
                                            }
                                        }

                                        // 複写元のエンティティに所属コンテナIDをセットする
                                        if (entities.Contains(node.ID))
                                        {
                                            var cuttingFacility = entities[node.ID] as FacilityEntity;
                                            if (cuttingFacility != null)
                                            {
                                                cuttingFacility.ContainerID = duplicationContainer.ID;
                                            }
                                        }

                                        // For each copied node, both reference lists are scanned:
                                        // SingleID entries through get_SingleID and CenterID
                                        // entries through the indexer. Nonzero IDs not already in
                                        // the source set are looked up and added when they exist.
                                        // Each list's count is checked first, so a node with no
                                        // entries is skipped.
                                        var searchCount = 0;
                                        if (0 < node.SingleIDCount)
                                        {
                                            do
                                            {
                                                if ((node.get_SingleID(searchCount) > 0u) &&
                                                    (entities.Contains(node.get_SingleID(searchCount)) == false))
                                                {
                                                    var appendEntity = this.FindEntity(node.get_SingleID(searchCount));
                                                    if (appendEntity != null)
                                                    {
                                                        appendEntities.Add(appendEntity);
                                                    }
                                                }

                                                searchCount++;
                                            } while (searchCount < node.SingleIDCount);
                                        }

                                        searchCount = 0;
                                        if (0 < node.CenterIDCount)
                                            do
                                            {
                                                if ((node[searchCount] > 0u) &&
                                                    (entities.Contains(node[searchCount]) == false))
                                                {
                                                    var appendEntity = this.FindEntity(node[searchCount]);
                                                    if (appendEntity != null)
                                                    {
                                                        appendEntities.Add(appendEntity);
                                                    }
                                                }

                                                searchCount++;
                                            } while (searchCount < node.CenterIDCount);
                                    }
                                } while (nodeList2.MoveNext());
                            }
                        }
                    } while (entityList.MoveNext());
                }
            }

            // The collected related entities are merged here, after every enumeration of
            // copyDataEntities has finished.
            var appendDictionaryEntityList = appendEntities.Values.GetEnumerator();
            if (appendDictionaryEntityList.MoveNext())
            {
                do
                {
                    var baseEntity = appendDictionaryEntityList.Current;
                    // 複写データに追加する
                    copyDataEntities.Add(baseEntity);
                } while (appendDictionaryEntityList.MoveNext());
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設備エンティティが所属するコンテナを複写対象に追加する
        /// </summary>
        private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
        {
            // The container is added only when ContainerID is nonzero, not yet in the set, and
            // still found in the document, so repeated calls for members of one container add it
            // once.
            if ((facilityEntity.ContainerID > 0u) && !entities.Contains(facilityEntity.ContainerID))
            {
                var duplicateContainer = this.FindEntity(facilityEntity.ContainerID);
                if (duplicateContainer != null)
                {
                    // 図面データのコンテナを登録
                    entities.Add(duplicateContainer);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// グループエンティティを図面用として配置するエンティティ群に登録する
        /// </summary>
        private void AddGroupEntity(Entity entity, DbEntities entities)
        {
            // Same rule as for containers: GroupID 0 means no group, a group already in the set is
            // not looked up again, and a group that cannot be found is ignored.
            if (entity.GroupID > 0u && !entities.Contains(entity.GroupID))
            {
                var dbEntity = this.FindEntity(entity.GroupID);
                if (dbEntity != null)
                {
                    entities.Add(dbEntity);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複写したエンティティが所属するコンテナを取得し、
        /// コンテナと単線の補正を行う
        /// </summary>
        private void ReviseFacilityContainer(DbEntities entities)
        {
            // Repairs the containers of the copied entities. Nodes whose entity was not copied are
            // flagged FindA, ReviseContainer works on each container, and work data is cleared
            // afterwards; a container left without nodes is deleted. Unneeded single lines are
            // then taken out of the list, entities added by the repair are appended, and every
            // disabled entity is dropped, so the caller's set ends up holding only enabled copies.
            DbEntities duplicateCreateContainerArray = null;
            DbEntities duplicateAddEntities = null;
            
            var sourceEntityContiners = new DbEntities();
            var sourceEntityList = entities.Values.GetEnumerator();
            if (sourceEntityList.MoveNext())
            {
                do
                {
                    if (sourceEntityList.Current is FacilityEntity sourceEntityContiner)
                    {
                        // AddFacilityContainer puts each copy's container into
                        // sourceEntityContiners once, however many copies belong to it.
                        this.AddFacilityContainer(sourceEntityContiner, sourceEntityContiners);
                    }
                } while (sourceEntityList.MoveNext());
            }
            duplicateCreateContainerArray = new DbEntities();
            duplicateAddEntities = new DbEntities();
            {
                // 使用中のコンテナを走査
                var containerList = sourceEntityContiners.Values.GetEnumerator();
                if (containerList.MoveNext())
                {
                    do
                    {
                        if (containerList.Current is not Container container)
                        {
                            continue;
                        }

                        {
                            // 複写されていないノードに印を付ける
                            var containerNodes = container.Nodes.GetAllNodes();
                            var nodeList = containerNodes.GetEnumerator();
                            if (nodeList.MoveNext())
                            {
                                do
                                {
                                    var node = nodeList.Current;
                                    if (entities.Contains(node.ID))
                                    {
                                        continue;
                                    }

                                    // Nodes whose ID is in the copied set stay unflagged, so FindA
                                    // marks exactly the parts that were not copied.
                                    node.FlagOr = ContainerNode.WorkFlag.FindA;
                                } while (nodeList.MoveNext());
                            }
                        }

                        {
                            // ReviseContainer receives all three sets by reference.
                            // duplicateCreateContainerArray and duplicateAddEntities are created
                            // once before the loop, so they gather results across all containers.
                            container.ReviseContainer(ref duplicateCreateContainerArray,
                                ref duplicateAddEntities, ref entities);
                            if (container.Nodes != null)
                            {
                                var containerNodes = container.Nodes.GetAllNodes();
                                var nodeList = containerNodes.GetEnumerator();
                                if (nodeList.MoveNext())
                                {
                                    do
                                    {
                                        var node = nodeList.Current;
                                        node.ClearWorkData();
                                    } while (nodeList.MoveNext());
                                }
                            }
                            else
                            {
                                // ノードが無い場合はコンテナを削除する
                                container.Delete();
                            }

                            // 補正で作成したコンテナのノードの作業データをクリアする
                            if (duplicateCreateContainerArray is {Count: > 0})
                            {
                                var duplicateCreateList = duplicateCreateContainerArray.Values.GetEnumerator();
                                if (duplicateCreateList.MoveNext())
                                {
                                    do
                                    {
                                        if (duplicateCreateList.Current is not Container createContainer)
                                        {
                                            continue;
                                        }

                                        var createNodes = createContainer.Nodes.GetAllNodes();
                                        var nodeList = createNodes.GetEnumerator();
                                        if (!nodeList.MoveNext())
                                        {
                                            continue;
                                        }

                                        do
                                        {
                                            var node = nodeList.Current;
                                            node.ClearWorkData();
                                        } while (nodeList.MoveNext());
                                    } while (duplicateCreateList.MoveNext());
                                }
                            }
                        }
                    } while (containerList.MoveNext());
                }
            }

            // Runs after all containers are revised, so the ContainerID values it compares are
            // those left by ReviseContainer.
            this.DeleteUnnecessarySingleLine(entities);

            {
                var duplicateAddList = duplicateAddEntities.Values.GetEnumerator();
                if (duplicateAddList.MoveNext())
                {
                    do
                    {
                        var entity = duplicateAddList.Current;
                        entities.Add(entity);
                    } while (duplicateAddList.MoveNext());
                }
            }

            // Disabled entities are gathered first and removed in a second loop, so the set is not
            // changed while it is enumerated.
            var deleteEntities = new DbEntities();
            {
                // 無効になったエンティティを集める
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        if (!entity.IsStatusEnable)
                        {
                            deleteEntities.Add(entity);
                        }
                    } while (entityList.MoveNext());
                }
            }
            {
                // 無効になったエンティティを一覧から外す
                var entityList = deleteEntities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        entities.Remove(entity.ID);
                    } while (entityList.MoveNext());
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each SingleLine in the set, removes on-line IDs that point to entities that cannot
        /// be found or that sit outside the line's container, and deletes the line if IsErrorEntity
        /// then reports true. Every SingleLine seen is finally removed from the set, whether
        /// deleted or not. Lines whose status is neither normal nor created are recorded but not
        /// edited.
        /// </summary>
        private void DeleteUnnecessarySingleLine(DbEntities entities)
        {
            // 処理した単線のID
            var isNextSingleLines = new List<uint>();
            {
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        if (entity.GetType() != typeof(SingleLine))
                        {
                            continue;
                        }

                        if (isNextSingleLines.Contains(entity.ID))
                        {
                            continue;
                        }

                        // The ID is recorded before the status check, so lines skipped for their
                        // status are still removed from the set at the end.
                        isNextSingleLines.Add(entity.ID);
                        if (!entity.IsStatusNormal && !entity.IsStatusCreate)
                        {
                            continue;
                        }

                        var singleLine = (SingleLine)entity;
                        var onlinecount = 0;
                        if (0 < singleLine.OnLineIDs.Count)
                        {
                            do
                            {
                                // An on-line entity is kept only if it exists and shares the
                                // single line's container ID; a ContainerID of 0 on that entity
                                // always counts as foreign.
                                if (this.FindEntity(singleLine.OnLineIDs[onlinecount]) is FacilityEntity onLine)
                                {
                                    // 別のコンテナに所属するオンラインIDを外す
                                    if ((onLine.ContainerID == 0u) ||
                                        (onLine.ContainerID != singleLine.ContainerID))
                                    {
                                        singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[onlinecount]);
                                        // After a removal the index steps back by one so the
                                        // following increment revisits the same position, which
                                        // now holds the next ID. Example: IDs [7, 8, 9] with 8
                                        // removed at index 1 leaves [7, 9], and index 1 is checked
                                        // again.
                                        onlinecount += -1;
                                    }
                                }
                                else
                                {
                                    // 存在しないオンラインIDを外す
                                    singleLine.RemoveOnLineIDs(singleLine.OnLineIDs[onlinecount]);
                                    onlinecount += -1;
                                }

                                onlinecount++;
                            } while (onlinecount < singleLine.OnLineIDs.Count);
                        }

                        // 異常な単線は削除する
                        if (singleLine.IsErrorEntity())
                        {
                            singleLine.Delete();
                        }
                    } while (entityList.MoveNext());
                }
            }
            {
                // 単線を一覧から外す
                var lineList = isNextSingleLines.GetEnumerator();
                if (lineList.MoveNext())
                {
                    do
                    {
                        var entity = lineList.Current;
                        entities.Remove(entity);
                    } while (lineList.MoveNext());
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダクトの端部を差込長さ分伸ばす
        /// </summary>
        private void ExtendRouteByInsertLength(DbEntities entities, DbEntities baseEntities,
            ReplacedInformation replacedInfo)
        {
            {
                // For each source duct, trims the matching ends of its copy by the insert length.
                // The target point is the end point plus the end vector times InsertLength, e.g.
                // point (0,0,0), vector (1,0,0) and length 30 give (30,0,0). The copy is found
                // through replacedInfo, and TrimContainer on the copy's container handles end 1
                // and end 2 independently. Ducts whose copy is not found, is not a Duct, or has no
                // container are skipped.
                foreach (DbEntity entity in baseEntities)
                {
                    var baseDuct = entity as Duct;
                    if (baseDuct == null)
                    {
                        continue;
                    }

                    var sizeFlow1 = baseDuct.get_ChainedItem((short)1);
                    var sizeFlow2 = baseDuct.get_ChainedItem((short)2);
                    var sizeFlow1Flag = !Calc.IsNearZero(sizeFlow1.InsertLength);
                    var sizeFlow2Flag = !Calc.IsNearZero(sizeFlow2.InsertLength);
                    // A duct is skipped when neither end has an insert length.
                    if (!sizeFlow1Flag && !sizeFlow2Flag)
                    {
                        continue;
                    }

                    // GetNewID maps the source duct's ID to the ID its copy received, so entities
                    // must be the set returned by the CreateEntities call that filled
                    // replacedInfo.
                    var entityID = replacedInfo.GetNewID(entity.ID);
                    // 複写後のダクト
                    if (!(entities[entityID] is Duct duct))
                    {
                        continue;
                    }

                    var container = duct.GetContainer();
                    if (container == null)
                    {
                        continue;
                    }
                    
                    if (sizeFlow1Flag)
                    {
                        var insertLengthVector = sizeFlow1.Vector * sizeFlow1.InsertLength;
                        var insertPoint = sizeFlow1.Point + insertLengthVector;
                        container.TrimContainer(duct, 1, insertPoint);
                    }

                    if (!sizeFlow2Flag)
                    {
                        continue;
                    }

                    var insertLengthVector1 = sizeFlow2.Vector * sizeFlow2.InsertLength;
                    var insertPoint1 = sizeFlow2.Point + insertLengthVector1;
                    container.TrimContainer(duct, 2, insertPoint1);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the viewports placed on the layout, or null rather than an empty list when there
        /// are none, and overwrites layoutID as a side effect; CopyEntities treats null as failure
        /// when renaming viewports.
        /// </summary>
        private List<Viewport> GetViewport(uint newLayoutID)
        {
            var entities = new List<Viewport>();

            layoutID = newLayoutID;
            var viewports = this.FindEntities(this.FindViewportEntitiesCallback);
            if (viewports is {Count: > 0})
            {
                var enumerator = viewports.Values.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        var viewport = (Viewport)enumerator.Current;
                        entities.Add(viewport);
                    } while (enumerator.MoveNext());
                }
                GC.KeepAlive(this);
                return entities;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Returns the viewports on the layout named "Template" followed by chartNo + 1, plus the
        /// one named exactly "Template" when chartNo is 0. For example, chartNo 0 matches
        /// "Template" and "Template1", and chartNo 2 matches "Template3". Returns null when the
        /// layout has no viewports.
        /// </summary>
        private List<Viewport> GetViewport(uint newLayoutID, int chartNo)
        {
            var viewports = new List<Viewport>();

            // 図面空間を見つける
            this.layoutID = newLayoutID;
            var viewportEntities = this.FindEntities(this.FindViewportEntitiesCallback);
            if (viewportEntities is {Count: > 0})
            {
                var entities = viewportEntities.Values.GetEnumerator();
                var chartNoIndex = chartNo + 1;
                if (entities.MoveNext())
                {
                    do
                    {
                        var entity = (Viewport)entities.Current;
                        if (chartNo == 0)
                        {
                            if (entity.Name == "Template")
                            {
                                viewports.Add(entity);
                            }
                        }

                        if (entity.Name == "Template" + chartNoIndex)
                        {
                            viewports.Add(entity);
                        }
                    } while (entities.MoveNext());
                }

                GC.KeepAlive(this);
                return viewports;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 系統に含まれるエンティティを取得する
        /// </summary>
        private DbEntities GetSystematicEntities(YSystematic systematic, ref DbEntities overlapEnts)
        {
            // Collects the entities of a system's pipes: each pipe ID, the bend-route entities of
            // bent pipes, and the before and next joints with their follow and over joints. Joints
            // flagged HideUnitChart, along with their over joints, go to overlapEnts instead, and
            // any of those also in the result are removed at the end. Returns null and leaves
            // overlapEnts untouched when the system is null or has no pipes; otherwise overlapEnts
            // is replaced by a new set.
            if (systematic != null && systematic.Pipes is {Count: > 0})
            {
                overlapEnts = new DbEntities();

                var addEntities = new DbEntities();
                foreach (var systematicPipe in systematic.Pipes)
                {
                    if (systematicPipe.IDs == null || systematicPipe.IDs.Count <= 0)
                    {
                        continue;
                    }

                    {
                        var ids = systematicPipe.IDs.Keys.GetEnumerator();
                        if (ids.MoveNext())
                        {
                            do
                            {
                                var id = ids.Current;
                                // 配管アイテムの元となるエンティティ
                                var duct = this.FindEntity(id);
                                addEntities.Add(duct);
                                // A bent pipe also brings in the entities of its bend route.
                                if (duct is Pipe pipe && pipe.IsBendRoute())
                                {
                                    // 曲がり管のエンティティも
                                    addEntities.Add(pipe.GetBendRouteEntities());
                                }

                                {
                                    // 接続する図形エンティティの登録
                                    if (systematicPipe.IDs[id].BeforeJoint != null)
                                    {
                                        if (systematicPipe.IDs[id].BeforeJoint.HideUnitChart)
                                        {
                                            var BeforeJointID = systematicPipe.IDs[id].BeforeJoint.ID;
                                            overlapEnts.Add(this.FindEntity(BeforeJointID));
                                        }
                                        else if (systematicPipe.IDs[id].BeforeJoint.ID != 0u)
                                        {
                                            addEntities.Add(this.FindEntity(systematicPipe.IDs[id].BeforeJoint.ID));
                                        }

                                        // 追従ジョイントの図形エンティティの登録
                                        if (systematicPipe.IDs[id].BeforeJoint.FollowJoints != null &&
                                            systematicPipe.IDs[id].BeforeJoint.FollowJoints.Count > 0)
                                        {
                                            foreach (var followJoint in systematicPipe.IDs[id].BeforeJoint
                                                .FollowJoints)
                                            {
                                                addEntities.Add(this.FindEntity(followJoint.ID));
                                            }
                                        }

                                        // 上下またぎジョイントの図形エンティティの登録
                                        if (systematicPipe.IDs[id].BeforeJoint.OverJoints != null &&
                                            systematicPipe.IDs[id].BeforeJoint.OverJoints.Count > 0)
                                        {
                                            foreach (var overJoint in systematicPipe.IDs[id].BeforeJoint.OverJoints)
                                            {
                                                if (systematicPipe.IDs[id].BeforeJoint.HideUnitChart)
                                                {
                                                    overlapEnts.Add(this.FindEntity(overJoint.ID));
                                                }
                                                else
                                                {
                                                    addEntities.Add(this.FindEntity(overJoint.ID));
                                                }
                                            }
                                        }
                                    }

                                    if (systematicPipe.IDs[id].NextJoint != null)
                                    {
                                        if (systematicPipe.IDs[id].NextJoint.HideUnitChart)
                                        {
                                            var NextJointID = systematicPipe.IDs[id].NextJoint.ID;
                                            overlapEnts.Add(this.FindEntity(NextJointID));
                                        }
                                        else
                                        {
                                            addEntities.Add(this.FindEntity(systematicPipe.IDs[id].NextJoint.ID));
                                        }

                                        // 追従ジョイントの図形エンティティの登録
                                        if (systematicPipe.IDs[id].NextJoint.FollowJoints != null &&
                                            systematicPipe.IDs[id].NextJoint.FollowJoints.Count > 0)
                                        {
                                            foreach (var followJoint in systematicPipe.IDs[id].NextJoint.FollowJoints)
                                            {
                                                addEntities.Add(this.FindEntity(followJoint.ID));
                                            }
                                        }

                                        // 上下またぎジョイントの図形エンティティの登録
                                        if (systematicPipe.IDs[id].NextJoint.OverJoints != null &&
                                            systematicPipe.IDs[id].NextJoint.OverJoints.Count > 0)
                                        {
                                            foreach (var overJoint in systematicPipe.IDs[id].NextJoint.OverJoints)
                                            {
                                                if (systematicPipe.IDs[id].NextJoint.HideUnitChart)
                                                {
                                                    overlapEnts.Add(this.FindEntity(overJoint.ID));
                                                }
                                                else
                                                {
                                                    addEntities.Add(this.FindEntity(overJoint.ID));
                                                }
                                            }
                                        }
                                    }
                                }
                            } while (ids.MoveNext());
                        }
                    }
                }

                // Hidden joints take precedence: an ID reached both as a visible entity and as a
                // hidden one, such as a follow joint that is also hidden elsewhere, ends up only
                // in overlapEnts.
                if (overlapEnts.Count > 0)
                {
                    var overlaps = overlapEnts.Keys.GetEnumerator();
                    if (overlaps.MoveNext())
                    {
                        do
                        {
                            var key = overlaps.Current;
                            if (addEntities.Contains(key))
                            {
                                addEntities.Remove(key);
                            }
                        } while (overlaps.MoveNext());
                    }
                }

                GC.KeepAlive(this);
                return addEntities;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Loads "DuctUnitChart.reb" from the temporary directory and pastes its contents into this
        /// document. The path is built by plain concatenation, so Temporary is used as the prefix
        /// exactly as given. loadDatabase is assigned even when null, and false is returned in that
        /// case; otherwise CompositeProc pastes the contents, and the file name without directory
        /// names the load layers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool LoadFile()
        {
            const string fileName = "DuctUnitChart.reb";
            var path = Application.Directories.Temporary + fileName;
            var loadDatabase = this.LoadDatabase(path);
            this.loadDatabase = loadDatabase;

            // 読み込みに失敗
            if (loadDatabase == null)
            {
                return false;
            }

            var name = Path.GetFileName(path);
            this.CompositeProc(this.loadDatabase, name);
            return true;
        }

        /// <summary>
        /// Opens the file read-only while still letting others read it, and loads it into a new
        /// Database with no Document. Returns null when the file does not exist, when CompositeLoad
        /// reports failure, or when any exception is thrown, and shows the exception text only in
        /// debug mode. The stream is closed in finally on every path, after loading has finished
        /// with it.
        /// </summary>
        private Database LoadDatabase(string fileName)
        {
            FileStream fileStream = null;
            Database database = null;
            try
            {
                if (File.Exists(fileName))
                {
                    var fileInfo = new FileInfo(fileName);
                    var share = FileShare.Read;
                    fileStream = fileInfo.Open(FileMode.Open, FileAccess.Read, share);
                    if (null != fileStream)
                    {
                        database = new Database((Document)null);
                        string caption = "合成図面の読み込み";
                        if (!database.CompositeLoad(fileStream, caption))
                        {
                            database = null;
                        }
                    }
                }

                GC.KeepAlive(this);
                return database;
            }
            catch (Exception ex)
            {
                database = null;
                if (Application.Debug)
                {
                    Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                fileStream?.Close();
            }

            GC.KeepAlive(this);
            return database;
        }

        /// <summary>
        /// Pastes the loaded database into this document in dependency order: custom patterns
        /// first, which build the pattern number map, then layers, the parts subsets and purposes
        /// actually used, layer settings and viewport mappings, and only then the entities. Each
        /// category is removed from the entity list before the main paste so it is not pasted
        /// twice. The pasted entities are kept in loadEntities for later deletion, and the enabled
        /// ones are returned.
        /// </summary>
        private DbEntities CompositeProc(Database loadDatabase, string fileName)
        {
            // The file's version text decides which parts-subset conversions
            // CreateFacilityPartsSubSet runs.
            var version = Math.StringConvert.GetVersion(loadDatabase.Settings.get_String("Application.Version"));
            var entities = loadDatabase.FindEntities();

            // Unlike the per-unit copies, layers are remapped here, and DefaultLayout is the
            // layout that is current at this point.
            var replacedInformation = new ReplacedInformation();
            replacedInformation.ReplaceLayer = true;
            replacedInformation.ReplaceGroup = true;
            replacedInformation.ReplaceLayout = true;
            replacedInformation.DefaultLayout = this.CurrentLayoutID;
            replacedInformation.ReplacePrivateViewport = false;

            var customPatternReplaceList = new Int16Dictionary();
            {
                // カスタムパターンの貼り付け
                var patternsID = loadDatabase.FindEntities(typeof(CustomPatterns));
                entities.Remove(patternsID);
                // Paste_CreateCustomPattern fills customPatternReplaceList, which the layer,
                // parts-subset, purpose and entity steps below all read, so this step must come
                // first.
                this.Paste_CreateCustomPattern(patternsID, customPatternReplaceList);
            }

            // レイヤの貼り付け
            var layers = loadDatabase.FindEntities(typeof(Layer));
            var layerFileName = this.GetLayerFilename(fileName);
            this.Paste_CreateLayerEntity(layers, layerFileName, replacedInformation, customPatternReplaceList);

            // 使用している部品細工の貼り付け
            var componentsCache = loadDatabase.FindEntities(typeof(PartsSubSet));
            entities.Remove(componentsCache);
            // Only parts subsets referenced by container nodes, layers or purposes among the
            // loaded entities are pasted. This runs before purposes and layers are removed from
            // entities, so their subset references are still seen.
            componentsCache = this.GetUsedPartsSubSet(true, componentsCache, entities);
            this.CreateFacilityPartsSubSet(componentsCache, replacedInformation, customPatternReplaceList, version);

            // 使用している用途の貼り付け
            var caches = loadDatabase.FindEntities(typeof(Purpose));
            entities.Remove(caches);
            // Purposes are filtered the same way, by the facility entities and layers that
            // reference them, before the layers are removed from the list.
            caches = this.GetUsedPurpose(caches, entities);
            this.Paste_CreateFacilityPurpose(caches, replacedInformation, customPatternReplaceList, version);

            entities.Remove(layers);
            // Runs after the parts subsets and purposes have been pasted, because it remaps each
            // layer's PurposeID and PartsSubSetID through replacedInformation.
            this.CreateLayerData(loadDatabase, layers, replacedInformation, layerFileName);

            var viewports = loadDatabase.FindEntities(typeof(Viewport));
            entities.Remove(viewports);
            // Viewports are removed from the list and handed to Paste_SetViewportReplacedInfo
            // instead of being pasted with the entities.
            this.Paste_SetViewportReplacedInfo(viewports, replacedInformation);

            // エンティティの貼り付け
            var groupIds = new UInt32Collection();
            var duplicateEntities = new DbEntities();
            var interferenceExcludes = new DbEntities();
            {
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        // Non-drawing records are pasted only if they are groups, containers or
                        // system orders, and interference excludes are held back until later.
                        // Drawing entities are pasted unless they are CommonEntity objects with
                        // IsModel false, so model entities and entities that are not CommonEntity
                        // are kept.
                        if (!(entity is Entity))
                        {
                            if (entity.GetType() == typeof(InterferenceExclude))
                            {
                                // 干渉除外は最後に貼り付ける
                                interferenceExcludes.Add(entity);
                            }
                            else if (entity.GetType() == typeof(Group) || entity.GetType() == typeof(Container) ||
                                     entity.GetType() == typeof(SystematicOrder))
                            {
                                duplicateEntities.Add(entity);
                            }
                        }
                        else
                        {
                            // 図面データのエンティティを登録
                            var commonEntity = entity as CommonEntity;
                            if (commonEntity is not {IsModel: false})
                            {
                                duplicateEntities.Add(entity);
                            }
                        }
                    } while (entityList.MoveNext());
                }
            }

            this.loadEntities = this.CreateEntities(duplicateEntities, replacedInformation);
            {
                // 設備エンティティの部品シートを登録する
                var loadEntityList = duplicateEntities.Values.GetEnumerator();
                if (loadEntityList.MoveNext())
                {
                    do
                    {
                        var entity = loadEntityList.Current;
                        // For each pasted facility entity, its parts sheet is copied from the
                        // loaded database's cache into this document's cache when not already
                        // present.
                        if (entity.EntityCategoryType == EntityInfo.CategoryTypes.Facility)
                        {
                            var facilityEntity = entity as FacilityEntity;
                            var sheetID = facilityEntity.PartsID.SheetID;
                            if (!this.CachePartsSheets.ContainsSheet(sheetID))
                            {
                                this.CachePartsSheets.Add(loadDatabase.CachePartsSheets.GetPartsSheet(sheetID));
                            }
                        }
                    } while (loadEntityList.MoveNext());
                }
            }

            {
                // パターン番号の置き換え
                var duplicateEntityList = this.loadEntities.Values.GetEnumerator();
                if (duplicateEntityList.MoveNext())
                {
                    do
                    {
                        // Pattern numbers on the pasted copies are rewritten with the map built
                        // when the custom patterns were pasted.
                        duplicateEntityList.Current.ReplacedPatternNo(customPatternReplaceList);
                    } while (duplicateEntityList.MoveNext());
                }
            }

            // Interference excludes are pasted last with the same replacedInformation, so the
            // entities they refer to already have their new IDs.
            this.CreateEntities(interferenceExcludes, replacedInformation);

            var deleteEntities = new DbEntities();
            {
                // Each ID in groupIds is mapped to its pasted copy, and the copy is deleted if it
                // is an Entity.
                var iterator = groupIds.GetEnumerator();
                try
                {
                    while (iterator.MoveNext())
                    {
                        var value = iterator.Current;
                        var id = replacedInformation.GetNewID(value);
                        if (this.loadEntities[id] is Entity groupEntity)
                        {
                            deleteEntities.Add(groupEntity);
                        }
                    }
                }
                finally
                {
                    iterator?.Dispose();
                }
            }

            this.DeleteEntities(deleteEntities);

            var returnEntities = new DbEntities();
            {
                // loadEntities keeps every pasted entity, including ones disabled since pasting;
                // only enabled ones are returned.
                var entityList = this.loadEntities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        if (entity.IsStatusEnable)
                        {
                            returnEntities.Add(entity);
                        }
                    } while (entityList.MoveNext());
                }
            }
            GC.KeepAlive(this);
            return returnEntities;
        }

        /// <summary>
        /// Finds a layer file name not yet used in this document: the plain name first, then
        /// name(1), name(2) and so on. Example: with "DuctUnitChart.reb" in use,
        /// "DuctUnitChart(1).reb" is returned. If every count from 0 to 999 is taken, the loop ends
        /// without a match and the name without extension is returned.
        /// </summary>
        private string GetLayerFilename(string fileName)
        {
            var count = 0;
            // 元ファイル名
            var filename = Path.GetFileNameWithoutExtension(fileName);
            do
            {
                var searchName = filename;
                if (count > 0)
                {
                    var connectString = ")";
                    searchName =
                        filename + "(" +
                        count + connectString;
                }

                if (!this.Layers.IsUsedFileName(searchName + Path.GetExtension(fileName)))
                {
                    // 新規名
                    filename = searchName + Path.GetExtension(fileName);
                    break;
                }

                count++;
            } while (count < 1000);

            GC.KeepAlive(this);
            return filename;
        }
        
        /// <summary>
        /// For each pasted layer, copies the display and search flags and the opacity from the
        /// loaded database to the new layer ID, and remaps its PurposeID and PartsSubSetID. Layers
        /// whose new ID does not resolve to a Layer are skipped, and a purpose or subset ID of 0 is
        /// left as it is.
        /// </summary>
        private void CreateLayerData(Database loadDatabase, DbEntities createdLayers, ReplacedInformation replacedInfo,
            string fileName)
        {
            {
                var entityList = createdLayers.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var layer = entityList.Current;
                        {
                            var newId = replacedInfo.GetNewID(layer.ID);
                            if (this.FindEntity(newId) is Layer createdLayer)
                            {
                                this.LayerMask.set_Display(newId, loadDatabase.LayerMask.get_Display(layer.ID));
                                this.LayerMask.set_Search(newId, loadDatabase.LayerMask.get_Search(layer.ID));
                                this.LayerOpacities[newId] = loadDatabase.LayerOpacities[layer.ID];
                                if (layer is Layer layerEntity)
                                {
                                    // レイヤーの用途を置き換える
                                    if (layerEntity.PurposeID > 0)
                                    {
                                        createdLayer.PurposeID = replacedInfo.GetNewID(layerEntity.PurposeID);
                                    }

                                    // レイヤーの部品細工を置き換える
                                    if (layerEntity.PartsSubSetID > 0)
                                    {
                                        createdLayer.PartsSubSetID = replacedInfo.GetNewID(layerEntity.PartsSubSetID);
                                    }
                                }
                            }
                        }
                    } while (entityList.MoveNext());
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the purposes referenced by facility entities or layers in dbEntities. Each match
        /// is moved out of dbPurpose, so the caller's set shrinks and a purpose is returned once
        /// however often it is referenced; the scan stops as soon as dbPurpose is empty. A purpose
        /// ID of 0 means none.
        /// </summary>
        private DbEntities GetUsedPurpose(DbEntities dbPurpose, DbEntities dbEntities)
        {
            var returnPurpose = new DbEntities();
            var entityList = dbEntities.Values.GetEnumerator();
            if (entityList.MoveNext())
            {
                do
                {
                    var entity = entityList.Current;
                    uint purposeId;
                    if (entity is FacilityEntity facilityEntity)
                    {
                        purposeId = facilityEntity.PurposeID;
                    }
                    else
                    {
                        if (entity is not Layer layer)
                        {
                            continue;
                        }

                        purposeId = layer.PurposeID;
                    }

                    // 対象外
                    if (purposeId == 0u)
                    {
                        continue;
                    }

                    if (dbPurpose.Contains(purposeId))
                    {
                        returnPurpose.Add(dbPurpose[purposeId]);
                        dbPurpose.Remove(purposeId);
                    }

                    // すべて見つかったら抜ける
                    if (dbPurpose.Count == 0)
                    {
                        break;
                    }
                } while (entityList.MoveNext());
            }

            GC.KeepAlive(this);
            return returnPurpose;
        }

        /// <summary>
        /// 図面で使用している部品細工を返す
        /// </summary>
        private DbEntities GetUsedPartsSubSet([MarshalAs(UnmanagedType.U1)] bool isUsedPurpose, DbEntities dbPartsSubSet,
            DbEntities dbEntities)
        {
            // Returns the parts subsets referenced by the container nodes of facility entities, by
            // layers, and by purposes. Matches are moved out of dbPartsSubSet, and the entity scan
            // stops once it is empty. With isUsedPurpose, only purposes that GetUsedPurpose finds
            // referenced contribute their SubSetID; otherwise every purpose in dbEntities does.
            var containerNodes = new Dictionary<uint, ContainerNode>();
            var returnCaches = new DbEntities();
            var purposeCaches = new DbEntities();
            {
                var entityList = dbEntities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current;
                        var facilityEntity = entity as FacilityEntity;
                        if ((facilityEntity != null) &&
                            (facilityEntity.ContainerID != 0u))
                        {
                            // Node lists are cached by node ID: a container is read only when this
                            // entity's ID is not yet cached, and later members of the same
                            // container then hit the cache.
                            if (!containerNodes.ContainsKey(facilityEntity.ID))
                            {
                                var container = facilityEntity.GetContainer();
                                if (container != null)
                                {
                                    var containerNodeList = container.Nodes.GetAllNodes().GetEnumerator();
                                    if (containerNodeList.MoveNext()) // コンテナのノード一覧でまわる
                                    {
                                        do
                                        {
                                            var containerNode = containerNodeList.Current;
                                            if ((containerNode.ID > 0u) && !containerNodes.ContainsKey(containerNode.ID))
                                            {
                                                containerNodes.Add(containerNode.ID, containerNode);
                                            }
                                        } while (containerNodeList.MoveNext());
                                    }
                                }
                            }

                            // The subset is taken from the node, not from the entity, and is moved
                            // out of dbPartsSubSet on first use.
                            if (containerNodes.ContainsKey(facilityEntity.ID))
                            {
                                // ノードが参照している部品細工を登録する
                                var node = containerNodes[facilityEntity.ID];
                                if (dbPartsSubSet.Contains(node.PartsSubSetID))
                                {
                                    returnCaches.Add(dbPartsSubSet[node.PartsSubSetID]);
                                    dbPartsSubSet.Remove(node.PartsSubSetID);
                                }
                            }
                        }
                        else if (entity is Purpose purposeEntity)
                        {
                            purposeCaches.Add(purposeEntity);
                        }
                        else if (entity is Layer layer && layer.PartsSubSetID != 0 &&
                                 dbPartsSubSet.Contains(layer.PartsSubSetID))
                        {
                            // レイヤーに設定されている部品細工を登録する
                            returnCaches.Add(dbPartsSubSet[layer.PartsSubSetID]);
                            dbPartsSubSet.Remove(layer.PartsSubSetID);
                        }
                    } while (dbPartsSubSet.Count != 0 && entityList.MoveNext());
                }
            }

            if (isUsedPurpose)
            {
                purposeCaches = this.GetUsedPurpose(purposeCaches, dbEntities);
            }

            {
                var purposeEntityList = purposeCaches.Values.GetEnumerator();
                if (purposeEntityList.MoveNext())
                {
                    do
                    {
                        var purposeEntity = purposeEntityList.Current as Purpose;
                        if ((purposeEntity != null) && dbPartsSubSet.Contains(purposeEntity.SubSetID))
                        {
                            returnCaches.Add(dbPartsSubSet[purposeEntity.SubSetID]);
                            dbPartsSubSet.Remove(purposeEntity.SubSetID);
                        }
                    } while (purposeEntityList.MoveNext());
                }
            }

            GC.KeepAlive(this);
            return returnCaches;
        }

        /// <summary>
        /// 作図に使ったテンプレートを削除し、レイアウト順からグループ名を削除する
        /// </summary>
        private void DeleteTemplate()
        {
            // 作図に使ったテンプレートを削除する
            var backID = 0u;
            // Deletes the template layout and the entities that FindEntitiesByPrivateViewport
            // matches for the current viewport names. If the template had a tab group and no
            // remaining layout uses that group, the group name is removed from the LayoutOrder's
            // GroupOrder and the template ID from its Order. Example: Order [5, 9, 12] with
            // template 9 becomes [5, 12].
            var groupName = "";
            var template = this.GetTemplateLayout();
            if (template != null)
            {
                backID = template.ID;
                groupName = template.TabGroup;
                template.Delete();
            }

            var deleteViewportList = this.FindEntities(new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));
            if (deleteViewportList.Count > 0)
            {
                this.DeleteEntities(deleteViewportList);
            }

            if (!string.IsNullOrEmpty(groupName))
            {
                // グループに属するレイアウトが残っているかどうか探す
                var searchcount = 0;
                {
                    var layerList = this.Layouts.Values.GetEnumerator();
                    if (layerList.MoveNext())
                    {
                        do
                        {
                            if (layerList.Current.TabGroup == groupName)
                            {
                                searchcount++;
                            }
                        } while (layerList.MoveNext());
                    }
                }

                // Only when no layout is left in the group is anything in LayoutOrder changed;
                // Order is rewritten in the same block, so the template ID is removed from Order
                // only in that case too.
                if (searchcount == 0)
                {
                    // レイアウト順からグループ名を削除する
                    var entity = (LayoutOrder)this.FindEntity(typeof(LayoutOrder));
                    if (entity != null)
                    {
                        var group = entity.GroupOrder;
                        var groupStrings = new List<string>();
                        var i = 0;
                        if (0 < group.Length)
                        {
                            do
                            {
                                var key = group[i];
                                if (key != groupName)
                                {
                                    groupStrings.Add(key);
                                }

                                i++;
                            } while (i < group.Length);
                        }

                        entity.GroupOrder = groupStrings.ToArray();

                        // レイアウト順からテンプレートのIDを削除する
                        if (entity.Order != null && entity.Order.Length > 0)
                        {
                            // The new array is one entry shorter than the old one, so it holds
                            // exactly the kept IDs when the template ID appears once in Order.
                            var orders = new uint[entity.Order.Length - 1];
                            var index = 0;
                            var deleteLayout = 0;
                            if (0 < entity.Order.Length)
                            {
                                do
                                {
                                    if (entity.Order[deleteLayout] != backID)
                                    {
                                        var value = entity.Order[deleteLayout];
                                        orders[index] = value;
                                        index++;
                                    }

                                    deleteLayout++;
                                } while (deleteLayout < entity.Order.Length);
                            }

                            entity.Order = orders;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// テンプレートのレイアウトを取得
        /// </summary>
        private Layout GetTemplateLayout()
        {
            // Returns the first layout whose Name is exactly "Template", comparing
            // case-sensitively in enumeration order, or null when there is none.
            var entityDictionary = this.FindEntities(typeof(Layout));
            Layout layout = null;
            if (entityDictionary is {Count: > 0})
            {
                var entityList = entityDictionary.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var dummy = (Layout) entityList.Current;
                        if (dummy.Name != "Template")
                        {
                            continue;
                        }

                        layout = dummy;
                        break;
                    } while (entityList.MoveNext());
                }
            }

            GC.KeepAlive(this);
            return layout;
        }

        /// <summary>
        /// 読み込んだ元の設備エンティティと読み込み用レイヤを削除する
        /// </summary>
        private void DeleteOriginalFacilityEntity()
        {
            // Removes what CompositeProc pasted and the charts no longer need: every pasted
            // facility entity, container and system order, then every layer whose Filename is
            // "DuctUnitChart.reb". Other pasted entities, such as groups or plain drawing
            // entities, are left. Does nothing when loadEntities is null or empty.
            var entities = this.loadEntities;
            if (entities != null && entities.Count != 0)
            {
                {
                    var entityList = this.loadEntities.Values.GetEnumerator();
                    if (entityList.MoveNext())
                    {
                        do
                        {
                            var entity = entityList.Current;
                            if (entity is FacilityEntity)
                            {
                                entity.Delete();
                                continue;
                            }

                            if (entity.GetType() == typeof(Container) || entity.GetType() == typeof(SystematicOrder))
                            {
                                entity.Delete();
                            }
                        } while (entityList.MoveNext());
                    }
                }

                // 読み込み用のレイヤ
                var layers = new List<uint>();
                {
                    var layersEnumerator = this.Layers.LayerCollection.GetEnumerator();
                    if (layersEnumerator.MoveNext())
                    {
                        do
                        {
                            var layerEntity = layersEnumerator.Current;
                            if (layerEntity.Filename == "DuctUnitChart.reb")
                            {
                                layers.Add(layerEntity.ID);
                            }
                        } while (layersEnumerator.MoveNext());
                    }
                }
                {
                    var layerList = layers.GetEnumerator();
                    if (layerList.MoveNext())
                    {
                        do
                        {
                            var layerId = layerList.Current;
                            var entity = this.FindEntity(layerId);
                            if (entity != null)
                            {
                                entity.Delete();
                            }
                        } while (layerList.MoveNext());
                    }
                }

                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// For texts, route information texts and measures, sets StandardScale from each entity's
        /// drawing surface when the matching fixed setting is absent, which GetDouble signals by
        /// returning the -1 default. The value is 1 / TransformScale, e.g. 0.02 gives 50, or 1 when
        /// there is no surface or its scale is 0. All entities of each type in the document are
        /// updated, not only the current unit's.
        /// </summary>
        private void UpdateStandardScaleEntities()
        {
            if (Application.Settings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1) == -1)
            {
                var textList = this.FindEntities(typeof(Text));
                var entityDictionary = textList.Values.GetEnumerator();
                if (entityDictionary.MoveNext())
                {
                    do
                    {
                        var entity = (Text)entityDictionary.Current;
                        if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
                        {
                            entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                        }
                        else
                        {
                            entity.StandardScale = 1;
                        }
                    } while (entityDictionary.MoveNext());
                }
            }

            if (Application.Settings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1) == -1)
            {
                var numberList = this.FindEntities(typeof(RouteInfomationText));
                var entityDictionary = numberList.Values.GetEnumerator();
                if (entityDictionary.MoveNext())
                {
                    do
                    {
                        var entity = (RouteInfomationText)entityDictionary.Current;
                        if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
                        {
                            entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                        }
                        else
                        {
                            entity.StandardScale = 1;
                        }
                    } while (entityDictionary.MoveNext());
                }
            }

            if (Application.Settings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1) == -1)
            {
                var measureList = this.FindEntities(typeof(ValleLia.Entities.General.Measure));
                var entityDictionary = measureList.Values.GetEnumerator();
                if (entityDictionary.MoveNext())
                {
                    do
                    {
                        var entity = (ValleLia.Entities.General.Measure)entityDictionary.Current;
                        if (entity.OwnerDrawingSurface is {TransformScale: not 0})
                        {
                            entity.StandardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
                        }
                        else
                        {
                            entity.StandardScale = 1;
                        }
                    } while (entityDictionary.MoveNext());
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// For each loaded parts subset, reuses an existing one with the same Name, or else pastes
        /// a copy, rewrites its pattern numbers and runs the conversions its file version needs. In
        /// both cases the loaded ID is mapped to the target ID, so pasted entities refer to the
        /// reused or new subset. Reused subsets are not converted.
        /// </summary>
        private void CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo,
            Int16Dictionary replacedCustomPatternNo, uint version)
        {
            var baseEntities = this.FindEntities(typeof(PartsSubSet));
            {
                var entityList = entities.Values.GetEnumerator();
                if (entityList.MoveNext())
                {
                    do
                    {
                        var entity = entityList.Current as PartsSubSet;
                        if (entity != null)
                        {
                            DbEntity findEntity = null;
                            // 同じ名称の部品細工を探す
                            var dbEntityList = baseEntities.Values.GetEnumerator();
                            if (dbEntityList.MoveNext())
                            {
                                do
                                {
                                    var dummy = (PartsSubSet) dbEntityList.Current;
                                    if (dummy.Name != entity.Name)
                                    {
                                        continue;
                                    }

                                    findEntity = dummy;
                                    break;
                                } while (dbEntityList.MoveNext());
                            }

                            if (findEntity == null)
                            {
                                // 部品細工を貼り付ける
                                findEntity = this.CreateEntity(entity);

                                findEntity.ReplacedPatternNo(replacedCustomPatternNo);
                                // Each version threshold is checked separately, so one file can
                                // run several conversions in the order written, while a file at or
                                // above every threshold runs none.
                                if (version < 17039360u)
                                {
                                    var entity1 = findEntity as PartsSubSet;
                                    entity1?.EntityConvert2();
                                }
                                if (version < 17105408u)
                                {
                                    // PathConvertInfo に従って部品を書き換える
                                    var infos = PartsSubSetInfos.GetPathConvertInfo();
                                    var entity1 = findEntity as PartsSubSet;
                                    entity1?.ConvertParts(infos);
                                }
                                if (version < 50331904u)
                                {
                                    var entity1 = findEntity as PartsSubSet;
                                    entity1?.EntityConvert03000100();
                                }
                                if (version < 50331654u)
                                {
                                    var entity1 = findEntity as PartsSubSet;
                                    entity1?.EntityConvert3();
                                }
                                {
                                    if (version < 67109120u)
                                    {
                                        var entity1 = findEntity as PartsSubSet;
                                        if (entity1 != null)
                                        {
                                            entity1.Optimize();
                                        }
                                    }
                                }

                                if (findEntity == null)
                                {
                                    continue;
                                }
                            }

                            // 読み込んだ部品細工のIDを貼り付け先の部品細工のIDに置き換える
                            replacedInfo.SetNewID(entity.ID, findEntity.ID);
                        }
                    } while (entityList.MoveNext());
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 接続部の図形を作成する
        /// </summary>
        private DbEntities CreateConnectEntity(FacilityEntity baseEntity)
        {
            // Builds outline shapes where a facility entity meets other parts. Ducts and chambers
            // ask GetWedgeRouteEntities for paired chained ends and neighbour entities and get an
            // outline for each pair whose neighbour is not null. Collars get a cylinder at end 2,
            // and hoppers get one at end 2 when that end exists and is not rectangular, otherwise
            // at end 1. The exact-type tests send subclasses of Duct or Chamber to the last
            // branch. Returns an empty set rather than null.
            var addEntitys = new DbEntities();
            if (baseEntity.GetType() == typeof(Duct))
            {
                var duct = (Duct)baseEntity;
                var chainedItems = new List<ChainedItem>();
                var ducts = new List<FacilityEntity>();
                // The count only gates the loop; the loop runs over chainedItems and indexes ducts
                // with the same i, relying on both lists having matching positions.
                var count = duct.GetWedgeRouteEntities(chainedItems, ducts);
                if (count > 0)
                {
                    var i = 0;
                    if (0 < chainedItems.Count)
                    {
                        do
                        {
                            if (ducts[i] != null)
                            {
                                var entities = this.GetConnectEntity(baseEntity, ducts[i], chainedItems[i]);
                                if (entities != null)
                                {
                                    addEntitys.Add(entities);
                                }
                            }

                            i++;
                        } while (i < chainedItems.Count);
                    }
                }
            }
            else if (baseEntity.GetType() == typeof(Chamber))
            {
                var chamber = (Chamber)baseEntity;
                var chainedItems = new List<ChainedItem>();
                var facilityEntities = new List<FacilityEntity>();
                var count = chamber.GetWedgeRouteEntities(chainedItems, facilityEntities);
                if (count > 0)
                {
                    var i = 0;
                    if (0 < chainedItems.Count)
                    {
                        do
                        {
                            if (facilityEntities[i] != null)
                            {
                                var entities = this.GetConnectEntity(baseEntity, facilityEntities[i], chainedItems[i]);
                                if (entities != null)
                                {
                                    addEntitys.Add(entities);
                                }
                            }

                            i++;
                        } while (i < chainedItems.Count);
                    }
                }
            }
            else
            {
                if (baseEntity.PartsID.IsDuctTCollarFolder() || baseEntity.IsCardboardCollar())
                {
                    var item2 = baseEntity.get_ChainedItem((short)2);
                    var connectEntity = this.GetConnectInsertEntity(baseEntity, item2);
                    if (connectEntity != null)
                    {
                        addEntitys.Add(connectEntity);
                    }
                }
                else if (baseEntity.IsCubeCylinderBumpHopper() || baseEntity.IsCubeCylinderHopper())
                {
                    if (baseEntity.get_ChainedItem((short)2) != null && !baseEntity.get_ChainedItem((short)2).Size.IsRectDuctType())
                    {
                        var connectEntity = this.GetConnectInsertEntity(baseEntity, baseEntity.get_ChainedItem((short)2));
                        if (connectEntity != null)
                        {
                            addEntitys.Add(connectEntity);
                        }
                    }
                    else
                    {
                        var connectEntity = this.GetConnectInsertEntity(baseEntity, baseEntity.get_ChainedItem((short)1));
                        if (connectEntity != null)
                        {
                            addEntitys.Add(connectEntity);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return addEntitys;
        }

        /// <summary>
        /// Draws the cross-section at a chained end: placed at the end point with the end vector as
        /// normal, with layer and pen settings copied from the base entity. Sheet-metal rectangular
        /// gives one W×H rectangle; cardboard rectangular gives an outside rectangle plus an inside
        /// W×H rectangle in the inside pen pattern. Cardboard polygon gives a regular polygon for
        /// three or more corners, otherwise a circle, plus an inside circle. Anything else gives a
        /// circle whose diameter is Value1, so 200 gives radius 100.
        /// </summary>
        private DbEntities GetConnectEntity(FacilityEntity baseEntity, FacilityEntity nextEntity,
            ChainedItem item)
        {
            var addEntitys = new DbEntities();
            if (item.Size.IsRectMetalDuctCategory())
            {
                // 板金ダクトの長方形
                var createEntity = (Rectangle)this.CreateEntity(typeof(Rectangle));
                createEntity.LayerID = baseEntity.LayerID;
                createEntity.PenColor = baseEntity.PenColor;
                createEntity.PenWidth = baseEntity.PenWidth;
                createEntity.PenPattern = baseEntity.PenPattern;
                createEntity.Paint = baseEntity.Paint;
                createEntity.Normal = item.Vector;
                var insertVector = item.YVector;
                createEntity.Vector = insertVector;
                createEntity.BasePoint = item.Point;
                createEntity.Width = item.Size.W;
                createEntity.Height = item.Size.H;
                addEntitys.Add(createEntity);
            }
            else if (item.Size.IsRectCardboardDuctCategory())
            {
                // ダンボールダクトの長方形（外側）
                var createEntity = (Rectangle)this.CreateEntity(typeof(Rectangle));
                createEntity.LayerID = baseEntity.LayerID;
                createEntity.PenColor = baseEntity.PenColor;
                createEntity.PenWidth = baseEntity.PenWidth;
                createEntity.PenPattern = baseEntity.PenPattern;
                createEntity.Paint = baseEntity.Paint;
                createEntity.Normal = item.Vector;
                var insertVector = item.YVector;
                createEntity.Vector = insertVector;
                createEntity.BasePoint = item.Point;
                createEntity.Width = item.Size.WOutside;
                createEntity.Height = item.Size.HOutside;
                addEntitys.Add(createEntity);

                // ダンボールダクトの長方形（内側）
                createEntity = (Rectangle)this.CreateEntity(typeof(Rectangle));
                createEntity.LayerID = baseEntity.LayerID;
                createEntity.PenColor = baseEntity.PenColor;
                createEntity.PenWidth = baseEntity.PenWidth;
                createEntity.PenPattern = CardboardInsidePenPattern;
                createEntity.Paint = baseEntity.Paint;
                createEntity.Normal = item.Vector;
                insertVector = item.YVector;
                createEntity.Vector = insertVector;
                createEntity.BasePoint = item.Point;
                createEntity.Width = item.Size.W;
                createEntity.Height = item.Size.H;
                addEntitys.Add(createEntity);
            }
            else if (item.Size.IsPolygonCardboardDuctCategory())
            {
                // 角数
                var coners = this.GetPolygonCardboardDuctCorners(nextEntity);
                if (coners >= 3)
                {
                    // 角数があれば正多角形を作図
                    var insertVector = new Point();
                    // The polygon's in-plane direction is a cross product with the end vector.
                    // When the base vector is parallel to that vector the cross product would
                    // vanish, so the base YVector is used instead.
                    if (baseEntity.Vector.IsParallel(item.Vector))
                    {
                        var yvector = baseEntity.YVector;
                        insertVector = Point.Cross(item.Vector, yvector);
                    }
                    else
                    {
                        var vector = baseEntity.Vector;
                        insertVector = Point.Cross(item.Vector, vector);
                    }

                    // 角数に応じて回転する
                    var angle = this.GetPolygonRotateAngle(coners);
                    insertVector.RotateV(item.Vector, angle);

                    // 正多角形
                    var createentity = (RegularPolygon)this.CreateEntity(typeof(RegularPolygon));
                    createentity.LayerID = baseEntity.LayerID;
                    createentity.PenColor = baseEntity.PenColor;
                    createentity.PenWidth = baseEntity.PenWidth;
                    createentity.PenPattern = baseEntity.PenPattern;
                    createentity.Paint = baseEntity.Paint;
                    createentity.Normal = item.Vector;
                    createentity.Vector = insertVector;
                    createentity.BasePoint = item.Point;
                    createentity.Corners = coners;
                    // Radius is half the Outside size, the same value the fallback outer circle
                    // uses.
                    createentity.Radius = item.Size.Outside * 0.5;
                    addEntitys.Add(createentity);
                }
                else
                {
                    // 角数が無ければ円（外側）を作図
                    var createEntity = (Circle)this.CreateEntity(typeof(Circle));
                    createEntity.LayerID = baseEntity.LayerID;
                    createEntity.PenColor = baseEntity.PenColor;
                    createEntity.PenWidth = baseEntity.PenWidth;
                    createEntity.PenPattern = baseEntity.PenPattern;
                    createEntity.Paint = baseEntity.Paint;
                    createEntity.Normal = item.Vector;
                    var insertVector = item.YVector;
                    createEntity.Vector = insertVector;
                    createEntity.BasePoint = item.Point;
                    createEntity.Radius = item.Size.Outside * 0.5;
                    addEntitys.Add(createEntity);
                }

                // 円（内側）を作図
                var createEntity1 = (Circle)this.CreateEntity(typeof(Circle));
                createEntity1.LayerID = baseEntity.LayerID;
                createEntity1.PenColor = baseEntity.PenColor;
                createEntity1.PenWidth = baseEntity.PenWidth;
                createEntity1.PenPattern = CardboardInsidePenPattern;
                createEntity1.Paint = baseEntity.Paint;
                createEntity1.Normal = item.Vector;
                var insertVector1 = item.YVector;
                createEntity1.Vector = insertVector1;
                createEntity1.BasePoint = item.Point;
                createEntity1.Radius = item.Size.Inside * 0.5;
                addEntitys.Add(createEntity1);
            }
            else
            {
                var createEntity = (Circle)this.CreateEntity(typeof(Circle));
                createEntity.LayerID = baseEntity.LayerID;
                createEntity.PenColor = baseEntity.PenColor;
                createEntity.PenWidth = baseEntity.PenWidth;
                createEntity.PenPattern = baseEntity.PenPattern;
                createEntity.Paint = baseEntity.Paint;
                createEntity.Normal = item.Vector;
                var insertVector = item.YVector;
                createEntity.Vector = insertVector;
                createEntity.BasePoint = item.Point;
                createEntity.Radius = item.Size.Value1 * 0.5;
                addEntitys.Add(createEntity);
            }

            GC.KeepAlive(this);
            return addEntitys;
        }

        /// <summary>
        /// Creates a cylinder at a round end and returns null for an end that is null or
        /// rectangular. Radius is half of Value1. Depth is the absolute insert length for
        /// non-hoppers, while hoppers use fixed depths by Value1: below 126 gives 60, below 301
        /// gives 80, otherwise 100. Value1 200 on a hopper gives depth 80 and radius 100.
        /// </summary>
        private DbEntity GetConnectInsertEntity(FacilityEntity baseEntity, ChainedItem item)
        {
            if ((item != null) && !item.Size.IsRectDuctCategory())
            {
                var createEntity = (Cylinder)this.CreateEntity(typeof(Cylinder));
                createEntity.LayerID = baseEntity.LayerID;
                createEntity.PenColor = baseEntity.PenColor;
                createEntity.PenWidth = baseEntity.PenWidth;
                createEntity.PenPattern = baseEntity.PenPattern;
                createEntity.Paint = baseEntity.Paint;
                createEntity.Normal = item.Vector;
                var insertVector = item.YVector;
                createEntity.Vector = insertVector;
                createEntity.BasePoint = item.Point;
                createEntity.Radius = item.Size.Value1 * 0.5;
                if (!baseEntity.IsCubeCylinderBumpHopper() && !baseEntity.IsCubeCylinderHopper())
                {
                    createEntity.Depth = System.Math.Abs(item.InsertLength);
                }
                else
                {
                    if (item.Size.Value1 < 126)
                    {
                        createEntity.Depth = 60;
                    }
                    else if (item.Size.Value1 < 301)
                    {
                        createEntity.Depth = 80;
                    }
                    else
                    {
                        createEntity.Depth = 100;
                    }
                }

                GC.KeepAlive(this);
                return createEntity;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 多角形ダンボールダクトの角数を返す
        /// </summary>
        private int GetPolygonCardboardDuctCorners(FacilityEntity entity)
        {
            // 多角形ダンボールダクトかどうか
            var pipe = entity as Pipe;
            // Reads the corner count from the "角数" property of the pipe's parts folder. Returns 0
            // when the entity is not a polygon cardboard pipe, its parts subset is null or not
            // polygon cardboard, the folder is null, or the property is empty; otherwise returns
            // the property parsed by StringConvert.ToInt32. GetConnectEntity draws a polygon only
            // for 3 or more.
            if (pipe == null || !pipe.IsPolygonCardboardDuct())
            {
                GC.KeepAlive(this);
                return 0;
            }

            // 部品細工
            var cutting = ((FacilityEntity) pipe).GetPartsSubSet();
            if (cutting == null || !cutting.IsPolygonCardboardDuct())
            {
                GC.KeepAlive(this);
                return 0;
            }

            // 部品フォルダ
            var folder = ((PartsEntity) pipe).GetPartsFolder();
            if (folder == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            var str = folder.GetPropertyValue("角数");
            if (string.IsNullOrEmpty(str))
            {
                GC.KeepAlive(this);
                return 0;
            }

            var coners = StringConvert.ToInt32(str);
            GC.KeepAlive(this);
            return coners;
        }

        /// <summary>
        /// 角数から回転角度を計算する
        /// </summary>
        private double GetPolygonRotateAngle(int coners)
        {
            // 180d keeps the division in floating point, so 4 corners give 45 and 8 give 22.5; odd
            // counts give 0.
            return (coners % 2 == 0)
                ? 180d / coners
                : 0;
        }
        #endregion

        #region private class

        /// <summary>
        /// ジョイント部の数集計
        /// </summary>
        private class JointSum
        {
            #region common

            /// <summary>
            /// Counts occurrences of one joint and records weld values; Count starts at 1, so a new
            /// entry already counts one joint.
            /// </summary>
            public JointSum(YFabricateJoint joint)
            {
                this.Welds = new List<double>();
                this.Count = 1;
                this.Joint = joint;
            }

            public JointSum()
            {
                this.Welds = new List<double>();
                this.Count = 1;
            }

            #endregion

            #region public

            /// <summary>
            /// Public fields are written directly; Welds is non-null after either constructor.
            /// </summary>
            public YFabricateJoint Joint;
            public int Count;
            public List<double> Welds;

            /// <summary>
            /// 溶接の値を "+" で連結した文字列
            /// </summary>
            public string WeldText
            {
                // Joins the weld values with "+" in their default string form, e.g. [1.5, 2, 3]
                // gives "1.5+2+3"; an empty list gives an empty string.
                get
                {
                    if (this.Welds.Count == 0)
                    {
                        GC.KeepAlive(this);
                        return "";
                    }

                    var text = this.Welds[0];
                    var weldText = text.ToString();
                    var i = 1;
                    if (i < this.Welds.Count)
                    {
                        do
                        {
                            weldText = weldText + "+" + $"{this.Welds[i]}";
                            i++;
                        } while (i < this.Welds.Count);
                    }

                    GC.KeepAlive(this);
                    return weldText;
                }
            }

            #endregion
        }
        #endregion

        #region privarte variables
        /// <summary>
        /// Filter value read by the FindEntities callbacks. SetText, DeleteFormatText, both
        /// GetViewport overloads and CopyLayout overwrite it, so its value holds only until the
        /// next such call.
        /// </summary>
        private uint layoutID;
        /// <summary>
        /// Name matched by FindViewportEntitiesCallback2; it must be assigned before that callback
        /// is used.
        /// </summary>
        private string viewportName;

        /// <summary>
        /// Set by LoadFile, read for the output settings and text values, and closed at the end of
        /// OnStart.
        /// </summary>
        private Database loadDatabase;
        /// <summary>
        /// Entities pasted by CompositeProc, kept so DeleteOriginalFacilityEntity can remove the
        /// pasted facility entities, containers and system orders.
        /// </summary>
        private DbEntities loadEntities;
        /// <summary>
        /// Set from the "NoSave" argument; when true, OnStart skips the save but still purges.
        /// </summary>
        private bool noSave;
        /// <summary>
        /// Pen pattern given to the inside outlines of cardboard ducts, so they are drawn
        /// differently from the outside outlines, which use the base entity's pattern.
        /// </summary>
        private const short CardboardInsidePenPattern = 29;
        #endregion
    }
}
