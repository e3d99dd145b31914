/*
 * Implements a WinForms panel for the print settings of viewports, with two check boxes: print
 * enabled, and viewport name printing enabled. Each check box controls whether a detail button is
 * usable, and each button opens a modal dialog that edits the same SettingsProvider held in
 * newPrintSetting. That object gets its data in one of two ways: AcquireParameters loads it from
 * the drawing, or Import merges the settings of one or more viewports, with Indeterminate shown
 * where they disagree. UpdateParameters writes the check states into it and copies every key into
 * the drawing database under a suffix chosen by the caller type. The ViewportResize caller skips
 * both the load and the save, and the panel's events report changes to the host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートエンティティ印刷情報パネル
    /// </summary>
    public class ViewportPrintPanel : UserControl, ICommandChildPanel
    {
        /// <summary>印刷可否のチェックボックス</summary>
        private CheckBox enablePrintCheckBox;

        /// <summary>ビューポート名印刷可否のチェックボックス</summary>
        private CheckBox enableViewportNamePrintCheckBox;

        /// <summary>炎心線印刷詳細ボタン</summary>
        private FlatButton flameDetailButton;

        /// <summary>ビューポート名印刷詳細ボタン</summary>
        private FlatButton viewportNameDetailButton;

        /// <summary>コンポーネント</summary>
        private Container components;

        /// <summary>呼出元コマンド</summary>
        private Command command;

        /// <summary>印刷設定詳細の情報保持用オブジェクト</summary>
        private SettingsProvider newPrintSetting;

        /// <summary>呼出元タイプ</summary>
        private CallerType callerType;

        /// <summary>
        /// 印刷可否変更イベント
        /// </summary>
        public event EventHandler EnablePrintChanged;

        /// <summary>
        /// 炎心線詳細設定訂正イベント
        /// </summary>
        public event EventHandler FlameDetailDialogCommitted;

        /// <summary>
        /// 印刷可否変更イベント
        /// </summary>
        public event EventHandler EnableViewportNamePrintChanged;

        /// <summary>
        /// ビューポート名詳細設定訂正イベント
        /// </summary>
        public event EventHandler ViewportNameDetailDialogCommitted;

        /// <summary>呼出元タイプ</summary>
        public enum CallerType
        {
            /// <summary>作成</summary>
            ViewportCreate, 
            /// <summary>面ビューポート外形作成</summary>            
            ViewportCreateOfPlane,
            /// <summary>断面作成</summary>            
            ViewportCreateOfSection,
            /// <summary>リサイズ</summary>            
            ViewportResize,
            /// <summary>図形に合わせて作成</summary>            
            ViewportCreateToShape,
        }        

        /// <summary>コンストラクタ</summary>
        /// <param name="command">呼出元コマンド</param>
        /// <param name="callerType">呼出元タイプ</param>
        public ViewportPrintPanel(Command command, CallerType callerType)
        {
            // isCompleted stays false if any step below throws, so the finally block can release
            // the partly built control while the exception still propagates.
            var isCompleted = false;

            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                base.Text = "印刷";

                this.command = command;
                // Creating an empty settings object here means NewPrintSetting and the handlers
                // always have an object, even for ViewportResize, where AcquireParameters never
                // replaces it.
                this.newPrintSetting = new SettingsProvider(DpiHelper.DeviceDpi);
                this.callerType = callerType;
                isCompleted = true;
            }
            finally
            {
                if (isCompleted == false)
                {
                    // This calls the base Dispose directly and does not go through this class's
                    // override.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>使用中のリソースをすべてクリーンアップします。</summary>        
        private void CleanupManagedResources()
        {
            // components may be null, so it is disposed only when it has been set.
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewportPrintPanel));
            this.enablePrintCheckBox = new CheckBox();
            this.enableViewportNamePrintCheckBox = new CheckBox();
            this.flameDetailButton = new FlatButton();
            this.viewportNameDetailButton = new FlatButton();
            this.SuspendLayout();
            // 
            // enablePrintCheckBox
            // 
            resources.ApplyResources(this.enablePrintCheckBox, "enablePrintCheckBox");
            this.enablePrintCheckBox.Name = "enablePrintCheckBox";
            this.enablePrintCheckBox.UseVisualStyleBackColor = true;
            this.enablePrintCheckBox.CheckedChanged += new EventHandler(this.EnablePrintCheckBox_CheckedChanged);
            this.enablePrintCheckBox.EnabledChanged += new EventHandler(this.EnablePrintCheckBox_EnabledChanged);
            // 
            // enableViewportNamePrintCheckBox
            // 
            resources.ApplyResources(this.enableViewportNamePrintCheckBox, "enableViewportNamePrintCheckBox");
            this.enableViewportNamePrintCheckBox.Name = "enableViewportNamePrintCheckBox";
            this.enableViewportNamePrintCheckBox.UseVisualStyleBackColor = true;
            this.enableViewportNamePrintCheckBox.CheckedChanged += new EventHandler(this.EnableViewportNamePrintCheckBox_CheckedChanged);
            this.enableViewportNamePrintCheckBox.EnabledChanged += new EventHandler(this.EnableViewportNamePrintCheckBox_EnabledChanged);
            // 
            // flameDetailButton
            // 
            resources.ApplyResources(this.flameDetailButton, "flameDetailButton");
            this.flameDetailButton.FlatStyle = false;
            this.flameDetailButton.Name = "flameDetailButton";
            this.flameDetailButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flameDetailButton.ButtonClick += new EventHandler(this.FlameDetailButton_ButtonClick);
            // 
            // viewportNameDetailButton
            // 
            resources.ApplyResources(this.viewportNameDetailButton, "viewportNameDetailButton");
            this.viewportNameDetailButton.FlatStyle = false;
            this.viewportNameDetailButton.Name = "viewportNameDetailButton";
            this.viewportNameDetailButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.viewportNameDetailButton.ButtonClick += new EventHandler(this.ViewportNameDetailButton_ButtonClick);
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.viewportNameDetailButton);
            this.Controls.Add(this.flameDetailButton);
            this.Controls.Add(this.enableViewportNamePrintCheckBox);
            this.Controls.Add(this.enablePrintCheckBox);
            this.Name = "ViewportPrintPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>印刷可否のチェックボックスの有効状態</summary>
        public bool EnabledEnablePrintCheckBox
        { 
            get { return this.enablePrintCheckBox.Enabled; } 
            // Setting Enabled raises EnabledChanged, which recomputes whether flameDetailButton is
            // usable.
            set { this.enablePrintCheckBox.Enabled = value; } 
        }

        /// <summary>印刷可否のチェックボックスの有効状態</summary>
        public bool EnabledEnableViewportNamePrintCheckBox
        { 
            get { return enableViewportNamePrintCheckBox.Enabled; } 
            set { enableViewportNamePrintCheckBox.Enabled = value; } 
        }
        
        /// <summary>印刷設定のチェック状態</summary>
        public CheckState EnablePrintCheckBox
        {
            get { return this.enablePrintCheckBox.CheckState; }
            // Setting a different state can raise CheckedChanged, which writes the value into
            // newPrintSetting unless the new state is Indeterminate.
            set { this.enablePrintCheckBox.CheckState = value; }
        }

        /// <summary>印刷設定のチェック状態</summary>
        public CheckState EnableViewportNamePrintCheckBox
        {
            get { return this.enableViewportNamePrintCheckBox.CheckState; }
            set { this.enableViewportNamePrintCheckBox.CheckState = value; }
        }

        /// <summary>印刷設定詳細の情報保持用オブジェクト</summary>
        public SettingsProvider NewPrintSetting { get { return this.newPrintSetting; } }

        /// <summary>パラメータを取得する</summary>
        public virtual void AcquireParameters()
        {


            // A resize keeps the current settings object and check states instead of loading from
            // the drawing.
            if (this.callerType != CallerType.ViewportResize)
            {
                // This replaces the whole object, so values from an earlier Import or dialog edit
                // are dropped; the key suffix comes from GetParametersKey.
                this.newPrintSetting = this.command.LoadPrintSettingFromDrawing(this.GetParametersKey());

                // A missing key reads as false. Setting Checked raises CheckedChanged, which
                // writes the same value back into the freshly loaded settings.
                this.enablePrintCheckBox.Checked = this.newPrintSetting.GetBoolean("PrintSettingViewPort.EnablePrint", false);

                this.enableViewportNamePrintCheckBox.Checked = this.newPrintSetting.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint", false);

            }
        }

        /// <summary>パラメータを図面に反映する</summary>
        public virtual void UpdateParameters()
        {
            // A resize writes nothing back to the drawing.
            if (this.callerType != CallerType.ViewportResize)
            {
                var enablePrintKey = "PrintSettingViewPort.EnablePrint";
                // Checked is true for both Checked and Indeterminate, so an Indeterminate box
                // stores true here.
                this.newPrintSetting.set_Boolean(enablePrintKey, this.enablePrintCheckBox.Checked);

                var enableViewportNamePrintKey = "PrintSettingViewPort.EnableViewportNamePrint";
                this.newPrintSetting.set_Boolean(enableViewportNamePrintKey, this.enableViewportNamePrintCheckBox.Checked);

                // Saving runs after both set_Boolean calls so that the copy in the drawing
                // database holds the current check states.
                this.SaveToDrawingDatabaseSettings();
            }
        }

        /// <summary>指定した複数情報のインポート</summary>
        /// <param name="databaseSettingsList">図面設定リスト</param>
        private void Import(List<SettingsProvider> databaseSettingsList)
        {
            // Clearing first keeps settings from a previous import from leaking into the merge.
            this.newPrintSetting.Clear();

            SettingsProvider filterPrintSetting;
            var isCompleted = false;
            foreach (var databaseSettings in databaseSettingsList)
            {
                // Each viewport's settings pass through the command's filter before they are
                // merged.
                filterPrintSetting = this.command.FilterPrintSetting(databaseSettings);

                // isCompleted marks that the first entry has been taken. With three viewports the
                // steps are Copy, then UnionKeyWith, then UnionKeyWith.
                if (isCompleted)
                {
                    this.newPrintSetting.UnionKeyWith(filterPrintSetting,false);
                }
                else
                {
                    this.newPrintSetting.Copy(filterPrintSetting);
                }
                isCompleted = true;
            }

            // When IsExistsEmptyValue reports no empty value for the key, the stored boolean sets
            // a definite state; otherwise the box shows Indeterminate. The CheckedChanged handler
            // does not write while the box is Indeterminate.
            if (this.newPrintSetting.IsExistsEmptyValue("PrintSettingViewPort.EnablePrint") == false)
            {
                if (this.newPrintSetting.GetBoolean("PrintSettingViewPort.EnablePrint", false) == true)
                {
                    this.enablePrintCheckBox.CheckState = CheckState.Checked;
                }
                else
                {
                    this.enablePrintCheckBox.CheckState = CheckState.Unchecked;
                }
            }
            else
            {
                this.enablePrintCheckBox.CheckState = CheckState.Indeterminate;
            }

            // This applies the same three-way mapping to the viewport name flag.
            if (this.newPrintSetting.IsExistsEmptyValue("PrintSettingViewPort.EnableViewportNamePrint") == false)
            {
                if (this.newPrintSetting.GetBoolean("PrintSettingViewPort.EnableViewportNamePrint", false) == true)
                {
                    this.enableViewportNamePrintCheckBox.CheckState = CheckState.Checked;
                }
                else
                {
                    this.enableViewportNamePrintCheckBox.CheckState = CheckState.Unchecked;
                }
            }
            else
            {
                this.enableViewportNamePrintCheckBox.CheckState = CheckState.Indeterminate;
            }
        }

        /// <summary>複数図形の情報インポート</summary>
        /// <param name="viewportEntities">ビューポートエンティティリスト</param>
        public void Import(List<Viewport> viewportEntities)
        {
            // This gathers each viewport's exported print settings so that the shared merge logic
            // can combine them.
            List<SettingsProvider> databaseSettingsList = new List<SettingsProvider>();
            foreach (var viewportEntity in viewportEntities)
            {                
                databaseSettingsList.Add(viewportEntity.ExportPrintSetting());
            }

            this.Import(databaseSettingsList);
        }

        /// <summary>単一図形の情報インポート</summary>
        /// <param name="databaseSettings">図面設定</param>
        public void Import(SettingsProvider databaseSettings)
        {
            // Wrapping a single settings object in a one-item list reuses the merge path, which
            // then simply copies it.
            var databaseSettingsList = new List<SettingsProvider>();
            databaseSettingsList.Add(databaseSettings);

            this.Import(databaseSettingsList);            
        }

        /// <summary>図面DB保存キーの文字取得</summary>
        private string GetParametersKey()
        {
            string key;

            // Only section creation gets its own suffix. For example,
            // "PrintSettingViewPort.EnablePrint" is stored as
            // "PrintSettingViewPort.EnablePrint.ViewportCreateOfSection" there, and as
            // "PrintSettingViewPort.EnablePrint.Common" for every other caller type.
            if (this.callerType == CallerType.ViewportCreateOfSection)
            {
                key = ".ViewportCreateOfSection";
            }
            else
            {
                key = ".Common";
            }

            return key;
        }

        /// <summary>図面DBに保存</summary>
        private void SaveToDrawingDatabaseSettings()
        {
            var key = this.GetParametersKey();

            foreach (var k in this.newPrintSetting.Keys)
            {
                // The indexer overwrites an existing entry or adds a new one, so every key in
                // newPrintSetting reaches the drawing with the suffix appended.
                this.command.Database.Settings.Dictionary[k + key] = this.newPrintSetting.Dictionary[k];
            }
        }

        /// <summary>印刷可否のチェックボックス有効状態変更動作</summary>
        /// <param name="sender">画面上の印刷可否のチェックボックス</param>
        /// <param name="e">EventArgs</param>
        private void EnablePrintCheckBox_EnabledChanged(object sender, EventArgs e)
        {
            // The detail button is usable only while the box is both enabled and checked.
            // Indeterminate counts as checked because Checked is then true.
            this.flameDetailButton.Enabled = ( this.EnabledEnablePrintCheckBox && this.enablePrintCheckBox.Checked );
        }

        /// <summary>印刷可否のチェック状態の変更動作</summary>
        /// <param name="sender">画面上の印刷可否のチェックボックス</param>
        /// <param name="e">EventArgs</param>
        private void EnablePrintCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.flameDetailButton.Enabled = (this.EnabledEnablePrintCheckBox && this.enablePrintCheckBox.Checked);

            // The Indeterminate state is skipped so that a mixed value from a multi-viewport
            // import is not overwritten with true.
            if (this.EnablePrintCheckBox != CheckState.Indeterminate)
            {
                var key = "PrintSettingViewPort.EnablePrint";
                this.newPrintSetting.set_Boolean(key, this.enablePrintCheckBox.Checked);
            }

            // Listeners receive the check box as sender, not the panel.
            this.EnablePrintChanged?.Invoke(sender, e);
        }

        /// <summary>印刷可否のチェックボックス有効状態変更動作</summary>
        /// <param name="sender">画面上の印刷可否のチェックボックス</param>
        /// <param name="e">EventArgs</param>
        private void EnableViewportNamePrintCheckBox_EnabledChanged(object sender, EventArgs e)
        {
            // This applies the same rule as the print flag: the name detail button follows the
            // box's enabled and checked state.
            this.viewportNameDetailButton.Enabled = (this.EnabledEnableViewportNamePrintCheckBox && this.enableViewportNamePrintCheckBox.Checked);
        }

        /// <summary>印刷可否のチェック状態の変更動作</summary>
        /// <param name="sender">画面上の印刷可否のチェックボックス</param>
        /// <param name="e">EventArgs</param>
        private void EnableViewportNamePrintCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.viewportNameDetailButton.Enabled = (this.EnabledEnableViewportNamePrintCheckBox && this.enableViewportNamePrintCheckBox.Checked);

            // This has the same Indeterminate guard as the print flag, to keep mixed imported
            // values intact.
            if (this.EnableViewportNamePrintCheckBox != CheckState.Indeterminate)
            {
                var key = "PrintSettingViewPort.EnableViewportNamePrint";
                this.newPrintSetting.set_Boolean(key, this.enableViewportNamePrintCheckBox.Checked);
            }

            this.EnableViewportNamePrintChanged?.Invoke(sender, e);
        }

        /// <summary>炎心線印刷詳細ボタンを押した時の動作</summary>
        /// <param name="sender">炎心線印刷詳細ボタン</param>
        /// <param name="e">EventArgs</param>
        private void FlameDetailButton_ButtonClick(object sender, EventArgs e)
        {
            FlamePrintDetailDialog dialog = new FlamePrintDetailDialog();
            // The dialog reads from the panel's shared settings object, so it starts from the
            // current merged or loaded values.
            dialog.Load(this.newPrintSetting);

            // Save and the commit event run only on OK, so on any other result the dialog writes
            // nothing back.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                dialog.Save(this.newPrintSetting);
                // The panel itself is the sender, and no details of the change are passed.
                this.FlameDetailDialogCommitted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>ビューポート名印刷詳細ボタンを押した時の動作</summary>
        /// <param name="sender">ビューポート名印刷詳細ボタン</param>
        /// <param name="e">EventArgs</param>
        private void ViewportNameDetailButton_ButtonClick(object sender, EventArgs e)
        {
            ViewportNamePrintDetailDialog dialog = new ViewportNamePrintDetailDialog();
            // This works like the flame detail dialog, but with viewport name settings.
            dialog.Load(this.newPrintSetting);

            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                dialog.Save(this.newPrintSetting);
                this.ViewportNameDetailDialogCommitted?.Invoke(this, EventArgs.Empty);
            }
        }        
        
        /// <summary>アンマネージ エラーを含む、このコンポーネントによって使用されているすべてのリソースをクリーンアップします。</summary>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On explicit disposal, the owned components are released first. The finally block
            // still calls the base Dispose if that cleanup throws, and during finalization only
            // the base is called.
            if (disposing)
            {
                try
                {
                    this.CleanupManagedResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }    
    }
}
