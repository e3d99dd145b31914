// Stand-in for the outside DWG/PDF engine (no registry serves it) that writes 3D files for
// ValleLia.Commands.DWGdirect.Export3D. It is a plain writer, no engine: it keeps the triangle
// meshes it is given, by layer and colour, and writes them as an ASCII DXF of 3DFACE entities, or
// as a one-page PDF whose 3D stream holds the meshes as deflated text under a PRC-style header.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace DwgPdfWriter
{
	public class Model3D
	{
		public class Mesh
		{
			public string Layer;
			public Color Color;
			public List<double[]> Vertices = new List<double[]>();
			public List<int[]> Triangles = new List<int[]>();
		}

		private readonly List<Mesh> meshes = new List<Mesh>();

		public IList<Mesh> Meshes { get { return meshes; } }

		public Mesh AddMesh(string layer, Color color)
		{
			Mesh mesh = new Mesh();
			mesh.Layer = layer;
			mesh.Color = color;
			meshes.Add(mesh);
			return mesh;
		}

		private static string F(double v) { return v.ToString("R", CultureInfo.InvariantCulture); }

		public void SaveDxf(string fileName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("0\r\nSECTION\r\n2\r\nENTITIES\r\n");
			foreach (Mesh mesh in meshes)
			{
				foreach (int[] t in mesh.Triangles)
				{
					sb.Append("0\r\n3DFACE\r\n8\r\n").Append(mesh.Layer).Append("\r\n");
					sb.Append("420\r\n").Append((mesh.Color.ToArgb() & 0xFFFFFF).ToString(CultureInfo.InvariantCulture)).Append("\r\n");
					for (int i = 0; i < 4; i++)
					{
						double[] p = mesh.Vertices[t[System.Math.Min(i, 2)]];
						sb.Append(10 + i).Append("\r\n").Append(F(p[0])).Append("\r\n");
						sb.Append(20 + i).Append("\r\n").Append(F(p[1])).Append("\r\n");
						sb.Append(30 + i).Append("\r\n").Append(F(p[2])).Append("\r\n");
					}
				}
			}
			sb.Append("0\r\nENDSEC\r\n0\r\nEOF\r\n");
			File.WriteAllText(fileName, sb.ToString(), Encoding.ASCII);
		}

		public void SavePdf(string fileName)
		{
			StringBuilder text = new StringBuilder();
			foreach (Mesh mesh in meshes)
			{
				text.Append("mesh ").Append(mesh.Layer).Append(' ').Append(mesh.Color.ToArgb() & 0xFFFFFF).Append('\n');
				foreach (double[] p in mesh.Vertices)
					text.Append("v ").Append(F(p[0])).Append(' ').Append(F(p[1])).Append(' ').Append(F(p[2])).Append('\n');
				foreach (int[] t in mesh.Triangles)
					text.Append("f ").Append(t[0]).Append(' ').Append(t[1]).Append(' ').Append(t[2]).Append('\n');
			}
			byte[] data = Zlib(Encoding.ASCII.GetBytes(text.ToString()));

			MemoryStream ms = new MemoryStream();
			List<long> offsets = new List<long>();
			Action<string> w = s => { byte[] b = Encoding.ASCII.GetBytes(s); ms.Write(b, 0, b.Length); };
			w("%PDF-1.7\r\n");
			offsets.Add(ms.Position); w("1 0 obj\r\n<< /Type /Catalog /Pages 2 0 R >>\r\nendobj\r\n");
			offsets.Add(ms.Position); w("2 0 obj\r\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\r\nendobj\r\n");
			offsets.Add(ms.Position); w("3 0 obj\r\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Annots [4 0 R] >>\r\nendobj\r\n");
			offsets.Add(ms.Position); w("4 0 obj\r\n<< /Type /Annot /Subtype /3D /Rect [0 0 842 595] /3DD 5 0 R >>\r\nendobj\r\n");
			offsets.Add(ms.Position);
			w("5 0 obj\r\n<<\r\n/Type /3D\r\n/Subtype /PRC\r\n/Filter /FlateDecode\r\n/VA [<< /Type /3DView /XN (Default) >>]\r\n/Length " + data.Length + "\r\n>>\r\nstream\r\n");
			ms.Write(data, 0, data.Length);
			w("\r\nendstream\r\nendobj\r\n");
			long xref = ms.Position;
			w("xref\r\n0 " + (offsets.Count + 1) + "\r\n0000000000 65535 f\r\n");
			foreach (long o in offsets)
				w(o.ToString("0000000000") + " 00000 n\r\n");
			w("trailer\r\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\r\nstartxref\r\n" + xref + "\r\n%%EOF\r\n");
			File.WriteAllBytes(fileName, ms.ToArray());
		}

		// FlateDecode data is a zlib stream: a two-byte header, the deflated bytes, an Adler-32.
		private static byte[] Zlib(byte[] raw)
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte(0x78); ms.WriteByte(0x9C);
			using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal, true))
				ds.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			uint adler = (b << 16) | a;
			ms.WriteByte((byte)(adler >> 24)); ms.WriteByte((byte)(adler >> 16)); ms.WriteByte((byte)(adler >> 8)); ms.WriteByte((byte)adler);
			return ms.ToArray();
		}
	}
}
