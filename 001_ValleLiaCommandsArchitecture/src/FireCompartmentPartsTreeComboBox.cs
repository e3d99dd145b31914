using System;

using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 防火区画貫通部の処理材料を選ぶツリーコンボボックスです。
	/// A GroupComboBox over the configured treatment materials (type, then name): beside the picked name (Value) it keeps
	/// the material's type (Classification) and certification number. A pick in the tree takes both from the material
	/// list (the entry of the current type first) and raises TreeDropDownSelected after ValueChanged.
	/// </summary>
	public class FireCompartmentPartsTreeComboBox : GroupComboBox
	{
		private FireCompartmentPartsInfos partsInfos;
		private bool treeDropped;

		/// <summary>ツリーから選択された場合に発生します</summary>
		public event EventHandler TreeDropDownSelected;

		/// <summary>部材の種類 (the group of the picked name)</summary>
		public string Classification { get; set; }

		/// <summary>認定番号</summary>
		public string CertificationNumber { get; set; }

		/// <summary>グループ項目を設定します (and keeps the list to look picks up in).</summary>
		public new void SetGroupItems(FireCompartmentPartsInfos infos)
		{
			partsInfos = infos;
			base.SetGroupItems(infos);
		}

		protected override void OnDropDown(EventArgs e)
		{
			treeDropped = true;
			base.OnDropDown(e);
		}

		protected override void OnValueChanged(EventArgs e)
		{
			bool picked = treeDropped;
			treeDropped = false;
			FireCompartmentPartsInfo info = picked ? Find(Value) : null;
			if (info != null)
			{
				Classification = info.PartsType;
				CertificationNumber = info.CertificationNumber;
			}
			base.OnValueChanged(e);
			if (picked && TreeDropDownSelected != null)
				TreeDropDownSelected(this, e);
		}

		private FireCompartmentPartsInfo Find(string name)
		{
			if (partsInfos == null)
				return null;
			FireCompartmentPartsInfo found = null;
			foreach (FireCompartmentPartsInfo info in partsInfos.PartsInfos)
			{
				if (info.PartsName != name)
					continue;
				if (info.PartsType == Classification)
					return info;
				if (found == null)
					found = info;
			}
			return found;
		}
	}
}
