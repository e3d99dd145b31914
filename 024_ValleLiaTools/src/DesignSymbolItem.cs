/*
 * Holds one design symbol's settings: its name and ID, a folder path, cloned references to part,
 * symbol and parametric IDs, a settings provider, an owned preview image, grouping strings, and
 * many numeric and flag values plus two nested data objects. Clone and Copy duplicate every field,
 * and every reference-type member is given its own copy through that member's Clone. Read and
 * Write store each field in a keyed dictionary under a caller-supplied prefix plus a fixed suffix,
 * so the two must use the same suffixes to round-trip. The item owns its image: replacing it
 * disposes the old one, and Dispose releases it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// The only resource disposal touches is the image; all other members are plain values or
	/// objects this item got by cloning.
	/// </summary>
	public class DesignSymbolItem : IDisposable
	{
		/// <summary>
		/// Copy overwrites every field, so these defaults apply only to items built directly, not
		/// to clones. drawMark 0 is the same code that SetDiffuserDrawMark(true, true) produces.
		/// airDirection is left at its zero value, None.
		/// </summary>
		public DesignSymbolItem()
		{
			this.aggregate = true;
			this.image = null;
			this.heightType = "Floor";
			Matrix identity = Matrix.Identity;
			this.rotateMatrix = identity;
			this.aggregateGroupKey = "Etc";
			this.aggregateGroup1 = "";
			this.aggregateGroup2 = "";
			this.aggregateGroup3 = "";
			this.isSetTypeNumber = false;
			this.typeNumber = "";
			this.singleBaseScale = 0.01;
			this.widthLocation = 4.0;
			this.heightLocation = 3.2;
			this.markSize = 10.0;
			this.drawMark = 0;
			this.separation = 7.0;
			this.lineThickness = 1;
			this.isAutoOffsetForElectricWire = true;
		}

		public string ItemName
		{
			get
			{
				return this.itemName;
			}
			set
			{
				this.itemName = value;
			}
		}

		/// <summary>
		/// Falls back to the item name when no separate ID is set. For example, with itemName "Fan"
		/// and itemID null or "", this returns "Fan", which PartsFullID then uses.
		/// </summary>
		public string ItemID
		{
			get
			{
				if (string.IsNullOrEmpty(this.itemID))
				{
					return this.itemName;
				}

				return this.itemID;
			}
			set
			{
				this.itemID = value;
			}
		}

		/// <summary>
		/// Never returns null. A missing or empty stored ID yields the dummy ID instead. A stored
		/// ID is returned as a clone, so callers cannot change this item's copy, and the setter
		/// also keeps its own clone of the value.
		/// </summary>
		public PartsID RefPartsID
		{
			get
			{
				if (this.refPartsID != null && !this.refPartsID.IsEmpty())
				{
					return this.refPartsID.Clone();
				}

				return PartsID.GetDummyPartsID();
			}
			set
			{
				if (value != null)
				{
					this.refPartsID = value.Clone();
					return;
				}

				this.refPartsID = null;
			}
		}

		/// <summary>
		/// Unlike RefPartsID, this returns null when unset rather than a dummy. RefParametricID
		/// follows the same clone-in, clone-out rule.
		/// </summary>
		public PartsID RefSymbolID
		{
			get
			{
				if (this.refSymbolID != null)
				{
					return this.refSymbolID.Clone();
				}

				return null;
			}
			set
			{
				if (value != null)
				{
					this.refSymbolID = value.Clone();
					return;
				}

				this.refSymbolID = null;
			}
		}

		public PartsID RefParametricID
		{
			get
			{
				if (this.refParametricID != null)
				{
					return this.refParametricID.Clone();
				}

				return null;
			}
			set
			{
				if (value != null)
				{
					this.refParametricID = value.Clone();
					return;
				}

				this.refParametricID = null;
			}
		}

		/// <summary>
		/// Each get returns a new clone, so edits to the returned provider are lost unless it is
		/// assigned back through the setter.
		/// </summary>
		public SettingsProvider Parameters
		{
			get
			{
				if (this.parameters != null)
				{
					return this.parameters.Clone();
				}

				return null;
			}
			set
			{
				if (value != null)
				{
					this.parameters = value.Clone();
					return;
				}

				this.parameters = null;
			}
		}

		/// <summary>
		/// MarshalAs U1 marshals the bool as a single byte across interop; the same attribute is
		/// used on every bool property here.
		/// </summary>
		public bool Aggregate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.aggregate;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.aggregate = value;
			}
		}

		/// <summary>
		/// The getter hands out the stored image itself, not a copy. The setter first calls
		/// DeleteImage, which disposes and clears the current image, and then takes ownership of
		/// the value. A caller should therefore not keep using an image once it has been replaced.
		/// </summary>
		public Image Image
		{
			get
			{
				if (this.image != null)
				{
					return this.image;
				}

				return null;
			}
			set
			{
				this.DeleteImage();
				if (value != null)
				{
					this.image = value;
					return;
				}

				this.image = null;
			}
		}

		public string HeightType
		{
			get
			{
				return this.heightType;
			}
			set
			{
				this.heightType = value;
			}
		}

		public Matrix RotateMatrix
		{
			get
			{
				return this.rotateMatrix;
			}
			set
			{
				this.rotateMatrix = value;
			}
		}

		public string FolderFullID
		{
			get
			{
				return this.folderFullID;
			}
			set
			{
				this.folderFullID = value;
			}
		}

		/// <summary>
		/// Joins the folder path and the effective ItemID with a backslash. For example, folder
		/// "A\B" with no itemID and name "Fan" gives "A\B\Fan"; a null folder gives "\Fan".
		/// </summary>
		public string PartsFullID
		{
			get
			{
				return this.folderFullID + "\\" + this.ItemID;
			}
		}

		/// <summary>
		/// A constant that no field affects; it is neither copied nor stored.
		/// </summary>
		public string AggregateBunruiKey
		{
			get
			{
				return "Machine";
			}
		}

		public string AggregateGroupKey
		{
			get
			{
				return this.aggregateGroupKey;
			}
			set
			{
				this.aggregateGroupKey = value;
			}
		}

		public string AggregateGroup1
		{
			get
			{
				return this.aggregateGroup1;
			}
			set
			{
				this.aggregateGroup1 = value;
			}
		}

		public string AggregateGroup2
		{
			get
			{
				return this.aggregateGroup2;
			}
			set
			{
				this.aggregateGroup2 = value;
			}
		}

		public string AggregateGroup3
		{
			get
			{
				return this.aggregateGroup3;
			}
			set
			{
				this.aggregateGroup3 = value;
			}
		}

		public bool IsSetTypeNumber
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isSetTypeNumber;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isSetTypeNumber = value;
			}
		}

		public string TypeNumber
		{
			get
			{
				return this.typeNumber;
			}
			set
			{
				this.typeNumber = value;
			}
		}

		public double ElExtraLength
		{
			get
			{
				return this.elExtraLength;
			}
			set
			{
				this.elExtraLength = value;
			}
		}

		public double ElLoadCapacityKW
		{
			get
			{
				return this.elLoadCapacityKW;
			}
			set
			{
				this.elLoadCapacityKW = value;
			}
		}

		public double ElLoadCapacityVA
		{
			get
			{
				return this.elLoadCapacityVA;
			}
			set
			{
				this.elLoadCapacityVA = value;
			}
		}

		public bool UseElLoadCapacityW
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.useElLoadCapacityW;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.useElLoadCapacityW = value;
			}
		}

		public bool UseElLoadCapacityKVA
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.useElLoadCapacityKVA;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.useElLoadCapacityKVA = value;
			}
		}

		public bool MoveWithWire
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.moveWithWire;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.moveWithWire = value;
			}
		}

		public bool IsAutoOffsetForElectricWire
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isAutoOffsetForElectricWire;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isAutoOffsetForElectricWire = value;
			}
		}

		public double SingleBaseScale
		{
			get
			{
				return this.singleBaseScale;
			}
			set
			{
				this.singleBaseScale = value;
			}
		}

		public bool AddMark
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.addMark;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.addMark = value;
			}
		}

		public double WidthLocation
		{
			get
			{
				return this.widthLocation;
			}
			set
			{
				this.widthLocation = value;
			}
		}

		public double HeightLocation
		{
			get
			{
				return this.heightLocation;
			}
			set
			{
				this.heightLocation = value;
			}
		}

		public bool IsNoPrint
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isNoPrint;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isNoPrint = value;
			}
		}

		public bool IsDiffuserWithBox
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isDiffuserWithBox;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isDiffuserWithBox = value;
			}
		}

		public bool IsDiffuserMark
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.isDiffuserMark;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.isDiffuserMark = value;
			}
		}

		public DesignSymbolItem.AirDirection Direction
		{
			get
			{
				return this.airDirection;
			}
			set
			{
				this.airDirection = value;
			}
		}

		public double MarkSize
		{
			get
			{
				return this.markSize;
			}
			set
			{
				this.markSize = value;
			}
		}

		public double Separation
		{
			get
			{
				return this.separation;
			}
			set
			{
				this.separation = value;
			}
		}

		/// <summary>
		/// The field is an int but is exposed as a short. The setter widens the value, and the
		/// getter's cast keeps only the low 16 bits. An int above the short range that was loaded
		/// by Read comes back changed: 40000 reads as -25536.
		/// </summary>
		public short LineThickness
		{
			get
			{
				return (short)this.lineThickness;
			}
			set
			{
				this.lineThickness = (int)value;
			}
		}

		/// <summary>
		/// SetDiffuserDrawMark writes only 0 to 3 here, but this setter and Read accept any int.
		/// </summary>
		public int DrawMark
		{
			get
			{
				return this.drawMark;
			}
			set
			{
				this.drawMark = value;
			}
		}

		public string Lp_H_Name
		{
			get
			{
				return this.lp_H_Name;
			}
			set
			{
				this.lp_H_Name = value;
			}
		}

		public string Lp_Name1
		{
			get
			{
				return this.lp_Name1;
			}
			set
			{
				this.lp_Name1 = value;
			}
		}

		public double Lp_Flux1
		{
			get
			{
				return this.lp_Flux1;
			}
			set
			{
				this.lp_Flux1 = value;
			}
		}

		public int Lp_N1
		{
			get
			{
				return this.lp_N1;
			}
			set
			{
				this.lp_N1 = value;
			}
		}

		public double Lp_Maint
		{
			get
			{
				return this.lp_Maint;
			}
			set
			{
				this.lp_Maint = value;
			}
		}

		public double Lp_Lamp_Color
		{
			get
			{
				return this.lp_Lamp_Color;
			}
			set
			{
				this.lp_Lamp_Color = value;
			}
		}

		public double Lp_Wat
		{
			get
			{
				return this.lp_Wat;
			}
			set
			{
				this.lp_Wat = value;
			}
		}

		public double Lp_Sunpo_D
		{
			get
			{
				return this.lp_Sunpo_D;
			}
			set
			{
				this.lp_Sunpo_D = value;
			}
		}

		public double Lp_Sunpo_W
		{
			get
			{
				return this.lp_Sunpo_W;
			}
			set
			{
				this.lp_Sunpo_W = value;
			}
		}

		public double Lp_Sunpo_H
		{
			get
			{
				return this.lp_Sunpo_H;
			}
			set
			{
				this.lp_Sunpo_H = value;
			}
		}

		public string Lp_Maker
		{
			get
			{
				return this.lp_Maker;
			}
			set
			{
				this.lp_Maker = value;
			}
		}

		public UtilizationFactor Lp_UtilFactor
		{
			get
			{
				return this.lp_UtilFactor;
			}
			set
			{
				this.lp_UtilFactor = value;
			}
		}

		public bool Lp_ProtectData
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.lp_ProtectData;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.lp_ProtectData = value;
			}
		}

		public string Lp_Key
		{
			get
			{
				return this.lp_Key;
			}
			set
			{
				this.lp_Key = value;
			}
		}

		public double AttachmentAngle
		{
			get
			{
				return this.attachmentAngle;
			}
			set
			{
				this.attachmentAngle = value;
			}
		}

		public EmergencyLightingItemList Lp_EmergencyLightingData
		{
			get
			{
				return this.lp_EmergencyLightingData;
			}
			set
			{
				this.lp_EmergencyLightingData = value;
			}
		}

		/// <summary>
		/// Starts from a default-constructed item and lets Copy overwrite every field, so the
		/// result shares no mutable member with this one.
		/// </summary>
		public DesignSymbolItem Clone()
		{
			DesignSymbolItem designSymbolItem = new DesignSymbolItem();
			designSymbolItem.Copy(this);
			return designSymbolItem;
		}

		/// <summary>
		/// Every field is assigned. Strings and value types are copied directly, and each
		/// reference-type member is duplicated through its own Clone. A null member in the source
		/// becomes null here rather than a default object.
		/// </summary>
		public void Copy(DesignSymbolItem source)
		{
			this.itemName = source.itemName;
			this.itemID = source.itemID;
			if (source.refPartsID != null)
			{
				this.refPartsID = source.refPartsID.Clone();
			}
			else
			{
				this.refPartsID = null;
			}
			if (source.refSymbolID != null)
			{
				this.refSymbolID = source.refSymbolID.Clone();
			}
			else
			{
				this.refSymbolID = null;
			}
			if (source.refParametricID != null)
			{
				this.refParametricID = source.refParametricID.Clone();
			}
			else
			{
				this.refParametricID = null;
			}
			if (source.parameters != null)
			{
				this.parameters = source.parameters.Clone();
			}
			else
			{
				this.parameters = null;
			}
			this.aggregate = source.aggregate;
			if (source.image != null)
			{
				// Image.Clone returns object, hence the cast. Giving this item its own image means
				// disposing either item leaves the other's image usable.
				this.image = (Image)source.image.Clone();
			}
			else
			{
				this.image = null;
			}
			this.heightType = source.heightType;
			this.rotateMatrix = source.rotateMatrix;
			this.folderFullID = source.folderFullID;
			this.aggregateGroupKey = source.aggregateGroupKey;
			this.aggregateGroup1 = source.aggregateGroup1;
			this.aggregateGroup2 = source.aggregateGroup2;
			this.aggregateGroup3 = source.aggregateGroup3;
			this.isSetTypeNumber = source.isSetTypeNumber;
			this.typeNumber = source.typeNumber;
			this.elExtraLength = source.elExtraLength;
			this.elLoadCapacityKW = source.elLoadCapacityKW;
			this.elLoadCapacityVA = source.elLoadCapacityVA;
			this.useElLoadCapacityW = source.useElLoadCapacityW;
			this.useElLoadCapacityKVA = source.useElLoadCapacityKVA;
			this.moveWithWire = source.moveWithWire;
			this.isAutoOffsetForElectricWire = source.isAutoOffsetForElectricWire;
			this.singleBaseScale = source.singleBaseScale;
			this.addMark = source.addMark;
			this.widthLocation = source.widthLocation;
			this.heightLocation = source.heightLocation;
			this.isNoPrint = source.isNoPrint;
			this.isDiffuserWithBox = source.isDiffuserWithBox;
			this.isDiffuserMark = source.isDiffuserMark;
			this.airDirection = source.airDirection;
			this.markSize = source.markSize;
			this.drawMark = source.drawMark;
			this.separation = source.separation;
			this.lineThickness = source.lineThickness;
			this.lp_H_Name = source.lp_H_Name;
			this.lp_Name1 = source.lp_Name1;
			this.lp_Flux1 = source.lp_Flux1;
			this.lp_N1 = source.lp_N1;
			this.lp_Maint = source.lp_Maint;
			this.lp_Lamp_Color = source.lp_Lamp_Color;
			this.lp_Wat = source.lp_Wat;
			this.lp_Sunpo_D = source.lp_Sunpo_D;
			this.lp_Sunpo_W = source.lp_Sunpo_W;
			this.lp_Sunpo_H = source.lp_Sunpo_H;
			this.lp_Maker = source.lp_Maker;
			this.lp_ProtectData = source.lp_ProtectData;
			if (source.lp_UtilFactor != null)
			{
				this.lp_UtilFactor = source.lp_UtilFactor.Clone();
			}
			else
			{
				this.lp_UtilFactor = null;
			}
			this.lp_Key = source.lp_Key;
			this.attachmentAngle = source.attachmentAngle;
			if (source.lp_EmergencyLightingData != null)
			{
				this.lp_EmergencyLightingData = source.lp_EmergencyLightingData.Clone();
				return;
			}
			this.lp_EmergencyLightingData = null;
		}

		/// <summary>
		/// Each value is looked up as key plus a fixed suffix; for example, key "3." reads "3.Name"
		/// and "3.Agg1". The suffixes and the meaning of each value mirror Write, so a key renamed
		/// in one method must be renamed in the other.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			string s = null;
			object obj = null;
			reader.ReadString(key + "Name", ref this.itemName);
			reader.ReadString(key + "ItemID", ref this.itemID);
			reader.ReadString(key + "FolderID", ref this.folderFullID);
			s = null;
			// A failed read and an empty string both leave the ID null. Write omits null IDs, so
			// absence round-trips as null.
			if (!reader.ReadString(key + "PartsID", ref s))
			{
				this.refPartsID = null;
			}
			else if (!string.IsNullOrEmpty(s))
			{
				this.refPartsID = new PartsID(s);
			}
			else
			{
				this.refPartsID = null;
			}
			if (!reader.ReadString(key + "SymbolID", ref s))
			{
				this.refSymbolID = null;
			}
			else if (!string.IsNullOrEmpty(s))
			{
				this.refSymbolID = new PartsID(s);
			}
			else
			{
				this.refSymbolID = null;
			}
			if (!reader.ReadString(key + "ParametricID", ref s))
			{
				this.refParametricID = null;
			}
			else if (!string.IsNullOrEmpty(s))
			{
				this.refParametricID = new PartsID(s);
			}
			else
			{
				this.refParametricID = null;
			}
			// A provider is always built here, even when Write skipped the parameters because they
			// were null. A round-trip therefore turns null parameters into an empty or default
			// provider.
			this.parameters = new SettingsProvider();
			this.parameters.Read(reader, key + "Param.");
			reader.ReadBoolean(key + "Agg", ref this.aggregate);
			reader.ReadString(key + "Height", ref this.heightType);
			reader.ReadString(key + "Rotate", ref s);
			this.rotateMatrix = Matrix.Parse(s);
			obj = null;
			// The `as` cast makes a stored object that is not an Image come back as null instead
			// of throwing.
			reader.ReadObject(key + "Image", ref obj);
			this.image = (obj as Image);
			reader.ReadString(key + "AggGroupKey", ref this.aggregateGroupKey);
			reader.ReadString(key + "Agg1", ref this.aggregateGroup1);
			reader.ReadString(key + "Agg2", ref this.aggregateGroup2);
			reader.ReadString(key + "Agg3", ref this.aggregateGroup3);
			reader.ReadBoolean(key + "IsSetTypeNumber", ref this.isSetTypeNumber);
			reader.ReadString(key + "TypeNumber", ref this.typeNumber);
			reader.ReadDouble(key + "ElExtraLength", ref this.elExtraLength);
			reader.ReadDouble(key + "ElLoadCapacityKW", ref this.elLoadCapacityKW);
			reader.ReadDouble(key + "ElLoadCapacityVA", ref this.elLoadCapacityVA);
			reader.ReadBoolean(key + "UseElLoadCapacityW", ref this.useElLoadCapacityW);
			reader.ReadBoolean(key + "UseElLoadCapacityKVA", ref this.useElLoadCapacityKVA);
			reader.ReadBoolean(key + "MoveWithWire", ref this.moveWithWire);
			reader.ReadBoolean(key + "IsAutoOffsetForElectricWire", ref this.isAutoOffsetForElectricWire);
			reader.ReadDouble(key + "SingleBaseScale", ref this.singleBaseScale);
			reader.ReadBoolean(key + "AddMark", ref this.addMark);
			reader.ReadDouble(key + "WidthLocation", ref this.widthLocation);
			reader.ReadDouble(key + "HeightLocation", ref this.heightLocation);
			reader.ReadBoolean(key + "IsNoPrint", ref this.isNoPrint);
			reader.ReadBoolean(key + "IsDiffuserWithBox", ref this.isDiffuserWithBox);
			reader.ReadBoolean(key + "IsDiffuserMark", ref this.isDiffuserMark);
			reader.ReadEnum<DesignSymbolItem.AirDirection>(key + "AirDirection", ref this.airDirection);
			reader.ReadDouble(key + "MarkSize", ref this.markSize);
			reader.ReadInt32(key + "DrawMark", ref this.drawMark);
			reader.ReadDouble(key + "Separation", ref this.separation);
			reader.ReadInt32(key + "LineThickness", ref this.lineThickness);
			reader.ReadString(key + "LP_H_Name", ref this.lp_H_Name);
			reader.ReadString(key + "LP_Name1", ref this.lp_Name1);
			reader.ReadDouble(key + "LP_Flux1", ref this.lp_Flux1);
			reader.ReadInt32(key + "LP_N1", ref this.lp_N1);
			reader.ReadDouble(key + "LP_Maint", ref this.lp_Maint);
			reader.ReadDouble(key + "LP_Lamp_Color", ref this.lp_Lamp_Color);
			reader.ReadDouble(key + "LP_Wat", ref this.lp_Wat);
			reader.ReadDouble(key + "LP_Sunpo_D", ref this.lp_Sunpo_D);
			reader.ReadDouble(key + "LP_Sunpo_W", ref this.lp_Sunpo_W);
			reader.ReadDouble(key + "LP_Sunpo_H", ref this.lp_Sunpo_H);
			reader.ReadString(key + "LP_Maker", ref this.lp_Maker);
			reader.ReadBoolean(key + "LP_ProtectData", ref this.lp_ProtectData);
			reader.ReadString(key + "LP_Key", ref this.lp_Key);
			// This flag, which Write stores first, decides whether the nested factor is read. Its
			// values share the "LP_" prefix with the other fields that start with LP_.
			bool utilExists = false;
			reader.ReadBoolean(key + "LP_UtilExists", ref utilExists);
			if (utilExists)
			{
				this.lp_UtilFactor = new UtilizationFactor();
				this.lp_UtilFactor.Read(reader, key + "LP_");
			}
			else
			{
				this.lp_UtilFactor = null;
			}
			reader.ReadDouble(key + "AttachmentAngle", ref this.attachmentAngle);
			// Write stores a count of -1 when the list is null. Any non-negative count builds a
			// list and lets it read its own entries from the same "LP_" prefix, while a negative
			// count restores null.
			int emergencyCount = 0;
			reader.ReadInt32(key + "LP_EmergencyLighting.Count", ref emergencyCount);
			if (emergencyCount >= 0)
			{
				this.lp_EmergencyLightingData = new EmergencyLightingItemList();
				this.lp_EmergencyLightingData.ReadForConvert(reader, key + "LP_");
				return;
			}
			this.lp_EmergencyLightingData = null;
		}

		/// <summary>
		/// Writes each field under key plus the same suffix Read expects. The item's index prefix,
		/// such as "0.", keeps several items apart in one dictionary.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			writer.WriteString(key + "Name", this.itemName);
			writer.WriteString(key + "ItemID", this.itemID);
			writer.WriteString(key + "FolderID", this.folderFullID);
			// IDs are written only when present; Read turns a missing key into null.
			if (this.refPartsID != null)
			{
				writer.WriteString(key + "PartsID", this.refPartsID.ToString());
			}
			if (this.refSymbolID != null)
			{
				writer.WriteString(key + "SymbolID", this.refSymbolID.ToString());
			}
			if (this.refParametricID != null)
			{
				writer.WriteString(key + "ParametricID", this.refParametricID.ToString());
			}
			// Null parameters write nothing, but Read still builds a provider from whatever it
			// finds under the "Param." prefix.
			if (this.parameters != null)
			{
				this.parameters.Write(writer, key + "Param.");
			}
			writer.WriteBoolean(key + "Agg", this.aggregate);
			writer.WriteString(key + "Height", this.heightType);
			// Stored as text from Matrix.ToString; Read restores it with Matrix.Parse, so the two
			// formats must agree.
			writer.WriteString(key + "Rotate", this.rotateMatrix.ToString());
			// The image, possibly null, goes in as an object; Read casts it back with `as`.
			writer.WriteObject(key + "Image", this.image);
			writer.WriteString(key + "AggGroupKey", this.aggregateGroupKey);
			writer.WriteString(key + "Agg1", this.aggregateGroup1);
			writer.WriteString(key + "Agg2", this.aggregateGroup2);
			writer.WriteString(key + "Agg3", this.aggregateGroup3);
			writer.WriteBoolean(key + "IsSetTypeNumber", this.isSetTypeNumber);
			writer.WriteString(key + "TypeNumber", this.typeNumber);
			writer.WriteDouble(key + "ElExtraLength", this.elExtraLength);
			writer.WriteDouble(key + "ElLoadCapacityKW", this.elLoadCapacityKW);
			writer.WriteDouble(key + "ElLoadCapacityVA", this.elLoadCapacityVA);
			writer.WriteBoolean(key + "UseElLoadCapacityW", this.useElLoadCapacityW);
			writer.WriteBoolean(key + "UseElLoadCapacityKVA", this.useElLoadCapacityKVA);
			writer.WriteBoolean(key + "MoveWithWire", this.moveWithWire);
			writer.WriteBoolean(key + "IsAutoOffsetForElectricWire", this.isAutoOffsetForElectricWire);
			writer.WriteDouble(key + "SingleBaseScale", this.singleBaseScale);
			writer.WriteBoolean(key + "AddMark", this.addMark);
			writer.WriteDouble(key + "WidthLocation", this.widthLocation);
			writer.WriteDouble(key + "HeightLocation", this.heightLocation);
			writer.WriteBoolean(key + "IsNoPrint", this.isNoPrint);
			writer.WriteBoolean(key + "IsDiffuserWithBox", this.isDiffuserWithBox);
			writer.WriteBoolean(key + "IsDiffuserMark", this.isDiffuserMark);
			writer.WriteEnum<DesignSymbolItem.AirDirection>(key + "AirDirection", this.airDirection);
			writer.WriteDouble(key + "MarkSize", this.markSize);
			writer.WriteInt32(key + "DrawMark", this.drawMark);
			writer.WriteDouble(key + "Separation", this.separation);
			writer.WriteInt32(key + "LineThickness", this.lineThickness);
			writer.WriteString(key + "LP_H_Name", this.lp_H_Name);
			writer.WriteString(key + "LP_Name1", this.lp_Name1);
			writer.WriteDouble(key + "LP_Flux1", this.lp_Flux1);
			writer.WriteInt32(key + "LP_N1", this.lp_N1);
			writer.WriteDouble(key + "LP_Maint", this.lp_Maint);
			writer.WriteDouble(key + "LP_Lamp_Color", this.lp_Lamp_Color);
			writer.WriteDouble(key + "LP_Wat", this.lp_Wat);
			writer.WriteDouble(key + "LP_Sunpo_D", this.lp_Sunpo_D);
			writer.WriteDouble(key + "LP_Sunpo_W", this.lp_Sunpo_W);
			writer.WriteDouble(key + "LP_Sunpo_H", this.lp_Sunpo_H);
			writer.WriteString(key + "LP_Maker", this.lp_Maker);
			writer.WriteBoolean(key + "LP_ProtectData", this.lp_ProtectData);
			writer.WriteString(key + "LP_Key", this.lp_Key);
			// The presence flag is written before the nested values so that Read knows whether to
			// construct a factor before reading its keys.
			if (this.lp_UtilFactor != null)
			{
				writer.WriteBoolean(key + "LP_UtilExists", true);
				this.lp_UtilFactor.Write(writer, key + "LP_");
			}
			else
			{
				writer.WriteBoolean(key + "LP_UtilExists", false);
			}
			writer.WriteDouble(key + "AttachmentAngle", this.attachmentAngle);
			// A non-null list writes its own entries and count through WriteForConvert. Only the
			// null case writes the -1 sentinel that Read maps back to null.
			if (this.lp_EmergencyLightingData != null)
			{
				this.lp_EmergencyLightingData.WriteForConvert(writer, key + "LP_");
				return;
			}
			writer.WriteInt32(key + "LP_EmergencyLighting.Count", -1);
		}

		/// <summary>
		/// Disposes and clears the field, so Image returns null afterward. The setter relies on
		/// this to release the image it replaces.
		/// </summary>
		public void DeleteImage()
		{
			if (this.image != null)
			{
				this.image.Dispose();
				this.image = null;
			}
		}

		/// <summary>
		/// Maps the two flags to a code: balloon with mark 0, balloon without mark 1, no balloon
		/// with mark 2, no balloon without mark 3.
		/// </summary>
		public void SetDiffuserDrawMark([MarshalAs(UnmanagedType.U1)] bool isBalloon, [MarshalAs(UnmanagedType.U1)] bool isDrawMark)
		{
			if (isBalloon)
			{
				if (isDrawMark)
				{
					this.drawMark = 0;
					return;
				}

				this.drawMark = 1;
				return;
			}
			else
			{
				if (isDrawMark)
				{
					this.drawMark = 2;
					return;
				}
				this.drawMark = 3;
				return;
			}
		}

		/// <summary>
		/// Releases the image only on an explicit Dispose. No finalizer is declared here, so the
		/// false path does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseImage();
			}
		}

		/// <summary>
		/// Suppresses finalization so a subclass finalizer does not run again after an explicit
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unlike DeleteImage, this disposes the image but leaves the field pointing at it, so
		/// Image still returns the disposed object after Dispose.
		/// </summary>
		private void ReleaseImage()
		{
			if (this.image != null)
			{
				this.image.Dispose();
			}
		}

		/// <summary>
		/// Every field below is handled in Copy, Read and Write; a new field needs a line in all
		/// three or it will be lost on clone or save.
		/// </summary>
		private string itemName;
		private string itemID;
		private PartsID refPartsID;
		private PartsID refSymbolID;
		private PartsID refParametricID;
		private SettingsProvider parameters;
		private bool aggregate;
		private Image image;
		private string heightType;
		private Matrix rotateMatrix;
		private string folderFullID;
		private string aggregateGroupKey;
		private string aggregateGroup1;
		private string aggregateGroup2;
		private string aggregateGroup3;
		private bool isSetTypeNumber;
		private string typeNumber;
		private double elExtraLength;
		private double elLoadCapacityKW;
		private double elLoadCapacityVA;
		private bool useElLoadCapacityW;
		private bool useElLoadCapacityKVA;
		private bool moveWithWire;
		private bool isAutoOffsetForElectricWire;
		private double singleBaseScale;
		private bool addMark;
		private double widthLocation;
		private double heightLocation;
		private bool isNoPrint;
		private bool isDiffuserWithBox;
		private bool isDiffuserMark;
		private DesignSymbolItem.AirDirection airDirection;
		private double markSize;
		private int drawMark;
		private double separation;
		private int lineThickness;
		private string lp_H_Name;
		private string lp_Name1;
		private double lp_Flux1;
		private int lp_N1;
		private double lp_Maint;
		private double lp_Lamp_Color;
		private double lp_Wat;
		private double lp_Sunpo_D;
		private double lp_Sunpo_W;
		private double lp_Sunpo_H;
		private string lp_Maker;
		private UtilizationFactor lp_UtilFactor;
		private bool lp_ProtectData;
		private string lp_Key;
		private double attachmentAngle;
		private EmergencyLightingItemList lp_EmergencyLightingData;

		/// <summary>
		/// Read and Write store this through ReadEnum and WriteEnum under the "AirDirection"
		/// suffix. New items start at None, the zero value.
		/// </summary>
		public enum AirDirection
		{
			None,
			WholeAim,
			Top2Direction,
			Bottom2Direction,
			Right2Direction,
			Left2Direction,
			Top1Direction,
			Bottom1Direction,
			Right1Direction,
			Left1Direction
		}
	}
}
