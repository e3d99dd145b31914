/*
 * Runs a modal dialog for editing leader-line settings (arrow shape, width, length, round
 * diameter, position) and decoration settings (type and size). The caller seeds values through the
 * properties and then calls EnableControl, which adapts visibility and layout to what the
 * selection contains and clears every change flag. After the dialog closes, the caller reads the
 * values back through the properties and asks the Get* methods which controls raised a change
 * event after EnableControl. Two check boxes gate the two group boxes. Indeterminate check states
 * and blank texts act as a "leave as is" state that several getters map to fallback values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using static ValleLia.Primitives.Text;


namespace ValleLia.Commands.General
{
	/// <summary>
	/// 引出し線の変更ダイアログです。
	/// </summary>
	public class DrawoutLineChangeDialog : Form, IMoveFocusByEnterKey
	{
		#region フォーム部品
		/// <summary>
		/// Holds the arrow and leader-position controls; checkBoxDrawoutLine_CheckedChanged keeps
		/// its Enabled state in step with checkBoxDrawoutLine.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox1;

		private System.Windows.Forms.Button buttonCancel;

		private System.Windows.Forms.Button buttonOK;

		private ValleLia.Forms.Controls.ValueBox valueBoxFirstLineStandard;

		private ValleLia.Forms.Controls.ValueBox valueBoxLengthOfArrow;

		private ValleLia.Forms.Controls.ValueBox valueBoxDiameterOfRound;

		private ValleLia.Forms.Controls.ValueBox valueBoxWidthOfArrow;

		/// <summary>
		/// Holds the decoration type and size boxes; its Enabled state follows checkBoxDecoration,
		/// and EnableControl hides it for pie and circle contents.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox2;

		private ValleLia.Forms.Controls.ValueBox valueBoxDiameter;

		private ValleLia.Forms.Controls.ValueBox valueBoxDecoration;

		private System.Windows.Forms.Label labelShapeOfArrow;

		private ValleLia.Forms.Controls.EdgeMarkComboBox comboBoxShapeOfArrow;

		private System.Windows.Forms.CheckBox checkBoxDrawoutLine;

		private System.Windows.Forms.CheckBox checkBoxDecoration;

		private ValleLia.Forms.Controls.ValueBox valueBoxDrawoutPosition;
		#endregion

		/// <summary>
		/// Each of these change flags is set only by its own control's change handler. The
		/// constructor and EnableControl clear them, and the matching Get* method reports them.
		/// </summary>
		private bool changed_ArrowType;

		private bool changed_ArrowW;

		private bool changed_ArrowL;

		private bool changed_ArrowD;

		private bool changed_DecorationNoneIsBasedOnFirstLine;

		private bool changed_DuctLead;

		private bool changed_Decoration;

		private bool changed_DecorationSize;

	    /// <summary>
	    /// 必要なデザイナ変数です。
	    /// </summary>
	    private System.ComponentModel.Container components = null;

		public DrawoutLineChangeDialog()
		{
			// If InitializeComponent or SetComboBox throws, the half-built form is disposed before
			// the exception is rethrown, so its controls are not left undisposed.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );

				Text = "引出し線の変更";

				changed_ArrowType = false;
				changed_ArrowW = false;
				changed_ArrowL = false;
				changed_ArrowD = false;
				changed_DecorationNoneIsBasedOnFirstLine = false;
				changed_DuctLead = false;
				changed_Decoration = false;
				changed_DecorationSize = false;

				// コンボボックスを設定する
				SetComboBox();			
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true</param>
		protected override void Dispose( bool disposing )
		{
			// The components container is only released on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawoutLineChangeDialog));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.valueBoxDrawoutPosition = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxShapeOfArrow = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.labelShapeOfArrow = new System.Windows.Forms.Label();
			this.valueBoxFirstLineStandard = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxLengthOfArrow = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDiameterOfRound = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxWidthOfArrow = new ValleLia.Forms.Controls.ValueBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.valueBoxDiameter = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDecoration = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxDrawoutLine = new System.Windows.Forms.CheckBox();
			this.checkBoxDecoration = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.valueBoxDrawoutPosition);
			this.groupBox1.Controls.Add(this.comboBoxShapeOfArrow);
			this.groupBox1.Controls.Add(this.labelShapeOfArrow);
			this.groupBox1.Controls.Add(this.valueBoxFirstLineStandard);
			this.groupBox1.Controls.Add(this.valueBoxLengthOfArrow);
			this.groupBox1.Controls.Add(this.valueBoxDiameterOfRound);
			this.groupBox1.Controls.Add(this.valueBoxWidthOfArrow);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// valueBoxDrawoutPosition
			// 
			resources.ApplyResources(this.valueBoxDrawoutPosition, "valueBoxDrawoutPosition");
			this.valueBoxDrawoutPosition.Name = "valueBoxDrawoutPosition";
			this.valueBoxDrawoutPosition.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxDrawoutPosition.ValueChanged += new System.EventHandler(this.valueBoxDrawoutPosition_ValueChanged);
			// 
			// comboBoxShapeOfArrow
			// 
			resources.ApplyResources(this.comboBoxShapeOfArrow, "comboBoxShapeOfArrow");
			this.comboBoxShapeOfArrow.BoxOnly = true;
			this.comboBoxShapeOfArrow.MarkVisible = true;
			this.comboBoxShapeOfArrow.Name = "comboBoxShapeOfArrow";
			this.comboBoxShapeOfArrow.SelectedIndexChanged += new System.EventHandler(this.comboBoxShapeOfArrow_SelectedIndexChanged);
			// 
			// labelShapeOfArrow
			// 
			resources.ApplyResources(this.labelShapeOfArrow, "labelShapeOfArrow");
			this.labelShapeOfArrow.Name = "labelShapeOfArrow";
			// 
			// valueBoxFirstLineStandard
			// 
			resources.ApplyResources(this.valueBoxFirstLineStandard, "valueBoxFirstLineStandard");
			this.valueBoxFirstLineStandard.Name = "valueBoxFirstLineStandard";
			this.valueBoxFirstLineStandard.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxFirstLineStandard.ValueChanged += new System.EventHandler(this.valueBoxFirstLineStandard_ValueChanged);
			// 
			// valueBoxLengthOfArrow
			// 
			resources.ApplyResources(this.valueBoxLengthOfArrow, "valueBoxLengthOfArrow");
			this.valueBoxLengthOfArrow.Name = "valueBoxLengthOfArrow";
			this.valueBoxLengthOfArrow.ValueType = ValleLia.Forms.Controls.ValueType.UFloat;
			this.valueBoxLengthOfArrow.ValueChanged += new System.EventHandler(this.valueBoxLengthOfArrow_ValueChanged);
			// 
			// valueBoxDiameterOfRound
			// 
			resources.ApplyResources(this.valueBoxDiameterOfRound, "valueBoxDiameterOfRound");
			this.valueBoxDiameterOfRound.Name = "valueBoxDiameterOfRound";
			this.valueBoxDiameterOfRound.ValueType = ValleLia.Forms.Controls.ValueType.UFloat;
			this.valueBoxDiameterOfRound.ValueChanged += new System.EventHandler(this.valueBoxDiameterOfRound_ValueChanged);
			// 
			// valueBoxWidthOfArrow
			// 
			resources.ApplyResources(this.valueBoxWidthOfArrow, "valueBoxWidthOfArrow");
			this.valueBoxWidthOfArrow.Name = "valueBoxWidthOfArrow";
			this.valueBoxWidthOfArrow.ValueType = ValleLia.Forms.Controls.ValueType.UFloat;
			this.valueBoxWidthOfArrow.ValueChanged += new System.EventHandler(this.valueBoxWidthOfArrow_ValueChanged);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.valueBoxDiameter);
			this.groupBox2.Controls.Add(this.valueBoxDecoration);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// valueBoxDiameter
			// 
			resources.ApplyResources(this.valueBoxDiameter, "valueBoxDiameter");
			this.valueBoxDiameter.Name = "valueBoxDiameter";
			this.valueBoxDiameter.ValueType = ValleLia.Forms.Controls.ValueType.UFloat;
			this.valueBoxDiameter.ValueChanged += new System.EventHandler(this.valueBoxDiameter_ValueChanged);
			// 
			// valueBoxDecoration
			// 
			resources.ApplyResources(this.valueBoxDecoration, "valueBoxDecoration");
			this.valueBoxDecoration.Name = "valueBoxDecoration";
			this.valueBoxDecoration.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxDecoration.ValueChanged += new System.EventHandler(this.valueBoxDecoration_ValueChanged);
			// 
			// checkBoxDrawoutLine
			// 
			resources.ApplyResources(this.checkBoxDrawoutLine, "checkBoxDrawoutLine");
			this.checkBoxDrawoutLine.Name = "checkBoxDrawoutLine";
			this.checkBoxDrawoutLine.UseVisualStyleBackColor = true;
			this.checkBoxDrawoutLine.CheckedChanged += new System.EventHandler(this.checkBoxDrawoutLine_CheckedChanged);
			this.checkBoxDrawoutLine.CheckStateChanged += new System.EventHandler(this.checkBoxDrawoutLine_CheckStateChanged);
			// 
			// checkBoxDecoration
			// 
			resources.ApplyResources(this.checkBoxDecoration, "checkBoxDecoration");
			this.checkBoxDecoration.Name = "checkBoxDecoration";
			this.checkBoxDecoration.UseVisualStyleBackColor = true;
			this.checkBoxDecoration.CheckedChanged += new System.EventHandler(this.checkBoxDecoration_CheckedChanged);
			this.checkBoxDecoration.CheckStateChanged += new System.EventHandler(this.checkBoxDecoration_CheckStateChanged);
			// 
			// DrawoutLineChangeDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.checkBoxDecoration);
			this.Controls.Add(this.checkBoxDrawoutLine);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DrawoutLineChangeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 引出し線の有無
		/// </summary>
		public bool HaveLine
		{
			// The U1 marshaling attributes make the bool travel as one byte when this member is
			// reached through interop.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Checked is also true when the state is Indeterminate, so HaveLine reports true
				// for the blank state that EnableControl sets; use DrawoutLineState to tell the
				// two apart.
				bool result = this.checkBoxDrawoutLine.Checked;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if( value != this.checkBoxDrawoutLine.Checked )
				{
					this.checkBoxDrawoutLine.Checked = value;
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 矢印のタイプ
		/// </summary>
		public ValleLia.Drawing.EdgeMark.Type ArrowType
		{
			get
			{
				// The selected mark name is parsed back into the enum, and the setter writes
				// value.ToString(). The round trip therefore needs the combo's mark names to match
				// the enum member names.
				ValleLia.Drawing.EdgeMark.Type result = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type >( this.comboBoxShapeOfArrow.SelectedEdgeMarkName );
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.comboBoxShapeOfArrow.SelectedEdgeMarkName = value.ToString();
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 矢印の幅
		/// </summary>
		public float ArrowW
		{
			get
			{
				float result = ValleLia.Math.StringConvert.ToSingle( this.valueBoxWidthOfArrow.Value );
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.valueBoxWidthOfArrow.ValueSingle = value;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 矢印の長さ
		/// </summary>
		public float ArrowL
		{
			get
			{
				float result = ValleLia.Math.StringConvert.ToSingle( this.valueBoxLengthOfArrow.Value );
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.valueBoxLengthOfArrow.ValueSingle = value;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 矢印の丸の直径
		/// </summary>
		public float ArrowD
		{
			get
			{
				float result = ValleLia.Math.StringConvert.ToSingle( this.valueBoxDiameterOfRound.Value );
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.valueBoxDiameterOfRound.ValueSingle = value;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 基準からの位置
		/// </summary>
		public bool DecorationNoneIsBasedOnFirstLine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Blank text, as left by EnableControl, reads as false instead of consulting the
				// index.
				if (string.IsNullOrEmpty(this.valueBoxFirstLineStandard.Text))
				{
					// インスタンスをGCがコレクトしないように、明示的に延命する。
					GC.KeepAlive( this );
					return false;
				}
				// Index 0 of the BooleanDoCancel list stands for true and index 1 for false,
				// matching the setter. The list therefore needs at least two entries.
				bool result = this.valueBoxFirstLineStandard.SelectedIndex==0;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value == true )
				{
					this.valueBoxFirstLineStandard.SelectedIndex = 0;
				}
				else
				{
					this.valueBoxFirstLineStandard.SelectedIndex = 1;									
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 引出し位置
		/// </summary>
		public RouteInfomationText.DuctLeadType DuctLead
		{
			get
			{
				// When EnableControl has blanked the position box, the getter falls back to Center
				// rather than parsing empty text.
				if (string.IsNullOrEmpty( this.valueBoxDrawoutPosition.Text ) )
				{
					// インスタンスをGCがコレクトしないように、明示的に延命する。
					GC.KeepAlive( this );
					return RouteInfomationText.DuctLeadType.Center;
				}
				// The shown value is parsed by enum name, so the DuctLead list entries must spell
				// the DuctLeadType members.
				RouteInfomationText.DuctLeadType result = ValleLia.Math.StringConvert.ToEnum<RouteInfomationText.DuctLeadType>( this.valueBoxDrawoutPosition.Value.ToString() );
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.valueBoxDrawoutPosition.Value = value.ToString();
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 装飾の種類
		/// </summary>
		public DecorationType Decoration
		{
			get
			{
				DecorationType result;
				// An unchecked box means None whatever the list shows. A checked box with
				// nothing selected means None.
				if (this.checkBoxDecoration.Checked )
				{
					string str = this.valueBoxDecoration.Value.ToString();
					if (string.IsNullOrEmpty(str))
					{
						// インスタンスをGCがコレクトしないように、明示的に延命する。
						GC.KeepAlive( this );
						return DecorationType.None;
					}
					result = ValleLia.Math.StringConvert.ToEnum<DecorationType>( str );
					// インスタンスをGCがコレクトしないように、明示的に延命する。
					GC.KeepAlive( this );
					return result;
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return DecorationType.None;
			}
			set
			{
				// For None the list is reset to its first entry so that a later re-check starts
				// from a defined value.
				if (value == DecorationType.None )
				{
					this.checkBoxDecoration.Checked = false;
					this.valueBoxDecoration.SelectedIndex = 0;
				}
				else
				{
					this.checkBoxDecoration.Checked = true;
					this.valueBoxDecoration.Value = value.ToString();
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 装飾のサイズ
		/// </summary>
		public double DecorationSize
		{
			get
			{
				// Unlike the other getters, this one has no blank-text check; it returns whatever
				// ValueDouble yields for the current text.
				double result = this.valueBoxDiameter.ValueDouble;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				this.valueBoxDiameter.ValueDouble = value;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 引出し線の状態
		/// </summary>
		public CheckState DrawoutLineState
		{
			get
			{
				// Exposes all three states. Callers can use this to see that an Indeterminate box
				// was left untouched, which HaveLine cannot show.
				CheckState result = this.checkBoxDrawoutLine.CheckState;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				if( value != this.checkBoxDrawoutLine.CheckState )
				{
					this.checkBoxDrawoutLine.CheckState = value;
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 装飾線の状態
		/// </summary>
		public CheckState DecorationState
		{
			get
			{
				CheckState result = this.checkBoxDecoration.CheckState;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			set
			{
				if( value != this.checkBoxDecoration.CheckState )
				{
					this.checkBoxDecoration.CheckState = value;
				}
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 引出し線コントロールの有効無効
		/// </summary>
		public bool HaveLineEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result = this.checkBoxDrawoutLine.Enabled;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// This only switches the check box itself; the group box stays governed by the
				// check state.
				this.checkBoxDrawoutLine.Enabled = value;
				// インスタンスをGCがコレクトしないように、明示的に延命する。
				GC.KeepAlive( this );
			}
		}
		#endregion

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// Enterキーによるフォーカス移動を設定する
		/// </summary>
		/// <param name="list">フォーカス移動グループのリスト</param>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// 最後のコントロールにフォーカス移動
			list.SetEndFocusControl( this.buttonOK );
			// インスタンスをGCがコレクトしないように、明示的に延命する。
			GC.KeepAlive( this );
		}

		#endregion

		/// <summary>
		/// コンボボックスを設定する
		/// </summary>
		private void SetComboBox()
		{
			// Fills the three drop-down lists from the shared ValueLists table by key. The items
			// are appended, so this runs once, from the constructor.
			string yes_NoList = "BooleanDoCancel";
			var yesNoItems = ValleLia.Application.ValueLists[yes_NoList];
			this.valueBoxFirstLineStandard.Items.AddRange( yesNoItems );

			string drawoutLine = "DuctLead";
			var drawoutItems = ValleLia.Application.ValueLists[drawoutLine];
			this.valueBoxDrawoutPosition.Items.AddRange( drawoutItems );

			string decoration = "TextDecoration";
			var decorationItems = ValleLia.Application.ValueLists[decoration];
			this.valueBoxDecoration.Items.AddRange( decorationItems );
			// The last entry of the decoration list is dropped. For example, with four entries,
			// count is 3 and entries 0 to 2 remain. The list must hold at least one entry, or
			// RemoveAt receives -1.
			int count = this.valueBoxDecoration.Items.Count - 1;
			this.valueBoxDecoration.Items.RemoveAt( count );
			// インスタンスをGCがコレクトしないように、明示的に延命する。
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 各コントロールの有効非無効の設定
		/// </summary>
		/// <param name="arg">設定の条件</param>
		public void EnableControl(EnableControlArg arg)
		{
			// The leader box is put into Indeterminate, and all arrow fields are blanked.
			// groupBox1 is enabled explicitly, matching what CheckedChanged gives for a box whose
			// Checked is true. The blanked position box then reads as Center through DuctLead.
			if (arg.HaveLineDisable)
			{
				this.checkBoxDrawoutLine.CheckState = CheckState.Indeterminate;
				this.groupBox1.Enabled = true;
				this.comboBoxShapeOfArrow.Text = string.Empty;
				this.valueBoxWidthOfArrow.Text = string.Empty;
				this.valueBoxDiameterOfRound.Text = string.Empty;
				this.valueBoxLengthOfArrow.Text = string.Empty;
				this.valueBoxDrawoutPosition.Text = string.Empty;
			}

			// Same treatment for the decoration side. A blank decoration value makes the
			// Decoration getter return None while the box is Indeterminate, because Checked is
			// true there.
			if (arg.DecorationDisable)
			{
				this.checkBoxDecoration.CheckState = CheckState.Indeterminate;
				this.groupBox2.Enabled = true;
				this.valueBoxDecoration.Text = string.Empty;
				this.valueBoxDiameter.Text = string.Empty;
			}

			// With several shared tags, the leader check box is locked; its state and group box
			// stay as set above.
			if (arg.ContainMultiRouteInfomationText)
			{
				this.checkBoxDrawoutLine.Enabled = false;			
			}

			// The decoration area is hidden and the form is shortened so the margin below
			// groupBox2 now follows groupBox1. Example: Height 400, groupBox2.Bottom 330 and
			// groupBox1.Bottom 200 give a margin of 70 and a new height of 270.
			if (arg.ContainRouteInformationTextForPie || arg.ContainRefrigerantSizeNameInCircle)
			{
				this.groupBox2.Visible = false;
				this.checkBoxDecoration.Visible = false;
				int groupBoxTop = this.groupBox2.Bottom;
				int groupBoxHeight = this.Height - groupBoxTop;
				int dialogHeight = this.groupBox1.Bottom + groupBoxHeight;
				this.Size = new Size(this.Width, dialogHeight);
			}

			// The base-line box shows only for plain text without any route text. The position box
			// shows only for route-for-route text without plain text or route text. Every other
			// mix hides both; for example, ContainText with ContainRouteInformationTextForRoute
			// hides both.
			bool containText = arg.ContainText;
			if (containText && !arg.ContainRouteInformationText && !arg.ContainRouteInformationTextForRoute)
			{
				this.valueBoxFirstLineStandard.Visible = true;
				this.valueBoxDrawoutPosition.Visible = false;
			}
			else if (!containText && !arg.ContainRouteInformationText && arg.ContainRouteInformationTextForRoute)
			{
				this.valueBoxFirstLineStandard.Visible = false;
				this.valueBoxDrawoutPosition.Visible = true;
			}
			else
			{
				this.valueBoxFirstLineStandard.Visible = false;
				this.valueBoxDrawoutPosition.Visible = false;
			}			

			// The flags are cleared last, so any flag raised by the blanking and state changes
			// above, or by the caller's earlier seeding, does not count as a user edit.
			this.changed_ArrowType = false;
			this.changed_ArrowW = false;
			this.changed_ArrowL = false;
			this.changed_ArrowD = false;
			this.changed_DecorationNoneIsBasedOnFirstLine = false;
			this.changed_DuctLead = false;
			this.changed_Decoration = false;
			this.changed_DecorationSize = false;
		}

		/// <summary>
		/// These methods return whether a control changed since EnableControl, not the value
		/// itself; read the value through the matching property.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetArrowType()
		{
			return this.changed_ArrowType;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetArrowW()
		{
			return this.changed_ArrowW;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetArrowL()
		{
			return this.changed_ArrowL;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetArrowD()
		{
			return this.changed_ArrowD;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDecorationNoneIsBasedOnFirstLine()
		{
			return this.changed_DecorationNoneIsBasedOnFirstLine;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDuctLead()
		{
			return this.changed_DuctLead;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDecoration()
		{
			return this.changed_Decoration;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetDecorationSize()
		{
			return this.changed_DecorationSize;
		}

		#region フォームイベント
		/// <summary>
		/// 引出し線チェックボックスの変更イベント
		/// </summary>
		private void checkBoxDrawoutLine_CheckedChanged(object sender, EventArgs e)
		{
			// Because Checked is true for both Checked and Indeterminate, the group stays enabled
			// in either state and is disabled only when the box is unchecked.
			this.groupBox1.Enabled = this.checkBoxDrawoutLine.Checked;
			// インスタンスをGCがコレクトしないように、明示的に延命する。
			GC.KeepAlive( this );
		}

		/// <summary>
		/// 装飾線チェックボックスの変更イベント
		/// </summary>
		private void checkBoxDecoration_CheckedChanged(object sender, EventArgs e)
		{
			this.groupBox2.Enabled = this.checkBoxDecoration.Checked;
			// インスタンスをGCがコレクトしないように、明示的に延命する。
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Both CheckStateChanged handlers are wired up in InitializeComponent but do nothing.
		/// </summary>
		private void checkBoxDrawoutLine_CheckStateChanged(object sender, EventArgs e)
		{
		}

		private void checkBoxDecoration_CheckStateChanged(object sender, EventArgs e)
		{
		}

		private void comboBoxShapeOfArrow_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This fires on any selection change, including one made through the ArrowType setter.
			this.changed_ArrowType = true;
		}

		private void valueBoxWidthOfArrow_ValueChanged(object sender, EventArgs e)
		{
			this.changed_ArrowW = true;
		}

		private void valueBoxDiameterOfRound_ValueChanged(object sender, EventArgs e)
		{
			this.changed_ArrowD = true;
		}

		private void valueBoxLengthOfArrow_ValueChanged(object sender, EventArgs e)
		{
			this.changed_ArrowL = true;
		}

		/// <summary>
		/// Marks DuctLead as edited; GetDuctLead reports it.
		/// </summary>
		private void valueBoxDrawoutPosition_ValueChanged(object sender, EventArgs e)
		{
			this.changed_DuctLead = true;
		}

		private void valueBoxFirstLineStandard_ValueChanged(object sender, EventArgs e)
		{
			this.changed_DecorationNoneIsBasedOnFirstLine = true;
		}

		/// <summary>
		/// Besides flagging the change, this enables the size box only when the new value parses to
		/// AcuteAngle. Every other type disables it, and the check is skipped when the
		/// TextDecoration list is missing.
		/// </summary>
		private void valueBoxDecoration_ValueChanged(object sender, EventArgs e)
		{
			this.changed_Decoration = true;

			string key = "TextDecoration";
			string str;
			if (ValleLia.Application.ValueLists[key] != null)
			{
				str = this.valueBoxDecoration.Value.ToString();
				bool enabled = ValleLia.Math.StringConvert.ToEnum<DecorationType>( str ) == DecorationType.AcuteAngle;
				this.valueBoxDiameter.Enabled = enabled;
			}
			// インスタンスをGCがコレクトしないように、明示的に延命する。
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Marks DecorationSize as edited, whether or not the size box is currently enabled.
		/// </summary>
		private void valueBoxDiameter_ValueChanged(object sender, EventArgs e)
		{
			this.changed_DecorationSize = true;
		}
		#endregion

		#region ユーティリティ
		/// <summary>
		/// Plain flags the caller fills before EnableControl. Fields default to false, and with all
		/// false EnableControl only hides both the base-line box and the position box.
		/// </summary>
		public class EnableControlArg
		{
			/// <summary>
			/// 共用部のタグの有り無し
			/// </summary>
			public bool ContainMultiRouteInfomationText;

			/// <summary>
			/// 引出し線コントロールの有り無し
			/// </summary>
			public bool HaveLineDisable;

			/// <summary>
			/// 装飾コントロールの有り無し
			/// </summary>
			public bool DecorationDisable;

			/// <summary>
			/// 寸法（__NS_L__）または文字列（__NSTEXT__）の有り無し
			/// </summary>
			public bool ContainText;
			/// <summary>
			/// 配管設備台帳（__T_PIPE__）またはダクト設備台帳（__T_DUCT__）の有り無し
			/// </summary>
			public bool ContainRouteInformationText;
			/// <summary>
			/// ダクト説明文（__T_DESCRIPTION__）の有り無し
			/// </summary>
			public bool ContainRouteInformationTextForRoute;

			/// <summary>
			/// 配管説明文（__T_PIPE_UPPER_DOWN__）の有り無し
			/// </summary>
			public bool ContainRouteInformationTextForPie;

			/// <summary>
			/// 冷媒サイズネームサークル（__RS_OBJECT__）の有り無し
			/// </summary>
			public bool ContainRefrigerantSizeNameInCircle;
		}
		#endregion
	}
}
