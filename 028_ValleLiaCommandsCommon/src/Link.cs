/*
 * Relinks one named point of the first selected entity to a search point on another entity. It
 * starts from a tracker: args[1] must be TrackerInfo and args[2] names the point. While the cursor
 * hovers over a search point, the entity is previewed with that linkage, and the preview is
 * cancelled when the cursor leaves. Selecting a point applies the link, flushes the updates and
 * ends the command. The context form offers removing the link instead.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Common
{
	public class Link : Command
	{
		private SelectEntity selectEntity;

		private DbEntity entity;

		private SelectSearchPoint selectSearchPoint;

		private string pointName;

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (selectEntity.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (args.Length < 3)
			{
				return false;
			}
			if (!(args[1] == "TrackerInfo"))
			{
				GC.KeepAlive(this);
				return false;
			}
			this.selectEntity = selectEntity;
			ObjectStart = selectEntity.Count > 0;
			entity = selectEntity[0].Entity;
			pointName = args[2];
			selectSearchPoint = new SelectSearchPoint();
			selectSearchPoint.SetDrawingMode(base.DrawingMode);
			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "リンク先を変更します。リンクは有意点だけに張ることができます";
			base.SelectItem = selectSearchPoint;
		}

		public override void OnEnd()
		{
			if (!ObjectStart)
			{
				selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Undoes the last flushed change if one exists. Otherwise it ends the command and asks for
		/// reselection.
		/// </summary>
		public override void OnBack()
		{
			if (base.FlushCount > 0)
			{
				Undo();
				return;
			}
			ReSelectOnEnd = true;
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnMoveSearchPoint(SelectedSearchPoint tempItem)
		{
			CancelUpdateEntities();
			UpdateEntity(tempItem);
			SetRedrawRubber();
		}

		public override void OnLeaveSearchPoint()
		{
			CancelUpdateEntities();
			SetRedrawRubber();
		}

		/// <summary>
		/// Cancels the hover preview first, so the link and the update apply to unmodified
		/// entities. It then flushes them and ends the command.
		/// </summary>
		public override void OnSelectSearchPoint(SelectedSearchPoint item)
		{
			CancelUpdateEntities();
			UpdateLink(item);
			UpdateEntity(item);
			SetRedrawRubber();
			FlushUpdateEntities();
			CommandEnd();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			string text = "リンクを解除する";
			contextPanel.AddButton(text, RemoveLink);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An entity cannot link to itself or to an entity already in its linked list; that case
		/// reports an error. Otherwise a LinkArg is built and applied only if the entity implements
		/// ILink.
		/// </summary>
		private void UpdateLink(SelectedSearchPoint item)
		{
			if (IsBothLink(entity, item.Entity))
			{
				ValleLia.Application.Message.Error("結合できない寸法線が選択されました。");
				GC.KeepAlive(this);
				return;
			}
			ValleLia.Entities.LinkArg linkArg = new ValleLia.Entities.LinkArg();
			linkArg.PointName = pointName;
			linkArg.LinkedEntity = item.Entity;
			linkArg.LinkedPropertyName = item.PropertyName;
			ILink link = entity as ILink;
			if (link != null)
			{
				link.Link(linkArg);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Uses the same rule as UpdateLink. It also skips a point that has no entity or no
		/// property name, so such a point shows no preview.
		/// </summary>
		private void UpdateEntity(SelectedSearchPoint item)
		{
			if (!IsBothLink(entity, item.Entity))
			{
				if (item.Entity != null && !string.IsNullOrEmpty(item.PropertyName))
				{
					entity.NotifyLinkage(pointName, item.Entity, item.PropertyName, null);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Example: entity 5 with linked list {7, 9} gives true for 5, 7 and 9 and false for 8. A
		/// null entity or a null list gives false.
		/// </summary>
		private bool IsBothLink(DbEntity linkageEntity, DbEntity linkedEntity)
		{
			if (linkageEntity != null && linkedEntity != null)
			{
				if (linkageEntity.ID == linkedEntity.ID)
				{
					GC.KeepAlive(this);
					return true;
				}
				List<uint> linkedList = linkageEntity.GetLinkedList();
				if (linkedList == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (linkedList.Contains(linkedEntity.ID))
				{
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Deletes the linkage stored under pointName, commits it and ends the command.
		/// </summary>
		private void RemoveLink(object sender, EventArgs e)
		{
			entity.DeleteLinkageItem(pointName);
			FlushUpdateEntities();
			CommandEnd();
		}
	}
}
