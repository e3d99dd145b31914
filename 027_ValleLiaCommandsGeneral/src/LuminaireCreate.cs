using System;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Luminaire = ValleLia.Entities.General.Luminaire;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 照明器具の作図時処理クラス
	/// </summary>
	public partial class LuminaireCreate : Command
	{
		/// <summary>
		/// ・コマンドの実行中に編集するエンティティ項目集合を
		/// 　格納する変数宣言
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// 選択点を格納する変数宣言
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 照明器具作図時の処理クラスを初期化します
		/// </summary>
		public LuminaireCreate()
		{
		}


		/// <summary>
		/// コマンドの初期化時処理を行います
		/// </summary>
		/// <param name="cmd">実行するコマンドです</param>
		/// <param name="args">先行して指定した引数です</param>
		/// <param name="selectEntity">対象要素です</param>
		/// <returns>終了する時はtrue､継続する時はfalse</returns>
		public override bool OnInitialize(string[] cmd, string[] args,SelectEntity selectEntity)
		{
			// The index advances only when an entity is kept, because a removal shifts the later
			// entries down. If every entity is removed, the loop still stops, since the count
			// becomes 0.
			int i = 0;
			if( 0 < selectEntity.Count ) {
				do {
					 if( ! CanSelectEntity(selectEntity[i].Entity) ) {
						selectEntity.Remove(selectEntity[i].Entity.ID);
					}
					else {
						i++;
					}
				}
				while( i < selectEntity.Count );
			}               
			// The caller's set is kept only if something eligible remains. Otherwise an empty set
			// is used.
			if( selectEntity.Count > 0 ) {
				this.selectEntity = selectEntity;
			}
			else {
				this.selectEntity = new SelectEntity();                    
			}
			selectPoint = new SelectPoint();
			AddLayerPanel(LayerPanelValueType.LayerPanelNoLayer,"部材");
			AddDesignPanel(DesignPanelValueType.DesignPanelNoWdAnWrAsCr, true, true, true, false, true);
			return true;
		}

		/// <summary>
		/// コマンドの開始時処理を行います
		/// </summary>
		public override void OnStart()
		{
			SelectItem = selectPoint;
			SetOperationMessage();
		}

		/// <summary>
		/// コマンドの終了時処理を行います
		/// </summary>
		public override void OnEnd()
		{
			selectEntity.Clear();
			selectPoint.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コマンド途中で取消し(ESCキー､Cancelボタン)する時の処理を行います
		/// </summary>
		public override void OnBack()
		{
			
		}
		/// <summary>
		/// 取り消しのボタンを有効にする処理を行います
		/// </summary>
		/// <param name="status">ボタンの状態を格納するオブジェクトです</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタンが使用出来るかの設定を行う処理を行います
		/// </summary>
		/// <param name="status">ボタンの状態を格納するオブジェクトです</param>
		public override void OnEnterStatus(CommandStatus status)
		{
		}

		/// <summary>
		/// 作図終了時(リターンキー)の処理を行います
		/// </summary>
		public override void OnEnter()
		{
			CancelUpdateEntities();
			// When a selection exists, the first Enter only clears it, and a second Enter ends the
			// command.
			if( selectEntity.Count == 0 ) {
				CommandEnd();
			}
			else {
				selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図方法が変更された時の処理を行います
		/// </summary>
		public override void OnModeChanged()
		{
		}

		/// <summary>
		/// 図面上にポインタを移動した場合に作成される情報を更新する処理を行います
		/// </summary>
		/// <param name="tempItem">移動された対象の選択点です</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Each move first discards the previous preview, so only one preview exists at a time.
			CancelUpdateEntities();
			CreateMark(tempItem); // 図面内にポインタが移動するたびに、形状作図要素を作って作図要素に格納しているので、毎回必ずCancelUpdateEntities()を実施しなければならない
		}
		/// <summary>
		/// 図面にポインタが残留したままで、
		/// 他のコマンドに移行した場合のにポインタを削除する処理を行います
		/// </summary>
		public override void OnLeavePoint()
		{
			CancelUpdateEntities();
		}

		/// <summary>
		/// 選択点情報が変更された時の処理を行います
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			CancelUpdateEntities();
			// A null argument relies on selectPoint holding the picked point, which CreateMark
			// then uses.
			CreateMark(null); // 点が選ばれた情報持つ作図要素を生成して作図要素リストに格納
			FlushUpdateEntities(); //作図要素リストによる図面要素の生成 
			// Each pick places exactly one luminaire, and the next pick starts from an empty
			// selection.
			selectPoint.Clear();
			SetOperationMessage();
		}


		/// <summary>
		/// 選択図上の要素のなかで照明器具の作図対象が
		/// 含まれているかを判定する処理を行います
		/// </summary>
		/// <param name="entity">要素です</param>
		/// <returns>作図対象がある場合はtrue、無い場合はfalse</returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool result = CanSelectEntity(entity);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// The entities this command works on are luminaires; any other entity is left out of
		/// the selection.
		/// </summary>
		private static bool CanSelectEntity(DbEntity entity)
		{
			return entity is Luminaire;
		}

		/// <summary>
		/// 選択要素が変更された時の処理を行います
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			CancelUpdateEntities();
			SetOperationMessage();
		}


		/// <summary>
		/// 作図方法を変更するパラメータ値を変更する処理を行います
		/// </summary>
		public override void OnChangedTrackerParam()
		{
		}

		/// <summary>
		/// コンテキストフォーム表示時の処理を行います
		/// </summary>
		/// <param name="contextForm">表示対象のフォームです</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// コマンドパネル操作可能かを判定する処理を行います
		/// </summary>
		/// <param name="selectEntity">選択エンティティです</param>
		/// <param name="status">コマンドパネルのステータスを設定するオブジェクトです</param>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			// The command is enabled when nothing is selected, or when at least one selected
			// entity is eligible.
			if (selectEntity.Count > 0)
			{
				int i = 0;
				do {
					if( CanSelectEntity(selectEntity[i].Entity) ) {
						status.Enabled = true;
						break;
					}
					i++;
				}
				while( i < selectEntity.Count );
			}
			else
			{
				status.Enabled = true;
			}
		}

		/// <summary>
		/// オペレーションメッセージを表示する処理を行います
		/// </summary>
		private void SetOperationMessage()
		{
			OperationMessage = "照明器具を配置する位置を指定します";
		}

		/// <summary>
		/// 作図要素を生成し編集子全要素集合(要素式の配列)に格納、且つ
		/// この要素を編集対象要素に設定する処理を行います
		/// </summary>
		/// <param name="p">作成元になる点情報です</param>
		private void CreateMark(SelectedPoint p)
		{
			// A picked point takes precedence over the hover point passed in.
			if (selectPoint.Count > 0)
			{
				p = selectPoint[0];
			}
			Luminaire tmpEntity = (Luminaire)CreateEntity(typeof(Luminaire));
			tmpEntity.LayerID = GetLayerID();
			tmpEntity.BasePoint = p.Point;
			Layout layout = p.Layout;
			Viewport viewport = p.Viewport;
			tmpEntity.SetCommonMode(layout, viewport, DesignPanel.ModelMode);
			tmpEntity.PenColor = DesignPanel.Color;
			tmpEntity.PenWidth = DesignPanel.Width;
			tmpEntity.PenPattern = DesignPanel.Pattern;
			tmpEntity.Normal = p.Normal;
			tmpEntity.Vector = p.Vector;
			// The size is fixed here and is not read from any panel.
			tmpEntity.Radius = 100;
			tmpEntity.Width = 400;
			tmpEntity.Height = 100;
			GC.KeepAlive(this);
		}


	}
}
