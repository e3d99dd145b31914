/*
 * Toggles the database's automatic hidden-line setting in one step and ends. It creates the
 * setting entity when none exists, strips existing auto and symbol hidden lines from every wire,
 * and regenerates them only when the setting is now on.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Electric
{
	public class HiddenLineAutomatic : ElectricCommand
	{
        #region static

        public static void OnCommandStatus(Database database, SelectEntity selectEntity, Tools.CommandStatus status)
		{
			status.Enabled = true;
			// The command shows as checked while automatic hidden lines are on.
			status.Checked = database.WiringHiddenLineSetting.AutoHiddenLine;
		}

		#endregion

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			WiringHiddenLineSetting wiringHiddenLineSetting = (WiringHiddenLineSetting)FindEntity(typeof(WiringHiddenLineSetting));
			if (wiringHiddenLineSetting == null)
			{
				wiringHiddenLineSetting = (WiringHiddenLineSetting)CreateEntity(typeof(WiringHiddenLineSetting));
			}
			Tools.WiringHiddenLineSetting wiringHiddenLineSetting2 = wiringHiddenLineSetting.Get();
			// Inverts the flag, e.g. true gives flag 0 and so false.
			int flag = wiringHiddenLineSetting2.AutoHiddenLine ? 0 : 1;
			wiringHiddenLineSetting2.AutoHiddenLine = (flag != 0);
			wiringHiddenLineSetting.Set(wiringHiddenLineSetting2);
			// Every wire is cleared first, so turning the setting off leaves no automatic or
			// symbol hidden lines, and turning it on rebuilds them all from scratch.
			IEnumerator enumerator = FindEntities(typeof(ElectricWire)).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					DbEntity dbEntity = (DbEntity)enumerator.Current;
					ElectricWire electricWire = dbEntity as ElectricWire;
					if (electricWire != null)
					{
						electricWire.ClearAutoWiringHiddenLine();
						electricWire.ClearSymbolHiddenLine();
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			if (wiringHiddenLineSetting2.AutoHiddenLine)
			{
				SetupAutoWiringHiddenLine(true, true);
			}
			// The setting change and all wire edits are committed together before the command ends
			// itself.
			FlushUpdateEntities();
			CommandEnd();
		}
	}
}
