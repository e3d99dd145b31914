/*
 * Builds bitmap icons for symbol design parts and caches them as PNG files, and carries the
 * control's lifecycle and parameter overrides. To make an icon, the code first looks for a cached
 * file keyed by size, revision and the sheet, folder and item IDs. On a miss it resolves the
 * referenced drawing-symbol part, falling back to a dummy part, and may return a stock flange
 * image. Otherwise it links the part's sheet, renders under an optional caller lock and saves the
 * result. OnInitializeCtrl restores view, hidden-flag and splitter settings, builds the light
 * panel, fills the list and starts the background icon task through OnReShowCtrl; OnClosingCtrl
 * cancels and waits on that task before persisting the same settings.
 */
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Commands.Parts;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Commands.Parts
{
    public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Small-icon entry point without a command argument; it passes a null arg and a 0×0 size
        /// so the default icon size is used.
        /// </summary>
        public static Image CreateSymbolIconS(object lockObject, bool isSaveTemporary, Command command, PartsItem symbolPartsItem)
        {
            // A 0×0 size is the value CreateSymbolImage and GetTemporarySymbolImageFileName test
            // for to pick the fixed icon sizes instead of an explicit bitmap size.
            Size imageSize = new Size(0, 0);
            return CreateSymbolImage(lockObject, isSaveTemporary, null, command, symbolPartsItem, imageSize, true);
        }

        /// <summary>
        /// Takes the command from arg.Command, so arg must be non-null here.
        /// </summary>
        public static Image CreateSymbolIconS(object lockObject, bool isSaveTemporary, SpotPartsCommandArg arg, PartsItem symbolPartsItem)
        {
            Size imageSize = new Size(0, 0);
            return CreateSymbolImage(lockObject, isSaveTemporary, arg, arg.Command, symbolPartsItem, imageSize, true);
        }

        /// <summary>
        /// Steps run in a fixed order: cache lookup, reference-part resolution, stock flange
        /// images, sheet registration, settings flags, rendering, optional save. It returns null
        /// when neither the referenced part nor the dummy part can be loaded, or when the command's
        /// render returns null.
        /// </summary>
        private static Image CreateSymbolImage(object lockObject, bool isSaveTemporary, SpotPartsCommandArg arg, Command command, PartsItem symbolPartsItem, Size imageSize, bool isSmallIcon)
        {
            // 一時保存の画像が存在していたら返す
            Image image = LoadTemporarySymbolImage(symbolPartsItem, imageSize, isSmallIcon);
            // A cache hit skips resolution and rendering entirely and is not saved again.
            if (image != null)
            {
                return image;
            }

            // シンボル設計部品の図面記号 ID を取得
            var symbolPartsID = symbolPartsItem.GetDesignSymbolRefPartsID();

            // 図面記号がある図面情報を取得しておく。
            PartsSheetInfo partsSheetInfo = PartsSheets.GetPartsSheetInfo(symbolPartsID.SheetID);

            // 図面記号 ID に対応した図面記号部品を取得
            PartsItem refPartsItem = null;
            // When no sheet info exists for the symbol's sheet ID, no lookup is attempted and the
            // code falls through to the dummy part.
            if (partsSheetInfo != null)
            {
                // The file type is set before GetPartsItem so the lookup runs against the same
                // kind of sheet the ID belongs to.
                PartsSheets partsSheets = new PartsSheets();
                partsSheets.FileType = partsSheetInfo.FileType;
                refPartsItem = partsSheets.GetPartsItem(symbolPartsID);
            }
            // Both a missing sheet and a missing item inside an existing sheet end up here.
            if (refPartsItem == null)
            {
                // ダミーの部品を取得
                refPartsItem = new PartsSheets().GetPartsItem(PartsID.GetDummyPartsID());

                // ダミーの図面記号も取得できない場合は null を返して終了
                if (refPartsItem == null)
                {
                    // Nothing is cached on this path, so the next call repeats the lookup.
                    return null;
                }
            }

            // 単線記号持ちなしの図面記号の場合はスマートアイコンの画像を使用する
            if (DesignSymbolCreateDialog.IsNoSymbolEntitySelected(refPartsItem))
            {
                // フランジの場合
                if (refPartsItem.GetPropertyValue("分岐タイプ") == "F")
                {
                    // Stock images are returned as clones, so disposing the result leaves the
                    // shared entry in Application.LargeImages intact. They are not written to the
                    // temporary cache, and a missing entry falls through to normal rendering.
                    image = Application.LargeImages["DesignSymbol.Flange"];
                    if (image != null)
                    {
                        return image.Clone() as Image;
                    }
                }
                // 形状タイプが C 管の場合は、接合工法がフランジ接合かを確認し、フランジ接合であればスマートアイコンを使用する
                else if (refPartsItem.GetPropertyValue("形状タイプ") == "C" &&
                         Entities.FacilityItems.ChainedItem.IsFlangeConnectType(refPartsItem.GetPropertyValue("接合工法タイプ①")))
                {
                    // Applies only when the shape type is "C" and the first connection-method
                    // property is a flange connection type according to
                    // ChainedItem.IsFlangeConnectType.
                    image = Application.LargeImages["DesignSymbol.BlindFlange"];
                    if (image != null)
                    {
                        return image.Clone() as Image;
                    }
                }
            }

            // シンボル設計部品に図面記号を対応づけて、シンボル設計部品で作成スマートアイコン用の単線記号を作成
            symbolPartsItem.SetCacheData();
            // Parts that need a revision are matched by sheet ID plus revision ID, and other parts
            // by sheet ID alone. This ensures the referenced part's ParentSheets contains the
            // symbol part's sheet before rendering.
            if (symbolPartsItem.IsNeedRevision())
            {
                // 改訂付の場合、その部品図面が追加されていなければ精査して追加が必要
                if (!refPartsItem.ParentSheets.ContainsSheet(symbolPartsItem.SheetID, symbolPartsItem.SheetRevisionID))
                {
                    refPartsItem.ParentSheets.Add(symbolPartsItem.ParentSheet, true);
                }
            }
            else
            {
                // 部品図面が追加されていなければ精査して追加が必要
                if (!refPartsItem.ParentSheets.ContainsSheet(symbolPartsItem.SheetID))
                {
                    refPartsItem.ParentSheets.Add(symbolPartsItem.ParentSheet);
                }
            }

            // スマートアイコン作成ダイアログの表示か判別できるパラメータを設定
            SettingsProvider set = new SettingsProvider();
            // These settings are handed to the render calls. CreateIconMode is set back to false
            // after rendering, and the revision ID is included only for parts that need a
            // revision.
            set.set_Boolean("CreateIconMode", true);
            set.set_String("DesignSymbolPartsID", symbolPartsItem.FullID);
            if (symbolPartsItem.IsNeedRevision())
            {
                set.set_String("DesignSymbolPartsRevID", symbolPartsItem.SheetRevisionID);
            }

            // 初期表示用の回転姿勢の行列を取得
            Matrix rotateMatrix = symbolPartsItem.GetDesignSymbolDefaultMatrix();

            // 画像を作成
            if (lockObject != null)
            {
                // The caller's lock, when given, serialises bitmap creation so the background icon
                // task and the UI thread never render at the same time. The monitor is released
                // even if a create call throws.
                Monitor.Enter(lockObject);
            }
            try
            {
            // Only an exact 0×0 selects the fixed icon methods. For example, (0,0) with
            // isSmallIcon gives CreateSmallIconBitmap, while (0,48) or (64,64) goes to
            // CreateBitmap with that size.
            if ((imageSize.Width == 0) && (imageSize.Height == 0))
            {
                if (isSmallIcon)
                {
                    image = command.CreateSmallIconBitmap(refPartsItem, true, rotateMatrix, 0.01, set);
                }
                else
                {
                    image = command.CreateLargeIconBitmap(refPartsItem, true, rotateMatrix, 0.01, set);
                }
            }
            else
            {
                image = command.CreateBitmap(refPartsItem, true, imageSize, rotateMatrix, 0.01, set, false);
            }
            }
            finally
            {
                if (lockObject != null)
                {
                    Monitor.Exit(lockObject);
                }
            }

            // スマートアイコン作成ダイアログの表示か判別できるパラメータを解除
            set.set_Boolean("CreateIconMode", false);

            // 画像を一時保存を行う場合は一時保存
            if (isSaveTemporary)
            {
                // The file is saved under the same size and isSmallIcon key that
                // LoadTemporarySymbolImage uses, so a later call with identical arguments gets a
                // cache hit.
                SaveTemporarySymbolImage(image, symbolPartsItem, imageSize, isSmallIcon);
            }

            return image;
        }

        /// <summary>
        /// Public variant with large-icon mode, so passing 0×0 here renders the large icon.
        /// </summary>
        public static Image CreateSymbolImage(object lockObject, bool isSaveTemporary, Command command, PartsItem symbolPartsItem, Size imageSize)
        {
            return CreateSymbolImage(lockObject, isSaveTemporary, null, command, symbolPartsItem, imageSize, false);
        }

        public static Image CreateSymbolImage(object lockObject, bool isSaveTemporary, SpotPartsCommandArg arg, PartsItem symbolPartsItem, Size imageSize)
        {
            return CreateSymbolImage(lockObject, isSaveTemporary, arg, arg.Command, symbolPartsItem, imageSize, false);
        }

        /// <summary>
        /// Looks up the large-icon cache file, which is the 32×32 logical size after DPI scaling.
        /// </summary>
        public static Image LoadTemporarySymbolIcon(PartsItem symbolPartsItem)
        {
            Size imageSize = new Size(0, 0);
            return LoadTemporarySymbolImage(symbolPartsItem, imageSize, false);
        }

        /// <summary>
        /// Looks up the small-icon cache file, which is the 16×16 logical size after DPI scaling.
        /// </summary>
        public static Image LoadTemporarySymbolIconS(PartsItem symbolPartsItem)
        {
            Size imageSize = new Size(0, 0);
            return LoadTemporarySymbolImage(symbolPartsItem, imageSize, true);
        }

        /// <summary>
        /// Returns null when the debug switch is on, which forces regeneration, and also when the
        /// file is missing or cannot be loaded. Image.FromFile keeps the file open for the life of
        /// the returned image.
        /// </summary>
        public static Image LoadTemporarySymbolImage(PartsItem symbolPartsItem, Size imageSize, bool isSmallIcon)
        {
            if (Application.get_Debug("単線記号のサムネイルを常に生成"))
            {
                return null;
            }

            // 部品のファイルパスから一時スマートアイコンのファイルパスを作成
            string file = GetTemporarySymbolImageFileName(symbolPartsItem, imageSize, isSmallIcon);

            // 一時スマートアイコンが存在したら一時スマートアイコンを返す
            Image image = null;
            if (System.IO.File.Exists(file))
            {
                try
                {
                    image = Image.FromFile(file);
                }
                catch (Exception)
                {
                    image = null;
                }
            }

            return image;
        }

        /// <summary>
        /// Saving is best effort. A failure to create the directory returns early, and a failure to
        /// save is swallowed, so the next request just renders again.
        /// </summary>
        public static void SaveTemporarySymbolImage(Image image, PartsItem symbolPartsItem, Size imageSize, bool isSmallIcon)
        {
            // 部品のファイルパスから一時スマートアイコンのファイルパスを作成
            string file = GetTemporarySymbolImageFileName(symbolPartsItem, imageSize, isSmallIcon);
            string areaDir = file;
            // Takes the directory from the last backslash; for example "...\Size_16x16\S_F_I.png"
            // gives "...\Size_16x16". Without a backslash the whole name is used as the directory.
            int i = file.LastIndexOf('\\');
            if (i >= 0)
            {
                areaDir = file.Substring(0, i);
            }

            // 一時スマートアイコンを一時保存
            if (!System.IO.Directory.Exists(areaDir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(areaDir);
                }
                catch (Exception)
                {
                    return;
                }
            }
            try
            {
                image.Save(file);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Produces Temporary + DesignSymbolIcon\User\ for parts that need a revision, or
        /// DesignSymbolIcon\System\&lt;version&gt;\ otherwise, followed by Size_WxH\ and
        /// SheetID_FolderID_ItemID, with "(RevID)" for revision parts, then ".png". For example,
        /// sheet S1, folder F2, item I3, revision R4 and a 16×16 device size give
        /// ...\User\Size_16x16\S1_F2_I3(R4).png.
        /// </summary>
        private static string GetTemporarySymbolImageFileName(PartsItem symbolPartsItem, Size imageSize, bool isSmallIcon)
        {
            string directory;

            // Default sizes are converted to device pixels before naming. An explicit size that
            // equals a resolved default therefore maps to the same file, and the isSmallIcon flag
            // is not part of the name.
            if ((imageSize.Width == 0) && (imageSize.Height == 0))
            {
                if (isSmallIcon)
                {
                    Size size = new Size(16, 16);
                    imageSize = Application.DpiHelper.ToDevice(size);
                }
                else
                {
                    Size size = new Size(32, 32);
                    imageSize = Application.DpiHelper.ToDevice(size);
                }
            }

            string root;
            if (symbolPartsItem.IsNeedRevision())
            {
                // Revision parts are told apart by the revision suffix on the file name; system
                // parts are kept in a separate folder for each application version text.
                root = Application.Directories.Temporary + @"DesignSymbolIcon\User\";
            }
            else
            {
                root = Application.Directories.Temporary + @"DesignSymbolIcon\System\" + Application.Info.VersionText00 + @"\";
            }

            directory = root + "Size_" + imageSize.Width.ToString() + "x" + imageSize.Height.ToString() + @"\";

            string id = symbolPartsItem.ItemID;
            directory += symbolPartsItem.SheetID + "_" + symbolPartsItem.FolderID + "_" + id;
            if (symbolPartsItem.IsNeedRevision())
            {
                directory += "(" + symbolPartsItem.SheetRevisionID + ")";
            }

            return directory + ".png";
        }

        /// <summary>
        /// Renders a preview of a referenced part with no caching and returns null for a null part.
        /// With isSymbol the view is View(0, 0, 0) and Single is true; otherwise the view is
        /// View(30, 70, 0) and Single is false. Both branches use the same transparent,
        /// hidden-line, basepoint-shown settings and the optional caller lock.
        /// </summary>
        public static Image CreateRefPartsImage(object lockObject, Command command, PartsItem refPartsItem, Matrix rotateMatrix, SettingsProvider partsParameters, Size imageSize, bool isSymbol)
        {
            if (refPartsItem == null)
            {
                return null;
            }
            refPartsItem.GetDesignSymbolDefaultMatrix();

            Image image = null;
            if (isSymbol)
            {
                var view = new ValleLia.Math.View(0, 0, 0);
                if (lockObject != null)
                {
                    Monitor.Enter(lockObject);
                }
                try
                {
                // ViewScale 0, a transparent background, hidden lines on and the basepoint shown
                // are the same in both branches; only the view and Single differ.
                PreviewBitmapArg arg = new PreviewBitmapArg();
                arg.View = view;
                arg.ViewScale = 0;
                arg.BitmapSize = imageSize;
                arg.BackColor = Color.Transparent;
                arg.Hidden = true;
                arg.ShowBasepoint = true;
                PreviewBitmapPartsItemArg argParts = new PreviewBitmapPartsItemArg();
                argParts.Matrix = rotateMatrix;
                argParts.Params = partsParameters;
                argParts.Paint = true;
                argParts.Single = isSymbol;
                argParts.ShowNo = false;
                image = command.CreatePreviewBitmap(refPartsItem, arg, argParts);
                }
                finally
                {
                if (lockObject != null)
                {
                    Monitor.Exit(lockObject);
                }
                }
            }
            else
            {
                var view = new ValleLia.Math.View(30, 70, 0);
                if (lockObject != null)
                {
                    Monitor.Enter(lockObject);
                }
                try
                {
                PreviewBitmapArg arg = new PreviewBitmapArg();
                arg.View = view;
                arg.ViewScale = 0;
                arg.BitmapSize = imageSize;
                arg.BackColor = Color.Transparent;
                arg.Hidden = true;
                arg.ShowBasepoint = true;
                PreviewBitmapPartsItemArg argParts = new PreviewBitmapPartsItemArg();
                argParts.Matrix = rotateMatrix;
                argParts.Params = partsParameters;
                argParts.Paint = true;
                argParts.Single = isSymbol;
                argParts.ShowNo = false;
                image = command.CreatePreviewBitmap(refPartsItem, arg, argParts);
                }
                finally
                {
                if (lockObject != null)
                {
                    Monitor.Exit(lockObject);
                }
                }
            }

            return image;
        }

        /// <summary>
        /// For each non-null selected entity and each linked property key that the entity also has,
        /// the code computes a value from this control's electric fields and writes it back. The
        /// entity's existing stem info code is passed along unchanged.
        /// </summary>
        public void UpdateStemLinkProperties()
        {
            if (Arg.EditSelectEntities != null)
            {
                for (int selmenti = 0; selmenti < Arg.EditSelectEntities.Count; selmenti++)
                {
                    FacilityEntity facilityEntity = Arg.EditSelectEntities[selmenti];
                    if (facilityEntity != null)
                    {
                        foreach (string propertyName in Arg.StemLinkProperties.Keys)
                        {
                            foreach (string currentPropertyName in facilityEntity.GetPropertyKeys())
                            {
                                if (currentPropertyName == propertyName)
                                {
                                    string oldStemInfo = facilityEntity.GetPropertyStemInfoCode(currentPropertyName);
                                    // The last '@' segment is used as the unit code; a code with
                                    // no '@' yields a single element that is the whole string.
                                    string[] codes = oldStemInfo.Split('@');
                                    double value = -1;
                                    string strValue = string.Empty;
                                    // Numeric cases set value and string cases set strValue; a
                                    // code with no matching case writes an empty string.
                                    switch (Arg.StemLinkProperties[propertyName])
                                    {
                                        // 負荷容量[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsLoadCapacityW:
                                            // Converts kW to W, so 2.5 becomes 2500 before the
                                            // SI-prefix scaling.
                                            value = ElLoadCapacityKW * 1000;
                                            break;

                                        // 負荷容量[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsApparentPower:
                                            value = ElLoadCapacityVA;
                                            break;

                                        // 引込線の相数[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsPowerInSelect:
                                            strValue = ElPhase;
                                            break;

                                        // 計画電圧[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsAccountElectricPotential:
                                            value = ElVoltage;
                                            break;

                                        // 稼働定格電流[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsOpeRatedCurrent:
                                            value = ElOpeRatedCurrent;
                                            break;

                                        // 稼働最大電流[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsOpeMaxCurrent:
                                            value = ElOpeMaxCurrent;
                                            break;

                                        // 起動装置の方式[電気]
                                        case StemLinkProperties.PropertyLinkStemCode.ElPartsTsukaiLevel:
                                            strValue = ElStartMethod;
                                            break;
                                    }
                                    // Here -1 marks "no numeric value", so string cases skip the
                                    // conversion. For a numeric case the value is rescaled using
                                    // the SI prefix of the unit code.
                                    if (value != -1)
                                    {
                                        string unitMM = codes[codes.Length - 1];
                                        strValue = StemLinkProperties.GetMultipliedValue(value.ToString(), StemLinkProperties.GetSIPrefix(unitMM));
                                    }
                                    // Every value is written with the Real data type. The break
                                    // stops scanning the entity's keys after the first match for
                                    // this property.
                                    facilityEntity.SetPropertyValue(currentPropertyName, strValue, string.Empty, PartsDataTypes.Real, oldStemInfo, true);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Keeps the control reachable until the loop has finished.
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Registers the input boxes for Enter-key focus movement in this order. The
        /// aggregate-group and type-number boxes form group 0, and the electric fields form group
        /// 1.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.valueBoxAggregateGroup1, 0);
            list.Add(this.valueBoxAggregateGroup2, 0);
            list.Add(this.valueBoxAggregateGroup3, 0);
            list.Add(this.valueBoxTypeNumber, 0);
            list.Add(this.valueBoxElExtraLength, 1);
            list.Add(this.valueBoxElLoadCapacityKW, 1);
            list.Add(this.valueBoxElLoadCapacityVA, 1);
            list.Add(this.valueBoxElPhase, 1);
            list.Add(this.valueBoxElVoltage, 1);
            list.Add(this.valueBoxElOpeRatedCurrent, 1);
            list.Add(this.valueBoxElOpeMaxCurrent, 1);
            list.Add(this.valueBoxElConstructionSection, 1);
            list.Add(this.valueBoxElStartMethod, 1);
        }

        /// <summary>
        /// Event suppression is switched on before the controls are filled. It is switched off only
        /// on the branch that loads the list, so when the design-symbol read does not start the
        /// flags stay set.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            this.backupListViewSelectedIndex = -1;

            this.skipEvent = true;
            this.NoChangedListViewSelectedIndex = true;

            // 編集時は高さタブを表示しない
            if (this.Arg.IsEdit)
            {
                tabControlDetail.TabPages.Remove(this.tabPageHeight);
            }

            // A saved index is used only when it is below the item count; anything larger falls
            // back to 1. A saved -1, written when nothing was selected at close, is below the
            // count and clears the selection.
            int viewIndex = Application.Parameters.GetInt32(this.Arg.ParametersKey + ".ViewIndex", 1);
            if (viewIndex < this.valueBoxView.Items.Count)
            {
                this.valueBoxView.SelectedIndex = viewIndex;
            }
            else
            {
                this.valueBoxView.SelectedIndex = 1;
            }

            checkBoxHidden.Checked = Application.Parameters.GetBoolean(this.Arg.ParametersKey + ".CheckHidden", true);

            this.valueBoxAggregateGroup1.Items.Clear();
            this.valueBoxAggregateGroup1.Items.AddRange(this.Arg.GetAggregateGroupValueList("Group1").ToArray());

            this.valueBoxAggregateGroup2.Items.Clear();
            this.valueBoxAggregateGroup2.Items.AddRange(this.Arg.GetAggregateGroupValueList("Group2").ToArray());

            this.valueBoxAggregateGroup3.Items.Clear();
            this.valueBoxAggregateGroup3.Items.AddRange(this.Arg.GetAggregateGroupValueList("Group3").ToArray());

            // 分割位置の復元
            try
            {
                // The splitter position is stored as a fraction of the width, so a width of 1000
                // with the default 0.615 gives 615. An exception from setting it is shown only in
                // debug mode.
                double percentage = Application.Parameters.GetDouble(this.Arg.ParametersKey + ".Splitter.1", 0.615);
                this.mainSplitContainer.SplitterDistance = (int)(this.mainSplitContainer.Width * percentage);
            }
            catch (Exception ex)
            {
                if (Application.Debug)
                {
                    Application.MessageBox.ShowError(ex.Message, "SplitterDistance");
                }
            }

            //　配光のコントロール作成
            if (lightPanel != null)
            {
                // Any previous light panel is removed first so that re-initialising does not add a
                // second panel to the tab page.
                this.tabPageLightData.Controls.Remove(lightPanel);
                lightPanel = null;
            }
            // The third constructor argument and Sharing are both true only for the DesignSymbol
            // file type.
            LightDistributionDataPanel ldP = new LightDistributionDataPanel(Arg.LoadLightDatas, Arg.SelectedLanguage, Arg.DlgFileType == PartsSheetFileTypes.DesignSymbol) { Language = Arg.SelectedLanguage, Sharing = Arg.DlgFileType == PartsSheetFileTypes.DesignSymbol };
            this.lightPanel = ldP;
            lightPanel.Dock = DockStyle.Fill;
            lightPanel.EmergencyLightingPanelType = true;
            lightPanel.AutoSizeModeAtTitleColumn = DataGridViewAutoSizeColumnMode.AllCells;
            lightPanel.UniqueKeyChanged += new EventHandler(this.LightPanel_UniqueKeyChanged);
            lightPanel.H_NameChanged += new EventHandler(this.LightPanel_H_NameChanged);
            lightPanel.Name1Changed += new EventHandler(this.LightPanel_Name1Changed);
            lightPanel.Flux1Changed += new EventHandler(this.LightPanel_Flux1Changed);
            lightPanel.N1Changed += new EventHandler(this.LightPanel_N1Changed);
            lightPanel.MaintChanged += new EventHandler(this.LightPanel_MaintChanged);
            lightPanel.LampColorChanged += new EventHandler(this.LightPanel_LampColorChanged);
            lightPanel.WatChanged += new EventHandler(this.LightPanel_WatChanged);
            lightPanel.SunpoDChanged += new EventHandler(this.LightPanel_SunpoDChanged);
            lightPanel.SunpoWChanged += new EventHandler(this.LightPanel_SunpoWChanged);
            lightPanel.SunpoHChanged += new EventHandler(this.LightPanel_SunpoHChanged);
            lightPanel.MakerChanged += new EventHandler(this.LightPanel_MakerChanged);
            lightPanel.ProtectDataChanged += new EventHandler(this.LightPanel_ProtectDataChanged);
            lightPanel.UtilFactorChanged += new EventHandler(this.LightPanel_UtilFactorChanged);
            lightPanel.AttachmentAngleChanged += new EventHandler(this.LightPanel_AttachmentAngleChanged);
            lightPanel.EmergencyLightingChanged += new EventHandler(this.LightPanel_EmergencyLightingChanged);
            this.tabPageLightData.Controls.Add(lightPanel);

            // 一覧のコンテキストメニューとフッターの表示を切り替える
            bool isSpot = this.Arg.DlgFileType == PartsSheetFileTypes.Spot;
            // Three layouts result: the design-symbol context menu plus footer when the type is
            // neither spot nor fixed; the add menu without footer for spot; and no menu for fixed,
            // meaning illumination calculation or edit.
            bool isFixed = this.Arg.IsIlluminationCalculation || this.Arg.IsEdit;
            if (!isSpot && !isFixed)
            {
                this.listView.ContextMenuStrip = this.contextMenuStripDesignSymbol;
                this.listView.Height = this.mainSplitContainer.Panel1.Height - this.panelFooter.Height;
                this.panelFooter.Visible = true;
            }
            else
            {
                this.listView.ContextMenuStrip = isFixed ? null : this.contextMenuStripAdd;
                this.listView.Height = this.mainSplitContainer.Panel1.Height;
                this.panelFooter.Visible = false;
            }

            // The map is replaced on every initialisation before the list is cleared and refilled.
            this.addedListItems = new Dictionary<PartsItem, ListViewItem>();

            // 項目をクリア
            this.ClearListViewItems();

            // ListView.LargeImageList にイメージリストをセット
            this.listView.LargeImageList = Application.Images.CreateLargeIconList();
            // The "None" key gives list items a fallback image until their icons are built.
            this.listView.LargeImageList.Images.Add("None", Application.Images.GetLargeIcon("None"));

            // システム管理フォルダから部品一覧用のデータを取得
            bool isDesignSymbol = this.Arg.DlgFileType == PartsSheetFileTypes.DesignSymbol;
            // For the DesignSymbol type the list loads only if ReadStartParts returns true, and
            // that call is paired with ReadEndParts below; other file types always load.
            if (!isDesignSymbol || Application.SharingSettings.ReadStartParts())
            {
                int currentRootIndex = -1;

                // 編集の場合は一覧表にならない
                bool isEditMode = false;
                if (this.Arg.IsEdit)
                {
                    // In edit mode, having no selection or a mixed selection shows the not-select
                    // list instead of the tree.
                    if (this.Arg.EditNotSelect ||
                        this.Arg.EditMixiedSelect)
                    {
                        isEditMode = true;
                    }
                }
                if (isEditMode)
                {
                    UpdateListViewNotSelect(ref currentRootIndex);
                }
                else
                {
                    SpotPartsTree root = this.Arg.SelectTreeList;

                    // ListView にリストを反映
                    if (root != null)
                    {
                        this.UpdateListView(root, ref currentRootIndex);
                    }
                }

                // ユーザーフォルダ情報読込を解除
                if (isDesignSymbol)
                {
                    Application.SharingSettings.ReadEndParts();
                }

                listView.EnabledRowsMoveInsertByDragDrop = Arg.IsFolderCustomMode;
                this.panelFooterUpDown.Visible = Arg.IsFolderCustomMode;
                NoChangedListViewSelectedIndex = false;
                this.skipEvent = false;
                // currentRootIndex stays -1 when the update calls did not set it.
                this.ChangedDesignSymbolCtrlSelectedIndexInvoked(currentRootIndex);

                // The background icon task is started only for the tree list, not for the
                // edit-mode list.
                if (!isEditMode)
                {
                    // スマートアイコンのイメージリスト作成スレッドを起動
                    this.OnReShowCtrl();
                }
            }
        }

        /// <summary>
        /// Nulling the token source after the wait means a second close, or a close with no task
        /// started, skips both the cancel and the wait.
        /// </summary>
        public override void OnClosingCtrl()
        {
            // 終了するスマートアイコンのイメージリスト作成スレッドを cancel する
            if (this.createTreeIconCancelTokenSource != null)
            {
                this.createTreeIconCancelTokenSource.Cancel();
                this.createTreeIconWaitHandle.WaitOne();        // スレッド内でキャンセルを受けて終了するのを待つ
                this.createTreeIconCancelTokenSource = null;
            }

            // サイズ等のパラメータ保存
            double percentage = (double)this.mainSplitContainer.SplitterDistance / (double)this.mainSplitContainer.Width;
            Application.Parameters.set_Double(this.Arg.ParametersKey + ".Splitter.1", percentage);

            Application.Parameters.set_Int32(Arg.ParametersKey + ".ViewIndex", valueBoxView.SelectedIndex);
            Application.Parameters.set_Boolean(Arg.ParametersKey + ".CheckHidden", checkBoxHidden.Checked);
            this.SaveAddUpData();
        }

        public override void OnReShowCtrl()
        {
            // A fresh auto-reset handle and cancellation source are created for each start.
            // OnClosingCtrl cancels through createTreeIconCancelTokenSource and waits on this
            // handle.
            this.createTreeIconWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

            // スマートアイコンのイメージリスト作成スレッドを起動
            Action<object> act = CreateIconTask;
            CancellationTokenSource ts = new CancellationTokenSource();
            this.createTreeIconCancelTokenSource = ts;
            CancellationToken tk = ts.Token;
            // The task receives 0 as its state object, and LongRunning asks the scheduler for a
            // dedicated thread.
            Task task = new Task(act, 0, TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Returns an empty provider when no symbol part is selected. Otherwise it copies the
        /// selected list part's ParametricValues and then applies the symbol part's
        /// "Param."-prefixed properties over them, so a key present in both takes the symbol part's
        /// value.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // 既存設計記号を読込
            var designSymbolPartsItem = GetSelectedSymbolPartsItem();
            if (designSymbolPartsItem == null)
            {
                return new SettingsProvider();
            }
            SettingsProvider param = new SettingsProvider();
            var item = GetPartsItem();
            if (item != null)
            {
                foreach (string key in item.ParametricValues.Keys)
                {
                    param.set_String(key, item.ParametricValues.GetValue(key));
                }
            }
            foreach (string entityKey in designSymbolPartsItem.GetPropertyKeys())
            {
                if (entityKey.StartsWith("Param."))
                {
                    string value = designSymbolPartsItem.GetPropertyValue(entityKey);
                    // Strips up to the first '.', so "Param.ElPowerBoard" becomes "ElPowerBoard"
                    // and "Param.A.B" becomes "A.B".
                    string key = entityKey.Substring(entityKey.IndexOf(".") + 1);
                    param.SetValue(key, value);
                }
            }

            // フォルダのクラス別の名称
            if (item != null && item.ParentFolder.ClassName == "Damper")
            {
                string key = "UsersCode";
                param.set_String(key, PartsName);
            }
            else if (item != null && item.ParentFolder.ClassName == "Header")
            {
                string key = "名称";
                param.set_String(key, PartsName);
            }
            else if (item != null && item.ParentFolder.ClassName == "Chamber")
            {
                param.set_String("Name", " ");
            }
            GC.KeepAlive(this);
            return param;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
        }

        /// <summary>
        /// Reads only the first selected row. It returns the third element of the row's Tag tuple,
        /// or null when nothing is selected or the Tag is not that tuple type.
        /// </summary>
        public override PartsItem GetPartsItem()
        {
            PartsItem selectedItem = null;
            if (this.listView.SelectedItems.Count != 0)
            {
                var itemList = this.listView.SelectedItems[0].Tag as Tuple<SpotPartsTreeItem, PartsItem, PartsItem>;
                if (itemList != null)
                {
                    selectedItem = itemList.Item3;
                }
            }
            GC.KeepAlive(this);
            return selectedItem;
        }

        public override PartsSpotInfo GetPartsSpotInfo()
        {
            // Starts from the folder's SpotInfo when the selected part has one, else from
            // DefaultInfo, then overrides fixed fields.
            var spotInfo = PartsSpotInfo.DefaultInfo;
            var item = GetPartsItem();
            if (item != null)
            {
                PartsFolder parentFolder = item.ParentFolder;
                if (parentFolder != null)
                {
                    if (parentFolder.SpotInfo != null)
                    {
                        spotInfo = item.ParentFolder.SpotInfo;
                    }
                }
            }

            if (spotInfo.PanelTypeHeight != 0)
            {
                spotInfo.PanelTypeHeight = 0;
            }
            spotInfo.PanelTypeSingle = 0;
            spotInfo.AlignmentKey = "B";
            spotInfo.AlignmentIndex = 0;
            spotInfo.PanelDefaultHeight = HeightType;
            var designSymbolPartsItem = GetSelectedSymbolPartsItem();
            if (designSymbolPartsItem != null)
            {
                // A true ElPowerBoard parameter on the symbol part switches the alignment to 3,
                // and the layer name comes from the symbol part's folder when that folder has spot
                // info.
                if (StringConvert.ToBoolean(designSymbolPartsItem.GetPropertyValue("Param.ElPowerBoard")))
                {
                    spotInfo.PanelTypeAlignment = 3;
                }
                var itemFolderSpotInfo = designSymbolPartsItem.ParentFolder.SpotInfo;
                if (itemFolderSpotInfo != null)
                {
                    spotInfo.LayerName = itemFolderSpotInfo.LayerName;
                }
            }
            GC.KeepAlive(this);
            return spotInfo;
        }

        /// <summary>
        /// Returns null when nothing is selected or when the folder class is not Machine or
        /// UserPart.
        /// </summary>
        public override SettingsProvider GetChainedItems()
        {
            var partsItem = GetPartsItem();
            if (partsItem == null)
            {
                return null;
            }
            var folderClassName = partsItem.ParentFolder.ClassName;
            if ((folderClassName != "Machine") && (folderClassName != "UserPart"))
            {
                GC.KeepAlive(this);
                return null;
            }

            List<string[]> itemStrings = Commands.Command.GetChainedItemStrings(partsItem);
            SettingsProvider chainedItems = new SettingsProvider();
            foreach (string[] str in itemStrings)
            {
                // Each chained-item entry maps its first string to its third; the second string is
                // not used.
                chainedItems.set_String(str[0], str[2]);
            }
            GC.KeepAlive(this);
            return chainedItems;
        }
    }
}
