using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Asks which of the values last used for a part the parts tree resets (its reset button):
	/// type number, name, parametric values, parts code, properties, connection sizes, symbol
	/// subscript and ratio, aggregation, electric attributes, lighting and the part's revision.
	/// The options that do not apply to the kind of part are hidden; the choices are kept per kind
	/// and per placing or editing. At least one option must be chosen.
	/// </summary>
	public class SpotPartsCtrlResetDialog : System.Windows.Forms.Form
	{
		public enum ResetTypes
		{
			None = 0,
			SystemParts,
			ParametricParts,
			UserParts,
			UserPartsEdit,
		}

		private readonly Dictionary<string, CheckBox> checkBoxes = new Dictionary<string, CheckBox>();
		private readonly List<string> order = new List<string>();
		private Button buttonAll;
		private Button buttonNone;
		private Button buttonOK;
		private Button buttonCancel;
		private string parameterSuffix = "";

		public SpotPartsCtrlResetDialog()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			AddOption("TypeNumber", "型番");
			AddOption("Name", "名称");
			AddOption("Parametric", "パラメトリック");
			AddOption("PartsCodeAndSubCode", "部材コード");
			AddOption("PartsInformation", "プロパティ");
			AddOption("ChainedSize", "接続口サイズ");
			AddOption("SymbolSubScript", "記号の添字");
			AddOption("SymbolRatio", "記号の比率");
			AddOption("Aggregate", "集計");
			AddOption("ElectricAttribute", "電気属性");
			AddOption("Illumination", "照明");
			AddOption("PartsRevision", "部材の改訂");
			int bottom = 12 + this.order.Count * 24;
			this.buttonAll = new Button();
			this.buttonAll.Text = "すべて選択";
			this.buttonAll.SetBounds(12, bottom + 6, 90, 23);
			this.buttonAll.Click += (s, e) => SetAll(true);
			this.buttonNone = new Button();
			this.buttonNone.Text = "すべて解除";
			this.buttonNone.SetBounds(108, bottom + 6, 90, 23);
			this.buttonNone.Click += (s, e) => SetAll(false);
			this.buttonOK = new Button();
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(60, bottom + 40, 75, 23);
			this.buttonCancel = new Button();
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(141, bottom + 40, 75, 23);
			this.Controls.AddRange(new Control[] { this.buttonAll, this.buttonNone, this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(228, bottom + 75);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "前回値のリセット";
			this.FormClosing += SpotPartsCtrlResetDialog_FormClosing;
			this.ResumeLayout(false);
		}

		private void AddOption(string key, string text)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = text;
			checkBox.SetBounds(12, 12 + this.order.Count * 24, 200, 21);
			this.Controls.Add(checkBox);
			this.checkBoxes[key] = checkBox;
			this.order.Add(key);
		}

		/// <summary>An option counts only while it is shown.</summary>
		private bool IsReset(string key)
		{
			CheckBox checkBox = this.checkBoxes[key];
			return checkBox.Enabled && checkBox.Checked;
		}

		private void Hide(string key)
		{
			CheckBox checkBox = this.checkBoxes[key];
			checkBox.Checked = false;
			checkBox.Enabled = false;
			checkBox.Visible = false;
		}

		private void SetAll(bool check)
		{
			foreach (CheckBox checkBox in this.checkBoxes.Values)
				checkBox.Checked = check && checkBox.Enabled;
		}

		public void InitResetType(ResetTypes type, bool isEdit)
		{
			InitResetType(type, isEdit, false);
		}

		/// <summary>
		/// Call before showing: loads the choices kept for the kind of part (and for placing or
		/// editing) and hides what does not apply: the parametric values but for parametric parts,
		/// the revision unless an edited user part's revision differs (isRevisionEnabled).
		/// </summary>
		public void InitResetType(ResetTypes type, bool isEdit, bool isRevisionEnabled)
		{
			this.parameterSuffix = type.ToString() + (isEdit ? ".Edit" : "");
			foreach (string key in this.order)
				this.checkBoxes[key].Checked = Parameters.GetBoolean(ParameterKey(key), false);
			if (type != ResetTypes.ParametricParts)
				Hide("Parametric");
			if (type != ResetTypes.UserPartsEdit || !isRevisionEnabled)
				Hide("PartsRevision");
		}

		private string ParameterKey(string key)
		{
			return "Cmd.SpotPartsCtrlResetDialog." + key + "." + this.parameterSuffix;
		}

		public bool IsResetTypeNumber { get { return IsReset("TypeNumber"); } }
		public bool IsResetName { get { return IsReset("Name"); } }
		public bool IsResetParametric { get { return IsReset("Parametric"); } }
		public bool IsResetPartsCodeAndSubCode { get { return IsReset("PartsCodeAndSubCode"); } }
		public bool IsResetPartsInformation { get { return IsReset("PartsInformation"); } }
		public bool IsResetChainedSize { get { return IsReset("ChainedSize"); } }
		public bool IsResetSymbolSubScript { get { return IsReset("SymbolSubScript"); } }
		public bool IsResetSymbolRatio { get { return IsReset("SymbolRatio"); } }
		public bool IsResetAggregate { get { return IsReset("Aggregate"); } }
		public bool IsResetElectricAttribute { get { return IsReset("ElectricAttribute"); } }
		public bool IsResetIllumination { get { return IsReset("Illumination"); } }
		public bool IsResetPartsRevision { get { return IsReset("PartsRevision"); } }

		/// <summary>OK needs one option chosen; the choices are kept.</summary>
		private void SpotPartsCtrlResetDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
				return;
			bool any = false;
			foreach (string key in this.order)
				any |= IsReset(key);
			if (!any)
			{
				Application.MessageBox.ShowError("リセットする項目を選択してください。", this.Text);
				e.Cancel = true;
				return;
			}
			foreach (string key in this.order)
			{
				if (this.checkBoxes[key].Enabled)
					Parameters.set_Boolean(ParameterKey(key), this.checkBoxes[key].Checked);
			}
		}
	}
}
