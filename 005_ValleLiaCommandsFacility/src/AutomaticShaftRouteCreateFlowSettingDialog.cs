/*
 * Modal list editor for pairs of a Guid and a flow attribute. The caller loads pairs with
 * SetFlowAttributes and only after that sets SelectedFlowIndexs, because the setter resolves
 * indexes against the flows already loaded. The side buttons then add, edit, remove or reorder
 * entries. Add and edit both go through the edit dialog and ReadDialog. Every change ends in
 * RefreshList, which rebuilds the rows from flows. After OK the caller reads GetFlowAttributes and
 * SelectedFlowIndexs, and the indexes are recomputed from the current order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 系統の設定 (竪系統の設定): the list of flows, each added or edited in
	/// AutomaticShaftRouteCreateFlowSettingEditDialog, removed or moved up and down. A flow keeps
	/// the id it came with (the caller keeps its cells by it); added flows get new ids. The
	/// selected flow indexes follow their flows through moves and removals.
	/// </summary>
	public class AutomaticShaftRouteCreateFlowSettingDialog : Form
	{
		/// <summary>
		/// The document, the colors and isNotBlackBack are only passed on to each edit dialog this
		/// form opens.
		/// </summary>
		private readonly ValleLia.Databases.Document document;
		private readonly Colors colors;
		private readonly bool isNotBlackBack;
		/// <summary>
		/// Working copy of the flows in display order. List box row i always shows
		/// flows[i].Item2.Name.
		/// </summary>
		private readonly List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>> flows = new List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>>();
		/// <summary>
		/// Selection is kept as Guids rather than positions. A moved flow therefore stays selected,
		/// and RemoveFlow drops a removed flow's Guid.
		/// </summary>
		private readonly HashSet<Guid> selectedFlows = new HashSet<Guid>();
		private readonly ListBox flowListBox;

		public AutomaticShaftRouteCreateFlowSettingDialog(ValleLia.Databases.Document document, Colors colors, bool isNotBlackBack)
		{
			this.document = document;
			this.colors = colors;
			this.isNotBlackBack = isNotBlackBack;

			this.Text = "系統の設定";
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 300);

			// With IntegralHeight false, the four-side anchor can stretch the list to any height
			// instead of snapping it to whole rows. A double-click edits the highlighted row.
			this.flowListBox = new ListBox { Location = new Point(12, 12), Size = new Size(250, 240), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, IntegralHeight = false };
			this.flowListBox.DoubleClick += (s, e) => this.EditFlow();
			this.Controls.Add(this.flowListBox);

			// The side buttons stack at x 273. The 40-pixel step after 削除 sets the two reorder
			// buttons apart from the 30-pixel spacing above.
			this.AddSideButton("追加...", 12, (s, e) => this.AddFlow());
			this.AddSideButton("編集...", 42, (s, e) => this.EditFlow());
			this.AddSideButton("削除", 72, (s, e) => this.RemoveFlow());
			// The step passed to MoveFlow is -1 to move the row toward the top and 1 to move it
			// toward the bottom.
			this.AddSideButton("上へ", 112, (s, e) => this.MoveFlow(-1));
			this.AddSideButton("下へ", 142, (s, e) => this.MoveFlow(1));

			// Each button's DialogResult closes the form with that result. AcceptButton and
			// CancelButton bind Enter and Esc to these two buttons.
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 264), Size = new Size(75, 24), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(273, 264), Size = new Size(75, 24), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		private void AddSideButton(string text, int y, EventHandler click)
		{
			Button button = new Button { Text = text, Location = new Point(273, y), Size = new Size(75, 24), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			button.Click += click;
			this.Controls.Add(button);
		}

		/// <summary>
		/// Indexes (in the list order) of the flows chosen in the caller.
		/// </summary>
		public List<int> SelectedFlowIndexs
		{
			get
			{
				// Scans flows in order and reports the position of each selected Guid. For
				// example, a selected flow at 2 that is moved up reports 1.
				List<int> indexes = new List<int>();
				for (int i = 0; i < this.flows.Count; i++) {
					if (this.selectedFlows.Contains(this.flows[i].Item1)) {
						indexes.Add(i);
					}
				}
				return indexes;
			}
			set
			{
				// Clearing first means a null or empty value leaves nothing selected.
				this.selectedFlows.Clear();
				if (value == null) {
					return;
				}
				foreach (int index in value) {
					// Indexes outside 0 to Count-1 are skipped without error.
					if (index >= 0 && index < this.flows.Count) {
						this.selectedFlows.Add(this.flows[index].Item1);
					}
				}
			}
		}

		public void SetFlowAttributes(List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>> flowAttributes)
		{
			// Any earlier flows are replaced by Clone results that keep each caller's Guid, while
			// selectedFlows is left as it was. flowAttributes must not be null.
			this.flows.Clear();
			foreach (Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute> flow in flowAttributes) {
				this.flows.Add(new Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>(flow.Item1, flow.Item2.Clone()));
			}
			this.RefreshList(0);
		}

		public List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>> GetFlowAttributes()
		{
			// Returns a new list, so reordering it does not affect this dialog. The tuples and
			// their attributes are the same objects.
			return new List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>>(this.flows);
		}

		private void RefreshList(int selectedIndex)
		{
			this.flowListBox.BeginUpdate();
			this.flowListBox.Items.Clear();
			foreach (Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute> flow in this.flows) {
				this.flowListBox.Items.Add(flow.Item2.Name);
			}
			// A selectedIndex of -1 or one past the end leaves no row selected, for example after
			// the last flow is removed.
			if (selectedIndex >= 0 && selectedIndex < this.flowListBox.Items.Count) {
				this.flowListBox.SelectedIndex = selectedIndex;
			}
			this.flowListBox.EndUpdate();
		}

		/// <summary>
		/// The names in use, leaving out the flow at exceptIndex (its own name stays allowed).
		/// </summary>
		private StringCollection GetUsedNames(int exceptIndex)
		{
			StringCollection names = new StringCollection();
			for (int i = 0; i < this.flows.Count; i++) {
				// Passing -1 for a new flow excludes nothing, so every existing name is reported.
				if (i != exceptIndex) {
					names.Add(this.flows[i].Item2.Name);
				}
			}
			return names;
		}

		private void AddFlow()
		{
			using (AutomaticShaftRouteCreateFlowSettingEditDialog dialog = new AutomaticShaftRouteCreateFlowSettingEditDialog(this.document, this.colors, this.isNotBlackBack, this.GetUsedNames(-1))) {
				// Nothing is added if Initialize fails or the dialog closes with anything but OK.
				if (!dialog.Initialize() || ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK) {
					return;
				}
				AutomaticShaftRouteCreateFlowAttribute attribute = new AutomaticShaftRouteCreateFlowAttribute();
				ReadDialog(dialog, attribute);
				// The new flow gets a fresh Guid, so it starts unselected, and it becomes the
				// selected last row.
				this.flows.Add(new Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>(Guid.NewGuid(), attribute));
				this.RefreshList(this.flows.Count - 1);
			}
		}

		private void EditFlow()
		{
			// The list box index matches flows directly because RefreshList adds rows in flow
			// order.
			int index = this.flowListBox.SelectedIndex;
			if (index < 0 || index >= this.flows.Count) {
				return;
			}
			AutomaticShaftRouteCreateFlowAttribute attribute = this.flows[index].Item2;
			// This flow's own index is excluded from the used names, so keeping its current name
			// is accepted.
			using (AutomaticShaftRouteCreateFlowSettingEditDialog dialog = new AutomaticShaftRouteCreateFlowSettingEditDialog(this.document, this.colors, this.isNotBlackBack, this.GetUsedNames(index))) {
				if (!dialog.Initialize()) {
					return;
				}
				dialog.FlowName = attribute.Name;
				dialog.FlowColor = attribute.PenColor;
				dialog.LayerID = attribute.LayerID;
				dialog.PartsSubSetID = attribute.PartsSubSetID;
				if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK) {
					return;
				}
				// Writes straight into the stored attribute object. Cancel returns before this
				// line, so the flow is then left unchanged.
				ReadDialog(dialog, attribute);
				this.RefreshList(index);
			}
		}

		/// <summary>
		/// Add and edit both copy the same four fields through here: name, pen color, layer and
		/// parts subset.
		/// </summary>
		private static void ReadDialog(AutomaticShaftRouteCreateFlowSettingEditDialog dialog, AutomaticShaftRouteCreateFlowAttribute attribute)
		{
			attribute.Name = dialog.FlowName;
			attribute.PenColor = dialog.FlowColor;
			attribute.LayerID = dialog.LayerID;
			attribute.PartsSubSetID = dialog.PartsSubSetID;
		}

		private void RemoveFlow()
		{
			int index = this.flowListBox.SelectedIndex;
			if (index < 0 || index >= this.flows.Count) {
				return;
			}
			// The Guid is dropped from the selection while flows[index] still refers to it.
			this.selectedFlows.Remove(this.flows[index].Item1);
			this.flows.RemoveAt(index);
			// Selects the row that took the removed row's place, or else the new last row. For
			// example, removing index 2 of 3 selects 1. Removing the only flow gives -1, so
			// nothing is selected.
			this.RefreshList(System.Math.Min(index, this.flows.Count - 1));
		}

		private void MoveFlow(int step)
		{
			int index = this.flowListBox.SelectedIndex;
			int target = index + step;
			// Both ends must lie inside the list, so moving the top row up (target -1) or the
			// bottom row down does nothing.
			if (index < 0 || index >= this.flows.Count || target < 0 || target >= this.flows.Count) {
				return;
			}
			Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute> flow = this.flows[index];
			// Because step is 1 or -1, removing and reinserting at target swaps two adjacent rows.
			// For example, index 1 with step 1 puts the flow at 2 and the former row 2 at 1.
			this.flows.RemoveAt(index);
			this.flows.Insert(target, flow);
			this.RefreshList(target);
		}
	}
}
