/*
 * Copies user-chosen attributes from one reference entity onto other selected entities, as a
 * two-phase interactive command. OnInitialize and OnStart set up the reference-selection phase.
 * When a reference is picked, OnSelectChangedEntity resolves it into firstEntity and builds pList
 * with one of the CreateReferenceParameter overloads. It then shows a dialog where the user ticks
 * the parameters to copy, and on OK switches SelectItem to the target selection. OnSelectingEntity
 * filters each candidate by comparing it with firstEntity. OnEnter routes to
 * AttributeCopyEntitiesElectricWire or AttributeCopyEntities, which gather targets with
 * GetEntities and write values with SetReferenceParameter. firstEntity being null is the shared
 * marker for "still choosing the reference".
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WF = System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Commands.Parts;

using ValleLia.Commands.Drawing;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Holds two selections: the reference and the targets. firstEntity and pList describe the
	/// resolved reference between the dialog and the Enter that applies the copy, and they are
	/// reset after every copy.
	/// </summary>
	public class AttributeCopy : Command
	{
		#region アクセス
		/// <summary>
		/// 参照側のSelectEntity
		/// </summary>
		private SelectEntity referenceSelectEntity;
		/// <summary>
		/// 属性変更側のSelectEntity
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// 対象となる基準のエンティティ
		/// </summary>
		private ValleLia.Entities.Entity firstEntity;
		/// <summary>
		/// 対象のプロパティリスト
		/// </summary>
		private List<ReferenceParameter> pList;
		#endregion
		#region メソッド
		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AttributeCopy()
			: base()
		{
		}
		#endregion

		/// <summary>
		/// Decides whether the command is offered. With nothing selected it is always enabled.
		/// Otherwise it is enabled as soon as one selected item is a FacilityEntity that is neither
		/// a unit chart nor a symbol, or is an ElectricWire or ElectricWireHeightSymbol. For
		/// example, a selection of only symbol facilities leaves it disabled.
		/// </summary>
		public static void OnCommandStatus( SelectEntity selectEntity, CommandStatus status )
		{

			status.Exists = true;
			status.Enabled = false;

			//選択状態によって表示のオン･オフ
			if( selectEntity.Count > 0 ) {
				for( int i = 0 ; i < selectEntity.Count ; i++ ) {
					ValleLia.Entities.Facility.FacilityEntity entity = selectEntity[i].Entity as ValleLia.Entities.Facility.FacilityEntity;
					if( entity != null && !entity.IsUnitChart() && !entity.IsSymbol ) {
						status.Enabled = true;
						break;
					} else {
						ValleLia.Entities.Facility.ElectricWire wire = selectEntity[i].Entity as ValleLia.Entities.Facility.ElectricWire;
						ValleLia.Entities.Facility.ElectricWireHeightSymbol symbol = selectEntity[i].Entity as ValleLia.Entities.Facility.ElectricWireHeightSymbol;
						if( wire!=null || symbol!=null) {
							status.Enabled = true;
							break;
						}
					}
				}
			} else {
				status.Enabled = true;
			}
		}

		#region オーバーライド
		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="cmd">コマンド名(使いません)</param>
		/// <param name="args">パラメータ</param>
		/// <param name="selectEntity">エンティティが選択されていたらここに格納されている</param>
		/// <returns>常にtrue</returns>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity )
		{
			// A non-empty preselection means the command was started on objects. The preselection
			// itself becomes the reference selection, so an already-picked item can be resolved as
			// the reference without another pick.
			ObjectStart = (selectEntity.Count > 0);
			EnterByObjectStart = false;
			this.referenceSelectEntity = selectEntity;
			// With AppendMode off, a new pick replaces the reference selection instead of adding
			// to it.
			selectEntity.AppendMode = false;
			// Targets always start in a fresh, empty selection owned by this command.
			this.selectEntity = new SelectEntity();
			this.firstEntity = null;
			return true;
		}
		/// <summary>
		/// コマンド開始の処理
		/// </summary>
		public override void OnStart()
		{
			// A debug switch turns on rubber colouring of rubber entities.
			if( ValleLia.Application.get_Debug( "ラバー色表示" ) ) {
				RubberColorInRubberEntities = true;
			}
			// A null firstEntity means the reference is not resolved yet, so the prompt and active
			// selection go back to the reference phase.
			if( this.firstEntity == null ) {
				this.OperationMessage = "参照する配管･ダクト･ケーブルラック等を指定します";
				this.SelectItem = referenceSelectEntity;
			} else {
				this.OperationMessage = "属性を変更する配管･ダクト･ケーブルラック等を指定します";
				this.SelectItem = this.selectEntity;
			}
		}
		/// <summary>
		/// コマンド終了の処理
		/// </summary>
		public override void OnEnd()
		{
			//選択しているエンティティはクリアしておく
			if( this.referenceSelectEntity != null && this.ObjectStart==false) {
				// When the command started on a preselection, that selection is left untouched on
				// exit; only a reference picked inside the command is cleared.
				this.referenceSelectEntity.Clear();
			}
			if( this.selectEntity != null ) {
				this.selectEntity.Clear();
			}
		}
		/// <summary>
		/// Enter が押された時の処理
		/// </summary>
		public override void OnEnter()
		{
			// CancelUpdateEntities and the later FlushUpdateEntities bracket the attribute writes.
			// OnBack reads FlushCount to decide whether Undo is offered.
			CancelUpdateEntities();
			// Enter before any reference was chosen simply ends the command.
			if( this.referenceSelectEntity.Count == 0 ) {
				CommandEnd();
			} else {
				//流用対象について設定した値をエンティティに格納する
				if( this.firstEntity is ValleLia.Entities.Facility.ElectricWire || this.firstEntity is ValleLia.Entities.Facility.ElectricWireHeightSymbol ) {
					AttributeCopyEntitiesElectricWire();
				} else {
					AttributeCopyEntities();
				}
				FlushUpdateEntities();
				//選択しているエンティティはクリアしておく
				if( this.referenceSelectEntity != null ) {
					this.referenceSelectEntity.Clear();
				}
				if( this.selectEntity != null ) {
					this.selectEntity.Clear();
				}
				// Clearing pList and firstEntity and restoring the reference prompt lets the user
				// start another copy in the same command. The exception is a command started on a
				// preselection, which ends after one copy.
				this.pList = null;
				this.firstEntity = null;
				this.OperationMessage = "参照する配管･ダクト･ケーブルラック等を指定します";
				this.SelectItem = referenceSelectEntity;
				//ObjectStartであれば終了する
				if( this.ObjectStart ) {
					CommandEnd();
				}
			}
		}
		/// <summary>
		/// Enter が押された時の処理で実体を持つ
		/// </summary>
		public override void OnEnterStatus( CommandStatus status )
		{
			// Enter is disabled only while a reference exists but no target has been picked yet.
			// With reference count 1 and target count 0 it is disabled. With reference count 0 it
			// stays enabled, so Enter can end the command.
			status.Enabled = (!(this.referenceSelectEntity.Count != 0 && this.selectEntity.Count <= 0));
		}

		/// <summary>
		/// PgUp が押された時の処理
		/// </summary>
		public override void OnBack()
		{
			// Back works in three steps. In the target phase it returns to the reference phase.
			// Calling OnSelectChangedEntity with firstEntity null re-resolves the still-selected
			// reference and reopens the parameter dialog. After at least one flushed copy it
			// undoes the last copy. Otherwise it ends the command.
			if( SelectItem == selectEntity ) {
				SelectItem = referenceSelectEntity;
				firstEntity = null;
				this.OnSelectChangedEntity();
			} else if( this.FlushCount > 0 ) {
				firstEntity = null;
				OnSelectChangedEntity();
				Undo();
			} else {
				CommandEnd();
			}
		}
		/// <summary>
		/// PgUp が押された時の処理で実体を持つ
		/// </summary>
		public override void OnBackStatus( CommandStatus status )
		{
			status.Enabled = true;
		}
		/// <summary>
		/// コンテキストメニューを表示した時に機能しているメソッド
		/// </summary>
		public override void OnShownContextForm( ContextForm contextForm )
		{
		}
		/// <summary>
		/// ContextFormを表示中でContextFormの項目を選択したときに使用される
		/// 決定のかわりはClickButtonMouseDownを使用する
		/// </summary>
		/// <param name="sender">イベント発生ヘルパーオブジェクト</param>
		/// <param name="e">EventArgs</param>
		public void ClickContextMenuItem( object sender, EventArgs e )
		{
			// A context-menu item acts exactly like pressing Enter.
			OnEnter();
		}

		/// <summary>
		/// 選択エンティティが変更されたときの処理
		/// 流用元が決まったら流用するパラメータを選択させる
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// Runs only while the reference is unresolved and something is selected. A change in
			// the target selection does nothing here.
			if( this.firstEntity == null && this.referenceSelectEntity.Count > 0 ) {
				// The loop stops at the first selected item that casts to FacilityEntity. If none
				// does, firstEntity is left as the last item's entity cast to Entity, which can be
				// null.
				for( int i = 0 ; i < this.referenceSelectEntity.Count ; i++ ) {
					this.firstEntity = this.referenceSelectEntity[i].Entity as ValleLia.Entities.Entity;
					ValleLia.Entities.Facility.FacilityEntity f = this.firstEntity as ValleLia.Entities.Facility.FacilityEntity;
					if( f != null ) {
						ValleLia.Entities.Facility.SingleLine single = f as ValleLia.Entities.Facility.SingleLine;
						if( single != null ) {
							// For a SingleLine, the IDs shown in that item's viewport are
							// searched. The first found entity whose IsRoute is true replaces the
							// SingleLine as the reference; if none qualifies, the SingleLine
							// itself stays.
							List<uint> ids = single.GetSingleLineIDs( this.referenceSelectEntity[i].Viewport.ID );
							if( ids != null ) {
								foreach( uint id in ids ) {
									ValleLia.Databases.DbEntity entity = this.FindEntity( id );
									if( entity != null ) {
										f = entity as ValleLia.Entities.Facility.FacilityEntity;
										if( f != null && f.IsRoute() ) {
											this.firstEntity = f;
											break;
										}
									}
								}
							}
						}
						break;
					}
				}
				ValleLia.Entities.Entity entity0 = firstEntity;
				// An unresolved reference clears the selection so the user picks again.
				if( entity0 == null ) {
					referenceSelectEntity.Clear();
				} else {
					ValleLia.Entities.Facility.ElectricWire wire = entity0 as ValleLia.Entities.Facility.ElectricWire;
					ValleLia.Entities.Facility.ElectricWireHeightSymbol symbol = entity0 as ValleLia.Entities.Facility.ElectricWireHeightSymbol;
					// The wire and height-symbol overloads are tried first. Any other entity goes
					// to the DbEntity overload, which returns null for non-facility entities.
					if( wire != null ) {
						pList = CreateReferenceParameter( wire );
					} else if( symbol != null ) {
						pList = CreateReferenceParameter( symbol );
					} else {
						pList = CreateReferenceParameter( entity0 );
					}
					// A null or empty parameter list means nothing can be copied. The reference is
					// dropped and the user stays in the reference phase.
					if( pList != null && pList.Count != 0 ) {
						List<ReferenceParameter> pList0 = pList;
						// The dialog edits the items of pList, including their Check flags, in
						// place. On OK only the prompt and active selection change to the target
						// phase.
						if( ValleLia.Application.ModalDialog.Show( new ReferenceEntityParameterDialog( "AttributeCopy.", Colors, Widths, Patterns, pList0 ) ) == DialogResult.OK ) {
							OperationMessage = "属性を変更する配管･ダクト･ケーブルラック等を指定します";
							SelectItem = selectEntity;
						} else {
							// Cancelling ends the command. A preselection is restored as the
							// active selection and flagged for reselection on end; a reference
							// picked inside the command is cleared.
							firstEntity = null;
							if( ObjectStart ) {
								SelectItem = referenceSelectEntity;
								ReSelectOnEnd = true;
							} else {
								referenceSelectEntity.Clear();
							}
							CommandEnd();
						}
					} else {
						firstEntity = null;
						referenceSelectEntity.Clear();
					}
				}
			}
		}
		/// <summary>
		/// エンティティを選択しようとしたときの制限処理
		/// </summary>
		/// <param name="entity">選択しようとしたエンティティ</param>
		/// <returns>選択してよいか</returns>
		public override bool OnSelectingEntity( ValleLia.Databases.DbEntity entity )
		{
			// In the reference phase, non-symbol FacilityEntity items, wires and height symbols
			// are accepted. In the target phase the candidate must match the reference's kind. Any
			// entity that casts to FacilityEntity is decided by the facility branch first.
			ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
			ValleLia.Entities.Facility.ElectricWire wire = entity as ValleLia.Entities.Facility.ElectricWire;
			ValleLia.Entities.Facility.ElectricWireHeightSymbol symbol = entity as ValleLia.Entities.Facility.ElectricWireHeightSymbol;
			ValleLia.Entities.Entity firstEntity = this.firstEntity;
			if( firstEntity == null ) {
				if( fEntity != null && !fEntity.IsSymbol ) {
					return true;
				} else if( wire != null || symbol!=null ) {
					return true;
				}
			} else {
				if( fEntity != null ) {
					// A facility target needs a facility reference. Each category check is
					// one-directional: for every category the reference has, the target must have
					// it too. For example, a duct reference rejects a pipe target because IsDuct
					// is false on the pipe. A target with extra categories still passes, and
					// symbols are always rejected.
					ValleLia.Entities.Facility.FacilityEntity f = firstEntity as ValleLia.Entities.Facility.FacilityEntity;
					if( f == null ) {
						return false;
					}
					if( f.IsDuct() && !fEntity.IsDuct() ) {
						return false;
					}
					if( f.IsPipe() && !fEntity.IsPipe() ) {
						return false;
					}
					if( f.IsElRack() && !fEntity.IsElRack() ) {
						return false;
					}
					if( f.IsElBusduct() && !fEntity.IsElBusduct() ) {
						return false;
					}
					if( f.IsElDuct() && !fEntity.IsElDuct() ) {
						return false;
					}
					if( f.IsElLaceway() && !fEntity.IsElLaceway() ) {
						return false;
					}
					if( f.IsElPipe() && !fEntity.IsElPipe() ) {
						return false;
					}
					if( f.IsElCablePipe() && !fEntity.IsElCablePipe() ) {
						return false;
					}
					if( fEntity.IsSymbol ) {
						return false;
					}
					return true;
				}
				// Wire and height-symbol targets accept each other interchangeably, but only when
				// the reference is itself a wire or height symbol.
				if( wire != null || symbol!=null ) {
					if( !(firstEntity is ValleLia.Entities.Facility.ElectricWire) && !(firstEntity is ValleLia.Entities.Facility.ElectricWireHeightSymbol) ) {
						return false;
					}
					return true;
				}
			}
			// Anything else, such as a non-facility entity that is not a wire or symbol, cannot be
			// selected.
			return false;
		}

		#endregion
		#region メソッド

		/// <summary>
		/// 選択したエンティティに基準エンティティの属性値を格納する
		/// コンテナ毎に曲がり部のエンティティを含めて属性を設定し、
		/// サイズや部材の変更をコンテナへ再格納する
		/// </summary>
		public void AttributeCopyEntities()
		{
			// Needs a FacilityEntity reference and a non-empty parameter list; otherwise nothing
			// is written. Targets are grouped per container so each container can be re-stored
			// once with the combined work flags.
			ValleLia.Entities.Facility.FacilityEntity fEntity = this.firstEntity as ValleLia.Entities.Facility.FacilityEntity;
			if( (pList != null && pList.Count != 0) && this.firstEntity != null && fEntity != null ) {
				// GetEntities expands single-line items and adds qualifying wedge branches before
				// grouping.
				ValleLia.Databases.DbEntities entities = this.GetEntities( this.selectEntity );
				if( entities != null && entities.Count != 0 ) {
					//ここでのエンティティはContainerへの格納済みのエンティティ
					//コンテナごとに格納する

					//コンテナ毎の再格納するエンティティのリスト
					Dictionary<uint, ValleLia.Databases.DbEntities> ContainerEntities = ValleLia.Entities.Facility.Container.GetContainerEntities( entities );
					//流用するサイズ情報
					ValleLia.Entities.FacilityItems.Size size = null;
					//流用するリストの属性を格納するListを作る
					List<ReferenceParameter> pList0 = new List<ReferenceParameter>();
					// Accumulates the ContainerNode work flags that tell ReplacePointContainer
					// what changed.
					ValleLia.Entities.Facility.ContainerNode.WorkFlag workFlag = 0;
					// Passed to SetReferenceParameter as its cardboard-duct switch. It stays false
					// unless a copied part is found. When false, insulation parameters are skipped
					// for cardboard-duct targets.
					bool removeInsulation = false;
					//部材のサイズ区分
					string sizeCategory = "";
					// Filled only when the copied part is a fixed-size busduct; it feeds the
					// busduct size exchange below.
					List<ValleLia.Tools.BusductSizeInfo> busductSizes = null;
					bool isAttributeCopyPartsSubSet = false;

					bool isAttributeCopySizeText = false;
					bool isAttributeCopyRack = false;
					bool isAttributeCopyElBusDuctInContainer = false;

					// Only ticked parameters are copied, and each ticked key may also set one of
					// the flags that choose the work flags and size handling.
					foreach( ReferenceParameter p in pList ) {
						#region 対象の書き換えするデータに対してチェックがあるか
						if( p.Check ) {
							pList0.Add( p );
							if( p.Key1 == "PartsSubSet" ) {
								//部材の流用
								isAttributeCopyPartsSubSet = true;
								// The PartsSubSet value is an entity ID; a missing or
								// non-PartsSubSet entity leaves only the flag set.
								uint id = StringConvert.ToUInt32( p.ParamValue );
								ValleLia.Entities.Facility.PartsSubSet pEntity = this.FindEntity( id ) as ValleLia.Entities.Facility.PartsSubSet;
								if( pEntity != null ) {
									if( pEntity.Pipes != null && pEntity.Pipes.Count > 0 ) {
										//サイズ区分を取得
										pEntity.Pipes[0].GetSizeCategory( ref sizeCategory );
									}
									//段ボールダクトでない場合、段ボールダクトにも保温を設定する
									removeInsulation = (!(pEntity.IsRectCardboardDuct() || pEntity.IsPolygonCardboardDuct()));
									// A busduct part marks the containers as busduct containers.
									// That later lets rack width and height be converted into a
									// busduct size.
									if( pEntity.IsElBusduct() ) {
										isAttributeCopyElBusDuctInContainer = true;
										if( pEntity.IsElFixSizeBusduct() ) {
											busductSizes = pEntity.GetBusductSizeList();
										}
									}
								} 
							} else if(
									p.Key1 == "Duct_W" ||
									p.Key1 == "Duct_H" ||
									p.Key1 == "Pipe_Gas" ||
									p.Key1 == "Pipe_Liquid" ||
									p.Key1 == "Pipe_InGas" ||
									p.Key1 == "Pipe_OutGas" ||
									p.Key1 == "Pipe_3Liquid" ||
									p.Key1 == "PipeSize"
							) {
								//管径やダクト幅の値が0でない、未定でない
								if( p.ParamValue!="0" && (p.ParamValue!="サイズ未定") ) {
									// A size key counts only with a real value. For example, "0"
									// or the size-undetermined text leaves the flag false.
									isAttributeCopySizeText = true;
								}
							} else if(p.Key1=="ElRackW" || p.Key1=="ElRackH") {
								// Only ElRackW and ElRackH set the rack flag; RackW, RackH,
								// Pipe_2W and similar keys set neither flag.
								isAttributeCopyRack = true;
							}
						}
						#endregion
					}
					//管径･サイズ、またはラックの幅･高さの属性をコピーする場合
					if( isAttributeCopySizeText || isAttributeCopyRack ) {
						// Plain assignment is enough here because workFlag is still zero at this
						// point.
						workFlag = ContainerNode.WorkFlag.Size;				//属性-サイズの更新フラグにする
					}
					//部材流用のとき
					if( isAttributeCopyPartsSubSet ) {
						//属性-部材
						workFlag |= ContainerNode.WorkFlag.PartsSubset;
					}
					// Needs a rack key, a busduct part and a reference size. The reference size is
					// copied and, for an ElRack reference, exchanged through the busduct size list
					// using the rack's side cover size. The Height flag is then added.
					if( isAttributeCopyRack && isAttributeCopyElBusDuctInContainer && ( fEntity.Size != null)) {
						//バスダクト用定格寸法がターゲットのとき、ラック幅・ラック高さの属性をコピーする場合
						size = new ValleLia.Entities.FacilityItems.Size();
						//ターゲットからサイズ情報を取得
						size.Copy( fEntity.Size );
						//ラックのサイド板高さを取得し、バスダクト用固定寸法リストから
						//バスダクトコンテナに流し込む定格サイズ情報を求める
						ValleLia.Entities.Facility.ElRack rack = fEntity as ValleLia.Entities.Facility.ElRack;
						if( rack != null ) {
							size = ValleLia.Entities.FacilityItems.Size.ExchangeBusductSize( busductSizes, size, rack.GetBusductSideCoverSize() );
						}
						workFlag |= ContainerNode.WorkFlag.Height;
					} else if( isAttributeCopyPartsSubSet ) {						//部材流用で
						if( isAttributeCopySizeText || isAttributeCopyRack ) {	//管径、サイズテキストでの属性をコピーするか、ラックの幅･高さの属性をコピーする場合
							if( fEntity.Size != null ) {
								size = new ValleLia.Entities.FacilityItems.Size();
								//ターゲットからサイズ情報を取得
								size.Copy( fEntity.Size );
							}
						}
					}
					string tempKey = "";
					// The setting under this key is read now and removed while Size work is
					// pending. After both container passes it is written back with the value read
					// here, or with the empty default if it was missing.
					string electricTypeKey = "StaticSettings.ElectricType_L-90.Vertical";
					string electricType = ValleLia.Application.Settings.GetString( electricTypeKey, tempKey );
					if( (workFlag & ContainerNode.WorkFlag.Size) != 0 ) {
						string key;
						key = "StaticSettings.ElectricType_L-90.Vertical";
						ValleLia.Application.Settings.Remove( key );
					}
					//曲がり部のエンティティを含めて属性を設定する
					foreach( uint id in ContainerEntities.Keys ) {
						ValleLia.Entities.Facility.Container container = this.FindEntity(id) as ValleLia.Entities.Facility.Container;
						if( container != null ) {
							List<uint> routeIds = new List<uint>();
							foreach( ValleLia.Databases.DbEntity entity in ContainerEntities[id].Values ) {
								// A target already collected as a bend node of an earlier target
								// needs no bend lookup of its own.
								if( !routeIds.Contains( entity.ID ) ) {
									List<ContainerNode> nodes = container.GetBendRouteNodes( entity );
									if( nodes != null && nodes.Count > 0 ) {
										foreach( ContainerNode node in nodes ) {
											// Nodes with ID 0 have no entity and are skipped.
											if( node.ID == 0 ) {
												continue;
											}
											if( !routeIds.Contains( node.ID ) ) {
												routeIds.Add( node.ID );
											}
										}
									}
								}
							}
							if( routeIds != null && routeIds.Count > 0 ) {
								foreach( uint routeId in routeIds ) {
									// Only bend entities not already in the group are looked up
									// and added, so the group has no duplicate IDs.
									if( !ContainerEntities[id].Contains( routeId ) ) {
										ValleLia.Databases.DbEntity entity = this.FindEntity( routeId );
										if( entity != null ) {
											ContainerEntities[id].Add( entity );
										}
									}
								}
							}
						}
						this.SetReferenceParameter( pList0, this.firstEntity, ContainerEntities[id], removeInsulation );
					}
					//コンテナ毎にサイズ･部材の変更を再格納する
					foreach( uint id in ContainerEntities.Keys ) {
						ValleLia.Entities.Facility.Container container = this.FindEntity(id) as ValleLia.Entities.Facility.Container;
						if( container != null ) {
							List<uint> routeIds = new List<uint>();
							foreach( ValleLia.Databases.DbEntity entity in ContainerEntities[id].Values ) {
								if( !routeIds.Contains( entity.ID ) ) {
									List<ContainerNode> nodes = container.GetBendRouteNodes( entity );
									if( nodes != null && nodes.Count > 0 ) {
										foreach( ContainerNode node in nodes ) {
											if( node.ID == 0 ) {
												continue;
											}
											if( !routeIds.Contains( node.ID ) ) {
												routeIds.Add( node.ID );
											}
										}
									}
								}
							}
							if( routeIds != null && routeIds.Count > 0 ) {
								foreach( uint routeId in routeIds ) {
									if( !ContainerEntities[id].Contains( routeId ) ) {
										ValleLia.Databases.DbEntity entity = this.FindEntity( routeId );
										if( entity != null ) {
											ContainerEntities[id].Add( entity );
										}
									}
								}
							}
							if( ContainerEntities[id].Values != null && ContainerEntities[id].Values.Count > 0 ) {
								// With a size to apply, the container is backed up first. Then
								// each node in the group has its work size cleared and replaced by
								// the copied size.
								if( size != null ) {
									//流用するサイズ情報が空でない場合
									container.Backup();
									foreach( ValleLia.Databases.DbEntity entity in ContainerEntities[id].Values ) {
										ContainerNode node = container.Nodes.Find( entity.ID );
										if( node != null ) {
											//ノードのサイズ情報を削除する
											node.ClearWorkSize();
											//ノード毎にプロパティのサイズで設定する
											node.SetWorkSize( size );
										}
									}
								}
								// Each copied key adds the work flag the target reports for it. A
								// Size flag from a "0" or size-undetermined value is dropped.
								// workFlag is declared outside the container loop, so flags
								// gathered for earlier containers carry into later ones.
								foreach( ValleLia.Databases.DbEntity entity in ContainerEntities[id].Values ) {
									ValleLia.Entities.Facility.FacilityEntity fEntity2 = entity as ValleLia.Entities.Facility.FacilityEntity;
									if( fEntity2 != null ) {
										foreach( ReferenceParameter p in pList0 ) {
											ValleLia.Entities.Facility.ContainerNode.WorkFlag temp = fEntity2.GetContainerNodeWorkFlag( p.Key1 );
											if( temp == ContainerNode.WorkFlag.Size ) {
												//属性コピーなので書き換えるサイズ以外は書き換え対象にしない
												if( (p.ParamValue == "0") || ((p.ParamValue == "サイズ未定")) ) {
													temp = ContainerNode.WorkFlag.None;
												}
											}
											workFlag |= temp;
										}
									}
								}
								// Re-stores the container from its group using the combined flags.
								container.ReplacePointContainer( ContainerEntities[id], workFlag, true );
							}
						}
					}
					ValleLia.Application.Settings.SetValue( electricTypeKey, electricType );
				}
			}
		}
		/// <summary>
		/// 流用対象エンティティのレイヤIDから基準エンティティにあるレイヤIDにしたリストを作る
		/// </summary>
		/// <param name="entity">流用対象エンティティ</param>
		/// <returns>流用するパラメータリスト</returns>
		public List<ReferenceParameter> CreateReferenceParameter( ValleLia.Entities.Facility.ElectricWireHeightSymbol entity )
		{
			// Builds the candidate list for a height-symbol reference from a fixed key sequence:
			// layer, design colours and width, parent board and circuit keys, mark info and
			// construction division. A key is listed only when the helper returns a parameter, and
			// list order follows the order the keys are tried.
			if( entity == null ) {
				return null;
			}
			ReferenceParameter parameter;

			List<ReferenceParameter> pList = new List<ReferenceParameter>();

			parameter = this.CreateReferenceParameter( entity,
				"Common",
				"LayerID" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"PenColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"PenWidth" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"CGColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"BoardName" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitType" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberName",
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript2" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript3" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//記号情報
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ArticleMarkInfoID"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//施工区分
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ConstructDivisionID"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			// Keeps this instance reachable until the list is returned.
			GC.KeepAlive( this );
			return pList;
		}
		/// <summary>
		/// 流用対象エンティティのレイヤIDから基準エンティティにあるレイヤIDにしたリストを作る
		/// </summary>
		/// <param name="entity">流用対象エンティティ</param>
		/// <returns>流用するパラメータリスト</returns>
		public List<ReferenceParameter> CreateReferenceParameter( ValleLia.Entities.Facility.ElectricWire entity )
		{
			// Builds the candidate list for a wire reference. It uses the same base keys as the
			// height symbol, plus mark, edge-mark, curve and bend-radius keys.
			if( entity == null ) {
				return null;
			}
			ReferenceParameter parameter;

			List<ReferenceParameter> pList = new List<ReferenceParameter>();

			//Common-レイヤID
			parameter = this.CreateReferenceParameter( entity,
				"Common",
				"LayerID" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理で配管線色に使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"PenColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理で配管線太さに使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"PenWidth" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理でcg色に使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"CGColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"BoardName" , 
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitType" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberName" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript2" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			parameter = this.CreateReferenceParameter( entity,
				"ElParentBoard",
				"CircuitNumberSubScript3" ,
				false
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//記号情報
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ArticleMarkInfoID"
			);
			// Mark sub-options are offered only when the mark info ID converts to a value above
			// zero. For example, "3" adds them and "0" skips them.
			if( parameter != null ) {
				pList.Add( parameter );
				//要する記号情報があるとき
				if( StringConvert.ToInt16( parameter.ParamValue ) > 0 ) {
					//配管記号は空配管記号か？
					parameter = this.CreateReferenceParameter( entity,
						"ElWire",
						"ArticleMarkEmptyPlumbing"
					);
					// Power-line and earth-line options appear only when the empty-plumbing flag
					// is false. Their ParentKey ties them to that flag's setting.
					if( parameter != null ) {
						pList.Add( parameter );
						//空管記号表示あり?
						if( !StringConvert.ToBoolean( parameter.ParamValue ) ) {
							//記号表示(動力)有無をリストにadd
							parameter = this.CreateReferenceParameter( entity,
								"ElWire",
								"ArticleMarkPowerLines"
							);
							if( parameter != null ) {
								//空配管記号の設定に従う
								parameter.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
								pList.Add( parameter );
							}
							//記号表示 (施工分)有無をリストにadd
							parameter = this.CreateReferenceParameter( entity,
								"ElWire",
								"ArticleMarkEarthLines"
							);
							if( parameter != null ) {
								//空配管記号の設定に従う
								parameter.ParentKey = "ElWire.ArticleMarkEmptyPlumbing";
								pList.Add( parameter );
							}
						}
					}

					//ArticleMarkSubscript
					parameter = this.CreateReferenceParameter( entity,
						"ElWire",
						"ArticleMarkSubscript"
					);
					// If the helper cannot build the subscript parameter, it is built by hand from
					// the property table. It is still added when the entity has no value for it.
					if( parameter != null ) {
						pList.Add( parameter );
					} else {
						//'配管記号添字』が取得できなかった場合は直接作成する
						parameter = new ReferenceParameter( "ElWire", "ArticleMarkSubscript" );
						//プロパティ名を取得
						ValleLia.Tools.PropertyInfo pi = ValleLia.Application.PropertyInfos[parameter.Key];
						// The display name is set only when the property is registered.
						if(pi!=null) {
							parameter.Name = pi.Name;
						}
						//パラメータ値を取得
						if( entity.GetParameter( parameter.Key1, ref parameter.ParamValue ) ) {
							//表示用の値を取得
							parameter.Value = entity.GetPropertyText( parameter.Key );
						}
						pList.Add( parameter );
					}
				}
			}
			//記号背景
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ArticleMarkBackground"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//記号添字背景
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ArticleMarkSubscriptBackground"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//施工区分
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"ConstructDivisionID"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//端点記号S
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"OmitMarkTypeEdgeS"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//端点記号E
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"OmitMarkTypeEdgeE"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//曲線か否か
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"IsCurve"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//曲げ半径
			parameter = this.CreateReferenceParameter( entity,
				"ElWire",
				"BendRadius"
			);
			if( parameter != null ) {
				pList.Add( parameter );
			}
			GC.KeepAlive( this );
			return pList;
		}
		/// <summary>
		/// 流用対象エンティティのレイヤIDから基準エンティティにあるレイヤIDにしたリストを作る
		/// </summary>
		/// <param name="entity">流用対象エンティティ</param>
		/// <returns>流用するパラメータリスト</returns>
		public List<ReferenceParameter> CreateReferenceParameter( DbEntity entity )
		{
			// Builds the candidate list for a facility reference; non-facility entities return
			// null, which the caller treats as nothing to copy. Which keys are listed depends on
			// the reference's kind.
			if( entity == null ) {
				return null;
			}
			ReferenceParameter parameter;
			List<ReferenceParameter> pList;
			ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
			if( fEntity == null ) {
				return null;
			}
			pList = new List<ReferenceParameter>();
			//Common-レイヤID
			parameter = this.CreateReferenceParameter( entity,
				"Common",
				"LayerID" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理で配管線色に使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"PenColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理で配管線太さに使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"DoublePenWidth" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理で配管線模様に使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"DoublePenPattern" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			// Single-line pen width and pattern are offered for non-electric entities and for
			// electric pipes and cable pipes.
			if( !fEntity.IsElectric() || fEntity.IsElPipe() || fEntity.IsElCablePipe() ) {
				//単線用太さの項目
				parameter = this.CreateReferenceParameter( entity,
					"Design",
					"SinglePenWidth" );
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//単線用模様の項目
				parameter = this.CreateReferenceParameter( entity,
					"Design",
					"SinglePenPattern" );
				if( parameter != null ) {
					pList.Add( parameter );
				}
			}
			//ハッチング種類
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"HatchStyleType" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//ハッチングピッチ
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"HatchPitch" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//ハッチング太さ
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"HatchWidth" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//塗りつぶし
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"Paint" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			//配管、ダクトの色管理でcg色に使われるidが渡される
			parameter = this.CreateReferenceParameter( entity,
				"Design",
				"CGColor" );
			if( parameter != null ) {
				pList.Add( parameter );
			}
			// Among electric entities that are not pipes, busducts or racks, only cable pipes get
			// the wiring-material key. Non-electric entities and electric pipes, busducts and
			// racks get the PartsSubSet key instead.
			if( fEntity.IsElectric() && !fEntity.IsElPipe() && !fEntity.IsElBusduct() && !fEntity.IsElRack() ) {
				if( fEntity.IsElCablePipe() ) {
					//電線材料の要否（配線用電線、架橋ポリエチレン）
					parameter = CreateReferenceParameter( entity,
						"PartsSubSet", 
						"PartsSubSetElCableWiringMaterialID"
					);
					if(parameter!=null ) {
						pList.Add( parameter );
					}
				}
			} else {
				//部材
				string partsSubSet = "PartsSubSet";
				parameter = this.CreateReferenceParameter( entity,
					partsSubSet,
					partsSubSet
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
			}
			//ダクト幅、ダクト高さ
			if( fEntity.Size != null ) {
				if( fEntity.Size.IsRectDuctType() ) {
					if( !fEntity.IsElectric() ) {
						//ダクト幅
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"Duct_W"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
						//ダクト高さ
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"Duct_H"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
					} else {
						//ラック幅
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"RackW"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
						//ラック高さ
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"RackH"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
						//バスダクト用定格寸法のラック幅
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"ElRackW"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
						//バスダクト用定格寸法のラック高さ
						parameter = this.CreateReferenceParameter( entity,
							"Route",
							"ElRackH"
						);
						if( parameter != null ) {
							pList.Add( parameter );
						}
					}
				} else if( fEntity.Size.IsRefrigerantPipe2Type() ) {
					//ガス側配管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_Gas"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//液側配管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_Liquid"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//サイズ幅-2管
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_2W"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//サイズ高さ-2管
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_2H"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
				} else if( fEntity.Size.IsRefrigerantPipe3Type() ) {
					//流入管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_InGas"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//流出管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_OutGas"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//液側管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_3Liquid"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//サイズ幅-3管
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_3W"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
					//サイズ高さ-3管
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"Pipe_3H"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
				} else if(!fEntity.Size.IsElCablePipeCategory()){
					//配管径
					parameter = this.CreateReferenceParameter( entity,
						"Route",
						"PipeSize"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
				}
			}
			//配線系統-盤以外のエンティティに対して属性変更を行う
			if( fEntity.EnablePropertyElParentBoard && !fEntity.IsElBoard() ) {
				//盤名称
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"BoardName" ,
					false
				);
				// Parent-board and circuit keys are offered only when the entity enables that
				// property group and is not itself a board.
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//回路種別
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"CircuitType" ,
					false
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//回路番号・名称
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"CircuitNumberName",
					false
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//回路番号・系統添字(CAD上右上添え字)
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"CircuitNumberSubScript" ,
					false
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//回路番号･系統添字2(CAD上右下拡張添え字)
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"CircuitNumberSubScript2" ,
					false
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//回路番号･系統添字3(CAD上真下拡張添え字)
				parameter = this.CreateReferenceParameter( entity,
					"ElParentBoard",
					"CircuitNumberSubScript3" ,
					false
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
			}
			//保温
			if( fEntity.EnablePropertyInsulation || fEntity.IsNewhope() ) {
				// The auto-insulation key is offered only when enabled. Thickness and insulation
				// type are offered with it whenever insulation is enabled or IsNewhope is true.
				if( fEntity.EnablePropertyAutoInsulation ) {
					//保温厚さ元
					parameter = this.CreateReferenceParameter( entity,
						"Insulation",
						"AutoInsulation"
					);
					if( parameter != null ) {
						pList.Add( parameter );
					}
				}
				//保温厚さ
				parameter = this.CreateReferenceParameter( entity,
					"Insulation",
					"InsulationThickness"
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
				//保温施工区分
				parameter = this.CreateReferenceParameter( entity,
					"Insulation",
					"InsulationType"
				);
				if( parameter != null ) {
					pList.Add( parameter );
				}
			}
			GC.KeepAlive( this );
			return pList;
		}
		/// <summary>
		/// 選択対象エンティティにPListにある基準エンティティのパラメータを配置する
		/// </summary>
		/// <param name="pList">基準エンティティから作成したパラメータ群</param>
		/// <param name="origEntity">対象のエンティティ</param>
		/// <param name="entities">選択したエンティティ</param>
		/// <param name="setInsulationToCardboardDuct">段ボールダクトにも保温を設定するか</param>
		public void SetReferenceParameter( List<ReferenceParameter> pList, ValleLia.Entities.Entity origEntity, ValleLia.Databases.DbEntities entities, bool setInsulationToCardboardDuct )
		{
			// The outer loop runs over parameters and the inner loop over entities. Each parameter
			// is written to every target that still exists before the next parameter starts.
			if( pList != null && origEntity != null && entities != null && entities.Count != 0 ) {
				// Holds the purpose ID found from the first copied layer that has one. Once set,
				// it is reused for every later entity in this call.
				string purposeId = "";
				foreach( ReferenceParameter p in pList ) {
					foreach( DbEntity entity in entities.Values ) {
						if( this.FindEntity( entity.ID ) != null ) {
							// Insulation parameters skip cardboard-duct targets unless the
							// caller's switch is true.
							if( p.Key0 == "Insulation" ) {
								//段ボールダクトには保温を設定しない
								ValleLia.Entities.Facility.FacilityEntity fEntity = entity as ValleLia.Entities.Facility.FacilityEntity;
								if( fEntity != null && !setInsulationToCardboardDuct && fEntity.IsCardboardDuct() ) {
									continue;
								}
							}
							// The old layer ID is captured before SetParameter overwrites it, so
							// route information can be moved from old to new.
							uint orginalLayerId = 0;
							if( p.Key1 == "LayerID" ) {
								orginalLayerId = entity.LayerID;
							}
							entity.SetParameter( p.Key1, p.ParamValue );
							if( p.Key1 == "LayerID" ) {
								//レイヤ変更に合わせて用途IDを格納する
								uint layerId = StringConvert.ToUInt32( p.ParamValue );
								ValleLia.Entities.Drawing.Layer layer = this.FindEntity( layerId ) as ValleLia.Entities.Drawing.Layer;
								if( layer != null ) {
									//ルート情報のレイヤIDを更新する
									UpdateRouteInfomationLayerID( entity, orginalLayerId, layerId );
								}
								// A layer gives a purpose only when its PurposeID is above zero
								// and resolves to a Purpose entity. For example, layer 12 with
								// PurposeID 5 and an existing purpose 5 gives "5". Otherwise
								// Purpose is written as an empty string.
								if( string.IsNullOrEmpty( purposeId ) ) {
									if( layer != null ) {
										//引用したレイヤに用途がある
										uint targetPurposeId = layer.PurposeID;
										ValleLia.Entities.Facility.Purpose purpose = this.FindEntity( layer.PurposeID ) as ValleLia.Entities.Facility.Purpose;
										if( targetPurposeId > 0 && purpose != null ) {
											purposeId = targetPurposeId.ToString();
										}
									}
								}
								entity.SetParameter( "Purpose", purposeId );
							}
						}
					}
					// Once a purpose ID is known, the containers of all targets adjust to the
					// change. This check sits in the parameter loop, so it also runs after every
					// parameter that follows LayerID in the list.
					if( !string.IsNullOrEmpty( purposeId ) ) {
						Dictionary<uint, DbEntities> containerEntities = ValleLia.Entities.Facility.Container.GetContainerEntities( entities );
						foreach( uint id in containerEntities.Keys ) {
							ValleLia.Entities.Facility.Container container = this.FindEntity( id ) as ValleLia.Entities.Facility.Container;
							if( container != null ) {
								container.AdjustmentPurposeChangeContainer( containerEntities[id] );
							}
						}
					}
				}
				GC.KeepAlive( this );
			} else {
				GC.KeepAlive( this );
			}
		}
		/// <summary>
		/// 単線図の場合はIDｘから取得し、エンティティがあれば格納してエンティティを返す
		/// </summary>
		/// <param name="selectEntity">ウィンドウ選択したときの対象格納場所</param>
		/// <returns>取得したエンティティ</returns>
		public ValleLia.Databases.DbEntities GetEntities( SelectEntity selectEntity )
		{
			// Collects the targets into one set. A selected item whose exact type is SingleLine is
			// replaced by the entities listed for its viewport, without duplicates. Any other item
			// is added as it is.
			ValleLia.Databases.DbEntities entities = new ValleLia.Databases.DbEntities();
			foreach( SelectedEntity entity in selectEntity.Items ) {
				if( entity.Entity.GetType() == typeof( ValleLia.Entities.Facility.SingleLine ) ) {
					//単線図
					List<uint> ids = ( ( ValleLia.Entities.Facility.SingleLine )( entity.Entity ) ).GetSingleLineIDs( entity.Viewport.ID );
					if( ids != null ) {
						foreach( uint id in ids ) {
							if( !entities.Contains( id ) ) {
								ValleLia.Databases.DbEntity e = this.FindEntity( id );
								if( e != null ) {
									entities.Add( e );
								}
							}
						}
					}
				} else {
					entities.Add( entity.Entity );
				}
			}
			// 選択にブランチ配管は含まれないのでブランチ配管を含める処理をする
			ValleLia.Databases.DbEntities branches = new ValleLia.Databases.DbEntities();
			// Adds branch entities hanging off wedge nodes that the selection would miss. A branch
			// is added when its node has a non-zero ID not already collected, it resolves to a
			// facility entity that is not a display primitive, and the node beyond it toward the
			// other side is either null or an entity-less node with a single node count.
			foreach( ValleLia.Databases.DbEntity entity in entities.Values ) {
				ValleLia.Entities.Facility.FacilityEntity f = entity as ValleLia.Entities.Facility.FacilityEntity;
				ValleLia.Entities.Facility.ContainerNode route;
				if( f != null ) {
					route = f.ContainerNode;
					if( route != null && route.IsWedgeNode() ) {
						ValleLia.Entities.Facility.ContainerNode branchNode = route.GetWedgeBranchRouteNode();
						if( branchNode != null && branchNode.ID !=0 && !entities.Contains( branchNode.ID ) ) {
							ValleLia.Entities.Facility.ContainerNode node = branchNode.GetNodeToBranchingNodeOfOtherNodeSide( route );
							ValleLia.Entities.Facility.FacilityEntity nf;
							nf = this.FindEntity( branchNode.ID ) as ValleLia.Entities.Facility.FacilityEntity;
							if( nf != null ) {
								if( node == null || ((node.ID == 0) && (node.NodeCount==1)) ) {
									if( !nf.IsDisplayPrimitive() ) {
										branches.Add( nf );
									}
								}
							}
						}
					}
				}
			}
			// Branches are gathered in a separate set and merged after the loop, so entities is
			// not changed while it is being enumerated.
			entities.Add( branches );
			GC.KeepAlive( this );
			return entities;
		}
		/// <summary>
		/// 配線属性値を流用する
		/// </summary>
		public void AttributeCopyEntitiesElectricWire()
		{
			// Copies only the ticked parameters onto all targets in a single SetReferenceParameter
			// call. No container re-store is done here, and insulation is always skipped for
			// cardboard-duct targets.
			if( (pList != null && pList.Count != 0) && this.firstEntity != null ) {
				ValleLia.Databases.DbEntities entities = this.GetEntities( this.selectEntity );
				if( entities != null && entities.Count != 0 ) {
					//チェックされたパラメータのリスト
					List<ReferenceParameter> pList0 = new List<ReferenceParameter>();
					foreach( ReferenceParameter p in pList ) {
						if( p.Check ) {
							//チェックが入っているものを取得
							pList0.Add( p );
						} 
					}
					this.SetReferenceParameter( pList0, firstEntity, entities, false );
				} else {
					GC.KeepAlive( this );
				}
			} 
		}
		#endregion
		#endregion
	}

}
