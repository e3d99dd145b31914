/*
 * Extends the entity with clipping, export, pen, IFC and zone logic, each feature reading the
 * viewport, layer and database it belongs to. The three clip methods (arc, bend, polyface) share
 * one pattern: start from the unclipped geometry, apply the external base viewport's clip box for
 * external entities, then the viewport's own clip box, and report each cut through its own flag.
 * The pen getters merge the entity's own values, its layer's values and the layer's print design
 * for the given surface, where a value of zero or less counts as unset. The IFC and zone members
 * store and hand out separate instances, calling Backup before any change. The zone queries test
 * ranges against diagonal points and collect boundary lines from overlapping zone entities.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities
{
	/// <summary>
	/// エンティティ
	/// </summary>
	public abstract partial class Entity : DbEntity
	{
        /// <summary>
        /// 円弧のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipArcResultList GetClipArcResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arc, IDrawingSurface drawingSurface, bool clip, ref bool clipped, ref bool clippedOfExternalBaseViewport)
        {
            // The list starts as the whole arc. Each clip below takes the current list and returns
            // a new one, so when both the base clip and the own clip apply, the second works on
            // the output of the first.
            var results = new ViewportClipBox.ClipArcResultList(arc);
            // Both flags are reset so a caller's earlier values never carry over; after this they
            // change only through the ref arguments of the ClipArc calls below.
            clipped = false;
            clippedOfExternalBaseViewport = false;
            // A null surface, or any surface that is not a viewport, gets the unclipped arc back
            // with both flags false.
            if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
            {
                var viewport = (Viewport)drawingSurface;

                //外部エンティティの場合
                if (IsExternal == true)
                {
                    //オリジナルのクリップ形状
                    Viewport externalBase = viewport.ExternalBaseViewport;
                    // The base clip applies only when an external base viewport exists and has a
                    // clip; for a non-external entity this whole block is skipped.
                    if (externalBase != null && externalBase.Clip != null)
                    {
                        // A private viewport is clipped only when the clip targets all entities; a
                        // non-private viewport is clipped whatever TargetAll says.
                        if (viewport.ExternalBaseViewport.Clip.TargetAll == true || isPrivateViewport == false)
                        {
                            if (viewport.ExternalBaseViewport.ClipBox != null)
                            {
                                //対象なら
                                if (viewport.ExternalBaseViewport.ShowEntityIDs == null || viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID) == false)
                                {
                                    // ShowEntityIDs lists entities exempt from this clip, and a
                                    // null list exempts none. IsCut is read from the base
                                    // viewport's clip, and the outcome goes to
                                    // clippedOfExternalBaseViewport, not clipped, which lets a
                                    // caller tell which viewport cut the arc.
                                    results = viewport.ExternalBaseViewport.ClipBox.ClipArc(results, externalBase.Clip.IsCut(cutType), ref clippedOfExternalBaseViewport);
                                }
                            }
                        }
                    }
                }
                //自身のクリップ形状
                if (clip == true && viewport.Clip != null)
                {
                    // When clip is false the own clip is skipped, but an external entity may
                    // already have been cut by the base clip above.
                    if (viewport.Clip.TargetAll == true || isPrivateViewport == false)
                    {
                        if (viewport.ClipBox != null)
                        {
                            // Non-external entities are checked against ShowEntityIDs; external
                            // ones against ShowExternalEntityIDs, keyed by the pair (ExternalID,
                            // ID).
                            if (IsExternal == false)
                            {
                                //対象なら
                                if (viewport.ShowEntityIDs == null || viewport.ShowEntityIDs.Contains(ID) == false)
                                {
                                    results = viewport.ClipBox.ClipArc(results, viewport.Clip.IsCut(cutType), ref clipped);
                                }
                            }
                            else
                            {
                                //オリジナルのクリップ形状を使用しなければ
                                if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip == true)
                                {
                                    //変わった形状が対象なら
                                    if (viewport.Clip.TargetExternal == true)
                                    {
                                        //対象なら
                                        if (viewport.ShowExternalEntityIDs == null || viewport.ShowExternalEntityIDs.Contains(ExternalID, ID) == false)
                                        {
                                            // An external entity gets the own clip only when there
                                            // is no external base viewport or
                                            // ExternalBaseViewportUseOriginalClip is true, and the
                                            // clip targets external entities. Example: with a base
                                            // viewport present and UseOriginalClip false, only the
                                            // base clip runs and clipped stays false.
                                            results = viewport.ClipBox.ClipArc(results, viewport.Clip.IsCut(cutType), ref clipped);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // KeepAlive keeps this entity reachable until the result is returned.
                GC.KeepAlive(this);
                return results;
            }
            GC.KeepAlive(this);
            return results;
        }

        /// <summary>
        /// 円弧のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipArcResultList GetClipArcResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arc, IDrawingSurface drawingSurface, bool clip, ref bool clipped)
        {
            bool clippedOfExternalBaseViewport = false;
            // Overload that drops the base-viewport flag and reports only the own-clip result.
            return GetClipArcResult(cutType, isPrivateViewport, arc, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
        }

        /// <summary>
        /// 円弧のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipArcResultList GetClipArcResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arc, IDrawingSurface drawingSurface, bool clip)
        {
            bool clipped = false;
            bool clippedOfExternalBaseViewport = false;
            // Overload for callers that need neither flag; both are discarded.
            return GetClipArcResult(cutType, isPrivateViewport, arc, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
        }

		/// <summary>
		/// 屈曲線のクリップ結果を取得します。
		/// </summary>
		public ViewportClipBox.ClipBendResultList GetClipBendResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arcOfCenter, double depth, IDrawingSurface drawingSurface, bool clip, ref bool clipped, ref bool clippedOfExternalBaseViewport)
		{
			// Same flow as the arc version, but the starting list is built from the center arc and
			// the depth, and every step calls ClipBend.
			var results = new ViewportClipBox.ClipBendResultList(arcOfCenter, depth);
            clipped = false;
            clippedOfExternalBaseViewport = false;

			//ビューポートなら
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
			{
				var viewport = (Viewport)drawingSurface;

                //外部エンティティの場合
                if (IsExternal == true)
				{
					//オリジナルのクリップ形状
					Viewport externalBase = viewport.ExternalBaseViewport;
					if (externalBase != null && externalBase.Clip != null)
					{
						if (viewport.ExternalBaseViewport.Clip.TargetAll == true || isPrivateViewport == false)
						{
							if (viewport.ExternalBaseViewport.ClipBox != null)
							{
								//対象なら
								if (viewport.ExternalBaseViewport.ShowEntityIDs == null || viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID) == false)
								{
                                    // The cut from the external base viewport is reported through
                                    // clippedOfExternalBaseViewport.
                                    results = viewport.ExternalBaseViewport.ClipBox.ClipBend(results, externalBase.Clip.IsCut(cutType), ref clippedOfExternalBaseViewport);
								}
							}
						}
					}
				}
				//自身のクリップ形状
				if (clip == true && viewport.Clip != null)
				{
					if (viewport.Clip.TargetAll == true || isPrivateViewport == false)
					{
						if (viewport.ClipBox != null)
						{
							if (IsExternal == false)
							{
								//対象なら
								if (viewport.ShowEntityIDs == null || viewport.ShowEntityIDs.Contains(ID) == false)
								{
									// Own clip for a non-external entity, reported through
									// clipped.
									results = viewport.ClipBox.ClipBend(results, viewport.Clip.IsCut(cutType), ref clipped);
								}
							}
							else
							{
								//オリジナルのクリップ形状を使用しなければ
								if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip == true)
								{
									//変わった形状が対象なら
									if (viewport.Clip.TargetExternal == true)
									{
										//対象なら
										if (viewport.ShowExternalEntityIDs == null || viewport.ShowExternalEntityIDs.Contains(ExternalID, ID) == false)
										{
											// Own clip for an external entity, applied to the list
											// left by the base clip.
											results = viewport.ClipBox.ClipBend(results, viewport.Clip.IsCut(cutType), ref clipped);
										}
									}
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
				return results;
			}
			GC.KeepAlive(this);
			return results;
		}

        /// <summary>
        /// 屈曲線のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipBendResultList GetClipBendResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arcOfCenter, double depth, IDrawingSurface drawingSurface, bool clip, ref bool clipped)
        {
            bool clippedOfExternalBaseViewport = false;
            // Drops the base-viewport flag.
            return GetClipBendResult(cutType, isPrivateViewport, arcOfCenter, depth, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
        }

        /// <summary>
        /// 屈曲線のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipBendResultList GetClipBendResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Arc arcOfCenter, double depth, IDrawingSurface drawingSurface, bool clip)
		{
			bool clipped = false;
			bool clippedOfExternalBaseViewport = false;
			// Discards both flags.
			return GetClipBendResult(cutType, isPrivateViewport, arcOfCenter, depth, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
		}

		/// <summary>
		/// ポリフェイス線のクリップ結果を取得します。
		/// </summary>
		public ViewportClipBox.ClipPolyfaceResultList GetClipPolyfaceResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Polyface polyface, IDrawingSurface drawingSurface, bool clip, ref bool clipped, ref bool clippedOfExternalBaseViewport)
		{
			// Same flow again, starting from the whole polyface and calling ClipPolyface at every
			// step.
			var results = new ViewportClipBox.ClipPolyfaceResultList(polyface);
			clipped = false;
            clippedOfExternalBaseViewport = false;

			//ビューポートなら
			if (drawingSurface != null && drawingSurface.Type == DrawingSurfaceType.Viewport)
			{
				var viewport = (Viewport)drawingSurface;

				//外部エンティティの場合
				if (IsExternal == true)
				{
					//オリジナルのクリップ形状
					Viewport externalBase = viewport.ExternalBaseViewport;
					if (externalBase != null && externalBase.Clip != null)
					{
						if (viewport.ExternalBaseViewport.Clip.TargetAll == true || isPrivateViewport == false)
						{
							if (viewport.ExternalBaseViewport.ClipBox != null)
							{
								//対象なら
								if (viewport.ExternalBaseViewport.ShowEntityIDs == null || viewport.ExternalBaseViewport.ShowEntityIDs.Contains(ID) == false)
								{
									// The cut from the external base viewport is reported through
									// clippedOfExternalBaseViewport.
									results = viewport.ExternalBaseViewport.ClipBox.ClipPolyface(results, externalBase.Clip.IsCut(cutType), ref clippedOfExternalBaseViewport);
								}
							}
						}
					}
				}
				//自身のクリップ形状
				if (clip == true && viewport.Clip != null)
				{
					if (viewport.Clip.TargetAll == true || isPrivateViewport == false)
					{
						if (viewport.ClipBox != null)
						{
							if (IsExternal == false)
							{
								//対象なら
								if (viewport.ShowEntityIDs == null || viewport.ShowEntityIDs.Contains(ID) == false)
								{
									// Own clip for a non-external entity.
									results = viewport.ClipBox.ClipPolyface(results, viewport.Clip.IsCut(cutType), ref clipped);
								}
							}
							else
							{
								//オリジナルのクリップ形状を使用しなければ
								if (viewport.ExternalBaseViewport == null || viewport.ExternalBaseViewportUseOriginalClip == true)
								{
									//変わった形状が対象なら
									if (viewport.Clip.TargetExternal == true)
									{
										//対象なら
										if (viewport.ShowExternalEntityIDs == null || viewport.ShowExternalEntityIDs.Contains(ExternalID, ID) == false)
										{
											// Own clip for an external entity, applied to the list
											// left by the base clip.
											results = viewport.ClipBox.ClipPolyface(results, viewport.Clip.IsCut(cutType), ref clipped);
										}
									}
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
				return results;
			}
			GC.KeepAlive(this);
			return results;
		}

        /// <summary>
        /// ポリフェイス線のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipPolyfaceResultList GetClipPolyfaceResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Polyface polyface, IDrawingSurface drawingSurface, bool clip, ref bool clipped)
        {
            bool clippedOfExternalBaseViewport = false;
            // Drops the base-viewport flag.
            return GetClipPolyfaceResult(cutType, isPrivateViewport, polyface, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
        }

        /// <summary>
        /// ポリフェイス線のクリップ結果を取得します。
        /// </summary>
        public ViewportClipBox.ClipPolyfaceResultList GetClipPolyfaceResult(ViewportClip.CutTypes cutType, bool isPrivateViewport, Polyface polyface, IDrawingSurface drawingSurface, bool clip)
        {
            bool clipped = false;
            bool clippedOfExternalBaseViewport = false;
            // Discards both flags.
            return GetClipPolyfaceResult(cutType, isPrivateViewport, polyface, drawingSurface, clip, ref clipped, ref clippedOfExternalBaseViewport);
        }

        /// <summary>
        /// 印刷の可否を取得します。
        /// </summary>
        public bool IsEnableExport(IDrawingSurface drawingSurface)
		{
			//親ビューポートなら
			if (drawingSurface.Type == DrawingSurfaceType.ExternalBaseViewport)
			{
				//非表示にチェックされていて、表示をしていないなら
				if (IsShowClipHide(drawingSurface.BaseViewport) == true && IsClipHide(drawingSurface.BaseViewport) == true)
				{
					// For an ExternalBaseViewport surface, both checks use its BaseViewport: an
					// entity that is clip-hidden there, or not drawn there, is not exported.
					GC.KeepAlive(this);
					return false;
				}
				//描画しないなら
				if (IsDraw(drawingSurface.BaseViewport) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			else
			{
				// For other surfaces the clip-hide test applies only to a viewport, while IsDraw
				// is checked against the surface itself whatever its type.
				if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					var viewport = (Viewport)drawingSurface;
					//非表示にチェックされていて、表示をしていないなら
					if (IsShowClipHide(viewport) == true && IsClipHide(viewport) == true)
					{
						return false;
					}
				}
				//描画しないなら
				if (IsDraw(drawingSurface) == false)
				{
					return false;
				}
			}

            // Once the visibility checks pass, the entity must also pass CheckParameters and have
            // a base point that is not NaN; failing either returns false.
            if (!CheckParameters(null))
            {
                return false;
            }

			Point basePoint = BasePoint;
			if (basePoint.IsNaN() == true)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Reached only when every check above has passed.
			return true;
		}

		/// <summary>
		/// レイヤにあるペン色を取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>ペン色</returns>
		public short GetLayerPenColor(IDrawingSurface drawingSurface)
		{
			// Defaults to 1 when the entity's layer is not found; no print design is consulted in
			// that case.
			short penColor = 1;
			Layer layer = FindLayer(layerID);
			if (layer != null)
			{
				penColor = layer.PenColor;
				PrintDesignEx penDesign = new PrintDesignEx();
				uint layerid = layerID;
				// penDesign is filled for this layer and surface, then read below.
				Database.GetPrintDesign(layerid, drawingSurface, penDesign);
				short pc = penDesign.PenColor;
				// A print design value of zero or less is treated as unset and the layer's value
				// is kept. Example: layer color 5 with design 0 gives 5; with design 3 it gives 3.
				penColor = pc <= 0 ? penColor : pc;
			}
			GC.KeepAlive(this);
			return penColor;
		}

		/// <summary>
		/// レイヤにあるペン幅を取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>ペン幅</returns>
		public short GetLayerPenWidth(IDrawingSurface drawingSurface)
		{
			// Same rule as the layer pen color: 1 without a layer, otherwise the design's width if
			// positive, else the layer's.
			short penWidth = 1;
			Layer layer = FindLayer(layerID);
			if (layer != null)
			{
				penWidth = layer.PenWidth;
				PrintDesignEx penDesign = new PrintDesignEx();
				uint layerid = layerID;
				Database.GetPrintDesign(layerid, drawingSurface, penDesign);
				short pw = penDesign.PenWidth;
				penWidth = pw <= 0 ? penWidth : pw;
			}
			GC.KeepAlive(this);
			return penWidth;
		}

		/// <summary>
		/// レイヤにあるペンパターンを取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>ペンパターン</returns>
		public short GetLayerPenPattern(IDrawingSurface drawingSurface)
		{
			// Same layer-then-design rule for the pattern.
			short penPattern = 1;
			Layer layer = FindLayer(layerID);
			if (layer != null)
			{
				penPattern = layer.PenPattern;
				PrintDesignEx penDesign = new PrintDesignEx();
				uint layerid = layerID;
				Database.GetPrintDesign(layerid, drawingSurface, penDesign);
				short pp = penDesign.PenPattern;
				penPattern = pp <= 0 ? penPattern : pp;
			}
			GC.KeepAlive(this);
			return penPattern;
		}

		/// <summary>
		/// レイヤにある単独ペン幅を取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>ペン幅</returns>
		public short GetLayerSinglePenWidth(IDrawingSurface drawingSurface)
		{
			// Same rule, using the single pen width of the layer and of the design.
			short penWidth = 1;
			Layer layer = FindLayer(layerID);
			if (layer != null)
			{
				penWidth = layer.SinglePenWidth;
				PrintDesignEx penDesign = new PrintDesignEx();
				uint layerid = layerID;
				Database.GetPrintDesign(layerid, drawingSurface, penDesign);
				short pw = penDesign.SinglePenWidth;
				penWidth = pw <= 0 ? penWidth : pw;
			}
			GC.KeepAlive(this);
			return penWidth;
		}

		/// <summary>
		/// レイヤにある単独ペンパターンを取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>ペンパターン</returns>
		public short GetLayerSinglePenPattern(IDrawingSurface drawingSurface)
		{
			// Same rule, using the single pen pattern of the layer and of the design.
			short penPattern = 1;
			Layer layer = FindLayer(layerID);
			if (layer != null)
			{
				penPattern = layer.SinglePenPattern;
				PrintDesignEx penDesign = new PrintDesignEx();
				uint layerid = layerID;
				Database.GetPrintDesign(layerid, drawingSurface, penDesign);
				short pp = penDesign.SinglePenPattern;
				penPattern = pp <= 0 ? penPattern : pp;
			}
			GC.KeepAlive(this);
			return penPattern;
		}

		/// <summary>
		/// 表示ペン色を取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>表示ペン色</returns>
		public virtual short GetDisplayPenColor(IDrawingSurface drawingSurface)
		{
			// Priority, highest first: design override, the entity's own color, the design color,
			// the layer color. The first value above zero wins.
			Layer layer = FindLayer(layerID);
			if (layer == null)
			{
				// Without a layer, the entity's own color is returned as is, even when it is zero
				// or less.
				return PenColor;
			}
			PrintDesignEx penDesign = new PrintDesignEx();
			uint layerid = layerID;
			Database.GetPrintDesign(layerid, drawingSurface, penDesign);
			// A positive override wins even over the entity's own color.
			if (penDesign.OverridePenColor > 0)
			{
				GC.KeepAlive(this);
				return penDesign.OverridePenColor;
			}
			if (PenColor > 0)
			{
				return PenColor;
			}
			short pc = penDesign.PenColor;
			if (pc > 0)
			{
				return pc;
			}
			// Reached when everything above is zero or less. Example: override 0, entity 0, design
			// 0, layer 7 gives 7.
			return layer.PenColor;
		}

		/// <summary>
		/// 表示ペン幅を取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>表示ペン幅</returns>
		public virtual short GetDisplayPenWidth(IDrawingSurface drawingSurface)
		{
			// Same priority as the display color: override, entity width, design width, then layer
			// width.
			Layer layer = FindLayer(layerID);
			if (layer == null)
			{
				// Without a layer, the entity's width is returned even if it is unset.
				return PenWidth;
			}
			PrintDesignEx penDesign = new PrintDesignEx();
			uint layerid = layerID;
			Database.GetPrintDesign(layerid, drawingSurface, penDesign);
			if (penDesign.OverridePenWidth > 0)
			{
				GC.KeepAlive(this);
				return penDesign.OverridePenWidth;
			}
			if (PenWidth > 0)
			{
				return PenWidth;
			}
			short pw = penDesign.PenWidth;
			if (pw > 0)
			{
				return pw;
			}
			// Layer width is the last fallback, returned without a positive check.
			return layer.PenWidth;
		}

		/// <summary>
		/// 表示ペンパターンを取得します。
		/// </summary>
		/// <param name="drawingSurface">サーフェス</param>
		/// <returns>表示ペンパターン</returns>
		public virtual short GetDisplayPenPattern(IDrawingSurface drawingSurface)
		{
			// Same priority as the display color, applied to the pattern.
			Layer layer = FindLayer(layerID);
			if (layer == null)
			{
				return PenPattern;
			}
			PrintDesignEx penDesign = new PrintDesignEx();
			uint layerid = layerID;
			Database.GetPrintDesign(layerid, drawingSurface, penDesign);
			if (penDesign.OverridePenPattern > 0)
			{
				GC.KeepAlive(this);
				return penDesign.OverridePenPattern;
			}
			if (PenPattern > 0)
			{
				return PenPattern;
			}
			short pp = penDesign.PenPattern;
			if (pp > 0)
			{
				return pp;
			}
			// Layer pattern is the last fallback.
			return layer.PenPattern;
		}

        /// <summary>
        /// IFC情報を設定する。
        /// </summary>
        /// <param name="information">The information.</param>
        public void SetIfcInformation(IfcInformation information)
        {
            // Backup runs before the field changes, so the previous IFC state is recorded first.
            Backup();
            // A null argument leaves the entity with no IFC information.
            ifcInformation = null;
            if (information != null)
            {
                // The field holds a new instance filled by Copy, not the caller's object.
                ifcInformation = new IfcInformation();
                ifcInformation.Copy(information);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// IFC情報を取得する。
        /// </summary>
        /// <returns>IFC情報。</returns>
        public IfcInformation GetIfcInformation()
        {
            // Returns null when nothing is stored, otherwise a new instance filled by Copy, so
            // caller edits do not reach the stored one.
            IfcInformation info = null;
            if (ifcInformation != null)
            {
                info = new IfcInformation();
                info.Copy(ifcInformation);
            }
            GC.KeepAlive(this);
            return info;
        }
        
        /// <summary>
        /// ゾーンプロパティ情報を取得する。
        /// </summary>
        /// <returns>ゾーンプロパティ情報。</returns>
        public ZoneProperties GetZoneProperties()
        {
            // The field is read once into a local, and only a clone is handed out.
            ZoneProperties zp = zoneProperties;
            if (zp == null)
            {
                return null;
            }
            ZoneProperties clone = zp.Clone();
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// ゾーンプロパティ情報を設定する。
        /// </summary>
        /// <param name="properties">ゾーンプロパティ情報。</param>
        public void SetZoneProperties(ZoneProperties properties)
        {
            // The backup shares the hidden lines: a zone change leaves the shape as it is.
            Backup(BackupHiddenLinesMode.Shared);
            if (properties != null)
            {
                // A clone is stored instead of the caller's object; a null argument clears the
                // properties.
                zoneProperties = properties.Clone();
            }
            else
            {
                zoneProperties = null;
            }
        }

        /// <summary>
        /// ゾーンプロパティ情報を削除する。
        /// </summary>
        /// <param name="propertyName">プロパティ名。</param>
        public void RemoveZoneProperties(string propertyName)
        {
            ZoneProperties zp = zoneProperties;
            if (zp != null)
            {
                // Backup and removal happen only when the name is present, so a missing name or
                // missing properties leaves the entity unchanged and makes no backup.
                if (zp.ContainsKey(propertyName))
                {
                    Backup(BackupHiddenLinesMode.Shared);
                    zoneProperties.Remove(propertyName);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ゾーンの属性がチェック状態かを取得する。
        /// </summary>
        /// <returns>設定の有無。</returns>
        public bool IsFixZoneOfCheckMode()
        {
            // True when the entity has a non-empty zone property in the check-mode category.
            var result = !string.IsNullOrEmpty(get_ZoneProperty(CheckModeSetting.GetZoneCategory()));
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// チェックモードのゾーンに重なっているかを取得する。
        /// </summary>
        /// <returns>重なっているかどうか。</returns>
        public bool IntersectsZoneOfCheckMode(Point diagonalS, Point diagonalE)
        {
            // The true argument fills the same slot that GetZoneInnerLines fills with
            // isContainExternal.
            var ZoneList = Database.GetZoneList(CheckModeSetting.GetZoneCategory(), true);
            // true is passed as the default for this setting.
            bool isSearchCeilingSpaceOfRoom = Database.Settings.GetBoolean("RoomSetting.SeachCeilingSpaceOfRoom", true);
            foreach (var zone in ZoneList)
            {
                if (zone.IsRoom() && isSearchCeilingSpaceOfRoom)
                {
                    //部屋の場合は天井裏を含んで判定
                    var range = zone.SimpleRange;
                    double maxZ = range.Max.Z;
                    // For a room, the range's top is raised to the ceiling-space height computed
                    // from its max Z before testing.
                    range.Max.Z = FloorHeightSetting.GetCeilingSpaceHeight(maxZ);
                    if (range.Intersects(diagonalS, diagonalE))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    if (zone.SimpleRange.Intersects(diagonalS, diagonalE))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            // False when the list is empty or no zone range meets the diagonal.
            return false;
        }

        /// <summary>
        /// ゾーンの境界線を取得する。
        /// </summary>
        /// <param name="categoryName">カテゴリー名。</param>
        /// <param name="startPoint">境界線の始点。</param>
        /// <param name="endPoint">境界線の終点。</param>
        /// <param name="isContainExternal">外部エンティティも含んでいるかのフラグ。</param>
        /// <returns>境界線群。</returns>
        public ZoneLines GetZoneInnerLines(string categoryName, Point startPoint, Point endPoint, bool isContainExternal)
        {
            // An external entity's points are shifted by ExternalBasePoint before being tested
            // against zones; returned lines are shifted back later.
            if (IsExternal == true)
            {
                startPoint += ExternalBasePoint;
                endPoint += ExternalBasePoint;
            }
            var list = new ZoneLines();
            //属性されているなら
            if (!string.IsNullOrEmpty(get_ZoneProperty(categoryName)))
            {
                //自分であるならば属性されているゾーンで返却する。
                var zoneLine = new ZoneLine();
                // When the entity itself has a zone in this category, the result is a single line
                // spanning the two points, tagged with that zone.
                zoneLine.CategoryName = categoryName;
                zoneLine.ZoneName = get_ZoneProperty(categoryName);
                var zoneSetting = Database.ZoneSetting;
                // isContainExternal decides which zone setting supplies the color.
                if (isContainExternal)
                    zoneSetting = Database.ZoneSettingWithExternal;
                System.Drawing.Color color = zoneSetting.GetColor(zoneLine.CategoryName, zoneLine.ZoneName);
                zoneLine.Color = color;
                Line line = new Line(startPoint, endPoint);
                zoneLine.Line = line;
                // The distance is set from startPoint while it is still shifted, before the line
                // is moved back.
                zoneLine.SetDistance(startPoint);
                if (IsExternal == true)
                {
                    // Moves the line back into the entity's own frame.
                    zoneLine.Line.Move(-ExternalBasePoint);
                }
                string zoneName = zoneLine.ZoneName;
                string categoryName2 = zoneLine.CategoryName;
                // SortID is copied only when the zone is found; otherwise it keeps its initial
                // value.
                var zone = Database.Zones[categoryName2, zoneName];
                if (zone != null)
                {
                    zoneLine.SortID = zone.SortID;
                }
                list.Add(zoneLine);
                GC.KeepAlive(this);
                // This early path returns without calling Correct.
                return list;
            }

            var entitys = new List<IZone>();
            var zoneList = Database.GetZoneList(categoryName, isContainExternal);
            //自分でなければ、自身にかぶるゾーンを集める
            string isSearchCeilingSpaceOfRoomText = "RoomSetting.SeachCeilingSpaceOfRoom";
            // Same ceiling-space setting as in IntersectsZoneOfCheckMode, again with true as the
            // default.
            bool isSearchCeilingSpaceOfRoom = Database.Settings.GetBoolean(isSearchCeilingSpaceOfRoomText, true);
            foreach (var zone in zoneList)
            {
                if (zone.IsRoom() && isSearchCeilingSpaceOfRoom)
                {
                    //部屋の場合は天井裏を含んで判定
                    var range = zone.SimpleRange;
                    double maxZ = range.Max.Z;
                    // For a room, the top of its range is raised to the ceiling-space height
                    // before the overlap test, as in IntersectsZoneOfCheckMode.
                    range.Max.Z = FloorHeightSetting.GetCeilingSpaceHeight(maxZ);
                    if (range.Intersects(startPoint, endPoint) == false)
                    {
                        continue;
                    }
                }
                else
                {
                    if (zone.SimpleRange.Intersects(startPoint, endPoint) == false)
                    {
                        continue;
                    }
                }
                // Only zone entities that are IZone contribute lines; others are skipped.
                IZone entity = Database.FindZoneEntity(zone) as IZone;
                if (entity != null)
                {
                    entitys.Add(entity);
                }
            }

            // One argument object, holding the shifted points, is shared by all collected zone
            // entities.
            ZoneInnerLinesArg arg = new ZoneInnerLinesArg();
            arg.CategoryName = categoryName;
            arg.StartPoint = startPoint;
            arg.EndPoint = endPoint;
            foreach (var entity in entitys)
            {
                var lines = entity.GetInnerLines(arg);
                if (lines != null)
                {
                    if (IsExternal)
                    {
                        foreach (ZoneLine item in lines)
                        {
                            // Lines from zone entities are moved back by ExternalBasePoint, the
                            // same as the single-line path.
                            item.Line.Move(-ExternalBasePoint);
                        }
                    }
                    list.AddRange(lines);
                }
            }
            // Correct runs once, on the combined lines from all zones.
            list.Correct();
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// ゾーンの境界線を取得する。
        /// </summary>
        /// <param name="startPoint">境界線の始点。</param>
        /// <param name="endPoint">境界線の終点。</param>
        /// <param name="isContainExternal">外部エンティティも含んでいるかのフラグ。</param>
        /// <returns>境界線群。</returns>
        public ZoneLines GetZoneInnerLines(Point startPoint, Point endPoint, bool isContainExternal)
        {
            // Uses the check-mode zone category as the category name.
            var list = GetZoneInnerLines(CheckModeSetting.GetZoneCategory(), startPoint, endPoint, isContainExternal);
            GC.KeepAlive(this);
            return list;
        }
	}
}
