
/*
 * Provides the settings panel for a rectangular duct part: three size boxes, an insulation on/off
 * checkbox, an insulation thickness box and an inside/outside insulation dropdown.
 * OnInitializeCtrl fills the choices. Values then move between the controls and three stores: a
 * SettingsProvider of "Parametric." keys (Get/SetSpotPartsParameters), the application Parameters
 * under a caller-supplied prefix (Acquire/UpdateParameters), and a parts lookup keyed by the three
 * sizes (GetPartsItem). The two CheckedChanged handlers enable or disable the fields they govern.
 * The loaders call these handlers directly because assigning Checked raises the event only when
 * the value actually changes.
 */
namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	/// ダクト 矩形部品コントロール
	/// </summary>
	public class MappingDuctCtrlBox : MappingPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private System.Windows.Forms.GroupBox         groupBox3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationTypeComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline widthComboBox;
		private System.Windows.Forms.CheckBox         insulationCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithUnit insulationThicknessComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline depthComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline heightComboBox;
		private System.Windows.Forms.CheckBox         sizeCheckBox;
		private System.Windows.Forms.GroupBox         groupBox1;
		private System.ComponentModel.IContainer      components;

		//--------------------------------------------------------------------------------
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MappingDuctCtrlBox()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built control before the exception propagates.
			var successful = false;
			try
			{
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				successful = true;
			}
			finally
			{
				if (!successful)
				{
					Dispose();
				}
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// コンポーネントを初期化する
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlBox));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.sizeCheckBox = new System.Windows.Forms.CheckBox();
			this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.depthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.widthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.insulationCheckBox = new System.Windows.Forms.CheckBox();
			this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.groupBox1);
			this.groupBox3.Controls.Add(this.insulationTypeComboBox);
			this.groupBox3.Controls.Add(this.insulationCheckBox);
			this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.sizeCheckBox);
			this.groupBox1.Controls.Add(this.heightComboBox);
			this.groupBox1.Controls.Add(this.depthComboBox);
			this.groupBox1.Controls.Add(this.widthComboBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.checkBoxSize_CheckedChanged);
			// 
			// heightComboBox
			// 
			resources.ApplyResources(this.heightComboBox, "heightComboBox");
			this.heightComboBox.Name = "heightComboBox";
			this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// depthComboBox
			// 
			resources.ApplyResources(this.depthComboBox, "depthComboBox");
			this.depthComboBox.Name = "depthComboBox";
			this.depthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.depthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// widthComboBox
			// 
			resources.ApplyResources(this.widthComboBox, "widthComboBox");
			this.widthComboBox.Name = "widthComboBox";
			this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// insulationTypeComboBox
			// 
			resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
			this.insulationTypeComboBox.Name = "insulationTypeComboBox";
			this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
			this.insulationCheckBox.Name = "insulationCheckBox";
			this.insulationCheckBox.UseVisualStyleBackColor = true;
			this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
			// 
			// insulationThicknessComboBox
			// 
			resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
			this.insulationThicknessComboBox.BoxOnly = true;
			this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
			this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
			this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// MappingDuctCtrlBox
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlBox";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// リソースの後始末をする
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is released only on explicit disposal, before the base class releases
			// the child controls.
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				// Candidate lists for the size and thickness boxes are keyed by these names. The
				// type dropdown gets two fixed entries, index 0 for inner lining and index 1 for
				// outer lining, and both parameter methods depend on that order.
				SetComboBoxItem(this.widthComboBox , "Box.Width");
				SetComboBoxItem(this.heightComboBox, "Box.Height");
				SetComboBoxItem(this.depthComboBox, "Box.Depth");
				SetComboBoxItem(this.insulationThicknessComboBox  , "Insulation");

				// 保温種類の選択肢
				System.String item;
				item = "内貼り";
				this.insulationTypeComboBox.Items.Add(item);
				item = "外貼り";
				this.insulationTypeComboBox.Items.Add(item);

			}
			catch (System.Exception)
			{
				// An exception ends initialization without being rethrown, and any entries added
				// before it remain.
				return;
			}
			return;
		}

		public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
		{
			// The stored keys do not match the control names: widthComboBox goes to L,
			// heightComboBox to W and depthComboBox to H. The size flag is saved inverted, so a
			// checked (manual) box is stored as auto = false.
			ValleLia.Tools.SettingsProvider provider = new ValleLia.Tools.SettingsProvider();

			// Sizeを手動入力にするか
            provider.set_Boolean("Parametric.サイズの自動取得", !this.sizeCheckBox.Checked);
			// サイズ：長さ（奥行き）
			provider.set_Double("Parametric.L(長さ)", this.widthComboBox.ValueDouble);
			// サイズ：幅
			provider.set_Double("Parametric.W(幅)", this.heightComboBox.ValueDouble);
			// サイズ：厚み
			provider.set_Double("Parametric.H(厚み)", this.depthComboBox.ValueDouble);
			// 外貼り保温
				byte insulationType = 0;
                // Only index 0 (inner) yields false. Any other index, including -1 when nothing is
                // selected, is saved as outer insulation.
                if (this.insulationTypeComboBox.SelectedIndex == 0)
                {
                    insulationType = 0;
                }
                else
                {
                    insulationType = 1;
                }
				provider.set_Boolean("Parametric.外貼り保温", (insulationType != 0));
			// 保温厚
				double insulationThickness = 0.0;
			// When insulation is off, it is encoded as a thickness of zero rather than as a
			// separate flag, and SetSpotPartsParameters decodes it the same way.
			if (this.insulationCheckBox.Checked)
			{
				insulationThickness = this.insulationThicknessComboBox.ValueDouble;
			}
			else
			{
				insulationThickness = 0.0;
			}
			provider.set_Double("Parametric.保温厚", insulationThickness);
			return provider;
		}

		/// <summary>
		/// This is the inverse of GetSpotPartsParameters. Each missing key falls back to the
		/// control's current value. The size default is passed in inverted and inverted back, so a
		/// missing key leaves sizeCheckBox unchanged.
		/// </summary>
		public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
		{
			// Sizeを手動入力にするか
			this.sizeCheckBox.Checked = !@params.GetBoolean("Parametric.サイズの自動取得",!this.sizeCheckBox.Checked);


			// サイズ：長さ（奥行き）
			this.widthComboBox.ValueDouble = @params.GetDouble("Parametric.L(長さ)", this.widthComboBox.ValueDouble);
			// サイズ：幅
			this.heightComboBox.ValueDouble = @params.GetDouble("Parametric.W(幅)", this.heightComboBox.ValueDouble);
			// サイズ：厚み
			this.depthComboBox.ValueDouble = @params.GetDouble("Parametric.H(厚み)", this.depthComboBox.ValueDouble);
			// 外貼り保温
				System.Int32 insulationType = @params.GetBoolean("Parametric.外貼り保温", false) ? 1 : 0;
				// A false or missing flag selects index 0, inner lining.
				this.insulationTypeComboBox.SelectedIndex = insulationType;
			// 保温厚
			this.insulationThicknessComboBox.ValueDouble = @params.GetDouble("Parametric.保温厚", this.insulationThicknessComboBox.ValueDouble);
			// 保温チェック
			byte insulationCheckFlag;
			// The insulation checkbox is derived from the loaded thickness: 25 turns it on, while
			// 0 turns it off and leaves 0 in the box.
			if (0.0 < this.insulationThicknessComboBox.ValueDouble)
			{
				insulationCheckFlag = 1;
			}
			else
			{
				insulationCheckFlag = 0;
			}
			// After this, both handlers are invoked directly, so the enabled states are correct
			// even when neither checkbox changed and no event fired.
			this.insulationCheckBox.Checked = (insulationCheckFlag != 0);
			
			// Disable処理をするのに必要
			this.checkBoxSize_CheckedChanged(this, null);
			this.checkBoxInsulation_CheckedChanged(this, null);
			
			return;
		}

		public override ValleLia.Databases.PartsItem GetPartsItem()
		{
			// The list order (width, height, depth) is the order of values passed to the lookup.
			// The folder is chosen from the duct box parts ID for the currently selected language.
			System.Collections.Generic.List<double> parameters = new System.Collections.Generic.List<double>();
			parameters.Add(this.widthComboBox.ValueDouble);
			parameters.Add(this.heightComboBox.ValueDouble);
			parameters.Add(this.depthComboBox.ValueDouble);
			ValleLia.Tools.SpotPartsTreeLanguage selctedLanguage = this.SelectedLanguage;
			ValleLia.Databases.Database database = this.Database;
			ValleLia.Databases.PartsItem parts = MappingPartsControl.GetPartsItem(PartsCache.GetPartsFolder(database, ValleLia.Tools.PartsID.GetDuctBoxFolderPartsID().GetPartsIDByLanguage(selctedLanguage)), parameters.ToArray());
			return parts;
		}
		
		/// <summary>
		/// Keys are built by appending to prmKey, so a prefix "Duct." reads "Duct.Width". Manual
		/// size defaults to false, insulation to true and the type index to 0, while the sizes and
		/// thickness fall back to their current values. Unlike the spot parameters, on/off and
		/// thickness are stored separately here.
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
            // Sizeを手動入力にするか
            this.sizeCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "SizeManual", false);
			// サイズ
			this.widthComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Width", this.widthComboBox.ValueDouble);
			this.heightComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Height", this.heightComboBox.ValueDouble);
			this.depthComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Depth", this.depthComboBox.ValueDouble);
			// 保温厚
			this.insulationThicknessComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "InsulationThickness", this.insulationThicknessComboBox.ValueDouble);
			// 保温の有無
			this.insulationCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "Insulation", true);
			// 保温種類
			this.insulationTypeComboBox.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + "InsulationType", 0);
			// These direct calls apply the enabled states even when the Checked assignments above
			// raised no event.
			this.checkBoxSize_CheckedChanged(this, null);
			this.checkBoxInsulation_CheckedChanged(this, null);

			return;
		}

		/// <summary>
		/// This writes exactly the keys AcquireParameters reads, so the two round-trip.
		/// SelectedIndex is stored as-is, including -1.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
            // Sizeを手動入力にするか
            ValleLia.Application.Parameters.set_Boolean(prmKey + "SizeManual", this.sizeCheckBox.Checked);
			// サイズ
			ValleLia.Application.Parameters.set_Double(prmKey + "Height", this.heightComboBox.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "Width", this.widthComboBox.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "Depth", this.depthComboBox.ValueDouble);
			// 保温の有無
			ValleLia.Application.Parameters.set_Boolean(prmKey + "Insulation", this.insulationCheckBox.Checked);
			// 保温厚
			ValleLia.Application.Parameters.set_Double(prmKey + "InsulationThickness", this.insulationThicknessComboBox.ValueDouble);
			// 保温種類
			ValleLia.Application.Parameters.set_Int32(prmKey + "InsulationType", this.insulationTypeComboBox.SelectedIndex);

			return;
		}

		public override ValleLia.Tools.StringCollection IsValid()
		{
			ValleLia.Tools.StringCollection notCollecctItems = new ValleLia.Tools.StringCollection();

			// Each size must be non-empty and at least 1.0. Errors are reported under the
			// spot-parameter labels, so heightComboBox appears as W(幅) and widthComboBox as L(長さ).
			if(string.IsNullOrEmpty(this.heightComboBox.Text) || this.heightComboBox.ValueDouble < 1.0)
			{
				notCollecctItems.Add("W(幅)");
			}
			if(string.IsNullOrEmpty(this.widthComboBox.Text) || this.widthComboBox.ValueDouble < 1.0)
			{
				notCollecctItems.Add("L(長さ)");
			}
			if(string.IsNullOrEmpty(this.depthComboBox.Text) || this.depthComboBox.ValueDouble < 1.0)
			{
				notCollecctItems.Add("H(厚み)");
			}
			if(this.insulationCheckBox.Checked)
			{
				// Thickness is checked only when insulation is on, and it must be strictly
				// positive, so 0 is rejected here even though it is allowed while insulation is
				// off.
				if(string.IsNullOrEmpty(this.insulationThicknessComboBox.Text) || this.insulationThicknessComboBox.ValueDouble <= 0.0)
				{
					notCollecctItems.Add("保温");
				}
			}

			return notCollecctItems;

		}

		#region IMoveFocusByEnterKey メンバ
		/// <summary>
		/// EnterKeyによるフォーカスの移動をハンドリング
		/// </summary>
		/// <param name="list">フォーカス移動リクエストリスト</param>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves focus through height, width, depth, type and thickness in one group (0).
			// The two checkboxes are not in the sequence.
			list.Add(this.heightComboBox, 0); 
			list.Add(this.widthComboBox, 0); 
			list.Add(this.depthComboBox, 0);
			list.Add(this.insulationTypeComboBox, 0);
			list.Add(this.insulationThicknessComboBox, 0);
		}
		#endregion
		
		//--------------------------------------------------------------------------------
		/// <summary>
		/// サイズを手動で設定するチェックボックスがクリックされた
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントの引数</param>
		public void checkBoxSize_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// Neither argument is read, which is why the loaders can call this with null. The size
			// boxes are editable only in manual mode.
			this.heightComboBox.Enabled = this.sizeCheckBox.Checked;
			this.widthComboBox.Enabled = this.sizeCheckBox.Checked;
			this.depthComboBox.Enabled = this.sizeCheckBox.Checked;

			return;
		}
		//--------------------------------------------------------------------------------
		/// <summary>
		/// 保温を手動で設定するチェックボックスがクリックされた
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">イベントの引数</param>
		public void checkBoxInsulation_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// Both insulation fields follow the checkbox, so the type is locked along with the
			// thickness when insulation is off.
			this.insulationThicknessComboBox.Enabled = this.insulationCheckBox.Checked;
			// 保温種類
			this.insulationTypeComboBox.Enabled = this.insulationCheckBox.Checked;
			
			return;
		}
	}
}
