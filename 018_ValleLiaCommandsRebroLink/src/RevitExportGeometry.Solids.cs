using ValleLia.Primitives;

using RebroLinkForRevit.Geometries;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitExportGeometry
	{
		// The link library in this build holds solids as polygon meshes only (no extrusion, sweep,
		// blend or revolution forms), so each of these gives no geometry and the caller
		// (Create(Primitive, DivideSetting, ...)) writes the primitive's tessellated mesh instead.

		/// <summary>Primitives without a form of their own in the link: written as their mesh.</summary>
		private static RevitGeometry Create(Primitive sourcePrimitive)
		{
			return null;
		}

		private static RevitGeometry CreateBlend(Primitive sourcePrimitive)
		{
			return null;
		}

		private static RevitGeometry CreateSweep(Primitive sourcePrimitive)
		{
			return null;
		}

		private static RevitGeometry CreateSweptBlend(Primitive sourcePrimitive)
		{
			return null;
		}

		private static RevitGeometry CreateExtrusion(Primitive sourcePrimitive)
		{
			return null;
		}

		private static RevitGeometry CreateRevolution(Primitive sourcePrimitive)
		{
			return null;
		}
	}
}
