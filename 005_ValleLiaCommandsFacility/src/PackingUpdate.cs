/*
 * Runs an interactive command that rebuilds packings on facility entities held in containers, in
 * one of three modes picked on the second panel: a whole run from one pick, each picked item on
 * its own, or the area between two picked ends. The selection takes only facility entities with a
 * positive container ID that are neither electric nor duct. Each selection change, panel change or
 * option change cancels the pending preview and runs the update again. Packing flags in the shared
 * settings are switched on only around each container call. Enter commits the preview, Back undoes
 * or ends the command, and a stock error is posted when no packing entity was created.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	public class PackingUpdate : Command
	{
		private SelectEntity selectEntity;

		private PackingUpdatePanel panel;

		private PackingUpdatePanel2 panel2;

		public PackingUpdate()
		{
		}

		/// <summary>
		/// Enabled when nothing is selected, or when at least one selected entity passes the same
		/// filter as OnSelectingEntity; a selection made only of duct entities leaves it disabled.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			FacilityEntity facilityEntity;
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				int num = 0;
				while (num < selectEntity.Count)
				{
					facilityEntity = selectEntity[num].Entity as FacilityEntity;
					if (facilityEntity == null || facilityEntity.ContainerID <= 0 || facilityEntity.IsElectric() || facilityEntity.IsDuct())
					{
						num++;
						continue;
					}
					status.Enabled = true;
					return;
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			bool count;
			// ObjectStart records that the command began on a preselection, so OnEnter ends the
			// command after its first commit.
			count = (selectEntity.Count > 0 ? true : false);
			base.ObjectStart = count;
			base.EnterByObjectStart = false;
			this.selectEntity = selectEntity;
			this.panel2 = new PackingUpdatePanel2();
			base.AddPanel(this.panel2, 10);
			this.panel2.PanelChanged += new EventHandler(this.PanelChanged2);
			this.panel = new PackingUpdatePanel();
			base.AddPanel(this.panel, 10);
			this.panel.PanelChanged += new EventHandler(this.PanelChanged);
			GC.KeepAlive(this);
			return true;
		}

		public void PanelChanged(object sender, EventArgs e)
		{
			this.PackingUpdateRoute();
		}

		public void PanelChanged2(object sender, EventArgs e)
		{
			this.SetMessage();
			// Picks made for one mode do not fit another (Area needs two ends), so the selection
			// is cleared; the rerun below then only cancels the old preview, because both paths
			// return early on too few picks.
			this.selectEntity.Clear();
			this.PackingUpdateRoute();
		}

		private void PackingUpdateRoute()
		{
			uint uNativeID;
			ValleLia.Entities.Facility.Container facilityContainer;
			// Earlier preview updates are discarded first, so repeated runs do not stack on each
			// other.
			base.CancelUpdateEntities();
			if (!this.panel2.Area)
			{
				if (this.selectEntity.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				DbEntities entity = this.selectEntity.GetEntities();
				base.Settings.set_Double("Facility.CutlengthM.PackingWidth", this.panel.Length);
				bool reverse = false;
				if (this.panel.ReverseEnabled)
				{
					reverse = this.panel.Reverse;
				}
				// Selected entities are grouped by container native ID, so each container is
				// updated once however many of its items were picked.
				Dictionary<uint, DbEntities> containerEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(entity);
				Dictionary<uint, DbEntities>.KeyCollection.Enumerator enumerator = containerEntities.Keys.GetEnumerator();
				if (enumerator.MoveNext())
				{
					do
					{
						uNativeID = enumerator.Current;
						facilityContainer = base.FindEntity(uNativeID) as ValleLia.Entities.Facility.Container;
						if (facilityContainer != null)
						{
							// With PackingPurpose off, the independent-purpose and force-width
							// flags hold only for this container call and are reset below;
							// UsePacking is left as set.
							if (!this.panel.PackingPurpose)
							{
								base.Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", true);
								base.Settings.set_Boolean("Facility.CutlengthM.UsePacking", this.panel.PackingInput);
								base.Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", this.panel.PackingInput);
							}
							FacilityEntity item = null;
							if (this.panel2.All)
							{
								// All mode starts from the first FacilityEntity found in the
								// container's group; if none is found, PackingUpdateAll is still
								// called with null.
								if (containerEntities[uNativeID] != null && containerEntities[uNativeID].Count > 0)
								{
									Dictionary<uint, DbEntity>.ValueCollection.Enumerator valueEnumerator = containerEntities[uNativeID].Values.GetEnumerator();
									if (valueEnumerator.MoveNext())
									{
										do
										{
											FacilityEntity valueCurrent = valueEnumerator.Current as FacilityEntity;
											item = valueCurrent;
										}
										while (item == null && valueEnumerator.MoveNext());
									}
								}
								facilityContainer.PackingUpdateAll(item, reverse);
							}
							else if (this.panel2.Single)
							{
								// This static flag affects every ChainedItem while set, so it is
								// raised only for the loop over the group's entities and lowered
								// right after.
								ValleLia.Entities.FacilityItems.ChainedItem.ForceNeedlessPacking = true;
								Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator1 = containerEntities[uNativeID].Values.GetEnumerator();
								if (enumerator1.MoveNext())
								{
									do
									{
										FacilityEntity singleEntity = enumerator1.Current as FacilityEntity;
										if (singleEntity != null)
										{
											facilityContainer.PackingUpdateSingle(singleEntity, reverse);
										}
									}
									while (enumerator1.MoveNext());
								}
								ValleLia.Entities.FacilityItems.ChainedItem.ForceNeedlessPacking = false;
							}
							base.Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", false);
							base.Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", false);
						}
					}
					while (enumerator.MoveNext());
				}
				// The stock check runs once, after every container has been processed.
				this.SetStockErrorMessage();
				return;
			}
			this.PackingUpdateRouteArea();
			// In Area mode the check waits for two ends, since PackingUpdateRouteArea does nothing
			// with fewer.
			if (this.selectEntity.Count >= 2)
			{
				this.SetStockErrorMessage();
			}
		}

		private void PackingUpdateRouteArea()
		{
			bool onwardOperation;
			ValleLia.Entities.Facility.Container facilityContainer;
			base.CancelUpdateEntities();
			if (this.selectEntity.Count < 2)
			{
				GC.KeepAlive(this);
				return;
			}
			// The first two selected entities are the area's ends, and only the first one's
			// container is used; if either is not a FacilityEntity, nothing is updated.
			FacilityEntity item = this.selectEntity[0].Entity as FacilityEntity;
			FacilityEntity valueEntity = this.selectEntity[1].Entity as FacilityEntity;
			base.Settings.set_Double("Facility.CutlengthM.PackingWidth", this.panel.Length);
			if (item != null && valueEntity != null)
			{
				facilityContainer = base.FindEntity(item.ContainerID) as ValleLia.Entities.Facility.Container;
				if (facilityContainer != null)
				{
					if (!this.panel.PackingPurpose)
					{
						base.Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", true);
						base.Settings.set_Boolean("Facility.CutlengthM.UsePacking", this.panel.PackingInput);
						base.Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", this.panel.PackingInput);
					}
					onwardOperation = false;
					// Reverse applies only while the panel allows it; otherwise the direction
					// stays false.
					if (this.panel.ReverseEnabled)
					{
						onwardOperation = this.panel.Reverse;
					}
					facilityContainer.PackingUpdateArea(item, valueEntity, onwardOperation);
					base.Settings.set_Boolean("Facility.CutlengthM.PackingIndependentPurpose", false);
					base.Settings.set_Boolean("Facility.CutlengthM.PackingFoeceWidth", false);
				}
			}
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			base.CancelUpdateEntities();
			// With no commits flushed yet, Back ends the command; otherwise it undoes the latest
			// commit and the command stays open.
			if (base.FlushCount <= 0)
			{
				base.CommandEnd();
				return;
			}
			base.Undo();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnEnd()
		{
			this.selectEntity.Clear();
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			if (this.selectEntity.Count <= 0)
			{
				base.CommandEnd();
				return;
			}
			// Commits the previewed updates, then clears the selection so the next pick starts a
			// new round.
			base.FlushUpdateEntities();
			base.Invalidate();
			base.Calc_UpdateLiftingHeight();
			this.selectEntity.Clear();
			if (base.ObjectStart)
			{
				base.CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnOptionSettingsChanged()
		{
			bool reverseEnabled;
			// Reverse is offered only when PackingBaseCenter is false (it defaults to true); the
			// preview is then rebuilt under the new setting.
			reverseEnabled = !ValleLia.Application.Settings.GetBoolean("PackingBaseCenter", true);
			this.panel.ReverseEnabled = reverseEnabled;
			this.PackingUpdateRoute();
		}

		public override void OnSelectChangedEntity()
		{
			if (this.selectEntity.Count <= 0)
			{
				base.CancelUpdateEntities();
				return;
			}
			this.PackingUpdateRoute();
			// In Area mode the second end commits at once, with no separate Enter.
			if (this.panel2.Area && this.selectEntity.Count == 2)
			{
				this.OnEnter();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnSelectingEntity(DbEntity entity)
		{
			FacilityEntity dbEntity = entity as FacilityEntity;
			if (dbEntity == null || dbEntity.ContainerID <= 0 || dbEntity.IsElectric() || dbEntity.IsDuct())
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			PackingUpdateContextPanel packingUpdateContextPanel = new PackingUpdateContextPanel(this.panel, this.panel2);
			contextForm.Panel = packingUpdateContextPanel;
			GC.KeepAlive(this);
		}

		public override void OnStart()
		{
			// A debug flag turns on rubber colouring for preview entities.
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}
			this.SetMessage();
			// Hands the command's selection to the base class, so picks filtered by
			// OnSelectingEntity land in it.
			base.SelectItem = this.selectEntity;
		}

		/// <summary>
		/// The prompt follows the mode: All is checked before Area, and any other mode gets the
		/// single-item prompt.
		/// </summary>
		private void SetMessage()
		{
			if (this.panel2.All)
			{
				base.OperationMessage = "パッキンを更新する配管系統の一部を指定します";
				return;
			}
			if (this.panel2.Area)
			{
				base.OperationMessage = "パッキンを更新する範囲の両側を指定します";
				return;
			}
			base.OperationMessage = "パッキンを更新する継手や配管を指定します";
		}

		private void SetStockErrorMessage()
		{
			// With PackingNone chosen no packing is expected, so no error is raised.
			if (this.panel.PackingNone)
			{
				GC.KeepAlive(this);
				return;
			}
			if (base.Database != null)
			{
				// Looks for a created entity whose exact type is Packing (subclasses do not
				// match); finding one returns without an error, and reaching the end of the list
				// posts the stock error. A null Database skips the check.
				IEnumerator enumerator = base.Database.FindCreateEntities().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						if (typeof(Packing) != ((DbEntity)enumerator.Current).GetType())
						{
							continue;
						}
						GC.KeepAlive(this);
						return;
					}
				}
				finally
				{
					if (enumerator is IDisposable)
					{
						(enumerator as IDisposable).Dispose();
					}
				}
				ValleLia.Application.Message.Stock.Error("パッキンが挿入できませんでした。");
			}
			GC.KeepAlive(this);
		}
	}
}
