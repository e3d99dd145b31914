/*
 * Keeps a set of lighting, material and transparency settings of the shading panel's document in
 * step with paired track bars and value boxes, and writes every edit straight back to the
 * document. The constructor builds the controls, then InitializeControls copies the current
 * Settings into them while the init flag is set. Each track bar and its value box have a pair of
 * ValueChanged handlers that copy one into the other and stop as soon as both agree, so a change
 * ends in a single UpdateShadingPanel call. UpdateShadingPanel reads every value box and radio
 * button, stores them all in Settings and asks the panel to redraw. Nothing is buffered, so edits
 * take effect at once and closing the dialog does not undo them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Drawing;

namespace ValleLia.Shading
{
	/// <summary>
	/// Zusammenfassung für ShadingLightSettingDialog.
	/// </summary>
	public class ShadingLightSettingDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// These two radio buttons, the ambient, diffuse, specular and sharpness controls and the
        /// edgeAmbient and lineAmbient controls below make up the first light group, whose values
        /// go to and come from Settings.OtherMaterial.
        /// </summary>
        private System.Windows.Forms.RadioButton lineLightTypeRadioButton;
        private System.Windows.Forms.RadioButton pointLightTypeRadioButton;
        private System.Windows.Forms.TrackBar ambientTrackBar;
        /// <summary>
        /// Although the name ends in NumericUpDown, this field and its siblings are ValueBox
        /// controls set to the integer up-down style with a maximum of 100, which matches the
        /// 0..100 range of the paired track bar.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox ambientNumericUpDown;
        private System.Windows.Forms.Label ambientLabel;
        private System.Windows.Forms.Label diffuseLabel;
        private ValleLia.Forms.Controls.ValueBox diffuseNumericUpDown;
        private System.Windows.Forms.TrackBar diffuseTrackBar;
        private ValleLia.Forms.Controls.ValueBox specularNumericUpDown;
        private System.Windows.Forms.TrackBar specularTrackBar;
        private System.Windows.Forms.Label specularSharpnessLabel;
        private ValleLia.Forms.Controls.ValueBox specularSharpnessNumericUpDown;
        private System.Windows.Forms.TrackBar specularSharpnessTrackBar;
        /// <summary>
        /// Holds the OtherMaterial controls, so its two radio buttons form one exclusive group.
        /// </summary>
        private System.Windows.Forms.GroupBox lightGroupBox;
        private System.Windows.Forms.TrackBar edgeAmbientTrackBar;
        private System.Windows.Forms.Label edgeAmbientLabel;
        private ValleLia.Forms.Controls.ValueBox edgeAmbientNumericUpDown;
        /// <summary>
        /// Holds the five alpha controls, which are written straight onto Settings rather than onto
        /// a material.
        /// </summary>
        private System.Windows.Forms.GroupBox alphaGroupBox;
        private System.Windows.Forms.TrackBar alphaOfInsulationWrapTrackBar;
        private System.Windows.Forms.Label alphaOfInsulationWrapLabel;
        private ValleLia.Forms.Controls.ValueBox alphaOfInsulationWrapNumericUpDown;
        private System.Windows.Forms.TrackBar alphaOfResistCoverTrackBar;
        private System.Windows.Forms.TrackBar alpha3TrackBar;
        private System.Windows.Forms.TrackBar alpha2TrackBar;
        private System.Windows.Forms.Label alpha1Label;
        private System.Windows.Forms.TrackBar alpha1TrackBar;
        private System.Windows.Forms.Label alphaOfResistCoverLabel;
        private ValleLia.Forms.Controls.ValueBox alpha1NumericUpDown;
        private ValleLia.Forms.Controls.ValueBox alphaOfResistCoverNumericUpDown;
        private ValleLia.Forms.Controls.ValueBox alpha2NumericUpDown;
        private System.Windows.Forms.Label alpha3Label;
        private System.Windows.Forms.Label alpha2Label;
        private ValleLia.Forms.Controls.ValueBox alpha3NumericUpDown;
        /// <summary>
        /// Mirrors lightGroupBox control for control, but every value in it belongs to
        /// Settings.ArchitectureMaterial.
        /// </summary>
        private System.Windows.Forms.GroupBox light2GroupBox;
        private System.Windows.Forms.TrackBar edgeAmbient2TrackBar;
        private System.Windows.Forms.Label edgeAmbient2Label;
        private ValleLia.Forms.Controls.ValueBox edgeAmbient2NumericUpDown;
        private System.Windows.Forms.TrackBar specularSharpness2TrackBar;
        private System.Windows.Forms.TrackBar specular2TrackBar;
        private System.Windows.Forms.TrackBar diffuse2TrackBar;
        private System.Windows.Forms.Label ambient2Label;
        private System.Windows.Forms.RadioButton lineLightType2RadioButton;
        private System.Windows.Forms.TrackBar ambient2TrackBar;
        private System.Windows.Forms.RadioButton pointLightType2RadioButton;
        private System.Windows.Forms.Label specularSharpness2Label;
        private ValleLia.Forms.Controls.ValueBox ambient2NumericUpDown;
        private ValleLia.Forms.Controls.ValueBox specularSharpness2NumericUpDown;
        private ValleLia.Forms.Controls.ValueBox diffuse2NumericUpDown;
        private System.Windows.Forms.Label specular2Label;
        private System.Windows.Forms.Label diffuse2Label;
        private ValleLia.Forms.Controls.ValueBox specular2NumericUpDown;
        private System.Windows.Forms.TrackBar lineAmbientTrackBar;
        private System.Windows.Forms.Label lineAmbientLabel;
        private ValleLia.Forms.Controls.ValueBox lineAmbientNumericUpDown;
        private System.Windows.Forms.TrackBar lineAmbient2TrackBar;
        private System.Windows.Forms.Label lineAmbient2Label;
        private ValleLia.Forms.Controls.ValueBox lineAmbient2NumericUpDown;
        /// <summary>
        /// ControlBox is turned off for this form, so it has no title-bar close box and this button
        /// is its own way to close.
        /// </summary>
        private System.Windows.Forms.Button closeButton;
        /// <summary>
        /// The light position boxes and their track bars share ranges: elevation -90..90, direction
        /// -180..180 and distance 0..1000000.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox lightElevationValueBox;
        /// <summary>
        /// Holds the absolute/relative radio pair together with the three light position pairs, so
        /// absolute and relative exclude each other.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton relativeRadioButton;
        private System.Windows.Forms.RadioButton absoluteRadioButton;
        private ValleLia.Forms.Controls.ValueBox lightDirectionValueBox;
        private ValleLia.Forms.Controls.ValueBox lightDistanceValueBox;
        private System.Windows.Forms.Label specularLabel;
        private System.Windows.Forms.TrackBar lightDistanceTrackBar;
        private System.Windows.Forms.TrackBar lightDirectionTrackBar;
        private System.Windows.Forms.TrackBar lightElevationTrackBar;
		/// <summary>
		/// A dropdown ValueBox of type double that is filled with four preset items from the
		/// resources. It has no track bar partner, so no sync handler pair exists for it.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox renderPerforatedDistanceValueBox;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// The only link to the document. Every read and write goes through
        /// shadingPanel.ShadingDocument.Settings at the moment of the call, and the panel is asked
        /// to redraw after every write.
        /// </summary>
        private ShadingPanel shadingPanel;

        /// <summary>
        /// Geändert durch die Funktion
        /// </summary>
        private bool init = false;

        /// <summary>
        /// Stores the panel, builds and wires the controls, then loads the current settings into
        /// them, in that order.
        /// </summary>
        public ShadingLightSettingDialog(ShadingPanel shadingPanel)
		{
            // Assigned first because InitializeControls reads every starting value through this
            // panel.
            this.shadingPanel = shadingPanel;
            // Creates the controls and hooks up their handlers. It has to run before
            // InitializeControls, which assigns into those controls.
            InitializeComponent();
			InitializeControls();
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// disposing is true only for an explicit Dispose call, and that is the only case in
			// which managed members are released.
			if( disposing )
			{
				if (components != null)
				{
					// Releases the designer component container when one exists.
					components.Dispose();
				}
			}
			// The base Form disposal also releases the child controls that InitializeComponent
			// added.
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingLightSettingDialog));
            this.lineLightTypeRadioButton = new System.Windows.Forms.RadioButton();
            this.pointLightTypeRadioButton = new System.Windows.Forms.RadioButton();
            this.ambientTrackBar = new System.Windows.Forms.TrackBar();
            this.ambientLabel = new System.Windows.Forms.Label();
            this.diffuseLabel = new System.Windows.Forms.Label();
            this.diffuseTrackBar = new System.Windows.Forms.TrackBar();
            this.specularTrackBar = new System.Windows.Forms.TrackBar();
            this.specularSharpnessLabel = new System.Windows.Forms.Label();
            this.specularSharpnessTrackBar = new System.Windows.Forms.TrackBar();
            this.lightGroupBox = new System.Windows.Forms.GroupBox();
            this.lineAmbientTrackBar = new System.Windows.Forms.TrackBar();
            this.lineAmbientLabel = new System.Windows.Forms.Label();
            this.edgeAmbientTrackBar = new System.Windows.Forms.TrackBar();
            this.lineAmbientNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.edgeAmbientLabel = new System.Windows.Forms.Label();
            this.edgeAmbientNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.ambientNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.specularSharpnessNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.diffuseNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.specularLabel = new System.Windows.Forms.Label();
            this.specularNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.alphaGroupBox = new System.Windows.Forms.GroupBox();
            this.alphaOfInsulationWrapTrackBar = new System.Windows.Forms.TrackBar();
            this.alphaOfInsulationWrapLabel = new System.Windows.Forms.Label();
            this.alphaOfInsulationWrapNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.alphaOfResistCoverTrackBar = new System.Windows.Forms.TrackBar();
            this.alpha3TrackBar = new System.Windows.Forms.TrackBar();
            this.alpha2TrackBar = new System.Windows.Forms.TrackBar();
            this.alpha1Label = new System.Windows.Forms.Label();
            this.alpha1TrackBar = new System.Windows.Forms.TrackBar();
            this.alphaOfResistCoverLabel = new System.Windows.Forms.Label();
            this.alpha1NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.alphaOfResistCoverNumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.alpha2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.alpha3Label = new System.Windows.Forms.Label();
            this.alpha2Label = new System.Windows.Forms.Label();
            this.alpha3NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.light2GroupBox = new System.Windows.Forms.GroupBox();
            this.lineAmbient2TrackBar = new System.Windows.Forms.TrackBar();
            this.edgeAmbient2TrackBar = new System.Windows.Forms.TrackBar();
            this.lineAmbient2Label = new System.Windows.Forms.Label();
            this.lineAmbient2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.edgeAmbient2Label = new System.Windows.Forms.Label();
            this.edgeAmbient2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.specularSharpness2TrackBar = new System.Windows.Forms.TrackBar();
            this.specular2TrackBar = new System.Windows.Forms.TrackBar();
            this.diffuse2TrackBar = new System.Windows.Forms.TrackBar();
            this.ambient2Label = new System.Windows.Forms.Label();
            this.lineLightType2RadioButton = new System.Windows.Forms.RadioButton();
            this.ambient2TrackBar = new System.Windows.Forms.TrackBar();
            this.pointLightType2RadioButton = new System.Windows.Forms.RadioButton();
            this.specularSharpness2Label = new System.Windows.Forms.Label();
            this.ambient2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.specularSharpness2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.diffuse2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.specular2Label = new System.Windows.Forms.Label();
            this.diffuse2Label = new System.Windows.Forms.Label();
            this.specular2NumericUpDown = new ValleLia.Forms.Controls.ValueBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lightDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.lightDirectionValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.relativeRadioButton = new System.Windows.Forms.RadioButton();
            this.absoluteRadioButton = new System.Windows.Forms.RadioButton();
            this.lightElevationValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.lightDistanceTrackBar = new System.Windows.Forms.TrackBar();
            this.lightDirectionTrackBar = new System.Windows.Forms.TrackBar();
            this.lightElevationTrackBar = new System.Windows.Forms.TrackBar();
            this.renderPerforatedDistanceValueBox = new ValleLia.Forms.Controls.ValueBox();
            ((System.ComponentModel.ISupportInitialize)(this.ambientTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diffuseTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularSharpnessTrackBar)).BeginInit();
            this.lightGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAmbientTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edgeAmbientTrackBar)).BeginInit();
            this.alphaGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alphaOfInsulationWrapTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alphaOfResistCoverTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha3TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha1TrackBar)).BeginInit();
            this.light2GroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAmbient2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edgeAmbient2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularSharpness2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.specular2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diffuse2TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ambient2TrackBar)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lightDistanceTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightDirectionTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightElevationTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // lineLightTypeRadioButton
            // 
            resources.ApplyResources(this.lineLightTypeRadioButton, "lineLightTypeRadioButton");
            this.lineLightTypeRadioButton.Name = "lineLightTypeRadioButton";
            this.lineLightTypeRadioButton.UseVisualStyleBackColor = true;
            this.lineLightTypeRadioButton.CheckedChanged += new System.EventHandler(this.LineLightTypeRadioButton_CheckedChanged);
            // 
            // pointLightTypeRadioButton
            // 
            resources.ApplyResources(this.pointLightTypeRadioButton, "pointLightTypeRadioButton");
            this.pointLightTypeRadioButton.Checked = true;
            this.pointLightTypeRadioButton.Name = "pointLightTypeRadioButton";
            this.pointLightTypeRadioButton.TabStop = true;
            this.pointLightTypeRadioButton.UseVisualStyleBackColor = true;
            // 
            // ambientTrackBar
            // 
            resources.ApplyResources(this.ambientTrackBar, "ambientTrackBar");
            this.ambientTrackBar.Maximum = 100;
            this.ambientTrackBar.Name = "ambientTrackBar";
            this.ambientTrackBar.TickFrequency = 10;
            this.ambientTrackBar.ValueChanged += new System.EventHandler(this.AmbientTrackBar_ValueChanged);
            // 
            // ambientLabel
            // 
            resources.ApplyResources(this.ambientLabel, "ambientLabel");
            this.ambientLabel.Name = "ambientLabel";
            // 
            // diffuseLabel
            // 
            resources.ApplyResources(this.diffuseLabel, "diffuseLabel");
            this.diffuseLabel.Name = "diffuseLabel";
            // 
            // diffuseTrackBar
            // 
            resources.ApplyResources(this.diffuseTrackBar, "diffuseTrackBar");
            this.diffuseTrackBar.Maximum = 100;
            this.diffuseTrackBar.Name = "diffuseTrackBar";
            this.diffuseTrackBar.TickFrequency = 10;
            this.diffuseTrackBar.ValueChanged += new System.EventHandler(this.DiffuseTrackBar_ValueChanged);
            // 
            // specularTrackBar
            // 
            resources.ApplyResources(this.specularTrackBar, "specularTrackBar");
            this.specularTrackBar.Maximum = 100;
            this.specularTrackBar.Name = "specularTrackBar";
            this.specularTrackBar.TickFrequency = 10;
            this.specularTrackBar.ValueChanged += new System.EventHandler(this.SpecularTrackBar_ValueChanged);
            // 
            // specularSharpnessLabel
            // 
            resources.ApplyResources(this.specularSharpnessLabel, "specularSharpnessLabel");
            this.specularSharpnessLabel.Name = "specularSharpnessLabel";
            // 
            // specularSharpnessTrackBar
            // 
            resources.ApplyResources(this.specularSharpnessTrackBar, "specularSharpnessTrackBar");
            this.specularSharpnessTrackBar.Maximum = 100;
            this.specularSharpnessTrackBar.Name = "specularSharpnessTrackBar";
            this.specularSharpnessTrackBar.TickFrequency = 10;
            this.specularSharpnessTrackBar.ValueChanged += new System.EventHandler(this.SpecularSharpnessTrackBar_ValueChanged);
            // 
            // lightGroupBox
            // 
            resources.ApplyResources(this.lightGroupBox, "lightGroupBox");
            this.lightGroupBox.Controls.Add(this.lineAmbientTrackBar);
            this.lightGroupBox.Controls.Add(this.lineAmbientLabel);
            this.lightGroupBox.Controls.Add(this.edgeAmbientTrackBar);
            this.lightGroupBox.Controls.Add(this.lineAmbientNumericUpDown);
            this.lightGroupBox.Controls.Add(this.edgeAmbientLabel);
            this.lightGroupBox.Controls.Add(this.edgeAmbientNumericUpDown);
            this.lightGroupBox.Controls.Add(this.specularSharpnessTrackBar);
            this.lightGroupBox.Controls.Add(this.specularTrackBar);
            this.lightGroupBox.Controls.Add(this.diffuseTrackBar);
            this.lightGroupBox.Controls.Add(this.ambientLabel);
            this.lightGroupBox.Controls.Add(this.lineLightTypeRadioButton);
            this.lightGroupBox.Controls.Add(this.ambientTrackBar);
            this.lightGroupBox.Controls.Add(this.pointLightTypeRadioButton);
            this.lightGroupBox.Controls.Add(this.specularSharpnessLabel);
            this.lightGroupBox.Controls.Add(this.ambientNumericUpDown);
            this.lightGroupBox.Controls.Add(this.specularSharpnessNumericUpDown);
            this.lightGroupBox.Controls.Add(this.diffuseNumericUpDown);
            this.lightGroupBox.Controls.Add(this.specularLabel);
            this.lightGroupBox.Controls.Add(this.diffuseLabel);
            this.lightGroupBox.Controls.Add(this.specularNumericUpDown);
            this.lightGroupBox.Name = "lightGroupBox";
            this.lightGroupBox.TabStop = false;
            // 
            // lineAmbientTrackBar
            // 
            resources.ApplyResources(this.lineAmbientTrackBar, "lineAmbientTrackBar");
            this.lineAmbientTrackBar.Maximum = 100;
            this.lineAmbientTrackBar.Name = "lineAmbientTrackBar";
            this.lineAmbientTrackBar.TickFrequency = 10;
            this.lineAmbientTrackBar.ValueChanged += new System.EventHandler(this.LineAmbientTrackBar_ValueChanged);
            // 
            // lineAmbientLabel
            // 
            resources.ApplyResources(this.lineAmbientLabel, "lineAmbientLabel");
            this.lineAmbientLabel.Name = "lineAmbientLabel";
            // 
            // edgeAmbientTrackBar
            // 
            resources.ApplyResources(this.edgeAmbientTrackBar, "edgeAmbientTrackBar");
            this.edgeAmbientTrackBar.Maximum = 100;
            this.edgeAmbientTrackBar.Name = "edgeAmbientTrackBar";
            this.edgeAmbientTrackBar.TickFrequency = 10;
            this.edgeAmbientTrackBar.ValueChanged += new System.EventHandler(this.EdgeAmbientTrackBar_ValueChanged);
            // 
            // lineAmbientNumericUpDown
            // 
            resources.ApplyResources(this.lineAmbientNumericUpDown, "lineAmbientNumericUpDown");
            this.lineAmbientNumericUpDown.Name = "lineAmbientNumericUpDown";
            this.lineAmbientNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.lineAmbientNumericUpDown.UpDownMaximum = 100;
            this.lineAmbientNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.lineAmbientNumericUpDown.ValueChanged += new System.EventHandler(this.LineAmbientNumericUpDown_ValueChanged);
            // 
            // edgeAmbientLabel
            // 
            resources.ApplyResources(this.edgeAmbientLabel, "edgeAmbientLabel");
            this.edgeAmbientLabel.Name = "edgeAmbientLabel";
            // 
            // edgeAmbientNumericUpDown
            // 
            resources.ApplyResources(this.edgeAmbientNumericUpDown, "edgeAmbientNumericUpDown");
            this.edgeAmbientNumericUpDown.Name = "edgeAmbientNumericUpDown";
            this.edgeAmbientNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.edgeAmbientNumericUpDown.UpDownMaximum = 100;
            this.edgeAmbientNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.edgeAmbientNumericUpDown.ValueChanged += new System.EventHandler(this.EdgeAmbientNumericUpDown_ValueChanged);
            // 
            // ambientNumericUpDown
            // 
            resources.ApplyResources(this.ambientNumericUpDown, "ambientNumericUpDown");
            this.ambientNumericUpDown.Name = "ambientNumericUpDown";
            this.ambientNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.ambientNumericUpDown.UpDownMaximum = 100;
            this.ambientNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.ambientNumericUpDown.ValueChanged += new System.EventHandler(this.AmbientNumericUpDown_ValueChanged);
            // 
            // specularSharpnessNumericUpDown
            // 
            resources.ApplyResources(this.specularSharpnessNumericUpDown, "specularSharpnessNumericUpDown");
            this.specularSharpnessNumericUpDown.Name = "specularSharpnessNumericUpDown";
            this.specularSharpnessNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.specularSharpnessNumericUpDown.UpDownMaximum = 100;
            this.specularSharpnessNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.specularSharpnessNumericUpDown.ValueChanged += new System.EventHandler(this.SpecularSharpnessNumericUpDown_ValueChanged);
            // 
            // diffuseNumericUpDown
            // 
            resources.ApplyResources(this.diffuseNumericUpDown, "diffuseNumericUpDown");
            this.diffuseNumericUpDown.Name = "diffuseNumericUpDown";
            this.diffuseNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.diffuseNumericUpDown.UpDownMaximum = 100;
            this.diffuseNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.diffuseNumericUpDown.ValueChanged += new System.EventHandler(this.DiffuseNumericUpDown_ValueChanged);
            // 
            // specularLabel
            // 
            resources.ApplyResources(this.specularLabel, "specularLabel");
            this.specularLabel.Name = "specularLabel";
            // 
            // specularNumericUpDown
            // 
            resources.ApplyResources(this.specularNumericUpDown, "specularNumericUpDown");
            this.specularNumericUpDown.Name = "specularNumericUpDown";
            this.specularNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.specularNumericUpDown.UpDownMaximum = 100;
            this.specularNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.specularNumericUpDown.ValueChanged += new System.EventHandler(this.SpecularNumericUpDown_ValueChanged);
            // 
            // alphaGroupBox
            // 
            resources.ApplyResources(this.alphaGroupBox, "alphaGroupBox");
            this.alphaGroupBox.Controls.Add(this.alphaOfInsulationWrapTrackBar);
            this.alphaGroupBox.Controls.Add(this.alphaOfInsulationWrapLabel);
            this.alphaGroupBox.Controls.Add(this.alphaOfInsulationWrapNumericUpDown);
            this.alphaGroupBox.Controls.Add(this.alphaOfResistCoverTrackBar);
            this.alphaGroupBox.Controls.Add(this.alpha3TrackBar);
            this.alphaGroupBox.Controls.Add(this.alpha2TrackBar);
            this.alphaGroupBox.Controls.Add(this.alpha1Label);
            this.alphaGroupBox.Controls.Add(this.alpha1TrackBar);
            this.alphaGroupBox.Controls.Add(this.alphaOfResistCoverLabel);
            this.alphaGroupBox.Controls.Add(this.alpha1NumericUpDown);
            this.alphaGroupBox.Controls.Add(this.alphaOfResistCoverNumericUpDown);
            this.alphaGroupBox.Controls.Add(this.alpha2NumericUpDown);
            this.alphaGroupBox.Controls.Add(this.alpha3Label);
            this.alphaGroupBox.Controls.Add(this.alpha2Label);
            this.alphaGroupBox.Controls.Add(this.alpha3NumericUpDown);
            this.alphaGroupBox.Name = "alphaGroupBox";
            this.alphaGroupBox.TabStop = false;
            // 
            // alphaOfInsulationWrapTrackBar
            // 
            resources.ApplyResources(this.alphaOfInsulationWrapTrackBar, "alphaOfInsulationWrapTrackBar");
            this.alphaOfInsulationWrapTrackBar.Maximum = 100;
            this.alphaOfInsulationWrapTrackBar.Name = "alphaOfInsulationWrapTrackBar";
            this.alphaOfInsulationWrapTrackBar.TickFrequency = 10;
            this.alphaOfInsulationWrapTrackBar.ValueChanged += new System.EventHandler(this.AlphaOfInsulationWrapTrackBar_ValueChanged);
            // 
            // alphaOfInsulationWrapLabel
            // 
            resources.ApplyResources(this.alphaOfInsulationWrapLabel, "alphaOfInsulationWrapLabel");
            this.alphaOfInsulationWrapLabel.Name = "alphaOfInsulationWrapLabel";
            // 
            // alphaOfInsulationWrapNumericUpDown
            // 
            resources.ApplyResources(this.alphaOfInsulationWrapNumericUpDown, "alphaOfInsulationWrapNumericUpDown");
            this.alphaOfInsulationWrapNumericUpDown.Name = "alphaOfInsulationWrapNumericUpDown";
            this.alphaOfInsulationWrapNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.alphaOfInsulationWrapNumericUpDown.UpDownMaximum = 100;
            this.alphaOfInsulationWrapNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.alphaOfInsulationWrapNumericUpDown.ValueChanged += new System.EventHandler(this.AlphaOfInsulationWrapNumericUpDown_ValueChanged);
            // 
            // alphaOfResistCoverTrackBar
            // 
            resources.ApplyResources(this.alphaOfResistCoverTrackBar, "alphaOfResistCoverTrackBar");
            this.alphaOfResistCoverTrackBar.Maximum = 100;
            this.alphaOfResistCoverTrackBar.Name = "alphaOfResistCoverTrackBar";
            this.alphaOfResistCoverTrackBar.TickFrequency = 10;
            this.alphaOfResistCoverTrackBar.ValueChanged += new System.EventHandler(this.AlphaOfResistCoverTrackBar_ValueChanged);
            // 
            // alpha3TrackBar
            // 
            resources.ApplyResources(this.alpha3TrackBar, "alpha3TrackBar");
            this.alpha3TrackBar.Maximum = 100;
            this.alpha3TrackBar.Name = "alpha3TrackBar";
            this.alpha3TrackBar.TickFrequency = 10;
            this.alpha3TrackBar.ValueChanged += new System.EventHandler(this.Alpha3TrackBar_ValueChanged); 
            // 
            // alpha2TrackBar
            // 
            resources.ApplyResources(this.alpha2TrackBar, "alpha2TrackBar");
            this.alpha2TrackBar.Maximum = 100;
            this.alpha2TrackBar.Name = "alpha2TrackBar";
            this.alpha2TrackBar.TickFrequency = 10;
            this.alpha2TrackBar.ValueChanged += new System.EventHandler(this.Alpha2TrackBar_ValueChanged);
            // 
            // alpha1Label
            // 
            resources.ApplyResources(this.alpha1Label, "alpha1Label");
            this.alpha1Label.Name = "alpha1Label";
            // 
            // alpha1TrackBar
            // 
            resources.ApplyResources(this.alpha1TrackBar, "alpha1TrackBar");
            this.alpha1TrackBar.Maximum = 100;
            this.alpha1TrackBar.Name = "alpha1TrackBar";
            this.alpha1TrackBar.TickFrequency = 10;
            this.alpha1TrackBar.ValueChanged += new System.EventHandler(this.Alpha1TrackBar_ValueChanged);
            // 
            // alphaOfResistCoverLabel
            // 
            resources.ApplyResources(this.alphaOfResistCoverLabel, "alphaOfResistCoverLabel");
            this.alphaOfResistCoverLabel.Name = "alphaOfResistCoverLabel";
            // 
            // alpha1NumericUpDown
            // 
            resources.ApplyResources(this.alpha1NumericUpDown, "alpha1NumericUpDown");
            this.alpha1NumericUpDown.Name = "alpha1NumericUpDown";
            this.alpha1NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.alpha1NumericUpDown.UpDownMaximum = 100;
            this.alpha1NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.alpha1NumericUpDown.ValueChanged += new System.EventHandler(this.Alpha1NumericUpDown_ValueChanged);
            // 
            // alphaOfResistCoverNumericUpDown
            // 
            resources.ApplyResources(this.alphaOfResistCoverNumericUpDown, "alphaOfResistCoverNumericUpDown");
            this.alphaOfResistCoverNumericUpDown.Name = "alphaOfResistCoverNumericUpDown";
            this.alphaOfResistCoverNumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.alphaOfResistCoverNumericUpDown.UpDownMaximum = 100;
            this.alphaOfResistCoverNumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.alphaOfResistCoverNumericUpDown.ValueChanged += new System.EventHandler(this.AlphaOfResistCoverNumericUpDown_ValueChanged);
            // 
            // alpha2NumericUpDown
            // 
            resources.ApplyResources(this.alpha2NumericUpDown, "alpha2NumericUpDown");
            this.alpha2NumericUpDown.Name = "alpha2NumericUpDown";
            this.alpha2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.alpha2NumericUpDown.UpDownMaximum = 100;
            this.alpha2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.alpha2NumericUpDown.ValueChanged += new System.EventHandler(this.Alpha2NumericUpDown_ValueChanged);
            // 
            // alpha3Label
            // 
            resources.ApplyResources(this.alpha3Label, "alpha3Label");
            this.alpha3Label.Name = "alpha3Label";
            // 
            // alpha2Label
            // 
            resources.ApplyResources(this.alpha2Label, "alpha2Label");
            this.alpha2Label.Name = "alpha2Label";
            // 
            // alpha3NumericUpDown
            // 
            resources.ApplyResources(this.alpha3NumericUpDown, "alpha3NumericUpDown");
            this.alpha3NumericUpDown.Name = "alpha3NumericUpDown";
            this.alpha3NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.alpha3NumericUpDown.UpDownMaximum = 100;
            this.alpha3NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.alpha3NumericUpDown.ValueChanged += new System.EventHandler(this.Alpha3NumericUpDown_ValueChanged);
            // 
            // light2GroupBox
            // 
            resources.ApplyResources(this.light2GroupBox, "light2GroupBox");
            this.light2GroupBox.Controls.Add(this.lineAmbient2TrackBar);
            this.light2GroupBox.Controls.Add(this.edgeAmbient2TrackBar);
            this.light2GroupBox.Controls.Add(this.lineAmbient2Label);
            this.light2GroupBox.Controls.Add(this.lineAmbient2NumericUpDown);
            this.light2GroupBox.Controls.Add(this.edgeAmbient2Label);
            this.light2GroupBox.Controls.Add(this.edgeAmbient2NumericUpDown);
            this.light2GroupBox.Controls.Add(this.specularSharpness2TrackBar);
            this.light2GroupBox.Controls.Add(this.specular2TrackBar);
            this.light2GroupBox.Controls.Add(this.diffuse2TrackBar);
            this.light2GroupBox.Controls.Add(this.ambient2Label);
            this.light2GroupBox.Controls.Add(this.lineLightType2RadioButton);
            this.light2GroupBox.Controls.Add(this.ambient2TrackBar);
            this.light2GroupBox.Controls.Add(this.pointLightType2RadioButton);
            this.light2GroupBox.Controls.Add(this.specularSharpness2Label);
            this.light2GroupBox.Controls.Add(this.ambient2NumericUpDown);
            this.light2GroupBox.Controls.Add(this.specularSharpness2NumericUpDown);
            this.light2GroupBox.Controls.Add(this.diffuse2NumericUpDown);
            this.light2GroupBox.Controls.Add(this.specular2Label);
            this.light2GroupBox.Controls.Add(this.diffuse2Label);
            this.light2GroupBox.Controls.Add(this.specular2NumericUpDown);
            this.light2GroupBox.Name = "light2GroupBox";
            this.light2GroupBox.TabStop = false;
            // 
            // lineAmbient2TrackBar
            // 
            resources.ApplyResources(this.lineAmbient2TrackBar, "lineAmbient2TrackBar");
            this.lineAmbient2TrackBar.Maximum = 100;
            this.lineAmbient2TrackBar.Name = "lineAmbient2TrackBar";
            this.lineAmbient2TrackBar.TickFrequency = 10;
            this.lineAmbient2TrackBar.ValueChanged += new System.EventHandler(this.LineAmbient2TrackBar_ValueChanged);
            // 
            // edgeAmbient2TrackBar
            // 
            resources.ApplyResources(this.edgeAmbient2TrackBar, "edgeAmbient2TrackBar");
            this.edgeAmbient2TrackBar.Maximum = 100;
            this.edgeAmbient2TrackBar.Name = "edgeAmbient2TrackBar";
            this.edgeAmbient2TrackBar.TickFrequency = 10;
            this.edgeAmbient2TrackBar.ValueChanged += new System.EventHandler(this.EdgeAmbient2TrackBar_ValueChanged);
            // 
            // lineAmbient2Label
            // 
            resources.ApplyResources(this.lineAmbient2Label, "lineAmbient2Label");
            this.lineAmbient2Label.Name = "lineAmbient2Label";
            // 
            // lineAmbient2NumericUpDown
            // 
            resources.ApplyResources(this.lineAmbient2NumericUpDown, "lineAmbient2NumericUpDown");
            this.lineAmbient2NumericUpDown.Name = "lineAmbient2NumericUpDown";
            this.lineAmbient2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.lineAmbient2NumericUpDown.UpDownMaximum = 100;
            this.lineAmbient2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.lineAmbient2NumericUpDown.ValueChanged += new System.EventHandler(this.LineAmbient2NumericUpDown_ValueChanged);
            // 
            // edgeAmbient2Label
            // 
            resources.ApplyResources(this.edgeAmbient2Label, "edgeAmbient2Label");
            this.edgeAmbient2Label.Name = "edgeAmbient2Label";
            // 
            // edgeAmbient2NumericUpDown
            // 
            resources.ApplyResources(this.edgeAmbient2NumericUpDown, "edgeAmbient2NumericUpDown");
            this.edgeAmbient2NumericUpDown.Name = "edgeAmbient2NumericUpDown";
            this.edgeAmbient2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.edgeAmbient2NumericUpDown.UpDownMaximum = 100;
            this.edgeAmbient2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.edgeAmbient2NumericUpDown.ValueChanged += new System.EventHandler(this.EdgeAmbient2NumericUpDown_ValueChanged);
            // 
            // specularSharpness2TrackBar
            // 
            resources.ApplyResources(this.specularSharpness2TrackBar, "specularSharpness2TrackBar");
            this.specularSharpness2TrackBar.Maximum = 100;
            this.specularSharpness2TrackBar.Name = "specularSharpness2TrackBar";
            this.specularSharpness2TrackBar.TickFrequency = 10;
            this.specularSharpness2TrackBar.ValueChanged += new System.EventHandler(this.SpecularSharpness2TrackBar_ValueChanged);
            // 
            // specular2TrackBar
            // 
            resources.ApplyResources(this.specular2TrackBar, "specular2TrackBar");
            this.specular2TrackBar.Maximum = 100;
            this.specular2TrackBar.Name = "specular2TrackBar";
            this.specular2TrackBar.TickFrequency = 10;
            this.specular2TrackBar.ValueChanged += new System.EventHandler(this.Specular2TrackBar_ValueChanged);
            // 
            // diffuse2TrackBar
            // 
            resources.ApplyResources(this.diffuse2TrackBar, "diffuse2TrackBar");
            this.diffuse2TrackBar.Maximum = 100;
            this.diffuse2TrackBar.Name = "diffuse2TrackBar";
            this.diffuse2TrackBar.TickFrequency = 10;
            this.diffuse2TrackBar.ValueChanged += new System.EventHandler(this.Diffuse2TrackBar_ValueChanged);
            // 
            // ambient2Label
            // 
            resources.ApplyResources(this.ambient2Label, "ambient2Label");
            this.ambient2Label.Name = "ambient2Label";
            // 
            // lineLightType2RadioButton
            // 
            resources.ApplyResources(this.lineLightType2RadioButton, "lineLightType2RadioButton");
            this.lineLightType2RadioButton.Name = "lineLightType2RadioButton";
            this.lineLightType2RadioButton.UseVisualStyleBackColor = true;
            this.lineLightType2RadioButton.CheckedChanged += new System.EventHandler(this.LineLightType2RadioButton_CheckedChanged);
            // 
            // ambient2TrackBar
            // 
            resources.ApplyResources(this.ambient2TrackBar, "ambient2TrackBar");
            this.ambient2TrackBar.Maximum = 100;
            this.ambient2TrackBar.Name = "ambient2TrackBar";
            this.ambient2TrackBar.TickFrequency = 10;
            this.ambient2TrackBar.ValueChanged += new System.EventHandler(this.Ambient2TrackBar_ValueChanged);
            // 
            // pointLightType2RadioButton
            // 
            resources.ApplyResources(this.pointLightType2RadioButton, "pointLightType2RadioButton");
            this.pointLightType2RadioButton.Checked = true;
            this.pointLightType2RadioButton.Name = "pointLightType2RadioButton";
            this.pointLightType2RadioButton.TabStop = true;
            this.pointLightType2RadioButton.UseVisualStyleBackColor = true;
            // 
            // specularSharpness2Label
            // 
            resources.ApplyResources(this.specularSharpness2Label, "specularSharpness2Label");
            this.specularSharpness2Label.Name = "specularSharpness2Label";
            // 
            // ambient2NumericUpDown
            // 
            resources.ApplyResources(this.ambient2NumericUpDown, "ambient2NumericUpDown");
            this.ambient2NumericUpDown.Name = "ambient2NumericUpDown";
            this.ambient2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.ambient2NumericUpDown.UpDownMaximum = 100;
            this.ambient2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.ambient2NumericUpDown.ValueChanged += new System.EventHandler(this.Ambient2NumericUpDown_ValueChanged);
            // 
            // specularSharpness2NumericUpDown
            // 
            resources.ApplyResources(this.specularSharpness2NumericUpDown, "specularSharpness2NumericUpDown");
            this.specularSharpness2NumericUpDown.Name = "specularSharpness2NumericUpDown";
            this.specularSharpness2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.specularSharpness2NumericUpDown.UpDownMaximum = 100;
            this.specularSharpness2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.specularSharpness2NumericUpDown.ValueChanged += new System.EventHandler(this.SpecularSharpness2NumericUpDown_ValueChanged);
            // 
            // diffuse2NumericUpDown
            // 
            resources.ApplyResources(this.diffuse2NumericUpDown, "diffuse2NumericUpDown");
            this.diffuse2NumericUpDown.Name = "diffuse2NumericUpDown";
            this.diffuse2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.diffuse2NumericUpDown.UpDownMaximum = 100;
            this.diffuse2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.diffuse2NumericUpDown.ValueChanged += new System.EventHandler(this.Diffuse2NumericUpDown_ValueChanged);
            // 
            // specular2Label
            // 
            resources.ApplyResources(this.specular2Label, "specular2Label");
            this.specular2Label.Name = "specular2Label";
            // 
            // diffuse2Label
            // 
            resources.ApplyResources(this.diffuse2Label, "diffuse2Label");
            this.diffuse2Label.Name = "diffuse2Label";
            // 
            // specular2NumericUpDown
            // 
            resources.ApplyResources(this.specular2NumericUpDown, "specular2NumericUpDown");
            this.specular2NumericUpDown.Name = "specular2NumericUpDown";
            this.specular2NumericUpDown.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.specular2NumericUpDown.UpDownMaximum = 100;
            this.specular2NumericUpDown.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.specular2NumericUpDown.ValueChanged += new System.EventHandler(this.Specular2NumericUpDown_ValueChanged);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.lightDistanceValueBox);
            this.groupBox1.Controls.Add(this.lightDirectionValueBox);
            this.groupBox1.Controls.Add(this.relativeRadioButton);
            this.groupBox1.Controls.Add(this.absoluteRadioButton);
            this.groupBox1.Controls.Add(this.lightElevationValueBox);
            this.groupBox1.Controls.Add(this.lightDistanceTrackBar);
            this.groupBox1.Controls.Add(this.lightDirectionTrackBar);
            this.groupBox1.Controls.Add(this.lightElevationTrackBar);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lightDistanceValueBox
            // 
            resources.ApplyResources(this.lightDistanceValueBox, "lightDistanceValueBox");
            this.lightDistanceValueBox.Name = "lightDistanceValueBox";
            this.lightDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.lightDistanceValueBox.UpDownMaximum = 1000000;
            this.lightDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.lightDistanceValueBox.ValueChanged += new System.EventHandler(this.LightDistanceValueBox_ValueChanged);
            // 
            // lightDirectionValueBox
            // 
            resources.ApplyResources(this.lightDirectionValueBox, "lightDirectionValueBox");
            this.lightDirectionValueBox.Name = "lightDirectionValueBox";
            this.lightDirectionValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.lightDirectionValueBox.UpDownMaximum = 180;
            this.lightDirectionValueBox.UpDownMinimum = -180;
            this.lightDirectionValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.lightDirectionValueBox.ValueChanged += new System.EventHandler(this.LightDirectionValueBox_ValueChanged);
            // 
            // relativeRadioButton
            // 
            resources.ApplyResources(this.relativeRadioButton, "relativeRadioButton");
            this.relativeRadioButton.Checked = true;
            this.relativeRadioButton.Name = "relativeRadioButton";
            this.relativeRadioButton.TabStop = true;
            this.relativeRadioButton.UseVisualStyleBackColor = true;
            // 
            // absoluteRadioButton
            // 
            resources.ApplyResources(this.absoluteRadioButton, "absoluteRadioButton");
            this.absoluteRadioButton.Name = "absoluteRadioButton";
            this.absoluteRadioButton.UseVisualStyleBackColor = true;
            this.absoluteRadioButton.CheckedChanged += new System.EventHandler(this.AbsoluteRadioButton_CheckedChanged);
            // 
            // lightElevationValueBox
            // 
            resources.ApplyResources(this.lightElevationValueBox, "lightElevationValueBox");
            this.lightElevationValueBox.Name = "lightElevationValueBox";
            this.lightElevationValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownNumeric;
            this.lightElevationValueBox.UpDownMaximum = 90;
            this.lightElevationValueBox.UpDownMinimum = -90;
            this.lightElevationValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
            this.lightElevationValueBox.ValueChanged += new System.EventHandler(this.LightElevationValueBox_ValueChanged);
            // 
            // lightDistanceTrackBar
            // 
            resources.ApplyResources(this.lightDistanceTrackBar, "lightDistanceTrackBar");
            this.lightDistanceTrackBar.LargeChange = 10000;
            this.lightDistanceTrackBar.Maximum = 1000000;
            this.lightDistanceTrackBar.Name = "lightDistanceTrackBar";
            this.lightDistanceTrackBar.SmallChange = 100;
            this.lightDistanceTrackBar.TickFrequency = 10;
            this.lightDistanceTrackBar.ValueChanged += new System.EventHandler(this.LightDistanceTrackBar_ValueChanged);
            // 
            // lightDirectionTrackBar
            // 
            resources.ApplyResources(this.lightDirectionTrackBar, "lightDirectionTrackBar");
            this.lightDirectionTrackBar.Maximum = 180;
            this.lightDirectionTrackBar.Minimum = -180;
            this.lightDirectionTrackBar.Name = "lightDirectionTrackBar";
            this.lightDirectionTrackBar.TickFrequency = 10;
            this.lightDirectionTrackBar.ValueChanged += new System.EventHandler(this.LightDirectionTrackBar_ValueChanged);
            // 
            // lightElevationTrackBar
            // 
            resources.ApplyResources(this.lightElevationTrackBar, "lightElevationTrackBar");
            this.lightElevationTrackBar.Maximum = 90;
            this.lightElevationTrackBar.Minimum = -90;
            this.lightElevationTrackBar.Name = "lightElevationTrackBar";
            this.lightElevationTrackBar.TickFrequency = 10;
            this.lightElevationTrackBar.ValueChanged += new System.EventHandler(this.LightElevationTrackBar_ValueChanged);
            // 
            // renderPerforatedDistanceValueBox
            // 
            this.renderPerforatedDistanceValueBox.Items.Add(resources.GetString("renderPerforatedDistanceValueBox.Items"));
            this.renderPerforatedDistanceValueBox.Items.Add(resources.GetString("renderPerforatedDistanceValueBox.Items1"));
            this.renderPerforatedDistanceValueBox.Items.Add(resources.GetString("renderPerforatedDistanceValueBox.Items2"));
            this.renderPerforatedDistanceValueBox.Items.Add(resources.GetString("renderPerforatedDistanceValueBox.Items3"));
            resources.ApplyResources(this.renderPerforatedDistanceValueBox, "renderPerforatedDistanceValueBox");
            this.renderPerforatedDistanceValueBox.Name = "renderPerforatedDistanceValueBox";
            this.renderPerforatedDistanceValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Dropdown;
            this.renderPerforatedDistanceValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.renderPerforatedDistanceValueBox.ValueChanged += new System.EventHandler(this.RenderPerforatedDistanceValueBox_ValueChanged);
            // 
            // ShadingLightSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.renderPerforatedDistanceValueBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.light2GroupBox);
            this.Controls.Add(this.alphaGroupBox);
            this.Controls.Add(this.lightGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ShadingLightSettingDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.ambientTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diffuseTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularSharpnessTrackBar)).EndInit();
            this.lightGroupBox.ResumeLayout(false);
            this.lightGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAmbientTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edgeAmbientTrackBar)).EndInit();
            this.alphaGroupBox.ResumeLayout(false);
            this.alphaGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alphaOfInsulationWrapTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alphaOfResistCoverTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha3TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.alpha1TrackBar)).EndInit();
            this.light2GroupBox.ResumeLayout(false);
            this.light2GroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineAmbient2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edgeAmbient2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specularSharpness2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.specular2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diffuse2TrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ambient2TrackBar)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lightDistanceTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightDirectionTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lightElevationTrackBar)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Copies every shown setting from the document into the controls. Being public, it can be
		/// called again to refresh the dialog, and the init guard works the same way on every call.
		/// </summary>
		public void InitializeControls()
		{
			// While init is true, UpdateShadingPanel does nothing. Without this guard, setting
			// absoluteRadioButton below would raise CheckedChanged and write all still-unloaded
			// controls (for example ambient 0 instead of a stored 40) back into Settings before
			// they are read.
			init = true;

			// Parameter
            bool absoluteLight = shadingPanel.ShadingDocument.Settings.AbsoluteLight;
            // Setting Checked to true also unchecks relativeRadioButton in the same group box and
            // raises CheckedChanged. That reaches UpdateShadingPanel, which the init flag turns
            // into a no-op.
            absoluteRadioButton.Checked = absoluteLight;
            float lightElevation = shadingPanel.ShadingDocument.Settings.LightElevation;
            // The position values are loaded only into the value boxes. Any ValueChanged those
            // boxes raise here passes through the sync handlers, which bring the track bars along
            // by copying ValueInteger.
            lightElevationValueBox.ValueSingle = lightElevation;
            float lightDirection = shadingPanel.ShadingDocument.Settings.LightDirection;
            lightDirectionValueBox.ValueSingle = lightDirection;
            float lightDistance = shadingPanel.ShadingDocument.Settings.LightDistance;
            lightDistanceValueBox.ValueSingle = lightDistance;

            // Weitere Lichtquelle
            bool lineLight = shadingPanel.ShadingDocument.Settings.OtherMaterial.LineLight;
            // On the first call, a false value leaves pointLightTypeRadioButton checked as
            // InitializeComponent set it. A true value checks the line button and unchecks the
            // point button.
            lineLightTypeRadioButton.Checked = lineLight;
            int ambient = shadingPanel.ShadingDocument.Settings.OtherMaterial.Ambient;
            // Whatever is stored here is copied into ambientTrackBar by the sync handler, and a
            // TrackBar accepts only values between its Minimum and Maximum (0..100 here). The
            // stored material values therefore need to lie in that range.
            ambientNumericUpDown.ValueInteger = ambient;
            int diffuse = shadingPanel.ShadingDocument.Settings.OtherMaterial.Diffuse;
            diffuseNumericUpDown.ValueInteger = diffuse;
            int specular = shadingPanel.ShadingDocument.Settings.OtherMaterial.Specular;
            specularNumericUpDown.ValueInteger = specular;
            int specularSharpness = shadingPanel.ShadingDocument.Settings.OtherMaterial.SpecularSharpness;
            specularSharpnessNumericUpDown.ValueInteger = specularSharpness;
            int edgeBrightness = shadingPanel.ShadingDocument.Settings.OtherMaterial.EdgeLineBrightness;
            edgeAmbientNumericUpDown.ValueInteger = edgeBrightness;
            int lineBrightness = shadingPanel.ShadingDocument.Settings.OtherMaterial.LineBrightness;
            lineAmbientNumericUpDown.ValueInteger = lineBrightness;

            // The same seven values are loaded for ArchitectureMaterial into the controls whose
            // names end in 2.
            bool lineLight2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.LineLight;
            lineLightType2RadioButton.Checked = lineLight2;
            int ambient2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Ambient;
            ambient2NumericUpDown.ValueInteger = ambient2;
            int diffuse2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Diffuse;
            diffuse2NumericUpDown.ValueInteger = diffuse2;
            int specular2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Specular;
            specular2NumericUpDown.ValueInteger = specular2;
            int specularSharpness2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.SpecularSharpness;
            specularSharpness2NumericUpDown.ValueInteger = specularSharpness2;
            int edgeBrightness2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.EdgeLineBrightness;
            this.edgeAmbient2NumericUpDown.ValueInteger = edgeBrightness2;
            int lineBrightness2 = shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.LineBrightness;
            this.lineAmbient2NumericUpDown.ValueInteger = lineBrightness2;
            // The alpha values are document-level settings on a 0..100 scale, each with its own
            // track bar pair.
            int alpha1 = shadingPanel.ShadingDocument.Settings.Alpha1;
            this.alpha1NumericUpDown.ValueInteger = alpha1;
            int alpha2 = shadingPanel.ShadingDocument.Settings.Alpha2;
            this.alpha2NumericUpDown.ValueInteger = alpha2;
            int alpha3 = shadingPanel.ShadingDocument.Settings.Alpha3;
            this.alpha3NumericUpDown.ValueInteger = alpha3;
            int alphaOfResistCover = shadingPanel.ShadingDocument.Settings.AlphaOfResistCover;
            this.alphaOfResistCoverNumericUpDown.ValueInteger = alphaOfResistCover;
            int alphaOfInsulationWrap = shadingPanel.ShadingDocument.Settings.AlphaOfInsulationWrap;
            this.alphaOfInsulationWrapNumericUpDown.ValueInteger = alphaOfInsulationWrap;
			// Loaded through ValueDouble because this box is typed double. No track bar follows
			// it.
			double renderPerforatedDistance = shadingPanel.ShadingDocument.Settings.RenderPerforatedDistance;
			this.renderPerforatedDistanceValueBox.ValueDouble = renderPerforatedDistance;
			// Cleared last, so that only edits made after loading write back to the document.
			init = false;
		}

        /// <summary>
        /// Stores the full state of the dialog, not just the control that changed, into Settings
        /// and redraws once. The light position values are read from the value boxes and never from
        /// the track bars, so every caller has to bring the box up to date first.
        /// </summary>
        public void UpdateShadingPanel()
        {
            // False except while InitializeControls runs; see the note on init there.
            if (!init)
            {
                // The byte round trip gives back the Checked state unchanged: checked gives 1, and
                // 1 != 0 is true.
                byte absoluteLight = (byte)(this.absoluteRadioButton.Checked ? 1 : 0);
                this.shadingPanel.ShadingDocument.Settings.AbsoluteLight = absoluteLight != 0;
                // ValueSingle is read from the value box. A track bar drag reaches it only because
                // the track bar handler copies into the box before calling this method.
                float lightElevation = this.lightElevationValueBox.ValueSingle;
                this.shadingPanel.ShadingDocument.Settings.LightElevation = lightElevation;
                float lightDirection = this.lightDirectionValueBox.ValueSingle;
                this.shadingPanel.ShadingDocument.Settings.LightDirection = lightDirection;
                float lightDistance = this.lightDistanceValueBox.ValueSingle;
                this.shadingPanel.ShadingDocument.Settings.LightDistance = lightDistance;

                // Only the line button is read; the point button being checked shows up here as
                // false.
                byte lineLight = (byte)(this.lineLightTypeRadioButton.Checked ? 1 : 0);
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.LineLight = lineLight != 0;
                // The value box limit of 100 keeps these values well inside short, so a value of
                // 75 is stored as 75.
                short ambient = (short)ambientNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.Ambient = ambient;
                short diffuse = (short)this.diffuseNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.Diffuse = diffuse;
                short specular = (short)this.specularNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.Specular = specular;
                short specularSharpness = (short)this.specularSharpnessNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.SpecularSharpness = specularSharpness;
                short edgeBrightness = (short)this.edgeAmbientNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.EdgeLineBrightness = edgeBrightness;
                short lineBrightness = (short)this.lineAmbientNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.OtherMaterial.LineBrightness = lineBrightness;

                // Same read-out as the block above, this time into ArchitectureMaterial from the
                // controls whose names end in 2.
                byte lineLight2 = (byte)(this.lineLightType2RadioButton.Checked ? 1 : 0);
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.LineLight = lineLight2 != 0;
                short ambient2 = (short)ambient2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Ambient = ambient2;
                short diffuse2 = (short)this.diffuse2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Diffuse = diffuse2;
                short specular2 = (short)this.specular2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.Specular = specular2;
                short specularSharpness2 = (short)this.specularSharpness2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.SpecularSharpness = specularSharpness2;
                short edgeBrightness2 = (short)this.edgeAmbient2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.EdgeLineBrightness = edgeBrightness2;
                short lineBrightness2 = (short)this.lineAmbient2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.ArchitectureMaterial.LineBrightness = lineBrightness2;
                // The five alpha values go straight onto Settings, each narrowed to short in the
                // same way.
                short alpha1 = (short)alpha1NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.Alpha1 = alpha1;
                short alpha2 = (short)alpha2NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.Alpha2 = alpha2;
                short alpha3 = (short)alpha3NumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.Alpha3 = alpha3;
                short alphaOfResistCover = (short)alphaOfResistCoverNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.AlphaOfResistCover = alphaOfResistCover;
                short alphaOfInsulationWrap = (short)alphaOfInsulationWrapNumericUpDown.ValueInteger;
                this.shadingPanel.ShadingDocument.Settings.AlphaOfInsulationWrap = alphaOfInsulationWrap;
                // Read as a double from the dropdown box, whatever item or text it currently
                // holds.
                double renderPerforatedDistance = this.renderPerforatedDistanceValueBox.ValueDouble;
                this.shadingPanel.ShadingDocument.Settings.RenderPerforatedDistance = renderPerforatedDistance;

                // Bild anzeigen
                this.shadingPanel.InvalidateAndRedraw();
            }
        }

		/// <summary>
		/// One handler is enough for the pair. Choosing either radio button in lightGroupBox flips
		/// this button's Checked, so CheckedChanged fires here both ways, and
		/// pointLightTypeRadioButton has no handler that could cause a second redraw.
		/// </summary>
		private void LineLightTypeRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the ambient pair. For example, dragging from 30 to 40 finds the box
		/// still at 30, copies 40 into it and updates once. The box's own handler then sees 40 on
		/// both sides and returns.
		/// </summary>
		private void AmbientTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = ambientNumericUpDown.ValueInteger;
			// The equality test ends the back-and-forth. Without it, each side would keep setting
			// the other and UpdateShadingPanel would run twice per step.
			if(ambientTrackBar.Value == testValue)
				return;
			// The box has to receive the value before UpdateShadingPanel runs, because that method
			// reads the box and not the track bar.
			ambientNumericUpDown.ValueInteger = ambientTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the ambient pair. Typing or stepping to a new value moves the track bar and
		/// then updates the document.
		/// </summary>
		private void AmbientNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = ambientTrackBar.Value;
			if(ambientNumericUpDown.ValueInteger == testValue)
				return;
			// Setting TrackBar.Value raises the track bar's ValueChanged. That handler finds both
			// controls equal and returns, so only the call on the next line redraws.
			ambientTrackBar.Value = ambientNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

        /// <summary>
        /// Same two-way sync as the ambient pair, for OtherMaterial.Diffuse.
        /// </summary>
        private void DiffuseTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = diffuseNumericUpDown.ValueInteger;
			if(diffuseTrackBar.Value == testValue)
				return;
			this.diffuseNumericUpDown.ValueInteger = this.diffuseTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the diffuse pair. The track bar assignment needs a value in 0..100, which
		/// the box's maximum of 100 helps keep.
		/// </summary>
		private void DiffuseNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = diffuseTrackBar.Value;
			if(diffuseNumericUpDown.ValueInteger == testValue)
				return;
			diffuseTrackBar.Value = diffuseNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the specular pair for OtherMaterial.Specular.
		/// </summary>
		private void SpecularTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = specularNumericUpDown.ValueInteger;
			if(this.specularTrackBar.Value == testValue)
				return;
			specularNumericUpDown.ValueInteger = specularTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the specular pair; it follows the same order of copying first and updating
		/// second.
		/// </summary>
		private void SpecularNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = specularTrackBar.Value;
			if(specularNumericUpDown.ValueInteger == testValue)
				return;
			specularTrackBar.Value = specularNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the specular sharpness pair. The value is stored as SpecularSharpness
		/// on the 0..100 scale.
		/// </summary>
		private void SpecularSharpnessTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = specularSharpnessNumericUpDown.ValueInteger;
			if(this.specularSharpnessTrackBar.Value == testValue)
				return;
			specularSharpnessNumericUpDown.ValueInteger = specularSharpnessTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the specular sharpness pair.
		/// </summary>
		private void SpecularSharpnessNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = specularSharpnessTrackBar.Value;
			if(specularSharpnessNumericUpDown.ValueInteger == testValue)
				return;
			specularSharpnessTrackBar.Value = specularSharpnessNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the edge pair. Its value goes to OtherMaterial.EdgeLineBrightness, not
		/// to an ambient setting.
		/// </summary>
		private void EdgeAmbientTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = edgeAmbientNumericUpDown.ValueInteger;
			if(edgeAmbientTrackBar.Value == testValue)
				return;
			edgeAmbientNumericUpDown.ValueInteger = edgeAmbientTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the edge pair, written as EdgeLineBrightness.
		/// </summary>
		private void EdgeAmbientNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = edgeAmbientTrackBar.Value;
			if(edgeAmbientNumericUpDown.ValueInteger == testValue)
				return;
			edgeAmbientTrackBar.Value = edgeAmbientNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the line pair, stored as OtherMaterial.LineBrightness.
		/// </summary>
		private void LineAmbientTrackBar_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lineAmbientNumericUpDown.ValueInteger;
			if(this.lineAmbientTrackBar.Value == testValue)
				return;
			lineAmbientNumericUpDown.ValueInteger = lineAmbientTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the line pair.
		/// </summary>
		private void LineAmbientNumericUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lineAmbientTrackBar.Value;
			if(lineAmbientNumericUpDown.ValueInteger == testValue)
				return;
			lineAmbientTrackBar.Value = lineAmbientNumericUpDown.ValueInteger;
			UpdateShadingPanel();
		}

        /// <summary>
        /// Covers both choices in light2GroupBox, since pointLightType2RadioButton has no handler
        /// of its own and either click flips this button's Checked.
        /// </summary>
        private void LineLightType2RadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the ambient pair for ArchitectureMaterial. It works exactly like
        /// AmbientTrackBar_ValueChanged, but on the controls whose names end in 2.
        /// </summary>
        private void Ambient2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = ambient2NumericUpDown.ValueInteger;
            if (ambient2TrackBar.Value == testValue)
                return;
            ambient2NumericUpDown.ValueInteger = ambient2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second ambient pair.
        /// </summary>
        private void Ambient2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = ambient2TrackBar.Value;
            if (ambient2NumericUpDown.ValueInteger == testValue)
                return;
            ambient2TrackBar.Value = ambient2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the second diffuse pair.
        /// </summary>
        private void Diffuse2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = diffuse2NumericUpDown.ValueInteger;
            if (diffuse2TrackBar.Value == testValue)
                return;
            this.diffuse2NumericUpDown.ValueInteger = this.diffuse2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second diffuse pair.
        /// </summary>
        private void Diffuse2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = diffuse2TrackBar.Value;
            if (diffuse2NumericUpDown.ValueInteger == testValue)
                return;
            diffuse2TrackBar.Value = diffuse2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the second specular pair.
        /// </summary>
        private void Specular2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = specular2NumericUpDown.ValueInteger;
            if (this.specular2TrackBar.Value == testValue)
                return;
            specular2NumericUpDown.ValueInteger = specular2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second specular pair.
        /// </summary>
        private void Specular2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = specular2TrackBar.Value;
            if (specular2NumericUpDown.ValueInteger == testValue)
                return;
            specular2TrackBar.Value = specular2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the second sharpness pair.
        /// </summary>
        private void SpecularSharpness2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = specularSharpness2NumericUpDown.ValueInteger;
            if (this.specularSharpness2TrackBar.Value == testValue)
                return;
            specularSharpness2NumericUpDown.ValueInteger = specularSharpness2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second sharpness pair.
        /// </summary>
        private void SpecularSharpness2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = specularSharpness2TrackBar.Value;
            if (specularSharpness2NumericUpDown.ValueInteger == testValue)
                return;
            specularSharpness2TrackBar.Value = specularSharpness2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the second edge pair, stored as
        /// ArchitectureMaterial.EdgeLineBrightness.
        /// </summary>
        private void EdgeAmbient2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = edgeAmbient2NumericUpDown.ValueInteger;
            if (edgeAmbient2TrackBar.Value == testValue)
                return;
            edgeAmbient2NumericUpDown.ValueInteger = edgeAmbient2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second edge pair.
        /// </summary>
        private void EdgeAmbient2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = edgeAmbient2TrackBar.Value;
            if (edgeAmbient2NumericUpDown.ValueInteger == testValue)
                return;
            edgeAmbient2TrackBar.Value = edgeAmbient2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the second line pair, stored as ArchitectureMaterial.LineBrightness.
        /// </summary>
        private void LineAmbient2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = lineAmbient2NumericUpDown.ValueInteger;
            if (this.lineAmbient2TrackBar.Value == testValue)
                return;
            lineAmbient2NumericUpDown.ValueInteger = lineAmbient2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the second line pair.
        /// </summary>
        private void LineAmbient2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = lineAmbient2TrackBar.Value;
            if (lineAmbient2NumericUpDown.ValueInteger == testValue)
                return;
            lineAmbient2TrackBar.Value = lineAmbient2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the Alpha1 pair. For example, a move from 60 to 55 copies 55 into the
        /// box, and UpdateShadingPanel then stores 55 as Settings.Alpha1.
        /// </summary>
        private void Alpha1TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha1NumericUpDown.ValueInteger;
            if (alpha1TrackBar.Value == testValue)
                return;
            alpha1NumericUpDown.ValueInteger = alpha1TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the Alpha1 pair.
        /// </summary>
        private void Alpha1NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha1TrackBar.Value;
            if (alpha1NumericUpDown.ValueInteger == testValue)
                return;
            alpha1TrackBar.Value = alpha1NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the Alpha2 pair.
        /// </summary>
        private void Alpha2TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha2NumericUpDown.ValueInteger;
            if (alpha2TrackBar.Value == testValue)
                return;
            alpha2NumericUpDown.ValueInteger = alpha2TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the Alpha2 pair.
        /// </summary>
        private void Alpha2NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha2TrackBar.Value;
            if (alpha2NumericUpDown.ValueInteger == testValue)
                return;
            alpha2TrackBar.Value = alpha2NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the Alpha3 pair.
        /// </summary>
        private void Alpha3TrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha3NumericUpDown.ValueInteger;
            if (alpha3TrackBar.Value == testValue)
                return;
            alpha3NumericUpDown.ValueInteger = alpha3TrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the Alpha3 pair.
        /// </summary>
        private void Alpha3NumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alpha3TrackBar.Value;
            if (alpha3NumericUpDown.ValueInteger == testValue)
                return;
            alpha3TrackBar.Value = alpha3NumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the resist cover alpha pair, stored as Settings.AlphaOfResistCover.
        /// </summary>
        private void AlphaOfResistCoverTrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alphaOfResistCoverNumericUpDown.ValueInteger;
            if (alphaOfResistCoverTrackBar.Value == testValue)
                return;
            alphaOfResistCoverNumericUpDown.ValueInteger = alphaOfResistCoverTrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the resist cover alpha pair.
        /// </summary>
        private void AlphaOfResistCoverNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alphaOfResistCoverTrackBar.Value;
            if (alphaOfResistCoverNumericUpDown.ValueInteger == testValue)
                return;
            alphaOfResistCoverTrackBar.Value = alphaOfResistCoverNumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Track bar side of the insulation wrap alpha pair, stored as
        /// Settings.AlphaOfInsulationWrap.
        /// </summary>
        private void AlphaOfInsulationWrapTrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alphaOfInsulationWrapNumericUpDown.ValueInteger;
            if (alphaOfInsulationWrapTrackBar.Value == testValue)
                return;
            alphaOfInsulationWrapNumericUpDown.ValueInteger = alphaOfInsulationWrapTrackBar.Value;
            UpdateShadingPanel();
        }

        /// <summary>
        /// Box side of the insulation wrap alpha pair.
        /// </summary>
        private void AlphaOfInsulationWrapNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
            // neu generiert
            int testValue = alphaOfInsulationWrapTrackBar.Value;
            if (alphaOfInsulationWrapNumericUpDown.ValueInteger == testValue)
                return;
            alphaOfInsulationWrapTrackBar.Value = alphaOfInsulationWrapNumericUpDown.ValueInteger;
            UpdateShadingPanel();
        }

        private void OrthoCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateShadingPanel();
        }

        private void AntiAliasingCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateShadingPanel();
		}

        /// <summary>
        /// Every edit has already been written to Settings and redrawn, so closing only hides the
        /// form and keeps the changes.
        /// </summary>
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

		/// <summary>
		/// Box side of the elevation pair. Both controls span -90..90, so any whole value in the
		/// box also fits the track bar.
		/// </summary>
		private void LightElevationValueBox_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightElevationTrackBar.Value;
			if(this.lightElevationValueBox.ValueInteger == testValue)
				return;
			// For example, typing 45 while the track bar shows 30 moves the track bar to 45. Its
			// handler then sees 45 on both sides, returns, and the update below runs once.
			lightElevationTrackBar.Value = lightElevationValueBox.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the elevation pair. The integer from the track bar goes into the box,
		/// which UpdateShadingPanel then reads back as a float.
		/// </summary>
		private void LightElevationTrackBar_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightElevationValueBox.ValueInteger;
			if(lightElevationTrackBar.Value == testValue)
				return;
			lightElevationValueBox.ValueInteger = lightElevationTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the direction pair, which uses -180..180 on both controls.
		/// </summary>
		private void LightDirectionValueBox_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightDirectionTrackBar.Value;
			if(this.lightDirectionValueBox.ValueInteger == testValue)
				return;
			this.lightDirectionTrackBar.Value = this.lightDirectionValueBox.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the direction pair.
		/// </summary>
		private void LightDirectionTrackBar_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightDirectionValueBox.ValueInteger;
			if(lightDirectionTrackBar.Value == testValue)
				return;
			lightDirectionValueBox.ValueInteger = lightDirectionTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Box side of the distance pair. Both controls span 0..1000000, and the track bar moves by
		/// 100 per arrow key and by 10000 per page step.
		/// </summary>
		private void LightDistanceValueBox_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightDistanceTrackBar.Value;
			if(this.lightDistanceValueBox.ValueInteger == testValue)
				return;
			this.lightDistanceTrackBar.Value = this.lightDistanceValueBox.ValueInteger;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Track bar side of the distance pair. It copies the position into the box before
		/// updating, since UpdateShadingPanel reads LightDistance from the box.
		/// </summary>
		private void LightDistanceTrackBar_ValueChanged(object sender, EventArgs e)
		{
			// Dies hier, weil sonst eine langsame Bewegung immer wieder die Farbe
			// neu generiert
			int testValue = lightDistanceValueBox.ValueInteger;
			if(this.lightDistanceTrackBar.Value == testValue)
				return;
			this.lightDistanceValueBox.ValueInteger = this.lightDistanceTrackBar.Value;
			UpdateShadingPanel();
		}

		/// <summary>
		/// Covers both choices, because picking relativeRadioButton unchecks this button and raises
		/// its CheckedChanged as well.
		/// </summary>
		private void AbsoluteRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateShadingPanel();
		}

		/// <summary>
		/// With no track bar to keep in step, every value change of the dropdown goes straight to
		/// UpdateShadingPanel.
		/// </summary>
		private void RenderPerforatedDistanceValueBox_ValueChanged(object sender, EventArgs e)
		{
			UpdateShadingPanel();
		}
	}
}
