/*
 * Implements the document-side queries and actions behind the marker panel, the marker-add dialog,
 * progress management, beam clearance checks and command dispatch. Marker methods resolve a marker
 * by ID, read its linked IDs through GetMarkerLinkedEntities or Marker.GetLinkedList, and then
 * look those IDs up in the database, keeping only pins where pins are wanted. GetDistanceUnderBeam
 * and GetProgressManagementSliderRange scan this database and its external reference databases.
 * OnBatchCommand and OnInterruptCommand parse a command string, build the command, and keep it on
 * innerCommands for the duration of its run.
 */
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
	{
		/// <summary>
		/// Builds (pin ID, base point) pairs for the pins among the marker's shape links; linked
		/// entities that are not pins are skipped. Each base point is passed through Round(2)
		/// before it is stored.
		/// </summary>
		public override System.Collections.Generic.List<System.Tuple<System.UInt32, ValleLia.Math.Point>> GetPinPositionsForMarkerAddDlg(uint markerID)
        {
			System.Collections.Generic.List<System.Tuple<System.UInt32, ValleLia.Math.Point>> pinPositions = new System.Collections.Generic.List<System.Tuple<System.UInt32, ValleLia.Math.Point>>();
			// Shapes only (includeShapes true, includeTargetEntities false), so target entities
			// never reach this loop.
			foreach (ValleLia.Tools.EntityKey entityKey in this.GetMarkerLinkedEntities(markerID, true, false))
			{
				ValleLia.Entities.General.Pin item = this.database.FindEntity(entityKey.ExternalID, entityKey.EntityID) as ValleLia.Entities.General.Pin;
				if (item != null)
				{
					ValleLia.Math.Point basePoint = item.BasePoint;
					basePoint.Round(2);
					System.Tuple<System.UInt32, ValleLia.Math.Point> pinPos = new System.Tuple<System.UInt32, ValleLia.Math.Point>(item.ID, basePoint);
					pinPositions.Add(pinPos);
				}
			}
			System.GC.KeepAlive(this);
			return pinPositions;
		}

		/// <summary>
		/// Builds (key, label) pairs for the marker's target entities, both local and external, for
		/// the add dialog. Keys that no longer resolve to an entity are left out.
		/// </summary>
		public override System.Collections.Generic.List<System.Tuple<ValleLia.Tools.EntityKey, System.String>> GetTargetEntitiesForMarkerAddDlg(System.UInt32 markerID)
		{
			System.Collections.Generic.List<System.Tuple<ValleLia.Tools.EntityKey, System.String>> targetEntities = new System.Collections.Generic.List<System.Tuple<ValleLia.Tools.EntityKey, System.String>>();
			foreach (ValleLia.Tools.EntityKey entityKey in this.GetMarkerLinkedEntities(markerID, false, true))
			{
				ValleLia.Databases.DbEntity item = this.database.FindEntity(entityKey.ExternalID, entityKey.EntityID);
				if (item != null)
				{
					// The suffix is added only for keys from an external database, so entity 42
					// named "Duct" gives "Duct(42)" locally and "Duct(42-3)" from external
					// database 3.
					string text = (entityKey.ExternalID != 0) ? ("-" + item.ExternalID) : "";
                    string label = item.TargetEntityName + "(" + item.ID + text + ")";
					// The key is rebuilt from the found entity's own IDs, not copied from the
					// lookup key.
					ValleLia.Tools.EntityKey key = new ValleLia.Tools.EntityKey(item.ExternalID, item.ID);
					System.Tuple<ValleLia.Tools.EntityKey, System.String> target = new System.Tuple<ValleLia.Tools.EntityKey, System.String>(key, label);
					targetEntities.Add(target);
				}
			}
			System.GC.KeepAlive(this);
			return targetEntities;
		}

		/// <summary>
		/// Lists every scene in the database as a (Guid, Name, TabName) triple, in the database's
		/// own order.
		/// </summary>
		public override System.Collections.Generic.List<System.Tuple<System.String, System.String, System.String>> GetCGScenesForMarker()
		{
			System.Collections.Generic.List<System.Tuple<System.String, System.String, System.String>> scenes = new System.Collections.Generic.List<System.Tuple<System.String, System.String, System.String>>();
			foreach (ValleLia.Shading.Scene item in this.database.Scenes)
			{
				System.Tuple<System.String, System.String, System.String> text = new System.Tuple<System.String, System.String, System.String>(item.Guid, item.Name, item.TabName);
				scenes.Add(text);
			}
			System.GC.KeepAlive(this);
			return scenes;
		}

		/// <summary>
		/// Collects the keys linked to a marker, choosing shapes, target entities or both through
		/// the two flags. An unknown marker ID, or an ID that is not a marker, gives an empty
		/// collection. Both bool parameters are marshalled as one-byte values.
		/// </summary>
		public override ValleLia.Tools.EntityKeys GetMarkerLinkedEntities(System.UInt32 markerID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean includeShapes, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean includeTargetEntities)
        {
			ValleLia.Tools.EntityKeys allMarkerLinkedEntityIDs = new ValleLia.Tools.EntityKeys();
			ValleLia.Entities.Drawing.Marker marker = this.database.FindEntity(markerID) as ValleLia.Entities.Drawing.Marker;
			if (marker == null)
            {
				System.GC.KeepAlive(this);
				return allMarkerLinkedEntityIDs;
			}
			if (includeShapes)
            {
				foreach (System.UInt32 shapeID in marker.GetLinkedListOnlyShape())
				{
					// Shape links are local IDs, so they are keyed with external ID 0.
					allMarkerLinkedEntityIDs.Add(0, shapeID);
				}
			}
			if (includeTargetEntities)
            {
				foreach (System.UInt32 targetEntityID in marker.GetLinkedListOnlyTargetEntity())
				{
					allMarkerLinkedEntityIDs.Add(0, targetEntityID);
				}
				// External target entities already carry their own keys and are appended after the
				// local ones.
				allMarkerLinkedEntityIDs.AddRange(marker.GetExternalTargetEntities());
			}
			System.GC.KeepAlive(this);
			return allMarkerLinkedEntityIDs;
		}

		/// <summary>
		/// Builds one MarkerPinItem for each pin linked to each marker selected in the marker
		/// panel, combining the marker's number, type and title with the pin's base point and
		/// bounding box. A pin linked from two selected markers yields two items.
		/// </summary>
		public override ValleLia.Tools.MarkerPinItems GetMarkerPinItems()
		{
			ValleLia.Math.Point point = new ValleLia.Math.Point();
			ValleLia.Math.Box box = new ValleLia.Math.Box();
			ValleLia.Tools.MarkerPinItems markerPinItems = new ValleLia.Tools.MarkerPinItems();
			foreach (ValleLia.Drawing.MarkerPanel.MarkerItem markerItem in this.MarkerPanel.GetSelectedItems())
            {
                ValleLia.Entities.Drawing.Marker marker = this.database.FindEntity(markerItem.ID) as ValleLia.Entities.Drawing.Marker;
                if (marker != null)
                {
                    System.Collections.Generic.List<System.UInt32> allMarkerLinkedEntityIDs = marker.GetLinkedList();
					if (allMarkerLinkedEntityIDs != null && 0 != allMarkerLinkedEntityIDs.Count)
                    {
						foreach (System.UInt32 linkedEntityID in allMarkerLinkedEntityIDs)
                        {
							ValleLia.Entities.General.Pin pin = this.database.FindEntity(linkedEntityID) as ValleLia.Entities.General.Pin;
							uint markerId = marker.ID;
							// For marker 15 this is "MarkerTargetEntity(15)"; pins that already
							// hold that linkage item are skipped.
							string linkageItem = "MarkerTargetEntity" + "(" + markerId.ToString() + ")";
							if ((pin != null) && !pin.ContainsLinkageItem(linkageItem))
                            {
								ValleLia.Tools.MarkerPinItem item = new ValleLia.Tools.MarkerPinItem();
								ValleLia.Tools.EntityKey entityKey = new ValleLia.Tools.EntityKey(pin.ExternalID, pin.ID);
								item.EntityKey = entityKey;
								item.No = marker.MarkerNo;
								item.Type = marker.Type;
								item.Title = marker.Title;
								point = pin.BasePoint;
								item.BasePoint = point;
								box = pin.GetBoundingBox();
								item.Box = box;
								markerPinItems.Add(item);
							}
						}
                    }
                }
            }
            System.GC.KeepAlive(this);
			return markerPinItems;
		}

        /// <summary>
        /// Returns the text of three pin properties for each pin among the marker's shape links,
        /// ordered as the marker lists them. Links that match no pin in the database produce no
        /// entry.
        /// </summary>
        public override System.Collections.Generic.List<ValleLia.Tools.MarkerPinPropertyItem> GetMarkerPinPropertyItems(uint markerID)
        {
            ValleLia.Tools.EntityKeys allMarkerLinkedEntityIDs = this.GetMarkerLinkedEntities(markerID, true, false);
            // Working copy: matched keys are removed from it so the pin scan can stop once every
            // linked key has been found, while allMarkerLinkedEntityIDs keeps the original order
            // for the output.
            ValleLia.Tools.EntityKeys targets = new ValleLia.Tools.EntityKeys(allMarkerLinkedEntityIDs);
            ValleLia.Tools.EntityKeyDictionary<ValleLia.Tools.MarkerPinPropertyItem> entityKeyPinPropertyItems = new ValleLia.Tools.EntityKeyDictionary<ValleLia.Tools.MarkerPinPropertyItem>();
            // Walks the pins of this database and matches each against the remaining keys by
            // (external ID, ID).
            foreach (ValleLia.Entities.General.Pin pin in this.database.get_Entities(typeof(ValleLia.Entities.General.Pin)))
            {
                int index = targets.IndexOf(pin.ExternalID, pin.ID);
                if (0 <= index)
                {
                    ValleLia.Tools.MarkerPinPropertyItem item = new ValleLia.Tools.MarkerPinPropertyItem();
                    item.BasePoint = pin.GetPropertyText("Geometry.BasePoint");
                    item.BaseFloor = pin.GetPropertyText("FloorAndHeight.BaseFloor");
                    item.Height = pin.GetPropertyText("FloorAndHeight.HeightFromBaseFloor");
                    ValleLia.Tools.EntityKey targetEntityKey = targets[index];
                    entityKeyPinPropertyItems[targetEntityKey] = item;
                    targets.Remove(pin.ExternalID, pin.ID);
                    if (0 == targets.Count)
                        break;
                }
            }
            System.Collections.Generic.List<ValleLia.Tools.MarkerPinPropertyItem> pinPropertyItems = new System.Collections.Generic.List<ValleLia.Tools.MarkerPinPropertyItem>();
            // Second pass restores the marker's link order, because the dictionary was filled in
            // database scan order.
            foreach (ValleLia.Tools.EntityKey targetEntityKey in allMarkerLinkedEntityIDs)
            {
                if (entityKeyPinPropertyItems.ContainsKey(targetEntityKey))
                {
                    pinPropertyItems.Add(entityKeyPinPropertyItems[targetEntityKey]);
                }
            }
            System.GC.KeepAlive(this);
            return pinPropertyItems;
        }

        /// <summary>
        /// Calls EntityToFrontModelEntity on each pin linked to the marker. An unknown marker or
        /// one with no links returns without doing anything, and non-pin links are ignored.
        /// </summary>
        public override void EntityToFrontForPins(System.UInt32 markerID)
		{
            ValleLia.Entities.Drawing.Marker marker = this.database.FindEntity(markerID) as ValleLia.Entities.Drawing.Marker;
            if (marker == null)
            {
                System.GC.KeepAlive(this);
                return;
            }

            System.Collections.Generic.List<System.UInt32> allMarkerLinkedEntityIDs = marker.GetLinkedList();
            if (allMarkerLinkedEntityIDs == null || 0 == allMarkerLinkedEntityIDs.Count)
            {
                System.GC.KeepAlive(this);
                return;
            }

            foreach (uint linkedEntityID in allMarkerLinkedEntityIDs)
            {
                ValleLia.Entities.General.Pin pin = this.database.FindEntity(linkedEntityID) as ValleLia.Entities.General.Pin;
                if (pin != null)
                {
                    this.database.EntityToFrontModelEntity(pin);
                }
            }
            System.GC.KeepAlive(this);
        }

		/// <summary>
		/// Has every marker in the database queue itself on the marker panel's work list through
		/// AddMakerPanelWorkList.
		/// </summary>
		public override void CollectMarkerInfo()
		{
			foreach (ValleLia.Entities.Drawing.Marker marker in this.database.get_Entities(typeof(ValleLia.Entities.Drawing.Marker)))
			{
				marker.AddMakerPanelWorkList();
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Marks the database's markers as needing a save if any entity in the added, removed or
		/// backup sets is a Marker, or an IMarker whose IsMarkerShape is true.
		/// </summary>
		public override void UpdateNeedSaveMarkerByViewer(ValleLia.Databases.DbEntities addEntities, ValleLia.Databases.DbEntities removeEntities, ValleLia.Databases.DbEntities backupEntities)
		{
			System.Collections.Generic.List<ValleLia.Databases.DbEntities> entitiesList = new System.Collections.Generic.List<ValleLia.Databases.DbEntities>();
			entitiesList.Add(addEntities);
			entitiesList.Add(removeEntities);
			entitiesList.Add(backupEntities);
			foreach (var entities in entitiesList)
			{
				foreach (ValleLia.Databases.DbEntity dbEntity in entities)
				{
					ValleLia.Entities.Drawing.Marker marker = dbEntity as ValleLia.Entities.Drawing.Marker;
					ValleLia.Entities.IMarker iMarker = dbEntity as ValleLia.Entities.IMarker;
					if ((marker == null) && ((iMarker == null) || !iMarker.IsMarkerShape))
					{
						continue;
					}
					// One match is enough, so SetMarkerDirty runs at most once and the remaining
					// entities are not examined.
					this.database.SetMarkerDirty();
					System.GC.KeepAlive(this);
					return;
				}
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Loads the progress-management colour settings from the database's settings into the
		/// check-mode settings.
		/// </summary>
		public override void ProgressManagementLoad()
		{
			ValleLia.Databases.Database database = this.database;
			this.CheckModeSetting.CheckProgressManagementColorSettings.Load(database.Settings);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Finds the earliest and latest date held in the named parameter across all entities of
		/// this database and of each external reference database. It returns false when the name is
		/// empty or no value parses as a date; startTime and endTime are then left as the caller
		/// passed them.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override System.Boolean GetProgressManagementSliderRange(System.String parameterName, ref System.DateTime startTime, ref System.DateTime endTime)
		{
			if (string.IsNullOrEmpty(parameterName))
			{
				System.GC.KeepAlive(this);
				return false;
			}
			System.Collections.Generic.List<ValleLia.Databases.DbEntities> dbEntitiesList = new System.Collections.Generic.List<ValleLia.Databases.DbEntities>();
			dbEntitiesList.Add(this.database.FindEntities());
			foreach (ValleLia.Databases.ExternalReferenceDatabases.Item item in this.database.ExternalReferenceDatabases)
			{
				dbEntitiesList.Add(item.Database.FindEntities());
			}

			// The first parsed date seeds both ends; each later one can only widen the range, so
			// parsed dates A < B < C give start A and end C whatever order they are found in.
			System.Boolean initialized = false;
			foreach (ValleLia.Databases.DbEntities dbEntities in dbEntitiesList)
			{
				foreach (ValleLia.Databases.DbEntity dbEntity in dbEntities)
				{
					ValleLia.Entities.Entity entity = dbEntity as ValleLia.Entities.Entity;
					if (entity == null)
						continue;
					string headValue = null;
					if (!entity.GetParameter(parameterName, ref headValue))
						continue;
					if (string.IsNullOrEmpty(headValue))
						continue;
					System.DateTime tempDateTime = default(System.DateTime);
					// Entities lacking the parameter, with an empty value or with a value that
					// does not parse are skipped rather than failing the whole scan.
					if (!StringConvert.TryToDateTime(headValue, ref tempDateTime, true))
						continue;
					if (!initialized)
					{
						startTime = tempDateTime;
						endTime = tempDateTime;
						initialized = true;
					}
					else
					{
						if (tempDateTime < startTime)
							startTime = tempDateTime;
						if (tempDateTime > endTime)
							endTime = tempDateTime;
					}
				}
			}
			System.GC.KeepAlive(this);
			return initialized;
		}

		/// <summary>
		/// Delegates to Commands.Utility.GetSleevesForInterferenceBeamPenetrationArea and returns
		/// its keys unchanged.
		/// </summary>
		public override ValleLia.Tools.EntityKeys GetSleevesForInterferenceBeamPenetrationArea(System.Collections.Generic.List<ValleLia.Databases.DbEntities> dbEntitiesList)
        {
			ValleLia.Tools.EntityKeys sleeves = ValleLia.Commands.Utility.GetSleevesForInterferenceBeamPenetrationArea(dbEntitiesList);
			System.GC.KeepAlive(this);
			return sleeves;
		}

		/// <summary>
		/// Looks for the first FabricateNumberPanel among the open debug panels and refreshes its
		/// numbering; if none is open, nothing happens.
		/// </summary>
		public override void UpdateFabricateNumberPanel()
        {
			ValleLia.Commands.Fabricate.FabricateNumberPanel panel = null;
			foreach (System.Windows.Forms.UserControl userControl in debugPanels.Values)
			{
				panel = userControl as ValleLia.Commands.Fabricate.FabricateNumberPanel;
				if (panel != null)
					break;
			}
			if (panel == null)
			{
				System.GC.KeepAlive(this);
				return;
			}
			panel.UpdateNumberingPanel();
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Measures how far the top of the box reaches above the ceilings it overlaps, working in
		/// heights only. Ceilings whose lower normal is not parallel to Z go into distanceUpper,
		/// those parallel to Z into distanceCeiling, and each keeps its smallest gap; -1 means
		/// nothing has been found yet.
		/// </summary>
		public override System.Double GetDistanceUnderBeam(ValleLia.Math.Box box)
		{
			System.Double distanceUpper = -1.0;
			System.Double distanceCeiling = -1.0;

			foreach (ValleLia.Entities.Architecture.ACeiling aceiling in database.get_Entities(typeof(ValleLia.Entities.Architecture.ACeiling)))
			{
				ValleLia.Math.Box checkBox = aceiling.GetBoundingBox();
				if (!box.IsOverlap(checkBox))
					continue;
				ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
				ValleLia.Math.Point normal = aceiling.NormalOfLower;
				if (!normal.IsParallel(zVector))
				{
					ValleLia.Math.Point basePoint = aceiling.BasePoint;
					// A gap is counted only when it is positive or near zero, so ceilings whose
					// base lies above the box top are ignored. A box top at 3000 over a base at
					// 2700 gives 300.
					System.Double h = box.UpperHeight - basePoint.Z;
					if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
					{
						if (h < distanceUpper || distanceUpper < 0.0)
						{
							distanceUpper = h;
						}
					}
				}
				else
				{
					ValleLia.Math.Point basePoint = aceiling.BasePoint;
					System.Double h = box.UpperHeight - basePoint.Z;
					if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
					{
						if (h < distanceCeiling || distanceCeiling < 0.0)
						{
							distanceCeiling = h;
						}
					}
				}
			}
			// Polygon meshes count only when their IFC information marks them as ceiling
			// coverings; the box normal decides which of the two distances they feed.
			foreach (ValleLia.Entities.General.PolygonMesh polygonMesh in database.get_Entities(typeof(ValleLia.Entities.General.PolygonMesh)))
			{
				if ((polygonMesh.GetIfcInformation() != null) && polygonMesh.GetIfcInformation().IsIfcCoveringCeiling())
				{
					ValleLia.Math.Box checkBox = polygonMesh.GetBoundingBox();
					if (!box.IsOverlap(checkBox))
						continue;
					ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
					if (!checkBox.Normal.IsParallel(zVector))
					{
						ValleLia.Math.Point basePoint = polygonMesh.BasePoint;
						System.Double h = box.UpperHeight - basePoint.Z;
						if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
						{
							if (h < distanceUpper || distanceUpper < 0.0)
							{
								distanceUpper = h;
							}
						}
					}
					else
					{
						// Flat meshes are measured to the bottom of their bounding box, not to
						// their base point.
						System.Double h = box.UpperHeight - checkBox.LowerHeight;
						if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
						{
							if (h < distanceCeiling || distanceCeiling < 0.0)
							{
								distanceCeiling = h;
							}
						}
					}
				}
			}
			// External reference ceilings and meshes are checked only when this database is not
			// itself an external one, using the same rules as the local loops.
			if (!database.IsExternal && (database.ExternalReferenceDatabases != null) && (0 < database.ExternalReferenceDatabases.Count))
			{
				foreach (ValleLia.Databases.ExternalReferenceDatabases.Item extItem in database.ExternalReferenceDatabases)
				{
					foreach (ValleLia.Entities.Architecture.ACeiling aceiling in extItem.Database.get_Entities(typeof(ValleLia.Entities.Architecture.ACeiling)))
					{
						ValleLia.Math.Box checkBox = aceiling.GetBoundingBox();
						if (!box.IsOverlap(checkBox))
							continue;
						ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
						ValleLia.Math.Point normal = aceiling.NormalOfLower;
						if (!normal.IsParallel(zVector))
						{
							ValleLia.Math.Point basePoint = aceiling.BasePoint;
							System.Double h = box.UpperHeight - basePoint.Z;
							if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
							{
								if (h < distanceUpper || distanceUpper < 0.0)
								{
									distanceUpper = h;
								}
							}
						}
						else
						{
							ValleLia.Math.Point basePoint = aceiling.BasePoint;
							System.Double h = box.UpperHeight - basePoint.Z;
							if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
							{
								if (h < distanceCeiling || distanceCeiling < 0.0)
								{
									distanceCeiling = h;
								}
							}
						}
					}
					foreach (ValleLia.Entities.General.PolygonMesh polygonMesh in extItem.Database.get_Entities(typeof(ValleLia.Entities.General.PolygonMesh)))
					{
						if ((polygonMesh.GetIfcInformation() != null) && polygonMesh.GetIfcInformation().IsIfcCoveringCeiling())
						{
							ValleLia.Math.Box checkBox = polygonMesh.GetBoundingBox();
							if (!box.IsOverlap(checkBox))
								continue;
							ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
							if (!checkBox.Normal.IsParallel(zVector))
							{
								ValleLia.Math.Point basePoint = polygonMesh.BasePoint;
								System.Double h = box.UpperHeight - basePoint.Z;
								if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
								{
									if (h < distanceUpper || distanceUpper < 0.0)
									{
										distanceUpper = h;
									}
								}
							}
							else
							{
								System.Double h = box.UpperHeight - checkBox.LowerHeight;
								if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
								{
									if (h < distanceCeiling || distanceCeiling < 0.0)
									{
										distanceCeiling = h;
									}
								}
							}
						}
					}
				}
			}
			// A non-parallel ceiling closer than the nearest parallel one makes the result -1.
			// With a box top at 3000, a parallel ceiling at 2700 (gap 300) and a non-parallel one
			// at 2900 (gap 100), the result is -1.
			if (0.0 <= distanceUpper && distanceUpper < distanceCeiling)
            {
				System.GC.KeepAlive(this);
				return -1.0;
			}
			if (0.0 <= distanceCeiling)
			{
				return distanceCeiling;
			}
			if (0.0 <= distanceUpper)
            {
				return distanceCeiling;
			}
			// Only when no ceiling was found at all do room zones with a Z-parallel normal stand
			// in, their ceiling height taken as base Z plus Depth. A zone at Z 0 with Depth 2800
			// under a box top at 3000 gives 200.
			foreach (ValleLia.Entities.General.Zone zone in database.get_Entities(typeof(ValleLia.Entities.General.Zone)))
			{
				if (!zone.IsRoom)
					continue;
				ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
				ValleLia.Math.Point normal = zone.Normal;
				if (!normal.IsParallel(zVector))
					continue;
				ValleLia.Math.Box checkBox = zone.GetBoundingBox();
				if (!box.IsOverlap(checkBox))
					continue;
				ValleLia.Math.Point basePoint = zone.BasePoint;
				System.Double height = zone.Depth + basePoint.Z;
				System.Double h = box.UpperHeight - height;
				if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
				{
					if (h < distanceCeiling || distanceCeiling < 0.0)
					{
						distanceCeiling = h;
					}
				}
			}
			if (!database.IsExternal && (database.ExternalReferenceDatabases != null) && (0 < database.ExternalReferenceDatabases.Count))
			{
				foreach (ValleLia.Databases.ExternalReferenceDatabases.Item extItem in database.ExternalReferenceDatabases)
				{
					foreach (ValleLia.Entities.General.Zone zone in extItem.Database.get_Entities(typeof(ValleLia.Entities.General.Zone)))
					{
						if (!zone.IsRoom)
							continue;
						ValleLia.Math.Point zVector = ValleLia.Math.Point.ZVector;
						ValleLia.Math.Point normal = zone.Normal;
						if (!normal.IsParallel(zVector))
							continue;
						ValleLia.Math.Box checkBox = zone.GetBoundingBox();
						if (!box.IsOverlap(checkBox))
							continue;
						ValleLia.Math.Point basePoint = zone.BasePoint;
						System.Double height = zone.Depth + basePoint.Z;
						System.Double h = box.UpperHeight - height;
						if (h > 0.0 || ValleLia.Math.Calc.IsNearZero(h))
						{
							if (h < distanceCeiling || distanceCeiling < 0.0)
							{
								distanceCeiling = h;
							}
						}
					}
				}
			}
			System.GC.KeepAlive(this);
			// Still -1 when neither ceilings nor rooms produced a gap.
			return distanceCeiling;
		}

		/// <summary>
		/// Cancels the entity-tree ID command if it is running, then clears the tree and list
		/// selection. The clear reports, through the ref argument, the frame IDs to reactivate.
		/// </summary>
		public void LoseEntityTreePanel()
		{
			ValleLia.Tools.UInt32CollectionDictionary activeFrameIDs4setActive = null;
			if (command != null)
			{
				string commandName = "Cmd.Drawing.EntityTree.SetEntityID";
				if (command.ID == commandName)
				{
					this.OnCommand("Cmd.Operation.Cancel");
				}
			}
			activeFrameIDs4setActive = null;
			// When the clear reports true, the pickup rubber item is reset and the current
			// operation cancelled.
			if (EntityTreePanel.TreeAndListSelectedClear(ref activeFrameIDs4setActive))
			{
				SetPickupRubberItem(null);
				this.OnCommand("Cmd.Operation.Cancel");
			}
			// In check mode, the collected frames have their drawing entities refreshed from the
			// model entities before the shading is updated and redrawn.
			if (database.CheckMode && (0 < activeFrameIDs4setActive.Count))
			{
				Database.SetUpdateDrawEntityByModelEntity(activeFrameIDs4setActive);
				UpdateShadingEntity();
				RedrawShading();
			}
		}

		/// <summary>
		/// Runs a command string such as "Cmd.Drawing.Foo|a|b" in batch mode and returns BatchRun's
		/// result, or -1 when the string is rejected.
		/// </summary>
		public int OnBatchCommand(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				System.GC.KeepAlive(this);
				return -1;
			}
			// The part before the first '|' is split on '.', so the example gives ["Cmd",
			// "Drawing", "Foo"]; at least three segments starting with "Cmd" are required.
			string[] info = id.Split(new char[]
			{
				'|'
			})[0].Split(new char[]
			{
				'.'
			});
			if (info.Length < 3)
			{
				System.GC.KeepAlive(this);
				return -1;
			}
			if (info[0] != "Cmd")
			{
				System.GC.KeepAlive(this);
				return -1;
			}
			// CreateInstance returning null is also treated as a rejected string.
			ValleLia.Commands.Command innerCommand = ValleLia.Commands.Command.CreateInstance(info);
			if (innerCommand == null)
			{
				System.GC.KeepAlive(this);
				return -1;
			}
			// The command sits on innerCommands only while BatchRun executes. BatchRun gets both
			// the dotted segments and the full '|' split, whose first element is the command name
			// itself.
			innerCommands.Push(innerCommand);
			int result = innerCommand.BatchRun(info, id.Split(new char[]
			{
				'|'
			}), this, this.database);
			innerCommands.Pop();
			System.GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Same parsing as OnBatchCommand, but calls InterruptRun and reports nothing back;
		/// rejected strings are silently ignored.
		/// </summary>
		public override void OnInterruptCommand(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				System.GC.KeepAlive(this);
				return;
			}
			string[] info = id.Split(new char[]
			{
				'|'
			})[0].Split(new char[]
			{
				'.'
			});
			if (info.Length < 3)
			{
				System.GC.KeepAlive(this);
				return;
			}
			if (info[0] == "Cmd")
			{
				ValleLia.Commands.Command innerCommand = ValleLia.Commands.Command.CreateInstance(info);
				if (innerCommand != null)
				{
					innerCommands.Push(innerCommand);
					innerCommand.InterruptRun(info, id.Split(new char[]
					{
					'|'
					}), this, this.database);
					innerCommands.Pop();
				}
			}
			System.GC.KeepAlive(this);
		}
	}
}
