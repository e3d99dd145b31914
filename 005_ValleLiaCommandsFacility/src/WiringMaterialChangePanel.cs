/*
 * Builds the single-field material panel used by the wiring material command. Its ValueBox is
 * filled with cable items from ArticleMarkSetting.MaterialCandidate, and its drop-down is replaced
 * by a tree-view form. The main panel sets IsMaterialChanged and raises SelectedIndexChanged when
 * the user picks an item. A context copy, created through InitContextPanel, instead pushes its
 * selected index into the main panel's box. The command reads MaterialID to learn the chosen
 * material's ID.
 */
using System;
using System.Collections.Generic;
using SWF = System.Windows.Forms;
using SD = System.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;


namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// WiringMaterialChangePanel の概要の説明です。
	/// </summary>
	public class WiringMaterialChangePanel : SWF.UserControl, ICommandChildPanel
	{
		private ValleLia.Forms.Controls.ValueBox wiringMaterialValueBox;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Supplies both the item list and the tree shown in the drop-down.
		/// </summary>
		private ArticleMarkSetting articleMarkSetting;
		/// <summary>
		/// Set to true only by a user change on the main panel. The command clears it after
		/// applying or showing a material.
		/// </summary>
		private bool isMaterialChanged;
		/// <summary>
		/// Non-null only on a context copy, where it points to the main panel.
		/// </summary>
		private WiringMaterialChangePanel contextRibbon;

		/// <summary>
		/// SelectedIndexChanged イベント
		/// </summary>
		public event EventHandler SelectedIndexChanged;

		public WiringMaterialChangePanel(ArticleMarkSetting articleMarkSetting)
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "材料";

				this.articleMarkSetting = articleMarkSetting;
				List<object> list = articleMarkSetting.MaterialCandidate.GetCableItems();
				this.wiringMaterialValueBox.Items.AddRange(list);
			}
			catch
			{
				// The control is released before the exception is rethrown, so a failed
				// construction leaves nothing undisposed.
				this.Dispose(true);	// コンストラクタで例外が発生したら解放する。
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.wiringMaterialValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// wiringMaterialValueBox
			// 
			this.wiringMaterialValueBox.DropDownMaximumHeight = 400;
			this.wiringMaterialValueBox.FormatString = "{0}";
			this.wiringMaterialValueBox.Location = new System.Drawing.Point(0, 0);
			this.wiringMaterialValueBox.Name = "wiringMaterialValueBox";
			this.wiringMaterialValueBox.OwnerDrawItem = true;
			this.wiringMaterialValueBox.OwnerDrawTitle = true;
			this.wiringMaterialValueBox.OwnerDropDown = true;
			this.wiringMaterialValueBox.Size = new System.Drawing.Size(245, 44);
			this.wiringMaterialValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.OwnerDrawVariableTwoLine;
			this.wiringMaterialValueBox.TabIndex = 62;
			this.wiringMaterialValueBox.Title = "材料";
			this.wiringMaterialValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.wiringMaterialValueBox_DrawItem);
			this.wiringMaterialValueBox.DropDown += new System.EventHandler(this.wiringMaterialValueBox_DropDown);
			this.wiringMaterialValueBox.SelectedIndexChanged += new System.EventHandler(this.wiringMaterialValueBox_SelectedIndexChanged);
			this.wiringMaterialValueBox.DrawTitle += new System.Windows.Forms.DrawItemEventHandler(wiringMaterialValueBox_DrawTitle);
			// 
			// WiringMaterialChangePanel
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.wiringMaterialValueBox);
			this.Name = "WiringMaterialChangePanel";
			this.Size = new System.Drawing.Size(250, 66);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 設定値を取得。
		/// </summary>
		/// <value>The material ID.</value>
		public uint MaterialID
		{
			get
			{
				// Returns 0 when nothing is selected or the selected item is not a
				// WiringMaterialInfo.
				ValleLia.Tools.WiringMaterialInfo wiringMaterialInfo =
					this.wiringMaterialValueBox.SelectedItem as ValleLia.Tools.WiringMaterialInfo;
				if (wiringMaterialInfo != null) return wiringMaterialInfo.ID;
				return 0;
			}
		}

		/// <summary>
		/// 値が変更されたか。
		/// </summary>
		/// <value><c>true</c> if this instance is material changed; otherwise, <c>false</c>.</value>
		public bool IsMaterialChanged
		{
			get { return this.isMaterialChanged; }
			set { this.isMaterialChanged = value; }
		}

		#region ICommandChildPanel メンバ

		/// <summary>
		/// 設定。
		/// </summary>
		public virtual void AcquireParameters()
		{
		}

		/// <summary>
		/// レジスト保存。
		/// </summary>
		public virtual void UpdateParameters()
		{
		}
		/// <summary>
		/// コンテキストメニュー初期化。
		/// </summary>
		/// <param name="control"></param>
		public void InitContextPanel(WiringMaterialChangePanel control)
		{
			// Copies the main panel's state, then shrinks the height to the value box's 44, scaled
			// for DPI.
			this.wiringMaterialValueBox.Text = control.wiringMaterialValueBox.Text;
			this.SuspendLayout();
			this.Height = ValleLia.Application.DpiHelper.ToDevice(44);
			this.ResumeLayout(false);
			this.IsMaterialChanged = control.IsMaterialChanged;
			this.contextRibbon = control;
		}
		/// <summary>
		/// 材料セットする
		/// </summary>
		/// <param name="text">The text.</param>
		public void SetMaterial(string text)
		{
			// A null or empty text clears the selection. Otherwise the text is assigned to the
			// box.
			if(string.IsNullOrEmpty(text))
			{
				this.wiringMaterialValueBox.SelectedIndex = -1;
			}
			else
			{
				this.wiringMaterialValueBox.Text = text;
			}
		}
		/// <summary>
		/// 材料有効無効切り替え。
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		public void EnabledMaterial(bool enabled)
		{
			this.wiringMaterialValueBox.Enabled = enabled;
		}
		/// <summary>
		/// タイトル描画。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void wiringMaterialValueBox_DrawTitle(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			SD.Rectangle drawRect = e.Bounds;
			// The title takes the top half of the item bounds.
			drawRect.Height = e.Bounds.Height / 2;

			SD.Color foreColor = this.wiringMaterialValueBox.ForeColor;
			ControlPaint.DrawTextItem(e.Graphics, this.wiringMaterialValueBox.Title, e.Font, drawRect, foreColor);					
		}

		/// <summary>
		/// 描画。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void wiringMaterialValueBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			string firstLine = wiringMaterialValueBox.Text;
			string secondLine = "";
			// The box's current text is split at backslashes into two lines. For example, "A\B"
			// draws A on top and B below, "A\B\C" drops C, and text without a backslash goes
			// entirely on the first line.
			string [] ary = wiringMaterialValueBox.Text.Split('\\');
			if(ary != null && ary.Length > 1)
			{
				firstLine = ary[0];
				secondLine = ary[1];
			}
			ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
			SD.Rectangle drawRect = e.Bounds;
			drawRect.Height = e.Bounds.Height / 2;
			if(!string.IsNullOrEmpty(firstLine))
			{
				SD.Color foreColor = e.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, firstLine, e.Font, drawRect, foreColor);	
			}

			// The second line starts halfway down the bounds.
			drawRect.Y = e.Bounds.Y + drawRect.Height;
			if(!string.IsNullOrEmpty(secondLine))
			{
				SD.Color foreColor = e.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, secondLine, e.Font, drawRect, foreColor);					
			}
		}
		/// <summary>
		/// イベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void wiringMaterialValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A context copy only forwards its index and never raises the event or sets the flag
			// itself.
			if (this.contextRibbon != null )
			{
				//メインメニューへ設定内容を送る。
				this.contextRibbon.wiringMaterialValueBox.SelectedIndex = this.wiringMaterialValueBox.SelectedIndex;
			}
			else
			{
				this.isMaterialChanged = true;

				if (this.SelectedIndexChanged != null)
				{
					this.SelectedIndexChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// ドロップダウン。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void wiringMaterialValueBox_DropDown(object sender, System.EventArgs e)
		{
			// OwnerDropDown stays true while the tree form is open, and
			// DropDownFormTreeView_Closed sets it back to false.
			this.wiringMaterialValueBox.OwnerDropDown = true;

			DropDownFormTreeView form = new DropDownFormTreeView();
			// The current material ID is passed to the tree, or 0 when none is selected.
			int materialID = 0;
			ValleLia.Tools.WiringMaterialInfo wiringMaterialInfo =
				this.wiringMaterialValueBox.SelectedItem as ValleLia.Tools.WiringMaterialInfo;
			if(wiringMaterialInfo != null) materialID = (int)wiringMaterialInfo.ID;

			SD.Rectangle bounds1 = this.wiringMaterialValueBox.BoxBounds;
			// The box bounds are converted to screen coordinates so the form can be placed at the
			// box.
			SD.Rectangle bounds2 = this.wiringMaterialValueBox.RectangleToScreen(bounds1);
			form.CalcBounds(bounds2);
			form.SetTreeViewNodes(this.articleMarkSetting.MaterialCandidate, materialID);
			form.Selected += new ValleLia.Forms.Controls.DropDownFormTreeViewSelectedEventHandler(DropDownFormTreeView_Selected);
			form.Closed += new EventHandler(DropDownFormTreeView_Closed);
			form.Show(this);
		}

		/// <summary>
		/// TreeView選択イベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="name"></param>
		private void DropDownFormTreeView_Selected(object sender, string name)
		{
			// The chosen name is written into the box as its text.
			this.wiringMaterialValueBox.Text = name;
		}

		/// <summary>
		/// Form閉じるイベント。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DropDownFormTreeView_Closed(object sender, EventArgs e)
		{
			this.wiringMaterialValueBox.OwnerDropDown = false;
		}
		#endregion
	}
}
