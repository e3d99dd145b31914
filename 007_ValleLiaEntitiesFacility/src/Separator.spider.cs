/*
 * Supplies data for IDordeNoExport: a base point that adds the external offset for external
 * entities, and a ten-field record only for solid-only export, holding GUID, name, purpose name
 * and floor.
 */
using System;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	
	public partial class Separator : DuctParts, IDordeNoExport
	{
		public virtual Point DordeNoBasePoint
		{
			get
			{
				if (IsExternal) {
					var externalBasePoint = base.ExternalBasePoint;
					var ret = (base.BasePoint + externalBasePoint);
					return ret;
				}
				Point basePoint = base.BasePoint;
				return basePoint;
				
			}
		}
		public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
		{
			string[] fields;
			Purpose purpose;
			
			// Every other export type gets null.
			if (type != IDordeNoExport.DordeNoExportType.ONLYSOLIDEXPORT) {
				//三次元干渉用のみ返す
				return null;
			}
			
			// Slots 2 and 5 to 9 are left null.
			fields = new string[10];
			
			fields[0] = this.GUID;
			fields[1] =  this.Appellation;
			purpose = this.GetPurpose();
			if (purpose != null) {
				fields[3] = purpose.Name;
			} else {
				fields[3] = "";
			}
			fields[4] = BaseFloorName;
			
			return fields;
		}

	}
}
