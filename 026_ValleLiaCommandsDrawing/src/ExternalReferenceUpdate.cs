/*
 * Reloads a selected external reference and refreshes what depends on it. OnCommandStatus applies
 * the same gate as the open command: it needs no regular entities selected and exactly one
 * distinct external ID, and that ID must be a non-embedded Rebro file. OnInitialize stores that ID
 * from the first external item. OnStart clears the setting's error message, runs a fixed chain of
 * reference, mask, display, penetration, smoke exhaust, floor height, tree, zone and layer
 * refreshes, and applies the updated entities. It then ends the command and sends two follow-up
 * commands for linked annotations and room specifications.
 */
using System;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using SmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// <see cref="Command"/> 派生クラス ExternalReferenceUpdate の概要の説明です。
	/// </summary>
	public class ExternalReferenceUpdate : Command
	{
		/// <summary>
		/// Set by OnInitialize from the first selected external item, and resolved to a setting in
		/// OnStart.
		/// </summary>
		uint externalID;

		/// <summary>
		/// ExternalReferenceUpdate のコンストラクタ
		/// </summary>
		public ExternalReferenceUpdate()
		{
			// 外部参照を選択可能にする
			EnabledSelectExternal = true;
			// 外部参照選択時に選択したアイテム返す
			ReSelectOnEnd = true;
		}

		/// <summary>
		/// コマンドのステータスを更新する。
		/// </summary>
		/// <param name="cmd">コマンドストリング</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="database">データべース</param>
		/// <param name="selectEntity">エンティティ選択情報</param>
		/// <param name="status">コマンドステータス</param>
		public static void OnCommandStatus(string[] cmd,string[] args, Database database, SelectEntity selectEntity,CommandStatus status)
		{
			status.Enabled = false;
			status.Hide = true;

			//エンティティ未選択の場合
			if ( selectEntity.Count == 0 && 0 < selectEntity.ExternalCount ) {

				// (一つの)外部参照IDを検査する。
				UInt32Collection externalIDs = new UInt32Collection();
				// A selection is shown if any distinct ID qualifies, but it is enabled only when
				// there is exactly one ID and that ID qualifies.
				for ( int i = 0 ; i < selectEntity.ExternalCount ; ++i ) {
					uint externalID = selectEntity.ExternalItems[i].Entity.ExternalID;
					if ( !externalIDs.Contains( externalID ) ) {
						externalIDs.Add( externalID );

						// 外部参照設定を検査する。
						// 内部参照の選択と、外部参照IDが単一で処理が可能にする。
						ExternalReferenceSetting.Item item = database.ExternalReferenceSetting.Find( externalID );
						if (item != null && item.IsRebroFile && !item.IsEmbed)
                        {
							status.Hide = false;
						}
					}
				}
				if ( !status.Hide && (externalIDs.Count == 1) ) {
					status.Enabled = true;
				}
			}
		}

		/// <summary>
		/// コマンドが始動したタイミングで一度だけ実行される
		/// </summary>
		/// <param name="cmd">コマンドストリング</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択エンティティ</param>
		/// <returns>成功の場合は、trueを返す。</returns>
		public override bool OnInitialize( string[] cmd, string[] args, SelectEntity selectEntity)
		{
			if (selectEntity.Count == 0 &&  0 < selectEntity.ExternalCount) {
				externalID = selectEntity.ExternalItems[0].Entity.ExternalID;

				return true;
			}
			return false;
		}

		/// <summary>
		/// コマンドを開始する
		/// </summary>
		public override void OnStart()
		{
			ExternalReferenceSetting.Item item = ExternalReferenceSetting.Find(externalID);
			// If no setting is found, the command ends without running any refresh step.
			if (item == null)
            {
				CommandEnd();
				return;
			}

			item.ErrorMessage = null;

			//外部参照リストを更新
			UpdateExternalReferenceDatabases();
			UpdateExternalMask();
			UpdateExternalDoubleSingleStatus();
			Calc_UpdateSimulationPanel( CalcType.UpdateShape );
			SetUpdateDrawEntity();
			SetUpdateShadingEntity();

			// 貫通範囲で使用する外部参照のドキュメントを作成するためのキャッシュをクリア
			Database.Document.ClearCacheSleevePurposeDatas();

			// 貫通部情報をクリア
			Database.Document.ClearFireCompartmentPenetrationInfo();

			// 排煙区画を更新する
			SmokeExhaustAreaSetting smokeExhaustAreaSetting = FindEntity( typeof( SmokeExhaustAreaSetting ) ) as SmokeExhaustAreaSetting;
			// The smoke exhaust areas are refreshed only when the document holds a
			// SmokeExhaustAreaSetting entity.
			if ( smokeExhaustAreaSetting != null ) {
				smokeExhaustAreaSetting.UpdateSmokeExhaustAreas();
			}

			//外部参照の階高設定を更新する
			Database.UpdateExternalFloorHeightSetting();

			// 外部参照の更新
			EntityTreePanel.UpdateExternalReference();

			// 室仕様エンティティをバックアップ
			GetRoomSpecificationEntity().Backup();

			// 外部参照のゾーンを更新
			UpdateExternalZone();

			// 使用されていない干渉検査除外を削除する
			DeleteNotUsedInterferenceExclude();

			// 更新エンティティを反映
			FlushUpdateEntities();

			// 外部参照レイヤの場合は分割を更新
			if (LayersPanel.IsExternal)
            {
				// The layer division is refreshed only while the layers panel is showing external
				// layers.
				LayersPanel.UpdateDivision();
			}

			// コマンド終了
			CommandEnd();

			// Both follow-up commands are sent only after CommandEnd, once this command's own
			// refresh chain has finished.
			Application.MainForm.OnCommand( "Cmd.Drawing.UpdateAnnotationEntitiesLinkedExternal" );
			Application.MainForm.OnCommand( "Cmd.Drawing.RoomSpecification.UpdateRoomSpecificationByExternalReferenceChanged" );
		}

		/// <summary>
		/// コマンドを終了する
		/// </summary>
		public override void OnEnd()
		{
		}
	}
}
