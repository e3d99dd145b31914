/*
 * Collects fabrication data for one spiral-duct run: a pipe record plus joint records for its
 * upstream end (BeforeJoint) and downstream end (NextJoint), all created as spiral-duct types in
 * the constructor. The route branch of the three-argument Set fills Pipe first and swaps its end
 * flags when the purpose's FlowDirection is 0. It then reads both joint lists from one GetJoints
 * call and hands them to the two ends in an order that depends on that same flag. The other paths
 * fill only BeforeJoint. Clone and Equals work through Pipe and both joints in turn.
 */
namespace ValleLia.Commands.Drawing
{
	using System.Collections.Generic;
	using ValleLia.Entities.Facility;
	using ValleLia.Math;

	public class YFabricateDataForSpiralDuct : YFabricateData
	{
		/// <summary>
		/// The base properties are replaced with spiral-duct instances here; the typed properties,
		/// Clone and Equals all cast back to YFabricateJointForSpiralDuct and rely on it.
		/// </summary>
		public YFabricateDataForSpiralDuct()
		{
			this.Pipe = new YFabricatePipeForSpiralDuct();
			this.BeforeJoint = new YFabricateJointForSpiralDuct();
			this.NextJoint = new YFabricateJointForSpiralDuct();
		}

		/// <summary>
		/// 手前ジョイントを返す
		/// </summary>
		public YFabricateJointForSpiralDuct BeforeJointForSpiralDuct
		{
			// The as-cast yields null if BeforeJoint was assigned another joint type through the
			// base property.
			get { return this.BeforeJoint as YFabricateJointForSpiralDuct; }
			set { this.BeforeJoint = value; }
		}

		/// <summary>
		/// 先方ジョイントを返す
		/// </summary>
		public YFabricateJointForSpiralDuct NextJointForSpiralDuct
		{
			get { return this.NextJoint as YFabricateJointForSpiralDuct; }
			set { NextJoint = value; }
		}

		/// <summary>
		/// Fills only BeforeJoint, for the joint fent as seen from pipe; Pipe and NextJoint are
		/// left as they were. Returns false when either argument is null, GetJoints fails or gives
		/// no list, or fent's ID is in neither list.
		/// </summary>
		public override bool Set(ValleLia.Entities.Facility.FacilityEntity fent, ValleLia.Entities.Facility.FacilityEntity pipe)
		{
			if (fent != null && pipe != null)
			{
				List<FacilityEntity> fents = null;
				List<FacilityEntity> overJoints = null;
				List<FacilityEntity> overBends = null;
				List<FacilityEntity> overBendsB = null;
				PartsSubSetPipeJoiningMethod jMethod = null;
				PartsSubSetPipeJoiningMethod jMethodB = null;
				FacilityEntity pipeB = null;
				FacilityEntity fentB = null;
				Matrix pipeMat = default(Matrix);
				Matrix pipeMatB = default(Matrix);
				if (pipe.GetJoints(ref fents, ref overJoints, ref jMethod, ref jMethodB, ref pipeB, ref fentB, ref pipeMat, ref pipeMatB,
					ref overBends, ref overBendsB, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct, true) && fents != null)
				{
					// The main list is searched first, so an ID present in both lists is filled
					// from fents with pipeB, jMethod, pipeMat and overBends.
					foreach (var cand in fents)
					{
						if (cand.ID == fent.ID)
						{
							this.BeforeJoint.Set(fents, pipeB, jMethod, pipeMat, overBends);
							// The list is trimmed by fent's ID and OverJoints cleared only when
							// follow joints were built; a lone main joint keeps its over joints.
							if (this.BeforeJoint.FollowJoints != null && this.BeforeJoint.FollowJoints.Count > 0)
							{
								this.BeforeJoint.ClearFollowJoints(fent.ID);
								this.BeforeJoint.ClearOverJoints();
							}

							System.GC.KeepAlive(this);
							return true;
						}
					}

					// GetJoints always sets overJoints to a list, so this loop needs no null check.
					foreach (var cand in overJoints)
					{
						if (cand.ID == fent.ID)
						{
							// A match in the crossing list uses the B-side results: fentB as the
							// pipe, with jMethodB, pipeMatB and overBendsB.
							this.BeforeJoint.Set(overJoints, fentB, jMethodB, pipeMatB, overBendsB);
							if (this.BeforeJoint.FollowJoints != null && this.BeforeJoint.FollowJoints.Count > 0)
							{
								this.BeforeJoint.ClearFollowJoints(fent.ID);
								this.BeforeJoint.ClearOverJoints();
							}

							System.GC.KeepAlive(this);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Forced or non-route entities take the else branch and fill BeforeJoint from fent itself,
		/// leaving Pipe and NextJoint untouched.
		/// </summary>
		public override void Set(ValleLia.Entities.Facility.FacilityEntity fent, bool forceJoint, bool userPartsDisplay)
		{
			List<FacilityEntity> fents = null;
			List<FacilityEntity> overJoints = null;
			List<FacilityEntity> overBends = null;
			List<FacilityEntity> overBendsB = null;
			PartsSubSetPipeJoiningMethod jMethod = null;
			PartsSubSetPipeJoiningMethod jMethodB = null;
			FacilityEntity pipeB = null;
			FacilityEntity fentB = null;
			Matrix pipeMat = default(Matrix);
			Matrix pipeMatB = default(Matrix);
			if (fent != null)
			{
				// 管ルート
				if (!forceJoint && fent.IsRoute())
				{
					// 管情報を採取する
					this.Pipe.Set(fent);

					// 流れ逆のとき、接続開先をスワップする
					bool reverse = false;
					var purpose = fent.GetPurpose();
					if (purpose != null)
					{
						// FlowDirection 0 is treated as reverse flow; a null purpose means no
						// reversal, so neither the swap nor the crossed joint assignment below
						// happens.
						reverse = purpose.FlowDirection == 0;
						if (reverse)
						{
							var before = this.Pipe.ConnectEndBefore;
							this.Pipe.ConnectEndBefore = this.Pipe.ConnectEndNext;
							this.Pipe.ConnectEndNext = before;
						}
					}

					// 管開先施工とする/管の繋ぎでない場合
					if (!this.Pipe.ConnectEndBefore && !fent.IsRouteJoinTypePipe())
					{
						// These checks read the already swapped flags, so in reverse flow
						// BeforeJoint gets the processing method when the route's original next
						// end is unconnected.
						this.BeforeJoint.ProcessingMethod = "開先加工";
					}

					if (!this.Pipe.ConnectEndNext && !fent.IsRouteJoinTypePipe())
					{
						this.NextJoint.ProcessingMethod = "開先加工";
					}

					// 上下流のジョイントを採取する
					fents = null;
					overJoints = null;
					overBends = null;
					overBendsB = null;
					jMethod = null;
					jMethodB = null;
					pipeB = null;
					fentB = null;
					pipeMat = default(Matrix);
					pipeMatB = default(Matrix);
					// A false result leaves both joints without list data, keeping only any
					// ProcessingMethod set above.
					if (fent.GetJoints(ref fents, ref overJoints, ref jMethod, ref jMethodB, ref pipeB, ref fentB, ref pipeMat, ref pipeMatB,
						ref overBends, ref overBendsB, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct, true))
					{
						// 流れ逆のとき、スワップセット
						if (!reverse)
						{
							// Normal flow: fents goes to BeforeJoint and overJoints to NextJoint,
							// each with its own pipe, joining method, matrix and bend list.
							if (fents != null)
							{
								this.BeforeJoint.Set(fents, pipeB, jMethod, pipeMat, overBends, userPartsDisplay);
							}

							if (overJoints != null)
							{
								this.NextJoint.Set(overJoints, fentB, jMethodB, pipeMatB, overBendsB, userPartsDisplay);
							}
						}
						else
						{
							// Reverse flow keeps each list paired with its own companions but
							// swaps which end receives it, matching the swapped ConnectEnd flags
							// on Pipe.
							if (fents != null)
							{
								this.NextJoint.Set(fents, pipeB, jMethod, pipeMat, overBends, userPartsDisplay);
							}

							if (overJoints != null)
							{
								this.BeforeJoint.Set(overJoints, fentB, jMethodB, pipeMatB, overBendsB, userPartsDisplay);
							}
						}
					}

					System.GC.KeepAlive(this);
				}
				else
				{
					// 手前ジョイントの情報を採取する
					this.BeforeJoint.Set(fent, userPartsDisplay);

					System.GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Same as the three-argument overload with userPartsDisplay false.
		/// </summary>
		public override void Set(FacilityEntity fent, bool forceJoint)
		{
			this.Set(fent, forceJoint, false);
		}

		/// <summary>
		/// Pipe and both joints are cloned rather than shared, so editing the clone's joint trees
		/// does not touch the source's.
		/// </summary>
		public override YFabricateData Clone()
		{
			var clone = new YFabricateDataForSpiralDuct();

			clone.Pipe = this.Pipe.Clone();

			var jointBefore = (this.BeforeJoint as YFabricateJointForSpiralDuct).Clone();
			clone.BeforeJoint = jointBefore as YFabricateJointForSpiralDuct;

			var jointNext = (this.NextJoint as YFabricateJointForSpiralDuct).Clone();
			clone.NextJoint = jointNext as YFabricateJointForSpiralDuct;
			System.GC.KeepAlive(this);
			return clone;
		}

		/// <summary>
		/// True only when obj is this same type and Pipe, BeforeJoint and NextJoint each compare
		/// equal; they are checked in that order and the first mismatch returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var other = obj as YFabricateDataForSpiralDuct;
			if (other == null)
			{
				return false;
			}

			if (!this.Pipe.Equals(other.Pipe))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			var otherBefore = other.BeforeJoint as YFabricateJointForSpiralDuct;
			if (!(this.BeforeJoint as YFabricateJointForSpiralDuct).Equals(otherBefore))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			var otherNext = other.NextJoint as YFabricateJointForSpiralDuct;
			if (!(this.NextJoint as YFabricateJointForSpiralDuct).Equals(otherNext))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			return true;
		}
	}
}
