/*
 * Wraps a board type setting from the tools layer as a system entity that can be cloned, copied,
 * serialised and stored. Get returns a clone. Set ignores null or unchanged input; otherwise it
 * calls Backup, copies the values in, and copies them into the database's own board type setting.
 * The add and restore events do the same database copy, so the database version follows this
 * entity.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 分電盤型式設定を提供するシステムエンティティです。
	/// これはレイヤ情報を管理するシステムエンティティを継承して作成されています。
	/// </summary>
	[Serializable()]
	public class ElectricBoardTypeSetting : SystemEntity
	{
		/// <summary>
		/// Created once in the constructor and afterwards changed only in place, so two entities
		/// never share one setting object.
		/// </summary>
		private ValleLia.Tools.ElectricBoardTypeSetting electricBoardTypeSetting;

		/// <summary>
		/// 分電盤型式設定を提供するシステムエンティティの新しいインスタンスを初期化します。
		/// </summary>
		public ElectricBoardTypeSetting()
		{
			electricBoardTypeSetting = new ValleLia.Tools.ElectricBoardTypeSetting();
		}

		/// <summary>
		/// 分電盤型式設定の内容の複製を取得します。
		/// </summary>
		/// <returns>分電盤型式設定複製。</returns>
		public ValleLia.Tools.ElectricBoardTypeSetting Get()
		{
			// A clone is returned so that changes made by the caller do not reach the entity.
			ValleLia.Tools.ElectricBoardTypeSetting setting = this.electricBoardTypeSetting.Clone();
			return setting;
		}

		/// <summary>
		/// 分電盤型式設定の内容を設定します。
		/// </summary>
		/// <param name="setting">分電盤型式設定。</param>
		public void Set(ValleLia.Tools.ElectricBoardTypeSetting setting)
		{
			// Unlike the management info setters, this returns nothing. A null or equal setting is
			// skipped, with no Backup and no database write.
			if (setting != null && !this.electricBoardTypeSetting.Equals(setting))
			{
				//
				// このシステムエンティティを｢アクセスが可能｣から｢読み込み専用｣に変更する。
				//
				this.Backup();

				//
				// このシステムエンティティに情報を設定する。
				//
				this.electricBoardTypeSetting.Copy(setting);

				//
				// これが新規追加されるべき場合はデータベースに新規登録する。
				// これより先ではシステムエンティティの情報をそのままデータベースに登録します。
				//
				ValleLia.Tools.ElectricBoardTypeSetting e = this.electricBoardTypeSetting;
				// Keeps the database's board type setting in step with the values just copied in.
				this.Database.ElectricBoardTypeSetting.Copy(e);
			}
		}

		/// <summary>
		/// 識別子を取得します。
		/// </summary>
		public override string EntityType
		{
			get { return "Facility.ElectricBoardTypeSetting.ElectricBoardTypeSetting"; }
		}

		/// <summary>
		/// クローンを作成する。
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Databases.DbEntity Clone()
		{
			ElectricBoardTypeSetting e = new ElectricBoardTypeSetting();
			// Copy carries both the base data and the wrapped setting into the new entity.
			e.Copy(this);

			return e;
		}

		/// <summary>
		/// このエンティティを指定されたエンティティからコピーする。
		/// </summary>
		/// <param name="sourceEntity">コピー元エンティティ。</param>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// If the source is another type, only the base part is copied.
			ElectricBoardTypeSetting src = sourceEntity as ElectricBoardTypeSetting;

			if (null != src)
			{
				this.electricBoardTypeSetting.Copy(src.electricBoardTypeSetting);
			}
		}

		/// <summary>
		/// このオブジェクトに指定したディクショナリから情報を読み込ませる。
		/// </summary>
		/// <param name="reader">ディクショナリリーダ。</param>
		public override void Read(DictionaryReader reader)
		{
			//
			// システムエンティティの情報を読み込む。
			//
			base.Read(reader);

			//
			// 分電盤型式設定を読み込む。
			//
			this.electricBoardTypeSetting.Read(reader, "");
		}

		/// <summary>
		/// このオブジェクトの情報を指定したディクショナリに書き込む。
		/// </summary>
		/// <param name="writer">ディクショナリライタ。</param>
		public override void Write(DictionaryWriter writer)
		{
			//
			// システムエンティティの情報を書き込む。
			//
			base.Write(writer);

			//
			// 分電盤型式設定を書き込む。
			//
			this.electricBoardTypeSetting.Write(writer, "");
		}

		/// <summary>
		/// プロパティを取得します。
		/// </summary>
		/// <param name="name">プロパティ名。</param>
		/// <param name="value">プロパティ値。</param>
		/// <returns>パラメータが定義されているならば、真。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// No setting-specific parameters are handled, so every lookup goes to the base class.
			return base.GetParameter(name, ref value);
		}

		/// <summary>
		/// プロパティを設定します。
		/// </summary>
		/// <param name="name">プロパティ名。</param>
		/// <param name="value">プロパティ値。</param>
		/// <returns>パラメータが定義されているならば、真。</returns>
		public override bool SetParameter(string name, string value)
		{
			return base.SetParameter(name, value);
		}

		/// <summary>
		/// データベースへの追加時に呼び出される。
		/// </summary>
		/// <param name="arg"></param>
		public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
		{
			//
			// このシステムエンティティの情報をデータベースに登録します。
			//
			ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting = this.electricBoardTypeSetting;
			// Copies the held setting into the database when the entity is added;
			// RestoreToDatabaseEvent does the same when it is restored.
			this.Database.ElectricBoardTypeSetting.Copy(boardTypeSetting);
		}

		/// <summary>
		/// データベースからの削除復旧時に呼び出される。
		/// </summary>
		/// <param name="arg"></param>
		public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
		{
			//
			// このシステムエンティティの情報をデータベースに登録します。
			//
			ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting = this.electricBoardTypeSetting;
			this.Database.ElectricBoardTypeSetting.Copy(boardTypeSetting);
		}
	}
}
