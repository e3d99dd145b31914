/*
 * Collects the settings for drawing a regular prism: the drawing method from two image combo
 * boxes, a radius or diameter, a depth and a corner count. The constructor's corner count picks
 * the upper combo's image set and decides whether the corner count can be edited.
 * AcquireParameters fills the controls from the shared Parameters store, UpdateParameters writes
 * them back, and CheckParameters validates them. User edits are reported to listeners through
 * RadioChanged and ParamChanged. The lower combo's selection is kept in a static field, so every
 * instance shares it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// プリズム図形作図フォームコンポーネント
	/// </summary>
	public class RegularPrismCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		#region メンバの宣言
		/// <summary>
		/// RadioTypeを格納するバックアップ変数
		/// </summary>
		/// <remarks>
		/// 本パネルを閉じる時と開く時とで一致させることはできないので、
		/// 静的フィールドとして他のpanel共用で最後に使用したのを採用する。
		/// </remarks>
		static int radioTypeBackup2 = 0;
		/// <summary>
		/// 距離に関するbackup変数
		/// </summary>
		string textBak;
		/// <summary>
		/// 直径に関するbackup変数
		/// </summary>
		double diameterBak;
		/// <summary>
		/// 基点位置フラグ
		/// </summary>
		int arrBasePosition = 0;
		/// <summary>
		/// モード
		/// </summary>
		int cornerMode;
		/// <summary>
		/// Command id that forms part of every Parameters key, so each command keeps its own saved
		/// values.
		/// </summary>
		string cmdId;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// 本フォームクラスのコンストラクタ
		/// </summary>
		public RegularPrismCreatePanel(string cmdId, int cornerCount)
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
            // デフォルトのフォントを修正
            DpiHelper.SetupDefaultFont(this);

            Text = "作図方法";
            this.cmdId = cmdId;

            // A count of 0 means the user enters the corner count; 3 and 6 select triangle and
            // hexagon images. Any other count leaves the empty image array that
            // InitializeComponent assigned.
            if (cornerCount == 0)
			{
				this.radioTypeComboBox1.ItemImageKeyArray = new string[] { "PolygonCenterToPoint", "PolygonCenter" };
			}
			else if (cornerCount == 3)
			{
				this.radioTypeComboBox1.ItemImageKeyArray = new string[] { "TriangleCenterToPoint", "TriangleCenter" };
			}
			else if (cornerCount == 6)
			{
				this.radioTypeComboBox1.ItemImageKeyArray = new string[] { "HexagonCenterToPoint", "HexagonCenter" };
			}

			// Kept so AcquireParameters and UpdateParameters know whether the corner count is
			// fixed or comes from the store.
			cornerMode = cornerCount;

			if (cornerCount == 0)
			{
				this.numericUpDownCorners.Visible = true;
			}
			else
			{
				// With a fixed count, both the input box and its group box are hidden.
				this.numericUpDownCorners.Visible = false;
				this.groupBox3.Visible = false;
			}
		}
		#endregion 

		#region 使用リソースのクリーンアップ
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{                                                         
          if (disposing)
            {
              if (components != null) 
                {
				  components.Dispose();
				}
            }
          base.Dispose( disposing );
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegularPrismCreatePanel));
			this.textBoxDepth = new ValueBox();
			this.numericUpDownCorners = new ValueBox();
			this.radioTypeComboBox1 = new FlatComboBox();
			this.radiusTextBox = new RadiusTextBox();
			this.radioTypeComboBox2 = new ValleLia.Forms.Controls.FlatComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxDepth
			// 
			resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
			this.textBoxDepth.Name = "textBoxDepth";
			this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.textBoxDepth.Enter += new System.EventHandler(this.textBoxDepth_Enter);
			this.textBoxDepth.Leave += new System.EventHandler(this.textBoxDepth_Leave);
			// 
			// numericUpDownCorners
			// 
			resources.ApplyResources(this.numericUpDownCorners, "numericUpDownCorners");
			this.numericUpDownCorners.Name = "numericUpDownCorners";
			this.numericUpDownCorners.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDown;
			this.numericUpDownCorners.UpDownMaximum = 99;
			this.numericUpDownCorners.UpDownMinimum = 3;
			this.numericUpDownCorners.ValueType= ValleLia.Forms.Controls.ValueType.Number;
			this.numericUpDownCorners.ValueChanged += new System.EventHandler(this.numericUpDownCorners_ValueChanged);
			// 
			// radioTypeComboBox1
			//
			resources.ApplyResources(this.radioTypeComboBox1, "radioTypeComboBox1");
			this.radioTypeComboBox1.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox1.FlatStyle = false;
			this.radioTypeComboBox1.ItemImageKeyArray = new string[] { };
			this.radioTypeComboBox1.ItemWidth = 60;
			this.radioTypeComboBox1.Name = "radioTypeComboBox1";
			this.radioTypeComboBox1.Selected = 1;
			this.radioTypeComboBox1.ShowImage = true;
			this.radioTypeComboBox1.SelectedChanged +=radioTypeComboBox1_SelectedChanged;
			// 
			// radiusTextBox
			// 
			resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
			this.radiusTextBox.Name = "radiusTextBox";
			this.radiusTextBox.Radius = 100;
			this.radiusTextBox.Leave +=radiusTextBox_Leave;
			this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
			// 
			// radioTypeComboBox2
			//
			resources.ApplyResources(this.radioTypeComboBox2, "radioTypeComboBox2");
			this.radioTypeComboBox2.ItemImageKeyArray = new string[]{};
			this.radioTypeComboBox2.ItemWidth = 60;
			this.radioTypeComboBox2.Name = "radioTypeComboBox2";
			this.radioTypeComboBox2.Selected = 1;
			this.radioTypeComboBox2.SelectedChanged +=radioTypeComboBox2_SelectedChanged;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioTypeComboBox1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.radiusTextBox);
			this.groupBox2.Controls.Add(this.textBoxDepth);
			this.groupBox2.Controls.Add(this.radioTypeComboBox2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.numericUpDownCorners);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// RegularPrismCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			// フォームがリサイズされたときに子コントロールのDpi設定に自動で合わせる
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "RegularPrismCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region イベントハンドラ
		/// <summary>
		/// 直径・半径ラジオボタン変更の場合に発生
		/// </summary>
		public virtual event EventHandler RadioChanged;
		/// <summary>
		/// 点データ変更の場合に発生
		/// </summary>
		public virtual event EventHandler ParamChanged;
		#endregion

		#region プロパティ
		/// <summary>
		/// 作図タイプ
		/// </summary>
		public virtual int ProcessType
		{
			// ProcessType is another name for RadioType1, so the upper combo's selection is what
			// gets saved as "ProcessType".
			get { return RadioType1; }
			set { RadioType1 = value; }
		}
		/// <summary>
		/// 押し出し基点位置フラグ
		/// </summary>
		public virtual int ArrBasePosition
		{
			get { return arrBasePosition; }
			set { arrBasePosition = value; }
		}
		/// <summary>
		/// 作図方法（上ラジオボタン）
		/// </summary>
		public int RadioType1
		{
			get { return this.radioTypeComboBox1.Selected; }
			set { this.radioTypeComboBox1.Selected = value; }
		}
		/// <summary>
		/// 作図方法（下ラジオボタン）
		/// </summary>
		public int RadioType2
		{
			get { return this.radioTypeComboBox2.Selected; }
			set { this.radioTypeComboBox2.Selected = value; }
		}
		/// <summary>
		/// 半径
		/// </summary>
		public double Radius
		{
			get { return this.radiusTextBox.Radius; }
			set { this.radiusTextBox.Radius = value; }
		}
		/// <summary>
		/// 角数
		/// </summary>
		public int Corners
		{
			// A ValueInteger of 0 is returned as 1, which CheckParameters then rejects as fewer
			// than 3 corners.
			get { int value = this.numericUpDownCorners.ValueInteger; return value == 0 ? 1 : value; }
			set { this.numericUpDownCorners.ValueInteger = value; }
		}
		/// <summary>
		/// 高さ
		/// </summary>
		public double Depth
		{
			get { return this.textBoxDepth.ValueDouble; }
			// The depth is written as text and read back through ValueDouble.
			set { this.textBoxDepth.Text = ((double)value).ToString();}
		}
		/// <summary>
		/// 直径かどうか
		/// </summary>
		public bool IsDiameter
		{
			get { return (bool)radiusTextBox.IsDiameter; }
			set { radiusTextBox.IsDiameter = value; }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// パラメータの読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Restores the lower combo from the static backup, which holds the last value saved by
			// any instance, not a value stored per command id.
			RadioType2 = radioTypeBackup2;

			// For example, cmdId "Prism" gives keys such as
			// "CmdPanel.General.Figure3DCreatePanel.Prism.Depth".
			string prefix = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
			ProcessType = Parameters.GetInt32(prefix + "ProcessType", 0);
			ArrBasePosition = Parameters.GetInt32(prefix + "ArrBasePosition", 0);
			// The radius is stored under "EllipseRadiusX", with a default of 1000.
			Radius = Parameters.GetDouble(prefix + "EllipseRadiusX", 1000.0);
			Depth = Parameters.GetDouble(prefix + "Depth", 1000.0);

			// A user-entered count is read as Int16 with a default of 3; a fixed count such as 6
			// always overrides the stored value.
			if (cornerMode == 0)
			{
				int corners = Parameters.GetInt16(prefix + "Corners", 3);
				Corners = corners;
			}
			else
			{
				Corners = cornerMode;
			}

			IsDiameter = Parameters.get_Boolean(prefix + "IsDiameter");

			// Enables the radius box only for upper method 1, the same rule the combo's change
			// handler applies.
			this.SetState(radioTypeComboBox1.Selected == 1);
		}
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Saved to the static field so the next panel opened starts with this lower selection.
			radioTypeBackup2 = RadioType2;

			string prefix = "CmdPanel.General.Figure3DCreatePanel." + cmdId + ".";
			Parameters.set_Int32(prefix + "ProcessType", ProcessType);
			Parameters.set_Int32(prefix + "ArrBasePosition", ArrBasePosition);
			Parameters.set_Double(prefix + "EllipseRadiusX", Radius);
			Parameters.set_Double(prefix + "Depth", Depth);
			Parameters.set_Boolean(prefix + "IsDiameter", radiusTextBox.IsDiameter);

			// Fixed counts are not saved, because the constructor supplies them again.
			if (cornerMode == 0)
			{
				// The up-down range of 3–99 fits in a short.
				short corners = (short)Corners;
				Parameters.set_Int16(prefix + "Corners", corners);
			}
		}
		/// <summary>
		/// パラメータチェック
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			// Every check runs, so all errors are added to errs instead of only the first one.
			bool isValid = true;
			// Anything below 0.01 fails, for example 0.005.
			if (Depth < 0.01)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}

            // The radius is checked only for method 1, the only method that enables the radius
            // box.
            if (ProcessType == 1 && Radius < 0.01)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}

            if (Corners <= 2)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("角数に3未満の数値は指定できません");
				}
			}

			// The allowed range is 3–16, so values from 17 to 99 that the up-down box accepts fail
			// here.
			if (Corners > 16)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("角数に16より大きな数値は指定できません");
				}
			}
			return isValid;
		}
		
		/// <summary>
		/// エンターキーでのフォーカス移動対象
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves focus from the radius box to the depth box, both in group 0.
			list.Add(this.radiusTextBox, 0);
			list.Add(this.textBoxDepth, 0);
		}
		#endregion

		#region 非公開メソッド
		/// <summary>
		/// 有効/無効を設定
		/// </summary>
		private void SetState(bool enabled)
		{
			// Only the radius box is toggled; depth and corners stay editable.
			this.radiusTextBox.Enabled = enabled;
		}
		/// <summary>
		/// 作図方法変更時のイベント
		/// </summary>
		private void radioTypeComboBox1_SelectedChanged(object sender, System.EventArgs e)
		{
			SetState(radioTypeComboBox1.Selected == 1);
			RadioChanged?.Invoke(this, e);
		}
		/// <summary>
		/// 作図方法2変更時のイベント
		/// </summary>
		private void radioTypeComboBox2_SelectedChanged(object sender, System.EventArgs e)
		{
			// The combo box itself is passed as sender, so listeners can tell which control
			// changed.
			ParamChanged?.Invoke(radioTypeComboBox2, e);
		}
		/// <summary>
		/// 直径入力変更時のイベント
		/// </summary>
		private void radiusTextBox_Enter(object sender, System.EventArgs e)
		{
			diameterBak = this.radiusTextBox.Diameter;
		}
		/// <summary>
		/// 直径入力変更時のイベント
		/// </summary>
		private void radiusTextBox_Leave(object sender, System.EventArgs e)
		{
			// Raised on every focus loss, whether or not the value changed.
			ParamChanged?.Invoke(radiusTextBox, e);
		}
		/// <summary>
		/// 高さ入力変更時のイベント
		/// </summary>
		private void textBoxDepth_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxDepth.Text;
		}
		/// <summary>
		/// 高さ入力変更時のイベント
		/// </summary>
		private void textBoxDepth_Leave(object sender, System.EventArgs e)
		{
			ParamChanged?.Invoke(textBoxDepth, e);
		}

		private void numericUpDownCorners_ValueChanged(object sender, EventArgs e)
		{
			// Raised on each value change, unlike the text boxes, which report only when they lose
			// focus.
			ParamChanged?.Invoke(numericUpDownCorners, e);
		}
		#endregion
		#region プライベート メンバ変数
		private ValueBox textBoxDepth;
		private ValueBox numericUpDownCorners;
		private FlatComboBox radioTypeComboBox1;
		private RadiusTextBox radiusTextBox;
		private FlatComboBox radioTypeComboBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.ComponentModel.Container components = null;
		#endregion
	}
}
