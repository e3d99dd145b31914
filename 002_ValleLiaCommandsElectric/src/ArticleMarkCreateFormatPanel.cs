/*
 * Edits the mark's display format: two checkboxes for mark and subscript backgrounds and a
 * drop-down for the subscript angle mode. The drop-down's names come from the TextBaseAngleMode
 * value list. SubscriptAngleMode converts between those names and the enum through that list.
 * AcquireParameters and UpdateParameters move the three values to and from command.Settings under
 * fixed keys, and checkbox changes raise ParamChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.ElectricWire;
using ValleLia.Entities.Drawing;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkCreateFormatPanel : UserControl, ICommandChildPanel
	{
		#region フィールド
		CheckBox checkBoxMarkBackground;
		CheckBox checkBoxMarkSubscriptBackground;
		Label label1;
		/// <summary>
		/// Drop-down list of the names in the TextBaseAngleMode value list; its position matches
		/// the list position, and the list style keeps its text to one of those names.
		/// </summary>
		ValueBox comboBoxWithHeadlineTextMode;
		System.ComponentModel.Container components;
		Command command;
		#endregion

		#region プロパティ
		public bool MarkBackground
		{
			get
			{
				return checkBoxMarkBackground.Checked;
			}
			set
			{
				checkBoxMarkBackground.Checked=value;
			}
		}
		public bool MarkSubscriptBackground
		{
			get
			{
				return checkBoxMarkSubscriptBackground.Checked;
			}
			set
			{
				checkBoxMarkSubscriptBackground.Checked=value;
			}
		}
		public SubscriptAngleMode SubscriptAngleMode
		{
			get
			{
				// Maps the shown name back to its stored value and parses it as the enum; a
				// missing list or a name with no value gives the enum default.
				ValueList valueList = Application.ValueLists["TextBaseAngleMode"];
				if (valueList == null)
				{
					GC.KeepAlive(this);
					return default(SubscriptAngleMode);
				}
				string valueOfName = valueList.get_ValueOfName(comboBoxWithHeadlineTextMode.Text);
				if (string.IsNullOrEmpty(valueOfName))
				{
					GC.KeepAlive(this);
					return default(SubscriptAngleMode);
				}
				SubscriptAngleMode result = StringConvert.ToEnum<SubscriptAngleMode>(valueOfName);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				ValueList valueList = Application.ValueLists["TextBaseAngleMode"];
				if (valueList == null)
				{
					GC.KeepAlive(this);
					return;
				}
				// Looks up the value's position in the list, relying on the items having been
				// added in list order; an unknown value (-1) or an index past the items, e.g. 5
				// with 3 items, selects item 0.
				int modeIndex=valueList.get_IndexOfValue(value.ToString());
				if (modeIndex < 0 || comboBoxWithHeadlineTextMode.Items.Count <= modeIndex)
				{
					modeIndex = 0;
				}
				comboBoxWithHeadlineTextMode.SelectedIndex=modeIndex;
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region パブリック イベント
		public event EventHandler ParamChanged;
		#endregion

		#region コンストラクタ
		public ArticleMarkCreateFormatPanel(Command command)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "Format";

			ValueList valueList = Application.ValueLists["TextBaseAngleMode"];
			// Without the value list the combo stays empty, and both SubscriptAngleMode accessors
			// return early.
			if (valueList != null)
			{
				comboBoxWithHeadlineTextMode.Items.AddRange(valueList.GetNameArray());
			}
			this.command=command;
		}
		#endregion

		#region パブリック メソッド
		public virtual void AcquireParameters()
		{
			string name="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkBackground";
			MarkBackground=command.Settings.GetBoolean(name, true);
			string name2="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkSubscriptBackground";
			MarkSubscriptBackground=command.Settings.GetBoolean(name2, true);
			string name3="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkSubscriptAngleMode";
			// The angle mode is stored as an enum and applied through the property, which turns it
			// into the matching list position.
			SubscriptAngleMode=command.Settings.GetEnum<SubscriptAngleMode>(name3, default(SubscriptAngleMode));
			GC.KeepAlive(this);
		}
		public virtual void UpdateParameters()
		{
			string name="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkBackground";
			command.Settings.set_Boolean(name, MarkBackground);
			string name2="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkSubscriptBackground";
			command.Settings.set_Boolean(name2, MarkSubscriptBackground);
			string name3="Cmd.Facility.ArticleMarkCreateFormatPanel.MarkSubscriptAngleMode";
			// Saved through SetValue under the same key that GetEnum reads back in
			// AcquireParameters.
			command.Settings.SetValue(name3, SubscriptAngleMode);
			GC.KeepAlive(this);
		}
		#endregion

		#region プライベート メソッド
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkCreateFormatPanel));
			checkBoxMarkBackground = new CheckBox();
			checkBoxMarkSubscriptBackground = new CheckBox();
			label1 = new Label();
			comboBoxWithHeadlineTextMode = new ValueBox();
			SuspendLayout();
			resources.ApplyResources(checkBoxMarkBackground, "checkBoxMarkBackground");
			checkBoxMarkBackground.Name = "checkBoxMarkBackground";
			checkBoxMarkBackground.CheckedChanged += new EventHandler(CheckBoxMarkBackground_CheckedChanged);
			resources.ApplyResources(checkBoxMarkSubscriptBackground, "checkBoxMarkSubscriptBackground");
			checkBoxMarkSubscriptBackground.Name = "checkBoxMarkSubscriptBackground";
			checkBoxMarkSubscriptBackground.CheckedChanged += new EventHandler(CheckBoxMarkSubscriptBackground_CheckedChanged);
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(comboBoxWithHeadlineTextMode, "comboBoxWithHeadlineTextMode");
			comboBoxWithHeadlineTextMode.Name = "comboBoxWithHeadlineTextMode";
			comboBoxWithHeadlineTextMode.Style = ValueBoxStyle.DropDownList;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(comboBoxWithHeadlineTextMode);
			Controls.Add(label1);
			Controls.Add(checkBoxMarkSubscriptBackground);
			Controls.Add(checkBoxMarkBackground);
			Name = "ArticleMarkCreateFormatPanel";
			ResumeLayout(false);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Only the two checkboxes raise ParamChanged; changing the angle mode raises nothing from
		/// this panel.
		/// </summary>
		void CheckBoxMarkBackground_CheckedChanged(object sender, EventArgs e)
		{
			ParamChanged?.Invoke(this, null);
		}
		void CheckBoxMarkSubscriptBackground_CheckedChanged(object sender, EventArgs e)
		{
			ParamChanged?.Invoke(this, null);
		}
		#endregion
	}
}
