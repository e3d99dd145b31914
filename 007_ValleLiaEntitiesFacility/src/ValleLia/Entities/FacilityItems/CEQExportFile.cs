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
	/// Export record for one element: BlockNo is the short category code, BlockNoFull adds a
	/// timestamp, and a nonzero UnionID redirects block lookups to another item.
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

	/// <summary>
	/// Gathers export items per external ID and assigns category-numbered block codes; the counters
	/// keep running across external IDs until a new instance is made.
	/// </summary>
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
			// Pass 0 reads the duct construction list and pass 1 the pipe list; keys get a "D:" or
			// "P:" prefix so the same name in both lists cannot clash. A repeated name within one
			// list makes Add throw.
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
							bool flag = node.Name == "Item";
							if (flag)
							{
								bool flag2 = node.Attributes["BeBridgeCode"] != null;
								if (flag2)
								{
									string beBridgeCode = node.Attributes["BeBridgeCode"].Value;
									this.Constructions.Add(constructionPowerCode + node.InnerText, beBridgeCode);
								}
							}
						}
					}
				}
			}
			// External ID 0 is registered up front so it is always a valid key for CreateItems and
			// GetItemBlockNo.
			this.EntityInfoDict = new Dictionary<uint, CEQExportEntityInfo>();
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
		/// Each read of a SequentialNo property advances its counter, so read it only when a number
		/// is really being assigned; the first value is 1.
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
		/// Does nothing for null entities or an external ID never passed to AddExternalID. Filters
		/// entities by kind and file version, then walks each unvisited element's connected chain.
		/// </summary>
		public void CreateItems(uint externalID, DbEntities dbEntities)
		{
			bool flag = dbEntities == null;
			if (!flag)
			{
				bool flag2 = !this.EntityInfoDict.ContainsKey(externalID);
				if (flag2)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Dictionary<uint, FacilityEntity> fEntities = new Dictionary<uint, FacilityEntity>();
					foreach (DbEntity dbEntity in dbEntities.Values)
					{
						FacilityEntity facilityEntity = dbEntity as FacilityEntity;
						bool flag3 = facilityEntity == null || facilityEntity.IsUnitChart();
						if (!flag3)
						{
							// Route entities that are not inside a container are skipped.
							bool flag4 = facilityEntity.IsRoute() && facilityEntity.ContainerID == 0U;
							if (!flag4)
							{
								// At file version 5.0 or lower, duct elements whose type is a duct
								// or pipe neck are dropped.
								bool flag5 = facilityEntity.IsDuct() && 5.0 >= this.fileVersion;
								if (flag5)
								{
									string entityType = facilityEntity.EntityType;
									string text = "Facility.Duct.Neck";
									bool flag6 = entityType == text;
									if (flag6)
									{
										continue;
									}
									string entityType2 = facilityEntity.EntityType;
									string text2 = "Facility.Pipe.Neck";
									bool flag7 = entityType2 == text2;
									if (flag7)
									{
										continue;
									}
								}
								bool flag8 = facilityEntity.IsDuctNotDiffuser();
								if (flag8)
								{
									fEntities[dbEntity.ID] = facilityEntity;
								}
								else
								{
									// Diffusers are exported only from version 6.0, electric and
									// machine items from 5.0; pipes and non-diffuser ducts at
									// every version.
									bool flag9 = facilityEntity.IsDiffuser() && this.fileVersion >= 6.0;
									if (flag9)
									{
										fEntities[dbEntity.ID] = facilityEntity;
									}
									else
									{
										bool flag10 = facilityEntity.IsPipe();
										if (flag10)
										{
											fEntities[dbEntity.ID] = facilityEntity;
										}
										else
										{
											bool flag11 = facilityEntity.IsElectric() && this.fileVersion >= 5.0;
											if (flag11)
											{
												fEntities[dbEntity.ID] = facilityEntity;
											}
											else
											{
												bool flag12 = facilityEntity.IsMachine() && this.fileVersion >= 5.0;
												if (flag12)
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
						bool flag13 = !this.EntityInfoDict[externalID].Items.ContainsKey(facilityEntity2.ID);
						if (flag13)
						{
							ContainerNode node = facilityEntity2.ContainerNode;
							bool flag15 = node != null;
							if (flag15)
							{
								List<ContainerNode> nodes = node.GetAllNodes();
								bool flag16 = nodes != null;
								if (flag16)
								{
									this.CreateItems(externalID, fEntities, facilityEntity2, nodes);
								}
							}
							// Flexible pipes and display primitives get an item even when no chain
							// walk reached them; CreateItem skips any already made.
							Pipe pipe = facilityEntity2 as Pipe;
							bool flag14 = pipe != null && pipe.IsCEQFlexiblePipe();
							bool flag17 = flag14 || facilityEntity2.IsDisplayPrimitive();
							if (flag17)
							{
								this.CreateItem(externalID, facilityEntity2, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk from one node. Only the first neighbour returned is followed as a
		/// parent; junctions are never entered, so a walk stops at them, and items already made
		/// stop revisits and cycles.
		/// </summary>
		private void CreateItems(uint externalID, Dictionary<uint, FacilityEntity> fEntities, ContainerNode node, bool isParent, ContainerNode nodeBefore)
		{
			bool flag = !fEntities.ContainsKey(node.ID);
			if (flag)
			{
				GC.KeepAlive(this);
			}
			else
			{
				FacilityEntity fEntity = fEntities[node.ID];
				bool reverse = false;
				ContainerNode[] array = fEntity.GetCEQNodes(node, isParent, nodeBefore, ref reverse);
				this.CreateItem(externalID, fEntity, reverse);
				bool flag2 = array != null;
				if (flag2)
				{
					for (int i = 0; i < array.Length; i++)
					{
						ContainerNode containerNode = array[i];
						bool flag3 = containerNode != null && !this.EntityInfoDict[externalID].Items.ContainsKey(containerNode.ID) && fEntities.ContainsKey(array[i].ID) && !fEntities[array[i].ID].IsCEQJunction();
						if (flag3)
						{
							byte b = (byte)((i == 0) ? 1 : 0);
							this.CreateItems(externalID, fEntities, array[i], b > 0, node);
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks a start node from the remaining nodes, walks from it, then recurses on what is
		/// left. Nodes that are already exported, unknown, or not display primitives are removed
		/// each pass, and the walk marks its nodes exported, so the list shrinks until it is empty.
		/// </summary>
		private void CreateItems(uint externalID, Dictionary<uint, FacilityEntity> fEntities, FacilityEntity fEntity, List<ContainerNode> nodes)
		{
			bool flag = nodes == null;
			if (flag)
			{
				this.CreateItem(externalID, fEntity, false);
			}
			else
			{
				ContainerNode containerNode = null;
				// Runs backwards so RemoveAt does not shift the nodes still to be visited.
				for (int i = nodes.Count - 1; i >= 0; i--)
				{
					ContainerNode containerNode2 = nodes[i];
					bool flag2 = containerNode2.ID != 0U && !this.EntityInfoDict[externalID].Items.ContainsKey(containerNode2.ID) && fEntities.ContainsKey(containerNode2.ID);
					if (flag2)
					{
						FacilityEntity facilityEntity = fEntities[containerNode2.ID];
						bool flag3 = facilityEntity == null || !facilityEntity.IsDisplayPrimitive();
						if (flag3)
						{
							nodes.RemoveAt(i);
							continue;
						}
						bool flag4 = facilityEntity.IsCEQJunction();
						if (flag4)
						{
							containerNode = containerNode2;
							break;
						}
						// Prefers an end node (one parent or branch at most) as the start; a
						// junction wins at once.
						bool flag5 = containerNode == null || containerNode2.ParentNodeCount + containerNode2.BranchNodeCount <= 1;
						if (flag5)
						{
							containerNode = containerNode2;
						}
					}
					else
					{
						nodes.RemoveAt(i);
					}
				}
				bool flag6 = containerNode != null;
				if (flag6)
				{
					this.CreateItems(externalID, fEntities, containerNode, false, null);
				}
				bool flag7 = 0 < nodes.Count;
				if (flag7)
				{
					this.CreateItems(externalID, fEntities, fEntity, nodes);
				}
			}
		}

		/// <summary>
		/// Creates an item at most once per element. In the debug mode the block number is the
		/// element ID instead of a counter, e.g. pipe ID 42 gives "P00042".
		/// </summary>
		private void CreateItem(uint externalID, FacilityEntity fEntity, bool reverse)
		{
			bool flag = !this.EntityInfoDict[externalID].Items.ContainsKey(fEntity.ID);
			if (flag)
			{
				CEQExportItem item = new CEQExportItem();
				item.ID = fEntity.ID;
				item.Reverse = reverse;
				FacilityEntity.CEQDataTypeFlag CEQDataType = fEntity.GetCEQExportDataType(this.fileVersion);
				bool flag2 = ValleLia.Application.Debug && ValleLia.Application.get_Debug("BE-Bridge出力で要素ＩＤ出力");
				if (flag2)
				{
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag = CEQDataType;
					FacilityEntity.CEQDataTypeFlag ceqdataTypeFlag2 = ceqdataTypeFlag;
					// Air conditioners get an "H" code from the diffuser counter; other types use
					// P, D, E or K. A type not listed leaves BlockNo null.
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
				// BlockNoFull appends "NS" and minute-precision local time, e.g.
				// "P00003NS202401021530", so items made in the same minute share the suffix.
				DateTime n = DateTime.Now;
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
		/// Empties the item and union maps but keeps the external ID registered; sequence counters
		/// are not reset.
		/// </summary>
		public void ClearItems(uint externalID)
		{
			bool flag = this.EntityInfoDict.ContainsKey(externalID);
			if (flag)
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
		/// Returns "0" when the item is missing or its union target is missing; otherwise the union
		/// target's block number wins over the item's own. An unregistered external ID throws.
		/// </summary>
		public string GetItemBlockNo(uint externalID, uint id)
		{
			string blockNo = "0";
			CEQExportItem item = null;
			bool flag = this.EntityInfoDict[externalID].Items.TryGetValue(id, out item);
			if (flag)
			{
				uint unionID = item.UnionID;
				bool flag2 = unionID == 0U || this.EntityInfoDict[externalID].Items.TryGetValue(unionID, out item);
				if (flag2)
				{
					blockNo = item.BlockNo;
				}
			}
			GC.KeepAlive(this);
			return blockNo;
		}

		public static string GetMachineItemBlockNo(uint externalID, uint id)
		{
			return string.Format("MACHINE-{0}-{1}", externalID, id);
		}

		/// <summary>
		/// Picks the code for the highest listed version not above fileVersion, e.g. entries 1.0,
		/// 5.0 and 7.0 with fileVersion 6.0 yield the 5.0 code. Returns false when nothing
		/// qualifies.
		/// </summary>
		public bool TryGetBeBridgeCode(PartsID partsID, ref string code)
		{
			bool flag = this.partsDict != null && this.partsDict.Count > 0 && partsID != null;
			if (flag)
			{
				string key = partsID.FolderFullID_Original;
				bool flag2 = !this.partsDict.ContainsKey(key);
				if (flag2)
				{
					GC.KeepAlive(this);
					return false;
				}
				Dictionary<double, string> localDict = this.partsDict[key];
				List<double> localVerList = new List<double>(localDict.Keys);
				localVerList.Sort();
				localVerList.Reverse();
				foreach (double num in localVerList)
				{
					bool flag3 = this.fileVersion >= num;
					if (flag3)
					{
						code = localDict[num];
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
		/// Clears existing parts before reading, so a failed load leaves them partly filled. Reads
		/// root, then one element per part with a Guid attribute, then Ver1.0, Ver5.0 and Ver7.0
		/// children. A later part with the same Guid replaces the earlier one.
		/// </summary>
		public bool LoadParts(string filename)
		{
			string guidTemp = null;
			try
			{
				XmlDocument document = ValleLia.Tools.Xml.OpenXmlDocument(filename);
				bool flag = document == null;
				if (flag)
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
					bool flag2 = child1.NodeType == XmlNodeType.Comment;
					if (!flag2)
					{
						foreach (object obj2 in child1.ChildNodes)
						{
							XmlNode child2 = (XmlNode)obj2;
							bool flag3 = child2.NodeType == XmlNodeType.Comment;
							if (!flag3)
							{
								// A missing Guid attribute throws and ends the load; guidTemp lets
								// the error message name the last part read.
								string guid = child2.Attributes["Guid"].InnerText;
								guidTemp = guid;
								Dictionary<double, string> localPartsDict = new Dictionary<double, string>();
								foreach (object obj3 in child2.ChildNodes)
								{
									XmlNode child3 = (XmlNode)obj3;
									bool flag4 = child3.NodeType == XmlNodeType.Comment;
									if (!flag4)
									{
										bool flag5 = child3.Name == "Ver1.0";
										if (flag5)
										{
											localPartsDict.Add(1.0, child3.InnerText);
										}
										else
										{
											bool flag6 = child3.Name == "Ver5.0";
											if (flag6)
											{
												localPartsDict.Add(5.0, child3.InnerText);
											}
											else
											{
												bool flag7 = child3.Name == "Ver7.0";
												if (flag7)
												{
													localPartsDict.Add(7.0, child3.InnerText);
												}
											}
										}
									}
								}
								// Parts with no recognised version child are not stored.
								bool flag8 = localPartsDict.Count == 0;
								if (!flag8)
								{
									bool flag9 = this.partsDict.ContainsKey(guid);
									if (flag9)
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
				bool flag10 = !string.IsNullOrEmpty(guidTemp);
				if (flag10)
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
		/// Sorts pipes, ducts and racks before other entities; IDs absent from the collection sort
		/// last.
		/// </summary>
		public virtual int Compare(uint x, uint y)
		{
			bool flag = !this.entities.Contains(x);
			if (flag)
			{
				GC.KeepAlive(this);
				return 1;
			}
			bool flag2 = !this.entities.Contains(y);
			if (flag2)
			{
				GC.KeepAlive(this);
				return -1;
			}
			bool flag3 = typeof(Pipe).IsInstanceOfType(this.entities[x]) || typeof(Duct).IsInstanceOfType(this.entities[x]) || typeof(ElRack).IsInstanceOfType(this.entities[x]);
			bool flag4 = typeof(Pipe).IsInstanceOfType(this.entities[y]) || typeof(Duct).IsInstanceOfType(this.entities[y]) || typeof(ElRack).IsInstanceOfType(this.entities[y]);
			bool flag5 = flag3;
			int result;
			if (flag5)
			{
				bool flag6 = flag4;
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
				bool flag7 = flag4;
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
