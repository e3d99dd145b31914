/*
 * Lets the user drag one end of a hide area (a hidden range of a facility entity in one viewport)
 * along that area's axis, then carries the change over to neighbouring entities on the same
 * straight route. OnInitialize reads the target id, viewport, base point, area index and side from
 * TrackerInfo arguments, and OnStart gives the framework a vector picker anchored at that base
 * point. Each pointer move cancels the pending updates, reruns MoveEntity as a rubber preview and
 * redraws. A final pick does the same, flushes the updates and ends the command. MoveEntity
 * reduces the drag to a move along the axis, and HideAreaEntity adds or deletes that range on the
 * entity and then walks the straight nodes.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// HideAreaMove の概要の説明です。
	/// </summary>
	public class HideAreaMove : Command
	{
		/// <summary>
		/// Selection passed in at initialization; MoveEntity does nothing while it is empty.
		/// </summary>
		private SelectEntity selectEntity = null;
		private SelectVector selectVector = null;

		// 自分以後の始終点位置をすべて取得するため
		private DbEntities entities = null;
		// viewport id
		private uint viewportID = 0;
		// 指定した省略記号位置
		private ValleLia.Math.Point basePoint;
		// 対象のエンティティのid
		private uint id = 0;
		/// <summary>
		/// Position of the dragged area in the entity's HideAreas list for viewportID.
		/// </summary>
		private int index = 0;
		/// <summary>
		/// "S" means the S end of the area is dragged; any other value means the E end.
		/// </summary>
		private string side = null;

		public HideAreaMove()
		{
		}

		/// <summary>
		/// Returns false, so the command does not run, when nothing is selected or no nonzero
		/// viewport id was read. The TrackerInfo branch assigns id twice, and the value from
		/// args[5] is the one kept.
		/// </summary>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			// 管の端点は選択していないので、ありえない。
			if( selectEntity.Count == 0)
			{
				return false;
			}
			viewportID = 0;
			// Needs at least 8 arguments and args[1] equal to "TrackerInfo"; otherwise viewportID
			// stays 0 and the check below rejects the call.
			if( 8 <= args.Length && "TrackerInfo" == args[1 /* TrackerInfo */])
			{
				id = StringConvert.ToUInt32( args[2]);
				viewportID = StringConvert.ToUInt32( args[3]);
				ValleLia.Math.Point pt = ValleLia.Math.Point.Parse( args[4]);
				basePoint = pt;
				id = (uint) StringConvert.ToInt32( args[5]);
				index = StringConvert.ToInt32( args[6]);
				side = args[7];
			}
			if( viewportID == 0)
			{
				return false;
			}
			// Created here because OnStart uses it before any vector is picked.
			selectVector = new SelectVector();

			return true;
		}

		public override void OnStart()
		{
			#region デバッグ

			if( ValleLia.Application.get_Debug( "ラバー色表示"))
			{
				RubberColorInRubberEntities = true;
			}

			#endregion デバッグ

			OperationMessage = "移動量を指定します";
				
			// Drag vectors are measured from the point read in OnInitialize.
			selectVector.SetBasePoint( DrawingMode, basePoint);

			SelectItem = selectVector;
		}
		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter stays disabled, so the command only finishes through a vector pick or Back.
			status.Enabled = false;
		}

		public override void OnBack()
		{
			// Back ends the command and asks for the selection to be restored.
			ReSelectOnEnd = true;
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		
		public override void OnModeChanged()
		{
		}
		#region ベクトル入力時の処理

		public override void OnMoveVector( SelectedVector tempItem)
		{
			#region デバッグ
			// ラバー表示なし
			if( ValleLia.Application.Debug && ValleLia.Application.get_Debug( "ラバーOFF"))
			{
				return;
			}
			#endregion デバッグ

			// Earlier preview changes are discarded first, so each move starts from the stored
			// areas instead of building on the last preview.
			CancelUpdateEntities();
			MoveEntity( tempItem);
			Invalidate();
		}

		public override void OnLeaveVector()
		{
			// With the pointer gone, the preview is dropped and nothing is changed.
			CancelUpdateEntities();
			Invalidate();
		}

		/// <summary>
		/// Same steps as the preview, but the updates are flushed before the command ends.
		/// </summary>
		public override void OnSelectVector( SelectedVector item)
		{
			CancelUpdateEntities();
			MoveEntity( item);
			FlushUpdateEntities();
			Invalidate();
			CommandEnd();
		}
		#endregion ベクトル入力時の処理
 
		/// <summary>
		/// Returns quietly when the selection is empty, the entity is missing, or it has no hide
		/// areas or no list for viewportID. Otherwise it moves the chosen end along the area's axis
		/// and passes the old and new end points to HideAreaEntity.
		/// </summary>
		private void MoveEntity( SelectedVector item)
		{
			if( selectEntity.Count == 0)
			{
				return;
			}

			DbEntity entity = FindEntity( id);
			if( entity == null)
			{
				return;
			}
			ValleLia.Entities.Facility.FacilityEntity facilityEntity =null;

			HideAreaList list = null;
			facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
			if( facilityEntity != null && facilityEntity.CanHideAreas())
			{
				list = facilityEntity.HideAreas[ viewportID];
			}
			if( list == null || list.Count <= 0)
			{
				return;
			}
			ValleLia.Entities.FacilityItems.HideArea ha = list.Areas[index];
			if(ha==null)
			{
				return;
			}
			// 選択された部品のベクトルから方向を計算
			ValleLia.Math.Point part = -( (PartsEntity) facilityEntity).Vector;
			ValleLia.Math.Point hE = ha.E;
			ValleLia.Math.Point hS = ha.S;
			// When S and E are apart, the axis becomes the unit vector from E towards S; an area
			// of zero length keeps the part direction.
			if( ! hS.IsNear( hE))
			{
				ValleLia.Math.Point v = hS - hE;
				part = v.UnitVector();
			}
			// 端点と直行するものはどちらか
			bool addHideArea= false;
			ValleLia.Math.Point sharpPoint = default(ValleLia.Math.Point);
			ValleLia.Math.Point basePoint = default(ValleLia.Math.Point);;
			ValleLia.Math.Point v2Vector = item.Vector;
			// S側
			if( this.side == "S")
			{
				sharpPoint = ha.S;
				// Only the drag component along the outward axis counts. Example: S=(10,0),
				// E=(0,0), axis (1,0); a component of 3 gives v2Vector (3,0), new point (13,0),
				// and a nonnegative component means the area grows.
				double squaredComponents = item.Vector.ComponentsOfVector( part);
				if( 0 <= squaredComponents)
				{
					addHideArea = true;
				}
				v2Vector = part* squaredComponents;
			}
			// E側
			else
			{
				// For the E end the outward direction is the reversed axis, so a nonnegative
				// component again means growing.
				sharpPoint = ha.E;
				ValleLia.Math.Point v = - part;
				double squaredComponents = item.Vector.ComponentsOfVector( v);
				if( 0 <= squaredComponents)
				{
					addHideArea = true;
				}
				v2Vector = - part* squaredComponents;
			}
			// A drag with no movement along the axis, for example a purely sideways one, leaves
			// everything as it was.
			if( v2Vector.IsNear())
			{
				return;
			}
			basePoint = sharpPoint + v2Vector;
			HideAreaEntity( sharpPoint, basePoint, addHideArea, GetStraightNodes( entity), viewportID);
		}


		/// <summary>
		/// Expands SingleLine selections into the entities named by their ids for the item's
		/// viewport, skipping ids already added or not found. Other entities are added as they are.
		/// </summary>
		private DbEntities GetEntities( SelectEntity selectEntity)
		{

			DbEntities entities = new DbEntities();
			foreach( SelectedEntity item in selectEntity.Items)
			{
				if( item.Entity.GetType() == typeof( ValleLia.Entities.Facility.SingleLine))
				{
					List<uint> singleLineIDs = ((ValleLia.Entities.Facility.SingleLine) item.Entity).GetSingleLineIDs( item.Viewport.ID);
					if( singleLineIDs != null)
					{
						foreach( uint id in singleLineIDs)
						{
							if( ! entities.Contains( id))
							{
								DbEntity entity = FindEntity( id);
								if( entity != null)
								{
									entities.Add(entity);
								}
							}
						}
					}
				}
				else
				{
					entities.Add( item.Entity);
				}
			}

			return entities;
		}

		/// <summary>
		/// Replaces each facility entity that moves along an MvRoute with the entities of its
		/// straight nodes. Anything else is kept as it is.
		/// </summary>
		private DbEntities GetRouteStraight( DbEntities entities)
		{
			DbEntities dbEntities = new DbEntities();
			ValleLia.Entities.Facility.ContainerNode node;
			foreach( DbEntity entity in entities.Values)
			{
				ValleLia.Entities.Facility.FacilityEntity facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
				if( facilityEntity == null)
				{
					dbEntities.Add(entity);
					continue;
				}

				node = facilityEntity.GetContainerNode();
				if( node != null && node.Movement.GetType() == typeof( ValleLia.Entities.FacilityItems.MvRoute))
				{
					foreach( ContainerNode n in node.GetStraight())
					{
						DbEntity e = FindEntity( n.ID );
						if( e != null)
						{
							dbEntities.Add(e);
						}
					}
				}
				else
				{
					dbEntities.Add(entity);
				}
			}
			return dbEntities;
		}

		/// <summary>
		/// Returns null unless the entity is a facility entity whose container node moves by
		/// MvRoute; HideAreaEntity then does nothing.
		/// </summary>
		private List<ContainerNode> GetStraightNodes( DbEntity entity)
		{
			ValleLia.Entities.Facility.ContainerNode node;
			ValleLia.Entities.Facility.FacilityEntity facilityEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
			if( facilityEntity != null)
			{
				node = facilityEntity.GetContainerNode();
				if( node != null && node.Movement.GetType() == typeof( ValleLia.Entities.FacilityItems.MvRoute))
				{
					return node.GetStraight();
				}
			}
			return null;
		}

		/// <summary>
		/// point1 is the old end and point2 is the new end. isHideArea true hides the range between
		/// them and false shows it again, first on the entity with field id and then on each
		/// straight node.
		/// </summary>
		private void HideAreaEntity( ValleLia.Math.Point point1, ValleLia.Math.Point point2, bool isHideArea, List<ContainerNode> straightNodes, uint viewportID)
		{
			if( straightNodes == null || straightNodes.Count == 0 || viewportID == 0)
			{
				return;
			}
			ValleLia.Entities.Facility.FacilityEntity entity1 = FindEntity( id) as ValleLia.Entities.Facility.FacilityEntity;
			// ChainedItems[1] and [2] hold the entity's two end points. Without both, nothing is
			// changed.
			if( entity1 == null || entity1.ChainedItems[ 1] == null || entity1.ChainedItems[ 2] == null || ! entity1.CanHideAreas())
			{
				return;
			}
			ValleLia.Math.Point point3 = entity1.ChainedItems[ 1].Point;
			ValleLia.Math.Point point4 = entity1.ChainedItems[ 2].Point;
			// 作成する始終点が順路上にあるかどうかの判定
			bool isOnARoute = ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point3, point4, point2);
			ValleLia.Math.Point point5 = point2;
			bool isCleared = false;
			// When the new end lies outside the entity, it is clamped to whichever entity end lies
			// between the old and new points. If neither end does, the whole entity is hidden or
			// shown for the viewport.
			if( ! isOnARoute)
			{
				// ドラッグした点が順路の始終点の外側にある
				if( ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point2, point1, point3 /* end */))
				{
					point5 = point3;
				}
				else if( ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point2, point1, point4 /* seal */))
				{
					point5 = point4;
				}
				else
				{
					entity1.ClearHideArea( viewportID);
					if( isHideArea)
					{
						entity1.HideViewportIDAdd( viewportID);
					}
					else
					{
						entity1.HideViewportIDRemove( viewportID);
					}
					isCleared = true;
				}
			}
			if( ! isCleared)
			{
				if( isHideArea)
				{
					entity1.AddHideArea( viewportID, point1, point5);
				}
				else
				{
					entity1.DeleteHideArea( viewportID, point1, point5);
					// After showing a range that reaches an unconnected end, a zero-length area is
					// put back there when the node on that port has ID 0 and counts as a
					// cut-length node.
					if( point3.IsNear( point2))
					{
						if( ! entity1.ChainedItems[ 1].ConnectEnd)
						{
							ValleLia.Entities.Facility.ContainerNode node = entity1.GetContainerNode();
							if( node != null)
							{
								ValleLia.Entities.Facility.ContainerNode nodeOfPortNoSide = node.GetNodeOfPortNoSide( 1);
								if( nodeOfPortNoSide != null && nodeOfPortNoSide.ID==0 && ValleLia.Entities.Facility.Container.IsCutLengthNode( base.Database, nodeOfPortNoSide))
								{
									entity1.AddHideArea( viewportID, point2, point2);
								}
							}
						}
					}
					else if(point4.IsNear( point2) && ! entity1.ChainedItems[ 2].ConnectEnd)
					{
						ValleLia.Entities.Facility.ContainerNode node = entity1.GetContainerNode();
						if( node != null)
						{
							ValleLia.Entities.Facility.ContainerNode nodeOfPortNoSide = node.GetNodeOfPortNoSide( 2);
							if( nodeOfPortNoSide != null && nodeOfPortNoSide.ID==0 && ValleLia.Entities.Facility.Container.IsCutLengthNode( base.Database, nodeOfPortNoSide))
							{
								entity1.AddHideArea( viewportID, point2, point2);
							}
						}
					}
				}
			}
			// The entity is redrawn before its neighbours on the route are updated.
			entity1.RedrawSingleLine();
			foreach( ValleLia.Entities.Facility.ContainerNode straightNode in straightNodes)
			{
				if( id == straightNode.ID)
				{
					continue;
				}
				ValleLia.Entities.Facility.FacilityEntity entity2 = FindEntity( straightNode.ID) as ValleLia.Entities.Facility.FacilityEntity;
				if( entity2 == null)
				{
					continue;
				}
				// 部品やエンドフィッティングなど
				if( entity2.CanHideAreas())
				{
					// 両端をもっていなければ、無視するしかない。
					if( entity2.ChainedItems[ 1] == null || entity2.ChainedItems[ 2] == null)
					{
						continue;
					}
					ValleLia.Math.Point point6 = entity2.ChainedItems[ 1].Point;
					ValleLia.Math.Point point7 = entity2.ChainedItems[ 2].Point;
					bool e1 = ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point1, point2, point6);
					bool e2 = ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point1, point2, point7);
					// The moved range covers the whole neighbour. Hiding clears its areas and
					// marks the whole viewport hidden. Showing unmarks it and applies the same
					// zero-length end rule as above.
					if( e1 && e2)
					{
						entity2.ClearHideArea( viewportID);
						if( isHideArea)
						{
							entity2.HideViewportIDAdd( viewportID);
							continue;
						}
						else
						{
							entity2.HideViewportIDRemove( viewportID);
						}
						entity2.RedrawSingleLine();
						if( point6.IsNear( point2))
						{
							if( entity2.ChainedItems[ 1].ConnectEnd)
							{
								continue;
							}
							ValleLia.Entities.Facility.ContainerNode node = entity2.GetContainerNode();
							if( node == null)
							{
								continue;
							}
							ValleLia.Entities.Facility.ContainerNode nodeOfPortNoSide = node.GetNodeOfPortNoSide( 1);
							if( nodeOfPortNoSide == null || nodeOfPortNoSide.ID!=0 || ! ValleLia.Entities.Facility.Container.IsCutLengthNode( base.Database, nodeOfPortNoSide))
							{
								continue;
							}
							entity2.AddHideArea( viewportID, point2, point2);
							continue;
						}
						if( ! point7.IsNear( point2) || entity2.ChainedItems[ 2].ConnectEnd)
						{
							continue;
						}
						ValleLia.Entities.Facility.ContainerNode node1 = entity2.GetContainerNode();
						if( node1 == null)
						{
							continue;
						}
						ValleLia.Entities.Facility.ContainerNode nodeOfPortNoSide1 = node1.GetNodeOfPortNoSide( 2);
						if( nodeOfPortNoSide1 == null || nodeOfPortNoSide1.ID!=0 || ! ValleLia.Entities.Facility.Container.IsCutLengthNode( base.Database, nodeOfPortNoSide1))
						{
							continue;
						}
						entity2.AddHideArea( viewportID, point2, point2);
					}
					else
					{
						// Neither end of the neighbour is inside the range. It changes only if
						// point1 lies on the neighbour, and then it gets the range projected onto
						// its own line.
						if( ! e1 && ! e2)
						{
							if( ! ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point6, point7, point1))
							{
								continue;
							}
							ValleLia.Math.Point point8 = ValleLia.Math.Line.Project( point6, point7, point1);
							ValleLia.Math.Point point9 = ValleLia.Math.Line.Project( point6, point7, point2);
							if( isHideArea)
							{
								entity2.AddHideArea( viewportID, point8, point9);
							}
							else
							{
								entity2.DeleteHideArea( viewportID, point8, point9);
							}
							entity2.RedrawSingleLine();
							continue;
						}
						// Exactly one end is inside the range. a_point is the moved point that
						// lies on the neighbour, with point2 preferred, and its projection
						// replaces one end of the neighbour's range.
						ValleLia.Math.Point a_point = point1;
						if(ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point6, point7, point2))
						{
							a_point = point2;
						}
						ValleLia.Math.Point point10 = point6;
						ValleLia.Math.Point point11 = point7;
						if( isHideArea)
						{
							if(!e1)
							{
								point10 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							if(!e2)
							{
								point11 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							entity2.AddHideArea( viewportID, point10, point11);
						}
						else if( entity2.ContainsHideAreas( base.Database.Viewports[ viewportID]))
						{
							if( e1)
							{
								point10 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							if( e2)
							{
								point11 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							entity2.HideViewportIDRemove( viewportID);
							entity2.AddHideArea( viewportID, point10, point11);
						}
						else
						{
							if(!e1)
							{
								point10 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							if(!e2)
							{
								point11 = ValleLia.Math.Line.Project( point6, point7, a_point);
							}
							entity2.DeleteHideArea( viewportID, point10, point11);
						}
						entity2.RedrawSingleLine();
					}
				}
				// 一部は省略できない
				else
				{
					// Entities that cannot hold partial areas are hidden or shown as a whole, and
					// only when their alignment point lies in the moved range.
					ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo = ((PartsEntity) entity2).PartsAlignmentInfo;
					if( ValleLia.Entities.FacilityItems.HideArea.IsOnLine( point1, point2, partsAlignmentInfo.Point))
					{
						if( isHideArea)
						{
							entity2.HideViewportIDAdd( viewportID);
						}
						else
						{
							entity2.HideViewportIDRemove( viewportID);
						}
						entity2.RedrawSingleLine();
					}
				}
			}
		}
	}
}
