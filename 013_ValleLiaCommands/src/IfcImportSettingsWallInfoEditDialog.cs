/*
 * Edits one wall rule, pairing a wall material name chosen from a fixed list with an IFC
 * property-set classification, item and value. Each property box rebuilds its drop-down list from
 * the IFC data when opened, using the text already in the earlier boxes as a filter. The dialog
 * takes part in Enter-key focus movement through IMoveFocusByEnterKey, and an OK close is refused
 * until classification, item and value all hold text.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	public partial class IfcImportSettingsWallInfoEditDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Null when no IFC data was passed; the drop-down handlers then leave their lists alone.
		/// </summary>
		IfcInformation ifcInformation = null;

		public IfcImportSettingsWallInfoEditDialog(IfcInformation ifcInfo, WallInfos wallInfos)
		{
			InitializeComponent();

			// Overrides the borderless style set by InitializeComponent.
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			Application.DpiHelper.SetupDefaultFont(this);

			ifcInformation = ifcInfo;
			if (ifcInfo == null)
			{
				classificationComboBox.Style = ValueBoxStyle.Simple;
				itemComboBox.Style = ValueBoxStyle.Simple;
				valueComboBox.Style = ValueBoxStyle.Simple;
			}
			// Each wall material name is added in order and the first one is selected.
			SetCommboBox(wallInfos);
		}

		public string PsetName
		{
			get
			{
				return classificationComboBox.Value;
			}
			set
			{
				classificationComboBox.Value = value;
			}
		}

		public string PsetItem
		{
			get
			{
				return itemComboBox.Value;
			}
			set
			{
				itemComboBox.Value = value;
			}
		}

		public string PsetValue
		{
			get
			{
				return valueComboBox.Value;
			}
			set
			{
				valueComboBox.Value = value;
			}
		}

		public string WallMaterialName
		{
			get
			{
				return wallMaterialNameListComboBox.Value;
			}
			set
			{
				// Linear search by item text; with no match the first material is selected instead
				// of keeping the previous choice.
				for(int i = 0; i < wallMaterialNameListComboBox.Items.Count; i++)
				{
					if(value == wallMaterialNameListComboBox.Items[i].ToString())
					{
						wallMaterialNameListComboBox.SelectedIndex = i;
						return;
					}
				}
				wallMaterialNameListComboBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Only the three property boxes join the Enter-key order; the material list is left out.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(classificationComboBox, 0);
			list.Add(itemComboBox, 0);
			list.Add(valueComboBox, 0);
		}

		private void SetCommboBox(WallInfos wallInfos)
		{
			if(wallInfos != null)
			{
				foreach(WallInfo i in wallInfos.Infos)
				{
					wallMaterialNameListComboBox.Items.Add(i.WallMaterialName);
				}
				wallMaterialNameListComboBox.SelectedIndex = 0;
			}
		}

		//分類(pset)選択時
		private void classificationComboBox_DropDown(object sender, EventArgs e)
		{
			if(ifcInformation != null)
			{
				classificationComboBox.Items.Clear();
				foreach(IfcPropertySetValue psetValue in ifcInformation.PropertySet)
				{
					if(!classificationComboBox.Items.Contains(psetValue.PsetName))
					{
						classificationComboBox.Items.Add(psetValue.PsetName);
					}
				}
			}
		}

		//項目(item)選択時
		private void itemComboBox_DropDown(object sender, EventArgs e)
		{
			// An unmatched classification, such as an empty box, leaves isExist false, so the list
			// shows item names from every set, each once.
			if(ifcInformation != null)
			{
				//分類があるかチェック
				bool isExist = false;
				foreach(IfcPropertySetValue psetValue in ifcInformation.PropertySet)
				{
					if(psetValue.PsetName == PsetName)
					{
						isExist = true;
						break;
					}
				}
				itemComboBox.Items.Clear();
				foreach(IfcPropertySetValue psetValue in ifcInformation.PropertySet)
				{
					//分類あり且つ分類が一致しない場合はスルー
					if(isExist && psetValue.PsetName != PsetName)
						continue;

					if(!itemComboBox.Items.Contains(psetValue.ItemName))
					{
						itemComboBox.Items.Add(psetValue.ItemName);
					}
				}
			}
		}

		//値(Value)選択時
		private void valueComboBox_DropDown(object sender, EventArgs e)
		{
			// Example: with entries (A, x) and (A, y), if PropertySet.Contains accepts
			// classification A and item x, only the values of (A, x) are listed; if it does not,
			// the values of both entries are.
			if(ifcInformation != null)
			{
				//分類&項目があるかチェック
				bool isExist = ifcInformation.PropertySet.Contains(PsetName, PsetItem);

				valueComboBox.Items.Clear();
				foreach(IfcPropertySetValue psetValue in ifcInformation.PropertySet)
				{
					//分類あり且つ分類、項目が一致しない場合はスルー
					if(isExist && (psetValue.PsetName != PsetName || psetValue.ItemName != PsetItem))
						continue;

					foreach(string value in psetValue)
					{
						if(!valueComboBox.Items.Contains(value))
						{
							valueComboBox.Items.Add(value);
						}
					}
				}
			}
		}

		private void IfcImportSettingsWallInfoEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A blank classification, item or value cancels an OK close after an error message,
			// reporting one field at a time.
			if(DialogResult == DialogResult.OK)
			{
				if(string.IsNullOrEmpty(PsetName))
				{
					Application.MessageBox.ShowError("分類が設定されていません。", Text);
					e.Cancel = true;
					return;
				}
				if(string.IsNullOrEmpty(PsetItem))
				{
					Application.MessageBox.ShowError("項目が設定されていません。", Text);
					e.Cancel = true;
					return;
				}
				if(string.IsNullOrEmpty(PsetValue))
				{
					Application.MessageBox.ShowError("値が設定されていません。", Text);
					e.Cancel = true;
					return;
				}
			}
		}
	}
}
