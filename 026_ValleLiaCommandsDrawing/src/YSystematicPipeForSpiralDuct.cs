/*
 * Holds one spiral-duct pipe group: a map from facility entity IDs to their spiral-duct
 * fabrication data, plus a number, joint flags and output settings. Add fills the map one entity
 * at a time, and Clone copies the whole group into a new instance. CompareTo orders groups by
 * Number, or by the before joint's systematic number when Number is -1. GetUsedJointsIDHashSet
 * reads every stored entry and collects the IDs of the joints shown in the unit chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Shading;
using ValleLia.Web;
namespace ValleLia.Commands.Drawing
{
	public class YSystematicPipeForSpiralDuct : YSystematicPipe
	{
		public YSystematicPipeForSpiralDuct()
		{
			new YSystematicPipe();
			// Data starts as spiral-duct data, so DataForSpiralDcut returns a non-null value until
			// Data is replaced with another type.
			Data = new YFabricateDataForSpiralDuct();
			Number = 0;
			MaxJointNo = 1;
		}

		public YFabricateDataForSpiralDuct DataForSpiralDcut
		{
			// The as cast yields null whenever Data holds a YFabricateData that is not spiral-duct
			// data.
			get { return Data as YFabricateDataForSpiralDuct; }
			set { Data = value; }
		}

		public uint MaxJointNo;
		public bool Output;

		public override Boolean Add(ValleLia.Entities.Facility.FacilityEntity fent, YFabricateData data)
		{
			// An ID already in the map is left unchanged and false is returned, so the first data
			// registered for an entity is the one kept.
			if (IDs.ContainsKey(fent.ID))
			{ GC.KeepAlive(this);
				return false;
			}

			// Data of any other YFabricateData type is stored as null because of the as cast.
			IDs[fent.ID] = data as YFabricateDataForSpiralDuct;
		GC.KeepAlive(this);
			return true;
		}

		public override YSystematicPipe Clone()
		{
			YSystematicPipeForSpiralDuct result = new YSystematicPipeForSpiralDuct();
			result.MaxJointNo = this.MaxJointNo;
			result.Output = this.Output;
			result.Number = this.Number;
			// Data is cloned, but each IDs entry copies the same data reference into the new map.
			result.Data = this.Data.Clone();
			foreach (var ID in IDs.Keys)
			{ result.IDs[ID] = this.IDs[ID];
			}

			result.Delete = this.Delete;
			result.Note = Note;
			result.UseBeforeJoint = UseBeforeJoint;
			result.UseNextJoint = UseNextJoint;
			return result;
		}

		public override Boolean Equals(Object obj)
		{
			const bool Eres = true;	// 現在のインスタンスと等しい
			const bool Nres = false;  // 現在のインスタンスは等しくない

			// obj引数がnullと等しいか
			var p = obj as YSystematicPipeForSpiralDuct;
			if (p == null)
			{ return Nres;
			}

			// Equality looks at the two joint flags, Data and the entry count of IDs only; Number,
			// Note and the ID keys themselves play no part.
			if (UseBeforeJoint != p.UseBeforeJoint)
			{ return Nres;
			}

			if (UseNextJoint != p.UseNextJoint)
			{ return Nres;
			}

			if (Data.Equals(p.Data) == false)
			{ GC.KeepAlive(this);
				return Nres;
			}

			if (IDs.Count != p.IDs.Count)
			{ GC.KeepAlive(this);
				return Nres;
			}

			return Eres;
		}

		public override Int32 CompareTo(Object obj)
		{
			short wan = Number;
			// Example: a pipe with Number -1 whose before joint has SystematicNumber 5 sorts with
			// key 5, so a pipe numbered 3 comes before it.
			if (Number == -1 && Data is YFabricateDataForSpiralDuct && (Data as YFabricateDataForSpiralDuct).BeforeJoint is YFabricateJointForSpiralDuct)
			{ wan = (short)((Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber;
			}

			// The type must match exactly, so a subclass instance falls through to the
			// ArgumentException below.
			if (obj.GetType() == typeof(YSystematicPipeForSpiralDuct))
			{ short warn = -1;
				var p = obj as YSystematicPipeForSpiralDuct;
				if (p != null)
				{ warn = p.Number;
					if (p.Number == -1 && p.Data is YFabricateDataForSpiralDuct && (p.Data as YFabricateDataForSpiralDuct).BeforeJoint is YFabricateJointForSpiralDuct)
					{ warn = (short)((p.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber;
					}
				}

	          var ans = wan.CompareTo(warn);
				GC.KeepAlive(this);
				return ans;
			}

			{ throw new ArgumentException("object is not a YSystematicPipeForSpiralDuct");
			}
		}

        public HashSet<uint> GetUsedJointsIDHashSet()
        {
            HashSet<uint> wuhs = new HashSet<uint>();
            foreach (YFabricateData yfd in this.IDs.Values)
            {
				// When a joint has HideUnitChart set, its follow and over joints are skipped along
				// with it, even if they are not hidden themselves.
				if (yfd.BeforeJoint != null && ! yfd.BeforeJoint.HideUnitChart)
				{ if (!wuhs.Contains(yfd.BeforeJoint.ID))
					{ if (yfd.BeforeJoint.ID != 0)
						{ wuhs.Add(yfd.BeforeJoint.ID);
						}
					}

					if (yfd.BeforeJoint.FollowJoints != null)
					{ foreach (YFabricateJoint warn in yfd.BeforeJoint.FollowJoints)
						{ if (!wuhs.Contains(warn.ID))
							{ uint IDyFabricateJoint = warn.ID;
								// ID 0 is never added, so a joint with ID 0 contributes nothing to
								// the set.
								if (IDyFabricateJoint != 0)
								{ wuhs.Add(IDyFabricateJoint);
								}
							}
						}
					}

					if (yfd.BeforeJoint.OverJoints != null)
					{ foreach (YFabricateJoint warn in yfd.BeforeJoint.OverJoints)
						{ if (!wuhs.Contains(warn.ID))
							{ uint IDyFabricateJoint = warn.ID;
								if (IDyFabricateJoint != 0)
								{ wuhs.Add(IDyFabricateJoint);
								}
							}
						}
					}
				}

				// Next joints follow the same rules as before joints. Because the set holds no
				// duplicates, a joint that appears under several entries is counted once.
				if (yfd.NextJoint != null && ! yfd.NextJoint.HideUnitChart)
				{ if (!wuhs.Contains(yfd.NextJoint.ID))
					{ if (yfd.NextJoint.ID != 0)
						{ wuhs.Add(yfd.NextJoint.ID);
						}
					}

					if (yfd.NextJoint.FollowJoints != null)
					{ foreach (YFabricateJoint warn in yfd.NextJoint.FollowJoints)
						{ if (!wuhs.Contains(warn.ID))
							{ uint IDyFabricateJoint = warn.ID;
								if (IDyFabricateJoint != 0)
								{ wuhs.Add(IDyFabricateJoint);
								}
							}
						}
					}

					if (yfd.NextJoint.OverJoints != null)
					{ foreach (YFabricateJoint warn in yfd.NextJoint.OverJoints)
						{ if (!wuhs.Contains(warn.ID))
							{ uint IDyFabricateJoint = warn.ID;
								if (IDyFabricateJoint != 0)
								{ wuhs.Add(IDyFabricateJoint);
								}
							}
						}
					}
				}
			}

			GC.KeepAlive(this);
			return wuhs;
		}
	}
}
