/*
 * A fixed tool-window drop-down that edits a clip's width, height and depth and its X, Y, Z base
 * point through six value boxes set to SystemUnit. The public properties read and write those
 * boxes directly, and every box's change and edit-end events are re-raised as this form's
 * ValueChanged and ValueEditEnd. The form registers itself with FormManager once shown and removes
 * itself once closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing {
    public partial class ViewportClipSetHeightDetailDropDown : Form, IMoveFocusByEnterKey {
        private double backupValue;
        private bool backupExist;

        public ViewportClipSetHeightDetailDropDown() {
            // If construction throws, the half-built form is disposed before the exception is
            // rethrown, so its window and controls are released.
            try {
                this.InitializeComponent();
                // Replaces the None border style set in InitializeComponent.
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                DpiHelper.SetupDefaultFont(this);
            } catch {
                base.Dispose(true);
                throw;
            }
        }

        public double ClipWidth {
            get {
                double value = this.widthTextBox.ValueDouble;
                // KeepAlive keeps the form reachable until the box has been read; the other
                // accessors repeat this.
                GC.KeepAlive(this);
                return value;
            }
            set {
                this.widthTextBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double ClipHeight {
            get {
                double value = this.heightTextBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set {
                this.heightTextBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double ClipDepth {
            get {
                double value = this.depthTextBox.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set {
                this.depthTextBox.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public Point ClipBasePoint {
            get {
                // A fresh Point is built from the three boxes on each read, so changing the
                // returned value does not reach the boxes.
                Point value = new Point(this.xTextBox.ValueDouble, this.yTextBox.ValueDouble, this.zTextBox.ValueDouble);
                GC.KeepAlive(this);
                return value;
            }
            set {
                this.xTextBox.ValueDouble = value.X;
                this.yTextBox.ValueDouble = value.Y;
                this.zTextBox.ValueDouble = value.Z;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Both events are raised with this form as sender, whichever box fired, and pass the box's
        /// EventArgs through.
        /// </summary>
        public event EventHandler ValueChanged;
        public event EventHandler ValueEditEnd;

        /// <summary>
        /// Enter and Escape both close the panel. Enter reaches this only from the last box; on
        /// the other boxes the message filter moves it on to the next field.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            switch (keyData) {
                case Keys.Return:
                case Keys.Escape:
                    this.Close();
                    return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            // Registration is paired with removal in OnClosed.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            // The order added here is the Enter-key order: height, width, depth, then x, y, z.
            list.Add(this.heightTextBox);
            list.Add(this.widthTextBox);
            list.Add(this.depthTextBox);
            list.Add(this.xTextBox);
            list.Add(this.yTextBox);
            list.Add(this.zTextBox);
            GC.KeepAlive(this);
        }

		private void TextBox_ValueChanged(object sender , EventArgs e) {
			// With no subscribers, nothing is raised.
			this.ValueChanged?.Invoke(this, e);
		}

		private void TextBox_ValueEditEnd(object sender, EventArgs e) {
			this.ValueEditEnd?.Invoke(this, e);
		}

	}
}
