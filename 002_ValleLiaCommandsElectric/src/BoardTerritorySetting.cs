/*
 * A command that edits the board territory zones. It shows BoardTerritoryListDialog on a copy of
 * the current zone setting. If the user confirms with OK and the result differs from the current
 * setting, it stores the result in the zone settings entity and flushes the update.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 区域の設定を行うコマンド
	/// </summary>
	public class BoardTerritorySetting : Command
	{
		public BoardTerritorySetting()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The command starts with an empty selection.
			selectEntity.Clear();
			return true;
		}

		public override void OnStart()
		{
			ZoneSetting zoneSetting = base.ZoneSetting.Clone();

			BoardTerritoryListDialog dialog = new BoardTerritoryListDialog(zoneSetting);

			if (ModalDialog.Show(dialog) == DialogResult.OK)
			{
				ZoneSetting zoneSetting2 = dialog.GetZoneSetting();
				// An unchanged result writes nothing, so no entity update is flushed.
				if (!base.ZoneSetting.Equals(zoneSetting2))
				{
					base.GetZoneSettingsEntity().Set(zoneSetting2);
					base.FlushUpdateEntities();
				}
			}

			// Reached on OK and on cancel, so the command ends once the dialog closes.
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

	}
}
