/*
 * Implements a command that changes the wiring material of electrical cable-route entities. The
 * command can start with entities already selected, or with an empty selection that the user fills
 * by picking. The selection is expanded into a set of target entities: single-line picks become
 * all their line IDs, and route nodes are added from containers at the route ends. The panel then
 * shows the common current material and applies the chosen material. In the preselected mode,
 * Enter applies the material once and ends the command. In the picking mode, each selection change
 * re-applies the material, and Enter flushes it and clears the selection for another round.
 */
using System;
using System.Collections.Generic;
using SD = System.Drawing;
using SWF = System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;


namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// ケーブル材料変更。
	/// </summary>
	public class WiringMaterialChange : Command
	{
		/// <summary>
		/// Holds the selection for the whole command. OnEnter clears it after each applied change,
		/// and OnEnd clears it in the picking mode.
		/// </summary>
		private SelectEntity selectEntity;				// 選択情報
		private WiringMaterialChangePanel panel;	// パネル
		/// <summary>
		/// Target set rebuilt from the selection in OnStart, OnEnter, OnSelectChangedEntity and
		/// PanelChanged. SetMaterial and MaterialChangeEntity read it.
		/// </summary>
		private DbEntities entities;			// 対象図面要素。

		public WiringMaterialChange()
		{
			this.EnabledUpdateAutoWiringHiddenLine = true;
		}
		/// <summary>
		/// ステータス取得。
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <param name="status"></param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			// The command is always listed. It is enabled when the selection is empty, because the
			// user will pick inside the command. When the selection is not empty, it is enabled
			// only if at least one entity qualifies. For example, with three selected entities of
			// which only the third is a cable route, it is enabled.
			status.Exists = true;
			status.Enabled = false;
			if(selectEntity.Count > 0)
			{
				for(int i = 0; i < selectEntity.Count; i++)
				{
					// 材料変更可能な要素か。
					if(IsSelectableEntity(selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}

		}
		/// <summary>
		/// 初期処理。
		/// </summary>
		/// <param name="cmd">コマンドライン</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択要素情報</param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 要素選択されているかどうか
			this.ObjectStart = selectEntity.Count > 0;
			// ObjectStart is true only when entities were selected before the command began, and
			// it decides between the two modes below.
			this.EnterByObjectStart = false;

			// 選択要素情報
			this.selectEntity = selectEntity;

			// パネル
			this.panel = new WiringMaterialChangePanel(ArticleMarkSetting);
			// Every user change in the panel goes through PanelChanged, which re-applies the
			// material to the current targets.
			this.panel.SelectedIndexChanged += new EventHandler(PanelChanged);
			this.AddPanel(this.panel, 10);

			return true;
		}
		/// <summary>
		/// 開始。
		/// </summary>
		public override void OnStart()
		{
			if(ValleLia.Application.get_Debug("ラバー色表示"))
			{
				this.RubberColorInRubberEntities = true;
			}

			if(this.ObjectStart)
			{
				// Preselected mode: no further picking, so the targets are built once here and the
				// panel shows their material.
				base.SelectItem = null;

				// 仮の対象要素を作る。
				this.entities = this.GetEntities(selectEntity);

				// パネル写す
				this.SetMaterial();
			}
			else
			{
				// パネル写す
				this.SetMaterial();
				// Picking mode: entities is still null here, so the SetMaterial call above
				// disables the material box until something is picked.
				base.SelectItem = selectEntity;
				base.OperationMessage = "材料を変更するケーブルを指定します";
			}
		}
		/// <summary>
		/// 終了。
		/// </summary>
		public override void OnEnd()
		{
			// 一連の操作が終わっても最後の操作が継続されている場合はクリアしておく
			if(!this.ObjectStart) this.selectEntity.Clear();
		}
		/// <summary>
		/// 座標入力。
		/// </summary>
		public override void OnEnter()
		{
			base.CancelUpdateEntities();

			// Pressing Enter with nothing selected ends the command.
			if(this.selectEntity.Count == 0)
			{
				base.CommandEnd();
			}
			else
			{	
				// The targets are rebuilt and the material is applied again before flushing, so
				// the flushed result matches the current panel choice.
				this.entities = this.GetEntities(this.selectEntity);
				if(this.entities != null && this.entities.Count > 0)
				{
					this.MaterialChangeEntity();

					// 確定
					base.FlushUpdateEntities();

					// 情報クリア
					this.selectEntity.Clear();
					// The selection is reset and IsMaterialChanged is cleared, so the next pick
					// shows the material of the new entities instead of keeping the previous
					// choice.
					base.SelectItem = selectEntity;
					this.panel.IsMaterialChanged = false;
					// In the preselected mode one application finishes the command. In the picking
					// mode the command stays open for another selection.
					if(this.ObjectStart)
					{
						// 完了
						base.CommandEnd();
					}
				}
				else
				{
					base.CommandEnd();
				}
			}
		}
		/// <summary>
		/// ステータス取得。
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		/// <summary>
		/// Backキー。
		/// </summary>
		public override void OnBack()
		{
			this.panel.IsMaterialChanged = false;
			// Back first undoes the flushed material changes one step at a time. Once nothing is
			// left to undo, Back ends the command.
			if(base.FlushCount > 0)
			{
				// 材料変更キャンセル。
				base.Undo();
			}
			else
			{
				// 終了。
				base.CommandEnd();
			}
		}
		/// <summary>
		/// Backキーステータス取得。
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		/// <summary>
		/// クリック時の透明フォーム。
		/// </summary>
		/// <param name="contextForm"></param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets a new panel that copies the main panel's text and flag and
			// links back to it, so a choice made there reaches the main panel.
			WiringMaterialChangePanel panelContext = new WiringMaterialChangePanel(ArticleMarkSetting);
			panelContext.InitContextPanel(panel);
			contextForm.Panel = panelContext;
		}
		/// <summary>
		/// 選択時。
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return IsSelectableEntity(entity);
		}
		/// <summary>
		/// 選択変更時。
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			base.CancelUpdateEntities();
			this.entities = this.GetEntities(this.selectEntity);
			this.SetMaterial();
			this.MaterialChangeEntity();
		}
		/// <summary>
		/// 材料が変更可能な要素か。
		/// 材料が変更できるのはケーブルルートだけ。
		/// </summary>
		/// <param name="ent">The ent.</param>
		/// <returns></returns>
		static private bool IsSelectableEntity(DbEntity ent)
		{
			// A SingleLine is judged by its route entity. Any other entity must itself be a
			// FacilityEntity. Either way, the entity qualifies only if it is not a unit chart, is
			// electric and is a cable pipe.
			Entities.Facility.FacilityEntity facilityEntity = null;
			SingleLine singleLine = ent as SingleLine;
			if(singleLine != null)
			{
				facilityEntity = singleLine.GetRouteEntity() as Entities.Facility.FacilityEntity;
			}
			else
			{
				facilityEntity = ent as Entities.Facility.FacilityEntity;
			}
			if(facilityEntity != null && !facilityEntity.IsUnitChart() 
				&& facilityEntity.IsElectric() && facilityEntity.IsElCablePipe()) return true;
			return false;
		}
		/// <summary>
		/// 対象要素を求める。
		/// </summary>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		private DbEntities GetEntities(SelectEntity selectEntity)
		{
			DbEntities entities = new DbEntities();

			// 選択要素情報から、
			foreach(SelectedEntity selectedEntity in selectEntity.Items)
			{
				// 片線図なら担当全線をrecursiveに拾う。
				if(selectedEntity.Entity.GetType() == typeof(SingleLine))
				{
					// The line IDs are taken for the viewport the entity was picked in. A null
					// list is skipped, and IDs that are already present or not found are skipped
					// too.
					List<uint> ids = ((SingleLine)selectedEntity.Entity).GetSingleLineIDs(selectedEntity.Viewport.ID);
					if(ids != null)
					{
						foreach(uint id in ids)
						{
							if(!entities.Contains(id))
							{
								DbEntity ent = this.FindEntity(id);
								if(ent != null)
								{
									entities.Add(ent);
								}
							}
						}
					}
				}
				else
				{
					entities.Add(selectedEntity.Entity);
				}
			}

			// 始点終点にあるコンテナを探して始点終点コンテナが持つルート要素をすべて拾う。
			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(entities);
			foreach(uint containerID in containers.Keys)
			{
				Container container = this.FindEntity(containerID) as Container;
				if(container != null)
				{
					// Gathers the node IDs that GetBendRouteNodes returns for each attached
					// entity, skipping ID 0 and duplicates. For example, nodes 0, 7 and 9 with 7
					// already in entities add only 9.
					List<uint> ids = new List<uint>();
					foreach(DbEntity ent in containers[containerID].Values)
					{
						if(!ids.Contains(ent.ID))
						{
							List<ContainerNode> list = container.GetBendRouteNodes(ent);
							if(list != null && list.Count > 0)
							{
								foreach(ContainerNode node in list)
								{
									if(node.ID != 0 && !ids.Contains(node.ID))
									{
										ids.Add(node.ID);
									}
								}
							}
						}
					}
					if(ids != null && ids.Count > 0)
					{
						foreach(uint id in ids)
						{
							if(!entities.Contains(id))
							{
								DbEntity ent = this.FindEntity(id);
								if(ent != null)
								{
									entities.Add(ent);
								}
							}
						}
					}
				}
			}

			return entities;
		}
		/// <summary>
		/// パネルの値変更時。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PanelChanged(object sender, EventArgs e)
		{
            // Unlike OnSelectChangedEntity, this does not call SetMaterial, so the user's new
            // choice stays in the box.
            base.CancelUpdateEntities();
			this.entities = this.GetEntities(selectEntity);
			this.MaterialChangeEntity();
		}

		/// <summary>
		/// パネルに材料をセットする。
		/// </summary>
		private void SetMaterial()
		{
			if(this.entities != null && this.entities.Count > 0)
			{
				this.panel.EnabledMaterial(true);
				//材料変更しているならば、表示は変更前を表示する。
				if(this.panel.IsMaterialChanged) return;
				//コネクタを含んでいない差分。
				uint defPartsSubSetID = 0;
				foreach(DbEntity ent in this.entities.Values)
				{
					FacilityEntity facilityEntity = ent as FacilityEntity;
					if(facilityEntity != null)
					{
						uint subsetID = facilityEntity.GetPartsSubSetID();
						if(subsetID != 0)
						{
							if(defPartsSubSetID == 0)
							{
								defPartsSubSetID = subsetID;
							}
							else if(defPartsSubSetID != subsetID)
							{
								//違う差分ならばクリア
								defPartsSubSetID = 0;
								break;
							}
						}
					}
				}			

				WiringMaterialInfo wiringMaterial = null;
				// When there is no PartsSubSet or no wiring material, the box is cleared through
				// SetMaterial with an empty string.
				PartsSubSet partsSubSet = this.FindEntity(defPartsSubSetID) as PartsSubSet;
				if(partsSubSet != null)
				{
					wiringMaterial = partsSubSet.GetWiringMaterial();
				}
				if(wiringMaterial == null)
				{
					this.panel.SetMaterial("");
				}
				else
				{
					this.panel.SetMaterial(wiringMaterial.ToString());
				}
				this.panel.IsMaterialChanged = false;
			}
			else
			{
				this.panel.EnabledMaterial(false);
				this.panel.IsMaterialChanged = false;
			}
		}
		/// <summary>
		/// 材料変更。
		/// </summary>
		private void MaterialChangeEntity()
		{
			// A MaterialID of 0 means no material is chosen, so nothing is changed.
			if(this.panel.MaterialID == 0) return;
			string materialID = this.panel.MaterialID.ToString();
			//配線材料IDを設定できる図面要素を決定する。
			DbEntities ents = new DbEntities();
			foreach(DbEntity ent in this.entities.Values)
			{
				FacilityEntity facilityEntity = ent as FacilityEntity;
				// Only entities that accept the parameter are collected, and only their containers
				// are updated below.
				if(facilityEntity != null && facilityEntity.SetParameter("PartsSubSetElCableWiringMaterialID", materialID))
				{
					ents.Add(ent);
				}
			}
			// すでにある始点コンテナと終点コンテナ情報
			Dictionary<uint, DbEntities> containers = Container.GetContainerEntities(ents);
			if(containers != null && containers.Count > 0)
			{
				foreach(uint containerID in containers.Keys)
				{
					Container container = this.FindEntity(containerID) as Container;
					if(container != null)
					{
						// Each container is updated with the changed entities attached to it.
						container.ReplacePointContainer(containers[containerID],
							ContainerNode.WorkFlag.Protect, true, false, false, true);
					}
				}
			}
		}
	}
}
