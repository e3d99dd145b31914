using Controls = ValleLia.Forms.Controls;
using System.Windows.Forms;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
    // reset command
    public partial class UserPartsReset : Command
    {
        // selected entity
        private Databases.DbEntities entities;

        // first reset item
        private Databases.PartsItem partsItemReset;

        /// <summary>create command instance</summary>
        public UserPartsReset()
        {
        }

        /// <summary>called once after new instance was created before any other
        /// method is invoked.</summary>
        /// <param name="cmd">this array with 2 elements, first cmd element is
        /// CommandName, second one is ByShift or ByControl or None</param>
        /// <param name="args">If command is invoked by name, this string array
        /// may contain any string if command is string paramter is given
        /// to return true.  If command is not invoked by name, this should be
        /// null or empty.</param>
        /// <param name="selectEntity">if this command allow to select first,
        /// this paramter is null if command is not selected first and
        /// is selected target entiy if command is selected first.</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // set selected targets
            this.entities = selectEntity.GetEntities();
            return true;
        }

        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Exists = true;

            // disable if target is not selected
            status.Enabled = selectEntity.Count > 0;
            // reload sharing parts file
            if (Application.SharingSettings.EnabledSharingParts && Application.SharingSettings.IsNeedReadParts())
            {
                (new Controls.FormWait(delegate ()
                {
                    // The last file time is recorded only after the reload, so the next status
                    // check does not reload again.
                    ResetSpotPartsSharing();
                    Application.SharingSettings.SetLastFileTime();
                })).ShowDialog();
            }
            // Holds the folder of the first user part; every later part must match it exactly or
            // the command is disabled.
            string folderFullID = "";
            for (int i = 0; i < selectEntity.Count; i++)
            {
                var userPart = selectEntity[i].Entity as UserPart;
                if (userPart == null)
                {
                    // Any selected entity that is not a user part disables the command for the
                    // whole selection.
                    status.Enabled = false;
                    break;
                }
                else if (i == 0)
                {
                    // Only the first item is checked against the user sheet list; later items pass
                    // if they share its folder, so one valid sheet stands for the whole selection.
                    if (Databases.PartsSheets.GetPartsSheetInfoUser(userPart.PartsID.SheetID) == null)
                    {
                        status.Enabled = false;
                        break;
                    }
                    else
                    {
                        folderFullID = userPart.PartsID.FolderFullID;
                    }
                }
                else if (folderFullID != userPart.PartsID.FolderFullID)
                {
                    status.Enabled = false;
                    break;
                }
            }
        }

        public override void OnStart()
        {
            // Stops at the first user part whose library item can still be found; only that item
            // is kept for the reset.
            foreach (var entity in this.entities.Values)
            {
                var userPart = entity as UserPart;
                if (userPart != null)
                {
                    var partsItem = userPart.GetPartsItem();
                    if (partsItem != null)
                    {
                        var info = Databases.PartsSheets.GetPartsSheetInfoUser(partsItem.SheetID);
                        if (info != null)
                        {
                            // A fresh sheet with the stored file type is used so the item comes
                            // from the library file, not from the placed part.
                            var sheet = new Databases.PartsSheets();
                            sheet.FileType = info.FileType;
                            var reset = sheet.GetPartsItem(partsItem.PartsID);
                            this.partsItemReset = reset;
                            if (partsItemReset != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // If no library item was found, the command ends without showing the dialog or
            // changing anything.
            if (this.partsItemReset != null)
            {
                var dlg = new UserPartsResetDlg();
                // dialog display
                if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
                {
                    // output reset command
                    this.ResetParts(dlg);
                    // register updated entities
                    this.FlushUpdateEntities();
                }
                else
                {
                    // On cancel, pending updates are dropped (the database keeps no modify event
                    // of its own to commit).
                    this.CancelUpdateEntities();
                }
            }
            // Runs on every path, so the command always ends after a single start.
            CommandEnd();
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Puts back what the dialog ticks, from each selected user part's own library item:
        /// number, name, parts codes, properties, chained sizes, aggregation and the lighting
        /// values as ChangePartsArg's reset flags, the shape when "parts" is ticked. The emergency
        /// lighting values of a lighting reset go back to the item's too.
        /// </summary>
        private void ResetParts(UserPartsResetDlg dlg)
        {
            var changePartsArg = new ChangePartsArg();
            changePartsArg.IsResetTypeNumber = dlg.IsResetNo;
            changePartsArg.IsResetName = dlg.IsResetName;
            changePartsArg.IsResetPartsCode = dlg.IsResetPartsCode;
            changePartsArg.IsResetPartsInformation = dlg.IsResetProp;
            changePartsArg.IsResetChainedSize = dlg.IsResetChain;
            changePartsArg.IsResetAggregate = dlg.IsResetAgg;
            changePartsArg.IsResetIllumination = dlg.IsResetLight;
            if (dlg.IsResetLight)
            {
                foreach (var entity in this.entities.Values)
                {
                    var userPart = entity as UserPart;
                    if (userPart != null)
                    {
                        ResetEmergencyLightingPropertyValue(userPart);
                    }
                }
            }
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> errorMessages = null;
            this.ResetParts(false, this.entities, changePartsArg, dlg.IsResetParts, false, ref errorMessages);
            if (errorMessages != null)
            {
                foreach (var pair in errorMessages)
                {
                    Application.Message.Error(pair.Key);
                    foreach (string detail in pair.Value)
                    {
                        Application.Message.Error(detail);
                    }
                }
            }
        }

        private void ResetEmergencyLightingPropertyValue(UserPart userPart)
        {
            // Illuminance is reset unconditionally, whatever the count holds.
            userPart.ResetPropertyValue("Lp_EmergencyLighting.Illuminance");

            string s;
            var count_text = "Lp_EmergencyLighting.Count";

            // The count is read before its own reset so the old value still decides how many
            // numbered entries to clear; an empty or non-numeric value clears none.
            s = userPart.GetPropertyValue(count_text, "");
            userPart.ResetPropertyValue(count_text);
            int i, count = 0;
            if (!string.IsNullOrEmpty(s))
            {
                if (int.TryParse(s, out count))
                {
                    for (i = 0; i < count; i++)
                    {
                        userPart.ResetPropertyValue("Lp_EmergencyLighting" + i);
                    }
                }
            }
        }
    }
}
