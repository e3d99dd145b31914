/*
 * Keeps the tables that map Revit MEP systems, route types, family types and refrigerant sizes
 * onto this program's purposes, parts subsets and parts, and reads and writes them as one XML
 * file. The constructor resolves fallback purposes and parts subsets from the database and builds
 * name-to-entity dictionaries. Load uses those dictionaries to turn names in the file into IDs,
 * and Save turns IDs back into names through database lookups. Load merges each section into the
 * in-memory tables through the Add methods without overlap, so entries already held are kept. The
 * TryGet methods look up a Revit element's system, route type or family mapping, and for some
 * system and route type categories they fall back to a default mapping built for that category.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms.Controls;

using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;


namespace ValleLia.Commands.RebroLink
{
	/// <summary>
	/// Each table is keyed by a string built from the category and names. System mappings use
	/// 'category|systemName', route types use 'category|Default|typeName', and family mapping lists
	/// use each mapping's MappingBaseKey.
	/// </summary>
	public class RevitMEPMappings
	{
		/// <summary>
		/// Stands in the XML for a family mapping whose TypeName is empty. Save writes it for an
		/// empty name, and Load turns it back into the empty string.
		/// </summary>
		public const string DefaultTypeName = "{default}";

		protected Database database;
		protected LoadPartsCache partsCache;

		/// <summary>
		/// Packed as major &lt;&lt; 8 | minor, so 1.1 is 257 and 2.1 is 513. Load replaces it with
		/// the value from the file, and the loaders compare it against thresholds to decide whether
		/// legacy handling applies.
		/// </summary>
		protected int fileVersion;

		/// <summary>
		/// Fallback purposes and parts subsets used when no explicit system mapping applies. Any of
		/// them may stay null if the database has nothing that matches.
		/// </summary>
		private Purpose undefinedPipePurpose;
		private Purpose undefinedDuctPurpose;
		private PartsSubSet undefinedPipePartsSubSet;
		private PartsSubSet undefinedDuctPartsSubSet;
		private PartsSubSet undefinedRectDuctPartsSubSet;
		private PartsSubSet undefinedCircleDuctPartsSubSet;
		private PartsSubSet undefinedFlexibleDuctPartsSubSet;
		/// <summary>
		/// Name lookups used when reading names from the XML. They are filled only in the
		/// constructor, so purposes or subsets added to the database afterwards are not found by
		/// name.
		/// </summary>
		private Dictionary<String,Purpose> purposeDictionary;
		private Dictionary<String,PartsSubSet> partsSubSetDictionary;

		private Dictionary<String,RevitMEPSystemMapping> systemMappings; 
		private Dictionary<String,RevitMEPRouteTypeMapping> routeTypeMappings; 
		private Dictionary<String,List<RevitMEPFamilyMapping>> familyMappings;
		private RevitMEPRefrigerantSizeMapping revitMEPRefrigerantSizeMapping;

		/// <summary>
		/// Set while loading family mappings when a design-symbol parts ID is not converted.
		/// </summary>
		private bool isWarningDesignSymbolConvert = false;

		public RevitMEPMappings(Database database,LoadPartsCache partsCache)
		{
			// Assumes format 1.1 (257) until Load reads a file.
			fileVersion = (0x01 << 8) | 0x01;

			this.database = database;
			this.partsCache = partsCache;

			systemMappings = new Dictionary<String, RevitMEPSystemMapping>();
			routeTypeMappings = new Dictionary<String,RevitMEPRouteTypeMapping>();
			familyMappings = new Dictionary<String, List<RevitMEPFamilyMapping>>();
			revitMEPRefrigerantSizeMapping = new RevitMEPRefrigerantSizeMapping();


			// Picks the fallback pipe and duct purposes by two fixed PurposeType values. If
			// several purposes share a value, the last one enumerated wins.
			foreach (Purpose purpose in database.FindEntities(typeof(Purpose)))
			{
				if (purpose == null)
					continue;

				if (purpose.PurposeType == "未設定の配管")
					undefinedPipePurpose = purpose;

				if (purpose.PurposeType == "未設定のダクト")
					undefinedDuctPurpose = purpose;
			}
				
			if (undefinedPipePurpose != null)
				undefinedPipePartsSubSet = database.FindEntity(undefinedPipePurpose.SubSetID) as PartsSubSet;

			PartsSubSet subset = null;
			if (undefinedDuctPurpose != null)
				subset = database.FindEntity(undefinedDuctPurpose.SubSetID) as PartsSubSet;

			undefinedDuctPartsSubSet = subset;
			// The duct fallback subset is filed under exactly one shape slot (rectangular,
			// circular or flexible) according to its kind. The other two slots stay null here and
			// are filled from the combo-box defaults below.
			if (subset != null)
			{
				if (subset.IsRectDuct())
					undefinedRectDuctPartsSubSet = undefinedDuctPartsSubSet;

				else if (undefinedDuctPartsSubSet.IsSpiraDuct() || undefinedDuctPartsSubSet.IsPipeDuct() || undefinedDuctPartsSubSet.IsPolygonCardboardDuct())
					undefinedCircleDuctPartsSubSet = undefinedDuctPartsSubSet;

				else if (undefinedDuctPartsSubSet.IsShapeFlexible())
					undefinedFlexibleDuctPartsSubSet = undefinedDuctPartsSubSet;
			}

			// Four throwaway combo boxes, one per shape key, let InitPartsSubSets pick a default
			// subset for each shape. Every entry of selectedSubsetIDs starts at 0, so
			// InitPartsSubSets writes back the ID of whatever each box ends up selecting.
			ObjectTreeComboBox[] subsetComboBoxs = new ObjectTreeComboBox[]
			{
				new ObjectTreeComboBox(), 
				new ObjectTreeComboBox(),
				new ObjectTreeComboBox(),
				new ObjectTreeComboBox()
			};

			string[] typeKeys = new string[] 
			{ 
				"Pipe", 
				"RectDuct",
				"CircleDuct",
				"FlexibleDuct"
			};

			uint[] selectedSubsetIDs = new uint[]
			{
				0,
				0,
				0,
				0
			};

			InitPartsSubSets(database, subsetComboBoxs, typeKeys, selectedSubsetIDs);
			// Index 0 is the pipe box. The generic duct slot and the rectangular slot both take
			// index 1, and the circular and flexible slots take 2 and 3. Only slots still null are
			// filled, and a slot stays null if FindEntity does not return a PartsSubSet.
			if (undefinedPipePartsSubSet == null)
				undefinedPipePartsSubSet = database.FindEntity(selectedSubsetIDs[0]) as PartsSubSet;

			if (undefinedDuctPartsSubSet == null)
				undefinedDuctPartsSubSet = database.FindEntity(selectedSubsetIDs[1]) as PartsSubSet;

			if (undefinedRectDuctPartsSubSet == null)
				undefinedRectDuctPartsSubSet = database.FindEntity(selectedSubsetIDs[1]) as PartsSubSet;

			if (undefinedCircleDuctPartsSubSet == null)
				undefinedCircleDuctPartsSubSet = database.FindEntity(selectedSubsetIDs[2]) as PartsSubSet;

			if (undefinedFlexibleDuctPartsSubSet == null)
				undefinedFlexibleDuctPartsSubSet = database.FindEntity(selectedSubsetIDs[3]) as PartsSubSet;

			// Keyed by Name. When names repeat, the last purpose enumerated overwrites earlier
			// ones, so that is the purpose a name in the XML resolves to.
			purposeDictionary = new Dictionary<String, Purpose>();
			foreach (Purpose purpose in database.FindEntities(typeof(Purpose)))
			{
				if (purpose != null)
					purposeDictionary[purpose.Name] = purpose;
			}

			// Same rule as for purposes: a repeated subset name resolves to the last subset
			// enumerated.
			partsSubSetDictionary = new Dictionary<String, PartsSubSet>();
			foreach (PartsSubSet subSet in database.FindEntities(typeof(PartsSubSet)))
			{
				if (subSet != null)
					partsSubSetDictionary[subSet.Name] = subSet;
			}
		}

		public Database Database
		{
			get { return database; }
		}

		/// <summary>
		/// The dictionaries are returned as held, so changes made by callers act directly on the
		/// tables that Save writes and the TryGet methods read.
		/// </summary>
		public Dictionary<String, RevitMEPSystemMapping> SystemMappings
		{
			get { return systemMappings; }
		}

		public Dictionary<String, RevitMEPRouteTypeMapping> RouteTypeMappings
		{
			get { return routeTypeMappings; }
		}

		public Dictionary<String, List<RevitMEPFamilyMapping>> FamilyMappings
		{
			get { return familyMappings; }
		}

		/// <summary>
		/// May be null when the database has no purpose with the matching PurposeType.
		/// </summary>
		public Purpose UndefinedPipePurpose
		{
			get { return undefinedPipePurpose; }
		}

		public Purpose UndefinedDuctPurpose
		{
			get { return undefinedDuctPurpose; }
		}

		/// <summary>
		/// These may be null when neither the fallback purpose's own subset nor the combo-box
		/// default resolved to a PartsSubSet.
		/// </summary>
		public PartsSubSet UndefinedPipePartsSubSet
		{
			get { return undefinedPipePartsSubSet; }
		}

		public PartsSubSet UndefinedDuctPartsSubSet
		{
			get { return undefinedDuctPartsSubSet; }
		}

		public PartsSubSet UndefinedRectDuctPartsSubSet
		{
			get { return undefinedRectDuctPartsSubSet; }
		}

		public PartsSubSet UndefinedCircleDuctPartsSubSet
		{
			get { return undefinedCircleDuctPartsSubSet; }
		}

		public PartsSubSet UndefinedFlexibleDuctPartsSubSet
		{
			get { return undefinedFlexibleDuctPartsSubSet; }
		}

		public Dictionary<String, Purpose> PurposeDictionary
		{
			get { return purposeDictionary; }
		}

		public Dictionary<String, PartsSubSet> PartsSubSetDictionary
		{
			get { return partsSubSetDictionary; }
		}

		public RevitMEPRefrigerantSizeMapping RevitRefrigerantSizeMapping
		{
			// Replaces the contents rather than the instance. The held mapping is cleared first,
			// and a null value leaves it empty. Items are then copied in order, and an item whose
			// key is already present is skipped, so the first of duplicate keys wins.
			set
			{
				revitMEPRefrigerantSizeMapping.Clear();

				if (value == null)
					return;

				foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> item in value)
				{
					if (!revitMEPRefrigerantSizeMapping.ContainsRefrigerantSizeMapping(item.Item1))
						revitMEPRefrigerantSizeMapping.Add(item);
				}
			}

			get { return revitMEPRefrigerantSizeMapping; }
		}

		/// <summary>
		/// Resolves a purpose name from the XML to its ID through purposeDictionary, returning 0
		/// when the name is not found. A missing attribute arrives here as the empty string, which
		/// resolves only if some purpose has that name.
		/// </summary>
		private uint GetSettingPurposeID(String builtInCategory, String purposeName)
		{
			Purpose purpose = null;
			if (purposeDictionary.TryGetValue(purposeName, out purpose))
				return purpose.ID;

			return 0;
		}

		/// <summary>
		/// Same as GetSettingPurposeID but for parts subsets: uses partsSubSetDictionary and
		/// returns 0 when the name is not found.
		/// </summary>
		private uint GetSettingPartsSubSetID(String routeType, String partsSubSetName)
		{	
			PartsSubSet subset = null;
			if (partsSubSetDictionary.TryGetValue(partsSubSetName, out subset))
				return subset.ID;

			return 0;
		}

		/// <summary>
		/// Reverse of GetSettingPurposeID, used by Save. An ID that does not resolve to a Purpose
		/// is written as an empty name, and on reload that empty name resolves back through
		/// purposeDictionary.
		/// </summary>
		private string GetSettingPurposeName(uint purposeID)
		{
			Purpose purpose = database.FindEntity(purposeID) as Purpose;
			if (purpose != null)
				return purpose.Name;

			return "";
		}

		/// <summary>
		/// Reverse of GetSettingPartsSubSetID for Save. An unresolved ID gives an empty name.
		/// </summary>
		private string GetSettingPartsSubSetName(uint partsSubSetID)
		{
			PartsSubSet subset = database.FindEntity(partsSubSetID) as PartsSubSet;
			if (subset != null)
				return subset.Name;

			return "";
		}

		/// <summary>
		/// Reads every RefrigerantSizeMappings element under root. Each one holds Param elements
		/// keyed by their Name and Value attributes, with GasSize, optional GasSize2 and LiquidSize
		/// children. One entry is added per key not already held, so the first occurrence wins.
		/// </summary>
		private void Load_RefrigerantSizeMappings(XmlElement root)
		{
			XmlDocument doc;

			double gasSize = 0.0;
			double gasSize2 = 0.0;
			double liquidSize = 0.0;

			// For a version below 2.0 (512), such as a file without FileVersion (256) or a 1.1
			// file (257), sizes are read from RevitMEPMappings.xml in the default local data
			// folder instead of the loaded document. If that file or its root cannot be opened,
			// nothing is added.
			if (fileVersion < 512) // Change 2015.2.3
			{
				string path = Application.Directories.DefaultLocalDataFiles + "RevitMEPMappings.xml";
				doc = Xml.OpenXmlDocument(path);
				if (doc == null)
					return;

				root = doc.DocumentElement;
				if (root == null)
					return;
			}

			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement xmlKindElement = node as XmlElement;
				if (xmlKindElement == null)
					continue;

				if (xmlKindElement.Name != "RefrigerantSizeMappings")
					continue;

				foreach (XmlNode node1 in xmlKindElement.ChildNodes)
				{
					XmlElement xmlCategoryElement = node1 as XmlElement;

					if (xmlCategoryElement != null && xmlCategoryElement.Name == "Param")
					{
						string name = xmlCategoryElement.GetAttribute("Name");
						string value = xmlCategoryElement.GetAttribute("Value");

						RevitMEPRefrigerantSizeKey refrigerantSizeKay = new RevitMEPRefrigerantSizeKey(name, value);
						if (revitMEPRefrigerantSizeMapping.ContainsRefrigerantSizeMapping(refrigerantSizeKay))
							continue;

						foreach (XmlNode propertyNode in node1.ChildNodes)
						{
							XmlElement propertiesElement = propertyNode as XmlElement;
							if (propertiesElement == null)
								continue;

							if (propertiesElement.Name == "GasSize")
								gasSize = StringConvert.ToDouble(propertiesElement.InnerText);

							else if (propertiesElement.Name == "GasSize2")
								gasSize2 = StringConvert.ToDouble(propertiesElement.InnerText);

							else if (propertiesElement.Name == "LiquidSize")
								liquidSize = StringConvert.ToDouble(propertiesElement.InnerText);

						}

						RevitMEPRefrigerantSizeValue value1 = null;
						// ChildNodes counts every child node of the Param element. Three or more
						// select the triple value that carries GasSize2; fewer select the pair.
						if (node1.ChildNodes.Count > 2 /* HasGasSize2 */)
							value1 = new RefrigerantTripleSizeValue(gasSize, gasSize2, liquidSize);
						else
							value1 = new RefrigerantPairSizeValue(gasSize, liquidSize); 

						revitMEPRefrigerantSizeMapping.Add(new Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue>(refrigerantSizeKay, value1));
					}
				}
			}
		}

		/// <summary>
		/// Reads Category elements, and for each child element of a piping or duct category builds
		/// a system mapping with its purpose and subset names resolved to IDs. Other categories are
		/// ignored. Each mapping is added without overlap, so a later duplicate name is dropped
		/// unless the held entry's purpose no longer exists.
		/// </summary>
		private void Load_SystemMappings(XmlElement xmlKindElement)
		{
			foreach (XmlNode node in xmlKindElement.ChildNodes)
			{
				XmlElement xmlCategoryElement = node as XmlElement;
				if (xmlCategoryElement == null)
					continue;

				if (xmlCategoryElement.Name == "Category")
				{
					string categoryName = xmlCategoryElement.GetAttribute("BuiltInCategory");

					// The names of child elements are not checked here; Save writes them as
					// System.
					foreach (XmlNode node1 in xmlCategoryElement.ChildNodes)
					{
						XmlElement systemElement = node1 as XmlElement;
						if (systemElement == null)
							continue;

						String name = systemElement.GetAttribute("Name");
						string purposeName = systemElement.GetAttribute("PurposeName");
						uint purposeID = GetSettingPurposeID(categoryName, purposeName);

						// Piping systems carry one subset, for pipes. Duct systems carry one each
						// for rectangular, circular and flexible ducts, resolved from three
						// separate attributes.
						if (categoryName == "OST_PipingSystem")
						{
							string partsSubSetName = systemElement.GetAttribute("PipePartsSubSetName");

							RevitMEPPipingSystemMapping mapping = new RevitMEPPipingSystemMapping();
							mapping.BuiltInCategory = categoryName;
							mapping.SystemName = name;
							mapping.PurposeID = purposeID;
							mapping.PipePartsSubSetID = GetSettingPartsSubSetID("Pipe", partsSubSetName);
							AddSystemMappingInfo(mapping);
						}
						else if (categoryName == "OST_DuctSystem")
						{
							string rectDuctPartsSubSetName = systemElement.GetAttribute("RectDuctPartsSubSetName");
							string circleDuctPartsSubSetName = systemElement.GetAttribute("CircleDuctPartsSubSetName");
							string flexibleDuctPartsSubSetName = systemElement.GetAttribute("FlexibleDuctPartsSubSetName");

							RevitMEPDuctSystemMapping mapping = new RevitMEPDuctSystemMapping();
							mapping.BuiltInCategory = categoryName;
							mapping.SystemName = name;
							mapping.PurposeID = purposeID;
							mapping.RectDuctPartsSubSetID = GetSettingPartsSubSetID("RectDuct", rectDuctPartsSubSetName);
							mapping.CircleDuctPartsSubSetID = GetSettingPartsSubSetID("CircleDuct", circleDuctPartsSubSetName);
							mapping.FlexibleDuctPartsSubSetID = GetSettingPartsSubSetID("FlexibleDuct", flexibleDuctPartsSubSetName);
							AddSystemMappingInfo(mapping);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads only cable tray categories. Each child element becomes a route type mapping, with
		/// PartsType parsed by StringConvert.ToEnum from the PartsType attribute. Mappings are
		/// added without overlap, so the first of duplicate type names wins.
		/// </summary>
		private void Load_RouteTypeMappings(XmlElement xmlKindElement)
		{
			foreach (XmlNode node in xmlKindElement.ChildNodes)
			{
				XmlElement xmlCategoryElement = node as XmlElement;
				if (xmlCategoryElement == null)
					continue;

				if (xmlCategoryElement.Name == "Category")
				{
					string categoryName = xmlCategoryElement.GetAttribute("BuiltInCategory");

					if (categoryName == RevitEnum.BuiltInCategory.OST_CableTray.ToString())
					{
						foreach (XmlNode node1 in xmlCategoryElement.ChildNodes)
						{
							XmlElement routeElement = node1 as XmlElement;
							if (routeElement == null)
								continue;

							String typeName = routeElement.GetAttribute("Name");
							RevitMEPCableTrayRouteTypeMapping.RebroPartsType partsType = StringConvert.ToEnum<RevitMEPCableTrayRouteTypeMapping.RebroPartsType>(routeElement.GetAttribute("PartsType"));

							RevitMEPCableTrayRouteTypeMapping mapping = new RevitMEPCableTrayRouteTypeMapping();
							mapping.BuiltInCategory = categoryName;
							mapping.TypeName = typeName;
							mapping.PartsType = partsType;
							AddRouteTypeMappingInfo(mapping);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewrites one legacy parameter name, and sometimes its value, into the current form in
		/// place through the ref arguments. It acts only when the loaded file is older than 1.1
		/// (257), which includes a file without FileVersion, and only for parts whose original
		/// sheet ID starts with one of the two sheet prefixes. In every other case both strings are
		/// left unchanged.
		/// </summary>
		private void Load_FamilyMappings_ConvertParameter(string stringPartsID, ref string parameterName, ref string parameterValue)
		{
			if (fileVersion < ((0x01 << 8) | 0x01))
			{
				PartsID partsID = new PartsID(stringPartsID);

				// Names shared by these sheets are tried first. The sheet-specific blocks are
				// reached only when none of the shared names match, and every new name is the
				// 'Parametric.' prefix followed by a title.
				if (partsID.SheetID_Original.StartsWith("2-02-01-04") || partsID.SheetID_Original.StartsWith("2-02-01-05"))
				{
					// Change 2013.6.28
					string parameterTitle = "Parametric.";
					// Set for the legacy flags whose replacement parameter holds the opposite
					// boolean, so the value is flipped after renaming.
					bool invertValue = false;

					if (parameterName == "PithManual")
					{
						parameterName = parameterTitle + "給排の自動取得";
						invertValue = true;
					}
					else if (parameterName == "SizeManual")
					{
						parameterName = parameterTitle + "サイズの自動取得";
						invertValue = true;
					}
					else if (parameterName == "BoxSizeManual")
					{
						parameterName = parameterTitle + "ボックスサイズの自動取得";
						invertValue = true;
					}
					else if (parameterName == "BoxLevelManual")
					{
						parameterName = parameterTitle + "ボックス位置の自動取得";
						invertValue = true;
					}
					else if (parameterName == "PithType")
					{
						// PithType values are replaced by fixed replacement values. An
						// unrecognised value is kept as it is, but the name is still renamed.
						parameterTitle = parameterTitle + "給排";
						if (parameterValue == "Output")
						{
							parameterValue = "吹出口";
							parameterName = parameterTitle;
						}
						else if (parameterValue == "ExhaustOutput")
						{
							parameterValue = "吹出口(外気)";
							parameterName = parameterTitle;
						}
						else if (parameterValue == "Input")
						{
							parameterValue = "吸込口";
							parameterName = parameterTitle;
						}
						else if (parameterValue == "DoubleLine")
						{
							parameterValue = "排煙口(二重線)";
							parameterName = parameterTitle;
						}
						else if (parameterValue == "PaintFill")
						{
							parameterValue = "排煙口(塗潰し)";
							parameterName = parameterTitle;
						}
						else
							parameterName = parameterTitle;
					}
					else if (parameterName == "PartsSubSetCode")
						parameterName = parameterTitle + "略号";

					else if (parameterName == "BoxEnabled")
						parameterName = parameterTitle + "ボックスの有無";

					else if (parameterName == "BoxWidthSize")
						parameterName = parameterTitle + "BW(幅)";

					else if (parameterName == "BoxHeightSize")
						parameterName = parameterTitle + "BL(長さ)";

					else if (parameterName == "BoxDepthSize")
						parameterName = parameterTitle + "BH(厚み)";

					else if (parameterName == "BoxLevelHeight")
						parameterName = parameterTitle + "LH(高さ)";

					else if (parameterName == "InsulationType")
						parameterName = parameterTitle + "外貼り保温";

					else if (parameterName == "InsulationThickness")
						parameterName = parameterTitle + "保温厚";

					else if (partsID.SheetID_Original == "2-02-01-05-003")
					{
						if (parameterName == "WidthSize")
							parameterTitle = parameterTitle + "W(横)";

						else if (parameterName == "HeightSize")
							parameterTitle = parameterTitle + "H(縦)";

						// In this sheet block and the ones that follow, a name not listed leaves
						// parameterTitle as the bare prefix, so parameterName becomes just
						// 'Parametric.'.
						parameterName = parameterTitle;
					}
					else if (partsID.SheetID_Original == "2-02-01-05-004")
					{
						if (parameterName == "WidthSize")
							parameterTitle = parameterTitle + "W(幅)";

						else if (parameterName == "HeightSize")
							parameterTitle = parameterTitle + "L(長さ)";

						parameterName = parameterTitle;
					}
					else if (partsID.SheetID_Original == "2-02-01-05-017")
					{
						if (parameterName == "WidthSize1")
							parameterTitle = parameterTitle + "W(幅)";

						else if (parameterName == "HeightSize1")
							parameterTitle = parameterTitle + "H(高さ)";

						else if (parameterName == "Depth")
							parameterTitle = parameterTitle + "D(厚み)";

						else if (parameterName == "Length")
							parameterTitle = parameterTitle + "L(カット部の高さ)";

						else if (parameterName == "WidthSize2")
							parameterTitle = parameterTitle + "W2(外枠の幅)";

						else if (parameterName == "HeightSize2")
							parameterTitle = parameterTitle + "H2(外枠の高さ)";

						parameterName = parameterTitle;
					}
					else if (partsID.SheetID_Original == "2-02-01-05-005")
					{
						if (parameterName == "WidthSize")
							parameterTitle = parameterTitle + "W(幅)";

						else if (parameterName == "HeightSize")
							parameterTitle = parameterTitle + "H(高さ)";

						parameterName = parameterTitle;
					}
					else if (partsID.SheetID_Original == "2-02-01-05-006")
					{
						// Here WidthSize sets the name directly, while HeightSize and any other
						// name go through parameterTitle; the resulting form is the same.
						if (parameterName == "WidthSize")
							parameterName = parameterTitle + "W(横)";
						else
						{
							if (parameterName == "HeightSize")
								parameterTitle = parameterTitle + "H(縦)";

							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-05-016")
					{
						if (parameterName == "WidthSize")
							parameterName = parameterTitle + "W(横)";

						else if (parameterName == "HeightSize")
							parameterName = parameterTitle + "H(縦)";

						else if (parameterName == "DepthSize")
							parameterName = parameterTitle + "D(厚み)";

						else if (parameterName == "Taper")
							parameterName = parameterTitle + "テーパ型";

						else if (parameterName == "W2")
							parameterName = parameterTitle + "W2(横)";

						else if (parameterName == "H2")
							parameterName = parameterTitle + "H2(縦)";

						else if (parameterName == "L1")
							parameterName = parameterTitle + "L1(長さ)";

						else if (parameterName == "L2")
							parameterName = parameterTitle + "L2(長さ)";

						else if (parameterName == "OffsetX")
							parameterName = parameterTitle + "X(振り幅)";

						else if (parameterName == "OffsetY")
							parameterName = parameterTitle + "Y(振り幅)";

						else
						{
							// The values Center, Left and Right are replaced by fixed values, and
							// any other value is kept. The name becomes the alignment title either
							// way, because the final assignment runs after the value checks.
							if (parameterName == "ArrangeHorizon" || parameterName == "ArrangeVertical")
							{
								if (parameterName == "ArrangeHorizon")
									parameterTitle = parameterTitle + "揃え(横)";
								else
									parameterTitle = parameterTitle + "揃え(縦)";

								if (parameterValue == "Center")
								{
									parameterValue = "中心";
									parameterName = parameterTitle;
								}
								else if (parameterValue == "Left")
								{
									parameterValue = "左端";
									parameterName = parameterTitle;
								}
								else if (parameterValue == "Right")
								{
									parameterValue = "右端";
									parameterName = parameterTitle;
								}
							}
							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-04-001" || partsID.SheetID_Original == "2-02-01-04-008")
					{
						if (parameterName == "WidthSize")
							parameterName = parameterTitle + "L(長さ)";

						else if  (parameterName == "HeightSize")
							parameterName = parameterTitle + "W(幅)";

						else
						{
							if (parameterName == "DepthSize")
								parameterTitle = parameterTitle + "H(厚み)";

							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-04-002")
					{
						if (parameterName == "CurvatureInside")
							parameterName = parameterTitle + "RI(内半径)";

						else if (parameterName == "SilentElbowType")
						{
							parameterTitle = parameterTitle + "曲がり形状";
							
							// The stored elbow value is looked up in the ValueLists_JP list named
							// SilentElbowType. When get_NameOfValue returns a non-empty name the
							// value is replaced by it; otherwise the value is kept.
							string name = "SilentElbowType";
							ValueList elbowTypeList = Application.ValueLists_JP[name];

							if (elbowTypeList != null)
							{
								string elbowTypeName = elbowTypeList.get_NameOfValue(parameterValue);
								if (!string.IsNullOrEmpty(elbowTypeName))
									parameterValue = elbowTypeName;
							}

							parameterName = parameterTitle;
						}

						else if ( parameterName == "SilentElbowOffset")
							parameterName = parameterTitle + "L(長さ)";

						else
						{
							if (parameterName == "InsulationThickness")
								parameterTitle = parameterTitle + "保温厚";

							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-04-003")
					{
						if (parameterName == "UsersCode")
							parameterName = parameterTitle + "名称";

						else if (parameterName == "DisplayType")
						{
							parameterTitle = parameterTitle + "ダンパーの種類";

							// Same lookup as the elbow type above, using the DamperType list.
							string name = "DamperType";
							ValueList damperTypeList = Application.ValueLists_JP[name];

							if (damperTypeList != null)
							{
								string damperTypeName = damperTypeList.get_NameOfValue(parameterValue);
								if (!string.IsNullOrEmpty(damperTypeName))
									parameterValue = damperTypeName;
							}

							parameterName = parameterTitle;
						}

						else
						{
							if (parameterName == "Lines")
								parameterTitle = parameterTitle + "羽の表示";

							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-04-004" || partsID.SheetID_Original == "2-02-01-04-005")
					{
						if (parameterName == "Width")
							parameterName = parameterTitle + "BW(幅)";

						else
						{
							if (parameterName == "Thickness")
								parameterTitle = parameterTitle + "BH(厚み)";

							parameterName = parameterTitle;
						}
					}
					else if (partsID.SheetID_Original == "2-02-01-04-010")
					{
						// Another flag whose value is inverted at the end, like the shared flags
						// above.
						if (parameterName == "DuctSizeManual")
						{
							parameterName = parameterTitle + "ダクトサイズの自動取得";
							invertValue = true;
						}
						
						else if (parameterName == "Duct_W")
							parameterName = parameterTitle + "W1(幅)";

						else if (parameterName == "Duct_H")
							parameterName = parameterTitle + "H1(厚み)";

						else if (parameterName == "HeightSize")
							parameterName = parameterTitle + "W2(幅)";

						else if (parameterName == "DepthSize")
							parameterName = parameterTitle + "H2(厚み)";

						else if (parameterName == "WidthSize2")
							parameterName = parameterTitle + "L2(長さ)";

						else if (parameterName == "WidthSize")
							parameterName = parameterTitle + "L(長さ)";

						else if (parameterName == "OffsetY")
							parameterName = parameterTitle + "Y(振り幅)";

						else if (parameterName == "OffsetZ")
							parameterName = parameterTitle + "Z(高さ)";

						else
						{
							if (parameterName == "ArrangePlane")
							{
								parameterTitle = parameterTitle + "揃え(横)";

								if (parameterValue == "Center")
								{
									parameterValue = "中心";
									parameterName = parameterTitle;
								}
								else if (parameterValue == "Left")
								{
									parameterValue = "左";
									parameterName = parameterTitle;
								}
								else if (parameterValue == "Right")
								{
									parameterValue = "右";
									parameterName = parameterTitle;
								}
							}
							parameterName = parameterTitle;
						}
					}
					else
						parameterName = parameterTitle;

					// Inversion goes through StringConvert.ToBoolean and bool.ToString, so 'True'
					// becomes 'False' and the written value is always either 'True' or 'False'.
					if (invertValue)
					{
						bool value = ! StringConvert.ToBoolean(parameterValue);
						parameterValue = value.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Walks Category, Family, Type, Parts and Parameter elements and builds one
		/// RevitMEPFamilyMapping per Type, copying the category, family name and Mirrored flag from
		/// its ancestors. Mappings are added without overlap, so a Type whose mapping key equals
		/// one already held is dropped.
		/// </summary>
		private void Load_FamilyMappings(XmlElement xmlKindElement)
		{
			foreach (XmlNode node in xmlKindElement.ChildNodes)
			{
				XmlElement xmlCategoryElement = node as XmlElement;
				if (xmlCategoryElement == null)
					continue;

				if (xmlCategoryElement.Name == "Category")
				{
					string categoryName = xmlCategoryElement.GetAttribute("BuiltInCategory");

					foreach (XmlNode node1 in xmlCategoryElement.ChildNodes)
					{
						XmlElement familyElement = node1 as XmlElement;
						if (familyElement == null)
							continue;

						if (familyElement.Name == "Family")
						{
							String familyName = familyElement.GetAttribute("Name");
							string strMirrored = familyElement.GetAttribute("Mirrored");
							bool mirrored = false;
							// A missing or empty Mirrored attribute means the family is not
							// mirrored.
							if (!string.IsNullOrEmpty(strMirrored))
								mirrored = StringConvert.ToBoolean(strMirrored);

							foreach (XmlNode node2 in node1.ChildNodes)
							{
								XmlElement typeElement = node2 as XmlElement;
								if (typeElement == null)
									continue;

								if (typeElement.Name == "Type")
								{
									RevitMEPFamilyMapping mapping = new RevitMEPFamilyMapping(database, partsCache);
									mapping.BuiltInCategory = categoryName;
									mapping.FamilyName = familyName;
									mapping.Mirrored = mirrored;

									String typeName = typeElement.GetAttribute("Name");
									mapping.TypeName = typeName;
									// {default} in the file stands for an empty type name, which
									// is how Save writes one.
									if (typeName == DefaultTypeName)
										mapping.TypeName = "";

									// PropertyKeys is a '|'-separated list of key:value pairs
									// split at the first colon. For example,
									// 'Size:100|Shape:Round:X' yields Size=100 and
									// Shape='Round:X'. A piece without a colon is skipped, and a
									// later duplicate key overwrites an earlier one.
									String propertyKeys = typeElement.GetAttribute("PropertyKeys");
									if (!string.IsNullOrEmpty(propertyKeys))
									{
										string[] keyArray = propertyKeys.Split(new char[] { '|' });
										for (int i = 0; i < keyArray.Length; i++)
										{
											string keys = (string)keyArray[i];
											int separatorIndex = keys.IndexOf(':');
											if (separatorIndex >= 0)
												mapping.PropertyKeys[keys.Substring(0, separatorIndex)] = keys.Substring(separatorIndex + 1);
										}
									}

									foreach (XmlNode node3 in typeElement.ChildNodes)
									{
										XmlElement propertiesElement = node3 as XmlElement;
										if (propertiesElement == null)
											continue;

										if (propertiesElement.Name == "Parts")
										{
											// If several Parts elements are present, only the last
											// one's PartsID is kept, while parameters from all of
											// them accumulate in one dictionary.
											mapping.PartsID = propertiesElement.GetAttribute("PartsID");

											string parameterName = null;
											string parameterValue = null;

											foreach (XmlNode node4 in propertiesElement.ChildNodes)
											{
												XmlElement propertyElement = node4 as XmlElement;
												if (propertyElement == null)
													continue;

												if (propertyElement.Name == "Parameter")
												{
													parameterName = propertyElement.GetAttribute("Name");

													// A Parameter without a name is skipped. A missing
													// Value attribute gives the empty string.
													if (string.IsNullOrEmpty(parameterName))
														continue;

													parameterValue = propertyElement.GetAttribute("Value");

													// Conversion runs with the PartsID as read from
													// Parts, before any PartsIDType conversion below.
													// The converted name becomes the dictionary key, so
													// two legacy names that convert to the same name
													// keep the later value.
													Load_FamilyMappings_ConvertParameter(mapping.PartsID, ref parameterName, ref parameterValue);

													mapping.Parameters[parameterName] = parameterValue;
												}
											}
										}
									}

									// GetAttribute returns an empty string for a missing
									// attribute, so PartsCode ends up empty rather than null.
									string partsCode = typeElement.GetAttribute("PartsCode");
									mapping.PartsCode = partsCode;
									if (partsCode == null)
										mapping.PartsCode = "";

									// The older single PartsRevise attribute sets both flags. The
									// separate ReviseAngle and RevisePoint attributes then
									// override it, and a missing attribute keeps the value
									// from PartsRevise, or false when neither is present.
									if (!string.IsNullOrEmpty(typeElement.GetAttribute("PartsRevise")))
									{
										mapping.ReviseAngle = StringConvert.ToBoolean(typeElement.GetAttribute("PartsRevise"));
										mapping.RevisePoint = StringConvert.ToBoolean(typeElement.GetAttribute("PartsRevise"));
									}
									else
									{
										mapping.ReviseAngle = false;
										mapping.RevisePoint = false;
									}

									if (!string.IsNullOrEmpty(typeElement.GetAttribute("ReviseAngle")))
										mapping.ReviseAngle = StringConvert.ToBoolean(typeElement.GetAttribute("ReviseAngle"));
									else if (string.IsNullOrEmpty(typeElement.GetAttribute("PartsRevise")))
										mapping.ReviseAngle = false;

									if (!string.IsNullOrEmpty(typeElement.GetAttribute("RevisePoint")))
										mapping.RevisePoint = StringConvert.ToBoolean(typeElement.GetAttribute("RevisePoint"));
									else if (string.IsNullOrEmpty(typeElement.GetAttribute("PartsRevise")))
										mapping.RevisePoint = false;

									// UseRGF defaults to false when the attribute is absent.
									// RemoveRGFFamilyMappingInfos later drops the mappings that
									// have it set.
									string value = typeElement.GetAttribute("UseRGF");
									if (!string.IsNullOrEmpty(value))
										mapping.UseRGF = StringConvert.ToBoolean(value);
									else
										mapping.UseRGF = false;

									// For built-in design symbols, the PartsID is replaced by one
									// built from the sheet ID found in the application's
									// conversion table, with fixed folder and item parts. When no
									// entry is found, or for user-local and user-shared symbols,
									// the PartsID stays as read and the warning flag is set.
									string stringPartsIDType = typeElement.GetAttribute("PartsIDType");
									if (!string.IsNullOrEmpty(stringPartsIDType))
									{
										if (stringPartsIDType == "DesignSymbol" || stringPartsIDType == "ElectricDesignSymbol")
										{
											DesignSymbolConvertTable.SheetItem settingSheetItem = Application.DesignSymbolConvertTable.GetSheetIDByItemKey(mapping.PartsID);
											if (settingSheetItem != null)
												mapping.PartsID = new PartsID(settingSheetItem.SheetID, "Folder", "Item").FullID;
											else
											{
												// Add 2015.3.9 Warning of Convert DesignSymbol or ElectricDesignSymbol
												isWarningDesignSymbolConvert = true;
											}
										}
										else if (stringPartsIDType == "DesignSymbolUserLocal"
											|| stringPartsIDType == "DesignSymbolUserSharing"
											|| stringPartsIDType == "ElectricDesignSymbolUserLocal"
											|| stringPartsIDType == "ElectricDesignSymbolUserSharing")
										{
											// Add 2015.6.4 Warning of Convert DesignSymbolUser or ElectricDesignSymbolUser
											isWarningDesignSymbolConvert = true;
										}
									}

									AddFamilyMappingInfo(mapping, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a mappings file into the current tables. It returns false only when the document
		/// or its root cannot be opened, and true otherwise, even if no section was found. Existing
		/// entries are not cleared, so loading merges and entries already held win over the file's.
		/// </summary>
		public bool Load(String filename)
		{
			XmlDocument doc = Xml.OpenXmlDocument(filename);
			if (doc == null)
				return false;

			XmlElement root = doc.DocumentElement;
			if (root == null)
				return false;

			// Without a FileVersion element the file counts as 1.0 (256), which is below every
			// threshold the loaders test.
			fileVersion = 0x100;

			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;

				// '2.1' becomes (2 << 8) | 1 = 513, with each part masked to its low eight bits.
				// The version is read in a full first pass so the section loaders below, which
				// depend on fileVersion, see the right value even when FileVersion comes after the
				// sections.
				if (element.Name == "FileVersion")
				{
					string[] numbers = element.InnerText.Split(new char[] { '.' });

					uint value1 = (StringConvert.ToUInt32(numbers[0]) & 0xff) << 8;
					fileVersion = (int)(StringConvert.ToUInt32(numbers[1]) & 0xff) | (int)value1;
				}
			}

			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;

				if (element.Name == "SystemMappings")
					Load_SystemMappings(element);

				else if (element.Name == "RouteTypeMappings")
					Load_RouteTypeMappings(element);

				else if (element.Name == "FamilyMappings")
					Load_FamilyMappings(element);
			}

			// Runs after the section pass. It reads from root itself for 2.0 and later files, or
			// from the default data file for older ones.
			Load_RefrigerantSizeMappings(root);

			return true;
		}

		/// <summary>
		/// Writes all four tables to a new document and saves it. Returns false if the document or
		/// root cannot be created or the save throws. The written FileVersion is always 2.1, so a
		/// reloaded file skips the legacy parameter conversion and takes its refrigerant sizes from
		/// itself.
		/// </summary>
		public bool Save(String filename)
		{
			// Create Element 2013.4.19
			XmlElement root;
			XmlDocument doc = Xml.CreateXmlDocument();
			if (doc == null)
			{
				return false;
			}

			root = doc.DocumentElement;
			if (root == null)
			{
				return false;
			}

			XmlElement fileVersionElement = doc.CreateElement("FileVersion", root.NamespaceURI);
			if (fileVersionElement != null)
			{
				fileVersionElement.InnerText = "2.1";

				root.AppendChild(fileVersionElement);
			}

			XmlElement systemMappingsElement = doc.CreateElement("SystemMappings", root.NamespaceURI);
			if (systemMappingsElement != null)
				root.AppendChild(systemMappingsElement);

			// One Category element per BuiltInCategory is created on first use and collects the
			// System elements of every mapping in that category.
			Dictionary<String, XmlElement> categorySystestemElment = new Dictionary<string, XmlElement>();

			foreach (RevitMEPSystemMapping mapping in systemMappings.Values)
			{
				XmlElement categorySystemsElement = null;

				if (!categorySystestemElment.TryGetValue(mapping.BuiltInCategory, out categorySystemsElement))
				{
					categorySystemsElement = doc.CreateElement("Category", root.NamespaceURI);
					categorySystemsElement.SetAttribute("BuiltInCategory", mapping.BuiltInCategory);
					categorySystestemElment[mapping.BuiltInCategory] = categorySystemsElement;
					systemMappingsElement.AppendChild(categorySystemsElement);
				}

				if (categorySystemsElement != null)
				{
					XmlElement systemElement = doc.CreateElement("System", root.NamespaceURI);
					systemElement.SetAttribute("Name", mapping.SystemName);
					// IDs are written as names, which Load resolves back to IDs through the name
					// dictionaries.
					systemElement.SetAttribute("PurposeName", GetSettingPurposeName(mapping.PurposeID));
	
					// Only piping and duct mappings get subset attributes. Any other mapping type
					// is written with its name and purpose only.
					if (typeof(RevitMEPPipingSystemMapping).IsInstanceOfType(mapping))
					{
						RevitMEPPipingSystemMapping mapping1 = (RevitMEPPipingSystemMapping)mapping;
						systemElement.SetAttribute("PipePartsSubSetName", GetSettingPartsSubSetName(mapping1.PipePartsSubSetID));
					}
					else if (typeof(RevitMEPDuctSystemMapping).IsInstanceOfType(mapping))
					{
						RevitMEPDuctSystemMapping mapping1 = (RevitMEPDuctSystemMapping)mapping;
						systemElement.SetAttribute("RectDuctPartsSubSetName", GetSettingPartsSubSetName(mapping1.RectDuctPartsSubSetID));
						systemElement.SetAttribute("CircleDuctPartsSubSetName", GetSettingPartsSubSetName(mapping1.CircleDuctPartsSubSetID));
						systemElement.SetAttribute("FlexibleDuctPartsSubSetName", GetSettingPartsSubSetName(mapping1.FlexibleDuctPartsSubSetID));
					}
					categorySystemsElement.AppendChild(systemElement);
				}
			}

			XmlElement routeTypeMappingsElement = doc.CreateElement("RouteTypeMappings", root.NamespaceURI);
			if (routeTypeMappingsElement != null)
				root.AppendChild(routeTypeMappingsElement);

			Dictionary<String, XmlElement> categoryTypeElment = new Dictionary<string, XmlElement>();

			foreach (RevitMEPRouteTypeMapping mapping in routeTypeMappings.Values)
			{
				XmlElement categoryTypeElement = null;
				if (!categoryTypeElment.TryGetValue(mapping.BuiltInCategory, out categoryTypeElement))
				{
					categoryTypeElement = doc.CreateElement("Category", root.NamespaceURI);
					categoryTypeElement.SetAttribute("BuiltInCategory", mapping.BuiltInCategory);
					categoryTypeElment[mapping.BuiltInCategory] = categoryTypeElement;
					routeTypeMappingsElement.AppendChild(categoryTypeElement);
				}

				if (categoryTypeElement != null)
				{
					XmlElement routeType = doc.CreateElement("RouteType", root.NamespaceURI);
					routeType.SetAttribute("Name", mapping.TypeName);

					if (typeof(RevitMEPCableTrayRouteTypeMapping).IsInstanceOfType(mapping))
					{
						RevitMEPCableTrayRouteTypeMapping mapping1 = (RevitMEPCableTrayRouteTypeMapping)mapping;
						routeType.SetAttribute("PartsType", mapping1.PartsType.ToString());
					}
					categoryTypeElement.AppendChild(routeType);
				}
			}

			XmlElement familyMappingsElement = doc.CreateElement("FamilyMappings", root.NamespaceURI);
			if (familyMappingsElement != null)
				root.AppendChild(familyMappingsElement);

			XmlElement categoryElement = null;
			XmlElement familyElement = null;
			Dictionary<String, XmlElement> categoryFamilyElements = new Dictionary<string, XmlElement>();
			Dictionary<String, XmlElement> familyElements = new Dictionary<string, XmlElement>();

			foreach (string key1 in familyMappings.Keys)
			{
				List<RevitMEPFamilyMapping> mappingList = familyMappings[key1];

				// Each key is split on '|' into category, family name and mirrored marker. For
				// example, 'OST_DuctTerminal|Grille|Mirrored|TypeA' gives category
				// OST_DuctTerminal, family Grille and marker Mirrored, while
				// 'OST_DuctTerminal|Grille||TypeA' gives an empty marker. Keys that share these
				// three parts share one Family element.
				int index = key1.IndexOf('|');
				string builtInCategory = key1.Substring(0, index);

				categoryElement = null;
				if (!categoryFamilyElements.TryGetValue(builtInCategory, out categoryElement))
				{
					categoryElement = doc.CreateElement("Category", root.NamespaceURI);
					categoryElement.SetAttribute("BuiltInCategory", builtInCategory);
					categoryFamilyElements[builtInCategory] = categoryElement;
					familyMappingsElement.AppendChild(categoryElement);
				}

				if (categoryElement != null)
				{
					string str1 = key1.Substring(index + 1);
					string familyName = str1.Substring(0, str1.IndexOf('|'));

					int num6 = key1.IndexOf('|', (index + 1));
					string mirrored = key1.Substring(num6 + 1);

					int index1 = mirrored.LastIndexOf('|');
					if (index1 >= 0)
						mirrored = mirrored.Substring(0, index1);

					string key2 = (builtInCategory + "|" + familyName + "|" + mirrored);

					familyElement = null;
					if (!familyElements.TryGetValue(key2, out familyElement))
					{
						familyElement = doc.CreateElement("Family", root.NamespaceURI);
						familyElement.SetAttribute("Name", familyName);
						// Any non-empty marker is written as Mirrored True, and an empty one as
						// False.
						familyElement.SetAttribute("Mirrored", (string.IsNullOrEmpty(mirrored) ? false : true).ToString());
						familyElements[key2] = familyElement;
						categoryElement.AppendChild(familyElement);
					}

					if (familyElement != null)
					{
						foreach (RevitMEPFamilyMapping mapping in mappingList)
						{
							XmlElement typeElement = doc.CreateElement("Type", root.NamespaceURI);

							String typeName = mapping.TypeName;
							// An empty type name is written as {default} so that Load can restore
							// it as empty.
							if (string.IsNullOrEmpty(typeName))
								typeName = DefaultTypeName;

							typeElement.SetAttribute("Name", typeName);

							if (mapping.PropertyKeys.Count > 0)
							{
								// Serialised as key:value pairs joined by '|', the format Load
								// splits again. A key containing ':', or any key or value
								// containing '|', would not read back as the same pairs.
								string propertyKeys = "";
								using (Dictionary<string, string>.KeyCollection.Enumerator enumerator2 = mapping.PropertyKeys.Keys.GetEnumerator())
								{
									while (enumerator2.MoveNext())
									{
										string key3 = enumerator2.Current;
										if (!string.IsNullOrEmpty(propertyKeys))
											propertyKeys = propertyKeys + "|";
										propertyKeys = propertyKeys + key3 + ":" + mapping.PropertyKeys[key3];
									}
								}

								typeElement.SetAttribute("PropertyKeys", propertyKeys);
							}

							XmlElement propertiesElement = doc.CreateElement("Parts", root.NamespaceURI);
							if (propertiesElement != null)
							{
								propertiesElement.SetAttribute("PartsID", mapping.PartsID);
								if (mapping.Parameters.Count > 0)
								{
									using (Dictionary<string, string>.KeyCollection.Enumerator enumerator2 = mapping.Parameters.Keys.GetEnumerator())
									{
										while (enumerator2.MoveNext())
										{
											string key3 = enumerator2.Current;
											XmlElement propertyElement = doc.CreateElement("Parameter", root.NamespaceURI);
											if (propertyElement != null)
											{
												propertyElement.SetAttribute("Name", key3);
												propertyElement.SetAttribute("Value", mapping.Parameters[key3]);
												propertiesElement.AppendChild(propertyElement);
											}
										}
									}
								}
								typeElement.AppendChild(propertiesElement);
							}

							string partsCode = mapping.PartsCode;
							if (string.IsNullOrEmpty(partsCode))
								partsCode = "";

							typeElement.SetAttribute("PartsCode", partsCode);
							// The two revise flags are always written separately; the combined
							// PartsRevise attribute that Load still accepts is never written.
							typeElement.SetAttribute("ReviseAngle", mapping.ReviseAngle.ToString());
							typeElement.SetAttribute("RevisePoint", mapping.RevisePoint.ToString());
							typeElement.SetAttribute("UseRGF", mapping.UseRGF.ToString());

							familyElement.AppendChild(typeElement);
						}
					}
				}
			}

			XmlElement refSizeMappings = doc.CreateElement("RefrigerantSizeMappings", root.NamespaceURI);
			if (refSizeMappings != null)
				root.AppendChild(refSizeMappings);

			XmlElement propertyElement1 = null;
			// Entries with the same Name and Value share one Param element. Tuple compares by its
			// items, so the match is by text, not by key instance.
			Dictionary<Tuple<String,String>, XmlElement> propertyElements = new Dictionary<Tuple<String,String>, XmlElement>();

			foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> item1 in revitMEPRefrigerantSizeMapping)
			{
				propertyElement1 = null;

				Tuple<String, String> keyName = new Tuple<String,String>(item1.Item1.ParamName, item1.Item1.ParamValue);
				if (!propertyElements.TryGetValue(keyName, out propertyElement1))
				{
					XmlElement keyElement = doc.CreateElement("Param", root.NamespaceURI);
					keyElement.SetAttribute("Name", item1.Item1.ParamName);
					keyElement.SetAttribute("Value", item1.Item1.ParamValue);

					propertyElements[keyName] = keyElement;
					refSizeMappings.AppendChild(keyElement);
					propertyElement1 = keyElement;
				}

				if (propertyElement1 != null)
				{
					// A pair writes GasSize and LiquidSize, and a triple adds GasSize2 between
					// them. That gives the three children Load counts to choose the triple form.
					if (item1.Item2 is RefrigerantPairSizeValue)
					{
						RefrigerantPairSizeValue value = (RefrigerantPairSizeValue)item1.Item2;

						XmlElement gasElement = doc.CreateElement("GasSize", root.NamespaceURI);
						gasElement.InnerText = value.GasSize.ToString();
						propertyElement1.AppendChild(gasElement);

						XmlElement liquidElement = doc.CreateElement("LiquidSize", root.NamespaceURI);
						liquidElement.InnerText = value.LiquidSize.ToString();
						propertyElement1.AppendChild(liquidElement);
					}
					else if (item1.Item2 is RefrigerantTripleSizeValue)
					{
						RefrigerantTripleSizeValue value = (RefrigerantTripleSizeValue)item1.Item2;

						XmlElement gasElement = doc.CreateElement("GasSize", root.NamespaceURI);
						gasElement.InnerText = value.GasSize.ToString();
						propertyElement1.AppendChild(gasElement);

						XmlElement gasElement1 = doc.CreateElement("GasSize2", root.NamespaceURI);
						gasElement1.InnerText = value.GasSize2.ToString();
						propertyElement1.AppendChild(gasElement1);

						XmlElement liquidElement = doc.CreateElement("LiquidSize", root.NamespaceURI);
						liquidElement.InnerText = value.LiquidSize.ToString();
						propertyElement1.AppendChild(liquidElement);
					}
				}
			}

			// Only the save itself is guarded: an exception while writing returns false, and the
			// tables are not changed by Save.
			try
			{
				doc.Save(filename);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Stores the mapping under 'category|systemName', replacing any entry with that key.
		/// Without overlap, it refuses only when ContainsSystemMappingInfo reports a held entry
		/// whose purpose still exists, so an entry whose purpose is gone is replaced and true is
		/// returned.
		/// </summary>
		public bool AddSystemMappingInfo(RevitMEPSystemMapping mapping, bool overlap)
		{
			bool contains = ContainsSystemMappingInfo(mapping);

			if (!overlap && contains)
				return false;

			string systemName = mapping.SystemName;

			string systemKey = mapping.BuiltInCategory + "|" + systemName;
			systemMappings[systemKey] = mapping;

			return true;
		}

		public bool AddSystemMappingInfo(RevitMEPSystemMapping mapping)
		{
			return AddSystemMappingInfo(mapping, false);
		}

		/// <summary>
		/// Removes by key, so whatever mapping is held under the same category and system name is
		/// removed, not only this instance.
		/// </summary>
		public void RemoveSystemMappingInfo(RevitMEPSystemMapping mapping)
		{
			string systemName = mapping.SystemName;

			string systemKey = mapping.BuiltInCategory + "|" + systemName;
			systemMappings.Remove(systemKey);
		}

		/// <summary>
		/// Reports true only when an entry exists under the key and its PurposeID still resolves to
		/// a Purpose in the database.
		/// </summary>
		public bool ContainsSystemMappingInfo(RevitMEPSystemMapping mapping)
		{
			RevitMEPSystemMapping mapping1 = null;

			string systemName = mapping.SystemName;

			string systemKey = mapping.BuiltInCategory + "|" + systemName;

			mapping1 = null;
			if (systemMappings.TryGetValue(systemKey, out mapping1))
			{
				if (database.FindEntity(mapping1.PurposeID) is Purpose)
					return true;
			}

			return false;
		}
		  
		/// <summary>
		/// Route types are keyed 'category|Default|typeName'. With overlap false, an existing key
		/// refuses the add; with overlap true, the entry is replaced.
		/// </summary>
		public bool AddRouteTypeMappingInfo(RevitMEPRouteTypeMapping mapping, bool overlap)
		{
			bool contains = ContainsRouteTypeMappingInfo(mapping);

			if (!overlap && contains)
				return false;

			string typeName = mapping.TypeName;

			string typeKey = mapping.BuiltInCategory + "|Default|" + typeName;
			routeTypeMappings[typeKey] = mapping;

			return true;
		}

		public bool AddRouteTypeMappingInfo(RevitMEPRouteTypeMapping mapping)
		{
			return AddRouteTypeMappingInfo(mapping, false);
		}

		public void RemoveRouteTypeMappingInfo(RevitMEPRouteTypeMapping mapping)
		{
			string typeName = mapping.TypeName;

			string typeKey = mapping.BuiltInCategory + "|Default|" + typeName;
			routeTypeMappings.Remove(typeKey);
		}

		/// <summary>
		/// Unlike ContainsSystemMappingInfo, only the presence of the key is checked.
		/// </summary>
		public bool ContainsRouteTypeMappingInfo(RevitMEPRouteTypeMapping mapping)
		{
			RevitMEPRouteTypeMapping mapping1 = null;

			string typeName = mapping.TypeName;

			string systemKey = mapping.BuiltInCategory + "|Default|" + typeName;

			mapping1 = null;
			if (routeTypeMappings.TryGetValue(systemKey, out mapping1))
				return true;

			return false;
		}

		/// <summary>
		/// Default for a route type with no explicit mapping. Cable trays get a fresh mapping with
		/// PartsType CableRack; any other category gives null and false.
		/// </summary>
		public bool TryGetRouteTypeMappingInfo(RevitContents contents, String builtInRouteTypeCategory, ref RevitMEPRouteTypeMapping mapping)
		{
			if (builtInRouteTypeCategory == RevitEnum.BuiltInCategory.OST_CableTray.ToString())
			{
				RevitMEPCableTrayRouteTypeMapping mapping1 = new RevitMEPCableTrayRouteTypeMapping();
				mapping1.BuiltInCategory = builtInRouteTypeCategory;
				mapping1.PartsType = RevitMEPCableTrayRouteTypeMapping.RebroPartsType.CableRack;
				mapping = mapping1;
				return true;
			}

			mapping = null;
			return false;
		}

		/// <summary>
		/// Resolves the route type by ID, then its category, and looks up
		/// 'category|Default|typeName'. If the type or category is unknown it returns false with
		/// mapping null. If only the mapping is missing, it falls back to the category default
		/// above.
		/// </summary>
		public bool TryGetRouteTypeMappingInfo(RevitContents contents, int mepRouteTypeID, ref RevitMEPRouteTypeMapping mapping)
		{
			String typeBuiltInCategory = null;

			RevitCategory category;
			RevitMEPRouteType type;

			category = null;
			typeBuiltInCategory = null;

			if (contents.MEPRouteTypes.TryGetValue(mepRouteTypeID, out type))
			{
				category = null;

				int categoryID = type.CategoryID;
				if (contents.Categories.TryGetValue(categoryID, out category))
				{
					string systemTypeName = type.Name;
					// TryGetValue sets mapping to null on a miss, and the fallback call below then
					// overwrites it.
					if (routeTypeMappings.TryGetValue(category.BuiltInCategory + "|Default|" + systemTypeName, out mapping))
						return true;

					typeBuiltInCategory = category.BuiltInCategory;
				}
			}

			if (!string.IsNullOrEmpty(typeBuiltInCategory))
				return this.TryGetRouteTypeMappingInfo(contents, typeBuiltInCategory, ref mapping);

			mapping = null;
			return false;
		}

		/// <summary>
		/// Adds the mapping to the list under its MappingBaseKey, creating the list when absent.
		/// With overlap false, a mapping whose key equals a held one is refused. With overlap true,
		/// the held one is removed and the new one appended at the end, which moves it after the
		/// others in lookup order.
		/// </summary>
		public bool AddFamilyMappingInfo(RevitMEPFamilyMapping mapping, bool overlap)
		{
			List<RevitMEPFamilyMapping> mappingList = null;

			RevitMEPFamilyMapping mapping1 = null;

			bool contains = ContainsFamilyMappingInfo(mapping, ref mapping1);

			if (!overlap && contains)
				return false;

			mappingList = null;
			if (!familyMappings.TryGetValue(mapping.MappingBaseKey, out mappingList))
			{
				mappingList = new List<RevitMEPFamilyMapping>();
				familyMappings[mapping.MappingBaseKey] = mappingList;
			}

			if (overlap && mapping1 != null)
				mappingList.Remove(mapping1);

			mappingList.Add(mapping);

			return true;
		}

		public bool AddFamilyMappingInfo(RevitMEPFamilyMapping mapping)
		{
			return AddFamilyMappingInfo(mapping, false);
		}

		/// <summary>
		/// Removes the first list entry that is this instance or has an equal mapping key. The list
		/// stays under its key even when it becomes empty.
		/// </summary>
		public void RemoveFamilyMappingInfo(RevitMEPFamilyMapping mapping)
		{
			List<RevitMEPFamilyMapping> mappingList = null;

			if (familyMappings.TryGetValue(mapping.MappingBaseKey, out mappingList))
			{
				RevitMEPFamilyMapping mapping1 = null;
				foreach(RevitMEPFamilyMapping mp in mappingList)
				{
					if (mp == mapping || mp.IsEqualsMappingKey(mapping))
					{
						mapping1 = mp;
						break;
					}
				}

				if (mapping1 != null)
					mappingList.Remove(mapping1);
			}
		}

		/// <summary>
		/// Drops every family mapping with UseRGF set, then removes the keys whose lists became
		/// empty. Keys are collected first because the dictionary cannot be changed while its Keys
		/// are enumerated; the lists themselves are edited in place.
		/// </summary>
		public void RemoveRGFFamilyMappingInfos()
		{
			string key;
			List<RevitMEPFamilyMapping> mappingList;
			List<String> removeMappingKeys = new List<String>();

			foreach (String key1 in familyMappings.Keys)
			{
				key = key1;
				mappingList = familyMappings[key];
				for (int i = 0; i < mappingList.Count; i++)
				{
					if (mappingList[i].UseRGF)
					{
						mappingList.RemoveAt(i);
						// Steps back so the element shifted into slot i is checked next. For
						// example, with RGF entries at 0 and 1, index 0 is checked twice and both
						// are removed.
						i --;
					}
				}

				if (mappingList.Count == 0)
					removeMappingKeys.Add(key);
			}

			foreach (string key1 in removeMappingKeys)
			{
				familyMappings.Remove(key1);
			}
		}

		/// <summary>
		/// Searches only the list under the mapping's MappingBaseKey, using IsEqualsMappingKey, and
		/// returns the first match through containsMapping. containsMapping is set to null when
		/// nothing matches.
		/// </summary>
		public bool ContainsFamilyMappingInfo(RevitMEPFamilyMapping mapping, ref RevitMEPFamilyMapping containsMapping)
		{
			RevitMEPFamilyMapping mapping1 = null;

			List<RevitMEPFamilyMapping> mappingList = null;
			if (familyMappings.TryGetValue(mapping.MappingBaseKey, out mappingList))
			{
				foreach(RevitMEPFamilyMapping mp in mappingList)
				{
					if (mp.IsEqualsMappingKey(mapping))
					{
						mapping1 = mp;
						break;
					}
				}

				if (mapping1 != null)
				{
					containsMapping = mapping1;
					return true;
				}
			}

			containsMapping = null;
			return false;
		}

		public bool ContainsFamilyMappingInfo(RevitMEPFamilyMapping mapping)
		{
			RevitMEPFamilyMapping mapping1 = null;
			return ContainsFamilyMappingInfo(mapping, ref mapping1);
		}

		/// <summary>
		/// Builds a fresh fallback mapping for a piping or duct category from the undefined purpose
		/// and subsets resolved in the constructor. A null fallback leaves the corresponding ID
		/// unset. Other categories give null and false.
		/// </summary>
		public bool TryGetSystemMappingInfo(RevitContents contents, String builtInSystemTypeCategory, ref RevitMEPSystemMapping mapping)
		{
			if (builtInSystemTypeCategory == "OST_PipingSystem")
			{
				RevitMEPPipingSystemMapping mapping1 = new RevitMEPPipingSystemMapping();
				mapping1.BuiltInCategory = builtInSystemTypeCategory;
				mapping1.SystemName = "UndefinedPipingSystem";

				if (undefinedPipePurpose != null)
					mapping1.PurposeID = undefinedPipePurpose.ID;

				if (undefinedPipePartsSubSet != null)
					mapping1.PipePartsSubSetID = undefinedPipePartsSubSet.ID;

				mapping = mapping1;
				return true;
			}
			else if (builtInSystemTypeCategory == "OST_DuctSystem")
			{
				RevitMEPDuctSystemMapping mapping1 = new RevitMEPDuctSystemMapping();
				mapping1.BuiltInCategory = builtInSystemTypeCategory;
				mapping1.SystemName = "UndefinedDuctSystem";

				if (undefinedDuctPurpose != null)
					mapping1.PurposeID = undefinedDuctPurpose.ID;

				if (undefinedRectDuctPartsSubSet != null)
					mapping1.RectDuctPartsSubSetID = undefinedRectDuctPartsSubSet.ID;

				if (undefinedCircleDuctPartsSubSet != null)
					mapping1.CircleDuctPartsSubSetID = undefinedCircleDuctPartsSubSet.ID;

				if (undefinedFlexibleDuctPartsSubSet != null)
					mapping1.FlexibleDuctPartsSubSetID = undefinedFlexibleDuctPartsSubSet.ID;

				mapping = mapping1;
				return true;
			}

			mapping = null;
			return false;
		}

		/// <summary>
		/// Resolves the system by ID, then its system type and category, and looks up
		/// 'category|typeName'. If the system, type or category is unknown it returns false with
		/// mapping null; otherwise a missing or rejected mapping falls back to the category
		/// default.
		/// </summary>
		public bool TryGetSystemMappingInfo(RevitContents contents, int mepSystemID, ref RevitMEPSystemMapping mapping)
		{
			String typeBuiltInCategory = null;

			RevitCategory category;
			RevitMEPSystem system;
			RevitMEPSystemType type;

			category = null;
			typeBuiltInCategory = null;

			if (contents.MEPSystems.TryGetValue(mepSystemID, out system))
			{
				type = null;

				int systemTypeID = system.SystemTypeID;
				if (contents.MEPSystemTypes.TryGetValue(systemTypeID, out type))
				{
					category = null;
					int categoryID = type.CategoryID;
					if (contents.Categories.TryGetValue(categoryID, out category))
					{
						String systemTypeName = type.Name;
						if (systemMappings.TryGetValue(category.BuiltInCategory + "|" + systemTypeName, out mapping))
						{
							// Same purpose check as ContainsSystemMappingInfo: a mapping whose
							// purpose no longer exists is treated as absent and replaced by the
							// category default.
							if (database.FindEntity(mapping.PurposeID) is Purpose)
								return true;
						}

						typeBuiltInCategory = category.BuiltInCategory;
					}
				}
			}

			if (!string.IsNullOrEmpty(typeBuiltInCategory))
				return TryGetSystemMappingInfo(contents, typeBuiltInCategory, ref mapping);

			mapping = null;
			return false;
		}

		/// <summary>
		/// Looks up the exact type list ('category|family|Mirrored-or-empty|type') first, and the
		/// family-wide list only when that key is absent; a type list that exists but has no match
		/// does not fall through. Within the list, the first mapping whose every property key and
		/// value appears in propertyKeys wins. Otherwise the last mapping with no property keys is
		/// used.
		/// </summary>
		public bool TryGetFamilyMappingInfo(
			String builtInCategory, String familyName, bool mirrored, String typeName, 
			Dictionary<String, String> propertyKeys, ref RevitMEPFamilyMapping mapping)
		{
			string faimilyMappingKey = builtInCategory + "|" + familyName + "|" + (mirrored ? "Mirrored" : "");
			string familyTypeMappingKey = faimilyMappingKey + "|" + typeName;

			List<RevitMEPFamilyMapping> mappingList = null;
			if (familyMappings.TryGetValue(familyTypeMappingKey, out mappingList) 
				|| familyMappings.TryGetValue(faimilyMappingKey, out mappingList))
			{
				RevitMEPFamilyMapping matchMapping = null;
				foreach (RevitMEPFamilyMapping map in mappingList)
				{
					// For example, with a list of A (no keys) and B (Size=100), input {Size:100,
					// Shape:Round} returns B, and input {Size:200} returns A.
					if (map.PropertyKeys.Count == 0)
						matchMapping = map;
					else
					{
						bool isContains = true;
						foreach (string key1 in map.PropertyKeys.Keys)
						{
							string value1 = map.PropertyKeys[key1];

							bool isEqualFound = false;
							foreach (string key in propertyKeys.Keys)
							{
								string value = propertyKeys[key];
								if (key == key1 && value == value1)
								{
									isEqualFound = true;
									break;
								}
							}

							if (!isEqualFound)
							{
								isContains = false;
								break;
							}
						}

						if (isContains)
						{
							mapping = map;
							return true;
						}
					}
				}

				if (matchMapping != null)
				{
					mapping = matchMapping;
					return true;
				}
			}

			mapping = null;
			return false;
		}

		/// <summary>
		/// Returns false with mapping null if the instance's category or family ID is not found in
		/// contents.
		/// </summary>
		public bool TryGetFamilyMappingInfo(
			RevitContents contents, RevitMEPPartsInstance mepPartsInstance, 
			ref RevitMEPFamilyMapping mapping)
		{
			RevitMEPFamily family = null;
			RevitCategory category;
			RevitParts parts;

			if (contents.Categories.TryGetValue(mepPartsInstance.CategoryID, out category))		
			{
				family = null;
				if (contents.MEPFamilies.TryGetValue(mepPartsInstance.MEPFamilyID, out family))
				{
					Dictionary<String,String> propertyKeys = new Dictionary<String, String>();

					// Instance parameters are added after the parts' parameters, so an instance
					// value overrides a parts value with the same name.
					parts = contents.PartsCollection[mepPartsInstance.PartsID];
					if (parts != null)
					{
						foreach (RevitParameter param in parts.Parameters)
							propertyKeys[param.Name] = param.Value;
					}

					foreach (RevitParameter param in mepPartsInstance.Parameters)
						propertyKeys[param.Name] = param.Value;

					int typeID = mepPartsInstance.MEPTypeID;
					bool mirrored = mepPartsInstance.Mirrored;
					String familyName = family.Name;
					String builtInCategory = category.BuiltInCategory;
					String typeName = family.TypeNames[typeID];

					return TryGetFamilyMappingInfo(builtInCategory, familyName, mirrored, typeName, propertyKeys, ref mapping);
				}
			}

			mapping = null;
			return false;	
		}

		/// <summary>
		/// Fills each combo box with the non-electric parts subsets that match its shape key,
		/// selects an initial subset, then syncs selectedSubsetIDs with the selection. A nonzero ID
		/// selects that subset, and a zero ID is replaced by the ID of whatever was selected.
		/// typeKeys and selectedSubsetIDs are indexed in parallel with subsetComboBoxs.
		/// </summary>
		public void InitPartsSubSets(
			Database database, ObjectTreeComboBox[] subsetComboBoxs, 
			string[] typeKeys, uint[] selectedSubsetIDs)
		{
			ObjectTreeComboBox comboBox;
			PartsSubSet subset;

			PartsSubSetOrder order = new PartsSubSetOrder();
			order.Load(database.DocumentSettings);

			for (int i = 0; i < subsetComboBoxs.Length; i++)
			{
				Dictionary<string, object> comboboxItems = new Dictionary<string, object>();

				DbEntities subsetList = database.FindEntities(typeof(PartsSubSet)); 
				if (subsetList != null)
				{
					foreach (DbEntity entity in subsetList.Values)
					{
						subset = entity as PartsSubSet;
						if (subset == null || subset.IsElectric())
							continue;

						bool isPipe = subset.IsPipe();
						bool isRectDuct = subset.IsRectDuct();
						// Circular covers spiral, pipe and polygon cardboard ducts, the same
						// grouping the constructor uses for the fallback duct subset.
						bool isCircleDuct = subset.IsSpiraDuct() || subset.IsPipeDuct() || subset.IsPolygonCardboardDuct();
						bool isFlexibleDuct = subset.IsShapeFlexible();

						if ((isPipe && typeKeys[i] == "Pipe") 
							|| (isRectDuct && typeKeys[i] == "RectDuct") 
							|| (isCircleDuct && typeKeys[i] == "CircleDuct")
							|| (isFlexibleDuct && typeKeys[i] == "FlexibleDuct"))
						{
							subset.SetBackup();

							String subsetKey = subset.GetSubsetKey();
							// Items are keyed by GetSubsetKey, and a clash takes the first free
							// suffix from (1) to (99). For example, three subsets with key K are
							// stored as K, K(1) and K(2). A subset that would need a hundredth
							// suffix is left out.
							if (!comboboxItems.ContainsKey(subsetKey))
								comboboxItems[subsetKey] = subset;
							else
							{
								int j = 1;
								for ( ; j < 100; j++)
								{
									if (!comboboxItems.ContainsKey(subsetKey + "(" + j + ")"))
										break;
								}
								if (j == 100)
									continue;

								comboboxItems[subsetKey + "(" + j + ")"] = subset;
							}
						}
					}
				}

				comboBox = subsetComboBoxs[i];

				// Nodes are ordered by the PartsSubSetOrder loaded from the document settings.
				comboBox.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(order);
				comboBox.Items = comboboxItems;

				String defaultCommandPanelPath = "";
				string defaultSubSetPath = "CmdPanel.PartsSubsetDialog.SelectedPath";
				// The saved path from the database settings, empty when unset, chooses the initial
				// selection by its last backslash-separated segment.
				string subsetPath = database.Settings.GetString(defaultSubSetPath, defaultCommandPanelPath);

				comboBox.SelectedPath = subsetPath;

				string[] subPath = null;
				if (!string.IsNullOrEmpty(subsetPath))
					subPath = subsetPath.Split(new char[] { '\\' });

				bool isPathInit = false;
				if (!string.IsNullOrEmpty(comboBox.SelectedPath))
				{
					// Matches that segment against subset names. When several match, the last one
					// enumerated sets the path; with no match, the first path is selected.
					foreach (DbEntity entity in subsetList.Values)
					{
						PartsSubSet subSet = entity as PartsSubSet;
						string name = subPath[subPath.Length - 1];
						if (subSet.Name == name)
						{
							isPathInit = true;
							string path = subSet.GetSubsetKey();
							comboBox.SelectedPath = path;
						}
					}

					if (!isPathInit)
						comboBox.SelectFirstPath();
				}
				else
					comboBox.SelectFirstPath();

				// A nonzero incoming ID overrides the path choice if an item has that ID. The
				// fallback to the first item applies only when SelectedPath is empty afterwards.
				if (selectedSubsetIDs[i] > 0)
				{
					foreach (Object obj in ((Dictionary<string, object>)comboBox.Items).Values)
					{
						subset = obj as PartsSubSet;
						if (subset != null && selectedSubsetIDs[i] > 0 && selectedSubsetIDs[i] == subset.ID)
						{
							comboBox.SelectedPath = subset.GetSubsetKey();
							break;
						}
					}

					if (string.IsNullOrEmpty(comboBox.SelectedPath))
					{
						foreach (Object obj in ((Dictionary<string, object>)comboBox.Items).Values)
						{
							subset = obj as PartsSubSet;
							if (subset != null)
							{
								comboBox.SelectedPath = subset.GetSubsetKey();
								break;
							}
						}
					}
				}
				else
				{
					// With a zero ID, the selected subset's ID is written back into the caller's
					// array; this is how the constructor gets its per-shape defaults.
					subset = comboBox.SelectedObject as PartsSubSet;
					if (subset != null)
						selectedSubsetIDs[i] = subset.ID;
				}
			}
		}
	}
}
