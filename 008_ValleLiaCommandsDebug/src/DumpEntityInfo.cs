/*
 * A debug command that shows where a picked entity's connection points are and how they are
 * oriented, using temporary rubber graphics and clickable trackers. OnInitialize keeps the
 * selection holder and builds the panel, and it can preselect an entity from an id in args[1].
 * OnStart and OnSelectChangedEntity set selectedEntity and call OnRadioChanged, which clears old
 * graphics and calls the Rebro, CEQ or Revit builder chosen on the panel. Each builder collects
 * ChainedItem objects and passes them to AddEntityInfo_ChainedItems. Clicking a connection tracker
 * reads an entity id from the tracker's name and redraws for that entity.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Size = ValleLia.Entities.FacilityItems.Size;
using Line = ValleLia.Math.Line;
using DumpEntityInfoPanel = ValleLia.Commands.Common.DumpEntityInfoPanel;

namespace ValleLia.Commands.Debug
{
	public class DumpEntityInfo : Command
	{
		/// <summary>
		/// Holds one circled-number character for each of 1 to 20, so item No h maps to Substring(h
		/// - 1, 1); for example, No 3 gives the third character.
		/// </summary>
		const string numberTexts = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
		DumpEntityInfoPanel panel;
		SelectEntity cmdSelectEntity;
		Entity selectedEntity;

		/// <summary>
		/// Lets the first Enter be absorbed when the command started with entities already
		/// selected; any later Enter ends the command.
		/// </summary>
		bool initializedEnter;

		public DumpEntityInfo()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			cmdSelectEntity = selectEntity;

			// A non-empty selection at start is recorded in ObjectStart, which OnEnter reads.
			if (selectEntity.Count != 0)
			{
				ObjectStart = true;
			}

			panel = new DumpEntityInfoPanel();
			panel.RadioChanged += new EventHandler(OnRadioChanged);
			AddPanel(panel);

			// args[1] is parsed as an entity id, and the result is cast with as, so an unknown id
			// leaves selectedEntity null and nothing is drawn at start.
			if (2 <= args.Length)
			{
				selectedEntity = FindEntity(StringConvert.ToUInt32(args[1])) as Entity;
			}

			GC.KeepAlive(this);

			return true;
		}

		/// <summary>
		/// コマンドを開始します。
		/// </summary>
		public override void OnStart()
		{
			ClearTracker();
			ClearRubberItem();

			// Hands this command's selection holder to the base class.
			SelectItem = cmdSelectEntity;

			// An entity preselected through args is drawn straight away, and the selection is
			// cleared so a later pick starts from empty.
			if (selectedEntity != null)
			{
				ClearTracker();
				ClearRubberItem();
				OnRadioChanged(this, null);
				cmdSelectEntity.Clear();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンドを終了します。
		/// </summary>
		public override void OnEnd()
		{
		}

		/// <summary>
		/// Enterキーを押した時の処理を記述します。
		/// </summary>
		/// <param name="status">続行の可否とその理由を示すステータス。</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// BackSpaceキーを押した時の処理を記述します。
		/// </summary>
		/// <param name="status">続行の可否とその理由を示すステータス。</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enterキーを押した時の処理を記述します。
		/// </summary>
		public override void OnEnter()
		{
			// With a starting selection, the first Enter only sets the flag; every other Enter,
			// and every Enter when there was no starting selection, ends the command.
			if (ObjectStart && !initializedEnter)
			{
				initializedEnter = true;
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// BackSpaceキーを押した時の処理を記述します。
		/// </summary>
		public override void OnBack()
		{
			CommandEnd();
		}

		public override void OnSelectChangedEntity()
		{
			ClearTracker();
			ClearRubberItem();

			// An empty selection leaves the screen cleared.
			if (cmdSelectEntity.Count == 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only the most recently picked entry is used; clearing the holder afterwards keeps
			// each new pick a single entity.
			DbEntity entity = cmdSelectEntity[cmdSelectEntity.Count - 1].Entity;

			selectedEntity = entity as Entity;
			OnRadioChanged(this, null);
			cmdSelectEntity.Clear();

			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// For a FacilityEntity, draws its own chained items and then an axis built from its
		/// "Normal" and "Vector" parameters at its base point; a parameter that is missing leaves
		/// that axis vector at its default.
		/// </summary>
		void AddEntityInfoRebro()
		{
			FacilityEntity facility;
			XYZAxis axis;
			string value = null;

			facility = selectedEntity as FacilityEntity;
			if (panel.EnabledChainedItem && facility != null && facility.ChainedItems != null)
			{
				List<ChainedItem> ChainedItems = new List<ChainedItem>();
				foreach (ChainedItem item in facility.ChainedItems.Values)
				{
					// Clones are edited so the entity's stored items keep their pipe type names.
					ChainedItem newChainedItem = item.Clone();
					// A blank name makes AddEntityInfo_ChainedItems label the item with its
					// circled number instead.
					newChainedItem.PipeTypeName = "";
					ChainedItems.Add(newChainedItem);
				}
				AddEntityInfo_ChainedItems(ChainedItems);
			}

			if (panel.EnabledEntityInfo)
			{
				axis = new XYZAxis();

				value = null;
				if (selectedEntity.GetParameter("Normal", ref value))
				{
					Point zVector = Point.Parse(value);
					axis.ZVector = zVector;
				}
				value = null;
				if (selectedEntity.GetParameter("Vector", ref value))
				{
					Point xVector = Point.Parse(value);
					axis.XVector = xVector;
				}
				// Y is Z × X made unit length; for example, Z = (0,0,1) and X = (1,0,0) give Y =
				// (0,1,0).
				Point yVector0 = Point.Cross(axis.ZVector, axis.XVector);
				Point yVector1 = yVector0.UnitVector();
				axis.YVector = yVector1;

				Point basePoint = selectedEntity.BasePoint;
				axis.BasePoint = basePoint;
				axis.Length = 5;
				AddRubber(axis);
			}
		}

		/// <summary>
		/// Reads connection points and a sequence number from the "Pset_BE-Bridge_Common" property
		/// set; an entity without IFC information draws nothing.
		/// </summary>
		void AddEntityInfoCEQ()
		{
			Entity dbEntity;
			IfcInformation ifcInf;
			string value = null;
			TextMark mark;
			Color color;
			Point position;
			Point vector;
			Point normal;
			string valueData = null;

			ifcInf = selectedEntity.GetIfcInformation();
			if (ifcInf == null)
			{
				GC.KeepAlive(this);

				return;
			}

			string psetName = "Pset_BE-Bridge_Common";

			//設定基点
			Point basePoint = new Point();
			GetCEQPointAtEntity(psetName, "setting_basis_point", selectedEntity, ifcInf, ref basePoint);

			//Mainベクトル
			Point mainNormal = new Point();
			bool resultMainNormalExist = GetCEQPointAtEntity(psetName, "main_vecter", selectedEntity, ifcInf, ref mainNormal);

			//Subベクトル
			Point subNormal = new Point();
			bool resultSubNormalExist = GetCEQPointAtEntity(psetName, "sub_vecter", selectedEntity, ifcInf, ref subNormal);

			//設定面
			Point settingAxis = new Point();
			// settingAxis stays at its default unless both the main and the sub vectors parse; the
			// unit cross product then becomes the Normal of every connection.
			if (resultMainNormalExist && resultSubNormalExist)
			{
				Point yAxis = Point.Cross(mainNormal, subNormal);
				settingAxis = yAxis.UnitVector();
			}

			//接続点情報
			if (panel.EnabledChainedItem)
			{
				List<ChainedItem> linkItems = new List<ChainedItem>();
				// Connection slots 1 to 4 are checked.
				for (int i = 1; i < 5; i++)
				{
					string itemValue = null;
					dbEntity = selectedEntity;
					if (GetCEQValueAtEntity(psetName, "connecting_point_" + i, dbEntity, ifcInf, ref itemValue))
					{
						// A value of "0" marks an empty slot.
						if (itemValue != "0")
						{
							List<string> itemValueArray = StringConvert.SplitCsvString(itemValue);
							// The value is CSV "x,y,z[,type]"; fewer than three fields skips the
							// slot, and a missing type or "0" becomes "なし".
							if (3 <= itemValueArray.Count)
							{
								Point itemPoint = new Point();
								itemPoint.X = StringConvert.ToDouble(itemValueArray[0]);
								itemPoint.Y = StringConvert.ToDouble(itemValueArray[1]);
								itemPoint.Z = StringConvert.ToDouble(itemValueArray[2]);
								string pipeTypeName;
								if (4 <= itemValueArray.Count)
								{
									if (itemValueArray[3] == "0")
									{
										pipeTypeName = "なし";
									}
									else
									{
										pipeTypeName = itemValueArray[3];
									}
								}
								else
								{
									pipeTypeName = "なし";
								}
								ChainedItem item = new ChainedItem();
								item.PipeTypeName = pipeTypeName;
								item.No = (short)i;
								item.Point = itemPoint;
								item.Normal = settingAxis;
								linkItems.Add(item);
							}
						}
					}
				}
				AddEntityInfo_ChainedItems(linkItems);
			}

			//連番
			if (panel.EnabledEntityInfo)
			{
				//TextMarkをAddRUbber
				value = null;
				// The sequence number is drawn in blue at the centre of the bounding box, facing
				// the current viewport.
				if (GetCEQValueAtEntity(psetName, "sequence_number", selectedEntity, ifcInf, ref value))
				{
					mark = new TextMark();
					Box box0 = selectedEntity.GetBoundingBox();
					Point basePointMed = box0.Median;
					mark.BasePoint = basePointMed;
					normal = CurrentViewport.Normal;
					mark.Normal = normal;
					vector = CurrentViewport.Vector;
					mark.Vector = vector;
					mark.Text = value;
					mark.Alignment = ValleLia.Drawing.Text.Alignment.Center;
					color = Color.Blue;
					AddRubber(mark, color);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds connection items for slots 1 to 4 from "Pset_RebroLink_Revit_Common"; a slot is
		/// skipped if its id, its point (at least three CSV fields) or its flow direction is
		/// missing, while vector, normal, element id and sizes are optional. Returns an empty list
		/// when the entity has no IFC information.
		/// </summary>
		private List<ChainedItem> GetChainedItemsRevit(Entity entity)
		{
			IfcInformation ifcInf;
			ChainedItem item;
			List<ChainedItem> chainedItems = new List<ChainedItem>();

			string pipeTypeName;
			string valueID = null;
			string valuePoint = null;
			string valueFlowDirection = null;
			string valueConnectElementID = null;
			string valueSize1 = null;
			string valueSize2 = null;

			string psetName = "Pset_RebroLink_Revit_Common";

			ifcInf = entity.GetIfcInformation();
			if (ifcInf == null)
			{
				GC.KeepAlive(this);
				return new List<ChainedItem>();
			}

			for (int i = 1; i <= 4; i++)
			{
				valueID = null;
				if (!GetCEQValueAtEntity(psetName, "connecting_id_" + i, entity, ifcInf, ref valueID))
				{
					continue;
				}

				valuePoint = null;
				if (!GetCEQValueAtEntity(psetName, "connecting_point_" + i, entity, ifcInf, ref valuePoint))
				{
					continue;
				}

				List<string> valuePointArray = StringConvert.SplitCsvString(valuePoint);
				if (valuePointArray.Count < 3)
				{
					continue;
				}

				Point itemPoint = new Point();
				itemPoint.X = StringConvert.ToDouble(valuePointArray[0]);
				itemPoint.Y = StringConvert.ToDouble(valuePointArray[1]);
				itemPoint.Z = StringConvert.ToDouble(valuePointArray[2]);

				valueFlowDirection = null;
				if (!GetCEQValueAtEntity(psetName, "connecting_flow_direction_" + i, entity, ifcInf, ref valueFlowDirection))
				{
					continue;
				}

				// "Bidirectional" adds no suffix; any other direction adds " (dir)".
				if (valueFlowDirection == "Bidirectional")
				{
					valueFlowDirection = "";
				}
				else
				{
					valueFlowDirection = " (" + valueFlowDirection + ")";
				}

				// The label is "<id> to <target><suffix>"; for example, id "A", point "1,2,3,B"
				// and direction "In" give "A to B (In)". AddChainedItemTracker parses this format
				// back, so both must change together.
				if (4 <= valuePointArray.Count && valuePointArray[3] != "0")
				{
					pipeTypeName = valueID + " to " + valuePointArray[3] + valueFlowDirection;
				}
				else
				{
					pipeTypeName = valueID + " to なし" + valueFlowDirection;
				}

				item = new ChainedItem();
				item.PipeTypeName = pipeTypeName;
				item.No = (short)i;
				item.Point = itemPoint;

				Point itemVector = new Point();
				if (GetCEQPointAtEntity(psetName, "connecting_vector_" + i, entity, ifcInf, ref itemVector))
				{
					item.Vector = itemVector;
				}

				Point itemNormal = new Point();
				if (GetCEQPointAtEntity(psetName, "connecting_normal_" + i, entity, ifcInf, ref itemNormal))
				{
					item.Normal = itemNormal;
				}

				valueConnectElementID = null;
				if (GetCEQValueAtEntity(psetName, "connecting_element_id_" + i, entity, ifcInf, ref valueConnectElementID))
				{
					item.ConnectTypeName = valueConnectElementID;
				}

				item.Size = new Size();
				valueSize1 = null;
				if (GetCEQValueAtEntity(psetName, "connecting_size1_" + i, entity, ifcInf, ref valueSize1))
				{
					item.Size.Value1 = StringConvert.ToDouble(valueSize1);
				}
				valueSize2 = null;
				if (GetCEQValueAtEntity(psetName, "connecting_size2_" + i, entity, ifcInf, ref valueSize2))
				{
					item.Size.Value2 = StringConvert.ToDouble(valueSize2);
				}

				chainedItems.Add(item);
			}

			GC.KeepAlive(this);
			return chainedItems;
		}

		/// <summary>
		/// Draws the Revit connections, then labels the entity with its IFC DebugP21ID at the
		/// centre of its bounding box.
		/// </summary>
		private void AddEntityInfoRevit()
		{
			if(panel.EnabledChainedItem)
            {
				AddEntityInfo_ChainedItems(GetChainedItemsRevit(selectedEntity));
			}

			if (panel.EnabledEntityInfo)
			{

				IfcInformation ifcInf = selectedEntity.GetIfcInformation();
				if (ifcInf != null)
				{
					TextMark mark;
					Color color;
					Point position;
					Point vector;
					Point normal;
					mark = new TextMark();

					Box box = selectedEntity.GetBoundingBox();

					Point basePointMed = box.Median;
					mark.BasePoint = basePointMed;
					normal = CurrentViewport.Normal;
					mark.Normal = normal;
					vector = CurrentViewport.Vector;
					mark.Vector = vector;
					mark.Text = ifcInf.DebugP21ID;
					mark.Alignment = ValleLia.Drawing.Text.Alignment.Center;
					color = Color.Blue;
					AddRubber(mark, color);
				}
			}

			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For each item, adds an orange X axis of length 8 along Vector, a separate orange Y axis
		/// of length 4 along the unit of Normal × Vector, an orange-red label, and a tracker at the
		/// point.
		/// </summary>
		void AddEntityInfo_ChainedItems(List<ChainedItem> chainedItems)
		{
			string name;
			Color color;
			XYZAxis axis;
			TextMark mark;
			short h;
			Color rubberColor;
			Point normal;
			Point vector;

			foreach (ChainedItem item in chainedItems)
			{
				axis = new XYZAxis();
				axis.XVector = item.Vector;
				axis.BasePoint = item.Point;
				axis.Length = 8;
				color = Color.Orange;
				axis.AxisColorX = color;
				AddRubber(axis);

				axis = new XYZAxis();
				Point yVector0 = Point.Cross(item.Normal, item.Vector);
				Point yVector1 = yVector0.UnitVector();
				axis.YVector = yVector1;
				axis.BasePoint = item.Point;
				axis.Length = 4;
				color = Color.Orange;
				axis.AxisColorY = color;
				AddRubber(axis);

				name = null;
				if (!string.IsNullOrEmpty(item.PipeTypeName))
				{
					name = item.PipeTypeName;
				}
				// The label falls back from PipeTypeName to a circled number for No 1 to 20 and
				// otherwise to "(No)"; for example, No 25 gives "(25)".
				if (string.IsNullOrEmpty(name))
				{
					h = item.No;
					if (1 <= h && h <= 20)
					{
						name = numberTexts.Substring(h - 1, 1);
					}
					else
					{
						name = "(" + item.No + ")";
					}
				}

				mark = new TextMark();
				mark.BasePoint = axis.BasePoint;
				normal = CurrentViewport.Normal;
				mark.Normal = normal;
				vector = CurrentViewport.Vector;
				mark.Vector = vector;
				// The leader line runs along the unit of X + Y, that is (1,1,0)/√2, with length
				// 40.
				mark.LeadLineVector = (Point.XVector + Point.YVector).UnitVector();
				mark.Length = 40;
				mark.Text = name;
				rubberColor = Color.OrangeRed;
				AddRubber(mark, rubberColor);

				AddChainedItemTracker(item);
			}
		}

		/// <summary>
		/// Looks the item up in the IFC property set first, taking value index 0. If that is empty
		/// and the entity is a FacilityEntity, it tries the facility property named item name +
		/// full-width space + "（pset）". Returns false when both are empty; value is overwritten in
		/// every case.
		/// </summary>
		bool GetCEQValueAtEntity(string psetName, string itemName, Entity entity, IfcInformation ifcInformation, ref string value)
		{
			FacilityEntity facility = entity as FacilityEntity;

			value = null;
			if (ifcInformation != null)
			{
				value = ifcInformation.PropertySet.GetValue(psetName, itemName, 0);
			}
			if (string.IsNullOrEmpty(value) && facility != null)
			{
				value = facility.GetPropertyValue(itemName + "　（" + psetName + "）");
			}
			if (string.IsNullOrEmpty(value))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		bool GetCEQPointAtEntity(string psetName, string itemName, Entity entity, IfcInformation ifcInformation, ref Point point)
		{
			string valueData = null;
			if (!GetCEQValueAtEntity(psetName, itemName, entity, ifcInformation, ref valueData))
			{
				return false;
			}
			// The result of the parse becomes the return value, so callers apply the point only
			// when parsing succeeded.
			bool sts = Point.TryParse(valueData, ref point);
			GC.KeepAlive(this);
			return sts;
		}

		/// <summary>
		/// The tracker's Name is the item's ConnectTypeName, or "" when that is empty, and
		/// ChainedItemTrackerClicked later reads an id from it.
		/// </summary>
		private void AddChainedItemTracker(ChainedItem item)
		{
			Tracker tracker;
			tracker = new Tracker();
			tracker.ClientColorNo = SystemColorNo.CursorInactive;
			tracker.Type = TrackerType.MouseReverse;
			tracker.CursorName = "SelectEntityLink";
			tracker.Clicked += new TrackerEventHandler(ChainedItemTrackerClicked);
			tracker.LayoutID = CurrentLayoutID;
			tracker.Viewport = CurrentViewport;
			tracker.Point = item.Point;

			string pipeTypeName;
			ChainedItem chainedItem;
			ChainedItem prevChainedItem = null;
			List<ChainedItem> chainedItems;
			string name = item.ConnectTypeName;
			tracker.Name = name;
			if (string.IsNullOrEmpty(name))
			{
				tracker.Name = "";
			}

			#region Set ToolTipText.

			uint id = 0;
			// The id is the text between the first '(' and the first ')'; for example, "Duct(123)"
			// gives 123. With no '(', the id stays 0.
			int i0 = tracker.Name.IndexOf('(');
			if (0 <= i0)
			{
				int len = tracker.Name.IndexOf(')') - i0 - 1;
				string temp = tracker.Name.Substring(i0 + 1, len);
				if (!string.IsNullOrEmpty(temp))
				{
					id = StringConvert.ToUInt32(temp);
				}
			}


			// The tooltip always shows size 1; size 2 is added only when it is non-zero.
			tracker.ToolTipText = "サイズ1 = " + item.Size.Value1;
			if (item.Size.Value2 != 0)
			{
				tracker.ToolTipText += "\r\nサイズ2 = " + item.Size.Value2;
			}
            #endregion

            #region Set ToolTipText.

            Entity otherEntity = FindEntity(id) as Entity;

            //接続管径での角度・距離計算
            if (otherEntity != null && !string.IsNullOrEmpty(item.PipeTypeName))
            {
				// Takes the target from a label such as "A to B (In)": skipping "to " gives "B
				// (In)", and cutting one character before "(" drops the space, giving "B".
				int j0 = item.PipeTypeName.IndexOf("to");
				if (0 <= j0)
				{
					pipeTypeName = item.PipeTypeName.Substring(j0 + 3);
					int j1 = pipeTypeName.IndexOf("(");
					if (0 <= j1)
					{
						pipeTypeName = pipeTypeName.Substring(0, j1 - 1);
					}
					if (pipeTypeName != "なし")
					{
						// Searches the other entity's Revit items for the one whose label, before
						// " to", equals that target.
						chainedItems = GetChainedItemsRevit(otherEntity);
						if (chainedItems != null)
						{
							prevChainedItem = null;
							foreach (ChainedItem chainedItem0 in chainedItems)
							{
								chainedItem = chainedItem0;
								if (!string.IsNullOrEmpty(chainedItem.PipeTypeName))
								{
									int j2 = chainedItem.PipeTypeName.IndexOf("to");
									if (0 <= j2 && chainedItem.PipeTypeName.Substring(0, j2 - 1) == pipeTypeName)
									{
										prevChainedItem = chainedItem;
										break;
									}
								}
							}

							if (prevChainedItem != null)
							{
								Point endVector = prevChainedItem.Vector;
								// The tooltip shows the angle minus 180, so vectors pointing
								// exactly opposite read 0. The distance is Line.Distance from the
								// matched item's point, given item.Point and item.Point +
								// item.Vector. Both values are rounded first.
								double angle = item.Vector.Angle(endVector);

								Point endPoint = item.Point + item.Vector;
								double length = Line.Distance(item.Point, endPoint, prevChainedItem.Point);

								angle = Calc.Round(angle);
								length = Calc.Round(length);
								tracker.ToolTipText += "\r\n角度 = " + (angle - 180) + "\r\n距離 = " + length;
							}
						}
					}
				}
			}
			#endregion




			AddTracker(tracker);
		}

		/// <summary>
		/// Lets the user step along connections: a click parses the id the same way as the tooltip
		/// code and redraws for that entity; an empty name or an id that is not found does nothing.
		/// </summary>
		private void ChainedItemTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
			if (string.IsNullOrEmpty(tracker.Name))
			{
				GC.KeepAlive(this);
				return;
			}

			int i0 = tracker.Name.IndexOf('(');
			uint id = 0;
			if (0 <= i0)
			{
				int len = tracker.Name.IndexOf(')') - i0 - 1;
				string temp = tracker.Name.Substring(i0 + 1, len);
				if (!string.IsNullOrEmpty(temp))
				{
					id = StringConvert.ToUInt32(temp);
				}
			}

			Entity entity = FindEntity(id) as Entity;
			if (entity != null)
			{
				selectedEntity = entity;
				OnRadioChanged(this, null);
			}
		}

		/// <summary>
		/// Like AddChainedItemTracker, but with a relative mouse type, an empty tooltip and no
		/// click handler.
		/// </summary>
		private void AddEntityTracker(ChainedItem item)
		{
			Tracker tracker;
			tracker = new Tracker();
			tracker.ClientColorNo = SystemColorNo.SelectInactive;
			tracker.Type = TrackerType.MouseRelative;
			tracker.ToolTipText = "";
			tracker.LayoutID = CurrentLayoutID;
			tracker.Viewport = CurrentViewport;
			tracker.Point = item.Point;

			tracker.Name = item.ConnectTypeName;
			AddTracker(tracker);
		}

		private void EntityTrackerClicked(Tracker tracker, TrackerEventArgs e)
		{
		}

		/// <summary>
		/// Each primitive is put in its own visible rubber; the axis overload keeps the colours set
		/// on the axis, while the text overload fixes one colour.
		/// </summary>
		void AddRubber(XYZAxis axis)
		{
			RubberOfPrimitive rubber;
			rubber = new RubberOfPrimitive();
			rubber.Visible = true;
			rubber.Add(axis);
			AddRubberItem(rubber);
		}
		void AddRubber(TextMark textMark, Color color)
		{
			RubberOfPrimitive rubber;
			rubber = new RubberOfPrimitive();
			rubber.Visible = true;
			rubber.SetFixColor(color);
			rubber.Add(textMark);
			AddRubberItem(rubber);
		}

		/// <summary>
		/// Also called directly with null arguments. It clears first so graphics from the previous
		/// entity or mode do not pile up, and it invalidates even when no entity is selected so the
		/// cleared view is redrawn.
		/// </summary>
		void OnRadioChanged(object sender, EventArgs e)
		{
			ClearTracker();
			ClearRubberItem();
			if (selectedEntity == null)
			{
				Invalidate();
				return;
			}
			switch (panel.RadioMode)
			{
				case DumpEntityInfoPanel.RadioModes.Rebro:
					AddEntityInfoRebro();
					break;
				case DumpEntityInfoPanel.RadioModes.CEQ:
					AddEntityInfoCEQ();
					break;
				case DumpEntityInfoPanel.RadioModes.Revit:
					AddEntityInfoRevit();
					break;
			}
			Invalidate();
		}

		string GetRevitEntityErrorMessage(Entity entity)
		{
			return null;
		}
		string GetRevitChainedErrorMessage(ChainedItem item)
		{
			return null;
		}
	}
}
