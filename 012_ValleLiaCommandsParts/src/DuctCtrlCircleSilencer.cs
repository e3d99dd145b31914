/*
 * Provides the settings panel for a circular silencer part: diameter, body length, neck length and
 * inner lining thickness. OnInitializeCtrl fills the four value lists, AcquireParameters and
 * UpdateParameters restore and save them under a caller-supplied key prefix, and
 * GetSpotPartsParameters or SetSpotPartsParameters exchange them with the part. IsValid requires a
 * positive diameter and length but allows zero neck length and lining.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Databases;
using ValueBox = ValleLia.Forms.Controls.ValueBox;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	public class DuctCtrlCircleSilencer : SpotPartsControl, IMoveFocusByEnterKey
	{
		private ValleLia.Forms.Controls.ValueBox comboBoxLength;
		private ValleLia.Forms.Controls.ValueBox comboBoxD;
		private GroupBox groupBox;
		private GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox comboBoxNeckLength;
		private ValleLia.Forms.Controls.ValueBox comboBoxInnerH;
		private IContainer components;
		
		/// <summary>
		/// If InitializeComponent or font setup throws, the flag stays false and the base control
		/// is disposed before the exception propagates.
		/// </summary>
		public DuctCtrlCircleSilencer()
		{
			bool invokeInitializeFlag = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				invokeInitializeFlag = true;
			}
			finally
			{
				if (!invokeInitializeFlag)
				{
					base.Dispose(true);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleSilencer));
			this.comboBoxLength = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxD = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxNeckLength = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxInnerH = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxD
			// 
			resources.ApplyResources(this.comboBoxD, "comboBoxD");
			this.comboBoxD.Name = "comboBoxD";
			this.comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.comboBoxD);
			this.groupBox.Controls.Add(this.comboBoxLength);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxNeckLength);
			this.groupBox1.Controls.Add(this.comboBoxInnerH);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxNeckLength
			// 
			resources.ApplyResources(this.comboBoxNeckLength, "comboBoxNeckLength");
			this.comboBoxNeckLength.Name = "comboBoxNeckLength";
			this.comboBoxNeckLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxNeckLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxInnerH
			// 
			resources.ApplyResources(this.comboBoxInnerH, "comboBoxInnerH");
			this.comboBoxInnerH.Name = "comboBoxInnerH";
			this.comboBoxInnerH.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxInnerH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// DuctCtrlCircleSilencer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox);
			this.Name = "DuctCtrlCircleSilencer";
			this.groupBox.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region SpotPartsControl
		/// <summary>
		/// Both spiral diameter lists go into comboBoxD. Exceptions are swallowed, so a failed
		/// lookup can leave later lists empty.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				SetComboBoxItem(comboBoxD, "Spiral.Diameter");
				SetComboBoxItem(comboBoxD, "Spiral.Diameter2");
				SetComboBoxItem(comboBoxLength, "Silencer.Length");
				SetComboBoxItem(comboBoxNeckLength, "Silencer.NeckLength");
				SetComboBoxItem(comboBoxInnerH, "Insulation");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// D and length are written from their parsed double values, but neck length and lining
		/// thickness are written as the raw box text. SetSpotPartsParameters reads all four back as
		/// doubles.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider prms = new SettingsProvider();

			prms.set_String("形状", "Circle");
			prms.set_Boolean("IsCircle", true);
			prms.set_String("Duct_Phi", comboBoxD.ValueDouble.ToString());
			prms.set_String("SilencerLength", (comboBoxLength.ValueDouble).ToString());
			prms.set_String("SilencerNeckLength", comboBoxNeckLength.Text);
			prms.set_String("InsulationThickness", comboBoxInnerH.Text);

			return prms;
		}

		/// <summary>
		/// Each key that is missing keeps the box's current value.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider params1)
		{
			string key1, key2, key3, key4;
			key1 = "Duct_Phi";
			comboBoxD.ValueDouble = params1.GetDouble(key1, comboBoxD.ValueDouble);
			key2 = "SilencerLength";
			comboBoxLength.ValueDouble = params1.GetDouble(key2, comboBoxLength.ValueDouble);
			key3 = "SilencerNeckLength";
			comboBoxNeckLength.ValueDouble = params1.GetDouble(key3, comboBoxNeckLength.ValueDouble);
			key4 = "InsulationThickness";
			comboBoxInnerH.ValueDouble = params1.GetDouble(key4, comboBoxInnerH.ValueDouble);
		}

		/// <summary>
		/// The diameter is the only size passed to the base GetPartsItem.
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			var phi = new List<double>();
			phi.Add(comboBoxD.ValueDouble);

			return GetPartsItem(phi.ToArray());
		}

		/// <summary>
		/// Reads the prefixed keys "Length", "D", "NeckLength" and "InnerH" that UpdateParameters
		/// writes, defaulting each to its current value.
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			string category;
			const string key2 = "Length";
			comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + key2, comboBoxLength.ValueDouble);
		
			const string key3 = "D";
			comboBoxD.ValueDouble = Parameters.GetDouble(prmKey + key3, comboBoxD.ValueDouble);

			category = "NeckLength";
			this.comboBoxNeckLength.ValueDouble = Parameters.GetDouble(prmKey + category, comboBoxNeckLength.ValueDouble);

			category = "InnerH";
			this.comboBoxInnerH.ValueDouble = Parameters.GetDouble(prmKey + category, comboBoxInnerH.ValueDouble);
		}

		public override void UpdateParameters(string prmKey)
		{
			string category;
			const string key2 = "Length";
 			Parameters.set_Double(prmKey + key2, comboBoxLength.ValueDouble);

			const string key3 = "D";
			Parameters.set_Double(prmKey + key3, comboBoxD.ValueDouble);

			category = "NeckLength";
			Parameters.set_Double(prmKey + category, comboBoxNeckLength.ValueDouble);

			category = "InnerH";
			Parameters.set_Double(prmKey + category, comboBoxInnerH.ValueDouble);

		}

		/// <summary>
		/// Zero is rejected for D and L but accepted for neck length and lining thickness; an empty
		/// box fails every check.
		/// </summary>
		public override StringCollection IsValid()
		{
			// 入力チェックする
			var items = new StringCollection();

			// D(直径)
			if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0.0)
			{
				items.Add("D(直径)");
			}

			// L(長さ)
			if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0)
			{
				items.Add("L(長さ)");
			}

			if (string.IsNullOrEmpty(comboBoxNeckLength.Text) || comboBoxNeckLength.ValueDouble < 0.0) // 0以上は可
			{
				items.Add("LN(ネック長さ)");
			}

			if (string.IsNullOrEmpty(comboBoxInnerH.Text) || comboBoxInnerH.ValueDouble < 0.0) // 0以上は可
			{
				items.Add("G(内貼厚み)");
			}

			return items;
		}

		#endregion

		#region IMoveFocusByEnterKey
		/// <summary>
		/// Enter moves focus through D, length, neck length and lining, all in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(comboBoxD, 0);
			list.Add(comboBoxLength, 0);
			list.Add(comboBoxNeckLength, 0);
			list.Add(comboBoxInnerH, 0);
		}
		#endregion

		#region Support
		#region IConnecter
		/// <summary>
		/// Always reports alignment index 0.
		/// </summary>
		public override int GetConnectAlignmentIndex()
		{
			return 0;
		}
		#endregion
		#endregion
	}
}
