/*
 * Collects a font name, a scale ratio and, in import mode, a replacement font for one entry of a
 * FontScaleSettings. The caller constructs the dialog, calls one of the Initialize overloads (add,
 * or edit with the current values), shows it, and then reads FontName, ReplaceFontName and Scale.
 * Initialize fills the source list with font family names not yet in the setting, plus four shx
 * names in import mode, and outside import mode hides the replacement box and shortens the form.
 * OnFormClosing checks the input only when closing with OK, and keeps the dialog open with an
 * error message at the first failing rule.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms
{
	/// <summary>
	/// フォント対応表比率指定ダイアログ
	/// </summary>
	public class FontScaleAddDialog:Form,IMoveFocusByEnterKey
	{
		#region 自動生成部分
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// The setting is used only to reject font names it already contains.
		/// </summary>
		private FontScaleSettings setting = null;
		/// <summary>
		/// isEdit and selectedFontName let an edited entry keep its own name without failing the
		/// duplicate check.
		/// </summary>
		private bool isEdit = false;
		private string selectedFontName;
		private ValleLia.Forms.Controls.ValueBox fontComboBox;
		private ValleLia.Forms.Controls.ValueBox scaleTextBox;
		private ValleLia.Forms.Controls.ValueBox replacementFontComboBox;

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージアリソースが破棄される場合 true、破棄されない場合は false です。</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				try {
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}finally{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FontScaleAddDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.fontComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.scaleTextBox = new ValleLia.Forms.Controls.ValueBox();
			this.replacementFontComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// fontComboBox
			// 
			resources.ApplyResources(this.fontComboBox, "fontComboBox");
			this.fontComboBox.Name = "fontComboBox";
			this.fontComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.UserEditable;
			// 
			// scaleTextBox
			// 
			resources.ApplyResources(this.scaleTextBox, "scaleTextBox");
			this.scaleTextBox.Name = "scaleTextBox";
			this.scaleTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.TextChangable;
			this.scaleTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// replacementFontComboBox
			// 
			resources.ApplyResources(this.replacementFontComboBox, "replacementFontComboBox");
			this.replacementFontComboBox.Name = "replacementFontComboBox";
			this.replacementFontComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.UserEditable;
			// 
			// FontScaleAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.replacementFontComboBox);
			this.Controls.Add(this.scaleTextBox);
			this.Controls.Add(this.fontComboBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FontScaleAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region プロパティ
		/// <summary>
		/// 入力されたフォント名を取得する
		/// </summary>
		public string FontName{
			get{
				string text=fontComboBox.Value;
				GC.KeepAlive(this);
				return text;
			}
		}
		/// <summary>
		/// 入力された置き換えフォント名を取得する
		/// </summary>
		public string ReplaceFontName{
			get{
				// Unlike FontName, this reads the box's Text rather than its Value.
				string text=replacementFontComboBox.Text;
				GC.KeepAlive(this);
				return text;
			}
		}
		/// <summary>
		/// 入力された比率を取得する
		/// </summary>
		public double Scale{
			get{
				double value=scaleTextBox.ValueDouble;
				GC.KeepAlive(this);
				return value;
			}
		}
		#endregion
	
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FontScaleAddDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 初期化を行います
		/// </summary>
		/// <param name="import">元のフォントから持ってくる場合はTRUE、フォルダからロードする場合は、FALSE</param>
		public void Initialize(FontScaleSettings setting,bool import){
			// The add overload resets the edit state so that any name already in the setting
			// counts as a duplicate.
			isEdit=false;
			this.setting=setting;
			selectedFontName="";
			if(import){
				// In import mode the keep-original choice heads the replacement list, followed by
				// every font family.
				this.replacementFontComboBox.Items.Add(FontScaleDialog.DefaltFont);
				// Each shx name is offered only when the setting does not already contain it.
				if(!setting.Contains("txt.shx"))
				{
					string fileName = "txt.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("bigfont.shx"))
				{
					string fileName = "bigfont.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("extfont.shx"))
				{
					string fileName = "extfont.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("extfont2.shx"))
				{
					string fileName = "extfont2.shx";
					this.fontComboBox.Items.Add(fileName);
				}
			}
			FontFamily[] fontFamilies = ControlPaint.GetFontFamilies();
			for(int i=0;i<fontFamilies.Length;++i)
			{
				FontFamily fontFamily = fontFamilies[i];
				// Names already in the setting are kept out of the source list, so adding a
				// duplicate needs manual typing and is then caught in OnFormClosing.
				if(!setting.Contains(fontFamily.Name))
				{
					
					fontComboBox.Items.Add(fontFamily.Name);
				}
				if(import){
					replacementFontComboBox.Items.Add(fontFamily.Name);
				}
			}
			if(!import)
			{
				fontComboBox.Title="フォント名";
				replacementFontComboBox.Visible=false;
				// The scale box moves into the hidden box's place and the form shrinks by that
				// box's height; a 200-pixel form with a 30-pixel box becomes 170.
				scaleTextBox.Location=replacementFontComboBox.Location;
				int h=this.replacementFontComboBox.Height;
				this.Height=this.Height-h;
			}
		}

		/// <summary>
		/// 初期化を行います
		/// </summary>
		/// <param name="import">元のフォントから持ってくる場合はTRUE、フォルダからロードする場合は、FALSE</param>
		public void Initialize(FontScaleSettings setting,bool import
								,string selectedFontName,string selectedReplaceFontName,double scale)
		{
			this.Text="編集";
			isEdit=true;
			this.selectedFontName=selectedFontName;
			// The two reserved entries can be edited but not renamed, so their name box is made
			// read-only.
			if(selectedFontName==FontScaleDialog.OtherFont
				|| selectedFontName==FontScaleDialog.OtherShxFont){
				fontComboBox.ReadOnly=true;
			}
			
			this.setting=setting;
			if(import){
				this.replacementFontComboBox.Items.Add(FontScaleDialog.DefaltFont);
				if(!setting.Contains("txt.shx"))
				{
					string fileName = "txt.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("bigfont.shx"))
				{
					string fileName = "bigfont.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("extfont.shx"))
				{
					string fileName = "extfont.shx";
					this.fontComboBox.Items.Add(fileName);
				}
				if(!setting.Contains("extfont2.shx"))
				{
					string fileName = "extfont2.shx";
					this.fontComboBox.Items.Add(fileName);
				}
			}
			FontFamily[] fontFamilies = ControlPaint.GetFontFamilies();
			for(int i=0;i<fontFamilies.Length;++i)
			{
				FontFamily fontFamily = fontFamilies[i];
				if(!setting.Contains(fontFamily.Name))
				{
					
					fontComboBox.Items.Add(fontFamily.Name);
				}
				// Unlike the add overload, this fills the replacement list even when not
				// importing.
				this.replacementFontComboBox.Items.Add(fontFamily.Name);
			}
			// The values are applied after the lists are filled.
			fontComboBox.Value=selectedFontName;
			if(import){
				replacementFontComboBox.Value=selectedReplaceFontName;
			}

			// The scale is written as text in the current culture's format for the Double-typed
			// box.
			scaleTextBox.Value=scale.ToString();
			if(!import)
			{
				fontComboBox.Title="フォント名";
				replacementFontComboBox.Visible=false;
				scaleTextBox.Location=replacementFontComboBox.Location;
				int h=this.replacementFontComboBox.Height;
				this.Height=this.Height-h;
			}
		}

		/// <summary>
		/// enterキー移動設定を作成する
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list){
			//フォント名、倍率
			list.Add(fontComboBox,0);
			// Enter moves only between the font name and the scale; the replacement box is not in
			// the chain.
			list.Add(scaleTextBox,0);
		}

		/// <summary>
		/// ダイアログを閉じる前の追加処理
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing (e);
			if(this.DialogResult!=System.Windows.Forms.DialogResult.OK){
				return;
			}
			// The wording depends on whether the replacement box is visible, which is true only in
			// import mode.
			if(string.IsNullOrEmpty(FontName)){
				e.Cancel=true;
				if(this.replacementFontComboBox.Visible){
					ValleLia.Application.MessageBox.ShowError("元のフォントに空白は指定できません。",this.Text);
				}else{
					ValleLia.Application.MessageBox.ShowError("フォント名に空白は指定できません。",this.Text);
				}
				return;
			}
			// A name in the setting or equal to a reserved name is rejected unless this is an edit
			// that keeps the original name; editing entry A and keeping A passes, while renaming
			// it to an existing B fails.
			if(setting.Contains(FontName)
					|| FontName==FontScaleDialog.OtherFont
					|| FontName==FontScaleDialog.OtherShxFont){
				if(!isEdit || selectedFontName!=FontName){
					e.Cancel=true;
					ValleLia.Application.MessageBox.ShowError("指定したフォント名は既に存在しています。",this.Text);
					return;
				}
			}
			// A replacement font is required only while its box is visible.
			if(this.replacementFontComboBox.Visible && string.IsNullOrEmpty(ReplaceFontName)){
				e.Cancel=true;
				ValleLia.Application.MessageBox.ShowError("置換するフォントに空白は指定できません。",this.Text);
				return;
			}
			// Zero and negative ratios are rejected; for example, 0 and -1.5 both fail.
			if(Scale<=0){
				e.Cancel=true;
				ValleLia.Application.MessageBox.ShowError("倍率に０以下の値は指定できません。",this.Text);
				return;
			}
			// An shx source, matched case-insensitively by its ".shx" suffix or as the reserved
			// shx entry, cannot use the keep-original choice as its replacement.
			if((FontName.ToLower().EndsWith(".shx")||FontName==FontScaleDialog.OtherShxFont)
					&& (ReplaceFontName==FontScaleDialog.DefaltFont)){
				e.Cancel=true;
				ValleLia.Application.MessageBox.ShowError("shxフォントの場合、「元のフォントのまま読み込む」以外を指定して下さい。",this.Text);
				return;
			}
		}
	}
}
