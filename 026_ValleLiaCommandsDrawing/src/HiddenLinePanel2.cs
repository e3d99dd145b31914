/*
 * Shows nine entity-kind check boxes on the second hidden-line page and mirrors them to and from
 * Application.HiddenLineSettings through AcquireParameters and UpdateParameters. The
 * external-reference box works differently: each change is written to the settings at once and
 * reported through External_CheckedChanged. The other boxes reach the settings only through
 * UpdateParameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The kinds of entity that manual hidden lines treat (Application.HiddenLineSettings), and
	/// whether external references take part.
	/// </summary>
	public class HiddenLinePanel2 : UserControl, ICommandChildPanel
	{
		private CheckBox pipeCheckBox = new CheckBox();
		private CheckBox ductCheckBox = new CheckBox();
		private CheckBox electricCheckBox = new CheckBox();
		private CheckBox machineCheckBox = new CheckBox();
		private CheckBox architectureCheckBox = new CheckBox();
		private CheckBox steelCheckBox = new CheckBox();
		private CheckBox check2DCheckBox = new CheckBox();
		private CheckBox check3DCheckBox = new CheckBox();
		private CheckBox externalCheckBox = new CheckBox();

		public event EventHandler External_CheckedChanged;

		public HiddenLinePanel2()
		{
			Text = "対象";
			int y = 4;
			// Stacks the boxes 22 pixels apart starting at y 4, so after nine boxes y is 202 and
			// the panel is 206 pixels high.
			foreach (var item in new[] {
				Tuple.Create(pipeCheckBox, "配管"), Tuple.Create(ductCheckBox, "ダクト"), Tuple.Create(electricCheckBox, "電気"),
				Tuple.Create(machineCheckBox, "機器"), Tuple.Create(architectureCheckBox, "建築"), Tuple.Create(steelCheckBox, "鉄骨"),
				Tuple.Create(check2DCheckBox, "2D要素"), Tuple.Create(check3DCheckBox, "3D要素"), Tuple.Create(externalCheckBox, "外部参照を含む") }) {
				item.Item1.Text = item.Item2;
				item.Item1.SetBounds(6, y, 190, 20);
				Controls.Add(item.Item1);
				y += 22;
			}
			Size = new Size(210, y + 4);
			// This handler also runs when AcquireParameters changes the box; it then writes back
			// the value just read and raises the event.
			externalCheckBox.CheckedChanged += (s, e) => {
				global::ValleLia.Application.HiddenLineSettings.CheckExternal = externalCheckBox.Checked;
				if (External_CheckedChanged != null) {
					External_CheckedChanged(this, e);
				}
			};
		}

		public bool IsExternal { get { return externalCheckBox.Checked; } }

		/// <summary>Off while hiding goes by purpose: architecture and steel then take no part.</summary>
		public bool ArchitectureEnabled
		{
			get { return architectureCheckBox.Enabled; }
			// The setter switches architecture and steel together, but the getter reports only
			// architecture, so the two stay in step only when changed through this property.
			set { architectureCheckBox.Enabled = value; steelCheckBox.Enabled = value; }
		}

		public virtual void AcquireParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			pipeCheckBox.Checked = settings.CheckPipe;
			ductCheckBox.Checked = settings.CheckDuct;
			electricCheckBox.Checked = settings.CheckElectric;
			machineCheckBox.Checked = settings.CheckMachine;
			architectureCheckBox.Checked = settings.CheckArchitecture;
			steelCheckBox.Checked = settings.CheckSteel;
			check2DCheckBox.Checked = settings.Check2D;
			check3DCheckBox.Checked = settings.Check3D;
			externalCheckBox.Checked = settings.CheckExternal;
		}

		/// <summary>
		/// Writes every box, including the external one that its handler may already have stored.
		/// </summary>
		public virtual void UpdateParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			settings.CheckPipe = pipeCheckBox.Checked;
			settings.CheckDuct = ductCheckBox.Checked;
			settings.CheckElectric = electricCheckBox.Checked;
			settings.CheckMachine = machineCheckBox.Checked;
			settings.CheckArchitecture = architectureCheckBox.Checked;
			settings.CheckSteel = steelCheckBox.Checked;
			settings.Check2D = check2DCheckBox.Checked;
			settings.Check3D = check3DCheckBox.Checked;
			settings.CheckExternal = externalCheckBox.Checked;
		}
	}
}
