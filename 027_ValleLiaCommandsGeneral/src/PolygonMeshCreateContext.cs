/*
 * A WinForms user control shows one radio button for each mesh editing mode and keeps the chosen
 * mode in sync with a parent panel. InitContextPanel stores the parent and copies its EditType
 * into the buttons. After that, each newly checked button writes the mode back to the parent and
 * raises EditTypeChanged. The EditType property maps between the radio buttons and the mode enum
 * in both directions. InitContextPanel has to be called before the user changes the selection,
 * because the change handler uses the stored parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Commands.General;
using ValleLia.Shading;

namespace ValleLia.Commands.General {
	/// <summary>
	/// コンテキスト開始時に表示されるパネル
	/// </summary>
	public class PolygonMeshCreateContext : UserControl {
		private System.Windows.Forms.RadioButton radioButtonAdd4;
		private System.Windows.Forms.RadioButton radioButtonAdd2;
		private System.Windows.Forms.RadioButton radioButtonMove;
		private System.Windows.Forms.RadioButton radioButtonDelete;
		private System.Windows.Forms.RadioButton radioButtonFaceAdd;
		private System.Windows.Forms.RadioButton radioButtonJoin;
		private System.Windows.Forms.RadioButton radioButtonFaceDelete;
		private System.Windows.Forms.RadioButton radioButtonReverse;
		private System.Windows.Forms.Label labelSeparator;
		private System.ComponentModel.Container components;

		/// <summary>
		/// 編集の種類が変更された時に発生するイベント
		/// </summary>
		public event EventHandler EditTypeChanged;

		/// <summary>
		/// 編集の種類が変更されたイベントを発生させる
		/// </summary>
		protected void OnEditTypeChanged(object sender, EventArgs e) {
			// The delegate is copied to a local so that a subscriber removed between the null
			// check and the call cannot lead to invoking null.
			EventHandler handler = EditTypeChanged;
			if(handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// 編集の種類を取得または設定する
		/// </summary>
		public PolygonMeshCreatePanel.PolygonMeshCreateType EditType {
			// The getter tests the buttons in a fixed order, and the first checked one wins. It
			// returns None only when no button is checked.
			get {
				if(radioButtonAdd2.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2;
				} else if(radioButtonAdd4.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4;
				} else if(radioButtonDelete.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete;
				} else if(radioButtonMove.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove;
				} else if(radioButtonJoin.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin;
				} else if(radioButtonFaceDelete.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete;
				} else if(radioButtonReverse.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse;
				} else if(radioButtonFaceAdd.Checked) {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd;
				} else {
					return PolygonMeshCreatePanel.PolygonMeshCreateType.None;
				}
			}
			// None and any value not listed leave the current selection as it is. Checking a
			// button that was not checked raises CheckedChanged, so the new mode is pushed to the
			// parent and EditTypeChanged fires.
			set {
				switch(value) {
				case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4:
					radioButtonAdd4.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:
					radioButtonAdd2.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete:
					radioButtonDelete.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:
					radioButtonMove.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin:
					radioButtonJoin.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete:
					radioButtonFaceDelete.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse:
					radioButtonReverse.Checked = true;
					break;
				case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd:
					radioButtonFaceAdd.Checked = true;
					break;
				}
			}
		}

		private PolygonMeshCreatePanel.PolygonMeshCreateType type;

		/// <summary>
		/// 親のパネル
		/// </summary>
		private PolygonMeshCreatePanel panelPolygonMeshCreate;

		public PolygonMeshCreateContext() {
			// If setup fails, the partly built control is disposed before the exception is
			// rethrown.
			try {
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			} catch {
				Dispose();
				throw;
			}
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygonMeshCreateContext));
			this.radioButtonAdd4 = new System.Windows.Forms.RadioButton();
			this.radioButtonAdd2 = new System.Windows.Forms.RadioButton();
			this.radioButtonMove = new System.Windows.Forms.RadioButton();
			this.radioButtonDelete = new System.Windows.Forms.RadioButton();
			this.radioButtonFaceAdd = new System.Windows.Forms.RadioButton();
			this.radioButtonJoin = new System.Windows.Forms.RadioButton();
			this.radioButtonReverse = new System.Windows.Forms.RadioButton();
			this.radioButtonFaceDelete = new System.Windows.Forms.RadioButton();
			this.labelSeparator = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// radioButtonAdd4
			//
			resources.ApplyResources(this.radioButtonAdd4, "radioButtonAdd4");
			this.radioButtonAdd4.Checked = true;
			this.radioButtonAdd4.Name = "radioButtonAdd4";
			this.radioButtonAdd4.TabStop = true;
			this.radioButtonAdd4.UseVisualStyleBackColor = true;
			this.radioButtonAdd4.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonAdd2
			//
			resources.ApplyResources(this.radioButtonAdd2, "radioButtonAdd2");
			this.radioButtonAdd2.Name = "radioButtonAdd2";
			this.radioButtonAdd2.UseVisualStyleBackColor = true;
			this.radioButtonAdd2.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonMove
			//
			resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
			this.radioButtonMove.Name = "radioButtonMove";
			this.radioButtonMove.UseVisualStyleBackColor = true;
			this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonDelete
			//
			resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
			this.radioButtonDelete.Name = "radioButtonDelete";
			this.radioButtonDelete.UseVisualStyleBackColor = true;
			this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonFaceAdd
			//
			resources.ApplyResources(this.radioButtonFaceAdd, "radioButtonFaceAdd");
			this.radioButtonFaceAdd.Name = "radioButtonFaceAdd";
			this.radioButtonFaceAdd.UseVisualStyleBackColor = true;
			this.radioButtonFaceAdd.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonJoin
			//
			resources.ApplyResources(this.radioButtonJoin, "radioButtonJoin");
			this.radioButtonJoin.Name = "radioButtonJoin";
			this.radioButtonJoin.UseVisualStyleBackColor = true;
			this.radioButtonJoin.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonReverse
			//
			resources.ApplyResources(this.radioButtonReverse, "radioButtonReverse");
			this.radioButtonReverse.Name = "radioButtonReverse";
			this.radioButtonReverse.UseVisualStyleBackColor = true;
			this.radioButtonReverse.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// radioButtonFaceDelete
			//
			resources.ApplyResources(this.radioButtonFaceDelete, "radioButtonFaceDelete");
			this.radioButtonFaceDelete.Name = "radioButtonFaceDelete";
			this.radioButtonFaceDelete.UseVisualStyleBackColor = true;
			this.radioButtonFaceDelete.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			//
			// labelSeparator
			//
			this.labelSeparator.BackColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.labelSeparator, "labelSeparator");
			this.labelSeparator.Name = "labelSeparator";
			//
			// PolygonMeshCreateContext
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.labelSeparator);
			this.Controls.Add(this.radioButtonFaceDelete);
			this.Controls.Add(this.radioButtonReverse);
			this.Controls.Add(this.radioButtonFaceAdd);
			this.Controls.Add(this.radioButtonJoin);
			this.Controls.Add(this.radioButtonMove);
			this.Controls.Add(this.radioButtonDelete);
			this.Controls.Add(this.radioButtonAdd4);
			this.Controls.Add(this.radioButtonAdd2);
			this.Name = "PolygonMeshCreateContext";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// コンテキストが持つパラメータを取得する
		/// </summary>
		public virtual void AcquireParameters() {
		}

		/// <summary>
		/// コントロールに値を反映する
		/// </summary>
		public virtual void UpdateParameters() {
		}

		/// <summary>
		/// コンテキストの初期化
		/// </summary>
		/// <param name="panel">親のパネル</param>
		public void InitContextPanel(PolygonMeshCreatePanel panel) {
			panelPolygonMeshCreate = panel;
			// This runs after the parent is stored because setting EditType can fire
			// radioButton_CheckedChanged, which writes to panelPolygonMeshCreate.
			EditType = panel.EditType;
		}

		/// <summary>
		/// ラジオボタンの選択に変更が生じたイベント
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event parameer</param>
		private void radioButton_CheckedChanged(object sender, EventArgs e) {
			// A selection change raises CheckedChanged on both the button losing the check and the
			// one gaining it. Only the gaining button passes this test, so the parent and
			// listeners are told once.
			if(((RadioButton)sender).Checked) {
				panelPolygonMeshCreate.EditType = EditType;
				// The control itself, not the radio button, is passed as the sender.
				OnEditTypeChanged(this, e);
			}
		}

		/// <summary>
		/// リソースの破棄
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
