/*
 * Assigns export block numbers to facility entities and keeps them per external ID. The
 * constructor reads a construction-code table from SpecList.xml. CreateItems filters entities by
 * kind and FileVersion, then walks each entity's container node network and creates a
 * CEQExportItem for every entity it reaches, numbering each kind from its own counter.
 * GetItemBlockNo reads numbers back and follows a nonzero UnionID to another item. LoadParts fills
 * a table of codes keyed by Guid and version, and TryGetBeBridgeCode picks from it using
 * FileVersion, so FileVersion should be set before either lookup. CEQExportIDComparer orders
 * entity IDs with route types first.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ApplicationError = ValleLia.Application.MessageBox;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>
	/// Export record for one entity. Reverse comes from the node traversal, and a nonzero UnionID
	/// makes GetItemBlockNo report that other item's block number instead.
	/// </summary>
	public class CEQExportItem
	{
		public CEQExportItem()
		{
			UnionChildIDs = new List<uint>();
			BendRadiusList = new List<double>();
		}

		public uint ID;

		public string BlockNo;

		public string BlockNoFull;

		public bool Reverse;

		public bool BendUnion;

		public uint UnionID;

		public List<uint> UnionChildIDs;

		public List<double> BendRadiusList;
	}

	public class CEQExportChain
	{
		public CEQExportChain()
		{
		}

		/// <summary>
		/// Item gets a new ChainedItem filled through its own Copy, while Node is shared with the
		/// source chain rather than duplicated.
		/// </summary>
		public void Copy(CEQExportChain chain)
		{
			ChainedItem src = chain.Item;
			this.Item = new ChainedItem();
			this.Item.Copy(src);
			this.Node = chain.Node;
			this.Construction = chain.Construction;
			this.UnionChip = chain.UnionChip;
		}

		public CEQExportChain Clone()
		{
			CEQExportChain newObj = new CEQExportChain();
			newObj.Copy(this);
			return newObj;
		}

		public ChainedItem Item;

		public ContainerNode Node;

		public string Construction;

		public bool UnionChip;
	}

	/// <summary>
	/// Export state for one external ID. Items is keyed by facility entity ID and holds at most one
	/// item per entity.
	/// </summary>
	public class CEQExportEntityInfo
	{
		public CEQExportEntityInfo()
		{
			Items = new Dictionary<uint, CEQExportItem>();
			UnionChild = new Dictionary<uint, uint>();
			UnionParent = new Dictionary<uint, uint[]>();
		}

		public Dictionary<uint, CEQExportItem> Items;

		public Dictionary<uint, uint> UnionChild;

		public Dictionary<uint, uint[]> UnionParent;
	}

	public class CEQExportFile
	{
		public CEQExportFile()
		{
			this.sequentialNoPipe = 0;
			this.sequentialNoDuct = 0;
			this.sequentialNoDiffuser = 0;
			this.sequentialNoElectric = 0;
			this.sequentialNoMachine = 0;
			this.sequentialNoArchitecture = 0;
			this.Constructions = new Dictionary<string, string>();
			// The first pass (i == 0) reads the duct Construction node under prefix "D:" and the
			// second reads the piping one under "P:". Each Item child with a BeBridgeCode
			// attribute maps prefix plus its text to that code; items without the attribute are
			// skipped. A repeated key makes Dictionary.Add throw.
			for (int i = 0; i < 2; i++)
			{
				XmlLoader xl = new XmlLoader("SpecList.xml");
				XmlNode xmlNode;
				string constructionPowerCode;
				if (i != 0)
				{
					xmlNode = xl.GetNode("//root:Construction[attribute::Kind=\"配管用\"]");
					constructionPowerCode = "P:";
				}
				else
				{
					xmlNode = xl.GetNode("//root:Construction[attribute::Kind=\"ダクト用\"]");
					constructionPowerCode = "D:";
				}
				if (xmlNode != null)
				{
					if (xmlNode.ChildNodes != null)
					{
						foreach (object obj in xmlNode.ChildNodes)
						{
							XmlNode node = (XmlNode)obj;
							bool isItem = node.Name == "Item";
							if (isItem)
							{
								bool hasCode = node.Attributes["BeBridgeCode"] != null;
								if (hasCode)
								{
									string beBridgeCode = node.Attributes["BeBridgeCode"].Value;
									this.Constructions.Add(constructionPowerCode + node.InnerText, beBridgeCode);
								}
							}
						}
					}
				}
			}
			this.EntityInfoDict = new Dictionary<uint, CEQExportEntityInfo>();
			// External ID 0 is registered up front, so CreateItems and GetItemBlockNo work for it
			// without calling AddExternalID.
			this.EntityInfoDict.Add(0U, new CEQExportEntityInfo());
			GC.KeepAlive(this);
		}

		public double FileVersion
		{
			get
			{
				return this.fileVersion;
			}
			set
			{
				this.fileVersion = value;
			}
		}

		public double IFCPsetVersion
		{
			get
			{
				return this.ifcPsetVersion;
			}
			set
			{
				this.ifcPsetVersion = value;
			}
		}

		/// <summary>
		/// Each read advances the counter before returning it, so the first read gives 1 and every
		/// read uses up a number, even one only made for display. The other counters below behave
		/// the same way.
		/// </summary>
		public int SequentialNoPipe
		{
			get
			{
				int result = this.sequentialNoPipe + 1;
				this.sequentialNoPipe = result;
				return result;
			}
		}

		public int SequentialNoDuct
		{
			get
			{
				int result = this.sequentialNoDuct + 1;
				this.sequentialNoDuct = result;
				return result;
			}
		}

		public int SequentialNoDiffuser
		{
			get
			{
				int result = this.sequentialNoDiffuser + 1;
				this.sequentialNoDiffuser = result;
				return result;
			}
		}

		public int SequentialNoElectric
		{
			get
			{
				int result = this.sequentialNoElectric + 1;
				this.sequentialNoElectric = result;
				return result;
			}
		}

		public int SequentialNoMachine
		{
			get
			{
				int result = this.sequentialNoMachine + 1;
				this.sequentialNoMachine = result;
				return result;
			}
		}

		public int SequentialNoArchitecture
		{
			get
			{
				int result = this.sequentialNoArchitecture + 1;
				this.sequentialNoArchitecture = result;
				return result;
			}
		}

		/// <summary>
		/// Returns without doing anything when dbEntities is null or externalID was never
		/// registered. The first loop picks the entities to export; the second loop walks their
		/// node networks and creates the items.
		/// </summary>
		public void CreateItems(uint externalID, DbEntities dbEntities)
		{
			bool noEntities = dbEntities == null;
			if (!noEntities)
			{
				bool unknownExternal = !this.EntityInfoDict.ContainsKey(externalID);
				if (unknownExternal)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Dictionary<uint, FacilityEntity> fEntities = new Dictionary<uint, FacilityEntity>();
					foreach (DbEntity dbEntity in dbEntities.Values)
					{
						FacilityEntity facilityEntity = dbEntity as FacilityEntity;
						bool skipEntity = facilityEntity == null || facilityEntity.IsUnitChart();
						if (!skipEntity)
						{
							// Route entities that sit in no container (ContainerID 0) are skipped.
							bool uncontainedRoute = facilityEntity.IsRoute() && facilityEntity.ContainerID == 0U;
							if (!uncontainedRoute)
							{
								// For FileVersion 5.0 or lower, entities for which IsDuct holds
								// are dropped if their EntityType is either neck type.
								bool oldVersionDuct = facilityEntity.IsDuct() && 5.0 >= this.fileVersion;
								if (oldVersionDuct)
								{
									string entityType = facilityEntity.EntityType;
									string text = "Facility.Duct.Neck";
									bool isDuctNeck = entityType == text;
									if (isDuctNeck)
									{
										continue;
									}
									string entityType2 = facilityEntity.EntityType;
									string pipeNeckType = "Facility.Pipe.Neck";
									bool isPipeNeck = entityType2 == pipeNeckType;
									if (isPipeNeck)
									{
										continue;
									}
								}
								// Inclusion by kind: ducts other than diffusers and pipes are
								// always kept, diffusers only from version 6.0, and electric and
								// machine entities from 5.0. For example, at 5.0 a diffuser is
								// dropped while an electric entity is kept.
								bool isDuctNotDiffuser = facilityEntity.IsDuctNotDiffuser();
								if (isDuctNotDiffuser)
								{
									fEntities[dbEntity.ID] = facilityEntity;
								}
								else
								{
									bool exportDiffuser = facilityEntity.IsDiffuser() && this.fileVersion >= 6.0;
									if (exportDiffuser)
									{
										fEntities[dbEntity.ID] = facilityEntity;
									}
									else
									{
										bool isPipe = facilityEntity.IsPipe();
										if (isPipe)
										{
											fEntities[dbEntity.ID] = facilityEntity;
										}
										else
										{
											bool exportElectric = facilityEntity.IsElectric() && this.fileVersion >= 5.0;
											if (exportElectric)
											{
												fEntities[dbEntity.ID] = facilityEntity;
											}
											else
											{
												bool exportMachine = facilityEntity.IsMachine() && this.fileVersion >= 5.0;
												if (exportMachine)
												{
													fEntities[dbEntity.ID] = facilityEntity;
												}
											}
										}
									}
								}
							}
						}
					}
					foreach (FacilityEntity facilityEntity2 in fEntities.Values)
					{
						// The traversal of an earlier entity may already have created this one's
						// item, so it is checked again here.
						bool notCreated = !this.EntityInfoDict[externalID].Items.ContainsKey(facilityEntity2.ID);
						if (notCreated)
						{
							ContainerNode node = facilityEntity2.ContainerNode;
							bool hasNode = node != null;
							if (hasNode)
							{
								List<ContainerNode> nodes = node.GetAllNodes();
								bool hasNodes = nodes != null;
								if (hasNodes)
								{
									this.CreateItems(externalID, fEntities, facilityEntity2, nodes);
								}
							}
							// Flexible pipes and display primitives get an item even when no
							// network walk reached them; CreateItem does nothing for an ID that
							// already has one.
							Pipe pipe = facilityEntity2 as Pipe;
							bool isFlexible = pipe != null && pipe.IsCEQFlexiblePipe();
							bool needsItem = isFlexible || facilityEntity2.IsDisplayPrimitive();
							if (needsItem)
							{
								this.CreateItem(externalID, facilityEntity2, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk from one node. GetCEQNodes returns the neighbours and sets reverse, and
		/// the item for the current node is created before any neighbour is followed. Because of
		/// that order, a node already visited is never followed again, which ends the walk on
		/// cycles. Neighbours that are not in fEntities, or that are CEQ junctions, are not
		/// followed, so junctions stop a walk unless they are where it starts.
		/// </summary>
		private void CreateItems(uint externalID, Dictionary<uint, FacilityEntity> fEntities, ContainerNode node, bool isParent, ContainerNode nodeBefore)
		{
			bool unknownNode = !fEntities.ContainsKey(node.ID);
			if (unknownNode)
			{
				GC.KeepAlive(this);
			}
			else
			{
				FacilityEntity fEntity = fEntities[node.ID];
				bool reverse = false;
				ContainerNode[] array = fEntity.GetCEQNodes(node, isParent, nodeBefore, ref reverse);
				this.CreateItem(externalID, fEntity, reverse);
				bool hasNeighbours = array != null;
				if (hasNeighbours)
				{
					for (int i = 0; i < array.Length; i++)
					{
						ContainerNode containerNode = array[i];
						bool follow = containerNode != null && !this.EntityInfoDict[externalID].Items.ContainsKey(containerNode.ID) && fEntities.ContainsKey(array[i].ID) && !fEntities[array[i].ID].IsCEQJunction();
						if (follow)
						{
							// Only the neighbour at index 0 is followed with isParent true; the
							// current node is passed on as nodeBefore.
							byte b = (byte)((i == 0) ? 1 : 0);
							this.CreateItems(externalID, fEntities, array[i], b > 0, node);
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks a start node, walks from it, then repeats on what is left of the list, which this
		/// method shrinks as it goes. The scan runs from the end of the list, dropping nodes with
		/// ID 0, nodes already created, unknown nodes and non-display nodes. A junction ends the
		/// search at once. Otherwise the first candidate is taken, then replaced by any node with
		/// at most one parent or branch link. Example: for [A(2 links), B(1), C(2)], the scan takes
		/// C, then B replaces it, and A does not, so the walk starts at B.
		/// </summary>
		private void CreateItems(uint externalID, Dictionary<uint, FacilityEntity> fEntities, FacilityEntity fEntity, List<ContainerNode> nodes)
		{
			bool noNodes = nodes == null;
			if (noNodes)
			{
				this.CreateItem(externalID, fEntity, false);
			}
			else
			{
				ContainerNode containerNode = null;
				for (int i = nodes.Count - 1; i >= 0; i--)
				{
					ContainerNode containerNode2 = nodes[i];
					bool candidate = containerNode2.ID != 0U && !this.EntityInfoDict[externalID].Items.ContainsKey(containerNode2.ID) && fEntities.ContainsKey(containerNode2.ID);
					if (candidate)
					{
						FacilityEntity facilityEntity = fEntities[containerNode2.ID];
						bool notDisplayed = facilityEntity == null || !facilityEntity.IsDisplayPrimitive();
						if (notDisplayed)
						{
							nodes.RemoveAt(i);
							continue;
						}
						bool isJunction = facilityEntity.IsCEQJunction();
						if (isJunction)
						{
							containerNode = containerNode2;
							break;
						}
						bool isBetterStart = containerNode == null || containerNode2.ParentNodeCount + containerNode2.BranchNodeCount <= 1;
						if (isBetterStart)
						{
							containerNode = containerNode2;
						}
					}
					else
					{
						nodes.RemoveAt(i);
					}
				}
				bool hasStart = containerNode != null;
				if (hasStart)
				{
					this.CreateItems(externalID, fEntities, containerNode, false, null);
				}
				// Each pass either walks from a start node, which creates its item so the node is
				// dropped next time, or it has removed every node. Either way the recursion ends.
				bool nodesLeft = 0 < nodes.Count;
				if (nodesLeft)
				{
					this.CreateItems(externalID, fEntities, fEntity, nodes);
				}
			}
		}

		/// <summary>
		/// Does nothing if the entity already has an item. The letter comes from the export data
		/// type: AirConditioner gives "H" and uses the diffuser counter. A data type outside the
		/// switch leaves BlockNo null. Each counter advances only when its case is taken.
		/// </summary>
		private void CreateItem(uint externalID, FacilityEntity fEntity, bool reverse)
		{
			bool notCreated = !this.EntityInfoDict[externalID].Items.ContainsKey(fEntity.ID);
			if (notCreated)
			{
				CEQExportItem item = new CEQExportItem();
				item.ID = fEntity.ID;
				item.Reverse = reverse;
				FacilityEntity.CEQDataTypeFlag CEQDataType = fEntity.GetCEQExportDataType(this.fileVersion);
				// In this debug mode the entity ID is used in place of the counter, so no counter
				// advances. ID 42 for a pipe gives "P00042"; IDs above 99999 simply get more
				// digits.
				bool debugIds = ValleLia.Application.Debug && ValleLia.Application.get_Debug("BE-Bridge出力で要素ＩＤ出力");
				if (debugIds)
				{
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag = CEQDataType;
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag2 = ceqdataTypeFlag;
					if (ceqdataTypeFlag2 != FacilityEntity.CEQDataTypeFlag.AirConditioner)
					{
						switch (ceqdataTypeFlag2)
						{
						case FacilityEntity.CEQDataTypeFlag.Pipe:
							item.BlockNo = "P" + fEntity.ID.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Duct:
							item.BlockNo = "D" + fEntity.ID.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Electric:
							item.BlockNo = "E" + fEntity.ID.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Machine:
							item.BlockNo = "K" + fEntity.ID.ToString("00000");
							break;
						}
					}
					else
					{
						item.BlockNo = "H" + fEntity.ID.ToString("00000");
					}
				}
				else
				{
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag = CEQDataType;
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag3 = ceqdataTypeFlag;
					if (ceqdataTypeFlag3 != FacilityEntity.CEQDataTypeFlag.AirConditioner)
					{
						switch (ceqdataTypeFlag3)
						{
						case FacilityEntity.CEQDataTypeFlag.Pipe:
							item.BlockNo = "P" + this.SequentialNoPipe.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Duct:
							item.BlockNo = "D" + this.SequentialNoDuct.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Electric:
							item.BlockNo = "E" + this.SequentialNoElectric.ToString("00000");
							break;
						case FacilityEntity.CEQDataTypeFlag.Machine:
							item.BlockNo = "K" + this.SequentialNoMachine.ToString("00000");
							break;
						}
					}
					else
					{
						item.BlockNo = "H" + this.SequentialNoDiffuser.ToString("00000");
					}
				}
				DateTime n = DateTime.Now;
				// BlockNoFull appends "NS" and the current local time to the minute in
				// yyyyMMddHHmm form, so items created in different minutes differ in their suffix.
				item.BlockNoFull = item.BlockNo + "NS" + n.ToString("yyyyMMddHHmm");
				this.EntityInfoDict[externalID].Items.Add(fEntity.ID, item);
			}
			GC.KeepAlive(this);
		}

		public void AddExternalID(uint externalID)
		{
			if (!this.EntityInfoDict.ContainsKey(externalID))
			{
				this.EntityInfoDict.Add(externalID, new CEQExportEntityInfo());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Clears the stored items for this ID but leaves the sequence counters as they are, so
		/// numbering on a later CreateItems run carries on from where it stopped.
		/// </summary>
		public void ClearItems(uint externalID)
		{
			bool isRegistered = this.EntityInfoDict.ContainsKey(externalID);
			if (isRegistered)
			{
				CEQExportEntityInfo ceqexportEntityInfo = this.EntityInfoDict[externalID];
				Dictionary<uint, CEQExportItem> items = ceqexportEntityInfo.Items;
				if (items != null)
				{
					items.Clear();
				}
				Dictionary<uint, uint> unionChild = ceqexportEntityInfo.UnionChild;
				if (unionChild != null)
				{
					unionChild.Clear();
				}
				Dictionary<uint, uint[]> unionParent = ceqexportEntityInfo.UnionParent;
				if (unionParent != null)
				{
					unionParent.Clear();
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gives "0" when the entity has no item, and also when its UnionID points to an item that
		/// does not exist. An unregistered externalID throws from the dictionary indexer. Example:
		/// item 10 with UnionID 20 returns item 20's BlockNo.
		/// </summary>
		public string GetItemBlockNo(uint externalID, uint id)
		{
			string blockNo = "0";
			CEQExportItem item = null;
			bool found = this.EntityInfoDict[externalID].Items.TryGetValue(id, out item);
			if (found)
			{
				uint unionID = item.UnionID;
				bool unionFound = unionID == 0U || this.EntityInfoDict[externalID].Items.TryGetValue(unionID, out item);
				if (unionFound)
				{
					blockNo = item.BlockNo;
				}
			}
			GC.KeepAlive(this);
			return blockNo;
		}

		/// <summary>
		/// For example, externalID 3 and id 15 give "MACHINE-3-15".
		/// </summary>
		public static string GetMachineItemBlockNo(uint externalID, uint id)
		{
			return string.Format("MACHINE-{0}-{1}", externalID, id);
		}

		/// <summary>
		/// Looks up the part folder's original full ID, then tries its versions from highest to
		/// lowest and takes the first one not above FileVersion. With entries 1.0, 5.0 and 7.0 and
		/// FileVersion 6.0, the 5.0 code is returned. If FileVersion is below every entry, the
		/// result is false and code is left unchanged.
		/// </summary>
		public bool TryGetBeBridgeCode(PartsID partsID, ref string code)
		{
			bool hasParts = this.partsDict != null && this.partsDict.Count > 0 && partsID != null;
			if (hasParts)
			{
				string key = partsID.FolderFullID_Original;
				bool unknownFolder = !this.partsDict.ContainsKey(key);
				if (unknownFolder)
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<double, string> localDict = this.partsDict[key];
				List<double> localVerList = new List<double>(localDict.Keys);
				localVerList.Sort();
				localVerList.Reverse();
				foreach (double listedVersion in localVerList)
				{
					bool applies = this.fileVersion >= listedVersion;
					if (applies)
					{
						code = localDict[listedVersion];
						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		/// Reads the nesting root, then elements carrying a Guid attribute, then their Ver1.0,
		/// Ver5.0 and Ver7.0 children, and ignores comments at each level. The table is cleared
		/// before reading, so a failure partway leaves only the Guids read so far. A Guid with no
		/// known version child is not stored, and a repeated Guid replaces the earlier one.
		/// </summary>
		public bool LoadParts(string filename)
		{
			string guidTemp = null;
			try
			{
				XmlDocument document = ValleLia.Tools.Xml.OpenXmlDocument(filename);
				bool noDocument = document == null;
				if (noDocument)
				{
					return false;
				}
				if (this.partsDict == null)
				{
					this.partsDict = new Dictionary<string, Dictionary<double, string>>();
				}
				this.partsDict.Clear();
				foreach (object obj in document.ChildNodes)
				{
					XmlNode child1 = (XmlNode)obj;
					bool isComment1 = child1.NodeType == XmlNodeType.Comment;
					if (!isComment1)
					{
						foreach (object child2Object in child1.ChildNodes)
						{
							XmlNode child2 = (XmlNode)child2Object;
							bool isComment2 = child2.NodeType == XmlNodeType.Comment;
							if (!isComment2)
							{
								string guid = child2.Attributes["Guid"].InnerText;
								// The Guid is remembered so the error message can say which entry
								// was being read when an exception occurred.
								guidTemp = guid;
								Dictionary<double, string> localPartsDict = new Dictionary<double, string>();
								foreach (object child3Object in child2.ChildNodes)
								{
									XmlNode child3 = (XmlNode)child3Object;
									bool isComment3 = child3.NodeType == XmlNodeType.Comment;
									if (!isComment3)
									{
										bool isVer1 = child3.Name == "Ver1.0";
										if (isVer1)
										{
											localPartsDict.Add(1.0, child3.InnerText);
										}
										else
										{
											bool isVer5 = child3.Name == "Ver5.0";
											if (isVer5)
											{
												localPartsDict.Add(5.0, child3.InnerText);
											}
											else
											{
												bool isVer7 = child3.Name == "Ver7.0";
												if (isVer7)
												{
													localPartsDict.Add(7.0, child3.InnerText);
												}
											}
										}
									}
								}
								bool noVersions = localPartsDict.Count == 0;
								if (!noVersions)
								{
									bool alreadyLoaded = this.partsDict.ContainsKey(guid);
									if (alreadyLoaded)
									{
										this.partsDict[guid] = localPartsDict;
									}
									else
									{
										this.partsDict.Add(guid, localPartsDict);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				string message = Path.GetFileName(filename) + "の読み込みに失敗しました。\n";
				bool hasGuid = !string.IsNullOrEmpty(guidTemp);
				if (hasGuid)
				{
					message += string.Format("（GUID [{0}]の処理中）\n", guidTemp);
				}
				message = message + "\n" + ex.ToString();
				ApplicationError.ShowError(message, "BE-Bridge Save");
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Loads BeBridgeSave.xml from the application's Files directory.
		/// </summary>
		public bool LoadParts()
		{
			string filename = "BeBridgeSave.xml";
			bool retVal = this.LoadParts(ValleLia.Application.Directories.Files + filename);
			GC.KeepAlive(this);
			return retVal;
		}

		private double fileVersion;

		private double ifcPsetVersion;

		public bool IsIfcLoad;

		private int sequentialNoPipe;

		private int sequentialNoDuct;

		private int sequentialNoDiffuser;

		private int sequentialNoElectric;

		private int sequentialNoMachine;

		private int sequentialNoArchitecture;

		public uint ViewportID;

		public Dictionary<string, string> Constructions;

		public Dictionary<uint, CEQExportEntityInfo> EntityInfoDict;

		private Dictionary<string, Dictionary<double, string>> partsDict;
	}

	public class CEQExportIDComparer : IComparer<uint>
	{
		public CEQExportIDComparer(DbEntities entities)
		{
			this.entities = entities;
		}

		/// <summary>
		/// IDs not found in entities sort after known ones. Pipe, Duct and ElRack entities sort
		/// before all other types, and two entities in the same group compare equal. For example, x
		/// a Pipe and y some other type gives -1.
		/// </summary>
		public virtual int Compare(uint x, uint y)
		{
			bool xMissing = !this.entities.Contains(x);
			if (xMissing)
			{
				GC.KeepAlive(this);
				return 1;
			}
			bool yMissing = !this.entities.Contains(y);
			if (yMissing)
			{
				GC.KeepAlive(this);
				return -1;
			}
			bool xIsRoute = typeof(Pipe).IsInstanceOfType(this.entities[x]) || typeof(Duct).IsInstanceOfType(this.entities[x]) || typeof(ElRack).IsInstanceOfType(this.entities[x]);
			bool yIsRoute = typeof(Pipe).IsInstanceOfType(this.entities[y]) || typeof(Duct).IsInstanceOfType(this.entities[y]) || typeof(ElRack).IsInstanceOfType(this.entities[y]);
			bool flag5 = xIsRoute;
			int result;
			if (flag5)
			{
				bool flag6 = yIsRoute;
				if (flag6)
				{
					result = 0;
				}
				else
				{
					GC.KeepAlive(this);
					result = -1;
				}
			}
			else
			{
				bool flag7 = yIsRoute;
				if (flag7)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		private DbEntities entities;
	}
}
