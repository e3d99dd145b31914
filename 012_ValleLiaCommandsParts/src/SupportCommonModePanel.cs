/*
 * Holds three command settings in a WinForms panel: a reselection check box, a distance value box
 * read as a double, and an auto-create check box. Their values are loaded from and saved to the
 * application's Parameters store under names built from this panel's key. The constructor sets
 * which of the two optional controls show. InitContextPanel copies values from another panel of
 * the same type, then links to it. After that, each edit here is pushed back to that panel and
 * raises ParamChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
	public class SupportCommonModePanel : UserControl,ICommandChildPanel
	{
		private string key;
		private System.Windows.Forms.CheckBox reselectionCheckBox;
		private ValleLia.Forms.Controls.ValueBox allowDistanceValueBox;
		private System.Windows.Forms.CheckBox autoCreateSupportCheckBox;
		/// <summary>
		/// Null until InitContextPanel links a source panel. While null, the change handlers only
		/// raise ParamChanged.
		/// </summary>
		private SupportCommonModePanel ribbonControl=null;
		/// <summary>
		/// True only while InitContextPanel copies values in, so those assignments neither echo
		/// back to a panel nor raise ParamChanged.
		/// </summary>
		private bool suppressEvent;

		public event EventHandler ParamChanged;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SupportCommonModePanel(string key,bool visibleAllowDiatance,bool visibleAutoCreateSupport)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			//DpiHalperで親クラスにフォントをセット
			DpiHelper.SetupDefaultFont(this);

			this.Text = "動作条件";

			this.key=key;

			this.allowDistanceValueBox.Visible=visibleAllowDiatance;
			this.autoCreateSupportCheckBox.Visible=visibleAutoCreateSupport;
			
			// When only the check box shows, it takes the hidden distance box's row. For example,
			// it moves from (8,48) to (8,24) and keeps its X, so no blank row is left.
			if(!(this.allowDistanceValueBox.Visible) && this.autoCreateSupportCheckBox.Visible)
			{
				Point ptDist=this.allowDistanceValueBox.Location;
				Point ptAutoCreateSupport=this.autoCreateSupportCheckBox.Location;
				Point ptSet=new Point(ptAutoCreateSupport.X,ptDist.Y);
				this.autoCreateSupportCheckBox.Location=ptSet;

			}
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region デザイナサポートに必要引数
		/// <summary>
		/// デザイナの引数をサポートするために必要です。
		/// コードエディタで内容を変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.reselectionCheckBox = new System.Windows.Forms.CheckBox();
			this.allowDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.autoCreateSupportCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// reselectionCheckBox
			// 
			this.reselectionCheckBox.Location = new System.Drawing.Point(6, 4);
			this.reselectionCheckBox.Name = "reselectionCheckBox";
			this.reselectionCheckBox.Size = new System.Drawing.Size(194, 16);
			this.reselectionCheckBox.TabIndex = 0;
			this.reselectionCheckBox.Text = "選択後にコマンドを継続する";
			this.reselectionCheckBox.UseVisualStyleBackColor = true;
			this.reselectionCheckBox.CheckedChanged += new System.EventHandler(this.ReselectionCheckBox_CheckedChanged);
			// 
			// allowDistanceValueBox
			// 
			this.allowDistanceValueBox.Location = new System.Drawing.Point(8, 24);
			this.allowDistanceValueBox.Name = "allowDistanceValueBox";
			this.allowDistanceValueBox.Size = new System.Drawing.Size(200, 20);
			this.allowDistanceValueBox.TabIndex = 1;
			this.allowDistanceValueBox.Text = "支持距離";
			this.allowDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.allowDistanceValueBox.ValueChanged += new System.EventHandler(this.AllowDistanceValueBox_ValueChanged);
			// 
			// autoCreateSupportCheckBox
			// 
			this.autoCreateSupportCheckBox.Location = new System.Drawing.Point(8, 48);
			this.autoCreateSupportCheckBox.Name = "autoCreateSupportCheckBox";
			this.autoCreateSupportCheckBox.Size = new System.Drawing.Size(128, 16);
			this.autoCreateSupportCheckBox.TabIndex = 2;
			this.autoCreateSupportCheckBox.Text = "支持線を自動作成";
			this.autoCreateSupportCheckBox.UseVisualStyleBackColor = true;
			this.autoCreateSupportCheckBox.Visible = false;
			this.autoCreateSupportCheckBox.CheckedChanged += new System.EventHandler(this.AutoCreateSupportCheckBox_CheckedChanged);
			// 
			// SupportCommonModePanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.autoCreateSupportCheckBox);
			this.Controls.Add(this.reselectionCheckBox);
			this.Controls.Add(this.allowDistanceValueBox);
			this.Name = "SupportCommonModePanel";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Passes on the child control that changed as the sender, not this panel.
		/// </summary>
		protected void OnParamChanged(object sender, EventArgs e)
		{
			if(this.ParamChanged!=null)
				this.ParamChanged(sender,e);
		}
		
		/// <summary>
		/// Keyプロパティを返します。
		/// </summary>
		public string Key
		{
			get
			{
				return this.key;
			}
		}

		public bool Reselection
		{
			get{return this.reselectionCheckBox.Checked;}
			set{this.reselectionCheckBox.Checked=value;}
		}
		public double AllowDistance
		{
			get{return this.allowDistanceValueBox.ValueDouble;}
			set{this.allowDistanceValueBox.ValueDouble=value;}				
		}
			
		public bool AutoCreateSupport
		{
			get{return this.autoCreateSupportCheckBox.Checked;}
			set{this.autoCreateSupportCheckBox.Checked=value;}
		}
		/// <summary>
		/// Write-only. Disabling greys the check box but keeps its Checked state, so
		/// AutoCreateSupport still returns it.
		/// </summary>
		public bool AutoCreateSupportEnabled
		{
			set{this.autoCreateSupportCheckBox.Enabled=value;}
		}
	
		//======================================================================
		/// <summary>
		/// コマンドパラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The key is joined with no separator, so key "A" gives
			// "CmdPanel.Parts.SupportCommonModePanel.AReselection". UpdateParameters must build
			// the same names. The second argument is passed as the default.
			this.Reselection=Parameters.GetBoolean("CmdPanel.Parts.SupportCommonModePanel."+this.key+"Reselection",true);
			this.AllowDistance=Parameters.GetDouble("CmdPanel.Parts.SupportCommonModePanel."+this.key+"AllowDistance",50);
			this.AutoCreateSupport=Parameters.GetBoolean("CmdPanel.Parts.SupportCommonModePanel."+this.key+"AutoCreateSupport",true);

		}
		//======================================================================
		/// <summary>
		/// コマンドパラメータを保存する。
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_Boolean("CmdPanel.Parts.SupportCommonModePanel."+this.key+"Reselection",this.Reselection);
			Parameters.set_Double("CmdPanel.Parts.SupportCommonModePanel."+this.key+"AllowDistance",this.AllowDistance);
			Parameters.set_Boolean("CmdPanel.Parts.SupportCommonModePanel."+this.key+"AutoCreateSupport",this.AutoCreateSupport);

		}
		//======================================================================
		/// <summary>
		///  子コントロールの初期化
		/// </summary>
		/// <param name="control"></param>
		public void InitContextPanel(SupportCommonModePanel control)
		{
			// The property setters below fire the controls' change events, and this flag makes the
			// handlers skip them.
			this.suppressEvent=true;

			this.Reselection=control.Reselection;
			this.AllowDistance=control.AllowDistance;			
			this.AutoCreateSupport=control.AutoCreateSupport;
			// The height is 22 logical pixels per control whose Visible is true, scaled by
			// DpiHelper. For example, two visible controls give 44 before scaling.
			int count=0;
			foreach(Control c in this.Controls)
			{
				if(c.Visible)count++;
			}
			this.Height=DpiHelper.ToDevice((count*22));
			
			this.suppressEvent=false;
			// Linked only after the copy, so later edits flow one way, from this panel to control.
			this.ribbonControl=control;
		}

		/// <summary>
		/// Each handler mirrors its value into the linked panel, if any, then raises ParamChanged.
		/// It does neither while suppressEvent is set.
		/// </summary>
		private void ReselectionCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!this.suppressEvent)
			{
				if(this.ribbonControl!=null)
					this.ribbonControl.Reselection=this.Reselection;
				this.OnParamChanged(sender,e);
			}
		}

		private void AllowDistanceValueBox_ValueChanged(object sender, EventArgs e)
		{
			if(!this.suppressEvent)
			{
				if(this.ribbonControl!=null)
					this.ribbonControl.AllowDistance=this.AllowDistance;
				this.OnParamChanged(sender,e);
			}			
		}

		private void AutoCreateSupportCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(!this.suppressEvent)
			{
				if(this.ribbonControl!=null)
					this.ribbonControl.AutoCreateSupport=this.AutoCreateSupport;
				this.OnParamChanged(sender,e);
			}
		}
	}
}
