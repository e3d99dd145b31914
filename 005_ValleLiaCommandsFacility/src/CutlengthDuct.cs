/*
 * Re-splits a run of parallel duct routes into standard lengths, starting from whichever end the
 * user picks with a two-arrow tracker. OnCommandStatus, OnInitialize and OnStart accept a
 * preselection or let the user pick after the command starts. OnSelectChangedEntity calls
 * GetEntities, which fills the shared fields entities, routeInfo, layoutID and viewport.
 * GetEntities gathers the ducts and merges their extents into one span. SetTrackerButton then
 * reads that state to place the tracker. When an arrow is chosen, the handler passes the direction
 * to CutlengthDuctEntities, which calls each affected container, flushes the updates and ends the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class CutlengthDuct : Command
	{
		private SelectEntity selectEntity;

		private new DbEntities entities;

		private ExpandRouteInfo routeInfo;

		private uint layoutID;

		private Viewport viewport;

		private TrackerDirection2 trackerDirection2;

		/// <summary>
		/// Enabled when nothing is selected, since ducts can then be picked after the start. It is
		/// also enabled when at least one selected entity is a route duct outside unit charts whose
		/// direction, transformed by its viewport, is not IsNearXY. The loop stops at the first
		/// such match.
		/// </summary>
		public static new void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (0 < selectEntity.Count)
			{
				int iChg = 0;
				while (iChg < selectEntity.Count)
				{
					FacilityEntity facilityEntity = selectEntity[iChg].Entity as FacilityEntity;
					if (facilityEntity != null && !facilityEntity.IsUnitChart() && facilityEntity.IsRoute() && facilityEntity.IsDuct() && selectEntity[iChg].Viewport != null)
					{
						Matrix transformMatrix = selectEntity[iChg].Viewport.TransformMatrix;
						Point t = facilityEntity.Vector * transformMatrix;
						if (!t.IsNearXY())
						{
							status.Enabled = true;
							break;
						}
					}
					iChg = checked(iChg + 1);
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Without a preselection the ducts are selected after the start; ObjectStart also
			// decides whether OnEnd clears the selection.
			ObjectStart = selectEntity.Count > 0;
			this.selectEntity = selectEntity;
			trackerDirection2 = new TrackerDirection2();
			trackerDirection2.Selected += TrackerDirection2_Selected;
			trackerDirection2.ToolTipText0 = "割り直す基準を指定してください";
			trackerDirection2.ToolTipText1 = "割り直す基準を指定してください";
			trackerDirection2.FirstDrawMouseMove = true;
			AddTracker(trackerDirection2);
			return true;
		}

		public override void OnStart()
		{
			if (Application.get_Debug("ラバー色表示"))
			{
				RubberColorInRubberEntities = true;
			}
			SelectItem = selectEntity;
		}

		/// <summary>
		/// Discards entity updates still pending and the dummy highlight. The selection is cleared
		/// only when the user made it after the command started.
		/// </summary>
		public override void OnEnd()
		{
			CancelUpdateEntities();
			ClearDummySelectEntity();
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		public override void OnSelectChangedEntity()
		{
			// Ends the command when nothing qualifies. On success, the real selection is replaced
			// by a dummy highlight of the gathered ducts, and the tracker is placed over their
			// merged span.
			if (0 < selectEntity.Count && GetEntities(selectEntity)) {
				selectEntity.Clear();
				ClearDummySelectEntity();
				AddDummySelectEntity(entities);
				SetTrackerButton();
				SelectItem = null;
				OperationMessage = "定尺を割り直す基準を、矢印で指定します。";
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Groups the gathered entities by container and re-cuts each container once. A container
		/// ID that no longer resolves to a Container is skipped. Nothing happens when entities is
		/// null or empty.
		/// </summary>
		private void CutlengthDuctEntities([MarshalAs(UnmanagedType.U1)] bool start)
		{
			if (entities != null && 0 < entities.Count)
			{
				Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(entities);
				Dictionary<uint, DbEntities>.KeyCollection.Enumerator enumerator = containerEntities.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					uint current;
					Point upperVector;
					ExpandRouteInfo expandRouteInfo;
					Viewport viewport;
					do
					{
						current = enumerator.Current;
						Container container = FindEntity(current) as Container;
						if (container != null)
						{
							upperVector = routeInfo.UpperVector;
							// For start == false (any arrow other than index 0), the cutting
							// direction is reversed. The unreversed UpperVector is passed as the
							// second vector either way.
							if (!start)
							{
								upperVector = -upperVector;
							}
							expandRouteInfo = routeInfo;
							viewport = this.viewport;
							container.CutlengthContainerM(containerEntities[current], viewport, upperVector, expandRouteInfo.UpperVector, false, false);
							Calc_UpdateVolumeData(1, container);
						}
					}
					while (enumerator.MoveNext());
				}
			}
		}

		/// <summary>
		/// Builds the set of ducts to re-cut and their combined extent, returning false when there
		/// is no reference route, layout or viewport. The first qualifying entity becomes the
		/// reference; later ones are kept only if their routes are parallel to it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetEntities(SelectEntity selectEntity)
		{
			entities = null;
			routeInfo = null;
			layoutID = 0u;
			viewport = null;
			FacilityEntity facilityEntity = null;
			DbEntities dbEntities = new DbEntities();
			foreach (SelectedEntity item in selectEntity.Items)
			{
				// Layout and viewport come from the first selected item. Every later entity is
				// also tested against that same viewport.
				if (viewport == null)
				{
					layoutID = item.Layout.ID;
					viewport = item.Viewport;
				}
				// A SingleLine stands for several entities; its IDs in the item's viewport are
				// expanded and tested one by one.
				if (item.Entity.GetType() == typeof(SingleLine))
				{
					List<uint> singleLineIDs = ((SingleLine)item.Entity).GetSingleLineIDs(item.Viewport.ID);
					if (singleLineIDs == null)
					{
						continue;
					}
					foreach(uint item2 in singleLineIDs)
					{
						if (!dbEntities.Contains(item2))
						{
							DbEntity dbEntity = FindEntity(item2);
							if (dbEntity != null && IsSelectingEntity(viewport, dbEntity))
							{
								if (facilityEntity == null)
								{
									facilityEntity = dbEntity as FacilityEntity;
									if (facilityEntity != null && facilityEntity.IsRoute() && viewport != null)
									{
										Point source2 = viewport.VectorToPaper(facilityEntity.Vector);
										// A reference whose direction on paper is IsNearXY is
										// dropped. The slot is set back to null, so the next
										// qualifying entity can become the reference.
										if (source2.IsNearXY())
										{
											facilityEntity = null;
										}
										else
											dbEntities.Add(dbEntity);
									}
									else
										facilityEntity = null;
									// This continue moves to the next ID of the same SingleLine.
									continue;
								}
								FacilityEntity facilityEntity2 = dbEntity as FacilityEntity;
								if (facilityEntity2 != null && facilityEntity2.IsRoute())
								{
									Point vector = facilityEntity.Vector;
									Point source = facilityEntity2.Vector;
									if (source.IsParallel(vector))
									{
										dbEntities.Add(dbEntity);
									}
								}
							}
						}
					}
				}
				else if (!dbEntities.Contains(item.Entity.ID))
				{
					DbEntity entity = item.Entity;
					if (IsSelectingEntity(viewport, entity))
					{
						if (facilityEntity == null)
						{
							facilityEntity = entity as FacilityEntity;
							if (facilityEntity != null && facilityEntity.IsRoute() && viewport != null)
							{
								Point vector2 = facilityEntity.Vector;
								Point source3 = viewport.VectorToPaper(vector2);
								if (source3.IsNearXY())
								{
									facilityEntity = null;
								}
								else
									dbEntities.Add(entity);
							}
							else
								facilityEntity = null;
							continue;
						}
						FacilityEntity facilityEntity2 = entity as FacilityEntity;
						if (facilityEntity2 != null && facilityEntity2.IsRoute())
						{
							Point vector = facilityEntity.Vector;
							Point source = facilityEntity2.Vector;
							if (source.IsParallel(vector))
							{
								dbEntities.Add(entity);
							}
						}
					}
				}
			}
			if (dbEntities != null && facilityEntity != null && layoutID != 0 && viewport != null)
			{
				List<uint> list = new List<uint>();
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator2 = dbEntities.Values.GetEnumerator();
				if (enumerator2.MoveNext())
				{
					do
					{
						DbEntity current3 = enumerator2.Current;
						list.Add(current3.ID);
					}
					while (enumerator2.MoveNext());
				}
				// Works through the gathered IDs one run at a time. Each ID's container yields its
				// cut-length node run, with non-route nodes trimmed from both ends.
				if (0 < list.Count)
				{
					do
					{
						Container container = null;
						FacilityEntity facilityEntity3 = dbEntities[list[0]] as FacilityEntity;
						list.RemoveAt(0);
						if (facilityEntity3 != null)
						{
							container = (FindEntity(facilityEntity3.ContainerID) as Container);
						}
						if (container != null)
						{
							List<ContainerNode> cutLengthNodes = container.GetCutLengthNodes(facilityEntity3.ID, null);
							if (cutLengthNodes != null)
							{
								if (0 < cutLengthNodes.Count)
								{
									while (!cutLengthNodes[0].Movement.IsRoute())
									{
										cutLengthNodes.RemoveAt(0);
										if (cutLengthNodes.Count <= 0)
										{
											break;
										}
									}
								}
								if (0 < cutLengthNodes.Count)
								{
									while (!cutLengthNodes[checked(cutLengthNodes.Count - 1)].Movement.IsRoute())
									{
										cutLengthNodes.RemoveAt(checked(cutLengthNodes.Count - 1));
										if (cutLengthNodes.Count <= 0)
										{
											break;
										}
									}
								}
							}
							DbEntities dbEntities2 = new DbEntities();
							container.GetNodesEntities(cutLengthNodes, ref dbEntities2);
							if (dbEntities2 != null && 0 < dbEntities2.Count)
							{
								int index = 0;
								// Removes IDs already covered by this run, so each run is visited
								// once. The index is stepped back after a removal so the shifted
								// element is checked: for [5,7,9] with 7 covered, index 1 removes
								// 7, returns to 1 and then tests 9.
								if (0 < list.Count)
								{
									do
									{
										if (dbEntities2.Contains(list[index]))
										{
											list.RemoveAt(index);
											index = checked(index - 1);
										}
										index = checked(index + 1);
									}
									while (index < list.Count);
								}
								int gatheredCount = 0;
								Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator3 = dbEntities2.Values.GetEnumerator();
								if (enumerator3.MoveNext())
								{
									do
									{
										DbEntity current5 = enumerator3.Current;
										if (dbEntities.Contains(current5.ID))
										{
											gatheredCount = checked(gatheredCount + 1);
										}
									}
									while (enumerator3.MoveNext());
									// If exactly one entity of the run was picked, the whole run
									// is added. For example, picking one duct of a three-duct run
									// gathers all three. Picking two of them adds nothing more, so
									// only the picked ducts stay.
									if (gatheredCount == 1)
									{
										container.GetNodesEntities(cutLengthNodes, ref dbEntities);
									}
								}
							}
						}
					}
					while (list.Count > 0);
				}
				if (dbEntities != null && 0 < dbEntities.Count)
				{
					Container container = FindEntity(facilityEntity.ContainerID) as Container;
					if (container != null)
					{
						// Merges the extents of the reference's run, limited to the gathered
						// entities, into routeInfo. The first node's info seeds it; each later one
						// can only widen it.
						List<ContainerNode> cutLengthNodes2 = container.GetCutLengthNodes(facilityEntity.ID, dbEntities);
						if (cutLengthNodes2 != null && 0 < cutLengthNodes2.Count)
						{
							int nodeIndex = 0;
							if (0 < cutLengthNodes2.Count)
							{
								do
								{
									FacilityEntity facilityEntity4 = dbEntities[cutLengthNodes2[nodeIndex].ID] as FacilityEntity;
									if (facilityEntity4 != null)
									{
										if (routeInfo == null)
										{
											routeInfo = facilityEntity4.GetExpandRouteInfo();
										}
										else
										{
											ExpandRouteInfo expandRouteInfo = facilityEntity4.GetExpandRouteInfo();
											if (expandRouteInfo != null)
											{
												ExpandRouteInfo expandRouteInfo2 = routeInfo;
												Point point = expandRouteInfo2.UpperVector * expandRouteInfo2.L / 2.0;
												Point point2 = routeInfo.Point - point;
												ExpandRouteInfo expandRouteInfo3 = routeInfo;
												Point point3 = expandRouteInfo3.UpperVector * expandRouteInfo3.L / 2.0;
												Point point4 = routeInfo.Point + point3;
												Point point5 = expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
												Point point6 = expandRouteInfo.Point - point5;
												Point point7 = expandRouteInfo.UpperVector * expandRouteInfo.L / 2.0;
												Point point8 = expandRouteInfo.Point + point7;
												// Each segment spans Point ± UpperVector·L/2. A
												// segment pointing the other way has its ends
												// swapped, so both spans share one orientation
												// before the extremes are taken.
												if (routeInfo.UpperVector.ComponentsOfVector(expandRouteInfo.UpperVector) < 0.0)
												{
													Point point9 = point6;
													point6 = point8;
													point8 = point9;
												}
												if ((point6 - point2).ComponentsOfVector(routeInfo.UpperVector) < 0.0)
												{
													point2 = point6;
												}
												if ((point8 - point4).ComponentsOfVector(routeInfo.UpperVector) > 0.0)
												{
													point4 = point8;
												}
												// For example, a span -1..1 on x (Point 0, L 2) and
												// a span 1..3 (Point 2, L 2) merge to -1..3. That
												// gives Point 1 and L 4.
												Point point10 = (point2 + point4) / 2.0;
												routeInfo.Point = point10;
												routeInfo.L = point2.Distance(point4);
											}
										}
									}
									nodeIndex = checked(nodeIndex + 1);
								}
								while (nodeIndex < cutLengthNodes2.Count);
							}
						}
					}
					entities = dbEntities;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as OnCommandStatus, but applied with the given viewport: a route duct outside
		/// unit charts whose transformed direction is not IsNearXY.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsSelectingEntity(Viewport viewport, DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && !facilityEntity.IsUnitChart() && facilityEntity.IsRoute() && facilityEntity.IsDuct() && viewport != null)
			{
				Matrix transformMatrix = viewport.TransformMatrix;
				Point t = facilityEntity.Vector * transformMatrix;
				if (!t.IsNearXY())
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Needs a successful GetEntities first. It centres the tracker on the merged span, with
		/// the span's direction converted to paper and its length L.
		/// </summary>
		private void SetTrackerButton()
		{
			trackerDirection2.LayoutID = layoutID;
			trackerDirection2.Viewport = viewport;
			trackerDirection2.Point = routeInfo.Point;
			Point vector = viewport.VectorToPaper(routeInfo.UpperVector);
			trackerDirection2.Vector = vector;
			trackerDirection2.Length = routeInfo.L;
			trackerDirection2.Visible = true;
		}

		/// <summary>
		/// Runs the re-cut only while the tracker exists, then always ends the command.
		/// </summary>
		private void TrackerDirection2_Selected(TrackerDirection2 tracker, TrackerDirection2EventArgs e)
		{
			if (trackerDirection2 != null)
			{
				ClearDummySelectEntity();
				CutlengthDuctEntities(e.Index == 0);
				FlushUpdateEntities();
				Invalidate();
			}
			CommandEnd();
		}
	}
}
