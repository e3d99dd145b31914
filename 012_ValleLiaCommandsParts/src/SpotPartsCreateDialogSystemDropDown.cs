/*
 * A borderless drop-down form offers buttons to load or save a file and to load, save or reset
 * symbol sizes, and each click raises the matching public event and then closes the form. When
 * built for a system design symbol, the constructor hides the two file buttons, moves the
 * symbol-size buttons up into their places and fits the form's height to the lowest button.
 * Showing the form registers it with FormManager as a drop-down, and closing it removes it again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// spot配置パーツ作成ダイアログ(システム ドロップダウン).
	/// </summary>
	public class SpotPartsCreateDialogSystemDropDown : Form
	{
		/// <summary>
		/// ファイル→読込ボタン.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonFileLoad;
		
		/// <summary>
		/// ファイル→書出ボタン.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonFileSave;
		
		/// <summary>
		/// It has a fixed single border and is added to Controls last, so it lies beneath the
		/// buttons in z-order.
		/// </summary>
		private PictureBox pictureBox1;
		
		/// <summary>
		/// 記号サイズ→書出ボタン.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonSymbolSizeSave;
		
		/// <summary>
		/// 記号サイズ→読込ボタン.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonSymbolSizeLoad;
		
		/// <summary>
		/// 記号サイズ→既定値に戻すボタン.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonSymbolSizeReset;
		/// <summary>
		/// Stays null, because InitializeComponent never creates a container, so Dispose checks for
		/// null before using it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 初期化完了フラグ.
		/// </summary>
		private bool init;

		public SpotPartsCreateDialogSystemDropDown(bool isSystemDesignSymbol) 
		{
			bool succeeded = false;
			try
			{
				// 初期化
				InitializeComponent();
			
				// 既定フォントの設定
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				
				// システム配線記号とき
				if(isSystemDesignSymbol)
				{
					// ファイル
					buttonFileLoad.Visible = false;
					buttonFileSave.Visible = false;
					
					
					// 上に詰める
					buttonSymbolSizeReset.Top = buttonSymbolSizeLoad.Top;
					// Reset takes Load's old Top first; the hidden file buttons still keep their
					// Top values, so they give the target positions.
					buttonSymbolSizeLoad.Top = buttonFileLoad.Top;
					buttonSymbolSizeSave.Top = buttonFileSave.Top;
				}
				

				// 一番下に
				this.Height = buttonSymbolSizeReset.Bottom+1;
				
				GC.KeepAlive(this);
				succeeded = true;
			}
			finally
			{
				if(!succeeded)
				{
					// If any step throws, this releases the half-built form before the exception
					// propagates.
					base.Dispose(true);
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The finally block makes sure the base form is disposed even if disposing the
				// container throws.
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(false);
			}
			
			return;
		}

		#region Windows フォーム デザイナで生成されたコード 
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDialogSystemDropDown));
			this.buttonFileLoad = new ValleLia.Forms.Controls.FlatButton();
			this.buttonFileSave = new ValleLia.Forms.Controls.FlatButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.buttonSymbolSizeSave = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSymbolSizeLoad = new ValleLia.Forms.Controls.FlatButton();
			this.buttonSymbolSizeReset = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonFileLoad
			// 
			this.buttonFileLoad.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
			resources.ApplyResources(this.buttonFileLoad, "buttonFileLoad");
			this.buttonFileLoad.Name = "buttonFileLoad";
			this.buttonFileLoad.ShowImage = true;
			this.buttonFileLoad.ButtonClick += new System.EventHandler(this.buttonFileLoad_ButtonClick);
			// 
			// buttonFileSave
			// 
			this.buttonFileSave.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Export";
			resources.ApplyResources(this.buttonFileSave, "buttonFileSave");
			this.buttonFileSave.Name = "buttonFileSave";
			this.buttonFileSave.ShowImage = true;
			this.buttonFileSave.ButtonClick += new System.EventHandler(this.buttonFileSave_ButtonClick);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// buttonSymbolSizeSave
			// 
			this.buttonSymbolSizeSave.ButtonImageKey = "Cmd.Facility.PartsInfoOutputCSV";
			resources.ApplyResources(this.buttonSymbolSizeSave, "buttonSymbolSizeSave");
			this.buttonSymbolSizeSave.Name = "buttonSymbolSizeSave";
			this.buttonSymbolSizeSave.ShowImage = true;
			this.buttonSymbolSizeSave.ButtonClick += new System.EventHandler(this.buttonSymbolSizeSave_ButtonClick);
			// 
			// buttonSymbolSizeLoad
			// 
			this.buttonSymbolSizeLoad.ButtonImageKey = "Cmd.Facility.PartsInfoInputCSV";
			resources.ApplyResources(this.buttonSymbolSizeLoad, "buttonSymbolSizeLoad");
			this.buttonSymbolSizeLoad.Name = "buttonSymbolSizeLoad";
			this.buttonSymbolSizeLoad.ShowImage = true;
			this.buttonSymbolSizeLoad.ButtonClick += new System.EventHandler(this.buttonSymbolSizeLoad_ButtonClick);
			// 
			// buttonSymbolSizeReset
			// 
			resources.ApplyResources(this.buttonSymbolSizeReset, "buttonSymbolSizeReset");
			this.buttonSymbolSizeReset.Name = "buttonSymbolSizeReset";
			this.buttonSymbolSizeReset.ShowImage = true;
			this.buttonSymbolSizeReset.ButtonClick += new System.EventHandler(this.buttonSymbolSizeReset_ButtonClick);
			// 
			// SpotPartsCreateDialogSystemDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.buttonSymbolSizeReset);
			this.Controls.Add(this.buttonSymbolSizeSave);
			this.Controls.Add(this.buttonSymbolSizeLoad);
			this.Controls.Add(this.buttonFileLoad);
			this.Controls.Add(this.buttonFileSave);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpotPartsCreateDialogSystemDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// プロセスの処理の中にダイアログボックスのキーを処理させます.
		/// </summary>
		/// <param name="keyData">試行するキーを表します.</param>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return and Escape both just close the drop-down, and returning true marks the key as
			// handled.
			if(keyData == Keys.Return)
			{
				// Returnキーが押された時
				this.Close();
				return true;
			}
			else if(keyData == Keys.Escape)
			{
				// Escキーが押された時
				this.Close();
				return true;
			}
			else
			{
				// それ以外
				return base.ProcessDialogKey(keyData);
			}
		}

		/// <summary>
		/// フォームが初めて表示される時に発生するイベント.
		/// Activated の直前に発行されます.
		/// </summary>
		/// <param name="e">イベント引数.
		/// ここに表示されるイベント引数は常に空です.</param>
		protected override void OnShown(System.EventArgs e)
		{
			// The form is registered only after the base raises Shown, and init is set last, once
			// that has happened.
			base.OnShown(e);
			
			// 表示開始した時に通知
			ValleLia.Application.FormManager.AddDropDown(this);
			
			// 初期化完了
			init = true;
		}
		
		/// <summary>
		/// フォームが閉じられたときに発生するイベント.
		/// </summary>
		/// <param name="e">イベント引数.
		/// ここに表示されるイベント引数は常に空です.</param>
		protected override void OnClosed(System.EventArgs e)
		{
			// The form leaves FormManager on every close, whichever path closed it.
			base.OnClosed(e);
			
			// 終了した時に通知
			ValleLia.Application.FormManager.Remove(this);
		}
		
		/// <summary>
		/// ファイル→読込がクリックされたとき.
		/// </summary>
		public event System.EventHandler FileLoadClick;
		
		/// <summary>
		/// ファイル→書出がクリックされたとき.
		/// </summary>
		public event System.EventHandler FileSaveClick;
		
		/// <summary>
		/// 記号サイズ→読込がクリックされたとき.
		/// </summary>
		public event System.EventHandler SymbolSizeLoadClick;
		
		/// <summary>
		/// 記号サイズ→書出がクリックされたとき.
		/// </summary>
		public event System.EventHandler SymbolSizeSaveClick;
		
		/// <summary>
		/// 記号サイズ→既定値に戻すボタンが押された時.
		/// </summary>
		public event System.EventHandler SymbolSizeResetClick;
		
		/// <summary>
		/// ファイル→読込がクリックされた時.
		/// </summary>
		private void buttonFileLoad_ButtonClick(object sender, EventArgs e)
		{
			// The event is raised with the button as sender while the form is still open, and the
			// form closes even if nothing subscribes.
			FileLoadClick?.Invoke(sender, e);
			Close();
		}

		/// <summary>
		/// ファイル→書出がクリックされた時.
		/// </summary>
		private void buttonFileSave_ButtonClick(object sender, EventArgs e)
		{
			FileSaveClick?.Invoke(sender, e);
			Close();
		}

		/// <summary>
		/// 記号サイズ→読込がクリックされた時.
		/// </summary>
		private void buttonSymbolSizeLoad_ButtonClick(object sender, EventArgs e)
		{
			SymbolSizeLoadClick?.Invoke(sender, e);
			Close();
		}

		/// <summary>
		/// 記号サイズ→書出がクリックされた時.
		/// </summary>
		private void buttonSymbolSizeSave_ButtonClick(object sender, EventArgs e)
		{
			SymbolSizeSaveClick?.Invoke(sender, e);
			Close();
		}

		/// <summary>
		/// 記号サイズ→既定値に戻すがクリックされた時.
		/// </summary>
		private void buttonSymbolSizeReset_ButtonClick(object sender, EventArgs e)
		{
			SymbolSizeResetClick?.Invoke(sender, e);
			Close();
		}
	}
}
