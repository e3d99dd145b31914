/*
 * Mutable input for creating a viewpoint: an optional snapshot image, either camera kind,
 * selection strings with a color, and clipping planes.
 */
using ValleLia.Math;
using System.Collections.Generic;
using System.Drawing;

namespace ValleLia.Web.CatendaHub;

public class CatendaHubViewpointArgument
{
	public Image? Snapshot { get; set; }
	public CatendaHubOrthogonalCamera? OrthogonalCamera { get; set; }
	public CatendaHubPerspectiveCamera? PerspectiveCamera { get; set; }
	public IList<string> Selection { get; set; }
	public int SelectionColor { get; set; }
	public IList<CatendaHubClippingPlane> ClippingPlanes { get; set; }
}
