using System.Collections.Generic;
using System.Drawing;
using ValleLia.Web.CatendaHub;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The viewpoint a CatendaHub comment carries: the picture, and when it came from a view, its
	/// camera, the selected elements (IFC GUIDs) and the clipping planes (point, normal).
	/// </summary>
	internal static class CatendaHubViewpoints
	{
		public static CatendaHubViewpointArgument Create(Image snapshot, ValleLia.Math.Point point, ValleLia.Math.Point direction, ValleLia.Math.Point upDirection,
			IList<string> guids, Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanes)
		{
			var argument = new CatendaHubViewpointArgument { Snapshot = snapshot };
			if (!direction.IsEmpty())
			{
				argument.PerspectiveCamera = CatendaHubPerspectiveCamera.Create(point, direction, upDirection);
			}
			if (guids != null && guids.Count != 0)
			{
				argument.Selection = guids;
			}
			if (clippingPlanes != null && clippingPlanes.Count != 0)
			{
				argument.ClippingPlanes = new List<CatendaHubClippingPlane>();
				foreach (KeyValuePair<ValleLia.Math.Point, ValleLia.Math.Point> plane in clippingPlanes)
				{
					argument.ClippingPlanes.Add(CatendaHubClippingPlane.Create(plane.Key, plane.Value));
				}
			}
			return argument;
		}

		/// <summary>
		/// Posts the comment with its viewpoint (when a picture is attached) to the topic.
		/// </summary>
		public static bool PostComment(CatendaHubPanel panel, string topicId, string comment, CatendaHubViewpointArgument viewpoint)
		{
			string viewpointId = null;
			if (viewpoint != null)
			{
				CatendaHubViewpoint createdViewpoint = null;
				if (!panel.CreateViewpoint(panel.CurrentIssueBoardID, topicId, viewpoint, false, ref createdViewpoint))
				{
					return false;
				}
				viewpointId = createdViewpoint.Id;
			}
			if (string.IsNullOrEmpty(comment) && viewpointId == null)
			{
				return true;
			}
			CatendaHubComment createdComment = null;
			return panel.CreateComment(panel.CurrentIssueBoardID, topicId, comment ?? string.Empty, viewpointId, false, ref createdComment);
		}
	}
}
