/*
 * Implements the half-cylinder command, which does no work of its own. Initialization returns true
 * whatever its arguments, starting it hands "Cmd.General.Figure3DCreate.CylinderHalf" to
 * MainForm.OnCommand, and ending it does nothing, so the half cylinder is built wherever that menu
 * key is handled.
 */
#region Imports

using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Forms;
using static ValleLia.Application;
#endregion

namespace ValleLia.Commands.General
{
	/// <summary>
	/// CylinderHalfCreate コマンドです
	/// </summary>
	public class CylinderHalfCreate : Command
	{
		#region Brief
		//********************************************************************************
		// Brief
		//--------------------------------------------------------------------------------
		// この CylinderHalfCreate クラスは Command クラスを継承して作成されているので、
		// メンバの詳細については Command クラスを参照して下さい。
		//********************************************************************************
		#endregion

		#region Ctor/Dtor
		//********************************************************************************
		// Ctor/Dtor
		//--------------------------------------------------------------------------------
		//********************************************************************************

		/// <summary>
		/// CylinderHalfCreateコマンドのインスタンスを初期化します
		/// </summary>
		public CylinderHalfCreate() : base()
		{
		}

		#endregion

		#region Command
		/// <summary>
		/// Ignores cmd, args and selectEntity, and no input makes it report failure.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			string btnMenu = "Cmd.General.Figure3DCreate.CylinderHalf";
			// The hand-off happens in OnStart, so the menu handler runs each time the command
			// starts, not when the object is constructed.
			MainForm.OnCommand(btnMenu);
		}

		public override void OnEnd()
		{
		}

		#endregion
	}
}
