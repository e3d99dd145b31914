using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Rules of the data link between a drawing and its workbooks.
	/// </summary>
	public static class DataLink
	{
		/// <summary>
		/// Whether a value edited in the workbook can be read back into the drawing: the property
		/// is known, takes part in the data link and has an editor (a cell type other than None).
		/// Any other property is shown for reference only.
		/// </summary>
		public static bool IsLoadableProperty(string propertyID)
		{
			PropertyInfo info = string.IsNullOrEmpty(propertyID) ? null : ValleLia.Application.PropertyInfos.GetInfo(propertyID);
			return info != null && info.DataLink && info.CellType != PropertyCellType.None;
		}
	}
}
