/*
 * Docking control with a fixed help topic key that exposes its first child as its panel.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Docking;
using static ValleLia.Application;
namespace ValleLia.Forms.DockingBar {
	public class DockingBarFabricateNumber : DockingControl	, IMainFormDebugPanel
																	, IHelpTopic {
		//↓↓↓ Constructor 
		public DockingBarFabricateNumber() {
		}
		//↑↑↑ Constructor 
		//↓↓↓ Method 
		public virtual String GetHelpTopic() {
			return "Guide.FabricateNumber";
		}
		public virtual UserControl Panel {
			get {
				// Yields the first child, cast to UserControl; with no children the loop never
				// runs and null is returned.
				foreach ( UserControl panel in Controls ) return panel;
				return null;
			}
		}
	}
}
