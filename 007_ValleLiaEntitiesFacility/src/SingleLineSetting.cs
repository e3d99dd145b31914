/*
 * Holds a database entity that wraps a ValleLia.Tools.SingleLineSetting, plus an optional older
 * purpose-symbol size record, and keeps the database's own SingleLineSetting in step with the
 * wrapped one. Set and the add and restore events copy the wrapped setting into
 * Database.SingleLineSetting and then call SetUpdateDrawEntity, while removal leaves the database
 * copy as it was. Read loads the wrapped setting, and loads the older size record only when its
 * legacy keys are present. Write emits only the wrapped setting. Each method that changes a field
 * calls Backup first.
 */
using System;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 1線表図の設定
	/// </summary>
	[Serializable]
	public class SingleLineSetting : SystemEntity
	{
		/// <summary>
		/// 1線表図の設定
		/// </summary>
		private ValleLia.Tools.SingleLineSetting singleLineSetting = null;


		/// <summary>
		/// 利用目的の図記号の寸法。
		/// ※2008.04より前の設定値。互換性のために非推奨記録。
		/// </summary>
		private SingleLinePurposeSymbolSize oldPurposeSymbolScaleMachines = null;

		#region コンストラクタ

		/// <summary>
		/// The wrapped setting is created here and is not reassigned anywhere else, so every method
		/// can use it without a null check; only its contents change, through Copy or Read.
		/// </summary>
		public SingleLineSetting()
		{
			singleLineSetting = new ValleLia.Tools.SingleLineSetting();
		}
		#endregion


		#region プロパティ・メソッド

		/// <summary>
		/// 1線表図の設定を取得する
		/// </summary>
		/// <returns>1線表図の設定</returns>
		public ValleLia.Tools.SingleLineSetting Get()
		{
			// Callers receive the result of Clone rather than the stored field, and changes reach
			// this entity only through Set.
			ValleLia.Tools.SingleLineSetting settig = this.singleLineSetting.Clone();

			// Keeps this entity reachable until after the field has been read, following the usual
			// GC.KeepAlive rule.
			GC.KeepAlive(this);

			return settig;
		}

		/// <summary>
		/// 1線表図の設定を設定する
		/// </summary>
		/// <param name="setting">1線表図の設定</param>
		public void Set(SingleLineSetting setting)
		{
			// A null argument is ignored entirely: there is no backup, no copy and no database
			// update.
			if (setting != null)
			{
				// Backup runs before the field is overwritten, so it sees the previous values.
				this.Backup();

				this.singleLineSetting.Copy(setting.singleLineSetting);
				ValleLia.Tools.SingleLineSetting other = this.singleLineSetting;
				// Pushes the new values into the database-wide setting and then calls
				// SetUpdateDrawEntity; the add and restore events repeat this same pair of calls.
				this.Database.SingleLineSetting.Copy(other);
				this.Database.SetUpdateDrawEntity();

				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 1線表図の設定を設定する
		/// </summary>
		/// <param name="setting">1線表図の設定</param>
		public void Set(ValleLia.Tools.SingleLineSetting setting)
		{
			// Follows the same sequence as the overload above, but takes the tools setting
			// directly.
			this.Backup();

			this.singleLineSetting.Copy(setting);
			ValleLia.Tools.SingleLineSetting other = this.singleLineSetting;
			this.Database.SingleLineSetting.Copy(other);
			this.Database.SetUpdateDrawEntity();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 利用目的の図記号の寸法を取得する。
		/// ※2008.04より前の設定値。互換性のために非推奨記録。
		/// </summary>
		/// <returns>利用目的の図記号の寸法</returns>
		public SingleLinePurposeSymbolSize GetOldPurposeSymbolScaleMachines()
		{
			SingleLinePurposeSymbolSize ret = this.oldPurposeSymbolScaleMachines;
			// With no stored legacy record, a new object with fixed defaults is returned: four
			// values of 1.25, two of 1.0 and six of 0.8. It is not stored, so each call builds a
			// new one.
			if ( ret == null )
				ret = new SingleLinePurposeSymbolSize( 1.25, 1.25, 1.25, 1.25, 1.0, 1.0, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8 );
			return ret;
		}

		/// <summary>
		/// 利用目的の図記号の寸法を設定する。
		/// ※2008.04より前の設定値。互換性のために非推奨記録。
		/// </summary>
		/// <param name="setting">利用目的の図記号の寸法</param>
		public void SetOldPurposeSymbolScaleMachines(SingleLinePurposeSymbolSize setting)
		{
			this.Backup();
			// The argument's Clone is stored, not the argument itself.
			this.oldPurposeSymbolScaleMachines = setting.Clone();
			GC.KeepAlive(this);
		}
		#endregion

		#region オーバーライド

		/// <summary>
		/// エンティティタイプ
		/// </summary>
		public override string EntityType
		{
			get { return "Facility.SingleLineSetting.SingleLineSetting"; }
		}

		/// <summary>
		/// 複製を作成する
		/// </summary>
		/// <returns>作成した複製</returns>
		public override DbEntity Clone()
		{
			SingleLineSetting entity = new SingleLineSetting();
			// Clone relies on Copy to fill a freshly constructed entity, so any new field must be
			// handled in Copy or it will not carry over to clones.
			entity.Copy(this);

			return entity;
		}

		/// <summary>
		/// 複製元のエンティティの情報をコピーする
		/// </summary>
		/// <param name="sourceEntity">複製元のエンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// If the source is a different entity type, only the base fields are copied and both
			// fields here keep their current values.
			SingleLineSetting source = sourceEntity as SingleLineSetting;

			if (source != null)
			{
				this.singleLineSetting.Copy(source.singleLineSetting);

				// A null legacy record in the source is mirrored as null, so the copy also falls
				// back to the default in GetOldPurposeSymbolScaleMachines.
				SingleLinePurposeSymbolSize tmpSize = source.oldPurposeSymbolScaleMachines;
				if (tmpSize != null)
				{
					this.oldPurposeSymbolScaleMachines = tmpSize.Clone();
				}
				else{
					this.oldPurposeSymbolScaleMachines = null;
				}
			}
		}

		/// <summary>
		/// エンティティの情報をストリームから読み込む
		/// </summary>
		/// <param name="reader">読み込みストリーム</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			this.singleLineSetting.Read(reader, "");

			// ※2008.04より前の設定値。互換性のために非推奨記録。
			double other = 0.0;
			// The legacy record is created only when the "other" key exists; otherwise the field
			// keeps whatever it held before Read.
			if (reader.ReadDouble("PurposeSymbolScaleMachines.other", ref other))
			{
				this.oldPurposeSymbolScaleMachines = new SingleLinePurposeSymbolSize();
				reader.ReadDouble("PurposeSymbolScaleMachines.10", ref this.oldPurposeSymbolScaleMachines.Scale10);
				reader.ReadDouble("PurposeSymbolScaleMachines.20", ref this.oldPurposeSymbolScaleMachines.Scale20);
				reader.ReadDouble("PurposeSymbolScaleMachines.30", ref this.oldPurposeSymbolScaleMachines.Scale30);
				reader.ReadDouble("PurposeSymbolScaleMachines.50", ref this.oldPurposeSymbolScaleMachines.Scale50);
				// The result for the 60 key is kept, because older data may lack that key.
				bool exist = reader.ReadDouble("PurposeSymbolScaleMachines.60", ref this.oldPurposeSymbolScaleMachines.Scale60);
				reader.ReadDouble("PurposeSymbolScaleMachines.100", ref this.oldPurposeSymbolScaleMachines.Scale100);
				reader.ReadDouble("PurposeSymbolScaleMachines.200", ref this.oldPurposeSymbolScaleMachines.Scale200);
				reader.ReadDouble("PurposeSymbolScaleMachines.300", ref this.oldPurposeSymbolScaleMachines.Scale300);
				reader.ReadDouble("PurposeSymbolScaleMachines.400", ref this.oldPurposeSymbolScaleMachines.Scale400);
				reader.ReadDouble("PurposeSymbolScaleMachines.500", ref this.oldPurposeSymbolScaleMachines.Scale500);
				reader.ReadDouble("PurposeSymbolScaleMachines.600", ref this.oldPurposeSymbolScaleMachines.Scale600);
				reader.ReadDouble("PurposeSymbolScaleMachines.other", ref this.oldPurposeSymbolScaleMachines.ScaleOther);
				// When the 60 key is missing, Scale60 takes the value just read for Scale100. For
				// example, a stored 100 value of 0.8 with no 60 key gives Scale60 = 0.8.
				if (!exist)
				{
					this.oldPurposeSymbolScaleMachines.Scale60 = this.oldPurposeSymbolScaleMachines.Scale100;
				}
			}
		}

		/// <summary>
		/// エンティティの情報をストリームへ書き込む
		/// </summary>
		/// <param name="writer">書き込みストリーム</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// Only the wrapped setting is written here; the legacy record is read but not written
			// back.
			this.singleLineSetting.Write(writer, "");

			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 指定された名前のパラメータ値を取得する
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>処理結果 true:成功/ false:失敗</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Adds no parameter names of its own, so every lookup goes to the base class.
			return base.GetParameter(name, ref value);
		}

		/// <summary>
		/// 指定された名前のパラメータ値を設定する
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>処理結果 true:成功 / false:失敗</returns>
		public override bool SetParameter(string name, string value)
		{
			return base.SetParameter(name, value);
		}


		/// <summary>
		/// データベース要素追加イベント
		/// </summary>
		/// <param name="arg">イベント引数情報</param>
		public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
		{
			// On addition the database-wide setting takes this entity's values, the same step Set
			// performs after copying.
			ValleLia.Tools.SingleLineSetting other = this.singleLineSetting;
			this.Database.SingleLineSetting.Copy(other);
			this.Database.SetUpdateDrawEntity();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// データベース要素除去イベント
		/// </summary>
		/// <param name="arg">イベント引数情報</param>
		public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
		{
		}

		/// <summary>
		/// データベース要素復帰イベント
		/// </summary>
		/// <param name="arg">イベント引数情報</param>
		public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
		{
			// Restore repeats the add step so that the database setting again matches this entity;
			// removal has no matching step.
			ValleLia.Tools.SingleLineSetting other = this.singleLineSetting;
			this.Database.SingleLineSetting.Copy(other);
			this.Database.SetUpdateDrawEntity();
			GC.KeepAlive(this);
		}
		#endregion
	}
}
