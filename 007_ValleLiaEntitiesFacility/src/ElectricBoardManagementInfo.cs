/*
 * Wraps a board management info object from the tools layer as a system entity, so it can be
 * cloned, copied, serialised and stored with the database. The get methods return clones with the
 * board type setting attached to the copy, so callers cannot change the held object. Both setters
 * ignore null or unchanged input. Otherwise they call Backup, copy the new values in, and copy the
 * result into the database's own board management info. The add and restore events do the same
 * database copy, and Read and Write handle the base entity before the wrapped info.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 分電盤管理情報を提供するシステムエンティティです。
	/// これはレイヤ情報を管理するシステムエンティティを継承して作成されています。
	/// </summary>
	[Serializable()]
	public class ElectricBoardManagementInfo : SystemEntity
	{
		/// <summary>
		/// Created in the constructor and afterwards changed only in place, through Copy, Read and
		/// the setters; no method hands out a reference to it.
		/// </summary>
		private ValleLia.Tools.ElectricBoardManagementInfo electricBoardManagementInfo;

		/// <summary>
		/// 分電盤管理情報を提供するシステムエンティティの新しいインスタンスを初期化します。
		/// </summary>
		public ElectricBoardManagementInfo()
		{
			electricBoardManagementInfo = new ValleLia.Tools.ElectricBoardManagementInfo();
		}

		/// <summary>
		/// 分電盤管理情報の内容の複製を取得します。
		/// </summary>
		/// <param name="boardTypeSetting">分電盤型式設定。</param>
		/// <returns>分電盤管理情報複製。</returns>
		public ValleLia.Tools.ElectricBoardManagementInfo GetElectricBoardManagementInfo(ValleLia.Tools.ElectricBoardTypeSetting boardTypeSetting)
		{
			// The reference setting is set on the clone only, so the held info keeps its values.
			ValleLia.Tools.ElectricBoardManagementInfo info = this.electricBoardManagementInfo.Clone();
			info.SetReferenceBoardTypeSetting(boardTypeSetting);
			return info;
		}

		/// <summary>
		/// 分電盤管理情報の内容の複製を取得します。
		/// </summary>
		/// <returns>分電盤管理情報複製。</returns>
		public ValleLia.Tools.ElectricBoardManagementInfo GetElectricBoardManagementInfo()
		{
			// Uses this entity's own ElectricBoardTypeSetting member and then follows the overload
			// above.
			return this.GetElectricBoardManagementInfo(this.ElectricBoardTypeSetting);
		}

		/// <summary>
		/// 分電盤管理情報の内容を設定します。
		/// </summary>
		/// <param name="info">分電盤管理情報。</param>
		/// <returns>情報編集が許可された場合は｢真｣、編集が拒否された場合は｢偽｣。</returns>
		public bool SetElectricBoardManagementInfo(global::ValleLia.Entities.Facility.ElectricBoardManagementInfo info)
		{
			// Compares the wrapped infos, not the entity objects. For example, passing an entity
			// whose info equals the held one returns false, with no Backup and no database write.
			if (info != null && !this.electricBoardManagementInfo.Equals(info.electricBoardManagementInfo))
			{
				//
				// このシステムエンティティを｢アクセスが可能｣から｢読み込み専用｣に変更する。
				//
				this.Backup();

				//
				// このシステムエンティティに情報を設定する。
				//
				this.electricBoardManagementInfo.Copy(info.electricBoardManagementInfo, true);

				//
				// これが新規追加されるべき場合はデータベースに新規登録する。
				// これより先ではシステムエンティティの情報をそのままデータベースに登録します。
				//
				ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = this.electricBoardManagementInfo;
				// Copies the held info into the database's board management info, so the database
				// copy matches this entity after the edit.
				this.Database.ElectricBoardManagementInfo.Copy(boardManagementInfo);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 分電盤管理情報の内容を設定します。
		/// </summary>
		/// <param name="info">分電盤管理情報。</param>
		/// <returns>情報編集が許可された場合は｢真｣、編集が拒否された場合は｢偽｣。</returns>
		public bool SetElectricBoardManagementInfo(ValleLia.Tools.ElectricBoardManagementInfo info)
		{
			// Same steps as the overload above, for a bare info object instead of an entity.
			if (info != null && !this.electricBoardManagementInfo.Equals(info))
			{
				//
				// このシステムエンティティを｢アクセスが可能｣から｢読み込み専用｣に変更する。
				//
				this.Backup();

				//
				// このシステムエンティティに情報を設定する。
				//
				this.electricBoardManagementInfo.Copy(info, true);

				//
				// これが新規追加されるべき場合はデータベースに新規登録する。
				// これより先ではシステムエンティティの情報をそのままデータベースに登録します。
				//
				ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = this.electricBoardManagementInfo;
				this.Database.ElectricBoardManagementInfo.Copy(boardManagementInfo);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 識別子を取得します。
		/// </summary>
		public override string EntityType
		{
			get { return "Facility.ElectricBoardManagementInfo.ElectricBoardManagementInfo"; }
		}

		/// <summary>
		/// クローンを作成する。
		/// </summary>
		/// <returns></returns>
		public override ValleLia.Databases.DbEntity Clone()
		{
			ElectricBoardManagementInfo e = new ElectricBoardManagementInfo();
			// Copy fills in both the base entity data and the wrapped info, so the clone keeps its
			// own info object filled with this one's values.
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

			// If the source is another type, only the base part is copied and the wrapped info
			// keeps its values.
			global::ValleLia.Entities.Facility.ElectricBoardManagementInfo src = sourceEntity as global::ValleLia.Entities.Facility.ElectricBoardManagementInfo;

			if (null != src)
			{
				this.electricBoardManagementInfo.Copy(src.electricBoardManagementInfo);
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
			// 分電盤管理情報を読み込む。
			//
			this.electricBoardManagementInfo.Read(reader, "");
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
			// 分電盤管理情報を書き込む。
			//
			this.electricBoardManagementInfo.Write(writer, "");
		}

		/// <summary>
		/// プロパティを取得します。
		/// </summary>
		/// <param name="name">プロパティ名。</param>
		/// <param name="value">プロパティ値。</param>
		/// <returns>パラメータが定義されているならば、真。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// This entity defines no parameters of its own, so every lookup is handled by the base
			// class.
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
		/// プロパティIDの一覧を取得します。
		/// </summary>
		/// <param name="arg">（コレクションに格納する）プロパティIDの生成条件フラグ。</param>
		/// <returns>プロパティIDの一覧。</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Adds this entity's two property IDs after the ones from the base list.
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add("Parts.名称");
			propertyIDs.Add("DataLink.BoardClass");
			
			return propertyIDs;
		}

		/// <summary>
		/// プロパティ情報を取得します。
		/// </summary>
		/// <param name="propertyID">プロパティID。</param>
		/// <returns>プロパティ情報。</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			return base.GetPropertyState(propertyID);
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
			ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = this.electricBoardManagementInfo;
			// Add and restore both copy the held info into the database, so the database copy
			// follows the entity when it is added or brought back.
			this.Database.ElectricBoardManagementInfo.Copy(boardManagementInfo);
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
			ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo = this.electricBoardManagementInfo;
			this.Database.ElectricBoardManagementInfo.Copy(boardManagementInfo);
		}

		/// <summary>
		/// エンティティツリー記録が参照するエンティティのキー一覧を取得します。
		/// </summary>
		/// <returns>キー一覧。</returns>
		public override EntityKeys GetEntityTreeRelatedEntityKeys()
		{
			// Builds the key list from BoardIDsOfEntityKeys.Keys of the held info.
			return new EntityKeys(this.electricBoardManagementInfo.BoardIDsOfEntityKeys.Keys);
		}
	}
}
