/*
 * A WinForms panel for choosing how a paint area is drawn (spline or straight lines) and whether
 * it gets a frame with a chosen color, width and pattern. AcquireParameters fills the controls
 * from Application.Parameters and a static spline flag, and UpdateParameters writes them back
 * under the same keys. InitContextPanel turns an instance into a compact, vertically stacked copy
 * of another panel and links the two. After linking, each change made here is pushed to the source
 * panel through the event handlers. Without a link, changing the drawing type calls
 * CommandOperation.RepeatTemp instead.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// パネル
	/// </summary>
	public class PaintAreaCreatePanel : UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FlatComboBox comboBoxType;
		private ValleLia.Forms.Controls.PatternComboBox comboBoxFramePattern;
		private ValleLia.Forms.Controls.WidthComboBox comboBoxFrameWidth;
		private ValleLia.Forms.Controls.ColorComboBox comboBoxFrameColor;
		private System.Windows.Forms.CheckBox checkBoxFrameCreate;
		private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PaintAreaCreatePanel()
		{
			// If construction fails, the control disposes itself before rethrowing, so child
			// controls already created by InitializeComponent are released.
			try
			{
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();

				// Runs after InitializeComponent, so the control and its children already exist
				// when the default font is set up.
				Application.DpiHelper.SetupDefaultFont( this );

				this.Text					= "作図方法";
			}
			catch
			{
				base.Dispose( true );
				throw;
			}
		}
	
		/// <summary>
		/// コンポーネントの初期化
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaCreatePanel));
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxType = new ValleLia.Forms.Controls.FlatComboBox();
			this.comboBoxFramePattern = new ValleLia.Forms.Controls.PatternComboBox();
			this.comboBoxFrameWidth = new ValleLia.Forms.Controls.WidthComboBox();
			this.comboBoxFrameColor = new ValleLia.Forms.Controls.ColorComboBox();
			this.checkBoxFrameCreate = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.comboBoxType.FlatStyle = false;
			resources.ApplyResources(this.comboBoxType, "comboBoxType");
			this.comboBoxType.ItemImageKeyArray = new string[] {
            "PaintAreaSpline",
            "PaintAreaLine"};
			this.comboBoxType.ItemWidth = 60;
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Selected = 0;
			this.comboBoxType.ShowImage = true;
			this.comboBoxType.SelectedChanged += new System.EventHandler(this.comboBoxType_SelectedChanged);
			// 
			// comboBoxFramePattern
			// 
			this.comboBoxFramePattern.BoxOnly = false;
			resources.ApplyResources(this.comboBoxFramePattern, "comboBoxFramePattern");
			this.comboBoxFramePattern.Name = "comboBoxFramePattern";
			this.comboBoxFramePattern.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFramePattern_SelectedIndexChanged);
			// 
			// comboBoxFrameWidth
			// 
			this.comboBoxFrameWidth.BoxOnly = false;
			resources.ApplyResources(this.comboBoxFrameWidth, "comboBoxFrameWidth");
			this.comboBoxFrameWidth.Name = "comboBoxFrameWidth";
			this.comboBoxFrameWidth.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFrameWidth_SelectedIndexChanged);
			// 
			// comboBoxFrameColor
			// 
			this.comboBoxFrameColor.BoxOnly = false;
			resources.ApplyResources(this.comboBoxFrameColor, "comboBoxFrameColor");
			this.comboBoxFrameColor.ByPaper = true;
			this.comboBoxFrameColor.Name = "comboBoxFrameColor";
			this.comboBoxFrameColor.SelectedColorChanged += new System.EventHandler(this.ComboBoxFrameColor_SelectedColorChanged);
			// 
			// checkBoxFrameCreate
			// 
			resources.ApplyResources(this.checkBoxFrameCreate, "checkBoxFrameCreate");
			this.checkBoxFrameCreate.Name = "checkBoxFrameCreate";
			this.checkBoxFrameCreate.UseVisualStyleBackColor = true;
			this.checkBoxFrameCreate.CheckedChanged += new System.EventHandler(this.CheckBoxFrameCreate_CheckedChanged);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// PaintAreaCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkBoxFrameCreate);
			this.Controls.Add(this.comboBoxFramePattern);
			this.Controls.Add(this.comboBoxFrameWidth);
			this.Controls.Add(this.comboBoxFrameColor);
			this.Controls.Add(this.comboBoxType);
			this.Controls.Add(this.label1);
			this.Name = "PaintAreaCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#region プロパティ
		/// <summary>
		/// 境界線を引く
		/// </summary>
		public bool IsSpline
		{
			// Index 0 is the first image key, "PaintAreaSpline", and index 1 is "PaintAreaLine".
			// Any index other than 0 reads as false.
			get { return comboBoxType.Selected == 0; }
			set { comboBoxType.Selected = ( value ? 0 : 1 ); }
		}
		/// <summary>
		/// 境界線を引くの表示
		/// </summary>
		public bool IsSplineEnabled
		{
			get { return comboBoxType.Enabled; }
			set 
			{ 
				// The caption label is enabled together with the combo box so the two change state
				// as a pair. The getter reads only the combo box.
				label1.Enabled = value;
				comboBoxType.Enabled = value; 
			}
		}
		/// <summary>
		/// 枠線引くの設定
		/// </summary>
		public bool FrameDisplay
		{
			// Read-only; the check state is set only by AcquireParameters, InitContextPanel, the
			// linked-panel handler or the user.
			get { return checkBoxFrameCreate.Checked; }
		}
		/// <summary>
		/// 枠線色
		/// </summary>
		public short FrameColorNo
		{
			get { return comboBoxFrameColor.ColorNo; }
		}
		/// <summary>
		/// 枠線線幅
		/// </summary>
		public short FrameWidthNo
		{
			get { return comboBoxFrameWidth.WidthNo; }
		}
		/// <summary>
		/// 枠線線種
		/// </summary>
		public short FramePatternNo
		{
			get { return comboBoxFramePattern.PatternNo; }
		}
		#endregion
		#region 抽出オブジェクト
		/// <summary>
		/// 扱える色の設定
		/// </summary>
		public Colors AllColors
		{
			// Write-only setters that hand the selectable lists to the combo boxes.
			// InitContextPanel reads those lists back from a source panel's combo boxes directly.
			set { comboBoxFrameColor.Colors = value; }
		}
		/// <summary>
		/// 扱える線幅の設定
		/// </summary>
		public Widths AllWidths
		{
			set { comboBoxFrameWidth.Widths = value; }
		}
		/// <summary>
		/// 扱える線種の設定
		/// </summary>
		public PatternsEx AllPatterns
		{
			set { comboBoxFramePattern.Patterns = value; }
		}
		/// <summary>
		/// レイヤカレント色の設定
		/// </summary>
		public short EntityColorNo
		{
			set 
			{ 
				// The layer's current color is kept in its own combo property, separate from the
				// selected ColorNo.
				comboBoxFrameColor.LayerColorNo	= value;
			}
		}
		/// <summary>
		/// レイヤカレント線幅の設定
		/// </summary>
		public short EntityWidthNo
		{
			set 
			{ 
				comboBoxFrameWidth.LayerWidthNo	= value;
			}
		}
		/// <summary>
		/// レイヤカレント線種の設定
		/// </summary>
		public short EntityPatternNo
		{
			set 
			{ 
				comboBoxFramePattern.LayerPatternNo	= value;
			}
		}
		#endregion
		#region メソッド
		/// <summary>
		/// Static, so one value is shared by every instance for the life of the process and is
		/// never stored in Application.Parameters. Before any UpdateParameters call it is false, so
		/// AcquireParameters sets Selected to 1, the straight-line choice.
		/// </summary>
		static bool isSplineBackup;
		/// <summary>
		/// パラメタを個別に設定する
		/// </summary>
		public virtual void AcquireParameters()
		{
			// データの設定，保存および再設定
			IsSpline = isSplineBackup;

			// 枠
			bool	boolValue;
			short	shortValue;
			// Fallbacks when nothing is stored: no frame, and number 0 for color, width and
			// pattern.
			boolValue = Application.Parameters.GetBoolean( "PaintAreaCreatePanel.FrameCreate", false );
			checkBoxFrameCreate.Checked = boolValue;

			shortValue = Application.Parameters.GetInt16( "PaintAreaCreatePanel.FrameColorNo", 0 );
			comboBoxFrameColor.ColorNo = shortValue;

			shortValue = Application.Parameters.GetInt16( "PaintAreaCreatePanel.FrameWidthNo", 0 );
			comboBoxFrameWidth.WidthNo = shortValue;

			shortValue = Application.Parameters.GetInt16( "PaintAreaCreatePanel.FramePatternNo", 0 );
			comboBoxFramePattern.PatternNo = shortValue;

			// 表示
			comboBoxFrameColor.Enabled		= checkBoxFrameCreate.Checked;
			// Setting Checked above raises CheckedChanged only when the value actually changes, so
			// the frame combo boxes are enabled explicitly here as well.
			comboBoxFrameWidth.Enabled		= checkBoxFrameCreate.Checked;
			comboBoxFramePattern.Enabled		= checkBoxFrameCreate.Checked;
		}

		/// <summary>
		/// パラメタを個別に保存する
		/// </summary>
		public virtual void UpdateParameters()
		{
			// データの設定，保存
			isSplineBackup = IsSpline;

			// Uses the same keys that AcquireParameters reads. The spline choice goes only to the
			// static field above.
			bool boolValue = checkBoxFrameCreate.Checked;
			Application.Parameters.set_Boolean( "PaintAreaCreatePanel.FrameCreate", boolValue );
	
			short shortValue	= comboBoxFrameColor.ColorNo;
			Application.Parameters.set_Int16( "PaintAreaCreatePanel.FrameColorNo", shortValue );

			shortValue	= comboBoxFrameWidth.WidthNo;
			Application.Parameters.set_Int16( "PaintAreaCreatePanel.FrameWidthNo", shortValue );

			shortValue	= comboBoxFramePattern.PatternNo;
			Application.Parameters.set_Int16( "PaintAreaCreatePanel.FramePatternNo", shortValue );
		}
		#endregion
		#region コンテキストパネル

		/// <summary>
		/// The panel this one was copied from. It stays null until InitContextPanel runs, and while
		/// it is null the handlers push nothing.
		/// </summary>
		PaintAreaCreatePanel contextRibbon;

		/// <summary>
		/// 共有パネルの初期化
		/// </summary>
		public void InitContextPanel( PaintAreaCreatePanel control )
		{
			// 作図方法
			IsSpline			= control.IsSpline;

			// 枠線
			checkBoxFrameCreate.Checked = control.checkBoxFrameCreate.Checked;

			// Enabled is copied from the source rather than derived again from the check box, so
			// each combo box matches the source panel exactly.
			comboBoxFrameColor.Colors = control.comboBoxFrameColor.Colors;
			comboBoxFrameColor.ColorNo = control.comboBoxFrameColor.ColorNo;
			comboBoxFrameColor.LayerColorNo = control.comboBoxFrameColor.LayerColorNo;
			comboBoxFrameColor.Enabled		= control.comboBoxFrameColor.Enabled;

			comboBoxFrameWidth.Widths = control.comboBoxFrameWidth.Widths;
			comboBoxFrameWidth.WidthNo = control.comboBoxFrameWidth.WidthNo;
			comboBoxFrameWidth.LayerWidthNo = control.comboBoxFrameWidth.LayerWidthNo;
			comboBoxFrameWidth.Enabled		= control.comboBoxFrameWidth.Enabled;

			comboBoxFramePattern.Patterns = control.comboBoxFramePattern.Patterns;
			comboBoxFramePattern.PatternNo = control.comboBoxFramePattern.PatternNo;
			comboBoxFramePattern.LayerPatternNo = control.comboBoxFramePattern.LayerPatternNo;
			comboBoxFramePattern.Enabled	= control.comboBoxFramePattern.Enabled;

			// 高さ調整
			SuspendLayout();
			// 132 is a device-independent height converted by DpiHelper. Width is the frame color
			// combo box's width plus a 4-unit margin.
			Height						= DpiHelper.ToDevice( 132 );
			// 幅を調整
			var colorWidth = comboBoxFrameColor.Width;
			Width						= DpiHelper.ToDevice( 4 ) + colorWidth;

			// 再配置
			Point fPoint;
			fPoint			= comboBoxType.Location;
			fPoint.Y		+= comboBoxType.Height;
			// Re-stacks the controls in one column: the check box goes directly under the type
			// combo, then color, width and pattern, each under the previous one. All share
			// comboBoxType's X. For example, a type combo at Y 10 with height 24 puts the check
			// box at Y 34.
			checkBoxFrameCreate.Location	= fPoint;

			fPoint			= checkBoxFrameCreate.Location;
			fPoint.X		= comboBoxType.Location.X;
			fPoint.Y		+= checkBoxFrameCreate.Height;
			comboBoxFrameColor.Location	= fPoint;

			fPoint			= comboBoxFrameColor.Location;
			fPoint.X		= comboBoxType.Location.X;
			fPoint.Y		+= comboBoxFrameColor.Height;
			comboBoxFrameWidth.Location	= fPoint;

			fPoint			= comboBoxFrameWidth.Location;
			fPoint.X		= comboBoxType.Location.X;
			fPoint.Y		+= comboBoxFrameWidth.Height;
			comboBoxFramePattern.Location	= fPoint;

			//色帯を非表示
			label2.Visible				= false;
			// Passing false applies the suspended changes without forcing an immediate layout
			// pass.
			ResumeLayout( false );

			// Assigned last, so the change events raised while copying above do not push values
			// back into the source panel.
			contextRibbon				= control;
		}

		/// <summary>
		/// 作図方法のコンテキスト前の代入
		/// </summary>
		private void comboBoxType_SelectedChanged(object sender, EventArgs e)
		{
			// 履歴あり
			if ( contextRibbon != null )
				contextRibbon.IsSpline			= IsSpline;
			else
			// 現段階での再描画
				CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 枠線作成のコンテキスト前の代入
		/// </summary>
		private void CheckBoxFrameCreate_CheckedChanged(object sender, EventArgs e)
		{
			// 表示
			comboBoxFrameColor.Enabled		= checkBoxFrameCreate.Checked;
			// Frame settings can only be edited while the frame check box is checked. The new
			// check state is then forwarded to the linked panel.
			comboBoxFrameWidth.Enabled		= checkBoxFrameCreate.Checked;
			comboBoxFramePattern.Enabled		= checkBoxFrameCreate.Checked;

			// 履歴あり
			if ( contextRibbon != null )
				contextRibbon.checkBoxFrameCreate.Checked = checkBoxFrameCreate.Checked;
		}

		/// <summary>
		/// 線色のコンテキスト前代入
		/// </summary>
		private void ComboBoxFrameColor_SelectedColorChanged(object sender, EventArgs e)
		{
			// 履歴あり
			if ( contextRibbon != null )
				contextRibbon.comboBoxFrameColor.ColorNo = comboBoxFrameColor.ColorNo;
		}

		/// <summary>
		/// 線幅のコンテキスト前代入
		/// </summary>
		private void ComboBoxFrameWidth_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 履歴あり
			if ( contextRibbon != null )
				contextRibbon.comboBoxFrameWidth.WidthNo = comboBoxFrameWidth.WidthNo;
		}

		/// <summary>
		/// 線種のコンテキスト代入
		/// </summary>
		private void ComboBoxFramePattern_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 履歴あり
			if ( contextRibbon != null )
				contextRibbon.comboBoxFramePattern.PatternNo = comboBoxFramePattern.PatternNo;
		}
			
		#endregion
    /// <summary>
    /// コンポーネントを破棄します。
    /// </summary>
    private void DisposeComponents()
    {
      // Guards the case where no container was created.
      if ( components != null )
        components.Dispose();
    }

    /// <summary>
    /// リソースをクリーンアップします。
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose( bool disposing )
    {
      // Managed children are released only when disposing is true; finalizer calls go straight to
      // the base with false.
      if ( disposing )
      {
        try
        {
          // Owned components are disposed before the base control.
          this.DisposeComponents();
        }
        finally
        {
          // Placed in finally so base cleanup still runs if disposing the components throws.
          base.Dispose( true );
        }
      }
      else
        base.Dispose( false );
    }
  }
}
