/*
 * Global using directives for the whole project, followed by the parts of SpotPartsCtrlTree that
 * answer the placing command's queries about the current selection. Most members start from
 * GetPartsItem, which reads the selected list item, and then combine that part's folder SpotInfo,
 * the dialog's check boxes and radio buttons, and the shared Arg into a result. The static
 * SetEditDataLightPanel compares a light panel with one facility entity's properties. Each field
 * that differs is cleared and its key is recorded in Arg.EditCheckDataKeys, so repeated calls with
 * the same Arg never test that field again. GetRouteInfomationTextCreateData places a label just
 * outside an entity's bounding box, in view space.
 */
#region Global using directives
global using CTL = ValleLia.Forms.Controls;
global using ValleLia.Databases;
global using ValleLia.Forms.Controls;
global using ValleLia.Forms;
global using ValleLia.Math;
global using ValleLia.Tools;
global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Windows.Forms;
global using Application = ValleLia.Application;
global using Graphics = System.Drawing.Graphics;
#endregion
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Point = ValleLia.Math.Point;
using Size = System.Drawing.Size;
using View = ValleLia.Math.View;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts;

public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
{
    /// <summary>
    /// Each field is checked only while its key is absent from Arg.EditCheckDataKeys. If the
    /// panel's value differs from the entity's property, the field is set to null (AttachmentAngle
    /// to 0.0, emergency lighting to an indeterminate flag) and the key is added. Because the keys
    /// persist in Arg, a field that has differed once stays cleared through later calls with the
    /// same Arg. Example: the panel shows Name1 "A" and the entity holds "B", so Name1 becomes null
    /// and "Lp_Name1" is added.
    /// </summary>
    public static void SetEditDataLightPanel(SpotPartsCommandArg Arg, LightDistributionDataPanel lightPanel, FacilityEntity fEntity)
    {
        // fl may be null, and that decides which branch supplies the fallback values below.
        LightDistributionData fl = fEntity.GetLightDistributionData();
        if(!Arg.EditCheckDataKeys.Contains("Lp_Key"))
        {
            // The unique key has no light-data fallback, so an entity without "Lp_Key" compares as
            // "".
            if(lightPanel.UniqueKey != fEntity.GetPropertyValue("Lp_Key", ""))
            {
              lightPanel.UniqueKey = null;
              Arg.EditCheckDataKeys.Add("Lp_Key");
            }
        }
        // With light data present, each fallback comes from fl, so an entity that lacks the
        // property is compared with its own light data instead of with "".
        if(fl!=null)
        {
            if(!Arg.EditCheckDataKeys.Contains("Lp_H_Name"))
            {
                if(lightPanel.H_Name != fEntity.GetPropertyValue("Lp_H_Name", fl.H_Name))
                {
                  lightPanel.H_Name = null;
                  Arg.EditCheckDataKeys.Add("Lp_H_Name");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Name1"))
            {
                if(lightPanel.Name1 != fEntity.GetPropertyValue("Lp_Name1", fl.Name1))
                {
                  lightPanel.Name1 = null;
                  Arg.EditCheckDataKeys.Add("Lp_Name1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Flux1"))
            {
                // The number is turned into text with the parameterless ToString, which uses the
                // current culture. Example: a flux of 3200 becomes "3200" and is compared as a
                // string against Flux1String.
                double flux1 = fl.All_Lmp_Flux1;
                if(lightPanel.Flux1String != fEntity.GetPropertyValue("Lp_Flux1", flux1.ToString()))
                {
                  lightPanel.Flux1String = null;
                  Arg.EditCheckDataKeys.Add("Lp_Flux1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_N1"))
            {
                int n1 = fl.All_Lmp_N1;
                if(lightPanel.N1String != fEntity.GetPropertyValue("Lp_N1", n1.ToString()))
                {
                  lightPanel.N1String = null;
                  Arg.EditCheckDataKeys.Add("Lp_N1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Maint"))
            {
                double maint = fl.All_Maint;
                if(lightPanel.MaintString != fEntity.GetPropertyValue("Lp_Maint", maint.ToString()))
                {
                  lightPanel.MaintString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Maint");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Lamp_Color"))
            {
                double lampColor = fl.Lamp_Color;
                if(lightPanel.LampColorString != fEntity.GetPropertyValue("Lp_Lamp_Color", lampColor.ToString()))
                {
                  lightPanel.LampColorString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Lamp_Color");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Wat"))
            {
                double wat = fl.All_Wat;
                if(lightPanel.WatString != fEntity.GetPropertyValue("Lp_Wat", wat.ToString()))
                {
                  lightPanel.WatString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Wat");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_D"))
            {
                // SizeX, SizeY and SizeZ are the fallbacks for Lp_Sunpo_D, Lp_Sunpo_W and
                // Lp_Sunpo_H, in that order.
                double sizeX = fl.SizeX;
                if(lightPanel.SunpoDString != fEntity.GetPropertyValue("Lp_Sunpo_D", sizeX.ToString()))
                {
                  lightPanel.SunpoDString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_D");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_W"))
            {
                double sizeY = fl.SizeY;
                if(lightPanel.SunpoWString != fEntity.GetPropertyValue("Lp_Sunpo_W", sizeY.ToString()))
                {
                  lightPanel.SunpoWString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_W");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_H"))
            {
                double sizeZ = fl.SizeZ;
                if(lightPanel.SunpoHString != fEntity.GetPropertyValue("Lp_Sunpo_H", sizeZ.ToString()))
                {
                  lightPanel.SunpoHString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_H");
                }
            }
        }
        else
        {
            // Without light data, every fallback is "", so only stored properties can match the
            // panel.
            if(!Arg.EditCheckDataKeys.Contains("Lp_H_Name"))
            {
                if(lightPanel.H_Name != fEntity.GetPropertyValue("Lp_H_Name", ""))
                {
                  lightPanel.H_Name = null;
                  Arg.EditCheckDataKeys.Add("Lp_H_Name");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Name1"))
            {
                if(lightPanel.Name1 != fEntity.GetPropertyValue("Lp_Name1", ""))
                {
                  lightPanel.Name1 = null;
                  Arg.EditCheckDataKeys.Add("Lp_Name1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Flux1"))
            {
                if(lightPanel.Flux1String != fEntity.GetPropertyValue("Lp_Flux1", ""))
                {
                  lightPanel.Flux1String = null;
                  Arg.EditCheckDataKeys.Add("Lp_Flux1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_N1"))
            {
                if(lightPanel.N1String != fEntity.GetPropertyValue("Lp_N1", ""))
                {
                  lightPanel.N1String = null;
                  Arg.EditCheckDataKeys.Add("Lp_N1");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Maint"))
            {
                if(lightPanel.MaintString != fEntity.GetPropertyValue("Lp_Maint", ""))
                {
                  lightPanel.MaintString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Maint");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Lamp_Color"))
            {
                if(lightPanel.LampColorString != fEntity.GetPropertyValue("Lp_Lamp_Color", ""))
                {
                  lightPanel.LampColorString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Lamp_Color");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Wat"))
            {
                if(lightPanel.WatString != fEntity.GetPropertyValue("Lp_Wat", ""))
                {
                  lightPanel.WatString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Wat");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_D"))
            {
                if(lightPanel.SunpoDString != fEntity.GetPropertyValue("Lp_Sunpo_D", ""))
                {
                  lightPanel.SunpoDString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_D");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_W"))
            {
                if(lightPanel.SunpoWString != fEntity.GetPropertyValue("Lp_Sunpo_W", ""))
                {
                  lightPanel.SunpoWString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_W");
                }
            }
            if(!Arg.EditCheckDataKeys.Contains("Lp_Sunpo_H"))
            {
                if(lightPanel.SunpoHString != fEntity.GetPropertyValue("Lp_Sunpo_H", ""))
                {
                  lightPanel.SunpoHString = null;
                  Arg.EditCheckDataKeys.Add("Lp_Sunpo_H");
                }
            }
        }
        // Maker and ProtectData fall back to "" whether or not light data exists.
        if(!Arg.EditCheckDataKeys.Contains("Lp_Maker"))
        {
            if(lightPanel.Maker != fEntity.GetPropertyValue("Lp_Maker", ""))
            {
              lightPanel.Maker = null;
              Arg.EditCheckDataKeys.Add("Lp_Maker");
            }
        }
        if(!Arg.EditCheckDataKeys.Contains("Lp_ProtectData"))
        {
            if(lightPanel.ProtectDataString != fEntity.GetPropertyValue("Lp_ProtectData", ""))
            {
              lightPanel.ProtectDataString = null;
              Arg.EditCheckDataKeys.Add("Lp_ProtectData");
            }
        }
        // The utilization factor is not tracked in EditCheckDataKeys. It is rechecked on every
        // call while the panel still holds one. Once the entity's value fails to parse, the
        // panel's factor becomes null and later calls skip it.
        if(lightPanel.UtilFactor != null)
        {
            UtilizationFactor uf = UtilizationFactor.Parse(fEntity.GetPropertyValue("Lp_UtilFactor",""));
            if(uf != null)
            {
                lightPanel.UtilFactor.CheckDifferent(uf);
            }
            else
            {
                lightPanel.UtilFactor = null;
            }
        }
        if(!Arg.EditCheckDataKeys.Contains("AttachmentAngle"))
        {
            // This is an exact double comparison against the parsed property. On a difference the
            // angle is reset to 0.0 rather than null.
            if(lightPanel.AttachmentAngle != StringConvert.ToDouble(fEntity.GetPropertyValue("AttachmentAngle", "")))
            {
              lightPanel.AttachmentAngle = 0.0;
              Arg.EditCheckDataKeys.Add("AttachmentAngle");
            }
        }
        if(!Arg.EditCheckDataKeys.Contains("Lp_EmergencyLightingData"))
        {
            // The whole emergency lighting list is compared at once. A mismatch only marks the
            // panel indeterminate and leaves its contents unchanged.
            EmergencyLightingItemList list = fEntity.GetFullEmergencyLightingItemList(true);
            if(!lightPanel.IsEqual(list))
            {
              lightPanel.IndeterminateEmergencyLighting = true;
              Arg.EditCheckDataKeys.Add("Lp_EmergencyLightingData");
            }
        }
    }

    /// <summary>
    /// Stores the matrix in the shared Arg first, so that DrawPreviewImage, and later
    /// GetPreviewImage, use the new rotation.
    /// </summary>
    public override void SetRotateMatrix(Matrix matrix)
    {
        Arg.RotateMatrix = matrix;
        DrawPreviewImage();
    }

    public override PartsItem GetPartsItem()
    {
        // Null when no list item is selected. Most of the query methods below treat that as "no
        // part".
        PartsItem value = GetListPartsItem()?.PartsItem;
        return value;
    }

    /// <summary>
    /// The key the last-used values of the selected part are kept under: its full ID, with
    /// "\UserSharing" added for a shared user sheet, as the placing command reads them back
    /// (SpotPartsCreate.SavedSettingsAndSubsets.cs). Empty when no part is selected.
    /// </summary>
    private string PreviousItemID
    {
        get
        {
            PartsItem partsItem = GetPartsItem();
            if (partsItem == null)
                return "";
            // Both sharing sheet types get the suffix. Example: FullID "A\B" becomes
            // "A\B\UserSharing".
            if (Arg.DlgFileType == PartsSheetFileTypes.UserSharing || Arg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing)
                return partsItem.FullID + "\\UserSharing";
            return partsItem.FullID;
        }
    }

    public override PartsSpotInfo GetPartsSpotInfo()
    {
        // Falls back to PartsSpotInfo.DefaultInfo when no part is selected or its parent folder
        // has no SpotInfo. GC.KeepAlive keeps this control reachable until that point.
        PartsSpotInfo defaultInfo = PartsSpotInfo.DefaultInfo;
        PartsItem partsItem = GetPartsItem();
        if (partsItem != null)
        {
            PartsFolder parentFolder = partsItem.ParentFolder;
            if (parentFolder != null && parentFolder.SpotInfo != null)
            {
                defaultInfo = partsItem.ParentFolder.SpotInfo;
            }
        }
        GC.KeepAlive(this);
        return defaultInfo;
    }

    /// <summary>The folder's panel lets the size be changed (IsChangeSize's first condition).</summary>
    private bool ShowChangeSize
    {
        get { return GetPartsSpotInfo().PanelTypeSize > 0; }
    }

    /// <summary>The folder's panel lets single or double be chosen.</summary>
    private bool ShowChangeSingle
    {
        get { return GetPartsSpotInfo().PanelTypeSingle > 0; }
    }

    public override bool IsChangeSize()
    {
        PartsSpotInfo partsSpotInfo = GetPartsSpotInfo();
        bool result = false;
        // True only when the folder's panel allows a size change, the check box is ticked and the
        // command is not in edit mode.
        if (partsSpotInfo.PanelTypeSize > 0 && checkBoxChangeSize.Checked && !Arg.IsEdit) result = true;
        GC.KeepAlive(this);
        return result;
    }

    public override bool IsParametric()
    {
        // Returns false when no part is selected.
        PartsItem partsItem = GetPartsItem();
        if (partsItem == null)
        {
            return false;
        }
        bool result = partsItem.IsParametric;
        GC.KeepAlive(this);
        return result;
    }

    public override bool IsPartsRotate()
    {
        // Returns false when no part is selected, otherwise the part's own rotate flag.
        PartsItem partsItem = GetPartsItem();
        if (partsItem == null)
        {
            return false;
        }
        bool isPartsRotate = partsItem.IsPartsRotate;
        GC.KeepAlive(this);
        return isPartsRotate;
    }

    public override string GetNonAggregate()
    {
        // Returns a three-way string: "TRUE" for non-aggregate, "FALSE" for aggregate, and "" when
        // no part is selected or neither radio button is checked.
        if (GetPartsItem() == null)
        {
            return "";
        }
        if (radioButtonNonAggregate.Checked)
        {
            GC.KeepAlive(this);
            return "TRUE";
        }
        if (radioButtonAggregate.Checked)
        {
            GC.KeepAlive(this);
            return "FALSE";
        }
        return "";
    }

    public override SpotPartsCommandArg.SingleTypes GetSingleType()
    {
        // Returns None when the folder's panel offers no single or double choice. Otherwise an
        // unchecked Single button means Double.
        PartsSpotInfo partsSpotInfo = GetPartsSpotInfo();
        SpotPartsCommandArg.SingleTypes result;
        if (partsSpotInfo.PanelTypeSingle > 0)
        {
            if (radioButtonSingle.Checked)
            {
                GC.KeepAlive(this);
                result = SpotPartsCommandArg.SingleTypes.Single;
            }
            else
            {
                result = SpotPartsCommandArg.SingleTypes.Double;
            }
        }
        else
        {
            result = SpotPartsCommandArg.SingleTypes.None;
        }
        return result;
    }

    public override StringCollection IsValid()
    {
        // Collects every message rather than stopping at the first one: a missing-part error plus
        // each tab page's own errors. The message says that no part is selected.
        StringCollection errs = new StringCollection();
        if (GetPartsItem() == null)
        {
            errs.Add("部材が選択されていません。");
        }
        ISpotPartsCtrlTreeTabPage[] spotPartsCtrlTreeTabPages = GetSpotPartsCtrlTreeTabPages();
        int firstIndex = 0;
        // The length check guards the do-while loop, which would otherwise read index 0 of an
        // empty array.
        if (spotPartsCtrlTreeTabPages.Length > 0)
        {
            ISpotPartsCtrlTreeTabPage[] array = spotPartsCtrlTreeTabPages;
            int i = firstIndex;
            do
            {
                StringCollection st = array[i].IsValid();
                errs.AddRange(st);
                i++;
            }
            while (i < array.Length);
        }
        GC.KeepAlive(this);
        return errs;
    }

    public override void PartsEditModeChanged()
    {
        // Resets the drag index to -1 and rebuilds the view from the selected folder, so the tree
        // reflects the new edit mode.
        dragIndexItem = -1;
        SpotPartsTree selectTreeFolder = GetSelectTreeFolder();
        if (selectTreeFolder != null)
        {
            SetTreeFolder(selectTreeFolder);
        }
    }

    public override Image GetPreviewImage(int w, int h)
    {
        PartsItem partsItem = GetPartsItem();
        if (partsItem == null)
        {
            // Returns null when no part is selected.
            return null;
        }
        // The rotation set through SetRotateMatrix is applied together with defaulMatrix. Their
        // order matters, since matrix products do not commute.
        Matrix matrix = Arg.RotateMatrix * defaulMatrix;
        SettingsProvider spotPartsParametersPreview = GetSpotPartsParametersPreview();
        Size size = new Size(w, h);
        // A zero view and a ViewScale of 0.0 are passed, with a transparent background and no base
        // point. How these are interpreted is up to CreatePreviewBitmap.
        View view = new View(0.0, 0.0, 0.0);
        PreviewBitmapArg previewBitmapArg = new PreviewBitmapArg();
        previewBitmapArg.View = view;
        previewBitmapArg.ViewScale = 0.0;
        previewBitmapArg.BitmapSize = size;
        Color backColor = Color.Transparent;
        previewBitmapArg.BackColor = backColor;
        previewBitmapArg.Hidden = checkBoxHidden.Checked;
        previewBitmapArg.ShowBasepoint = false;
        PreviewBitmapPartsItemArg previewBitmapPartsItemArg = new PreviewBitmapPartsItemArg();
        previewBitmapPartsItemArg.Matrix = matrix;
        previewBitmapPartsItemArg.Params = spotPartsParametersPreview;
        previewBitmapPartsItemArg.Paint = true;
        bool single;
        // Only Single gives true, so None and Double both draw the preview as not single.
        if (GetSingleType() == SpotPartsCommandArg.SingleTypes.Single)
            single = true;
        else
            single = false;
        previewBitmapPartsItemArg.Single = single;
        previewBitmapPartsItemArg.ShowNo = false;
        Bitmap result = Arg.Command.CreatePreviewBitmap(partsItem, previewBitmapArg, previewBitmapPartsItemArg);
        GC.KeepAlive(this);
        return result;
    }

    public override string GetTreeFolderFullPath()
    {
        // Returns the full path of the selected list or folder, or "" when nothing is selected.
        SpotPartsTree selectTreeListOrFolder = GetSelectTreeListOrFolder();
        if (selectTreeListOrFolder != null)
        {
            string fullPath = selectTreeListOrFolder.FullPath;
            GC.KeepAlive(this);
            return fullPath;
        }
        GC.KeepAlive(this);
        return "";
    }

    public override void GetSpotPartsCreateArg(SpotPartsCreateArg arg)
    {
        // Fills arg only for a machine dialog whose selected part is in the machine category. In
        // every other case arg is left untouched.
        if (!Arg.IsMachineDlg)
        {
            GC.KeepAlive(this);
            return;
        }
        PartsItem partsItem = GetPartsItem();
        if (partsItem == null)
        {
            return;
        }
        if (!partsItem.IsMachineCategory)
        {
            GC.KeepAlive(this);
            return;
        }
        // The group key defaults to "Etc" when nothing valid is selected or the item is not an
        // AggregateInfosGroup. Example: a SelectedIndex of -1 keeps "Etc".
        int selectedIndex = comboBoxGroupType.SelectedIndex;
        string text = "Etc";
        if (0 <= selectedIndex && selectedIndex < comboBoxGroupType.Items.Count)
        {
            AggregateInfosGroup aggregateInfosGroup = comboBoxGroupType.Items[selectedIndex] as AggregateInfosGroup;
            if (aggregateInfosGroup != null)
            {
                text = aggregateInfosGroup.Key;
            }
        }
        arg.ElBoard = AggregateData.IsElBoardKey(text);
        // Symbol ratios are copied only for a single-paper symbol part. The H ratio is copied as
        // well only when the symbol is sized by width and height.
        if (partsItem.IsUseSymbolRatioByViewScaleEntityType() && partsItem.IsSingleExist)
        {
            PartsItem symbolPartsItem = GetSymbolPartsItem(partsItem);
            if (symbolPartsItem != null && symbolPartsItem.SinglePaperMode)
            {
                if (symbolPartsItem.IsDesignSymbolSizeWH())
                {
                    arg.SymbolRatioByViewScale = symbolRatioByViewScale;
                    arg.SymbolRatioByViewScaleH = symbolRatioByViewScaleH;
                }
                else
                {
                    arg.SymbolRatioByViewScale = symbolRatioByViewScale;
                }
            }
        }
        // For luminaires, the light data is loaded by the panel's UniqueKey. Single and Set sheets
        // read from the path in the sharing settings, and other sheet types use the common path.
        if (text == "Luminaire")
        {
            string standardLuminousPlanner = Directories.Parts.CommonLuminousPlanner;
            ValleLia.Databases.PartsSheetFileTypes dlgFileType = Arg.DlgFileType;
            if (dlgFileType == ValleLia.Databases.PartsSheetFileTypes.Single || dlgFileType == ValleLia.Databases.PartsSheetFileTypes.Set)
            {
                standardLuminousPlanner = Application.SharingSettings.FullPathLuminousPlanner;
            }
            arg.LightDistributionData = Arg.LoadLightDatas.GetLightDistributionDataFromFile(Directories.Parts.GetProgramLuminousPlannerStandard(Arg.SelectedLanguage), standardLuminousPlanner, lightPanel.UniqueKey, Arg.SelectedLanguage);
        }
        GC.KeepAlive(this);
    }

    public override void SetArgDefault()
    {
        // If no folder is selected, the command's selected tree list is used. If both are null,
        // the tree ID stays null.
        SpotPartsTree spotPartsTree = GetSelectTreeFolder();
        if (spotPartsTree == null)
        {
            spotPartsTree = Arg.SelectTreeList;
        }
        string treeUpFolderID = null;
        if (spotPartsTree != null)
        {
            treeUpFolderID = spotPartsTree.FullPath;
        }
        string text = "";
        string partsFullID = text;
        string upFolderID = text;
        SpotPartsCtrlTree.ListPartsItem listPartsItem = GetListPartsItem();
        if (listPartsItem != null)
        {
            partsFullID = listPartsItem.PartsItem.PartsID.FullID;
            upFolderID = listPartsItem.PartsID.FullID;
            // When the list entry's ID equals the part's own ID, no separate upper folder is
            // recorded. Example: both are "X", so upFolderID becomes "".
            if (partsFullID == upFolderID)
            {
                upFolderID = "";
            }
        }
        Arg.SetDefault(treeUpFolderID, partsFullID, upFolderID);
        GC.KeepAlive(this);
    }

    public override void ClearBeforeSelect()
    {
        // Forgets the remembered folder, tree and part selection IDs.
        bfSelTreeFolderID = "";
        bfSelFolderID = "";
        bfSelPartsID = "";
    }

    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
        // Each control is registered with a group number. The name and number text boxes are added
        // to groups 0, 2, 3 and 4, so they appear in every group listed here.
        list.Add(dataGridViewParam, 0);
        list.Add(textBoxPartsName, 0);
        list.Add(textBoxPartsNo, 0);
        list.Add(textBoxPartsCode, 2);
        list.Add(textBoxPartsSubCode, 2);
        list.Add(dataGridViewProperty, 2);
        list.Add(dataGridViewChain, 2);
        list.Add(textBoxPartsName, 2);
        list.Add(textBoxPartsNo, 2);
        list.Add(comboBoxGroup1, 3);
        list.Add(comboBoxGroup2, 3);
        list.Add(comboBoxGroup3, 3);
        list.Add(textBoxPartsName, 3);
        list.Add(textBoxPartsNo, 3);
        list.Add(valueBoxElExtraLength, 4);
        list.Add(valueBoxElLoadCapacityKW, 4);
        list.Add(valueBoxElLoadCapacityVA, 4);
        list.Add(valueBoxElPhase, 4);
        list.Add(valueBoxElVoltage, 4);
        list.Add(valueBoxElOpeRatedCurrent, 4);
        list.Add(valueBoxElOpeMaxCurrent, 4);
        list.Add(valueBoxElConstructionSection, 4);
        list.Add(valueBoxElStartMethod, 4);
        list.Add(textBoxPartsName, 4);
        list.Add(textBoxPartsNo, 4);
        GC.KeepAlive(this);
    }

    public override void SetLibraryMsg()
    {
        // The menu texts change only when a sharing library is selected. Otherwise they keep their
        // existing text.
        if (Application.SharingSettings.SelectedSharingLibrary)
        {
            string text = "ライブラリに登録";
            ValleLia.Databases.PartsSheetFileTypes dlgFileType = Arg.DlgFileType;
            bool isPartSheetDialog;
            // The parts-sheet dialogs are the local and non-local Single and Set types.
            if (dlgFileType != ValleLia.Databases.PartsSheetFileTypes.SingleLocal && dlgFileType != ValleLia.Databases.PartsSheetFileTypes.Single && dlgFileType != ValleLia.Databases.PartsSheetFileTypes.SetLocal && dlgFileType != ValleLia.Databases.PartsSheetFileTypes.Set)
            {
                isPartSheetDialog = false;
            }
            else
            {
                isPartSheetDialog = true;
            }
            // For other dialogs, "shared" depends only on the library sharing mode. Parts-sheet
            // dialogs also need parts sharing to be on. The base text means registering in the
            // library, and the suffixes mean shared or local.
            if (!isPartSheetDialog)
            {
                if (Application.SharingSettings.SharingModeLibrary)
                {
                    text += "（共有）";
                }
                else
                {
                    text += "（ローカル）";
                }
            }
            else if (Application.SharingSettings.SharingModeLibrary && Application.SharingSettings.SharingModeParts)
            {
                text += "（共有）";
            }
            else
            {
                text += "（ローカル）";
            }
            toolStripMenuItemList.Text = text;
            toolStripMenuDirShortcut.Text = text;
            toolStripMenuDirShortcut2.Text = text;
            toolStripMenuItemShortcut.Text = text;
            toolStripMenuItemShortcut2.Text = text;
        }
        GC.KeepAlive(this);
    }

    public override bool GetRouteInfomationTextCreateData(Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg)
    {
        // Returns false for any entity that is not a FacilityEntity.
        if (!(entity is FacilityEntity facilityEntity))
        {
            return false;
        }
        Matrix identity = Matrix.Identity;
        Matrix identity2 = Matrix.Identity;
        double viewScale = 1.0;
        // Without a viewport, identity matrices and a scale of 1.0 are used.
        if (viewport != null)
        {
            identity = viewport.TransformMatrix;
            identity2 = viewport.TransformReverseMatrix;
            viewScale = viewport.Scale;
        }
        Box boundingBox = facilityEntity.GetBoundingBox(viewport);
        // The direction runs from the box center to the base point, taken in view space with Z
        // dropped. If the two points coincide, the Y axis is used instead.
        Point point = facilityEntity.BasePoint - boundingBox.Center;
        point *= identity;
        point.Z = 0.0;
        Point yVector;
        if (point.IsNear())
        {
            yVector = Point.YVector;
        }
        else
        {
            yVector = point.UnitVector();
        }
        // The direction is mapped back to model space so it can be intersected with the
        // model-space bounding box.
        yVector *= identity2;
        PointArray crossPoints = boundingBox.GetCrossPoints(boundingBox.Center, yVector);
        // The line through the center must cross the box at exactly two points, otherwise no text
        // data is produced.
        if (crossPoints.Count != 2)
        {
            GC.KeepAlive(this);
            return false;
        }
        // The default value is overwritten in both branches below.
        Point v2 = default(Point);
        Point p = crossPoints[0] - boundingBox.Center;
        // Picks the crossing on the positive side of the direction and pushes the offset
        // 3/viewScale beyond it. Example: a scale of 1 gives 3 units and a scale of 0.5 gives 6,
        // so the gap stays constant on screen.
        if (p.ComponentsOfVector(yVector) >= 0.0)
        {
            Point v3 = yVector * (3.0 / viewScale);
            v2 = crossPoints[0] - boundingBox.Center + v3;
        }
        else
        {
            Point v4 = yVector * (3.0 / viewScale);
            v2 = crossPoints[1] - boundingBox.Center + v4;
        }
        ValleLia.Drawing.Text.Alignment baseAlignment = ValleLia.Drawing.Text.Alignment.Right;
        Point p2 = yVector * identity;
        // The alignment comes from the direction's angle in view space, normalized to 0–360. Near
        // 90 gives Bottom and near 270 gives Top. The bands around 0 and 360 give Right, with a
        // 0.001 tolerance. Anything strictly between 90 and 270 gives Left. Example: 45 gives
        // Right and 180 gives Left.
        double directionAngle = Angle.Revise360(p2.AngleXY());
        if (Angle.IsNear(directionAngle, 90.0))
        {
            baseAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
        }
        else if (Angle.IsNear(directionAngle, 270.0))
        {
            baseAlignment = ValleLia.Drawing.Text.Alignment.Top;
        }
        else if ((-0.001 <= directionAngle && directionAngle < 90.001) || (269.999 < directionAngle && directionAngle <= 360.001))
        {
            baseAlignment = ValleLia.Drawing.Text.Alignment.Right;
        }
        else if (90.0 < directionAngle && directionAngle < 270.0)
        {
            baseAlignment = ValleLia.Drawing.Text.Alignment.Left;
        }
        arg.Offset = v2;
        // Normal and Vector are the view's Z and X axes mapped into model space, so the text lies
        // flat in the view.
        Point v5 = Point.ZVector * identity2;
        arg.Normal = v5;
        Point v6 = Point.XVector * identity2;
        arg.Vector = v6;
        arg.BaseAlignment = baseAlignment;
        arg.FormatType = "Machine";
        string text = "{#/Link#}";
        // The format is a fixed template. It ends with the "名称" property name followed by the
        // closing link tag held in text.
        arg.StringFormat = "{#Link#}:{#EntityID/#}:Parts.名称::" + "名称" + text;
        arg.Tentative = true;
        arg.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Direction;
        GC.KeepAlive(this);
        return true;
    }

    public override string GetIfc4EntityClass()
    {
        // Returns null when no part is selected or the part has no "Ifc4.0EntityClass" property.
        PartsItem partsItem = GetPartsItem();
        if (partsItem == null)
        {
            return null;
        }
        string result = null;
        if (partsItem.TryGetPropertyValue("Ifc4.0EntityClass", ref result))
        {
            GC.KeepAlive(this);
            return result;
        }
        return null;
    }

    public override Dictionary<string, StemLinkProperties.PropertyLinkStemCode> GetStemLinkProperties()
    {
        // Returns the same dictionary instance that Arg holds, so any change made by the caller
        // also changes Arg.
        return Arg.StemLinkProperties;
    }
}
