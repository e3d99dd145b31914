/*
 * Holds the contents of a copy in separate containers: general, layer, facility and viewport
 * entities, plus custom pattern items, a mode and an optional base point. The constructor creates
 * every container empty. The properties return those same instances, so callers fill them in
 * place.
 */
namespace ValleLia.Commands.Drawing {
	using Forms = System.Windows.Forms;
	using System.Collections.Generic;

	using ValleLia;
	using ValleLia.Web;
	using ValleLia.Math;
	using ValleLia.Entities;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using static ValleLia.Application;
	using ValleLia.Tools;
	using ValleLia.Entities.Drawing;
	using ValleLia.Entities.Facility;

	public class CopyData {
		/// <summary>
		/// Layout (0x03) equals Model (0x01) combined with Paper (0x02), so a bitwise test for
		/// Model or for Paper also matches Layout.
		/// </summary>
		public enum ModeFlags {
			None	= 0x00, 
			Model	= 0x01, 
			Paper	= 0x02, 
			Layout	= 0x03, 
			Viewport	= 0x04, 
		}

		public ModeFlags	Mode = ModeFlags.None;

		public const string FormatName = "Rebro CopyData Stream Ver1.0";
		public const string FormatFileName = "Rebro CopyData Stream Filename Ver1.0";

		private DbEntities	entities;
		private DbEntities	layerEntities;
		private DbEntities	facilityEntities;
		private DbEntities	viewportEntities;
		private List<ValleLia.Tools.CustomPatterns.Item>	customPatternList;

		/// <summary>
		/// BasePoint counts only when this is true, and it starts false.
		/// </summary>
		public bool	EnabledBasePoint = false;
		public Point	BasePoint;

		public CopyData() {
			entities = new DbEntities();
			layerEntities = new DbEntities();
			facilityEntities = new DbEntities();
			viewportEntities = new DbEntities();
			customPatternList = new List<ValleLia.Tools.CustomPatterns.Item>();
		}

		public DbEntities	Entities {
			get {
				return entities;
			}
		}

		public DbEntities	LayerEntities {
			get {
				return layerEntities;
			}
		}

		public DbEntities	FacilityEntities {
			get {
				return facilityEntities;
			}
		}

		public DbEntities	ViewportEntities {
			get {
				return viewportEntities;
			}
		}

		public List<ValleLia.Tools.CustomPatterns.Item>	CustomPatternList {
			get {
				return customPatternList;
			}
		}
	}
}
