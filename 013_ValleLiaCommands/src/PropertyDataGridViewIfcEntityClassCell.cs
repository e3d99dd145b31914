using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Cell for the IFC class of an entity in one IFC schema version. The value is the class
	/// (e.g. "IfcPipeSegment"); it is shown by the class's name and picked from the classes of
	/// that version.
	/// </summary>
	public class PropertyDataGridViewIfcEntityClassCell : PropertyDataGridViewTextValueCell
	{
		public PropertyDataGridViewIfcEntityClassCell(IfcSchemaVersionInfo.Versions schemaVersion)
		{
			ValueList valueList = new ValueList();
			IfcEntityInfos infos;
			if (ValleLia.Application.IfcEntityInfosDic != null && ValleLia.Application.IfcEntityInfosDic.TryGetValue(schemaVersion, out infos))
			{
				foreach (IfcEntityInfo info in infos.Values)
				{
					valueList.Add(new ValueListItem(string.IsNullOrEmpty(info.Name) ? info.Id : info.Name, info.Id));
				}
			}
			this.ValueList = valueList;
		}
	}
}
