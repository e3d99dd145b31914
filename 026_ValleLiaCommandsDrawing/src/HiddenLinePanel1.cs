/*
 * Builds the first page of manual hidden-line options in code and mirrors it to and from the
 * shared Application.HiddenLineSettings. AcquireParameters copies the stored choices into the
 * controls and UpdateParameters copies them back, so the owning command calls the first before
 * showing the panel and the second to keep the user's choices. The panel does no hiding itself: it
 * re-raises its button clicks and radio changes through its public events, and keeps the start
 * button enabled according to the range choice and SetButtonEnable. Derived panels replace the
 * range group through AddRange and AcquireRange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Manual hidden lines in a viewport: the whole viewport or the selection, adding to the
	/// hidden lines already made or not, the order of hiding (height or purpose), and the start
	/// and settings buttons. The choices are Application.HiddenLineSettings'.
	/// </summary>
	public class HiddenLinePanel1 : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Protected so that a derived panel can relabel and reposition these controls in its own
		/// AddRange.
		/// </summary>
		protected RadioButton allRadioButton = new RadioButton();
		protected RadioButton selectRadioButton = new RadioButton();
		protected CheckBox addCheckBox = new CheckBox();
		protected RadioButton heightRadioButton = new RadioButton();
		protected RadioButton purposeRadioButton = new RadioButton();
		protected CheckBox purposeOrderCheckBox = new CheckBox();
		protected CheckBox routeDirectionCheckBox = new CheckBox();
		protected RadioButton dirVRadioButton = new RadioButton();
		protected RadioButton dirHRadioButton = new RadioButton();
		protected Button startButton = new Button();
		protected Button settingsButton = new Button();
		/// <summary>
		/// Holds the last value given to SetButtonEnable; it is false until then, so Start is off
		/// while the selection range is chosen.
		/// </summary>
		private bool selectionEnabled;

		public event EventHandler ButtonStartClick;
		public event EventHandler RadioButtonCheckedChanged;
		public event EventHandler PurposeRadioButtonCheckedChanged;
		public event EventHandler SettingsButtonClick;

		public HiddenLinePanel1()
		{
			Text = "隠線処理";
			// Each radio group sits in its own Panel because radio buttons are exclusive per
			// container; in one shared container, all six buttons would uncheck each other.
			var range = new Panel();
			range.Controls.Add(allRadioButton);
			range.Controls.Add(selectRadioButton);
			Controls.Add(range);
			var order = new Panel();
			order.Controls.Add(heightRadioButton);
			order.Controls.Add(purposeRadioButton);
			Controls.Add(order);
			var direction = new Panel();
			direction.Controls.Add(dirVRadioButton);
			direction.Controls.Add(dirHRadioButton);
			Controls.Add(direction);

			// y is the running top edge. With the base range it goes 4, then 50 after the range,
			// 72, 96 after the order row, 118, 140, and 166 after the direction row, so the panel
			// height becomes 198.
			int y = 4;
			y = AddRange(range, y);
			Place(addCheckBox, "既存の隠線に追加", 6, ref y);
			heightRadioButton.Text = "高さ順";
			heightRadioButton.SetBounds(0, 0, 90, 20);
			purposeRadioButton.Text = "用途順";
			purposeRadioButton.SetBounds(96, 0, 90, 20);
			order.SetBounds(6, y, 190, 20);
			y += 24;
			Place(purposeOrderCheckBox, "用途の優先順を使う", 6, ref y);
			Place(routeDirectionCheckBox, "ルートの向きで隠す", 6, ref y);
			dirVRadioButton.Text = "縦を上";
			dirVRadioButton.SetBounds(0, 0, 90, 20);
			dirHRadioButton.Text = "横を上";
			dirHRadioButton.SetBounds(96, 0, 90, 20);
			direction.SetBounds(20, y, 190, 20);
			y += 26;
			startButton.Text = "開始";
			startButton.SetBounds(6, y, 90, 26);
			settingsButton.Text = "設定...";
			settingsButton.SetBounds(104, y, 90, 26);
			Controls.Add(startButton);
			Controls.Add(settingsButton);
			Size = new Size(210, y + 32);

			// Only allRadioButton is hooked, because in this two-choice group any change of range
			// also changes that button.
			allRadioButton.CheckedChanged += (s, e) => { UpdateStart(); Raise(RadioButtonCheckedChanged, e); };
			purposeRadioButton.CheckedChanged += (s, e) => { purposeOrderCheckBox.Enabled = purposeRadioButton.Checked; Raise(PurposeRadioButtonCheckedChanged, e); };
			// The direction choices are usable only while hiding follows the route direction.
			routeDirectionCheckBox.CheckedChanged += (s, e) => { dirVRadioButton.Enabled = dirHRadioButton.Enabled = routeDirectionCheckBox.Checked; };
			startButton.Click += (s, e) => Raise(ButtonStartClick, e);
			settingsButton.Click += (s, e) => Raise(SettingsButtonClick, e);
		}

		/// <summary>The range choices (whole viewport, selection); the layout panel adds the current view.</summary>
		protected virtual int AddRange(Panel range, int y)
		{
			allRadioButton.Text = "ビューポート全体";
			allRadioButton.SetBounds(0, 0, 190, 20);
			selectRadioButton.Text = "選択した要素";
			selectRadioButton.SetBounds(0, 22, 190, 20);
			range.SetBounds(6, y, 190, 44);
			return y + 46;
		}

		/// <summary>
		/// Makes each box end at x 200 whatever its indent, then moves y down by the box's 20-pixel
		/// height plus a 2-pixel gap.
		/// </summary>
		protected void Place(CheckBox checkBox, string text, int x, ref int y)
		{
			checkBox.Text = text;
			checkBox.SetBounds(x, y, 200 - x, 20);
			Controls.Add(checkBox);
			y += 22;
		}

		protected void Raise(EventHandler handler, EventArgs e)
		{
			if (handler != null) {
				handler(this, e);
			}
		}

		public bool IsAll { get { return allRadioButton.Checked; } }

		public bool IsPurposeChecked { get { return purposeRadioButton.Checked; } }

		/// <summary>Start is possible with a selection, or when the whole range is chosen.</summary>
		public void SetButtonEnable(bool enable)
		{
			selectionEnabled = enable;
			UpdateStart();
		}

		protected virtual void UpdateStart()
		{
			// With the selection range chosen and no selection reported, Start is disabled; with
			// any other range it is always enabled.
			startButton.Enabled = selectionEnabled || !selectRadioButton.Checked;
		}

		public virtual void AcquireParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			AcquireRange(settings);
			addCheckBox.Checked = settings.IsAddChecked;
			purposeRadioButton.Checked = settings.IsPurposeChecked;
			heightRadioButton.Checked = !settings.IsPurposeChecked;
			purposeOrderCheckBox.Checked = settings.CheckPurposeOrder;
			// Enabled states are set directly because CheckedChanged does not fire when a loaded
			// value equals the current one.
			purposeOrderCheckBox.Enabled = settings.IsPurposeChecked;
			routeDirectionCheckBox.Checked = settings.CheckRouteDirection;
			dirVRadioButton.Checked = settings.IsRouteDirectionVChecked;
			dirHRadioButton.Checked = !settings.IsRouteDirectionVChecked;
			dirVRadioButton.Enabled = dirHRadioButton.Enabled = settings.CheckRouteDirection;
			UpdateStart();
		}

		protected virtual void AcquireRange(ValleLia.Tools.HiddenLineSettings settings)
		{
			allRadioButton.Checked = settings.IsAllChecked;
			selectRadioButton.Checked = !settings.IsAllChecked;
		}

		public virtual void UpdateParameters()
		{
			var settings = global::ValleLia.Application.HiddenLineSettings;
			settings.IsAllChecked = allRadioButton.Checked;
			settings.IsAddChecked = addCheckBox.Checked;
			settings.IsPurposeChecked = purposeRadioButton.Checked;
			settings.CheckPurposeOrder = purposeOrderCheckBox.Checked;
			settings.CheckRouteDirection = routeDirectionCheckBox.Checked;
			settings.IsRouteDirectionVChecked = dirVRadioButton.Checked;
		}
	}
}
