// Stand-in for the CAD host's link library (RebroLinkForRevit.Documents): a link file holds one or more
// contents (elements, categories, levels, families, systems, route types, parts), kept in memory and
// written to / read from a plain XML file by LinkXml. No host is involved.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ValleLia.Math;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;

namespace RebroLinkForRevit.Documents
{
	/// <summary>Progress of a save or load, 0 to 100; returning true asks to stop.</summary>
	public delegate bool RevitContentsUpdateProgressHandler(int progressPosition);

	public enum RevitFileType { Rft = 0, Rvt = 1 }

	public enum RevitConnectorTypes { Pipe = 0, RectDuct = 1, CircleDuct = 2, CableTray = 3, Conduit = 4 }

	public enum BunruiGroupType { MEPFamily = 0, Purpose = 1, PartsSubSetOrder = 2 }

	/// <summary>What an element is; MEPPipe names the same kind as Pipe.</summary>
	public enum ElementTypes
	{
		General, PartsInstance, Space, Room, Zone, Grid,
		Wall, Floor, Ceiling, Roof, Column, Beam, Footing, Door, Window, Sleeve,
		MEPRouteInstance, MEPPartsInstance,
		Pipe, FlexPipe, Duct, FlexDuct, CableTray, Conduit, ElectricWire,
		PipeLine, DuctLine, ElectricWireLabel, PipeLineLabel, DuctLineLabel, DuctPointLabel,
		MEPPipe = Pipe,
	}

	/// <summary>A link file: its header, the built-in category table and its contents.</summary>
	public class RevitFile
	{
		/// <summary>Format version written by Save (and the highest Load accepts).</summary>
		public const uint FileFormatVersion = 0x300;

		public string TemporaryFolder;
		public string AppVersionName = "";
		public string AppVersionBuild = "";
		public string AppLanguage = "";
		public string GeneratorVersionName = "";
		public uint LoadFileFormatVersion;
		public double Latitude;
		public double Longitude;
		public double Elevation;
		public RevitParameters ProjectInformation = new RevitParameters();
		public Dictionary<string, int> BuiltInCategories = new Dictionary<string, int>();
		public List<RevitContents> Values = new List<RevitContents>();

		public event RevitContentsUpdateProgressHandler UpdateProgress;

		public RevitFile()
		{
		}

		public RevitFile(string temporaryFolder)
		{
			this.TemporaryFolder = temporaryFolder;
		}

		public void SetBuiltInCategory(int id, string name)
		{
			this.BuiltInCategories[name] = id;
		}

		/// <summary>The id of a built-in category name (OST_...), 0 when the file does not know it.</summary>
		public int GetCategoryID(string builtInCategory)
		{
			int id;
			return this.BuiltInCategories.TryGetValue(builtInCategory, out id) ? id : 0;
		}

		public void AddContents(RevitContents contents)
		{
			if (contents.ContentsID == 0)
				contents.ContentsID = this.Values.Count + 1;
			this.Values.Add(contents);
		}

		public void Save(string fileName, RevitFileType fileType, uint version)
		{
			this.Report(0);
			if (version != 0)
				this.LoadFileFormatVersion = version;
			else if (this.LoadFileFormatVersion == 0)
				this.LoadFileFormatVersion = FileFormatVersion;
			LinkXml.Save(fileName, this);
			this.Report(100);
		}

		/// <summary>Reads a file that Save wrote; false when it is missing or not a link file.</summary>
		public bool Load(string fileName)
		{
			if (!File.Exists(fileName))
				return false;
			RevitFile loaded;
			try
			{
				loaded = LinkXml.Load(fileName);
			}
			catch (Exception)
			{
				return false;
			}
			if (loaded == null)
				return false;
			this.AppVersionName = loaded.AppVersionName;
			this.AppVersionBuild = loaded.AppVersionBuild;
			this.AppLanguage = loaded.AppLanguage;
			this.GeneratorVersionName = loaded.GeneratorVersionName;
			this.LoadFileFormatVersion = loaded.LoadFileFormatVersion;
			this.Latitude = loaded.Latitude;
			this.Longitude = loaded.Longitude;
			this.Elevation = loaded.Elevation;
			this.ProjectInformation = loaded.ProjectInformation;
			this.BuiltInCategories = loaded.BuiltInCategories;
			this.Values = loaded.Values;
			this.Report(100);
			return true;
		}

		private void Report(int position)
		{
			if (this.UpdateProgress != null)
				this.UpdateProgress(position);
		}
	}

	/// <summary>One model's contents in a link file.</summary>
	public class RevitContents
	{
		public int ContentsID;
		public string Name = "";
		public RevitElementCollection Elements = new RevitElementCollection();
		public Dictionary<int, RevitCategory> Categories = new Dictionary<int, RevitCategory>();
		public Dictionary<int, RevitLevel> Levels = new Dictionary<int, RevitLevel>();
		public Dictionary<int, RevitLayer> Layers = new Dictionary<int, RevitLayer>();
		public Dictionary<int, RevitGrid> Grids = new Dictionary<int, RevitGrid>();
		public Dictionary<int, RevitMEPFamily> MEPFamilies = new Dictionary<int, RevitMEPFamily>();
		public Dictionary<int, RevitMEPSystem> MEPSystems = new Dictionary<int, RevitMEPSystem>();
		public Dictionary<int, RevitMEPSystemType> MEPSystemTypes = new Dictionary<int, RevitMEPSystemType>();
		public Dictionary<int, RevitMEPRouteType> MEPRouteTypes = new Dictionary<int, RevitMEPRouteType>();
		public Dictionary<int, RevitBoardType> BoardTypes = new Dictionary<int, RevitBoardType>();
		public Dictionary<int, RevitRoomCompatible> RoomCompatibles = new Dictionary<int, RevitRoomCompatible>();
		public Dictionary<string, int> ParameterOrders = new Dictionary<string, int>();
		public Dictionary<int, RevitParameters> ProjectParameters = new Dictionary<int, RevitParameters>();
		public Dictionary<string, RevitConnectorLinkage> ConnectorLinkages = new Dictionary<string, RevitConnectorLinkage>();
		public RevitPartsCollection PartsCollection = new RevitPartsCollection();
		public RevitBunruiGroupNames BunruiGroupNames = new RevitBunruiGroupNames();

		public RevitParts GetParts(int id)
		{
			return this.PartsCollection.Get(id);
		}

		public RevitParts get_Parts(int id)
		{
			return this.PartsCollection.Get(id);
		}
	}

	/// <summary>The elements of a contents by their ID, enumerated in ID order.</summary>
	public class RevitElementCollection : IEnumerable<RevitElement>
	{
		public SortedDictionary<int, RevitElement> Items = new SortedDictionary<int, RevitElement>();

		public int Count
		{
			get { return this.Items.Count; }
		}

		public RevitElement this[int id]
		{
			get
			{
				RevitElement element;
				return this.Items.TryGetValue(id, out element) ? element : null;
			}
			set { this.Items[id] = value; }
		}

		public void Add(RevitElement element)
		{
			this.Items[element.ID] = element;
		}

		public bool Remove(int id)
		{
			return this.Items.Remove(id);
		}

		public bool ContainsKey(int id)
		{
			return this.Items.ContainsKey(id);
		}

		public bool TryGetValue(int id, out RevitElement element)
		{
			return this.Items.TryGetValue(id, out element);
		}

		public IEnumerator<RevitElement> GetEnumerator()
		{
			return this.Items.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>Parts (shared geometry of part instances) by ID; equal parts are stored once.</summary>
	public class RevitPartsCollection : IEnumerable<RevitParts>
	{
		public SortedDictionary<int, RevitParts> Items = new SortedDictionary<int, RevitParts>();

		public int Count
		{
			get { return this.Items.Count; }
		}

		/// <summary>Adds the parts and returns its ID (from 1); parts with the same unique ID already
		/// stored give that one's ID, unless addAlways.</summary>
		public int AddToDictionary(RevitParts parts, bool addAlways)
		{
			if (parts == null)
				return 0;
			if (!addAlways && !string.IsNullOrEmpty(parts.UniqueID))
			{
				foreach (RevitParts each in this.Items.Values)
				{
					if (each.UniqueID == parts.UniqueID)
						return each.ID;
				}
			}
			parts.ID = this.Items.Count + 1;
			this.Items[parts.ID] = parts;
			return parts.ID;
		}

		public int AddToDictionary(RevitParts parts)
		{
			return this.AddToDictionary(parts, false);
		}

		public RevitParts this[int id]
		{
			get { return this.Get(id); }
		}

		public RevitParts Get(int id)
		{
			RevitParts parts;
			return this.Items.TryGetValue(id, out parts) ? parts : null;
		}

		public IEnumerator<RevitParts> GetEnumerator()
		{
			return this.Items.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>Display names of the grouping keys, by group type.</summary>
	public class RevitBunruiGroupNames
	{
		public Dictionary<string, string> Names = new Dictionary<string, string>();

		public void Add(BunruiGroupType type, string key, string name)
		{
			this.Names[(int)type + ":" + key] = name;
		}

		public string Get(BunruiGroupType type, string key)
		{
			string name;
			return this.Names.TryGetValue((int)type + ":" + key, out name) ? name : null;
		}
	}

	public class RevitCategory
	{
		public int ID;
		public int ParentID;
		public string Name = "";
		public string CategoryType = "";
		public string BuiltInCategory = "";
	}

	public class RevitLayer
	{
		public int ID;
		public string Name = "";
		public uint PenColor;
	}

	public class RevitLevel
	{
		public int ID;
		public string Name = "";
		public double Elevation;
	}

	public class RevitParameter
	{
		public string Name = "";
		public string ParameterKey = "";
		public string Group = "";
		public string Value = "";
		public string BuiltInParameterGroup = "";
		public bool IsShared;
		public bool IsHidden;
		public int CandidateCategoryID;

		public RevitParameter Clone()
		{
			return (RevitParameter)this.MemberwiseClone();
		}
	}

	/// <summary>An element's parameters in their output order.</summary>
	public class RevitParameters : List<RevitParameter>
	{
		public void Add(RevitParameters parameters)
		{
			if (parameters != null)
				this.AddRange(parameters);
		}

		public bool ContainsKey(string parameterKey)
		{
			return this.Find(p => p.ParameterKey == parameterKey) != null;
		}

		public RevitParameter this[string parameterKey]
		{
			get { return this.Find(p => p.ParameterKey == parameterKey); }
		}

		/// <summary>Puts the parameters in the order of the keys; parameters not named keep their order after them.</summary>
		public void SetParametersOrder(List<string> parameterKeys)
		{
			List<RevitParameter> ordered = new List<RevitParameter>();
			foreach (string key in parameterKeys)
			{
				RevitParameter parameter = this.Find(p => p.ParameterKey == key && !ordered.Contains(p));
				if (parameter != null)
					ordered.Add(parameter);
			}
			foreach (RevitParameter parameter in this)
			{
				if (!ordered.Contains(parameter))
					ordered.Add(parameter);
			}
			this.Clear();
			this.AddRange(ordered);
		}
	}

	public class RevitConnectorSize
	{
		public double Size1;
		public double Size2;
	}

	/// <summary>A connection point of an element; its ID is unique in the contents.</summary>
	public class RevitConnector
	{
		public string ID = "";
		public RevitConnectorTypes Type;
		public RevitConnectorSize Size = new RevitConnectorSize();
		public int MEPSystemID;
		public double Flow;
		public Point Point;
		public Point Vector;
	}

	public class RevitConnectors : List<RevitConnector>
	{
	}

	/// <summary>Which connector of which element a connector is joined to.</summary>
	public class RevitConnectorLinkage
	{
		public int ElementID;
		public string ConnectorID = "";
		public int NextElementID;
		public string NextConnectorID = "";
	}

	/// <summary>Base of everything placed in the model.</summary>
	public class RevitElement
	{
		public int ID;
		public int CategoryID;
		public int LevelID;
		public int LayerID;
		public string ElementClassName = "";
		public string FamilyName = "";
		public string TypeName = "";
		public string UniqueID = "";
		public string RebroGuid = "";
		public uint MaterialColor;
		public RevitParameters Parameters = new RevitParameters();
		public RevitConnectors Connectors = new RevitConnectors();
		public RevitGeometries Geometries = new RevitGeometries();

		public virtual ElementTypes ElementType
		{
			get { return ElementTypes.General; }
		}

		/// <summary>Moves the element's own points and geometry by the vector.</summary>
		public virtual void Move(Point vector)
		{
			foreach (RevitConnector connector in this.Connectors)
			{
				connector.Point += vector;
			}
			this.Geometries.Move(vector);
		}
	}

	public class RevitMEPFamily
	{
		public int ID;
		public int CategoryID;
		public string Name = "";
		public string FolderFullID = "";
		public string BunruiGroupKey = "";
		public string PartType = "";
		public bool HiddenMapping;
		public Dictionary<int, string> TypeNames = new Dictionary<int, string>();
		public Dictionary<int, string> PartTypes = new Dictionary<int, string>();
		public Dictionary<int, List<string>> PropertyCandidates = new Dictionary<int, List<string>>();
		public RevitParameters Parameters = new RevitParameters();
		public RevitGeometries AnnotationSymbolGeometries = new RevitGeometries();
	}

	public class RevitMEPRouteType
	{
		public int ID;
		public int CategoryID;
		public string Name = "";
		public string BunruiGroupKey = "";
		public RevitParameters Parameters = new RevitParameters();
	}

	public class RevitPipeRouteType : RevitMEPRouteType
	{
	}

	public class RevitDuctRouteType : RevitMEPRouteType
	{
	}

	public class RevitElectricRouteType : RevitMEPRouteType
	{
	}

	public class RevitMEPSystemType
	{
		public int ID;
		public int CategoryID;
		public string Name = "";
		public string BunruiGroupKey = "";
		public string SystemClassification = "";
	}

	public class RevitPipingSystemType : RevitMEPSystemType
	{
	}

	public class RevitMechanicalSystemType : RevitMEPSystemType
	{
	}

	public class RevitMEPSystem
	{
		public int ID;
		public int SystemTypeID;
		public string Name = "";
	}

	public class RevitPipingSystem : RevitMEPSystem
	{
	}

	public class RevitMechanicalSystem : RevitMEPSystem
	{
	}

	/// <summary>An electrical circuit system; ElectricalSystemType names its kind (PowerCircuit, Data, ...).</summary>
	public class RevitElectricalSystem : RevitMEPSystem
	{
		public string ElectricalSystemType = "";
	}

	/// <summary>Shared geometry of part instances.</summary>
	public class RevitParts
	{
		public int ID;
		public string UniqueID = "";
		public string ParentCategoryName = "";
		public string CategoryName = "";
		public string FamilyName = "";
		public string Name = "";
		public RevitParameters Parameters = new RevitParameters();
		public RevitConnectors Connectors = new RevitConnectors();
		public RevitGeometries Geometries = new RevitGeometries();
		public Dictionary<string, RevitGeometries> GeometriesOfSubComponents = new Dictionary<string, RevitGeometries>();
	}

	public class RevitBoardType
	{
		public int ID;
		public string Name = "";
		public RevitParameters Parameters = new RevitParameters();
	}

	public class RevitGrid
	{
		public int ID;
		public string Name = "";
		public RevitCurve Curve;
	}
}
