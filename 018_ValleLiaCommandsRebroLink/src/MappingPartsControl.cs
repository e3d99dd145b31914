/*
 * A base user control that holds the command, database, parts cache, tree objects and folder path
 * used by parts-mapping controls. It fills numeric combo boxes from configured ranges and picks a
 * parts item from a folder by size range. GetPartsFolder turns FolderFullPath into a folder by
 * looking it up in the tree and loading it through PartsCache with Database. Unless overridden,
 * the remaining virtual members return placeholder results: null, true, an empty collection, or
 * nothing.
 */
using System.Collections;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink;

public class MappingPartsControl : UserControl
{
	public Command Command;

	public Database Database;

	public LoadPartsCache PartsCache;

	public SpotPartsTree SpotPartsTree;

	public SpotPartsTree SelectedTree;

	public string FolderFullPath;

	public bool IsNotSaveParameters;

	public SpotPartsTreeLanguage SelectedLanguage;

	public MappingPartsControl()
	{
	}

	/// <summary>
	/// Adds Min, Min+Pitch, and so on up to Max inclusive from the entry stored under key, then
	/// selects defaultValue. For example, Min 1, Max 2 and Pitch 0.5 add 1, 1.5 and 2. If Min
	/// exceeds Max, no items are added, but the value is still set.
	/// </summary>
	protected void SetComboBoxItem(ValueBox comboBox, string key, double defaultValue)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)comboBox.Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		comboBox.ValueDouble = defaultValue;
	}

	/// <summary>
	/// Same fill as above, but selects the entry's own Default instead of a caller value.
	/// </summary>
	protected void SetComboBoxItem(ValueBox comboBox, string key)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)comboBox.Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		comboBox.ValueDouble = item.Default;
	}

	/// <summary>
	/// Reaches the list and the value through the ValueBox cast; otherwise it works like the
	/// ValueBox overloads.
	/// </summary>
	protected void SetComboBoxItem(ComboBoxWithUnit comboBox, string key, double defaultValue)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)((ValueBox)comboBox).Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		((ValueBox)comboBox).ValueDouble = defaultValue;
	}

	protected void SetComboBoxItem(ComboBoxWithUnit comboBox, string key)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)((ValueBox)comboBox).Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		((ValueBox)comboBox).ValueDouble = item.Default;
	}

	protected void SetComboBoxItem(ComboBoxWithHeadline comboBox, string key, double defaultValue)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)((ValueBox)comboBox).Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		((ValueBox)comboBox).ValueDouble = defaultValue;
	}

	protected void SetComboBoxItem(ComboBoxWithHeadline comboBox, string key)
	{
		SpotPartsComboBoxValue.bi item = ValleLia.Application.SpotPartsComboBoxValue[key];
		double d = item.Min;
		if (d <= item.Max)
		{
			do
			{
				((IList)((ValueBox)comboBox).Items).Add(d);
				d = item.Pitch + d;
			}
			while (d <= item.Max);
		}
		((ValueBox)comboBox).ValueDouble = item.Default;
	}

	public virtual PartsItem GetPartsItem()
	{
		return null;
	}

	/// <summary>
	/// Takes the largest size, or 0 when sizeValues is null, empty or all negative, and passes it
	/// through Calc.RoundUp with 0 digits. It then returns the first item ID, in folder order, that
	/// matches. An ID without "～" always matches. "low～high" matches when low &lt;= size and high
	/// is empty or &gt;= size. For size 7, "0～5" fails and "5～10" matches. An ID that begins with
	/// "～" is skipped.
	/// </summary>
	public static PartsItem GetPartsItem(PartsFolder partsFolder, double[] sizeValues)
	{
		double maxSize = 0.0;
		if (sizeValues != null)
		{
			foreach (double sizeValue in sizeValues)
			{
				if (maxSize < sizeValue)
				{
					maxSize = sizeValue;
				}
			}
		}
		maxSize = ValleLia.Math.Calc.RoundUp(maxSize, 0);
		if (partsFolder != null)
		{
			foreach (string itemID in partsFolder.ItemIDs)
			{
				int separatorIndex = itemID.IndexOf("～");
				if (separatorIndex > 0)
				{
					string value = itemID.Substring(0, separatorIndex);
					string value2 = itemID.Substring(separatorIndex + 1);
					if (StringConvert.ToDouble(value) <= maxSize && (string.IsNullOrEmpty(value2) || maxSize <= StringConvert.ToDouble(value2)))
					{
						return partsFolder.GetPartsItem(itemID);
					}
				}
				else if (separatorIndex < 0)
				{
					return partsFolder.GetPartsItem(itemID);
				}
			}
		}
		return null;
	}

	public virtual void OnInitializeCtrl()
	{
	}

	public virtual void OnClosingCtrl()
	{
	}

	/// <summary>
	/// Returns the first tree item folder that the cache yields, or null when the path is empty or
	/// nothing loads.
	/// </summary>
	public virtual PartsFolder GetPartsFolder()
	{
		if (!string.IsNullOrEmpty(FolderFullPath))
		{
			SpotPartsTree spotPartsTree = SpotPartsTree.FindTreeByFullName(FolderFullPath);
			for (int i = 0; i < spotPartsTree.TreeItemCount; i++)
			{
				PartsFolder partsFolder = PartsCache.GetPartsFolder(Database, spotPartsTree.get_TreeItem(i).FolderFullID);
				if (partsFolder != null)
				{
					return partsFolder;
				}
			}
		}
		return null;
	}

	public virtual string GetPartsID()
	{
		return null;
	}

	public virtual bool SetPartsItem(string partsFullID)
	{
		return true;
	}

	public virtual bool SetPartsItem(PartsItem partsItem)
	{
		return true;
	}

	public virtual bool SetPartsFolder(PartsFolder partsFolder)
	{
		return true;
	}

	public virtual SettingsProvider GetSpotPartsParameters()
	{
		return null;
	}

	public virtual void SetSpotPartsParameters(SettingsProvider @params)
	{
	}

	public virtual void AcquireParameters(string prmKey)
	{
	}

	public virtual void UpdateParameters(string prmKey)
	{
	}

	/// <summary>
	/// Builds a new, empty collection on every call.
	/// </summary>
	public virtual StringCollection IsValid()
	{
		return new StringCollection();
	}
}
