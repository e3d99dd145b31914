/*
 * A panel with a purpose drop-down, a lead-line check box and a three-entry direction drop-down,
 * whose choices are read from and written to application parameters under keys that contain a
 * caller-supplied save key. The constructor records the category order of the purpose list.
 * AddPurposeComboBox uses that order to fill the purpose drop-down with Purpose objects grouped by
 * category, with separator strings between groups. The selection handler moves the selection off
 * separators and relays change notifications through the panel's own events. The purpose list must
 * be filled before AcquireParameters runs, since SetPurpose can only select items that are already
 * present.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility {
    /// <summary>
    /// The purpose list mixes Purpose objects with separator strings, so the accessors that return
    /// a Purpose check the item type first.
    /// </summary>
    public class StandPipeMarkManualCreatePanel : UserControl, ICommandChildPanel {
        #region Component Designer

        private ComboBoxWithHeadline comboBoxWithHeadlinePurpose;
        private CheckBox checkBoxLeadLine;
        private ComboBoxWithHeadline comboBoxWithHeadlineDirection;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private IContainer components = null;

        private bool duct;
        private bool design;
        private string sizeType;
        /// <summary>
        /// Holds one inner list per purpose category, each with that category's item names in
        /// enumeration order; AddPurposeComboBox matches these names against Purpose.PurposeType to
        /// order and group entries.
        /// </summary>
        private List<List<string>> purposeOrder;
        /// <summary>
        /// Index of the last selection that landed on a Purpose; the selection handler compares a
        /// new index with it to tell whether the user moved down or up onto a separator.
        /// </summary>
        private int purposeNoBak;
        /// <summary>
        /// Inserted into every parameter key, so panels created with different keys keep separate
        /// stored settings.
        /// </summary>
        private string saveKey;

        public StandPipeMarkManualCreatePanel(string saveKey) {
            try {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.saveKey = saveKey;

                this.Text = "作図方法";

                purposeNoBak = 0;

                #region 配置順

                purposeOrder = new List<List<string>>();
                // The enumerator is walked by hand and disposed in the finally block, as foreach
                // would do, so categories keep the order PurposeList yields them.
                IEnumerator categories = Application.PurposeList.GetEnumerator();
                try {
                    while (categories.MoveNext()) {
                        PurposeCategory category = (PurposeCategory)categories.Current;
                        List<string> items = new List<string>();
                        foreach (PurposeItem purposeItem in category) {
                            items.Add(purposeItem.Name);
                        }

                        purposeOrder.Add(items);
                    }
                } finally {
                    IDisposable disposable = categories as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }

                #endregion

                {
                    // Three fixed entries, so ArrowDirection uses indices 0, 1 and 2 in this
                    // order.
                    string infotext = "上向き";
                    comboBoxWithHeadlineDirection.Items.Add(infotext);
                }
                {
                    string infotext = "下向き";
                    comboBoxWithHeadlineDirection.Items.Add(infotext);
                }
                {
                    string infotext = "なし";
                    comboBoxWithHeadlineDirection.Items.Add(infotext);
                }
            } catch {
                // Disposes the partly built control before rethrowing, so its designer components
                // are released when construction fails.
                Dispose();

                throw;
            }
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Designer components are released only on explicit disposal; the finally block
            // disposes the base control even if releasing them throws.
            if (disposing) {
                try {
                    if (components != null) {
                        components.Dispose();
                    }
                } finally {
                    base.Dispose(disposing);
                }
            } else {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(StandPipeMarkManualCreatePanel));
            this.comboBoxWithHeadlinePurpose = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxLeadLine = new System.Windows.Forms.CheckBox();
            this.comboBoxWithHeadlineDirection = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlinePurpose
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
            this.comboBoxWithHeadlinePurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePurpose.DropDownHeight = 350;
            this.comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
            this.comboBoxWithHeadlinePurpose.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePurpose_SelectedIndexChanged);
            // 
            // checkBoxLeadLine
            // 
            resources.ApplyResources(this.checkBoxLeadLine, "checkBoxLeadLine");
            this.checkBoxLeadLine.Name = "checkBoxLeadLine";
            this.checkBoxLeadLine.UseVisualStyleBackColor = true;
            this.checkBoxLeadLine.CheckedChanged += new System.EventHandler(this.checkBoxLeadLine_CheckedChanged);
            // 
            // comboBoxWithHeadlineDirection
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineDirection, "comboBoxWithHeadlineDirection");
            this.comboBoxWithHeadlineDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineDirection.Name = "comboBoxWithHeadlineDirection";
            // 
            // StandPipeMarkManualCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineDirection);
            this.Controls.Add(this.checkBoxLeadLine);
            this.Controls.Add(this.comboBoxWithHeadlinePurpose);
            this.Name = "StandPipeMarkManualCreatePanel";
            this.ResumeLayout(false);
        }

        #endregion

        #region プロパティ

        public uint PurposeID {
            get {
                // Returns 0 both when nothing is selected and when a separator string is selected,
                // since only Purpose items carry an ID.
                if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0) {
                    Purpose purposeEntity =
                        comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Purpose;
                    if (purposeEntity != null)
                        return purposeEntity.ID;
                    return 0;
                }
                return 0;
            }
            set {
                // Selects the first item whose ID matches; with no match the current selection is
                // left unchanged.
                for (int i = 0; i < comboBoxWithHeadlinePurpose.Items.Count; i++) {
                    Purpose purposeEntity = comboBoxWithHeadlinePurpose.Items[i] as Purpose;
                    if (purposeEntity != null && purposeEntity.ID == value) {
                        comboBoxWithHeadlinePurpose.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        public Purpose Purpose {
            get {
                // Null when nothing is selected or when a separator is selected, because the
                // as-cast fails on strings.
                if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0)
                    return comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex] as Purpose;
                return null;
            }
        }

        /// <summary>
        /// Pairs a display name with an entity and a purpose id; ToString returns Name, so an item
        /// of this type shows as its name wherever ToString is used.
        /// </summary>
        private class NameIdPair {
            public string Name;
            public DbEntity Entity;
            public int PurposeId;

            public NameIdPair(string name, DbEntity entity, int purposeId) {
                Name = name;
                Entity = entity;
                PurposeId = purposeId;
            }

            public override string ToString() {
                return Name;
            }
        }

        public bool LeadLine {
            get { return checkBoxLeadLine.Checked; }
            set { checkBoxLeadLine.Checked = value; }
        }

        /// <summary>
        /// Index into the three direction entries added in the constructor; the parameter methods
        /// store and restore it as a plain integer.
        /// </summary>
        public int ArrowDirection {
            get { return comboBoxWithHeadlineDirection.SelectedIndex; }
            set { comboBoxWithHeadlineDirection.SelectedIndex = value; }
        }

        /// <summary>
        /// Raw index into the purpose list that counts separator strings, so it is not a position
        /// among purposes alone.
        /// </summary>
        public int PurposeIndex {
            get { return comboBoxWithHeadlinePurpose.SelectedIndex; }
            set { comboBoxWithHeadlinePurpose.SelectedIndex = value; }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// Only empties the list; purposeNoBak keeps its old value.
        /// </summary>
        public void ClearPurposeComboBox() {
            comboBoxWithHeadlinePurpose.Items.Clear();
        }

        /// <summary>
        /// Appends rather than replaces. Purposes are grouped in purposeOrder's category order.
        /// Example: order [[A,B],[C]] and purposes typed B, A, C and X give A, B, separator, C. X
        /// matches no name and is not added.
        /// </summary>
        public void AddPurposeComboBox(DbEntities entities) {
            List<Purpose> purposes = new List<Purpose>();

            foreach (DbEntity entity in entities.Values) {
                Purpose purpose = entity as Purpose;
                if (purpose != null) purposes.Add(purpose);
            }
            foreach (List<string> ds in purposeOrder) {
                List<Purpose> category = new List<Purpose>();
                foreach (string s in ds) {
                    for (int i = 0; i < purposes.Count; i++) {
                        if (purposes[i].PurposeType == s) {
                            category.Add(purposes[i]);
                            // Removing a matched purpose keeps it from being added again if a
                            // later name also matches, and i-- rechecks the element that moved
                            // into slot i.
                            purposes.RemoveAt(i);
                            i--;
                        }
                    }
                }
                if (category.Count > 0) {
                    if (comboBoxWithHeadlinePurpose.Items.Count > 0) {
                        // A separator is added only when the list already has items and its last
                        // item is not a string, so two separators never sit side by side and the
                        // first group in an empty list gets none.
                        if (comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.Items.Count - 1] as string == null) {
                            string infotext = "--------------";
                            comboBoxWithHeadlinePurpose.Items.Add(infotext);
                        }
                    }
                    for (int i = 0; i < category.Count; i++) comboBoxWithHeadlinePurpose.Items.Add(category[i]);
                }
            }
        }

        /// <summary>
        /// 用途のスイッチを、指定された名前の用途に設定します。
        /// </summary>
        /// <param name="strName">用途の略称または呼び名</param>
        /// <param name="nameType">true(略称); false(呼び名) </param>
        public void SetPurpose(string strName, bool nameType) {
            // The loop ends early by setting i to Count once a match is selected, so only the
            // first matching item is chosen.
            if (comboBoxWithHeadlinePurpose.Items != null) {
                for (int i = 0; i < comboBoxWithHeadlinePurpose.Items.Count; i++) {
                    Purpose purpose = comboBoxWithHeadlinePurpose.Items[i] as Purpose;

                    if (purpose != null) {
                        if (nameType) {
                            if (purpose.Name == strName) {
                                comboBoxWithHeadlinePurpose.SelectedIndex = i;
                                i = comboBoxWithHeadlinePurpose.Items.Count;    // ループ脱出
                            }
                        } else {
                            if (purpose.PurposeType == strName) {
                                comboBoxWithHeadlinePurpose.SelectedIndex = i;
                                i = comboBoxWithHeadlinePurpose.Items.Count;    // ループ脱出
                            }
                        }
                    }
                }
            }
            // When nothing matched and nothing was selected before, falls back to the first item,
            // which AddPurposeComboBox never makes a separator; an existing selection survives a
            // failed match.
            if (comboBoxWithHeadlinePurpose.SelectedIndex < 0 && comboBoxWithHeadlinePurpose.Items != null
                                                                 && comboBoxWithHeadlinePurpose.Items.Count > 0) {
                comboBoxWithHeadlinePurpose.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 用途のスイッチを、指定された略称の用途に設定します。
        /// </summary>
        /// <param name="strName">用途の略称</param>
        public void SetPurpose(string strName) {
            // Matches on Name, the same value UpdateParameters stores.
            SetPurpose(strName, true);
        }

        // パラメータ取得
        public virtual void AcquireParameters() {
            // Keys take the form
            // CmdPanel.General.StandPipeMarkManualCreatePanel.<saveKey>.<setting>, matching those
            // written by UpdateParameters.
            string strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".Purpose";
            string str = Parameters.get_String(strKey);

            SetPurpose(str);

            strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".LeadLine";
            // Falls back to false and 0 when nothing is stored; assigning these can raise the
            // panel's change events.
            LeadLine = Parameters.GetBoolean(strKey, false);

            strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".ArrowDirection";
            ArrowDirection = Parameters.GetInt32(strKey, 0);
        }

        // パラメータ更新
        public virtual void UpdateParameters() {
            // 種類
            {
                string strUse = "";

                // An out-of-range selection is replaced by the first item. A separator, a purpose
                // reporting IsNoSetting, or an empty name leaves the stored purpose as it was.
                if (comboBoxWithHeadlinePurpose.Items.Count > 0) {
                    int index = comboBoxWithHeadlinePurpose.SelectedIndex;
                    if (index < 0 || index >= comboBoxWithHeadlinePurpose.Items.Count) index = 0;
                    Purpose purpose = comboBoxWithHeadlinePurpose.Items[index] as Purpose;
                    if ((purpose != null) && (!purpose.IsNoSetting())) strUse = purpose.Name;
                }
                if (!string.IsNullOrEmpty(strUse)) {
                    string strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".Purpose";
                    Parameters.set_String(strKey, strUse);
                }
            }

            {
                string strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".LeadLine";
                // Lead line and arrow direction are written whatever their values.
                Parameters.set_Boolean(strKey, LeadLine);
            }

            {
                string strKey = "CmdPanel.General.StandPipeMarkManualCreatePanel." + saveKey + ".ArrowDirection";
                Parameters.set_Int32(strKey, ArrowDirection);
            }
        }

        /// <summary>
        /// Replaces the target's items with this panel's items, separators included, and copies the
        /// current index so the target shows the same selection.
        /// </summary>
        public void CopyPurposeComboBox(ComboBoxWithHeadline comboBox) {
            comboBox.Items.Clear();
            foreach (object o in comboBoxWithHeadlinePurpose.Items) comboBox.Items.Add(o);
            comboBox.SelectedIndex = comboBoxWithHeadlinePurpose.SelectedIndex;
        }

        /// <summary>
        /// Does the same as CopyPurposeComboBox for the three direction entries.
        /// </summary>
        public void CopyArrowDirectionComboBox(ComboBoxWithHeadline comboBox) {
            comboBox.Items.Clear();
            foreach (object o in comboBoxWithHeadlineDirection.Items) comboBox.Items.Add(o);
            comboBox.SelectedIndex = comboBoxWithHeadlineDirection.SelectedIndex;
        }

        #endregion

        #region イベント

        /// <summary>
        /// Each of the three specific events reports one control. The matching handler raises
        /// PanelChanged right after it.
        /// </summary>
        public event EventHandler Purpose_SelectedIndex;

        public event EventHandler LeadLine_CheckedChanged;

        public event EventHandler DispSize_CheckedChanged;

        public event EventHandler PanelChanged;
        #endregion
        /// <summary>
        /// Moves the selection off any item whose exact type is not Purpose. Moving down (previous
        /// index not above the new one) goes one further, or back one at the list end. Moving up
        /// goes back one, or forward at index 0. Example: with P0, P1, separator, P2 and
        /// purposeNoBak 1, choosing 2 moves to 3; from 3, choosing 2 moves to 1.
        /// </summary>
        private void comboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, EventArgs e) {
            if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0) {
                if (comboBoxWithHeadlinePurpose.Items[comboBoxWithHeadlinePurpose.SelectedIndex].GetType() != typeof(Purpose)) {
                    if (purposeNoBak <= comboBoxWithHeadlinePurpose.SelectedIndex) {
                        if (comboBoxWithHeadlinePurpose.SelectedIndex < comboBoxWithHeadlinePurpose.Items.Count - 1) {
                            // This assignment runs this handler again for the new index, which
                            // records it and raises the events before this call continues.
                            comboBoxWithHeadlinePurpose.SelectedIndex = comboBoxWithHeadlinePurpose.SelectedIndex + 1;
                        } else {
                            comboBoxWithHeadlinePurpose.SelectedIndex = comboBoxWithHeadlinePurpose.SelectedIndex - 1;
                        }
                    } else {
                        if (comboBoxWithHeadlinePurpose.SelectedIndex > 0) {
                            comboBoxWithHeadlinePurpose.SelectedIndex = comboBoxWithHeadlinePurpose.SelectedIndex - 1;
                        } else {
                            comboBoxWithHeadlinePurpose.SelectedIndex = comboBoxWithHeadlinePurpose.SelectedIndex + 1;
                        }
                    }
                }
            }

            // Only a non-negative index is remembered, so clearing the selection keeps the last
            // reference point for direction.
            if (comboBoxWithHeadlinePurpose.SelectedIndex >= 0) {
                purposeNoBak = comboBoxWithHeadlinePurpose.SelectedIndex;
            }

            // イベント発火
            Purpose_SelectedIndex?.Invoke(this, e);
            // PanelChanged follows the specific event so listeners can react to any change in the
            // panel with one subscription.
            PanelChanged?.Invoke(this, e);
        }

        private void checkBoxLeadLine_CheckedChanged(object sender, EventArgs e) {
            // イベント発火
            LeadLine_CheckedChanged?.Invoke(this, e);
            PanelChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raises DispSize_CheckedChanged and then PanelChanged, in the same order as the other
        /// handlers.
        /// </summary>
        private void checkBoxDispSize_CheckedChanged(object sender, EventArgs e) {
            // イベント発火
            DispSize_CheckedChanged?.Invoke(this, e);
            PanelChanged?.Invoke(this, e);
        }
}
}
