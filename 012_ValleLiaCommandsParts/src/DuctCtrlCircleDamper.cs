/*
 * A WinForms panel that sets up a round duct damper part, either for placing a new one or for
 * editing one (Arg.IsEdit). It collects diameter, length, damper type, handle direction, line
 * display and a name. From these it builds a SettingsProvider, a default orientation matrix, an
 * image path and the arguments for route-information text. AcquireParameters loads stored defaults
 * and a per-language name history (dataList); UpdateParameters writes them back, except in edit
 * mode. Each history name carries a length and a type index, which are swapped into the controls
 * when the name changes; the type_Selected and started flags control when that swap may read or
 * write.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities;

namespace ValleLia.Commands.Parts
{
	public class DuctCtrlCircleDamper : SpotPartsControl, IMoveFocusByEnterKey
	{
		private ComboBoxWithHeadline comboBoxDisplayLine;
		private ComboBoxWithHeadline comboBoxType;
		private ComboBoxWithHeadline comboBoxD;
		private ComboBoxWithHeadline comboBoxLength;
		private ComboBoxWithHeadline comboBoxHandle;
		private GroupBox groupBox3;
		private GroupBox groupBox1;
		private CheckBox checkBox1;
		private CheckBox checkBoxNoPrint;
		private FlatButton dropDownButton;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineName;

		private IContainer components;
		
		/// <summary>
		/// Key prefix captured in AcquireParameters; UpdateParameters writes under this prefix, not
		/// under its own prmKey argument.
		/// </summary>
		private string prmDamperKey;
		/// <summary>
		/// While false, AcquireLengthTypeParameters and UpdateLengthTypeParameters return at once,
		/// and name text changes leave keepTypeName alone. It is cleared around every programmatic
		/// write to the name box.
		/// </summary>
		private bool type_Selected;
		/// <summary>
		/// Name whose length and type the controls currently show. On a switch, the current values
		/// are saved under this name before the new name's values are loaded.
		/// </summary>
		private string keepTypeName;
		/// <summary>
		/// History of names, each with LengthInCircle, TypeIndex and a Fixed pin flag. It is loaded
		/// and saved per language.
		/// </summary>
		private DuctCtrlDamperDataList dataList;
		
		/// <summary>
		/// Language the history was loaded with, so Save writes back to that same language.
		/// </summary>
		private SpotPartsTreeLanguage keepLang;
		
		/// <summary>
		/// Stays false until AcquireParameters finishes, so the first call of
		/// comboBoxWithHeadlineType_SelectedIndexChanged only loads and saves nothing.
		/// </summary>
		private bool started;

		public DuctCtrlCircleDamper()
		{
			// If anything before returnNow = true throws, the finally block disposes the
			// half-built control before the exception propagates.
			bool returnNow = false;
			
			try
			{
				type_Selected = true;
	
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				
				dataList = new DuctCtrlDamperDataList();
				
				returnNow = true;
			}
			finally
			{
				if (!returnNow) base.Dispose(true);
			}
		}


		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					
					if (components != null) components.Dispose();

				}
				finally
				{
					// Runs even if disposing components throws.
					base.Dispose(disposing);
				}
			}
			else  base.Dispose(disposing);
		}
		
		
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleDamper));
			this.comboBoxDisplayLine = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxHandle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBoxNoPrint = new System.Windows.Forms.CheckBox();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxDisplayLine
			// 
			resources.ApplyResources(this.comboBoxDisplayLine, "comboBoxDisplayLine");
			this.comboBoxDisplayLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDisplayLine.Name = "comboBoxDisplayLine";
			this.comboBoxDisplayLine.SelectedIndexChanged += new System.EventHandler(this.comboBoxDisplayLine_SelectedIndexChanged);
			// 
			// comboBoxType
			// 
			resources.ApplyResources(this.comboBoxType, "comboBoxType");
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
			// 
			// comboBoxD
			// 
			resources.ApplyResources(this.comboBoxD, "comboBoxD");
			this.comboBoxD.Name = "comboBoxD";
			this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxHandle
			// 
			resources.ApplyResources(this.comboBoxHandle, "comboBoxHandle");
			this.comboBoxHandle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHandle.Name = "comboBoxHandle";
			this.comboBoxHandle.SelectedIndexChanged += new System.EventHandler(this.comboBoxHandle_SelectedIndexChanged);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.dropDownButton);
			this.groupBox3.Controls.Add(this.textBoxWithHeadlineName);
			this.groupBox3.Controls.Add(this.comboBoxType);
			this.groupBox3.Controls.Add(this.comboBoxHandle);
			this.groupBox3.Controls.Add(this.comboBoxDisplayLine);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// dropDownButton
			// 
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.dropDownButton_Click);
			// 
			// textBoxWithHeadlineName
			// 
			resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
			this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
			this.textBoxWithHeadlineName.TextChanged += new System.EventHandler(this.textBoxWithHeadlineName_TextChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxLength);
			this.groupBox1.Controls.Add(this.comboBoxD);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.CheckBox1_CheckedChanged);
			// 
			// checkBoxNoPrint
			// 
			resources.ApplyResources(this.checkBoxNoPrint, "checkBoxNoPrint");
			this.checkBoxNoPrint.Name = "checkBoxNoPrint";
			this.checkBoxNoPrint.UseVisualStyleBackColor = true;
			// 
			// DuctCtrlCircleDamper
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxNoPrint);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlCircleDamper";
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	
	
		/// <summary>
		/// Exceptions are swallowed, so a failure part-way leaves the later combo boxes partly
		/// filled.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				started = false;
			
				SetComboBoxItem(comboBoxD, "Spiral.Diameter");
				SetComboBoxItem(comboBoxD, "Spiral.Diameter2");
				
				SetComboBoxItem(comboBoxLength, "Damper.Length");
			
				ValueList valueList;
				
				
				
				// Item order in comboBoxType follows the DamperType value list, so its indices
				// match: SetSpotPartsParameters relies on this when it maps a stored value back to
				// SelectedIndex.
				valueList = Application.ValueLists["DamperType"];
				if (valueList != null) comboBoxType.Items.AddRange(valueList.GetNameArray());

				string name;
					
				
				
				
				// Handle items go in as indices 0 (up), 1 (sideways) and 2 (down);
				// GetDefaultMatrix and GetImagePath branch on these indices.
				name = "上向き";
				comboBoxHandle.Items.Add(name);

				name = "横向き";
				comboBoxHandle.Items.Add(name);
				
				name = "下向き";
				comboBoxHandle.Items.Add(name);
								
				// Line display indices are 0 solid, 1 dashed and 2 none; the same strings are
				// stored under "Lines".
				name = "あり(実線)";
				comboBoxDisplayLine.Items.Add(name);
				
				name = "あり(破線)";
				comboBoxDisplayLine.Items.Add(name);
				
				name = "なし";
				comboBoxDisplayLine.Items.Add(name);
				
				
				// In edit mode the handle direction and the route-info checkbox cannot be changed;
				// GetDefaultMatrix and GetSpotPartsCreateArg read them.
				if (Arg.IsEdit)
				{
					comboBoxHandle.Enabled = false;
					checkBox1.Enabled = false;
				}
			}
			catch (System.Exception )
			{
			}
		}
		
		
		public override void OnReShowCtrl()
		{
			
		}

		
		/// <summary>
		/// Numbers are stored as strings through ToString. "Lines" is written only when an index is
		/// selected. In edit mode, blank fields also get *_Empty flags, which
		/// SetSpotPartsParameters reads to blank those fields again.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider parms = new SettingsProvider();
			
			parms.set_String("形状", "Circle");


			string name;

			double d = comboBoxD.ValueDouble;
			name = "Duct_Phi";
			parms.set_String(name, d.ToString());

			name = "UsersCode";
			parms.set_String(name, textBoxWithHeadlineName.Text);
			
			
			double length = comboBoxLength.ValueDouble;
			name = "Length";
			parms.set_String(name, length.ToString());


			string typeName;
			ValueList valueList;
			

			name = "DamperType";
			valueList = Application.ValueLists[name];
			// Falls back to "VD" when the list is missing or the shown name has no value.
			typeName = "VD";
			if (valueList != null)
			{
				string byName = valueList.get_ValueOfName(comboBoxType.Text);
				if (!string.IsNullOrEmpty(byName)) typeName = byName;
			}
			
			parms.set_String("DisplayType", typeName);

			if (comboBoxDisplayLine.SelectedIndex == 0)
			{
				parms.set_String("Lines", "あり(実線)");				
			}
			else if (comboBoxDisplayLine.SelectedIndex == 1)
			{
				parms.set_String("Lines", "あり(破線)");				
			}
			else if (comboBoxDisplayLine.SelectedIndex == 2)
			{
				parms.set_String("Lines", "なし");
			}


			if (Arg.IsEdit)
			{
				if (string.IsNullOrEmpty(comboBoxD.Text)) parms.set_Boolean("Duct_Phi_Empty", true);
				if (string.IsNullOrEmpty(textBoxWithHeadlineName.Text)) parms.set_Boolean("UsersCode_Empty", true);
				if (string.IsNullOrEmpty(comboBoxLength.Text)) parms.set_Boolean("Length_Empty", true);
				if (string.IsNullOrEmpty(comboBoxDisplayLine.Text)) parms.set_Boolean("Lines_Empty", true);
				if (string.IsNullOrEmpty(comboBoxType.Text)) parms.set_Boolean("DisplayType_Empty", true);
			}
			
			return parms;
		}
		
		
		/// <summary>
		/// Every key that is missing keeps the control's current value as its default.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider parms)
		{
			string name;
			
			name = "Duct_Phi";
			comboBoxD.ValueDouble = parms.GetDouble(name, comboBoxD.ValueDouble);

			name = "Length";			
			comboBoxLength.ValueDouble = parms.GetDouble(name, comboBoxLength.ValueDouble);

			// Suppresses keepTypeName tracking and the history swap while the stored name is
			// written in.
			type_Selected = false;
			name = "UsersCode";
			textBoxWithHeadlineName.Text = parms.GetString(name, textBoxWithHeadlineName.Text);
			type_Selected = true;

			name = "Lines";
			comboBoxDisplayLine.Text = parms.GetString(name, comboBoxDisplayLine.Text);
			
			// Any value other than dashed or none, including a missing key, selects index 0
			// (solid).
			if (comboBoxDisplayLine.Text == "あり(破線)")
			{
				comboBoxDisplayLine.SelectedIndex = 1;
			}
			else if (comboBoxDisplayLine.Text == "なし")
			{
				comboBoxDisplayLine.SelectedIndex = 2;				
			}
			else
			{
				comboBoxDisplayLine.SelectedIndex = 0;
			}
			
			ValueList valueList;

			name = "DamperType";
			valueList = Application.ValueLists[name];
			
			string dType;
			dType = parms.GetString("DisplayType", "");
			
			int i;
			// Matches DisplayType against the list values; with no match the current type
			// selection stays.
			for(i = 0; i < valueList.Count; ++i)
			{
				if (valueList[i].Value == dType)
				{
					comboBoxType.SelectedIndex = i;
					break;
				}
			}


			// Restores the blanks flagged by GetSpotPartsParameters in edit mode.
			if (Arg.IsEdit)
			{
				if (parms.GetBoolean("Duct_Phi_Empty", false)) comboBoxD.Text = "";
				if (parms.GetBoolean("Length_Empty", false)) comboBoxLength.Text = "";
				if (parms.GetBoolean("UsersCode_Empty", false))
				{
					type_Selected = false;
					textBoxWithHeadlineName.Text = "";
					type_Selected = true;
				}
				if (parms.GetBoolean("Lines_Empty", false)) comboBoxDisplayLine.Text = "";
				if (parms.GetBoolean("DisplayType_Empty", false)) comboBoxType.SelectedIndex = -1;
			}
		}

		
		
		/// <summary>
		/// Always rotates 180° about Z. Handle 0 adds +90° about X and handle 2 adds −90°; handle
		/// 1, or no selection, returns the Z rotation alone.
		/// </summary>
		public override Matrix GetDefaultMatrix()
		{
			Matrix axisRotationZ = Matrix.RotationZ(180);

			switch(comboBoxHandle.SelectedIndex)
			{
			case 0:
				{
					Matrix axisRotationX = Matrix.RotationX(90);
					return axisRotationZ * axisRotationX;
				}
			case 2:
				{
					Matrix axisRotationX = Matrix.RotationX(-90);
					return axisRotationZ * axisRotationX;
				}
				
			}
			
			return axisRotationZ;
		}
		
		
		/// <summary>
		/// Only the diameter is passed as a lookup value.
		/// </summary>
		public override ValleLia.Databases.PartsItem GetPartsItem()
		{
			List<double> values = new List<double>();

			values.Add(comboBoxD.ValueDouble);
			
			return GetPartsItem(values.ToArray());
		}
		
		
		/// <summary>
		/// Reads each default under prmKey + field, e.g. prmKey + "Length" defaulting to 300,
		/// "Handle" to 1 (sideways) and "DisplayLine" to 0 (solid).
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			prmDamperKey = prmKey;
			
			type_Selected = false;
			
			dataList.Load(Arg.SelectedLanguage);
			keepLang = Arg.SelectedLanguage;
			
			string name;
			int i;
			DuctCtrlDamperData data;
			

			name = "Name";
			textBoxWithHeadlineName.Text = Application.Parameters.GetString(prmKey + name, "VD");
			
			// Takes the type from the history entry for the stored name, or index 0 when the name
			// is unknown.
			data = dataList.GetData(textBoxWithHeadlineName.Text);
			if (data != null) i = data.TypeIndex;
			else i = 0;
			comboBoxType.SelectedIndex = i;

			
			name = "Handle";
			comboBoxHandle.SelectedIndex = Application.Parameters.GetInt32(prmKey + name, 1);

			name = "DisplayLine";
			comboBoxDisplayLine.SelectedIndex = Application.Parameters.GetInt32(prmKey + name, 0);

			
			name = "Length";
			comboBoxLength.ValueDouble = Application.Parameters.GetDouble(prmKey + name, 300);

			name = "D";
			comboBoxD.ValueDouble = Application.Parameters.GetDouble(prmKey + name, comboBoxD.ValueDouble);
			
			
			name = "RouteInfo";
			checkBox1.Checked = Application.Parameters.GetBoolean(prmKey + name, true);
			
			name = "RouteInfoNoPrint";
			checkBoxNoPrint.Checked = Application.Parameters.GetBoolean(prmKey + name, false);

			
			// Called directly while type_Selected is false and started is false. It saves nothing
			// and only sets keepTypeName to the loaded name. It does not apply history values, so
			// the Length and D read above stay; then the image refreshes.
			comboBoxWithHeadlineType_SelectedIndexChanged(this, null);
			
			type_Selected = true;
			
			started = true;
		}
		
		
		/// <summary>
		/// In edit mode nothing is saved.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			if (Arg.IsEdit) return;

			
			string name;
			
			name = "Name";
			Application.Parameters.set_String(prmDamperKey + name, textBoxWithHeadlineName.Text);


			name = "Handle";
			Application.Parameters.set_Int32(prmDamperKey + name, comboBoxHandle.SelectedIndex);


			
			name = "Length";
			Application.Parameters.set_Double(prmDamperKey + name, comboBoxLength.ValueDouble);
			

			name = "DisplayLine";
			Application.Parameters.set_Int32(prmDamperKey + name, comboBoxDisplayLine.SelectedIndex);


			name = "D";
			Application.Parameters.set_Double(prmDamperKey + name, comboBoxD.ValueDouble);

			
			name = "RouteInfo";
			Application.Parameters.set_Boolean(prmDamperKey + name, checkBox1.Checked);
			
			name = "RouteInfoNoPrint";
			Application.Parameters.set_Boolean(prmDamperKey + name, checkBoxNoPrint.Checked);

			
			DuctCtrlDamperData data;
			
			
			// Creates the history entry if it is missing; only a new entry also gets LengthInRect.
			// The entry moves to the top of the custom names. The list is saved even when the name
			// is blank.
			name = textBoxWithHeadlineName.Text;
			if (!string.IsNullOrEmpty(name))
			{
				data = dataList.GetData(name);
				if (data == null)
				{
					data = new DuctCtrlDamperData();
					data.Name = name;
					data.LengthInRect = comboBoxLength.ValueDouble;
				}
					
				data.LengthInCircle = comboBoxLength.ValueDouble;
				data.TypeIndex = comboBoxType.SelectedIndex;
				dataList.SetData(data);
					
				dataList.MoveToTopInCustomName(name);
			}
			
			dataList.Save(keepLang);
		}
	
	
		/// <summary>
		/// Returns labels of invalid fields. In edit mode a blank D or L is allowed, but a typed
		/// value of 0 or less is not; otherwise blank counts as invalid too. Example: D "0" in edit
		/// mode adds "D(直径)". A name is always required.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection first = new StringCollection();
			
			
			if (Arg.IsEdit)
			{
				if (!string.IsNullOrEmpty(comboBoxD.Text))
				{
					if (comboBoxD.ValueDouble <= 0) first.Add("D(直径)");
				}


				if (!string.IsNullOrEmpty(comboBoxLength.Text))
				{
					if (comboBoxLength.ValueDouble <= 0) first.Add("L(長さ)");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0)
				{
					first.Add("D(直径)");
				}


				if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0)
				{
					first.Add("L(長さ)");
				}
			}


			if (string.IsNullOrEmpty(textBoxWithHeadlineName.Text)) first.Add("名称");
						
			return first;
		}
	
		
		/// <summary>
		/// Built as base + "." + type value, then ".Up" for handle 0 or ".Down" for handle 2, then
		/// "." + line index, with no selection counting as 0. Example: type "VD", handle 0, dashed
		/// gives base.VD.Up.1.
		/// </summary>
		public override string GetImagePath()
		{
			string name = base.GetImagePath();

			
			string typeName;
			ValueList valueList;
			
			valueList = Application.ValueLists["DamperType"];
			typeName = valueList.get_ValueOfName(comboBoxType.Text);
			if (string.IsNullOrEmpty(typeName)) typeName = "VD";
			
			name += "." + typeName;


			if (comboBoxHandle.SelectedIndex == 0)
			{
				name += ".Up";
			}
			else if (comboBoxHandle.SelectedIndex == 2)
			{
				name += ".Down";
			}
			
			if (comboBoxDisplayLine.SelectedIndex == -1)
			{
				name += ".0";
				return name;
			}
			
			return name + "." + comboBoxDisplayLine.SelectedIndex;
		}

		
		/// <summary>
		/// Enter moves focus between D and Length, both in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(comboBoxD, 0);
			list.Add(comboBoxLength, 0);
		}
		
		
		/// <summary>
		/// Returns false unless the entity is a Damper that has a usable text primitive.
		/// </summary>
		public override bool GetRouteInfomationTextCreateData(Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg)
		{
			Damper damper = entity as Damper;
			
			if (damper == null) return false;
			
			ValleLia.Primitives.Text primitive;
			double distance;

			// A single-depiction damper uses its single text with an offset of 2.0; otherwise the
			// alignment mark is used with 77.0.
			distance = 2.0;
			if (damper.canSingleDepiction(viewport))
			{
				primitive = (ValleLia.Primitives.Text)damper.GetPrimitivesSingleText(viewport);
			}
			else
			{
				primitive = (ValleLia.Primitives.Text)damper.GetPrimitiveAlignmentMark(viewport);
				
				distance = 77.0;
			}
			
			if (primitive == null) return false;
			
			
			
			Matrix viewMatrix;

			viewMatrix = viewport.ToPaperMatrix;
			
			
			ValleLia.Math.Point point;
			ValleLia.Math.Point offset;
			ValleLia.Math.Point basePoint;
			
			// Shifts the text along its own Y direction, measures it from the damper base point
			// and maps it to paper coordinates.
			offset = primitive.YVector * distance;
			
			basePoint = damper.BasePoint;
		
			point = (primitive.Point - basePoint + offset) * viewMatrix;
			
			
			
			Matrix viewMatrix1;
			ValleLia.Math.Point normal;
			
			viewMatrix1 = viewport.ToPaperMatrix;
			
			normal = damper.Vector * viewMatrix1;
			
			
			normal.AngleXY();
			
			ValleLia.Drawing.Text.Setting textSetting;
			
			arg.Offset = point;
			arg.Normal = primitive.Normal;
			arg.Vector = primitive.Vector;
			
			textSetting = primitive.Setting;
			arg.BaseAlignment = textSetting.Position;
			
			string mark;
			mark = "略号";
			// The format links to the entity's PartsSubSetCode field.
			arg.StringFormat = "{#Link#}:{#EntityID/#}:PartsSubSet.PartsSubSetCode::" +
				mark + "{#/Link#}";
			
			// Tentative is set only while the no-print box is enabled, i.e. route info is enabled
			// and checked; otherwise arg.Tentative keeps its value.
			if (checkBoxNoPrint.Enabled) arg.Tentative = checkBoxNoPrint.Checked;
			
			return true;
		}
		
		
		public override void GetSpotPartsCreateArg(SpotPartsCreateArg arg)
		{
			arg.AddRouteInfomationText = checkBox1.Checked;
		}
		

		/// <summary>
		/// Loads the circle length and type index for name; an unknown name leaves the controls
		/// unchanged.
		/// </summary>
		private void AcquireLengthTypeParameters(string name)
		{
			if (!type_Selected) return;
			
			DuctCtrlDamperData data;

			
			data = dataList.GetData(name);
			if (data == null) return;
			
			
			comboBoxLength.ValueDouble = data.LengthInCircle;
			comboBoxType.SelectedIndex = data.TypeIndex;
		}
		
		
		/// <summary>
		/// Writes the current length and type back to an existing entry only; unknown names are
		/// skipped, unlike UpdateParameters, which creates them.
		/// </summary>
		private void UpdateLengthTypeParameters(string name)
		{
			if (!type_Selected) return;
			
			DuctCtrlDamperData data;
			
			
			data = dataList.GetData(name);
			if (data == null) return;
			
			
			data.LengthInCircle = comboBoxLength.ValueDouble;
			data.TypeIndex = comboBoxType.SelectedIndex;
			
			dataList.SetData(data);
		}
		
		
		/// <summary>
		/// Applies pin flags by position, stopping at the shorter of checkes and dataList. When a
		/// name was picked, it saves the current values under the old name, sets the new name and
		/// loads its values. Setting the text also updates keepTypeName through TextChanged.
		/// </summary>
		public void DropDownClosed(string text, List<bool> checkes)
		{
			int i;
			DuctCtrlDamperData data;
			

			if (dataList.Count > 0)
			{
				i = 0;

				while(i < checkes.Count)
				{
					data = dataList.get_Data(i);
					data.Fixed = checkes[i];
					dataList.SetData(data);
					
					++i;
					if (i == dataList.Count)
					{
						break;
					}
				}
			}
			

			if (!string.IsNullOrEmpty(text))
			{
				UpdateLengthTypeParameters(keepTypeName);
					
				textBoxWithHeadlineName.Text = text;
				AcquireLengthTypeParameters(text);
				
				
				raise_ImageChanged(null, null);
			}
		}
		

		/// <summary>
		/// On a name change it saves the shown values under the previous name (once started),
		/// records the new name and loads its stored values.
		/// </summary>
		private void comboBoxWithHeadlineType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (started) UpdateLengthTypeParameters(keepTypeName);

			keepTypeName = textBoxWithHeadlineName.Text;
			AcquireLengthTypeParameters(textBoxWithHeadlineName.Text);
			
			
			raise_ImageChanged(null, null);
		}

		
		private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);
		}
		
		
		private void comboBoxHandle_SelectedIndexChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);
		}
		
		
		private void comboBoxDisplayLine_SelectedIndexChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);
		}

		
		/// <summary>
		/// No-print is usable only when route info is both enabled and checked.
		/// </summary>
		private void CheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxNoPrint.Enabled = checkBox1.Enabled && checkBox1.Checked;
		}

		
		/// <summary>
		/// Opens the history popup just under the name box's edit area, headline width + 4 px from
		/// its left. Width = button width + (button X − headline width − box X), so it reaches from
		/// the edit area to the button's right edge.
		/// </summary>
		private void dropDownButton_Click(object sender, System.EventArgs e)
		{
			DropDownFormPinList form = new DropDownFormPinList();
			form.StartPosition = FormStartPosition.Manual;

			System.Drawing.Point point;

			point = PointToScreen(textBoxWithHeadlineName.Location);
			
			point.X += textBoxWithHeadlineName.HeadlineWidth + 4;
			point.Y += textBoxWithHeadlineName.Size.Height;
			
			form.Location = point;
			
			int num;
			num = dropDownButton.Location.X - textBoxWithHeadlineName.HeadlineWidth - textBoxWithHeadlineName.Location.X;
			
			form.Width = dropDownButton.Width + num;
			
			
			form.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownClosed);

			
			DuctCtrlDamperData data;
			int i;
			
			if (dataList.Count > 0)
			{
				for(i = 0; i < dataList.Count; ++i)
				{
					data = dataList.get_Data(i);
					
					// Each history name is listed with its pin state; DropDownClosed receives the
					// choice.
					form.AddItem(data.Name, data.Fixed);
				}
			}
			
			
			form.Show(ValleLia.Application.MainForm);
		}
		
		
		/// <summary>
		/// Follows typed names only while type_Selected is true, so programmatic writes do not
		/// replace the name whose values are shown.
		/// </summary>
		private void textBoxWithHeadlineName_TextChanged(object sender, EventArgs e)
		{
			if (type_Selected) keepTypeName = textBoxWithHeadlineName.Text;
		}
	}
}
