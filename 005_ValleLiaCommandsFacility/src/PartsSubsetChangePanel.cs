/*
 * Panel for the material change command. It holds the change mode, a list of pipe materials with a
 * configure button, three editable size boxes, a flow-measure button and the insulation thickness
 * for refrigerant mode. Stored mode and thickness are loaded before the handlers are attached. The
 * caller fills the materials with AddPartsSubSetComboBox and the size candidates with SetSizeList.
 * Material selection changes are passed on as PartsSubSetSelectedChanged. That event is held back
 * while the list is replaced and raised once afterwards. It is also raised when the handle is
 * created and when PartsSubSetID finds a match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 材料変更のパネルです：変更方法（Mode：0 材料とサイズ、1 冷媒現調（保温なしの外径からサイズを決める）、2 材料のみ）、
	/// 配管の材料（資材サブセット）と材料の設定ボタン、サイズ1～3、フローメジャーボタン、冷媒現調の保温厚。
	/// </summary>
	public class PartsSubsetChangePanel : FacilityChildPanel
	{
		private readonly RadioButton sizeModeRadioButton;
		private readonly RadioButton refrigerantModeRadioButton;
		private readonly RadioButton materialModeRadioButton;
		private readonly PartsSubsetTreeComboBox partsSubSetComboBox;
		private readonly Button partsSubSetConfigureButton;
		/// <summary>
		/// Index 0 to 2 matches Size1 to Size3 and the three lists given to SetSizeList.
		/// </summary>
		private readonly ComboBox[] sizeComboBoxes = new ComboBox[3];
		private readonly Button ductulatorButton;
		private readonly TextBox insulationThicknessTextBox;
		/// <summary>
		/// Holds the type last given to SetSizeList, with null stored as empty.
		/// </summary>
		private string sizeType = string.Empty;
		/// <summary>
		/// Set while the material list is replaced, so the combo box's intermediate selection
		/// changes are not passed on.
		/// </summary>
		private bool noEventPartsSubSetSelectedChanged;

		/// <summary>材料の設定ボタンが押されたとき</summary>
		public event EventHandler PartsSubSetConfigureButtonClick;

		/// <summary>材料が変わったとき</summary>
		public event EventHandler PartsSubSetSelectedChanged;

		/// <summary>フローメジャーボタンが押されたとき</summary>
		public event EventHandler DuctulatorButtonClick;

		public PartsSubsetChangePanel()
			: base("材料の変更")
		{
			sizeModeRadioButton = AddRadio("材料とサイズ");
			refrigerantModeRadioButton = AddRadio("冷媒現調");
			materialModeRadioButton = AddRadio("材料のみ");
			AddRow(new Label { AutoSize = true, Text = "材料" });
			partsSubSetComboBox = AddRow(new PartsSubsetTreeComboBox { Width = 110 }, 50, true);
			partsSubSetConfigureButton = AddRow(new Button { Text = "…", Width = 24, UseVisualStyleBackColor = true }, 164, true);
			for (int i = 0; i < sizeComboBoxes.Length; i++)
			{
				sizeComboBoxes[i] = AddCombo("サイズ" + (i + 1));
				// DropDown style lets the user type a size that is not in the list; GetSize parses
				// whatever text is there.
				sizeComboBoxes[i].DropDownStyle = ComboBoxStyle.DropDown;
			}
			ductulatorButton = AddRow(new Button { Text = "フローメジャー", AutoSize = true, UseVisualStyleBackColor = true });
			insulationThicknessTextBox = AddText("保温厚", "0");
			// Runs before the handlers are attached, so loading the stored mode and thickness
			// neither saves nor toggles anything twice.
			AcquireParameters();

			sizeModeRadioButton.CheckedChanged += ModeChanged;
			refrigerantModeRadioButton.CheckedChanged += ModeChanged;
			materialModeRadioButton.CheckedChanged += ModeChanged;
			// A thickness edit only saves; no event is raised.
			insulationThicknessTextBox.TextChanged += (sender, e) => UpdateParameters();
			partsSubSetComboBox.SelectedChanged += PartsSubSetComboBox_SelectedChanged;
			partsSubSetConfigureButton.Click += (sender, e) => Raise(PartsSubSetConfigureButtonClick, e);
			ductulatorButton.Click += (sender, e) => Raise(DuctulatorButtonClick, e);
		}

		/// <summary>0 材料とサイズ、1 冷媒現調、2 材料のみ</summary>
		public int Mode
		{
			// A negative index is clamped to 0, so an unchecked group reads as mode 0.
			get { return System.Math.Max(0, CheckedIndex(sizeModeRadioButton, refrigerantModeRadioButton, materialModeRadioButton)); }
		}

		/// <summary>冷媒現調で設定する保温厚</summary>
		public double InsulationThickness
		{
			get { return ToDouble(insulationThicknessTextBox, 0.0); }
		}

		/// <summary>選択中の材料のID（なければ 0）。見つからないIDは選択を変えません。</summary>
		public uint PartsSubSetID
		{
			get
			{
				var subSet = partsSubSetComboBox.SelectedObject as PartsSubSet;
				// Returns 0 when nothing is selected or the selected object is not a PartsSubSet.
				return (subSet != null) ? subSet.ID : 0;
			}
			set
			{
				if (partsSubSetComboBox.Items == null) return;
				// Searches in sorted path order and selects the first material with that ID. The
				// event is raised only on a match, and an unknown ID leaves the selection and
				// listeners untouched.
				foreach (var key in partsSubSetComboBox.GetSortPaths())
				{
					var subSet = partsSubSetComboBox.Items[key] as PartsSubSet;
					if (subSet != null && subSet.ID == value)
					{
						partsSubSetComboBox.SelectedPath = key;
						Raise(PartsSubSetSelectedChanged, EventArgs.Empty);
						return;
					}
				}
			}
		}

		/// <summary>SetSizeList で渡されたサイズ種類（サイズカテゴリ）</summary>
		public string SizeType
		{
			get { return sizeType; }
		}

		public double Size1
		{
			get { return GetSize(0); }
			set { sizeComboBoxes[0].Text = value.ToString(); }
		}

		public double Size2
		{
			get { return GetSize(1); }
			set { sizeComboBoxes[1].Text = value.ToString(); }
		}

		public double Size3
		{
			get { return GetSize(2); }
		}

		/// <summary>
		/// 配管の材料を材料リストに入れ、先頭を選びます（キーが同じものには (1)～(99) を付けます）。
		/// </summary>
		public void AddPartsSubSetComboBox(DbEntities entities)
		{
			// A null collection leaves the current list and selection unchanged.
			if (entities == null) return;
			var items = new Dictionary<string, object>();
			foreach (DbEntity entity in entities.Values)
			{
				var subSet = entity as PartsSubSet;
				// Only pipe materials are listed; everything else is skipped.
				if (subSet == null || !subSet.IsPipe()) continue;
				string key = subSet.GetSubsetShortKey();
				// Each retry builds from the base key, so three materials keyed "A" become "A",
				// "A(1)" and "A(2)", never "A(1)(2)".
				for (int i = 1; items.ContainsKey(key) && i < 100; i++)
				{
					key = subSet.GetSubsetShortKey() + "(" + i + ")";
				}
				// If "(1)" to "(99)" are all taken, the material is left out of the list.
				if (!items.ContainsKey(key))
				{
					items.Add(key, subSet);
				}
			}
			// The event is suppressed while the items are replaced and the first one is selected,
			// then raised once even if the list is empty.
			noEventPartsSubSetSelectedChanged = true;
			partsSubSetComboBox.Items = items;
			partsSubSetComboBox.SelectFirstObject();
			noEventPartsSubSetSelectedChanged = false;
			Raise(PartsSubSetSelectedChanged, EventArgs.Empty);
		}

		/// <summary>材料リストの並び順を設定します。</summary>
		public void SetPartsSubSetOrder(PartsSubSetOrder order)
		{
			partsSubSetComboBox.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(order);
		}

		/// <summary>
		/// サイズの候補を設定します。null のリストのサイズ欄は使いません。今のサイズが候補にないときは先頭にします。
		/// </summary>
		public void SetSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType)
		{
			this.sizeType = sizeType ?? string.Empty;
			var lists = new[] { sizes1, sizes2, sizes3 };
			for (int i = 0; i < sizeComboBoxes.Length; i++)
			{
				var comboBox = sizeComboBoxes[i];
				// The current text is kept before the items are cleared, so a still-valid size
				// survives the new list.
				string text = comboBox.Text;
				comboBox.Items.Clear();
				// A null list disables its box and clears its items, but the old text stays.
				comboBox.Enabled = lists[i] != null;
				if (lists[i] == null) continue;
				comboBox.Items.AddRange(lists[i].ToArray());
				// For example, text "50" with candidates "20" and "25" becomes "20"; if "50" is a
				// candidate, or the list is empty, "50" stays.
				comboBox.Text = (lists[i].Contains(text) || lists[i].Count == 0) ? text : lists[i][0];
			}
			// The flow-measure button is usable only for pipe size types or duct categories; any
			// other type disables it.
			bool isPipeOrDuct = ValleLia.Entities.FacilityItems.Size.IsPipeType(ValleLia.Entities.FacilityItems.Size.GetSizeType(this.sizeType))
				|| ValleLia.Entities.FacilityItems.Size.IsDuctCategory(this.sizeType);
			ductulatorButton.Enabled = isPipeOrDuct;
		}

		/// <summary>フローメジャーボタンが表示され使えるか</summary>
		public bool IsDuctulatorButtonEnabled()
		{
			// Both conditions are needed, so a hidden but enabled button counts as unusable.
			return ductulatorButton.Visible && ductulatorButton.Enabled;
		}

		public override void AcquireParameters()
		{
			int mode = ValleLia.Application.Parameters.GetInt32(ParameterKey + "Mode", 0);
			// A stored mode outside 0 to 2 falls back to 0.
			CheckIndex((mode >= 0 && mode <= 2) ? mode : 0, sizeModeRadioButton, refrigerantModeRadioButton, materialModeRadioButton);
			insulationThicknessTextBox.Text = ValleLia.Application.Parameters.GetDouble(ParameterKey + "InsulationThickness", 0.0).ToString();
			// Thickness can be edited only in refrigerant mode (1).
			insulationThicknessTextBox.Enabled = Mode == 1;
		}

		public override void UpdateParameters()
		{
			if (!SaveParameters) return;
			ValleLia.Application.Parameters.set_Int32(ParameterKey + "Mode", Mode);
			ValleLia.Application.Parameters.set_Double(ParameterKey + "InsulationThickness", InsulationThickness);
		}

		/// <summary>表示されたときに材料のサイズ一覧を作らせます（コマンドはパネルを作ってからイベントを受けるため）。</summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// OnHandleCreated runs whenever a handle is created, so a recreated handle raises the
			// event again.
			Raise(PartsSubSetSelectedChanged, e);
		}

		private double GetSize(int index)
		{
			double value;
			// Empty or unparsable text gives 0.0.
			return double.TryParse(sizeComboBoxes[index].Text, out value) ? value : 0.0;
		}

		private void ModeChanged(object sender, EventArgs e)
		{
			var radioButton = sender as RadioButton;
			if (radioButton != null && !radioButton.Checked) return;
			insulationThicknessTextBox.Enabled = Mode == 1;
			UpdateParameters();
		}

		private void PartsSubSetComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Selection changes made by AddPartsSubSetComboBox are dropped here; that method
			// raises the event once itself.
			if (noEventPartsSubSetSelectedChanged) return;
			Raise(PartsSubSetSelectedChanged, e);
		}

		private void Raise(EventHandler handler, EventArgs e)
		{
			// Takes the delegate value at the time of the call; the lambdas above read the event
			// field at click time, so handlers added later are still reached.
			if (handler != null) handler(this, e);
		}
	}

	/// <summary>
	/// 材料変更のコンテキストパネルです：フローメジャーボタン（材料変更パネルで使えるときだけ使えます）。
	/// </summary>
	public class PartsSubsetChangeContextPanel : FacilityChildPanel
	{
		/// <summary>フローメジャーボタンが押されたとき</summary>
		public event EventHandler DuctulatorButtonClick;

		public PartsSubsetChangeContextPanel(PartsSubsetChangePanel panel)
			: base("材料の変更")
		{
			// Turns off SaveParameters, which the other panels check before writing to the
			// application parameters.
			SaveParameters = false;
			var ductulatorButton = AddRow(new Button { Text = "フローメジャー", AutoSize = true, UseVisualStyleBackColor = true });
			// The state is copied once when the panel is built; later changes to the main panel's
			// button are not followed, and a null panel leaves it disabled.
			ductulatorButton.Enabled = panel != null && panel.IsDuctulatorButtonEnabled();
			ductulatorButton.Click += (sender, e) =>
			{
				EventHandler handler = DuctulatorButtonClick;
				if (handler != null) handler(this, e);
			};
		}
	}
}
