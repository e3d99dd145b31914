/*
 * Shows a panel of up to three length boxes for a connecting port's sizes, plus a detail button.
 * SetSizeCategory sets which boxes show, what they are labelled, and two flags (isElRack,
 * isElCablePipe); call it before reading Size1 or clicking the button, since both read those
 * flags. The button opens a modal dialog that gets the panel's stored connection values. Values
 * are copied back only when the dialog returns OK. The string and length properties only hold
 * those values between dialog openings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public class PartsConnectingPortCreateSizePanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey, ICommandChildPanel
	{
		public PartsConnectingPortCreateSizePanel()
			: base()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);// スケール対応
			this.Text = "作図方法";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The try/finally makes base.Dispose run even if disposing the designer components
			// throws.
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsConnectingPortCreateSizePanel));
			this.textBoxSize1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSize2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSize3 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonSyou = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// textBoxSize1
			//
			resources.ApplyResources(this.textBoxSize1, "textBoxSize1");
			this.textBoxSize1.Name = "textBoxSize1";
			this.textBoxSize1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			//
			// textBoxSize2
			//
			resources.ApplyResources(this.textBoxSize2, "textBoxSize2");
			this.textBoxSize2.Name = "textBoxSize2";
			this.textBoxSize2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			//
			// textBoxSize3
			//
			resources.ApplyResources(this.textBoxSize3, "textBoxSize3");
			this.textBoxSize3.Name = "textBoxSize3";
			this.textBoxSize3.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			//
			// buttonSyou
			//
			resources.ApplyResources(this.buttonSyou, "buttonSyou");
			this.buttonSyou.Name = "buttonSyou";
			this.buttonSyou.UseVisualStyleBackColor = true;
			this.buttonSyou.Click += new System.EventHandler(this.buttonSyou_Click);
			//
			// this
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonSyou);
			this.Controls.Add(this.textBoxSize3);
			this.Controls.Add(this.textBoxSize2);
			this.Controls.Add(this.textBoxSize1);
			this.Name = "PartsConnectingPortCreateSizePanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region プロパティ
		// サイズ１
		public double Size1
		{
			get
			{
				// For an electric cable pipe category, Size1 reads as 0 whatever the box holds;
				// SetSizeCategory also disables that box in this case.
				if (isElCablePipe)
				{
					return 0;	// 電線管はサイズ１代用
				}
				return textBoxSize1.ValueDouble;
			}
			set
			{
				textBoxSize1.ValueDouble = value;
			}
		}

		// サイズ２
		public double Size2
		{
			get
			{
				return textBoxSize2.ValueDouble;
			}
			set
			{
				textBoxSize2.ValueDouble = value;
			}
		}

		// サイズ３
		public double Size3
		{
			get
			{
				return textBoxSize3.ValueDouble;
			}
			set
			{
				textBoxSize3.ValueDouble = value;
			}
		}

		// 接続部の種類
		public PartsConnectingPort.ConnectingTypes ConnectType
		{
			get
			{
				// ConnectType is only stored here; the button handler passes it to the general
				// dialog through SetType.
				return type;
			}
			set
			{
				type = value;
			}
		}

		// 接続部の種類名
		public string ConnectTypeName
		{
			get
			{
				return connectTypeName;
			}
			set
			{
				connectTypeName = value;
			}
		}

		// 作図
		public string CanvasTypeName
		{
			get
			{
				return canvasTypeName;
			}
			set
			{
				canvasTypeName = value;
			}
		}

		// 挿入部の種類
		public string InsertTypeName
		{
			get
			{
				return insertTypeName;
			}
			set
			{
				insertTypeName = value;
			}
		}

		// 向き
		public string FlowDirection
		{
			get
			{
				return flowDirection;
			}
			set
			{
				flowDirection = value;
			}
		}

		// 管等部の種類
		public string PipeTypeName
		{
			get
			{
				return pipeTypeName;
			}
			set
			{
				pipeTypeName = value;
			}
		}

		// 挿入部の長さ
		public double InsertLength
		{
			get
			{
				return insertLength;
			}
			set
			{
				insertLength = value;
			}
		}

		// 配線、管等部の長さ
		public double Length
		{
			get
			{
				return length;
			}
			set
			{
				length = value;
			}
		}

		#endregion

		#region ICommandChildPanel メンバ

		/// <summary>
		/// パラメータをローカル変数に取り込みます。OnInitialize から呼ばれる予定。
		/// </summary>
		public virtual void AcquireParameters()
		{
		}

		/// <summary>
		/// ローカル変数のパラメータをパネルに反映します。OnStart から呼ばれる予定。
		/// </summary>
		public virtual void UpdateParameters()
		{
		}

		#endregion
		
		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// Only the three size boxes join Enter-key group 0, in order 1, 2, 3, whether they are
		/// visible or not; the detail button is not in the group.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// グループ 0
			list.Add(this.textBoxSize1, 0);
			list.Add(this.textBoxSize2, 0);
			list.Add(this.textBoxSize3, 0);
		}
		#endregion

		// サイズカテゴリーにより、表示を切り替える
		public void SetSizeCategory(string sizeCategory)
		{
			// The button and both flags are reset first, so a category set earlier cannot carry
			// over into this one.
			this.buttonSyou.Enabled = true;
			isElRack = false;
			isElCablePipe = false;
			// A null or empty category hides every box and disables the button, leaving both flags
			// false.
			if (string.IsNullOrEmpty(sizeCategory))
			{
				textBoxSize1.Visible = false;
				textBoxSize2.Visible = false;
				textBoxSize3.Visible = false;
				this.buttonSyou.Enabled = false;

			}
			else if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(sizeCategory))
			{
				textBoxSize1.LabelText = "ガス";
				textBoxSize2.LabelText = "液";
				textBoxSize1.Visible = true;
				textBoxSize2.Visible = true;
				textBoxSize3.Visible = false;
			}
			else if (ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(sizeCategory) || ValleLia.Entities.FacilityItems.Size.IsElRectCategory(sizeCategory))
			{
				textBoxSize1.LabelText = "サイズW";
				textBoxSize2.LabelText = "サイズH";
				textBoxSize1.Visible = true;
				textBoxSize2.Visible = true;
				textBoxSize3.Visible = false;
				isElRack = ValleLia.Entities.FacilityItems.Size.IsElCategory(sizeCategory);
			}
			else
			{
				// Reached only when neither earlier test matched; a three-size refrigerant
				// category shows all three boxes, anything else shows a single Size box.
				if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(sizeCategory))
				{
					textBoxSize1.LabelText = "ガス";
					textBoxSize2.LabelText = "高低圧ガス";
					textBoxSize3.LabelText = "液";
					textBoxSize1.Visible = true;
					textBoxSize2.Visible = true;
					textBoxSize3.Visible = true;
				}
				else
				{
					textBoxSize1.LabelText = "サイズ";
					textBoxSize1.Visible = true;
					textBoxSize2.Visible = false;
					textBoxSize3.Visible = false;
					// Both flags follow IsElCablePipeCategory here, so a cable pipe gets the
					// electric dialog and a disabled Size1 box.
					isElCablePipe = ValleLia.Entities.FacilityItems.Size.IsElCablePipeCategory( sizeCategory );
					isElRack = ValleLia.Entities.FacilityItems.Size.IsElCablePipeCategory(sizeCategory);
				}
			}
			
			// Size1's box is disabled exactly when Size1 is forced to 0, so the user cannot type a
			// value that would be ignored.
			this.textBoxSize1.Enabled = !isElCablePipe;

		}

		// 詳細対応
		public void buttonSyou_Click(object sender, System.EventArgs e)
		{
			// isElRack, as set by the last SetSizeCategory call, picks the dialog; the electric
			// dialog exchanges only ConnectTypeName.
			if( isElRack )
			{
				PartsConnectingPortCreateElDlg dlg = new PartsConnectingPortCreateElDlg();
				dlg.ConnectTypeName = this.ConnectTypeName;
				if( ModalDialog.Show( dlg, this ) == System.Windows.Forms.DialogResult.OK )
				{
					this.ConnectTypeName = dlg.ConnectTypeName;
				}
			}
			else
			{
				PartsConnectingPortCreateDlg dlg = new PartsConnectingPortCreateDlg();
				// The connection type is passed first, then each stored value, so the dialog opens
				// showing what the panel last kept.
				dlg.SetType( type );
				dlg.ConnectTypeName = this.ConnectTypeName;
				dlg.CanvasTypeName = this.CanvasTypeName;
				dlg.InsertTypeName = this.InsertTypeName;
				dlg.FlowDirection = this.FlowDirection;
				dlg.PipeTypeName = this.PipeTypeName;
				dlg.InsertLength = this.InsertLength;
				dlg.Length = this.Length;
				// Values are copied back only on OK; a cancelled dialog leaves every panel value
				// unchanged.
				if( ModalDialog.Show( dlg, this ) == System.Windows.Forms.DialogResult.OK )
				{
					this.ConnectTypeName = dlg.ConnectTypeName;
					this.CanvasTypeName = dlg.CanvasTypeName;
					this.InsertTypeName = dlg.InsertTypeName;
					this.FlowDirection = dlg.FlowDirection;
					this.PipeTypeName = dlg.PipeTypeName;
					this.InsertLength = dlg.InsertLength;
					this.Length = dlg.Length;
				}
			}
		}


		#region メンバ変数
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize3;
		private System.Windows.Forms.Button buttonSyou;
		private PartsConnectingPort.ConnectingTypes type;
		/// <summary>
		/// Set by SetSizeCategory; true selects the electric detail dialog.
		/// </summary>
		private bool isElRack;
		/// <summary>
		/// Set by SetSizeCategory; true forces Size1 to 0 and disables its box.
		/// </summary>
		private bool isElCablePipe;
		private string connectTypeName;
		private string canvasTypeName;
		private string insertTypeName;
		private string flowDirection;
		private string pipeTypeName;
		private double insertLength;
		private double length;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;


		#endregion
	}
}
