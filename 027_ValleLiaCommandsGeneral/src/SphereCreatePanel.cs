/*
 * Collects the settings for drawing a sphere: one of four drawing methods from an image combo box,
 * plus a radius or diameter. AcquireParameters and UpdateParameters read and write the Parameters
 * store under a fixed "Sphere" key prefix, and CheckParameters validates the radius for the
 * methods that use it. The radius box is enabled only for methods 1 and 3, and changes are
 * reported through RadioChanged and ParamChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 球図形作図フォームコンポーネント
	/// </summary>
	public class SphereCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel
	{
		#region メンバの宣言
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
		#endregion

		/// <summary>
		/// 本フォームクラスのコンストラクタ
		/// </summary>
		public SphereCreatePanel()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
            // デフォルトのフォントを修正
            DpiHelper.SetupDefaultFont(this);
		}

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
		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SphereCreatePanel));
			this.radiusTextBox = new RadiusTextBox();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
            // 
            // radiusTextBox
            // 
            resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Radius = 100;
            this.radiusTextBox.Leave += radiusTextBox_Leave;
            this.radiusTextBox.Enter += new System.EventHandler(this.radiusTextBox_Enter);
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
            "CircleCenterToPoint",
            "CircleCenter",
            "CirclePointToPoint",
            "CircleTwoPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 1;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += RadioTypeComboBox_SelectedChanged;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioTypeComboBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radiusTextBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // SphereCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            // フォームがリサイズされたときに子コントロールのDpi設定に自動で合わせる
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "SphereCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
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
			// ProcessType and RadioType both read and write the same combo box.
			get { return this.radioTypeComboBox.Selected; }
			set { this.radioTypeComboBox.Selected = value; }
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
		/// 作図方法
		/// </summary>
		public int RadioType
		{
			get { return radioTypeComboBox.Selected; }
			set { radioTypeComboBox.Selected = value; }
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
		/// 高さ―角数コントロール表示フラグ
		/// </summary>
		public bool Show
		{
			// Always reports true, and assignments are ignored.
			get { return true; }
			set { }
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
			string key;
			// The prefix is fixed, so every sphere panel shares one set of saved values.
			string workPath = "CmdPanel.General.Figure3DCreatePanel.Sphere.";
			key = workPath + "ProcessType";
			ProcessType = Parameters.GetInt32(key, 0);
			key = workPath + "ArrBasePosition";
			ArrBasePosition = Parameters.GetInt32(key, 0);
			key = workPath + "EllipseRadiusX";
			// The radius is stored under "EllipseRadiusX", with a default of 1000.
			Radius = Parameters.GetDouble(key, 1000.0);
			key = workPath + "IsDiameter";
			// Read without an explicit default, unlike the numeric keys above.
			this.radiusTextBox.IsDiameter = Parameters.get_Boolean(key);
		}
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key;
			string workPath = "CmdPanel.General.Figure3DCreatePanel.Sphere.";
			key = workPath + "ProcessType";
			Parameters.set_Int32(key, ProcessType);
			key = workPath + "ArrBasePosition";
			Parameters.set_Int32(key, ArrBasePosition);
			key = workPath + "EllipseRadiusX";
			Parameters.set_Double(key, Radius);

			RadiusTextBox dia = this.radiusTextBox;
			key = workPath + "IsDiameter";
			Parameters.set_Boolean(key, dia.IsDiameter);
		}
		/// <summary>
		/// パラメータチェック
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			bool isValid = true;
			// Only methods 1 and 3 use the typed radius, so method 0 with a radius of 0 still
			// passes.
			if ((ProcessType == 1 || ProcessType == 3) && Radius < 0.01)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			return isValid;
		}
		#endregion
		#region プライベート メンバ変数
		private RadiusTextBox radiusTextBox;
		private FlatComboBox radioTypeComboBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.ComponentModel.Container components = null;
		#endregion

		#region 非公開メソッド
		/// <summary>
		/// 作図方法変更時のイベント
		/// </summary>
		private void RadioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			// Methods 1 and 3 take a typed radius; the other methods leave the box disabled.
			bool enabled = (radioTypeComboBox.Selected == 1 || radioTypeComboBox.Selected == 3);
			radiusTextBox.Enabled = enabled;
			// Unlike ParamChanged, this event passes the panel as sender.
			RadioChanged?.Invoke(this, e);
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
			// Raised on every focus loss from the radius box, whether or not the value changed.
			ParamChanged?.Invoke(radiusTextBox, e);
		}
		#endregion
	}
}
