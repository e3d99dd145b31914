/*
 * Places one catalogue part in a drawing and answers every question about it from layered sources.
 * The part is found by a sheet/folder/item ID in the parts sheets; an alignment (point, normal,
 * vector) positions its geometry for drawing, snapping, hidden-line, shading and export. Property
 * reads fall through external tables, then system values, then local records, then a settings
 * hook, then the catalogue item or folder, while writes keep each key in one local store.
 * Parametric overrides feed the item's geometry, so changing the ID or a parameter rebuilds the
 * cached search geometry and chained items. Setters call Backup before mutating.
 */
namespace ValleLia.Entities;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

[Serializable]
public abstract class PartsEntity : Entity
{
	/// <summary>
	/// Prefix of the connection-size keys that ConvertPartsParametr removes: the prefix is combined
	/// with twenty circled numerals and seven suffixes.
	/// </summary>
	public const string ConnectSizeName = "接続口";
	/// <summary>
	/// Returned as EntityType. A value ending in ".UnitChartShape" makes IsUnitChart true, which
	/// turns EnableGUID off.
	/// </summary>
	private string entityTypeName;
	/// <summary>
	/// Path-style part reference. A null partsID is rebuilt from it on the next PartsID read, and
	/// ConvertParts(PathConvertInfos) rewrites it and derives a fresh ID from it.
	/// </summary>
	private string partsPath;
	/// <summary>
	/// Holds the placement point, normal and vector. BasePoint, Vector, Normal and YVector read
	/// from it, and search data and item primitives are moved into place with it.
	/// </summary>
	private PartsAlignmentInfo partsAlignmentInfo;
	/// <summary>
	/// Per-entity parametric overrides keyed by parameter name. While it is null,
	/// TryGetParametricValue finds nothing and SetParametricValue writes nothing, even when the
	/// catalogue item has values.
	/// </summary>
	private SettingsProvider valueParameter;
	private PaintFlags paint;
	/// <summary>
	/// Stored hatch ID. Setting it through HatchStyle also resets hatchPitch to that style's
	/// default pitch.
	/// </summary>
	private short hatchStyle;
	/// <summary>
	/// Values below 0.1 mean "unset": the HatchPitch getter then returns the style's default pitch.
	/// </summary>
	private float hatchPitch;
	/// <summary>
	/// Zero means "unset" and reads back as 1; the setter refuses zero.
	/// </summary>
	private short hatchWidth;
	/// <summary>
	/// System values. This store is searched before propertyDatas, so a key present here wins; the
	/// property-value setters delete the key from here so their local record becomes the one that
	/// is read.
	/// </summary>
	private SettingsProvider partsData;
	/// <summary>
	/// Local property records, each holding value, unit, type, stem info code and stem-link flag.
	/// The store is created lazily by the first write that needs it.
	/// </summary>
	private PartsDatas propertyDatas;
	/// <summary>
	/// Search geometry in the part's own coordinates, built lazily from the item. The public
	/// accessors clone each primitive and move it by the alignment, so this list stays unmoved.
	/// </summary>
	private PrimitiveList searchDatas;
	/// <summary>
	/// Null until first read. The PartsID getter then builds it from partsPath and hands out
	/// clones, so callers cannot change the stored ID.
	/// </summary>
	private PartsID partsID;
	private string partsCode;
	private string partsSubCode;
	private string ifcPartsID;
	[NonSerialized]
	private PartsSheets loadPartsSheets;
	[NonSerialized]
	private PartsItem.ValueParameter cacheValueParameter;
	[NonSerialized]
	private SettingsProvider cacheExternalPartsProperties;

	/// <summary>
	/// Type name and path start empty rather than null. partsID stays null, so the first PartsID
	/// read builds an ID from the empty path.
	/// </summary>
	public PartsEntity()
	{
		entityTypeName = "";
		partsPath = "";
	}

	public virtual string EntityTypeName
	{
		get
		{
			return entityTypeName;
		}
		// Backup runs only for a real change; assigning the same text returns before anything is
		// recorded.
		set
		{
			if (entityTypeName == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			entityTypeName = value;
		}
	}

	/// <summary>
	/// Exposes the stored path text exactly as read or converted; it is not derived from the
	/// current PartsID.
	/// </summary>
	public string OldPartsPath => partsPath;

	public PartsAlignmentInfo PartsAlignmentInfo
	{
		get => partsAlignmentInfo;
		set
		{
			Backup();
			partsAlignmentInfo = value;
		}
	}

	/// <summary>
	/// Lazily wraps valueParameter in a PartsItem.ValueParameter, which every geometry and
	/// search-data call passes to the item. The wrapper keeps the provider that was current when it
	/// was built, which is why every code path that swaps valueParameter nulls cacheValueParameter
	/// first.
	/// </summary>
	public PartsItem.ValueParameter ValueParameter
	{
		get
		{
			if (cacheValueParameter == null)
			{
				PartsItem.ValueParameter newValueParameter = new PartsItem.ValueParameter();
				cacheValueParameter = newValueParameter;
				newValueParameter.Parameter = valueParameter;
			}
			return cacheValueParameter;
		}
	}

	public override Point BasePoint
	{
		get
		{
			return partsAlignmentInfo.Point;
		}
		// The offset is taken before the point is overwritten. For example, moving from (10,0,0)
		// to (12,3,0) passes (2,3,0) to MoveChainedItem, which subclasses override to shift their
		// attached items by the same amount.
		set
		{
			if (partsAlignmentInfo.Point == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			Point moveVector = value - partsAlignmentInfo.Point;
			partsAlignmentInfo.Point = value;
			MoveChainedItem(moveVector);
		}
	}

	public Point Vector => partsAlignmentInfo.Vector;

	public Point Normal => partsAlignmentInfo.Normal;

	public Point YVector
	{
		get
		{
			Point result = partsAlignmentInfo.YVector;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// <summary>
	/// Returns a new list on every read, holding only primitives whose exact type is Line or
	/// EllipseArc. Subclasses of those types fail the GetType test, and each kept primitive is
	/// cloned before being moved, so the cached search data stays in part coordinates.
	/// </summary>
	public virtual PrimitiveList SearchLines
	{
		get
		{
			PrimitiveList datas = GetSearchDatas();
			if (datas == null)
			{
				return null;
			}
			PrimitiveList primitiveList = new PrimitiveList();
			foreach (Primitive primitive in datas)
			{
				if (primitive.GetType() != typeof(ValleLia.Primitives.Line) && primitive.GetType() != typeof(ValleLia.Primitives.EllipseArc))
				{
					continue;
				}
				Primitive clone = primitive.Clone();
				ValleLia.Databases.PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.MovePrimitive(clone);
				primitiveList.Add(clone);
			}
			GC.KeepAlive(this);
			return primitiveList;
		}
	}

	/// <summary>
	/// Collects the locations of exact Point primitives from the search data after moving clones of
	/// them by the alignment. Returns null when no search data can be built, and an empty array
	/// when there are none.
	/// </summary>
	public virtual PointArray SearchPoints
	{
		get
		{
			PrimitiveList datas = GetSearchDatas();
			if (datas == null)
			{
				return null;
			}
			PointArray pointArray = new PointArray();
			foreach (Primitive primitive in datas)
			{
				if (primitive.GetType() != typeof(ValleLia.Primitives.Point))
				{
					continue;
				}
				Primitive clone = primitive.Clone();
				ValleLia.Databases.PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.MovePrimitive(clone);
				pointArray.Add((clone as ValleLia.Primitives.Point).Location);
			}
			GC.KeepAlive(this);
			return pointArray;
		}
	}

	/// <summary>
	/// Same as SearchPoints, but also skips points flagged NoneCreateAlignmentPoint, so only points
	/// meant for alignment are returned.
	/// </summary>
	public virtual PointArray SearchPointsAlignment
	{
		get
		{
			PrimitiveList datas = GetSearchDatas();
			if (datas == null)
			{
				return null;
			}
			PointArray pointArray = new PointArray();
			foreach (Primitive primitive in datas)
			{
				if (primitive.GetType() != typeof(ValleLia.Primitives.Point) || primitive.NoneCreateAlignmentPoint)
				{
					continue;
				}
				Primitive clone = primitive.Clone();
				ValleLia.Databases.PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
				alignmentInfo.MovePrimitive(clone);
				pointArray.Add((clone as ValleLia.Primitives.Point).Location);
			}
			GC.KeepAlive(this);
			return pointArray;
		}
	}

	/// <summary>
	/// Reads the flag from the part's folder; it is false when the sheets, sheet or folder cannot
	/// be resolved.
	/// </summary>
	public virtual bool Is3DPartsOnly
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			PartsFolder pf = GetPartsFolder();
			if (pf != null)
			{
				bool result = pf.Is3DPartsOnly;
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
	}

	public virtual bool IsSymbol
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Returns a point on the arc at the given search-line index, at the given angle. An index out
	/// of range, missing search data, or a Line at that index all give Point.Empty. Each
	/// SearchLines read rebuilds the moved list, so the arc here is already in placement
	/// coordinates.
	/// </summary>
	public Point get_RidgePoint(int index, double angle)
	{
		if (SearchLines != null && index < SearchLines.Count && index >= 0)
		{
			Point vector = Vector;
			Matrix.FromPlane(Normal, vector);
			Primitive item = SearchLines[index];
			if (item.GetType() == typeof(ValleLia.Primitives.EllipseArc))
			{
				ValleLia.Math.EllipseArc shape = (item as ValleLia.Primitives.EllipseArc).Shape;
				Point pointInCircumference = shape.GetPointInCircumference(angle);
				GC.KeepAlive(this);
				return pointInCircumference;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}
		Point empty2 = Point.Empty;
		GC.KeepAlive(this);
		return empty2;
	}

	public override short HatchStyle
	{
		get => hatchStyle;
		// A different style also replaces hatchPitch with that style's default pitch, so any
		// custom pitch is discarded when the style changes.
		set
		{
			if (hatchStyle != value)
			{
				Backup();
				hatchStyle = value;
				hatchPitch = Application.HatchStyles.GetHatchPitch(value);
				GC.KeepAlive(this);
			}
		}
	}

	public override short HatchStyleType
	{
		get
		{
			short hatchStyleType = Application.HatchStyles.GetHatchStyleType(hatchStyle);
			GC.KeepAlive(this);
			return hatchStyleType;
		}
		// Picks the hatch ID nearest to the requested type at the current effective pitch. The
		// pitch is filled from the new style only when no pitch is stored (below 0.1) and the ID
		// is positive, so a stored custom pitch survives a change of type.
		set
		{
			short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);
			if (hatchStyle != nearID)
			{
				Backup();
				hatchStyle = nearID;
				if (nearID > 0 && hatchPitch < 0.1f)
				{
					hatchPitch = Application.HatchStyles.GetHatchPitch(nearID);
				}
				GC.KeepAlive(this);
			}
		}
	}

	public override float HatchPitch
	{
		// A stored pitch of 0 (below the 0.1 threshold) reads as the current style's default
		// pitch, so the value read can differ from the value stored.
		get
		{
			float storedPitch = hatchPitch;
			if (storedPitch < 0.1f)
			{
				storedPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
			}
			GC.KeepAlive(this);
			return storedPitch;
		}
		set
		{
			// Values below 0.1 are ignored here, because that range is reserved for "unset".
			if (hatchPitch != value && !(value < 0.1f))
			{
				Backup();
				hatchPitch = value;
				// After the pitch changes, the style is re-picked as the nearest ID for the
				// current style's type and the new pitch.
				hatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				GC.KeepAlive(this);
			}
		}
	}

	public override short HatchWidth
	{
		// Zero is the "unset" state: for example, a stored 0 reads as width 1.
		get
		{
			short storedWidth = hatchWidth;
			if (storedWidth != 0)
			{
				return storedWidth;
			}
			return 1;
		}
		set
		{
			// Zero is rejected, so once a width is set it cannot return to the unset state through
			// this setter.
			if (hatchWidth != value && value != 0)
			{
				Backup();
				hatchWidth = value;
			}
		}
	}

	public override PaintFlags Paint
	{
		get => paint;
		set
		{
			if (paint != value)
			{
				Backup();
				paint = value;
			}
		}
	}

	public virtual PartsID PartsID
	{
		// The returned ID is a clone, so a caller that edits it (as UseParts does) does not change
		// this entity.
		get
		{
			if (partsID == null)
			{
				partsID = new PartsID(partsPath);
			}
			PartsID result = partsID.Clone();
			GC.KeepAlive(this);
			return result;
		}
		set
		{
			// Order matters here. IsInitializeData sees the new ID while the field still holds the
			// old one. Caches are dropped before InitializeData reloads parameters from the new
			// item. NonAggregate is taken from the new item's property. Insert-length records are
			// cleared. Chained items and search data are rebuilt last, because they depend on both
			// the new item and the new parameters. A null or equal ID changes nothing.
			if (!(value == null) && !PartsID.IsEqual(value))
			{
				Backup();
				bool shouldInitialize = IsInitializeData(value.Clone());
				partsID = value.Clone();
				cacheValueParameter = null;
				if (shouldInitialize)
				{
					InitializeData();
				}
				PartsItem partsItem = GetPartsItem();
				if (partsItem != null)
				{
					NonAggregate = StringConvert.ToBoolean(partsItem.GetPropertyValue("NonAggregate"));
				}
				ResetInsertLengthProperties();
				CreateChainedItem();
				CreateSearchDatas();
			}
			else
			{
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>
	/// The base class stores no revision: it reads empty and ignores writes. SetPartsID compares
	/// against this value.
	/// </summary>
	public virtual string PartsRevisionID
	{
		get
		{
			return "";
		}
		set
		{
		}
	}

	public string PartsSheetID => PartsID.SheetID;

	public string PartsFolderID => PartsID.FolderID;

	public string PartsItemID => PartsID.ItemID;

	/// <summary>
	/// A document-level name exchange for this part's full ID takes priority. Otherwise the item's
	/// name key goes through the normal property lookup, so a local or external override of that
	/// key is returned. The result is empty when no item resolves.
	/// </summary>
	public virtual string PartsItemName
	{
		get
		{
			string newName = null;
			ExchangeNameSettings exchangeNameSettings = new ExchangeNameSettings();
			exchangeNameSettings.Load(DocumentSettings);
			newName = null;
			string text = "PartsItemName";
			// newName is null when this lookup fails. It is then the default passed to
			// GetPropertyValue, which returns it only when no source has the key.
			if (exchangeNameSettings.Exchange(PartsID.FullID, text, ref newName))
			{
				GC.KeepAlive(this);
				return newName;
			}
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null)
			{
				string propertyValue = GetPropertyValue(partsItem.ItemNameKey, newName);
				GC.KeepAlive(this);
				return propertyValue;
			}
			GC.KeepAlive(this);
			return "";
		}
	}

	public bool EnablePartsCode
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Decided only by the entity type string; see IsPartsCodeEnabled for which types
			// qualify.
			bool result = IsPartsCodeEnabled(EntityType);
			GC.KeepAlive(this);
			return result;
		}
	}

	public string PartsCode
	{
		get
		{
			// The value from an external table overrides the stored field; the setter below writes
			// only the stored field, so an external value still wins on the next read.
			return GetPartsCode(ignoreExternalProperty: false);
		}
		set
		{
			if (partsCode == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			partsCode = value;
		}
	}

	public string PartsSubCode
	{
		get
		{
			return GetPartsSubCode(ignoreExternalProperty: false);
		}
		set
		{
			if (partsSubCode == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			partsSubCode = value;
		}
	}

	public string StemCategoryCode
	{
		// Comes straight from the catalogue item, with no local override; it is empty when the
		// item cannot be resolved.
		get
		{
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null)
			{
				string stemCategoryCode = partsItem.StemCategoryCode;
				GC.KeepAlive(this);
				return stemCategoryCode;
			}
			GC.KeepAlive(this);
			return "";
		}
	}

	public virtual string IFCPartsID
	{
		get => ifcPartsID;
		set
		{
			if (ifcPartsID == value)
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			ifcPartsID = value;
		}
	}

	/// <summary>
	/// The Debug accessors return the live internal objects, not copies; changing them bypasses
	/// Backup and the cache resets.
	/// </summary>
	public SettingsProvider DebugValueParameter => valueParameter;

	public SettingsProvider DebugPartsData => partsData;

	public PartsDatas DebugPropertyDatas => propertyDatas;

	public PartsItem DebugPartsItem => GetPartsItem();

	/// <summary>
	/// Retries the build on each call while the result is still null, for example while the item
	/// cannot be resolved.
	/// </summary>
	private PrimitiveList GetSearchDatas()
	{
		if (searchDatas == null)
		{
			CreateSearchDatas();
		}
		return searchDatas;
	}

	/// <summary>
	/// Sets the part ID with the revision of the sheet that holds the part in the entity's parts
	/// sheets (no revision when the part is not found there).
	/// </summary>
	public void SetPartsID(PartsID id)
	{
		PartsSheets partsSheets = GetPartsSheets();
		// When there is no ID, no sheets, or the item is not found, the revision passed on is
		// null, which the overload below replaces.
		PartsItem partsItem = (id != null && partsSheets != null) ? partsSheets.GetPartsItem(id) : null;
		SetPartsID(id, partsItem != null ? partsItem.SheetRevisionID : null);
	}

	/// <summary>
	/// An empty revision becomes the literal text "nullptr" before comparing. The base
	/// PartsRevisionID always reads empty, so there this comparison never matches, and any non-null
	/// ID takes the update path unless a subclass stores revisions. Unlike the PartsID setter, this
	/// path does not clear insert-length records.
	/// </summary>
	public void SetPartsID(PartsID id, string revId)
	{
		if (string.IsNullOrEmpty(revId))
		{
			revId = "nullptr";
		}
		if (!(id == null) && (!PartsID.IsEqual(id) || !(revId == PartsRevisionID)))
		{
			Backup();
			PartsRevisionID = revId;
			bool initialize = IsInitializeData(id.Clone());
			partsID = id.Clone();
			cacheValueParameter = null;
			if (initialize)
			{
				InitializeData();
			}
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null)
			{
				NonAggregate = StringConvert.ToBoolean(partsItem.GetPropertyValue("NonAggregate"));
			}
			CreateChainedItem();
			CreateSearchDatas();
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Switches to the same part in another language tree, but only when that item exists there.
	/// Parameters are not re-initialised, and chained items and search data are not rebuilt, so
	/// geometry caches keep their previous content.
	/// </summary>
	public void ChangeLanguagePartsID(SpotPartsTreeLanguage language)
	{
		PartsID languagePartsID = PartsID;
		if (languagePartsID.GetPartsLanguage() == language)
		{
			GC.KeepAlive(this);
			return;
		}
		languagePartsID = languagePartsID.GetPartsIDByLanguage(language);
		if (GetPartsItem(languagePartsID) != null)
		{
			Backup();
			partsID = languagePartsID;
			cacheValueParameter = null;
		}
	}

	public SpotPartsTreeLanguage GetPartsIDLanguage()
	{
		if (PartsID != null)
		{
			SpotPartsTreeLanguage partsLanguage = PartsID.GetPartsLanguage();
			GC.KeepAlive(this);
			return partsLanguage;
		}
		SpotPartsTreeLanguage spotPartsTreeDefaultLanguage = Application.SpotPartsTreeDefaultLanguage;
		GC.KeepAlive(this);
		return spotPartsTreeDefaultLanguage;
	}

	/// <summary>
	/// Looks the name up in the "PartsTranslate" value list of the part's language. The result is
	/// null when that list does not exist.
	/// </summary>
	public string GetPartsIDLanguageTranslateText(string name)
	{
		SpotPartsTreeLanguage partsIDLanguage = GetPartsIDLanguage();
		string key = "PartsTranslate";
		ValueList valueList = Application.get_ValueLists(partsIDLanguage)[key];
		if (valueList == null)
		{
			GC.KeepAlive(this);
			return null;
		}
		string result = valueList.get_ValueOfName(name);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Writes the three alignment parts directly, without Backup and without moving chained items,
	/// unlike the BasePoint setter.
	/// </summary>
	public void SetPartsAlignmentInfo(Point point, Point normal, Point vector)
	{
		partsAlignmentInfo.Point = point;
		partsAlignmentInfo.Normal = normal;
		partsAlignmentInfo.Vector = vector;
	}

	/// <summary>
	/// The item's primitives placed by the alignment, filtered by the hidden-line view mask; null
	/// when no item resolves.
	/// </summary>
	public Primitives GetHiddenLinePrimitives()
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem == null)
		{
			return null;
		}
		Primitives result = partsItem.GetPrimitives(partsAlignmentInfo, Part.ViewMaskFlags.HiddenLine, ValueParameter);
		GC.KeepAlive(this);
		return result;
	}

	public Primitives GetShadingPrimitives()
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem == null)
		{
			return null;
		}
		Primitives result = partsItem.GetPrimitives(partsAlignmentInfo, Part.ViewMaskFlags.Shading, ValueParameter);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Search data depends on the item and on the current parameters, so parameter writes
	/// (SetParametricValue, SetParameterOfValueParameter) call this again. With no item it becomes
	/// null, and GetSearchDatas then keeps retrying.
	/// </summary>
	public virtual void CreateSearchDatas()
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			searchDatas = partsItem.GetSearchDatas(ValueParameter);
		}
		else
		{
			searchDatas = null;
		}
	}

	/// <summary>
	/// Hook in the property-value lookup, checked after local records and before the catalogue
	/// item. The base class supplies nothing.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool GetPartsApplicationSettingsData(string key, ref string value)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool IsEqualPartsSheetID(string sheetID)
	{
		// Null or empty sheet IDs never match, even when this part's sheet ID is itself empty.
		bool result = !string.IsNullOrEmpty(sheetID) && PartsSheetID == sheetID;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// The indexer and the get_/set_ aliases read through the full lookup chain (external first),
	/// but write into the system store partsData, so a write can be hidden on read by an external
	/// value.
	/// </summary>
	public string get_PartsData(string key)
	{
		return GetPropertyValue(key);
	}

	public void set_PartsData(string key, string value)
	{
		SetPropertySystemValue(key, value);
	}

	public string this[string key]
	{
		get
		{
			return GetPropertyValue(key);
		}
		set
		{
			SetPropertySystemValue(key, value);
		}
	}

	public string get_PartsSystemData(string key) => this[key];

	public void set_PartsSystemData(string key, string value) => this[key] = value;

	public string GetPartsSystemData(string key) => get_PartsSystemData(key);

	public void SetPartsSystemData(string key, string value) => set_PartsSystemData(key, value);

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetPartsSystemData(string key, ref string value)
	{
		return TryGetPropertyValue(key, ref value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetPartsData(string key, ref string value)
	{
		return TryGetPropertyValue(key, ref value);
	}

	/// <summary>
	/// Removes the key from both local stores; catalogue and external values for it remain visible.
	/// </summary>
	public void PartsDataDelete(string key)
	{
		ResetPropertyValue(key);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyValue(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty, ref string value)
	{
		if (!ignoreExternalProperty && TryGetExternalPropertyValue(key, ref value))
		{
			return true;
		}
		if (partsData?.Dictionary.TryGetValue(key, out value) ?? false)
		{
			GC.KeepAlive(this);
			return true;
		}
		if (propertyDatas?.TryGetValue(key, ref value) ?? false)
		{
			GC.KeepAlive(this);
			return true;
		}
		if (GetPartsApplicationSettingsData(key, ref value))
		{
			return true;
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			if (partsItem.ItemNameKey == key)
			{
				value = partsItem.ItemName;
				GC.KeepAlive(this);
				return true;
			}
			if (partsItem.TryGetPropertyValue(key, ref value))
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		else
		{
			PartsFolder pf = GetPartsFolder();
			if (pf != null && pf.TryGetPropertyValue(key, ref value))
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		value = "";
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyValue(string key, ref string value)
	{
		return TryGetPropertyValue(key, ignoreExternalProperty: false, ref value);
	}

	/// <summary>
	/// Looks only in partsData, so values from local records, the item or external tables do not
	/// count.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertySystemValue(string key, ref string value)
	{
		if (partsData?.Dictionary.TryGetValue(key, out value) ?? false)
		{
			GC.KeepAlive(this);
			return true;
		}
		value = "";
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyPartsData(string key, ref PartsData partsData)
	{
		// Returns the whole local record (unit, type, stem code) rather than just its value;
		// catalogue records are not searched.
		bool result = propertyDatas != null && propertyDatas.TryGetData(key, ref partsData);
		GC.KeepAlive(this);
		return result;
	}

	public string GetPropertyValue(string key, string defaultValue)
	{
		string value = "";
		if (TryGetPropertyValue(key, ref value))
		{
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// A miss yields an empty string, so an absent key and a stored empty value read the same.
	/// </summary>
	public string GetPropertyValue(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		string value = "";
		if (TryGetPropertyValue(key, ignoreExternalProperty, ref value))
		{
			return value;
		}
		return "";
	}

	public string GetPropertyValue(string key)
	{
		return GetPropertyValue(key, ignoreExternalProperty: false);
	}

	/// <summary>
	/// Comparisons ignore external values, so writing a value that equals an external one still
	/// stores it locally.
	/// </summary>
	public void SetPropertyValue(string key, string value, string unit, PartsDataTypes type, string stemInfoCode, [MarshalAs(UnmanagedType.U1)] bool isStemLink, [MarshalAs(UnmanagedType.U1)] bool setNotContains)
	{
		string currentValue = null;
		// With setNotContains, the write is skipped only when the key already exists with the same
		// value. For example, setting "" on an absent key stores a record.
		if (setNotContains)
		{
			currentValue = "";
			if (TryGetPropertyValue(key, ignoreExternalProperty: true, ref currentValue) && currentValue == value)
			{
				GC.KeepAlive(this);
				return;
			}
		}
		else if (GetPropertyValue(key, ignoreExternalProperty: true) == value && GetPropertyIsStemLinkProperties(key) == isStemLink)
		{
			return;
		}
		Backup();
		// Removing the system copy makes the new local record the one read, because partsData is
		// searched first.
		partsData?.Dictionary.Remove(key);
		if (propertyDatas == null)
		{
			propertyDatas = new PartsDatas();
		}
		propertyDatas.SetData(key, value, unit, type, stemInfoCode, isStemLink);
		GC.KeepAlive(this);
	}

	public void SetPropertyValue(string key, string value, string unit, PartsDataTypes type, string stemInfoCode, [MarshalAs(UnmanagedType.U1)] bool isStemLink)
	{
		SetPropertyValue(key, value, unit, type, stemInfoCode, isStemLink, setNotContains: false);
	}

	public void SetPropertyValue(string key, string value, string unit, PartsDataTypes type, string stemInfoCode)
	{
		SetPropertyValue(key, value, unit, type, stemInfoCode, isStemLink: false);
	}

	/// <summary>
	/// Only the value is compared, so a call that changes just the unit or type while keeping the
	/// value writes nothing.
	/// </summary>
	public void SetPropertyValue(string key, string value, string unit, PartsDataTypes type)
	{
		if (GetPropertyValue(key, ignoreExternalProperty: true) == value)
		{
			GC.KeepAlive(this);
			return;
		}
		Backup();
		partsData?.Dictionary.Remove(key);
		if (propertyDatas == null)
		{
			propertyDatas = new PartsDatas();
		}
		propertyDatas.SetData(key, value, unit, type);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Reuses an existing local record and changes only its value, keeping its unit, type and stem
	/// code; a new record is ReadWrite with no unit.
	/// </summary>
	public void SetPropertyValue(string key, string value, [MarshalAs(UnmanagedType.U1)] bool setNotContains)
	{
		PartsData data = null;
		string currentValue = "";
		if (setNotContains)
		{
			if (TryGetPropertyValue(key, ignoreExternalProperty: true, ref currentValue) && currentValue == value)
			{
				GC.KeepAlive(this);
				return;
			}
		}
		else if (GetPropertyValue(key, ignoreExternalProperty: true) == value)
		{
			GC.KeepAlive(this);
			return;
		}
		Backup();
		partsData?.Dictionary.Remove(key);
		if (propertyDatas == null)
		{
			propertyDatas = new PartsDatas();
		}
		data = null;
		if (propertyDatas.TryGetData(key, ref data))
		{
			data.Value = value;
			propertyDatas.SetData(data);
		}
		else
		{
			propertyDatas.SetData(key, value, "", PartsDataTypes.ReadWrite);
		}
		GC.KeepAlive(this);
	}

	public void SetPropertyValue(string key, string value)
	{
		SetPropertyValue(key, value, setNotContains: false);
	}

	/// <summary>
	/// Goes to the system store: the key is first removed from both local stores, which calls
	/// Backup a second time, so only partsData holds it afterwards.
	/// </summary>
	public void SetPropertySystemValue(string key, string value)
	{
		if (GetPropertyValue(key, ignoreExternalProperty: true) == value)
		{
			GC.KeepAlive(this);
			return;
		}
		Backup();
		ResetPropertyValue(key);
		if (partsData == null)
		{
			partsData = new SettingsProvider();
		}
		partsData.set_Item(key, value);
		GC.KeepAlive(this);
	}

	public void ResetPropertyValue(string key)
	{
		Backup();
		partsData?.Dictionary.Remove(key);
		propertyDatas?.Remove(key);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Maps each enabled external column that has a value to property IDs and checks whether id is
	/// among them. A column with a unit maps to
	/// "Parts.ParameterWithUnit_&lt;name&gt;[&lt;unit&gt;]"; for example, "Flow" with unit "mm"
	/// becomes "Parts.ParameterWithUnit_Flow[mm]". A column without a unit maps to the IDs
	/// registered for its name under the fixed category. Only settings in Reference status and of
	/// the parts-information category take part.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsExternalPartsPropertyID(ExternalProperties externalProperties, string id)
	{
		if (base.Database == null)
		{
			return false;
		}
		if (externalProperties != null && externalProperties.Count != 0)
		{
			ValleLia.Databases.Document currentDocument = GetCurrentDocument();
			ExternalPropertySetting[] settings = ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
			for (int settingIndex = 0; settingIndex < settings.Length; settingIndex++)
			{
				ExternalPropertySetting externalPropertySetting = settings[settingIndex];
				if (externalPropertySetting.Status != ExternalPropertySetting.ReferenceStatus.Reference || externalPropertySetting.CategoryType != ExternalPropertyCategoryType.PartsInfomation)
				{
					continue;
				}
				foreach (ExternalPropertyItem item in externalPropertySetting.Items)
				{
					if (!item.Enabled || !externalProperties.Contains(externalPropertySetting.Name, item.Name))
					{
						continue;
					}
					string propertyUnit = GetPropertyUnit(item.Name);
					if (!string.IsNullOrEmpty(propertyUnit))
					{
						string text = "]";
						string openBracket = "[";
						string unitParameterId = "Parts.ParameterWithUnit_" + item.Name + openBracket + propertyUnit + text;
						if (id == unitParameterId)
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					else
					{
						string itemName = item.Name;
						string category = "部材情報";
						if (Application.PropertyInfos.GetIDs(category, itemName, true).Contains(id))
						{
							GC.KeepAlive(this);
							return true;
						}
					}
				}
			}
			return false;
		}
		GC.KeepAlive(this);
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsExternalPartsPropertyID(string propertyID)
	{
		// Only IDs in the "Parts." family can come from external columns; any other ID returns
		// false.
		if (propertyID.StartsWith("Parts."))
		{
			ExternalProperties externalPartsProperties = GetExternalProperties();
			if (externalPartsProperties != null)
			{
				return ContainsExternalPartsPropertyID(externalPartsProperties, propertyID);
			}
		}
		return false;
	}

	public DbEntity.PropertyState GetExternalPartsPropertyState(string propertyID, DbEntity.PropertyState defaultState)
	{
		// External-backed part properties are forced to ReadOnly, but only for types with parts
		// codes and when at least one external value exists.
		if (EnablePartsCode && propertyID.StartsWith("Parts.") && HasExternalPartsProperty())
		{
			ExternalProperties externalPartsProperties = GetExternalProperties();
			if (externalPartsProperties != null && ContainsExternalPartsPropertyID(externalPartsProperties, propertyID))
			{
				return DbEntity.PropertyState.ReadOnly;
			}
		}
		return defaultState;
	}

	/// <summary>
	/// Removes property IDs that duplicate each other, walking from the last name to the first and
	/// inserting kept names at the front, so input order is kept and a later entry beats an earlier
	/// one. Example: ["Parts.A", "Parts.ParameterWithUnit_A[mm]"] walks back, keeps the unit form
	/// and records bare name "A", then drops "Parts.A" because "A" was seen, giving
	/// ["Parts.ParameterWithUnit_A[mm]"]. Names outside "Parts." are always kept. The list is
	/// returned unchanged unless parts codes are enabled and external values exist.
	/// </summary>
	public StringCollection UnionExternalPartsPropertyIDs(StringCollection names)
	{
		if (EnablePartsCode && HasExternalPartsProperty())
		{
			StringCollection stringCollection = new StringCollection();
			ValleLia.Tools.StringCollection parameterNames = new ValleLia.Tools.StringCollection();
			for (int i = names.Count - 1; i >= 0; i--)
			{
				bool? keep = null;
				if (names[i].StartsWith("Parts."))
				{
					string text = names[i].Substring("Parts.".Length);
					string parameterNameWithoutUnit = GetParameterNameWithoutUnit(text);
					// The plain form is dropped when its bare name has already appeared in a later
					// entry, in either form.
					if (parameterNameWithoutUnit == text)
					{
						if (parameterNames.Contains(parameterNameWithoutUnit))
						{
							keep = false;
						}
						else
						{
							parameterNames.Add(parameterNameWithoutUnit);
						}
					}
					else
					{
						// The unit form is dropped only when exactly the same ID has already been
						// kept; it still records its bare name, so later-walked plain forms are
						// dropped.
						if (stringCollection.Contains(names[i]))
						{
							keep = false;
						}
						if (!parameterNames.Contains(parameterNameWithoutUnit))
						{
							parameterNames.Add(parameterNameWithoutUnit);
						}
					}
					// A name not yet decided is also dropped when any ID registered as equivalent
					// to it has already been kept.
					if (!keep.HasValue && stringCollection.Count > 0)
					{
						var sameIDs = Application.PropertyInfos.FindSameIDs(names[i]);
						if (sameIDs != null)
						{
							foreach (string sameID in sameIDs)
							{
								if (stringCollection.Contains(sameID))
								{
									keep = false;
									break;
								}
							}
						}
					}
					if (!keep.HasValue)
					{
						keep = true;
					}
				}
				else
				{
					keep = true;
				}
				if (keep.Value)
				{
					if (stringCollection.Count == 0)
					{
						stringCollection.Add(names[i]);
						continue;
					}
					stringCollection.Insert(0, names[i]);
				}
			}
			GC.KeepAlive(this);
			return stringCollection;
		}
		return names;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetExternalPropertyValue(string key, ref string value)
	{
		ExternalProperties externalPartsProperties = GetExternalProperties();
		if (externalPartsProperties != null)
		{
			string newItemName = null;
			ExternalPropertySetting valueExistsExternalPropertySetting = GetValueExistsExternalPropertySetting(externalPartsProperties, key, ref newItemName);
			if (valueExistsExternalPropertySetting != null && !string.IsNullOrEmpty(newItemName))
			{
				value = externalPartsProperties[valueExistsExternalPropertySetting.Name, newItemName];
				GC.KeepAlive(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Finds the external setting whose enabled column matches itemName and holds a value, and
	/// returns a clone of it. newItemName starts as itemName and is left that way on a miss.
	/// </summary>
	public ExternalPropertySetting GetValueExistsExternalPropertySetting(ExternalProperties externalProperties, string itemName, ref string newItemName)
	{
		newItemName = itemName;
		if (base.Database == null)
		{
			return null;
		}
		if (externalProperties != null && externalProperties.Count != 0)
		{
			List<ExternalPropertySetting> list = new List<ExternalPropertySetting>();
			ValleLia.Databases.Document currentDocument = GetCurrentDocument();
			ExternalPropertySetting[] settings = ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
			for (int settingIndex = 0; settingIndex < settings.Length; settingIndex++)
			{
				ExternalPropertySetting externalPropertySetting = settings[settingIndex];
				if (externalPropertySetting.Status == ExternalPropertySetting.ReferenceStatus.Reference && externalPropertySetting.CategoryType == ExternalPropertyCategoryType.PartsInfomation)
				{
					list.Add(externalPropertySetting);
				}
			}
			if (list.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			ExternalPropertySetting cachedSetting = null;
			string cachedItemName = null;
			// A cached hit returns the recorded setting without rescanning; a cached miss returns
			// null at once. The cache lives until ClearExternalPartsPropertyCache, Copy or Read
			// drops it.
			if (TryGetExternalPropertySettingFromCache(itemName, list, ref cachedSetting, ref cachedItemName))
			{
				if (cachedSetting != null)
				{
					newItemName = cachedItemName;
					ExternalPropertySetting result = cachedSetting.Clone();
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
			// The candidate keys are the name itself plus the parameter name and display name of
			// every property registered as equivalent to "Parts.<name>", so a column may use any
			// of those spellings.
			ValleLia.Tools.StringCollection sameKeys = new ValleLia.Tools.StringCollection();
			sameKeys.Add(itemName);
			string prefix = "Parts.";
			var sameIDs = Application.PropertyInfos.FindSameIDs(prefix + itemName);
			if (sameIDs != null)
			{
				foreach (string sameID in sameIDs)
				{
					PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo(sameID);
					if (propertyInfo != null)
					{
						if (!sameKeys.Contains(propertyInfo.ParameterName))
						{
							sameKeys.Add(propertyInfo.ParameterName);
						}
						if (!sameKeys.Contains(propertyInfo.Name))
						{
							sameKeys.Add(propertyInfo.Name);
						}
					}
				}
			}
			foreach (ExternalPropertySetting setting in list)
			{
				foreach (ExternalPropertyItem item in setting.Items)
				{
					// The first matching column, in settings order, wins, and that choice is
					// cached for the name; when none match, a miss is cached.
					if (item.Enabled && IsEqualExternalPropertyCSVNotation(item.Name, sameKeys) && externalProperties.Contains(setting.Name, item.Name))
					{
						SetExternalPartsPropertyCache(itemName, setting, item);
						newItemName = item.Name;
						ExternalPropertySetting found = setting.Clone();
						GC.KeepAlive(this);
						return found;
					}
				}
			}
			SetExternalPartsPropertyCache(itemName, null, null);
			return null;
		}
		GC.KeepAlive(this);
		return null;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyUnit(string key, ref string unit)
	{
		// The catalogue unit is checked before the local one, which is the reverse of the value
		// lookup, so a local unit applies only when the item has none.
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.TryGetPropertyUnit(key, ref unit))
		{
			GC.KeepAlive(this);
			return true;
		}
		if (propertyDatas != null && propertyDatas.TryGetUnit(key, ref unit))
		{
			GC.KeepAlive(this);
			return true;
		}
		unit = "";
		return false;
	}

	public string GetPropertyUnit(string key)
	{
		string unit = "";
		if (TryGetPropertyUnit(key, ref unit))
		{
			return unit;
		}
		return "";
	}

	/// <summary>
	/// Type lookup order: external column (always ReadOnly), then fixed rules per folder class,
	/// then the item's own type. When no item resolves, the result is always None.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyType(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty, ref PartsDataTypes type)
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			if (!ignoreExternalProperty && TryGetExternalPropertyType(key, ref type))
			{
				return true;
			}
			// The two code keys are editable in every folder class.
			if (key == "PartsCode" || key == "PartsSubCode")
			{
				type = PartsDataTypes.ReadWrite;
				GC.KeepAlive(this);
				return true;
			}
			// For these folder classes, a key that is neither a fixed name key nor locally typed
			// returns None, and the item's own type is never consulted.
			if (partsItem.ParentFolder.ClassName == "Machine" || partsItem.ParentFolder.ClassName == "UserPart")
			{
				if (key == "名称" || key == "型番")
				{
					type = PartsDataTypes.ReadWrite;
					GC.KeepAlive(this);
					return true;
				}
				if (propertyDatas != null && propertyDatas.TryGetType(key, ref type))
				{
					GC.KeepAlive(this);
					return true;
				}
				type = PartsDataTypes.None;
				return false;
			}
			// Stem-like and header-like classes: a local type wins; otherwise the lookup falls
			// through to the item's type.
			if (partsItem.ParentFolder.ClassName == "Stem" || partsItem.ParentFolder.ClassName == "Header" || partsItem.ParentFolder.ClassName == "AirVolume" || partsItem.ParentFolder.ClassName == "Separator" || partsItem.ParentFolder.IsRefrigerantHeader || partsItem.ParentFolder.IsSplitController || partsItem.ParentFolder.IsBsUnit)
			{
				if (propertyDatas != null && propertyDatas.TryGetType(key, ref type))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (partsItem.ParentFolder.ClassName == "MachineFoundation")
			{
				// One fixed name key is editable and the other is read-only for this class.
				if (key == "名称")
				{
					type = PartsDataTypes.ReadWrite;
					GC.KeepAlive(this);
					return true;
				}
				if (key == "型番")
				{
					type = PartsDataTypes.ReadOnly;
					GC.KeepAlive(this);
					return true;
				}
				if (propertyDatas != null && propertyDatas.TryGetType(key, ref type))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if ((partsItem.ParentFolder.ClassName == "UBolt" || partsItem.ParentFolder.ClassName == "Support") && key != "PartsStemCode")
			{
				if (key == "名称" || key == "型番")
				{
					type = PartsDataTypes.ReadWrite;
					GC.KeepAlive(this);
					return true;
				}
				if (propertyDatas != null && propertyDatas.TryGetType(key, ref type))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			if (partsItem.TryGetPropertyType(key, ref type))
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		type = PartsDataTypes.None;
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyType(string key, ref PartsDataTypes type)
	{
		return TryGetPropertyType(key, ignoreExternalProperty: false, ref type);
	}

	public PartsDataTypes GetPropertyType(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		PartsDataTypes type = PartsDataTypes.None;
		PartsDataTypes result;
		if (!TryGetPropertyType(key, ignoreExternalProperty, ref type))
		{
			result = PartsDataTypes.None;
		}
		else
		{
			result = type;
		}
		return result;
	}

	public PartsDataTypes GetPropertyType(string key)
	{
		return GetPropertyType(key, ignoreExternalProperty: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetExternalPropertyType(string key, ref PartsDataTypes type)
	{
		ExternalProperties externalPartsProperties = GetExternalProperties();
		if (externalPartsProperties != null)
		{
			string newItemName = null;
			if (GetValueExistsExternalPropertySetting(externalPartsProperties, key, ref newItemName) != null)
			{
				type = PartsDataTypes.ReadOnly;
				return true;
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyStemInfoCode(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty, ref string code)
	{
		if (!ignoreExternalProperty && TryGetExternalPropertyStemInfoCode(key, ref code))
		{
			return true;
		}
		if (propertyDatas != null && propertyDatas.TryGetStemInfoCode(key, ref code))
		{
			GC.KeepAlive(this);
			return true;
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.TryGetPropertyStemInfoCode(key, ref code))
		{
			GC.KeepAlive(this);
			return true;
		}
		code = "";
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyStemInfoCode(string key, ref string code)
	{
		return TryGetPropertyStemInfoCode(key, ignoreExternalProperty: false, ref code);
	}

	public string GetPropertyStemInfoCode(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		string code = "";
		if (TryGetPropertyStemInfoCode(key, ignoreExternalProperty, ref code))
		{
			return code;
		}
		return "";
	}

	public string GetPropertyStemInfoCode(string key)
	{
		return GetPropertyStemInfoCode(key, ignoreExternalProperty: false);
	}

	/// <summary>
	/// Returns the stem code of the matched enabled column, or "" when that column has none, and
	/// reports success in both cases.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetExternalPropertyStemInfoCode(string key, ref string value)
	{
		ExternalProperties externalPartsProperties = GetExternalProperties();
		if (externalPartsProperties != null)
		{
			string newItemName = null;
			ExternalPropertySetting valueExistsExternalPropertySetting = GetValueExistsExternalPropertySetting(externalPartsProperties, key, ref newItemName);
			if (valueExistsExternalPropertySetting != null && !string.IsNullOrEmpty(newItemName))
			{
				foreach (ExternalPropertyItem item in valueExistsExternalPropertySetting.Items)
				{
					if (item.Enabled && item.Name == newItemName)
					{
						value = (string.IsNullOrEmpty(item.StemCode) ? "" : item.StemCode);
						GC.KeepAlive(this);
						return true;
					}
				}
			}
		}
		return false;
	}

	public void SetPropertyStemInfoCode(string key, string code)
	{
		// The comparison ignores external codes, so setting a code equal to an external one still
		// writes it locally.
		string text = null;
		if (TryGetPropertyStemInfoCode(key, ignoreExternalProperty: true, ref text) && text == code)
		{
			GC.KeepAlive(this);
			return;
		}
		Backup();
		if (propertyDatas == null)
		{
			propertyDatas = new PartsDatas();
		}
		propertyDatas.SetStemInfoCode(key, code);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Keys in "ParameterWithUnit_" form are reduced to their bare name first. For example,
	/// "ParameterWithUnit_Flow[mm]" becomes key "Flow" with unit "mm", via the "Parts." form the
	/// splitter expects.
	/// </summary>
	public void AddPropertyStemInfoCode(string key, string code)
	{
		string text = null;
		string storedUnit = null;
		string blank = "";
		string bareName = blank;
		string unitName = blank;
		if (PropertyInfos.SplitPartsParameterWithUnit("Parts." + key, ref bareName, ref unitName))
		{
			key = bareName;
		}
		text = null;
		if (TryGetPropertyStemInfoCode(key, ignoreExternalProperty: true, ref text) && text == code)
		{
			GC.KeepAlive(this);
		}
		else if (propertyDatas != null && propertyDatas.Contains(key))
		{
			SetPropertyStemInfoCode(key, code);
		}
		else
		{
			// Without a local record, a non-empty code creates one. It holds the current effective
			// value (external included) and the item or local unit, falling back to the unit split
			// from the key. An empty code with no record creates nothing.
			if (!string.IsNullOrEmpty(code))
			{
				string propertyValue = GetPropertyValue(key);
				storedUnit = "";
				if (TryGetPropertyUnit(key, ref storedUnit))
				{
					unitName = storedUnit;
				}
				Backup();
				partsData?.Dictionary.Remove(key);
				if (propertyDatas == null)
				{
					propertyDatas = new PartsDatas();
				}
				propertyDatas.SetData(key, propertyValue, unitName, PartsDataTypes.ReadWrite, code);
			}
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Collects the names of enabled columns, in settings order and without repeats, whose stem
	/// code equals code. Unlike the value lookups, this does not check whether the external table
	/// holds a value for them.
	/// </summary>
	public StringCollection LookupKeysByExternalPropertyStemInfoCode(string code)
	{
		StringCollection stringCollection = new StringCollection();
		if (base.Database == null)
		{
			return stringCollection;
		}
		ExternalProperties externalPartsProperties = GetExternalProperties();
		if (externalPartsProperties != null)
		{
			if (externalPartsProperties.Count == 0)
			{
				GC.KeepAlive(this);
				return stringCollection;
			}
			List<ExternalPropertySetting> list = new List<ExternalPropertySetting>();
			ValleLia.Databases.Document currentDocument = GetCurrentDocument();
			ExternalPropertySetting[] settings = ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
			for (int settingIndex = 0; settingIndex < settings.Length; settingIndex++)
			{
				ExternalPropertySetting externalPropertySetting = settings[settingIndex];
				if (externalPropertySetting.Status == ExternalPropertySetting.ReferenceStatus.Reference && externalPropertySetting.CategoryType == ExternalPropertyCategoryType.PartsInfomation)
				{
					list.Add(externalPropertySetting);
				}
			}
			if (list.Count == 0)
			{
				GC.KeepAlive(this);
				return stringCollection;
			}
			foreach (ExternalPropertySetting setting in list)
			{
				foreach (ExternalPropertyItem item in setting.Items)
				{
					if (item.Enabled && item.StemCode == code && !stringCollection.Contains(item.Name))
					{
						stringCollection.Add(item.Name);
					}
				}
			}
		}
		GC.KeepAlive(this);
		return stringCollection;
	}

	/// <summary>
	/// Each tier answers alone: external columns first; otherwise local keys not backed externally;
	/// otherwise item keys that are neither external nor local. So a local record with a different
	/// code hides the item's claim for that key.
	/// </summary>
	public StringCollection LookupKeysByPropertyStemInfoCode(string code, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		StringCollection stringCollection = new StringCollection();
		ValleLia.Tools.StringCollection excludedKeys = new ValleLia.Tools.StringCollection();
		if (!ignoreExternalProperty)
		{
			stringCollection = LookupKeysByExternalPropertyStemInfoCode(code);
			if (stringCollection.Count > 0)
			{
				GC.KeepAlive(this);
				return stringCollection;
			}
			excludedKeys.AddRange(GetExternalPropertyKeys());
		}
		if (propertyDatas != null)
		{
			foreach (string current in propertyDatas.LookupKeysByStemInfoCode(code))
			{
				if (!excludedKeys.Contains(current) && !stringCollection.Contains(current))
				{
					stringCollection.Add(current);
				}
			}
			if (stringCollection.Count > 0)
			{
				GC.KeepAlive(this);
				return stringCollection;
			}
			excludedKeys.AddRange(propertyDatas.Keys);
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			foreach (string current2 in partsItem.LookupKeysByPropertyStemInfoCode(code))
			{
				if (!excludedKeys.Contains(current2) && !stringCollection.Contains(current2))
				{
					stringCollection.Add(current2);
				}
			}
		}
		GC.KeepAlive(this);
		return stringCollection;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetPropertyIsStemLinkProperties(string key, ref bool isStemLinkProperties)
	{
		if (propertyDatas != null && propertyDatas.TryGetIsStemLinkProperties(key, ref isStemLinkProperties))
		{
			GC.KeepAlive(this);
			return true;
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.TryGetPropertyIsStemLinkProperties(key, ref isStemLinkProperties))
		{
			GC.KeepAlive(this);
			return true;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool GetPropertyIsStemLinkProperties(string key)
	{
		bool isStemLinkProperties = false;
		bool result;
		if (!TryGetPropertyIsStemLinkProperties(key, ref isStemLinkProperties))
		{
			result = false;
		}
		else
		{
			result = isStemLinkProperties;
		}
		return result;
	}

	public void SetPropertyIsStemLinkProperties(string key, [MarshalAs(UnmanagedType.U1)] bool isLink)
	{
		// Writes a local flag when the current effective flag (local or item) differs, or when
		// none exists.
		bool isStemLinkProperties = false;
		if (!TryGetPropertyIsStemLinkProperties(key, ref isStemLinkProperties) || isStemLinkProperties != isLink)
		{
			Backup();
			if (propertyDatas == null)
			{
				propertyDatas = new PartsDatas();
			}
			propertyDatas.SetIsStemLinkProperties(key, isLink);
			GC.KeepAlive(this);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsProperty(string key, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		string text = "";
		// True whenever any source in the value lookup answers, including the item's name key.
		return TryGetPropertyValue(key, ignoreExternalProperty, ref text);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsProperty(string key)
	{
		return ContainsProperty(key, ignoreExternalProperty: false);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsPropertySystem(string key)
	{
		string value = "";
		return TryGetPropertySystemValue(key, ref value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsExternalProperty(string key)
	{
		PartsDataTypes type = PartsDataTypes.None;
		return TryGetExternalPropertyType(key, ref type);
	}

	/// <summary>
	/// Merges the given records into the local store, keeping keys it does not mention.
	/// </summary>
	public void AddPropertiesCache(PartsDatas properties)
	{
		if (properties != null)
		{
			Backup();
			if (propertyDatas == null)
			{
				propertyDatas = new PartsDatas();
			}
			propertyDatas.SetDatas(properties);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// A source without local records leaves this entity's records untouched rather than clearing
	/// them.
	/// </summary>
	public void SetPropertiesCache(PartsEntity partsEnt)
	{
		PartsDatas partsDatas = partsEnt.propertyDatas;
		if (partsDatas != null)
		{
			SetPropertiesCache(partsDatas);
		}
	}

	/// <summary>
	/// Replaces the local store: existing records are cleared before the new ones are copied in.
	/// </summary>
	public void SetPropertiesCache(PartsDatas properties)
	{
		if (properties != null)
		{
			Backup();
			PartsDatas partsDatas = propertyDatas;
			if (partsDatas == null)
			{
				propertyDatas = new PartsDatas();
			}
			else
			{
				partsDatas.Clear();
			}
			propertyDatas.SetDatas(properties);
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Keys come in this order: the code keys (when enabled), the class-specific name keys, local
	/// keys, then item keys. Machine-like classes add item keys only with ShowAllPartsProperties.
	/// External column names come last, unless a registered equivalent's bare parameter name is
	/// already listed. Nothing but external keys is added when no item resolves.
	/// </summary>
	public ValleLia.Tools.StringCollection GetPropertyKeys([MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		ValleLia.Tools.StringCollection stringCollection = new ValleLia.Tools.StringCollection();
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			if (EnablePartsCode)
			{
				stringCollection.Add("PartsCode");
				stringCollection.Add("PartsSubCode");
			}
			if (!(partsItem.ParentFolder.ClassName == "Machine") && !(partsItem.ParentFolder.ClassName == "UserPart") && !(partsItem.ParentFolder.ClassName == "MachineFoundation"))
			{
				if (partsItem.ParentFolder.ClassName == "AirVolume" || partsItem.ParentFolder.ClassName == "UBolt" || partsItem.ParentFolder.ClassName == "Support")
				{
					stringCollection.Add("名称");
					stringCollection.Add("型番");
				}
				if (propertyDatas != null)
				{
					foreach (string key in propertyDatas.Keys)
					{
						if (!stringCollection.Contains(key))
						{
							stringCollection.Add(key);
						}
					}
				}
				string[] pkeys = partsItem.GetPropertyKeys().ToArray();
				for (int i = 0; i < pkeys.Length; i++)
				{
					string text = pkeys[i];
					if (!stringCollection.Contains(text))
					{
						stringCollection.Add(text);
					}
				}
			}
			else
			{
				stringCollection.Add("名称");
				stringCollection.Add("型番");
				if (propertyDatas != null)
				{
					foreach (string key2 in propertyDatas.Keys)
					{
						if (!stringCollection.Contains(key2))
						{
							stringCollection.Add(key2);
						}
					}
				}
				if (Application.PartsOptionSettings.ShowAllPartsProperties)
				{
					string[] pkeys = partsItem.GetPropertyKeys().ToArray();
					for (int i = 0; i < pkeys.Length; i++)
					{
						string pkey = pkeys[i];
						if (!stringCollection.Contains(pkey))
						{
							stringCollection.Add(pkey);
						}
					}
				}
			}
		}
		if (!ignoreExternalProperty)
		{
			foreach (string externalKey in GetExternalPropertyKeys())
			{
				bool found = false;
				string category = "部材情報";
				foreach (string id in Application.PropertyInfos.GetIDs(category, externalKey, true))
				{
					PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo(id);
					if (propertyInfo != null)
					{
						string parameterNameWithoutUnit = GetParameterNameWithoutUnit(propertyInfo.ParameterName);
						if (stringCollection.Contains(parameterNameWithoutUnit))
						{
							found = true;
							break;
						}
					}
				}
				if (!found)
				{
					stringCollection.Add(externalKey);
				}
			}
		}
		GC.KeepAlive(this);
		return stringCollection;
	}

	public ValleLia.Tools.StringCollection GetPropertyKeys()
	{
		return GetPropertyKeys(ignoreExternalProperty: false);
	}

	/// <summary>
	/// Distinct names of enabled columns that hold a value, taken from Reference-status
	/// parts-information settings in settings order.
	/// </summary>
	public ValleLia.Tools.StringCollection GetExternalPropertyKeys()
	{
		ValleLia.Tools.StringCollection stringCollection = new ValleLia.Tools.StringCollection();
		ExternalProperties externalProperties = GetExternalProperties();
		if (externalProperties != null)
		{
			ValleLia.Databases.Document currentDocument = GetCurrentDocument();
			ExternalPropertySetting[] settings = ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
			for (int settingIndex = 0; settingIndex < settings.Length; settingIndex++)
			{
				ExternalPropertySetting externalPropertySetting = settings[settingIndex];
				if (externalPropertySetting.Status == ExternalPropertySetting.ReferenceStatus.Reference && externalPropertySetting.CategoryType == ExternalPropertyCategoryType.PartsInfomation)
				{
					foreach (ExternalPropertyItem item in externalPropertySetting.Items)
					{
						if (item.Enabled && externalProperties.Contains(externalPropertySetting.Name, item.Name) && !stringCollection.Contains(item.Name))
						{
							stringCollection.Add(item.Name);
						}
					}
				}
			}
		}
		GC.KeepAlive(this);
		return stringCollection;
	}

	/// <summary>
	/// True as soon as one enabled column in a qualifying setting holds a value for this entity.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool HasExternalPartsProperty()
	{
		ExternalProperties externalProperties = GetExternalProperties();
		if (externalProperties == null || externalProperties.Count <= 0)
		{
			return false;
		}
		ValleLia.Databases.Document currentDocument = GetCurrentDocument();
		ExternalPropertySetting[] settings = ExternalPropertySettings.GetSettings((ValleLia.Tools.Document)currentDocument);
		for (int settingIndex = 0; settingIndex < settings.Length; settingIndex++)
		{
			ExternalPropertySetting externalPropertySetting = settings[settingIndex];
			if (externalPropertySetting.Status != ExternalPropertySetting.ReferenceStatus.Reference || externalPropertySetting.CategoryType != ExternalPropertyCategoryType.PartsInfomation)
			{
				continue;
			}
			foreach (ExternalPropertyItem item in externalPropertySetting.Items)
			{
				if (item.Enabled && externalProperties.Contains(externalPropertySetting.Name, item.Name))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsPropertyDatas(string key)
	{
		bool result;
		if (propertyDatas != null)
		{
			result = propertyDatas.Contains(key);
		}
		else
		{
			result = false;
		}
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryGetParametricValue(string key, ref string value)
	{
		string value2 = null;
		if (valueParameter == null)
		{
			return false;
		}
		if (valueParameter.Dictionary.TryGetValue(key, out value))
		{
			if (string.IsNullOrEmpty(value))
			{
				value = "0";
			}
			GC.KeepAlive(this);
			return true;
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.ParentFolder != null)
		{
			if (partsItem.ParametricValues.TryGetValue(key, ref value))
			{
				GC.KeepAlive(this);
				return true;
			}
			string value3 = partsItem.ParentFolder.ParametricDatas.GetValue(key);
			if (!string.IsNullOrEmpty(value3) && valueParameter.Dictionary.TryGetValue(value3, out value))
			{
				if (string.IsNullOrEmpty(value))
				{
					value = "0";
				}
				GC.KeepAlive(this);
				return true;
			}
			if (partsItem.ParentFolder.ParametricDatas.TryGetValue(key, ref value))
			{
				value2 = "";
				string key2 = value;
				if (partsItem.ParametricValues.TryGetValue(key2, ref value2))
				{
					value = value2;
				}
				GC.KeepAlive(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns whatever the lookup left in value, which starts as an empty string.
	/// </summary>
	public string GetParametricValue(string key)
	{
		string value = "";
		TryGetParametricValue(key, ref value);
		return value;
	}

	/// <summary>
	/// Writes only when an override store exists and the value differs. The target name is key
	/// itself when the item has it, otherwise the folder's mapping. The value is normalised through
	/// a double, so "0300" is stored as "300". Chained items and search data are then rebuilt from
	/// the new parameters.
	/// </summary>
	public void SetParametricValue(string key, string value)
	{
		if (valueParameter != null && !(GetParametricValue(key) == value))
		{
			Backup();
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null && partsItem.ParentFolder != null)
			{
				string text;
				if (partsItem.ParametricValues.Contains(key))
				{
					text = key;
				}
				else
				{
					text = partsItem.ParentFolder.ParametricDatas.GetValue(key);
				}
				if (!string.IsNullOrEmpty(text))
				{
					double numericValue = StringConvert.ToDouble(value);
					valueParameter.set_Item(text, numericValue.ToString());
					cacheValueParameter = null;
					ParametricMoveChainedItems();
					CreateSearchDatas();
				}
			}
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsParametric(string key)
	{
		string value = null;
		return TryGetParametricValue(key, ref value);
	}

	/// <summary>
	/// Sheets set here take precedence over the database cache until they are replaced; passing
	/// null falls back to the cache.
	/// </summary>
	public void SetPartsSheets(PartsSheets partsSheets)
	{
		loadPartsSheets = partsSheets;
	}

	public PartsSheets GetPartsSheets()
	{
		PartsSheets partsSheets = loadPartsSheets;
		if (partsSheets != null)
		{
			return partsSheets;
		}
		if (base.Database != null && base.Database.CachePartsSheets != null)
		{
			PartsSheets cachePartsSheets = base.Database.CachePartsSheets;
			GC.KeepAlive(this);
			return cachePartsSheets;
		}
		GC.KeepAlive(this);
		return null;
	}

	/// <summary>
	/// Sheet, folder and item resolution all start from GetPartsSheets and the current PartsID, and
	/// each call resolves again.
	/// </summary>
	public virtual PartsSheet GetPartsSheet()
	{
		PartsSheets partsSheets = GetPartsSheets();
		if (partsSheets == null)
		{
			return null;
		}
		PartsSheet partsSheet = partsSheets.GetPartsSheet(PartsSheetID);
		GC.KeepAlive(this);
		return partsSheet;
	}

	public PartsFolder GetPartsFolder(string sheetID, string folderID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			PartsFolder partsFolder = GetPartsSheets().GetPartsFolder(sheetID, folderID);
			GC.KeepAlive(this);
			return partsFolder;
		}
		return null;
	}

	public PartsFolder GetPartsFolder(string folderFullID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			PartsFolder partsFolder = GetPartsSheets().GetPartsFolder(folderFullID);
			GC.KeepAlive(this);
			return partsFolder;
		}
		return null;
	}

	public PartsFolder GetPartsFolder(PartsID partsID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			PartsFolder partsFolder = GetPartsSheets().GetPartsFolder(partsID);
			GC.KeepAlive(this);
			return partsFolder;
		}
		return null;
	}

	public PartsFolder GetPartsFolder()
	{
		PartsSheet partsSheet = GetPartsSheet();
		if (partsSheet == null)
		{
			return null;
		}
		PartsFolder partsFolder = partsSheet.GetPartsFolder(PartsFolderID);
		GC.KeepAlive(this);
		return partsFolder;
	}

	/// <summary>
	/// A missing item in an existing folder is replaced by a blank item attached to that folder, so
	/// folder data stays reachable. GetPartsItem() without arguments returns the folder's null
	/// instead.
	/// </summary>
	private PartsItem GetPartsItem(PartsFolder folder, string itemID)
	{
		if (folder != null)
		{
			PartsItem partsItem = folder.GetPartsItem(itemID);
			if (partsItem == null)
			{
				partsItem = new PartsItem();
				partsItem.ParentFolder = folder;
			}
			GC.KeepAlive(this);
			return partsItem;
		}
		return null;
	}

	public PartsItem GetPartsItem(string sheetID, string folderID, string itemID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			PartsFolder folder = GetPartsFolder(sheetID, folderID);
			return GetPartsItem(folder, itemID);
		}
		return null;
	}

	public PartsItem GetPartsItem(string fullID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			PartsID partsID = new PartsID(fullID);
			string itemID = partsID.ItemID;
			PartsFolder folder = GetPartsFolder(partsID);
			return GetPartsItem(folder, itemID);
		}
		return null;
	}

	public PartsItem GetPartsItem(PartsID partsID)
	{
		if (base.Database != null && GetPartsSheets() != null)
		{
			string itemID = partsID.ItemID;
			PartsFolder folder = GetPartsFolder(partsID);
			return GetPartsItem(folder, itemID);
		}
		return null;
	}

	public PartsItem GetPartsItem()
	{
		PartsFolder partsFolder = GetPartsFolder();
		if (partsFolder == null)
		{
			return null;
		}
		PartsItem partsItem = partsFolder.GetPartsItem(PartsItemID);
		GC.KeepAlive(this);
		return partsItem;
	}

	/// <summary>
	/// Resolves the joint group named by this part's folder. Groups for the part's language are
	/// tried first, then, when checkExeLanguage is set, the sheets' own groups. Returns the folders
	/// of the group that can be resolved, or null when there is no folder, no group name, or no
	/// such group.
	/// </summary>
	public List<PartsFolder> GetPartsFolders([MarshalAs(UnmanagedType.U1)] bool checkExeLanguage)
	{
		PartsFolder partsFolder = GetPartsFolder();
		if (partsFolder == null)
		{
			return null;
		}
		string jointGroupName = partsFolder.JointGroupName;
		if (string.IsNullOrEmpty(jointGroupName))
		{
			GC.KeepAlive(this);
			return null;
		}
		PartsJointGroup partsJointGroup = null;
		SpotPartsTreeLanguage partsIDLanguage = GetPartsIDLanguage();
		GetPartsSheets();
		PartsJointGroups partsJointGroups = PartsSheets.GetPartsJointGroups(partsIDLanguage);
		if (partsJointGroups != null && partsJointGroups.ContainsKey(jointGroupName))
		{
			partsJointGroup = partsJointGroups[jointGroupName];
		}
		if (partsJointGroup == null)
		{
			if (checkExeLanguage && GetPartsSheets().JointGroups.ContainsKey(jointGroupName))
			{
				partsJointGroup = GetPartsSheets().JointGroups[jointGroupName];
			}
			if (partsJointGroup == null)
			{
				GC.KeepAlive(this);
				return null;
			}
		}
		List<PartsFolder> list = new List<PartsFolder>();
		foreach (PartsJointGroupItem item in partsJointGroup)
		{
			string folderID = item.FolderID;
			string sheetID = item.SheetID;
			PartsFolder partsFolder2 = GetPartsSheets().GetPartsFolder(sheetID, folderID);
			if (partsFolder2 != null)
			{
				list.Add(partsFolder2);
			}
		}
		GC.KeepAlive(this);
		return list;
	}

	/// <summary>
	/// "ParameterWithUnit_" is 18 characters. For example, "ParameterWithUnit_Flow[m3/h]" becomes
	/// "Flow", and "ParameterWithUnit_Flow" without a bracket also becomes "Flow". Names without
	/// the prefix, including "Parts."-prefixed IDs, are returned unchanged.
	/// </summary>
	public static string GetParameterNameWithoutUnit(string name)
	{
		if (name.StartsWith("ParameterWithUnit_"))
		{
			string text = name.Substring(18);
			int bracketIndex = text.LastIndexOf("[");
			if (bracketIndex >= 0)
			{
				text = text.Remove(bracketIndex);
			}
			return text;
		}
		return name;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsUnitChart()
	{
		bool result = false;
		if (!string.IsNullOrEmpty(EntityTypeName))
		{
			string value = ".UnitChartShape";
			if (EntityTypeName.EndsWith(value))
			{
				result = true;
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Matching is by exact name or dotted prefix. All "Facility.Machine." types qualify except the
	/// eight listed, so "Facility.Machine.PipeTrap" is false. A bare "Facility.Machine" fails the
	/// prefix test and every later test, so it is false too. "Facility.Stem" and "Facility.Stem.X"
	/// are true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsPartsCodeEnabled(string entityType)
	{
		if (string.IsNullOrEmpty(entityType))
		{
			return false;
		}
		if (entityType.StartsWith("Facility.Machine."))
		{
			if (!(entityType == "Facility.Machine.BoltHole") && !(entityType == "Facility.Machine.Accessdoor") && !(entityType == "Facility.Machine.CollectingPipe") && !(entityType == "Facility.Machine.EndOfUse") && !(entityType == "Facility.Machine.ElectricWireSymbol") && !(entityType == "Facility.Machine.RefrigerantPipeRack") && !(entityType == "Facility.Machine.PipeCover") && !(entityType == "Facility.Machine.PipeTrap"))
			{
				return true;
			}
			return false;
		}
		if (!entityType.StartsWith("Facility.UserPart.") && !(entityType == "Facility.UserPart"))
		{
			if (!entityType.StartsWith("Facility.Stem.") && !(entityType == "Facility.Stem"))
			{
				if (!entityType.StartsWith("Facility.Header.") && !(entityType == "Facility.Header"))
				{
					if (!entityType.StartsWith("Facility.MachineFoundation.") && !(entityType == "Facility.MachineFoundation"))
					{
						if (entityType.StartsWith("Facility.AirVolume.") || entityType == "Facility.AirVolume")
						{
							return true;
						}
						return false;
					}
					return true;
				}
				return true;
			}
			return true;
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool EnablePropertyPartsStemInfo(ICollection<string> propertyKeys)
	{
		// Stem features apply only to parts whose key list contains "PartsStemCode".
		bool result = propertyKeys.Contains("PartsStemCode");
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool EnablePropertyPartsStemInfo()
	{
		return EnablePropertyPartsStemInfo(GetPropertyKeys());
	}

	/// <summary>
	/// When several keys carry the code, the first one in propertyKeys order is chosen; otherwise
	/// the first match is returned, and "" when none match.
	/// </summary>
	public string LookupFirstKeyByPropertyStemInfoCode(ValleLia.Tools.StringCollection propertyKeys, string code, [MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		StringCollection stringCollection = LookupKeysByPropertyStemInfoCode(code, ignoreExternalProperty);
		if (stringCollection.Count > 0)
		{
			if (stringCollection.Count >= 2)
			{
				foreach (string item in propertyKeys)
				{
					if (stringCollection.Contains(item))
					{
						GC.KeepAlive(this);
						return item;
					}
				}
			}
			string result = stringCollection[0];
			GC.KeepAlive(this);
			return result;
		}
		GC.KeepAlive(this);
		return "";
	}

	public string GetPartsCode([MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		string value = "";
		if (!ignoreExternalProperty && TryGetExternalPropertyValue("PartsCode", ref value))
		{
			return value;
		}
		return partsCode;
	}

	public string GetPartsSubCode([MarshalAs(UnmanagedType.U1)] bool ignoreExternalProperty)
	{
		string value = "";
		if (!ignoreExternalProperty && TryGetExternalPropertyValue("PartsSubCode", ref value))
		{
			return value;
		}
		return partsSubCode;
	}

	/// <summary>
	/// Turns keys typed ReadOnly or ReadWrite into "Parts." IDs. Code keys, and the name keys of
	/// machine-like and support-like classes, are inserted at the front in their original order.
	/// Keys with a unit use the unit form; for example, "Flow" in "mm" becomes
	/// "Parts.ParameterWithUnit_Flow[mm]". Other keys are dropped, or listed as "Parts_Debug." when
	/// debug is set.
	/// </summary>
	private string[] GetPartsInformationPropertyIDs(PartsItem partsItem, ValleLia.Tools.StringCollection propertyKeys, [MarshalAs(UnmanagedType.U1)] bool debug)
	{
		List<string> list = new List<string>();
		int insertIndex = 0;
		foreach (string propertyKey in propertyKeys)
		{
			PartsDataTypes propertyType = GetPropertyType(propertyKey);
			if (propertyType != PartsDataTypes.ReadOnly && propertyType != PartsDataTypes.ReadWrite)
			{
				if (debug)
				{
					list.Add("Parts_Debug." + propertyKey);
				}
				continue;
			}
			if (propertyKey == "PartsCode" || propertyKey == "PartsSubCode" || ((propertyKey == "名称" || propertyKey == "型番") && (partsItem.ParentFolder.ClassName == "Machine" || partsItem.ParentFolder.ClassName == "UserPart" || partsItem.ParentFolder.ClassName == "MachineFoundation" || partsItem.ParentFolder.ClassName == "UBolt" || partsItem.ParentFolder.ClassName == "Support")))
			{
				list.Insert(insertIndex++, "Parts." + propertyKey);
				continue;
			}
			string id = propertyKey;
			string propertyUnit = GetPropertyUnit(propertyKey);
			if (!string.IsNullOrEmpty(propertyUnit))
			{
				string text = "]";
				string openBracket = "[";
				id = "ParameterWithUnit_" + propertyKey + openBracket + propertyUnit + text;
			}
			list.Add("Parts." + id);
		}
		string[] result = list.ToArray();
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Matches a column name against each key, either as given or trimmed. It also matches with the
	/// column's trailing "[...]" removed, which is extracted once on the first pass; for example,
	/// "Flow[m3/h]" matches "Flow". The column name itself is not trimmed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool IsEqualExternalPropertyCSVNotation(string csvName, ValleLia.Tools.StringCollection sameKeys)
	{
		string text = null;
		bool first = true;
		foreach (string current in sameKeys)
		{
			if (csvName == current || csvName == current.Trim())
			{
				GC.KeepAlive(this);
				return true;
			}
			if (first)
			{
				Match match = Regex.Match(csvName, "(?<item>.+)\\[[^\\]]+\\]$");
				if (match.Success)
				{
					string key = "item";
					text = match.Groups[key].Value;
				}
			}
			if (!string.IsNullOrEmpty(text) && (text == current || text == current.Trim()))
			{
				GC.KeepAlive(this);
				return true;
			}
			first = false;
		}
		GC.KeepAlive(this);
		return false;
	}

	/// <summary>
	/// A null item or setting stores empty strings, which the cache reader treats as a remembered
	/// miss.
	/// </summary>
	private void SetExternalPartsPropertyCache(string itemName, ExternalPropertySetting setting, ExternalPropertyItem item)
	{
		if (cacheExternalPartsProperties == null)
		{
			cacheExternalPartsProperties = new SettingsProvider();
		}
		if (item != null)
		{
			string text = item.Name;
			cacheExternalPartsProperties.set_String(itemName + ".NewItemName", text);
		}
		else
		{
			string emptyName = "";
			cacheExternalPartsProperties.set_String(itemName + ".NewItemName", emptyName);
		}
		if (setting != null)
		{
			string settingName = setting.Name;
			cacheExternalPartsProperties.set_String(itemName + ".SettingName", settingName);
		}
		else
		{
			string emptySettingName = "";
			cacheExternalPartsProperties.set_String(itemName + ".SettingName", emptySettingName);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Returns false only when the name was never cached. It returns true with a null setting for a
	/// remembered miss, or when the cached setting name is not in the current list.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool TryGetExternalPropertySettingFromCache(string itemName, List<ExternalPropertySetting> settingList, ref ExternalPropertySetting outSetting, ref string outNewItemName)
	{
		if (cacheExternalPartsProperties == null)
		{
			cacheExternalPartsProperties = new SettingsProvider();
		}
		string text = cacheExternalPartsProperties.GetString(itemName + ".NewItemName", null);
		string settingName = cacheExternalPartsProperties.GetString(itemName + ".SettingName", null);
		if (text != null && settingName != null)
		{
			if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(settingName))
			{
				foreach (ExternalPropertySetting setting in settingList)
				{
					if (setting.Name == settingName)
					{
						outSetting = setting;
						outNewItemName = text;
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns a clone of the system store, so changes made by subclasses do not reach the entity.
	/// </summary>
	protected SettingsProvider GetPartsDatas()
	{
		SettingsProvider settingsProvider = partsData;
		if (settingsProvider == null)
		{
			return null;
		}
		SettingsProvider result = settingsProvider.Clone();
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Hook asked with the new ID before it is stored; the base class always re-initialises.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	protected virtual bool IsInitializeData(PartsID partsID)
	{
		return true;
	}

	/// <summary>
	/// The NoBackup helpers change the stores without calling Backup, so callers must record state
	/// themselves when it is needed.
	/// </summary>
	protected void SetPropertySystemValueNoBackup(string key, string value)
	{
		if (partsData == null)
		{
			partsData = new SettingsProvider();
		}
		partsData.set_Item(key, value);
		GC.KeepAlive(this);
	}

	protected void RemovePropertySystemValueNoBackup(string key)
	{
		partsData?.Dictionary.Remove(key);
		GC.KeepAlive(this);
	}

	protected void SetPropertyPartsDataNoBackup(string key, PartsData data)
	{
		if (data != null)
		{
			if (propertyDatas == null)
			{
				propertyDatas = new PartsDatas();
			}
			propertyDatas.SetData(data);
			GC.KeepAlive(this);
		}
	}

	protected void RemovePropertyPartsDataNoBackup(string key)
	{
		propertyDatas?.Remove(key);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Null when no item resolves or when the item produced no primitives, so callers only need the
	/// null check.
	/// </summary>
	public virtual Primitives GetPrimitives(IDrawingSurface drawingSurface)
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem == null)
		{
			return null;
		}
		Primitives primitives = partsItem.GetPrimitives(partsAlignmentInfo, ValueParameter, drawingSurface);
		if (primitives != null && primitives.Count != 0)
		{
			return primitives;
		}
		GC.KeepAlive(this);
		return null;
	}

	/// <summary>
	/// Unlike the surface overload, no alignment is passed, so these primitives are not moved into
	/// placement.
	/// </summary>
	protected Primitives GetPrimitives()
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			Primitives result = partsItem.GetPrimitives((string[])null, ValueParameter);
			GC.KeepAlive(this);
			return result;
		}
		GC.KeepAlive(this);
		return null;
	}

	/// <summary>
	/// For each information property ID registered in the application, writes its display text
	/// under the registered name.
	/// </summary>
	protected void SetAggregatePartsInformationData(AggregateArg arg, AggregateDataMachine aggregateData)
	{
		if (arg.SkipPartsInformation)
		{
			return;
		}
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null)
		{
			ValleLia.Tools.StringCollection propertyKeys = GetPropertyKeys();
			string[] partsInformationPropertyIDs = GetPartsInformationPropertyIDs(partsItem, propertyKeys, debug: false);
			for (int i = 0; i < partsInformationPropertyIDs.Length; i++)
			{
				string text = partsInformationPropertyIDs[i];
				PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo(text);
				if (propertyInfo != null)
				{
					string name = propertyInfo.Name;
					aggregateData[name] = GetPropertyText(text);
				}
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Matching keys are collected first because the store cannot change while it is being
	/// enumerated; Backup runs only when at least one key is removed.
	/// </summary>
	public void ResetInsertLengthProperties()
	{
		if (propertyDatas == null)
		{
			return;
		}
		List<string> list = new List<string>();
		foreach (string key in propertyDatas.Keys)
		{
			if (key.StartsWith("差込み代"))
			{
				list.Add(key);
			}
		}
		if (list.Count <= 0)
		{
			GC.KeepAlive(this);
			return;
		}
		Backup();
		foreach (string item in list)
		{
			propertyDatas.Remove(item);
		}
		GC.KeepAlive(this);
	}

	public ValleLia.Tools.StringCollection GetInsertLengthName()
	{
		ValleLia.Tools.StringCollection stringCollection = new ValleLia.Tools.StringCollection();
		PartsDatas partsDatas = propertyDatas;
		if (partsDatas == null)
		{
			return stringCollection;
		}
		foreach (string key in partsDatas.Keys)
		{
			if (key.StartsWith("差込み代"))
			{
				stringCollection.Add(key);
			}
		}
		GC.KeepAlive(this);
		return stringCollection;
	}

	public virtual Primitives GetRevitPrimitives(IDrawingSurface drawingSurface)
	{
		return GetPrimitives(drawingSurface);
	}

	public Primitives GetPrimitivesMachineCEQ(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
	{
		PartsItem partsItem = GetPartsItem();
		if (partsItem == null)
		{
			return null;
		}
		Primitives primitives = partsItem.GetPrimitivesMachineCEQ(partsAlignmentInfo, ValueParameter, drawingSurface, mask);
		if (primitives != null && primitives.Count != 0)
		{
			return primitives;
		}
		GC.KeepAlive(this);
		return null;
	}

	/// <summary>
	/// The chained-item hooks below are empty in the base class; subclasses that attach items
	/// override them.
	/// </summary>
	public virtual void CreateChainedItem([MarshalAs(UnmanagedType.U1)] bool copyHiddenLines)
	{
	}

	public virtual void CreateChainedItem()
	{
		CreateChainedItem(copyHiddenLines: false);
	}

	public virtual void MoveChainedItem(Point moveVector)
	{
	}

	public virtual void ReviseChainedItem(ValleLia.Databases.PartsAlignmentInfo info)
	{
	}

	public virtual void ReReviseChainedItem(ValleLia.Databases.PartsAlignmentInfo info)
	{
	}

	public virtual void ParametricMoveChainedItems()
	{
	}

	public virtual void SetViewportData(Viewport viewport)
	{
	}

	public virtual void SetZeroPartsSingle()
	{
	}

	/// <summary>
	/// Clears the overrides so GetSpotPartsParameters reads pure item defaults, then stores those
	/// defaults. For a non-parametric item the result is empty, so the overrides stay cleared but
	/// not null.
	/// </summary>
	public virtual void InitializeData()
	{
		valueParameter?.Clear();
		SetSpotPartsParameters(GetSpotPartsParameters(), isSetSize: false);
	}

	/// <summary>
	/// Item defaults overlaid with this entity's overrides; empty unless the item is parametric.
	/// </summary>
	public virtual SettingsProvider GetSpotPartsParameters()
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.IsParametric && partsItem.ParametricValues != null)
		{
			foreach (string key in partsItem.ParametricValues.Keys)
			{
				string value = partsItem.ParametricValues.GetValue(key);
				if (valueParameter != null && valueParameter.ContainsKey(key))
				{
					value = valueParameter.get_Item(key);
				}
				settingsProvider.set_Item(key, value);
			}
		}
		GC.KeepAlive(this);
		return settingsProvider;
	}

	public virtual void SetSpotPartsParameters(SettingsProvider @params, [MarshalAs(UnmanagedType.U1)] bool isSetSize)
	{
		// A null or empty set leaves the current overrides untouched.
		if (@params != null && @params.Count != 0)
		{
			SetParameterOfValueParameter(@params);
		}
		else
		{
			GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Stores a clone of the given set, or no overrides when it is null, then rebuilds chained
	/// items and search data from it.
	/// </summary>
	public void SetParameterOfValueParameter(SettingsProvider parameter)
	{
		Backup();
		valueParameter = null;
		cacheValueParameter = null;
		if (parameter != null)
		{
			valueParameter = parameter.Clone();
		}
		ParametricMoveChainedItems();
		CreateSearchDatas();
	}

	/// <summary>
	/// For each folder parameter that is ReadWrite, or whose mapped name is in addKeys, outputs
	/// mapped name to value: the override when present, otherwise the item default. Returns an
	/// empty set when the folder or item is missing.
	/// </summary>
	public SettingsProvider GetValueParameters(StringCollection addKeys)
	{
		SettingsProvider settingsProvider = new SettingsProvider();
		PartsFolder partsFolder = GetPartsFolder();
		if (partsFolder != null && partsFolder.ParametricDatas != null)
		{
			PartsItem partsItem = GetPartsItem();
			if (partsItem != null && partsItem.ParametricValues != null)
			{
				foreach (string key in partsFolder.ParametricDatas.Keys)
				{
					PartsDataTypes type = partsFolder.ParametricDatas.GetType(key);
					string parameterKey = partsFolder.ParametricDatas.GetValue(key);
					if (type != PartsDataTypes.ReadWrite && (addKeys == null || !addKeys.Contains(parameterKey)))
					{
						continue;
					}
					string value = partsItem.ParametricValues.GetValue(parameterKey);
					if (valueParameter != null && valueParameter.ContainsKey(parameterKey))
					{
						value = valueParameter.get_Item(parameterKey);
					}
					settingsProvider.SetValue(parameterKey, value);
				}
				GC.KeepAlive(this);
				return settingsProvider;
			}
			GC.KeepAlive(this);
			return settingsProvider;
		}
		GC.KeepAlive(this);
		return settingsProvider;
	}

	public SettingsProvider GetValueParameters()
	{
		return GetValueParameters(null);
	}

	/// <summary>
	/// Each entry goes through SetParameter, so named properties, stems and parametric values are
	/// all handled there.
	/// </summary>
	public void SetParameters(SettingsProvider settings)
	{
		foreach (string key in settings.Keys)
		{
			SetParameter(key, settings.get_Item(key));
		}
		GC.KeepAlive(this);
	}

	public virtual void ClearPartsAlignmentInfo()
	{
	}

	/// <summary>
	/// Reads "CEQCodeNo" through the full lookup and splits it; null when the key is absent or
	/// malformed.
	/// </summary>
	public virtual string[] GetCEQNoBECode()
	{
		string value = null;
		if (!GetPartsSystemData("CEQCodeNo", ref value))
		{
			return null;
		}
		return SplitCEQCodeNo(value);
	}

	public string GetCEQNo()
	{
		string[] cEQNoBECode = GetCEQNoBECode();
		if (cEQNoBECode == null)
		{
			return "";
		}
		return cEQNoBECode[0];
	}

	public string GetCEQBECode()
	{
		string[] cEQNoBECode = GetCEQNoBECode();
		if (cEQNoBECode == null)
		{
			return "";
		}
		return cEQNoBECode[1];
	}

	/// <summary>
	/// Requires exactly one colon. For example, "A : B" becomes ["A", "B"] after trimming, while
	/// "A:B:C" and empty input give null, so callers can index 0 and 1 safely.
	/// </summary>
	protected string[] SplitCEQCodeNo(string ceqCodeNo)
	{
		if (string.IsNullOrEmpty(ceqCodeNo))
		{
			GC.KeepAlive(this);
			return null;
		}
		string[] array = ceqCodeNo.Split(new char[1] { ':' });
		if (array.Length != 2)
		{
			GC.KeepAlive(this);
			return null;
		}
		array[0] = array[0].Trim();
		array[1] = array[1].Trim();
		GC.KeepAlive(this);
		return array;
	}

	/// <summary>
	/// Stores the given instance as is and only drops the parameter cache, with no initialisation
	/// or rebuild.
	/// </summary>
	protected void SetPartsIDNonInitialize(PartsID id)
	{
		Backup();
		partsID = id;
		cacheValueParameter = null;
	}

	public override string EntityType => EntityTypeName;

	public override bool EnableGUID
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Unit-chart entities get no GUID.
			return !IsUnitChart();
		}
	}

	/// <summary>
	/// Optional stores are cloned, search primitives are cloned one by one, and both caches are
	/// dropped so they rebuild for this entity.
	/// </summary>
	public override void Copy(DbEntity sourceEntity)
	{
		base.Copy(sourceEntity);
		if (sourceEntity is PartsEntity partsEntity)
		{
			entityTypeName = partsEntity.entityTypeName;
			partsPath = partsEntity.partsPath;
			partsID = null;
			if (partsEntity.partsID != null)
			{
				partsID = partsEntity.partsID.Clone();
			}
			partsCode = partsEntity.partsCode;
			partsSubCode = partsEntity.partsSubCode;
			ifcPartsID = partsEntity.ifcPartsID;
			partsAlignmentInfo = partsEntity.partsAlignmentInfo;
			valueParameter = null;
			if (partsEntity.valueParameter != null)
			{
				valueParameter = partsEntity.valueParameter.Clone();
			}
			paint = partsEntity.paint;
			hatchStyle = partsEntity.hatchStyle;
			hatchPitch = partsEntity.hatchPitch;
			hatchWidth = partsEntity.hatchWidth;
			partsData = null;
			if (partsEntity.partsData != null)
			{
				partsData = partsEntity.partsData.Clone();
			}
			propertyDatas = null;
			if (partsEntity.propertyDatas != null)
			{
				PartsDatas partsDatas = (propertyDatas = new PartsDatas());
				partsDatas.SetDatas(partsEntity.propertyDatas);
			}
			searchDatas = null;
			if (partsEntity.searchDatas != null)
			{
				searchDatas = new PrimitiveList();
				foreach (Primitive item in partsEntity.searchDatas)
				{
					searchDatas.Add(item.Clone());
				}
			}
			cacheValueParameter = null;
			cacheExternalPartsProperties = null;
		}
	}

	public override void Read(DictionaryReader reader)
	{
		// Keys and order mirror Write. Each boolean flag tells whether its prefixed block follows,
		// and caches are cleared last because they may describe the previous state.
		base.Read(reader);
		reader.ReadString("EntityTypeName", ref entityTypeName);
		reader.ReadString("PartsPath", ref partsPath);
		partsID = new PartsID();
		reader.ReadString("PartsSheetID", ref partsID.SheetID);
		reader.ReadString("PartsFolderID", ref partsID.FolderID);
		reader.ReadString("PartsItemID", ref partsID.ItemID);
		reader.ReadString("PartsCode", ref partsCode);
		reader.ReadString("PartsSubCode", ref partsSubCode);
		reader.ReadString("IFCPartsID", ref ifcPartsID);
		partsAlignmentInfo.Read(reader, "Info");
		bool value = false;
		reader.ReadBoolean("ValueParameter", ref value);
		if (value)
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			valueParameter = settingsProvider;
			settingsProvider.Read(reader, "ValueParameter.");
		}
		reader.ReadEnum<PaintFlags>("Paint", ref paint);
		reader.ReadInt16("HatchStyle", ref hatchStyle);
		reader.ReadSingle("HatchPitch", ref hatchPitch);
		reader.ReadInt16("HatchWidth", ref hatchWidth);
		value = false;
		reader.ReadBoolean("PartsData", ref value);
		if (value)
		{
			SettingsProvider settingsProvider2 = new SettingsProvider();
			partsData = settingsProvider2;
			settingsProvider2.Read(reader, "PartsData.");
		}
		reader.ReadBoolean("PropertyDatas", ref value);
		if (value)
		{
			PartsDatas partsDatas = (propertyDatas = new PartsDatas());
			partsDatas.Read(reader, "PropertyDatas.");
		}
		cacheValueParameter = null;
		cacheExternalPartsProperties = null;
	}

	public override void Write(DictionaryWriter writer)
	{
		base.Write(writer);
		writer.WriteString("EntityTypeName", entityTypeName);
		writer.WriteString("PartsPath", partsPath);
		// A missing ID is written as three empty strings, so Read always finds the keys.
		if (partsID == null)
		{
			writer.WriteString("PartsSheetID", "");
			writer.WriteString("PartsFolderID", "");
			writer.WriteString("PartsItemID", "");
		}
		else
		{
			writer.WriteString("PartsSheetID", partsID.SheetID);
			writer.WriteString("PartsFolderID", partsID.FolderID);
			writer.WriteString("PartsItemID", partsID.ItemID);
		}
		writer.WriteString("PartsCode", partsCode);
		writer.WriteString("PartsSubCode", partsSubCode);
		writer.WriteString("IFCPartsID", ifcPartsID);
		partsAlignmentInfo.Write(writer, "Info");
		if (valueParameter != null)
		{
			writer.WriteBoolean("ValueParameter", true);
			valueParameter.Write(writer, "ValueParameter.");
		}
		else
		{
			writer.WriteBoolean("ValueParameter", false);
		}
		writer.WriteEnum("Paint", paint);
		writer.WriteInt16("HatchStyle", hatchStyle);
		writer.WriteSingle("HatchPitch", hatchPitch);
		writer.WriteInt16("HatchWidth", hatchWidth);
		if (partsData != null)
		{
			writer.WriteBoolean("PartsData", true);
			partsData.Write(writer, "PartsData.");
		}
		else
		{
			writer.WriteBoolean("PartsData", false);
		}
		if (propertyDatas != null)
		{
			writer.WriteBoolean("PropertyDatas", true);
			propertyDatas.Write(writer, "PropertyDatas.");
		}
		else
		{
			writer.WriteBoolean("PropertyDatas", false);
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// The base class answers first. Named members are matched on the parsed parameter name, while
	/// the index-based names take their index from parentheses and an angle or ratio from brackets.
	/// Anything else falls back to a property value by bare name, then to parametric values.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool GetParameter(string name, ref string value)
	{
		if (base.GetParameter(name, ref value))
		{
			return true;
		}
		string parameterName = StringConvert.GetParameterName(name);
		string parameterNameWithoutUnit = GetParameterNameWithoutUnit(name);
		if (parameterName == "BasePoint")
		{
			Point basePoint = BasePoint;
			value = basePoint.ToString();
		}
		else if (parameterName == "Paint")
		{
			value = Paint.ToString();
		}
		else if (parameterName == "HatchStyleType")
		{
			short hatchStyleType = HatchStyleType;
			value = hatchStyleType.ToString();
		}
		else if (parameterName == "HatchPitch")
		{
			float pitch = HatchPitch;
			value = pitch.ToString();
		}
		else if (parameterName == "HatchWidth")
		{
			short width = HatchWidth;
			value = width.ToString();
		}
		else if (parameterName == "Vector")
		{
			Point vector = Vector;
			value = vector.ToString();
		}
		else if (parameterName == "YVector")
		{
			Point yVector = YVector;
			value = yVector.ToString();
		}
		else if (parameterName == "Normal")
		{
			Point normal = Normal;
			value = normal.ToString();
		}
		else if (parameterName == "PartsItemName")
		{
			value = PartsItemName;
		}
		else if (parameterName == "PartsCode")
		{
			value = PartsCode;
		}
		else if (parameterName == "PartsSubCode")
		{
			value = PartsSubCode;
		}
		else if (parameterName == "PassPoint")
		{
			if (GetSearchDatas() == null)
			{
				return false;
			}
			// For example, "PassPoint(2)" reads index 2 of the placed search points and fails when
			// there are only two points.
			int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
			if (parameterParenthesisToInt < 0 || parameterParenthesisToInt >= SearchPoints.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point result = SearchPoints[parameterParenthesisToInt];
			value = result.ToString();
		}
		else if (parameterName == "RidgePoint")
		{
			int parameterParenthesisToInt2 = StringConvert.GetParameterParenthesisToInt(name, 0);
			double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
			if (SearchLines == null || parameterParenthesisToInt2 < 0 || parameterParenthesisToInt2 >= SearchLines.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			Point point = get_RidgePoint(parameterParenthesisToInt2, parameterBracketToDouble);
			value = point.ToString();
		}
		else if (parameterName == "OnLine")
		{
			if (GetSearchDatas() == null)
			{
				return false;
			}
			int parameterParenthesisToInt3 = StringConvert.GetParameterParenthesisToInt(name, 0);
			double parameterBracketToDouble2 = StringConvert.GetParameterBracketToDouble(name, 0);
			PrimitiveList searchLines = SearchLines;
			if (searchLines == null || parameterParenthesisToInt3 < 0 || parameterParenthesisToInt3 >= searchLines.Count)
			{
				GC.KeepAlive(this);
				return false;
			}
			// A Line gives the point at that interpolation value; an arc gives the point at that
			// angle.
			Primitive primitive = searchLines[parameterParenthesisToInt3];
			if (primitive.GetType() == typeof(ValleLia.Primitives.Line))
			{
				ValleLia.Math.Line lineShape = (primitive as ValleLia.Primitives.Line).Shape;
				Point point2 = lineShape.Lerp(parameterBracketToDouble2);
				value = point2.ToString();
			}
			else if (primitive.GetType() == typeof(ValleLia.Primitives.EllipseArc))
			{
				ValleLia.Math.EllipseArc arcShape = (primitive as ValleLia.Primitives.EllipseArc).Shape;
				Point pointInCircumference = arcShape.GetPointInCircumference(parameterBracketToDouble2);
				value = pointInCircumference.ToString();
			}
		}
		else if (name == "型番名")
		{
			value = PartsItemName;
		}
		else if (name.StartsWith("StemValue_"))
		{
			value = "";
			if (EnablePropertyPartsStemInfo())
			{
				string key = name.Substring("StemValue_".Length);
				key = GetParameterNameWithoutUnit(key);
				value = GetPropertyStemInfoCode(key);
			}
		}
		else if (name.StartsWith("StemItem_"))
		{
			value = "";
			ValleLia.Tools.StringCollection stringCollection = GetPropertyKeys();
			if (EnablePropertyPartsStemInfo(stringCollection))
			{
				// Resolves the first key carrying the code, then answers as if that key had been
				// asked for.
				string code = name.Substring("StemItem_".Length);
				string text = LookupFirstKeyByPropertyStemInfoCode(stringCollection, code, ignoreExternalProperty: false);
				if (!string.IsNullOrEmpty(text))
				{
					GC.KeepAlive(this);
					return GetParameter(text, ref value);
				}
			}
		}
		else
		{
			if (TryGetPropertyValue(parameterNameWithoutUnit, ref value))
			{
				return true;
			}
			return TryGetParametricValue(name, ref value);
		}
		return true;
	}

	/// <summary>
	/// The base class answers first. Named members go through their property setters, so Backup and
	/// normalisation apply. Unit-form names are written under their bare key, and returns are false
	/// only for unknown names or rejected stem input.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool SetParameter(string name, string value)
	{
		string parameterNameWithoutUnit = GetParameterNameWithoutUnit(name);
		if (base.SetParameter(name, value))
		{
			return true;
		}
		if (name == "BasePoint")
		{
			Point point = Point.Parse(value);
			BasePoint = point;
		}
		else if (name == "Paint")
		{
			Paint = StringConvert.ToEnum<PaintFlags>(value);
		}
		else if (name == "HatchStyleType")
		{
			HatchStyleType = StringConvert.ToInt16(value);
		}
		else if (name == "HatchPitch")
		{
			HatchPitch = StringConvert.ToSingle(value);
		}
		else if (name == "HatchWidth")
		{
			HatchWidth = StringConvert.ToInt16(value);
		}
		else if (name == "PartsCode")
		{
			PartsCode = value;
		}
		else if (name == "PartsSubCode")
		{
			PartsSubCode = value;
		}
		else if (name == "AggregateGroupKeyName")
		{
			string text = "";
			List<SpotPartsTreeLanguage> list = new List<SpotPartsTreeLanguage>();
			list.Add(SpotPartsTreeLanguage.JP);
			list.Add(SpotPartsTreeLanguage.EN);
			list.Add(SpotPartsTreeLanguage.CN);
			for (int languageIndex = 0; languageIndex < list.Count; languageIndex++)
			{
				string listName = "AggregateGroupKeyName";
				ValueList valueList = Application.get_ValueLists(list[languageIndex])[listName];
				if (valueList != null)
				{
					string groupName = valueList.get_NameOfValue(value);
					if (!string.IsNullOrEmpty(groupName))
					{
						text = Application.AggregateInfos.GetGroupKeyByGroupName(groupName);
						if (!string.IsNullOrEmpty(text))
						{
							break;
						}
					}
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				text = Application.AggregateInfos.GetGroupKeyByGroupName(value);
			}
			if (!string.IsNullOrEmpty(text))
			{
				SetPropertyValue("AggregateGroupKey", text, "", PartsDataTypes.SystemOnly);
			}
		}
		else if (name.StartsWith("StemValue_"))
		{
			if (!EnablePropertyPartsStemInfo())
			{
				return false;
			}
			string stemValuePrefix = "StemValue_";
			string stemKey = parameterNameWithoutUnit.Substring(stemValuePrefix.Length);
			// A non-empty code must exist in the stem table; an empty value clears the code
			// through AddPropertyStemInfoCode.
			if (!string.IsNullOrEmpty(value))
			{
				if (!Application.StemTable.IsValidFullItemID(value))
				{
					return false;
				}
				AddPropertyStemInfoCode(stemKey, value);
			}
			else
			{
				AddPropertyStemInfoCode(stemKey, "");
			}
		}
		else if (name.StartsWith("StemItem_"))
		{
			if (!EnablePropertyPartsStemInfo())
			{
				return false;
			}
			string stemItemPrefix = "StemItem_";
			string code = name.Substring(stemItemPrefix.Length);
			// Writes the value to every local or item key carrying the code; external keys are
			// excluded. The result is true if any write succeeded.
			StringCollection stringCollection = LookupKeysByPropertyStemInfoCode(code, ignoreExternalProperty: true);
			bool anySet = false;
			foreach (string item in stringCollection)
			{
				if (SetParameter(item, value))
				{
					anySet = true;
				}
			}
			GC.KeepAlive(this);
			return anySet;
		}
		else if (ContainsProperty(parameterNameWithoutUnit))
		{
			SetPropertyValue(parameterNameWithoutUnit, value);
		}
		else
		{
			if (!ContainsParametric(name))
			{
				return false;
			}
			SetParametricValue(name, value);
		}
		return true;
	}

	/// <summary>
	/// The base class unit wins; otherwise the part's catalogue or local unit is used.
	/// </summary>
	public override string GetParameterUnit(string name)
	{
		string parameterUnit = base.GetParameterUnit(name);
		if (!string.IsNullOrEmpty(parameterUnit))
		{
			GC.KeepAlive(this);
			return parameterUnit;
		}
		return GetPropertyUnit(name);
	}

	/// <summary>
	/// Adds the design and geometry IDs; parametric IDs, visible ones normally and the rest only in
	/// debug; and the information IDs. Stem-enabled parts also get a stem-value ID for each
	/// editable key except the fixed ones, plus one stem-item ID per distinct code. Then come
	/// aggregate sub-items: for example, with sub-items 1 and 2 present and 3 absent, only 1 and 2
	/// are added, and at most five are added.
	/// </summary>
	public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
	{
		StringCollection propertyIDs = base.GetPropertyIDs(arg);
		propertyIDs.Add("Design.HatchStyleType");
		propertyIDs.Add("Design.HatchPitch");
		propertyIDs.Add("Design.HatchWidth");
		propertyIDs.Add("Design.Paint");
		propertyIDs.Add("Geometry.BasePoint");
		propertyIDs.Add("Geometry.Normal");
		propertyIDs.Add("Geometry.Vector");
		bool showAllPartsProperties = Application.PartsOptionSettings.ShowAllPartsProperties;
		PartsItem partsItem = GetPartsItem();
		PartsFolder partsFolder = GetPartsFolder();
		if (partsFolder != null && partsFolder.ParametricDatas != null)
		{
			foreach (string key in partsFolder.ParametricDatas.Keys)
			{
				PartsDataTypes type = partsFolder.ParametricDatas.GetType(key);
				if (type == PartsDataTypes.ReadOnly || type == PartsDataTypes.ReadWrite)
				{
					propertyIDs.Add("Parametric." + key);
				}
				else if (showAllPartsProperties)
				{
					propertyIDs.Add("Parametric_Debug." + key);
				}
			}
		}
		if (showAllPartsProperties && partsItem != null && partsItem.ParametricValues != null)
		{
			foreach (string key2 in partsItem.ParametricValues.Keys)
			{
				propertyIDs.Add("Parametric_Debug." + key2);
			}
		}
		if (partsItem != null)
		{
			ValleLia.Tools.StringCollection stringCollection = GetPropertyKeys();
			string[] partsInformationPropertyIDs = GetPartsInformationPropertyIDs(partsItem, stringCollection, showAllPartsProperties);
			propertyIDs.AddRange(partsInformationPropertyIDs);
			if (EnablePropertyPartsStemInfo(stringCollection))
			{
				List<string> list = new List<string>();
				foreach (string current4 in stringCollection)
				{
					if (GetPropertyType(current4, ignoreExternalProperty: true) != PartsDataTypes.ReadWrite || current4 == "PartsCode" || current4 == "PartsSubCode" || current4 == "PartsStemCode" || current4 == "名称" || current4 == "型番")
					{
						continue;
					}
					string propertyUnit = GetPropertyUnit(current4);
					string stemName;
					if (!string.IsNullOrEmpty(propertyUnit))
					{
						string closeBracket = "]";
						string openBracket = "[";
						stemName = "ParameterWithUnit_" + current4 + openBracket + propertyUnit + closeBracket;
					}
					else
					{
						stemName = current4;
					}
					propertyIDs.Add("PartsStemValue.StemValue_" + stemName);
					string propertyStemInfoCode = GetPropertyStemInfoCode(current4);
					if (!string.IsNullOrEmpty(propertyStemInfoCode))
					{
						string stemItemId = "PartsStemItem.StemItem_" + propertyStemInfoCode;
						if (!list.Contains(stemItemId))
						{
							list.Add(stemItemId);
						}
					}
				}
				propertyIDs.AddRange(list.ToArray());
			}
		}
		if ((!NonAggregate || arg.IgnoreNonAggregate) && !NonAggregateOption)
		{
			int subItemNo = 1;
			while (ContainsProperty("AggregateSubItem" + subItemNo))
			{
				propertyIDs.Add("Aggregate.AggregateSubItem" + subItemNo);
				subItemNo++;
				if (subItemNo > 5)
				{
					break;
				}
			}
		}
		GC.KeepAlive(this);
		return propertyIDs;
	}

	/// <summary>
	/// Only fills in states the base class left as None. Hatch pitch and width are read-only when
	/// the style type is 0 or less, meaning no hatch is set.
	/// </summary>
	public override DbEntity.PropertyState GetPropertyState(string propertyID)
	{
		DbEntity.PropertyState result = base.GetPropertyState(propertyID);
		bool showAllPartsProperties = Application.PartsOptionSettings.ShowAllPartsProperties;
		if (result == DbEntity.PropertyState.None)
		{
			if (propertyID == "Design.HatchStyleType")
			{
				result = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchPitch")
			{
				result = ((HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if (propertyID == "Design.HatchWidth")
			{
				result = ((HatchStyleType <= 0) ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if (propertyID == "Design.Paint")
			{
				result = DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Geometry.BasePoint")
			{
				result = DbEntity.PropertyState.ReadOnly;
			}
			else if (propertyID == "Geometry.Normal")
			{
				result = DbEntity.PropertyState.ReadOnly;
			}
			else if (propertyID == "Geometry.Vector")
			{
				result = DbEntity.PropertyState.ReadOnly;
			}
			else if (propertyID.StartsWith("Parts."))
			{
				if (GetPartsItem() != null)
				{
					string parameterNameWithoutUnit = GetParameterNameWithoutUnit(propertyID.Substring("Parts.".Length));
					PartsDataTypes propertyType = PartsDataTypes.None;
					if (TryGetPropertyType(parameterNameWithoutUnit, ref propertyType))
					{
						// Editable stem-code properties are shown as Normal, while numeric
						// ones are read-only.
						if (propertyType == PartsDataTypes.ReadWrite)
						{
							result = DbEntity.PropertyState.Normal;
						}
						else if (propertyType == PartsDataTypes.ReadOnly)
						{
							result = DbEntity.PropertyState.ReadOnly;
						}
					}
				}
			}
			else if (propertyID.StartsWith("PartsStemValue."))
			{
				if (EnablePropertyPartsStemInfo())
				{
					string text = "PartsStemValue.StemValue_";
					string stemKey = propertyID.Substring(text.Length);
					stemKey = GetParameterNameWithoutUnit(stemKey);
					string code = null;
					// An external code makes the stem value read-only; a local or item code makes
					// it editable.
					if (TryGetExternalPropertyStemInfoCode(stemKey, ref code))
					{
						result = DbEntity.PropertyState.ReadOnly;
					}
					else if (TryGetPropertyStemInfoCode(stemKey, ignoreExternalProperty: true, ref code))
					{
						result = DbEntity.PropertyState.Normal;
					}
				}
			}
			else if (propertyID.StartsWith("PartsStemItem."))
			{
				if (EnablePropertyPartsStemInfo())
				{
					string stemItemPrefix = "PartsStemItem.StemItem_";
					string code = propertyID.Substring(stemItemPrefix.Length);
					if (LookupKeysByExternalPropertyStemInfoCode(code).Count > 0)
					{
						result = DbEntity.PropertyState.ReadOnly;
					}
					else if (LookupKeysByPropertyStemInfoCode(code, ignoreExternalProperty: false).Count > 0)
					{
						result = DbEntity.PropertyState.Normal;
					}
				}
			}
			else if (propertyID.StartsWith("Parametric."))
			{
				PartsItem partsItem = GetPartsItem();
				if (partsItem != null)
				{
					// The second dot-separated segment is the folder's parametric key, whose type
					// sets the state.
					char[] separator = new char[1] { '.' };
					string[] array = propertyID.Split(separator);
					PartsFolder parentFolder = partsItem.ParentFolder;
					if (parentFolder != null)
					{
						PartsDataTypes type = PartsDataTypes.None;
						string item = array[1];
						if (parentFolder.ParametricDatas.TryGetType(item, ref type))
						{
							if (type == PartsDataTypes.ReadWrite)
							{
								result = DbEntity.PropertyState.Normal;
							}
							else if (type == PartsDataTypes.ReadOnly)
							{
								result = DbEntity.PropertyState.ReadOnly;
							}
						}
					}
				}
			}
			else if (showAllPartsProperties)
			{
				if (propertyID.StartsWith("Parts_Debug."))
				{
					result = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID.StartsWith("Parametric_Debug."))
				{
					result = DbEntity.PropertyState.ReadOnly;
				}
			}
			// Checked after the chain above, so sub-items are editable unless the entity or the
			// option excludes aggregation.
			if (propertyID.StartsWith("Aggregate.AggregateSubItem") && !NonAggregate && !NonAggregateOption)
			{
				result = DbEntity.PropertyState.Normal;
			}
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool IsSelectDrawingMode(DrawingMode drawingMode)
	{
		return drawingMode == DrawingMode.Selected;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanSelectAll(IDrawingSurface drawingSurface)
	{
		if (!base.CanSelectAll(drawingSurface))
		{
			return false;
		}
		// An entity without any generated geometry cannot be selected.
		Primitives primitives = GetPrimitives(drawingSurface);
		if (primitives == null)
		{
			return false;
		}
		if (primitives.Count <= 0)
		{
			GC.KeepAlive(this);
			return false;
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool IsDraw(IDrawingSurface drawingSurface)
	{
		if (drawingSurface.Type == DrawingSurfaceType.Revit)
		{
			GC.KeepAlive(this);
			return false;
		}
		return base.IsDraw(drawingSurface);
	}

	public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
	{
		Primitives primitives = GetPrimitives(drawingSurface);
		// A width and height of -1 stands for "no range" when nothing is drawn. Otherwise the
		// ranges are unioned; for example, (0,0,10,5) and (8,2,4,6) give (0,0,12,8).
		RectangleF result = new RectangleF(0f, 0f, -1f, -1f);
		if (primitives != null)
		{
			bool first = true;
			foreach (Primitive primitive in primitives.Values)
			{
				if (first)
				{
					result = primitive.GetDrawRange(drawingSurface);
					first = false;
					continue;
				}
				RectangleF range = primitive.GetDrawRange(drawingSurface);
				result = RectangleF.Union(result, range);
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
	{
		DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
		if (drawEntity == null)
		{
			return null;
		}
		Color checkColor = default(Color);
		if (CheckMode)
		{
			if (EnableZoneProperty)
			{
				Point basePoint = BasePoint;
				checkColor = GetDisplayCheckColor(basePoint);
			}
			else
			{
				checkColor = GetDisplayCheckColor();
			}
		}
		Primitives primitives = GetPrimitives(drawingSurface);
		if (primitives != null)
		{
			foreach (Primitive primitive in primitives.Values)
			{
				primitive.NoneHidePart = true;
				// Primitives without their own hatch (style 0) take the entity's settings; in
				// comparison mode, unpainted ones are filled white.
				if (primitive.GetHatchStyle() == 0)
				{
					primitive.SetHatchStyle(HatchStyle);
					primitive.SetHatchPitch(HatchPitch);
					primitive.SetHatchWidth(HatchWidth);
				}
				if (DrawingsComparison && primitive.Paint == 0)
				{
					primitive.Paint = PaintFlags.White;
				}
				if (CheckMode)
				{
					primitive.SetPenColor(checkColor);
				}
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
		}
		GC.KeepAlive(this);
		return drawEntity;
	}

	/// <summary>
	/// Snap points come in order: the base point, the pass points, each search line as an on-line
	/// target, and, for arcs, two ridge points at opposite angles. Then come the primitives' own
	/// points, except keys starting with "ChainedItemPoint".
	/// </summary>
	public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
	{
		SearchPoints searchPoints = new SearchPoints();
		Point basePoint = BasePoint;
		searchPoints.AddPoint("BasePoint", basePoint, drawingSurface);
		PointArray passPoints = SearchPoints;
		if (passPoints != null)
		{
			for (int i = 0; i < passPoints.Count; i++)
			{
				Point passPoint = passPoints[i];
				searchPoints.AddPoint(PrmName.get_PassPoints(i), passPoint, drawingSurface);
			}
		}
		PrimitiveList searchLines = SearchLines;
		if (searchLines != null)
		{
			for (int j = 0; j < searchLines.Count; j++)
			{
				Primitive primitive = searchLines[j];
				if (primitive.GetType() == typeof(ValleLia.Primitives.Line))
				{
					ValleLia.Math.Line lineShape = (primitive as ValleLia.Primitives.Line).Shape;
					searchPoints.AddOnLine(PrmName.get_OnLines(j), lineShape, drawingSurface);
					continue;
				}
				if (!(primitive.GetType() == typeof(ValleLia.Primitives.EllipseArc)))
				{
					continue;
				}
				ValleLia.Math.EllipseArc arcShape = (primitive as ValleLia.Primitives.EllipseArc).Shape;
				Point point = arcShape.Vector;
				// With a surface, the arc normal is taken into view space and turned with
				// Vertical, then mapped back, so the chosen direction depends on the view.
				if (drawingSurface != null)
				{
					Point arcNormal = arcShape.Normal;
					Matrix transformMatrix = drawingSurface.TransformMatrix;
					arcNormal.op_MultiplicationAssignment(transformMatrix);
					point = arcNormal.Vertical();
					Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
					point.op_MultiplicationAssignment(transformReverseMatrix);
				}
				Point point2 = point + arcShape.Center;
				double angle = arcShape.GetAngle(point2);
				angle = Angle.Revise360(angle);
				// The opposite angle is normalised; for example, 350 gives Revise360(530) = 170.
				// Both angles are rounded so the point names match later RidgePoint requests.
				double angle2 = Angle.Revise360(angle + 180.0);
				angle = Calc.Round(angle);
				angle2 = Calc.Round(angle2);
				Point ridgePoint = arcShape.GetPointInCircumference(angle);
				searchPoints.AddPoint(PrmName.get_RidgePoints(j, angle), ridgePoint, drawingSurface);
				Point ridgePoint2 = arcShape.GetPointInCircumference(angle2);
				searchPoints.AddPoint(PrmName.get_RidgePoints(j, angle2), ridgePoint2, drawingSurface);
				searchPoints.AddOnLine(PrmName.get_OnLines(j), arcShape, drawingSurface);
			}
		}
		Primitives primitives = GetPrimitives(drawingSurface);
		if (primitives != null)
		{
			foreach (string key in primitives.Keys)
			{
				if (!key.StartsWith("ChainedItemPoint"))
				{
					Primitive primitive2 = primitives[key];
					if (primitive2 != null)
					{
						primitive2.AddSearchPoints(searchPoints, drawingSurface);
					}
				}
			}
		}
		GC.KeepAlive(this);
		return searchPoints;
	}

	public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
	{
		Trackers trackers = new Trackers();
		Point vector = Vector;
		Point normal = Normal;
		Point basePoint = BasePoint;
		// Both trackers sit at the base point; the rotation tracker's angle comes from the normal
		// and vector.
		Tracker tracker = CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal, vector, null));
		trackers.Add(tracker);
		Point movePoint = BasePoint;
		Tracker tracker2 = CreateMoveTracker(drawingSurface, movePoint);
		trackers.Add(tracker2);
		GC.KeepAlive(this);
		return trackers;
	}

	public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
	{
		// Hidden-line entities are produced only for Process surfaces; others get null.
		if (drawingSurface.Type != DrawingSurfaceType.Process)
		{
			GC.KeepAlive(this);
			return null;
		}
		HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
		if (hiddenEntity == null)
		{
			return null;
		}
		Primitives primitives = GetPrimitives(drawingSurface);
		if (primitives != null)
		{
			foreach (Primitive primitive in primitives.Values)
			{
				primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			}
		}
		GC.KeepAlive(this);
		return hiddenEntity;
	}

	public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
	{
		ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
		if (shadingEntity == null)
		{
			return null;
		}
		Color checkColor = default(Color);
		if (CheckMode)
		{
			if (EnableZoneProperty)
			{
				Point basePoint = BasePoint;
				checkColor = GetDisplayCheckColor(basePoint);
			}
			else
			{
				checkColor = GetDisplayCheckColor();
			}
		}
		// A fresh shading surface is used to generate the primitives for this document.
		ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
		Primitives primitives = GetPrimitives(drawingSurface);
		if (primitives != null)
		{
			foreach (Primitive primitive in primitives.Values)
			{
				if (CheckMode)
				{
					primitive.SetCGColor(checkColor);
				}
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
		}
		GC.KeepAlive(this);
		return shadingEntity;
	}

	public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
	{
		ExportPrimitives exportPrimitives = CreateBasicExportPrimitives(drawingSurface);
		if (exportPrimitives == null)
		{
			return null;
		}
		Color checkColor = default(Color);
		if (CheckMode)
		{
			if (EnableZoneProperty)
			{
				Point basePoint = BasePoint;
				checkColor = GetDisplayCheckColor(basePoint);
			}
			else
			{
				checkColor = GetDisplayCheckColor();
			}
		}
		Primitives primitives = GetPrimitives(drawingSurface);
		if (CheckMode && primitives != null)
		{
			foreach (Primitive primitive in primitives.Values)
			{
				primitive.SetPenColor(checkColor);
			}
		}
		exportPrimitives.AddRange(primitives);
		GC.KeepAlive(this);
		return exportPrimitives;
	}

	/// <summary>
	/// Records the part's full ID. For parametric folders it also records the item named by the
	/// folder's fixed parametric key in the same folder, by editing the returned clone of the ID.
	/// </summary>
	public override void UseParts(StringCollection partsNames)
	{
		PartsID partsID = PartsID;
		if (partsID != null && !partsID.IsEmptyItemID())
		{
			if (!partsNames.Contains(partsID.FullID))
			{
				partsNames.Add(partsID.FullID);
			}
			PartsFolder partsFolder = GetPartsFolder();
			if (partsFolder != null && partsFolder.IsParametric && partsFolder.ParametricDatas != null)
			{
				string basicShape = partsFolder.ParametricDatas.GetValue("基本図形");
				if (!string.IsNullOrEmpty(basicShape))
				{
					partsID.ItemID = basicShape;
					if (!partsNames.Contains(partsID.FullID))
					{
						partsNames.Add(partsID.FullID);
					}
				}
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Switches the stored ID to the given language tree without re-initialising or rebuilding
	/// search data.
	/// </summary>
	public override void ConvertParts(SpotPartsTreeLanguage language)
	{
		Backup();
		partsID = partsID.GetPartsIDByLanguage(language);
		cacheValueParameter = null;
	}

	/// <summary>
	/// An empty path leaves the ID alone; otherwise the converted path replaces both path and ID.
	/// </summary>
	public override void ConvertParts(PathConvertInfos infos)
	{
		if (!string.IsNullOrEmpty(partsPath))
		{
			string text = infos.Convert(partsPath);
			partsPath = text;
			partsID = new PartsID(text);
			cacheValueParameter = null;
		}
	}

	/// <summary>
	/// Has two phases, and returns true if either changes something. First, a custom item with a
	/// parent is mapped back to its original item in the same sheet and folder. The custom and
	/// parent properties fill system values without overwriting existing keys, and the custom item
	/// name is set through SetParameter. Second, the catalogue item's properties, overlaid with the
	/// system values, replace the local records, and then the connection-size keys are removed.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ConvertPartsParametr()
	{
		bool result = false;
		PartsItemCustom partsItemCustom = base.Database.CachePartsSheets.GetPartsItemCustom(PartsID);
		if (partsItemCustom != null && partsItemCustom.Parent != null)
		{
			string itemIDOriginal = partsItemCustom.ItemIDOriginal;
			string folderID = PartsID.FolderID;
			PartsItem partsItem = GetPartsItem(PartsID.SheetID, folderID, itemIDOriginal);
			if (partsItem != null)
			{
				result = true;
				Backup();
				if (partsItem.ItemID != partsItemCustom.ItemID)
				{
					partsID = partsItem.PartsID;
					cacheValueParameter = null;
				}
				if (partsData == null)
				{
					partsData = new SettingsProvider();
				}
				foreach (string key5 in partsItemCustom.PropertyDatas.Keys)
				{
					if (!partsData.ContainsKey(key5))
					{
						partsData.set_Item(key5, partsItemCustom.PropertyDatas.GetValue(key5));
					}
				}
				foreach (string parentKey in partsItemCustom.Parent.PropertyDatas.Keys)
				{
					string key6 = parentKey;
					string value = partsItemCustom.Parent.PropertyDatas.GetValue(key6);
					// The parent's machine-name key is stored under the first fixed name key
					// instead.
					if (key6 == "AggregateMachineName")
					{
						key6 = "名称";
					}
					if (!partsData.ContainsKey(key6))
					{
						partsData.set_Item(key6, value);
					}
				}
				if (!string.IsNullOrEmpty(partsItemCustom.ItemName))
				{
					SetParameter("型番", partsItemCustom.ItemName);
				}
			}
		}
		PartsItem partsItem2 = GetPartsItem();
		if (partsItem2 != null)
		{
			PartsDatas partsDatas = new PartsDatas();
			foreach (string itemKey in partsItem2.GetPropertyKeys())
			{
				string propertyKey = itemKey;
				string text = partsItem2.GetPropertyValue(propertyKey);
				string propertyUnit = partsItem2.GetPropertyUnit(propertyKey);
				string propertyStemInfoCode = partsItem2.GetPropertyStemInfoCode(propertyKey);
				// The three category keys and the aggregate model number are not copied into the
				// local records.
				if (propertyKey == "大分類" || propertyKey == "中分類" || propertyKey == "小分類" || propertyKey == "AggregateModelNumber")
				{
					continue;
				}
				// The machine name fills the name key only when the item has no own name; an empty
				// name is skipped when a machine name exists.
				if (propertyKey == "AggregateMachineName")
				{
					if (string.IsNullOrEmpty(partsItem2.GetPropertyValue("名称")))
					{
						propertyKey = "名称";
					}
				}
				else if (propertyKey == "名称" && !string.IsNullOrEmpty(partsItem2.GetPropertyValue("AggregateMachineName")) && string.IsNullOrEmpty(text))
				{
					continue;
				}
				PartsDataTypes propertyType = partsItem2.GetPropertyType(propertyKey);
				partsDatas.SetData(propertyKey, text, propertyUnit, propertyType, propertyStemInfoCode);
			}
			SettingsProvider settingsProvider = partsData;
			if (settingsProvider != null && settingsProvider.Count > 0)
			{
				foreach (string key in partsData.Keys)
				{
					// System keys not already present become ReadWrite records without a unit. For
					// the two aggregate keys, and for keys already present, only the value is set.
					if (!partsDatas.Contains(key) && !(key == "IsAggregate") && !(key == "AggregateGroupKey"))
					{
						string unit = "";
						partsDatas.SetData(key, partsData.get_Item(key), unit, PartsDataTypes.ReadWrite);
					}
					else
					{
						partsDatas.SetValue(key, partsData.get_Item(key));
					}
				}
			}
			if (partsDatas.Count > 0)
			{
				SetPropertiesCache(partsDatas);
				result = true;
				string[] array = new string[20]
				{
					"①",
					"②",
					"③",
					"④",
					"⑤",
					"⑥",
					"⑦",
					"⑧",
					"⑨",
					"⑩",
					"⑪",
					"⑫",
					"⑬",
					"⑭",
					"⑮",
					"⑯",
					"⑰",
					"⑱",
					"⑲",
					"⑳"
				};
				// Removes 20 numerals times 7 suffixes, so 140 keys from both local stores.
				for (int i = 0; i < array.Length; i++)
				{
					ResetPropertyValue(ConnectSizeName + array[i]);
					ResetPropertyValue(ConnectSizeName + array[i] + "H");
					ResetPropertyValue(ConnectSizeName + array[i] + "W");
					ResetPropertyValue(ConnectSizeName + array[i] + "液");
					ResetPropertyValue(ConnectSizeName + array[i] + "ガス");
					ResetPropertyValue(ConnectSizeName + array[i] + "吸入ガス");
					ResetPropertyValue(ConnectSizeName + array[i] + "吹出ガス");
				}
			}
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Stores the given instance with only Backup; no caches or derived data are touched.
	/// </summary>
	public void ConvertPartsID(PartsID value)
	{
		Backup();
		partsID = value;
	}

	/// <summary>
	/// Without IFC IDs on either side, the part IDs alone decide. With IFC IDs, both entities need
	/// one, and each ID must equal its own IFC ID. Then each of this entity's primitives must
	/// greedily pair with a distinct unused primitive of the other within 0.001. For external
	/// entities the primitives are shifted by the external base point on clones.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public override bool IsNearShape(Entity entity)
	{
		PartsEntity partsEntity = entity as PartsEntity;
		if (partsEntity == null)
		{
			return false;
		}
		if (string.IsNullOrEmpty(IFCPartsID) && string.IsNullOrEmpty(partsEntity.IFCPartsID))
		{
			if (PartsID != partsEntity.PartsID)
			{
				GC.KeepAlive(this);
				return false;
			}
		}
		else
		{
			if (string.IsNullOrEmpty(IFCPartsID) || string.IsNullOrEmpty(partsEntity.IFCPartsID))
			{
				return false;
			}
			if (PartsID.FullID != IFCPartsID)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (partsEntity.PartsID.FullID != partsEntity.IFCPartsID)
			{
				GC.KeepAlive(this);
				return false;
			}
			ShadingDrawingSurface drawingSurface = new ShadingDrawingSurface();
			Primitives primitives = GetPrimitives(drawingSurface);
			Primitives primitives2 = partsEntity.GetPrimitives(drawingSurface);
			if (primitives != null || primitives2 != null)
			{
				if (primitives == null || primitives2 == null)
				{
					return false;
				}
				if (primitives.Count != primitives2.Count)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (IsExternal)
				{
					primitives = primitives.Clone();
					Point externalBasePoint = base.ExternalBasePoint;
					primitives.Move(externalBasePoint);
				}
				if (partsEntity.IsExternal)
				{
					primitives2 = primitives2.Clone();
					Point externalBasePoint2 = partsEntity.ExternalBasePoint;
					primitives2.Move(externalBasePoint2);
				}
				ValleLia.Tools.StringCollection matchedKeys = new ValleLia.Tools.StringCollection();
				foreach (Primitive primitive in primitives.Values)
				{
					bool found = false;
					foreach (string key in primitives2.Keys)
					{
						if (!matchedKeys.Contains(key) && primitive.IsNear(primitives2[key], 0.001))
						{
							matchedKeys.Add(key);
							found = true;
							break;
						}
					}
					if (!found)
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
		}
		// For parametric items, every "Parametric." ID in the base property list must exist on the
		// other entity with the same value.
		PartsItem partsItem = GetPartsItem();
		if (partsItem != null && partsItem.IsParametric && partsItem.ParametricValues != null)
		{
			foreach (string propertyID in base.GetPropertyIDs())
			{
				if (propertyID.StartsWith("Parametric."))
				{
					char[] separator = new char[1] { '.' };
					string[] array = propertyID.Split(separator);
					if (!partsEntity.ContainsParametric(array[1]))
					{
						GC.KeepAlive(this);
						return false;
					}
					string otherKey = array[1];
					string ownKey = array[1];
					if (GetParametricValue(ownKey) != partsEntity.GetParametricValue(otherKey))
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
		}
		GC.KeepAlive(this);
		return true;
	}

	public override Point GetInterferenceNormal()
	{
		return Normal;
	}

	public override Point GetInterferenceVector()
	{
		return Vector;
	}

	/// <summary>
	/// Forces the next external-column lookup to rescan the settings instead of using remembered
	/// results.
	/// </summary>
	protected override void ClearExternalPartsPropertyCache()
	{
		cacheExternalPartsProperties = null;
	}
}
