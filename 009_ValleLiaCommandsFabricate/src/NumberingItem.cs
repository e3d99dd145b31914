/*
 * Gives one common view over parts that take part in numbering: pipes, rectangular ducts and
 * spiral ducts, built by CreateItem. Each part implements one of the INumbering* connection
 * interfaces, and the connect members turn that into a single model: one parent connection plus a
 * counted list of branch connections, with matching getters and setters. The duplicate checks use
 * that model in stages: IsDuplicateAttributeOnly matches connections by attributes, then the
 * geometric checks move each item into its own local frame, built by
 * TryGetToBaseOffsetAndToPlaneMatrixForDuplicate. In that frame they either collect candidate
 * rotations about the parent axis (free variant) or test one given rotation (lock variant). The
 * static helpers follow connections through notches and packings to the next joint, measure the
 * angle between neighbouring joints, and create items from database entities.
 */
using ValleLia;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// Every connect helper picks a behaviour by testing `this` against the INumbering* interfaces
	/// in a fixed order, and the first match wins. An item that implements none of them has no
	/// branches, and its Try methods return false.
	/// </summary>
	public abstract class NumberingItem
	{
		public abstract EntityKey ItemKey { get; }

		public abstract EntityKeySet EntityKeySet { get; }

		#region Connect

		/// <summary>
		/// Number of branch-side slots that TryGetBranchConnectInfo accepts, counted from the
		/// interface the item implements. The parent connection is not counted. For example, a tee
		/// gives 2, a cross gives 3, and a route with two wedge connections gives 3.
		/// </summary>
		public int BranchConnectCount
		{
			get
			{
				if (this is INumberingRoute)
				{
					// A wedge route is also an INumberingRoute, so it must be tested inside the
					// route branch. Otherwise the plain-route result of 1 would hide its wedge
					// connections.
					if (this is INumberingRouteWithWedge)
					{
						// Slot 0 is the route's own BranchConnectInfo, and the wedge connections
						// follow it. This matches the index shift in TryGetBranchConnectInfo.
						int ret = ((INumberingRouteWithWedge)this).BranchWedgeConnectCount + 1;
						GC.KeepAlive(this);
						return ret;
					}
					else
					{
						return 1;
					}
				}
				else if (this is INumberingStraight)
				{
					return 1;
				}
				else if (this is INumberingCap)
				{
					// Only the first cap has a branch side. Any other cap exposes its single
					// connection as the parent, so it reports no branches.
					return ((INumberingCap)this).IsFirstCap ? 1 : 0;
				}
				else if (this is INumberingElbow)
				{
					return 1;
				}
				else if (this is INumberingTee)
				{
					return 2;
				}
				else if (this is INumberingCross)
				{
					return 3;
				}
				else if (this is INumberingMultiJoint)
				{
					// A multi-joint keeps its own count, so the count can change with its
					// connections rather than being fixed by the type.
					int ret = ((INumberingMultiJoint)this).BranchConnectCount;
					GC.KeepAlive(this);
					return ret;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Writes the parent-side connection into the ref argument and returns true for every known
		/// interface. The value itself is not checked here. It returns false only for an unknown
		/// type, and in that case the ref argument is left as the caller passed it.
		/// </summary>
		public bool TryGetParentConnectInfo(ref NumberingConnectInfo numberingConnectInfo)
		{
			bool ret = true;
			if (this is INumberingRoute)
			{
				numberingConnectInfo = ((INumberingRoute)this).ParentConnectInfo;
			}
			else if (this is INumberingStraight)
			{
				numberingConnectInfo = ((INumberingStraight)this).ParentConnectInfo;
			}
			else if (this is INumberingCap)
			{
				var numberingCap = (INumberingCap)this;
				// For caps, the roles are split: the first cap has a separate parent connection,
				// while any other cap uses its only ConnectInfo as the parent. The setters below
				// follow the same split, so values read back the way they were written.
				if (numberingCap.IsFirstCap)
				{
					numberingConnectInfo = numberingCap.ParentConnectInfoForFirstCap;
				}
				else
				{
					numberingConnectInfo = numberingCap.ConnectInfo;
				}
			}
			else if (this is INumberingElbow)
			{
				numberingConnectInfo = ((INumberingElbow)this).ParentConnectInfo;
			}
			else if (this is INumberingTee)
			{
				numberingConnectInfo = ((INumberingTee)this).ParentConnectInfo;
			}
			else if (this is INumberingCross)
			{
				numberingConnectInfo = ((INumberingCross)this).ParentConnectInfo;
			}
			else if (this is INumberingMultiJoint)
			{
				numberingConnectInfo = ((INumberingMultiJoint)this).ParentConnectInfo;
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Reads one branch slot, where the index runs from 0 to BranchConnectCount minus 1. Routes
		/// without wedges, straights, the first cap and elbows have one branch and ignore the
		/// index. Tees, crosses and wedge routes use it. For example, index 2 on a wedge route
		/// reads the wedge indexer at 1.
		/// </summary>
		public bool TryGetBranchConnectInfo(int numberingBranchIndex, ref NumberingConnectInfo numberingConnectInfo)
		{
			bool ret = true;
			if (this is INumberingRoute)
			{
				if (this is INumberingRouteWithWedge)
				{
					if (numberingBranchIndex == 0)
					{
						numberingConnectInfo = ((INumberingRoute)this).BranchConnectInfo;
					}
					else
					{
						// Shifts the index down by one because slot 0 belongs to the route's own
						// branch, so wedge entries start at slot 1.
						numberingConnectInfo = ((INumberingRouteWithWedge)this)[numberingBranchIndex - 1];
					}
				}
				else
				{
					numberingConnectInfo = ((INumberingRoute)this).BranchConnectInfo;
				}
			}
			else if (this is INumberingStraight)
			{
				numberingConnectInfo = ((INumberingStraight)this).BranchConnectInfo;
			}
			else if (this is INumberingCap)
			{
				if (((INumberingCap)this).IsFirstCap)
				{
					numberingConnectInfo = ((INumberingCap)this).ConnectInfo;
				}
				else
				{
					// A cap other than the first has no branch side, which matches its branch
					// count of 0.
					ret = false;
				}
			}
			else if (this is INumberingElbow)
			{
				numberingConnectInfo = ((INumberingElbow)this).BranchConnectInfo;
			}
			else if (this is INumberingTee)
			{
				switch (numberingBranchIndex)
				{
					case 0:
						numberingConnectInfo = ((INumberingTee)this).BranchConnectInfo1;
						break;
					case 1:
						numberingConnectInfo = ((INumberingTee)this).BranchConnectInfo2;
						break;
					// Indexes past the tee's two branches fail instead of wrapping around, so a
					// caller loop that stops at BranchConnectCount never reaches this case.
					default:
						ret = false;
						break;
				}
			}
			else if (this is INumberingCross)
			{
				switch (numberingBranchIndex)
				{
					case 0:
						numberingConnectInfo = ((INumberingCross)this).BranchConnectInfo1;
						break;
					case 1:
						numberingConnectInfo = ((INumberingCross)this).BranchConnectInfo2;
						break;
					case 2:
						numberingConnectInfo = ((INumberingCross)this).BranchConnectInfo3;
						break;
					default:
						ret = false;
						break;
				}
			}
			else if (this is INumberingMultiJoint)
			{
				// The multi-joint indexer decides what is valid. A null result is reported as
				// failure, but the ref argument still receives that null.
				var temp = ((INumberingMultiJoint)this)[numberingBranchIndex];
				numberingConnectInfo = temp;
				if (temp == null)
				{
					ret = false;
				}
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Shorthand for branch slot 0, which is the only slot for single-branch types.
		/// </summary>
		public bool TryGetBranchConnectInfo(ref NumberingConnectInfo numberingConnectInfo)
		{
			return TryGetBranchConnectInfo(0, ref numberingConnectInfo);
		}

		/// <summary>
		/// Mirror of TryGetParentConnectInfo. It picks the same target member for each interface,
		/// so a value written here is what the getter returns.
		/// </summary>
		public bool TrySetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
		{
			bool ret = true;
			if (this is INumberingRoute)
			{
				((INumberingRoute)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingStraight)
			{
				((INumberingStraight)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingCap)
			{
				var numberingCap = (INumberingCap)this;
				if (numberingCap.IsFirstCap)
				{
					numberingCap.SetParentConnectInfoForFirstCap(numberingConnectInfo);
				}
				else
				{
					numberingCap.SetConnectInfo(numberingConnectInfo);
				}
			}
			else if (this is INumberingElbow)
			{
				((INumberingElbow)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingTee)
			{
				((INumberingTee)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingCross)
			{
				((INumberingCross)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingMultiJoint)
			{
				((INumberingMultiJoint)this).SetParentConnectInfo(numberingConnectInfo);
			}
			else
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// When isWedgeConnect is true, the value is appended through AddBranchWedgeConnectInfo
		/// instead of being stored at an index, and numberingBranchIndex is not used. Only wedge
		/// routes accept this; every other type returns false. For all other types the index rules
		/// match TryGetBranchConnectInfo.
		/// </summary>
		public bool TrySetBranchConnectInfo(bool isWedgeConnect, int numberingBranchIndex, NumberingConnectInfo numberingConnectInfo)
		{
			bool ret = true;
			if (isWedgeConnect)
			{
				if (this is INumberingRouteWithWedge)
				{
					((INumberingRouteWithWedge)this).AddBranchWedgeConnectInfo(numberingConnectInfo);
				}
				else
				{
					ret = false;
				}
			}
			else if (this is INumberingRoute)
			{
				((INumberingRoute)this).SetBranchConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingStraight)
			{
				((INumberingStraight)this).SetBranchConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingCap)
			{
				var numberingCap = (INumberingCap)this;
				if (numberingCap.IsFirstCap)
				{
					// The first cap's ConnectInfo is its branch side, the same member the getter
					// reads for branch slot 0.
					numberingCap.SetConnectInfo(numberingConnectInfo);
				}
				else
				{
					ret = false;
				}
			}
			else if (this is INumberingElbow)
			{
				((INumberingElbow)this).SetBranchConnectInfo(numberingConnectInfo);
			}
			else if (this is INumberingTee)
			{
				// Tee indexes 0 and 1 map to BranchConnectInfo1 and BranchConnectInfo2. Any other
				// index is rejected and nothing is stored.
				switch (numberingBranchIndex)
				{
					case 0:
						((INumberingTee)this).SetBranchConnectInfo1(numberingConnectInfo);
						break;
					case 1:
						((INumberingTee)this).SetBranchConnectInfo2(numberingConnectInfo);
						break;
					default:
						ret = false;
						break;
				}
			}
			else if (this is INumberingCross)
			{
				switch (numberingBranchIndex)
				{
					case 0:
						((INumberingCross)this).SetBranchConnectInfo1(numberingConnectInfo);
						break;
					case 1:
						((INumberingCross)this).SetBranchConnectInfo2(numberingConnectInfo);
						break;
					case 2:
						((INumberingCross)this).SetBranchConnectInfo3(numberingConnectInfo);
						break;
					default:
						ret = false;
						break;
				}
			}
			else if (this is INumberingMultiJoint)
			{
				((INumberingMultiJoint)this).SetBranchConnectInfo(numberingBranchIndex, numberingConnectInfo);
			}
			else
			{
				// Unknown types store nothing. Multi-joint calls above still report true whatever
				// index they were given.
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Non-wedge setter for a given slot.
		/// </summary>
		public bool TrySetBranchConnectInfo(int numberingBranchIndex, NumberingConnectInfo numberingConnectInfo)
		{
			return TrySetBranchConnectInfo(false, numberingBranchIndex, numberingConnectInfo);
		}

		/// <summary>
		/// Non-wedge setter for slot 0.
		/// </summary>
		public bool TrySetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
		{
			return TrySetBranchConnectInfo(false, 0, numberingConnectInfo);
		}

		/// <summary>
		/// Collects the parent connection first, when one exists, then each branch slot in index
		/// order, skipping slots whose getter fails. For example, a tee gives parent, branch 1,
		/// branch 2. A cap other than the first gives only its single connection.
		/// </summary>
		public List<NumberingConnectInfo> GetConnectInfos()
		{
			List<NumberingConnectInfo> ret = new List<NumberingConnectInfo>();
			{
				NumberingConnectInfo tempConnectInfo = null;
				if (this.TryGetParentConnectInfo(ref tempConnectInfo))
				{
					ret.Add(tempConnectInfo);
				}
			}
			for (int i = 0; i < this.BranchConnectCount; i++)
			{
				NumberingConnectInfo tempConnectInfo = null;
				if (this.TryGetBranchConnectInfo(i, ref tempConnectInfo))
				{
					ret.Add(tempConnectInfo);
				}
			}

			return ret;
		}

		#endregion

		/// <summary>
		/// Wraps this item in a NumberingBlock and returns the block that the block's own
		/// GenerateExpandBlockForRouteDuplicate builds from the database.
		/// </summary>
		public NumberingBlock GenerateExpandBlockForRouteDuplicate(Database database)
		{
			NumberingBlock ret = new NumberingBlock(this).GenerateExpandBlockForRouteDuplicate(database);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Builds the local frame used by the geometric duplicate checks. The offset is the negated
		/// parent connect point, so adding it to a point moves the parent point to the origin. The
		/// matrix then turns the parent connect vector and normal into the plane axes. For example,
		/// a parent point of (100, 50, 0) gives an offset of (-100, -50, 0). Both ref arguments are
		/// left unchanged when there is no parent connection.
		/// </summary>
		public bool TryGetToBaseOffsetAndToPlaneMatrixForDuplicate(ref Point toBaseOffset, ref Matrix toPlaneMatrix)
		{
			NumberingConnectInfo parentConnectInfo = null;
			if (!this.TryGetParentConnectInfo(ref parentConnectInfo))
			{
				return false;
			}
			var connectPoint = parentConnectInfo.ConnectPoint;
			var connectNormal = parentConnectInfo.ConnectNormal;
			var connectVector = parentConnectInfo.ConnectVector;

			toBaseOffset = -connectPoint;
			toPlaneMatrix = Matrix.ToPlane(connectVector, connectNormal);

			return true;
		}

		/// <summary>
		/// Compares two items by connection attributes only, with no geometry. The parent
		/// connections must match, and the branch counts must be equal. The branches are then
		/// matched as an unordered set, so two tees whose branches are listed in swapped order
		/// still match. This base version does not read numberingClassification.
		/// </summary>
		public virtual bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
		{
			NumberingConnectInfo selfParentConnectInfo = null;
			if (!this.TryGetParentConnectInfo(ref selfParentConnectInfo))
			{
				return false;
			}
			NumberingConnectInfo otherParentConnectInfo = null;
			if (!otherNumberingItem.TryGetParentConnectInfo(ref otherParentConnectInfo))
			{
				return false;
			}
			if (!selfParentConnectInfo.IsDuplicateAttributeOnly(otherParentConnectInfo))
			{
				return false;
			}
			// Comparing the counts first means an empty self list at the end also implies the
			// other list was fully used.
			if (this.BranchConnectCount != otherNumberingItem.BranchConnectCount)
			{
				return false;
			}

			List<NumberingConnectInfo> selfBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < this.BranchConnectCount; i++)
			{
				NumberingConnectInfo selfBranchConnectInfo = null;
				if (!this.TryGetBranchConnectInfo(i, ref selfBranchConnectInfo))
				{
					return false;
				}
				selfBranchConnectInfos.Add(selfBranchConnectInfo);
			}

			List<NumberingConnectInfo> otherBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < otherNumberingItem.BranchConnectCount; i++)
			{
				NumberingConnectInfo otherBranchConnectInfo = null;
				if (!otherNumberingItem.TryGetBranchConnectInfo(i, ref otherBranchConnectInfo))
				{
					return false;
				}
				otherBranchConnectInfos.Add(otherBranchConnectInfo);
			}

			// Greedy pairing: each self branch takes the first unused other branch that matches,
			// and both are removed. The i-- re-examines the element that shifted into slot i. For
			// example, self [A, B] against other [B', A']: A pairs with A' and both go, B pairs
			// with B', and both lists are empty, so the result is true.
			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				for (int j = 0; j < otherBranchConnectInfos.Count; j++)
				{
					if (selfBranchConnectInfos[i].IsDuplicateAttributeOnly(otherBranchConnectInfos[j]))
					{
						selfBranchConnectInfos.RemoveAt(i);
						otherBranchConnectInfos.RemoveAt(j);
						i--;
						break;
					}
				}
			}
			var ret = (selfBranchConnectInfos.Count == 0);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Accepts the other item as a duplicate if the attributes match and the parent connections
		/// match geometrically with no rotation. It then adds one rotation matrix to
		/// resultAdjustRotateMatrixList for each candidate angle about the parent axis, gathered
		/// from side ports and then from parallel ports. It can return true with no angles added.
		/// The list is only appended to, never cleared, and debugNotDuplicateDetailInfos is not
		/// used in this base version.
		/// </summary>
		public virtual bool IsDuplicateFreeAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, List<Matrix> resultAdjustRotateMatrixList, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
		{
			if (!this.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem))
			{
				return false;
			}
			NumberingConnectInfo selfParentConnectInfo = null;
			if (!this.TryGetParentConnectInfo(ref selfParentConnectInfo))
			{
				return false;
			}
			NumberingConnectInfo otherParentConnectInfo = null;
			if (!otherNumberingItem.TryGetParentConnectInfo(ref otherParentConnectInfo))
			{
				return false;
			}
			if (!selfParentConnectInfo.IsDuplicateWithGeometry(selfToBaseOffset, selfToPlaneMatrix, otherParentConnectInfo, otherToBaseOffset, otherToPlaneMatrix, Matrix.Identity))
			{
				return false;
			}

			if (this.BranchConnectCount != otherNumberingItem.BranchConnectCount)
			{
				return false;
			}

			List<double> resultBranchAxisAngles = new List<double>();
			// Both helpers add to the same angle list, so the 0.1 tolerance check also removes
			// duplicates across the two helpers. Side-port angles go in first.
			if (!this.IsDuplicateFreeAdjustAngle_AddSidePortAdjustAngles(
				selfToPlaneMatrix, otherNumberingItem, otherToPlaneMatrix, selfParentConnectInfo, otherParentConnectInfo, resultBranchAxisAngles))
			{
				return false;
			}
			if (!this.IsDuplicateFreeAdjustAngle_AddParallelPortAdjustAngles(selfToBaseOffset, selfToPlaneMatrix, otherNumberingItem, otherToBaseOffset, otherToPlaneMatrix, selfParentConnectInfo, otherParentConnectInfo, resultBranchAxisAngles))
			{
				return false;
			}

			foreach (double resultBrachAxisAngle in resultBranchAxisAngles)
			{
				// The rotation axis is the negated parent connect vector expressed in the self
				// frame, so every candidate is a turn about the parent connection's axis.
				var adjustRotateMatrix = Matrix.RotationV(-selfParentConnectInfo.ConnectVector * selfToPlaneMatrix, resultBrachAxisAngle);
				resultAdjustRotateMatrixList.Add(adjustRotateMatrix);
			}

			return true;
		}

		/// <summary>
		/// Handles side ports, meaning branches whose connect vector is not parallel to the
		/// parent's. It pairs every self side port with every other side port and does not pick a
		/// single best match. For each pair it adds the signed XY angle between the two directions,
		/// each taken in its own item's frame. A cross with two side ports on each item can
		/// therefore give up to four candidates.
		/// </summary>
		private bool IsDuplicateFreeAdjustAngle_AddSidePortAdjustAngles(Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Matrix otherToPlaneMatrix, NumberingConnectInfo selfParentConnectInfo, NumberingConnectInfo otherParentConnectInfo, List<double> adjustRotateAngles)
		{
			List<NumberingConnectInfo> selfBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < this.BranchConnectCount; i++)
			{
				NumberingConnectInfo selfBranchConnectInfo = null;
				if (!this.TryGetBranchConnectInfo(i, ref selfBranchConnectInfo))
				{
					return false;
				}
				var selfBranchConnectVector = selfBranchConnectInfo.ConnectVector;
				if (!selfParentConnectInfo.ConnectVector.IsParallel(selfBranchConnectVector))
				{
					selfBranchConnectInfos.Add(selfBranchConnectInfo);
				}
			}

			List<NumberingConnectInfo> otherBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < otherNumberingItem.BranchConnectCount; i++)
			{
				NumberingConnectInfo otherBranchConnectInfo = null;
				if (!otherNumberingItem.TryGetBranchConnectInfo(i, ref otherBranchConnectInfo))
				{
					return false;
				}
				var otherBranchConnectVector = otherBranchConnectInfo.ConnectVector;
				if (!otherParentConnectInfo.ConnectVector.IsParallel(otherBranchConnectVector))
				{
					otherBranchConnectInfos.Add(otherBranchConnectInfo);
				}
			}

			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				// Each direction is multiplied by its own item's plane matrix, so both angles are
				// measured in comparable local frames, where XY is the plane across the parent
				// axis.
				var selfBranchConnectVector = selfBranchConnectInfos[i].ConnectVector;
				selfBranchConnectVector.op_MultiplicationAssignment(selfToPlaneMatrix);

				for (int j = 0; j < otherBranchConnectInfos.Count; j++)
				{
					var otherBranchConnectVector = otherBranchConnectInfos[j].ConnectVector;
					otherBranchConnectVector.op_MultiplicationAssignment(otherToPlaneMatrix);

					//角度を計算
					double resultBranchAxisAngle = selfBranchConnectVector.AngleXY(otherBranchConnectVector);
					// AngleXY gives the size of the angle, and IsRightVectorXY sets the sign, so
					// turns to opposite sides give opposite candidates.
					if (selfBranchConnectVector.IsRightVectorXY(otherBranchConnectVector))
					{
						resultBranchAxisAngle *= -1;
					}

					//例外チェック。リストに同じ角度がいくつもないようにする。
					bool addCancel = false;
					foreach (double adjustRotateAngle in adjustRotateAngles)
					{
						// Two angles within 0.1 of each other count as the same candidate, so
						// near-equal values from different pairs are added only once.
						if (Calc.IsNearValue(adjustRotateAngle, resultBranchAxisAngle, 0.1))
						{
							addCancel = true;
						}
					}

					//このバリエーションをAddしない処理
					if (addCancel) { continue; }

					//このバリエーションをAddする処理
					adjustRotateAngles.Add(resultBranchAxisAngle);
				}
			}

			return true;
		}

		/// <summary>
		/// Handles parallel ports, meaning branches whose connect vector is parallel to the
		/// parent's. Points are moved into each frame by adding the offset and then multiplying by
		/// the plane matrix. There are three passes. First, pairs where both branches sit on their
		/// own parent axis; a 0 candidate is added when the two points differ. Second, any leftover
		/// branch point lying on the frame's Z axis adds 0. Third, the remaining pairs give the
		/// signed angle between their XY directions from the parent point.
		/// </summary>
		private bool IsDuplicateFreeAdjustAngle_AddParallelPortAdjustAngles(Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, NumberingConnectInfo selfParentConnectInfo, NumberingConnectInfo otherParentConnectInfo, List<double> adjustRotateAngles)
		{
			List<NumberingConnectInfo> selfBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < this.BranchConnectCount; i++)
			{
				NumberingConnectInfo selfBranchConnectInfo = null;
				if (!this.TryGetBranchConnectInfo(i, ref selfBranchConnectInfo))
				{
					return false;
				}
				var selfBranchConnectVector = selfBranchConnectInfo.ConnectVector;
				if (selfParentConnectInfo.ConnectVector.IsParallel(selfBranchConnectVector))
				{
					selfBranchConnectInfos.Add(selfBranchConnectInfo);
				}
			}

			List<NumberingConnectInfo> otherBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < otherNumberingItem.BranchConnectCount; i++)
			{
				NumberingConnectInfo otherBranchConnectInfo = null;
				if (!otherNumberingItem.TryGetBranchConnectInfo(i, ref otherBranchConnectInfo))
				{
					return false;
				}
				var otherBranchConnectVector = otherBranchConnectInfo.ConnectVector;
				if (otherParentConnectInfo.ConnectVector.IsParallel(otherBranchConnectVector))
				{
					otherBranchConnectInfos.Add(otherBranchConnectInfo);
				}
			}

			// When the offsets come from TryGetToBaseOffsetAndToPlaneMatrixForDuplicate, the
			// parent points land on the origin of their frames.
			var selfMainPoint = selfParentConnectInfo.ConnectPoint;
			selfMainPoint.op_AdditionAssignment(selfToBaseOffset);
			selfMainPoint.op_MultiplicationAssignment(selfToPlaneMatrix);

			var otherMainPoint = otherParentConnectInfo.ConnectPoint;
			otherMainPoint.op_AdditionAssignment(otherToBaseOffset);
			otherMainPoint.op_MultiplicationAssignment(otherToPlaneMatrix);

			//全く曲がっていないエルボ(原管径芯ずれ調整用のエルボ)
			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				var selfBranchConnectPoint = selfBranchConnectInfos[i].ConnectPoint;
				selfBranchConnectPoint.op_AdditionAssignment(selfToBaseOffset);
				selfBranchConnectPoint.op_MultiplicationAssignment(selfToPlaneMatrix);

				for (int j = 0; j < otherBranchConnectInfos.Count; j++)
				{
					var otherBranchConnectPoint = otherBranchConnectInfos[j].ConnectPoint;
					otherBranchConnectPoint.op_AdditionAssignment(otherToBaseOffset);
					otherBranchConnectPoint.op_MultiplicationAssignment(otherToPlaneMatrix);

					// A near-zero XY difference means the branch point lies straight along the
					// parent axis from the parent point.
					if ((selfBranchConnectPoint - selfMainPoint).IsNearXY() && (otherBranchConnectPoint - otherMainPoint).IsNearXY())
					{
						// If the two branch points coincide in their frames, the pair is used up
						// without adding an angle. Otherwise a 0 candidate is added once.
						if (!selfBranchConnectPoint.IsNear(otherBranchConnectPoint))
						{
							//例外チェック。リストに同じ角度がいくつもないようにする。
							bool addCancel = false;
							foreach (double adjustRotateAngle in adjustRotateAngles)
							{
								if (Calc.IsNearValue(adjustRotateAngle, 0, 0.1))
								{
									addCancel = true;
								}
							}

							//このバリエーションをAddしない処理
							if (!addCancel)
							{
								//このバリエーションをAddする処理
								adjustRotateAngles.Add(0);
							}
						}

						// The pair is removed whether or not an angle was added, so later passes
						// never see it again. The break ends the j loop, so removing j here does
						// not upset the inner index.
						selfBranchConnectInfos.RemoveAt(i);
						i--;
						otherBranchConnectInfos.RemoveAt(j);
						break;
					}
				}
			}

			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				var selfBranchConnectPoint = selfBranchConnectInfos[i].ConnectPoint;
				selfBranchConnectPoint.op_AdditionAssignment(selfToBaseOffset);
				selfBranchConnectPoint.op_MultiplicationAssignment(selfToPlaneMatrix);
				// This tests the point itself, not the offset from the parent point, so it asks
				// whether the branch lies on the frame's Z axis. Each side is checked separately
				// because its partner may have been used up already.
				if (selfBranchConnectPoint.IsNearXY())
				{
					//例外チェック。リストに同じ角度がいくつもないようにする。
					bool addCancel = false;
					foreach (double adjustRotateAngle in adjustRotateAngles)
					{
						if (Calc.IsNearValue(adjustRotateAngle, 0, 0.1))
						{
							addCancel = true;
						}
					}

					//このバリエーションをAddしない処理
					if (!addCancel)
					{
						//このバリエーションをAddする処理
						adjustRotateAngles.Add(0);
					}

					selfBranchConnectInfos.RemoveAt(i);
					i--;
				}
			}
			// Same check for the other item's leftover parallel ports. The j-- keeps the loop on
			// the element that shifted into the removed slot.
			for (int j = 0; j < otherBranchConnectInfos.Count; j++)
			{
				var otherBranchConnectPoint = otherBranchConnectInfos[j].ConnectPoint;
				otherBranchConnectPoint.op_AdditionAssignment(otherToBaseOffset);
				otherBranchConnectPoint.op_MultiplicationAssignment(otherToPlaneMatrix);
				if (otherBranchConnectPoint.IsNearXY())
				{
					//例外チェック。リストに同じ角度がいくつもないようにする。
					bool addCancel = false;
					foreach (double adjustRotateAngle in adjustRotateAngles)
					{
						if (Calc.IsNearValue(adjustRotateAngle, 0, 0.1))
						{
							addCancel = true;
						}
					}

					//このバリエーションをAddしない処理
					if (!addCancel)
					{
						//このバリエーションをAddする処理
						adjustRotateAngles.Add(0);
					}

					otherBranchConnectInfos.RemoveAt(j);
					j--;
				}
			}

			//全く一致していないエルボ
			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				var selfBranchConnectPoint = selfBranchConnectInfos[i].ConnectPoint;
				selfBranchConnectPoint.op_AdditionAssignment(selfToBaseOffset);
				selfBranchConnectPoint.op_MultiplicationAssignment(selfToPlaneMatrix);
				// The XY unit direction from the parent point to the branch point. For example, if
				// self points along +X and other along +Y, the pair adds a quarter turn, with its
				// sign taken from IsRightVectorXY.
				var selfBranchToSelfMainPointXY = (selfBranchConnectPoint - selfMainPoint).UnitVectorXY();

				for (int j = 0; j < otherBranchConnectInfos.Count; j++)
				{
					var otherBranchConnectPoint = otherBranchConnectInfos[j].ConnectPoint;
					otherBranchConnectPoint.op_AdditionAssignment(otherToBaseOffset);
					otherBranchConnectPoint.op_MultiplicationAssignment(otherToPlaneMatrix);
					var otherBranchToOtherMainPointXY = (otherBranchConnectPoint - otherMainPoint).UnitVectorXY();

					//角度を計算
					double resultBranchAxisAngle = selfBranchToSelfMainPointXY.AngleXY(otherBranchToOtherMainPointXY);
					if (selfBranchToSelfMainPointXY.IsRightVectorXY(otherBranchToOtherMainPointXY))
					{
						resultBranchAxisAngle *= -1;
					}

					//例外チェック。リストに同じ角度がいくつもないようにする。
					bool addCancel = false;
					foreach (double adjustRotateAngle in adjustRotateAngles)
					{
						if (Calc.IsNearValue(adjustRotateAngle, resultBranchAxisAngle, 0.1))
						{
							addCancel = true;
						}
					}

					//このバリエーションをAddしない処理
					if (addCancel) { continue; }

					//このバリエーションをAddする処理
					adjustRotateAngles.Add(resultBranchAxisAngle);
				}
			}

			return true;
		}

		/// <summary>
		/// Checks one fixed rotation, such as one the free variant adds. The parent connections and
		/// then every branch are compared with IsDuplicateWithGeometry in each item's frame under
		/// adjustRotateMatrix. The branches are paired greedily, in the same way as
		/// IsDuplicateAttributeOnly, and the result is true only when every self branch finds a
		/// partner.
		/// </summary>
		public virtual bool IsDuplicateLockAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, Matrix adjustRotateMatrix, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
		{
			if (!this.IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem))
			{
				return false;
			}
			NumberingConnectInfo selfParentConnectInfo = null;
			if (!this.TryGetParentConnectInfo(ref selfParentConnectInfo))
			{
				return false;
			}
			NumberingConnectInfo otherParentConnectInfo = null;
			if (!otherNumberingItem.TryGetParentConnectInfo(ref otherParentConnectInfo))
			{
				return false;
			}
			if (!selfParentConnectInfo.IsDuplicateWithGeometry(selfToBaseOffset, selfToPlaneMatrix, otherParentConnectInfo, otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix))
			{
				return false;
			}
			if (this.BranchConnectCount != otherNumberingItem.BranchConnectCount)
			{
				return false;
			}

			List<NumberingConnectInfo> selfBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < this.BranchConnectCount; i++)
			{
				NumberingConnectInfo selfBranchConnectInfo = null;
				if (!this.TryGetBranchConnectInfo(i, ref selfBranchConnectInfo))
				{
					return false;
				}
				selfBranchConnectInfos.Add(selfBranchConnectInfo);
			}

			List<NumberingConnectInfo> otherBranchConnectInfos = new List<NumberingConnectInfo>();
			for (int i = 0; i < otherNumberingItem.BranchConnectCount; i++)
			{
				NumberingConnectInfo otherBranchConnectInfo = null;
				if (!otherNumberingItem.TryGetBranchConnectInfo(i, ref otherBranchConnectInfo))
				{
					return false;
				}
				otherBranchConnectInfos.Add(otherBranchConnectInfo);
			}

			for (int i = 0; i < selfBranchConnectInfos.Count; i++)
			{
				for (int j = 0; j < otherBranchConnectInfos.Count; j++)
				{
					// Passing the same rotation to every comparison means all branches must line
					// up under a single turn, not a separate turn for each branch.
					if (selfBranchConnectInfos[i].IsDuplicateWithGeometry(selfToBaseOffset, selfToPlaneMatrix, otherBranchConnectInfos[j], otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix))
					{
						selfBranchConnectInfos.RemoveAt(i);
						otherBranchConnectInfos.RemoveAt(j);
						i--;
						break;
					}
				}
			}
			var ret = (selfBranchConnectInfos.Count == 0);
			GC.KeepAlive(this);
			return ret;
		}

		#region static
		//対象の継ぎ(対象側のconnectInfoでもある)を含む、ジョイントへ向かうラインに対して、隣のジョイントへ向かうラインの角度を取得する。
		//角度は、マトリックスによって変わることがあるのであくまで参考値
		public static double GetBranchJointAngle(Database database, NumberingConnectInfo routeParentConnectInfo, NumberingConnectInfo routeBranchConnectInfo)
		{
			// An empty NextEntityKey on either side means there is no neighbouring joint to
			// measure, so the angle is reported as 0.
			if (routeParentConnectInfo.NextEntityKey.IsEmpty || routeBranchConnectInfo.NextEntityKey.IsEmpty)
			{
				return 0;
			}

			List<NumberingItem> routeParentJointItems = null;
			if (!GetNextJoint(false, database, routeParentConnectInfo, ref routeParentJointItems))
			{
				return 0;
			}
			// GetNextJoint adds the notches and packings it passes through first, so the last
			// entry is the joint itself.
			var routeParentJointItem = routeParentJointItems[routeParentJointItems.Count - 1];
			// A straight or cap at the end has no turning connection to measure against.
			if (routeParentJointItem is INumberingStraight || routeParentJointItem is INumberingCap)
			{
				return 0;
			}
			var routeParentJointItemConnectInfos = routeParentJointItem.GetConnectInfos();
			{
				// Keeps only chained connections that are not parallel to the route connection,
				// meaning the joint's turning outlets, each tagged with its ChainedNo.
				var temp = new List<Tuple<short, NumberingConnectInfo>>();
				foreach (var itemConnectInfo in routeParentJointItemConnectInfos)
				{
					if (itemConnectInfo is NumberingChainedConnectInfo)
					{
						var chainedConnectInfo = (NumberingChainedConnectInfo)itemConnectInfo;
						var connectVector = chainedConnectInfo.ConnectVector;
						if (!routeParentConnectInfo.ConnectVector.IsParallel(connectVector))
						{
							temp.Add(new Tuple<short, NumberingConnectInfo>(chainedConnectInfo.ChainedNo, chainedConnectInfo));
						}
					}
				}
				if (temp.Count == 0)
				{
					return 0;
				}
				// Tuples sort on Item1 first, so after sorting, index 0 holds the outlet with the
				// lowest ChainedNo. That outlet is the one used to measure the angle.
				temp.Sort();
				routeParentJointItemConnectInfos = new List<NumberingConnectInfo>();
				for (int i = 0; i < temp.Count; i++)
				{
					routeParentJointItemConnectInfos.Add(temp[i].Item2);
				}
			}
			var routeParentJointConnectInfo = routeParentJointItemConnectInfos[0];

			List<NumberingItem> routeBranchJointItems = null;
			// The branch side is followed with toBranch set to true, so notches and packings are
			// passed through from their branch side. The parent side uses their parent connection.
			if (!GetNextJoint(true, database, routeBranchConnectInfo, ref routeBranchJointItems))
			{
				return 0;
			}
			var routeBranchJointItem = routeBranchJointItems[routeBranchJointItems.Count - 1];
			if (routeBranchJointItem is INumberingStraight || routeBranchJointItem is INumberingCap)
			{
				return 0;
			}
			var routeBranchJointItemConnectInfos = routeBranchJointItem.GetConnectInfos();
			{
				var temp = new List<Tuple<short, NumberingConnectInfo>>();
				foreach (var itemConnectInfo in routeBranchJointItemConnectInfos)
				{
					if (itemConnectInfo is NumberingChainedConnectInfo)
					{
						var chainedConnectInfo = (NumberingChainedConnectInfo)itemConnectInfo;
						var connectVector = chainedConnectInfo.ConnectVector;
						if (!routeBranchConnectInfo.ConnectVector.IsParallel(connectVector))
						{
							temp.Add(new Tuple<short, NumberingConnectInfo>(chainedConnectInfo.ChainedNo, chainedConnectInfo));
						}
					}
				}
				if (temp.Count == 0)
				{
					return 0;
				}
				temp.Sort();
				routeBranchJointItemConnectInfos = new List<NumberingConnectInfo>();
				for (int i = 0; i < temp.Count; i++)
				{
					routeBranchJointItemConnectInfos.Add(temp[i].Item2);
				}
			}
			var routeBranchJointConnectInfo = routeBranchJointItemConnectInfos[0];

			var branchConnectVector = routeBranchConnectInfo.ConnectVector;
			var normalVector = branchConnectVector.Vertical();
			// The measuring plane is built from the branch connect vector and its Vertical(). Both
			// outlet vectors are projected into it, and their XY angle is compared.
			var toPlaneMatrix = Matrix.ToPlane(branchConnectVector, normalVector);

			var routeParentJointConnectVector = routeParentJointConnectInfo.ConnectVector * toPlaneMatrix;
			var routeBranchJointConnectVector = routeBranchJointConnectInfo.ConnectVector * toPlaneMatrix;

			double ret = routeParentJointConnectVector.AngleXY(routeBranchJointConnectVector);

			// Parallel XY vectors keep the unsigned angle. Otherwise the angle is negated when the
			// branch joint's outlet lies to the right.
			if (!routeParentJointConnectVector.IsParallelXY(routeBranchJointConnectVector))
			{
				if (routeParentJointConnectVector.IsRightVectorXY(routeBranchJointConnectVector))
				{
					ret = ret * -1;
				}
			}

			return ret;
		}

		/// <summary>
		/// Follows the connection to the neighbouring entity, passing through any notches and
		/// packings, and returns true with the list ending at the first other non-route item. The
		/// ref list is replaced at the start, so on failure it may hold only the items passed so
		/// far. Reaching a route, at the start or after passing through, gives false.
		/// </summary>
		public static bool GetNextJoint(bool toBranch, Database database, NumberingConnectInfo connectInfo, ref List<NumberingItem> nextItems)
		{
			nextItems = new List<NumberingItem>();
			if (connectInfo.NextEntityKey.IsEmpty)
			{
				return false;
			}
			//接続される図形のNumberingItemを取得する。
			var nextItem = NumberingUtility.CreateNumberingItem(database, connectInfo.NextEntityKey);
			if (nextItem == null)
			{
				return false;
			}

			if (nextItem is INumberingRoute)
			{
				return false;
			}
			else
			{
				while (nextItem is INumberingNotch || nextItem is INumberingPacking)//ノッチとパッキンは、中間ジョイント扱いとして次へ行く
				{
					nextItems.Add(nextItem);

					//反対側のConnectInfo　
					NumberingConnectInfo tempConnectInfo = null;
					// toBranch picks which side of a passed-through item leads on: branch slot 0,
					// or the parent side.
					if (toBranch)
					{
						if (!nextItem.TryGetBranchConnectInfo(0, ref tempConnectInfo))
						{
							return false;
						}
					}
					else
					{
						if (!nextItem.TryGetParentConnectInfo(ref tempConnectInfo))
						{
							return false;
						}
					}

					// If the next lookup returns null, the while test fails and the null check
					// below returns false.
					nextItem = NumberingUtility.CreateNumberingItem(database, tempConnectInfo.NextEntityKey);
					if (nextItem is INumberingRoute)
					{
						break;
					}
				}
			}

			if (nextItem != null && !(nextItem is INumberingRoute))
			{
				nextItems.Add(nextItem);
				return true;
			}

			//↓nextItemがnullだったり、配管タイプだったらキケン。今回の処理ではありえないだろう
			return false;
		}

		/// <summary>
		/// Looks up the entity and returns null when it is missing or not a FacilityEntity,
		/// whatever isNullThrow says. It then dispatches on GetNumberingKind to the pipe,
		/// rectangular-duct or spiral-duct factory. Any other kind leaves the item null, which
		/// throws when isNullThrow is true.
		/// </summary>
		public static NumberingItem CreateItem(Database database, EntityKey entityKey, NumberingClassification numberingClassification, bool isNullThrow)
		{
			Entities.Facility.FacilityEntity facilityEntity = database.FindEntity(entityKey) as Entities.Facility.FacilityEntity;
			if (facilityEntity == null)
			{
				return null;
			}
			NumberingItem item = null;

			switch (NumberingUtility.GetNumberingKind(facilityEntity))
			{
				case NumberingKind.Pipe: item = NumberingPipeItem.CreateItem(database, entityKey, numberingClassification); break;
				case NumberingKind.RectDuct: item = NumberingRectDuctItem.CreateItem(database, entityKey, numberingClassification); break;
				case NumberingKind.SpiralDuct: item = NumberingSpiralDuctItem.CreateItem(database, entityKey, numberingClassification); break;
			}
			if (isNullThrow && item == null)
			{
				string kaigyou = "]";
				string sharp = " #";
				// The message adds the entity type name and ID inside square brackets on a new
				// line, so the unsupported entity can be identified.
				throw new Exception("サポートされていない要素のNumberingItemを作ろうとしました。" + "\r\n" + "[" + facilityEntity.EntityTypeName + sharp + facilityEntity.ID + kaigyou);
			}
			return item;
		}

		/// <summary>
		/// Default form, which throws for unsupported kinds but still returns null for a missing or
		/// non-facility entity.
		/// </summary>
		public static NumberingItem CreateItem(Database database, EntityKey entityKey, NumberingClassification numberingClassification)
		{
			return CreateItem(database, entityKey, numberingClassification, true);
		}

		#endregion
	}
}
