/*
 * Shows the setting names from an EntityTreeSettings in a list box whose rows can be moved with
 * the up and down arrow buttons or by drag and drop. The arrow buttons are attached to the list
 * box as its RowsUpButton and RowsDownButton. SetEnable turns them on or off after every selection
 * change. Each move raises RowsMoveInserted, and its handler swaps the matching entries in the
 * settings at that moment. No OK handler applies or reverts the order.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
	/// <summary>
	/// EntityTreeSettingsSortDialog の概要の説明です。
	/// </summary>
	public class EntityTreeSettingsSortDialog : System.Windows.Forms.Form, IHelpTopic
	{
		#region Private Data Members

		private System.Windows.Forms.Button	buttonOK					;
		private System.Windows.Forms.Button	buttonCancel				;
		private System.Windows.Forms.Label	labelItem					;

		private ValleLia.Forms.Controls.FlatButton upFlatButton;
		private ValleLia.Forms.Controls.FlatButton downFlatButton;
		private ValleLia.Forms.Controls.ListBox	listBox					;
		private Container			components					= null;

		private EntityTreeSettings entityTreeSettings			= null;
		#endregion

		#region WindowsForm コンストラクタ
		/// <summary>
		/// 必要なコンストラクタ
		/// </summary>
		public EntityTreeSettingsSortDialog(EntityTreeSettings settings)
		{
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				entityTreeSettings								= settings;

				// SetEnable runs after the list is filled. With nothing selected yet, it disables
				// both arrows.
				SetListbox();
				SetEnable();
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// ダイアログの破棄を行います.
		/// </summary>
		/// <param name="disposing"> 破棄を行う場合 true 。</param>
		protected override void Dispose( bool disposing )
		{
			if(disposing )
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
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityTreeSettingsSortDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelItem = new System.Windows.Forms.Label();
			this.upFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.downFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.listBox = new ValleLia.Forms.Controls.ListBox();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// labelItem
			// 
			resources.ApplyResources(this.labelItem, "labelItem");
			this.labelItem.Name = "labelItem";
			// 
			// upFlatButton
			// 
			resources.ApplyResources(this.upFlatButton, "upFlatButton");
			this.upFlatButton.ButtonImageKey = "ArrowUp";
			this.upFlatButton.FlatStyle = false;
			this.upFlatButton.Name = "upFlatButton";
			this.upFlatButton.ShowImage = true;
			this.upFlatButton.ShowText = false;
			this.upFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.upFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// downFlatButton
			// 
			resources.ApplyResources(this.downFlatButton, "downFlatButton");
			this.downFlatButton.ButtonImageKey = "ArrowDown";
			this.downFlatButton.FlatStyle = false;
			this.downFlatButton.Name = "downFlatButton";
			this.downFlatButton.ShowImage = true;
			this.downFlatButton.ShowText = false;
			this.downFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.downFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// listBox
			// 
			resources.ApplyResources(this.listBox, "listBox");
			this.listBox.EnabledRowsMoveInsertByDragDrop = true;
			this.listBox.Name = "listBox";
			this.listBox.RowsDownButton = this.downFlatButton;
			this.listBox.RowsUpButton = this.upFlatButton;
			this.listBox.RowsMoveInserted += new ValleLia.Forms.Controls.ListBoxRowsMoveInsertEventHandler(this.listBox_RowsMoveInserted);
			this.listBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
			// 
			// EntityTreeSettingsSortDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.downFlatButton);
			this.Controls.Add(this.upFlatButton);
			this.Controls.Add(this.labelItem);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EntityTreeSettingsSortDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		#region Setting
		/// <summary>
		/// SetListbox
		/// </summary>
		private void SetListbox()
		{
			var nameList = entityTreeSettings.GetSettingNames();
			listBox.Items.Clear();
			foreach(var name in nameList)
				listBox.Items.Add(name);
		}

		#region SetEnable
		/// <summary>
		/// SetEnable
		/// </summary>
		private void SetEnable()
		{
			bool up = true;
			bool down = true;

			// For example, with three rows: index 0 disables only up, index 2 disables only down,
			// index 1 enables both, and -1 disables both. With a single row, index 0 disables both
			// arrows.
			int index = this.listBox.SelectedIndex;

			if(index < 0)
			{
				up = false;
				down = false;
			}
			else
			{
				//先頭か
				if(index == 0)
					up = false;
				if(index == listBox.Items.Count - 1)
					down = false;
			}

			upFlatButton.Enabled = up;
			downFlatButton.Enabled = down;
		}
		#endregion
		#endregion

		#region IHelpTopic メンバ
		/// <summary>
		/// ヘルプ トピックを取得します。
		/// </summary>
		/// <returns>ヘルプ トピック。</returns>
		public virtual string GetHelpTopic()
		{
			return "Main.EntityTreeBar";
		}
		#endregion

		#region ListBox_SelectedIndexChanged
		/// <summary>
		/// ListBox_SelectedIndexChanged
		/// </summary>
		private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetEnable();
		}
		#endregion

		#region listBox_RowsMoveInserted
		/// <summary>
		/// listBox_RowsMoveInserted
		/// </summary>
		private void listBox_RowsMoveInserted(object sender, ListBoxRowsMoveInsertEventArgs e)
		{
			// A move event with no rows listed changes nothing.
			if(e.RowIndexes == null || e.RowIndexes.Length == 0)
				return;

			// Only the first moved row is used. It is swapped with the target row in the settings,
			// so multi-row moves reach the settings only through their first row.
			int index1 = e.RowIndexes[0];

			if(index1 == e.TargetRowIndex)
				return;

			entityTreeSettings.SwapKindList(index1, e.TargetRowIndex);
		}
		#endregion
	}
}
