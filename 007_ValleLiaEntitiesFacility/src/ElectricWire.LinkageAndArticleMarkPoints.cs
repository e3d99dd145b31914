/*
 * Keeps the links that other entities hold to this wire's points, and positions its arrow and
 * asterisk marks, which are stored as fractions of the wire length. Linkage items on other
 * entities carry a point index in parentheses inside Parameter1. Inserting a point shifts those
 * indices up. Deleting a point shifts them down or drops the link, and route-information links get
 * a PassLinkedCenterPoints name in its place. Extending, reversing or splitting the wire rescales
 * or copies the mark fractions. Direction helpers turn the wire direction into a readable
 * on-screen direction for marks and subscripts, and a hidden-line routine trims two wires at their
 * end symbols and intersects them piece by piece.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Serialization;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Bezier = ValleLia.Math.Bezier;
using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 配線図シンボルの配線機能
	/// <para>自動配線なし</para>
	/// </summary>
	public partial class ElectricWire : CommonEntity ,IMove ,IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		#region private メソッド
		/// <summary>
		/// 本配線機能にリンクしている自動配線機能に描画更新通知を行う
		/// </summary>
		/// <param name="linkEntity">本配線機能が指定したシンボル</param>
		/// <param name="Parameter">レコード名</param>
		private void RewriteLinkedElectricWireEntity(DbEntity linkEntity, string Parameter)
		{
			// Only the dictionary values are used. Backup is called on each wire returned for the
			// given symbol and record name, and the keys are ignored.
			foreach (var entity in GetLinkedElectricWireEntities(linkEntity, Parameter).Values)
			{
				entity.Backup();
			}
			// GC.KeepAlive keeps this instance reachable until this point in the method; the same
			// call closes several methods below.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 開始点／終点の、リンク文字列を取得する
		/// </summary>
		/// <param name="start">開始点位置を対象とする場合＝true／終点位置を対象とする場合＝false</param>
		/// <returns>配線図シンボル リンク文字列</returns>
		private string GetLinkageName(bool start)
		{
			// true selects the start point's linkage name and false selects the end point's; the
			// name is then used as the key for GetLinkageItem.
			if (start) { return WireStartPointLinkageName; }
			return WireEndPointLinkageName;
		}
		/// <summary>
		/// 開始点／終点にリンクしている配線図シンボルを取得する
		/// </summary>
		/// <param name="start">開始点位置を対象とする場合＝true／終点位置を対象とする場合＝false</param>
		/// <returns>配線図シンボル</returns>
		public FacilityEntity GetLinkageEntity(bool start)
		{
			LinkageItem linkageItem = null;
			// The linkage item is not needed here, so a throwaway local is passed. The `as` cast
			// returns null when the linked entity is not a FacilityEntity.
			return GetLinkageEntity(start, ref linkageItem) as FacilityEntity;
		}
		private DbEntity GetLinkageEntity(bool start, ref LinkageItem linkageItem)
		{
			// When no item has this name, both the ref argument and the result come back null.
			// Otherwise the entity is resolved through FindEntity using the item's ID.
			var li = GetLinkageItem(GetLinkageName(start));
			linkageItem = li;
			if (li != null)
			{
				return FindEntity(li.ID);
			}
			linkageItem = null;
			return null;
		}

		/// <summary>
		/// 配線図シンボル位置に構成点を挿入した事による、リンク位置情報の更新
		/// </summary>
		/// <param name="index">挿入位置</param>
		private void ReviseLinkFromAddPoint(int index)
		{
			// Each entity in the linked list is scanned for linkage items whose ID is this wire;
			// the index in their Parameter1 is then compared with the inserted position.
			var linkedList = GetLinkedList();
			if (linkedList != null)
			{
				foreach (var id in linkedList)
				{
					var entity = FindEntity(id);
					if (entity != null)
					{
						var links = new List<LinkageItem>();
						foreach (var item in entity.GetLinkageItems())
						{
							// Items that point at another entity, or that have an empty
							// Parameter1, are left as they are.
							if (item.ID == ID && string.IsNullOrEmpty(item.Parameter1) == false)
							{
								var s = item.Parameter1;
								if (s.Contains("("))
								{
									// The number inside the parentheses is the point index. Every
									// index at or after the insertion position moves up by one,
									// and lower indices keep pointing at the same point.
									var i = StringConvert.GetParameterParenthesisToInt(s, 0);
									if (i >= index)
									{
										// The text is rebuilt from the prefix up to "(", the new
										// number, and the rest from ")" onward. Example: inserting
										// at 2 turns "P(3)[1]" into "P(4)[1]", while "P(1)" is
										// unchanged. With no ")" the suffix is dropped.
										var text = s;
										var n = s.IndexOf("(");
										if (n >= 0)
										{
											text = s.Substring(0, n + 1);
											text += (i + 1).ToString();
											var m = s.IndexOf(")");
											if (m >= 0)
												text += s.Substring(m);
										}
										// The rewritten item is queued and the old one deleted by
										// name. The queued copies are added back after the scan,
										// with this wire as the target.
										var newItem = new LinkageItem();
										newItem.Name = item.Name;
										newItem.ID = item.ID;
										newItem.Parameter1 = text;
										newItem.Parameter2 = item.Parameter2;
										links.Add(newItem);
										entity.DeleteLinkageItem(item.Name);
									}
								}
							}
						}
						foreach (var item in links)
						{
							entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
						}
					}
				}
			}
		}
		/// <summary>
		/// 配線図シンボル位置から構成点を削除した事による、リンク位置情報の更新
		/// </summary>
		/// <param name="index">削除した構成点位置</param>
		private void ReviseLinkFromDeletePoint(int index)
		{
			// Same scan as ReviseLinkFromAddPoint, but with three cases: the index equals the
			// deleted point, is after it, or is the point just before it.
			var linkedList = GetLinkedList();
			if (linkedList != null)
			{
				foreach (var id in linkedList)
				{
					var entity = FindEntity(id);
					if (entity != null)
					{
						var links = new List<LinkageItem>();
						foreach (var item in entity.GetLinkageItems())
						{
							if (item.ID == ID && string.IsNullOrEmpty(item.Parameter1) == false)
							{
								var s = item.Parameter1;
								if (s.Contains("("))
								{
									var i = StringConvert.GetParameterParenthesisToInt(s, 0);
									//端点を削除された場合、削除した配線シンボルの端子に接続していた設定をなくす
									//配線と配線シンボルをつなぐ場合は、必ずどちらかを延長する または すでに分割済みのシンボル内を移動する　ので、
									//端子位置がずれる（端点を削除したシンボルで接続を指定していた場合）はあり得ない。 
									if (i == index)
									{
										//経由配線分岐対象の配線の端点の場合 リンク情報は分岐点IDに設定されているので不要
										//但し、立ち上げ配線 終端点の場合は、すでに経由配線・立下げ配線分岐点を終端点とした
										//そのため、本処理では、回避位置情報を削除するのみ

										if (item.Name == "RouteInfomationLink" && s.StartsWith("PassLinkedCenterPoint"))
										{
											if (FindEntity(item.ID) is RouteInfomationText text)
											{
												int wireID;
												// The wire number is the index minus one for a
												// non-zero index; for example i = 3 gives
												// PassLinkedCenterPoints(2). At index 0 the number
												// is asked from the route text through
												// GetElectricWireLinkNo.
												if (i != 0)
												{
													wireID = i - 1;
												}
												else
												{
													// 自動配線の始点ではなく 終点の場合は 
													// 経由配線分岐点のある配線の番号（図面３章 図面入力編１６章 配線図入力編４章）を取得し
													// 終点に設定されている経由配線分岐点のある配線の番号が後の文字列として設定されているので
													// 【経由配線で通過する】回避位置情報の設定で 通過時に計算で使用する、通過する配線の番号に対応する設定を削除する
													wireID = text.GetElectricWireLinkNo(this);
												}
												var newItem = new LinkageItem();
												newItem.Name = item.Name;
												newItem.ID = item.ID;
												newItem.Parameter1 = PrmName.get_PassLinkedCenterPoints(wireID);
												newItem.Parameter2 = item.Parameter2;
												links.Add(newItem);
											}
										}
										// Removal happens even when no replacement was queued, for
										// example when the target is not a RouteInfomationText.
										entity.DeleteLinkageItem(item.Name);
									}
									else if (i > index)
									{
										// Later indices move down by one, so deleting point 2
										// turns "P(5)" into "P(4)", with the prefix and suffix
										// rebuilt as in the insert case.
										var text = s;
										var n = s.IndexOf("(");
										if (n >= 0)
										{
											text = s.Substring(0, n + 1);
											text += (i - 1).ToString();
											var m = s.IndexOf(")");
											if (m >= 0)
												text += s.Substring(m);
										}
										var newItem = new LinkageItem();
										newItem.Name = item.Name;
										newItem.ID = item.ID;
										newItem.Parameter1 = text;
										newItem.Parameter2 = item.Parameter2;
										links.Add(newItem);
										entity.DeleteLinkageItem(item.Name);
									}
									else if (i == (index - 1))
									{
										//2021/03/13 削除した構成点位置が、終点位置であった場合に、リンク情報も削除する
										//削除した構成点位置が、終点位置でなかった場合は、リンク情報が対応している配線図シンボルは 終点位置でないため本配線図シンボルにリンクされない
										//但し、リンク位置はヘッダー部分も構成点位置の一つで設定状態が異なるため特別扱い

										if (index >= pointArray.Count)
										{
											// A parameter containing "[" is deleted outright, with
											// no replacement.
											if (s.Contains("["))
											{
												entity.DeleteLinkageItem(item.Name);
											}
											else if (s.StartsWith("PassLinkedCenterPoint"))
											{
												// A PassLinkedCenterPoint parameter is always
												// deleted, and it is re-added with the route text's
												// wire number only for a RouteInfomationLink to a
												// RouteInfomationText. Parameters that match neither
												// test are kept.
												if (item.Name == "RouteInfomationLink")
												{
													if (FindEntity(item.ID) is RouteInfomationText text)
													{
														var newItem = new LinkageItem();
														newItem.Name = item.Name;
														newItem.ID = item.ID;
														newItem.Parameter1 = PrmName.get_PassLinkedCenterPoints(text.GetElectricWireLinkNo(this));
														newItem.Parameter2 = item.Parameter2;
														links.Add(newItem);
													}
												}
												entity.DeleteLinkageItem(item.Name);
											}
										}
									}
								}
							}
						}
						// Queued replacements are re-added only after every item of this entity
						// has been examined.
						foreach (var item in links)
						{
							entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
						}
					}
				}
			}
		}

		/// <summary>
		/// 配線矢印、アステリクスの方向ベクトルを求める
		/// </summary>
		/// <param name="drawingSurface">描画対象</param>
		/// <param name="vector">配線方向ベクトル（見やすい方向に補正して返す）</param>
		/// <param name="normal">法線ベクトル（Z方向を正に補正して返す）</param>
		public void GetArticleMarkVector(IDrawingSurface drawingSurface,ref Point vector,ref Point normal)
		{
			// With no drawing surface both matrices stay identity, so the vector is only
			// sign-corrected in model space.
			var drawMatrix = Matrix.Identity;
			var drawReverseMatrix = Matrix.Identity;
			if (drawingSurface != null )
			{
				// A Viewport builds its plane matrices from its Normal and Vector; any other
				// surface supplies its own forward and reverse transforms.
				var viewport = drawingSurface as Viewport;
				if (viewport != null)
				{
					drawMatrix = Matrix.ToPlane(viewport.Normal, viewport.Vector);
					drawReverseMatrix = Matrix.FromPlane(viewport.Normal, viewport.Vector);
				}
				else
				{
					drawMatrix = drawingSurface.TransformMatrix;
					drawReverseMatrix = drawingSurface.TransformReverseMatrix;
				}
			}
			// The wire direction is taken into the drawing plane and flattened, so the angle tests
			// below work in 2D screen terms.
			vector *= drawMatrix;
			vector.Z = 0;
			// A Point.Valvavan result of zero or below against the X axis negates the vector, and
			// against the Z axis negates the normal. The normal is only flipped; it is never
			// transformed.
			if (Point.Valvavan(Point.XVector, vector) <= 0) { vector = -vector; }
			if (Point.Valvavan(Point.ZVector, normal) <= 0) { normal = -normal; }
			//垂直に近い場合は上向き、それ以外は右向きにそろえる
			var angle = (vector.AngleXY(Point.XVector));
			angle=Angle.Revise360(angle);
			if ((Point.Valvavan(vector, Point.YVector) > 0 && angle >= 90 && angle <= 105)
				|| (Point.Valvavan(vector, Point.YVector) <= 0 && angle >= 75 && angle <= 90))
			{
				if (Point.Valvavan(Point.YVector, vector) <= 0)
				{
					vector = -vector;
				}
			}
			else
			{
				if (Point.Valvavan(Point.XVector, vector) <= 0) { vector = -vector; }
			}
			// A near-zero vector becomes Point.Empty before UnitVector. The result is mapped back
			// through the reverse matrix, so callers receive a model-space direction.
			if (vector.IsNear()) { vector = Point.Empty; }
			vector = vector.UnitVector() * drawReverseMatrix;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 設定値と、見やすい方向から角下付文字の表示方向を求める
		/// </summary>
		/// <param name="drawingSurface">描画対象</param>
		/// <param name="parallelVector">配線方向ベクトル（見やすい方向）</param>
		/// <param name="mode">0:配線の方向／1:水平方向／2:垂直方向</param>
		/// <param name="ArticleMarkReverse">矢印アステリクスの反転</param>
		/// <param name="SubscriptReverse">角下付文字反転</param>
		/// <returns>角下付文字の表示方向</returns>
		public Point GetSubscriptVector(IDrawingSurface drawingSurface, Point parallelVector, SubscriptAngleMode mode,bool ArticleMarkReverse ,bool SubscriptReverse)
		{
			Point vector = default(Point);
			// drawingSurface is read before the switch with no null check, so callers must pass a
			// surface here.
			var drawReverseMatrix = drawingSurface.TransformReverseMatrix;
			switch (mode)
			{
				case SubscriptAngleMode.Parallel://配線の方向
					vector = parallelVector;
					// In parallel mode the direction is reversed only when exactly one of the two
					// reverse flags is set, so setting both cancels out.
					if (ArticleMarkReverse != SubscriptReverse)
					{
						vector.Reverse();
					}
					break;
				case SubscriptAngleMode.Horizon://水平方向
					// Horizontal and vertical modes map the screen X or Y axis back to model
					// space, and only SubscriptReverse flips them. Unknown modes return
					// parallelVector unchanged.
					vector = Point.XVector * drawReverseMatrix;
					if (SubscriptReverse)
					{
						vector.Reverse();
					}
					break;
				case SubscriptAngleMode.Vertical://垂直方向
					vector = Point.YVector * drawReverseMatrix;
					if (SubscriptReverse)
					{
						vector.Reverse();
					}
					break;
				default:
					vector = parallelVector;
					break;
			}
			GC.KeepAlive(this);
			return vector;
		}

		/// <summary>
		/// 配線機能下書き線・表面部隠面ハッチングの作成
		/// </summary>
		/// <param name="drawingSurface">対象描画</param>
		/// <param name="entity">自動配線以外のシンボル</param>
		/// <param name="instantID">隠面ハッチング用表示アイテム用のID</param>
		/// <returns>全ての表示系線、表示アイテム</returns>
		private List<HiddenLineMarkViewItem> GetAutoWiringHiddenLineMarkViewItems(IDrawingSurface drawingSurface, ElectricWire entity, ref short instantID)
		{
			List<Bezier> meBezes = null;
			List<Bezier> chkBezes = null;
			Dictionary<int, int> dicME = null;
			Dictionary<int, int> dicCHK = null;
			FacilityEntity meStartEntity = null;
			FacilityEntity meEndEntity = null;
			FacilityEntity chkStartEntity = null;
			FacilityEntity chkEndEntity = null;
			Primitives.Primitives meStartSymbol = null;
			Primitives.Primitives meEndSymbol = null;
			Primitives.Primitives chkStartSymbol = null;
			Primitives.Primitives chkEndSymbol = null;
			// Without a drawing surface nothing can be projected, so an empty list is returned.
			if (drawingSurface == null)
			{
				return new List<HiddenLineMarkViewItem>();

			}
			meStartEntity = null;
			meEndEntity = null;
			meStartSymbol = null;
			meEndSymbol = null;
			// This wire's path is built from its gap vectors and GetLinkPoints, which also reports
			// the symbols at both ends; those symbols are then used to trim the path.
			Point meEndGap = GetEndGapVector(drawingSurface);
			Point meStartGap = GetStartGapVector(drawingSurface);
			PointArray meLinePointArray = GetLinkPoints(drawingSurface, meStartGap, meEndGap, false, ref meStartSymbol, ref meEndSymbol, ref meStartEntity, ref meEndEntity);
			meBezes = null;
			dicME = null;
			// A curve with at least three points goes through Bezier trimming. Each Bezier becomes
			// a four-point array, the list is cleared, and only arrays still holding more than
			// three points are turned back into Beziers. dicME ends as the trim map of the last
			// Bezier kept.
			if (IsCurve && Points.Count >= 3)
			{
				meBezes = GetBeziers(meLinePointArray);
				var meBezierPointArrays = new List<PointArray>();
				foreach (Bezier bezier in meBezes)
				{
					var bezierPoints = new PointArray();
					bezierPoints.Add(bezier.S);
					bezierPoints.Add(bezier.C1);
					bezierPoints.Add(bezier.C2);
					bezierPoints.Add(bezier.E);
					meBezierPointArrays.Add(bezierPoints);
				}
				meBezes.Clear();
				var meTrimMaps = new List<Dictionary<int, int>>();
				SymbolTrimToBezier(drawingSurface, meStartSymbol, meEndSymbol, meBezierPointArrays, null, null, meTrimMaps);
				int meBezierIndex = 0;
				foreach (PointArray trimmedPoints in meBezierPointArrays)
				{
					if (trimmedPoints != null && trimmedPoints.Count > 3)
					{
						var trimmedBezier = default(Bezier);
						trimmedBezier.S = trimmedPoints[0];
						trimmedBezier.C1 = trimmedPoints[1];
						trimmedBezier.C2 = trimmedPoints[2];
						trimmedBezier.E = trimmedPoints[3];
						meBezes.Add(trimmedBezier);
						dicME = meTrimMaps[meBezierIndex];
					}
					meBezierIndex++;
				}
			}
			else
			{
				// Straight wires are trimmed as a single polyline, and the first trimmed array and
				// its map are adopted when they exist.
				var meLineArrays = new List<PointArray>();
				meLineArrays.Add(meLinePointArray);
				var meLineMaps = new List<Dictionary<int, int>>();
				SymbolTrimToLine(drawingSurface, meStartSymbol, meEndSymbol, meLineArrays, null, null, null, meLineMaps);
				if (meLineArrays.Count > 0) meLinePointArray = meLineArrays[0];
				if (meLineMaps.Count > 0) dicME = meLineMaps[0];
			}
			chkStartEntity = null;
			chkEndEntity = null;
			chkStartSymbol = null;
			chkEndSymbol = null;
			// The other wire goes through the same steps, giving chkBezes or checkLinePointArray
			// together with dicCHK.
			Point checkEndGap = entity.GetEndGapVector(drawingSurface);
			Point checkStartGap = entity.GetStartGapVector(drawingSurface);
			PointArray checkLinePointArray = entity.GetLinkPoints(drawingSurface, checkStartGap, checkEndGap, false, ref chkStartSymbol, ref chkEndSymbol, ref chkStartEntity, ref chkEndEntity);
			chkBezes = null;
			dicCHK = null;
			if (entity.IsCurve && entity.Points.Count >= 3)
			{
				chkBezes = entity.GetBeziers(checkLinePointArray);
				var chkBezierPointArrays = new List<PointArray>();
				foreach (Bezier chkBezier in chkBezes)
				{
					var chkBezierPoints = new PointArray();
					chkBezierPoints.Add(chkBezier.S);
					chkBezierPoints.Add(chkBezier.C1);
					chkBezierPoints.Add(chkBezier.C2);
					chkBezierPoints.Add(chkBezier.E);
					chkBezierPointArrays.Add(chkBezierPoints);
				}
				chkBezes.Clear();
				var chkTrimMaps = new List<Dictionary<int, int>>();
				SymbolTrimToBezier(drawingSurface, chkStartSymbol, chkEndSymbol, chkBezierPointArrays, null, null, chkTrimMaps);
				int chkBezierIndex = 0;
				foreach (PointArray chkTrimmedPoints in chkBezierPointArrays)
				{
					if (chkTrimmedPoints != null && chkTrimmedPoints.Count > 3)
					{
						var trimmedBezier = default(Bezier);
						trimmedBezier.S = chkTrimmedPoints[0];
						trimmedBezier.C1 = chkTrimmedPoints[1];
						trimmedBezier.C2 = chkTrimmedPoints[2];
						trimmedBezier.E = chkTrimmedPoints[3];
						chkBezes.Add(trimmedBezier);
						dicCHK = chkTrimMaps[chkBezierIndex];
					}
					chkBezierIndex++;
				}
			}
			else
			{
				var chkLineArrays = new List<PointArray>();
				chkLineArrays.Add(checkLinePointArray);
				var chkLineMaps = new List<Dictionary<int, int>>();
				SymbolTrimToLine(drawingSurface, chkStartSymbol, chkEndSymbol, chkLineArrays, null, null, null, chkLineMaps);
				if (chkLineArrays.Count > 0) checkLinePointArray = chkLineArrays[0];
				if (chkLineMaps.Count > 0) dicCHK = chkLineMaps[0];
			}
			var viewItems = new List<HiddenLineMarkViewItem>();
			// There are four pairings of curve and polyline. Create is called for every piece
			// pair, and instantID is passed by ref so its value carries from one call to the next.
			if (meBezes != null)
			{
				if (chkBezes != null)
				{
					for (int i = 0; i < meBezes.Count; i++)
					{
						var meBezier = meBezes[i];
						for (int k = 0; k < chkBezes.Count; k++)
						{
							var chkBezier = chkBezes[k];
							var createdItems = HiddenLineMarkViewItem.Create(drawingSurface, ref instantID, false, this, i, meBezier, entity, k, chkBezier, dicME, dicCHK);
							viewItems.AddRange(createdItems);
						}
					}
					// Items whose XY lies near the other wire's first or last point, in drawing
					// coordinates, are removed. j-- keeps the index on the item that slid into the
					// removed slot.
					if (chkBezes.Count > 0)
					{
						var startMatrix = drawingSurface.TransformMatrix;
						var firstBezier = chkBezes[0];
						var startPoint = firstBezier.S * startMatrix;
						var endMatrix = drawingSurface.TransformMatrix;
						var lastBezier = chkBezes[chkBezes.Count - 1];
						var endPoint = lastBezier.E * endMatrix;
						for (int j = 0; j < viewItems.Count; j++)
						{
							var itemPoint = viewItems[j].Point;
							if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
							{
								continue;
							}
							viewItems.RemoveAt(j);
							j--;
						}
					}
				}
				else
				{
					for (int k = 0; k < meBezes.Count; k++)
					{
						var meBezier = meBezes[k];
						// A polyline with fewer than two points has no segments, so it yields no
						// items here.
						for (int l = 0; l < checkLinePointArray.Count - 1; l++)
						{
							var createdItems = HiddenLineMarkViewItem.Create(drawingSurface, ref instantID, false, this, k, meBezier, entity, l, checkLinePointArray, dicME, dicCHK);
							viewItems.AddRange(createdItems);
						}
					}
					if (checkLinePointArray.Count > 0)
					{
						var startMatrix = drawingSurface.TransformMatrix;
						var startPoint = checkLinePointArray[0] * startMatrix;
						var endMatrix = drawingSurface.TransformMatrix;
						var endPoint = checkLinePointArray[checkLinePointArray.Count - 1] * endMatrix;
						for (int j = 0; j < viewItems.Count; j++)
						{
							var itemPoint = viewItems[j].Point;
							if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
							{
								continue;
							}
							viewItems.RemoveAt(j);
							j--;
						}
					}
				}
				// After the other wire's ends, items at this wire's own first or last point are
				// removed the same way.
				if (meBezes.Count > 0)
				{
					var startMatrix = drawingSurface.TransformMatrix;
					var firstBezier = meBezes[0];
					var startPoint = firstBezier.S * startMatrix;
					var endMatrix = drawingSurface.TransformMatrix;
					var lastBezier = meBezes[meBezes.Count - 1];
					var endPoint = lastBezier.E * endMatrix;
					for (int i = 0; i < viewItems.Count; i++)
					{
						var itemPoint = viewItems[i].Point;
						if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
						{
							continue;
						}
						viewItems.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				if (chkBezes != null)
				{
					for (int k = 0; k < meLinePointArray.Count - 1; k++)
					{
						for (int i = 0; i < chkBezes.Count; i++)
						{
							var chkBezier = chkBezes[i];
							var createdItems = HiddenLineMarkViewItem.Create(drawingSurface, ref instantID, false, this, k, meLinePointArray, entity, i, chkBezier, dicME, dicCHK);
							viewItems.AddRange(createdItems);
						}
					}
					if (chkBezes.Count > 0)
					{
						var startMatrix = drawingSurface.TransformMatrix;
						var firstBezier = chkBezes[0];
						var startPoint = firstBezier.S * startMatrix;
						var endMatrix = drawingSurface.TransformMatrix;
						var lastBezier = chkBezes[chkBezes.Count - 1];
						var endPoint = lastBezier.E * endMatrix;
						for (int j = 0; j < viewItems.Count; j++)
						{
							var itemPoint = viewItems[j].Point;
							if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
							{
								continue;
							}
							viewItems.RemoveAt(j);
							j--;
						}
					}
				}
				else
				{
					for (int l = 0; l < meLinePointArray.Count - 1; l++)
					{
						for (int i = 0; i < checkLinePointArray.Count - 1; i++)
						{
							var createdItems = HiddenLineMarkViewItem.Create(drawingSurface, ref instantID, false, this, l, meLinePointArray, entity, i, checkLinePointArray, dicME, dicCHK);
							viewItems.AddRange(createdItems);
						}
					}
					if (checkLinePointArray.Count > 0)
					{
						var startMatrix = drawingSurface.TransformMatrix;
						var startPoint = checkLinePointArray[0] * startMatrix;
						var endMatrix = drawingSurface.TransformMatrix;
						var endPoint = checkLinePointArray[checkLinePointArray.Count - 1] * endMatrix;
						for (int j = 0; j < viewItems.Count; j++)
						{
							var itemPoint = viewItems[j].Point;
							if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
							{
								continue;
							}
							viewItems.RemoveAt(j);
							j--;
						}
					}
				}
				if (meLinePointArray.Count > 0)
				{
					var startMatrix = drawingSurface.TransformMatrix;
					var startPoint = meLinePointArray[0] * startMatrix;
					var endMatrix = drawingSurface.TransformMatrix;
					var endPoint = meLinePointArray[meLinePointArray.Count - 1] * endMatrix;
					for (int i = 0; i < viewItems.Count; i++)
					{
						var itemPoint = viewItems[i].Point;
						if (!itemPoint.IsNearXY(startPoint) && !itemPoint.IsNearXY(endPoint))
						{
							continue;
						}
						viewItems.RemoveAt(i);
						i--;
					}
				}
			}
			// When an item lies near any later item, the earlier one is removed and the same index
			// is checked again. So for points A, A' and B with A near A', A' and B survive.
			for (int i = 0; i < viewItems.Count; i++)
			{
				for (int j = i + 1; j < viewItems.Count; j++)
				{
					var otherPoint = viewItems[j].Point;
					var itemPoint = viewItems[i].Point;
					if (!itemPoint.IsNearXY(otherPoint))
					{
						continue;
					}
					viewItems.RemoveAt(i);
					i--;
					j--;
					break;
				}
			}
			GC.KeepAlive(this);
			return viewItems;
		}
		/// <summary>
		/// 配線図シンボルの自動配線機能が持つ、矢印・アステリクス情報の内、指定したIDの設定を取得
		/// </summary>
		/// <param name="id">配線矢印アステリクス配置リストから取得する、配線矢印アステリクスのID</param>
		/// <returns>配線矢印アステリクスのID一致の配線矢印アステリクスの設定</returns>
		private ArticleMarkItem GetArticleMarkItem(short id)
		{
			// Linear search over the mark list; null is returned when no mark has the ID.
			foreach (var articleMarkItem in articleMarkItems)
			{
				if (articleMarkItem.ID == id)
				{
					GC.KeepAlive(this);
					return articleMarkItem;
				}
			}
			return null;
		}

		/// <summary>
		/// 配線構成点に対して、構成する配線の始点に延長移動させた配線矢印アステリクスの調整
		/// </summary>
		/// <param name="addLength">延長した構成点間距離</param>
		/// <param name="start">対象となる配線矢印配線アステリクスの開始位置を通過する場合=true</param>
		private void OffSetArticleMarkPoints(double addLength, bool start)
		{
			// Marks are kept as fractions of the length. Each fraction is turned into a distance
			// and re-divided by the extended length. Example: length 10, addLength 5, mark 0.4
			// gives 9/15 = 0.6 when start is false and 4/15 when start is true. The current Points
			// length is treated as the length before extending.
			short[] articleMarkIDs = GetArticleMarkIDs();
			double length = GetLength(Points);
			double offset = 0.0;
			if (!start)
			{
				offset = addLength;
			}
			for (int i = 0; i < articleMarkIDs.Length; i++)
			{
				short markID = articleMarkIDs[i];
				double markLength = get_ArticleMarkPosition(markID) * length;
				set_ArticleMarkPosition(markID, (markLength + offset) / (length + addLength));
			}
		}
		/// <summary>
		/// 配線構成点に対して、配線の向きを反転向きに移動させた配線矢印アステリクスの調整
		/// </summary>
		private void ReverseArticleMarkPoints()
		{
			// Reversing the wire mirrors each fraction, so 0.25 becomes 0.75.
			short[] articleMarkIDs = GetArticleMarkIDs();
			for (int i = 0; i < articleMarkIDs.Length; i++)
			{
				short markID = articleMarkIDs[i];
				double value = 1.0 - get_ArticleMarkPosition(markID);
				set_ArticleMarkPosition(markID, value);
			}
		}

		/// <summary>
		/// 配線の分割時に配線状態の全ての配線矢印アステリクスを分割した配線に対して適用する
		/// </summary>
		/// <param name="electricWire1">配線矢印アステリクスの取得元の配線</param>
		private void ConnectArticleMarkPoints(ElectricWire electricWire1)
		{
			// Each mark of the source wire is recreated on this wire, and a new ID of 0 skips that
			// mark. The fraction is copied unchanged, so it now applies to this wire's own length.
			short[] articleMarkIDs = electricWire1.GetArticleMarkIDs();
			for (int i = 0; i < articleMarkIDs.Length; i++)
			{
				short sourceID = articleMarkIDs[i];
				ArticleMarkItem articleMarkItem = electricWire1.GetArticleMarkItem(sourceID);
				short newID = AddArticleMark();
				if (newID != 0)
				{
					set_ArticleMarkPosition(newID, articleMarkItem.Position);
					set_ArticleMarkReverse(newID, articleMarkItem.Reverse);
					set_ArticleMarkSubscriptReverse(newID, articleMarkItem.SubscriptReverse);
					set_ArticleMarkSubscriptAlignment(newID, articleMarkItem.SubscriptAlignment);
				}
			}
		}
		#endregion
	}
}
