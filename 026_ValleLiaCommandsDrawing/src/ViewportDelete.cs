/*
 * Deletes a viewport entity, along with its section view marks and, optionally, the entities tied
 * to names used only by that viewport. OnInitialize takes the ID from args[1], or from the current
 * viewport when no ID is given; an ID of 0 cancels the command. OnStart finds the names that no
 * other viewport uses and compares two entity searches. When the counts differ, it asks through a
 * dialog whether to delete the affected entities. It then deletes the viewport and its marks,
 * flushes and ends.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;

namespace ValleLia.Commands.Drawing
{
	public class ViewportDelete : Command
	{
		/// <summary>
		/// ID
		/// </summary>
		private uint id;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportDelete()
		{
		}

		/// <summary>
		/// 指定されたビューポイントを削除します。その図形情報とビューポイント情報は両方削除されます。
		/// <para>(引数) /id:184123</para>
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			this.id = 0;

			if(args.Length >= 2){
				this.id = StringConvert.ToUInt32(args[1]);
			}else if(args.Length == 1 && this.CurrentViewport != null){
				this.id = this.CurrentViewport.ID;
			}

			return this.id != 0;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public override void OnStart()
		{
			// okNames gathers every Name and every ViewportNames entry from all viewports except
			// the target, without duplicates.
			StringCollection okNames = new StringCollection();
			foreach(Viewport viewport in this.Viewports.Values){
				if(viewport.ID == this.id) continue;

				if(!string.IsNullOrEmpty(viewport.Name)){
					if(!okNames.Contains(viewport.Name)){
						okNames.Add(viewport.Name);
					}
				}
				string[] names = viewport.ViewportNames;
				if(names != null){
					foreach(string name in names){
						if(!okNames.Contains(name)){
							okNames.Add(name);
						}
					}
				}
			}

			// targetNames keeps only the target's names that no other viewport uses. An empty or
			// null Name is ignored.
			StringCollection targetNames = new StringCollection();
			uint targetID = this.id;
			Viewport vp = this.Viewports[targetID];
			if(vp != null){
				if(!string.IsNullOrEmpty(vp.Name)){
					if(!okNames.Contains(vp.Name) && !targetNames.Contains(vp.Name)){
						targetNames.Add(vp.Name);
					}
				}
				string[] names = vp.ViewportNames;
				if(names != null){
					foreach(string name in names){
						if(!okNames.Contains(name) && !targetNames.Contains(name)){
							targetNames.Add(name);
						}
					}
				}
			}

			if(targetNames.Count > 0){
				StringCollection names = this.Database.Viewports.GetViewportNames();
				// The same search runs twice, once with all viewport names and once without the
				// target-only names. A difference in the counts means removing those names changes
				// which entities match.
				DbEntities okEntities = this.FindEntities(new FindEntitiesByPrivateViewport(names, false, true, false, true));
				names.RemoveRange(targetNames);
				DbEntities targetEntities = this.FindEntities(new FindEntitiesByPrivateViewport(names, false, true, false, true));

				if(okEntities.Count != targetEntities.Count){
					ViewportDeleteDialog dialog = new ViewportDeleteDialog();
					dialog.Text = this.Name;
					dialog.SetMessage(false, targetEntities.Count);
					// Cancelling the dialog ends the command before anything is deleted, including
					// the viewport itself.
					if(Application.ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK){
						this.CommandEnd();
						return;
					}
					if(dialog.IsDelete){
						this.DeleteEntities(targetEntities);
					}
				}
			}

			DbEntity entity = this.FindEntity(this.id);
			if(entity != null){
				Entities.Drawing.Viewport viewport = entity as Entities.Drawing.Viewport;
				if(viewport != null){
					// Section view marks listed on the viewport are deleted first. IDs that no
					// longer resolve to an entity are skipped.
					foreach(uint markID in viewport.SectionViewMarkIDs){
						DbEntity markEntity = this.FindEntity(markID);
						if(markEntity == null) continue;

						markEntity.Delete();
					}
				}

				entity.Delete();
			}

			this.FlushUpdateEntities();
			this.CommandEnd();
		}
	}
}
