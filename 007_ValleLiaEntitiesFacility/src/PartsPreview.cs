/*
 * Builds the preview drawing for a parts item. All of the item's primitives are drawn first in pen
 * color 1. The entity's own primitives are then drawn over them, colored by type, except those
 * whose key prefixes previewKey. Those are drawn in color 10 and marked with a red-green-blue axis
 * triad at their bounding box. Both passes set NoneHidePart on each primitive before drawing it.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;

namespace ValleLia.Entities.Facility
{

    [Serializable]
    public partial class PartsPreview : FacilityEntity
    {

		/// <summary>
		/// When non-empty, marks as selected every primitive of this entity whose key is a prefix
		/// of this string.
		/// </summary>
		public string previewKey;

        public PartsPreview() : base()
        {
        }

        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);

            if (drawEntity == null)
            {
                return null;
            }

            //部品プレビューの場合は、全ての部品を表示する
            Primitive prim;
            PartsItem partitem = this.GetPartsItem();
            // With no parts item, null is returned and the basic draw entity already built is
            // dropped.
            if (partitem == null){
                return null;
            }
            ValleLia.Primitives.Primitives parts = partitem.GetPrimitives(Part.ViewMaskFlags.AllShow);
            if (parts != null){
                foreach (string key in parts.Keys){
                    prim = parts[key];
                    // Every primitive of the item gets the same pen color 1, regardless of type.
                    prim.SetPenColor((System.Int16)1);
                    prim.NoneHidePart = true;
                    prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }

			//部品の描画
			ValleLia.Primitives.Primitives primitives = base.GetPrimitives(drawingSurface);
			if (primitives != null){
				foreach (string key in primitives.Keys){
					// Keys starting with this prefix are skipped entirely, neither colored nor
					// drawn.
					if (key.StartsWith("ChainedItemPoint")){
						continue;
					}

					bool bSelect = false;
					prim = primitives[key];
					// The test is previewKey.StartsWith(key), so previewKey "Arc12" selects both
					// "Arc1" and "Arc12".
					if (!string.IsNullOrEmpty(this.previewKey) && (previewKey.StartsWith(key))){
	                    prim.SetPenColor((System.Int16)10);
						bSelect = true;
					}
					else{
						Type type = prim.GetType();
						// Exact type comparison, so a subclass of any listed type falls through to
						// color 250.
						if (type == typeof(ValleLia.Primitives.Line) ||
							type == typeof(ValleLia.Primitives.Arc) ||
							type == typeof(ValleLia.Primitives.Circle) ||
							type == typeof(ValleLia.Primitives.Rectangle) ||
							type == typeof(ValleLia.Primitives.Spline) ||
							type == typeof(ValleLia.Primitives.Polyline) ||
							type == typeof(ValleLia.Primitives.Ellipse) ||
							type == typeof(ValleLia.Primitives.EllipseArc)){

							prim.SetPenColor((System.Int16)161);
						}
						else{
							prim.SetPenColor((System.Int16)250);
						}
					}

					prim.NoneHidePart = true;
                    prim.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
					if (bSelect){
						// The axis is added after the primitive so it is drawn on top of it.
						DrawAxis(prim, drawEntity, drawingSurface);
					}
				}
			}

             return drawEntity;
        }

        public override DbEntity Clone()
        {
            PartsPreview sourceEntity = new PartsPreview();
            sourceEntity.Copy(this);
            return sourceEntity;
        }

        /// <summary>
        /// 選択されたプリミティブの軸(幅・高さ・奥行きの方向)を、その外形の中心に描く。
        /// </summary>
        private void DrawAxis(Primitive prim, DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            Box box = prim.GetBoundingBox();
            XYZAxis axis = new XYZAxis();
            // The origin is the box centre pushed half the depth along the box normal; a depth of
            // 20 puts it 10 units out from the centre.
            axis.BasePoint = box.Center + box.Normal * (box.Depth * 0.5);
            axis.XVector = box.Vector;
            axis.YVector = box.YVector;
            axis.ZVector = box.Normal;
            // Fixed 30-unit arms, regardless of the primitive's size.
            axis.Length = 30.0f;
            axis.AxisColorX = System.Drawing.Color.Red;
            axis.AxisColorY = System.Drawing.Color.Green;
            axis.AxisColorZ = System.Drawing.Color.Blue;
            axis.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
        }
    }
}
