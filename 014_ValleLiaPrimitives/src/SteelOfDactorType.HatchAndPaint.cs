/*
 * Converts a 28-point outline of the shape into four-point quads and sends them to hatch, paint or
 * fill drawing targets. GetDirectionFlag turns a normal and a vector into a bit set, and
 * GetPaintItemPointsList uses those bits to choose which faces become quads. The three Add methods
 * share that list and differ only in which target receives each quad. Each quad's corners are
 * passed in the order the list stores them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives
{
	public partial class SteelOfDactorType : Primitive
	{
		private void AddHatchItemTo(IAddDrawItem item, HatchStyle hatchStyle, PointArray points, byte direction)
		{
			// The same quad list drives the hatch, paint and fill overloads, so a face change here
			// affects all three.
			foreach(Math.Point[] p in GetPaintItemPointsList(points, direction))
				item.AddHatch(p[0], p[1], p[2], p[3], hatchStyle);
		}

		private void AddPaintItemTo(PrimitiveCreator items, PointArray points, byte direction)
		{
			foreach(Math.Point[] p in GetPaintItemPointsList(points, direction))
				items.AddPaint(p[0], p[1], p[2], p[3]);
		}

		private void AddPaintItemTo(FillItem item, PointArray points, byte direction)
		{
			foreach(Math.Point[] p in GetPaintItemPointsList(points, direction))
				item.AddPolyline(p[0], p[1], p[2], p[3]);
		}

		/// <summary>
		/// Needs at least 28 points. Many quads join index n with n+14, which links matching
		/// corners of two 14-point outlines.
		/// </summary>
		private List<Math.Point[]> GetPaintItemPointsList(PointArray points, byte direction)
		{
			List<Math.Point[]> result = new List<Math.Point[]>();

			//Bases
			result.Add(new Math.Point[]{ points[6], points[7], points[21], points[20] }); // lateral inferior direita
			result.Add(new Math.Point[]{ points[12], points[13], points[27], points[26] }); // lateral superior esquerda
			result.Add(new Math.Point[]{ points[5], points[6], points[20], points[19] }); // inferior esquerda
			result.Add(new Math.Point[]{ points[13], points[0], points[14], points[27] }); // superior direita

			//Lateral esquerda
			if((direction & 1)!=0)
			{
				result.Add(new Math.Point[]{ points[11], points[12], points[13], points[0] });
				result.Add(new Math.Point[]{ points[0], points[1],points[2], points[10] });
				result.Add(new Math.Point[]{ points[10], points[2],points[3], points[9] });
				result.Add(new Math.Point[]{ points[9], points[3],points[4], points[5] });
				result.Add(new Math.Point[]{ points[5], points[6],points[7], points[8] });
			}
			//lateral direita
			if((direction & 2)!=0)
			{
				result.Add(new Math.Point[]{ points[25], points[26],points[27], points[14] });
				result.Add(new Math.Point[]{ points[14], points[15],points[16], points[24] });
				result.Add(new Math.Point[]{ points[24], points[16],points[17], points[23] });
				result.Add(new Math.Point[]{ points[23], points[17],points[18], points[19] });
				result.Add(new Math.Point[]{ points[19], points[20],points[21], points[22] });
			}
			//frente x
			if((direction & 8)!=0)
			{
				result.Add(new Math.Point[]{ points[1], points[2],points[16], points[15] });
				// If the flag is exactly 8, only one quad is added; any other bit set with it adds
				// two more. For example, direction 9 (1|8) gives 4+5+3 = 12 quads.
				if(direction != 8)
				{
					result.Add(new Math.Point[]{ points[6], points[7],points[21], points[20] });
					result.Add(new Math.Point[]{ points[8], points[9],points[23], points[22] });
				}
			}
			//Volta x
			if((direction & 16)!=0)
			{
				result.Add(new Math.Point[]{ points[2], points[3],points[17], points[16] });
				if(direction != 16)
				{
					result.Add(new Math.Point[]{ points[7], points[8],points[22], points[21] });
					result.Add(new Math.Point[]{ points[11], points[12],points[26], points[25] });
				}
			}
			//Top y
			if((direction & 4)!=0)
			{
				result.Add(new Math.Point[]{ points[3], points[4],points[18], points[17] });
				if(direction != 4)
				{
					result.Add(new Math.Point[]{ points[0], points[13],points[27], points[14] });
					result.Add(new Math.Point[]{ points[10], points[11],points[25], points[24] });
				}
			}
			// Bottom y
			if((direction & 32)!=0)
			{
				// Unlike the other axis bits, bit 32 adds all three of its quads whether or not
				// other bits are set.
				result.Add(new Math.Point[]{ points[0], points[1],points[15], points[14] });
				result.Add(new Math.Point[]{ points[5], points[4],points[18], points[19] });
				result.Add(new Math.Point[]{ points[9], points[10],points[24], points[23] });
			}
			return result;
		}

		/// <summary>
		/// Normal Z picks bit 1 or 2, the cross product's Z picks 4 or 8, and vector Z picks 16 or
		/// 32. A Z within ±0.001 sets neither bit of its pair. For example, normal Z 0.5, cross Z 0
		/// and vector Z -0.2 give 2|16 = 18.
		/// </summary>
		private byte GetDirectionFlag(Math.Point normal, Math.Point vector)
		{
			byte direction = 0;
			Math.Point vNormal = Math.Point.Cross(normal, vector);
			double scalar = normal.Z;
			if(scalar <= -0.001)
				direction = 1;
			else if(scalar >= 0.001)
				direction = 2;
			scalar = vNormal.Z;
			if(scalar <= -0.001)
				direction |= 4;
			else if(scalar >= 0.001)
				direction |= 8;
			scalar = vector.Z;
			if(scalar <= -0.001)
				direction |= 16;
			else if(scalar >= 0.001)
				direction |= 32;
			return direction;
		}
	}
}
