// Stand-in for the outside JWW file library (no registry serves it) that ValleLia.Commands.JWWdirect's
// Export and Import use: JWWSystemServices with the drawing's tables (layer groups and names, colours,
// line types, images) and the JWW* entity records. It holds only the members those callers use.
// It does not write the JW_CAD binary format: Save writes the tables and the entities in the plainest
// form that reads back the same, a UTF-8 text file, one record a line, fields separated by tabs
// ("JWWSTUB 1" on the first line; numbers in invariant culture, round-trip precision; a block's
// records follow its own line up to an END line). Load reads such a file back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

using Point = ValleLia.Math.Point;

/// <summary>Pen colour and pen width of one colour number.</summary>
public class JWWColor
{
	/// <summary>The colour as R + G*256 + B*65536.</summary>
	public int PenColor;
	public int PenWidth;
}

public class JWWLayer
{
	/// <summary>0 hidden, 1 shown only, 2 editable, 3 the current layer.</summary>
	public uint State = 2;
}

public class JWWLayerGroup
{
	public uint GState = 2;
	/// <summary>The group's scale denominator (1/Scale).</summary>
	public double Scale = 1;
	public List<JWWLayer> Layers = new List<JWWLayer>();

	public JWWLayerGroup()
	{
		for (int i = 0; i < JWWSystemServices.LayerCount; ++i)
			Layers.Add(new JWWLayer());
	}
}

/// <summary>A line type: LType is its 32-bit dash mask, PrtPich the printed length of one bit run.</summary>
public class JWWPattern
{
	public int LType = -1;
	public int PrtPich = 10;
	public int UnitValvavan = 32;
	public string name = "";
}

/// <summary>The pitches of a user line type, kept from index 1.</summary>
public class JWWPatternParameter
{
	public string UDLTypeName = "";
	public int UDLTypeSegment;
	public List<double> UDLTypePitchs = new List<double>(new double[11]);
}

/// <summary>A layer group and the layers of it that entities use.</summary>
public class JWWUseLayer
{
	public int GLayerID;
	public List<int> layerIDs = new List<int>();
}

/// <summary>Pictures kept inside the file, by name.</summary>
public class JWWImages
{
	private readonly List<string> names = new List<string>();
	private readonly List<Bitmap> bitmaps = new List<Bitmap>();

	public int Count { get { return names.Count; } }

	public void Add(string name, Bitmap bitmap)
	{
		names.Add(name);
		bitmaps.Add(bitmap);
	}

	/// <summary>The picture of that name, or null.</summary>
	public Bitmap this[string name]
	{
		get
		{
			int i = names.FindIndex(n => String.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			return i < 0 ? null : bitmaps[i];
		}
	}

	internal IEnumerable<KeyValuePair<string, Bitmap>> Items
	{
		get
		{
			for (int i = 0; i < names.Count; ++i)
				yield return new KeyValuePair<string, Bitmap>(names[i], bitmaps[i]);
		}
	}
}

public class JWWSystemServices
{
	public const int GroupCount = 16;
	public const int LayerCount = 16;
	public const int ColorCount = 357;
	public const int PatternCount = 63;
	private const string Magic = "JWWSTUB";

	public uint Version = 700;
	/// <summary>Paper size: 0 to 4 for A0 to A4.</summary>
	public int ZumenSize = 3;
	public int Dpi;
	public int MaxWidth;
	public bool SenHaba100;
	public List<JWWLayerGroup> LayerGroups = new List<JWWLayerGroup>();
	public List<string> LayerGroupNames = new List<string>();
	public List<List<string>> LayerNames = new List<List<string>>();
	public List<JWWColor> DisplayColors = new List<JWWColor>();
	public List<JWWColor> PrintColors = new List<JWWColor>();
	public List<string> UDColorNames = new List<string>();
	public List<JWWPattern> Patterns = new List<JWWPattern>();
	public List<JWWPatternParameter> PatternParameters = new List<JWWPatternParameter>();
	public JWWImages Images = new JWWImages();
	/// <summary>The layers entities are on, by group, as Load finds them.</summary>
	public List<JWWUseLayer> UseLayers = new List<JWWUseLayer>();
	public List<JWWEntity> Entities = new List<JWWEntity>();

	public JWWSystemServices()
		: this("open")
	{
	}

	/// <summary>Tables with their starting values; mode is "save" for a file to be written.</summary>
	public JWWSystemServices(string mode)
	{
		for (int g = 0; g < GroupCount; ++g)
		{
			LayerGroups.Add(new JWWLayerGroup());
			LayerGroupNames.Add(g.ToString("X"));
			List<string> names = new List<string>();
			for (int l = 0; l < LayerCount; ++l)
				names.Add("");
			LayerNames.Add(names);
		}
		// Pens 1 to 9 print black; 101 to 116 are the sixteen standard SXF colours.
		int[] sxf = { 0x000000, 0x0000FF, 0x00FF00, 0xFF0000, 0x00FFFF, 0xFF00FF, 0xFFFF00, 0xFFFFFF,
			0x9314FF, 0x2A2AA5, 0x00A5FF, 0x90EE90, 0xE6D8AD, 0xFAE6E6, 0xD3D3D3, 0xA9A9A9 };
		for (int i = 0; i < ColorCount; ++i)
		{
			JWWColor display = new JWWColor();
			JWWColor print = new JWWColor();
			if (i >= 101 && i <= 116)
				display.PenColor = print.PenColor = sxf[i - 101];
			print.PenWidth = i < 10 ? 1 + i : 1;
			display.PenWidth = 1;
			DisplayColors.Add(display);
			PrintColors.Add(print);
		}
		for (int i = 0; i < ColorCount - 100; ++i)
			UDColorNames.Add("");
		for (int i = 0; i < PatternCount; ++i)
			Patterns.Add(new JWWPattern());
		for (int i = 0; i < PatternCount - 30; ++i)
			PatternParameters.Add(new JWWPatternParameter());
	}

	/// <summary>Writes the tables and Entities to path.</summary>
	public void Save(string path)
	{
		using (StreamWriter w = new StreamWriter(path, false, new UTF8Encoding(false)))
		{
			w.NewLine = "\n";
			Line(w, Magic, "1");
			Line(w, "HEADER", Version, ZumenSize, Dpi, MaxWidth, SenHaba100 ? 1 : 0);
			for (int g = 0; g < GroupCount; ++g)
			{
				Line(w, "GROUP", g, LayerGroups[g].GState, LayerGroups[g].Scale, LayerGroupNames[g]);
				for (int l = 0; l < LayerCount; ++l)
					Line(w, "LAYER", g, l, LayerGroups[g].Layers[l].State, LayerNames[g][l]);
			}
			for (int i = 0; i < ColorCount; ++i)
				Line(w, "COLOR", i, DisplayColors[i].PenColor, DisplayColors[i].PenWidth, PrintColors[i].PenColor, PrintColors[i].PenWidth);
			for (int i = 0; i < UDColorNames.Count; ++i)
				if (!String.IsNullOrEmpty(UDColorNames[i]))
					Line(w, "UDCOLOR", i, UDColorNames[i]);
			for (int i = 0; i < PatternCount; ++i)
				Line(w, "PATTERN", i, Patterns[i].LType, Patterns[i].PrtPich, Patterns[i].UnitValvavan, Patterns[i].name);
			for (int i = 0; i < PatternParameters.Count; ++i)
			{
				JWWPatternParameter p = PatternParameters[i];
				List<object> fields = new List<object> { "PPARAM", i, p.UDLTypeName, p.UDLTypeSegment };
				foreach (double d in p.UDLTypePitchs)
					fields.Add(d);
				Line(w, fields.ToArray());
			}
			foreach (KeyValuePair<string, Bitmap> image in Images.Items)
			{
				using (MemoryStream m = new MemoryStream())
				{
					image.Value.Save(m, System.Drawing.Imaging.ImageFormat.Bmp);
					Line(w, "IMAGE", image.Key, Convert.ToBase64String(m.ToArray()));
				}
			}
			foreach (JWWEntity entity in Entities)
				entity.Write(w);
		}
	}

	/// <summary>Reads a file that Save wrote; false when it is not one.</summary>
	public bool Load(string path)
	{
		string[] lines = File.ReadAllLines(path, Encoding.UTF8);
		if (lines.Length == 0 || Split(lines[0])[0] != Magic)
			return false;
		Entities.Clear();
		Stack<List<JWWEntity>> owners = new Stack<List<JWWEntity>>();
		owners.Push(Entities);
		for (int n = 1; n < lines.Length; ++n)
		{
			if (lines[n].Length == 0)
				continue;
			string[] f = Split(lines[n]);
			switch (f[0])
			{
				case "HEADER":
					Version = (uint)Int(f[1]); ZumenSize = Int(f[2]); Dpi = Int(f[3]); MaxWidth = Int(f[4]); SenHaba100 = Int(f[5]) != 0;
					break;
				case "GROUP":
					LayerGroups[Int(f[1])].GState = (uint)Int(f[2]);
					LayerGroups[Int(f[1])].Scale = Dbl(f[3]);
					LayerGroupNames[Int(f[1])] = f[4];
					break;
				case "LAYER":
					LayerGroups[Int(f[1])].Layers[Int(f[2])].State = (uint)Int(f[3]);
					LayerNames[Int(f[1])][Int(f[2])] = f[4];
					break;
				case "COLOR":
					DisplayColors[Int(f[1])].PenColor = Int(f[2]); DisplayColors[Int(f[1])].PenWidth = Int(f[3]);
					PrintColors[Int(f[1])].PenColor = Int(f[4]); PrintColors[Int(f[1])].PenWidth = Int(f[5]);
					break;
				case "UDCOLOR":
					UDColorNames[Int(f[1])] = f[2];
					break;
				case "PATTERN":
					JWWPattern pattern = Patterns[Int(f[1])];
					pattern.LType = Int(f[2]); pattern.PrtPich = Int(f[3]); pattern.UnitValvavan = Int(f[4]); pattern.name = f[5];
					break;
				case "PPARAM":
					JWWPatternParameter p = PatternParameters[Int(f[1])];
					p.UDLTypeName = f[2]; p.UDLTypeSegment = Int(f[3]);
					for (int i = 4; i < f.Length && i - 4 < p.UDLTypePitchs.Count; ++i)
						p.UDLTypePitchs[i - 4] = Dbl(f[i]);
					break;
				case "IMAGE":
					Images.Add(f[1], new Bitmap(new MemoryStream(Convert.FromBase64String(f[2]))));
					break;
				case "END":
					owners.Pop();
					break;
				default:
					JWWEntity entity = JWWEntity.Create(f[0]);
					if (entity == null)
						throw new InvalidDataException(String.Format("{0}: line {1}: unknown record {2}", path, n + 1, f[0]));
					entity.Read(f);
					owners.Peek().Add(entity);
					JWWBlock block = entity as JWWBlock;
					if (block != null)
						owners.Push(block.Entities);
					break;
			}
		}
		FindUseLayers();
		return true;
	}

	private void FindUseLayers()
	{
		UseLayers.Clear();
		SortedDictionary<int, SortedSet<int>> used = new SortedDictionary<int, SortedSet<int>>();
		Collect(Entities, used);
		foreach (KeyValuePair<int, SortedSet<int>> group in used)
		{
			JWWUseLayer use = new JWWUseLayer();
			use.GLayerID = group.Key;
			use.layerIDs.AddRange(group.Value);
			UseLayers.Add(use);
		}
	}

	private static void Collect(List<JWWEntity> entities, SortedDictionary<int, SortedSet<int>> used)
	{
		foreach (JWWEntity entity in entities)
		{
			SortedSet<int> layers;
			if (!used.TryGetValue(entity.GLayerID, out layers))
				used.Add(entity.GLayerID, layers = new SortedSet<int>());
			layers.Add(entity.LayerID);
			JWWBlock block = entity as JWWBlock;
			if (block != null)
				Collect(block.Entities, used);
		}
	}

	internal static void Line(TextWriter w, params object[] fields)
	{
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < fields.Length; ++i)
		{
			if (i > 0)
				b.Append('\t');
			object o = fields[i];
			string s;
			if (o is double)
				s = ((double)o).ToString("R", CultureInfo.InvariantCulture);
			else if (o is Point)
			{
				Point p = (Point)o;
				s = p.X.ToString("R", CultureInfo.InvariantCulture) + "," + p.Y.ToString("R", CultureInfo.InvariantCulture);
			}
			else
				s = Convert.ToString(o, CultureInfo.InvariantCulture) ?? "";
			b.Append(s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"));
		}
		w.WriteLine(b.ToString());
	}

	internal static string[] Split(string line)
	{
		string[] f = line.Split('\t');
		for (int i = 0; i < f.Length; ++i)
		{
			if (f[i].IndexOf('\\') < 0)
				continue;
			StringBuilder b = new StringBuilder();
			for (int k = 0; k < f[i].Length; ++k)
			{
				char c = f[i][k];
				if (c == '\\' && k + 1 < f[i].Length)
				{
					char e = f[i][++k];
					b.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
				}
				else
					b.Append(c);
			}
			f[i] = b.ToString();
		}
		return f;
	}

	internal static int Int(string s)
	{
		return Int32.Parse(s, CultureInfo.InvariantCulture);
	}

	internal static double Dbl(string s)
	{
		return Double.Parse(s, CultureInfo.InvariantCulture);
	}

	internal static Point Pt(string s)
	{
		string[] xy = s.Split(',');
		return new Point(Dbl(xy[0]), Dbl(xy[1]), 0);
	}
}
