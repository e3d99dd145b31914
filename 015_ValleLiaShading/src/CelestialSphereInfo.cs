/*
 * Holds a celestial sphere image with its azimuth, two slopes, rotate pitch and file extension. It
 * can write the image to a temporary file and save or restore itself through a keyed dictionary
 * reader and writer. Every entry key is the caller's prefix plus the field name. Read restores the
 * other fields only when the image entry comes back as a Bitmap. Write writes them only for a
 * non-null image, so the two stay symmetric. Equals and Clone treat the Bitmap by reference, so a
 * clone shares the same image instance with its source.
 */
using System;
using System.Drawing;

using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Shading
{
[Serializable]
public class
  CelestialSphereInfo
{
    /// <summary>
    /// 天球画像。
    /// </summary>
    public Bitmap
      CelestialSphereImage;

    public double
      Azimuth;

    public double
      SlopeFrontBack;

    public double
      SlopeLeftRight;

    public string
      Extension;

    public double
      RotatePitch;

    public CelestialSphereInfo()
    {
      // RotatePitch starts at 0.1 when nothing is read, while the other doubles start at 0.
      RotatePitch = 0.1;
    }

    /// <summary>
    /// 天球画像ファイルを作成。
    /// </summary>
		/// <returns>作成された天球画像ファイルのファイルパス。天球画像が読み込まれていないときは空文字。</returns>
		public string CreateImageTmpFile()
    {
      // Callers detect "no image" by an empty path rather than null.
      string filePath =
        "";
      if (CelestialSphereImage !=
          null)
      {
        // Only the temporary file name depends on Extension; no image format is passed to Save.
        filePath =
          Application.Temporary.CreateFileName(
            Extension
          );
				CelestialSphereImage.Save(
          filePath);
      }

      return
        filePath;
    }

    public bool
      Read(
        DictionaryReader reader,
        string key)
    {
      object
        obj =
          null;
      // Keys are plain concatenations: a prefix "Sky." reads the entry "Sky.CelestialSphereImage".
      reader
        .ReadObject(
          key +
          "CelestialSphereImage",
          ref obj
        );
      Bitmap
        image =
          obj as Bitmap;
      // When the entry is missing or not a Bitmap, every field keeps its current value and the
      // method returns false.
      if (image !=
          null)
      {
        CelestialSphereImage =
          image;
        reader
          .ReadDouble(
            key +
            "Azimuth",
            ref
              Azimuth
          );
        reader
          .ReadDouble(
            key +
            "SlopeFrontBack",
            ref
              SlopeFrontBack
          );
        reader
          .ReadDouble(
            key +
            "SlopeLeftRight",
            ref
              SlopeLeftRight
          );
        reader
          .ReadString(
            key +
            "Extension",
            ref
              Extension
          );
        reader
          .ReadDouble(
            key +
            "RotatePitch",
            ref
              RotatePitch
          );
        return true;
      }

      return false;
    }

    public void Write(
      DictionaryWriter writer,
      string key)
    {
      var
        obj =
          CelestialSphereImage
        ;
      // The image entry is written even when null; the numeric and string entries follow only for
      // a non-null image, matching what Read expects.
      writer
        .WriteObject(
          key +
          "CelestialSphereImage",
          obj
        );
      if (CelestialSphereImage !=
          null)
      {
        var
          obj3 =
            Azimuth
          ;
        writer
          .WriteDouble(
            key +
            "Azimuth",
            obj3
          );
        var
          obj2 =
            SlopeFrontBack
          ;
        writer
          .WriteDouble(
            key +
            "SlopeFrontBack",
            obj2
          );
        var
          obj1 =
            SlopeLeftRight
          ;
        writer
          .WriteDouble(
            key +
            "SlopeLeftRight",
            obj1
          );
        var
          obj0 =
            Extension
          ;
        writer
          .WriteString(
            key +
            "Extension",
            obj0
          );
        var
          obj4 =
            RotatePitch
          ;
        writer
          .WriteDouble(
            key +
            "RotatePitch",
            obj4
          );
      }
    }

    /// <summary>
    /// The info argument must be non-null because its fields are read directly; this overload does
    /// not override object.Equals.
    /// </summary>
    public bool
      Equals(CelestialSphereInfo info)
    {
      // This is a reference comparison, so two separate Bitmaps with identical pixels compare
      // unequal, while a Clone still compares equal.
      if (CelestialSphereImage !=
          info
            .CelestialSphereImage)
      {
        return
          false;
      }

      // Doubles are compared with Calc.IsNearValue rather than exact equality.
      if (!Calc.IsNearValue(
        Azimuth,
        info.Azimuth))
      {
        return
          false;
      }

      if (!Calc.IsNearValue(
        SlopeFrontBack,
        info
          .SlopeFrontBack))
      {
        return
          false;
      }

      if (!Calc.IsNearValue(
        SlopeLeftRight,
        info
          .SlopeLeftRight))
      {
        return
          false;
      }

      if (Extension !=
          info.Extension)
      {
        return
          false;
      }

      if (!Calc.IsNearValue(
        RotatePitch,
        info
          .RotatePitch))
      {
        return
          false;
      }

      return
        true;
    }

    public CelestialSphereInfo
      Clone()
    {
      CelestialSphereInfo
        clone =
          new
            CelestialSphereInfo();
      // Only the reference is copied, so the clone and the source hold the same Bitmap object.
      clone
        .CelestialSphereImage =
        CelestialSphereImage;
      clone.Azimuth =
        Azimuth;
      clone.SlopeFrontBack =
        SlopeFrontBack;
      clone.SlopeLeftRight =
        SlopeLeftRight;
      clone.Extension =
        Extension;
      clone.RotatePitch =
        RotatePitch;
      return
        clone;
    }
  }
}
