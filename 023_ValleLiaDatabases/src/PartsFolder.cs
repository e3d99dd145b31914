/*
 * Holds one folder of a parts sheet: folder-level settings (DLL, class and entity names, default
 * folder lists, route joint types, property, parametric and aggregate data, spot info) plus a
 * dictionary of its items keyed by item ID. Folder data load lazily: the first read of a lazy
 * getter calls LoadFileFolder under a lock, which reads the folder block through the parent
 * sheet's reader and fills those fields together with bare index entries for the items.
 * GetPartsItem upgrades a bare PartsItemBase entry to a full PartsItem on first access. Folder
 * data are written either as a file block with a seek table or as a cache stream, each with a
 * paired loader, and older index and data streams are read by the Old methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ToolsControls = ValleLia.Forms.Controls;
using WebControls = ValleLia.Web;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Databases
{
[Serializable]
public partial class PartsFolder
{
	#region ItemType定数
	/// <summary>
	/// Property keys read by IsParametric, ItemType and IsPartsRotate; a flag counts as on only
	/// when the stored value is exactly "True".
	/// </summary>
	public const string ItemTypeParametric = "ItemTypeParametric";
	public const string ItemTypeUserParts = "ItemTypeUserParts";
	public const string ItemType2D = "ItemType2D";
	public const string ItemType3D = "ItemType3D";
	public const string ItemTypePartsRotate = "ItemTypePartsRotate";
	#endregion

	/// <summary>
	/// Maps item ID to entry; an entry is either a bare PartsItemBase from an index read or a full
	/// PartsItem, and IsNullItem and IsSetItem tell the two apart.
	/// </summary>
	private Dictionary<string, PartsItemBase> items = null;
	/// <summary>
	/// These fields stay null until a load or Copy sets them; the public getters below load the
	/// folder on first use.
	/// </summary>
	private PartsDatas propertyDatas = null;
	private PartsDatas parametricDatas = null;
	/// <summary>
	/// Has no lazy getter; only TryGetPropertyValue reads it, and only when it is not null.
	/// </summary>
	private PartsDatas aggregateDatas = null;
	private StringCollection routeJointTypes = null;
	private PartsSpotInfo spotInfo = null;

	public bool IsLoadFile = false;

    /// <summary>
    /// Copy does not copy this field. While it is null, SheetID is "", ReadOnly and the user-part
    /// tests return false, and the reader helpers return null.
    /// </summary>
    public PartsSheet ParentSheet;
    public string FolderID;
	public List<string> DefaultFolder;
	public List<string> DefaultFolderKey;

	/// <summary>
	/// DllName, ClassName and EntityName together form EntityTypeName and drive the type tests
	/// below.
	/// </summary>
	public string DllName;
	public string ClassName;
	public string EntityName;
	public string ItemNameKey;

    /// <summary>
    /// Cache for IsParametric; it is excluded from serialization, so a deserialized folder starts
    /// with the cache off and recomputes it on the first read.
    /// </summary>
    [NonSerialized]
    private bool enableCacheIsParametric = false;

    [NonSerialized]
    private bool cacheIsParametric = false;

	/// <summary>
	/// The item dictionary and default folder lists start empty rather than null; WriteFolderInfo
	/// counts these lists and ReadFolderInfo appends to them.
	/// </summary>
	public PartsFolder()
	{
		items = new Dictionary<string, PartsItemBase>();
		DefaultFolder = new List<string>();
		DefaultFolderKey = new List<string>();
	}

	public int Count
	{
		get
		{
			int result = items.Count;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Returns a snapshot list. This lets loops such as FindItemID and SetCacheData call
	/// GetPartsItem, which may replace a dictionary entry, something that would break a loop over
	/// items.Keys itself.
	/// </summary>
	public List<string> ItemIDs
	{
		get
		{
			lock (this)
			{
				List<string> result = new List<string>();
				foreach (string itemID in items.Keys) result.Add(itemID);
				return result;
			}
		}
	}

	/// <summary>
	/// Each name comes from whichever entry is stored, bare or full.
	/// </summary>
	public List<string> ItemNames
	{
		get
		{
			lock (this)
			{
				List<string> result = new List<string>();
				PartsItemBase item; foreach (string itemID in items.Keys)
				{
					item = items[itemID];
					result.Add(item.ItemName);
				}
				return result;
			}
		}
	}

	/// <summary>
	/// Shares GetPartsItem's behaviour, so reading folder[id] can upgrade a bare entry in place.
	/// </summary>
	public PartsItem this[string id]
	{
		get
		{
			return GetPartsItem(id);
		}
	}

	/// <summary>
	/// A folder without a parent sheet reports false here.
	/// </summary>
	public bool ReadOnly
	{
		get
		{
			PartsSheet parentSheet = ParentSheet;
			if (parentSheet != null)
			{
				bool result = parentSheet.ReadOnly;
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
	}

	/// <summary>
	/// Computed once from the property data and kept until ClearCacheIsParametricForPartsRegist
	/// turns the cache off; later changes to the property data are not seen before then.
	/// </summary>
	public bool IsParametric
	{
		get
		{
            if (!enableCacheIsParametric)
            {
                cacheIsParametric= (PropertyDatasReferrer.GetValue(ItemTypeParametric) == "True");
                enableCacheIsParametric = true;
            }
			return cacheIsParametric;
		}
	}

	/// <summary>
	/// Uses ItemType, which falls back to Type3D when no flag is set, so a folder with none of the
	/// four keys counts as 3D-only, while a folder with both 2D and 3D set does not.
	/// </summary>
	public bool Is3DPartsOnly
	{
		get
		{
			return ((SpotPartsTreeItem.ItemTypes.Type2D & ItemType) == 0 && (SpotPartsTreeItem.ItemTypes.Type3D & ItemType) != 0);
		}
	}

	public bool IsPartsRotate
	{
		get
		{
			// Unlike IsParametric, this value is read fresh on every call.
			bool result = (PropertyDatasReferrer.GetValue(ItemTypePartsRotate) == "True");
			GC.KeepAlive(this);
			return result;
		}
	}

	public PartsSheets ParentSheets
	{
		get
		{
			PartsSheet parentSheet = ParentSheet;
			if (parentSheet != null)
			{
				return parentSheet.ParentSheets;
			}
			return null;
		}
	}

	// プロパティデータ
	public PartsDatas PropertyDatasReferrer
	{
		get
		{
			// Double-checked load: the field is tested again inside the lock, so concurrent first
			// reads load only once. One LoadFileFolder call fills this field and its siblings, so
			// the other lazy getters then skip loading.
			if (propertyDatas == null) { lock (this) { if (propertyDatas == null) LoadFileFolder(); } }
			return propertyDatas;
		}
	}

	// パラメトリックサイズ式
	public PartsDatas ParametricDatas
	{
		get
		{
			if (parametricDatas == null) { lock (this) { if (parametricDatas == null) LoadFileFolder(); } }
			return parametricDatas;
		}
	}

	public StringCollection RouteJointTypes
	{
		get
		{
			if (routeJointTypes == null) { lock (this) { if (routeJointTypes == null) LoadFileFolder(); } }
			return routeJointTypes;
		}
	}

	public PartsSpotInfo SpotInfo
	{
		get
		{
			if (spotInfo == null) { lock (this) { if (spotInfo == null) LoadFileFolder(); } }
			return spotInfo;
		}
	}

    /// <summary>
    /// Example: ItemType2D="True" with ItemType3D="False" gives Type2D only; with none of the four
    /// keys set to "True", the result is Type3D.
    /// </summary>
    public SpotPartsTreeItem.ItemTypes ItemType
    {
        get
        {
            SpotPartsTreeItem.ItemTypes result = 0;
            if (PropertyDatasReferrer.GetValue(ItemTypeParametric) == "True") result |= SpotPartsTreeItem.ItemTypes.TypeParametric;
            if (PropertyDatasReferrer.GetValue(ItemTypeUserParts) == "True") result |= SpotPartsTreeItem.ItemTypes.TypeUserParts;
            if (PropertyDatasReferrer.GetValue(ItemType2D) == "True") result |= SpotPartsTreeItem.ItemTypes.Type2D;
            if (PropertyDatasReferrer.GetValue(ItemType3D) == "True") result |= SpotPartsTreeItem.ItemTypes.Type3D;
            if (result == 0) result = SpotPartsTreeItem.ItemTypes.Type3D;
            GC.KeepAlive(this);
            return result;
        }
	}

	public string SheetID
	{
		get
		{
			if (ParentSheet != null)
			{
				return ParentSheet.SheetID;
			}
			return "";
		}
	}

	public string SheetRevisionID
	{
		get
		{
			if (ParentSheet != null)
			{
				return ParentSheet.SheetRevisionID;
			}
			return "";
		}
	}

	public string SheetUpdateDate
	{
		get
		{
			if (ParentSheet != null)
			{
				return ParentSheet.SheetRevisionID;
			}
			return "";
		}
	}

	/// <summary>
	/// PartsID builds this from SheetID and FolderID, so with no parent sheet the sheet part is
	/// empty. LoadFileFolder uses this value as the key to find its reader, and SaveFileFolder uses
	/// it as the key in the seek table.
	/// </summary>
	public string FolderFullID
	{
		get
		{
            string folderID = FolderID;
			string result = new PartsID(SheetID, folderID).FolderFullID;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Example: Dll "Facility", Class "Damper", Entity "Damper" gives "Facility.Damper.Damper";
	/// with an empty or null entity it gives "Facility.Damper". IsAddMarkAvailableEntityType and
	/// IsDiffuserWithBoxEntityType compare against this string.
	/// </summary>
	public string EntityTypeName
	{
		get
		{
			if (string.IsNullOrEmpty(EntityName))
            {
                string result = DllName + "." + ClassName;
                GC.KeepAlive(this);
                return result;
			}
            else
            {
                string result = DllName + "." + ClassName + "." + EntityName;
                GC.KeepAlive(this);
                return result;
            }
		}
	}

    public string JointGroupName
    {
        get
        {
            // Reads only the property data, not the aggregate data that TryGetPropertyValue also
            // consults.
            string result = PropertyDatasReferrer.GetValue("分岐グループ");
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// Each support flag looks up its key through TryGetPropertyValue, so property data take
    /// priority over aggregate data; a missing key passes "" to StringConvert.ToBoolean.
    /// </summary>
    public bool IsEnabledSupportPipe
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[配管]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsEnabledSupportRectDuct
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[矩形ダクト]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsEnabledSupportSpiralDuct
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[スパイラルダクト]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsEnabledSupportElPipe
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[電線管]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsEnabledSupportElRack
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[ケーブルラック]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }
    public bool IsEnabledSupportElDuct
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[ケーブルダクト]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }
    public bool IsEnabledSupportRaceway
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[レースウェイ]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }
    public bool IsEnabledSupportBusduct
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[バスダクト]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsEnabledSupportCable
    {
        get
        {
            string value = "";
            bool result = StringConvert.ToBoolean(TryGetPropertyValue("支持ルート[ケーブル]", ref value) ? value : "");
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// These type tests compare names case-sensitively with ==; IsAirVolume and IsDamper do not
    /// look at the entity name.
    /// </summary>
    public bool IsElBox
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "Chamber" &&
                this.EntityName == "ElBox");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsAirVolume
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "AirVolume");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsDamper
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "Damper");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsRefrigerantHeader
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "Chamber" &&
                this.EntityName == "RefrigerantHeader");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsSplitController
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "Chamber" &&
                this.EntityName == "SplitController");
            GC.KeepAlive(this);
            return result;
        }
    }

    public bool IsBsUnit
    {
        get
        {
            bool result = (
                this.DllName == "Facility" &&
                this.ClassName == "Chamber" &&
                this.EntityName == "BsUnit");
            GC.KeepAlive(this);
            return result;
        }
    }

    /// <summary>
    /// A null parameter returns a fresh SettingsProvider without reading ParametricDatas, so no
    /// folder load is triggered.
    /// </summary>
    internal SettingsProvider GetParametricParameter(SettingsProvider parameter)
    {
        if (parameter == null) return new SettingsProvider();
        SettingsProvider result = ParametricDatas.GetParametricParameter(parameter);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns null for an unknown ID without taking the lock; GetPartsItem calls it from inside
    /// its own lock.
    /// </summary>
    internal PartsItemBase GetPartsItemBase(string itemID)
	{
		PartsItemBase result = null;
		items.TryGetValue(itemID, out result);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// True both when the ID is absent and when its entry is still a bare PartsItemBase; unlike
	/// GetPartsItem, it never upgrades the entry.
	/// </summary>
	public bool IsNullItem(string itemID)
	{
		lock (this)
		{
			PartsItemBase itemBase = null;
			itemBase = null;
			PartsItem item = null;
			if (items.TryGetValue(itemID, out itemBase))
				item = (itemBase as PartsItem);
			return (item == null);
		}
	}

	/// <summary>
	/// A bare entry is replaced by a new PartsItem that carries only its ID and name, stored
	/// through Add so that ParentFolder points here; later calls return that same object. Unknown
	/// IDs return null.
	/// </summary>
	public PartsItem GetPartsItem(string itemID)
	{
		lock (this)
		{
			PartsItem item = null;
			PartsItemBase itemBase = GetPartsItemBase(itemID);
			if (itemBase != null)
			{
				item = (itemBase as PartsItem);
				if (item == null)
				{
					item = new PartsItem();
					item.ItemID = itemBase.ItemID;
					item.ItemName = itemBase.ItemName;
					this.Add(item);
				}
			}
			return item;
		}
	}

	/// <summary>
	/// Null entries and entries with a null or empty ItemID are dropped silently. An existing ID is
	/// overwritten, so the last entry added wins, and only a PartsItem gets its ParentFolder set.
	/// </summary>
	public void Add(PartsItemBase itemBase)
	{
		if (itemBase != null && !string.IsNullOrEmpty(itemBase.ItemID))
		{
            if (itemBase is PartsItem) ((PartsItem)itemBase).ParentFolder = this;
            items[itemBase.ItemID] = itemBase;
        }
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Deep copy that includes cloned items; Copy decides which fields carry over.
	/// </summary>
	public PartsFolder Clone()
	{
		PartsFolder result = new PartsFolder();
        result.Copy(this);
		return result;
	}

	/// <summary>
	/// Rebuilds each list and data container from the source; ParentSheet and IsLoadFile are not
	/// copied. Property, parametric and route joint data are read through the lazy getters, so
	/// copying can trigger LoadFileFolder on the source, while aggregate data and spot info are
	/// read from the fields and copied only if already loaded.
	/// </summary>
	public void Copy(PartsFolder @base, [MarshalAs(UnmanagedType.U1)] bool copyChild)
	{
		//親
        FolderID = @base.FolderID;

		//初期フォルダ情報
		DefaultFolder = null;
		if (@base.DefaultFolder != null)
		{
			List<string> newFolder = new List<string>();
			DefaultFolder = newFolder;
			newFolder.AddRange(@base.DefaultFolder);
		}
		DefaultFolderKey = null;
		if (@base.DefaultFolderKey != null)
		{
			List<string> newFolderKey = new List<string>();
			DefaultFolderKey = newFolderKey;
			newFolderKey.AddRange(@base.DefaultFolderKey);
		}

		DllName = @base.DllName;
		ClassName = @base.ClassName;
		EntityName = @base.EntityName;
		ItemNameKey = @base.ItemNameKey;

		//部品情報
		items = null;
		if (@base.items != null)
		{
			items = new Dictionary<string, PartsItemBase>();
			// With copyChild false, the copy gets an empty item dictionary, which
			// GetUsePartsFolder then fills selectively.
			if(copyChild)
			{
				PartsItemBase itemBase; foreach (string itemID in @base.items.Keys)
				{
					itemBase = @base.items[itemID];
					PartsItem item = itemBase as PartsItem;
					if (item == null)
					{
						// Bare entries are cloned as they are; full items are cloned and
						// re-parented to this folder so that they no longer point at the source.
						itemBase = itemBase.Clone();
					}
					else
					{
						item = item.Clone();
						item.ParentFolder = this;
						itemBase = item;
					}
					items[itemBase.ItemID] = itemBase;
				}
			}
		}

		//プロパティデータ
		propertyDatas = null;
		if (@base.PropertyDatasReferrer != null)
		{
			propertyDatas = new PartsDatas();
			propertyDatas.SetDatas(@base.PropertyDatasReferrer);
		}

		//パラメトリックサイズ式
		parametricDatas = null;
		if (@base.ParametricDatas != null)
		{
			parametricDatas = new PartsDatas();
			parametricDatas.SetDatas(@base.ParametricDatas);
		}

		//部品法適用規格の属性値
		aggregateDatas = null;
		if (@base.aggregateDatas != null)
		{
			aggregateDatas = new PartsDatas();
			aggregateDatas.SetDatas(@base.aggregateDatas);
		}

		//RouteJointTypes
		routeJointTypes = null;
		if (@base.RouteJointTypes != null)
		{
			routeJointTypes = new StringCollection();
            routeJointTypes.AddRange(@base.RouteJointTypes.ToArray());
		}

		//スポット情報
		spotInfo = null;
		if (@base.spotInfo != null)
		{
			spotInfo = @base.spotInfo.Clone();
		}

        GC.KeepAlive(this);
    }

    public void Copy(PartsFolder @base)
    {
        Copy(@base, true);
    }

    /// <summary>
    /// Null or empty IDs return false before the dictionary is consulted.
    /// </summary>
    public bool ContainsItem(string itemID)
	{
		lock (this)
		{
			if (items == null || string.IsNullOrEmpty(itemID))return false;
			bool result = items.ContainsKey(itemID);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// True only for an ID whose entry is already a full PartsItem; bare index entries count as not
	/// set.
	/// </summary>
	public bool IsSetItem(string itemID)
	{
		if (this.ContainsItem(itemID))
		{
			PartsItemBase item = null;
			item = null;
			items.TryGetValue(itemID, out item);
			GC.KeepAlive(this);
			if (item is PartsItem) return true;
		}
		return false;
	}

	/// <summary>
	/// Removes items only; folder data, default folder lists and the IsParametric cache stay as
	/// they are.
	/// </summary>
	public void Clear()
	{
		if (items != null) items.Clear();

		GC.KeepAlive(this);
	}

	/// <summary>
	/// Reading each lazy property forces LoadFileFolder if it has not yet run, and the values
	/// themselves are discarded. With setChild, each listed item is first upgraded through
	/// GetPartsItem and then asked to cache its own data.
	/// </summary>
	public void SetCacheData([MarshalAs(UnmanagedType.U1)] bool setChild)
	{
		int dummy = this.PropertyDatasReferrer.Count;
		dummy = this.ParametricDatas.Count;
		dummy = this.RouteJointTypes.Count;
		dummy = this.SpotInfo.GetHashCode();
		if (setChild)
		{
			PartsItem item; foreach (string itemID in this.ItemIDs)
			{
				item = this.GetPartsItem(itemID);
				if (item != null) item.SetCacheData();
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Builds a copy without items, then adds the items whose path SheetID\FolderID\ItemID appears
	/// in ids; for example, sheet "S1", folder "F2" and item "A" match the entry "S1\F2\A". Matched
	/// items are not cloned: the normal branch stores them directly, so their ParentFolder still
	/// points here, while the debug branch goes through Add and re-parents them to the result.
	/// </summary>
	public PartsFolder GetUsePartsFolder(StringCollection ids)
	{
		PartsItem item;
		PartsFolder result = new PartsFolder();
		result.Copy(this, false);
        string s, f; foreach (string itemID in ItemIDs)
        {
            item = GetPartsItem(itemID);
            if (item != null)
            {
                s = @"\";
                f = SheetID + s + FolderID + s + itemID;
                if(ids.Contains(f))
                {
                    item.SetCacheData();
                    if (Application.Debug && Application.get_Debug("UsePartsSheets"))
                    {
                        result.Add(item);
                    }
                    else
                    {
                        result.items[item.ItemID] = item;
                    }
                }
            }
        }
		GC.KeepAlive(this);
		return result;
	}

	public bool IsUserParts()
	{
		if (ParentSheet != null)
		{
			bool result = ParentSheet.IsUserParts();
			GC.KeepAlive(this);
			return result;
		}
		GC.KeepAlive(this);
		return false;
	}

	public bool IsUserDesignSymbol()
	{
		if (ParentSheet != null)
		{
			bool result = ParentSheet.IsUserDesignSymbol();
			GC.KeepAlive(this);
			return result;
		}
		GC.KeepAlive(this);
		return false;
	}

	/// <summary>
	/// True when the parent sheet reports user parts or user design symbols; false when there is no
	/// parent sheet.
	/// </summary>
	public bool IsNeedRevision()
	{
		return (this.IsUserParts() || this.IsUserDesignSymbol());
	}

	public bool IsDesignSymbolClass()
	{
		bool result = (this.ClassName == "DesignSymbol");
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Returns the zero-based position of the ID in the dictionary's key enumeration, or -1 when it
	/// is absent or when items is null.
	/// </summary>
	public int FindIndex(string ItemID)
	{
		lock (this)
		{
			if (items == null)return -1;
			int result = 0;
			foreach (string itemID in items.Keys)
			{
				if (itemID == ItemID) return result;
				result++;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the ID of the first item, in ItemIDs order, whose ItemName matches exactly, or ""
	/// when none does; each entry visited is upgraded by GetPartsItem along the way.
	/// </summary>
	public string FindItemID(string itemName)
	{
		PartsItem item;
	    string itemID;
        foreach (string key in ItemIDs)
        {
            itemID = key;
            item = GetPartsItem(itemID);
            if (item != null && item.ItemName == itemName)
            {
                GC.KeepAlive(this);
                return itemID;
            }
        }
		return "";
	}


	//.-------------------.
	// プロパティの情報取得

	#region プロパティの情報取得

	public bool TryGetPropertyValue(string key, ref string value)
	{
		// Property data are searched first, then aggregate data if loaded; when both hold the key,
		// the property data value is returned.
		if (PropertyDatasReferrer.TryGetValue(key, ref value))
		{
			GC.KeepAlive(this);
			return true;
		}
		if (aggregateDatas != null && aggregateDatas.TryGetValue(key, ref value))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	public string GetPropertyValue(string key, string defaultValue)
	{
		string result = "";
		string value = "";
		// The default replaces both a missing key and an empty stored value; for example, a stored
		// "" with default "0" returns "0".
		result = (this.TryGetPropertyValue(key, ref value) ? value : "");
		if (string.IsNullOrEmpty(result)) result = defaultValue;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Unlike the two-argument overload, an empty stored value is returned as "" rather than
	/// replaced.
	/// </summary>
	public string GetPropertyValue(string key)
	{
		string value = "";
		if (this.TryGetPropertyValue(key, ref value)) { return value; }
		return "";
	}

	/// <summary>
	/// The type, unit, stem info code and stem link lookups use property data only; aggregate data
	/// are not consulted.
	/// </summary>
	public bool TryGetPropertyType(string key, ref PartsDataTypes type)
	{
		if (PropertyDatasReferrer.TryGetType(key, ref type))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	public PartsDataTypes GetPropertyType(string key)
	{
		PartsDataTypes type = PartsDataTypes.None;
		if (PropertyDatasReferrer.TryGetType(key, ref type))
		{
			GC.KeepAlive(this);
			return type;
		}
		return PartsDataTypes.None;
	}

	public bool TryGetPropertyUnit(string key, ref string unit)
	{
		if (PropertyDatasReferrer.TryGetUnit(key, ref unit))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The parameter is the property key whose unit is wanted; the result is "" when that key has
	/// no unit entry.
	/// </summary>
	public string GetPropertyUnit(string unit)
	{
		string result = "";
		if (PropertyDatasReferrer.TryGetUnit(unit, ref result))
		{
			GC.KeepAlive(this);
			return result;
		}
		return "";
	}

	public bool TryGetPropertyStemInfoCode(string key, ref string code)
	{
		if (PropertyDatasReferrer.TryGetStemInfoCode(key, ref code))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	public string GetPropertyStemInfoCode(string key)
	{
		string result = "";
		if(PropertyDatasReferrer.TryGetStemInfoCode(key, ref result))
		{
			GC.KeepAlive(this);
			return result;
		}
		return "";
	}

	public System.Collections.Specialized.StringCollection LookupKeysByPropertyStemInfoCode(string code)
	{
		System.Collections.Specialized.StringCollection result = PropertyDatasReferrer.LookupKeysByStemInfoCode(code);
		GC.KeepAlive(this);
		return result;
	}

	public bool TryGetPropertyIsStemLinkProperties(string key, ref bool isStemLinkProperties)
	{
		if(PropertyDatasReferrer.TryGetIsStemLinkProperties(key, ref isStemLinkProperties))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	public bool GetPropertyIsStemLinkProperties(string key)
	{
		bool result = false;
		if(PropertyDatasReferrer.TryGetIsStemLinkProperties(key, ref result))
		{
			GC.KeepAlive(this);
			return result;
		}
		return false;
	}

	#endregion


	//.----------------------------.
	// プロパティの情報取得(Table用)

	#region プロパティの情報取得(Table用)

	public int PropertyDatasCount
	{
		get
		{
            // The count comes from the new container built by GetPropertyDatas rather than from
            // the stored data directly.
            int result = GetPropertyDatas().Count;
			GC.KeepAlive(this);
			return result;
		}
	}

	public bool IsEmptyPropertyDatas()
	{
		// Reading PropertyDatasReferrer may load the folder first; the folder counts as empty when
		// the loaded property data hold no entries.
		if (PropertyDatasReferrer != null && PropertyDatasReferrer.Count > 0)
		{
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each key is added once; a repeated key keeps only its first position.
	/// </summary>
	public StringCollection GetPropertyKeys()
	{
		StringCollection result = new StringCollection();
        string key; foreach (var item in PropertyDatasReferrer.Keys)
        {
            key = item;
            if (!result.Contains(key)) result.Add(key);
        }
        GC.KeepAlive(this);
        return result;
	}

	/// <summary>
	/// Returns a new PartsDatas container filled through SetDatas from the stored property data, or
	/// an empty one when there is none.
	/// </summary>
	public PartsDatas GetPropertyDatas()
	{
		PartsDatas result = new PartsDatas();
		if (PropertyDatasReferrer != null)
		{
			result.SetDatas(PropertyDatasReferrer);
		}
		GC.KeepAlive(this);
		return result;
	}

	public bool ContainsProperty(string key)
	{
		if (PropertyDatasReferrer.Contains(key))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	#endregion


	//.------------------------.
	// ダクト部品断面寸法の判定

	#region ダクト部品寸法の判定

	public DuctThicknessList GetDuctThicknessList()
	{
		DuctThicknessItem result;
        string itemID;
        double sizeValue;
        int pos;

        DuctThicknessList value = new DuctThicknessList();
        PartsItem item;
        foreach (string key in ItemIDs)
        {
            itemID = key;
            result = new DuctThicknessItem();

            item = GetPartsItem(itemID);
            // The size is the text after the first "～" when that sign is not at the start,
            // otherwise the whole ID; for example, "450～600" gives 600 and "600" gives 600.
            pos = itemID.IndexOf("～");
            string sizeString = itemID;
            // 指定対象字の【～】より左側の項目を削除し右側を抜出す
            if (pos > 0) { sizeString = itemID.Substring(pos + 1); }

            sizeValue = StringConvert.ToDouble(sizeString);

            // 抜出した値を指定部品の寸法に設定

            result.DuctSize = sizeValue;
            // A size that converts to 0 is stored as 999999. The thickness comes from the item
            // property 板厚, with "0" as the default.
            if (sizeValue == 0) result.DuctSize = 999999;

            //対象部品の属性から板厚を抜出し、部品内属性情報に設定
            result.Thickness = StringConvert.ToDouble(item.GetPropertyValue("板厚", "0"));

            //指定部品内属性をListへと加える
            value.Add(result);
        }
        GC.KeepAlive(this);
        return value;
	}

	#endregion


	//.----------------.
	// CS部品の断面寸法

	#region CS部品断面寸法

	public PartsItem FindPartsItem(double[] sizeValues)
	{
		// The search size is the largest of sizeValues, starting from 0. Negative values therefore
		// never raise it, and a null or empty array searches with 0; the result then goes through
		// Calc.RoundUp with 0 digits.
		double sizeValue = 0;
        if (sizeValues != null)
        {
            int index;
            for (index = 0; index < sizeValues.Length; index++)
            {
                if (sizeValue < sizeValues[index])
                {
                    sizeValue = sizeValues[index];
                }
            }
        }
		sizeValue = Calc.RoundUp(sizeValue, 0);

        string itemID;
        int pos;
        string sizeString2;
        // Returns the first ID in ItemIDs order that matches: "lo～hi" matches when lo <= size <=
        // hi, "lo～" matches any size from lo up, and an ID with no "～" matches at once. An ID
        // starting with "～" never matches. Example: size 250 matches "200～300" because 200 <= 250
        // and 250 <= 300, but not "300～".
        foreach (string key in ItemIDs)
        {
            itemID = key;
            pos = itemID.IndexOf("～");
            if (pos > 0)
            {
                string str = itemID.Substring(0, pos);
                sizeString2 = itemID.Substring(pos + 1);
                if (
                    StringConvert.ToDouble(str) <= sizeValue &&
                    (
                        string.IsNullOrEmpty(sizeString2) ||
                        sizeValue <= StringConvert.ToDouble(sizeString2)
                    )
                    )
                {
                    GC.KeepAlive(this);
                    return GetPartsItem(itemID);
                }
            }
            else if (pos < 0)
            {
                GC.KeepAlive(this);
                return GetPartsItem(itemID);
            }
        }
		return null;
	}

	#endregion

	// オブジェクトタイプがマシンまたはユーザー部品かどうか
	public bool IsMachineOrUserPartEntityType()
	{
        // Compares ClassName only; DLL and entity names are not checked.
        bool result = (ClassName == "Machine" || ClassName == "UserPart");
        GC.KeepAlive(this);
		return result;
	}

    // 電気プロパティを設定の対象の図形かどうか
    public bool IsElectricPropertiesEntityType()
    {
        bool result = (IsMachineOrUserPartEntityType() || 
            (ClassName == "Chamber" && EntityName == "ElBox"));
        GC.KeepAlive(this);
        return result;
    }

    // マーク対象かどうか
    public bool IsAddMarkAvailableEntityType()
	{
		// True only for these six entity type names, and even then false when PartsID(SheetID,
		// FolderID).IsFreeValve() returns true.
		bool result = (
			EntityTypeName == "Facility.Damper.Damper" ||
			EntityTypeName == "Facility.AirVolume.CAV" ||
			EntityTypeName == "Facility.AirVolume.VAV" ||
			EntityTypeName == "Facility.Valve.Valve" ||
			EntityTypeName == "Facility.Valve.SpecialJoint" ||
			EntityTypeName == "Facility.Joint.Joint");
            if (!result)
            {
                GC.KeepAlive(this);
                return result;
            }
            else if (new PartsID(SheetID, FolderID).IsFreeValve())
            {
                GC.KeepAlive(this);
                return false;
            }
		return true;
	}

	public bool IsDiffuserWithBoxEntityType()
	{
        // Prefix test, so any entity type name that begins with "Facility.Diffuser" counts,
        // whatever follows it.
        bool result = this.EntityTypeName.StartsWith("Facility.Diffuser");
        GC.KeepAlive(this);
		return result;
	}

	public bool IsUseSymbolRatioByViewScaleEntityType()
	{
		// Machine and UserPart return true first; otherwise the class must be one of four names.
		if (IsMachineOrUserPartEntityType())return true;

        bool result = (
            ClassName == "Cell" ||
            ClassName == "Chamber" ||
            ClassName == "Diffuser" ||
            ClassName == "Header");
        GC.KeepAlive(this);
		return result;
	}

	internal PartsSheetReader GetFileReader(string key)
	{
        // Without a parent sheet there is no reader, and LoadFileFolder then falls back to empty
        // data.
        if (ParentSheet == null) return null;
        PartsSheetReader result = ParentSheet.GetFileReader(key);
        GC.KeepAlive(this);
        return result;
	}

	//部品データのキャッシュ読込み
	internal void LoadCacheFolder(PartsSheetReader sheetReader)
	{
		// Mirrors SaveCacheFolder: folder info, then Count, then for each entry an Exist flag
		// followed by the item data when it is set. Entries saved as absent are skipped, so the
		// folder can end up with fewer items than Count.
		sheetReader.ReadFlush();
		ReadFolderInfo(sheetReader);
		sheetReader.ReadFlush();

		//フォルダ中の部品
		int itemIndex;
        int itemCount = 0;
        sheetReader.ReadInt32("Count", ref itemCount);
		PartsItem item;
        for (itemIndex = 0; itemIndex < itemCount; itemIndex++)
        {
            sheetReader.ReadFlush();
            bool exist = false;
            sheetReader.ReadBoolean("Exist", ref exist);
            if (exist)
            {
                // Cache entries come back as full PartsItem objects rather than bare index
                // entries, so GetPartsItem has nothing to upgrade for them.
                item = new PartsItem();
                item.LoadItemInfo(sheetReader);
                item.LoadItemParts(sheetReader);
                this.Add(item);
            }
        }
	}

	//部品データのキャッシュ書込み
	internal void SaveCacheFolder(PartsSheetWriter sheetWriter)
	{
		WriteFolderInfo(sheetWriter);
		sheetWriter.WriteFlush();

		//フォルダ中の部品
		PartsItem item;
        // Count includes the entries written as absent, so the loader's loop runs once per
        // dictionary entry.
        sheetWriter.WriteInt32("Count", items.Count);
        sheetWriter.WriteFlush();
        byte exist;
        foreach (string itemID in items.Keys)
        {
            item = null;
            // Checking IsNullItem first means GetPartsItem is reached only for entries that are
            // already PartsItem, so it never replaces a dictionary entry while items.Keys is being
            // enumerated. Bare entries are written as absent.
            if (!IsNullItem(itemID))
                item = GetPartsItem(itemID);

            exist = (byte) ((item != null) ? 1 : 0);
            sheetWriter.WriteBoolean("Exist", (exist != 0));
            sheetWriter.WriteFlush();
            if (item != null)
                item.SaveCacheItem(sheetWriter);
        }
        GC.KeepAlive(this);
	}

	internal bool LoadFileFolder()
	{
        // Called from the lazy getters while they hold the lock. Without a reader, every data
        // field is set to an empty container and false is returned, so the getters find non-null
        // fields and do not try again.
        PartsSheetReader sheetReader = this.GetFileReader(this.FolderFullID);
        if (sheetReader == null)
        {
            routeJointTypes = new StringCollection();
            propertyDatas = new PartsDatas();
            parametricDatas = new PartsDatas();
            aggregateDatas = new PartsDatas();
            spotInfo = new PartsSpotInfo();
            return false;
        }
        sheetReader.ReadFlush();
        ReadFolderInfo(sheetReader);
        sheetReader.ReadFlush();
        int itemIndex;
        int itemCount = 0;
        sheetReader.ReadInt32("Count", ref itemCount);
        PartsItemBase item;
        // Reads "Item.0." through "Item.(Count-1)." as bare PartsItemBase entries, which
        // GetPartsItem later replaces with full PartsItem objects.
        for (itemIndex = 0; itemIndex < itemCount; itemIndex++)
        {
            item = new PartsItemBase();
            item.ReadItemIndex(sheetReader, "Item." + itemIndex + ".");
            this.Add(item);
        }
        sheetReader.StreamClose();
        GC.KeepAlive(this);
        return true;
	}

	/// <summary>
	/// Records this folder's stream offset under its full ID before writing, so the reader can seek
	/// to it. Only PartsItem entries are indexed, with consecutive "Item.N." keys, and "Count" is
	/// the number of indexed entries. The item bodies follow the index block.
	/// </summary>
	internal void SaveFileFolder(FileStream stream, Dictionary<string, long> seeks)
	{
		seeks[FolderFullID] = stream.Position;
		PartsSheetWriter sheetWriter = new PartsSheetWriter(stream);
        sheetWriter.Begin();

		WriteFolderInfo(sheetWriter);
		sheetWriter.WriteFlush();

		int itemIndex = 0;
        PartsItem item;
        int indexCount = 0;
        // This count uses the same PartsItem test as the write loop below, so the written Count
        // equals the number of "Item.N." keys that LoadFileFolder reads back.
        foreach (PartsItemBase entry in items.Values) if (entry is PartsItem) indexCount++;
        sheetWriter.WriteInt32("Count", indexCount);
        string itemID; foreach (string key in items.Keys)
        {
            itemID = key;
            item = (items[itemID] as PartsItem);
            if (item != null)
            {
                item.WriteItemIndex(sheetWriter, "Item." + itemIndex + ".");
                itemIndex++;
            }
        }
        sheetWriter.WriteFlush();
        // The index block is closed with End before the item bodies are written to the same
        // stream, so each body starts after this folder's index.
        sheetWriter.End();

        foreach (string key in items.Keys)
        {
            itemID = key;
            item = (items[itemID] as PartsItem);
            if (item != null)
            {
                // Each item receives the same stream and seek table for writing its own body.
                item.SaveFileItem(stream, seeks);
            }
        }
        GC.KeepAlive(this);
	}

	/// <summary>
	/// Reads the keys that WriteFolderInfo writes, so key names and prefixes (D., DK., RTypes.,
	/// Prp., Prm., Arg., Spot.) must match between the two. Scalar fields and data containers are
	/// replaced, but names read for DefaultFolder and DefaultFolderKey are added after any entries
	/// those lists already hold.
	/// </summary>
	private void ReadFolderInfo(DictionaryReader reader)
	{
        int itemIndex;
        int defaultFolderCount = 0;
        int defaultFolderKeyCount = 0;
        int routeJointTypeCount = 0;
        PartsSpotInfo partsSpotInfo;

        string defaultFolder = null;
        string defaultFolderKey = null;
        string routeJointType = null;


		{//フォルダID
			reader.ReadString("ID", ref this.FolderID);
		}
		{//クラス名称
			reader.ReadString("Dll", ref this.DllName);
            reader.ReadString("Class", ref this.ClassName);
            reader.ReadString("Entity", ref this.EntityName);
		}
		{//部品名称の属性値のキーワード
			reader.ReadString("NameKey", ref this.ItemNameKey);
			// An empty NameKey falls back to 型番; ReadFolderIndexOld applies the same fallback.
			if (string.IsNullOrEmpty(this.ItemNameKey))
			{
				this.ItemNameKey = "型番";
			}
		}
		{//初期フォルダ情報

			//「部品」フォルダ以下に作成するフォルダ名
			defaultFolderCount = 0;
			reader.ReadInt32("D.Count", ref defaultFolderCount);
            for (itemIndex = 0; itemIndex < defaultFolderCount; itemIndex++)
            {
                defaultFolder = "";
                reader.ReadString("D." + itemIndex, ref defaultFolder);
                this.DefaultFolder.Add(defaultFolder);
            }

			//「部品」フォルダ以下に作成するフォルダ名の属性値のキーワード
			defaultFolderKeyCount = 0;
			reader.ReadInt32("DK.Count", ref defaultFolderKeyCount);
            for (itemIndex = 0; itemIndex < defaultFolderKeyCount; itemIndex++)
            {
                defaultFolderKey = "";
                reader.ReadString("DK." + itemIndex, ref defaultFolderKey);
                this.DefaultFolderKey.Add(defaultFolderKey);
            }
		}
		{//RouteJointTypes: ルートジョイント情報
			// Route joint types, the data containers and spot info are built in locals and
			// assigned to the fields only after they are fully read.
			StringCollection rjTypes = new StringCollection();
			routeJointTypeCount = 0;
			reader.ReadInt32("RTypes.Count", ref routeJointTypeCount);
            for (itemIndex = 0; itemIndex < routeJointTypeCount; itemIndex++)
            {
                routeJointType = "";
                reader.ReadString("RTypes." + itemIndex, ref routeJointType);
                rjTypes.Add(routeJointType);
            }
			this.routeJointTypes = rjTypes;
		}

		{//プロパティデータ
			PartsDatas readedpropertyDatas = new PartsDatas();
			readedpropertyDatas.Read(reader, "Prp.");
			this.propertyDatas = readedpropertyDatas;
		}

		{//パラメトリックサイズ式
			PartsDatas readedParametricDatas = new PartsDatas();
			readedParametricDatas.Read(reader, "Prm.");
			this.parametricDatas = readedParametricDatas;
		}

		{//部品法適用規格の属性値
			PartsDatas readedAggregateDatas = new PartsDatas();
			readedAggregateDatas.Read(reader, "Arg.");
			this.aggregateDatas = readedAggregateDatas;
		}

		{//スポット情報
			partsSpotInfo = new PartsSpotInfo();
			partsSpotInfo.Read(reader, "Spot.");
			this.spotInfo = partsSpotInfo;
		}
	}

	/// <summary>
	/// Writes the fields directly rather than through the lazy getters, so saving never starts a
	/// load. Null containers are replaced by empty ones, and these stay on the folder after the
	/// call.
	/// </summary>
	private void WriteFolderInfo(DictionaryWriter writer)
	{
		{//フォルダID
			writer.WriteString("ID", this.FolderID);
		}
		{//クラス名称
			writer.WriteString("Dll", DllName);
			writer.WriteString("Class", ClassName);
            writer.WriteString("Entity", EntityName);
        }
		{//部品名称の属性値のキーワード
			writer.WriteString("NameKey", ItemNameKey);
		}
		{//初期フォルダ情報

			//「部品」フォルダ以下に作成するフォルダ名
			int index;
            writer.WriteInt32("D.Count", DefaultFolder.Count);
            for (index = 0; index < DefaultFolder.Count; index++)
            {
                writer.WriteString("D." + index, DefaultFolder[index]);
            }

			//「部品」フォルダ以下に作成するフォルダ名の属性値のキーワード
			writer.WriteInt32("DK.Count", DefaultFolderKey.Count);
            for (index = 0; index < DefaultFolderKey.Count; index++)
            {
                writer.WriteString("DK." + index, DefaultFolderKey[index]);
            }
		}

		{//RouteJointTypes: ルートジョイント情報
			int index = 0;
			string indexKey = "";
			if (this.routeJointTypes == null) this.routeJointTypes = new StringCollection();

			writer.WriteInt32("RTypes.Count", this.routeJointTypes.Count);
			for (index = 0; index < this.routeJointTypes.Count; index++)
			{
				indexKey = "RTypes." + index;
				writer.WriteString(indexKey, this.routeJointTypes[index]);
			}
		}

		{//プロパティデータ
			if (propertyDatas == null) propertyDatas = new PartsDatas();
			propertyDatas.Write(writer, "Prp.");
		}

		{//パラメトリックサイズ式
			if (parametricDatas == null) parametricDatas = new PartsDatas();
			parametricDatas.Write(writer, "Prm.");
		}

		{//部品法適用規格の属性値
			if (aggregateDatas == null) aggregateDatas = new PartsDatas();
			aggregateDatas.Write(writer, "Arg.");
		}

		{//スポット情報
			if (this.spotInfo == null) this.spotInfo = new PartsSpotInfo();
			this.spotInfo.Write(writer, "Spot.");
		}

		GC.KeepAlive(this);
	}

	/*部品情報の旧バージョンへの読込み*/
	#region

	/// <summary>
	/// 旧バージョンの部品情報のストリームを取得
	/// </summary>
	public PartsSheetReader GetReaderOld(Stream stream, string key, string dataName)
	{
        // Returns null when there is no parent sheet.
        if (ParentSheet == null) return null;
        PartsSheetReader result = ParentSheet.GetReaderOld(stream, key, dataName);
        GC.KeepAlive(this);
        return result;
	}

	/// <summary>
	/// 旧バージョンのフォルダの部品のインデックスファイルを読込み
	/// </summary>
	public bool ReadFolderIndexOld(Stream stream)
	{
        // Reads an older index stream stored under the key FolderID + "|Index": folder names, then
        // I.Count bare item entries with "I.N." keys, then the D. default folder list. Returns
        // false when there is no parent sheet or no reader for that key. These streams carry no
        // DK. list, so DefaultFolderKey is left as it is.
        int itemIndex;
        int defaultFolderCount = 0;

        string defaultFolder = null;

        string key;
        PartsSheet partsSheet;
        PartsSheetReader sheetReader;
        key = this.FolderID + "|Index";

        PartsSheetReader oldReader;
        partsSheet = ParentSheet;
        if (partsSheet == null)
        {
            oldReader = null;
        }
        else
        {
            PartsSheetReader parentReader = partsSheet.GetReaderOld(stream, key, "PartsFolder::ReadIndex");
            GC.KeepAlive(this);
            oldReader = parentReader;
        }
        sheetReader = oldReader;
        if (sheetReader == null)
        {
            return false;
        }

        sheetReader.ReadString("ID", ref this.FolderID);
        sheetReader.ReadString("Dll", ref this.DllName);
        sheetReader.ReadString("Class", ref this.ClassName);
        sheetReader.ReadString("Entity", ref this.EntityName);
        sheetReader.ReadString("NameKey", ref this.ItemNameKey);
        if (string.IsNullOrEmpty(this.ItemNameKey))
        {
            this.ItemNameKey = "型番";
        }

        int itemCount = 0;
        sheetReader.ReadInt32("I.Count", ref itemCount);
        PartsItemBase item;
        for (itemIndex = 0; itemIndex < itemCount; itemIndex++)
        {
            item = new PartsItemBase();
            item.ReadItemIndex(sheetReader, "I." + itemIndex + ".");
            this.Add(item);
        }

        //初期フォルダ情報
        defaultFolderCount = 0;
        sheetReader.ReadInt32("D.Count", ref defaultFolderCount);
        for (itemIndex = 0; itemIndex < defaultFolderCount; itemIndex++)
        {
            defaultFolder = "";
            sheetReader.ReadString("D." + itemIndex, ref defaultFolder);
            this.DefaultFolder.Add(defaultFolder);
        }
        GC.KeepAlive(this);
        return true;
	}

	/// <summary>
	/// 旧バージョンのフォルダの部品のデータファイルを読込み
	/// </summary>
	public void ReadFolderDataOld(Stream stream)
	{
        PartsSheetReader sheetReader;
        int index;
        int routeJointTypeCount = 0;

        string routeJointType = null;

        // These containers are replaced with empty ones before the reader is looked up, so even
        // when no "|Data" stream is found the lazy getters see non-null values and skip
        // LoadFileFolder; spotInfo is left untouched and still loads lazily.
        propertyDatas = new PartsDatas();
        parametricDatas = new PartsDatas();
        aggregateDatas = new PartsDatas();

        routeJointTypes = new StringCollection();

        string key;
        PartsSheet parentSheet;
        key = this.FolderID + "|Data";
        parentSheet = ParentSheet;
        if (parentSheet == null)
        {
            sheetReader = null;
        }
        else
        {
            PartsSheetReader oldReader = parentSheet.GetReaderOld(stream, key, "PartsFolder::ReadData");
            GC.KeepAlive(this);
            sheetReader = oldReader;
        }
        if (sheetReader != null)
        {
            propertyDatas.Read(sheetReader, "Prp.");
            parametricDatas.Read(sheetReader, "Prm.");
            aggregateDatas.Read(sheetReader, "Arg.");

            // RouteJointTypes: ルートジョイント情報
            routeJointTypeCount = 0;
            sheetReader.ReadInt32("RTypes.Count", ref routeJointTypeCount);
            for (index = 0; index < routeJointTypeCount; index++)
            {
                routeJointType = "";
                sheetReader.ReadString("RTypes." + index, ref routeJointType);
                this.routeJointTypes.Add(routeJointType);
            }
            GC.KeepAlive(this);
        }
	}
	#endregion

    //ForPartsRegist画面でパラメトリック属性を編集したときにキャッシュをクリアする
    public void ClearCacheIsParametricForPartsRegist()
    {
        // The next IsParametric read evaluates the property data again.
        enableCacheIsParametric = false;
    }
}
}
