/*
 * Edits or resets the parts assigned to the facility entities selected in a drawing.
 * OnCommandStatus and OnInitialize both group the selection by parts folder ID and pick a base
 * entity, whose tree item, sheet info and language seed a SpotPartsCommandArg. OnStart then either
 * runs a reset check dialog, or loops on SpotPartsCreateDialog and applies its result through
 * ChangeParts. Changes go to the whole selection in one call, or group by group along the
 * fitting-replace path, which can widen the targets to matching entities in the drawing.
 * OnInitialize must run first, because editMode, Arg and entitiesForFittingReplace are set there.
 */
namespace ValleLia.Commands.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using ValleLia.Databases;
    using ValleLia.Entities;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Math;
    using ValleLia.Tools;
    using ValleLia.Drawing;
    using Application = ValleLia.Application;

    public class SpotPartsEdit : Command
    {
        /// <summary>
        /// Mode resolved from the fourth command token in OnInitialize. OnInitialize may narrow it
        /// to EditParts or EditSymbol, and later steps branch on it to decide which of the parts
        /// item and the design-symbol item they change.
        /// </summary>
        private SpotPartsCommandArg.SpotPartsModes editMode;
        /// <summary>
        /// Created in OnStart only when the command is not in reset mode. ShowDialog,
        /// ShowDialog_ChangeParts and the fitting helpers read the user's choices from it, so none
        /// of them may run in reset mode.
        /// </summary>
        private SpotPartsCreateDialog dialog;
        /// <summary>
        /// Set when the dialog closes for a drawing measurement. OnRestart checks it so the dialog
        /// comes back once the measure command hands control back.
        /// </summary>
        private bool retryShowDlg;
        private bool enabledLanguage;
        /// <summary>
        /// Selected facility entities keyed by PartsFolderFullID. OnInitialize sets it to null when
        /// the selection does not qualify for fitting replace, and ChangeParts uses that null to
        /// choose the plain path over the group-by-group path.
        /// </summary>
        private Dictionary<string, List<FacilityEntity>> entitiesForFittingReplace;
        /// <summary>
        /// True when the command token began with "Reset". OnStart then runs ResetParts instead of
        /// showing the edit dialog.
        /// </summary>
        private bool isResetMode;

        /// <summary>
        /// Built in OnInitialize and read by every later step. It holds the base entity, the
        /// entities to edit, the dialog defaults, the parameters and the check keys that
        /// ChangeParts_ChangeFittings_ForDamperOrAirVolume updates.
        /// </summary>
        public SpotPartsCommandArg Arg;

        public SpotPartsEdit()
        {
            EnabledUpdateAutoWiringHiddenLine = true;
        }

        #region Command

        /// <summary>
        /// Maps the optional mode token to a SpotPartsModes value. "ResetParts" has "Reset"
        /// replaced by "Edit", giving EditParts, and raises the reset flag. "Symbol" is prefixed to
        /// "EditSymbol". A null or empty token means EditAll.
        /// </summary>
        private static SpotPartsCommandArg.SpotPartsModes GetEditMode(string cmd3, ref bool isResetMode)
        {
            SpotPartsCommandArg.SpotPartsModes result;
            if (!String.IsNullOrEmpty(cmd3))
            {
                // The flag is only ever set to true here and never cleared, so callers must pass a
                // variable that starts as false.
                if (cmd3.StartsWith("Reset"))
                {
                    isResetMode = true;
                    // Replace changes every occurrence of "Reset", not only the leading one,
                    // before the text is parsed as an enum name.
                    result = StringConvert.ToEnum<SpotPartsCommandArg.SpotPartsModes>(cmd3.Replace("Reset", "Edit"));
                }
                else
                {
                    result = StringConvert.ToEnum<SpotPartsCommandArg.SpotPartsModes>("Edit" + cmd3);
                }
            }
            else
            {
                result = SpotPartsCommandArg.SpotPartsModes.EditAll;
            }
            return result;
        }

        /// <summary>
        /// Overload for callers that do not need the reset flag; a throwaway local absorbs it.
        /// </summary>
        private static SpotPartsCommandArg.SpotPartsModes GetEditMode(string cmd3)
        {
            var isResetMode = false;
            return GetEditMode(cmd3, ref isResetMode);
        }

        /// <summary>
        /// Fills the command's menu status without changing any state. It runs the same grouping
        /// and base-entity search as OnInitialize, with no drawing surface, and enables the command
        /// only when that search succeeds and, in reset mode, when the selection holds a suitable
        /// machine or user part.
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, string cmd3, CommandStatus status)
        {
            SpotPartsTreeItem treeItem = null;
            PartsSheetInfo sheetInfo = null;

            status.Exists = true;
            var dic = new Dictionary<string, List<FacilityEntity>>();
            SetEditTargetEntity(selectEntity, dic);
            var isResetMode = false;
            var editMode = GetEditMode(cmd3, ref isResetMode);
            treeItem = null;
            sheetInfo = null;
            var language = Application.SpotPartsTreeDefaultLanguage;
            var isMixiedSelect = false;
            var entity = GetEditBaseEntity(editMode, dic, null, ref treeItem, ref sheetInfo, ref language, ref isMixiedSelect);
            // Reset mode starts disabled and is switched on only by the type checks below.
            if (isResetMode)
            {
                status.Enabled = false;
                if (entity != null)
                {
                    if (editMode == SpotPartsCommandArg.SpotPartsModes.EditParts)
                    {
                        // In EditParts reset, only the base entity's type counts: it must be a
                        // Machine or a UserPart.
                        if (typeof(Machine).IsInstanceOfType(entity) || typeof(UserPart).IsInstanceOfType(entity))
                        {
                            status.Enabled = true;
                        }
                    }
                    else
                    {
                        var isMachineMix = false;
                        // In the other reset modes, the selection enables the command only if it
                        // has at least one Machine or UserPart that is a design symbol and not a
                        // compatible one, and none that is not a design symbol. One
                        // non-design-symbol machine disables the command, whether it comes before
                        // or after a qualifying one. Non-facility entries cast to null, and
                        // IsInstanceOfType returns false for null, so they are skipped.
                        for (var i = 0; i < selectEntity.Count; i++)
                        {
                            var fEntity = selectEntity[i].Entity as FacilityEntity;
                            if (typeof(Machine).IsInstanceOfType(fEntity) || typeof(UserPart).IsInstanceOfType(fEntity))
                            {
                                if (!fEntity.IsDesignSymbol())
                                {
                                    isMachineMix = true;
                                    status.Enabled = false;
                                }
                                else if (!isMachineMix && !fEntity.IsCompatibleDesignSymbol())
                                {
                                    status.Enabled = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside reset mode, the command is available whenever a base entity could be
                // chosen.
                status.Enabled = entity != null;
            }
            // No facility entity in the selection means nothing to edit, whatever was decided
            // above.
            if (dic.Count == 0)
            {
                status.Enabled = false;
            }
        }
        /// <summary>
        /// Sets up the command from the selection. It returns false when nothing can be edited: an
        /// empty selection, no base entity, mixed design-symbol state or tree lists in fitting
        /// replace, no Arg, or no tree dialog. On success Arg is complete, and
        /// entitiesForFittingReplace is either the grouped selection or null.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            SpotPartsTreeItem treeItem = null;
            PartsSheetInfo sheetInfo = null;

            if ((selectEntity != null) && (selectEntity.Count > 0))
            {
                var cmd3 = "";
                // Tokens 0 to 2 name the command; the optional fourth token selects the mode, for
                // example "Parts", "Symbol" or "ResetParts".
                if (cmd.Length > 3)
                {
                    cmd3 = cmd[3];
                }
                editMode = GetEditMode(cmd3, ref isResetMode);
                var dic = new Dictionary<string, List<FacilityEntity>>();
                // The field and the local share one dictionary, so SetEditTargetEntity fills both.
                // Nulling the field later leaves the local intact.
                entitiesForFittingReplace = dic;
                SetEditTargetEntity(selectEntity, dic);

                var viewport = CurrentViewport;
                treeItem = null;
                sheetInfo = null;
                var language = Application.SpotPartsTreeDefaultLanguage;
                var isMixiedSelect = false;
                var entity = GetEditBaseEntity(editMode, entitiesForFittingReplace, viewport, ref treeItem, ref sheetInfo, ref language, ref isMixiedSelect);
                if (entity == null)
                {
                    // GC.KeepAlive(this) keeps the command object reachable up to this call. It
                    // does not affect the result, and the same call precedes many returns below.
                    GC.KeepAlive(this);
                    return false;
                }

                if (treeItem != null)
                {
                    // An edit-locked tree list keeps fitting replace only for dampers and
                    // air-volume entities. Those two are the types served by the list-lock path in
                    // ChangeParts_ChangeFittings_ForDamperOrAirVolume.
                    if ((treeItem.Parent.IsEditLock()) && (entity.EntityType != "Facility.Damper.Damper") && (!entity.EntityType.StartsWith("Facility.AirVolume.")))
                    {
                        entitiesForFittingReplace = null;
                    }
                    // Fitting replace applies only when the base tree item's parent dialog path
                    // starts with one of these three category prefixes. Any other path, or no tree
                    // item at all, falls back to editing the selection as one set.
                    if ((treeItem != null) &&
                        ((treeItem.Parent.ParentTreeDialog.FullPath.StartsWith("配管[部材]")) ||
                         (treeItem.Parent.ParentTreeDialog.FullPath.StartsWith("ダクト[部材]")) ||
                         (treeItem.Parent.ParentTreeDialog.FullPath.StartsWith("電気[部材]"))))
                    {
                        ;
                    }
                    else
                    {
                        entitiesForFittingReplace = null;
                    }
                }
                else
                {
                    entitiesForFittingReplace = null;
                }
                // A selection that mixes different parts items also falls back to the single-set
                // path.
                if (isMixiedSelect)
                {
                    entitiesForFittingReplace = null;
                }
                // Single-set path: every selected facility entity is edited together, based on the
                // chosen entity.
                if (entitiesForFittingReplace == null)
                {
                    // A user part in shared-parts mode resets the sharing state first, when the
                    // settings say the parts must be re-read.
                    if ((entity is UserPart) && (Application.SharingSettings.EnabledSharingParts) && (Application.SharingSettings.IsNeedReadParts()))
                    {
                        Application.ResetSpotPartsSharing();
                    }

                    // のっぺらぼうのシンボル表現で必ず編集へ
                    if ((editMode == SpotPartsCommandArg.SpotPartsModes.EditAll) &&
                        (entity.IsDesignSymbol()) &&
                        (viewport != null) &&
                        (!entity.canSingleDepiction(viewport)))
                    {
                        // EditAll on a design symbol that cannot be drawn on its own in this
                        // viewport is switched to parts editing. GetEditPartsItem makes the same
                        // canSingleDepiction test.
                        editMode = SpotPartsCommandArg.SpotPartsModes.EditParts;
                    }

                    // Arg receives the whole selection in selection order, not the folder groups,
                    // skipping entities that are not facility entities.
                    List<FacilityEntity> fEntities = new List<FacilityEntity>();
                    for (int i = 0; i < selectEntity.Count; i++)
                    {
                        FacilityEntity fEntity = selectEntity[i].Entity as FacilityEntity;
                        if (fEntity != null)
                        {
                            fEntities.Add(fEntity);
                        }
                    }
                    Arg = GetSpotPartsCommandArg(editMode, entity, fEntities, viewport, treeItem, sheetInfo, language, isMixiedSelect);
                }
                else
                {
                    // Fitting-replace path. It always starts in parts mode, and may switch to
                    // symbol mode only when the selection spans more than one folder group.
                    editMode = SpotPartsCommandArg.SpotPartsModes.EditParts;
                    // With two or more groups, every entity must share the base entity's
                    // design-symbol state; otherwise the command does not start.
                    if (entitiesForFittingReplace.Count > 1)
                    {
                        var isForDs = entity.IsDesignSymbol();
                        foreach (var fffKey in entitiesForFittingReplace.Keys)
                        {
                            var entitiesForFitting = entitiesForFittingReplace[fffKey];
                            for (var i = 0; i < entitiesForFitting.Count; i++)
                            {
                                if (isForDs != entitiesForFitting[i].IsDesignSymbol())
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        // For design symbols, each entity's system tree item, found by its folder
                        // ID and sub key, must belong to the same tree list as the base tree item.
                        // The language variable is overwritten on each pass.
                        if (isForDs)
                        {
                            foreach (var fffKey in entitiesForFittingReplace.Keys)
                            {
                                var entitiesForFitting = entitiesForFittingReplace[fffKey];
                                for (var i = 0; i < entitiesForFitting.Count; i++)
                                {
                                    if (entitiesForFitting[i].IsDesignSymbol())
                                    {
                                        var keysForFitting = GetSubKey(entitiesForFitting[i]);
                                        var partsItem = entitiesForFitting[i].GetPartsItem();
                                        language = PartsID.GetPartsLanguage(partsItem.SheetID);
                                        var treeItemF = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsItem.FolderFullID, keysForFitting);
                                        if (treeItemF.Parent.ParentTreeList != treeItem.Parent.ParentTreeList)
                                        {
                                            GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                }
                            }
                            editMode = SpotPartsCommandArg.SpotPartsModes.EditSymbol;
                        }
                    }
                    // Arg receives only the base entity's group. The other groups stay in
                    // entitiesForFittingReplace and are still edited by
                    // ChangeParts_ChangeFittings. The key exists because the base entity came from
                    // this dictionary.
                    Arg = GetSpotPartsCommandArg(editMode, entity, entitiesForFittingReplace[entity.PartsFolderFullID], CurrentViewport, treeItem, sheetInfo, language, isMixiedSelect);
                    // For a locked list of dampers or air-volume entities, the dialog starts from
                    // parameters merged across the group, with keys whose values differ flagged by
                    // a "_Empty" suffix.
                    if ((Arg != null) && (Arg.EditListLock))
                    {
                        if ((Arg.EditSelectEntityBase.EntityType == "Facility.Damper.Damper") || (Arg.EditSelectEntityBase.EntityType.StartsWith("Facility.AirVolume.")))
                        {
                            Arg.PartsParameters = GetEditListLockPartsParameters(entitiesForFittingReplace[entity.PartsFolderFullID]);
                        }
                    }
                }
                // GetSpotPartsCommandArg returns null when the base entity has no parts folder;
                // the command then does not start.
                if (Arg == null)
                {
                    return false;
                }
                // Arg keeps a reference back to the command, and its exchange-name settings come
                // from the current document's settings.
                Arg.Command = this;
                Arg.ExchangeNameSettings.Load(DocumentSettings);
                // Without a selected tree dialog, the command arguments are joined with " . " into
                // an error message and the command does not start.
                if (Arg.SelectTreeDialog == null)
                {
                    string args2 = "";
                    for (var i = 0; i < args.Length; i++)
                    {	// ココへ入ったら、バグ
                        args2 = args2 + " . " + args[i];
                    }
                    var nl = "\n";
                    Application.MessageBox.Show("コマンドの起動に失敗しました。" + nl + args2, Name);
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }
        }
        /// <summary>
        /// Runs after a successful OnInitialize. Reset mode finishes at once: it flushes the entity
        /// updates when any entity changed, cancels them otherwise, and ends the command. Edit mode
        /// opens the parts dialog.
        /// </summary>
        public override void OnStart()
        {
            if (isResetMode)
            {
                if (ResetParts(Arg.EditSelectEntities))
                {
                    FlushUpdateEntities();
                }
                else
                {
                    CancelUpdateEntities();
                }
                CommandEnd();
            }
            else
            {
                // The dialog gets Arg before OnInitialize, and its saved window size is restored
                // under the same key that ShowDialog saves it to.
                dialog = new SpotPartsCreateDialog();
                dialog.Arg = Arg;
                Application.Parameters.GetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", dialog);
                dialog.OnInitialize();
                dialog.SetRotateMatrix(Arg.RotateMatrix);
                // ShowDialog returns false only when the user cancels the check dialog in
                // ShowDialog_ChangeParts. The loop then shows the parts dialog again. Every other
                // outcome returns true and leaves the loop.
                while (!ShowDialog(this, null))
                {
                }
            }
        }
        /// <summary>
        /// Saves Arg's values for the next run whenever OnInitialize got far enough to build it,
        /// and always finishes the shared-parts settings.
        /// </summary>
        public override void OnEnd()
        {
            var arg = Arg;
            if (arg != null)
            {
                arg.SavePreviousValues();
            }
            Application.SharingSettings.FinallyParts();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Called when the command resumes, for example after the measure command started by
        /// ShowDialog. The flag is cleared before showing, so a second measurement sets it again
        /// for the next restart.
        /// </summary>
        public override void OnRestart()
        {
            if (retryShowDlg)
            {
                retryShowDlg = false;
                while (!ShowDialog(this, null))
                {
                }
            }
        }

        /// <summary>
        /// Collects the dialog's current choices into a new SpotPartsCreateArg. The rotation comes
        /// from Arg rather than the dialog, and the view matrix is fixed to identity.
        /// </summary>
        private SpotPartsCreateArg GetSpotPartsCreateArg()
        {
            SpotPartsCreateArg createArg = new SpotPartsCreateArg();

            createArg.ID = ID;
            createArg.PartsItem = dialog.GetPartsItem();
            createArg.SpotInfo = dialog.GetPartsSpotInfo();
            createArg.Parameter = dialog.GetSpotPartsParameters();
            createArg.ChainedItems = dialog.GetChainedItems();
            createArg.Properties = dialog.GetProperties();
            createArg.PartsCode = dialog.GetPartsCode();
            createArg.PartsSubCode = dialog.GetPartsSubCode();
            createArg.IsChangeSize = dialog.IsChangeSize();
            createArg.SingleType = dialog.GetSingleType();
            createArg.NonAggregate = dialog.GetNonAggregate();
            createArg.DefaultMatrix = dialog.GetDefaultMatrix();
            createArg.RotateMatrix = Arg.RotateMatrix;
            createArg.ViewMatrix = Matrix.Identity;
            createArg.IsParametric = dialog.IsParametric();
            createArg.IsPartsRotate = dialog.IsPartsRotate();
            createArg.IsConnectMode = dialog.IsConnectMode();
            createArg.ConnectItemCount = dialog.GetConnectItemCount();
            createArg.ConnectAlignmentIndex = dialog.GetConnectAlignmentIndex();
            createArg.IsReverseLeftSide = dialog.IsReverseLeftSide();
            createArg.UserPartsLayerName = dialog.GetLayerName();
            // The dialog fills further fields last, so any field it sets here overrides the
            // assignments above.
            dialog.GetSpotPartsCreateArg(createArg);

            GC.KeepAlive(this);

            return createArg;
        }

        /// <summary>
        /// Decides whether the user must confirm what to reset before parts are changed. Only
        /// machines and electrical boxes are checked, and the first entity that would change its
        /// parts or its design symbol returns true. A selection without such entities never needs
        /// the dialog.
        /// </summary>
        private bool IsNeedShowSelectInfoDialog(SpotPartsCreateArg createArg)
        {
            foreach (FacilityEntity entity in Arg.EditSelectEntities)
            {
                if (entity.IsMachine() || entity.IsElBox())
                {
                    // Parts-side check: with no design symbol chosen, a machine whose parts ID
                    // differs from the chosen item needs confirmation.
                    if (editMode == SpotPartsCommandArg.SpotPartsModes.EditAll || editMode == SpotPartsCommandArg.SpotPartsModes.EditParts)
                    {
                        if ((createArg.DesignSymbolPartsItem == null) && (entity.PartsID.FullID != createArg.PartsItem.FullID))
                        {
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                    // Symbol-side check. For example, in EditSymbol with no design symbol chosen,
                    // a machine that has a design-symbol ID returns true, because the symbol would
                    // be removed.
                    if (editMode == SpotPartsCommandArg.SpotPartsModes.EditAll || editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol)
                    {
                        if (createArg.DesignSymbolPartsItem != null)
                        {
                            if (String.IsNullOrEmpty(entity.DesignSymbolPartsID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                            if (entity.DesignSymbolPartsID != createArg.DesignSymbolPartsItem.FullID)
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(entity.DesignSymbolPartsID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Shows the confirmation dialog, keyed by mode, for example
        /// "Cmd.Parts.SpotPartsEdit.EditAll". Its choices are written into the passed argument
        /// objects. Returning false lets OnStart show the parts dialog again.
        /// </summary>
        private bool ShowNeedSelectInfoDialog(bool isDesignSymbolMode, ExChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
        {
            SpotPartsCommandArg.SpotPartsModes type = editMode;

            SpotPartsEditCheckDialog checkDialog = new SpotPartsEditCheckDialog("Cmd.Parts.SpotPartsEdit."+ type.ToString(),isDesignSymbolMode,type);
            checkDialog.InitializeChangePartsInformation(generatePartsArg,Arg);
            if (Application.ModalDialog.Show(checkDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The dialog takes the base type by ref. Only changes to the objects themselves reach
            // ShowDialog_ChangeParts; a replaced reference would stay in the locals here.
            ChangePartsArg changePartsArgBase = changePartsArg;
            checkDialog.SetArgByDialog(ref changePartsArgBase, ref generatePartsArg);

            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Reset mode's only step. After the reset dialog is confirmed, it resets the edited
        /// entities in one call and reports any error messages. It returns true only when at least
        /// one entity changed, which tells OnStart whether to flush or cancel.
        /// </summary>
        private bool ResetParts(List<FacilityEntity> editSelectEntities)
        {
            SpotPartsEditCheckDialog checkDialog = null;
            ChangePartsArg changePartsArgBase = null;
            bool blResetName = false;
            bool blResetPartsInformation = false;

            SpotPartsCommandArg.SpotPartsModes type = editMode;
            // The dialog key uses the "SpotPartsReset" prefix. The design-symbol flag is true only
            // in EditSymbol mode, and the last argument opens the dialog in its reset form.
            checkDialog = new SpotPartsEditCheckDialog("Cmd.Parts.SpotPartsReset." + type.ToString(), (type == SpotPartsCommandArg.SpotPartsModes.EditSymbol), type, true);
            checkDialog.InitializeResetPartsInformation(Arg);
            if (Application.ModalDialog.Show(checkDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return false;
            }
            changePartsArgBase = new ChangePartsArg();
            // The name flag and the parts-information flag come back separately from the other
            // reset options in changePartsArgBase.
            checkDialog.SetArgByDialogForReset(ref changePartsArgBase, ref blResetName, ref blResetPartsInformation);

            var errorMessages = new Dictionary<string, List<string>>();
            DbEntities fEntities = new DbEntities();
            foreach (FacilityEntity fEntity in editSelectEntities)
            {
                fEntities.Add(fEntity);
            }
            // The inherited ResetParts overload does the work on a DbEntities copy of the list. An
            // EditSymbol mode resets design symbols instead of parts.
            DbEntities changedEntities = ResetParts(editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol ? true : false, fEntities, changePartsArgBase, blResetName, blResetPartsInformation, ref errorMessages);

            if (errorMessages != null)
            {
                ShowErrorMessages(errorMessages);
            }

            GC.KeepAlive(this);
            return (changedEntities.Count > 0);
        }
        /// <summary>
        /// Shows one error box for each key, listing its messages under it. For example, key "A"
        /// with messages "x" and "y" gives "A\r\n ・x\r\n ・y". An empty dictionary shows nothing.
        /// </summary>
        private void ShowErrorMessages(Dictionary<string, List<string>> errorMessages)
        {
            foreach (string key in errorMessages.Keys)
            {
                string message = key;
                foreach (string mes in errorMessages[key])
                {
                    message = message + "\r\n ・" + mes;
                }
                Application.MessageBox.ShowError(message, Name);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Shows the parts dialog once and acts on how it closed. It returns true when the command
        /// ended or was handed to another command, and false only when ShowDialog_ChangeParts
        /// returns false.
        /// </summary>
        private bool ShowDialog(object @object, EventArgs args)
        {
            DialogResult result = Application.ModalDialog.Show(dialog);

            // The window size is saved on every close, including Escape, so the next opening
            // restores it.
            Application.Parameters.SetWindowSize("Cmd.Parts.SpotPartsCreateDialog.", dialog);

            switch (result)
            {
            // OK and Retry both go on to apply the changes below.
            case DialogResult.OK:	// OKが押された
            case DialogResult.Retry:
                break;
            case DialogResult.Abort:	// 図面計測が行われた REGDT=2012.10.4
                {
                    // A measurement request sets retryShowDlg and starts the measure command.
                    // OnRestart shows the dialog again later, and returning true ends the current
                    // OnStart loop.
                    if (dialog.DialogCloseAction == SpotPartsCreateDialog.DialogCloseActions.MeasureInterrupt)
                    {
                        retryShowDlg = true;
                        string measureCmd = "Cmd.Drawing.Measure";
                        Application.MainForm.OnCommand(measureCmd);
                        return true;
                    }
                }
                // Any other Abort falls through and is applied like OK.
                break;
            // Escape or any other result cancels the pending updates, redraws and ends the command
            // without changing parts.
            default:	// エスケープキーで終了した
                CancelUpdateEntities();
                Invalidate();
                CommandEnd();
                return true;
            }

            // Retry for user parts built from the lighting tool's data first creates those parts.
            // If creation fails, the command is cancelled; if it succeeds, the change below still
            // runs.
            if ((result == DialogResult.Retry) && ((Arg.IsLpLuminousUserParts) || (Arg.IsLpMachineUserParts)))
            {
                if (Arg.IsLpLuminousUserParts)
                {
                    if (CreateUserPartsLpLuminousLocal() == false)
                    {
                        CancelUpdateEntities();
                        Invalidate();
                        CommandEnd();
                        return true;
                    }
                }
                else if (Arg.IsLpMachineUserParts)
                {
                    if (CreateUserPartsLpMachineLocal() == false)
                    {
                        CancelUpdateEntities();
                        Invalidate();
                        CommandEnd();
                        return true;
                    }
                }
            }

            // Ends the command in every case except a cancelled confirmation dialog.
            return ShowDialog_ChangeParts();
        }
        /// <summary>
        /// Turns the dialog state into generate and change arguments, and decides which reset flags
        /// apply, from the confirmation dialog or from fixed defaults. It then applies the change
        /// and finishes the command. It returns false only when the user cancels the confirmation
        /// dialog, leaving the command running so OnStart can show the parts dialog again.
        /// </summary>
        private bool ShowDialog_ChangeParts()
        {
            Dictionary<string, List<string>> errorMessages = null;
            List<uint> changedEntityIDs = null;

            SpotPartsCreateDialog.EditTargetSize expandSizeType = SpotPartsCreateDialog.EditTargetSize.None;
            SpotPartsCreateDialog.EditTargetPurposeLayer expandPurposeType = SpotPartsCreateDialog.EditTargetPurposeLayer.None;
            // Reads whether the fitting replace should widen to other drawing entities, and by
            // which size and purpose or layer rule.
            bool isExpandEntityMode = dialog.IsExpandEntityForFittingReplace(ref expandSizeType, ref expandPurposeType);

            SpotPartsCreateArg createArg = GetSpotPartsCreateArg(); //Argデータの取得
            bool isDesignSymbolMode = (createArg.DesignSymbolPartsItem != null);

            var generatePartsArg = new GeneratePartsArg();
            generatePartsArg.PartsItem = createArg.PartsItem;
            generatePartsArg.DesignSymbolPartsItem = createArg.DesignSymbolPartsItem;
            generatePartsArg.ParametricParameters = createArg.Parameter;
            generatePartsArg.ChainedItems = createArg.ChainedItems;
            generatePartsArg.PartsProperties = createArg.Properties;
            generatePartsArg.PartsCode = createArg.PartsCode;
            generatePartsArg.PartsSubCode = createArg.PartsSubCode;
            generatePartsArg.SymbolRatioByViewScaleW = createArg.SymbolRatioByViewScale;
            generatePartsArg.SymbolRatioByViewScaleH = createArg.SymbolRatioByViewScaleH;
            generatePartsArg.SingleType = Command.SingleTypes.None;
            // The dialog's NonAggregate text maps as follows: empty gives Default, a true value
            // gives AggregateTypes.On, and anything else gives Off.
            if (!string.IsNullOrEmpty(createArg.NonAggregate))
            {
                if (StringConvert.ToBoolean(createArg.NonAggregate))
                {
                    generatePartsArg.AggregateType = AggregateTypes.On;
                }
                else
                {
                    generatePartsArg.AggregateType = AggregateTypes.Off;
                }
            }
            else
            {
                generatePartsArg.AggregateType = AggregateTypes.Default;
            }

            var changePartsArg = new ExChangePartsArg();
            changePartsArg.IsNaturalSizeForAccessory = createArg.IsChangeSize;
            changePartsArg.IsExpandEntityForFittingReplace = isExpandEntityMode;
            changePartsArg.ExpandEntitySizeTypeForFittingReplace = expandSizeType;
            changePartsArg.ExpandEntityPurposeTypeForFittingReplace = expandPurposeType;
            changePartsArg.IsEditBeforeSizeFitForFittingReplace = dialog.GetEditBeforeSizeFitForFittingReplace();
            changePartsArg.EditCheckDataKeys = Arg.EditCheckDataKeys;
            changePartsArg.BackupPartsParameters = Arg.PartsParameters;
            changePartsArg.IsResetRevisionID = Arg.EditResetRevisionID;

            // Choosing no design symbol clears any existing one, unless the EditParts default
            // below turns this off again.
            if (createArg.DesignSymbolPartsItem == null)
            {
                changePartsArg.IsClearDesignSymbol = true;
            }

            // When the edit would change a machine's parts or symbol, the user chooses what to
            // reset. Otherwise the fixed defaults in the else branch apply.
            if (IsNeedShowSelectInfoDialog(createArg))
            {
                if (ShowNeedSelectInfoDialog(isDesignSymbolMode, changePartsArg, generatePartsArg) == false)
                {
                    return false;
                }
                // Stem-link properties are refreshed from the dialog only when the user chose to
                // reset electric attributes; the default branch always refreshes them.
                if (changePartsArg.IsResetElectricAttribute)
                {
                    dialog.UpdateStemLinkProperties();
                }
            }
            else
            {
                dialog.UpdateStemLinkProperties();
                // Default resets differ by mode. Symbol changes keep the parts code, parts
                // information, parametric values and chained sizes, and reset the symbol ratio.
                // Parts changes reset all of those but leave the symbol ratio.
                if (isDesignSymbolMode)
                {
                    changePartsArg.IsResetPartsCode = false;
                    changePartsArg.IsResetName = true;
                    changePartsArg.IsResetTypeNumber = true;
                    changePartsArg.IsResetPartsInformation = false;
                    changePartsArg.IsResetAggregate = true;
                    changePartsArg.IsResetParametric = false;
                    changePartsArg.IsResetChainedSize = false;
                    changePartsArg.IsResetElectricAttribute = true;
                    changePartsArg.IsResetIllumination = true;
                    changePartsArg.IsResetSymbolSubScript = false;
                    changePartsArg.IsResetSymbolRatio = true;
                }
                else
                {
                    changePartsArg.IsResetPartsCode = true;
                    changePartsArg.IsResetName = true;
                    changePartsArg.IsResetTypeNumber = true;
                    changePartsArg.IsResetPartsInformation = true;
                    changePartsArg.IsResetAggregate = true;
                    changePartsArg.IsResetParametric = true;
                    changePartsArg.IsResetChainedSize = true;
                    changePartsArg.IsResetElectricAttribute = true;
                    changePartsArg.IsResetIllumination = true;
                    changePartsArg.IsResetSymbolSubScript = false;
                    changePartsArg.IsResetSymbolRatio = false;
                }

                // EditSymbol changes only the design symbol, so no parts item is passed. EditParts
                // changes only the parts item and keeps the existing design symbol.
                if (editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol)
                {
                    generatePartsArg.PartsItem = null;
                }
                else if (editMode == SpotPartsCommandArg.SpotPartsModes.EditParts)
                {
                    generatePartsArg.DesignSymbolPartsItem = null;
                    changePartsArg.IsClearDesignSymbol = false;
                }
            }

            changedEntityIDs = null;
            errorMessages = null;
            // ChangeParts fills changedEntityIDs and errorMessages, and returns true only when at
            // least one entity changed.
            if (ChangeParts(isDesignSymbolMode, Arg.EditSelectEntities, changePartsArg, generatePartsArg, ref changedEntityIDs, ref errorMessages))
            {
                var lpData = createArg.LightDistributionData;
                if (lpData != null)
                {
                    LpLightDistributionDatas.SetLightDistributionDataToFile(lpData);
                }

                // レプロの吹き出し位置調整 REGDT=2012.11.17
                foreach (FacilityEntity fEntity in Arg.EditSelectEntities)
                {
                    // Diffusers in a container are re-placed together with their connected box, if
                    // any, under the ResetEntity flag.
                    var container = fEntity.GetContainer();
                    if (container != null)
                    {
                        var entities = new DbEntities();
                        var diff = fEntity as Diffuser;
                        if (diff != null)
                        {
                            entities.Add(diff);
                            var box = diff.GetConnectedBox();
                            if (box != null)
                            {
                                entities.Add(box);
                            }
                            container.ReplacePointContainer(entities, ContainerNode.WorkFlag.ResetEntity, true, false, false, true);
                        }
                    }
                }

                // Updates are committed before lifting height and static pressure are
                // recalculated, so the recalculations see the new parts.
                FlushUpdateEntities();
                Calc_UpdateLiftingHeight();
                Calc_UpdateStaticPressure();

                // After a widened fitting replace, the changed entities are listed in the parts
                // search panel.
                if ((changePartsArg.IsExpandEntityForFittingReplace) && (changedEntityIDs.Count > 0))
                {
                    string cmd = "[Replace Parts]";
                    Document.PartsSearchPanel.SearchKey = cmd;
                    // IDs are joined with "|0|". For example, IDs 5 and 9 give
                    // "Cmd.Drawing.PartsSearch.EntityView|0|5|0|9".
                    string ids = String.Join<uint>("|0|", changedEntityIDs);
                    string py1 = "Cmd.Drawing.PartsSearch.EntityView|0|" + ids;
                    Document.OnCommand(py1);
                }
            }
            else
            {
                // No entity changed, so the pending updates are discarded.
                CancelUpdateEntities();
            }

            if (errorMessages != null)
            {
                ShowErrorMessages(errorMessages);
            }

            // Every path that reaches this point ends the command, whether or not anything
            // changed.
            Invalidate();
            CommandEnd();
            return true;
        }
        /// <summary>
        /// List-lock path for one group of dampers or air-volume entities. Each entity is changed
        /// on its own: the dialog values are used, except for keys flagged "_Empty", which keep
        /// that entity's own value. Other base types return an empty list.
        /// </summary>
        private List<uint> ChangeParts_ChangeFittings_ForDamperOrAirVolume(List<FacilityEntity> editEntityList, ExChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
        {
            List<uint> changedEntityIDs = new List<uint>();

            if ((Arg.EditSelectEntityBase.EntityType != "Facility.Damper.Damper") && (!Arg.EditSelectEntityBase.EntityType.StartsWith("Facility.AirVolume.")))
            {
                GC.KeepAlive(this);
                return changedEntityIDs;
            }
            string partsCode = generatePartsArg.PartsCode;
            string partsSubCode = generatePartsArg.PartsSubCode;
            if (Arg.EditSelectEntityBase.EntityType.StartsWith("Facility.AirVolume."))
            {
                // For air-volume entities in widened mode, an unchecked parts code or sub code is
                // blanked and then marked as checked. Arg.EditCheckDataKeys is the same collection
                // as changePartsArg.EditCheckDataKeys, so the change is seen by ChangeParts too.
                if (changePartsArg.IsExpandEntityForFittingReplace)
                {
                    if (!Arg.EditCheckDataKeys.Contains("PartsCode"))
                    {
                        partsCode = "";
                        Arg.EditCheckDataKeys.Add("PartsCode");
                    }
                    if (!Arg.EditCheckDataKeys.Contains("PartsSubCode"))
                    {
                        partsSubCode = "";
                        Arg.EditCheckDataKeys.Add("PartsSubCode");
                    }
                }
                // The PartsName and PartsNo check keys are dropped when the dialog supplies a
                // non-empty 名称 or 型番 property.
                if (Arg.EditCheckDataKeys.Contains("PartsName"))
                {
                    var partsPopertyName = generatePartsArg.PartsProperties.GetData("名称");
                    if (partsPopertyName != null)
                    {
                        if (!string.IsNullOrEmpty(partsPopertyName.Value.ToString()))
                        {
                            Arg.EditCheckDataKeys.Remove("PartsName");
                        }
                    }
                }
                if (Arg.EditCheckDataKeys.Contains("PartsNo"))
                {
                    var partsPopertyNumber = generatePartsArg.PartsProperties.GetData("型番");
                    if (partsPopertyNumber != null)
                    {
                        if (!string.IsNullOrEmpty(partsPopertyNumber.Value.ToString()))
                        {
                            Arg.EditCheckDataKeys.Remove("PartsNo");
                        }
                    }
                }
            }

            // Each entity uses a copy of generatePartsArg, so the per-entity parameters and codes
            // do not leak into the shared argument.
            for (int i = 0; i < editEntityList.Count; i++)
            {
                DbEntities changeEntityBase = new DbEntities();
                changeEntityBase.Add(editEntityList[i]);

                // Arg.PartsParameters is overwritten with this entity's parameters on every pass,
                // and SetPartsParametersByParts takes the "_Empty" values from it.
                Arg.PartsParameters = editEntityList[i].GetSpotPartsParameters();
                var editParametricParameters = SetPartsParametersByParts(Arg.PartsParameters, generatePartsArg.ParametricParameters);

                var gpArg = new GeneratePartsArg();
                gpArg.Copy(generatePartsArg);

                gpArg.ParametricParameters = editParametricParameters;
                gpArg.PartsCode = partsCode;
                gpArg.PartsSubCode = partsSubCode;

                // The entity's original ID is recorded when the change returns a result.
                var changedEntity = ChangeParts(false, changeEntityBase, changePartsArg, gpArg);
                if (changedEntity != null)
                {
                    changedEntityIDs.Add(editEntityList[i].ID);
                }
            }

            GC.KeepAlive(this);
            return changedEntityIDs;
        }
        /// <summary>
        /// Sized path for one group. Each entity gets the item in the chosen folder that best fits
        /// its own connection sizes, instead of the exact item chosen. generatePartsArg is changed
        /// for each entity and restored afterwards, and errors from all entities are merged without
        /// duplicates and shown once.
        /// </summary>
        private List<uint> ChangeParts_ChangeFittings_ForTreeCtrl(List<FacilityEntity> editEntityList, ExChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg)
        {
            List<uint> changedEntityIDs = new List<uint>();

            var partsPropertiesDic = new Dictionary<string, SettingsProvider>();
            var onlySizeChanged = new Dictionary<string, List<string>>();

            // The user's choices are kept so they can be restored at the end.
            var partsPopertyShape = generatePartsArg.PartsItem;
            var partsPropertyBase = generatePartsArg.ParametricParameters;
            for (int i = 0; i < editEntityList.Count; i++)
            {
                FacilityEntity editEntity = editEntityList[i];

                var editPartsItem = editEntity.GetPartsItem();
                if (editPartsItem == null)
                {
                    continue;
                }
                // UnfixedSize is saved here and written back after the change, so the change does
                // not alter it.
                var unfixedSize_Entity = editEntity.UnfixedSize;

                Arg.PartsParameters = editEntity.GetSpotPartsParameters();

                var changeEntityBase = new DbEntities();
                changeEntityBase.Add(editEntity);

                DbEntities changedEntities = changeEntityBase;
                // Picks the item in the chosen item's folder that best fits this entity's
                // connection sizes.
                var nearPartsItem = GetNearSizePartsItem(editPartsItem, partsPopertyShape);

                generatePartsArg.PartsItem = nearPartsItem;
                generatePartsArg.ParametricParameters = partsPropertyBase;
                // When a different size was picked, that item's parameters are fetched from the
                // dialog once for each original parts ID, and reused for later entities with the
                // same ID.
                if (nearPartsItem.FullID != partsPopertyShape.FullID)
                {
                    if (!partsPropertiesDic.ContainsKey(editEntity.PartsID.FullID))
                    {
                        partsPropertiesDic[editEntity.PartsID.FullID] = dialog.GetSpotPartsParametersOfSpecifiedPartsItem(nearPartsItem);
                    }
                    generatePartsArg.ParametricParameters = partsPropertiesDic[editEntity.PartsID.FullID];
                }
                Dictionary<string, List<string>> errorMessages = null;
                changedEntities = ChangeParts(false, changeEntityBase, changePartsArg, generatePartsArg, ref errorMessages);
                if (errorMessages != null)
                {
                    foreach (var errorKey in errorMessages.Keys)
                    {
                        foreach (var errorValue in errorMessages[errorKey])
                        {
                            if (!onlySizeChanged.ContainsKey(errorKey))
                            {
                                onlySizeChanged[errorKey] = new List<string>();
                            }
                            if (!onlySizeChanged[errorKey].Contains(errorValue))
                            {
                                onlySizeChanged[errorKey].Add(errorValue);
                            }
                        }
                    }
                }
                // UnfixedSize is restored even if the change returned no entities.
                editEntity.UnfixedSize = unfixedSize_Entity;
                foreach (DbEntity changedEntity in changedEntities)
                {
                    changedEntityIDs.Add(changedEntity.ID);
                }
            
            }
            // The user's original item and parameters are put back, so later groups start from
            // them.
            generatePartsArg.PartsItem = partsPopertyShape;
            generatePartsArg.ParametricParameters = partsPropertyBase;
            if (onlySizeChanged != null)
            {
                ShowErrorMessages(onlySizeChanged);
            }
            return changedEntityIDs;
        }
        /// <summary>
        /// Applies the change group by group for fitting replace. In widened mode the groups come
        /// from GetSamePartsEntity, and an empty result means nothing is changed; otherwise they
        /// are the folder groups of the selection. Each group goes to the list-lock path, the sized
        /// path or a single plain call.
        /// </summary>
        private List<uint> ChangeParts_ChangeFittings(ExChangePartsArg changePartsArg, GeneratePartsArg generatePartsArg,ref Dictionary<string,List<string>> errorMessages)
        {
            List<uint> changedEntityIDs = new List<uint>();

            Dictionary<string, List<FacilityEntity>> changeEntityList = null;
            
            if (changePartsArg.IsExpandEntityForFittingReplace)
            {
                changeEntityList = GetSamePartsEntity(changePartsArg.ExpandEntitySizeTypeForFittingReplace, changePartsArg.ExpandEntityPurposeTypeForFittingReplace);
                if (changeEntityList.Count == 0)
                {
                    GC.KeepAlive(this);
                    return changedEntityIDs;
                }
            }
            else
            {
                changeEntityList = entitiesForFittingReplace;
            }
            foreach (var fffKey in changeEntityList.Keys)
            {
                List<FacilityEntity> editEntityList = changeEntityList[fffKey];
                if (Arg.EditListLock)
                {
                    changedEntityIDs.AddRange(ChangeParts_ChangeFittings_ForDamperOrAirVolume(editEntityList, changePartsArg, generatePartsArg));
                }
                else if (changePartsArg.IsEditBeforeSizeFitForFittingReplace)
                {
                    // Before-size-fit: each entity is matched to the nearest size instead of the
                    // exact chosen item.
                    changedEntityIDs.AddRange(ChangeParts_ChangeFittings_ForTreeCtrl(editEntityList, changePartsArg, generatePartsArg));
                }
                else
                {
                    // Plain path: the whole group changes in one call, and errors collect in the
                    // caller's dictionary.
                    DbEntities changeEntityBase = new DbEntities();
                    foreach (FacilityEntity fEntity in editEntityList)
                    {
                        changeEntityBase.Add(fEntity);
                    }
                    foreach (DbEntity changedEntity in ChangeParts(false, changeEntityBase, changePartsArg, generatePartsArg, ref errorMessages))
                    {
                        changedEntityIDs.Add(changedEntity.ID);
                    }
                }
            }
            GC.KeepAlive(this);
            return changedEntityIDs;
        }
        /// <summary>
        /// Dispatches the change. When entitiesForFittingReplace is set, every folder group is
        /// edited, and an information box reports the count when two or more entities changed.
        /// Otherwise the given list changes in one call. It returns true when any entity ID was
        /// recorded.
        /// </summary>
        private bool ChangeParts(bool isDesignSymbolMode, List<FacilityEntity> editSelectEntities, ExChangePartsArg changePartsArgs, GeneratePartsArg generatePartsArg, ref List<uint> changedEntityIDs, ref Dictionary<string, List<string>> errorMessages)
        {
            if (entitiesForFittingReplace != null)
            {
                changedEntityIDs = ChangeParts_ChangeFittings(changePartsArgs, generatePartsArg, ref errorMessages);
                if (changedEntityIDs.Count >= 2)
                {
                    Application.MessageBox.ShowInformation(string.Format("{0}点の部材を編集しました。", changedEntityIDs.Count), "部材の編集");
                }
            }
            else
            {
                DbEntities changeEntityBase = new DbEntities();
                foreach (FacilityEntity fEntity in editSelectEntities)
                {
                    changeEntityBase.Add(fEntity);
                }
                changedEntityIDs = new List<uint>();
                foreach (DbEntity changedEntity in ChangeParts(isDesignSymbolMode, changeEntityBase, changePartsArgs, generatePartsArg, ref errorMessages))
                {
                    changedEntityIDs.Add(changedEntity.ID);
                }
            }
            GC.KeepAlive(this);
            return (changedEntityIDs.Count != 0);
        }
        /// <summary>
        /// Widens the fitting replace to entities in the drawing. For each selected group, it
        /// collects the allowed parts item IDs, purposes or layers from the selected entities. It
        /// then takes every non-module facility entity whose folder ID starts the group key and
        /// that passes those filters. An entity is assigned to the first group that accepts it
        /// only.
        /// </summary>
        private Dictionary<string, List<FacilityEntity>> GetSamePartsEntity(SpotPartsCreateDialog.EditTargetSize sizeType, SpotPartsCreateDialog.EditTargetPurposeLayer purposeType)
        {
            Dictionary<string, List<FacilityEntity>> resultDic = new Dictionary<string, List<FacilityEntity>>();
            DbEntities searchEntities = FindEntities();
            if (searchEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return resultDic;
            }

            Dictionary<string, List<string>> changeEntitySizeList = new Dictionary<string, List<string>>();
            Dictionary<string, UInt32Collection> changeEntityPurposeList = new Dictionary<string, UInt32Collection>();
            Dictionary<string, UInt32Collection> changeEntityLayerList = new Dictionary<string, UInt32Collection>();
            // Tracks entities already taken, by external ID and ID, so no entity lands in two
            // groups.
            EntityKeys changeEntity = new EntityKeys();

            // The first selected entity overall, kept across all groups. Dampers and air-volume
            // entities are compared against it.
            FacilityEntity testEntity = null;
            foreach (string fffKey in entitiesForFittingReplace.Keys)
            {
                List<string> changeEntitySize = null;
                if (changeEntitySizeList.ContainsKey(fffKey))
                {
                    changeEntitySize = changeEntitySizeList[fffKey];
                }
                else
                {
                    changeEntitySize = new List<string>();
                    changeEntitySizeList[fffKey] = changeEntitySize;
                }

                UInt32Collection changeEntityPurpose = null;
                if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SamePurpose)
                {
                    if (changeEntityPurposeList.ContainsKey(fffKey))
                    {
                        changeEntityPurpose = changeEntityPurposeList[fffKey];
                    }
                    else
                    {
                        changeEntityPurpose = new UInt32Collection();
                        changeEntityPurposeList[fffKey] = changeEntityPurpose;
                    }
                }
                UInt32Collection changeEntityLayer = null;
                if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SameLayer)
                {
                    if (changeEntityLayerList.ContainsKey(fffKey))
                    {
                        changeEntityLayer = changeEntityLayerList[fffKey];
                    }
                    else
                    {
                        changeEntityLayer = new UInt32Collection();
                        changeEntityLayerList[fffKey] = changeEntityLayer;
                    }
                }
                List<FacilityEntity> entitiesForFitting = entitiesForFittingReplace[fffKey];

                for (int r = 0; r < entitiesForFitting.Count; r++)
                {
                    if (testEntity == null)
                    {
                        testEntity = entitiesForFitting[r];
                    }

                    // SameSize allows only the item IDs already selected. AllSize collects nothing
                    // and skips the size filter. Any other size type filters by this list as well.
                    if (sizeType == SpotPartsCreateDialog.EditTargetSize.SameSize)
                    {
                        if (!changeEntitySize.Contains(entitiesForFitting[r].PartsItemID))
                        {
                            changeEntitySize.Add(entitiesForFitting[r].PartsItemID);
                        }
                    }
                    else if (sizeType == SpotPartsCreateDialog.EditTargetSize.UpperSize)
                    {
                        // UpperSize allows the entity's item and every later item in its folder.
                        // For example, with items [S, M, L, XL] and M selected, it allows M, L and
                        // XL.
                        PartsFolder partsFolder = entitiesForFitting[r].GetPartsFolder();
                        var partsPopertyIndex = partsFolder.ItemIDs.IndexOf(entitiesForFitting[r].PartsItemID);
                        if (partsPopertyIndex != -1)
                        {
                            for (int p = partsPopertyIndex; p < partsFolder.ItemIDs.Count; p++)
                            {
                                if (!changeEntitySize.Contains(partsFolder.ItemIDs[p]))
                                {
                                    changeEntitySize.Add(partsFolder.ItemIDs[p]);
                                }
                            }
                        }
                    }
                    else if (sizeType == SpotPartsCreateDialog.EditTargetSize.LowerSize)
                    {
                        // LowerSize allows the entity's item and every earlier item in its folder.
                        // With items [S, M, L, XL] and M selected, it allows M and S.
                        PartsFolder partsFolder = entitiesForFitting[r].GetPartsFolder();
                        var partsPopertyIndex = partsFolder.ItemIDs.IndexOf(entitiesForFitting[r].PartsItemID);
                        if (partsPopertyIndex != -1)
                        {
                            for (int p = partsPopertyIndex; p >= 0; p--)
                            {
                                if (!changeEntitySize.Contains(partsFolder.ItemIDs[p]))
                                {
                                    changeEntitySize.Add(partsFolder.ItemIDs[p]);
                                }
                            }
                        }
                    }

                    if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SamePurpose)
                    {
                        if (!changeEntityPurpose.Contains(entitiesForFitting[r].PurposeID))
                        {
                            changeEntityPurpose.Add(entitiesForFitting[r].PurposeID);
                        }
                    }
                    else if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SameLayer)
                    {
                        if (!changeEntityLayer.Contains(entitiesForFitting[r].LayerID))
                        {
                            changeEntityLayer.Add(entitiesForFitting[r].LayerID);
                        }
                    }
                }
            
                foreach (DbEntity entity in searchEntities)
                {

                    FacilityEntity fEntity = entity as FacilityEntity;
                    if (fEntity == null)
                    {
                        continue;
                    }
                    if (fEntity.IsModule)
                    {
                        continue;
                    }
                    if (changeEntity.IndexOf(fEntity.ExternalID, fEntity.ID) != -1)
                    {
                        continue;
                    }
                    // The group key must start with the candidate's folder ID.
                    if (!fffKey.StartsWith(fEntity.PartsFolderFullID))
                    {
                        continue;
                    }
                    // Dampers and air-volume entities must also match the first selected entity's
                    // sub key and mark or type, as checked by IsSamePartsFolderFullID without tree
                    // control.
                    if ((fEntity.EntityType == "Facility.Damper.Damper") || (fEntity.EntityType.StartsWith("Facility.AirVolume.")))
                    {
                        if (!IsSamePartsFolderFullID(testEntity, fEntity, false))
                        {
                            continue;
                        }
                    }
                    if (sizeType != SpotPartsCreateDialog.EditTargetSize.AllSize && !changeEntitySize.Contains(fEntity.PartsItemID))
                    {
                        continue;
                    }
                    if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SamePurpose)
                    {
                        if (!changeEntityPurpose.Contains(fEntity.PurposeID))
                        {
                            continue;
                        }
                    }
                    else if (purposeType == SpotPartsCreateDialog.EditTargetPurposeLayer.SameLayer)
                    {
                        if (!changeEntityLayer.Contains(fEntity.LayerID))
                        {
                            continue;
                        }
                    }
                    if (resultDic.ContainsKey(fffKey))
                    {
                        resultDic[fffKey].Add(fEntity);
                    }
                    else
                    {
                        var entities = new List<FacilityEntity>();
                        entities.Add(fEntity);
                        resultDic[fffKey] = entities;
                    }
                    if (changeEntity.IndexOf(fEntity.ExternalID, fEntity.ID) == -1)
                    {
                        changeEntity.Add(fEntity.ExternalID, fEntity.ID);
                    }
                }
            }
            GC.KeepAlive(this);
            return resultDic;
        }
        /// <summary>
        /// Builds user parts from lighting data. It runs the batch tool into a temporary folder,
        /// unpacks the IFC data to Parts3D.ifc there, and interrupts with the import command, which
        /// gets the folder and the data's unique key. The folder is deleted only on failure.
        /// </summary>
        private bool CreateUserPartsLpLuminousLocal()
        {
            string tmpPath = Application.Temporary.CreateFolder();
            LightDistributionData lpData = CreateLightDistributionData(tmpPath);
            if (lpData == null)
            {
                Application.Temporary.DeleteFolder(tmpPath);

                GC.KeepAlive(this);
                return false;
            }

            // When the tool produced no IFC data, the user is told and the whole step, including
            // the batch tool run, starts again through a recursive call.
            string compLpData = lpData.IfcData;
            if (String.IsNullOrEmpty(compLpData))
            {
                Application.MessageBox.ShowError("ご指定の品番の形状データが生成できませんでした。\r\n再度品番をご指定ください。", "メーカー提供部材の配置");
                Application.Temporary.DeleteFolder(tmpPath);

                GC.KeepAlive(this);
                return CreateUserPartsLpLuminousLocal();
            }
            Application.Zip.DecompressZlib(compLpData, tmpPath + "\\Parts3D.ifc");
            // The import runs as an interrupting command. This command's pending updates are
            // cancelled, and Arg marks that lighting user parts were created.
            Document.OnInterruptCommand("Cmd.IFCdirect.Import.CreateUserPartsInterrupt|" + tmpPath + "|" + lpData.UniqueKey + "|Local");
            CancelUpdateEntities();

            Arg.IsLpLuminousUserParts = true;

            return true;
        }
        /// <summary>
        /// Builds user parts for a machine. It has the batch tool write stem data into a temporary
        /// folder, then interrupts with the conversion command on the .idx file found there. It
        /// fails and deletes the folder when no index file is found.
        /// </summary>
        private bool CreateUserPartsLpMachineLocal()
        {
            string tmpPath = Application.Temporary.CreateFolder();

            string file_IDX = CreateLpStem(tmpPath);
            if (String.IsNullOrEmpty(file_IDX))
            {
                Application.Temporary.DeleteFolder(tmpPath);

                GC.KeepAlive(this);
                return false;
            }

            Document.OnInterruptCommand("Cmd.Facility.ConvertStemToUserParts.Interrupt|"+file_IDX);
            CancelUpdateEntities();

            Arg.IsLpMachineUserParts = true;

            return true;
        }

        /// <summary>
        /// Runs the lighting batch tool to produce lpdata.xml in the given folder, then loads it
        /// and stores it in the common parts folder. It returns null when the tool is missing,
        /// writes no file, or the file cannot be loaded. A failed save is reported but still
        /// returns the loaded data.
        /// </summary>
        private LightDistributionData CreateLightDistributionData(string tempFolder)
        {
            var executeFolder = Application.Directories.LuminousPlanner.LPBatch;
            // Any old lpdata.xml is deleted first, so an old file cannot be mistaken for output of
            // this run.
            var luminousPath = tempFolder + "\\lpdata.xml";
            if (System.IO.File.Exists(luminousPath))
            {
                System.IO.File.Delete(luminousPath);
            }
            // The folder path is joined to the file name directly, so it must already end with a
            // path separator.
            if (!System.IO.File.Exists(executeFolder + "LPBatch.exe"))
            {
                GC.KeepAlive(this);
                return null;
            }
            var arg = "/SearchAdd /XML \"" + luminousPath + "\" /3D_IFCFix";
            var process = new System.Diagnostics.Process();
            var info = new ProcessStartInfo(executeFolder + "LPBatch", arg);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process.StartInfo = info;
            process.Start();
            // Standard output is read to the end before WaitForExit, as .NET recommends for
            // redirected output, so a full pipe cannot stall both processes. Any text the tool
            // prints is shown as a warning.
            var readString = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (!string.IsNullOrEmpty(readString))
            {
                Application.MessageBox.ShowWarning(readString);
            }
            if (!System.IO.File.Exists(luminousPath))
            {
                GC.KeepAlive(this);
                return null;
            }
            var lightDistributionData = new LightDistributionData();
            if (!lightDistributionData.LoadXml(luminousPath))
            {
                Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報が読み込めませんでした。");

                GC.KeepAlive(this);
                return null;
            }
            // A save failure is only reported; the loaded data is still returned.
            if (!LpLightDistributionDatas.SetLightDistributionDataToFile(Application.Directories.Parts.CommonLuminousPlanner, lightDistributionData))
            {
                Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報を保存できませんでした。");
            }

            GC.KeepAlive(this);
            return lightDistributionData;
        }
        /// <summary>
        /// Runs the batch tool in machine mode into tempFolder. It returns the first .idx file
        /// found exactly two folder levels below it, for example tempFolder\A\B\x.idx. It returns
        /// null when the tool is missing or no such file exists.
        /// </summary>
        private string CreateLpStem(string tempFolder)
        {
            var processerLpBatch = Application.Directories.LuminousPlanner.LPBatch;
            if (!System.IO.File.Exists(processerLpBatch + "LPBatch.exe"))
            {
                GC.KeepAlive(this);
                return null;
            }
            var arg = "/Machinery /STEM \"" + tempFolder + "\"";
            var process = new System.Diagnostics.Process();
            var info = new ProcessStartInfo(processerLpBatch + "LPBatch", arg);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process.StartInfo = info;
            process.Start();
            string str = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (!string.IsNullOrEmpty(str))
            {
                Application.MessageBox.ShowWarning(str);
            }
            var idxFile = "";
            // A file directly under tempFolder or one level down is not searched.
            var dirs = Directory.GetDirectories(tempFolder);
            var dirsLength = dirs.Length;
            if (dirsLength == 0)
            {
                GC.KeepAlive(this);
                return null;
            }
            for (int i = 0; i < dirs.Length; i++)
            {
                var dirsAndDir = Directory.GetDirectories(dirs[i]);
                for (int j = 0; j < dirsAndDir.Length; j++)
                {
                    var files = Directory.GetFiles(dirsAndDir[j], "*.idx");
                    if (files.Length != 0)
                    {
                        idxFile = files[0];
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(idxFile))
                {
                    break;
                }
            }
            if (string.IsNullOrEmpty(idxFile))
            {
                GC.KeepAlive(this);
                return null;
            }
            return idxFile;
        }
        /// <summary>
        /// Chooses, from the folder of the chosen item, the item whose chained sizes best cover
        /// ownPartsItem's. The first candidate whose match count equals the smaller of the two
        /// chained-item counts wins at once. Otherwise the candidate with the most matches wins. A
        /// folder with no panel size type returns the chosen item unchanged.
        /// </summary>
        private PartsItem GetNearSizePartsItem(PartsItem ownPartsItem, PartsItem changePartsItem)
        {
            PartsFolder parentFolder = changePartsItem.ParentFolder;
            if (parentFolder == null)
            {
                return changePartsItem;
            }
            if (parentFolder.SpotInfo.PanelTypeSize == 0)
            {
                GC.KeepAlive(this);
                return changePartsItem;
            }

            // The size table from the document settings is what Size.IsEqualsAndExceed compares
            // against.
            var sizeTable = Size.GetSizeTable(DocumentSettings);
            PartsItem nearSizeItem = null;
            var nearOkCount = -1;
            var loopUpper = changePartsItem.ParentFolder.ItemIDs.Count;
            for (var ii = 0; ii < loopUpper; ii++)
            {
                var partsItem = changePartsItem.ParentFolder.GetPartsItem(changePartsItem.ParentFolder.ItemIDs[ii]);
                var okCount = 0;

                var loopUpper2 = ownPartsItem.ChainedItems.Count;
                // Chained items are indexed from 1. Each item of the owner is compared with every
                // item of the candidate, and okCount accumulates over all pairs.
                for (var a = 1; a <= loopUpper2; a++)
                {
                    Size powSize = null;
                    if (ownPartsItem[a] != null)
                    {
                        powSize = new Size();
                        powSize.Category = ownPartsItem[a].SizeCategory;
                        powSize.Set(ownPartsItem[a].SizeList.ToArray());
                        var loopUpper22 = partsItem.ChainedItems.Count;
                        for (var d = 1; d <= loopUpper22; d++)
                        {
                            if (partsItem[d] != null)
                            {
                                var powVector = partsItem[d].Vector;
                                // A pair is compared when the connection vectors are near, or when
                                // either vector is empty and both items sit at the same index.
                                if ((ownPartsItem[a].Vector.IsNear(powVector)) ||
                                    (((ownPartsItem[a].Vector.IsEmpty()) || (partsItem[d].Vector.IsEmpty())) && (a - 1 == d - 1)))
                                {
                                    Size chilSize = new Size();
                                    chilSize.Category = partsItem[d].SizeCategory;
                                    chilSize.Set(partsItem[d].SizeList.ToArray());
                                    // A pair counts when the candidate's size passes
                                    // IsEqualsAndExceed against the owner's size.
                                    if (Size.IsEqualsAndExceed(chilSize, powSize, sizeTable))
                                    {
                                        okCount++;
                                    }
                                }
                            }
                        }
                    }
                    // Checked only after the owner's last item. For example, an owner with two
                    // items and a candidate with two, both matching, gives okCount 2, which equals
                    // min(2, 2), so that candidate is returned. If one owner item matches several
                    // candidate items, the count can exceed the minimum and no early return
                    // happens.
                    if ((a - 1 == ownPartsItem.ChainedItems.Count - 1) &&
                        (okCount == System.Math.Min(ownPartsItem.ChainedItems.Count, partsItem.ChainedItems.Count)))
                    {
                        nearSizeItem = partsItem;
                        GC.KeepAlive(this);
                        return nearSizeItem;
                    }
                }
                // The first candidate is always kept. After that, a candidate replaces the kept
                // one when it has more matches than a non-zero best, or when both counts are zero,
                // so among zero-match items the last one wins.
                if ((nearOkCount < 0) || ((okCount != 0) && (nearOkCount < okCount)) ||
                    ((nearOkCount == 0) && (okCount == 0)))
                {
                    nearOkCount = okCount;
                    nearSizeItem = partsItem;
                }
            }
            if (nearSizeItem != null)
            {
                return nearSizeItem;
            }

            var nearItem = changePartsItem.ParentFolder.ItemIDs.Count - 1;
            var itemID = changePartsItem.ParentFolder.ItemIDs[nearItem];
            var retPartsItem = changePartsItem.ParentFolder.GetPartsItem(itemID);

            GC.KeepAlive(this);
            return retPartsItem;
        }
        /// <summary>
        /// Merges the parameters of a locked group. The first entity's parameters form the result.
        /// For each later entity, any key whose value differs from the first entity's, under !=,
        /// gets key + "_Empty" set to true. For example, widths 200 and 300 leave width 200 with
        /// width_Empty true.
        /// </summary>
        private SettingsProvider GetEditListLockPartsParameters(List<FacilityEntity> fEntityList)
        {
            SettingsProvider resultProvider = null;
            for (int i = 0; i < fEntityList.Count; i++)
            {
                var nextProvider = fEntityList[i].GetSpotPartsParameters();
                if (i == 0)
                {
                    resultProvider = nextProvider;
                }
                else
                {
                    foreach (var baseKey in nextProvider.Keys)
                    {
                        var parameterSpaceKey = baseKey + "_Empty";
                        if (resultProvider.ContainsKey(parameterSpaceKey) || (!resultProvider.GetBoolean(parameterSpaceKey, false)))
                        {
                            if (resultProvider.get_Item(baseKey) != nextProvider.get_Item(baseKey))
                            {
                                resultProvider.set_Boolean(parameterSpaceKey, true);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return resultProvider;
        }
        /// <summary>
        /// Returns a clone of the dialog's parameters in which every key flagged key + "_Empty"
        /// takes the entity's own value. If the dialog still carries width_Empty true, entities
        /// with widths 200 and 300 keep 200 and 300.
        /// </summary>
        private SettingsProvider SetPartsParametersByParts(SettingsProvider settingOrg, SettingsProvider editSetting)
        {
            var newSetting = editSetting.Clone() as SettingsProvider;
            foreach (var key in editSetting.Keys)
            {
                var bkey = key + "_Empty";
                if (editSetting.GetBoolean(bkey, false))
                {
                    newSetting.set_Item(key, settingOrg.get_Item(key));
                }
            }
            GC.KeepAlive(this);
            return newSetting;
        }
        #endregion Command

        #region Static Method

        /// <summary>
        /// Checks whether two entities can be edited together in the machine-like branch. Different
        /// parts IDs only set isMixiedSelect and do not fail the check. Outside tree control, the
        /// spot parts parameters must be equal.
        /// </summary>
        private static bool IsSameParts(SpotPartsCommandArg.SpotPartsModes editMode, FacilityEntity fEntity1, FacilityEntity fEntity2, IDrawingSurface drawingSurface, bool isTreeCtrl, ref bool isMixiedSelect)
        {
            var partsItemBase1 = GetEditPartsItem(editMode, fEntity1, drawingSurface);
            var partsItemBase2 = GetEditPartsItem(editMode, fEntity2, drawingSurface);
            if ((partsItemBase1 != null) && (partsItemBase2 != null))
            {
                if (partsItemBase1.PartsID != partsItemBase2.PartsID)
                {
                    isMixiedSelect = true;
                }
            }
            if (!isTreeCtrl)
            {
                SettingsProvider fEntityBase1 = fEntity1.GetSpotPartsParameters();
                SettingsProvider fEntityBase2 = fEntity2.GetSpotPartsParameters();
                if (!SettingsProvider.Equal(fEntityBase1, fEntityBase2))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks whether two entities in a fitting group can be edited together. The folder IDs
        /// must match, and outside tree control the check depends on fEntity1's exact runtime type.
        /// Dampers compare sub key and mark text. Air-volume entities compare sub key and type. Any
        /// other type needs equal spot parts parameters.
        /// </summary>
        private static bool IsSamePartsFolderFullID(FacilityEntity fEntity1, FacilityEntity fEntity2, bool isTreeCtrl)
        {
            if (fEntity1.PartsFolderFullID != fEntity2.PartsFolderFullID)
            {
                return false;
            }
            if (!isTreeCtrl)
            {
                var mark1 = "";
                var mark2 = "";
                var type1 = "";
                var type2 = "";
                // Exact type comparison, so a subclass of Damper takes the generic parameter
                // branch.
                if (fEntity1.GetType() == typeof(Damper))
                {
                    string key11 = GetSubKey(fEntity1);
                    string key21 = GetSubKey(fEntity2);
                    if (key11 != key21)
                    {
                        return false;
                    }
                    mark1 = "";
                    mark2 = mark1;
                    // A damper without mark text on either side fails the check.
                    if (fEntity1.GetParameter("DamperMarkText", ref mark1) && fEntity2.GetParameter("DamperMarkText", ref mark2))
                    {
                        if (mark1 != mark2)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (fEntity1.GetType() == typeof(AirVolume))
                {
                    string key12 = GetSubKey(fEntity1);
                    string key22 = GetSubKey(fEntity2);
                    if (key12 != key22)
                    {
                        return false;
                    }
                    // Both air-volume entities need connections 1 and 2. If any of the four
                    // connections is a rectangular duct, matching sub keys are enough. Otherwise
                    // both must have an equal AirVolumeType parameter.
                    if ((fEntity1[1] != null) && (fEntity1[2] != null))
                    {
                        if ((fEntity2[1] != null) && (fEntity2[2] != null))
                        {
                            if (fEntity1[1].Size.IsRectDuctCategory() || fEntity1[2].Size.IsRectDuctCategory() ||
                                fEntity2[1].Size.IsRectDuctCategory() || fEntity2[2].Size.IsRectDuctCategory())
                            {
                                ;

                            }
                            else
                            {
                                var comp = "";
                                type1 = comp;
                                type2 = comp;
                                if (fEntity1.GetParameter("AirVolumeType", ref type1) && fEntity2.GetParameter("AirVolumeType", ref type2))
                                {
                                    if (type1 != type2)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    SettingsProvider fEntityBase1 = fEntity1.GetSpotPartsParameters();
                    SettingsProvider fEntityBase2 = fEntity2.GetSpotPartsParameters();
                    if (!SettingsProvider.Equal(fEntityBase1, fEntityBase2))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// A null entity gives an empty sub key.
        /// </summary>
        private static string GetSubKey(FacilityEntity fEntity)
        {
            var retKey = "";
            if (fEntity != null)
            {
                retKey = fEntity.GetSpotPartsSubKey();
            }
            return retKey;
        }

        /// <summary>
        /// Picks the item being edited. EditParts, or an entity that is not a design symbol, uses
        /// the parts item. EditSymbol uses the design-symbol item. EditAll uses the design-symbol
        /// item when there is no drawing surface or the symbol can be drawn alone there, and the
        /// parts item otherwise.
        /// </summary>
        private static PartsItem GetEditPartsItem(SpotPartsCommandArg.SpotPartsModes editMode, FacilityEntity fEntityBuf, IDrawingSurface drawingSurface)
        {
            if ((editMode != SpotPartsCommandArg.SpotPartsModes.EditParts) && (fEntityBuf.IsDesignSymbol()))
            {
                if (editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol)
                {
                    return fEntityBuf.GetDesignSymbolPartsItem();
                }
                else
                {
                    if (fEntityBuf.IsDesignSymbol())
                    {
                        if ((drawingSurface == null) || (fEntityBuf.canSingleDepiction(drawingSurface)))
                        {
                            return fEntityBuf.GetDesignSymbolPartsItem();
                        }
                    }
                    return fEntityBuf.GetPartsItem();
                }
            }
            return fEntityBuf.GetPartsItem();
        }
        /// <summary>
        /// Checks one entity and returns it, or null when it cannot be edited. It finds the
        /// entity's tree item: in the user, maker or design-symbol tree chosen by sheet type when
        /// the item needs a revision, or in the system tree for its language otherwise. The
        /// revision IDs, sheet info, language and tree-control flag are passed back through the ref
        /// parameters.
        /// </summary>
        public static FacilityEntity GetEditBaseEntity(SpotPartsCommandArg.SpotPartsModes editMode, FacilityEntity fEntityBuf, IDrawingSurface drawingSurface, ref SpotPartsTreeItem treeItem, ref PartsSheetInfo sheetInfo, ref SpotPartsTreeLanguage language, ref string pcRevID, ref string resetRevID, ref string resetUpdate, ref bool isTreeCtrl)
        {
            if (fEntityBuf == null)
            {
                return null;
            }
            var partsItem = GetEditPartsItem(editMode, fEntityBuf, drawingSurface);
            if (partsItem == null)
            {
                return null;
            }
            var subKey = "";
            // Items that need a revision record the user PC sheet revision, the item's own
            // revision and its update date for comparison by the caller.
            if (partsItem.IsNeedRevision())
            {
                sheetInfo = PartsSheets.GetPartsSheetInfoUser(partsItem.SheetID);
                if (sheetInfo != null)
                {
                    pcRevID = sheetInfo.SheetRevisionID;
                }
                resetRevID = partsItem.SheetRevisionID;
                resetUpdate = partsItem.SheetUpdateDate;

                // A missing sheet info, or a file type not listed, searches the user-local tree.
                // These trees are searched with an empty sub key.
                switch (sheetInfo != null ? sheetInfo.FileType : PartsSheetFileTypes.UserLocal)
                {
                case PartsSheetFileTypes.UserLocal:
                default:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsUserLocal.FindParts(partsItem.FolderFullID, subKey);
                    break;
                case PartsSheetFileTypes.UserSharing:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsUserSharing.FindParts(partsItem.FolderFullID, subKey);
                    break;
                case PartsSheetFileTypes.MakerLocal:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsMakerLocal.FindParts(partsItem.FolderFullID, subKey);
                    break;
                case PartsSheetFileTypes.MakerSharing:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsMakerSharing.FindParts(partsItem.FolderFullID, subKey);
                    break;
                case PartsSheetFileTypes.UserDesignSymbolLocal:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsUserDesignSymbolLocal.FindParts(partsItem.FolderFullID, subKey);
                    break;
                case PartsSheetFileTypes.UserDesignSymbolSharing:
                    subKey = "";
                    treeItem = Application.SpotPartsTreeItemsUserDesignSymbolSharing.FindParts(partsItem.FolderFullID, subKey);
                    break;
                }
            }
            else
            {
                // System parts are searched with the entity's sub key, except for design-symbol
                // classes, which use an empty sub key.
                subKey = GetSubKey(fEntityBuf);
                if (partsItem.IsDesignSymbolClass())
                {
                    subKey = "";
                }
                language = PartsID.GetPartsLanguage(partsItem.SheetID);
                if (Application.get_SpotPartsTreeItemsSystem(language) != null)
                {
                    treeItem = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsItem.FolderFullID, subKey);
                }
            }
            if (treeItem == null)
            {
                // Without a tree item the entity is still editable when it is a user part with a
                // folder, when a design symbol is edited in a mode other than EditParts, or when
                // its parts ID is a dummy. Otherwise it returns null.
                if (((fEntityBuf.GetType() != typeof(UserPart)) || (fEntityBuf.GetPartsFolder() == null)) &&
                    ((editMode == SpotPartsCommandArg.SpotPartsModes.EditParts) || (!fEntityBuf.IsDesignSymbol())) &&
                    ((fEntityBuf.PartsID == null) || (!fEntityBuf.PartsID.IsDummy())))
                {
                    return null;
                }
            }
            else
            {
                var treeList = treeItem.Parent;
                if ((treeList != null) && (treeList.ParentTreeList != null))
                {
                    // Tree control is reported when the parent list has no control type, type
                    // "Tree", or class "DesignSymbolCtrl". The flag is left unchanged when the
                    // list or its parent is missing.
                    isTreeCtrl = (String.IsNullOrEmpty(treeList.ParentTreeList.CtrlType) ||
                        (treeList.ParentTreeList.CtrlType == "Tree") ||
                        (treeList.ParentTreeList.CtrlClass == "DesignSymbolCtrl"));
                }
            }
            // EditSymbol on an entity that is not a design symbol keeps the entity but drops its
            // tree item, so GetSpotPartsCommandArg marks the dialog as having no selection.
            if ((editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol) && (!fEntityBuf.IsDesignSymbol()))
            {
                treeItem = null;
            }
            return fEntityBuf;
        }
        /// <summary>
        /// Chooses the base entity for the whole grouped selection, or returns null when any entity
        /// cannot be edited or the entities cannot be edited together. It also passes back the
        /// base's tree item, sheet info and language, and sets isMixiedSelect when parts differ.
        /// Every entity's tree dialog path must agree with the first one found; only the pair
        /// 単線記号[部材] and 機器･器具[部材] may mix.
        /// </summary>
        private static FacilityEntity GetEditBaseEntity(SpotPartsCommandArg.SpotPartsModes editMode, Dictionary<string, List<FacilityEntity>> selectEntities, IDrawingSurface drawingSurface, ref SpotPartsTreeItem treeItem, ref PartsSheetInfo sheetInfo, ref SpotPartsTreeLanguage language, ref bool isMixiedSelect)
        {
            var partsName = "";
            var guyouState = "";
            var fCtrlLock = false;
            FacilityEntity editBaseEntity = null;
            foreach (var nKey in selectEntities.Keys)
            {
                var nextEntities = selectEntities[nKey];
                var pcRevID = "";
                var resetRevID = "";
                var resetUpdate = "";
                // Tree control starts as true for each group and is updated by every entity's
                // lookup.
                var isTreeCtrl = true;
                FacilityEntity fEntityBase = null;

                for (int i = 0; i < nextEntities.Count; i++)
                {
                    FacilityEntity fEntity = nextEntities[i];
                    if (fEntity == null)
                    {
                        return null;
                    }
                    SpotPartsTreeItem treeItemc = null;
                    PartsSheetInfo sheetInfoc = null;
                    SpotPartsTreeLanguage languagec = default(SpotPartsTreeLanguage);
                    FacilityEntity fEntityBufc = GetEditBaseEntity(editMode, fEntity, drawingSurface, ref treeItemc, ref sheetInfoc, ref languagec, ref pcRevID, ref resetRevID, ref resetUpdate, ref isTreeCtrl);
                    if (fEntityBufc == null)
                    {
                        return null;
                    }
                    if (treeItemc != null)
                    {
                        var treeList = treeItemc.Parent;
                        if (treeList != null)
                        {
                            var parentPath = treeList.ParentTreeDialog.FullPath;
                            if (String.IsNullOrEmpty(partsName))
                            {
                                partsName = parentPath;
                            }
                            if ((partsName != parentPath) && ((parentPath != "単線記号[部材]" || partsName != "機器･器具[部材]") && (parentPath != "機器･器具[部材]" || partsName != "単線記号[部材]")))
                            {	// 複数種のコントロールを同時に指定した場合、エラー
                                return null;
                            }
                        }
                    }

                    if (fEntityBase == null)
                    {
                        fEntityBase = fEntityBufc;
                    }

                    var partsItemBuf1 = GetEditPartsItem(editMode, fEntity, drawingSurface);
                    if (partsItemBuf1 == null)
                    {
                        return null;
                    }
                    // The machine-like branch is used for machine-like or water-parts entities
                    // under the first category prefix, and for any path outside the three
                    // prefixes, including an empty path when no tree item was found. All other
                    // entities take the folder-group branch.
                    if ((partsName.StartsWith("配管[部材]")) && ((fEntityBufc.IsLikeMachine()) || (fEntityBufc.EntityType == "Facility.Machine.WaterParts")) ||
                        (!((partsName.StartsWith("配管[部材]")) || (partsName.StartsWith("ダクト[部材]")) || (partsName.StartsWith("電気[部材]")))))
                    {
                        if (editBaseEntity == null)
                        {
                            editBaseEntity = fEntityBufc;
                            treeItem = treeItemc;
                            sheetInfo = sheetInfoc;
                            language = languagec;
                        }

                        // Every entity must match the first accepted entity under IsSameParts.
                        if (!IsSameParts(editMode, fEntity, editBaseEntity, drawingSurface, isTreeCtrl, ref isMixiedSelect))
                        {
                            return null;
                        }

                        if (partsItemBuf1.IsNeedRevision())
                        {
                            // When the item needs a revision, the base moves to this entity when
                            // its revision differs from both recorded revisions and either equals
                            // the PC sheet revision or has a later update date under
                            // String.Compare.
                            if ((resetRevID != partsItemBuf1.SheetRevisionID) &&
                                (resetRevID != pcRevID) &&
                                ((pcRevID == partsItemBuf1.SheetRevisionID) || (String.Compare(resetUpdate, partsItemBuf1.SheetUpdateDate) < 0)))
                            {
                                resetRevID = partsItemBuf1.SheetRevisionID;
                                resetUpdate = partsItemBuf1.SheetUpdateDate;
                                editBaseEntity = fEntity;
                            }
                        }
                    }
                    else
                    {
                        // Folder-group branch: each entity must match the first entity of its own
                        // group.
                        if (!IsSamePartsFolderFullID(fEntityBase, fEntity, isTreeCtrl))
                        {
                            return null;
                        }
                        if (editBaseEntity == null)
                        {
                            // The base and its shape type come from the first entity across all
                            // groups. The lock state comes from its tree list.
                            var fCtrl = treeItemc.Parent;
                            if (fCtrl != null)
                            {
                                fCtrlLock = fCtrl.IsEditLock();
                            }
                            editBaseEntity = fEntityBufc;
                            guyouState = GetEditPartsItem(editMode, fEntityBufc, drawingSurface).GetPropertyValue("形状タイプ");
                            treeItem = treeItemc;
                            sheetInfo = sheetInfoc;
                            language = languagec;
                        }
                        // A locked list allows only the base entity's group; reaching any other
                        // group key returns null.
                        if (fCtrlLock)
                        {
                            if (editBaseEntity.PartsFolderFullID != nKey)
                            {
                                return null;
                            }
                        }
                        // An entity in a container, unless it is being removed from it, must allow
                        // a change to the base's shape type, and the group's first entity must
                        // allow this entity's shape type.
                        if (fEntity.ContainerID != 0)
                        {
                            if (!fEntity.IsRemoveContainer())
                            {
                                var fEntityGuyou = partsItemBuf1.GetPropertyValue("形状タイプ");
                                if (!Command.CanChanged(fEntityBufc, guyouState))
                                {
                                    return null;
                                }
                                if (!Command.CanChanged(fEntityBase, fEntityGuyou))
                                {
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            return editBaseEntity;
        }
        /// <summary>
        /// Builds the dialog arguments from the base entity and the entities to edit. These cover
        /// the selection flags, lock state, single or multi type, the parts folder, the sheet file
        /// type and revision check, the default tree selection, stem-link properties and lighting
        /// data. It returns null when the edited item has no parent folder.
        /// </summary>
        public static SpotPartsCommandArg GetSpotPartsCommandArg(SpotPartsCommandArg.SpotPartsModes editMode, FacilityEntity fEntity, List<FacilityEntity> fEntityList, IDrawingSurface drawingSurface, ValleLia.Tools.SpotPartsTreeItem treeItem, ValleLia.Databases.PartsSheetInfo sheetInfo, ValleLia.Tools.SpotPartsTreeLanguage language, bool isMixiedSelect)
        {
            string dEntities = null;

            SpotPartsCommandArg spotPartsCommandArg = new SpotPartsCommandArg(editMode);
            // No tree item, or an EditAll design symbol whose symbol refers to a different parts
            // ID than the entity's, opens the dialog with nothing preselected.
            if (treeItem == null)
            {
                spotPartsCommandArg.EditNotSelect = true;
            }
            else if (editMode == SpotPartsCommandArg.SpotPartsModes.EditAll)
            {
                if (fEntity.IsDesignSymbol())
                {
                    var region = fEntity.GetDesignSymbolPartsItem();
                    if (region != null)
                    {
                        var parts = region.GetDesignSymbolRefPartsID();
                        if (fEntity.PartsID != parts)
                        {
                            spotPartsCommandArg.EditNotSelect = true;
                        }
                    }
                }
            }
            spotPartsCommandArg.SelectedLanguage = language;
            spotPartsCommandArg.EditCheckDataKeys = new StringCollection();
            // The list is locked when the base tree item's parent list reports an edit lock;
            // OnInitialize and the fitting paths read this flag.
            spotPartsCommandArg.EditListLock = ((treeItem != null) && (treeItem.Parent.IsEditLock()));
            spotPartsCommandArg.EditDataSet = false;
            spotPartsCommandArg.EditMixiedSelect = isMixiedSelect;

            spotPartsCommandArg.SingleType = fEntity.IsSingle() ? SpotPartsCommandArg.SingleTypes.Single : SpotPartsCommandArg.SingleTypes.Multi;
            spotPartsCommandArg.NonAggregate = fEntity.NonAggregate;
            spotPartsCommandArg.EditSelectEntityBase = fEntity;
            spotPartsCommandArg.EditSelectEntities = fEntityList;
            spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.System;

            var partsItemBase = GetEditPartsItem(editMode, fEntity, drawingSurface);
            if (partsItemBase != null)
            {
                spotPartsCommandArg.SelectPartsFolder = partsItemBase.ParentFolder;
            }
            PartsFolder contItem = spotPartsCommandArg.SelectPartsFolder;
            if (contItem == null)
            {
                return null;
            }
            spotPartsCommandArg.EditEqualsRevisionID = true;
            if (sheetInfo != null)
            {
                // Only user sheets check revisions. A sheet revision that differs from the
                // folder's clears EditEqualsRevisionID. Maker sheets only set the file type.
                var isCheckRevision = false;
                switch (sheetInfo.FileType)
                {
                case PartsSheetFileTypes.UserLocal:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserLocal;
                    isCheckRevision = true;
                    break;
                case PartsSheetFileTypes.UserSharing:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserSharing;
                    isCheckRevision = true;
                    break;
                case PartsSheetFileTypes.MakerLocal:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.MakerLocal;
                    break;
                case PartsSheetFileTypes.MakerSharing:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.MakerSharing;
                    break;
                case PartsSheetFileTypes.UserDesignSymbolLocal:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolLocal;
                    isCheckRevision = true;
                    break;
                case PartsSheetFileTypes.UserDesignSymbolSharing:
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolSharing;
                    isCheckRevision = true;
                    break;
                }
                if ((isCheckRevision) && (sheetInfo.SheetRevisionID != contItem.SheetRevisionID))
                {
                    spotPartsCommandArg.EditEqualsRevisionID = false;
                }
            }
            else if (contItem.IsUserParts())
            {
                // Without sheet info, user parts open the user-local dialog, and design-symbol
                // folders open the user or maker design-symbol dialog. Anything else keeps the
                // System type set above.
                spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserLocal;
            }
            else if (spotPartsCommandArg.SelectPartsFolder.IsDesignSymbolClass())
            {
                if (spotPartsCommandArg.SelectPartsFolder.IsUserDesignSymbol())
                {
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolLocal;
                }
                else
                {
                    spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.MakerDesignSymbolSharing;
                }
            }
            // EditSymbol on an entity that is not a design symbol always opens the user
            // design-symbol dialog, overriding the choices above.
            if ((editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol) && (!fEntity.IsDesignSymbol()))
            {
                spotPartsCommandArg.DlgFileType = PartsSheetFileTypes.UserDesignSymbolLocal;
            }

            spotPartsCommandArg.PartsParameters = fEntity.GetSpotPartsParameters();

            dEntities = "";
            fEntity.GetParameter("PartsIDParametric", ref dEntities);

            // With a tree item the dialog preselects the current item: its design-symbol ID for a
            // design symbol outside EditParts, its parts ID otherwise, together with any
            // PartsIDParametric value.
            if (treeItem != null)
            {
                var def = fEntity.PartsID.FullID;
                if ((editMode != SpotPartsCommandArg.SpotPartsModes.EditParts) && (fEntity.IsDesignSymbol()))
                {
                    def = fEntity.DesignSymbolPartsID;
                }
                spotPartsCommandArg.SetDefault(treeItem.Parent.FullPath, def, dEntities);

                spotPartsCommandArg.SelectTreeDialogName = spotPartsCommandArg.DefaultDialogName;
            }
            else
            {
                // With no tree item the dialog name comes from the file type: design-symbol types
                // use 単線記号[部材], all others 機器･器具[部材].
                if ((spotPartsCommandArg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolSharing) ||
                    (spotPartsCommandArg.DlgFileType == PartsSheetFileTypes.MakerDesignSymbolSharing) ||
                    (spotPartsCommandArg.DlgFileType == PartsSheetFileTypes.UserDesignSymbolLocal))
                {
                    spotPartsCommandArg.SelectTreeDialogName = "単線記号[部材]";
                }
                else
                {
                    spotPartsCommandArg.SelectTreeDialogName = "機器･器具[部材]";
                }
            }

            // Each property flagged as a stem link is parsed from its stem info code and stored
            // under its key.
            var fEntityKeys = fEntity.GetPropertyKeys();
            foreach (var key in fEntityKeys)
            {
                if (fEntity.GetPropertyIsStemLinkProperties(key))
                {
                    var value = fEntity.GetPropertyStemInfoCode(key);
                    spotPartsCommandArg.StemLinkProperties.Add(key, StemLinkProperties.Parse(value));
                }
            }

            // The lighting data stored in the entity's database is merged into the arguments.
            spotPartsCommandArg.LoadLightDatas.Marge(fEntity.Database.LpLightDistributionDatas);
            
            return spotPartsCommandArg;
        }

        /// <summary>
        /// Groups the selected facility entities by PartsFolderFullID, keeping selection order
        /// inside each group. Entities that are not facility entities are skipped. For example,
        /// entities in folders F, G, F give F: [first, third] and G: [second].
        /// </summary>
        private static void SetEditTargetEntity(SelectEntity selectEntity, Dictionary<string, List<FacilityEntity>> dic)
        {
            for (int i = 0; i < selectEntity.Count; i++)
            {
                FacilityEntity fEntity = selectEntity[i].Entity as FacilityEntity;
                if (fEntity != null)
                {
                    if (dic.ContainsKey(fEntity.PartsFolderFullID))
                    {
                        dic[fEntity.PartsFolderFullID].Add(fEntity);
                    }
                    else
                    {
                        var entities = new List<FacilityEntity>();
                        entities.Add(fEntity);
                        dic[fEntity.PartsFolderFullID] = entities;
                    }
                }
            }
        }
        #endregion
    }
}
