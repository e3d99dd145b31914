/*
 * Modal dialog that collects one tapping to add to a machine control header: a base point (the
 * left end or an existing tapping), a distance, a part type, a size and a length. The constructor
 * builds the controls and then calls SetComboBox, which fills the base list from the tap count and
 * the type list from a value list. Selecting the first type fires the type-change handler, which
 * reloads the size list from the parts folder that GetPartsPath picks for the type index. Callers
 * read the results through the properties after OK or Cancel sets the DialogResult.
 */
#nullable disable

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ComboBox = ValleLia.Forms.Controls.ComboBoxWithUnit;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 装置ヘッダータッピング追加ダイアログ
	/// </summary>
	public class MachineCtrlHeaderAddTappingDialog : Form
	{
		/// <summary>
		/// Item 0 is the left end and item k is tapping No.k, as filled by SetComboBox.
		/// </summary>
		private ComboBox comboBoxWithUnitBase;
		private Label label1;
		private TextBoxWithUnit textBoxWithUnit1;
		private Label label2;
		private Button buttonOK;
		private Button buttonCancel;
		private ComboBoxWithHeadline comboBoxWithHeadlineType;
		private ComboBoxWithHeadline comboBoxWithHeadlineSize;
		private TextBoxWithHeadline textBoxWithHeadlineLength;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container _components = null;

		/// <summary>
		/// Read by the type-change handler, so it must be assigned before SetComboBox triggers that
		/// handler.
		/// </summary>
		private PartsSheets sheets;

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="tapCount">タッピング数</param>
		/// <param name="sheets">部材シート</param>
		public MachineCtrlHeaderAddTappingDialog(int tapCount, PartsSheets sheets)
			: base()
		{
			//
			// Windows フォーム デザイナー サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			this.sheets = sheets;

			// Runs after the sheets field is set, because selecting type index 0 here fires the
			// handler that reads it.
			SetComboBox(tapCount);
		}

		/// <summary>
		///使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this._components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineCtrlHeaderAddTappingDialog));
			this.comboBoxWithUnitBase = new ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxWithUnit1 = new TextBoxWithUnit();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineType = new ComboBoxWithHeadline();
			this.comboBoxWithHeadlineSize = new ComboBoxWithHeadline();
			this.textBoxWithHeadlineLength = new TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// comboBoxWithUnitBase
			// 
			resources.ApplyResources(this.comboBoxWithUnitBase, "comboBoxWithUnitBase");
			this.comboBoxWithUnitBase.DropDownHeight = 300;
			this.comboBoxWithUnitBase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithUnitBase.Name = "comboBoxWithUnitBase";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBoxWithUnit1
			// 
			resources.ApplyResources(this.textBoxWithUnit1, "textBoxWithUnit1");
			this.textBoxWithUnit1.Name = "textBoxWithUnit1";
			this.textBoxWithUnit1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineType
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineType, "comboBoxWithHeadlineType");
			this.comboBoxWithHeadlineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineType.Name = "comboBoxWithHeadlineType";
			this.comboBoxWithHeadlineType.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineType_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
			this.comboBoxWithHeadlineSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// MachineCtrlHeaderAddTappingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.comboBoxWithHeadlineSize);
			this.Controls.Add(this.comboBoxWithHeadlineType);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxWithUnit1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxWithUnitBase);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MachineCtrlHeaderAddTappingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// 基準点脚No
		/// </summary>
		public int BaseLeg
		{
			get
			{
				int result = this.comboBoxWithUnitBase.SelectedIndex;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Maps a tapping number (0-based) to list index value+1, skipping the left-end
				// item; with 3 taps there are 4 items, so 2 gives index 3 while 3 or -1 falls back
				// to index 0, the left end.
				if (0 <= value && value + 1 < this.comboBoxWithUnitBase.Items.Count)
				{
					this.comboBoxWithUnitBase.SelectedIndex = value + 1;
				}
				else
				{
					this.comboBoxWithUnitBase.SelectedIndex = 0;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 距離
		/// </summary>
		public double Distance
		{
			get
			{
				double result = this.textBoxWithUnit1.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.textBoxWithUnit1.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// サイズ
		/// </summary>
		public double Size
		{
			get
			{
				double result = this.comboBoxWithHeadlineSize.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.comboBoxWithHeadlineSize.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 部材パス
		/// </summary>
		public string PartsPath
		{
			get
			{
				string result = GetPartsPath(this.comboBoxWithHeadlineType.SelectedIndex);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 部材名
		/// </summary>
		public string TypeName
		{
			get
			{
				string result = this.comboBoxWithHeadlineType.Text;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.comboBoxWithHeadlineType.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 長さ
		/// </summary>
		public double Length
		{
			get
			{
				double result;
				// Index 7 is the type that GetPartsPath maps to the wedge socket folder; the
				// handler disables the length box for it, and this getter reports 0.0.
				if(this.comboBoxWithHeadlineType.SelectedIndex!= 7)  result= this.textBoxWithHeadlineLength.ValueDouble;
				else result = 0.0 ;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.textBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// リストボックスをセットする
		/// </summary>
		/// <param name="legCount">タッピング数</param>
		private void SetComboBox(int legCount)
		{
			this.comboBoxWithUnitBase.Items.Add("左端");
            for (int i = 0; i < legCount; i++)
            {
                // One entry per existing tapping, numbered from 1.
                this.comboBoxWithUnitBase.Items.Add(String.Format("No.{0}のタッピング", i + 1));
            }
            this.comboBoxWithUnitBase.SelectedIndex = 0;

			const string id = "MachineCtrlHeader.Kind";

			ValueList sel = ValleLia.Application.ValueLists[id];
            // Type names are matched to GetPartsPath cases by position, so their order decides
            // which folder each type loads.
            if (sel != null) this.comboBoxWithHeadlineType.Items.AddRange(sel.GetNameArray());
			this.comboBoxWithHeadlineType.SelectedIndex = 0;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// フォルダパスを得る
		/// </summary>
		/// <returns>フォルダパス</returns>
		/// <param name="no">0base index</param>
		private string GetPartsPath(int no)
		{
			PartsID id = null;
			// Any index outside 0–7, including -1 when nothing is selected, leaves id null and
			// returns an empty string.
			switch (no)
			{
			case 0:
				id = PartsID.GetWeldF5KFolderPartsID();
				break;
			case 1:
				id = PartsID.GetWeldF10KFolderPartsID();
				break;
			case 2:
				id = PartsID.GetWeldThickF10KFolderPartsID();
				break;
			case 3:
				id = PartsID.GetWeldF16KFolderPartsID();
				break;
			case 4:
				id = PartsID.GetWeldF20KFolderPartsID();
				break;
			case 5:
				id = PartsID.GetWeldF40KFolderPartsID();
				break;
			case 6:
				id = PartsID.GetWeldF63KFolderPartsID();
				break;
			case 7:
				id = PartsID.GetWedgeSocketFolderPartsID();
				break;
			}
			if(id!=null){
				var result = id.FolderFullID;
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return "";
		}

        private void comboBoxWithHeadlineType_SelectedIndexChanged(object sender, EventArgs e)
        {

			// The previous size is kept so it can be selected again if the new type's folder
			// offers it.
			double val = this.comboBoxWithHeadlineSize.ValueDouble;			

			this.comboBoxWithHeadlineSize.Items.Clear();

			var folder = this.sheets.GetPartsFolder(GetPartsPath(this.comboBoxWithHeadlineType.SelectedIndex));
			// Without a folder the size list stays empty and the length box keeps its previous
			// enabled state.
			if (folder == null)
			{
				GC.KeepAlive(this);
				return;
			}

			foreach(var item in folder.ItemIDs)
            {
				// Each item ID except "default" becomes a size entry, cut at the first "×" so that
				// "12×40" shows as "12".
				if (item == "default") continue;

				string name = item;

				var pos = item.IndexOf("×");

				if(pos >= 0) name = item.Substring(0,pos);

				this.comboBoxWithHeadlineSize.Items.Add( name );
            }

			// The old size is kept only if its default ToString text equals one of the trimmed
			// names.
			if(this.comboBoxWithHeadlineSize.Items.Contains(val.ToString()))
            {
				this.comboBoxWithHeadlineSize.ValueDouble = val;
			}
            else
            {
				// Otherwise the middle entry is chosen by truncation: 5 items give index 2, 4
				// items give index 2.
				int index = (int)(this.comboBoxWithHeadlineSize.Items.Count * 0.5);
				this.comboBoxWithHeadlineSize.SelectedIndex = index;
			}

			byte tmp = (byte)(this.comboBoxWithHeadlineType.SelectedIndex == 7 ? 0 : 1);

			// Length input is disabled only for type index 7, matching the Length getter's 0.0.
			this.textBoxWithHeadlineLength.Enabled = tmp != 0;

			GC.KeepAlive(this);

		}

    }
}
