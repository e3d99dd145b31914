using System;

namespace ValleLia.Commands.Common
{
	using ValleLia.Databases;
	using ValleLia.Entities;
	using ValleLia.Tools;

	// 削除: the command the property command's context menu offers for marker shapes
	// ("Cmd.Common.Delete") and the viewer lets start. As the viewer's other edits here, it keeps
	// only the marker shapes of the selection; with none left it does not start.
	public class Delete : Command
	{
		private DbEntities entities;

		public Delete()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			UInt32Collection noMarkerEntities = new UInt32Collection();
			foreach (SelectedEntity selected in selectEntity.Items)
			{
				IMarker marker = selected.Entity as IMarker;
				if (marker == null || !marker.IsMarkerShape)
				{
					noMarkerEntities.Add(selected.Entity.ID);
				}
			}
			selectEntity.Remove(noMarkerEntities);
			this.entities = selectEntity.GetEntities();
			return this.entities.Count > 0;
		}

		public override void OnStart()
		{
			this.DeleteEntities(this.entities);
			this.FlushUpdateEntities();
			this.CommandEnd();
		}
	}
}
