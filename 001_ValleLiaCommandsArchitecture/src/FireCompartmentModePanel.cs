using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 防火区画作成の作図モードです: wall, arc wall or floor (one at a time), and whether
	/// existing entities are picked (IsSelectEntity) instead of points. FireCompartmentCreateContextPanel
	/// edits the values; RadioChanged follows the wall/arc/floor choice, ParamChanged the picking mode.
	/// </summary>
	public class FireCompartmentModePanel : UserControl
	{
		private enum Mode { Wall, ArcWall, Floor }

		private static Mode modeBackup = Mode.Wall;
		private static bool isSelectEntityBackup = false;

		private Mode mode;
		private bool isSelectEntity;

		public event EventHandler RadioChanged;
		public event EventHandler ParamChanged;

		public FireCompartmentModePanel()
		{
			Text = "Drawing method";
			this.mode = modeBackup;
			this.isSelectEntity = isSelectEntityBackup;
		}

		public bool IsWallType
		{
			get { return mode == Mode.Wall; }
			set { if (value) SetMode(Mode.Wall); }
		}

		public bool IsArcWallType
		{
			get { return mode == Mode.ArcWall; }
			set { if (value) SetMode(Mode.ArcWall); }
		}

		public bool IsFloorType
		{
			get { return mode == Mode.Floor; }
			set { if (value) SetMode(Mode.Floor); }
		}

		/// <summary>既存の壁・床を選択して作成するか</summary>
		public bool IsSelectEntity
		{
			get { return isSelectEntity; }
			set
			{
				if (isSelectEntity == value)
					return;
				isSelectEntity = isSelectEntityBackup = value;
				if (ParamChanged != null)
					ParamChanged(this, EventArgs.Empty);
			}
		}

		private void SetMode(Mode value)
		{
			if (mode == value)
				return;
			mode = modeBackup = value;
			if (RadioChanged != null)
				RadioChanged(this, EventArgs.Empty);
		}
	}
}
