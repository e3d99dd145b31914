using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using static ValleLia.Entities.FacilityItems.CoverArea;

namespace ValleLia.Commands.Facility
{
    public partial class CoverPipeEditPanel
    {
        /// <summary>
        /// The parts of this cover kind that the exchange name settings list (さや管, 天井キャップ,
        /// 防火区画, UB貫通), keyed by their full parts ID.
        /// </summary>
        private Dictionary<string, ValleLia.Tools.ExchangeNameSetting> GetCoverParts()
        {
            if (this.exNameSettings == null)
            {
                return new Dictionary<string, ValleLia.Tools.ExchangeNameSetting>();
            }
            switch (this.coverType)
            {
                case CoverAreaType.CeilingCap:
                    return this.exNameSettings.CeilingCap;
                case CoverAreaType.Fireproof:
                    return this.exNameSettings.Fireproof;
                case CoverAreaType.UBpenet:
                    return this.exNameSettings.UBpenet;
                default:
                    return this.exNameSettings.SayaKan;
            }
        }

        /// <summary>
        /// 材質の一覧: one entry per parts folder that holds parts of this cover kind (its folder
        /// name in the parts sheets, else its folder ID), in the order the settings list them.
        /// </summary>
        private void SetFolderComboBox()
        {
            this.ids = new List<PartsID>();
            this.comboBoxWithHeadlineMaterial.Items.Clear();
            foreach (string fullID in this.GetCoverParts().Keys)
            {
                PartsID partsID = new PartsID(fullID);
                if (partsID.IsEqualFolder(this.ids))
                {
                    continue;
                }
                this.ids.Add(partsID);
                PartsFolder folder = (this.sheets != null) ? this.sheets.GetPartsFolder(partsID) : null;
                string name = (folder != null && folder.DefaultFolder != null && folder.DefaultFolder.Count > 0)
                    ? folder.DefaultFolder[folder.DefaultFolder.Count - 1] : partsID.FolderFullID;
                this.comboBoxWithHeadlineMaterial.Items.Add(name);
            }
            if (this.comboBoxWithHeadlineMaterial.Items.Count > 0)
            {
                this.comboBoxWithHeadlineMaterial.SelectedIndex = 0;
            }
            this.SetItemComboBox();
        }

        /// <summary>
        /// 型式の一覧: the parts of the chosen material's folder (their parts name in the settings,
        /// else their item ID).
        /// </summary>
        private void SetItemComboBox()
        {
            this.itemIDs = new List<string>();
            this.comboBoxWithHeadlineModelNo.Items.Clear();
            int materialIndex = this.comboBoxWithHeadlineMaterial.SelectedIndex;
            if (this.ids == null || materialIndex < 0 || materialIndex >= this.ids.Count)
            {
                return;
            }
            PartsID folderID = this.ids[materialIndex];
            foreach (KeyValuePair<string, ValleLia.Tools.ExchangeNameSetting> part in this.GetCoverParts())
            {
                PartsID partsID = new PartsID(part.Key);
                if (partsID.FolderFullID != folderID.FolderFullID)
                {
                    continue;
                }
                this.itemIDs.Add(partsID.ItemID);
                string name = (part.Value != null && !string.IsNullOrEmpty(part.Value.PartsName)) ? part.Value.PartsName : partsID.ItemID;
                this.comboBoxWithHeadlineModelNo.Items.Add(name);
            }
            if (this.comboBoxWithHeadlineModelNo.Items.Count > 0)
            {
                this.comboBoxWithHeadlineModelNo.SelectedIndex = 0;
            }
        }

        private string ParameterKey
        {
            get { return "CmdPanel.Facility.CoverPipeEditPanel." + this.coverType + "."; }
        }

        /// <summary>
        /// The last mode (add, move, delete, change), length and part of this cover kind.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string key = this.ParameterKey;
            int mode = ValleLia.Application.Parameters.GetInt32(key + "Mode", 0);
            // each mode setter unchecks the other three, so only the stored one is set
            switch (mode)
            {
                case 1: this.Move = true; break;
                case 2: this.Delete = true; break;
                case 3: this.Change = true; break;
                default: this.Add = true; break;
            }
            this.Length = ValleLia.Application.Parameters.GetDouble(key + "Length", this.Length);
            string partsFullID = ValleLia.Application.Parameters.GetString(key + "PartsID", "");
            if (!string.IsNullOrEmpty(partsFullID))
            {
                this.PartsID = new PartsID(partsFullID);
            }
        }

        public virtual void UpdateParameters()
        {
            string key = this.ParameterKey;
            int mode = this.Move ? 1 : this.Delete ? 2 : this.Change ? 3 : 0;
            ValleLia.Application.Parameters.SetValue(key + "Mode", mode);
            ValleLia.Application.Parameters.SetValue(key + "Length", this.Length);
            ValleLia.Application.Parameters.SetValue(key + "PartsID", this.PartsID.FullID);
        }
    }
}
