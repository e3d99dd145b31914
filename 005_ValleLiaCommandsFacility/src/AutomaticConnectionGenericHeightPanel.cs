/*
 * A height panel that holds one absolute height in a combo-style value box, with a drop-down
 * history of up to ten earlier heights. Keys are built from "Cmd.Facility.AutomaticConnection"
 * plus the settingType name plus "HeightPanel.". The current value is stored as AbsoluteHeight,
 * and history entries are stored as AbsoluteHeightHistory.0 through AbsoluteHeightHistory.9.
 * AddHistoryHeight puts a value at the top of the list. HeightChanged is raised whenever editing
 * in the box ends, with no initialization guard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionGenericHeightPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// This is fixed at construction and is inserted into every key so each setting type keeps
		/// its own height and history.
		/// </summary>
		private Tools.AutomaticConnectionSettingType settingType;

		#region Controls
		private ValleLia.Forms.Controls.ValueBox absoluteHeightValueBox;
		private System.ComponentModel.Container components = null;
		#endregion

		public AutomaticConnectionGenericHeightPanel(Tools.AutomaticConnectionSettingType settingType)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.settingType = settingType;

			this.Text = "高さ";
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionGenericHeightPanel));
			this.absoluteHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// absoluteHeightValueBox
			// 
			resources.ApplyResources(this.absoluteHeightValueBox, "absoluteHeightValueBox");
			this.absoluteHeightValueBox.Name = "absoluteHeightValueBox";
			this.absoluteHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
			this.absoluteHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.absoluteHeightValueBox.ValueEditEnd += new System.EventHandler(this.AbsoluteHeightValueBox_ValueEditEnd);
			// 
			// AutomaticConnectionGenericHeightPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.absoluteHeightValueBox);
			this.Name = "AutomaticConnectionGenericHeightPanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region Event

		[Category("Event")]
		public event EventHandler HeightChanged;

		/// <summary>
		/// HeightChanged イベントを発生させます。
		/// </summary>
		protected void OnHeightChanged()
		{
			EventHandler handler = HeightChanged;
			if (handler != null)
				handler(this, null);
		}

		#endregion

		#region Properties
		/// <summary>
		/// 絶対高さを返します。
		/// </summary>
		public double AbsoluteHeight
		{
			get
			{
				return this.absoluteHeightValueBox.ValueDouble;
			}

			set
			{
				this.absoluteHeightValueBox.ValueDouble = value;
			}
		}
		#endregion

		#region ICommandChildPanel メンバ
		public virtual void AcquireParameters()
		{
			int i;
			string rootkey;
			string key;
			double value;
			rootkey = @"Cmd.Facility.AutomaticConnection";
			rootkey += this.settingType.ToString();
			rootkey += @"HeightPanel.";
			key = "AbsoluteHeight";
			// An absent key gives 3000.
			this.absoluteHeightValueBox.ValueDouble = Parameters.GetDouble(rootkey + key, 3000);
			// Indices 0 through 9 are probed and missing ones are skipped. The list therefore
			// holds at most ten entries, in stored index order, with any gaps closed up.
			for (i = 0; i < 10; i++)
			{
				key = (rootkey + @"AbsoluteHeightHistory." + i);

				if (Parameters.ContainsKey(key) == true)
				{
					value = Parameters.get_Double(key);

					this.absoluteHeightValueBox.Items.Add(value);
				}
			}
		}
		public virtual void UpdateParameters()
		{
			IEnumerator i;
			int historyIndex;
			string rootkey;
			string key;
			double value;
			rootkey = @"Cmd.Facility.AutomaticConnection";
			rootkey += this.settingType.ToString();
			rootkey += @"HeightPanel.";
			key = "AbsoluteHeight";
			Parameters.set_Double(rootkey + key, this.absoluteHeightValueBox.ValueDouble);

			historyIndex = 0;
			// The current items are written to consecutive indices starting at 0, so item order
			// becomes key order. A list of three items writes indices 0, 1 and 2.
			for (i = this.absoluteHeightValueBox.Items.GetEnumerator();
					i.MoveNext();)
			{
				// The cast requires every item to be a boxed double. Every item this class adds,
				// in AcquireParameters and AddHistoryHeight, is a double.
				value = (double)i.Current;
				key = rootkey + @"AbsoluteHeightHistory." + historyIndex;
				Parameters.set_Double(key, value);
				historyIndex++;
			}
		}
		#endregion

		#region Method
		/// <summary>
		/// 履歴に高さの値を追加します。
		/// </summary>
		/// <param name="heightValue">高さの値</param>
		public void AddHistoryHeight(double heightValue)
		{
			int removeIndex;
			double value;
			// The displayed value is captured before the list is changed and restored at the end,
			// so editing the history leaves ValueDouble as it was.
			value = this.absoluteHeightValueBox.ValueDouble;
			// An existing equal entry is removed first so the value only moves to the front and is
			// never duplicated.
			if (this.absoluteHeightValueBox.Items.Contains(heightValue))
			{
				this.absoluteHeightValueBox.Items.Remove(heightValue);
			}

			// Items are dropped from the end until at most nine remain, leaving room for the
			// insert. With ten items and a new value, one item is removed and the insert brings
			// the count back to ten. If the value was already present, its removal leaves nine, so
			// nothing more is trimmed.
			if (this.absoluteHeightValueBox.Items.Count >= 10)
			{
				do
				{
					removeIndex = (this.absoluteHeightValueBox.Items.Count - 1);
					this.absoluteHeightValueBox.Items.RemoveAt(removeIndex);
				} while (this.absoluteHeightValueBox.Items.Count >= 10);
			}
			this.absoluteHeightValueBox.Items.Insert(0, heightValue);
			this.absoluteHeightValueBox.ValueDouble = value;
		}
		#endregion

		#region Eventhandler
		private void AbsoluteHeightValueBox_ValueEditEnd(object sender, EventArgs e)
		{
			// This fires on every finished edit, including before AcquireParameters has run,
			// because this panel has no isInitialized flag.
			OnHeightChanged();
		}
		#endregion
	}
}
