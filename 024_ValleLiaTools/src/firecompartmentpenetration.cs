/*
 * Holds an ordered table of fire-compartment penetration rules and picks the rule that applies to
 * a given penetration. Each FireCompartmentPenetrationItem pairs a TargetInfo, describing what the
 * rule applies to, with a PenetrationInfo, describing the parts, material path, length and damper
 * to use. FireCompartmentPenetrationSettings owns the list and a damper check distance, and reads
 * and writes them through a SettingsProvider under keys of the form
 * "FireCompartmentPenetrationSettings.<index>.<field>". Get scans the list front to back and
 * returns a copy of the first rule whose target matches, so list order sets priority. Clone and
 * Copy build independent item objects, and Equals compares field by field with a tolerance on
 * doubles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// One rule: a target description plus the penetration treatment to apply when a queried target
	/// matches it.
	/// </summary>
	public class FireCompartmentPenetrationItem
	{
		public enum TargetStructures
		{
			Wall = 0,
			Beam,
			Floor,
		}

		public enum TargetKinds
		{
			Pipe = 0,	// 配管
			RefrigerantPipe,	// 冷媒配管
			RectDuct,	// 角型ダクト
			SpiralDuct,	// スパイラルダクト
			CircleDuct,	// 丸型ダクト
			PipeDuct,	// 導風管
			ElRack,	// ケーブルラック
			ElDuct,  // 電線ダクト
			ElLaceway,  // ダクトレール
			ElBusduct, // 母線ダクト
			ElCablePipe,	// 電線管（可とう）
			ElPipe,	// 電線管（固定）

		};
		/// <summary>
		/// ALL must stay 0 and the lowest value, because Get treats any value greater than ALL as a
		/// concrete material to match and anything else as "any material".
		/// </summary>
		public enum TargetMaterials
		{
			ALL = 0,
			Steel,	// 1 鋼管
			StainlessSteel,	// 2 ステンレス鋼管
			Sanitary,	// 3 サニタリー配管
			HardPolyvinylChloride,	// 4 硬質ポリ塩化ビニル管
			FireresistantHardPolyvinylChloride,	// 5 耐火硬質ポリ塩化ビニル管
			FireresistantTwoWall,	//	6 二重構造耐火二層管
			Copper,	//	7 銅管
			Refrigerant,	//	8 内面被覆銅管
			RefrigerantAluminum,	//	9 冷媒配管
			Lead,	//	10 鉛管
			CastIron,	//	11 ダクタイル鋳鉄管
			CrosslinkedPolyethylene,	//	12 架橋ポリエチレン管
			Polybutene,	//	13 ポリブテン管
			Polyethylene,	//	14 ポリエチレン管
			FlexibleHhoses,	//	15 フレキシブルホース
		};

		/// <summary>
		/// In a stored rule, wildcards mean "match anything" in Get: a null CompartmentType, "すべて"
		/// in StructureMaterial or Purpose, zero in FloorThickness or Size, and ALL in
		/// TargetMaterial.
		/// </summary>
		public class TargetInfo
		{
			public FireCompartmentType CompartmentType;	// 用途区画
			public TargetStructures TargetStructure;	// 対象構造
			public string StructureMaterial;	// 材料(壁・床用)
			/// <summary>
			/// In a rule, a minimum thickness checked only when the queried structure is Floor;
			/// zero disables the check.
			/// </summary>
			public double FloorThickness;	// 厚さ
			public TargetKinds TargetKind;	// 対象種類
			public string Purpose;	// 用途
			public TargetMaterials TargetMaterial;
			/// <summary>
			/// In a rule, a minimum size; zero disables the check, otherwise the queried size must
			/// be at least this value.
			/// </summary>
			public double Size;	// サイズ

		}

		public class PenetrationInfo
		{
			/// <summary>
			/// Tuple order is classification, part name, certification number; Load, Save, Copy,
			/// Equals and Get all rely on this order.
			/// </summary>
			public Tuple<string, string, string> Parts;	// 部材名
			public string MaterialPath;	// 機材コード
			public double Length;	// 長さ
			// 防火ダンパー
			public string Damper;	// 防火ダンパー
			public double DamperLength;	// 長さ

		}


		/// <summary>
		/// Both objects are created in the constructor and are never replaced, because the
		/// properties have no setter; callers change a rule by writing through the returned
		/// references.
		/// </summary>
		private TargetInfo target;
		private PenetrationInfo penetration;

		//////////////////////////////////////////////////////////////////////

		public FireCompartmentPenetrationItem()
		{
			target = new TargetInfo();
			penetration = new PenetrationInfo();
		}

		//////////////////////////////////////////////////////////////////////

		// プロパティ

		public TargetInfo Target
		{
			get
			{
				return target;
			}
		}

		public PenetrationInfo Penetration
		{
			get
			{
				return penetration;
			}
		}

		// メソッド

		public void Load(
			SettingsProvider settingsProvider, 
			string key)
		{
			// The default "すべて" has no backslash, so it splits into one piece and leaves
			// CompartmentType null, which is the wildcard.
			string compartmentTypeString = "すべて";
			string[] compartmentTypeStrings = null;
			settingsProvider.GetValue(key + ".CompartmentType", ref compartmentTypeString);
			// The stored form is "<division>\<name>", which splits into exactly two pieces: the
			// division enum name and the type name.
			compartmentTypeStrings = compartmentTypeString.Split('\\');

			FireCompartmentType compartmentType = null;
			// Any piece count other than two leaves compartmentType null, so the rule matches
			// every compartment type.
			if (compartmentTypeStrings.Length == 2) {
				FireCompartmentDivisionType compartmentTypeDivision = StringConvert.ToEnum<FireCompartmentDivisionType>(compartmentTypeStrings[0]);
				string compartmentTypename = compartmentTypeStrings[1];
				compartmentType = new FireCompartmentType(compartmentTypeDivision, compartmentTypename);
			}
			target.CompartmentType = compartmentType;

			// The second argument is the fallback passed to the provider for this field.
			target.TargetStructure = settingsProvider.GetEnum<TargetStructures>(key + ".TargetStructure", TargetStructures.Wall);

			string structureMaterial = "すべて";
			settingsProvider.GetValue(key + ".WallFloorMaterial", ref structureMaterial);
			target.StructureMaterial = structureMaterial;

			double floorThickness = 0.0;
			settingsProvider.GetValue(key + ".FloorThickness", ref floorThickness);
			target.FloorThickness = floorThickness;

			target.TargetKind = settingsProvider.GetEnum<TargetKinds>(key + ".TargetKind", TargetKinds.Pipe);

			string purpose = "すべて";
			settingsProvider.GetValue(key + ".Purpose", ref purpose);
			target.Purpose = purpose;

			target.TargetMaterial = settingsProvider.GetEnum<TargetMaterials>(key + ".TargetMaterial", TargetMaterials.ALL);

			double size = 0.0;
			settingsProvider.GetValue(key + ".Size", ref size);
			target.Size = size;

			// The three parts keys are read in a different order from the tuple; the tuple is
			// built below as classification, part name, certification number.
			string parts = "";
			settingsProvider.GetValue(key + ".Parts", ref parts);

			string partsClassification = "";
			settingsProvider.GetValue(key + ".PartsClassification", ref partsClassification);

			string partsCertificationNumber = "";
			settingsProvider.GetValue(key + ".PartsCertificationNumber", ref partsCertificationNumber);
			penetration.Parts = new Tuple<string, string, string>(partsClassification, parts, partsCertificationNumber);

			string materialPath = "";
			settingsProvider.GetValue(key + ".MaterialPath", ref materialPath);
			penetration.MaterialPath = materialPath;

			double length = 0.0;
			settingsProvider.GetValue(key + ".Length", ref length);
			penetration.Length = length;

			string damper = "";
			settingsProvider.GetValue(key + ".Damper", ref damper);
			penetration.Damper = damper;

			double damperLength = 0.0;
			settingsProvider.GetValue(key + ".DamperLength", ref damperLength);
			penetration.DamperLength = damperLength;

			// GC.KeepAlive only keeps this object reachable up to this point; it does not change
			// any data.
			GC.KeepAlive(this);
		}

		public void Save(
			SettingsProvider settingsProvider, 
			string key)
		{
			FireCompartmentType compartmentType = target.CompartmentType;
			string compartmentTypeString;
			// A null type is written as "すべて", which Load turns back into null, so the wildcard
			// survives a save and reload.
			if (compartmentType == null)
			{
				compartmentTypeString = "すべて";
			}
			else
			{
				// Casting to the enum makes ToString write the enum member name, which Load passes
				// to StringConvert.ToEnum as the first piece.
				string divisionTypeString = ((FireCompartmentDivisionType)compartmentType.Type).ToString();
				string compartmentTypename = compartmentType.Name;
				compartmentTypeString = divisionTypeString + "\\" + compartmentTypename;
			}
			settingsProvider.SetValue(key + ".CompartmentType", compartmentTypeString);

			TargetStructures targetStructure = target.TargetStructure;
			settingsProvider.SetValue(key + ".TargetStructure", targetStructure);

			string structureMaterial = target.StructureMaterial;
			settingsProvider.SetValue(key + ".WallFloorMaterial", structureMaterial);

			double floorThickness = target.FloorThickness;
			settingsProvider.SetValue(key + ".FloorThickness", floorThickness);

			TargetKinds targetKind = target.TargetKind;
			settingsProvider.SetValue(key + ".TargetKind", targetKind);

			string purpose = target.Purpose;
			settingsProvider.SetValue(key + ".Purpose", purpose);

			TargetMaterials targetMaterial = target.TargetMaterial;
			settingsProvider.SetValue(key + ".TargetMaterial", targetMaterial);

			double size = target.Size;
			settingsProvider.SetValue(key + ".Size", size);

			// Parts is null on a newly constructed item until Load or Copy assigns it, so one of
			// them must run before Save, Copy or Equals use the item.
			string partsClassification = penetration.Parts.Item1;
			settingsProvider.SetValue(key + ".PartsClassification", partsClassification);

			string parts = penetration.Parts.Item2;
			settingsProvider.SetValue(key + ".Parts", parts);

			string partsCertificationNumber = penetration.Parts.Item3;
			settingsProvider.SetValue(key + ".PartsCertificationNumber", partsCertificationNumber);

			string materialPath = penetration.MaterialPath;
			settingsProvider.SetValue(key + ".MaterialPath", materialPath);

			double length = penetration.Length;
			settingsProvider.SetValue(key + ".Length", length);

			string damper = penetration.Damper;
			settingsProvider.SetValue(key + ".Damper", damper);

			double damperLength = penetration.DamperLength;
			settingsProvider.SetValue(key + ".DamperLength", damperLength);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a fresh item and fills it with Copy, so the clone has its own TargetInfo and
		/// PenetrationInfo objects.
		/// </summary>
		public FireCompartmentPenetrationItem Clone()
		{
			FireCompartmentPenetrationItem clone = new FireCompartmentPenetrationItem();
			clone.Copy(this);
			return clone;
		}

		public void Copy(FireCompartmentPenetrationItem source)
		{
			// The compartment type is taken from its own Clone method instead of being assigned by
			// reference; string fields can be assigned directly because strings are immutable.
			FireCompartmentType sourceCompartmentType = source.target.CompartmentType;
			if (sourceCompartmentType != null)
			{
				FireCompartmentType compartmentType = sourceCompartmentType.Clone();
				target.CompartmentType = compartmentType;
			}
			target.TargetStructure = source.target.TargetStructure;
			target.StructureMaterial = source.target.StructureMaterial;
			target.FloorThickness = source.target.FloorThickness;
			target.TargetKind = source.target.TargetKind;
			target.Purpose = source.target.Purpose;
			target.TargetMaterial = source.target.TargetMaterial;
			target.Size = source.target.Size;

			// A new tuple is built so that the two items do not share one Parts reference.
			penetration.Parts = new Tuple<string, string, string>(
				source.penetration.Parts.Item1,
				source.penetration.Parts.Item2,
				source.penetration.Parts.Item3);

			penetration.MaterialPath = source.penetration.MaterialPath;

			penetration.Length = source.penetration.Length;

			penetration.Damper = source.penetration.Damper;

			penetration.DamperLength = source.penetration.DamperLength;
		}
		/// <summary>
		/// MarshalAs U1 makes the bool cross to native callers as a single byte; the same attribute
		/// appears on every bool method here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsPipe(TargetKinds targetKind)
		{
			// Only Pipe and RefrigerantPipe count as pipes; the instance overload below applies
			// the same test to the item's own kind.
			return (targetKind == TargetKinds.Pipe || targetKind == TargetKinds.RefrigerantPipe);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPipe()
		{
				if (target.TargetKind == TargetKinds.Pipe || target.TargetKind == TargetKinds.RefrigerantPipe)
				{
						GC.KeepAlive(this);
						return true;
				}

				GC.KeepAlive(this);
				return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsDuct(TargetKinds targetKind)
		{
			// Four duct kinds count: RectDuct, SpiralDuct, CircleDuct and PipeDuct.
			return (targetKind == TargetKinds.RectDuct || targetKind == TargetKinds.SpiralDuct || targetKind == TargetKinds.CircleDuct || targetKind == TargetKinds.PipeDuct);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDuct()
		{
				if (target.TargetKind == TargetKinds.RectDuct || target.TargetKind == TargetKinds.SpiralDuct || target.TargetKind == TargetKinds.CircleDuct || target.TargetKind == TargetKinds.PipeDuct)
				{
						GC.KeepAlive(this);
						return true;
				}

				GC.KeepAlive(this);
				return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsElectric(TargetKinds targetKind)
		{
			// Each of the six El kinds returns true, and every other kind falls through to false.
			switch (targetKind)
			{
			case TargetKinds.ElRack:
				return true;

			case TargetKinds.ElDuct:
				return true;

			case TargetKinds.ElLaceway:
				return true;

			case TargetKinds.ElBusduct:
				return true;

			case TargetKinds.ElCablePipe:
				return true;

			case TargetKinds.ElPipe:
				return true;
			}
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsElectric()
		{
				switch (target.TargetKind)
				{
					case TargetKinds.ElRack:
						GC.KeepAlive(this);
						return true;

					case TargetKinds.ElDuct:
						GC.KeepAlive(this);
						return true;

					case TargetKinds.ElLaceway:
						GC.KeepAlive(this);
						return true;

					case TargetKinds.ElBusduct:
						GC.KeepAlive(this);
						return true;

					case TargetKinds.ElCablePipe:
						GC.KeepAlive(this);
						return true;

					case TargetKinds.ElPipe:
						GC.KeepAlive(this);
						return true;
				}

				GC.KeepAlive(this);
				return false;
		}

		/// <summary>
		/// A null item returns false; otherwise only TargetStructure is compared, and all other
		/// fields are ignored.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSameStructure(FireCompartmentPenetrationItem item)
		{
			if (item == null)
			{
				return false;
			}

			bool bResult = (target.TargetStructure == item.target.TargetStructure);

			GC.KeepAlive(this);
			return bResult;
		}

		/// <summary>
		/// A null item returns false; otherwise only TargetKind is compared.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSameKind(FireCompartmentPenetrationItem item)
		{
			if (item == null)
			{
				return false;
			}

			bool bResult = (target.TargetKind == item.target.TargetKind);

			GC.KeepAlive(this);
			return bResult;
		}

		/// <summary>
		/// Compares every target and penetration field: enums and strings by exact ==, doubles
		/// through Calc.IsNearValue, and the first mismatch returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			FireCompartmentPenetrationItem item = obj as FireCompartmentPenetrationItem;
			// Casting to object makes this a plain reference null check, so no == overload on the
			// item type takes part.
			if ((System.Object)item == null)
			{
				return false;
			}

			FireCompartmentPenetrationItem.TargetInfo thisTarget = target;
			// A null compartment type is equal only to another null, and a non-null one defers to
			// FireCompartmentType.Equals.
			if (thisTarget.CompartmentType == null)
			{
				if (item.target.CompartmentType != null) {
					GC.KeepAlive(this);
					return false;
				}
			}
			else
			{
				FireCompartmentPenetrationItem.TargetInfo compareTarget = item.target;
				if (!thisTarget.CompartmentType.Equals(compareTarget.CompartmentType))
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			FireCompartmentPenetrationItem.TargetInfo compareTarget2 = item.target;
			if (thisTarget.TargetStructure != compareTarget2.TargetStructure)
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.TargetInfo compareTarget3 = item.target;
			if (thisTarget.StructureMaterial != compareTarget3.StructureMaterial)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Floor thickness, size, length and damper length go through Calc.IsNearValue, so
			// doubles that differ by a small amount after a save and reload still count as equal.
			if (!Calc.IsNearValue(target.FloorThickness, item.target.FloorThickness))
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.TargetInfo compareTarget4 = item.target;
			if (thisTarget.TargetKind != compareTarget4.TargetKind)
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.TargetInfo compareTarget6 = item.target;
			if (thisTarget.Purpose != compareTarget6.Purpose)
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.TargetInfo compareTarget7 = item.target;
			if (thisTarget.TargetMaterial != compareTarget7.TargetMaterial)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!Calc.IsNearValue(target.Size, item.target.Size))
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.PenetrationInfo thisPenetration = penetration;
			FireCompartmentPenetrationItem.PenetrationInfo comparePenetration = item.penetration;
			if (thisPenetration.Parts.Item1 != comparePenetration.Parts.Item1)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (thisPenetration.Parts.Item2 != comparePenetration.Parts.Item2)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (thisPenetration.Parts.Item3 != comparePenetration.Parts.Item3)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (penetration.MaterialPath != item.penetration.MaterialPath)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!Calc.IsNearValue(penetration.Length, item.penetration.Length))
			{
				GC.KeepAlive(this);
				return false;
			}

			FireCompartmentPenetrationItem.PenetrationInfo thisPenetration2 = penetration;
			FireCompartmentPenetrationItem.PenetrationInfo comparePenetration2 = item.penetration;
			if (thisPenetration2.Damper != comparePenetration2.Damper)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!Calc.IsNearValue(penetration.DamperLength, item.penetration.DamperLength))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

	};

	/// <summary>
	/// Owns the ordered rule list and the damper check distance, and is the entry point for
	/// persistence and for rule lookup.
	/// </summary>
	public class FireCompartmentPenetrationSettings
	{
		private List<FireCompartmentPenetrationItem> fireCompartmentPenetrationItems;

		/// <summary>
		/// Load sets this to 1000.0 when the provider leaves that initial value unchanged; the
		/// class only stores, copies, persists and compares it.
		/// </summary>
		private double checkDamperDistance;

		//////////////////////////////////////////////////////////////////////

		public FireCompartmentPenetrationSettings()
		{
			fireCompartmentPenetrationItems = new List<FireCompartmentPenetrationItem>();
		}

		//////////////////////////////////////////////////////////////////////

		// プロパティ

		public List<FireCompartmentPenetrationItem> Items
		{
			get
			{
				return fireCompartmentPenetrationItems;
			}
		}

		public double CheckDamperDistance
		{
			get
			{
				return checkDamperDistance;
			}
			set
			{
				checkDamperDistance = value;
			}
		}

		// メソッド

		public void Load(
			SettingsProvider settingsProvider)
		{
			// The list is cleared first, so a Load replaces the rules instead of adding to them.
			fireCompartmentPenetrationItems.Clear();

			int count = 0;
			// Count starts at 0, so if the provider leaves it unchanged the loop adds no items.
			settingsProvider.GetValue("FireCompartmentPenetrationSettings.Count", ref count);
			for (int i = 0; i < count; i++)
			{
				FireCompartmentPenetrationItem fireCompartmentPenetrationItem = new FireCompartmentPenetrationItem();
				// Each item's fields sit under its index; for example, item 2's size is stored at
				// "FireCompartmentPenetrationSettings.2.Size".
				fireCompartmentPenetrationItem.Load(settingsProvider, "FireCompartmentPenetrationSettings." + i.ToString());
				fireCompartmentPenetrationItems.Add(fireCompartmentPenetrationItem);
			}

			double checkDamperDistance = 1000.0;
			settingsProvider.GetValue("FireCompartmentPenetrationSettings.CheckDamperDistance", ref checkDamperDistance);
			this.checkDamperDistance = checkDamperDistance;

			GC.KeepAlive(this);
		}

		public void Save(
			SettingsProvider settingsProvider)
		{
			// This call, made with the whole prefix, comes before Count and the items are written,
			// so any removal it performs cannot erase the new values.
			settingsProvider.RemoveStartsWith("FireCompartmentPenetrationSettings.");

			int count = fireCompartmentPenetrationItems.Count;
			settingsProvider.SetValue("FireCompartmentPenetrationSettings.Count", count);
			// Items are written at indices 0 to Count-1 in list order, which is the order Load
			// rebuilds them in and the priority order Get uses.
			for (int i = 0; i < count; i++)
			{
				FireCompartmentPenetrationItem fireCompartmentPenetrationItem = fireCompartmentPenetrationItems[i];
				settingsProvider.RemoveStartsWith("FireCompartmentPenetrationSettings." + i.ToString());
				fireCompartmentPenetrationItem.Save(settingsProvider, "FireCompartmentPenetrationSettings." + i.ToString());
			}

			settingsProvider.SetValue("FireCompartmentPenetrationSettings.CheckDamperDistance", checkDamperDistance);

			GC.KeepAlive(this);
		}

		public FireCompartmentPenetrationSettings Clone()
		{
			FireCompartmentPenetrationSettings clone = new FireCompartmentPenetrationSettings();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// Replaces this list with per-item copies of the source's items, so later edits to either
		/// settings object do not reach the other; Add, by contrast, stores the caller's own
		/// reference.
		/// </summary>
		public void Copy(FireCompartmentPenetrationSettings source)
		{
			fireCompartmentPenetrationItems.Clear();
			foreach (FireCompartmentPenetrationItem item in source.fireCompartmentPenetrationItems)
			{
				FireCompartmentPenetrationItem clone = new FireCompartmentPenetrationItem();
				clone.Copy(item);
				fireCompartmentPenetrationItems.Add(clone);
			}

			checkDamperDistance = source.checkDamperDistance;
		}

		public void Clear()
		{
			fireCompartmentPenetrationItems.Clear();

			GC.KeepAlive(this);
		}

		public void Add(FireCompartmentPenetrationItem item)
		{
			fireCompartmentPenetrationItems.Add(item);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scans the rules in list order; each rule must pass every filter below, and the first one
		/// that passes wins.
		/// </summary>
		public FireCompartmentPenetrationItem.PenetrationInfo Get(FireCompartmentPenetrationItem.TargetInfo targetInfo)
		{
			foreach (FireCompartmentPenetrationItem settingsItem in fireCompartmentPenetrationItems)
			{
				// A rule with no compartment type matches any queried type; otherwise
				// FireCompartmentType.IsSameType decides.
				if (settingsItem.Target.CompartmentType != null)
				{
					FireCompartmentType compartmentType = targetInfo.CompartmentType;
					if (!settingsItem.Target.CompartmentType.IsSameType(compartmentType))
					{
						continue;
					}
				}

				FireCompartmentPenetrationItem.TargetStructures targetStructure = settingsItem.Target.TargetStructure;
				if (targetStructure != targetInfo.TargetStructure)
				{
					continue;
				}

				// "すべて" in the rule's structure material matches any value; any other value must
				// equal the query exactly.
				string structureMaterial = "すべて";
				if (settingsItem.Target.StructureMaterial != structureMaterial)
				{
					string structureMaterial2 = targetInfo.StructureMaterial;
					if (settingsItem.Target.StructureMaterial != structureMaterial2)
					{
						continue;
					}
				}

				// Example: a rule thickness of 100 matches a queried floor of 150 and skips a
				// floor of 80; walls and beams are never filtered on thickness.
				if (targetInfo.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Floor && (settingsItem.Target.FloorThickness > 0.0) && (settingsItem.Target.FloorThickness > targetInfo.FloorThickness))
				{
					continue;
				}

				FireCompartmentPenetrationItem.TargetKinds targetKind = settingsItem.Target.TargetKind;
				if (targetKind != targetInfo.TargetKind)
				{
					continue;
				}

				// Purpose follows the same "すべて" wildcard rule as structure material.
				string purpose = "すべて";
				if (settingsItem.Target.Purpose != purpose)
				{
					string purpose2 = targetInfo.Purpose;
					if (settingsItem.Target.Purpose != purpose2)
					{
						continue;
					}
				}

				// Only a rule material above ALL is compared, so ALL matches every queried
				// material.
				if (settingsItem.Target.TargetMaterial > FireCompartmentPenetrationItem.TargetMaterials.ALL)
				{
					FireCompartmentPenetrationItem.TargetMaterials targetMaterial = settingsItem.Target.TargetMaterial;
					if (targetMaterial != targetInfo.TargetMaterial)
					{
						continue;
					}
				}

				// Example: a rule size of 50 skips a queried size of 40 and matches 50 or 65; a
				// rule size of 0 matches any size.
				if (settingsItem.Target.Size > 0.0 && (settingsItem.Target.Size > targetInfo.Size))
				{
					continue;
				}

				// Returns a new PenetrationInfo with a new Parts tuple, so the caller can change
				// the result without altering the stored rule.
				FireCompartmentPenetrationItem.PenetrationInfo penetrationInfo = new FireCompartmentPenetrationItem.PenetrationInfo();
				penetrationInfo.Parts = new Tuple<string,string,string>(
					settingsItem.Penetration.Parts.Item1,
					settingsItem.Penetration.Parts.Item2,
					settingsItem.Penetration.Parts.Item3);

				penetrationInfo.MaterialPath = settingsItem.Penetration.MaterialPath;

				penetrationInfo.Length = settingsItem.Penetration.Length;

				penetrationInfo.Damper = settingsItem.Penetration.Damper;

				penetrationInfo.DamperLength = settingsItem.Penetration.DamperLength;

				GC.KeepAlive(this);
				return penetrationInfo;
			}

			// Reached when no rule matches, including when the list is empty.
			return null;
		}

		/// <summary>
		/// Collects the targets of every rule whose structure matches and whose material path
		/// equals the given one exactly; the list is empty if none qualify.
		/// </summary>
		public List<FireCompartmentPenetrationItem.TargetInfo> GetTargetInfos(FireCompartmentPenetrationItem.TargetStructures targetStructure, string materialPath)
		{
			List<FireCompartmentPenetrationItem.TargetInfo> targetInfos = new List<FireCompartmentPenetrationItem.TargetInfo>();
			foreach (FireCompartmentPenetrationItem settingsItem in fireCompartmentPenetrationItems)
			{
				if (settingsItem.Target.TargetStructure != targetStructure)
				{
					continue;
				}
				if (settingsItem.Penetration.MaterialPath != materialPath)
				{
					continue;
				}

				// Each target comes from a cloned item, so edits to the returned TargetInfo
				// objects do not change the stored rules.
				FireCompartmentPenetrationItem clone = new FireCompartmentPenetrationItem();
				clone.Copy(settingsItem);
				targetInfos.Add(clone.Target);
			}

			GC.KeepAlive(this);
			return targetInfos;
		}

		/// <summary>
		/// Settings are equal only when both lists have the same length, items at the same index
		/// are equal in the same order, and the damper distances are near each other.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			FireCompartmentPenetrationSettings settings = obj as FireCompartmentPenetrationSettings;
			if ((System.Object)settings == null)
			{
				return false;
			}

			if (this.fireCompartmentPenetrationItems.Count != settings.fireCompartmentPenetrationItems.Count)
			{
				GC.KeepAlive(this);
				return false;
			}

			for (int i = 0; i < this.fireCompartmentPenetrationItems.Count; i++)
			{
				if (!this.fireCompartmentPenetrationItems[i].Equals(settings.fireCompartmentPenetrationItems[i]))
				{
					return false;
				}
			}

			if (!Calc.IsNearValue(checkDamperDistance, settings.checkDamperDistance))
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
	};
}
