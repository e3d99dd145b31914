/*
 * Aligns a face of selected pipes and ducts by shifting the run of connected items along a move
 * vector that their container computes. OnInitialize maps the fourth command token to an alignment
 * mode held in offset. OnCommandStatus and OnSelectingEntity filter candidates through
 * IsSelectingEntity. Once a selection exists, OnSelectChangedEntity runs EqualSurfaceEntity, then
 * commits or cancels the updates and clears the selection. EqualSurfaceEntity expands single lines
 * via GetEntities, takes a mode from GetCenterType, swaps right and left for reverse flow, and
 * applies a detected mode before the command's own mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using FacilityItems = ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility {
	//--------------------------------------------------------------------------------
	// 配管・ダクト面合わせ
	//--------------------------------------------------------------------------------
	public class EqualSurface : Command {
		//--------------------------------------------------------------------------------
		public EqualSurface() {
		}

		//------------------------------------------------------------------------------
		private SelectEntity selectEntity;
		/// <summary>
		/// Alignment mode from the command token: 0 none, 1 Center, 2 Right, 3 Left, 4
		/// HeightCenter, 5 Lower, 6 Upper. IsSelectingEntity treats values below 4 as horizontal
		/// modes and 4 and above as vertical ones.
		/// </summary>
		private int offset = 0;

		//------------------------------------------------------------------------------
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// The command starts in object mode only when entities are already selected, and
			// ObjectStart later makes OnSelectChangedEntity end the command after one pass.
			if (this.ObjectStart = (selectEntity.Count > 0)) {
				this.selectEntity = selectEntity;

				this.offset = 0;
				// A missing or unrecognised token leaves offset at 0, so only pipes for which
				// GetCenterType finds a mode get aligned.
				if (cmd.Length > 3) {
					if (cmd[3] == "Center") this.offset = 1;
					else if (cmd[3] == "Right") this.offset = 2;
					else if (cmd[3] == "Left") this.offset = 3;
					else if (cmd[3] == "HeightCenter") this.offset = 4;
					else if (cmd[3] == "Lower") this.offset = 5;
					else if (cmd[3] == "Upper") this.offset = 6;
				}
				return true;
			}
			return false;
		}

		//------------------------------------------------------------------------------
		public override void OnStart() {
			if ((bool)Application.get_Debug("ラバー色表示")) {
				this.RubberColorInRubberEntities = true;
			}
			this.OperationMessage = "面を揃える継手を指定します";
			this.SelectItem = (SelectItem)selectEntity;
		}

		//--------------------------------------------------------------------------------
		public override void OnEnd() {
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		//------------------------------------------------------------------------------
		static public void OnCommandStatus(string cmd, SelectEntity selectEntity, CommandStatus status) {
			status.Exists = true;
			status.Enabled = false;

			// The status check only distinguishes horizontal (1) from vertical (4); for example
			// "Lower" is tested with 4, and "Right" with 1.
			int type = 1;
			if ((cmd == "HeightCenter") || (cmd == "Lower") || (cmd == "Upper")) {
				type = 4;
			}

			// Enabled turns true as soon as one selected item qualifies; with an empty selection
			// it stays false.
			int i = 0;
			if (i < selectEntity.Count) {
				do {
					FacilityEntity fent = selectEntity[i].Entity as FacilityEntity;
					status.Enabled = EqualSurface.IsSelectingEntity(fent, type);
					if (status.Enabled) {
						break;
					}
					i++;
				} while (i < selectEntity.Count);
			}
		}

		//------------------------------------------------------------------------------
		public override bool OnSelectingEntity(DbEntity entity) {
			FacilityEntity fent = entity as FacilityEntity;
			if (fent != null) {
				// Uses the current offset so picking accepts the same items that
				// EqualSurfaceEntity will process.
				bool enabled = EqualSurface.IsSelectingEntity(fent, this.offset);
				GC.KeepAlive(this);
				return enabled;
			}
			GC.KeepAlive(this);
			return false;
		}

		//------------------------------------------------------------------------------
		public override void OnSelectChangedEntity() {
			if (this.selectEntity.Count > 0) {
				// All updates are flushed together, or, when nothing moved or a loop route was
				// hit, all are cancelled.
				if (!(bool)this.EqualSurfaceEntity()) {
					this.CancelUpdateEntities();
				} else {
					this.FlushUpdateEntities();
					this.Invalidate();

					// These recalculations run only after the moved entities have been flushed.
					this.Calc_UpdateLiftingHeight();
					this.Calc_UpdateStaticPressure();
				}
				this.selectEntity.Clear();

				if (this.ObjectStart) {
					this.CommandEnd();
				}
			}
		}

		//------------------------------------------------------------------------------
		private /*PRIVATE*/ bool EqualSurfaceEntity() {
			// Becomes true once any item moves; a loop route returns false at once, so the caller
			// cancels even earlier moves.
			bool result = false;

			DbEntities entities = this.GetEntities(this.selectEntity);
			foreach (ValleLia.Databases.DbEntity entity in entities.Values) {
				FacilityEntity fent = entity as FacilityEntity;

				if (fent == null) continue;
				if (EqualSurface.IsSelectingEntity(fent, this.offset) == false) continue;

				Container c = FindEntity(fent.ContainerID) as Container;
				if (c != null) {
					string fentPartsFolderFullID = fent.PartsFolderFullID;
					string fentPartsShapeType = fent.PartsShapeType;

					bool reverse = false;
					Purpose purpose = fent.GetPurpose();
					if (purpose != null && purpose.IsFlowReverse()) {
						reverse = true;
					}

					List<ContainerNode> containerNodes = null;
					// zVector is the parent route direction; moveVector is only declared here and
					// is reset on every pass.
					Point moveVector, zVector = c.GetEqualSurfaceParentRouteVector(fent.ID);
					// An offset pipe yields 1 or 4. Otherwise the command's mode is used, and with
					// no mode the item is skipped.
					int type = GetCenterType(fent, zVector);
					if (type == 0) {
						type = this.offset;
						if (type == 0) {
							continue;
						}
					}
					while (true) {
						containerNodes = null;
						moveVector = new Point(0, 0, 0);
						bool isLoopRoute = false;
						int t;
						// For reverse-flow purposes, Right and Left (2 and 3) are swapped so the
						// side follows the flow; other modes are unchanged.
						if (reverse) {
							t = this.GetReverseOffset(type);
						} else {
							t = type;
						}
						// Moves happen only when the container returns nodes and a vector that is
						// not near zero.
						if (c.GetEqualSurfaceMoveVector(fent.ID, t, false, ref containerNodes, ref moveVector, ref isLoopRoute)
							&& containerNodes != null && containerNodes.Count > 0 && !moveVector.IsNear()) {

							DbEntities moveEntities = new DbEntities();
							// Collects nodes in route order up to the first duct joint that is not
							// straight along the move direction; nodes beyond that joint stay in
							// place.
							for (int i = 0; i < containerNodes.Count; i++) {
								ValleLia.Databases.DbEntity entity2 = FindEntity(containerNodes[i].ID);
								if (entity2 != null) {
									ValleLia.Entities.Facility.DuctJoint ductJoint = entity2 as ValleLia.Entities.Facility.DuctJoint;
									if (ductJoint != null && ductJoint.IsStraight(moveVector.UnitVector()) == false) {
										break;
									} else {
										moveEntities.Add(entity2);
									}
								}
							}

							MoveArg moveArg = new MoveArg();
							moveArg.MoveVector = moveVector;

							foreach (var entity2 in moveEntities.Values) {
								IMove imove = entity2 as IMove;
								if (imove != null) {
									imove.Move(moveArg);
								}
							}
							c.MoveContainer(moveEntities, moveArg.MoveVector, false);

							result = true;
						}

						if (isLoopRoute) {
							Application.Message.Error("ループしているルートに対して揃えができませんでした。");
							GC.KeepAlive(this);
							return false;
						}

						// Assigns offset to t and stops if the mode just applied already equals
						// it; otherwise a second pass applies the command's mode. With detected 1
						// and offset 5, pass one centers and pass two runs mode 5; with offset 0
						// only pass one runs.
						if (type == (t = offset)) break;
						type = t;

						// Calls SetWorkPath with the folder, shape type and ID captured before any
						// move, ahead of the second pass.
						c.SetWorkPath(fentPartsFolderFullID, fentPartsShapeType, fent.ID);
						if (type == 0) break;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		//------------------------------------------------
		// cSelectedEntitiesから、1本配管は現状維持でその要素を追加したDbEntitiesを
		// 生成して返す。
		private DbEntities GetEntities(SelectEntity selectEntity) {
			DbEntities targetEntities = new DbEntities();
			foreach (SelectedEntity selEnt in selectEntity.Items) {
				// Exact type match, so subclasses of SingleLine are added as they are. A single
				// line is replaced by its IDs for the selection's viewport, skipping duplicates
				// and IDs that resolve to nothing.
				if (selEnt.Entity.GetType() == typeof(SingleLine)) {
					List<uint> singleLineIds = ((SingleLine)selEnt.Entity).GetSingleLineIDs(selEnt.Viewport.ID);
					if (singleLineIds != null) {
						foreach (uint entId in singleLineIds) {
							if (!targetEntities.Contains(entId)) {
								ValleLia.Databases.DbEntity entity = FindEntity(entId);
								if (entity != null) {
									targetEntities.Add(entity);
								}
							}
						}
					}
				} else {
					targetEntities.Add(selEnt.Entity);
				}
			}
			GC.KeepAlive(this);
			return targetEntities;
		}

		//====================================================================================================
		static private /*PRIVATE*/ bool IsSelectingEntity(FacilityEntity fent, int type) {
			// Rejects null entities, entities outside a container, routes and entities without
			// chained items.
			if (fent == null) return false;
			if (fent.ContainerID == 0) return false;
			if (fent.IsRoute()) return false;
			if (fent.ChainedItems == null) return false;

			// Only entities with another chained item parallel to Z are checked further; without
			// one the entity qualifies.
			short wNeighborID = fent.ChainedItems.FindOtherParallel(Point.ZVector);
			if (wNeighborID > 0) {
				FacilityItems.ChainedItem item = fent.get_ChainedItem(wNeighborID);
				if (item == null) return false;

				// A pipe qualifies only when its 形状タイプ system data begins with "S".
				if (fent.IsPipe()) {
					string buf = fent.get_PartsSystemData("形状タイプ");
					if ((buf != null) && buf.StartsWith("S")) {
						// 直管はよい
					} else {
						return false;
					}
				} else {
					// For ducts, horizontal modes need at least two chained items sharing the
					// neighbour's LR vector, and vertical modes two sharing its LU vector.
					if (type < 4) {
						Point vector = item.LRVector;
						if (fent.ChainedItems.GetSameVectorCount(vector) < 2) {
							return false;
						}
					}
					if (type > 3) {
						Point vector = item.LUVector;
						if (fent.ChainedItems.GetSameVectorCount(vector) < 2) {
							return false;
						}
					}
				}
			}
			return true;
		}

		//------------------------------------------------
		private /*PRIVATE*/ int GetCenterType(FacilityEntity fent, Point zVector) {
			// An empty route vector falls back to global Z.
			if (zVector.IsEmpty()) {
				zVector = Point.ZVector;
			}
			if (fent != null && fent.IsPipe()) {
				FacilityItems.ChainedItem item1 = fent.get_ChainedItem(1);
				FacilityItems.ChainedItem item2 = fent.get_ChainedItem(2);
				byte type = 0;
				if (item1 != null && item2 != null) {
					// Projects the second end point onto the first item. If the point lies near
					// its projection, the ends are aligned and 0 is returned. Otherwise an offset
					// not parallel to zVector gives horizontal centering (1), and a parallel one
					// gives vertical centering (4).
					Point vector0 = item1.Project(item2.Point);
					if (!item2.Point.IsNear(vector0)) {
						Point vector = (item2.Point - vector0).UnitVector();
						if (!vector.IsParallel(zVector)) {
							type = 1;
						} else {
							type = 4;
						}
					}
				}
				GC.KeepAlive(this);
				return type;
			} else {
				GC.KeepAlive(this);
				return 0;
			}
		}

		/// <summary>
		/// Mirrors Right (2) and Left (3); every other mode is returned unchanged.
		/// </summary>
		int GetReverseOffset(int type) {
			if (type == 2) {
				return 3;
			} else if (type == 3) {
				return 2;
			}
			return type;
		}
	}
}
