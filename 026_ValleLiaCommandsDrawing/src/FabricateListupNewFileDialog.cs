/*
 * Sets up a new template: the user picks an existing template as a base and types a name for the
 * new one. The constructor stores the mode and the user's templates, then SetComboBox fills the
 * drop-down. It lists the built-in templates for that mode first, then the user templates, and
 * restores the selection saved in the application parameters for that mode. After OK, the caller
 * reads CurrentTemplate for the chosen base and NewName for the new name; TemplateName can
 * preselect an entry by its display text. OK rejects an empty name or one equal to the display
 * text of any listed template, built-in or user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// Fabricateリストアップ用の新規ファイルダイアログクラス
	/// </summary>
	public class FabricateListupNewFileDialog : Form {
		/// <summary>
		/// Fabricateリストアップで使用する出力形式を指定するフラグ
		/// </summary>
		public enum TemplateMode {
			/// <summary>
			/// リストアップ
			/// </summary>
			FablicateList = 0,
			/// <summary>
			/// ユニットチャート
			/// </summary>
			UnitChart = 1,
			/// <summary>
			/// ダクトユニットチャート
			/// </summary>
			DuctUnitChart = 2,
			/// <summary>
			/// スパイラルダクトユニットチャート
			/// </summary>
			SpiralDuctUnitChart = 3,
			/// <summary>
			/// 簡易リストアップ(スパイラル)
			/// </summary>
			SpiralDuctFablicateList = 4,
			/// <summary>
			/// FabricateDuct : ダクト継手製作図
			/// </summary>
			FabricateDuctChart = 5,
			/// <summary>
			/// FabricateDuct : 簡易リストアップ 直管
			/// </summary>
			FabricateDuctStraightList = 6,
			/// <summary>
			/// FabricateDuct : 簡易リストアップ フランジ
			/// </summary>
			FabricateDuctFlangeList = 7,
		}

		/// <summary>
		/// 初期化ダイアログ
		/// </summary>
		/// <param name="customTemplates">ユーザーリストアップ項目</param>
		/// <param name="mode">テンプレート種別</param>
		public FabricateListupNewFileDialog( List<FabricateTemplate> customTemplates, TemplateMode mode ) {
			InitializeComponent();

			this.MinimumSize = this.Size;
			this.MaximumSize = new Size( DpiHelper.ToDevice( 1280 ), this.Height );
			DpiHelper.SetupDefaultFont( this );

			// Both fields must be set before SetComboBox, which reads the mode and iterates the
			// user templates.
			templateMode = mode;
			this.customTemplates = customTemplates;
			this.SetComboBox();
		}

		/// <summary>
		/// テンプレート名を設定
		/// </summary>
		public string TemplateName {
			set {
				// Entries are matched by their ToString text and the first match wins; if nothing
				// matches, the current selection is left as it was.
				for (int i = 0; i < this.comboBoxWithHeadline1.Items.Count; i++) {
					if (this.comboBoxWithHeadline1.Items[i].ToString() == value) {
						this.comboBoxWithHeadline1.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 現在表示しているテンプレートをレイアウトテンプレートのインスタンスで返す。
		/// </summary>
		public FabricateTemplate CurrentTemplate {
			get {
				// With no selection this returns null, so callers must handle null before using
				// the template.
				if (this.comboBoxWithHeadline1.SelectedIndex >= 0) {
					return this.comboBoxWithHeadline1.Items[this.comboBoxWithHeadline1.SelectedIndex] as FabricateTemplate;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// 新規作成したテンプレート名 
		/// </summary>
		public string NewName {
			get {
				return this.textBoxWithHeadline1.Text;
			}
		}

		#region private メソッド

		/// <summary>
		/// コンボボックスの内容を作成する
		/// </summary>
		void SetComboBox() {
			this.comboBoxWithHeadline1.Items.Clear();
			// Each mode adds its own built-in entries, from one to four; a mode with no case here
			// adds no built-in entries and the list holds only user templates.
			switch (this.templateMode) {
				case TemplateMode.FablicateList:
					// システムのテンプレート
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplateXlsx1() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplateXlsx2() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplateXls1() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplateXls2() );
					break;
				case TemplateMode.UnitChart:
					// システムのユニットチャートテンプレート
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemUnitTemplate1() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemUnitTemplate2() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemUnitTemplate3() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemUnitTemplate4() );
					break;
				case TemplateMode.DuctUnitChart:
					// システムのユニットチャートテンプレート
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemDuctUnitTemplate() );
					break;
				case TemplateMode.SpiralDuctUnitChart:
					// システムのユニットチャートテンプレート
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplate1ForSpiralDuct() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplate2ForSpiralDuct() );
					break;
				case TemplateMode.SpiralDuctFablicateList:
					// システムのテンプレート
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplate3ForSpiralDuctXlsx() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemTemplate3ForSpiralDuctXls() );
					break;
				case TemplateMode.FabricateDuctChart:
					// システムのダクト継手製作図
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemFabricateDuctTemplate1() );
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemFabricateDuctTemplate2() );
					break;
				case TemplateMode.FabricateDuctStraightList:
					// システムのダクト簡易リストアップ 直管
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemFabricateDuctStraightListTemplate() );
					break;
				case TemplateMode.FabricateDuctFlangeList:
					// システムのダクト簡易リストアップ フランジ
					this.comboBoxWithHeadline1.Items.Add( FabricateTemplate.GetSystemFabricateDuctFlangeListTemplate() );
					break;
			}

			// ユーザーのテンプレート 
			foreach (FabricateTemplate template in this.customTemplates) {
				this.comboBoxWithHeadline1.Items.Add( template );
			}

			// 選択位置の記憶
			int index = ValleLia.Application.Parameters.GetInt32( "StaticSettings.Drawing.FabricateListupDialog.TemplateNo." + this.templateMode.ToString(), 0 );
			// A stored value of 0, a negative value or one past the end falls back to the first
			// entry; for example, 5 with only four items selects index 0.
			if (index > 0 && index < this.comboBoxWithHeadline1.Items.Count) {
				this.comboBoxWithHeadline1.SelectedIndex = index;
			} else {
				this.comboBoxWithHeadline1.SelectedIndex = 0;	// (先頭に初期化)
			}
		}

		/// <summary>
		/// OKボタンクリック時
		/// </summary>
		/// <param name="sender">イベントの送り主</param>
		/// <param name="e">Eventの引数</param>
		void okButton_Click( object sender, EventArgs e ) {
			// 新規名が空の場合
			if (string.IsNullOrEmpty( this.textBoxWithHeadline1.Text )) {
				// The OK button has already set the form result to OK before this handler runs;
				// resetting it to None keeps the dialog open so the name can be corrected.
				this.DialogResult = DialogResult.None;
				MessageBox.ShowError( "请输入模板名。" );
				return;
			}

			// 同名がある場合
			foreach (var eachItem in this.comboBoxWithHeadline1.Items) {
				if (eachItem.ToString() == this.textBoxWithHeadline1.Text) {
					this.DialogResult = DialogResult.None;
					MessageBox.ShowError( "该模板名已存在。" );
					break;
				}
			}

		}
		#endregion

		#region Windows フォーム デザイナーで生成されたコード

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true</param>
		protected override void Dispose( bool disposing ) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The combo box uses DropDownList style, so only listed templates can be chosen, and
		/// assigning CancelButton lets the Esc key close the dialog with Cancel.
		/// </summary>
		void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager( typeof( FabricateListupNewFileDialog ) );
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.textBoxWithHeadline1 = new TextBoxWithHeadline();
			this.comboBoxWithHeadline1 = new ComboBoxWithHeadline();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler( this.okButton_Click );
			// 
			// textBoxWithHeadline1
			// 
			resources.ApplyResources( this.textBoxWithHeadline1, "textBoxWithHeadline1" );
			this.textBoxWithHeadline1.MaxLength = 32766;
			this.textBoxWithHeadline1.Name = "textBoxWithHeadline1";
			// 
			// comboBoxWithHeadline1
			// 
			resources.ApplyResources( this.comboBoxWithHeadline1, "comboBoxWithHeadline1" );
			this.comboBoxWithHeadline1.MaxLength = 32766;
			this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
			this.comboBoxWithHeadline1.Style = ValueBoxStyle.DropDownList;
			// 
			// FabricateListupNewFileDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.comboBoxWithHeadline1 );
			this.Controls.Add( this.textBoxWithHeadline1 );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.okButton );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FabricateListupNewFileDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );
		}

		#endregion

		#region フィールド
		/// <summary>
		/// Defaults to FablicateList until the constructor replaces it with the mode passed in;
		/// SetComboBox uses it both to pick the built-in templates and to build the settings key.
		/// </summary>
		TemplateMode templateMode = TemplateMode.FablicateList;
		/// <summary>
		/// Kept only to append the user's templates to the drop-down; the list itself is not
		/// changed here.
		/// </summary>
		List<FabricateTemplate> customTemplates;

		Button cancelButton;
		Button okButton;
		TextBoxWithHeadline textBoxWithHeadline1;
		ComboBoxWithHeadline comboBoxWithHeadline1;
		Container components = null;
		#endregion

	}
}
