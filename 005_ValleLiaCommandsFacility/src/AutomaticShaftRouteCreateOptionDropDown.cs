/*
 * A borderless drop-down form that chooses where the custom property comes from: either the
 * automatic setting named in the label, or a property ID picked by hand from the document's custom
 * property settings. The document given to the constructor supplies that list both when
 * ManualCustomPropertyID is set and when the value box opens its category list. CalcBounds places
 * the form under a grid cell, and Enter or Escape simply close it, so the owner reads
 * IsUseAutomaticCustomProperty and ManualCustomPropertyID afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using Document = ValleLia.Drawing.Document;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
	public class AutomaticShaftRouteCreateOptionDropDown : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.ValueBox manualCustomPropertyValueBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton manualCustomPropertyRadioButton;
		private System.Windows.Forms.RadioButton automaticCustomPropertyRadioButton;
		private System.Windows.Forms.Label automaticCustomPropertyLabel;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Document document;

		public AutomaticShaftRouteCreateOptionDropDown(Document document)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.document = document;

			// Set after InitializeComponent, so this border style and the label text below replace
			// the designer values.
			FormBorderStyle = FormBorderStyle.FixedToolWindow;

			this.automaticCustomPropertyLabel.Text = "[" + "竪管の自動作図" + "]-[" + "竪系統" + "]";
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateOptionDropDown));
			this.manualCustomPropertyValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.automaticCustomPropertyLabel = new System.Windows.Forms.Label();
			this.manualCustomPropertyRadioButton = new System.Windows.Forms.RadioButton();
			this.automaticCustomPropertyRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// manualCustomPropertyValueBox
			// 
			resources.ApplyResources(this.manualCustomPropertyValueBox, "manualCustomPropertyValueBox");
			this.manualCustomPropertyValueBox.Name = "manualCustomPropertyValueBox";
			this.manualCustomPropertyValueBox.OwnerDrawItem = true;
			this.manualCustomPropertyValueBox.OwnerDropDown = true;
			this.manualCustomPropertyValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.manualCustomPropertyValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ManualCustomPropertyValueBox_DrawItem);
			this.manualCustomPropertyValueBox.DropDown += new System.EventHandler(this.ManualCustomPropertyValueBox_DropDown);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.automaticCustomPropertyLabel);
			this.groupBox1.Controls.Add(this.manualCustomPropertyRadioButton);
			this.groupBox1.Controls.Add(this.automaticCustomPropertyRadioButton);
			this.groupBox1.Controls.Add(this.manualCustomPropertyValueBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// automaticCustomPropertyLabel
			// 
			resources.ApplyResources(this.automaticCustomPropertyLabel, "automaticCustomPropertyLabel");
			this.automaticCustomPropertyLabel.Name = "automaticCustomPropertyLabel";
			// 
			// manualCustomPropertyRadioButton
			// 
			resources.ApplyResources(this.manualCustomPropertyRadioButton, "manualCustomPropertyRadioButton");
			this.manualCustomPropertyRadioButton.Name = "manualCustomPropertyRadioButton";
			this.manualCustomPropertyRadioButton.TabStop = true;
			this.manualCustomPropertyRadioButton.UseVisualStyleBackColor = true;
			this.manualCustomPropertyRadioButton.CheckedChanged += new System.EventHandler(this.CustomPropertyRadioButton_CheckedChanged);
			// 
			// automaticCustomPropertyRadioButton
			// 
			resources.ApplyResources(this.automaticCustomPropertyRadioButton, "automaticCustomPropertyRadioButton");
			this.automaticCustomPropertyRadioButton.Name = "automaticCustomPropertyRadioButton";
			this.automaticCustomPropertyRadioButton.TabStop = true;
			this.automaticCustomPropertyRadioButton.UseVisualStyleBackColor = true;
			this.automaticCustomPropertyRadioButton.CheckedChanged += new System.EventHandler(this.CustomPropertyRadioButton_CheckedChanged);
			// 
			// @this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticShaftRouteCreateOptionDropDown";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.AutomaticShaftRouteCreateOptionDropDown_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// カスタムプロパティを使用する業務
		/// </summary>
		public bool IsUseAutomaticCustomProperty
		{
			get
			{
				return this.automaticCustomPropertyRadioButton.Checked;
			}
			set
			{
				// Both buttons are set explicitly; each change raises
				// CustomPropertyRadioButton_CheckedChanged, which enables the label or the value
				// box to match.
				this.automaticCustomPropertyRadioButton.Checked = value;
				this.manualCustomPropertyRadioButton.Checked = !value;
			}
		}
		/// <summary>
		/// 任意のカスタムプロパティを使用する場合のプロパティID
		/// </summary>
		public string ManualCustomPropertyID
		{
			get
			{
				return this.manualCustomPropertyValueBox.Value;
			}
			set
			{
				// The value is kept only when the document lists it; otherwise the first listed ID
				// is shown, and with an empty list the manual choice is disabled and automatic
				// mode is forced, so setting IsUseAutomaticCustomProperty after this setter can
				// undo that forcing.
				StringCollection propetyList = new StringCollection();
				foreach (CustomPropertySetting setting in this.document.GetCustomPropertySettings(false, 0))
				{
					propetyList.Add(setting.PropertyID);
				}

				if (!string.IsNullOrEmpty(value) && propetyList.Contains(value))
				{
					this.manualCustomPropertyValueBox.Value = value;
				}
				else
				{
					bool hasData = false;
					foreach (string propertyID in propetyList)
					{
						this.manualCustomPropertyValueBox.Value = propertyID;
						hasData = true;
						break;
					}

					if (!hasData)
					{
						this.IsUseAutomaticCustomProperty = true;
						this.manualCustomPropertyRadioButton.Enabled = false;
						this.manualCustomPropertyValueBox.Value = CustomPropertySetting.ToPropertyID("UnCategorizedKey", "");
					}
				}

				// The box draws its own item from Value, so it is repainted to show the new title.
				this.manualCustomPropertyValueBox.Invalidate();
			}
		}
		/// <summary>
		/// グリッドから設定を求める
		/// </summary>
		/// <param name="cellBounds"></param>
		/// <param name="size"></param>
		public void CalcBounds(Rectangle cellBounds, Size size)
		{
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
			this.Bounds = rect;
		}
		/// <summary>
		/// リストの大きさを求める
		/// </summary>
		/// <param name="cellBounds"></param>
		public void CalcBounds(Rectangle cellBounds)
		{
			// The form is widened to at least the cell width; for example a 200-pixel form under a
			// 300-pixel cell becomes 300 wide, while a 400-pixel form keeps its width.
			Size newSize = this.Size;
			if (newSize.Width < cellBounds.Width)
			{
				newSize.Width = cellBounds.Width;
			}

			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, newSize);
			this.Bounds = rect;
		}
		/// <summary>
		/// キーが来た場合の処理
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				// Enter and Escape both only close the form without a result, so either key keeps
				// whatever is currently selected.
				Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		/// <summary>
		/// 表示された場合
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);

			// Registration with FormManager on show is paired with removal in OnClosed.
			FormManager.AddDropDown(this);
		}
		/// <summary>
		/// 非表示となった場合
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			FormManager.Remove(this);
		}
		/// <summary>
		/// 描画 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManualCustomPropertyValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string text = this.manualCustomPropertyValueBox.Value;
			// The stored value is a property ID, which is converted to its title for display.
			text = CustomPropertySetting.ToPropertyTitle(text);

			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, e.ForeColor, e.BackColor);
			e.DrawFocusRectangle();
		}
		/// <summary>
		/// ドロップダウンリストが開かれる場合
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManualCustomPropertyValueBox_DropDown(object sender, EventArgs e)
		{
			StringCollection propetyList = new StringCollection();
			foreach (CustomPropertySetting setting in this.document.GetCustomPropertySettings(false, 0))
			{
				propetyList.Add(setting.PropertyID);
			}

			StringCollection stringList = new StringCollection();
			DropDownFormListBoxWithCategory drop = new DropDownFormListBoxWithCategory();
			// An ID with no entry in PropertyInfos is skipped in both lists, so each index in the
			// drop-down list matches the same index in stringList, which holds the parameter
			// names.
			foreach (string propertyId in propetyList)
			{
				PropertyInfo info = ValleLia.Application.PropertyInfos[propertyId];
				if (info != null)
				{
					drop.AddItem(info.Category, info.Name);
					stringList.Add(info.ParameterName);
				}
			}

			// The prefix up to the first valvavan is cut off to match ParameterName; for example
			// "Custom.Width" becomes "Width". When there is no match, IndexOf gives -1 as the
			// selected index.
			string targetPropertyID = this.ManualCustomPropertyID;
			if (!string.IsNullOrEmpty(targetPropertyID))
			{
				int index = targetPropertyID.IndexOf(".");
				if (index >= 0)
				{
					targetPropertyID = targetPropertyID.Substring(index + 1);
				}
			}

			drop.Selected += new SelectedIndexEventHandler(this.ManualCustomPropertyNameValueBox_DropDownSelected);
			drop.SelectedIndex = stringList.IndexOf(targetPropertyID);

			// The list is sized and placed from the value box's box area converted to screen
			// coordinates.
			Rectangle boxBounds = this.manualCustomPropertyValueBox.BoxBounds;
			Rectangle screenBounds = this.manualCustomPropertyValueBox.RectangleToScreen(boxBounds);
			drop.CalcBounds(screenBounds);
			
			// The parameter-name list travels in Tag so the selection handler can map the chosen
			// index back to a name.
			drop.Tag = stringList;

			drop.Show(this);
		}
		/// <summary>
		/// カスタムプロパティ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ManualCustomPropertyNameValueBox_DropDownSelected(object sender, SelectedIndexEventArgs e)
		{
			Form form = sender as Form;
			if (form != null)
			{
				StringCollection stringList = form.Tag as StringCollection;
				if (stringList == null)
				{
					return;
				}
				// Indices outside the list, such as -1, are ignored; a valid index rebuilds the ID
				// by putting a "Custom." prefix in front of the parameter name, the reverse of the
				// prefix cut made when the list was opened.
				if (e.Index >= 0 && e.Index < stringList.Count)
				{
					this.manualCustomPropertyValueBox.Value = "Custom." + stringList[e.Index];
					this.manualCustomPropertyValueBox.Invalidate();
				}
			}
		}
		private void CustomPropertyRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons share this handler; the label is enabled only in automatic mode
			// and the value box only in manual mode.
			this.automaticCustomPropertyLabel.Enabled = this.IsUseAutomaticCustomProperty;
			this.manualCustomPropertyValueBox.Enabled = !this.IsUseAutomaticCustomProperty;
		}
		private void AutomaticShaftRouteCreateOptionDropDown_Load(object sender, EventArgs e)
		{
			// Applies the enable state once when the form loads so it matches the radio buttons
			// set before showing; the handler does not read its arguments.
			this.CustomPropertyRadioButton_CheckedChanged(true, null);
		}
	}
}
