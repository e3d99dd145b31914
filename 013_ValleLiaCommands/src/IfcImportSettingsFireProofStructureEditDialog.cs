/*
 * Edits one rule that ties an IFC property-set triple (classification, item, value) to either a
 * fire-proof structure or a fire/smoke compartment type, chosen by the constructor's flag. The
 * constructor sets up only one of the two target lists, hides the other and shrinks the form by
 * its height. The three triple boxes rebuild their drop-down items from the IFC property sets each
 * time they open, each narrowed by the choices already made. The caller sets and reads the
 * properties around showing the dialog, and closing with OK is refused until all three triple
 * fields hold text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands {
    /// <summary>
    /// IFC読込の設定編集画面の防火性能部位の区分けの設定ダイアログ画面
    /// </summary>
    public class IfcImportSettingsFireProofStructureEditDialog : Form,  ValleLia.Forms.IMoveFocusByEnterKey {

         //インスタンス変数定義
        /* メソッド一覧 P:プロパティ M:メソッド */
        /* P PsetName */
        /* P PsetItem */
        /* P PsetValue */
        /* P FireProofStructure */
        /* P FireCompartmentType */
        /* M MoveFocusByEnterKey */
        /* M ClassificationComboBox_DropDown */
        /* M ItemComboBox_DropDown */
        /* M ValueComboBox_DropDown */
        /* M IfcImportSettingsFireProofStructureEditDialog_FormClosing */

        private Button cancelButton;
        private Button okButton;
        private ValueBox itemComboBox;
        private ValueBox classificationComboBox;
        private ValueBox valueComboBox;
        private ValueBox fireProofStructureListComboBox;
        private ValueBox fireCompartmentDivisionTypeListComboBox;
        private IContainer components;

        public IfcImportSettingsFireProofStructureEditDialog(bool  isFireCompartment, IfcInformation ifcInfo,
                                    FireCompartmentTypes fireCompartmentTypes) {
            InitializeComponent();
            // InitializeComponent sets the border to None, so this line must run after it to give
            // the dialog a fixed frame.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Application.DpiHelper.SetupDefaultFont(this);

            //防火・防煙区画時は防火性能部位は表示しない
            isFireCompartmentMode = isFireCompartment;
            if(isFireCompartment) {
                Text = "防火・防煙区画の設定";
                if(fireCompartmentTypes != null) {
                   // Without compartment types the list stays empty with no selection, so the
                   // FireCompartmentType getter returns kNone with an empty name.
                   fireCompartmentDivisionTypeListComboBox.Items.AddRange(fireCompartmentTypes.Types);
                   // Preselects the first compartment type so the dialog opens with a valid
                   // choice.
                   fireCompartmentDivisionTypeListComboBox.SelectedIndex = 0;
                }
                //FireCompartmentDivisionTypeListComboBoxの位置を移動
                var p = fireProofStructureListComboBox.Location;
                fireCompartmentDivisionTypeListComboBox.Location = p;

                fireProofStructureListComboBox.Visible = false;

                //ダイアログ画面の高さを調整
                int height = fireProofStructureListComboBox.Height;
                // Only one of the two target lists is visible, so the form loses one list's
                // height. In compartment mode the compartment list is moved into the structure
                // list's slot first.
                Height -= height;
            } else {
                const string kFireProofStructureListName = "FireProofStructureList";
                // The structure list is filled from the application's named value list, whose
                // items carry the enum name as their Value. The FireProofStructure getter and
                // setter rely on this.
                foreach(ValueListItem item  in Application.ValueLists[kFireProofStructureListName]) {
                    fireProofStructureListComboBox.Items.Add(item);
                }
                // Preselects the first entry, so the getter returns a real structure rather than
                // kNone unless the list is empty.
                fireProofStructureListComboBox.SelectedIndex = 0;

                fireCompartmentDivisionTypeListComboBox.Visible = false;
                //ダイアログ画面の高さを調整
                int height = fireCompartmentDivisionTypeListComboBox.Height;
                Height -= height;
            }
            this.ifcInformation = ifcInfo;

            //IFC情報がない場合は、区分けの設定情報を編集不可とする
            if(ifcInfo == null) {
                // With no IFC data there is nothing to list, so the three boxes become plain text
                // entry. The drop-down handlers also do nothing while ifcInformation is null.
                classificationComboBox.Style = ValueBoxStyle.Text;
                itemComboBox.Style = ValueBoxStyle.Text;
                valueComboBox.Style = ValueBoxStyle.Text;
            }
            // GC.KeepAlive(this) appears at the end of most members here. It keeps the form
            // reachable until that point of each call.
            GC.KeepAlive(this);
        }

        private bool isFireCompartmentMode;
        /// <summary>
        /// This is the only source for the three drop-down lists. Null means the triple can only be
        /// typed by hand.
        /// </summary>
        private IfcInformation ifcInformation;

        /// <summary>
        /// Builds the controls, applies their resources and wires the three DropDown handlers and
        /// the FormClosing check. Only the cancel button is set as CancelButton, so Escape closes
        /// with Cancel and skips validation.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IfcImportSettingsFireProofStructureEditDialog));
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.itemComboBox = new ValueBox();
            this.classificationComboBox = new ValueBox();
            this.valueComboBox = new ValueBox();
            this.fireProofStructureListComboBox = new ValueBox();
            this.fireCompartmentDivisionTypeListComboBox = new ValueBox();
            this.SuspendLayout();
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // itemComboBox
            //
            resources.ApplyResources(this.itemComboBox, "itemComboBox");
            this.itemComboBox.Name = "itemComboBox";
            this.itemComboBox.Style = ValueBoxStyle.DropDown;
            this.itemComboBox.DropDown += new EventHandler(this.ItemComboBox_DropDown);
            //
            // classificationComboBox
            //
            resources.ApplyResources(this.classificationComboBox, "classificationComboBox");
            this.classificationComboBox.Name = "classificationComboBox";
            this.classificationComboBox.Style = ValueBoxStyle.DropDown;
            this.classificationComboBox.DropDown += new EventHandler(this.ClassificationComboBox_DropDown);
            //
            // valueComboBox
            //
            resources.ApplyResources(this.valueComboBox, "valueComboBox");
            this.valueComboBox.Name = "valueComboBox";
            this.valueComboBox.Style = ValueBoxStyle.DropDown;
            this.valueComboBox.DropDown += new EventHandler(this.ValueComboBox_DropDown);
            //
            // fireProofStructureListComboBox
            //
            resources.ApplyResources(this.fireProofStructureListComboBox, "fireProofStructureListComboBox");
            this.fireProofStructureListComboBox.Name = "fireProofStructureListComboBox";
            this.fireProofStructureListComboBox.Style = ValueBoxStyle.DropDownList;
            //
            // fireCompartmentDivisionTypeListComboBox
            //
            resources.ApplyResources(this.fireCompartmentDivisionTypeListComboBox, "fireCompartmentDivisionTypeListComboBox");
            this.fireCompartmentDivisionTypeListComboBox.Name = "fireCompartmentDivisionTypeListComboBox";
            this.fireCompartmentDivisionTypeListComboBox.Style = ValueBoxStyle.DropDownList;
            //
            // IfcImportSettingsFireProofStructureEditDialog
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.fireCompartmentDivisionTypeListComboBox);
            this.Controls.Add(this.fireProofStructureListComboBox);
            this.Controls.Add(this.valueComboBox);
            this.Controls.Add(this.classificationComboBox);
            this.Controls.Add(this.itemComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IfcImportSettingsFireProofStructureEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.IfcImportSettingsFireProofStructureEditDialog_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// プロパティは分類
        /// </summary>
        /// <value>プロパティは分類</value>
        public string PsetName{
            get {
                string rv = classificationComboBox.Value;
                GC.KeepAlive(this);
                return rv;
            }
            set {
                classificationComboBox.Value = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// プロパティは項目
        /// </summary>
        /// <value>プロパティは項目</value>
        public string PsetItem {
            get {
                string rv = itemComboBox.Value;
                GC.KeepAlive(this);
                return rv;
            }
            set {
                itemComboBox.Value = value;
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// プロパティは値
        /// </summary>
        /// <value>プロパティは値</value>
        public string PsetValue {
            get {
                string rv = valueComboBox.Value;
                GC.KeepAlive(this);
                return rv;
            }
            set {
                valueComboBox.Value = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// プロパティは防火構造
        /// </summary>
        /// <value>プロパティは防火構造</value>
        public FireProofStructure FireProofStructure {
            get {
                //防火構造のリストの選択インデックスが-1（初期値）は何も返さない
                if(this.fireProofStructureListComboBox.SelectedIndex < 0) {
                    GC.KeepAlive(this);
                    // Reached when the list is empty or nothing is selected.
                    return FireProofStructure.kNone;
                }
                var box = fireProofStructureListComboBox;
                // The selected item's Value string is turned back into the enum, so list values
                // must match enum member names.
                var rv = StringConvert.ToEnum<FireProofStructure>(((ValueListItem)box.Items[box.SelectedIndex]).Value);
                GC.KeepAlive(this);

                return rv;
            }
            set {
                // A linear search compares each item's Value with the enum name from ToString. If
                // nothing matches, the previous selection stays as it was.
                for(int i = 0; i < fireProofStructureListComboBox.Items.Count; i++) {
                    if(((ValueListItem)fireProofStructureListComboBox.Items[i]).Value ==
                       ((FireProofStructure)value).ToString()) {
                        fireProofStructureListComboBox.SelectedIndex = i;
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// プロパティは防火上主要である区画の種類
        /// </summary>
        /// <value>プロパティは防火上主要である区画の種類</value>
        public FireCompartmentType FireCompartmentType {
            get {
                //防火上主要である区画の種類のリストの選択インデックスが-1（初期値）は何も返さない
                if(this.fireCompartmentDivisionTypeListComboBox.SelectedIndex < 0) {
                    GC.KeepAlive(this);
                    return new FireCompartmentType(FireCompartmentDivisionType.kNone, "");
                }
                // The list holds the FireCompartmentType objects added from Types, so the selected
                // item is returned as is.
                FireCompartmentType item = (FireCompartmentType)this.fireCompartmentDivisionTypeListComboBox.SelectedItem;

                GC.KeepAlive(this);
                return item;
            }
            set {
                // The selection is set to whatever position IndexOf reports for the given type.
                int index = fireCompartmentDivisionTypeListComboBox.IndexOf(value);
                fireCompartmentDivisionTypeListComboBox.SelectedIndex = index;
                GC.KeepAlive(this);
            }
        }

        //----- インターフェースメソッド

        /// <summary>
        /// エンターキーが押された時にフォーカスを移動するコントロールを管理する
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
            // The order of these calls sets the Enter-key order: classification, then item, then
            // value, all in group 0.
            list.Add( this.classificationComboBox, 0);
            list.Add( this.itemComboBox, 0);
            list.Add( this.valueComboBox, 0);
            GC.KeepAlive(this);
        }

        //---- イベントメソッド
        /// <summary>
        /// 「分類」選択時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClassificationComboBox_DropDown(object sender, EventArgs e) {
            if(ifcInformation != null) {
                // The items are rebuilt on every open, so they match the current IFC data. The
                // Contains check keeps each classification name once, e.g. three property values
                // under "A" give one "A" entry.
                classificationComboBox.Items.Clear();

                foreach(IfcPropertySetValue pSet in ifcInformation.PropertySet) {
                    if(classificationComboBox.Items.Contains(pSet.PsetName) == false) {
                        classificationComboBox.Items.Add(pSet.PsetName);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 「項目」選択時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemComboBox_DropDown(object sender, EventArgs e) {
            //分類から絞り込む
            if(ifcInformation != null) {
                // Item names are narrowed only when the typed classification matches some property
                // set. For example, an unknown classification "X" finds no match, so every item
                // name is offered instead of none.
                bool isPsetFilter = false;
                foreach(var item in ifcInformation.PropertySet) {
                    if(item.PsetName == this.PsetName) {
                        isPsetFilter = true;
                        break;
                    }
                }

                itemComboBox.Items.Clear();

                foreach(IfcPropertySetValue pSet in ifcInformation.PropertySet) {
                    // The item is skipped only when filtering is on and its classification
                    // differs. Without a filter every item name passes, still kept once each.
                    if((isPsetFilter && pSet.PsetName != this.PsetName) == false) {
                        if(itemComboBox.Items.Contains(pSet.ItemName) == false) {
                            itemComboBox.Items.Add(pSet.ItemName);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 「値」選択時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueComboBox_DropDown(object sender, EventArgs e) {
            if(ifcInformation != null) {
                // Values are narrowed only when the exact classification and item pair exists in
                // the data. Otherwise the values of all property sets are offered.
                bool isFilter = ifcInformation.PropertySet.Contains(this.PsetName, this.PsetItem);

                valueComboBox.Items.Clear();

                foreach(IfcPropertySetValue pSet in ifcInformation.PropertySet) {
                    if(isFilter == false || (pSet.PsetName == this.PsetName && pSet.ItemName == this.PsetItem)) {
                        // Each property set yields its own value strings, and each is added once
                        // across all matching sets.
                        foreach(string value in pSet) {
                            if(valueComboBox.Items.Contains(value) == false) {
                                valueComboBox.Items.Add(value);
                            }
                        }
                    }

                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダイアログ画面クローズ時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IfcImportSettingsFireProofStructureEditDialog_FormClosing(object sender, FormClosingEventArgs e) {
            // Only closing with OK is checked. Cancel or Escape closes without validation.
            if(DialogResult != DialogResult.OK) { return; }

            //分類がない場合は、ダイアログ画面のOK処理を中止する
            if(string.IsNullOrEmpty(PsetName)) {
                Application.MessageBox.ShowError("分類が設定されていません。", Text);
                // Setting Cancel keeps the dialog open. The checks run in field order, so only the
                // first empty field is reported at a time.
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }

            //項目がない場合は、ダイアログ画面のOK処理を中止する
            if(string.IsNullOrEmpty(PsetItem)) {
                Application.MessageBox.ShowError("項目が設定されていません。", Text);
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }

            //値がない場合は、ダイアログ画面のOK処理を中止する
            if(string.IsNullOrEmpty(PsetValue)) {
                Application.MessageBox.ShowError("値が設定されていません。", Text);
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }

        }

        /// <summary>使用中のリソースをすべてクリーンアップします。</summary>
        /// <param name="disposing">こちらが true の場合、マネージ リソースと管理対象外のリソースの両方を破棄します。 false の場合は、管理対象外リソースだけを破棄します</param>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing) {
            // When disposing, the owned components container goes first. The finally block ensures
            // the base form is still disposed if that throws.
            if(disposing == true) {
                try {
                    this.DisposeComponents();
                } finally {
                    base.Dispose(true);
                }
                return;
            }
            // When not disposing, only the base form's cleanup runs and the container is left
            // alone.
            base.Dispose(false);
            return;
        }

        private void DisposeComponents() {
            // The container is copied to a local and checked, so nothing happens when no
            // components container is set.
            IContainer container = components;
            if(container != null) {
                container.Dispose();
            }
            GC.KeepAlive(this);
            return;
        }
    }
}
