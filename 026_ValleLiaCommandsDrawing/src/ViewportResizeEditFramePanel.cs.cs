/*
 * A user control with two button groups: a pair of front/back buttons and four frame-alignment
 * buttons. Each click is re-raised as a panel event whose sender is the panel itself rather than
 * the button. Before raising their single shared event, the alignment buttons record in a field
 * which side was chosen, and FrameAlignment exposes that field. The remaining properties let the
 * owner enable, disable or check the buttons straight through to the buttons' own state.
 */
using System;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ViewportResizeEditFramePanel の概要説明です。
	/// </summary>
	public class ViewportResizeEditFramePanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// フレーム整列のタイプを表現します。
		/// </summary>
		public enum FrameAlignmentType
		{
			/// <summary>
			/// None is the value set by the constructor and is kept until an alignment button is
			/// clicked or the property is set.
			/// </summary>
			None,
			Top,
			Right,
			Left,
			Bottom
		}

		public event System.EventHandler ToFrontButtonClick;
		public event System.EventHandler ToBackButtonClick;
		/// <summary>
		/// All four alignment buttons raise this one event, so a subscriber reads FrameAlignment to
		/// learn which side was picked.
		/// </summary>
		public event System.EventHandler FrameAlignmentButtonClick;

		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.FlatButton toFrontButton;
		private ValleLia.Forms.Controls.FlatButton toBackButton;
		private System.Windows.Forms.GroupBox groupBoxFrameAlignment;
		private ValleLia.Forms.Controls.FlatButton flatButtonFrameAlignmentTop;
		private ValleLia.Forms.Controls.FlatButton flatButtonFrameAlignmentRight;
		private ValleLia.Forms.Controls.FlatButton flatButtonFrameAlignmentLeft;
		private ValleLia.Forms.Controls.FlatButton flatButtonFrameAlignmentBottom;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the side from the most recent alignment click or property set; it is not tied to
		/// any button's checked state.
		/// </summary>
		private FrameAlignmentType frameAlignment;


		public ViewportResizeEditFramePanel() : base()
		{
			// この呼び出しは、Windows.Forms UserControl クラスのデザイナで必要です。
			InitializeComponent();

			// Runs after InitializeComponent so that the controls it works on already exist.
			DpiHelper.SetupDefaultFont(this);
			this.Text = "ビュー枠の編集";
			this.frameAlignment = FrameAlignmentType.None;
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The null check keeps Dispose from failing when no designer components were
				// added.
				if(components != null)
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportResizeEditFramePanel));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.toBackButton = new FlatButton();
			this.toFrontButton = new FlatButton();
			this.groupBoxFrameAlignment = new System.Windows.Forms.GroupBox();
			this.flatButtonFrameAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonFrameAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonFrameAlignmentBottom = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonFrameAlignmentTop = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox3.SuspendLayout();
			this.groupBoxFrameAlignment.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.toBackButton,
																				   this.toFrontButton});
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// toBackButton
			// 
			resources.ApplyResources(this.toBackButton, "toBackButton");
			this.toBackButton.ButtonImageKey = "Cmd.Drawing.ViewportSort.ToBack";
			this.toBackButton.FlatStyle = false;
			this.toBackButton.Name = "toBackButton";
			this.toBackButton.ShowImage = true;
			this.toBackButton.ButtonClick += new System.EventHandler(this.ToBackButton_ButtonClick);
			// 
			// toFrontButton
			// 
			resources.ApplyResources(this.toFrontButton, "toFrontButton");
			this.toFrontButton.ButtonImageKey = "Cmd.Drawing.ViewportSort.ToFront";
			this.toFrontButton.FlatStyle = false;
			this.toFrontButton.Name = "toFrontButton";
			this.toFrontButton.ShowImage = true;
			this.toFrontButton.ButtonClick += new System.EventHandler(this.ToFrontButton_ButtonClick);
			// 
			// groupBoxFrameAlignment
			// 
			resources.ApplyResources(this.groupBoxFrameAlignment, "groupBoxFrameAlignment");
			this.groupBoxFrameAlignment.Controls.AddRange(new System.Windows.Forms.Control[] {
																							   this.flatButtonFrameAlignmentRight,
																							   this.flatButtonFrameAlignmentLeft,
																							   this.flatButtonFrameAlignmentBottom,
																							   this.flatButtonFrameAlignmentTop});
			this.groupBoxFrameAlignment.Name = "groupBoxFrameAlignment";
			this.groupBoxFrameAlignment.TabStop = false;
			// 
			// flatButtonFrameAlignmentRight
			// 
			resources.ApplyResources(this.flatButtonFrameAlignmentRight, "flatButtonFrameAlignmentRight");
			this.flatButtonFrameAlignmentRight.ButtonImageKey = "Cmd.Drawing.ViewportResize.FrameAlignmentRight";
			this.flatButtonFrameAlignmentRight.FlatStyle = false;
			this.flatButtonFrameAlignmentRight.Name = "flatButtonFrameAlignmentRight";
			this.flatButtonFrameAlignmentRight.ShowImage = true;
			this.flatButtonFrameAlignmentRight.ShowText = false;
			this.flatButtonFrameAlignmentRight.Click += new System.EventHandler(this.FlatButtonFrameAlignmentRight_Click);
			// 
			// flatButtonFrameAlignmentLeft
			// 
			resources.ApplyResources(this.flatButtonFrameAlignmentLeft, "flatButtonFrameAlignmentLeft");
			this.flatButtonFrameAlignmentLeft.ButtonImageKey = "Cmd.Drawing.ViewportResize.FrameAlignmentLeft";
			this.flatButtonFrameAlignmentLeft.FlatStyle = false;
			this.flatButtonFrameAlignmentLeft.Name = "flatButtonFrameAlignmentLeft";
			this.flatButtonFrameAlignmentLeft.ShowImage = true;
			this.flatButtonFrameAlignmentLeft.ShowText = false;
			this.flatButtonFrameAlignmentLeft.Click += new System.EventHandler(this.FlatButtonFrameAlignmentLeft_Click);
			// 
			// flatButtonFrameAlignmentBottom
			// 
			resources.ApplyResources(this.flatButtonFrameAlignmentBottom, "flatButtonFrameAlignmentBottom");
			this.flatButtonFrameAlignmentBottom.ButtonImageKey = "Cmd.Drawing.ViewportResize.FrameAlignmentBottom";
			this.flatButtonFrameAlignmentBottom.FlatStyle = false;
			this.flatButtonFrameAlignmentBottom.Name = "flatButtonFrameAlignmentBottom";
			this.flatButtonFrameAlignmentBottom.ShowImage = true;
			this.flatButtonFrameAlignmentBottom.ShowText = false;
			this.flatButtonFrameAlignmentBottom.Click += new System.EventHandler(this.FlatButtonFrameAlignmentBottom_Click);
			// 
			// flatButtonFrameAlignmentTop
			// 
			resources.ApplyResources(this.flatButtonFrameAlignmentTop, "flatButtonFrameAlignmentTop");
			this.flatButtonFrameAlignmentTop.ButtonImageKey = "Cmd.Drawing.ViewportResize.FrameAlignmentTop";
			this.flatButtonFrameAlignmentTop.FlatStyle = false;
			this.flatButtonFrameAlignmentTop.Name = "flatButtonFrameAlignmentTop";
			this.flatButtonFrameAlignmentTop.ShowImage = true;
			this.flatButtonFrameAlignmentTop.ShowText = false;
			this.flatButtonFrameAlignmentTop.Click += new System.EventHandler(this.FlatButtonFrameAlignmentTop_Click);
			// 
			// ViewportResizeEditFramePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBoxFrameAlignment,
																		  this.groupBox3});
			this.Name = "ViewportResizeEditFramePanel";
			this.groupBox3.ResumeLayout(false);
			this.groupBoxFrameAlignment.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 最前面へボタンの有効がどうかを取得するか、設定を行います。
		/// </summary>
		public bool ToFrontButtonEnabled
		{
			get
			{
				return this.toFrontButton.Enabled;
			}

			set
			{
				this.toFrontButton.Enabled = value;
			}
		}

		/// <summary>
		/// 最背面へボタンの有効がどうかを取得するか、設定を行います。
		/// </summary>
		public bool ToBackButtonEnabled
		{
			get
			{
				return this.toBackButton.Enabled;
			}

			set
			{
				this.toBackButton.Enabled = value;
			}
		}

		/// <summary>
		/// 最前面へボタンのチェック状態か取得するか、設定を行います。
		/// </summary>
		public bool ToFrontButtonChecked
		{
			get
			{
				return this.toFrontButton.Checked;
			}

			set
			{
				this.toFrontButton.Checked = value;
			}
		}

		/// <summary>
		/// 最背面へボタンのチェック状態か取得するか、設定を行います。
		/// </summary>
		public bool ToBackButtonChecked
		{
			get
			{
				return this.toBackButton.Checked;
			}

			set
			{
				this.toBackButton.Checked = value;
			}
		}

		/// <summary>
		/// フレーム整列が有効か取得するか、設定を行います。
		/// </summary>
		public bool EnabledFrameAlignment
		{
			get
			{
				// Only the Top button is read, which matches the other three as long as they are
				// changed through this setter.
				return this.flatButtonFrameAlignmentTop.Enabled;
			}
			set
			{
				// Setting all four together keeps them in step, so the getter can report the group
				// from one button.
				this.flatButtonFrameAlignmentTop.Enabled = value;
				this.flatButtonFrameAlignmentLeft.Enabled = value;
				this.flatButtonFrameAlignmentRight.Enabled = value;
				this.flatButtonFrameAlignmentBottom.Enabled = value;
			}
		}

		/// <summary>
		/// フレームの整列状態を参照するか、設定を行います。
		/// </summary>
		public FrameAlignmentType FrameAlignment
		{
			get
			{
				return this.frameAlignment;
			}
			// Assigning here raises no event and changes no button, so subscribers to
			// FrameAlignmentButtonClick are not told.
			set
			{
				this.frameAlignment = value;
			}
		}
		#endregion

		#region イベント発生
		protected void raise_ToFrontButtonClick(object value0, System.EventArgs value1)
		{
			// Copying the delegate to a local first means a handler removed after the null check
			// cannot make the call fail.
			System.EventHandler handler = this.ToFrontButtonClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ToBackButtonClick(object value0, System.EventArgs value1)
		{
			System.EventHandler handler = this.ToBackButtonClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_FrameAlignmentButtonClick(object value0, System.EventArgs value1)
		{
			System.EventHandler handler = this.FrameAlignmentButtonClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}
		#endregion

		#region イベント
		#region 最前面へボタン選択を処理
		public void ToFrontButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Passing this instead of sender means subscribers receive the panel, not the inner
			// FlatButton.
			raise_ToFrontButtonClick(this, e);
		}
		#endregion

		#region 最背面へボタン選択を処理
		public void ToBackButton_ButtonClick(object sender, System.EventArgs e)
		{
			raise_ToBackButtonClick(this, e);
		}
		#endregion

		#region 左揃えボタン選択を処理
		/// <summary>
		/// The alignment buttons are wired to Click, while the front/back buttons use ButtonClick.
		/// </summary>
		public void FlatButtonFrameAlignmentLeft_Click(object sender, System.EventArgs e)
		{
			// The field is set before the event is raised, so handlers that read FrameAlignment
			// see Left and not the previous side.
			this.frameAlignment = FrameAlignmentType.Left;
			raise_FrameAlignmentButtonClick(this, e);
		}
		#endregion

		#region 上揃えボタン選択を処理
		public void FlatButtonFrameAlignmentTop_Click(object sender, System.EventArgs e)
		{
			this.frameAlignment = FrameAlignmentType.Top;
			raise_FrameAlignmentButtonClick(this, e);
		}
		#endregion

		#region 右揃えボタン選択を処理
		public void FlatButtonFrameAlignmentRight_Click(object sender, System.EventArgs e)
		{
			this.frameAlignment = FrameAlignmentType.Right;
			raise_FrameAlignmentButtonClick(this, e);
		}
		#endregion

		#region 下揃えボタン選択を処理
		public void FlatButtonFrameAlignmentBottom_Click(object sender, System.EventArgs e)
		{
			this.frameAlignment = FrameAlignmentType.Bottom;
			raise_FrameAlignmentButtonClick(this, e);
		}
		#endregion

		#endregion
	}
}
