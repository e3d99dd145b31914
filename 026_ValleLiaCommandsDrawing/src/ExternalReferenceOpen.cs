/*
 * Opens the drawing behind a selected external reference and passes the picked entity's ID along
 * with it. OnCommandStatus uses the selection and the database's external reference settings to
 * decide whether the command is shown and enabled. OnInitialize copies the external ID and entity
 * ID of the first selected external item into fields. OnStart looks up that ID's setting, ends the
 * command, and then sends the main form a pipe-separated command string that opens the file
 * directly or through its cloud storage service.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// <see cref="Command"/> 派生クラス ExternalReferenceOpen の概要の説明です。
	/// </summary>
	public class ExternalReferenceOpen : Command
	{
		/// <summary>
		/// Set by OnInitialize and read by OnStart to build the open command string.
		/// </summary>
		uint externalID;
		uint entityID;

		/// <summary>
		/// ExternalReferenceOpen のコンストラクタ
		/// </summary>
		public ExternalReferenceOpen()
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
			// Both flags start out hidden and disabled, and only a qualifying selection below
			// changes them.
			status.Enabled = false;
			status.Hide = true;

			//エンティティ未選択の場合
			if ( selectEntity.Count == 0 && 0 < selectEntity.ExternalCount ) {

				// (一つの)外部参照IDを検査する。
				UInt32Collection externalIDs = new UInt32Collection();
				// Each distinct ID is checked once. The command is shown if any of them is a
				// non-embedded Rebro file, but it is enabled only when exactly one distinct ID is
				// selected. For example, items from IDs 5 and 7 where only 5 qualifies are shown
				// but disabled.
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
				// Only the first item is read. It stands for the whole selection when every item
				// shares one external ID, which is the case OnCommandStatus enables.
				externalID = selectEntity.ExternalItems[0].Entity.ExternalID;
				entityID   = selectEntity.ExternalItems[0].Entity.ID;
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

			// The command is ended before the open request is sent to the main form.
			CommandEnd();

            // ファイルを開く
            if (!item.IsCloudStorageFile) {
            	// With entity ID 42 the string ends in "|Doc.PartsSearch|ID=42", which carries the
            	// entity ID as the last pipe-separated field.
            	Application.MainForm.OnCommand( "Main.OpenDocument.Idle|" + item.FileName + "|Doc.PartsSearch|ID=" + entityID.ToString() );
            }//クラウドストレージに接続されているのであれば、それを使用する
            else {
            	// The cloud variant adds the storage service as an extra field between the file
            	// name and the Doc.PartsSearch part.
            	Application.MainForm.OnCommand( "Main.OpenCloudDocument.Idle|" + item.FileName + "|" + item.CloudStorageService + "|Doc.PartsSearch|ID=" + entityID.ToString() );
            }
		}

		/// <summary>
		/// コマンドを終了する
		/// </summary>
		public override void OnEnd()
		{
		}
	}
}
