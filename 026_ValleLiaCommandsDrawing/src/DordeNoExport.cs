/*
 * Provides a drawing command that collects drawing entities for one chosen check type, marks them
 * on screen and opens the export dialog for that type. OnInitialize registers the selection
 * helper, a marker rubber and two panels with their event handlers, and records whether the
 * command was started with the "ExportDataLoad" argument. OnStart then either calls LoadFile and
 * ends the command at once, or hands selection to the user. The export type is re-read from the
 * type panel's combo index on every call, so the selection filter in OnSelectingEntity and the
 * marks drawn by HighlightTargetEntities follow the combo box as it changes. The panel's
 * IsCurrentView flag chooses between exporting the current view and exporting the picked entities,
 * and ExportLayout, ExportViewport, IsEnableEnter and SetOperationMessage all read that flag.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using CustomPropertySettings = ValleLia.Entities.Drawing.CustomPropertySettings;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;
using Sphere = ValleLia.Primitives.Sphere;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
    /// <summary>SPIDER+との連携を行います。</summary>
    public partial class DordeNoExport : Command
    {
        /// <summary>対象を選択するのに使用します</summary>
        private SelectEntity selectEntities;

        /// <summary>パネルコントロール</summary>
        private DordeNoExportPanel exportPanel;

        /// <summary>出力タイプパネルコントロール</summary>
        private DordeNoExportTypePanel exportTypePanel;

        /// <summary>選択した要素の所属するレイアウト</summary>
        private ValleLia.Drawing.Layout selectEntityLayout;

        /// <summary>選択した要素の所属するビューポート</summary>
        private Viewport selectEntityViewport;

        /// <summary>出力タイプ</summary>
        private DordeNoExport.DordeNoExportType exportType;

        /// <summary>保存用ファイル名.</summary>
        private string saveFileName;

        /// <summary>目印用のプリミティブ</summary>
        private RubberOfPrimitive selectPointRubber;

        /// <summary>
        /// Set in OnInitialize only when the argument array has exactly two items and the second is
        /// "ExportDataLoad". When it is true, OnStart skips the selection setup entirely, calls
        /// LoadFile and ends the command.
        /// </summary>
        private bool isTestLoad;

        /// <summary>新規にインスタンスを生成します。</summary>
        public DordeNoExport()
        {
        }

        /// <summary>出力するレイアウト</summary>
        public Layout ExportLayout
        {
            // In current-view mode the current layout is returned. Otherwise the layout captured
            // at the last selection change is returned, or the current layout if no viewport was
            // captured.
            get
            {
                Layout layout;
                if (exportPanel.IsCurrentView)
                {
                    layout = base.CurrentLayout;
                }
                else
                {
                    // The null test is on selectEntityViewport, not on selectEntityLayout.
                    // OnSelectChangedEntity sets both fields together, so a null viewport means
                    // either no selection change has happened yet or no viewport was current at
                    // that moment. In either case the current layout is used.
                    layout = (selectEntityViewport == null) ? base.CurrentLayout : selectEntityLayout;
                }
                return layout;
            }
        }

        /// <summary>出力するビューポート</summary>
        public Viewport ExportViewport
        {
            // Follows the same rule as ExportLayout: the current viewport in current-view mode,
            // otherwise the viewport captured at the last selection change, or the current one
            // when that is null. The air-volume and fire-penetration dialogs read the ID of this
            // result directly, so they need a non-null viewport.
            get
            {
                Viewport viewport;
                if (exportPanel.IsCurrentView)
                {
                    viewport = base.CurrentViewport;
                }
                else
                {
                    Viewport viewport2 = selectEntityViewport;
                    // A captured viewport wins over the current one. After the user picks entities
                    // and then moves to another viewport, the export still targets the viewport
                    // where the picking happened.
                    viewport = (viewport2 != null) ? viewport2 : base.CurrentViewport;
                }
                return viewport;
            }
        }

        /// <summary>「OnInitialize」中から呼び出され、パネルの追加などを行います。</summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Without the add-in flag the command shows an error and returns false before anything
            // is registered. No panel, rubber or event handler is attached on this path.
            if (!Application.Info.DordeNoAddin)
            {
                Application.Message.Error("アドインの追加を行ってください。");
                // GC.KeepAlive(this) only keeps this instance reachable up to this point. It has
                // no effect on the value returned here or in the later methods that call it.
                GC.KeepAlive(this);
                return false;
            }
            // Keeps a reference to the framework's selection helper and empties any selection
            // carried over from before. It then switches the helper to the common select mode;
            // which entities it accepts is decided later by OnSelectingEntity.
            this.selectEntities = selectEntity;
            selectEntity.Clear();
            this.selectEntities.SelectMode = SelectEntity.SelectModeFlags.Common;


            // The marker rubber starts empty and hidden. The pressure and fire-penetration
            // highlight methods fill it with spheres and turn on Visible and Blink, and
            // HighlightTargetEntities clears and hides it again before every refresh.
            this.selectPointRubber = new RubberOfPrimitive();
            this.selectPointRubber.Clear();
            this.selectPointRubber.Visible = false;
            base.AddRubberItem(this.selectPointRubber);

            // The main panel is added first with the value 10. Its start-button event runs the
            // export, and its radio-button and external check-box events are routed to their own
            // handlers.
            DordeNoExportPanel dordeNoExportPanel = new DordeNoExportPanel();
            this.exportPanel = dordeNoExportPanel;
            base.AddPanel(dordeNoExportPanel, 10);
            // Handlers are attached only after the panel has been created and added. Each command
            // instance therefore subscribes once, to panel instances that it owns.
            this.exportPanel.ButtonStartClick += new EventHandler(this.OnButtonStartClick);
            this.exportPanel.RadioButton_CheckedChanged += new EventHandler(this.OnRadioButton_CheckedChanged);
            this.exportPanel.External_CheckedChanged += new EventHandler(OnExternal_CheckedChanged);

            // The type panel is also added with the value 10. Its FileTypeIndex is the value that
            // GetPanelExportType maps to an export type, and its target-button and file-type
            // events are handled by this command.
            DordeNoExportTypePanel dordeNoExportTypePanel = new DordeNoExportTypePanel();
            this.exportTypePanel = dordeNoExportTypePanel;
            base.AddPanel(dordeNoExportTypePanel, 10);
            this.exportTypePanel.TargetButtonClick += new EventHandler(this.TargetButton_ButtonClick);
            this.exportTypePanel.FileTypeChanged += new EventHandler(this.FileTypeComboBox_SelectedChanged);

            // Only an array of exactly two arguments whose second item is "ExportDataLoad" turns
            // on the load path. Any other count or value leaves isTestLoad false. Length is read
            // without a null test, so args must not be null.
            if (args.Length == 2 && args[1] == "ExportDataLoad")
            {
                this.isTestLoad = true;
            }
            return true;
        }

        /// <summary>コマンドが開始したときに呼び出されます。</summary>
        public override void OnStart()
        {
            // On the load path, LoadFile runs and CommandEnd follows straight away. The selection
            // helper, the start button, the operation message and the highlighting are never set
            // up.
            if (this.isTestLoad == true)
            {
                LoadFile();
                base.CommandEnd();
            }
            else
            {
                // Otherwise the selection helper becomes the active select item. The start button
                // and the operation message are set for the current mode, and external selection
                // follows the panel's IsExternal check box.
                base.SelectItem = this.selectEntities;
                this.exportPanel.SetButtonStartEnable(this.IsEnableEnter());
                this.SetOperationMessage();
                this.selectEntities.EnabledSelectExternal = this.exportPanel.IsExternal;
                // Calling the file-type handler directly, with this as sender and null arguments,
                // applies the combo box's initial selection in the same way as a user change
                // would.
                this.FileTypeComboBox_SelectedChanged(this, null);
            }
        }

        /// <summary>コマンドが終了したとき呼び出されます。</summary>
        public override void OnEnd()
        {
            // Passing null clears any blink set left by the highlight methods. The selection is
            // emptied only after that.
            base.Document.SetBlinkEntities(null, true);
            this.selectEntities.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>エンター入力が実行されたときに呼び出されます。</summary>
        public override void OnEnter()
        {
            // Enter behaves like the start button, but only when IsEnableEnter allows it. The
            // handler is called with a null sender and null arguments.
            if (this.IsEnableEnter() == true)
            {
                this.OnButtonStartClick(null, null);
            }
        }

        /// <summary>エンター入力時に有効になっているかどうか、また、入力メッセージを動的に変更します。</summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter uses the same IsEnableEnter rule that OnStart and OnSelectChangedEntity use to
            // enable the start button. Enter and the button are therefore always enabled or
            // disabled together.
            status.Enabled = this.IsEnableEnter();
            GC.KeepAlive(this);
        }

        /// <summary>Back入力が実行されたときに呼び出されます。</summary>
        public override void OnBack()
        {
            // Back ends the command without exporting anything.
            base.CommandEnd();
        }

        /// <summary>Back入力時に有効になっているかどうか、また、入力メッセージを動的に変更します。</summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available, whatever the mode or selection.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>要素が選択されたとき呼び出されます。</summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Acts as the selection filter. An entity is accepted only when the test for the
            // current export type accepts it, while a null entity and the None type reject
            // everything.
            bool result;
            if (entity == null)
            {
                result = false;
            }
            else
            {
                // The type is read from the combo box on every call. After the user changes the
                // type, only entities that match the new type can be picked.
                DordeNoExport.DordeNoExportType panelExportType = this.GetPanelExportType();
                switch (panelExportType)
                {
                    case DordeNoExport.DordeNoExportType.AirVolumTest:
                        {
                            result = this.IsTargetEntityForAirVolumTest(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.ConsentTest:
                        {
                            result = this.IsTargetEntityForConsentTest(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.TrunkLineEquipmentTest:
                        {
                            result = this.IsTargetEntityForTrunkLineEquipmentTest(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.FirePenetrationCheck:
                        {
                            result = this.IsTargetEntityForFirePenetrationCheck(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.IlluminanceTest:
                        {
                            result = this.IsTargetEntityForIlluminanceTest(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.SleeveCheck:
                        {
                            result = this.IsTargetEntityForSleeveCheck(entity);
                            break;
                        }
                    case DordeNoExport.DordeNoExportType.PressureTest:
                        {
                            result = this.IsTargetEntityForPressureTest(entity);
                            break;
                        }
                    // None, and any value not listed above, rejects the entity.
                    default:
                        {
                            result = false;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>要素の選択が変更されたとき呼び出されます。</summary>
        public override void OnSelectChangedEntity()
        {
            // Picking anything while in current-view mode switches the panel to selection mode.
            // The export then covers the picked entities instead of the whole view.
            bool isCurrentView = this.exportPanel.IsCurrentView;
            if (isCurrentView == true)
            {
                // External picks count the same as internal ones. One externally selected entity
                // with Count 0 is enough to leave current-view mode.
                if (this.selectEntities.Count > 0 || this.selectEntities.ExternalCount > 0)
                {
                    this.exportPanel.IsCurrentView = false;
                }
            }
            // The start button is re-evaluated after the possible mode switch, so it reflects the
            // new mode.
            this.exportPanel.SetButtonStartEnable(this.IsEnableEnter());
            // Captures the layout and viewport that are current at this moment for ExportLayout
            // and ExportViewport. This happens on every selection change, even when the selection
            // becomes empty.
            this.selectEntityLayout = base.CurrentLayout;
            this.selectEntityViewport = base.CurrentViewport;
            // Marks are rebuilt after every selection change.
            this.HighlightTargetEntities();
        }


        /// <summary>現在のレイアウトが変更されたときに呼び出されます。</summary>
        public override void OnCurrentLayoutChanged()
        {
            // The marks are rebuilt here because the spheres take their size and orientation from
            // the current viewport.
            this.HighlightTargetEntities();
        }

        /// <summary>現在のビューポートが変更されたとき呼び出されます。</summary>
        public override void OnCurrentViewportChanged()
        {
            // Same refresh as for a layout change. Sphere radius and facing depend on this
            // viewport's TransformScale and TransformReverseMatrix.
            this.HighlightTargetEntities();
        }

        /// <summary>終了可能かどうかを取得します。</summary>
        private bool IsEnableEnter()
        {
            // In current-view mode the export is allowed with or without a selection. Otherwise it
            // needs at least one selected entity, internal or external. Example: selection mode
            // with Count 0 and ExternalCount 2 returns true, and with both at 0 it returns false.
            bool result;
            if (this.exportPanel.IsCurrentView)
            {
                GC.KeepAlive(this);
                result = true;
                return result;
            }
            // Code past the first return always runs in selection mode, so only the selection
            // counts decide the result from here on.
            bool isCurrentView = this.exportPanel.IsCurrentView;
            if (isCurrentView != true)
            {
                if (this.selectEntities.Count > 0 || this.selectEntities.ExternalCount > 0)
                {
                    GC.KeepAlive(this);
                    result = true;
                    return result;
                }
            }
            // Reached only in selection mode with nothing selected.
            result = false;
            return result;
        }

        /// <summary>操作メッセージを設定します。</summary>
        private void SetOperationMessage()
        {
            // The prompt matches the mode. Current-view mode asks only for the start button, while
            // selection mode asks the user to select entities first.
            if (this.exportPanel.IsCurrentView)
            {
                base.OperationMessage = "[開始する]ボタンを押します";
            }
            else
            {
                base.OperationMessage = "要素を選択して､[開始する]ボタンを押します";
            }
        }

        /// <summary>コントロールからエクスポートタイプを取得します。</summary>
        private DordeNoExport.DordeNoExportType GetPanelExportType()
        {
            // Maps the combo index to an export type. The order of cases (air volume, pressure,
            // fire penetration, sleeve, consent, illuminance, trunk line) must match the order of
            // the combo box items. Example: index 2 gives FirePenetrationCheck.
            DordeNoExport.DordeNoExportType result;
            // The type panel can be null before OnInitialize has created it, or when OnInitialize
            // stopped early at the add-in check. In that case the type is None, and
            // OnSelectingEntity rejects everything.
            if (this.exportTypePanel == null)
            {
                result = DordeNoExport.DordeNoExportType.None;
            }
            else
            {
                int fileTypeIndex = this.exportTypePanel.FileTypeIndex;
                switch (fileTypeIndex)
                {
                    case 0:
                        {
                            result = DordeNoExport.DordeNoExportType.AirVolumTest;
                            return result;
                        }
                    case 1:
                        {
                            result = DordeNoExport.DordeNoExportType.PressureTest;
                            return result;
                        }
                    case 2:
                        {
                            result = DordeNoExport.DordeNoExportType.FirePenetrationCheck;
                            return result;
                        }
                    case 3:
                        {
                            result = DordeNoExport.DordeNoExportType.SleeveCheck;
                            return result;
                        }
                    case 4:
                        {
                            result = DordeNoExport.DordeNoExportType.ConsentTest;
                            return result;
                        }
                    case 5:
                        {
                            result = DordeNoExport.DordeNoExportType.IlluminanceTest;
                            return result;
                        }
                    case 6:
                        {
                            result = DordeNoExport.DordeNoExportType.TrunkLineEquipmentTest;
                            return result;
                        }
                }
                // Any index outside 0 to 6 gives None.
                result = DordeNoExport.DordeNoExportType.None;
            }
            return result;
        }

        /// <summary>風量検定用 出力設定画面を表示します。</summary>
        private void ShowExportSettingDialogForAirVolumTest()
        {
            // Builds the dialog from the zone settings including external references, the ID of
            // the export viewport, the settings and the floor height names. Its tree is filled
            // with the air-volume entities returned by GetEntities. Selecting a node in the tree
            // raises EntityTreeViewAfterSelect, which is handled by OnEntityTreeViewAfterSelect.
            uint viewportId = this.ExportViewport.ID;
            DordeNoExportDialog dordeNoExportDialog = new DordeNoExportDialog(base.Database.ZoneSettingWithExternal, viewportId, base.Settings, base.FloorHeightSetting.GetNamesArray());
            List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.AirVolumTest);
            dordeNoExportDialog.InitEntityTreeView(entities);
            dordeNoExportDialog.EntityTreeViewAfterSelect += new EventHandler(this.OnEntityTreeViewAfterSelect);
            // The dialog is modal, so this method returns only after the user closes it.
            Application.ModalDialog.Show(dordeNoExportDialog, "DordeNoExportTypePanel.DordeNoExportDialog.FormSize");
            GC.KeepAlive(this);
        }

        /// <summary>圧力検定用 出力設定画面を表示します</summary>
        private void ShowExportSettingDialogForPressure()
        {
            // In selection mode no dialog opens. An information message says that the drawing
            // markers of the selected pins will all be output.
            if (!this.exportPanel.IsCurrentView)
            {
                Application.MessageBox.ShowInformation(string.Format("選択したピンの図面マーカーをすべて出力します。"), "SPIDER+連携");
                GC.KeepAlive(this);
            }
            else
            {
                // In current-view mode the target dialog is built from the Infos of the marker
                // management entity. It is shown only when isDialogValid reports that there is
                // something to output; otherwise an error says there are no target elements.
                DordeNoExportTargetDialog dordeNoExportTargetDialog = new DordeNoExportTargetDialog(base.GetMarkerManagementEntity().Infos, base.Settings, base.Document);
                if (dordeNoExportTargetDialog.isDialogValid())
                    Application.ModalDialog.Show(dordeNoExportTargetDialog, "DordeNoExportTypePanel.dordeNoExportTargetDialog.FormSize");
                else
                    Application.MessageBox.ShowError(string.Format("出力対象の要素がありません。"), "SPIDER+連携");
                GC.KeepAlive(this);
            }
        }

        /// <summary>防火区画貫通部確認用 出力設定画面を表示します。</summary>
        private void ShowExportSettingDialogForFirePenetrationCheck()
        {
            // Uses the same dialog and the same constructor arguments as the air-volume case. The
            // difference is that the tree is filled through the fire-penetration initializer, from
            // GetFirePenetrationDbEntitiesWithFloor.
            uint viewportId = this.ExportViewport.ID;
            DordeNoExportDialog dordeNoExportDialog = new DordeNoExportDialog(base.Database.ZoneSettingWithExternal, viewportId, base.Settings, base.FloorHeightSetting.GetNamesArray());
            dordeNoExportDialog.InitEntityTreeViewForFirePenetration(this.GetFirePenetrationDbEntitiesWithFloor());
            dordeNoExportDialog.EntityTreeViewAfterSelect += new EventHandler(this.OnEntityTreeViewAfterSelect);
            Application.ModalDialog.Show(dordeNoExportDialog, "DordeNoExportTypePanel.DordeNoExportDialog.FormSize");
            GC.KeepAlive(this);
        }

        /// <summary>照度測定用 出力設定画面を表示します。</summary>
        private void ShowExportSettingDialogForIlluminanceTest()
        {
            // Opens a numbering dialog with the luminaire custom properties grouped by category.
            // It also receives the custom property names loaded from external references.
            Application.ModalDialog.Show(new DordeNoExportNumberDialog(this.GetCustomPropertyDictionaryForIlluminance(), base.Document.GetLoadedExternalCustomPropertyNames(), base.Settings), "DordeNoExportTypePanel.DordeNoExportNumberDialog.FormSize");
            GC.KeepAlive(this);
        }

        /// <summary>照度計測会社でカスタムプロパティとして登録されている場所を取得します。</summary>
        private Dictionary<string, List<string>> GetCustomPropertyDictionaryForIlluminance()
        {
            // Builds a map from category name to property names, using every custom property
            // setting whose target paths include a luminaire path under Machine, UserPart or Stem.
            // Other settings are skipped. When no CustomPropertySettings entity is found, the map
            // is returned empty.
            Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
            CustomPropertySettings customPropertySettings = base.FindEntity(typeof(CustomPropertySettings)) as CustomPropertySettings;
            if (customPropertySettings != null)
            {
                foreach (CustomPropertySetting customPropertySetting in customPropertySettings.GetCustomPropertySettings())
                {
                    // The three paths are tried in turn, and the first match is enough. The
                    // section variable serves only these tests.
                    string section = "Facility.Machine.Luminaire";
                    bool notMachine = !customPropertySetting.TargetPathList.Contains(section);
                    if (notMachine)
                    {
                        section = "Facility.UserPart.Luminaire";
                        bool notUserPart = !customPropertySetting.TargetPathList.Contains(section);
                        if (notUserPart)
                        {
                            section = "Facility.Stem.Luminaire";
                            bool notStem = !customPropertySetting.TargetPathList.Contains(section);
                            if (notStem)
                            {
                                continue;
                            }
                        }
                    }
                    string categoryName = customPropertySetting.CategoryName;
                    string propertyName = customPropertySetting.PropertyName;
                    // Property names are appended in setting order, with no duplicate check.
                    // Example: the settings (A,x), (A,y) and (B,z) give A mapped to [x,y] and B
                    // mapped to [z]. Two settings with the same category and property would put
                    // that name in the list twice.
                    bool hasCategory = dictionary.ContainsKey(categoryName);
                    if (hasCategory)
                    {
                        dictionary[categoryName].Add(propertyName);
                    }
                    else
                    {
                        List<string> list = new List<string>();
                        list.Add(propertyName);
                        dictionary.Add(categoryName, list);
                    }
                }
            }
            GC.KeepAlive(this);
            return dictionary;
        }

        /// <summary>風量検定対象を求めます。</summary>
        private bool IsTargetEntityForAirVolumTest(DbEntity entity)
        {
            // Checks the entity kinds in turn and returns true at the first match. The matches are
            // any AirVolume, a Diffuser that is not a bend cap or weather cover, a DuctJoint whose
            // IsEdgeWovenWire is true, a Machine or UserPart in one of four aggregate groups, or a
            // Stem whose code passes the prefix test.
            AirVolume airVolume = entity as AirVolume;
            if (airVolume != null)
            {
                return true;
            }
            Diffuser diffuser = entity as Diffuser;
            if (diffuser != null)
            {
                // Diffusers are accepted by default, and only the two named entity types are left
                // out.
                if (diffuser.EntityType != "Facility.Diffuser.Bendcap" && diffuser.EntityType != "Facility.Diffuser.WeatherCover")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            DuctJoint ductJoint = entity as DuctJoint;
            // A DuctJoint counts only when IsEdgeWovenWire is true. Other joints fall through to
            // the remaining tests and end up rejected.
            if (ductJoint != null && ductJoint.IsEdgeWovenWire())
            {
                GC.KeepAlive(this);
                return true;
            }
            Machine machine = entity as Machine;
            if (machine != null)
            {
                string aggregateGroupKey = machine.AggregateGroupKey;
                // The same four group keys are accepted for Machine here and for UserPart further
                // down.
                if (aggregateGroupKey == "AHU" || aggregateGroupKey == "PAC" || aggregateGroupKey == "DiffuserCircle" || aggregateGroupKey == "DiffuserSquare")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            Stem stem = entity as Stem;
            if (stem != null)
            {
                string stemCode = stem.GetStemCode();
                // A stem code must begin with "5005300". A code without this prefix is rejected
                // without any further parsing.
                bool hasPrefix = stemCode.StartsWith("5005300");
                if (hasPrefix)
                {
                    // This longer prefix is accepted at once. It has to come before the range
                    // test, because its next four characters are "1100", which lies below the
                    // accepted range.
                    bool hasLongPrefix = stemCode.StartsWith("50053001100");
                    if (hasLongPrefix)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                    // Reads the four characters that follow the seven-character prefix as a
                    // number. The stem is accepted when that number lies from 3000 to 5306
                    // inclusive. Example: "50053004200" gives "4200", which is accepted;
                    // "50053002999" gives 2999, which is rejected.
                    double codeNumber = global::ValleLia.Math.StringConvert.ToDouble(stemCode.Substring("5005300".Length, 4));
                    bool inRange = codeNumber >= 3000.0 && codeNumber <= 5306.0;
                    if (inRange)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            UserPart userPart = entity as UserPart;
            if (userPart != null)
            {
                string aggregateGroupKey = userPart.AggregateGroupKey;
                if (aggregateGroupKey == "AHU" || aggregateGroupKey == "PAC" || aggregateGroupKey == "DiffuserCircle" || aggregateGroupKey == "DiffuserSquare")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>圧力検定対象判定を求めます。</summary>
        private bool IsTargetEntityForPressureTest(DbEntity entity)
        {
            // Only Pin entities are targets for the pressure test.
            Pin pin = entity as Pin;
            int result;
            if (pin == null)
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result != 0;
        }

        /// <summary>防火区画貫通部確認対象判定を求めます。</summary>
        private bool IsTargetEntityForFirePenetrationCheck(DbEntity entity)
        {
            // Accepts the listed duct, pipe, electrical rack, joint, damper and silencer kinds,
            // the canvas, FireCompartment and FireCompartmentParts by type. A Machine is accepted
            // only when IsCollectingPipe is true. The tests use "is", so subclasses of any listed
            // type are accepted as well.
            bool result;
            if (entity is Canvas)
            {
                result = true;
            }
            else
            {
                if (entity is Damper)
                {
                    result = true;
                }
                else
                {
                    if (entity is Duct)
                    {
                        result = true;
                    }
                    else
                    {
                        if (entity is DuctJoint)
                        {
                            result = true;
                        }
                        else
                        {
                            if (entity is ElPipeBend)
                            {
                                result = true;
                            }
                            else
                            {
                                if (entity is ElRack)
                                {
                                    result = true;
                                }
                                else
                                {
                                    if (entity is ElRackBend)
                                    {
                                        result = true;
                                    }
                                    else
                                    {
                                        if (entity is ElRackBranch)
                                        {
                                            result = true;
                                        }
                                        else
                                        {
                                            if (entity is ElRackSpBranch)
                                            {
                                                result = true;
                                            }
                                            else
                                            {
                                                if (entity is ElRackSplitter)
                                                {
                                                    result = true;
                                                }
                                                else
                                                {
                                                    if (entity is ElRackStraight)
                                                    {
                                                        result = true;
                                                    }
                                                    else
                                                    {
                                                        if (entity is Joint)
                                                        {
                                                            result = true;
                                                        }
                                                        else
                                                        {
                                                            if (entity is Pipe)
                                                            {
                                                                result = true;
                                                            }
                                                            else
                                                            {
                                                                if (entity is PipeBend)
                                                                {
                                                                    result = true;
                                                                }
                                                                else
                                                                {
                                                                    if (entity is RectJoint)
                                                                    {
                                                                        result = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (entity is Separator)
                                                                        {
                                                                            result = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (entity is ShortPipe)
                                                                            {
                                                                                result = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (entity is Silencer)
                                                                                {
                                                                                    result = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (entity is SilentElbow)
                                                                                    {
                                                                                        result = true;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A Machine whose IsCollectingPipe is false is not
                                                                                        // rejected at this point. It still goes on to the
                                                                                        // FireCompartment and FireCompartmentParts tests.
                                                                                        Machine machine = entity as Machine;
                                                                                        if (machine != null && machine.IsCollectingPipe())
                                                                                        {
                                                                                            GC.KeepAlive(this);
                                                                                            result = true;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            bool isFireCompartment = entity is FireCompartment;
                                                                                            if (isFireCompartment)
                                                                                            {
                                                                                                result = true;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                FireCompartmentParts fireCompartmentParts = entity as FireCompartmentParts;
                                                                                                int isParts;
                                                                                                if (fireCompartmentParts == null)
                                                                                                {
                                                                                                    isParts = 0;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    isParts = 1;
                                                                                                }
                                                                                                // FireCompartmentParts is the last test. Anything
                                                                                                // that reaches this point and is not one of those
                                                                                                // parts is rejected.
                                                                                                result = (isParts != 0);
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
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>スリーブ寸法チェック対象判定を求めます。</summary>
        private bool IsTargetEntityForSleeveCheck(DbEntity entity)
        {
            // Only the cylinder and cube sleeve kinds are targets. A null entity is rejected,
            // because both casts yield null.
            SleeveCylinder sleeveCylinder = entity as SleeveCylinder;
            bool result;
            if (sleeveCylinder != null)
            {
                result = true;
            }
            else
            {
                SleeveCube sleeveCube = entity as SleeveCube;
                int isCube;
                if (sleeveCube == null)
                {
                    isCube = 0;
                }
                else
                {
                    isCube = 1;
                }
                result = (isCube != 0);
            }
            return result;
        }

        /// <summary>給気口吸込み口判定を求めます。</summary>
        private bool IsTargetEntityForConsentTest(DbEntity entity)
        {
            // Accepts a Machine, Stem or UserPart whose aggregate group key equals "Outlet". Each
            // kind is tried in turn, and anything else is rejected.
            Machine machine = entity as Machine;
            bool result;
            if (machine != null)
            {
                string aggregateGroupKey = machine.AggregateGroupKey;
                string section = "Outlet";
                bool isOutlet = aggregateGroupKey == section;
                if (isOutlet)
                {
                    GC.KeepAlive(this);
                    result = true;
                    return result;
                }
            }
            Stem stem = entity as Stem;
            if (stem != null)
            {
                string aggregateGroupKey = stem.AggregateGroupKey;
                string section = "Outlet";
                bool isOutlet = aggregateGroupKey == section;
                if (isOutlet)
                {
                    GC.KeepAlive(this);
                    result = true;
                    return result;
                }
            }
            UserPart userPart = entity as UserPart;
            if (userPart != null)
            {
                string aggregateGroupKey = userPart.AggregateGroupKey;
                string section = "Outlet";
                bool isOutlet = aggregateGroupKey == section;
                if (isOutlet)
                {
                    GC.KeepAlive(this);
                    result = true;
                    return result;
                }
            }
            result = false;
            return result;
        }

        /// <summary>照度測定対象判定を求めます。</summary>
        private bool IsTargetEntityForIlluminanceTest(DbEntity entity)
        {
            // Accepts a Machine, Stem or UserPart whose GetFullEmergencyLightingItemList returns
            // non-null. Only null is rejected, so an entity that returns an empty list still
            // counts as a target.
            Machine machine = entity as Machine;
            bool result;
            if (machine == null || machine.GetFullEmergencyLightingItemList() == null)
            {
                Stem stem = entity as Stem;
                if (stem == null || stem.GetFullEmergencyLightingItemList() == null)
                {
                    UserPart userPart = entity as UserPart;
                    if (userPart == null || userPart.GetFullEmergencyLightingItemList() == null)
                    {
                        result = false;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        result = true;
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    result = true;
                }
            }
            else
            {
                GC.KeepAlive(this);
                result = true;
            }
            return result;
        }

        /// <summary>幹線配置図基器図判定を求めます。</summary>
        private bool IsTargetEntityForTrunkLineEquipmentTest(DbEntity entity)
        {
            // Accepts a Machine, Stem or UserPart whose aggregate group key is Switchboard,
            // Transformer or ElectricGenerator. The same three keys are used for each of the three
            // kinds.
            Machine machine = entity as Machine;
            if (machine != null)
            {
                string aggregateGroupKey = machine.AggregateGroupKey;
                if (aggregateGroupKey == "Switchboard" || aggregateGroupKey == "Transformer" || aggregateGroupKey == "ElectricGenerator")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            Stem stem = entity as Stem;
            if (stem != null)
            {
                string aggregateGroupKey = stem.AggregateGroupKey;
                if (aggregateGroupKey == "Switchboard" || aggregateGroupKey == "Transformer" || aggregateGroupKey == "ElectricGenerator")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            UserPart userPart = entity as UserPart;
            if (userPart != null)
            {
                string aggregateGroupKey = userPart.AggregateGroupKey;
                if (aggregateGroupKey == "Switchboard" || aggregateGroupKey == "Transformer" || aggregateGroupKey == "ElectricGenerator")
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>目印用のプリミティブを追加します</summary>
        private void HighlightTargetEntities()
        {
            // Clears the blink set and empties and hides the sphere rubber first, so that changing
            // the type never leaves old marks on screen. It then calls the highlight method for
            // the current type.
            base.Document.SetBlinkEntities(null, true);
            this.selectPointRubber.Clear();
            this.selectPointRubber.Visible = false;
            DordeNoExport.DordeNoExportType panelExportType = this.GetPanelExportType();
            DordeNoExport.DordeNoExportType dordeNoExportType = panelExportType;
            // There is no default case. For None, both kinds of marks simply stay cleared.
            switch (dordeNoExportType)
            {
                case DordeNoExport.DordeNoExportType.AirVolumTest:
                    {
                        this.HighlightTargetEntitiesForAirVolumTest();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.ConsentTest:
                    {
                        this.HighlightTargetEntitiesForConsentTest();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.TrunkLineEquipmentTest:
                    {
                        this.HighlightTargetEntitiesForTrunkLineEquipmentTest();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.FirePenetrationCheck:
                    {
                        this.HighlightTargetEntitiesForFirePenetrationCheck();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.IlluminanceTest:
                    {
                        this.HighlightTargetEntitiesForIlluminanceTest();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.SleeveCheck:
                    {
                        this.HighlightTargetEntitiesForSleeveCheck();
                        break;
                    }
                case DordeNoExport.DordeNoExportType.PressureTest:
                    {
                        this.HighlightTargetEntitiesForPressureTest();
                        break;
                    }
            }
        }

        /// <summary>風量検定の目印用を表示します。</summary>
        private void HighlightTargetEntitiesForAirVolumTest()
        {
            // Blinks the air-volume output entities. A null or empty list leaves the blink set
            // that the caller cleared, so nothing is marked.
            List<DbEntity> outputDBEntitiesForAirVolumTest = this.GetOutputDBEntitiesForAirVolumTest();
            if (outputDBEntitiesForAirVolumTest != null)
            {
                if (outputDBEntitiesForAirVolumTest.Count != 0)
                {
                    // The dictionary is keyed by external ID and entity ID, so entities from
                    // external references and from this drawing can share one blink set.
                    UInt32CollectionDictionary uInt32CollectionDictionary = new UInt32CollectionDictionary();
                    using (List<DbEntity>.Enumerator enumerator = outputDBEntitiesForAirVolumTest.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            DbEntity current = enumerator.Current;
                            // Contains is checked before Add, so an entity that appears twice in
                            // the list is added only once.
                            if (!uInt32CollectionDictionary.Contains(current.EntityKey.ExternalID, current.EntityKey.EntityID))
                            {
                                uInt32CollectionDictionary.Add(current.EntityKey.ExternalID, current.EntityKey.EntityID);
                            }
                        }
                    }
                    // The new blink set replaces the one that HighlightTargetEntities cleared.
                    base.Document.SetBlinkEntities(uInt32CollectionDictionary, true);
                    GC.KeepAlive(this);
                    return;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>圧力検定の目印用を表示します。</summary>
        private void HighlightTargetEntitiesForPressureTest()
        {
            // Marks the pins linked to each output marker with spheres instead of blinking. Count
            // is read without a null test, so GetOutputMarkerEntitiesForPressureTest must return a
            // list.
            List<ValleLia.Entities.Drawing.Marker> outputMarkerEntitiesForPressureTest = this.GetOutputMarkerEntitiesForPressureTest();
            if (outputMarkerEntitiesForPressureTest.Count <= 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                using (List<ValleLia.Entities.Drawing.Marker>.Enumerator enumerator = outputMarkerEntitiesForPressureTest.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // Each marker gives a list of linked IDs. A null or empty list adds no
                        // sphere for that marker.
                        List<uint> linkedListOnlyShape = enumerator.Current.GetLinkedListOnlyShape();
                        if (linkedListOnlyShape != null)
                        {
                            if (linkedListOnlyShape.Count != 0)
                            {
                                using (List<uint>.Enumerator enumerator2 = linkedListOnlyShape.GetEnumerator())
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        uint entityid = enumerator2.Current;
                                        // Each ID is looked up in this drawing's database. An ID
                                        // that does not resolve to a Pin is skipped.
                                        Pin pin = base.Database.FindEntity(entityid) as Pin;
                                        if (pin != null)
                                        {
                                            Sphere sphere = new Sphere();
                                            Point point = pin.BasePoint;
                                            sphere.Shape.Center = point;
                                            // With a viewport, the sphere's normal and reference
                                            // vector are the view's Z and X axes mapped back
                                            // through TransformReverseMatrix, so the sphere lies
                                            // in the view plane. Its radius is 2.5 divided by
                                            // TransformScale. Example: at scale 0.5 the radius
                                            // becomes 5.0 drawing units, and at scale 2 it becomes
                                            // 1.25.
                                            bool hasViewport = base.CurrentViewport != null;
                                            if (hasViewport)
                                            {
                                                Matrix transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
                                                global::ValleLia.Math.Point center = Point.ZVector * transformReverseMatrix;
                                                sphere.Shape.Normal = center;
                                                transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
                                                global::ValleLia.Math.Point center2 = Point.XVector * transformReverseMatrix;
                                                sphere.Shape.Vector = center2;
                                                sphere.Shape.Radius = 2.5 / base.CurrentViewport.TransformScale;
                                            }
                                            else
                                            {
                                                // Without a viewport, the world Z and X axes are
                                                // used together with a fixed radius of 5.0.
                                                global::ValleLia.Math.Point center = Point.ZVector;
                                                sphere.Shape.Normal = center;
                                                center = Point.XVector;
                                                sphere.Shape.Vector = center;
                                                sphere.Shape.Radius = 5.0;
                                            }
                                            // Every sphere is painted in color with pen color
                                            // 1003, pattern 1 and width 1. The fire-penetration
                                            // marks use the same style.
                                            sphere.ShowPaint = true;
                                            sphere.Paint = PaintFlags.Color;
                                            sphere.PenColor = 1003;
                                            sphere.PenPattern = 1;
                                            sphere.PenWidth = 1;
                                            this.selectPointRubber.Add(sphere);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The rubber is shown and set to blink whenever the marker list is non-empty, even
                // when no Pin was found and no sphere was added.
                this.selectPointRubber.Visible = true;
                this.selectPointRubber.Blink = true;
            }
        }

        /// <summary>防火区画貫通部確認の目印用を表示します。</summary>
        private void HighlightTargetEntitiesForFirePenetrationCheck()
        {
            // Each tuple holds a point as its third item and the key of a fire compartment as its
            // fourth. One sphere is drawn for each tuple, and a null or empty list leaves the
            // rubber hidden.
            List<Tuple<string, EntityKey, global::ValleLia.Math.Point, EntityKey>> outputDBEntitiesForFirePenetrationCheck = this.GetOutputDBEntitiesForFirePenetrationCheck();
            if (outputDBEntitiesForFirePenetrationCheck != null)
            {
                if (outputDBEntitiesForFirePenetrationCheck.Count != 0)
                {
                    for (int i = 0; i < outputDBEntitiesForFirePenetrationCheck.Count; i++)
                    {
                        Sphere sphere = new Sphere();
                        global::ValleLia.Math.Point point = outputDBEntitiesForFirePenetrationCheck[i].Item3;
                        EntityKey entityKey = outputDBEntitiesForFirePenetrationCheck[i].Item4;
                        // When the key resolves to an external FireCompartment, that compartment's
                        // ExternalBasePoint is added to the point. Example: the point (100,0,0)
                        // with the base point (1000,500,0) becomes (1100,500,0). A key that does
                        // not resolve leaves the point unchanged.
                        FireCompartment fireCompartment = base.FindEntity(entityKey.ExternalID, entityKey.EntityID) as FireCompartment;
                        bool isExternal = fireCompartment != null && fireCompartment.IsExternal;
                        if (isExternal)
                        {
                            global::ValleLia.Math.Point externalBasePoint = fireCompartment.ExternalBasePoint;
                            point += externalBasePoint;
                        }
                        sphere.Shape.Center = point;
                        // Orientation and radius follow the same rule as the pressure marks. The
                        // sphere lies in the view plane, with radius 2.5 divided by
                        // TransformScale, or 5.0 when there is no viewport.
                        bool hasViewport = base.CurrentViewport != null;
                        if (hasViewport)
                        {
                            Matrix transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
                            global::ValleLia.Math.Point center = Point.ZVector * transformReverseMatrix;
                            sphere.Shape.Normal = center;
                            transformReverseMatrix = base.CurrentViewport.TransformReverseMatrix;
                            global::ValleLia.Math.Point center2 = Point.XVector * transformReverseMatrix;
                            sphere.Shape.Vector = center2;
                            sphere.Shape.Radius = 2.5 / base.CurrentViewport.TransformScale;
                        }
                        else
                        {
                            global::ValleLia.Math.Point center = Point.ZVector;
                            sphere.Shape.Normal = center;
                            center = Point.XVector;
                            sphere.Shape.Vector = center;
                            sphere.Shape.Radius = 5.0;
                        }
                        sphere.ShowPaint = true;
                        sphere.Paint = PaintFlags.Color;
                        sphere.PenColor = 1003;
                        sphere.PenPattern = 1;
                        sphere.PenWidth = 1;
                        this.selectPointRubber.Add(sphere);
                    }
                    // The rubber is shown and set to blink only after all the spheres have been
                    // added.
                    this.selectPointRubber.Visible = true;
                    this.selectPointRubber.Blink = true;
                    return;
                }
            }
            // Reached only when the list is null or empty, so nothing is drawn.
            GC.KeepAlive(this);
        }

        /// <summary>スリーブ寸法チェックの目印用を表示します。</summary>
        private void HighlightTargetEntitiesForSleeveCheck()
        {
            // Uses GetEntities for the sleeve type. Count is read directly, so the list must not
            // be null.
            List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.SleeveCheck);
            if (entities.Count == 0)
            {
                GC.KeepAlive(this);
            }
            else
            {
                // Keys are deduplicated by external ID and entity ID in the same way as in the
                // air-volume case before they are set blinking.
                UInt32CollectionDictionary uInt32CollectionDictionary = new UInt32CollectionDictionary();
                using (List<DbEntity>.Enumerator enumerator = entities.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        DbEntity current = enumerator.Current;
                        if (!uInt32CollectionDictionary.Contains(current.EntityKey.ExternalID, current.EntityKey.EntityID))
                        {
                            uInt32CollectionDictionary.Add(current.EntityKey.ExternalID, current.EntityKey.EntityID);
                        }
                    }
                }
                base.Document.SetBlinkEntities(uInt32CollectionDictionary, true);
                GC.KeepAlive(this);
            }
        }
    }
}
