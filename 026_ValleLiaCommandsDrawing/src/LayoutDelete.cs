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
		private uint id;

		public LayoutDelete()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.id = 0u;
			bool flag = args.Length >= 2;
			if (flag)
			{
				this.id = StringConvert.ToUInt32(args[1]);
			}
			GC.KeepAlive(this);
			// A missing or zero ID rejects the command, so OnStart never runs without a layout ID.
			return this.id != 0u;
		}

		public override void OnStart()
		{
			ValleLia.Drawing.Viewport viewport;
			// Collects the view names used by viewports of other layouts. No name in this list is
			// ever deleted, so views shared with another layout survive.
			StringCollection exceptList = new StringCollection();
			IEnumerator<ValleLia.Drawing.Viewport> enumerator = base.Viewports.Values.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					viewport = enumerator.Current;
					bool flag = viewport.LayoutID != this.id;
					if (flag)
					{
						bool flag2 = !string.IsNullOrEmpty(viewport.Name) && !exceptList.Contains(viewport.Name);
						if (flag2)
						{
							exceptList.Add(viewport.Name);
						}
						bool flag3 = viewport.ViewportNames != null;
						if (flag3)
						{
							string[] viewportNames = viewport.ViewportNames;
							for (int i = 0; i < viewportNames.Length; i++)
							{
								string name = viewportNames[i];
								bool flag4 = !exceptList.Contains(name);
								if (flag4)
								{
									exceptList.Add(name);
								}
							}
						}
					}
				}
				while (enumerator.MoveNext());
			}
			// Holds the view names reachable only from this layout's viewports. Each name appears
			// once.
			StringCollection deleteList = new StringCollection();
			System.Collections.Generic.IEnumerator<ValleLia.Drawing.Viewport> enumerator2 = base.Viewports.Values.GetEnumerator();
			if (enumerator2.MoveNext())
			{
				do
				{
					viewport = enumerator2.Current;
					bool flag5 = viewport.LayoutID != this.id;
					if (!flag5)
					{
						bool flag6 = !string.IsNullOrEmpty(viewport.Name) && !exceptList.Contains(viewport.Name) && !deleteList.Contains(viewport.Name);
						if (flag6)
						{
							deleteList.Add(viewport.Name);
						}
						bool flag7 = viewport.ViewportNames != null;
						if (flag7)
						{
							string[] viewportNames2 = viewport.ViewportNames;
							for (int i = 0; i < viewportNames2.Length; i++)
							{
								string name2 = viewportNames2[i];
								bool flag8 = !exceptList.Contains(name2) && !deleteList.Contains(name2);
								if (flag8)
								{
									deleteList.Add(name2);
								}
							}
						}
					}
				}
				while (enumerator2.MoveNext());
			}
			bool flag9 = deleteList.Count > 0;
			if (flag9)
			{
				// The lookup and warning happen only when some view name belongs to this layout
				// alone. If there is none, no dialog is shown.
				DbEntities entities = base.FindEntities(new FindEntitiesByPrivateViewport(deleteList, true));
				bool flag10 = entities.Count > 0;
				if (flag10)
				{
					ViewportDeleteDialog deleteDialog = new ViewportDeleteDialog();
					deleteDialog.Text = base.Name;
					deleteDialog.SetMessage(true, entities.Count);
					// Cancel ends the command before anything is deleted, including the layout
					// itself.
					bool flag11 = ModalDialog.Show(deleteDialog) != System.Windows.Forms.DialogResult.OK;
					if (flag11)
					{
						base.CommandEnd();
						return;
					}
					// When the user chooses to keep them, the view-only entities stay, but the
					// layout and its items are still deleted below.
					bool isDelete = deleteDialog.IsDelete;
					if (isDelete)
					{
						base.DeleteEntities(entities);
					}
				}
			}
			DbEntity layout = base.FindEntity(this.id);
			bool flag12 = layout != null;
			if (flag12)
			{
				layout.Delete();
			}
			foreach (DbEntity entity in base.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback)).Values)
			{
				bool flag13 = entity is ValleLia.Entities.Drawing.Viewport;
				if (flag13)
				{
					// Section marks referenced by the viewport are deleted with it. IDs that no
					// longer resolve to an entity are skipped.
					IEnumerator<uint> enumerator3 = ((ValleLia.Entities.Drawing.Viewport)entity).SectionViewMarkIDs.GetEnumerator();
					try
					{
						while (enumerator3.MoveNext())
						{
							uint markID = enumerator3.Current;
							DbEntity sectionMark = base.FindEntity(markID);
							bool flag14 = sectionMark == null;
							if (flag14)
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
			// The layout is gone, so its ID is dropped from the stored layout order.
			this.RemoveLayoutOrder(this.id);
			base.FlushUpdateEntities();
			base.CommandEnd();
		}

		private void RemoveLayoutOrder(uint id)
		{
			LayoutOrder layoutOrder = (LayoutOrder)base.FindEntity(typeof(LayoutOrder));
			bool flag = layoutOrder == null;
			if (flag)
			{
				GC.KeepAlive(this);
			}
			else
			{
				bool flag2 = layoutOrder.Order == null;
				if (flag2)
				{
					GC.KeepAlive(this);
				}
				else
				{
					bool flag3 = layoutOrder.Order.Length == 0 || Array.IndexOf(layoutOrder.Order, id) < 0;
					if (flag3)
					{
						GC.KeepAlive(this);
					}
					else
					{
						// The rebuilt order keeps every other ID in its original relative order.
						uint[] move = new uint[layoutOrder.Order.Length - 1];
						int count = 0;
						for (int i = 0; i < layoutOrder.Order.Length; i++)
						{
							bool flag4 = layoutOrder.Order[i] != id;
							if (flag4)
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
		/// Selects viewports and common entities whose LayoutID equals the deleted layout. Every
		/// other entity type is left alone.
		/// </summary>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			ValleLia.Entities.Drawing.Viewport viewport = entity as ValleLia.Entities.Drawing.Viewport;
			bool flag = viewport != null;
			bool result;
			if (flag)
			{
				uint id = this.id;
				result = (viewport.LayoutID == id);
			}
			else
			{
				CommonEntity common = entity as CommonEntity;
				bool flag2 = common != null;
				if (flag2)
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
