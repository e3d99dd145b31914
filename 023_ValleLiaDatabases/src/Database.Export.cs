/*
 * Renders one layout of this database to print graphics or to an exporter, and builds preview
 * bitmaps from draw entities. PrintPreview and Export walk the layout's viewports from the last
 * index to the first, cutting out the areas of lower-index viewports. Inside each viewport they
 * draw three groups in order: entities flagged BehindExternal, then each external reference
 * database, then the remaining entities. After the viewports they draw the frame external
 * reference and the layout's own entities on top. PrintPreview keeps built collections in a cache
 * the caller owns, while Export builds fresh collections, deletes them after use, drives the
 * progress bar and returns whether it was cancelled. The CreateBitmap overloads gather draw
 * entities, from an existing layout or viewport or from a temporary one, and fit their combined
 * range into a bitmap.
 */
using System;
using System.Collections;
using System.Collections.Generic;



using System.Runtime.InteropServices;
using System.Diagnostics;

using Exception = System.Exception;
using StringBuilder = System.Text.StringBuilder;
using ArrayList = System.Collections.ArrayList;
using DateTime = System.DateTime;
using Point = ValleLia.Math.Point;
using Int32 = System.Int32;
using String = System.String;

namespace ValleLia.Databases
{
	using Application = ValleLia.Application;

	public partial class Database
	{
		/// <summary>
		/// Collections built here go into drawEntitiesCache under keys made from a fixed prefix
		/// plus viewport, layout or external database IDs. A second call with the same dictionary
		/// only redraws. Entries are never rebuilt here, so the caller must supply a fresh
		/// dictionary whenever the entities or view settings have changed.
		/// </summary>
		public void PrintPreview(ValleLia.Drawing.DrawingResource drawingResource, Dictionary<string, ValleLia.Drawing.DrawEntities> drawEntitiesCache)
		{
			// Each of these is reset to null before its TryGetValue lookup and is reused across
			// viewports.
			ValleLia.Drawing.DrawEntities	exdEntities		= null;
			ValleLia.Drawing.DrawEntities	otdEntities		= null;
			ValleLia.Drawing.DrawEntities	mstdEntities	= null;
			ValleLia.Drawing.DrawEntities	pstdEntities	= null;

			UpdateDrawLayer(drawingResource.Layout, false); // 印刷するレイアウトのレイヤーの表示状態を更新
			// A viewport excludes the areas of lower-index viewports, so lower indexes act as
			// lying on top. Going from the highest index down draws the covered viewports first.
			for (int vptdIndex = drawingResource.Layout.ViewportList.Count - 1; vptdIndex >= 0; vptdIndex--)
			{
				// Cancel is checked only at the start of a viewport, so the viewport being drawn
				// still finishes. The layout-level drawing after the loop runs even after a break.
				if (drawingResource.Cancel) { break; }

				ValleLia.Drawing.Viewport viewport = drawingResource.Layout.ViewportList[vptdIndex];

				UpdateDrawLayer(viewport, false); // レイヤ表示状態を更新

				// The exclusions below change the clip of the shared Graphics. Saving here and
				// restoring after the viewport keeps them from leaking into the next viewport.
				System.Drawing.Drawing2D.GraphicsState	gs = drawingResource.Graphics.Save();
				for (int vptdIndex2 = vptdIndex - 1; vptdIndex2 >= 0; vptdIndex2--)
				{
					ValleLia.Drawing.Viewport	viewport2	= drawingResource.Layout.ViewportList[vptdIndex2];
					// A NonBackground viewport cuts nothing out, so content beneath it stays
					// visible.
					if (!viewport2.NonBackground)
					{
						viewport2.ExcludeClipTo(drawingResource.Graphics);
					}
				}
				viewport.ExcludeHollowTo(drawingResource.Graphics);
				
				// When BeginDraw returns false the viewport draws nothing, but the graphics state
				// is still restored below.
				if (viewport.BeginDraw(drawingResource))
				{
					// These print-only settings last for this pass only; the two flags are set
					// back to false after EndDraw.
					viewport.IsFitArchiBaseLine	= drawingResource.IsPrintFitArchiBaseLine;
					viewport.IsPrintFloating	= drawingResource.IsPrintFloating;
					viewport.PrintBounds		= drawingResource.PrintBounds;

					//	自動隠線を印刷するときは自動隠線情報を更新
					if (viewport.AutoHiddenLine && !viewport.Layout.IsActive)
					{
						document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Printing);
					}

					// The key holds the viewport ID so each viewport caches its own collection.
					// Its prefix differs from the front model-space key, so both groups can be
					// cached side by side.
					string key1 = $"モデル空間(奥){viewport.ID}";
					otdEntities			= null;
					if (!drawEntitiesCache.TryGetValue(key1, out otdEntities))
					{
						otdEntities = new ValleLia.Drawing.DrawEntities();
						foreach (DbEntity entity in entities.Values)
						{
							if (entity.BehindExternal)
							{
								// The flow direction and creation mode are set only when the cache
								// misses, because a cached collection is drawn without being
								// rebuilt.
								viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
								viewport.CreateDrawEntityMode	= ValleLia.Drawing.CreateDrawEntityMode.Draw;
								GC.KeepAlive(this);
								ValleLia.Drawing.DrawEntity	draw = CreateDrawEntity(viewport, entity, false);
								if (draw != null)
								{
									otdEntities.Add(draw);
								}
							}
						}
						drawEntitiesCache[key1] = otdEntities;
					}
					// This group is drawn before the external references, so they paint over it.
					otdEntities.Draw(drawingResource);

					// Going backward draws the last external reference first, so the first entry
					// in the list ends up on top.
					for (int exdIndex = externalReferenceDatabases.Count - 1; exdIndex >= 0; exdIndex--)
					{
						ExternalReferenceDatabases.Item exd = externalReferenceDatabases[exdIndex];

						var EDID = exd.Database.externalID;
						var VPID = viewport.ID;
						// One key per pair of external database and viewport, because the same
						// reference projects differently in each viewport.
						var key2 = $"外部参照{EDID}\\{VPID}";
						
						exdEntities = null;
						if (!drawEntitiesCache.TryGetValue(key2, out exdEntities))
						{
							viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
							exdEntities = exd.Database.CreateExternalDrawEntities(ValleLia.Drawing.CreateDrawEntityMode.Draw, viewport, exd.SettingItem, false, null);
							drawEntitiesCache[key2] = exdEntities;
						}
						if (exdEntities.Count > 0)
						{
							// The external entities use their own database's patterns; the
							// resource's patterns are put back after they are drawn.
							ValleLia.Tools.PatternsEx	patterns	= drawingResource.Patterns;
							drawingResource.Patterns	= exd.Database.patterns;
							// A setting color with ARGB value 0, or NotUseExternalColor, turns the
							// override off. The value -1 is replaced with black, and any other
							// value is used as given.
							if (!drawingResource.NotUseExternalColor && exd.SettingItem.Color.ToArgb() != 0)
							{
								drawingResource.EnabledExternalColor = true;
								if (exd.SettingItem.Color.ToArgb() == -1)
								{
									System.Drawing.Color	color	= System.Drawing.Color.Black;
									drawingResource.ExternalColor	= color;
								}
								else
								{
									drawingResource.ExternalColor	= exd.SettingItem.Color;
								}
							}
							else
							{
								drawingResource.EnabledExternalColor = false;
							}
							// The base point is mapped to paper through ToPaperMatrix and the
							// viewport scale. For example, (10, 5) with an identity matrix and
							// scale 2 gives offset (20, 10). Graphics is then moved by (20, -10),
							// Y being negated, and the margin clip by (-20, +10), so the clip
							// stays put while the entities shift. Both moves are undone in reverse
							// after drawing.
							if (exd.SettingItem.BasePoint != Point.Empty)
							{
								ValleLia.Math.Matrix	matrix	= viewport.ToPaperMatrix;
								Point				point	= exd.SettingItem.BasePoint * matrix * viewport.Scale;
								System.Drawing.PointF	offset	= (System.Drawing.PointF)point;
								drawingResource.Graphics.TranslateTransform(offset.X, -offset.Y);
								drawingResource.MoveMarginClipBounds(-offset.X, +offset.Y);
								drawingResource.UpdateClipBounds();
								exdEntities.Draw(drawingResource);
								drawingResource.Graphics.TranslateTransform(-offset.X, +offset.Y);
								drawingResource.MoveMarginClipBounds(+offset.X, -offset.Y);
								drawingResource.UpdateClipBounds();
							}
							else
							{
								exdEntities.Draw(drawingResource);
							}
							drawingResource.Patterns	= patterns;
						}
					}

					// The entities not behind external references are drawn after them, so they
					// lie on top of every reference in this viewport.
					string key3 = $"モデル空間{viewport.ID}";
					mstdEntities = null;
					if (!drawEntitiesCache.TryGetValue(key3, out mstdEntities))
					{
						mstdEntities = new ValleLia.Drawing.DrawEntities();
						foreach (DbEntity entity in entities.Values)
						{
							if (!entity.BehindExternal)
							{
								viewport.SetDrawFlowDirection(drawingResource.DrawFlowDirection);
								viewport.CreateDrawEntityMode	= ValleLia.Drawing.CreateDrawEntityMode.Draw;
								GC.KeepAlive(this);
								ValleLia.Drawing.DrawEntity	draw	= CreateDrawEntity(viewport, entity, false);
								if (draw != null)
								{
									mstdEntities.Add(draw);
								}
							}
						}
						drawEntitiesCache[key3] = mstdEntities;
					}
					mstdEntities.Draw(drawingResource);

					viewport.EndDraw(drawingResource);
					viewport.IsFitArchiBaseLine	= false;
					viewport.IsPrintFloating	= false;
					// 自動隠線を印刷したらワークを消す
					if (viewport.AutoHiddenLine && !viewport.Layout.IsActive && viewport.IsAnyUpdateDrawEntity)
					{
						viewport.ClearAutoHiddenEntities();
					}
				}
				// Removes this viewport's exclusions before the next viewport is drawn.
				drawingResource.Graphics.Restore(gs);
			}
			
			// Clip bounds are recomputed from the restored state, so the layout-level drawing
			// below is not limited by the last viewport's clip.
			drawingResource.UpdateClipBounds();

			//	外部参照
			if (frameExternalReferenceDatabase != null)
			{
				uint layoutID	= drawingResource.Layout.ID;
				if (frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(layoutID))
				{
					string key2 = $"ペーパー空間 外部参照 {drawingResource.Layout.ID}";
					pstdEntities		= null;
					if (!drawEntitiesCache.TryGetValue(key2, out pstdEntities))
					{
						uint layoutID2	= drawingResource.Layout.ID;
						uint viewportID	= frameExternalReferenceSetting.ReferenceLayouts[layoutID2].ID;
						pstdEntities = frameExternalReferenceDatabase.CreateExternalDrawEntities(ValleLia.Drawing.CreateDrawEntityMode.Draw, drawingResource.Layout, viewportID);
						drawEntitiesCache[key2] = pstdEntities;
					}
					if (pstdEntities.Count > 0)
					{
						ValleLia.Tools.PatternsEx	patterns	= drawingResource.Patterns;
						drawingResource.Patterns	= frameExternalReferenceDatabase.patterns;
						drawingResource.EnabledExternalColor = false;
						pstdEntities.Draw(drawingResource);
						drawingResource.Patterns	= patterns;
					}
				}
			}

			// The layout's own entities are drawn last, over all viewports. Every database entity
			// is offered to CreateDrawEntity with the layout as surface, and any that return null
			// are left out.
			string key4 = $"ペーパー空間{drawingResource.Layout.ID}";
			pstdEntities = null;
			if (!drawEntitiesCache.TryGetValue(key4, out pstdEntities))
			{
				pstdEntities = new ValleLia.Drawing.DrawEntities();
				foreach (DbEntity entity in entities.Values)
				{
					ValleLia.Drawing.IDrawingSurface	drawingSurface	= drawingResource.Layout;
					drawingSurface.CreateDrawEntityMode	= ValleLia.Drawing.CreateDrawEntityMode.Draw;
					GC.KeepAlive(this);
					ValleLia.Drawing.DrawEntity	draw	= CreateDrawEntity(drawingSurface, entity, false);
					if (draw != null)
					{
						pstdEntities.Add(draw);
					}
				}
				drawEntitiesCache[key4] = pstdEntities;
			}
			pstdEntities.Draw(drawingResource);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same layering as PrintPreview, but the output goes to exportResource.Exporter and every
		/// collection is built fresh and released with DeleteAll after export. The bool results are
		/// marshalled as one byte. The method returns true when the progress bar reported
		/// cancellation.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Export(ValleLia.Drawing.ExportResource exportResource, [MarshalAs(UnmanagedType.U1)]	bool progress, int progressStartValue, int progressEndValue)
		{
			UpdateDrawLayer(exportResource.Layout, false); // 印刷するレイアウトのレイヤーの表示状態を更新

			int		vptdCount	= exportResource.Layout.ViewportList.Count;
			int		exdCount	= this.externalReferenceDatabases.Count;
			// This is the number of progress units. Each viewport gets 4 per external reference (3
			// for creation, 1 for export) plus 4 for its own model-space entities. For example, 2
			// viewports and 3 references give 2 * 4 * 4 = 32 units.
			int		maxCount	= vptdCount * (exdCount + 1) * 4;

			int		count				= 0;
			bool	cancel				= false;
			int		allSteps			= 0;
			if (progress && maxCount > 0)
			{
				// This is the integer width of one unit. For a range of 0 to 100 with 32 units,
				// 100 / 32 = 3. When progress is off or there are no viewports, it stays 0.
				allSteps = (progressEndValue - progressStartValue) / maxCount;
			}

			for (int index1 = exportResource.Layout.ViewportList.Count - 1; index1 >= 0; index1--)
			{
				if (cancel) { break; }

				ValleLia.Drawing.Viewport viewport = exportResource.Layout.ViewportList[index1];

				viewport.IsFitArchiBaseLine	= exportResource.IsExportFitArchiBaseLine;
				viewport.IsPrintFloating	= exportResource.IsExportFloating;
				viewport.PrintBounds		= exportResource.ExportBounds;

				UpdateDrawLayer(viewport, false);

				// Paired with RestoreState at the end of each pass, whether or not BeginExport
				// succeeds, so the exclusions apply to one viewport only.
				exportResource.Exporter.SaveState();
				for (int index2 = index1 - 1; index2 >= 0; index2--)
				{
					ValleLia.Drawing.Viewport	viewport2	= exportResource.Layout.ViewportList[index2];
					if (!viewport2.NonBackground)
					{
						// The exporter has no Graphics to clip with, so each covering viewport's
						// range is converted to drawing coordinates first.
						System.Drawing.RectangleF	rect	= exportResource.RectangleToDrawing(viewport2.Range);
						exportResource.Exporter.ExcludeClip(rect);
					}
				}

				if (viewport.BeginExport(exportResource))
				{
					//	自動隠線を印刷するときは自動隠線情報を更新
					if (viewport.AutoHiddenLine && !viewport.Layout.IsActive)
					{
						document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Printing);
					}

					// Unlike PrintPreview nothing is cached: the collection is built, exported and
					// deleted in each pass.
					ValleLia.Drawing.DrawEntities drawEntities2 = new ValleLia.Drawing.DrawEntities();
					foreach (DbEntity entity in entities.Values)
					{
						if (entity.BehindExternal)
						{
							viewport.SetDrawFlowDirection(exportResource.DrawFlowDirection);
							viewport.CreateDrawEntityMode	= exportResource.CreateDrawEntityMode;
							GC.KeepAlive(this);
							ValleLia.Drawing.DrawEntity	draw = CreateDrawEntity(viewport, entity, false);
							if (draw != null)
							{
								drawEntities2.Add(draw);
							}
						}
					}
					drawEntities2.Export(exportResource, progress);
					drawEntities2.DeleteAll();

					for (int exdIndex = this.externalReferenceDatabases.Count - 1; exdIndex >= 0; exdIndex--)
					{
						ExternalReferenceDatabases.Item	exd		= this.externalReferenceDatabases[exdIndex];

						if (progress)
						{
							// The segment starts at range * count / maxCount + start. With range 0
							// to 100, 32 units and count 4, it starts at 12 and runs to 12 + 3 * 3
							// = 21. The bar is stepped once per entity of the external database.
							int	startValue	= (progressEndValue - progressStartValue) * count / maxCount + progressStartValue;
							count	+= 3;
							Database	database	= exd.Database;		ICollection	collection	= database.entities.Values; GC.KeepAlive(database);
							Application.ProgressBar.Start(startValue, allSteps * 3 + startValue, 0, collection.Count, 1, 100);
						}

						viewport.SetDrawFlowDirection(exportResource.DrawFlowDirection);
						// Passing progress lets the external creation step the segment started
						// above.
						ValleLia.Drawing.DrawEntities	exdEntities	= exd.Database.CreateExternalDrawEntities(exportResource.CreateDrawEntityMode, viewport, exd.SettingItem, progress, null);
						
						if (progress)
						{
							int	startValue	= (progressEndValue - progressStartValue) * count / maxCount + progressStartValue;
							count	+= 1;
							// The one-unit export segment counts the items that the export will
							// step through.
							Application.ProgressBar.Start(startValue, allSteps + startValue, 0, exdEntities.GetExportTotalCount(), 1, 100);
						}

						if (exdEntities.Count > 0)
						{
							ValleLia.Tools.PatternsEx patterns	= exportResource.Patterns;
							exportResource.Patterns = exd.Database.patterns;

							if (!exportResource.NotUseExternalColor && exd.SettingItem.Color.ToArgb() != 0)
							{
								exportResource.EnabledExternalColor = true;
								if (exd.SettingItem.Color.ToArgb() == -1)
								{
									System.Drawing.Color color	= System.Drawing.Color.Black;
									exportResource.ExternalColor = color;
								}
								else
								{
									exportResource.ExternalColor = exd.SettingItem.Color;
								}
							}
							else
							{
								exportResource.EnabledExternalColor = false;
							}
							// The translation is wrapped in SaveState and RestoreState. The offset
							// is converted with PointToDrawing, and the margin clip is moved the
							// opposite way and then restored from the copy saved before.
							if (exd.SettingItem.BasePoint != Point.Empty)
							{
								exportResource.Exporter.SaveState();
								System.Drawing.RectangleF	mcBounds	= exportResource.MarginClipBounds;
								ValleLia.Math.Matrix			matrix		= viewport.ToPaperMatrix;
								Point						point		= exd.SettingItem.BasePoint * matrix * viewport.Scale;
								System.Drawing.PointF		offset1		= (System.Drawing.PointF)point;
								System.Drawing.PointF		offset2		= exportResource.PointToDrawing(offset1);
								exportResource.Exporter.TranslateTransform(offset2);
								if (exportResource.EnableMarginClipBounds)
								{
									exportResource.MarginClipBounds.Offset(-offset2.X, -offset2.Y);
								}
								exdEntities.Export(exportResource, progress);
								if (exportResource.EnableMarginClipBounds)
								{
									exportResource.MarginClipBounds	= mcBounds;
								}
								exportResource.Exporter.RestoreState();
							}
							else
							{
								exdEntities.Export(exportResource, progress);
							}
							exdEntities.DeleteAll();

							// The color override and patterns are reset after each reference, so
							// the next reference or model-space pass starts clean.
							exportResource.EnabledExternalColor		= false;
							exportResource.Patterns	= patterns;
						}
						else if (Application.ProgressBar.IsCancel())
						{
							cancel	= true;
							break;
						}

					}

					// Once cancelled the model-space pass is skipped, but EndExport and the flag
					// reset below still run.
					if (!cancel)
					{
						if (progress)
						{
							int	startValue	= (progressEndValue - progressStartValue) * count / maxCount + progressStartValue;
							count	+= 3;
							Application.ProgressBar.Start(startValue, allSteps * 3 + startValue, 0, entities.Count, 1, 100);
						}
						ValleLia.Drawing.DrawEntities drawEntities3 = new ValleLia.Drawing.DrawEntities();
						foreach (DbEntity entity in entities.Values)
						{
							if (!entity.BehindExternal)
							{
								viewport.SetDrawFlowDirection(exportResource.DrawFlowDirection);
								viewport.CreateDrawEntityMode	= exportResource.CreateDrawEntityMode;
								GC.KeepAlive(this);
								ValleLia.Drawing.DrawEntity	draw	= CreateDrawEntity(viewport, entity, false);
								if (draw != null)
								{
									drawEntities3.Add(draw);
								}
								
								// PerformStep returning true is taken as a cancel. The partly
								// built collection is then deleted without being exported.
								if (progress && Application.ProgressBar.PerformStep())
								{
									cancel	= true;
									break;
								}
							}
						}
						if (!cancel)
						{
							if (progress)
							{
								int	startValue	= (progressEndValue - progressStartValue) * count / maxCount + progressStartValue;
								count	+= 1;
								Application.ProgressBar.Start(startValue, allSteps + startValue, 0, drawEntities3.GetExportTotalCount(), 1, 100);
							}
							drawEntities3.Export(exportResource, progress);
						}
						drawEntities3.DeleteAll();
					}

					viewport.EndExport(exportResource);
					viewport.IsFitArchiBaseLine	= false;
					viewport.IsPrintFloating	= false;
					// 自動隠線を印刷したらワークを消す
					if (viewport.AutoHiddenLine && !viewport.Layout.IsActive && viewport.IsAnyUpdateDrawEntity)
					{
						viewport.ClearAutoHiddenEntities();
					}
				}
				else
				{
					// A skipped viewport still moves count forward, so later viewports start
					// further along the bar. With 3 external references it rises by 8.
					count	+= (this.externalReferenceDatabases.Count * 2 + 2);
				}

				exportResource.Exporter.RestoreState();
			}
			
			//	外部参照
			if (!cancel)
			{
				if (frameExternalReferenceDatabase != null)
				{
					uint layoutID1	= exportResource.Layout.ID;
					if (frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(layoutID1))
					{
						uint layoutID2	= exportResource.Layout.ID;
						uint viewportID	= frameExternalReferenceSetting.ReferenceLayouts[layoutID2].ID;
						ValleLia.Drawing.DrawEntities drawEntities2	= frameExternalReferenceDatabase.CreateExternalDrawEntities(exportResource.CreateDrawEntityMode, exportResource.Layout, viewportID);
						if (drawEntities2.Count > 0)
						{
							ValleLia.Tools.PatternsEx patterns	= exportResource.Patterns;
							exportResource.Patterns	= frameExternalReferenceDatabase.patterns;
							drawEntities2.Export(exportResource, false);
							drawEntities2.DeleteAll();
							exportResource.Patterns	= patterns;
						}
					}
				}

				ValleLia.Drawing.DrawEntities drawEntities3 = new ValleLia.Drawing.DrawEntities();
				foreach (DbEntity entity in entities.Values)
				{
					ValleLia.Drawing.IDrawingSurface	drawingSurface	= exportResource.Layout;
					drawingSurface.CreateDrawEntityMode = exportResource.CreateDrawEntityMode;
					GC.KeepAlive(this);
					ValleLia.Drawing.DrawEntity	draw	= CreateDrawEntity(drawingSurface, entity, false);
					if (draw != null)
					{
						drawEntities3.Add(draw);
					}
				}
				drawEntities3.Export(exportResource, false);
				drawEntities3.DeleteAll();
			}

			GC.KeepAlive(this);
			return cancel;
		}

		/// <summary>
		/// Draws the given entities into a new bitmap, scaled to fit with a small margin and
		/// centered. Ranges smaller than minSize are widened around their center before fitting.
		/// </summary>
		public System.Drawing.Bitmap CreateBitmap(List<ValleLia.Drawing.DrawEntity> drawEntities, System.Drawing.Size bitmapSize, System.Drawing.Color backColor, float minSize)
		{
			System.Drawing.RectangleF	drawBounds	= new System.Drawing.RectangleF();
			// first becomes true at the first entity that reports a range. That range replaces
			// drawBounds; later ones are unioned. When no entity reports a range, drawBounds stays
			// empty at the origin.
			bool						first		= false;
			foreach (ValleLia.Drawing.DrawEntity draw in drawEntities)
			{
				System.Drawing.RectangleF	drawRect	= new System.Drawing.RectangleF();
				if (draw.GetDrawRange(0, ref drawRect))
				{
					if (!first)
					{
						drawBounds	= drawRect;
					}
					else
					{
						drawBounds = System.Drawing.RectangleF.Union(drawBounds, drawRect);
					}
					first	= true;
				}
			}
			// The range is widened equally on both sides. For a width of 2 with minSize 10, X
			// moves left by 4 and the width becomes 10.
			if (drawBounds.Width < minSize)
			{
				drawBounds.X		= (float)(drawBounds.X - (minSize - drawBounds.Width) * 0.5);
				drawBounds.Width	= minSize;
			}
			if (drawBounds.Height < minSize)
			{
				drawBounds.Y		= (float)(drawBounds.Y - (minSize - drawBounds.Height) * 0.5);
				drawBounds.Height	= minSize;
			}
			System.Drawing.PointF	scaleOffset	= new System.Drawing.PointF();
			float					scale;
			// Five pixels are kept as margin, and the smaller of the two axis scales wins. A
			// 105x55 bitmap and a 50x10 range give 100 / 50 = 2 and 50 / 10 = 5, so the scale is
			// 2.
			if (drawBounds.Width > 0.001f && bitmapSize.Width > 5)
			{
				scale = (float)((bitmapSize.Width - 5) / drawBounds.Width);
				if (drawBounds.Height > 0 && bitmapSize.Height > 5)
				{
					float	scale2	= (float)((bitmapSize.Height - 5) / drawBounds.Height);
					if (scale2 < scale)
					{
						scale = scale2;
					}
				}
			}
			else if (drawBounds.Height > 0.001f && bitmapSize.Height > 5)
			{
				scale = (float)((bitmapSize.Height - 5) / drawBounds.Height);
			}
			else
			{
				scale = 1;
			}

			// Moves the center of the range to the center of the bitmap, using integer halves. A
			// width of 105 gives 52; a range at X 0 with width 50 and scale 2 has its center at
			// 50, so the X offset is 2.
			scaleOffset.X	= (float)((double)(bitmapSize.Width / 2)  - (drawBounds.X + (double)drawBounds.Width  * 0.5) * scale);
			scaleOffset.Y	= (float)((double)(bitmapSize.Height / 2) - (drawBounds.Y + (double)drawBounds.Height * 0.5) * scale);

			// A transparent background is painted white and turned transparent at the end.
			// MakeTransparent clears every white pixel, including white drawn by the entities.
			bool					backTransparent	= false;
			if (backColor == System.Drawing.Color.Transparent)
			{
				backColor = System.Drawing.Color.White;
				backTransparent = true;
			}
			System.Drawing.Bitmap					bitmap	= new System.Drawing.Bitmap(bitmapSize.Width, bitmapSize.Height);
			System.Drawing.Graphics					graphics = System.Drawing.Graphics.FromImage(bitmap);
			System.Drawing.Rectangle				rectangle			= new System.Drawing.Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
			// Drawing goes into this buffer. Render copies it onto the bitmap's Graphics before
			// both are disposed.
			System.Drawing.BufferedGraphics			bufferedGraphics	= System.Drawing.BufferedGraphicsManager.Current.Allocate(graphics, rectangle);
			float	height	= bitmap.Height;
			System.Drawing.RectangleF				clip				= new System.Drawing.RectangleF(0, 0, bitmap.Width, height);
			System.Drawing.RectangleF				bufferedBounds		= clip;
			bufferedGraphics.Graphics.SetClip(clip);
			bufferedGraphics.Graphics.CompositingMode	= System.Drawing.Drawing2D.CompositingMode.SourceOver;
			bufferedGraphics.Graphics.Clear(backColor);
			// The resource takes colors from Application and widths and patterns from this
			// database, with a fixed pen width and both minimum sizes set to zero.
			ValleLia.Drawing.DrawingResource	dr		= new ValleLia.Drawing.DrawingResource();
			dr.Mode								= ValleLia.Drawing.DrawingResource.ModeFlags.None;
			dr.Colors							= Application.Colors;
			dr.Widths							= widths;
			dr.Patterns							= this.patterns;
			dr.BackgroundColor					= backColor;
			dr.Fill								= true;
			dr.Graphics							= bufferedGraphics.Graphics;
			dr.Bounds							= bufferedBounds;
			dr.Offset							= scaleOffset;
			dr.Scale							= scale;
			dr.NotUseOneValvavanGdiPen				= false;
			if (Application.Debug && Application.get_Debug("PartsImg"))
			{
				dr.NotUseOneValvavanGdiPen			= true;
			}
			dr.FixPenWidth						= true;
			dr.MaxPenWidth						= 0;
			dr.DrawMinimumSize					= 0.0f;
			dr.TextMinimumSize					= 0.0f;
			bufferedGraphics.Graphics.Save();
			// Translating and then scaling maps a drawing point p to p * scale + scaleOffset in
			// pixels.
			bufferedGraphics.Graphics.TranslateTransform(scaleOffset.X, scaleOffset.Y);
			bufferedGraphics.Graphics.ScaleTransform(scale, scale);
			// The clip bounds are recomputed after the transform, so they match the scaled
			// coordinate space.
			dr.UpdateClipBounds();
			foreach (ValleLia.Drawing.DrawEntity draw in drawEntities)
			{
				draw.Draw(dr);
			}
			dr.FreeResource();

			// The buffer must be rendered before it is disposed, or the bitmap keeps only what
			// Clear left in it.
			bufferedGraphics.Render();
			bufferedGraphics?.Dispose();
			graphics?.Dispose();
			if (backTransparent)
			{
				bitmap.MakeTransparent(backColor);
			}
			GC.KeepAlive(this);
			return bitmap;
		}

		public System.Drawing.Bitmap CreateBitmap(List<ValleLia.Drawing.DrawEntity> drawEntities, System.Drawing.Size bitmapSize, System.Drawing.Color backColor)
		{
			return CreateBitmap(drawEntities, bitmapSize, backColor, 0);
		}

		/// <summary>
		/// Reuses draw entities already built in the viewport's collection, or in the layout's when
		/// viewport is null, matched by entity ID. Entities without a match are skipped. The method
		/// returns null when layout or the collection is null, but an empty match list still yields
		/// a bitmap filled with the background.
		/// </summary>
		public System.Drawing.Bitmap CreateBitmap(DbEntities entities, ValleLia.Drawing.Layout layout, ValleLia.Drawing.Viewport viewport, System.Drawing.Size bitmapSize, System.Drawing.Color backColor)
		{
			if (layout == null)
			{
				return null;
			}
			ValleLia.Drawing.DrawEntities		drawEntities	= (viewport != null) ? viewport.DrawEntities : layout.DrawEntities;
			if (drawEntities == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			List<ValleLia.Drawing.DrawEntity>	draw_entities	= new List<ValleLia.Drawing.DrawEntity>();
			foreach (DbEntity entity in entities.Values)
			{
				uint drawID	= entity.id;
				ValleLia.Drawing.DrawEntity	drawEntity	= drawEntities.Find(drawID);
				if (drawEntity != null)
				{
					draw_entities.Add(drawEntity);
				}
			}
			GC.KeepAlive(this);
			return CreateBitmap(draw_entities, bitmapSize, backColor, 0);
		}

		/// <summary>
		/// Builds a temporary layout and viewport for arg.View. A view scale of zero or less falls
		/// back to 0.05. The method returns null when no entity produces a draw entity.
		/// </summary>
		public System.Drawing.Bitmap CreateBitmap(DbEntities entities, CreateBitmapArg arg)
		{
			ValleLia.Drawing.Layout layout	= new ValleLia.Drawing.Layout();
			layout.ID	= 0x80000004u;
			double								scale			= arg.ViewScale;
			if (scale <= 0)
			{
				scale	= 0.05;
			}
			ValleLia.Drawing.Viewport		viewport		= new ValleLia.Drawing.Viewport();
			// The viewport ID also keys the hidden-line data stored on the entities below.
			viewport.ID		= 0x80000003u;
			viewport.Layout	= layout;
			viewport.View	= arg.View;
			viewport.Scale	= scale;
			viewport.HideBasepoint	= !arg.ShowBasepoint;
			viewport.CreateDrawEntityMode = ValleLia.Drawing.CreateDrawEntityMode.None;

			// Every ordered pair of distinct hidden entities is processed, so 3 entities make 6
			// HiddenLineProcess calls. The results are then stored on each entity under this
			// viewport's ID and HiddenLineNo.
			if (arg.Hidden)
			{
				List<ValleLia.Drawing.HiddenEntity>	hiddenEntities	= new List<ValleLia.Drawing.HiddenEntity>();
				foreach (DbEntity entity in entities)
				{
					entity.ResetHiddenLines(viewport.ID);
					ValleLia.Drawing.HiddenEntity	hiddenEntity	= entity.CreateHiddenEntity(viewport, Application.HiddenLineSettings);
					if (hiddenEntity != null)
					{
						hiddenEntity.Setup();
						hiddenEntities.Add(hiddenEntity);
					}
				}
				for (int index1 = 0; index1 < hiddenEntities.Count; index1++)
				{
					for (int index2 = 0; index2 < hiddenEntities.Count; index2++)
					{
						if (hiddenEntities[index1].ID != hiddenEntities[index2].ID)
						{
							hiddenEntities[index1].HiddenLineProcess(hiddenEntities[index2], false, false, false, -1, false);
						}
					}
				}
				
				for (int index = 0; index < hiddenEntities.Count; index++)
				{
					uint entityID	= hiddenEntities[index].ID;
					DbEntity entity	= entities.Find(entityID);
					uint hiddenLineNo = viewport.HiddenLineNo;
					uint viewportID	= viewport.ID;
					entity.SetHiddenLines(viewportID, hiddenLineNo, hiddenEntities[index].HiddenLines);
				}
			}
			// PipeCenterLine.Hide is static, so it is set only around creation and reset right
			// after, before the bitmap is drawn.
			PipeCenterLine.Hide = true;
			List<ValleLia.Drawing.DrawEntity>		drawEntities	= new List<ValleLia.Drawing.DrawEntity>();
			foreach (DbEntity entity in entities)
			{
				ValleLia.Drawing.DrawEntity	drawEntity	= entity.CreateDrawEntity(viewport);
				if (drawEntity != null)
				{
					drawEntities.Add(drawEntity);
				}
			}
			PipeCenterLine.Hide = false;
			if (drawEntities.Count == 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			// MinSize is scaled by the view scale, so a MinSize of 100 at scale 0.05 widens small
			// ranges to 5 drawing units.
			System.Drawing.Bitmap	bitmap		= CreateBitmap(drawEntities, arg.BitmapSize, arg.BackColor, (float)(arg.MinSize * scale));
			foreach (ValleLia.Drawing.DrawEntity drawEntity in drawEntities)
			{
				// The draw entities belong to the temporary viewport and are cleared once the
				// bitmap holds their image.
				drawEntity.Clear();
			}
			GC.KeepAlive(this);
			return bitmap;
		}
	}	//	public partial class Database
}
