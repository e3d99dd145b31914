/*
 * Holds the per-viewport placement data of one symbol subscript text of a facility entity: offset,
 * normal and vector points plus size and magnification values, each keyed by viewport ID, together
 * with the text primitive. Rotate applies a matrix to the point maps. ScaleToPaper and
 * ScaleToModel convert offsets and sizes between model and paper units using a per-viewport factor
 * taken from the owning entity's symbol settings. Copy deep-copies another item. Read and Write
 * store each map as a count followed by numbered ID/value pairs, while ReadOldVersion loads the
 * same maps from a flat key layout. Any of the maps may be null, and both readers leave a map null
 * when its count is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms;

namespace ValleLia.Entities.Facility
{
	public abstract partial class FacilityEntity
	{
		private partial class SymbolSubScriptItem
		{
			/// <summary>
			/// Multiplies each stored point by the matrix and swaps in rebuilt dictionaries.
			/// Offsets are always rotated when present, but normals and vectors are rotated only
			/// when the primitive is not a Normal-type text.
			/// </summary>
			public void Rotate(Matrix matrix)
			{
				if (Offsets != null)
				{
					// Filling a new dictionary avoids writing into the dictionary whose keys are
					// being enumerated; the finished dictionary then replaces the field.
					var offsets = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in Offsets.Keys)
					{
						var p = Offsets[viewportID] * matrix;
						offsets[viewportID] = p;
					}
					Offsets = offsets;
				}
				var primitive = this.Primitive;
				// For Normal-type text this early return leaves Normals and Vectors in their old
				// orientation, so the text direction does not turn with the entity while its
				// offset position still does.
				if (primitive is Primitives.Text text && text.TypeOfText == Primitives.Text.DrawingType.Normal)
				{
					return;
				}
				if (Normals != null)
				{
					var normals = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in Normals.Keys)
					{
						var p = Normals[viewportID] * matrix;
						normals[viewportID] = p;
					}
					Normals = normals;
				}
				if (Vectors != null)
				{
					var vectors = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in Vectors.Keys)
					{
						var p = Vectors[viewportID] * matrix;
						vectors[viewportID] = p;
					}
					Vectors = vectors;
				}
			}


			/// <summary>
			/// Converts each viewport's offset and size from model units to paper units by dividing
			/// by the symbol factor s and multiplying by the viewport's TransformScale.
			/// Magnifications, normals and vectors are left unchanged. ScaleToModel applies the
			/// exact inverse.
			/// </summary>
			public void ScaleToPaper(FacilityEntity fEntity)
			{
				if (Offsets != null)
				{
					var offsets = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in Offsets.Keys)
					{
						var viewport = fEntity.Database.Viewports[viewportID];
						// A viewport ID that no longer resolves is skipped, and because the result
						// is a fresh dictionary, that entry is dropped from Offsets rather than
						// carried over unscaled.
						if (viewport == null)
						{
							continue;
						}
						// sc is the view scale denominator; for example, a TransformScale of 0.01
						// gives sc = 100.
						var sc = 1 / viewport.TransformScale;
						string key = fEntity.GetSymbolScaleKey();
						var singleLineSetting = fEntity.SingleLineSetting.get_PurposeSymbolSize(key);

						var s = singleLineSetting.GetSymbolSize(sc);
						// An entity that implements IUseSymbolRatioByViewScale replaces the
						// single-line symbol size with its own ratio for the same scale, so s
						// comes from only one of the two sources.
						if (fEntity is IUseSymbolRatioByViewScale u)
						{
							s = u.SymbolRatioByViewScale.GetSymbolRatio(sc);
						}
						// Example: offset (10, 20), s = 2 and TransformScale = 0.01 give (10, 20)
						// / 2 * 0.01 = (0.05, 0.1).
						var p = Offsets[viewportID] / s * viewport.TransformScale;
						offsets[viewportID] = p;
					}
					Offsets = offsets;
				}
				if (Sizes != null)
				{
					var sizes = new Dictionary<uint, double>();
					foreach (var viewportID in Sizes.Keys)
					{
						var viewport = fEntity.Database.Viewports[viewportID];
						if (viewport == null)
						{
							continue;
						}
						var sc = 1 / viewport.TransformScale;
						string key = fEntity.GetSymbolScaleKey();
						var singleLineSetting = fEntity.SingleLineSetting.get_PurposeSymbolSize(key);

						var s = singleLineSetting.GetSymbolSize(sc);
						if (fEntity is IUseSymbolRatioByViewScale u)
						{
							s = u.SymbolRatioByViewScale.GetSymbolRatio(sc);
						}
						// Sizes use the same factor as offsets, so a size of 4 with s = 2 and
						// TransformScale = 0.01 becomes 0.02.
						var ts = Sizes[viewportID] / s;
						sizes[viewportID] = viewport.TransformScale * ts;
					}
					Sizes = sizes;
				}
			}

			/// <summary>
			/// Inverse of ScaleToPaper: it multiplies by s and divides by TransformScale. A round
			/// trip restores the values only if the symbol setting and viewport scale have not
			/// changed in between. Unresolved viewports are dropped here as well.
			/// </summary>
			public void  ScaleToModel(FacilityEntity fEntity)
			{
				if (Offsets != null)
				{
					var offsets = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in Offsets.Keys)
					{
						var viewport = fEntity.Database.Viewports[viewportID];
						if (viewport == null)
						{
							continue;
						}
						var sc = 1 / viewport.TransformScale;
						string key = fEntity.GetSymbolScaleKey();
						var singleLineSetting = fEntity.SingleLineSetting.get_PurposeSymbolSize(key);

						var s = singleLineSetting.GetSymbolSize(sc);
						if (fEntity is IUseSymbolRatioByViewScale u)
						{
							s = u.SymbolRatioByViewScale.GetSymbolRatio(sc);
						}
						// Example: (0.05, 0.1) * 2 / 0.01 = (10, 20), which undoes the
						// ScaleToPaper example.
						var p = Offsets[viewportID] * s / viewport.TransformScale;
						offsets[viewportID] = p;
					}
					Offsets = offsets;
				}
				if (Sizes != null)
				{
					var sizes = new Dictionary<uint, double>();
					foreach (var viewportID in Sizes.Keys)
					{
						var viewport = fEntity.Database.Viewports[viewportID];
						if (viewport == null)
						{
							continue;
						}
						var sc = 1 / viewport.TransformScale;
						string key = fEntity.GetSymbolScaleKey();
						var singleLineSetting = fEntity.SingleLineSetting.get_PurposeSymbolSize(key);

						var s = singleLineSetting.GetSymbolSize(sc);
						if (fEntity is IUseSymbolRatioByViewScale u)
						{
							s = u.SymbolRatioByViewScale.GetSymbolRatio(sc);
						}
						var ts = Sizes[viewportID] * s;
						sizes[viewportID] = ts / viewport.TransformScale;
					}
					Sizes = sizes;
				}
			}

			/// <summary>
			/// Makes this item a copy of source: the primitive is cloned, and each map is rebuilt
			/// entry by entry, so the two items never share a dictionary. A null map in source
			/// stays null here.
			/// </summary>
			public void Copy(SymbolSubScriptItem source)
			{
				// Expects source to have a primitive, since Clone is called on it directly. The
				// clone is cast to a text primitive.
				primitive = (Primitives.Text)source.primitive.Clone();

				Offsets = null;
				if (source.Offsets != null)
				{
					Offsets = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in source.Offsets.Keys)
					{
						ValleLia.Math.Point p = source.Offsets[viewportID];
						Offsets[viewportID] = p;
					}
				}
				Normals = null;
				if (source.Normals != null)
				{
					Normals = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in source.Normals.Keys)
					{
						ValleLia.Math.Point p = source.Normals[viewportID];
						Normals[viewportID] = p;
					}
				}
				Vectors = null;
				if (source.Vectors != null)
				{
					Vectors = new Dictionary<uint, ValleLia.Math.Point>();
					foreach (var viewportID in source.Vectors.Keys)
					{
						ValleLia.Math.Point p = source.Vectors[viewportID];
						Vectors[viewportID] = p;
					}
				}
				Sizes = null;
				if (source.Sizes != null)
				{
					Sizes = new Dictionary<uint, double>();
					foreach (var viewportID in source.Sizes.Keys)
					{
						Sizes[viewportID] = source.Sizes[viewportID];
					}
				}
				Magnifications = null;
				if (source.Magnifications != null)
				{
					Magnifications = new Dictionary<uint, double>();
					foreach (var viewportID in source.Magnifications.Keys)
					{
						Magnifications[viewportID] = source.Magnifications[viewportID];
					}
				}
			}

			/// <summary>
			/// Loads the maps from the flat "SymbolReplacementText…" keys, which carry no
			/// per-symbol prefix, into a fresh text primitive. Each map is stored as a count
			/// followed by pairs numbered 0 to count - 1.
			/// </summary>
			public void ReadOldVersion(DictionaryReader reader)
			{
				string text = null;
				primitive = new Primitives.Text();

				text = null;
				reader.ReadString("SymbolReplacementText", ref text);
				// The primitive keeps its default text when the stored string is null or empty.
				if (!string.IsNullOrEmpty(text))
				{
					this.Text = (text);
				}
				int offsetsCount = 0;
				reader.ReadInt32("SymbolReplacementTextOffsetsCount", ref offsetsCount);
				// A count of zero or less yields a null map rather than an empty one, matching the
				// Write side's treatment of null.
				if (offsetsCount > 0)
				{
					Offsets = new Dictionary<uint, Point>();
					for (int offsetsCounter = 0; offsetsCounter < offsetsCount; offsetsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID("SymbolReplacementTextOffsetID." + offsetsCounter, ref viewportID);
						reader.ReadPoint("SymbolReplacementTextOffset." + offsetsCounter, ref pt);
						// Entries are keyed by viewport ID, so a repeated ID overwrites the
						// earlier one and the map can end up smaller than the stored count.
						Offsets[viewportID] = pt;
					}
				}
				else
				{
					Offsets = null;
				}
				int normalsCount = 0;
				reader.ReadInt32("SymbolReplacementTextNormalsCount", ref normalsCount);
				if (normalsCount > 0)
				{
					Normals = new Dictionary<uint, Point>();
					for (int normalsCounter = 0; normalsCounter < normalsCount; normalsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID("SymbolReplacementTextNormalID." + normalsCounter, ref viewportID);
						reader.ReadPoint("SymbolReplacementTextNormal." + normalsCounter, ref pt);
						Normals[viewportID] = pt;
					}
				}
				else
				{
					Normals = null;
				}

				int vectorsCount = 0;
				reader.ReadInt32("SymbolReplacementTextVectorsCount", ref vectorsCount);
				if (vectorsCount > 0)
				{
					Vectors = new Dictionary<uint, Point>();
					for (int vectorsCounter = 0; vectorsCounter < vectorsCount; vectorsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID("SymbolReplacementTextVectorID." + vectorsCounter, ref viewportID);
						reader.ReadPoint("SymbolReplacementTextVector." + vectorsCounter, ref pt);
						Vectors[viewportID] = pt;
					}
				}
				else
				{
					Vectors = null;
				}

				int sizesCount = 0;
				reader.ReadInt32("SymbolReplacementTextSizesCount", ref sizesCount);
				if (sizesCount > 0)
				{
					Sizes = new Dictionary<uint, double>();
					for (int offsetsCounter = 0; offsetsCounter < sizesCount; offsetsCounter++)
					{
						UInt32 viewportID = 0;
						double size = 0;
						reader.ReadID("SymbolReplacementTextSizeID." + offsetsCounter, ref viewportID);
						reader.ReadDouble("SymbolReplacementTextSize." + offsetsCounter, ref size);
						Sizes[viewportID] = size;
					}
				}
				else
				{
					Sizes = null;
				}

				int ratiosCount = 0;
				reader.ReadInt32("SymbolReplacementTextMagnificationsCount", ref ratiosCount);
				if (ratiosCount > 0)
				{
					Magnifications = new Dictionary<uint, double>();
					for (int counter = 0; counter < ratiosCount; counter++)
					{
						UInt32 viewportID = 0;
						double r = 0;
						reader.ReadID("SymbolReplacementTextMagnificationID." + counter, ref viewportID);
						reader.ReadDouble("SymbolReplacementTextMagnification." + counter, ref r);
						Magnifications[viewportID] = r;
					}
				}
				else
				{
					Magnifications = null;
				}
			}

			/// <summary>
			/// Reverses Write for the symbol at symbolIndex. The primitive is always recreated and
			/// read, and each map is rebuilt from its count and numbered ID/value pairs.
			/// </summary>
			public void Read(DictionaryReader reader,int symbolIndex)
			{
				// For symbolIndex 2 the keys take the form "SymbolSubScript.2.OffsetsCount",
				// "SymbolSubScript.2.OffsetID.0", "SymbolSubScript.2.Offset.0" and so on.
				string prefix = "SymbolSubScript." + symbolIndex + ".";
				primitive = new Primitives.Text();
				primitive.Read(reader,prefix + "Primitive.");

				int offsetsCount = 0;
				reader.ReadInt32(prefix + "OffsetsCount", ref offsetsCount);
				if (offsetsCount > 0)
				{
					Offsets = new Dictionary<uint, Point>();
					for (int offsetsCounter = 0; offsetsCounter < (int)offsetsCount; offsetsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID(prefix + "OffsetID." + offsetsCounter, ref viewportID);
						reader.ReadPoint(prefix + "Offset." + offsetsCounter, ref pt);
						Offsets[viewportID] = pt;
					}
				}
				else
				{
					Offsets = null;
				}
				int normalsCount = 0;
				reader.ReadInt32(prefix + "NormalsCount", ref normalsCount);
				if (normalsCount > 0)
				{
					Normals = new Dictionary<uint, Point>();
					for (int normalsCounter = 0; normalsCounter < (int)normalsCount; normalsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID(prefix + "NormalID." + normalsCounter, ref viewportID);
						reader.ReadPoint(prefix + "Normal." + normalsCounter, ref pt);
						Normals[viewportID] = pt;
					}
				}
				else
				{
					Normals = null;
				}

				int vectorsCount = 0;
				reader.ReadInt32(prefix + "VectorsCount", ref vectorsCount);
				if (vectorsCount > 0)
				{
					Vectors = new Dictionary<uint, Point>();
					for (int vectorsCounter = 0; vectorsCounter < (int)vectorsCount; vectorsCounter++)
					{
						UInt32 viewportID = 0;
						ValleLia.Math.Point pt = ValleLia.Math.Point.Empty;
						reader.ReadID(prefix + "VectorID." + vectorsCounter, ref viewportID);
						reader.ReadPoint(prefix + "Vector." + vectorsCounter, ref pt);
						Vectors[viewportID] = pt;
					}
				}
				else
				{
					Vectors = null;
				}

				int sizesCount = 0;
				reader.ReadInt32(prefix + "SizesCount", ref sizesCount);
				if (sizesCount > 0)
				{
					Sizes = new Dictionary<uint, double>();
					for (int sizesCounter = 0; sizesCounter < (int)sizesCount; sizesCounter++)
					{
						UInt32 viewportID = 0;
						double size = 0;
						// Size entries are counted under "SizesCount" but stored under
						// "TextSizeID"/"TextSize", the same names Write uses for them.
						reader.ReadID(prefix + "TextSizeID." + sizesCounter, ref viewportID);
						reader.ReadDouble(prefix + "TextSize." + sizesCounter, ref size);
						Sizes[viewportID] = size;
					}
				}
				else
				{
					Sizes = null;
				}

				int ratiosCount = 0;
				reader.ReadInt32(prefix + "MagnificationsCount", ref ratiosCount);
				if (ratiosCount > 0)
				{
					Magnifications = new Dictionary<uint, double>();
					for (int ratiosCounter = 0; ratiosCounter < (int)ratiosCount; ratiosCounter++)
					{
						UInt32 viewportID = 0;
						double size = 0;
						reader.ReadID(prefix + "MagnificationID." + ratiosCounter, ref viewportID);
						reader.ReadDouble(prefix + "Magnification." + ratiosCounter, ref size);
						Magnifications[viewportID] = size;
					}
				}
				else
				{
					Magnifications = null;
				}
			}

			/// <summary>
			/// Writes the primitive and each map under the same prefix scheme Read expects. Pair
			/// numbers follow dictionary enumeration order, which does not matter because Read keys
			/// entries by the stored viewport ID.
			/// </summary>
			public void Write(DictionaryWriter writer, int symbolIndex)
			{
				string prefix = "SymbolSubScript." + symbolIndex + ".";
				var primitive = this.Primitive;
				// A null primitive is simply not written, and the counts that follow are still
				// written.
				if (primitive != null)
				{
					primitive.Write(writer, prefix + "Primitive.");
				}
				var offsets = this.Offsets;
				if (offsets != null)
				{
					// An empty but non-null map writes a count of 0, so after Read it comes back
					// as null.
					writer.WriteInt32(prefix + "OffsetsCount", offsets.Count);
					int offsetsCounter = 0;
					foreach (var viewportID in this.Offsets.Keys)
					{
						writer.WriteID(prefix + "OffsetID." + offsetsCounter, viewportID);
						ValleLia.Math.Point p = this.Offsets[viewportID];
						writer.WritePoint(prefix + "Offset." + offsetsCounter, p);
						offsetsCounter++;
					}
				}
				else
				{
					writer.WriteInt32(prefix + "OffsetsCount", 0);
				}
				var normals = this.Normals;
				if (normals != null)
				{
					writer.WriteInt32(prefix + "NormalsCount", normals.Count);
					int normalsCounter = 0;
					foreach (var viewportID in this.Normals.Keys)
					{
						writer.WriteID(prefix + "NormalID." + normalsCounter, viewportID);
						ValleLia.Math.Point p = this.Normals[viewportID];
						writer.WritePoint(prefix + "Normal." + normalsCounter, p);
						normalsCounter++;
					}
				}
				else
				{
					writer.WriteInt32(prefix + "NormalsCount", 0);
				}
				var vectors = Vectors;
				if (vectors != null)
				{
					writer.WriteInt32(prefix + "VectorsCount", vectors.Count);
					int vectorsCounter = 0;
					foreach (var viewportID in this.Vectors.Keys)
					{
						writer.WriteID(prefix + "VectorID." + vectorsCounter, viewportID);
						ValleLia.Math.Point p = this.Vectors[viewportID];
						writer.WritePoint(prefix + "Vector." + vectorsCounter, p);
						vectorsCounter++;
					}
				}
				else
				{
					writer.WriteInt32(prefix + "VectorsCount", 0);
				}
				var sizes = Sizes;
				if (sizes != null)
				{
					writer.WriteInt32(prefix + "SizesCount", sizes.Count);
					int sizeCounter = 0;
					foreach (var viewportID in this.Sizes.Keys)
					{
						writer.WriteID(prefix + "TextSizeID." + sizeCounter, viewportID);
						writer.WriteDouble(prefix + "TextSize." + sizeCounter, Sizes[viewportID]);
						sizeCounter++;
					}
				}
				else
				{
					writer.WriteInt32(prefix + "TextSizesCount", 0);
				}
				var magnifications = this.Magnifications;
				if (magnifications != null)
				{
					writer.WriteInt32(prefix + "MagnificationsCount", magnifications.Count);
					int ratioCounter = 0;
					foreach (var viewportID in Magnifications.Keys)
					{
						writer.WriteID(prefix + "MagnificationID." + ratioCounter, viewportID);
						writer.WriteDouble(prefix + "Magnification." + ratioCounter, Magnifications[viewportID]);
						ratioCounter++;
					}
				}
				else
				{
					writer.WriteInt32(prefix + "MagnificationsCount", 0);
				}
			}
		}

	}
}
