/*
 * Builds the drawing primitives for a rack run between its two chained end items, for one drawing
 * surface. The rack line is clipped against the viewport into segments. In zone or floor check
 * mode, one color is computed per segment. Each visible segment gets a pair of side cubes. When
 * hide areas exist, hatched full-length cubes are added, and the gaps between the areas are
 * redrawn as visible cubes. Reduced display levels add flat beam cubes over the segments already
 * drawn. Child beams, a cover and hide marks follow. The stages share the segment index: it keys
 * zoneColors, drawedBeamInfo and most primitive names in the returned collection.
 */
using ValleLia.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using SystemColors = ValleLia.Tools.SystemColors;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Facility
{
    public partial class ElRack : ElRackParts, IModifyOnAxis, IRoute, IMeasureWHNotation, IDordeNoExport
	{
		/// <summary>
		/// Returns an empty collection when clipping leaves no segment; clipped is filled by
		/// GetClipLine, and thisNode may be replaced with the resolved container node in the
		/// reduced-display pass.
		/// </summary>
		private Primitives.Primitives GetPrimitivesRack
			(IDrawingSurface drawingSurface, ref ContainerNode thisNode, bool clipCheck, ref bool clipped)
		{
			// items[1] and items[2] are the start and end ends; their points bound every line
			// built below.
			ChainedItem sStart = this.items[1];
			ChainedItem eEnd = this.items[2];

//線レベルのチェック
//zoneInnnerLinesの生成
			ZoneLines zoneInnerLines = null;
            // Zone or floor inner lines are only built when the viewport ID differs from this
            // constant; zone check mode wins over floor check mode, and floor mode applies only to
            // shafts.
            if (drawingSurface.ViewportID != 2147483651u)
            {
                if (CheckModeSetting.IsZoneCheckMode())
                {
                    zoneInnerLines = this.GetZoneInnerLines(sStart.Point, eEnd.Point, true);
                }
                else if (CheckModeSetting.IsFloorCheckMode() && this.IsShaft)
                {
                    zoneInnerLines = this.GetFloorInnerLines(sStart.Point, eEnd.Point, true);
                }
            }

            Line line = new Line(sStart.Point, eEnd.Point);

			// Set by GetClipLine and forced back to false below when hide marks cannot be shown.
			bool clipVectorChanged = false;

            //描画線分のクリップ
			ViewportClipBox.ClipLineResultList LineList  
				= this.GetClipLine(drawingSurface, clipCheck, line, ref clipVectorChanged, ref clipped);
			// Stays null outside check mode, and null makes every later stage skip recoloring;
			// when set it is indexed by LineList position.
			List<Color> zoneColors = null;
            List<int> zoneColorsIndex = null; ;
            if (this.CheckModeSetting.IsZoneCheckMode() || (this.CheckModeSetting.IsFloorCheckMode() && this.IsShaft))
            {
                if (drawingSurface.ViewportID != 2147483651u)
                {
                    zoneColors = this.GetZoneColors(zoneInnerLines, LineList, ref zoneColorsIndex);
                }
            }

			//色の初期セット
			Color zoneColor動作開始区間 = Application.SystemColors.CheckModeUnsetEntity;
			if (zoneInnerLines != null)
			{
				zoneInnerLines.GetColor(sStart.Point, zoneColor動作開始区間);
			}
			Color zoneColor動作終点区間 = Application.SystemColors.CheckModeUnsetEntity;
			if (zoneInnerLines != null)
			{
				zoneInnerLines.GetColor(eEnd.Point, zoneColor動作終点区間);
			}
			

			Line beamLine = new Line(sStart.Point, eEnd.Point);  //描画線

			Primitives.Primitives primitives = new Primitives.Primitives(); 
			
			// Nothing survived clipping, so the empty collection is returned; GC.KeepAlive keeps
			// this entity reachable up to the return.
			if( LineList.Count==0)
			{
				GC.KeepAlive(this);
				return primitives;
			}

			//理想方向ベクトルの設定
			Matrix mx = drawingSurface.TransformReverseMatrix;
			// The view direction is the Z axis taken through the surface's reverse transform; it
			// decides whether hide marks can be shown.
			Point idealNormal = Point.ZVector * mx; //視線方向

            
			//Hide（ハモニカ）マークを使うかどうか決める
			bool canDispHideMark=items[1].canDispHideMark(idealNormal); 
			// Without hide marks, a changed clip vector must not be reported to
			// AddPrimitivesClipMarks.
			if ( !canDispHideMark)
				clipVectorChanged = false;

			//切り欠きリストの得る
			HideAreaList clippedArea  //新アルゴリズム
				= this.GetHideAreaList(drawingSurface);
			
			//補正不要で切り欠きエリアを計算するためにコピー
			if( clippedArea != null)
			{
				// Entries are removed from the list below, so the list is cloned first.
				clippedArea = clippedArea.Clone();
			
				// When no segment has SW 0, every hide area not lying on at least one clipped
				// segment is dropped.
				if( ! LineList.ContainsSW(0))//始点終点共に動かされていない
				{
					bool c2 = false, c3 = false;
					for(int i = 0; i < clippedArea.Count; i++ )
					{
						bool onClipLine = false;
						foreach (ViewportClipBox.ClipLineResult lr in LineList)
						{
							if (ClipOnLine(new Line(clippedArea[i].S, clippedArea[i].E), lr.Line, ref c2, ref c3))
							{
								onClipLine = true;
								break;
							}
						}
						if( !onClipLine)
						{
							clippedArea.RemoveAt(i);
							// Stepping back after RemoveAt keeps the next entry from being
							// skipped; with 3 areas and index 1 removed, i returns to 1 and tests
							// the former index 2.
							i--;
						}
					}
				}
				if( clippedArea.Count == 0)//一個もなかったら扱いをhide無し条件にして省く
				{
					// An emptied list is turned into null, so all later stages take the
					// no-hide-area path.
					clippedArea = null;
				}
			}

			Point vector = this.Vector;  //ベクトル

			//ベクトル方向を逆にする
			if (this.IsInversionRoute())//逆線の時
			{
				// Inverted routes run the other way, so the vector used for offsets and child beam
				// positions is reversed.
				vector = -this.Vector;
			}

			Point primaryNormal = vector; //主法線方向ベクトル

			Point girderDirection = Point.ZVector; //桁による方向
			Point girderWidth = Point.ZVector;//桁にそう幅方向
			double girderHeight = 0;//桁直交方向の太さ
			double girderLength = 0;//桁に沿った方向の太さ

			// The orientation depends on both ends: if Value1 >= Value2 at each end (e.g. 300 x
			// 100 at both), the girder follows Normal with RackHeight as thickness; otherwise
			// YVector and RackWidth are used and the two sizes swap roles.
			if (this.items[1].Size.Value1 >= this.items[1].Size.Value2 && 
				this.items[2].Size.Value1 >= this.items[2].Size.Value2) //縦で渡しているならば
			{
				girderDirection  = this.Normal;
				girderWidth = this.YVector;
				girderHeight = this.RackHeight;
				girderLength = this.RackWidth;
			}
			else
			{
				girderDirection  = this.YVector;
				girderWidth = this.Normal;
				girderHeight = this.RackWidth;
				girderLength = this.RackHeight;
			}

			// For a rack not parallel to Z, a girder direction whose Z is below 0.001 is flipped
			// together with the width direction.
			if( !Point.ZVector.IsParallel(primaryNormal))
			{
				//理想がZベクトルと平行でない時は、Zがマイナスになってアンカーが埋まるのを防ぐため
				if( girderDirection.Z < 0.001)
				{
					girderDirection.op_MultiplicationAssignment(-1.0);
					girderWidth.op_MultiplicationAssignment(-1.0);
				}
			}

			//入れ替えた時は方向を抜く品の逆
			if( this.ElRackBendInvertGirderPosition)
			{
				// This flip comes after the one above, so when both apply they cancel.
				girderDirection.op_MultiplicationAssignment(-1.0);
				girderWidth.op_MultiplicationAssignment(-1.0);
			}

			FacilityEntity.DisplayLevelFlag reduce;

			// Plane views always draw at Normal level; other views use the per-viewport level, and
			// MoreSimple drops to Simple when the view looks straight along the rack vector.
			if( drawingSurface.Type == DrawingSurfaceType.PlaneView)
			{
				reduce = FacilityEntity.DisplayLevelFlag.Normal;
			}
			else
			{
				reduce = this.get_DisplayLevel(drawingSurface.ViewportID);
				if( reduce == FacilityEntity.DisplayLevelFlag.MoreSimple)
				{
					//平線図形を直線的にいかに追加出来る方向を求める
					Point vector2 = this.Vector;


					Matrix mx2 = drawingSurface.TransformReverseMatrix;

					Point normal2 = Point.ZVector * mx2;
					
					if( normal2.IsParallel(vector2) == true)//視線と平行なとき
					{
						reduce = FacilityEntity.DisplayLevelFlag.Simple;
					}
				}
			}

			double beamWidth = this.BeamWidth;
			// At any reduced level the side cubes get zero width.
			if( reduce != FacilityEntity.DisplayLevelFlag.Normal)
			{
				beamWidth = 0;
			}

			// Offset from the center line to each side cube center: half the girder length minus
			// half the beam width; girderLength 400 and beamWidth 50 give 175, so the outer faces
			// sit at plus and minus 200.
			Point distanceRackPost = girderWidth * (girderLength*0.5 - beamWidth*0.5);//桁方向の壁面間距離


			// Template cloned for every side cube, so only depth, center and hide flags vary per
			// cube.
			Cube cubeFirst = new Cube();//梁も含めた最初の描画用
			cubeFirst.ShapeOfLower.Normal = primaryNormal;
			cubeFirst.ShapeOfLower.Vector = girderWidth;
			cubeFirst.ShapeOfLower.Width = beamWidth;
			cubeFirst.ShapeOfLower.Height = girderHeight;
			
				   
			// Records the adjusted line of each segment index that received side cubes; the
			// reduced beam pass and the cover pass draw only over these.
			Dictionary<int, Line> drawedBeamInfo = new Dictionary<int, Line>();
			int count2 = 0;
			
//分節ごとのループ
			for (int ix = 0; ix < LineList.Count; ix++)
			{
				ViewportClipBox.ClipLineResult lr = LineList[ix];

				Line tmpLine = beamLine;

//補正判定と補正線のセットを行う
//クリップ線sw の状態フラグ作成
				int sw = lr.SW;
				// SW 0 marks both ends as corrected, 2 only the start and 1 only the end; any
				// other value, such as 3, marks neither.
				bool cs = sw == 0 || sw == 2;
				bool ce = sw == 0 || sw == 1;

//ハモニカ補正状態フラグの作成
				bool divS = false;
				bool divE = false;
				bool isAddPrim;

				// Both calls are the same except that, with hide areas, a changed clip vector is
				// always passed as false.
				if (clippedArea != null) //切り欠きあり（ハモニカは全て）
				{
					isAddPrim = AddPrimitivesClipMarks(primitives, 0, true, ref tmpLine, lr.Line, sStart, eEnd,
						                                         ref divS, ref divE, false, ix, drawingSurface, idealNormal, zoneColors, zoneColorsIndex);
				}
				else
				{
					//切り欠きの無い状態
					isAddPrim = AddPrimitivesClipMarks(primitives, 0, true, ref tmpLine, lr.Line, sStart, eEnd,
						                                         ref divS, ref divE, clipVectorChanged, ix,
						                                         drawingSurface, idealNormal, zoneColors, zoneColorsIndex);
				}

				if (isAddPrim)
				{
					// The suffix is "S" for start-only correction, "E" for end-only, empty when
					// both ends are corrected, and a running count from 1 when neither end is.
					string  suffixCubeName = "";
					if (cs) //補正
					{
						if (!ce)
						{
							suffixCubeName = "S";
						}
						//StartEndChangedなので何もしない
					}
					else
					{
						if (ce)
						{
							suffixCubeName = "E";
						}
						else
						{
							//柱間の空間は数え
							count2++;
							suffixCubeName = count2.ToString();
						}
					}
					Cube cube = cubeFirst.Clone() as Cube;
					// Depth is the length of the line as adjusted by AddPrimitivesClipMarks, and
					// the two cubes sit on opposite sides of its start point.
					cube.Depth = tmpLine.Length();
					cube.ShapeOfLower.Center = tmpLine.S + distanceRackPost;

					// An end face is hidden when either AddPrimitivesClipMarks or the clip result
					// marks a division there.
					cube.HideShapeOfLower = (divS || lr.DivS); 
					cube.HideShapeOfUpper = (divE || lr.DivE);
					Cube cube2 = cube.Clone() as Cube;
					cube2.ShapeOfLower.Center = tmpLine.S - distanceRackPost;
                        
					// With hide areas, the full-length cubes are stored under Hide names and
					// hatched, and they take no zone color; the visible gaps are added in the next
					// pass.
					if (clippedArea != null) //補正サインを生成する条件
					{
						// 切断用プリミティブはハッチング
						primitives.Add("cubeLHide" + suffixCubeName, cube);
						primitives.Add("cubeRHide" + suffixCubeName, cube2);
						SetHideAreaMode(cube);
						SetHideAreaMode(cube2);
					}
					else 
					{
						if (zoneColors != null)
						{
							cube.SetPenColor(zoneColors[ix]);
							cube.SetCGColor(zoneColors[ix]);
							cube2.SetPenColor(zoneColors[ix]);
							cube2.SetCGColor(zoneColors[ix]);
						}
						primitives.Add("cubeL" + suffixCubeName, cube);
						primitives.Add("cubeR" + suffixCubeName, cube2);
					}
					// Stored only when cubes were added, so later passes skip segments that
					// produced nothing.
					drawedBeamInfo[ix] = tmpLine;
				} 
			}
//切り欠きあった時の切り欠き表示を行う
			if( clippedArea != null)
			{
				// Declared outside the loops so suffixes keep rising across all segments.
				int count = 0;//カウントを確保しておく
				for (int ix = 0; ix < LineList.Count; ix++)
				{
					ViewportClipBox.ClipLineResult lr = LineList[ix];

					//平線形における始点及び終点端部処理
					bool isMactchStart = (clippedArea[0].S.IsNear(beamLine.S)) 
											&& canDispHideMark;
					bool isMatchEnd = (clippedArea[clippedArea.Count-1].E.IsNear(beamLine.E)) 
											&& canDispHideMark;
//切り欠きエリア線の描画
					for( int j = 0; j <= clippedArea.Count; j++)
					{
						//補正を使うので線分の再構成が必要
						Line areaLine;
						if( j == clippedArea.Count )
						{
							areaLine = new Line(clippedArea[j-1].E, beamLine.E );
						}
						else if ( j == 0 )
						{
							areaLine = new Line(beamLine.S, clippedArea[0].S);
						}
						else
						{
							areaLine = new Line(clippedArea[j-1].E, clippedArea[j].S);
						}

						// Zero-length gaps, such as an area beginning exactly at the rack start,
						// yield no cubes.
						if( Calc.IsNearZero(areaLine.Length())==true )
							continue;

						//引いた後の線分による平線形に対する補正フラグ
						bool StartChanged = false;
						int sw = lr.SW;
						// A gap counts as start-corrected only if the segment's SW allows start
						// correction and the gap begins at the rack start.
						if(sw == 0 || sw == 2)
						{
							if( areaLine.S.IsNear(beamLine.S) )
								StartChanged = true;
						}
						bool EndChanged = false;
						if(sw == 0 || sw == 1)
						{
							if( areaLine.E.IsNear(beamLine.E) )
								EndChanged = true;
						}


						//ハモニカ補正状態及び線分を共有する補正可能値の作成
						bool divS2;
						// At the corrected rack start the face follows the area match; anywhere
						// else it follows whether hide marks are allowed.
						if( StartChanged )
						{
							divS2 = isMactchStart;
						}
						else
						{
							divS2 = canDispHideMark;
						}
				
						bool divE2;
						if( EndChanged )
						{
							divE2 = isMatchEnd;
						}
						else
						{
							divE2 = canDispHideMark;
						}


				
						bool isAddPrimHide = AddPrimitivesClipMarks
							(primitives, 0, false, ref areaLine,lr.Line, sStart, eEnd,
							                     ref divS2, ref divE2, clipVectorChanged, ix, drawingSurface, idealNormal, zoneColors, zoneColorsIndex);

						if (isAddPrimHide)
						{
							Cube cube;
							string  suffixCubeName = "";
							if( StartChanged)
							{
								if(!EndChanged)
								{
									//Sである
									suffixCubeName = "S";
								}
							}
							else
							{
								if( EndChanged)
								{
									suffixCubeName = "E";
								}
								else
								{
									//両方とも補正されてない
									//切り欠かれたので数える
									count++;
									suffixCubeName = count.ToString();
								}
							}

							// Visible gap cubes use the plain cubeL/cubeR names with the same
							// suffix rules, and they are colored by segment.
							cube = cubeFirst.Clone() as Cube;
							cube.Depth = areaLine.Length();
							cube.ShapeOfLower.Center = areaLine.S + distanceRackPost;
							cube.HideShapeOfLower = (divS2 || lr.DivS); 
							cube.HideShapeOfUpper = (divE2 || lr.DivE);

							Cube cube2 = cube.Clone() as Cube;
							cube2.ShapeOfLower.Center = areaLine.S - distanceRackPost;

							if (zoneColors != null)
							{
								cube.SetPenColor(zoneColors[ix]);
								cube.SetCGColor(zoneColors[ix]);
								cube2.SetPenColor(zoneColors[ix]);
								cube2.SetCGColor(zoneColors[ix]);
							}

							primitives.Add("cubeL" + suffixCubeName, cube);
							primitives.Add("cubeR" + suffixCubeName, cube2);
						}
					} 
				}
			}
			//平線形による背面即時が終わり

			//まぐさを点線に書き換えます
			if( reduce != FacilityEntity.DisplayLevelFlag.Normal)
			{
				// These flags hide the reduced beam's lower or upper face when the neighbouring
				// straight rack on that side is drawn at MoreSimple level.
				bool skipStairBeam = false;
				bool skipEndStrairBeam = false;
				// The node is looked up again when missing or belonging to another entity, and the
				// result is passed back to the caller through ref.
				if( thisNode == null || thisNode.ID != this.ID)
				{
					//ノードの逆引きが出来ないIdだったときだけにするため
					thisNode = this.GetContainerNode();
				}

				ContainerNode cNode = thisNode;
				
				if( cNode != null && drawingSurface.Type != DrawingSurfaceType.PlaneView)
				{
					ContainerNode adjoinedNode; 
					adjoinedNode = cNode.GetMainNodeOfParentSide();

					//親側
					if( adjoinedNode != null && adjoinedNode.ID != 0)
					{
						// Only neighbours that are ElRackStraight entities are checked; any other
						// entity type leaves the flag false.
						ElRackStraight adjoinedRack = this.FindEntity(adjoinedNode.ID) as ElRackStraight;
						if( adjoinedRack != null)
						{
							if( adjoinedRack.get_DisplayLevel(drawingSurface.ViewportID) == FacilityEntity.DisplayLevelFlag.MoreSimple)
							{
								skipStairBeam = true;
							}
						}
					}
					//枝側
					adjoinedNode = cNode.GetMainNodeOfBranchSide();
					if( adjoinedNode != null && adjoinedNode.ID != 0)
					{
						ElRackStraight adjoinedRack = this.FindEntity(adjoinedNode.ID) as ElRackStraight;
						if( adjoinedRack != null)
						{
							if(adjoinedRack.get_DisplayLevel(drawingSurface.ViewportID)
								== FacilityEntity.DisplayLevelFlag.MoreSimple)
							{
								skipEndStrairBeam = true;
							}
						}
					}
				}

				
				for (int ix = 0, ixCount = LineList.Count; ix < ixCount; ix++)
				{
					// Segments without side cubes get no reduced beam.
					if (!drawedBeamInfo.ContainsKey(ix))
						continue;

					ViewportClipBox.ClipLineResult lr = LineList[ix];
					Line beamPart = drawedBeamInfo[ix];

					//桁方向の壁面間距離          
					double providedAt = girderHeight * 0.5;
					Point providedAt1 = girderDirection * providedAt;
					Point lineS  = beamPart.S - providedAt1;

					//桁方向の壁面間距離      
					providedAt = girderHeight * 0.5;
					providedAt1 = girderDirection * providedAt;
					Point lineE = beamPart.E - providedAt1;

                    
					bool beamAdded = false;

					if( clippedArea != null)
					{//切り欠きあり
						Line clipLine = lr.Line;


						// Set only when hide marks are allowed and the first area starts at the
						// segment start, or the last area ends at the segment end.
						bool  sSta = clippedArea[0].S.IsNear(beamPart.S) && (canDispHideMark);
						bool  sEnd = clippedArea[clippedArea.Count-1].E.IsNear(beamPart.E) && (canDispHideMark);

						bool  hStart = false;
						bool hEnd = false;

						for( int j = 0 ; j < clippedArea.Count; j++ )
						{
							//端部切り欠き以外の時の補正状態のセット
							bool clipStart = false;
							bool clipEnd = false;


							if(ClipOnLine(new Line(
								clippedArea[j].S, clippedArea[j].E), 
								clipLine, ref clipStart, ref clipEnd))
							{
								List<Line> lines;
								lines = new List<Line>();

								//端部切り欠きの処理
								//既存実装の都合で追加する線を決める
								if( !beamPart.S.IsNear(clippedArea[j].E)
									&& !beamPart.E.IsNear(clippedArea[j].S))
								{
									// When the area starts inside the segment, the piece before it
									// runs from the previous area's end if that lies on the
									// segment, otherwise from the segment start; if the area's end
									// is also inside, the piece after it runs to the next area's
									// start or to the segment end.
									if( beamPart.IsOnLine(clippedArea[j].S))
									{
										if ( !beamPart.S.IsNear(clippedArea[j].S))
										{
											if( j!=0 && beamPart.IsOnLine(clippedArea[j-1].E))
											{
												lines.Add(new Line(
													clippedArea[j-1].E, clippedArea[j].S));
											}
											else
											{
												lines.Add(new Line(
													beamPart.S, clippedArea[j].S));
											}
										}
										if( beamPart.IsOnLine(clippedArea[j].E))
										{
											if(j < clippedArea.Count-1 
												&& beamPart.IsOnLine(clippedArea[j+1].S))
											{
												lines.Add(new Line(
													clippedArea[j].E, clippedArea[j+1].S));
											}
											else
											{
												lines.Add(new Line(
													clippedArea[j].E, beamPart.E));
											}
										}
										beamAdded = true;
									}
									else if(beamPart.IsOnLine(clippedArea[j].E))
									{
										if(j < clippedArea.Count-1 
											&& beamPart.IsOnLine(clippedArea[j+1].S))
										{
											lines.Add(new Line(
												clippedArea[j].E, clippedArea[j+1].S));
										}
										else
										{
											lines.Add(new Line(
												clippedArea[j].E, beamPart.E));
										}
										beamAdded = true;
									}

									for( int k = 0; k < lines.Count ; k++)
									{
										Line l = lines[k];
										
										// A zero-length piece only produces an end cap: at most
										// one from the face start to the area end, and one from
										// the area start to the face end, tracked by hStart and
										// hEnd.
										if( Calc.IsNearZero(l.Length()) )
										{
											//ゼロの物は補修だけなので
											if(sSta || sEnd)
											{
												Cube cube = new Cube();
												cube.ShapeOfLower.Normal = primaryNormal;
												cube.ShapeOfLower.Vector = girderWidth;
												cube.ShapeOfLower.Width = girderLength;
												cube.ShapeOfLower.Height = 0;
												if( sSta == true && hStart == false)
												{
													Point areaEnd = clippedArea[j].E - (girderDirection*providedAt);
													cube.ShapeOfLower.Center = 
														lineS - (vector*0.001);
													cube.Depth = 
														(areaEnd - lineS).Length() - 0.001;
													cube.HideShapeOfUpper = true;	
													hStart = true; 
												}
												else
												{
													if(sEnd == false || hEnd == true)
													{
														continue;
													}
													// For the end cap, every area after the first uses
													// the previous area's start.
													int count1 = j;
													if (j==0 )
														count1 = 0;
													else
														count1 = j - 1;
													Point areaStart = clippedArea[count1].S - (girderDirection *providedAt);
													cube.ShapeOfLower.Center = 
														areaStart + (vector * 0.001);
													cube.Depth = 
														(lineE - areaStart).Length() - 0.001;
													cube.HideShapeOfLower = true;
													hEnd = true;
												}
												SetHideAreaMode(cube);
													
												if( reduce == FacilityEntity.DisplayLevelFlag.Simple)
												{
													cube.HideShapeOfLower = true;
													cube.HideShapeOfUpper = true;
												}

												if( zoneColors != null)
												{
													cube.SetPenColor(zoneColors[ix]);
													cube.SetCGColor(zoneColors[ix]);
												}

												primitives.Add(
													"cubeCHide"+ix+"_"+j+"_"+k,
													 cube);

											}
										}
										else
										{
											//動作線の線分再構成---------end
											bool cs;
											// The start face follows sSta only if SW allows start
											// correction and the piece begins at the segment
											// start; otherwise it follows canDispHideMark. The end
											// face works the same way.
											cs = lr.SW == 0 || lr.SW == 2;
											if( cs)
											{
												if( l.S.IsNear(beamPart.S) )
												{
													cs = true;
												}
												else cs = false;
											}
											bool ce;
											ce = lr.SW == 0 || lr.SW == 1;
											if( ce)
											{
												Boolean b = l.E.IsNear(beamPart.E);
												if( b == true )
												{
													ce = true;
												}
												else ce = false;
											}
											if( cs)
											{
												cs = sSta;
											}
											else cs = canDispHideMark;
											if( ce)
											{
												ce = sEnd;
											}
											else ce = canDispHideMark;
											
											Cube cube = new Cube();
											cube.ShapeOfLower.Normal = primaryNormal;
											cube.ShapeOfLower.Vector = girderWidth;
											cube.ShapeOfLower.Width = girderLength;
											cube.ShapeOfLower.Height = 0;
											Point providedAt2 = girderDirection * providedAt;
											// The piece is moved onto the same face as lineS and
											// lineE before its depth and center are taken.
											l.op_SubtractionAssignment(providedAt2);
											cube.Depth = l.Length();
											cube.ShapeOfLower.Center = l.S;
											// For two-sided racks the center returns by half the
											// thickness to the center line, and the width shrinks
											// by 2; a girder length of 400 gives 398.
											if( this.IsBothSides == true)
											{
												providedAt = girderHeight * 0.5;
												providedAt1 = girderDirection * providedAt;
												cube.ShapeOfLower.Center.op_AdditionAssignment(providedAt1);
												cube.ShapeOfLower.Width = cube.ShapeOfLower.Width - 2;
											}

											cube.HideShapeOfLower = (cs || lr.DivS);
											cube.HideShapeOfUpper = (ce || lr.DivE);
											if( skipStairBeam )
											{
												cube.HideShapeOfLower = true;
											}
											if( skipEndStrairBeam )
											{
												cube.HideShapeOfUpper = true;
											}

											// The Simple level hides both end faces, whatever the
											// flags above say.
											if( reduce == FacilityEntity.DisplayLevelFlag.Simple)
											{
												cube.HideShapeOfLower = true;
												cube.HideShapeOfUpper = true;
											}

											if( zoneColors != null)
											{
												cube.SetPenColor(zoneColors[ix]);
												cube.SetCGColor(zoneColors[ix]);
											}

											primitives.Add(
												"cubeSHC"+ix+"_"+j+"_"+k,
												cube);
										}
									}
								}
							}
						}
					}
					// No hide area split this segment, so one flat cube covers it: it starts 0.001
					// along the vector, and its depth is the segment length minus 0.001.
					if(!beamAdded)
					{
						//追加されていない簡易平線形線分がある時
						//簡易平線形線分を追加する

						Cube cube = new Cube();

						cube.ShapeOfLower.Normal = primaryNormal;
						cube.ShapeOfLower.Vector = girderWidth;
						cube.ShapeOfLower.Center = lineS + (vector * 0.001);
						cube.ShapeOfLower.Width = girderLength;
						if(IsBothSides)
						{
							providedAt = girderHeight * 0.5;
							providedAt1 = girderDirection * providedAt;
							cube.ShapeOfLower.Center.op_AdditionAssignment(providedAt1);
							cube.ShapeOfLower.Width = cube.ShapeOfLower.Width - 2;
						}
						cube.ShapeOfLower.Height = 0;
						cube.Depth = beamPart.Length()-0.001;

						if( reduce == FacilityEntity.DisplayLevelFlag.Simple)
						{
							cube.HideShapeOfLower = true;
							cube.HideShapeOfUpper = true;
						}
						else
						{
							// SW 1 or 3 hides the lower face, and SW 2 or 3 hides the upper one;
							// the left and right faces are always hidden below.
							if( LineList[ix].SW == 1 || LineList[ix].SW == 3)
							{
								cube.HideShapeOfLower = true;
							}
							if( LineList[ix].SW == 2 || LineList[ix].SW == 3)
							{
								cube.HideShapeOfUpper = true;
							}
							if( skipStairBeam )
							{
								cube.HideShapeOfLower = true;
							}
							if( skipEndStrairBeam )
							{
								cube.HideShapeOfUpper = true;
							}
						}
						
						if( zoneColors != null)
						{
							cube.SetPenColor(zoneColors[ix]);
							cube.SetCGColor(zoneColors[ix]);
						}

						cube.HideShapeOfRight = true;
						cube.HideShapeOfLeft = true;

						primitives.Add("cubeSC"+ix, cube);
						
					}
				}
			}

//子梁の表示
			if( reduce != FacilityEntity.DisplayLevelFlag.MoreSimple)
			{
				// Child beams are skipped only at MoreSimple level; one-sided racks place them on
				// the face, moved by half the girder thickness.
				Point start = beamLine.S;
				
				if( !IsBothSides)
				{
					Point providedAt = girderDirection*(girderHeight*0.5);
					start.op_SubtractionAssignment(providedAt);
				}

				double space = ChildBeamSpace;


				// Candidate count is floor(RackLength / space) + 1; with a length of 3000 and a
				// spacing of 1000 that gives 4 candidates, centered at 500, 1500, 2500 and 3500,
				// and the last one fails the length test below.
				int count = (int)(RackLength / space) + 1; 

				bool childClipStart = false;
				bool childClipEnd = false;

				for (int ix = 0; ix < count; ix++)
				{
					double x = ChildBeamSpace*ix;
					
					double csLength = ChildBeamSpace*0.5 + x;

					//子梁が親梁の左端より右側にある場合のみ引く
					if( csLength < RackLength - ChildBeamWidth)
					{
						// The span of twice the beam width on each side of the child beam position
						// is used only for the clip and hide-area tests.
						Point providedAt1 = vector * (BeamWidth*2 + csLength);
						Point start1 = beamLine.S + providedAt1;

                        Point providedAt2 = vector * (csLength-(BeamWidth*2));
						Point end = beamLine.S + providedAt2;

						int clipIndex = 0;
						//クリップされていない線分内かどうか検査
						foreach( ViewportClipBox.ClipLineResult lr in LineList)
						{
							if( lr.SW != 0)
							{
								if(!ClipOnLine(new Line(start1, end), lr.Line, ref childClipStart, ref childClipEnd)
									|| childClipStart == true || childClipEnd == true)
								{
									clipIndex++; //引かない線分ならばカウントを増やす
									continue;
								}
							}
							//引く
							Cube cube = new Cube();
							cube.ShapeOfLower.Normal = girderDirection;
							cube.ShapeOfLower.Vector = girderWidth;
							Point providedAt4 = vector * csLength;
							Point beamCenter = (start + providedAt4);
							cube.ShapeOfLower.Center = beamCenter;


							// At Normal level the beam fills the space between the side beams,
							// with a width of girderLength minus two beam widths; reduced levels
							// draw it almost flat, at 0.01.
							if( reduce == FacilityEntity.DisplayLevelFlag.Normal)
							{
								if( IsBothSides)
								{ 
									//桁方向の壁面間距離       
									double providedAt = ChildBeamHeight * 0.5;
									Point providedAt3 = girderDirection * providedAt;
									cube.ShapeOfLower.Center.op_SubtractionAssignment(providedAt3);
								}
								cube.ShapeOfLower.Width = girderLength - BeamWidth*2;
								cube.ShapeOfLower.Height = ChildBeamWidth;
								cube.Depth = ChildBeamHeight;
							}
							else
							{
								cube.ShapeOfLower.Width = girderLength;
								if(IsBothSides)
								{
									cube.ShapeOfLower.Width = cube.ShapeOfLower.Width - 2;
								}
								cube.ShapeOfLower.Height = 0.01;
								cube.Depth = 0.01;
							}

							if( zoneColors != null)
							{
								cube.SetPenColor(zoneColors[clipIndex]);
								cube.SetCGColor(zoneColors[clipIndex]);
							}
							// The cube is converted for the display level, and it is hatched when
							// its span lies inside a hide area.
							Primitive prim = ConvertDisplayLevelPrimitiveForBeam(reduce, cube);
							//切り欠きエリアの内側は切り欠けてある
							if( clippedArea != null && clippedArea.IsHide(start1, end) == true)
							{
								SetHideAreaMode(prim);
							}
							primitives.Add(	"cubeC" + ix, prim );
				
							break;
						}
					}
				}
			}

			//カバーの書き込み
			if( RackCoverType != RackCoverTypes.NoCover 
			    && this.IsBothSides == false)
			{//カバーがある

				// The cover is drawn only for one-sided racks that have a cover type, and only
				// when the view direction is not close to the XY plane or the surface is a plan
				// view or plan print.
				if( ! idealNormal.IsNearXY() ||	 //XYに直交していない
				    drawingSurface.Type == DrawingSurfaceType.PlaneView ||
				    drawingSurface.Type == DrawingSurfaceType.PlaneViewPrint)
				{//平面図か視線にXYが含まれていない
				
					//カバーの書き込み
					for(int i = 0, length4=LineList.Count; i < length4; i++)
					{
						if( drawedBeamInfo.ContainsKey(i) == false)
							continue;

						// Each cover spans the adjusted line stored for a segment that received
						// side cubes.
						Line coverLine = drawedBeamInfo[i];//描画済みの主線を使う
						Line line2 = drawedBeamInfo[i];//描画済みの主線を使う
						
						Primitive rackCover = GetPrimitiveRackCover
							(line2.S, coverLine.E);
						if( zoneColors != null)
						{
							rackCover.SetPenColor(zoneColors[i]);
							rackCover.SetCGColor(zoneColors[i]);
						}
						primitives.Add("Cover"+i, rackCover );

					}
				}
			}


			//ハモニカの処理 :平線状にhide無しもあるので、ハモニカマークの描画は別途のコードに行うこと
			if( canDispHideMark)
			{
				Primitives.Primitives hideMarks;
				// Outside check mode, when any segment has SW 0, the marks are built for the whole
				// rack; otherwise they are built per segment, with the zone colors and hide areas.
				if( LineList.ContainsSW(0) == true && (this.CheckMode == false) )
				{
					hideMarks = GetPrimitivesDuctHideMarks
						(drawingSurface, false);
				}
				else
				{
					hideMarks = GetPrimitivesDuctHideMarks
						(drawingSurface, LineList, zoneColors, clippedArea, false );
				}
				if( primitives != null && hideMarks != null)
				{
					// Mark primitives are merged under their own keys into the rack's collection.
					foreach( string key in hideMarks.Keys)
					{
						primitives.Add(key, hideMarks[key]);
					}
				}
			}


			//常駐しない
			GC.KeepAlive(this);
			return primitives;
		}
	}
}
