/*
 * Keeps at most one floating select bar open and replaces it with a different kind on request.
 * Show picks a bar class from SelectBarType, gives it the values last passed to SetProperty,
 * places it, and shows it owned by the main form. The bar's Closed event runs FormClosed, which
 * saves the bar's position in the application parameters and clears item. Visible therefore turns
 * false once the bar is gone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms {
	public class SelectBar : IMainFormSelectBar {
		#region ---- Private data ----
		private IMainFormSelectBarItem item;
		private PropertyDataList dataList;
		private string command;
		private IMainFormSelectBarValueListCreator valueListCreator;
		#endregion
		#region ---- Constructor ----
		public SelectBar() {
		}
		#endregion
		#region ---- Property ----
		public virtual bool Visible {
			get { return item != null; }
		}
		#endregion
		#region ---- Interface method ----
		public virtual void Show(SelectBarType type) {
			// The open bar's location is captured before Hide, because closing the bar clears
			// item. The replacement then opens where the old bar stood.
			bool hasLocation = false;
			Point point = new Point();
			if(item != null) {
				hasLocation = true;
				point = item.Form.Location;
			}
			Hide();
			switch(type) {
				case SelectBarType.Normal:
					item = new SelectEntityNormalBar();
					break;
				case SelectBarType.Equipment:
					item = new SelectEntityEquipmentBar();
					break;
				case SelectBarType.Equipment2:
					// Equipment2 gets the same bar class as Equipment.
					item = new SelectEntityEquipmentBar();
					break;
				case SelectBarType.Route:
					item = new SelectEntityRouteBar();
					break;
				case SelectBarType.ForPropertyNormal:
					item = new SelectEntityPropertyNormalBar();
					break;
				case SelectBarType.ForPropertyEquipment:
					item = new SelectEntityPropertyEquipmentBar();
					break;
				case SelectBarType.ForPropertyJoint:
					item = new SelectEntityPropertyJointBar();
					break;
				case SelectBarType.ForPropertyRoute:
					item = new SelectEntityPropertyRouteBar();
					break;
				// An unmatched type leaves no bar open, since the old bar has already been closed.
				default:
					item = null;
					break;
			}
			if(item != null) {
				item.SetProperty(dataList, command, valueListCreator);
				Rectangle rectangle = new Rectangle();
				rectangle.Size = item.Form.Size;
				rectangle.Location = Control.MousePosition;
				{
					Rectangle workingArea = Screen.GetWorkingArea(rectangle);
					rectangle.Y += workingArea.Height / 10;
					if(rectangle.Bottom > workingArea.Bottom) {
						rectangle.Location = Control.MousePosition;
						rectangle.Y -= (workingArea.Height / 10);
						rectangle.Y -= item.Form.Height;
					}
				}
				// A replacement bar keeps the old bar's location. Otherwise, with FixSelectBar on,
				// the saved SelectBar.Position keys are read, with the mouse-based values passed
				// as defaults.
				if(hasLocation) {
					rectangle.Location = point;
				} else if(ValleLia.Application.SelectEntitySettings.FixSelectBar) {
					string keyX = "SelectBar.Position.X";
					rectangle.X = ValleLia.Application.Parameters.GetDots(keyX, rectangle.X, false);
					string keyY = "SelectBar.Position.Y";
					rectangle.Y = ValleLia.Application.Parameters.GetDots(keyY, rectangle.Y, false);
				}
				item.Form.Closed += new EventHandler(this.FormClosed);
				// The rectangle from ControlPaint.BoundsInWorkingArea, not the raw one, becomes
				// the bar's bounds.
				Rectangle working = ControlPaint.BoundsInWorkingArea(rectangle);
				item.Form.Bounds = working;
				item.Form.Show(ValleLia.Application.MainForm);
			}
		}

		public virtual void Hide() {
			if(item != null)
				item.Form.Close();
		}

		public virtual void UpdateState() {
			if(item != null)
				item.UpdateState();
		}

		/// <summary>
		/// The values are cached so the next Show can hand them to a new bar, and they are also
		/// forwarded to any bar already open.
		/// </summary>
		public virtual void SetProperty(ValleLia.Tools.PropertyDataList dataList, string command, ValleLia.Tools.IMainFormSelectBarValueListCreator valueListCreator) {
			this.dataList = dataList;
			this.command = command;
			this.valueListCreator = valueListCreator;
			if(item != null)
				item.SetProperty(dataList, command, valueListCreator);
		}
		#endregion
		#region ---- Event handler ----
		public void FormClosed(object sender, EventArgs e) {
			IMainFormSelectBarItem item1 = item;
			if(item1 != null) {
				string keyX, keyY;
				keyX = "SelectBar.Position.X";
				ValleLia.Application.Parameters.SetDots(keyX, item1.Form.Bounds.X);
				keyY = "SelectBar.Position.Y";
				ValleLia.Application.Parameters.SetDots(keyY, item.Form.Bounds.Y);
			}
			item = null;
		}
		#endregion
	}
}
