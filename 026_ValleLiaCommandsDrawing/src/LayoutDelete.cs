/*
 * Deletes one layout, named by a command argument, together with the viewports and layout-bound
 * entities on it. OnStart first collects the view names that viewports on other layouts reference.
 * It then collects the names referenced only by this layout's viewports. Entities private to those
 * names are offered for deletion through ViewportDeleteDialog, and cancelling there aborts the
 * whole command. Afterwards the layout entity, every entity matched by FindEntitiesCallback and
 * each viewport's section view marks are deleted, the id is dropped from the LayoutOrder, and the
 * changes are flushed before the command ends.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands.Drawing
{

	public class LayoutDelete : Command
	{
		/// <summary>
		/// Layout id taken from args[1]. Zero means none, and OnInitialize then refuses to start.
		/// </summary>
		private uint id;

		public LayoutDelete()
		{
		}

		/// <summary>
		/// Returns false when args has fewer than two entries or args[1] converts to zero, so the
		/// command only runs with a nonzero layout id.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.id = 0u;
			bool hasLayoutArg = args.Length >= 2;
			if (hasLayoutArg)
			{
				this.id = StringConvert.ToUInt32(args[1]);
			}
			GC.KeepAlive(this);
			return this.id != 0u;
		}

		public override void OnStart()
		{
			ValleLia.Drawing.Viewport viewport;
			// Names referenced by any viewport of another layout. These views are still in use
			// elsewhere, so they are kept out of the delete list.
			StringCollection exceptList = new StringCollection();
			IEnumerator<ValleLia.Drawing.Viewport> enumerator = base.Viewports.Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					viewport = enumerator.Current;
					bool isOtherLayout = viewport.LayoutID != this.id;
					if (isOtherLayout)
					{
						bool isUnlistedName = !string.IsNullOrEmpty(viewport.Name) && !exceptList.Contains(viewport.Name);
						if (isUnlistedName)
						{
							exceptList.Add(viewport.Name);
						}
						bool hasViewNames = viewport.ViewportNames != null;
						if (hasViewNames)
						{
							string[] viewportNames = viewport.ViewportNames;
							for (int i = 0; i < viewportNames.Length; i++)
							{
								string name = viewportNames[i];
								bool isUnlistedView = !exceptList.Contains(name);
								if (isUnlistedView)
								{
									exceptList.Add(name);
								}
							}
						}
					}
				}
				while (enumerator.MoveNext());
			}
			// Names used by this layout's viewports and by no other layout, without duplicates.
			// Example: layout 5 holds viewport A listing views A and B, and layout 6 holds
			// viewport C listing B. Then exceptList becomes {C, B} and deleteList becomes {A}.
			StringCollection deleteList = new StringCollection();
			System.Collections.Generic.IEnumerator<ValleLia.Drawing.Viewport> enumerator2 = base.Viewports.Values.GetEnumerator();
			if (enumerator2.MoveNext())
			{
				do
				{
					viewport = enumerator2.Current;
					bool isOtherLayoutViewport = viewport.LayoutID != this.id;
					if (!isOtherLayoutViewport)
					{
						bool isNewDeleteName = !string.IsNullOrEmpty(viewport.Name) && !exceptList.Contains(viewport.Name) && !deleteList.Contains(viewport.Name);
						if (isNewDeleteName)
						{
							deleteList.Add(viewport.Name);
						}
						bool hasDeleteViewNames = viewport.ViewportNames != null;
						if (hasDeleteViewNames)
						{
							string[] viewportNames2 = viewport.ViewportNames;
							for (int i = 0; i < viewportNames2.Length; i++)
							{
								string name2 = viewportNames2[i];
								bool isNewDeleteView = !exceptList.Contains(name2) && !deleteList.Contains(name2);
								if (isNewDeleteView)
								{
									deleteList.Add(name2);
								}
							}
						}
					}
				}
				while (enumerator2.MoveNext());
			}
			bool hasDeleteNames = deleteList.Count > 0;
			if (hasDeleteNames)
			{
				DbEntities entities = base.FindEntities(new FindEntitiesByPrivateViewport(deleteList, true));
				bool hasViewEntities = entities.Count > 0;
				if (hasViewEntities)
				{
					ViewportDeleteDialog deleteDialog = new ViewportDeleteDialog();
					deleteDialog.Text = base.Name;
					deleteDialog.SetMessage(true, entities.Count);
					// Anything but OK ends the command here, before anything has been deleted.
					bool isCancelled = ModalDialog.Show(deleteDialog) != System.Windows.Forms.DialogResult.OK;
					if (isCancelled)
					{
						base.CommandEnd();
						return;
					}
					// When the second option is chosen, the private entities are kept and only the
					// layout contents below are removed.
					bool isDelete = deleteDialog.IsDelete;
					if (isDelete)
					{
						base.DeleteEntities(entities);
					}
				}
			}
			DbEntity layout = base.FindEntity(this.id);
			bool layoutFound = layout != null;
			if (layoutFound)
			{
				layout.Delete();
			}
			// Removes the viewports and common entities on this layout. A viewport's section view
			// marks are looked up by id first, and ids with no entity are skipped.
			foreach (DbEntity entity in base.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback)).Values)
			{
				bool isViewport = entity is ValleLia.Entities.Drawing.Viewport;
				if (isViewport)
				{
					IEnumerator<uint> enumerator3 = ((ValleLia.Entities.Drawing.Viewport)entity).SectionViewMarkIDs.GetEnumerator();
					try
					{
						while (enumerator3.MoveNext())
						{
							uint markID = enumerator3.Current;
							DbEntity sectionMark = base.FindEntity(markID);
							bool isMissing = sectionMark == null;
							if (isMissing)
							{
								continue;
							}
							sectionMark.Delete();
						}
					}
					finally
					{
						if (enumerator3 != null)
						{
							enumerator3.Dispose();
						}
					}
				}
				entity.Delete();
			}
			this.RemoveLayoutOrder(this.id);
			base.FlushUpdateEntities();
			base.CommandEnd();
		}

		/// <summary>
		/// Drops id from the Order array of the LayoutOrder entity. It returns without change when
		/// there is no LayoutOrder, Order is null or empty, or id is not listed. Example: Order {3,
		/// 5, 7} with id 5 gives {3, 7}.
		/// </summary>
		private void RemoveLayoutOrder(uint id)
		{
			LayoutOrder layoutOrder = (LayoutOrder)base.FindEntity(typeof(LayoutOrder));
			bool noLayoutOrder = layoutOrder == null;
			if (noLayoutOrder)
			{
				GC.KeepAlive(this);
			}
			else
			{
				bool noOrder = layoutOrder.Order == null;
				if (noOrder)
				{
					GC.KeepAlive(this);
				}
				else
				{
					bool idNotInOrder = layoutOrder.Order.Length == 0 || Array.IndexOf(layoutOrder.Order, id) < 0;
					if (idNotInOrder)
					{
						GC.KeepAlive(this);
					}
					else
					{
						uint[] move = new uint[layoutOrder.Order.Length - 1];
						int count = 0;
						for (int i = 0; i < layoutOrder.Order.Length; i++)
						{
							bool isOtherId = layoutOrder.Order[i] != id;
							if (isOtherId)
							{
								move[count] = layoutOrder.Order[i];
								count++;
							}
						}
						layoutOrder.Order = move;
						GC.KeepAlive(this);
					}
				}
			}
		}

		/// <summary>
		/// Selects the entities on the deleted layout: a Viewport or CommonEntity whose LayoutID
		/// equals id. Any other entity type is never selected.
		/// </summary>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			ValleLia.Entities.Drawing.Viewport viewport = entity as ValleLia.Entities.Drawing.Viewport;
			bool isViewport = viewport != null;
			bool result;
			if (isViewport)
			{
				uint id = this.id;
				result = (viewport.LayoutID == id);
			}
			else
			{
				CommonEntity common = entity as CommonEntity;
				bool isCommon = common != null;
				if (isCommon)
				{
					uint id = this.id;
					result = (common.LayoutID == id);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
	}
}
