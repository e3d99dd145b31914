/*
 * Hosts an air-volume check box with its numeric box, an aperture-ratio numeric box and a
 * surface-area label, and exposes them as properties for the owning command. Every user edit,
 * whether toggling the check box or changing either numeric box, goes into the single PanelChanged
 * event, so the owner can re-read all properties at once. The check box also sets whether the
 * air-volume box is enabled.
 */
namespace ValleLia.Commands.Parts
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;

	using static ValleLia.Application;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;

	/// <summary>
	/// SpotPartsCreateSimulationDiffuserControlクラスの概要説明です。
	/// </summary>
	public class SpotPartsCreateSimulationDiffuserControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox checkBoxAirVolume;
		private ValueBox valueBoxAirVolume;
		private System.Windows.Forms.Label label;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
		private System.Windows.Forms.Label labelSurfaceArea;
		private System.ComponentModel.Container components = null;

		public SpotPartsCreateSimulationDiffuserControl()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();
			// Runs after InitializeComponent so the font setup acts on the fully built set of
			// child controls.
			DpiHelper.SetupDefaultFont( this );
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateSimulationDiffuserControl));
			this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
			this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
			this.label = new System.Windows.Forms.Label();
			this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
			this.labelSurfaceArea = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBoxAirVolume
			// 
			resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
			this.checkBoxAirVolume.Name = "checkBoxAirVolume";
			this.checkBoxAirVolume.UseVisualStyleBackColor = true;
			this.checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
			// 
			// valueBoxAirVolume
			// 
			resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
			this.valueBoxAirVolume.Name = "valueBoxAirVolume";
			this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// valueBoxApertureRatio
			// 
			resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
			this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
			this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Decimal;
			this.valueBoxApertureRatio.ValueChanged += new System.EventHandler(this.ValueBoxApertureRatio_ValueChanged);
			// 
			// labelSurfaceArea
			// 
			resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
			this.labelSurfaceArea.Name = "labelSurfaceArea";
			// 
			// SpotPartsCreateSimulationDiffuserControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.labelSurfaceArea);
			this.Controls.Add(this.valueBoxApertureRatio);
			this.Controls.Add(this.label);
			this.Controls.Add(this.valueBoxAirVolume);
			this.Controls.Add(this.checkBoxAirVolume);
			this.Name = "SpotPartsCreateSimulationDiffuserControl";
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Sets or returns the state of a check box.
		/// </summary>
		public bool IsAirVolume
		{
			set
			{
				// Assigning a different value raises CheckedChanged, which re-syncs the air-volume
				// box's enabled state and raises PanelChanged; assigning the current value raises
				// neither.
				this.checkBoxAirVolume.Checked = value; 
			}
			get { return (this.checkBoxAirVolume.Checked); } 
		}

		/// <summary>
		/// Get Set AirVolume property. AirVolume : double
		/// </summary>
		public double AirVolume
		{
			// The getter reads the box's Value and converts it with StringConvert, while the
			// setter writes Text formatted by double.ToString under the current culture.
			get => StringConvert.ToDouble(this.valueBoxAirVolume.Value);
			set => this.valueBoxAirVolume.Text = value.ToString();
		}

		/// <summary>
		/// ApertureRatio
		/// </summary>
		public string ApertureRatio
		{
			set => this.valueBoxApertureRatio.Text = value;
			get => this.valueBoxApertureRatio.Value;
		}

		/// <summary>
		/// Set SurfaceArea property. SurfaceArea : string
		/// </summary>
		public string SurfaceArea
		{
			set => this.labelSurfaceArea.Text = value;
		}


		/// <summary>
		/// Sets the enabled state of the air volume box.
		/// </summary>
		public bool AirVolumeEnabled
		{
			// Lasts only until the check box next changes, since CheckBoxAirVolume_CheckedChanged
			// overwrites Enabled from the check state.
			set => this.valueBoxAirVolume.Enabled = value;
		}

		/// <summary>
		/// Sets all five child controls to one state, so enabling turns on the air-volume box even
		/// when the check box is cleared.
		/// </summary>
		public void SetCheckBoxEnabled(bool value)
		{
			this.checkBoxAirVolume.Enabled = value;
			this.valueBoxAirVolume.Enabled = value;
			this.label.Enabled = value;
			this.labelSurfaceArea.Enabled = value;
			this.valueBoxApertureRatio.Enabled = value;
		}


		public event EventHandler PanelChanged;

		private void CheckBoxAirVolume_CheckedChanged(object sender, System.EventArgs e)
		{
			this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
			this.PanelChanged?.Invoke( this, EventArgs.Empty );
		}

		private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
		{
			this.PanelChanged?.Invoke(this, EventArgs.Empty);
		}
		private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
		{
			this.PanelChanged?.Invoke(this, EventArgs.Empty);
		}

	}
}
