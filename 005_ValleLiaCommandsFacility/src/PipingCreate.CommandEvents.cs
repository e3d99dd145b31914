/*
 * Handles the user-interface events of an interactive piping and route drawing command. Point
 * selection runs in two phases. While `basePointFlag` is false, a click fixes the start point and
 * the connection (`connectID`/`connectNo`). After that, each click commits a segment through
 * `SetEntity` and `FlushUpdateEntities`, records undo info in `backInfoList` and resets the
 * per-segment state. The chain then either ends (no connection) or continues from the connection.
 * Layer changes push the layer's purpose into the panels (slope, height, material, parts subset).
 * The other handlers cover the eyedropper, the context menu, the no-connect toggle and external
 * HVAC sizes.
 */
using System;
using System.Text;
using System.Web.Services;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate : FacilityCommand
	{
		#region BaseCommandのUIイベントの派生メソッド

		/// <summary>
		/// With no points selected this is a cancel or escape. Otherwise the first click sets the
		/// start point, and later clicks build a segment from `basePoint` to the last selected
		/// point. A successful commit either ends the chain (`connectID` becomes 0) or keeps
		/// `basePointFlag` set so the next click continues from the connection.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			FacilityEntity routeEnt       = null;
			uint           materialSubset = 0;
			FacilityEntity otherEnt       = null;

			// The rubber-band text is cleared before every branch, so no stale label survives a
			// click or a cancel.
			if ( textRubberItem != null )
				textRubberItem.Text = null;
			this.SetOperationMessage( this.selectPoint.Count );
			if ( this.selectPoint.Count > 0 ) {
				// A false `basePointFlag` means no start point exists yet, so this click defines
				// it.
				if ( this.basePointFlag == false ) {
					// 始点設定
					if ( this.addMode == true && this.baseEntities != null ) {
						// In add mode the start must lie on an existing route. The rubber band is
						// hidden and the click is snapped onto the nearest route.
						this.rubberItem.Clear();
						this.rubberItem.Visible = false;
						routeEnt = this.GetNearRoute( this.selectPoint[ 0 ] );
						if ( routeEnt != null ) {
							// Ordinary routes get connection number 0, while chambers and hoods
							// get -1. In both cases the click is projected onto the entity to give
							// `basePoint`.
							if ( routeEnt.GetType() != typeof(Chamber) && routeEnt.IsHood() == false) {
								this.connectID = routeEnt.ID;
								this.connectNo = 0;
								GetProjectPoint( ref routeEnt, this.selectPoint[ 0 ].Point, this.selectPoint[ 0 ].Viewport, ref this.basePoint );
							} else {
								this.connectID = routeEnt.ID;
								this.connectNo = -1;
								GetProjectPoint( ref routeEnt, this.selectPoint[ 0 ].Point, this.selectPoint[ 0 ].Viewport, ref this.basePoint );
							}
						} else {
							// With no nearby route the selection is emptied, so the next-step
							// setup below is skipped and the start stays unset.
							this.selectPoint.Clear();
						}
					} else {
						// `GetConnect` resolves the connection from the click, and `basePoint`
						// begins as the raw click position.
						this.GetConnect( this.selectPoint[ 0 ], ref this.connectID, ref this.connectNo );

						this.basePoint = this.selectPoint[ 0 ].Point;
						otherEnt = this.FindEntity( this.connectID ) as FacilityEntity;
						if ( ( otherEnt != null ) && !IsExternalReferenceSubstituteEntity( otherEnt ) ) {
							// Projection is dropped only when the clicked entity is the connection
							// entity itself and that entity is neither a `Pipe` nor a `Chamber`
							// picked at a property starting with "PrimitivePoint". For example,
							// clicking a chamber's primitive point still projects, but clicking
							// another fitting directly keeps the raw point.
							bool projectPoint = true;
							if (this.selectPoint[0].Entity != null) {
								if (this.selectPoint[0].Entity == null || this.selectPoint[0].Entity.ID == this.connectID) {
									if (!(otherEnt.GetType() == typeof(Pipe)) && !(otherEnt.GetType() == typeof(Chamber) && !string.IsNullOrEmpty(this.selectPoint[0].PropertyName) 
										&& this.selectPoint[0].PropertyName.StartsWith("PrimitivePoint")))
										projectPoint = false;
								}
							}
							if (projectPoint)
								GetProjectPoint(ref otherEnt, this.selectPoint[0].Point, this.selectPoint[0].Viewport, ref this.basePoint);
						}

						// An `UndoSkip` entry is appended for the start click. `backInfo` is then
						// left null, so the first commit creates its own entry.
						PipingCreateBackInfo ins = new PipingCreateBackInfo(PipingCreateBackMode.UndoSkip);
						this.backInfo = ins;
						this.backInfoList.Add(ins);
						PipingCreateBackInfo info1 = null;
						this.backInfo = info1;
					}
					// The count is checked again because the add-mode branch may have cleared the
					// selection.
					if ( this.selectPoint.Count > 0 ) {
						// 次ステップの設定
						this.trackerViewport = this.selectPoint[ 0 ].Viewport;
						this.basePointNormal = selectPoint[0].Normal;

						this.CheckConnect( ref this.connectID, ref this.connectNo );
						this.baseVector = Point.Empty;
						// `noEntityData` is raised only for the duration of this `SetEntityData`
						// call.
						this.noEntityData = true;

						this.SetEntityData( ref this.basePoint, ref this.baseVector, this.connectID, this.connectNo, this.trackerViewport, this.basePointNormal );

						this.noEntityData = false;

						// From here on, clicks take the commit branch, and the flat button of the
						// up/down panel becomes available.
						this.basePointFlag = true;
						if ( this.updnPanel != null )
							this.updnPanel.EnabledFlatButton( true );

						this.SetBasePoint( this.basePoint, this.baseVector );
						this.SetUseSaddle( this.connectID );
						this.SetDefaultCanvasMode( this.connectID, this.connectNo );
						ValleLia.Application.MainForm.RepeatMouseMoveEnterDrawingPanel( true );
					}
				} else {
					// 始点設定済み
					// Cancelが起動されているので
					base.CancelUpdateEntities();
					// `SelectByEnter` is reset after every `CancelUpdateEntities` and
					// `FlushUpdateEntities` call in this method.
					this.selectPoint.SelectByEnter = false;
					// The height is backed up so it can be restored if the bend check below
					// rejects the point.
					this.settingPanel.BackupHeight();
					// Cancelで前の状態まで戻すためにバックアップ
					this.BackupCancelInfo();

					// `SetEntity` builds the segment to the last selected point. On false the
					// pending update is cancelled and the connection is dropped.
					if ( this.SetEntity( this.selectPoint[ this.selectPoint.Count - 1 ] ) == true ) {
						// 高さの更新を行う
						this.settingPanel.UpdateLevelUpHeight();
						// ダクトのキャビネットから入力に変更する
						this.settingPanel.DuctORBox = false;
						if ( this.selectPoint[ this.selectPoint.Count - 1 ].Viewport != null ) {
							Point normal = Point.ZVector;
							// The bend check runs only in a view whose normal is parallel to Z and
							// only while bend input is enabled.
							if ( this.selectPoint[ this.selectPoint.Count - 1 ].Viewport.Normal.IsParallel( normal ) && this.angleSettingPanel.EnabledBend ) {
								if ( this.connectID != 0u ) {
									uint toEntityID = this.connectID;
									FacilityEntity conectedEnt = this.FindEntity( toEntityID ) as FacilityEntity;

									if ( conectedEnt != null && conectedEnt.IsRoute() ) {
										// The slope of the connected route is |dz| divided by the
										// horizontal distance between its chained items 1 and 2.
										// The point is rejected when that slope nearly equals
										// 1/|bend|. For example, a route rising 500 over 1000
										// gives 0.5, which matches a bend of 2.
										double dblBend = System.Math.Abs( this.angleSettingPanel.Bend );

										// どうしても無理なときは警告だけ出す
										var toBase = conectedEnt.get_ChainedItem((short)1).Point;
										var toPoint = conectedEnt.get_ChainedItem((short)2).Point;
										// A zero horizontal distance (a vertical route) skips the
										// check, which also avoids a division by zero.
										if ( toBase.DistanceXY( toPoint ) != 0 ) {
											double height = toPoint.Z - toBase.Z;
											double angle = System.Math.Abs( height / toBase.DistanceXY( toPoint ) );
											if ( dblBend != 0 ) {
												if ( Calc.IsNearValue( angle, 1.0 / dblBend ) ) {
													// On rejection everything is rolled back to the
													// backup and the method returns before the
													// per-segment reset.
													Application.Message.Error( "入力した高さではないため､その位置では座標指定できません。" );
													this.CancelUpdateEntities();
													this.selectPoint.SelectByEnter = false;
													this.selectPoint.Clear();
													this.RestoreCancelInfo(false);
													this.settingPanel.RestoreHeight();
													GC.KeepAlive( this );
													return;
												}
											}
										}
									}
								}
							}
						}
						// 切替
						if ( materialMode == 2 && string.IsNullOrEmpty( this.changeShapeType ) == false ) {
							// In mode 2 the segment is rebuilt in two cases: a "T" shape with the
							// question flag set, no saddle and no shape path, or "B-90" with the
							// vertical change flag. The rebuild rolls back and reruns
							// `SetEntity(null)` with `useSaddle` forced true, then restores the
							// flag.
							if (( changeShapeType.StartsWith( "T" ) && changeQuestion == true && useSaddle == false && string.IsNullOrEmpty(this.shapePath) == true) ||
								( changeShapeType == "B-90" && changeVertical == true)) {
								if (changeVertical) {
									// A vertical change first switches to the branch fitting
									// folder and shape type "B".
									this.shapePath = PartsID.GetElRackFittingSpBranchFolderPartsID().FolderFullID;
									this.shapeType = "B";
								}
								bool temp = useSaddle;
								useSaddle = true;
								this.CancelUpdateEntities();
								this.selectPoint.SelectByEnter = false;
								this.RestoreCancelInfo(false);

								if( this.SetEntity(null) == false ) {
									this.CancelUpdateEntities();
									this.selectPoint.SelectByEnter = false;
									// If the rebuild fails, the connection is cleared so the chain
									// ends below.
									this.connectID = 0u;
								}
								useSaddle = temp;
							}
						}
						// Each commit appends one undo entry, `UndoRubber` unless another entry
						// was already pending. `backInfo` is then cleared.
						if (this.backInfo == null)
							this.backInfo = new PipingCreateBackInfo(PipingCreateBackMode.UndoRubber);
						this.backInfoList.Add(this.backInfo);
						PipingCreateBackInfo info2 = null;
						this.backInfo = info2;
						// For modes below 2, volume data is recomputed from the entities of all
						// container nodes whose ID is nonzero.
						if ( this.container.Nodes != null && materialMode < 2 ) {
							DbEntities baseEntities = new DbEntities();
							foreach ( ContainerNode node in this.container.Nodes.GetAllNodes() ) {
								if ( node.ID != 0 ) {
									baseEntities.Add( this.FindEntity( node.ID ) );
								}
							}
							base.Calc_UpdateVolumeData( materialMode, baseEntities );
						}
						
						// A zero cable size only produces an error message; the segment is still
						// flushed.
						if ( panel.IsElCableZeroSize() )
						{
							Application.Message.Error("配線材料の外径サイズ(Φ)が設定されていません。外径サイズ(Φ)10mmで作図しました。");
						}

						// internal
						if ( Application.get_Debug( "PipingCreateNodes" ) ) {
							if ( this.connectID == 0 ) {
								this.ClearDummySelectEntity();
							}
						}
						// This flush commits the pending entities of the segment.
						this.FlushUpdateEntities();
						this.selectPoint.SelectByEnter = false;
						if ( this.insulationAndFlowPanel != null ) {
							// Flow reversal applies to one segment only and is switched off after
							// each commit.
							if ( this.insulationAndFlowPanel.FlowReverse ) {
								this.insulationAndFlowPanel.FlowReverse = false;
							}
						}

						// フォームの入力をレイヤーパネル に保存
						if ( this.editSubset ) {
							// The subset is saved only if it was edited. Slope is saved only in
							// mode 0, and insulation in modes up to 1.
							this.SavePartsSubSetID();
						}
						if ( materialMode == 0 )
							this.SaveSlope();
						if ( materialMode <= 1 )
							this.SaveInsulation();
					} else {
						// Failure path: queued messages are shown, the update is cancelled and the
						// connection is dropped, so the chain ends below.
						Application.Message.Stock.Flush();
						this.CancelUpdateEntities();
						this.selectPoint.SelectByEnter = false;
						this.connectID = 0u;
					}
					if(this.angleSettingPanel != null)
					{
						// The bend input is reset after every commit attempt, whether it succeeded
						// or failed.
						this.angleSettingPanel.SetDefaultBend();
						this.angleSettingPanel.EnabledBend = false;
					}
					// The per-segment shape, type-change and edit state is reset so it does not
					// carry into the next segment.
					this.ClearEdgeTypePath();
					changeShapeType = "";
					changeSubsetID = 0;
					noPanelSubsetID = 0;
					changeChainedItems = null;
					changeShapePath = "";
					changeVertical = false;
					changeQuestion = false;
					elAddRoute = false;
					destinationInfo.Enabled = false;
					startTypeChangeInfo.Enabled = false;
					endTypeChangeInfo.Enabled = false;
					lastconnectCount = 0;

					shapeType = "";
					shapePath = "";
					ductJointData = null;
					reverse = false;

					// The vertical route shape type is kept in `ioverticalRouteShapeType`,
					// preferring the last one over the current one, before both are cleared.
					if(lastverticalRouteSetButton == true)
						ioverticalRouteShapeType = lastverticalRouteShapeType;
					else if (verticalRouteSetButton == true)
						ioverticalRouteShapeType = verticalRouteShapeType;

					verticalRouteSetButton = false;
					lastverticalRouteSetButton = false;
					verticalRouteShapeType = "";
					lastverticalRouteShapeType = "";
					
					sameHeight = false;

					keepLastConnectID = 0u;

					sCommandName = "Cmd.Facility.PipingCreate";
					eCommandName = "Cmd.Facility.PipingCreate";

					this.keepPoint = null;
					this.keepExternalID = 0;
					this.keepSearchEntityID = 0;
					this.trackerViewport = null;

					this.basePointNormal = Point.ZVector;
					this.verticalVectorOn = false;

					this.editLayerFlag = false;
					this.editPurposeFlag = false;
					this.editSubset = false;
					this.editSingleDouble = false;
					this.editFlangType = false;
					this.editDisplayLevel = false;
					this.editSlope = false;
					this.editHeight = false;
					this.editSize = false;
					// タブのPropertyの更新
					base.Invalidate();

					// A pending revise mode is applied to the angle pitch once and then cleared.
					if ( string.IsNullOrEmpty( strReviseMode ) == false ) {
						string mode = strReviseMode;
						this.selectPoint.Panel.AnglePitch = mode;
						strReviseMode = "";
					}

					// 上下の高さの更新
					if ( this.updnPanel != null ) {
						// After the flat height is applied, the setting panel's height becomes the
						// new plan base height.
						this.updnPanel.FlatHeightPlan();
						// 上下BOXの高さから品種選択の高さを求める。
						this.planBaseHeight = settingPanel.Height;
					}

					// No connection means the chain is finished. Outside mode 1 the panel takes
					// back the subset from `GetPartsSubSetID`, mode 2 and above switch to double,
					// and the base point is released.
					if ( this.connectID == 0 ) {
						uint temp = this.GetPartsSubSetID();
						if ( temp != 0 ) {
							if ( materialMode != 1 ) {
								panel.PartsSubSetID = temp;
								editSubset = false;
							}
						}

						if ( materialMode > 1 )
							panel.SingleMode = PipingCreatePanel.SingleModeFlag.Double;

						this.selectPoint.SetBasePoint();

						this.container = null;
						this.basePointFlag = false;

						if ( this.updnPanel != null )
							this.updnPanel.EnabledFlatButton( false );
				
						this.heightCoercionUpdateFlag = false;
						
						LoadSlope();
						
						// Returning here skips the final clear and cancel backup.
						if ( this.commandEndFlag == true ) {
							this.CommandEnd();
							return;
						}

						// 配線が選択されていない場合、シングルの定尺色をクリア
						panel.RemoveRefrigerantPipSize();
						panel.UpdateSelectedConnectSize();
						settingPanel.UpdateSelectedConnectHeight();
					} else {
						//接続点の情報取得
						if ( ( this.selectPoint.Count != 0 ) && ( this.selectPoint[ this.selectPoint.Count - 1 ].Viewport != null ) )
							this.GetBaseVector( this.connectID, this.selectPoint[ this.selectPoint.Count - 1 ].Viewport.Normal, ref this.baseVector );
						this.SetBasePoint( this.basePoint, this.baseVector );

						// 通過した接続点のサブセットID取得
						if ( materialMode > 1 ) {
							FacilityEntity entity = this.FindEntity( this.connectID ) as FacilityEntity;
							if ( ( entity != null ) ) {
								materialSubset = entity.GetPartsSubSetID( ref this.container );
								// For modes above 2 the panel adopts the connected entity's
								// subset. If the panel does not keep that value, its combo is
								// refilled from all `PartsSubSet` entities and the value is set
								// again.
								if ( materialSubset != 0 && ( materialSubset != this.panel.PartsSubSetID ) ) {
									this.panel.PartsSubSetID = materialSubset;
									if(this.panel.PartsSubSetID != materialSubset)
									{
										// コンテナのセレクトタイプと用途によって選択肢が変わるので
										panel.ClearPartsSubSetComboBox();
										DbEntities dbEntities = this.FindEntities( typeof( PartsSubSet ) );
										panel.AddPartsSubSetComboBox( dbEntities );
										panel.PartsSubSetID = materialSubset;
									}
								}
							}
						}
						this.auteConnectHeightMode = false;
					}
					// The selection is emptied after each commit, so the next click is read as a
					// new end point.
					this.selectPoint.Clear();
					// 入力点の高さを求めて保存
					this.BackupCancelInfo();
				}
			} else {
				// Cancel or escape with no points selected. The bend input is reset in either
				// case.
				if(this.angleSettingPanel != null)
				{
					this.angleSettingPanel.SetDefaultBend();
					this.angleSettingPanel.EnabledBend = false;
				}

				// With a start point set, the same per-segment reset runs as after a commit. The
				// connection and `basePointFlag` are also cleared, which returns the command to
				// start-point selection.
				if ( this.basePointFlag == true ) {
					this.ClearEdgeTypePath();
					changeShapeType = "";
					changeSubsetID = 0;
					noPanelSubsetID = 0;
					changeChainedItems = null;
					changeShapePath = "";
					changeVertical = false;
					changeQuestion = false;
					elAddRoute = false;
					destinationInfo.Enabled = false;
					startTypeChangeInfo.Enabled = false;
					endTypeChangeInfo.Enabled = false;
					lastconnectCount = 0;
					shapeType = "";
					shapePath = "";
					ductJointData = null;
					reverse = false;
					
					if(lastverticalRouteSetButton == true)
						ioverticalRouteShapeType = lastverticalRouteShapeType;
					else if (verticalRouteSetButton == true)
						ioverticalRouteShapeType = verticalRouteShapeType;

					verticalRouteSetButton = false;
					lastverticalRouteSetButton = false;

					verticalRouteShapeType = "";
					lastverticalRouteShapeType = "";

					sameHeight = false;
					
					keepLastConnectID = 0u;

					sCommandName = "Cmd.Facility.PipingCreate";
					eCommandName = "Cmd.Facility.PipingCreate";
					this.keepPoint = null;
					this.keepExternalID = 0;
					this.keepSearchEntityID = 0;
					this.trackerViewport = null;

					this.basePointNormal = Point.ZVector;
					this.verticalVectorOn = false;
					this.selectPoint.SetBasePoint();

					this.container = null;
					this.connectID = 0;
					this.connectNo = 0;
					this.basePointFlag = false;

					if ( this.updnPanel != null )
						this.updnPanel.EnabledFlatButton( false );

					this.heightCoercionUpdateFlag = false;

					// テキスト情報が写りこむバグを暫定対策
					this.textEntity = null;
					this.textFlag = false;

					// 配線が選択されていない場合、シングルの定尺色をクリア
					panel.RemoveRefrigerantPipSize();
					panel.UpdateSelectedConnectSize();
					settingPanel.UpdateSelectedConnectHeight();
					// The command ends only when the end flag is set and it is not an add-mode run
					// on base entities.
					if ( ( this.addMode == false || this.baseEntities == null ) && this.commandEndFlag == true ) {
						this.CommandEnd();
					}
				} else {
					// ESCで強抜け 暫定対策
					if ( this.commandEndFlag == true ) {
						this.CommandEnd();
					}
				}
			}
		}

		/// <summary>
		/// Runs only while `setEntityFlag` is false. The purpose entity of the new layer drives the
		/// single-mode text, the layer name, the electrical material, the slope, the plan height
		/// and the snap priority. The parts subset, size and preview are then updated unless that
		/// is suppressed. Slope and insulation are reloaded at the end in every handled case.
		/// </summary>
		public override void OnLayerChanged()
		{
			if (this.setEntityFlag == false) {
				this.editLayerFlag = true;

				// `editSubset` is restored after the purpose section, so that section does not
				// change it.
				bool editSubsetBackup = this.editSubset;
				Purpose purpose = this.GetPurposeEntityOfLayer();
				if ( purpose != null ) {
					// The automatic single-wire text comes from the purpose option "DoubleMinimum"
					// in mode 0, and is blanked in plan mode and in all other cases.
					if ( materialMode == 0 && ( purpose.Option != null ) && purpose.Option.ContainsKey( "DoubleMinimum" ) ) {
						if ( ValleLia.Application.PlanMode == false || materialMode > 1 ) {
							this.panel.SetAutoSingleModeText( string.Format("{0}以下 単線", purpose.Option.get_Item( "DoubleMinimum" ) ) );
						} else {
							this.panel.SetAutoSingleModeText( "" );
						}
					} else {
						this.panel.SetAutoSingleModeText( "" );
					}

					// レイヤー名を変更する
					Layer tmpLayer = Layers.FindLayer( base.GetSelectedLayerID() );
					if ( tmpLayer != null ) {
						// レイヤーパネルのレイヤー名を変更する
						this.panel.LayerName = tmpLayer.Name;
					} else {
						// レイヤーパネルのレイヤー名を変更する
						this.panel.LayerName = "";
					}

					// 電気の場合
					if ( materialMode == 7 ) {
						// In mode 7 the purpose size category picks the electrical material: rack
						// 2, duct 3, raceway 4, busduct 5, pipe 6, cable pipe 8, otherwise 7. The
						// subset combo is then rebuilt for that material.
						int selectedMaterial = 7;
						if( purpose.Size.IsElRackCategory() )
							selectedMaterial = 2;
						else if( purpose.Size.IsElDuctCategory() )
							selectedMaterial = 3;
						else if( purpose.Size.IsElLacewayCategory() )
							selectedMaterial = 4;
						else if( purpose.Size.IsElBusductCategory() )
							selectedMaterial = 5;
						else if( purpose.Size.IsElPipeCategory() )
							selectedMaterial = 6;
						else if( purpose.Size.IsElCablePipeCategory() )
							selectedMaterial = 8;

						panel.SetElectricMaterial(selectedMaterial);

						// コンテナのセレクトタイプと用途によって選択肢が変わるので
						panel.ClearPartsSubSetComboBox(true);
						DbEntities dbEntities = this.FindEntities( typeof( PartsSubSet ) );
						panel.AddPartsSubSetComboBox( dbEntities, selectedMaterial, false );
					}
					// 配管の勾配変更なら
					if ( angleSettingPanel != null ) {
						// 用途から勾配に設定した値を求める
						//勾配の取得
						string str2 = this.GetKeyOfSlopeLayer();

						// The slope starts empty, is read from the parameter key of the slope
						// layer, and is overridden by the purpose option "Slope". The reverse flag
						// is read from the same key with ".Rev" and overridden by "SlopeReverse".
						string str = "";
						//勾配の取得
						str = ValleLia.Application.Parameters.GetString( str2, str );
						if ( purpose.Option != null )
							str = purpose.Option.GetString( "Slope", str );

						bool f = false;
						//反転の取得
						f = ValleLia.Application.Parameters.GetBoolean( str2 + ".Rev", f );
						if ( purpose.Option != null )
							f = purpose.Option.GetBoolean( "SlopeReverse", f );

						if ( string.IsNullOrEmpty( str ) == false ) {
							// The stored slope applies outside plan mode or for modes 2 and up.
							// Otherwise the slope is forced to "0" without reversal.
							if ( ValleLia.Application.PlanMode == false || materialMode >= 2 ) {
								// 配線も保存した勾配を使う
								angleSettingPanel.SlopeText = str;
								angleSettingPanel.SlopeReverse = f;
							} else {
								angleSettingPanel.SlopeText = "0";
								angleSettingPanel.SlopeReverse = false;
							}
						} else {
							// 保存場所なし
							angleSettingPanel.SlopeText = "0";
							angleSettingPanel.SlopeReverse = false;
						}

						angleSettingPanel.SetDefaultBend();
					}
					// 平面モード
					if ( ValleLia.Application.PlanMode && updnPanel != null ) {
						// レイヤー変更でも高さを更新する
						double height = base.FloorHeightSetting.GetHeight( this.updnPanel.BaseFloorName , purpose.Height);
						SetPanelHeight( height );
	
						planBaseHeight = height;
					}
					// スナップは常に用途で決める
					this.selectPoint.PriorityPurpose = purpose.PurposeType;
				}
				this.editSubset = editSubsetBackup;
				if ( notUpdatePartsSubSetOnLayerChanged == false ) {
					// `partsSubSetEqual` stays true unless a different subset is applied. When it
					// is false, the size and preview steps below are skipped.
					bool partsSubSetEqual = true;
					// サブセットの自動設定
					if(ValleLia.Application.PlanMode == true && this.materialMode == 1)
					{
							// ダクト平面モードのときには用途でつなげたい部材サブセット変更しない
					}
					else
					{
						this.editSubset = true;
						uint materialSubSet = this.GetPartsSubSetID();

						// In plan mode, mode 0, with the size checkbox unchecked, the layer's
						// subset replaces the one from `GetPartsSubSetID`.
						if ( ValleLia.Application.PlanMode && materialMode == 0 && panel.SizeCheckBoxChecked == false ) {
							materialSubSet = this.GetLayerPartsSubSetID();
						}

						if ( materialSubSet != 0 ) //用途で設定されているものを優先
						{
							partsSubSetEqual = this.panel.PartsSubSetID == materialSubSet;
							this.panel.PartsSubSetID = materialSubSet;
						}
					}
					if ( partsSubSetEqual ) {
						// サイズの自動設定
						if ( this.panel.IsSelectedPurposeSize() ) {
							PartsSubSet subSet = null;
							this.panel.AcquireSizeParametersByPlanSize( this.GetPurposePlanSize( subSet ) );
						}
						// In plan mode for modes below 2, once initialization is over, the preview
						// is rebuilt. The edit flags are forced true around `SetEntityData` and
						// then reassigned from the saved locals.
						if ( this.onInitializeFlag == false && ValleLia.Application.PlanMode && materialMode < 2 ) {
							this.CancelUpdateEntities();
							this.selectPoint.SelectByEnter = false;

							bool editLayerFlag = this.editLayerFlag;
							bool editSize = this.editSize;
							bool editSingleDouble = this.editSingleDouble;
							bool editFlangType = this.editFlangType;

							// レイヤーとサブセットは変更しない
							this.editLayerFlag = true;
							this.editSubset = true;
							this.editSize = true;
							this.editSingleDouble = true;
							this.editFlangType = true;
							this.baseVector = Point.Empty;
							// 絵の設定
							this.SetEntityData( ref this.basePoint, ref this.baseVector, this.connectID, this.connectNo, this.trackerViewport, this.basePointNormal );

							this.editLayerFlag = editLayerFlag;
							this.editSubset = editLayerFlag;
							this.editSize = editSize;
							this.editSingleDouble = editSingleDouble;
							this.editFlangType = editFlangType;
						}
					}
				}

				LoadSlope();
				LoadInsulation();
			}
		}

		/// <summary>
		/// An option change replays the subset selection handler with null arguments.
		/// </summary>
		public override void OnOptionSettingsChanged()
		{
			PartsSubSetSelectedChanged( null, null );
		}

		public override bool OnSpuitingEntity( string key, DbEntity entity )
		{
			return this.IsSpuitingEntity( entity );
		}

		/// <summary>
		/// The spuited entity's settings are copied into the panel, the eyedropper button is
		/// released and selection returns to `selectPoint`.
		/// </summary>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			this.SpuitedEntityToPanel(entity, true);

			panel.SpoitButtonChecked = false;
			this.SelectItem = this.selectPoint;
			this.SetOperationMessage(this.selectPoint.Count);

			GC.KeepAlive(this);
		}

		public override void OnCancelSpuitEntity( string key )
		{
			panel.SpoitButtonChecked = false;
			GC.KeepAlive( this );
		}
		/// <summary>
		/// While the eyedropper is active the menu offers only its cancel button. Modes up to 0, 6
		/// and 8 use the first panel; all other modes use the second. Route-editing events are
		/// attached only once a point is selected or a start point exists.
		/// </summary>
		public override void OnShownContextForm( ContextForm contextForm )
		{
			if ( panel.SpoitButtonChecked ) {
				// スポイトキャンセル

				ContextPanel contextPanel = new ContextPanel();
				string text = "スポイトのキャンセル";
				contextPanel.AddButton( text, SpoitButtonClick );

				contextForm.Panel = contextPanel;
			} else if ( materialMode <= 0 || materialMode == 6 || materialMode == 8 ) {
				// 配管、圧縮空気、ｹｰﾌﾞﾙ配管
				PipingCreateContextPanel1 contextPanel1;
				DestinationSettings destination = null;

				// Destination settings are built only in mode 0 with the application's option flag
				// on. They are a copy of the application settings with joint exchange names from
				// the document applied.
				if ( materialMode == 0 && ValleLia.Application.Info.PolykanOption == true ) {
					destination = new DestinationSettings();
					destination.Copy( ValleLia.Application.DestinationSettings );

					ExchangeNameSettings ec = new ExchangeNameSettings();
					ec.LoadJoint( this.DocumentSettings );
					destination.ExchangeName( ec );

				}

				contextPanel1 = new PipingCreateContextPanel1( this.panel, this.settingPanel, this.conditionPanel, this.updnPanel, this.angleSettingPanel, this.insulationAndFlowPanel, this.LayerPanel, destination, this.pipeKind );
				this.SetContextPanel( contextPanel1, true );

				if ( this.selectPoint.Count != 0 || this.basePointFlag ) {
					contextPanel1.ButtonClicked += this.Context_ButtonClicked;
					contextPanel1.TypeHilightChanged += this.Context_TypeHilightChanged;
					contextPanel1.TypeSelectedChanged += this.Context_TypeSelectedChanged;
					contextPanel1.ReverseCheckedChanged += this.Context_ReverseCheckedChanged;
					contextPanel1.VerticalRouteButtonClicked += this.Context_VerticalRouteButtonClicked;
					contextPanel1.DestinationHilightChanged += this.Context_DestinationChanged;
					contextPanel1.DestinationSelectedChanged += this.Context_DestinationSelected;
				}
				contextPanel1.NoConnectCheckedChanged += this.Context_NoConnectCheckedChanged;
				contextPanel1.SizeTextChanged += this.Context_SizeTextChanged;
				contextPanel1.PartsSubSetSelectedChanged += this.Context_PartsSubSetSelectedChanged;
				contextPanel1.BendTextChanged += this.Context_BendTextChanged;
				// Height text changes are routed to the same handler as bend text changes.
				contextPanel1.HeightTextChanged += this.Context_BendTextChanged;
				contextPanel1.SameHeightButtonClicked += this.Context_SameHeightButtonClicked;
				contextPanel1.UpDownChanged += this.UpDownPanelChanged;
				contextPanel1.BaseFloorChanged += this.Context_BaseFloorChanged;
				contextPanel1.RefrigerantPipeSizeflatButtonClick += this.RefrigerantPipeSizeConfigureButtonClick;
				contextPanel1.IntervalButtonUpper += this.Context_IntervalButtonUpper;
				contextPanel1.IntervalButtonDown += this.Context_IntervalButtonDown;

				contextForm.Panel = contextPanel1;
			} else {
				int clickMode = 0;
				// `clickMode` 1 means only the start type change is enabled. The second panel
				// receives it as a flag.
				if ( this.endTypeChangeInfo.Enabled == false && this.startTypeChangeInfo.Enabled == true )
					clickMode = 1;

				PipingCreateContextPanel2 contextPanel2 = new PipingCreateContextPanel2( this.panel, this.settingPanel, this.conditionPanel, this.updnPanel, this.angleSettingPanel, this.insulationAndFlowPanel, this.LayerPanel, clickMode == 1, this.pipeKind );
				SetContextPanel( contextPanel2 );

				if ( this.selectPoint.Count != 0 || this.basePointFlag ) {
					contextPanel2.TypeHilightChanged += this.Context_TypeHilightChanged;
					contextPanel2.TypeSelectedChanged += this.Context_TypeSelectedChanged;
					contextPanel2.ReverseCheckedChanged += this.Context_ReverseCheckedChanged;
					contextPanel2.VerticalRouteButtonClicked += this.Context_VerticalRouteButtonClicked;
				}
				contextPanel2.T16CheckedChanged += this.Context_T16CheckedChanged;
				contextPanel2.RackCoverTypeChanged += this.Context_RackCoverTypeChanged;
				contextPanel2.NoConnectCheckedChanged += this.Context_NoConnectCheckedChanged;
				contextPanel2.SizeTextChanged += this.Context_SizeTextChanged;
				contextPanel2.PartsSubSetSelectedChanged += this.Context_PartsSubSetSelectedChanged;
				contextPanel2.BendTextChanged += this.Context_BendTextChanged;
				contextPanel2.HeightTextChanged += this.Context_BendTextChanged;
				contextPanel2.SettingChanged += this.Context_SettingChanged;
				contextPanel2.SameHeightButtonClicked += this.Context_SameHeightButtonClicked;
				contextPanel2.UpDownChanged += this.UpDownPanelChanged;
				contextPanel2.BaseFloorChanged += this.Context_BaseFloorChanged;
				contextPanel2.IntervalButtonUpper += this.Context_IntervalButtonUpper;
				contextPanel2.IntervalButtonDown += this.Context_IntervalButtonDown;
				contextPanel2.BusDuctWhSelectButtonClicked += this.Context_BusDuctWhSelectButtonClicked;
				contextForm.Panel = contextPanel2;
			}
			GC.KeepAlive( this );
		}
		/// <summary>
		/// Toggles the no-connect condition, if the condition panel exists.
		/// </summary>
		public override void OnChangeFlag()
		{
			if ( conditionPanel != null ) {
				conditionPanel.NoConnect = !conditionPanel.NoConnect;
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// `args[1]` names the kind and `args[2]` is the first size; for "Duct", `args[3]` is the
		/// optional second size. Fewer than three arguments are ignored. "Pipe" applies only in
		/// mode 0 and "Duct" only in mode 1, both only while the ductulator button is enabled.
		/// </summary>
		public override void OnSetHvacSize(string[] args)
		{
			if (args.Length > 2) {
				if (args[1] == "Pipe") {
					if (materialMode == 0
						&& panel.IsDuctulatorButtonEnabled() == true) {	// とても残念な判定だが・・
						this.panel.Size1 = StringConvert.ToDouble(args[2]);
						this.panel.SizeCheckBoxChecked = true;
						this.isSetFlowVolume = true;
					}
				}
				else if (args[1] == "Duct") {
					if (materialMode == 1
						&& panel.IsDuctulatorButtonEnabled() == true) {	// とても残念な判定だが・・
						this.panel.Size1 = StringConvert.ToDouble(args[2]);
						if (args.Length > 3) {
							this.panel.Size2 = StringConvert.ToDouble(args[3]);
						}
						this.panel.SizeCheckBoxChecked = true;
						this.isSetAirVolume = true;
					}
				}
			}
		}

		/// <summary>
		/// The HVAC size command is always reported as enabled.
		/// </summary>
		public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		#endregion
	}
}
