// Stand-in for the outside JWW file library: the entity records (see JWWSystemServices.cs for the file).
// Each record is one line: the type name, then the fields that the type and its bases declare, in order.
using System;
using System.Collections.Generic;
using System.IO;

using Point = ValleLia.Math.Point;

/// <summary>What every record has: pen, line type, width, layer group and layer.</summary>
public class JWWEntity
{
	public int PenColor;
	public int PenStyle;
	public int PenWidth;
	public int GLayerID;
	public int LayerID;
	public int PropertyID;

	/// <summary>The record's type name, as the file writes it.</summary>
	public string typeName
	{
		get { return GetType().Name; }
	}

	internal static JWWEntity Create(string typeName)
	{
		switch (typeName)
		{
			case "JWWLine": return new JWWLine();
			case "JWWArc": return new JWWArc();
			case "JWWPoint": return new JWWPoint();
			case "JWWText": return new JWWText();
			case "JWWSolid": return new JWWSolid();
			case "JWWCircleSolid": return new JWWCircleSolid();
			case "JWWCirRingSolid": return new JWWCirRingSolid();
			case "JWWEllRingSolid": return new JWWEllRingSolid();
			case "JWWCirEdgeSolid": return new JWWCirEdgeSolid();
			case "JWWBlock": return new JWWBlock();
		}
		return null;
	}

	internal virtual void Write(TextWriter w)
	{
		List<object> fields = new List<object>();
		fields.Add(typeName);
		Put(fields);
		JWWSystemServices.Line(w, fields.ToArray());
	}

	internal void Read(string[] fields)
	{
		Get(fields, 1);
	}

	protected virtual void Put(List<object> f)
	{
		f.Add(PenColor); f.Add(PenStyle); f.Add(PenWidth); f.Add(GLayerID); f.Add(LayerID); f.Add(PropertyID);
	}

	/// <summary>Reads the fields Put wrote from index i on; returns the index after them.</summary>
	protected virtual int Get(string[] f, int i)
	{
		PenColor = JWWSystemServices.Int(f[i++]); PenStyle = JWWSystemServices.Int(f[i++]); PenWidth = JWWSystemServices.Int(f[i++]);
		GLayerID = JWWSystemServices.Int(f[i++]); LayerID = JWWSystemServices.Int(f[i++]); PropertyID = JWWSystemServices.Int(f[i++]);
		return i;
	}
}

public class JWWLine : JWWEntity
{
	public Point StartPoint;
	public Point EndPoint;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(StartPoint); f.Add(EndPoint);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		StartPoint = JWWSystemServices.Pt(f[i++]); EndPoint = JWWSystemServices.Pt(f[i++]);
		return i;
	}
}

/// <summary>
/// A circle, arc, ellipse or elliptic arc: angles in radians, counter-clockwise; obliqueAngle turns the
/// major axis, radiusRatio is minor over major radius; CircleFlag 1 marks a whole circle.
/// </summary>
public class JWWArc : JWWEntity
{
	public Point CenterPoint;
	public double Radius;
	public double StartAngle;
	public double SweepAngle;
	public double obliqueAngle;
	public double radiusRatio = 1;
	public int CircleFlag;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(CenterPoint); f.Add(Radius); f.Add(StartAngle); f.Add(SweepAngle); f.Add(obliqueAngle); f.Add(radiusRatio); f.Add(CircleFlag);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		CenterPoint = JWWSystemServices.Pt(f[i++]); Radius = JWWSystemServices.Dbl(f[i++]);
		StartAngle = JWWSystemServices.Dbl(f[i++]); SweepAngle = JWWSystemServices.Dbl(f[i++]);
		obliqueAngle = JWWSystemServices.Dbl(f[i++]); radiusRatio = JWWSystemServices.Dbl(f[i++]);
		CircleFlag = JWWSystemServices.Int(f[i++]);
		return i;
	}
}

public class JWWPoint : JWWEntity
{
	public Point PositionPoint;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(PositionPoint);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		PositionPoint = JWWSystemServices.Pt(f[i++]);
		return i;
	}
}

/// <summary>
/// One line of text from StartPoint to EndPoint: Width and Height of a character, Angle in degrees,
/// BaseSit the base position 1 to 9 (1 lower left, 5 middle centre, 9 upper right).
/// </summary>
public class JWWText : JWWEntity
{
	public Point StartPoint;
	public Point EndPoint;
	public string String = "";
	public string FontName = "";
	public double Width;
	public double Height;
	public double Angle;
	public int BaseSit;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(StartPoint); f.Add(EndPoint); f.Add(Width); f.Add(Height); f.Add(Angle); f.Add(BaseSit); f.Add(FontName); f.Add(String);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		StartPoint = JWWSystemServices.Pt(f[i++]); EndPoint = JWWSystemServices.Pt(f[i++]);
		Width = JWWSystemServices.Dbl(f[i++]); Height = JWWSystemServices.Dbl(f[i++]); Angle = JWWSystemServices.Dbl(f[i++]);
		BaseSit = JWWSystemServices.Int(f[i++]); FontName = f[i++]; String = f[i++];
		return i;
	}
}

/// <summary>A filled quadrilateral StartPoint, EndPoint, Point2, Point3; Color as R + G*256 + B*65536.</summary>
public class JWWSolid : JWWEntity
{
	public Point StartPoint;
	public Point EndPoint;
	public Point Point2;
	public Point Point3;
	public int Color;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(StartPoint); f.Add(EndPoint); f.Add(Point2); f.Add(Point3); f.Add(Color);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		StartPoint = JWWSystemServices.Pt(f[i++]); EndPoint = JWWSystemServices.Pt(f[i++]);
		Point2 = JWWSystemServices.Pt(f[i++]); Point3 = JWWSystemServices.Pt(f[i++]); Color = JWWSystemServices.Int(f[i++]);
		return i;
	}
}

/// <summary>A filled circle or ellipse (or its sector), shaped as JWWArc; Color as in JWWSolid.</summary>
public class JWWCircleSolid : JWWArc
{
	public int Color;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(Color);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		Color = JWWSystemServices.Int(f[i++]);
		return i;
	}
}

/// <summary>A filled ring between Radius and InnerRadius.</summary>
public class JWWCirRingSolid : JWWCircleSolid
{
	public double InnerRadius;

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(InnerRadius);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		InnerRadius = JWWSystemServices.Dbl(f[i++]);
		return i;
	}
}

/// <summary>A filled elliptic ring.</summary>
public class JWWEllRingSolid : JWWCirRingSolid
{
}

/// <summary>A filled segment between an arc and its chord.</summary>
public class JWWCirEdgeSolid : JWWCircleSolid
{
}

/// <summary>
/// A block placed at DataPoint, its entities scaled by ScaleX and ScaleY and turned by Angle
/// (radians); Name is the block's name.
/// </summary>
public class JWWBlock : JWWEntity
{
	public Point DataPoint;
	public double ScaleX = 1;
	public double ScaleY = 1;
	public double Angle;
	public string Name = "";
	public List<JWWEntity> Entities = new List<JWWEntity>();

	internal override void Write(TextWriter w)
	{
		base.Write(w);
		foreach (JWWEntity entity in Entities)
			entity.Write(w);
		JWWSystemServices.Line(w, "END");
	}

	protected override void Put(List<object> f)
	{
		base.Put(f);
		f.Add(DataPoint); f.Add(ScaleX); f.Add(ScaleY); f.Add(Angle); f.Add(Name);
	}

	protected override int Get(string[] f, int i)
	{
		i = base.Get(f, i);
		DataPoint = JWWSystemServices.Pt(f[i++]); ScaleX = JWWSystemServices.Dbl(f[i++]); ScaleY = JWWSystemServices.Dbl(f[i++]);
		Angle = JWWSystemServices.Dbl(f[i++]); Name = f[i++];
		return i;
	}
}
