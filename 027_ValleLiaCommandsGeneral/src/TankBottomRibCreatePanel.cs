/*
 * A settings panel for the dimensions of a tank bottom rib: width, thickness, height 1 or radius,
 * height 2 and two offsets, each held in a ValueBox and exposed as a double property.
 * AcquireParameters fills the boxes from Application.Parameters, falling back to defaults, and
 * UpdateParameters writes them back under the same keys. Height 1, radius and height 2 use keys
 * without the TankBottomRib segment. CheckParameters validates the current values. Leaving any box
 * raises ParamChanged with that box as sender, and toggling the height/radius choice re-enables
 * the matching box and raises RadioChanged.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.General
{
  public class TankBottomRibCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private ValueBox textBoxWithHeadlineRadius;
		private ValueBox textBoxWithHeadlineHeight1;
		private System.Windows.Forms.RadioButton RadiusRadioButton;
		private System.Windows.Forms.RadioButton HeightRadioButton;
		private ValueBox textBoxWithHeadlineHeight2;
		private ValueBox textBoxWithHeadlineThick;
		private ValueBox textBoxWithHeadlineWidth;
		private ValueBox textBoxWithHeadlineOffset1;
		private ValueBox textBoxWithHeadlineOffset2;
		private System.ComponentModel.Container components = null;

		private string textBak;
		/// <summary>
		/// Has no control on the panel; it is only carried through ArrBasePosition and persisted
		/// with the other parameters.
		/// </summary>
		private int arrBasePosition;

		public TankBottomRibCreatePanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer component container only when called from Dispose(), not from a
		/// finalizer, then lets the base release the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// Height 1 and radius boxes have TitleWidth 0 and sit to the right of the two radio
		/// buttons, which serve as their labels. Only HeightRadioButton has a CheckedChanged
		/// handler. Both buttons share groupBox1, so clicking either one flips HeightRadioButton
		/// and still reaches that handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineOffset2 = new ValueBox();
			this.textBoxWithHeadlineOffset1 = new ValueBox();
			this.textBoxWithHeadlineRadius = new ValueBox();
			this.textBoxWithHeadlineHeight1 = new ValueBox();
			this.RadiusRadioButton = new System.Windows.Forms.RadioButton();
			this.HeightRadioButton = new System.Windows.Forms.RadioButton();
			this.textBoxWithHeadlineHeight2 = new ValueBox();
			this.textBoxWithHeadlineThick = new ValueBox();
			this.textBoxWithHeadlineWidth = new ValueBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset2);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset1);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineRadius);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight1);
			this.groupBox1.Controls.Add(this.RadiusRadioButton);
			this.groupBox1.Controls.Add(this.HeightRadioButton);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineHeight2);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineThick);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineWidth);
			this.groupBox1.Location = new System.Drawing.Point(4, 4);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox1.Size = new System.Drawing.Size(231, 174);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "サイズ";
			// 
			// textBoxWithHeadlineOffset2
			// 
			this.textBoxWithHeadlineOffset2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineOffset2.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineOffset2.FormatString = "{0} mm";
			this.textBoxWithHeadlineOffset2.ItemHeight = 24;
			this.textBoxWithHeadlineOffset2.Location = new System.Drawing.Point(3, 148);
			this.textBoxWithHeadlineOffset2.Name = "textBoxWithHeadlineOffset2";
			this.textBoxWithHeadlineOffset2.Size = new System.Drawing.Size(219, 22);
			this.textBoxWithHeadlineOffset2.TabIndex = 17;
			this.textBoxWithHeadlineOffset2.Title = "F:オフセット2";
			this.textBoxWithHeadlineOffset2.TitleWidth = 120;
			this.textBoxWithHeadlineOffset2.Value = "100";
			this.textBoxWithHeadlineOffset2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineOffset2.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset2_Enter);
			this.textBoxWithHeadlineOffset2.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset2_Leave);
			// 
			// textBoxWithHeadlineOffset1
			// 
			this.textBoxWithHeadlineOffset1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineOffset1.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineOffset1.FormatString = "{0} mm";
			this.textBoxWithHeadlineOffset1.ItemHeight = 24;
			this.textBoxWithHeadlineOffset1.Location = new System.Drawing.Point(3, 126);
			this.textBoxWithHeadlineOffset1.Name = "textBoxWithHeadlineOffset1";
			this.textBoxWithHeadlineOffset1.Size = new System.Drawing.Size(219, 22);
			this.textBoxWithHeadlineOffset1.TabIndex = 16;
			this.textBoxWithHeadlineOffset1.Title = "E:オフセット1";
			this.textBoxWithHeadlineOffset1.TitleWidth = 120;
			this.textBoxWithHeadlineOffset1.Value = "100";
			this.textBoxWithHeadlineOffset1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineOffset1.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset1_Enter);
			this.textBoxWithHeadlineOffset1.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset1_Leave);
			// 
			// textBoxWithHeadlineRadius
			// 
			this.textBoxWithHeadlineRadius.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineRadius.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineRadius.FormatString = "{0} mm";
			this.textBoxWithHeadlineRadius.ItemHeight = 24;
			this.textBoxWithHeadlineRadius.Location = new System.Drawing.Point(121, 82);
			this.textBoxWithHeadlineRadius.Name = "textBoxWithHeadlineRadius";
			this.textBoxWithHeadlineRadius.Size = new System.Drawing.Size(100, 22);
			this.textBoxWithHeadlineRadius.TabIndex = 15;
			this.textBoxWithHeadlineRadius.TitleWidth = 0;
			this.textBoxWithHeadlineRadius.Value = "100";
			this.textBoxWithHeadlineRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineRadius.Enter += new System.EventHandler(this.textBoxWithHeadlineRadius_Enter);
			this.textBoxWithHeadlineRadius.Leave += new System.EventHandler(this.textBoxWithHeadlineRadius_Leave);
			// 
			// textBoxWithHeadlineHeight1
			// 
			this.textBoxWithHeadlineHeight1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineHeight1.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineHeight1.FormatString = "{0} mm";
			this.textBoxWithHeadlineHeight1.ItemHeight = 24;
			this.textBoxWithHeadlineHeight1.Location = new System.Drawing.Point(121, 60);
			this.textBoxWithHeadlineHeight1.Name = "textBoxWithHeadlineHeight1";
			this.textBoxWithHeadlineHeight1.Size = new System.Drawing.Size(100, 22);
			this.textBoxWithHeadlineHeight1.TabIndex = 14;
			this.textBoxWithHeadlineHeight1.TitleWidth = 0;
			this.textBoxWithHeadlineHeight1.Value = "100";
			this.textBoxWithHeadlineHeight1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineHeight1.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight1_Enter);
			this.textBoxWithHeadlineHeight1.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight1_Leave);
			// 
			// RadiusRadioButton
			// 
			this.RadiusRadioButton.AutoSize = true;
			this.RadiusRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.RadiusRadioButton.Location = new System.Drawing.Point(7, 84);
			this.RadiusRadioButton.Margin = new System.Windows.Forms.Padding(4);
			this.RadiusRadioButton.Name = "RadiusRadioButton";
			this.RadiusRadioButton.Size = new System.Drawing.Size(57, 16);
			this.RadiusRadioButton.TabIndex = 13;
			this.RadiusRadioButton.TabStop = true;
			this.RadiusRadioButton.Text = "R:半径";
			this.RadiusRadioButton.UseVisualStyleBackColor = true;
			// 
			// HeightRadioButton
			// 
			this.HeightRadioButton.AutoSize = true;
			this.HeightRadioButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.HeightRadioButton.Location = new System.Drawing.Point(7, 62);
			this.HeightRadioButton.Margin = new System.Windows.Forms.Padding(4);
			this.HeightRadioButton.Name = "HeightRadioButton";
			this.HeightRadioButton.Size = new System.Drawing.Size(59, 16);
			this.HeightRadioButton.TabIndex = 12;
			this.HeightRadioButton.TabStop = true;
			this.HeightRadioButton.Text = "C:高さ1";
			this.HeightRadioButton.UseVisualStyleBackColor = true;
			this.HeightRadioButton.CheckedChanged += new System.EventHandler(this.HeightRadioButton_CheckedChanged);
			// 
			// textBoxWithHeadlineHeight2
			// 
			this.textBoxWithHeadlineHeight2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineHeight2.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineHeight2.FormatString = "{0} mm";
			this.textBoxWithHeadlineHeight2.ItemHeight = 24;
			this.textBoxWithHeadlineHeight2.Location = new System.Drawing.Point(3, 104);
			this.textBoxWithHeadlineHeight2.Name = "textBoxWithHeadlineHeight2";
			this.textBoxWithHeadlineHeight2.Size = new System.Drawing.Size(219, 22);
			this.textBoxWithHeadlineHeight2.TabIndex = 5;
			this.textBoxWithHeadlineHeight2.Title = "D:高さ2";
			this.textBoxWithHeadlineHeight2.TitleWidth = 120;
			this.textBoxWithHeadlineHeight2.Value = "100";
			this.textBoxWithHeadlineHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineHeight2.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight2_Enter);
			this.textBoxWithHeadlineHeight2.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight2_Leave);
			// 
			// textBoxWithHeadlineThick
			// 
			this.textBoxWithHeadlineThick.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineThick.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineThick.FormatString = "{0} mm";
			this.textBoxWithHeadlineThick.ItemHeight = 24;
			this.textBoxWithHeadlineThick.Location = new System.Drawing.Point(3, 37);
			this.textBoxWithHeadlineThick.Name = "textBoxWithHeadlineThick";
			this.textBoxWithHeadlineThick.Size = new System.Drawing.Size(219, 22);
			this.textBoxWithHeadlineThick.TabIndex = 3;
			this.textBoxWithHeadlineThick.Title = "B:厚み";
			this.textBoxWithHeadlineThick.TitleWidth = 120;
			this.textBoxWithHeadlineThick.Value = "100";
			this.textBoxWithHeadlineThick.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineThick.Enter += new System.EventHandler(this.textBoxWithHeadlineThick_Enter);
			this.textBoxWithHeadlineThick.Leave += new System.EventHandler(this.textBoxWithHeadlineThick_Leave);
			// 
			// textBoxWithHeadlineWidth
			// 
			this.textBoxWithHeadlineWidth.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxWithHeadlineWidth.DropDownMaximumHeight = 450;
			this.textBoxWithHeadlineWidth.FormatString = "{0} mm";
			this.textBoxWithHeadlineWidth.ItemHeight = 24;
			this.textBoxWithHeadlineWidth.Location = new System.Drawing.Point(3, 15);
			this.textBoxWithHeadlineWidth.Name = "textBoxWithHeadlineWidth";
			this.textBoxWithHeadlineWidth.Size = new System.Drawing.Size(219, 22);
			this.textBoxWithHeadlineWidth.TabIndex = 0;
			this.textBoxWithHeadlineWidth.Title = "A:幅";
			this.textBoxWithHeadlineWidth.TitleWidth = 120;
			this.textBoxWithHeadlineWidth.Value = "100";
			this.textBoxWithHeadlineWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineWidth_Enter);
			this.textBoxWithHeadlineWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineWidth_Leave);
			// 
			// TankBottomRibCreatePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.MinimumSize = new System.Drawing.Size(240, 0);
			this.Name = "TankBottomRibCreatePanel";
			this.Size = new System.Drawing.Size(240, 183);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		public virtual event EventHandler RadioChanged;
		/// <summary>
		/// The sender passed on is the control that triggered the change, not this panel.
		/// </summary>
		protected virtual void raise_RadioChanged(object sender, EventArgs args)
		{
			if ( RadioChanged != null )
			{
				RadioChanged(sender, args);
			}
		}


		public virtual event EventHandler ParamChanged;
		protected virtual void raise_ParamChanged(object sender, EventArgs args)
		{
			if ( ParamChanged != null )
			{
				ParamChanged(sender, args);
			}
		}

		/// <summary>
		/// Always reports 0, and assignments are discarded.
		/// </summary>
		public virtual int ProcessType
		{
			get { return 0; }
			set {}
		}

		public virtual int ArrBasePosition
		{
			get { return this.arrBasePosition; }
			set { this.arrBasePosition = value; }
		}

		// 以下ICommandFigurePanelメンバ実装
		#region 各パラメタの取得・設定
		// タンク本体の幅
		public double Width
		{
			get { return this.textBoxWithHeadlineWidth.ValueDouble; }
			set { this.textBoxWithHeadlineWidth.ValueDouble = value; }
		}

		// タンク本体の厚さ
		public double Thickness
		{
			get { return textBoxWithHeadlineThick.ValueDouble; }
			set { textBoxWithHeadlineThick.ValueDouble = value; }
		}

		// 半径、傾斜によるサイズ取得の選択状態
		public bool IsSelectSlope
		{
			get { return this.HeightRadioButton.Checked; }
			// The Enabled lines are needed because CheckedChanged fires only when the value
			// actually changes. Both buttons start unchecked, so assigning false at first does not
			// change HeightRadioButton and would otherwise leave the box states untouched.
			// Assigning true does fire the handler, which also raises RadioChanged.
			set
			{
				this.HeightRadioButton.Checked = value;
				this.RadiusRadioButton.Checked = !value;
				this.textBoxWithHeadlineHeight1.Enabled = value;
				this.textBoxWithHeadlineRadius.Enabled = !value;
			}
		}

		// タンク高さ1
		public double Height1
		{
			get { return this.textBoxWithHeadlineHeight1.ValueDouble; }
			set { this.textBoxWithHeadlineHeight1.ValueDouble = value; }
		}

		// タンク半径
		public double Radius
		{
			get { return this.textBoxWithHeadlineRadius.ValueDouble; }
			set { this.textBoxWithHeadlineRadius.ValueDouble = value; }
		}

		// タンク高さ2
		public double Height2
		{
			get { return this.textBoxWithHeadlineHeight2.ValueDouble; }
			set { this.textBoxWithHeadlineHeight2.ValueDouble = value; }
		}

		// オフセット1
		public double Offset1
		{
			get { return this.textBoxWithHeadlineOffset1.ValueDouble; }
			set { this.textBoxWithHeadlineOffset1.ValueDouble = value; }
		}

		// オフセット2
		public double Offset2
		{
			get { return this.textBoxWithHeadlineOffset2.ValueDouble; }
			set { this.textBoxWithHeadlineOffset2.ValueDouble = value; }
		}
		#endregion

		#region パラメータの取得・設定
		/// <summary>
		/// The defaults apply only when a key is absent. ArrBasePosition is loaded first, then each
		/// box is set through its property. IsSelectSlope is read from a Figure3DCreateModePanel
		/// key, unlike the rest.
		/// </summary>
		public virtual void AcquireParameters()
		{
			// アパーチャー平面に対しての基準配置ポジションの取得
			ArrBasePosition = Application.Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.ArrBasePosition", 0);

			// タンク本体の幅
			Width = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Width", 800);
			// タンク本体の厚さ
			Thickness = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Thickness", 50);

			// 半径、傾斜によるサイズ取得の選択
			IsSelectSlope = Application.Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.TankBottomRib.IsSelectSlope", true);
			// タンク高さ1
			Height1 = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.Height", 180);
			// タンク半径
			Radius = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.Radius", 2526);
			// タンク高さ2
			Height2 = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight", 50);
			// オフセット1
			Offset1 = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Offset1", 0);
			// オフセット2
			Offset2 = Application.Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Offset2", 0);

		}

		/// <summary>
		/// Mirrors AcquireParameters key for key, so a value written here is what the next
		/// AcquireParameters call loads.
		/// </summary>
		public virtual void UpdateParameters()
		{
			// アパーチャー平面に対しての基準配置ポジションの設定
			Application.Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankBottomRib.ArrBasePosition", ArrBasePosition);

			// タンク本体の幅
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Width", Width);

			// タンク本体の厚さ
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Thickness", Thickness);

			// 半径、傾斜によるサイズ取得の選択
			Application.Parameters.set_Boolean( "CmdPanel.General.Figure3DCreateModePanel.TankBottomRib.IsSelectSlope", IsSelectSlope);

			// タンク高さ1
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.Tank.Height", Height1);
			// タンク半径
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.Tank.Radius", Radius);
			// タンク高さ2
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.Tank.SkirtHeight", Height2);
			// オフセット1
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Offset1", Offset1);
			// オフセット2
			Application.Parameters.set_Double( "CmdPanel.General.Figure3DCreatePanel.TankBottomRib.Offset2", Offset2);
		}
		#endregion
		#region パラメータのmm単位での有効値チェック
		public virtual bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			// Checks are not short-circuited. Every failing rule adds its message, so several
			// errors can be reported at once. With errs null, only the bool result is produced.
			bool ret = true;

			//タンク本体の幅が0以下の値でないか
			if ( Width < 0.01 )
			{ 
				ret = false;
				if ( errs != null )
				{
					errs.Add("縦に0以下の数値は指定できません");
				}
			}

			//タンク本体の厚さが0以下の値でないか
			if ( Thickness < 0.01 )
			{ 
				ret = false;
				if ( errs != null )
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}

			// 高さが0以下の値でないかどうか
			if (Height1 < 0 ||
				Height2 < 0)
			{
				ret = false;
				// Unlike width and thickness, which need at least 0.01, heights and offsets accept
				// exactly 0 and fail only when negative.
				if ( errs != null ) errs.Add("高さに0以下の数値は指定できません");
			}

			// オフセットが0以下の値でないかどうか
			if (Offset1 < 0)
			{
				ret = false;
				if ( errs != null ) errs.Add("オフセット1に０以下の数値は指定できません");
			}

			// オフセットが0以下の値でないかどうか
			if (Offset2 < 0)
			{
				ret = false;
				if ( errs != null ) errs.Add("オフセット2に０以下の数値は指定できません");
			}

			// Radius rules apply only in radius mode. In height mode the radius box is disabled
			// and its value is not checked at all.
			if ( ! IsSelectSlope )
			{
				// 直径あるいは半径が0以下の値でないかどうか
				if (Radius < 0)
				{
					ret = false;
					if ( errs != null ) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
				// 直径あるいは半径がwidthに対して妥当な値でないかどうか
				if (Radius > 0 &&
					Radius < Width)
				{
					// A radius of 0 skips this rule. For example, Width 800 with Radius 500 fails,
					// while the defaults of Width 800 and Radius 2526 pass.
					ret = false;
					if ( errs != null ) errs.Add("半径と幅の関係は、半径が幅以上である必要があります");
				}
			}

			return ret;
		}
		#endregion
		/// <summary>
		/// Registers only the two offset boxes, both under group 0, so the other inputs take no
		/// part in this Enter-key focus movement.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// オフセット1
			list.Add(this.textBoxWithHeadlineOffset1, 0);

			// オフセット2
			list.Add(this.textBoxWithHeadlineOffset2, 0);
		}
		#region イベントハンドラ

		#region テキストボックス系

        // 幅入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineWidth_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineWidth.Text;
		}

		// 幅入力のフォーカスが出て行ったときに呼ばれるハンドラ
		private void textBoxWithHeadlineWidth_Leave(object sender, System.EventArgs e)
		{
			// Raised on every focus loss, whether or not the text was edited, so listeners must
			// tolerate repeated notifications with unchanged values.
			raise_ParamChanged(this.textBoxWithHeadlineWidth, e);
		}

        // 厚み入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineThick_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineThick.Text;
		}

		// 厚み入力のフォーカスが出て行ったときの処理
		private void textBoxWithHeadlineThick_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineThick, e);
		}

        // 高さ１入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineHeight1_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineHeight1.Text;
		}

		// 高さ１テキスト入力が抜けた時に寄ばれるイベント
		private void textBoxWithHeadlineHeight1_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineHeight1, e);
		}

        // 半径のテキスト入力にフォーカスが移った時に呼ばれるイベント
		private void textBoxWithHeadlineRadius_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineRadius.Text;
		}

		// 半径のテキスト入力が抜けた時に呼ばれるイベント
		private void textBoxWithHeadlineRadius_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineRadius, e);
		}

        // 高さ2テキスト入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineHeight2_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineHeight2.Text;
		}

		// 高さ2テキスト入力が抜けた時に寄ばれるイベント
		private void textBoxWithHeadlineHeight2_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineHeight2, e);
		}

        // オフセット1テキスト入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineOffset1_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineOffset1.Text;
		}

		// オフセット1テキスト入力が抜けた時に寄ばれるイベント
		private void textBoxWithHeadlineOffset1_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineOffset1, e);
		}

        // オフセット2テキスト入力にフォーカスがいったときの処理
		private void textBoxWithHeadlineOffset2_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineOffset2.Text;
		}

		// オフセット2テキスト入力が抜けた時に寄ばれるイベント
		private void textBoxWithHeadlineOffset2_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this.textBoxWithHeadlineOffset2, e);
		}

		#endregion

		#region ラジオボタンの処理
		// 傾斜・半径の選択状態が切り替わったときの処理
		private void HeightRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps exactly one of height 1 and radius editable, matching the selected button,
			// before notifying listeners.
			this.textBoxWithHeadlineHeight1.Enabled = this.HeightRadioButton.Checked;
			this.textBoxWithHeadlineRadius.Enabled = ! this.HeightRadioButton.Checked;
			raise_RadioChanged(this.HeightRadioButton, e);
		}
		#endregion

		#endregion
	}
}
