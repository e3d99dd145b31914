/*
 * Draws a ribbon tab header as a Label and routes item management to the RibbonPagePanel it owns,
 * which is created in the constructor and handed this page. Add, insert, remove, visibility and
 * state calls pass straight through to that panel. The lookups by panel or name read the panel's
 * child controls from index 1 onward. Painting depends on the Actived flag and on a hover flag
 * kept up to date by the mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Forms {
	public class RibbonPage : Label {

		private RibbonPagePanel ribbonPagePanel;
		/// <summary>
		/// If the panel cannot be built, the half-made Label is disposed before the exception is
		/// rethrown, so no undisposed control is left behind.
		/// </summary>
		public RibbonPage() {

			try {
				this.ribbonPagePanel = new RibbonPagePanel(this);
			}
			catch {
				this.Dispose(true);
				throw;
			}
		}

		internal RibbonPagePanel Panel {
			get {
				return ribbonPagePanel;
			}
		}


		private bool hot = false;
		private bool actived = false;
		/// <summary>
		/// Setting this invalidates the control so the tab repaints in its active or inactive
		/// style.
		/// </summary>
		public bool Actived {
			get {
				return actived;
			}

			set {
				actived = value;
				this.Invalidate();
			}
		}

		#region Controls
		public void AddToLeft(Control panel, RibbonItem.VisibleMode visibleMode) {

			ribbonPagePanel.AddToLeft(panel, visibleMode);
		}


		/// <summary>
		/// Each single-argument add or insert overload uses VisibleMode.Always.
		/// </summary>
		public void AddToLeft(Control panel) {

			this.AddToLeft(panel, RibbonItem.VisibleMode.Always);
		}

		public void AddToRight(Control panel, RibbonItem.VisibleMode visibleMode) {

			ribbonPagePanel.AddToRight(panel, visibleMode);
		}


		public void AddToRight(Control panel) {

			this.AddToRight(panel, RibbonItem.VisibleMode.Always);
		}

		public void InsertToLeft(int index, Control panel, RibbonItem.VisibleMode visibleMode) {

			ribbonPagePanel.InsertToLeft(index, panel, visibleMode);
		}


		public void InsertToLeft(int index, Control panel) {

			this.InsertToLeft(index, panel, RibbonItem.VisibleMode.Always);
		}

		public void InsertToRight(int index, Control panel, RibbonItem.VisibleMode visibleMode) {

			ribbonPagePanel.InsertToRight(index, panel, visibleMode);
		}


		public void InsertToRight(int index, Control panel) {

			this.InsertToRight(index, panel, RibbonItem.VisibleMode.Always);
		}

		public void Remove(Control panel) {

			ribbonPagePanel.Remove(panel);
		}

		public void Clear() {

			ribbonPagePanel.Clear();
		}

		public void SetVisibleMode(Control panel, RibbonItem.VisibleMode visibleMode) {

			ribbonPagePanel.SetVisibleMode(panel, visibleMode);
		}

		public void UpdateState(bool receivedMouseAndKeyMessage, bool stateChanged) {

			ribbonPagePanel.UpdateState(receivedMouseAndKeyMessage, stateChanged);
		}

		public void UpdateVisibleOfItem() {

			ribbonPagePanel.UpdateVisibleOfItem();
		}

		public Control[] GetControls() {

			return ribbonPagePanel.GetControls();
		}

		public List<RibbonItem> GetVisibleItemList(bool includeHide) {

			return ribbonPagePanel.GetVisibleItemList(includeHide);
		}

		/// <summary>
		/// Width is the measured text width plus padding: 28 units when an image is shown (room for
		/// the icon) and 16 otherwise, both scaled by DpiHelper.ToDevice. For example, 50-pixel
		/// text with no image gives 50 + ToDevice(16).
		/// </summary>
		public void UpdateWidth() {
			//名前のサイズを求める

			int width = 0;
			var nameSize = ControlPaint.MeasureTextItem(this.Text, this.Font);
			width = nameSize.Width;

			if (this.Image != null) {
				width += DpiHelper.ToDevice(28);
			}
			else {
				width += DpiHelper.ToDevice(16);
			}

			this.Width = width;
		}

		/// <summary>
		/// Depth-first search of the control tree. A control that implements IContainsCommand
		/// answers for itself and its children are not searched. Any other control is searched
		/// recursively, and the first match ends the search.
		/// </summary>
		public bool ContainsCommand(string command, Control panel) {

			foreach (Control control in panel.Controls) {

				if (control is IContainsCommand c) {

					if (c.ContainsCommand(command)) {
						return true;
					}
					continue;
				}

				if (this.ContainsCommand(command, control)) {
					return true;
				}
			}

			return false;
		}

		public bool ContainsCommand(string command) {

			return ContainsCommand(command, ribbonPagePanel);
		}

		public RibbonItem GetRibbonItem(Control panel) {
			// Index 0 of the panel's controls is skipped. Every later control must be a
			// RibbonItem, or the cast throws. Returns null when no item wraps the given panel.
			for (int i = 1; i < ribbonPagePanel.Controls.Count; i++) {

				var ribbonItem = (RibbonItem)ribbonPagePanel.Controls[i];
				var rp = ribbonItem.Panel;
				if (rp == panel) {

					return ribbonItem;
				}
			}

			return null;
		}

		public string[] GetRibbonItemNames() {
			List<string> itemNames = new List<string>();

			for (int i = 1; i < ribbonPagePanel.Controls.Count; i++) {

				var ribbonItem = (RibbonItem)ribbonPagePanel.Controls[i];

				itemNames.Add(ribbonItem.Name);

			}

			return itemNames.ToArray();
		}

		public bool ContainsRibbonItem(string name) {

			// Uses ordinal string equality, so the match is case-sensitive.
			for (int i = 1; i < ribbonPagePanel.Controls.Count; i++) {

				var ribbonItem = (RibbonItem)ribbonPagePanel.Controls[i];

				if (ribbonItem.Name == name) {

					return true;
				}
			}

			return false;

		}

		#endregion //Controls



		#region Events
		protected override void OnPaint(PaintEventArgs e) {

			Rectangle clientRect = this.ClientRectangle;

			// The active tab is filled with the Control colour and outlined on the top, left and
			// right only, with no bottom line.
			if (this.Actived) {

				Color fillColor = System.Drawing.SystemColors.Control;
				ControlPaint.FillRectangle(e.Graphics, clientRect, fillColor);

				Color rectColor = System.Drawing.SystemColors.ActiveCaption;
				Rectangle topLine = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, 1);
				ControlPaint.FillRectangle(e.Graphics, topLine, rectColor);

				Color rectColor1 = System.Drawing.SystemColors.ActiveCaption;
				Rectangle leftLine = new Rectangle(clientRect.Left, clientRect.Top, 1, clientRect.Height);
				ControlPaint.FillRectangle(e.Graphics, leftLine, rectColor1);

				Color rectColor2 = System.Drawing.SystemColors.ActiveCaption;
				int right = clientRect.Right - 1;
				Rectangle rightLine = new Rectangle(right, clientRect.Top, 1, clientRect.Height);
				ControlPaint.FillRectangle(e.Graphics, rightLine, rectColor2);

				clientRect.Height -= 1;

			}
			else {
				// The height is reduced first, so clientRect.Bottom falls on the last pixel row,
				// where the bottom line is drawn.
				clientRect.Height -= 1;

				Color rectColor = System.Drawing.SystemColors.ActiveCaption;
				Rectangle bottomLine = new Rectangle(clientRect.Left, clientRect.Bottom, clientRect.Width, 1);
				ControlPaint.FillRectangle(e.Graphics, bottomLine, rectColor);


				if (this.hot) {
					ControlPaint.DrawButton(e.Graphics, clientRect, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
				}
				else {
					Color fillColor = this.BackColor;
					ControlPaint.FillRectangle(e.Graphics, clientRect, fillColor);
				}
			}

			if (this.Image != null) {

				// The image is centred vertically, and the same margin is used on the left. For
				// example, a height of 23 and a 16-pixel image give d = 3, placing it at (3,3).
				// The text area is then shifted right and narrowed by 23, one square slot.
				int d = (clientRect.Height - this.Image.Height) / 2;
				int y = clientRect.Y + d;
				int x = clientRect.X + d;

				e.Graphics.DrawImage(this.Image, x, y, this.Image.Width, this.Image.Height);
				clientRect.X += clientRect.Height;
				clientRect.Width -= clientRect.Height;

			}

			//文字の描画
			var color = this.ForeColor;
			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, clientRect, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

		}

		protected override void OnMouseMove(MouseEventArgs e) {

			base.OnMouseMove(e);

			bool isHot;

			//カーソル位置の取得
			Point p = e.Location;

			//クライアント領域の取得
			Rectangle rect = this.ClientRectangle;

			//カーソル位置がクライアント領域にあるか確認
			isHot = rect.Contains(p);
			// Repaints only when the hover state actually changes. Refresh paints synchronously,
			// so it is not called on every mouse move.
			if (this.hot != isHot) {
				this.hot = isHot;

				//再描画する
				this.Refresh();
			}
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);

			//カーソルが離れた時
			if (this.hot) {
				// Clears the hover highlight when the cursor leaves, because OnMouseMove is not
				// raised outside the control.
				this.hot = false;
				this.Refresh();
			}
		}
		#endregion //Events


	}
}
