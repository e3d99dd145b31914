using ValleLia.Math;

namespace ValleLia.Shading
{
	/// <summary>
	/// Stand-in for the point cloud engine's project (an outside renderer that no registry serves):
	/// the point cloud shown in the 3D view. Nothing in the tree opens one, so ShadingDocument's
	/// InfiPointsProject stays null; a project of this stand-in holds no points, has no range and
	/// renders no image.
	/// </summary>
	public class InfiPointsProject
	{
		/// <summary>The range of the points; false when there are none.</summary>
		public bool GetRange(ref Point min, ref Point max)
		{
			return false;
		}

		/// <summary>An orthographic image of the points seen from center; null when there is nothing to render.</summary>
		public System.Drawing.Image GetOrthoImage(Point center, double visualAngle, double angle, double width, double height, double cutOff, double far, double near)
		{
			return null;
		}
	}
}
