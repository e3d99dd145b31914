/*
 * Holds fabrication data for one spiral-duct joint and builds trees of them. The list overload of
 * Set picks the main joint from the end of the list and turns the remaining entries into
 * FollowJoints. It turns each crossing entity into an OverJoints entry, and every child is a new
 * YFabricateJointForSpiralDuct filled through the five-argument Set. Each single-entity Set runs
 * the base SetFabricateJoint first, then reads numbering with the BendingDuct flag and the duct
 * thickness. It finishes with SetCodeForSpiralDuct, which fixes Size and Code by entity kind and
 * may override Thickness. Clone copies the whole tree recursively, and Equals compares a subset of
 * fields plus OverJoints in order.
 */
namespace ValleLia.Commands.Drawing
{
	using System.Collections.Generic;
	using System.Linq;
	using ValleLia.Entities.Facility;
	using ValleLia.Math;

	public class YFabricateJointForSpiralDuct : YFabricateJoint
	{
		/// <summary>
		/// Pairs of a point and a value. The Set methods here only create it empty, and Clone and
		/// Equals treat null and empty as different states.
		/// </summary>
		private List<System.Tuple<ValleLia.Math.Point, double>> flexibleDuctBend;
		/// <summary>
		/// Read by GetFabricateDuctUnit in each single-entity Set. Clone copies it through its own
		/// Clone, and Equals compares it with IsEquals.
		/// </summary>
		private ValleLia.Entities.Facility.FabricateDuctUnit fabricateDuctUnit;
		public string SystematicNameAndSubCode;
		public int SystematicNumber;
		public uint SystematicJointNumber;
		public double Thickness;
		public bool IsNipple;
		public bool IsFlexibleDuct;

		public List<System.Tuple<ValleLia.Math.Point, double>> FlexibleDuctBend
		{
			get { return this.flexibleDuctBend; }
		}

		public ValleLia.Entities.Facility.FabricateDuctUnit FabricateSpiralDuctUnit
		{
			get { return this.fabricateDuctUnit; }
		}

		public override void Clear()
		{
			base.Clear();
			this.flexibleDuctBend = null;
			this.SystematicNameAndSubCode = string.Empty;
			// The reset value is -1 here, while SystematicJointNumber and Thickness reset to 0.
			this.SystematicNumber = -1;
			this.SystematicJointNumber = 0;
			this.Thickness = 0.0;
			this.IsNipple = false;
			this.IsFlexibleDuct = false;
		}

		/// <summary>
		/// Builds this joint from an ordered joint list and does nothing when fents is null. A
		/// non-null jMethod supplies Method, and when the list is also empty, ConnectTypeName
		/// becomes the fixed connection-type text.
		/// </summary>
		public override void Set(
			List<ValleLia.Entities.Facility.FacilityEntity> fents,
			ValleLia.Entities.Facility.FacilityEntity pipe,
			ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod jMethod,
			ValleLia.Math.Matrix pipeMat,
			List<ValleLia.Entities.Facility.FacilityEntity> overJoints,
			bool userPartsDisplay)
		{
			if (fents != null)
			{
				// 接合方法を採取する
				if (jMethod != null)
				{
					this.Method = jMethod.Method;
					if (fents.Count == 0)
					{
						this.ConnectTypeName = "突合せ溶接";
					}
				}

				// 後ろ端のジョイントを最初に展開する
				bool to_be_set_main_joint = false;
				if (fents.Count > 0)
				{
					// The last entry is filled into this joint itself if it sits on the main node
					// of its container, if pipe is a nipple, or if the entry is a nipple notch.
					// Otherwise to_be_set_main_joint makes it a follow joint like the rest.
					// Because of short-circuiting, pipe.IsNipple() is only reached when the node
					// test fails.
					var fent = fents[fents.Count - 1];
					var cnode = fent.GetContainerNode();
					if (!(cnode != null && cnode == cnode.GetMainNode() // メインノード上のジョイント
						|| pipe.IsNipple() || fent.IsNippleNotch()))
					{
						to_be_set_main_joint = true;
					}
					else
					{
						this.Set(fents[fents.Count - 1], pipe, jMethod, pipeMat, userPartsDisplay);
					}
				}

				// 後続ジョイントを構築する
				{
					int i = 0;
					while (i < fents.Count)
					{
						// Example: with three entries and the last on a main node, entries 0 and 1
						// become follow joints. If the flag was set instead, all three do, and
						// only Method and ConnectTypeName are set on this joint itself.
						if (!(i == fents.Count - 1 && !to_be_set_main_joint))
						{
							if (this.FollowJoints == null)
							{
								this.FollowJoints = new List<YFabricateJoint>();
							}

							var community = new YFabricateJointForSpiralDuct();
							// A child whose Set returns false is dropped, so FollowJoints can hold
							// fewer entries than fents. Existing entries stay and new ones are
							// appended.
							if (community.Set(fents[i], pipe, jMethod, pipeMat, userPartsDisplay))
							{
								this.FollowJoints.Add(community);
							}
						}

						++i;
					}
				}

				// 交差付加物を構築する
				if (overJoints != null)
				{
					int i = 0;
					// Crossing entities are built with the same pipe, jMethod and pipeMat as the
					// main list; the data class passes its bend lists in as overJoints.
					while (i < overJoints.Count)
					{
						if (this.OverJoints == null)
						{
							this.OverJoints = new List<YFabricateJoint>();
						}

						var community = new YFabricateJointForSpiralDuct();
						if (community.Set(overJoints[i], pipe, jMethod, pipeMat, userPartsDisplay))
						{
							this.OverJoints.Add(community);
						}

						++i;
					}
				}

				System.GC.KeepAlive(this);
			}
		}

		public override void Set(
			List<ValleLia.Entities.Facility.FacilityEntity> fents,
			ValleLia.Entities.Facility.FacilityEntity pipe,
			ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod jMethod,
			ValleLia.Math.Matrix pipeMat,
			List<ValleLia.Entities.Facility.FacilityEntity> overJoints)
		{
			this.Set(fents, pipe, jMethod, pipeMat, overJoints, false);
		}

		public override bool Set(ValleLia.Entities.Facility.FacilityEntity fent, bool userPartsDisplay)
		{
			// Returns false as soon as SetFabricateJoint fails, before any spiral-duct field is
			// touched.
			if (!this.SetFabricateJoint(fent, userPartsDisplay))
			{
				return false;
			}

			if (this.flexibleDuctBend == null)
			{
				this.flexibleDuctBend = new List<System.Tuple<ValleLia.Math.Point, double>>();
			}

			this.SystematicNameAndSubCode = fent.get_SystematicNameAndSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			this.SystematicNumber = fent.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			this.SystematicJointNumber = (uint)fent.get_SystematicJointNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			// Thickness must be read before SetCodeForSpiralDuct, which sets it to -1 for VAV,
			// CAV, canvas and damper entities; swapping these steps would lose that override.
			this.Thickness = fent.GetDuctThickness();

			this.SetCodeForSpiralDuct(fent);

			// 預り品コード、プレート厚を採取する
			this.fabricateDuctUnit = fent.GetFabricateDuctUnit();

			// ニップルかどうか
			this.IsNipple = fent.IsNipple();

			System.GC.KeepAlive(this);
			return true;
		}

		public override bool Set(ValleLia.Entities.Facility.FacilityEntity fent)
		{
			return this.Set(fent, false);
		}

		public override bool Set(
			ValleLia.Entities.Facility.FacilityEntity fent,
			ValleLia.Entities.Facility.FacilityEntity pipe,
			ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod jMethod,
			ValleLia.Math.Matrix pipeMat,
			bool userPartsDisplay)
		{
			// Same steps as the two-argument overload, except that SetFabricateJoint also receives
			// the pipe, joining method and matrix the joint is seen from; the list overload builds
			// every joint through this one.
			if (!this.SetFabricateJoint(fent, pipe, jMethod, pipeMat, userPartsDisplay))
			{
				return false;
			}

			if (this.flexibleDuctBend == null)
			{
				this.flexibleDuctBend = new List<System.Tuple<ValleLia.Math.Point, double>>();
			}

			this.SystematicNameAndSubCode = fent.get_SystematicNameAndSubCode(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			this.SystematicNumber = fent.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			this.SystematicJointNumber = (uint)fent.get_SystematicJointNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.BendingDuct);
			this.Thickness = fent.GetDuctThickness();

			this.SetCodeForSpiralDuct(fent);

			// 預り品コード、プレート厚を採取する
			this.fabricateDuctUnit = fent.GetFabricateDuctUnit();

			// ニップルかどうか
			this.IsNipple = fent.IsNipple();

			System.GC.KeepAlive(this);
			return true;
		}

		public override bool Set(
			ValleLia.Entities.Facility.FacilityEntity fent,
			ValleLia.Entities.Facility.FacilityEntity pipe,
			ValleLia.Entities.Facility.PartsSubSetPipeJoiningMethod jMethod,
			ValleLia.Math.Matrix pipeMat)
		{
			return this.Set(fent, pipe, jMethod, pipeMat, false);
		}

		/// <summary>
		/// Copies the base fields one by one and clones FollowJoints and OverJoints recursively.
		/// The casts rely on these lists holding only this type, which is all the Set methods here
		/// add.
		/// </summary>
		public override YFabricateJoint Clone()
		{
			var clone = new YFabricateJointForSpiralDuct();
			clone.Name = this.Name;
			clone.Code = this.Code;
			clone.Size = this.Size;
			clone.ShapeType = this.ShapeType;
			clone.Weight = this.Weight;
			clone.ID = this.ID;
			clone.ProcessingMethod = this.ProcessingMethod;
			clone.Angle = this.Angle;
			clone.PortNo = this.PortNo;
			clone.IsUserPart = this.IsUserPart;
			clone.ConnectTypeName = this.ConnectTypeName;
			clone.JointName = this.JointName;
			clone.LongName = this.LongName;
			clone.SizeWithUnit = this.SizeWithUnit;
			clone.Method = this.Method;
			clone.Wedge = this.Wedge;
			clone.Flange = this.Flange;
			clone.Vector = this.Vector;

			if (this.FollowJoints != null)
			{
				clone.FollowJoints = new List<YFabricateJoint>();
				int i = 0;
				while (i < this.FollowJoints.Count)
				{
					var joint = this.FollowJoints[i] as YFabricateJointForSpiralDuct;
					clone.FollowJoints.Add(joint.Clone());
					++i;
				}
			}

			if (this.OverJoints != null)
			{
				clone.OverJoints = new List<YFabricateJoint>();
				int i = 0;
				while (i < this.OverJoints.Count)
				{
					var joint = this.OverJoints[i] as YFabricateJointForSpiralDuct;
					clone.OverJoints.Add(joint.Clone());
					++i;
				}
			}

			if (this.flexibleDuctBend != null)
			{
				// The clone gets a new list, but its tuple entries are shared with the source.
				var bend = new List<System.Tuple<ValleLia.Math.Point, double>>();
				clone.flexibleDuctBend = bend;
				bend.AddRange(this.flexibleDuctBend);
			}

			clone.IsFlexibleDuct = this.IsFlexibleDuct;

			clone.Thickness = this.Thickness;

			// A null unit stays null in the clone.
			var unit = this.fabricateDuctUnit;
			if (unit != null)
			{
				var obj = unit as FabricateDuctUnit;
				clone.fabricateDuctUnit = obj.Clone();
			}

			clone.SystematicNameAndSubCode = this.SystematicNameAndSubCode;
			clone.SystematicNumber = this.SystematicNumber;
			clone.SystematicJointNumber = this.SystematicJointNumber;
			clone.IsNipple = this.IsNipple;

			return clone;
		}

		/// <summary>
		/// Checks Size, Weight within tolerance, exact Thickness, Code, duct unit, bend list,
		/// JointName, LongName and then OverJoints. FollowJoints, ID, Name, ProcessingMethod, the
		/// numbering fields and IsNipple are not compared, so joints that differ only in those
		/// count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var other = obj as YFabricateJointForSpiralDuct;
			if (other == null)
			{
				return false;
			}

			if (this.Size != other.Size)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (!ValleLia.Math.Calc.IsNearValue(this.Weight, other.Weight))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (this.Thickness != other.Thickness)
			{
				return false;
			}

			if (this.Code != other.Code)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			{
				var unit = this.fabricateDuctUnit;
				var o_unit = other.fabricateDuctUnit;
				// Two null units match, and exactly one null is a mismatch; otherwise IsEquals
				// decides.
				if (unit != null && o_unit != null)
				{
					if (!unit.IsEquals(o_unit))
					{
						System.GC.KeepAlive(this);
						return false;
					}
				}
				else if (unit != null || other.fabricateDuctUnit != null)
				{
					System.GC.KeepAlive(this);
					return false;
				}
			}

			{
				// A null list differs from a non-null one. Entries are matched by position,
				// comparing the Length() of each point and the paired value within IsNearValue
				// tolerance, not the point coordinates themselves.
				var list = this.flexibleDuctBend;
				var o_list = other.flexibleDuctBend;
				if ((list != null && o_list == null)
					|| (list == null && o_list != null))
				{
					return false;
				}
				else if (list != null)
				{
					int cnt = o_list.Count;
					if (this.flexibleDuctBend.Count != cnt)
					{
						System.GC.KeepAlive(this);
						return false;
					}

					bool matched = true;
					{
						int j = 0;
						while (j < this.flexibleDuctBend.Count)
						{
							var t1 = this.flexibleDuctBend[j].Item1;
							var t2 = other.flexibleDuctBend[j].Item1;
							if (!ValleLia.Math.Calc.IsNearValue(t1.Length(), t2.Length()))
							{
								matched = false;
							}
							else
							{
								if (!ValleLia.Math.Calc.IsNearValue(this.flexibleDuctBend[j].Item2, o_list[j].Item2))
								{
									matched = false;
								}
							}

							++j;
						}
					}

					if (!matched)
					{
						System.GC.KeepAlive(this);
						return false;
					}
				}
			}

			if (this.JointName != other.JointName)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (this.LongName != other.LongName)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			// OverJoints must match in count and in order, each pair through its own Equals; null
			// matches only null, and an empty list does not match null.
			if (this.OverJoints != null)
			{
				if (other.OverJoints == null || this.OverJoints.Count != other.OverJoints.Count)
				{
					System.GC.KeepAlive(this);
					return false;
				}

				{
					int i = 0;
					while (i < this.OverJoints.Count)
					{
						if (!this.OverJoints[i].Equals(other.OverJoints[i]))
						{
							return false;
						}

						++i;
					}
				}
			}
			else if (other.OverJoints != null)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Searches only the direct OverJoints by ID, not nested children or FollowJoints; returns
		/// false when the list is null.
		/// </summary>
		public bool ContainsOverJointID(uint id)
		{
			if (this.OverJoints != null)
			{
				int i = 0;
				while (i < this.OverJoints.Count)
				{
					if (this.OverJoints[i].ID == id)
					{
						return true;
					}

					++i;
				}
			}

			System.GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Sets Size from AggregateSize and picks Code by entity kind. The branches are tried in
		/// the order shown and the first match wins; a branch that assigns nothing leaves Code as
		/// it was.
		/// </summary>
		public void SetCodeForSpiralDuct(ValleLia.Entities.Facility.FacilityEntity fent)
		{
			string name = null;
			this.Size = fent.AggregateSize;

			if (fent.IsSilentElbow())
			{
				// Example: with T16 set and a T16 thickness of 1.2, Code becomes PartsItemName
				// followed by (t1.2), the double being turned into text by concatenation.
				if (fent.T16)
				{
					double t16 = fent.GetDuctThicknessT16();
					this.Code = fent.PartsItemName + "(t" + t16 + ")";
				}
				else
				{
					this.Code = fent.PartsItemName;
				}
			}
			else if (fent.IsSilencer())
			{
				this.Code = fent.PartsItemName;
			}
			else if (fent.EntityType == "Facility.AirVolume.VAV" || fent.EntityType == "Facility.AirVolume.CAV")
			{
				this.Code = fent.PartsItemName;
				// This -1 overrides the thickness that Set read just before this call.
				this.Thickness = -1;
			}
			else if (fent.IsCanvas())
			{
				if (fent.IsDesignSymbol())
				{
					this.Code = fent.DesignSymbolName;
				}
				else
				{
					this.Code = fent.PartsItemName;
				}

				this.Thickness = -1;
			}
			else if (fent.EntityType == "Facility.ShortPipe.ShortPipe")
			{
				name = fent.GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");

				// If fent is not a ShortPipe object despite this entity type, the translated name
				// is discarded and Code is left unchanged.
				ValleLia.Entities.Facility.ShortPipe shortPipe = fent as ValleLia.Entities.Facility.ShortPipe;
				if (shortPipe != null)
				{
					if (shortPipe.InnerFlange)
					{
						if (fent.T16)
						{
							double t16 = fent.GetDuctThicknessT16();
							// The thickness is concatenated into the format string itself, so with
							// t16 = 0.8 the parentheses hold the inner-flange text, the separator
							// and t0.8.
							name += string.Format("({0}・t" + t16 + ")", "内フランジ");
						}
						else
						{
							name += string.Format("({0})", "内フランジ");
						}
					}
					else
					{
						if (fent.T16)
						{
							double t16 = fent.GetDuctThicknessT16();
							name += "(t" + t16 + ")";
						}
					}

					this.Code = name;
				}
			}
			else if (fent.IsEdgeWovenWire())
			{
				name = fent.DesignSymbolName;
				// A null or empty design symbol name falls back to the parameter looked up under
				// the fixed name key.
				if (string.IsNullOrEmpty(name))
				{
					this.Code = fent.GetParameter("名称");
				}
				else
				{
					this.Code = name;
				}
			}
			else if (fent.IsNipple())
			{
				this.Code = fent.AggregateModelNumber;
			}
			else
			{
				name = null;
				// PartsSubSetCode is used when GetParameter reports it found; otherwise
				// AggregateItem is.
				if (fent.GetParameter("PartsSubSetCode", ref name))
				{
					this.Code = name;
				}
				else
				{
					this.Code = fent.AggregateItem;
				}

				// Dampers take this fallback path for Code but still get Thickness -1.
				if (fent.EntityType == "Facility.Damper.Damper")
				{
					this.Thickness = -1;
				}
			}
		}
	}
}
