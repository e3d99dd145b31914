/*
 * Dialog that lets the user pick a base floor from the document's floor-height names and reports
 * whether that choice was left automatic. The constructor fills the drop-down from the document.
 * The Load handler and the selection handler then drive isAutoValue. BaseFloorName reads or
 * selects an entry, and falls back to the document's current floor name when nothing is selected.
 * Callers set BaseFloorName before showing the dialog and read both properties after it closes.
 */
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices ;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 対象階指定用ダイアログです。
	/// </summary>
	public class SmokeExhaustAreaBaseFloorChangeDialog : Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.ValueBox baseFloorNameValueBox;

        /// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True until the selection changes after the dialog has loaded; read through IsAutoValue.
		/// </summary>
		private bool isAutoValue = false;
		private Document document;

        /// <summary>
        /// <see cref="SmokeExhaustAreaBaseFloorChangeDialog"/> クラスの
		/// インスタンスを初期化します。
        /// </summary>
		public SmokeExhaustAreaBaseFloorChangeDialog( Document document )
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont( this );
				// Set after InitializeComponent, so it overrides the FormBorderStyle.None that the
				// designer code assigns.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.document = document;

				string[] names = document.FloorHeightSetting.GetNamesArray();
				for ( int index = 0 ; index < names.Length ; ++ index )
				{
					string name = names[ index ];
					this.baseFloorNameValueBox.Items.Add( name );
				}
				// Starts with no selection. If this raises SelectedIndexChanged, the handler
				// clears isAutoValue, and the next line restores it.
				baseFloorNameValueBox.SelectedIndex = -1;
				isAutoValue = true;
			}
			catch
			{
				// Releases the partly built form before the exception is rethrown to the caller.
				Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				try
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SmokeExhaustAreaBaseFloorChangeDialog ) );
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.baseFloorNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources( this.okButton, "okButton" );
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources( this.cancelButton, "cancelButton" );
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// baseFloorNameValueBox
			// 
			resources.ApplyResources( this.baseFloorNameValueBox, "baseFloorNameValueBox" );
			this.baseFloorNameValueBox.Name = "baseFloorNameValueBox";
			this.baseFloorNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.baseFloorNameValueBox.SelectedIndexChanged += new System.EventHandler( this.BaseFloorNameValueBox_SelectedIndexChanged );
			// 
			// SmokeExhaustAreaBaseFloorChangeDialog
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.cancelButton );
			this.Controls.Add( this.baseFloorNameValueBox );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SmokeExhaustAreaBaseFloorChangeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler( this.SmokeExhaustAreaBaseFloorChangeDialog_Load );
			this.ResumeLayout( false );

		}
		#endregion
		/// <summary>
		/// 対象階指定のための自動選択の状態を取得します。
		/// </summary>
		public bool IsAutoValue
		{
			get
			{
				return isAutoValue;
			}
		}
		
		/// <summary>
		/// 対象階名を取得または設定します。
		/// </summary>
		public string BaseFloorName 
		{
			get
			{
				// 未登録の場合、現在階名
				string baseFloorName = this.baseFloorNameValueBox.SelectedItem as string;
				// A null or empty selection falls back to the current floor. This covers index -1
				// and a non-string item, for example after the setter was given a name that is not
				// in the list.
				if ( string.IsNullOrEmpty( baseFloorName ) )
				{
					return this.document.FloorHeightSetting.CurrentFloorName;
				}
				return baseFloorName;
			}
			set
			{
				int selectedIndex
					= -1;
				// Linear search for the first item equal to value. With no match, selectedIndex
				// stays -1 and the selection is cleared.
				for ( int index = 0 ; index < this.baseFloorNameValueBox.Items.Count ; ++ index )
				{
					if ( this.baseFloorNameValueBox.Items[ index ] as string == value )
					{
						selectedIndex = index;
						break;
					}
				}				
				this.baseFloorNameValueBox.SelectedIndex = selectedIndex;
			}
		}

		private void BaseFloorNameValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Any selection change marks the value as no longer automatic, including one made
			// through the BaseFloorName setter.
			isAutoValue = false;
		}

		private void SmokeExhaustAreaBaseFloorChangeDialog_Load(object sender, EventArgs e)
		{
			// Reset when the dialog is shown, so a change caused by setting BaseFloorName
			// beforehand does not count as a user choice (as in SmokeExhaustAreaGroupChangeDialog).
			isAutoValue = true;
		}
	}

}
