/*
 * Collects the numbered duct entities into a SystematicsDuct, sorts them by the first
 * SystematicOrder found and lets the user edit them in a modal dialog. On OK, the edited names and
 * numbers are written back to the facility entities. While the command runs, "Name-Number" rubber
 * labels are drawn along visible pipes, flexible pipes and nipple joints, and rubberItems tracks
 * them so they can be removed. OnInitialize must run before OnStart because it creates both
 * systematics and rubberItems.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
	public class FabricateNumberDuctList : Command
	{
		/// <summary>
		/// Working collection of the command; it is rebuilt from the database after each write-back
		/// so the labels match the saved state.
		/// </summary>
		private SystematicsDuct systematics;
		/// <summary>
		/// Every label added to the view, kept so it can be removed before redrawing and again in
		/// OnEnd.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;
		public FabricateNumberDuctList() : base()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			systematics = new SystematicsDuct();
			DbEntities ents = base.FindEntities(systematics.FindEntitiesCallbackNumberinged);

			systematics.Add(ents);
			SystematicOrder so = null;
			// Only the first SystematicOrder in enumeration order is used, and the loop breaks
			// after one item. With no order entity, Sort(null) is called instead.
			DbEntities orders = base.FindEntities(typeof(SystematicOrder));
			if (orders != null && orders.Count > 0)
			{
				foreach (DbEntity order in orders.Values)
				{
					so = (SystematicOrder)order;
					break;
				}
			}
			if (so != null)
			{
				systematics.Sort(so.DuctOrder);
			}
			else
			{
				systematics.Sort(null);
			}
			// ShowRubber and DeleteRubber do nothing while this list is null.
			rubberItems = new List<RubberOfRouteText>();

			return true;
		}

		public override void OnStart()
		{
			ShowRubber();
			// The dialog edits a clone, so a cancelled dialog leaves systematics untouched.
			FabricateNumberingDuctDialog fabricateDialog = new FabricateNumberingDuctDialog(systematics.Clone());
			if (ModalDialog.Show(fabricateDialog) == DialogResult.OK)
			{
				UpdateSystematics(fabricateDialog.EditedSystematics);
			}

			// The command ends whether the dialog returned OK or not.
			base.CommandEnd();
		}

		public override void OnEnd()
		{
			DeleteRubber();
		}

		public override void OnModeChanged()
		{
		}

		/// <summary>
		/// A systematic's Update flag marks every one of its ducts. Each marked duct's entities get
		/// its name and number, unless the duct or its systematic is marked Delete. For example,
		/// with the systematic Update true and the duct Delete true, each entity is cleared.
		/// </summary>
		private void UpdateSystematics(SystematicsDuct sms)
		{
			if (sms != null)
			{
				bool isUpdata = false;
				foreach (SystematicDuct sm in sms.SystematicsDic.Values)
				{
					foreach (FabricateDuct df in sm.GetList())
					{
						if (sm.Update || df.Update)
						{
							foreach (FacilityEntity ent in df.Entities)
							{
								// The flag is set only when a marked duct has entities, so marked
								// ducts with no entities cause no flush or reload.
								isUpdata = true;
								if (!df.Delete && !sm.Delete)
								{
									ent.SystematicName = df.Name;
									ent.SystematicNumber = df.Number;
									ent.FablicateDuctUnit = true;
								}
								else
								{
									ent.ClearFabricate();
								}
							}
						}
					}
				}
				// Changes are flushed before the reload so that FindEntities sees the new names
				// and numbers.
				if (isUpdata)
				{
					base.FlushUpdateEntities();
					DbEntities ents = base.FindEntities(systematics.FindEntitiesCallbackNumberinged);
					systematics.Clear();
					systematics.Add(ents);
					ShowRubber();
				}
			}
		}
		private void ShowRubber()
		{
			DbEntities ents = null;
			if (rubberItems != null)
			{
				foreach (RubberOfRouteText r in rubberItems)
				{
					base.RemoveRubberItem(r);
				}
				rubberItems.Clear();
				if (base.CurrentViewport != null)
				{
					ents = base.FindEntities(typeof(ValleLia.Entities.Facility.Pipe));
					// Bend routes are filtered from pipes only; flexible pipes and joints are not
					// filtered.
					Systematics.RemoveBendRoute(ref ents);
					foreach (var ent in ents.Values)
					{
						if (ent.IsDraw(base.CurrentViewport))
						{
							RubberOfRouteText pip = GetPipeRubberItem(ent);
							if (pip != null)
							{
								base.AddRubberItem(pip);
								rubberItems.Add(pip);
							}

						}
					}
					ents = base.FindEntities(typeof(FlexiblePipe));

					foreach (var ent in ents.Values)
					{
						if (ent.IsDraw(base.CurrentViewport))
						{
							RubberOfRouteText pip = GetFlexiblePipeRubberItem(ent);
							if (pip != null)
							{
								base.AddRubberItem(pip);
								rubberItems.Add(pip);
							}
						}
					}
					ents = base.FindEntities(typeof(Joint));
					foreach (var ent in ents.Values)
					{
						if (ent.IsDraw(base.CurrentViewport))
						{
							RubberOfRouteText pip = GetJointRubberItem(ent);
							if (pip != null)
							{
								base.AddRubberItem(pip);
								rubberItems.Add(pip);
							}
						}
					}
				}
			}
		}

		private void DeleteRubber()
		{
			if (rubberItems != null)
			{
				foreach (RubberOfRouteText r in rubberItems)
				{
					base.RemoveRubberItem(r);
				}
				rubberItems.Clear();
			}
		}

		/// <summary>
		/// The label offset is half the size: Outside for pipe-type sizes and Diameter for circle
		/// ducts, otherwise 0. For example, Outside 60 gives an OffsetY of 30.
		/// </summary>
		private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
		{
			Pipe fe = ent as Pipe;
			if (fe != null && !string.IsNullOrEmpty(fe.SystematicName) && !fe.ContainsHideAreas(base.CurrentViewport))
			{
				double chipHalf = 0;
				if (fe.Size.IsPipeType()) chipHalf = fe.Size.Outside * 0.5;
				else if (fe.Size.IsCircleDuctType()) chipHalf = fe.Size.Diameter * 0.5;
				ValleLia.Math.Point p1 = fe.StartPoint;
				ValleLia.Math.Point p2 = fe.EndPoint;
				RubberOfRouteText numberText = new RubberOfRouteText(p1, p2, fe.SystematicName + "-" + fe.SystematicNumber);
				numberText.OffsetY = (float)chipHalf;
				numberText.TargetID = ent.ID;
				return numberText;
			}
			return null;
		}

		private RubberOfRouteText GetFlexiblePipeRubberItem(DbEntity ent)
		{
			FlexiblePipe fe = ent as FlexiblePipe;
			if (fe != null && !string.IsNullOrEmpty(fe.SystematicName) && !fe.ContainsHideAreas(base.CurrentViewport))
			{
				double chipHalf = 0;
				if (fe.Size.IsPipeType()) chipHalf = fe.Size.Outside * 0.5;
				else if (fe.Size.IsCircleDuctType()) chipHalf = fe.Size.Diameter * 0.5;

				// The label runs between the points at parameters 0 and 1 of the middle line.
				ValleLia.Math.Point p1 = fe.get_OnLinePoint(fe.GetMiddleLine(), 0);
				ValleLia.Math.Point p2 = fe.get_OnLinePoint(fe.GetMiddleLine(), 1);
				RubberOfRouteText numberText = new RubberOfRouteText(p1, p2, fe.SystematicName + "-" + fe.SystematicNumber);
				numberText.OffsetY = (float)chipHalf;
				numberText.TargetID = ent.ID;
				return numberText;
			}
			return null;
		}
		private RubberOfRouteText GetJointRubberItem(DbEntity ent)
		{
			Joint fe = ent as Joint;
			// Only nipple joints get a label, placed between chained items 1 and 2 and left
			// without an OffsetY.
			if (fe != null && !string.IsNullOrEmpty(fe.SystematicName) && fe.IsNipple() && !fe.ContainsHideAreas(base.CurrentViewport))
			{
				ValleLia.Math.Point p1 = fe.get_ChainedItem(1).Point;
				ValleLia.Math.Point p2 = fe.get_ChainedItem(2).Point;
				RubberOfRouteText numberText = new RubberOfRouteText(p1, p2, fe.SystematicName + "-" + fe.SystematicNumber);
				numberText.TargetID = ent.ID;
				return numberText;
			}
			return null;
		}
	}
}
