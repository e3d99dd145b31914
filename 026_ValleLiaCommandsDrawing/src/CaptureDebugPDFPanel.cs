/*
 * Two Windows Forms panels that load their settings from the shared Parameters store and save them
 * back. The PDF debug panel maps check boxes, combo boxes and a DPI text box onto typed
 * properties, and keeps the font-embedding option in step with the text-as-geometry option. The
 * resolution panel turns a track bar position into a DPI value that is a multiple of InitDPI. Each
 * panel expects AcquireParameters to fill its controls before use and UpdateParameters to persist
 * them under the same keys.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System.IO.Compression;
using System.Xml.Serialization;
using ValleLia.Entities.Drawing;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;


namespace ValleLia.Commands.Drawing
{
	public class CaptureDebugPDFPanel : UserControl, ICommandChildPanel
	{

		private CheckBox ttfTextAsGeometryCheckBox;
		private CheckBox embededTTFCheckBox;
		private TextBoxWithHeadline dpiTextBox;
		private PictureBox pictureBox1;
		private CheckBox openAfterSaveCheckBox;
		private CheckBox paintCheckBox;
		private PictureBox pictureBox2;
		private CheckBox layerCheckBox;
		private ComboBoxWithHeadline versionComboBox;
		private ComboBoxWithHeadline divideComboBox;
		private System.ComponentModel.Container components;

        public CaptureDebugPDFPanel()
		{
            // If InitializeComponent or filling the lists throws, the finally block disposes the
            // partly built control before the exception leaves the constructor.
            bool creationOK = false;
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();

                Text = "PDFデバッグ";

                // The saved version is restored through PdfVersion by matching this text, so the
                // default "PDF v1.5" in AcquireParameters must equal one of these entries.
                versionComboBox.Items.Add("PDF v1.0");
                versionComboBox.Items.Add("PDF v1.1");
                versionComboBox.Items.Add("PDF v1.2");
                versionComboBox.Items.Add("PDF v1.3");
                versionComboBox.Items.Add("PDF v1.4");
                versionComboBox.Items.Add("PDF v1.5");
                versionComboBox.Items.Add("PDF v1.6");

                // These five entries hold indexes 0 to 4, which DivideLevel exposes as 1 to 5.
                divideComboBox.Items.Add("粗い");
                divideComboBox.Items.Add("やや粗い");
                divideComboBox.Items.Add("普通");
                divideComboBox.Items.Add("やや綺麗");
                divideComboBox.Items.Add("綺麗");

                creationOK = true;
            }
            finally
            {
                if (creationOK == false)
                {
                    Dispose(true);
                }
            }
		}


		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing )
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
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容は、
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureDebugPDFPanel));
			this.ttfTextAsGeometryCheckBox = new System.Windows.Forms.CheckBox();
			this.embededTTFCheckBox = new System.Windows.Forms.CheckBox();
			this.dpiTextBox = new TextBoxWithHeadline();
			this.pictureBox1 = new PictureBox();
			this.openAfterSaveCheckBox = new System.Windows.Forms.CheckBox();
			this.paintCheckBox = new System.Windows.Forms.CheckBox();
			this.pictureBox2 = new PictureBox();
			this.layerCheckBox = new System.Windows.Forms.CheckBox();
			this.versionComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.divideComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// ttfTextAsGeometryCheckBox
			// 
			resources.ApplyResources(this.ttfTextAsGeometryCheckBox, "ttfTextAsGeometryCheckBox");
			this.ttfTextAsGeometryCheckBox.Name = "ttfTextAsGeometryCheckBox";
			this.ttfTextAsGeometryCheckBox.UseVisualStyleBackColor = true;
			this.ttfTextAsGeometryCheckBox.CheckedChanged += new System.EventHandler(this.TTFTextAsGeometryCheckBox_CheckedChanged);
			// 
			// embededTTFCheckBox
			// 
			resources.ApplyResources(this.embededTTFCheckBox, "embededTTFCheckBox");
			this.embededTTFCheckBox.Name = "embededTTFCheckBox";
			this.embededTTFCheckBox.UseVisualStyleBackColor = true;
			this.embededTTFCheckBox.CheckedChanged += new System.EventHandler(this.EmbededTTFCheckBox_CheckedChanged);
			// 
			// dpiTextBox
			// 
			resources.ApplyResources(this.dpiTextBox, "dpiTextBox");
			this.dpiTextBox.Name = "dpiTextBox";
			this.dpiTextBox.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedShort;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// openAfterSaveCheckBox
			// 
			resources.ApplyResources(this.openAfterSaveCheckBox, "openAfterSaveCheckBox");
			this.openAfterSaveCheckBox.Name = "openAfterSaveCheckBox";
			this.openAfterSaveCheckBox.UseVisualStyleBackColor = true;
			// 
			// paintCheckBox
			// 
			resources.ApplyResources(this.paintCheckBox, "paintCheckBox");
			this.paintCheckBox.Name = "paintCheckBox";
			this.paintCheckBox.UseVisualStyleBackColor = true;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// layerCheckBox
			// 
			resources.ApplyResources(this.layerCheckBox, "layerCheckBox");
			this.layerCheckBox.Name = "layerCheckBox";
			this.layerCheckBox.UseVisualStyleBackColor = true;
			// 
			// versionComboBox
			// 
			resources.ApplyResources(this.versionComboBox, "versionComboBox");
			this.versionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.versionComboBox.Name = "versionComboBox";
			// 
			// divideComboBox
			// 
			resources.ApplyResources(this.divideComboBox, "divideComboBox");
			this.divideComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.divideComboBox.Name = "divideComboBox";
			// 
			// CaptureDebugPDFPanel
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.divideComboBox);
			this.Controls.Add(this.versionComboBox);
			this.Controls.Add(this.layerCheckBox);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.paintCheckBox);
			this.Controls.Add(this.openAfterSaveCheckBox);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.dpiTextBox);
			this.Controls.Add(this.embededTTFCheckBox);
			this.Controls.Add(this.ttfTextAsGeometryCheckBox);
			this.Name = "CaptureDebugPDFPanel";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public string PdfVersion
		{
			get
			{
				return this.versionComboBox.Text;
			}
			set
			{
				this.versionComboBox.Text = value;
			}
		}

		/// <summary>
		/// Shifts the zero-based index by one, so the default level 2 selects the second entry.
		/// With nothing selected the getter returns 0, and a stored value must lie between 1 and 5
		/// to name an entry.
		/// </summary>
		public int DivideLevel
		{
			get
			{
				return this.divideComboBox.SelectedIndex+1;
			}
			set
			{
				this.divideComboBox.SelectedIndex = value-1;
			}
		}

		public bool IsOpenAfterSave
		{
			get
			{
				return this.openAfterSaveCheckBox.Checked;
			}
			set
			{
				this.openAfterSaveCheckBox.Checked = value;
			}
		}

		public bool IsTTFTextAsGeometry
		{
			get
			{
				return this.ttfTextAsGeometryCheckBox.Checked;
			}
			set
			{
				this.ttfTextAsGeometryCheckBox.Checked = value;
			}
		}

		public bool IsEmbededTTF
		{
			get
			{
				return this.embededTTFCheckBox.Checked;
			}
			set
			{
				this.embededTTFCheckBox.Checked = value;
			}
		}

		public bool IsExportPaint
		{
			get
			{
				return this.paintCheckBox.Checked;
			}
			set
			{
				this.paintCheckBox.Checked = value;
			}
		}

		public bool IsExportLayer
		{
			get
			{
				return this.layerCheckBox.Checked;
			}
			set
			{
				this.layerCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// The text box holds an unsigned short, so the value travels as an int through
		/// ValueInteger and is cast at each end.
		/// </summary>
		public ushort ImageDPI
		{
			get
			{
				return(ushort)this.dpiTextBox.ValueInteger;
			}
			set
			{
				this.dpiTextBox.ValueInteger = (int)value;
			}
		}

		#region ICommandChildPanel メンバ

		/// <summary>
		/// Each setting falls back to the default shown when its key is absent.
		/// </summary>
		public virtual void AcquireParameters()
		{
			const string initPdfVersion = "PDF v1.5";
			const int initDivideLevel = 2;
			PdfVersion = Parameters.GetString("ExportPDFDebug.PdfVersion",initPdfVersion);
			DivideLevel = Parameters.GetInt32("ExportPDFDebug.DivideLevel",initDivideLevel);
			IsOpenAfterSave = Parameters.GetBoolean("ExportPDFDebug.IsOpenAfterSave",false);
			IsTTFTextAsGeometry = Parameters.GetBoolean("ExportPDFDebug.TTFTextAsGeometry",true);
			IsEmbededTTF = Parameters.GetBoolean("ExportPDFDebug.EmbededTTF",false);
			IsExportPaint = Parameters.GetBoolean("ExportPDFDebug.ExportPaint",true);
			IsExportLayer = Parameters.GetBoolean("ExportPDFDebug.ExportLayer",true);
			ImageDPI = Parameters.GetUInt16("ExportPDFDebug.ImageDPI",400);
			// Setting Checked raises CheckedChanged only when the value changes. These explicit
			// calls make sure the embedding box's enabled state matches the loaded geometry option
			// even when nothing changed.
			EmbededTTFCheckBox_CheckedChanged(this,null);
			TTFTextAsGeometryCheckBox_CheckedChanged(this,null);
		}

		#endregion

		private void EmbededTTFCheckBox_CheckedChanged(object sender, EventArgs e)
		{
		}

		private void TTFTextAsGeometryCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Embedding fonts is only offered while text is not converted to geometry. For
			// example, loading TTFTextAsGeometry as true, its default, leaves the embedding box
			// disabled.
			embededTTFCheckBox.Enabled = !ttfTextAsGeometryCheckBox.Checked;
			EmbededTTFCheckBox_CheckedChanged(this,null);
		}

		/// <summary>
		/// The keys must match those read in AcquireParameters, or saved values will not come back
		/// on the next load.
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_String("ExportPDFDebug.PdfVersion", PdfVersion);
			Parameters.set_Int32("ExportPDFDebug.DivideLevel", DivideLevel);
			Parameters.set_Boolean("ExportPDFDebug.IsOpenAfterSave", IsOpenAfterSave);
			Parameters.set_Boolean("ExportPDFDebug.TTFTextAsGeometry", IsTTFTextAsGeometry);
			Parameters.set_Boolean("ExportPDFDebug.EmbededTTF", IsEmbededTTF);
			Parameters.set_Boolean("ExportPDFDebug.ExportPaint", IsExportPaint);
			Parameters.set_Boolean("ExportPDFDebug.ExportLayer", IsExportLayer);
			Parameters.set_UInt16("ExportPDFDebug.ImageDPI", ImageDPI);
		}
	}

	public class CaptureResolutionPanel : UserControl, ICommandChildPanel
	{
		private Label label2;
		private Label label1;
        private TrackBar ratioTrackBar;
		private Label label3;
		private Label resolutionLabel;
		private Label label4;
        private System.ComponentModel.Container components;
        /// <summary>
        /// The DPI step for each track bar position. The track bar runs from 1 to 20, so
        /// resolutions range from 50 to 1000 DPI.
        /// </summary>
        public const uint InitDPI = 50U;

		public CaptureResolutionPanel()
		{
            bool creationOK = false;
            try
            {
			    // この呼び出しは、Windows フォーム デザイナで必要です。
			    InitializeComponent();

                // DPI 対応
                DpiHelper.SetupDefaultFont(this);

                // 画面上で表示される文字列
			    Text = "解像度";

                creationOK = true;
            }
            finally
            {
                if (creationOK == false)
                {
                    Dispose(true);
                }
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


		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容は、
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureResolutionPanel));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.ratioTrackBar = new System.Windows.Forms.TrackBar();
			this.label3 = new System.Windows.Forms.Label();
			this.resolutionLabel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.ratioTrackBar)).BeginInit();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ratioTrackBar
			// 
			resources.ApplyResources(this.ratioTrackBar, "ratioTrackBar");
			this.ratioTrackBar.Maximum = 20;
			this.ratioTrackBar.Minimum = 1;
			this.ratioTrackBar.Name = "ratioTrackBar";
			this.ratioTrackBar.Value = 1;
            this.ratioTrackBar.ValueChanged += new System.EventHandler(this.RatioTrackBar_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// resolutionLabel
			// 
			resources.ApplyResources(this.resolutionLabel, "resolutionLabel");
			this.resolutionLabel.Name = "resolutionLabel";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// CaptureResolutionPanel
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label4);
			this.Controls.Add(this.resolutionLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ratioTrackBar);
			this.Name = "CaptureResolutionPanel";
			((System.ComponentModel.ISupportInitialize)(this.ratioTrackBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


        public int ResolutionRatio
        {
            get
            {
                return ratioTrackBar.Value;
            }
            set
            {
                ratioTrackBar.Value = value;
            }
        }

        // 取得する分解能を結果として返す
        public uint GetResolution()
        {
            // Multiplies the track bar position by InitDPI; position 3 gives 3 × 50 = 150.
            return(uint)(ratioTrackBar.Value * InitDPI);
        }


		#region ICommandChildPanel メンバ

		public virtual void AcquireParameters()
		{
			// The stored value is a ratio, not a DPI, and must lie within the track bar's range of
			// 1 to 20.
			ratioTrackBar.Value = (int)Parameters.GetUInt32("CmdPanel.Drawing.CaptureResolutionPanel.ResolutionRatio",1U);
			// The label is set here as well because ValueChanged does not fire when the loaded
			// ratio equals the current value, such as the default 1.
			uint resolution = (uint)(ratioTrackBar.Value * InitDPI);
			resolutionLabel.Text = resolution.ToString();
		}

		#endregion

        private void RatioTrackBar_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the label showing the DPI for the current position; moving to 4 shows 200.
            uint resolution = GetResolution();
            resolutionLabel.Text = resolution.ToString();
        }

        public virtual void UpdateParameters()
        {
            // Only the ratio is saved, and the DPI is computed again from it on the next load.
            Parameters.set_UInt32("CmdPanel.Drawing.CaptureResolutionPanel.ResolutionRatio", (uint)ratioTrackBar.Value);
        }
	}
}
