using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
	partial class SupportCreateDialog
	{
		/// <summary>
		/// tabControlMain のタブ番号(CommandID の "TabPlate"、"TabCounter" と同じ並び)
		/// </summary>
		public static class TabType
		{
			/// <summary>プレート</summary>
			public const int Plate = 0;
			/// <summary>受け架台</summary>
			public const int Counter = 1;
		}

		/// <summary>
		/// The support command's figure dialog: the plates on the first tab (gusset, rib
		/// rectangle, rib triangle) and the brackets on the second, each with its own parameter
		/// panel keyed by the command ID that SupportCreate.SelectCommand knows. commandID, when
		/// given, is selected once the dialog is shown ("TabPlate"/"TabCounter" pick a tab).
		/// The guide pictures hold no pick points, so a figure's base point stays its first.
		/// </summary>
		public SupportCreateDialog(Command cmd, string commandID)
		{
			bool success = false;
			try
			{
				InitializeComponent();
				FormBorderStyle = FormBorderStyle.Sizable;
				Application.DpiHelper.SetupDefaultFont(this);
				this.cmdObj = cmd;
				this.startCommandID = commandID;

				previewPages = new TabPage[tabControlPreview.TabPages.Count];
				for (int i = 0; i < tabControlPreview.TabPages.Count; ++i)
				{
					previewPages[i] = tabControlPreview.TabPages[i];
				}

				ValueList vl = Application.ValueLists["View"];
				if (vl != null)
				{
					comboBoxView.Items.AddRange(vl.GetNameArray());
				}

				listItems = new List<MenuItemInfo>[tabCount];
				listSelectedIndexes = new int[tabCount];
				for (int i = 0; i < tabCount; ++i)
				{
					listItems[i] = new List<MenuItemInfo>();
				}
				string[] basePoint = new string[] { "BasePoint" };
				GuidePointInfo[] noGuide = new GuidePointInfo[0];
				listItems[TabType.Plate].Add(new MenuItemInfo("GussetPlate", "ガセットプレート",
					new PlateCreatePanel("GussetPlate", ValleLia.Entities.General.Plate.PlateType.Gusset), basePoint, noGuide));
				listItems[TabType.Plate].Add(new MenuItemInfo("RibRectanglePlate", "リブプレート（四角）",
					new PlateCreatePanel("RibRectanglePlate", ValleLia.Entities.General.Plate.PlateType.RibRectangle), basePoint, noGuide));
				listItems[TabType.Plate].Add(new MenuItemInfo("RibTrianglePlate", "リブプレート（三角）",
					new PlateCreatePanel("RibTrianglePlate", ValleLia.Entities.General.Plate.PlateType.RibTriangle), basePoint, noGuide));
				listItems[TabType.Counter].Add(new MenuItemInfo("WallHorizonBracket", "横壁用ブラケット",
					new BracketCreatePanel("WallHorizonBracket", ValleLia.Entities.General.Bracket.BracketType.WallHorizonBracket), basePoint, noGuide));
				listItems[TabType.Counter].Add(new MenuItemInfo("WallVerticalBracket", "縦壁用ブラケット",
					new BracketCreatePanel("WallVerticalBracket", ValleLia.Entities.General.Bracket.BracketType.WallVerticalBracket), basePoint, noGuide));
				listItems[TabType.Counter].Add(new MenuItemInfo("Counter", "下駄置き用",
					new BracketCreatePanel("Counter", ValleLia.Entities.General.Bracket.BracketType.Counter), basePoint, noGuide));
				listItems[TabType.Counter].Add(new MenuItemInfo("HandingHardware", "吊り金物",
					new BracketCreatePanel("HandingHardware", ValleLia.Entities.General.Bracket.BracketType.HandingHardware), basePoint, noGuide));

				foreach (List<MenuItemInfo> items in listItems)
				{
					foreach (MenuItemInfo item in items)
					{
						item.cmdPanel.AcquireParameters();
					}
				}
				// The first tab's list is filled without selecting, since a selection draws the
				// preview through the command, which gets this dialog only after it is built;
				// Shown selects.
				tabControlMain.TabPages[TabType.Plate].Controls.Add(splitContainer1);
				foreach (MenuItemInfo info in listItems[TabType.Plate])
				{
					listBoxFigures.AddItem(info.cmdImage, info.cmdTitle);
				}
				success = true;
			}
			finally
			{
				if (!success)
				{
					Dispose();
				}
			}
		}

		/// <summary>
		/// 本ダイアログの「FormClosed」イベントを処理します。選択中のパネルの値をパラメータへ書き戻し、
		/// ガイド描画用の Graphics を解放します。
		/// </summary>
		private void SupportCreateDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (panelParameter != null)
			{
				panelParameter.UpdateParameters();
			}
			if (guideGraphics != null)
			{
				guideGraphics.Dispose();
				guideGraphics = null;
			}
		}
	}
}
