/*
 * Stores a wiring mark setting as a database entity and mirrors it into the database's shared
 * setting whenever it is set, added or restored, then flags drawing entities for update. The Set
 * overloads call Backup first, copy into the entity's own field, then copy that field into
 * Database.WiringMarkSetting. Read loads the setting and, when the "ElectricSymbolScales" keys are
 * present, also builds a separate old symbol-scale record. Write stores only the wiring setting,
 * so the old scale record reaches callers only through GetOldElectricSymbolScales.
 */
using System;

using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 結線設定
    /// </summary>
    [Serializable]
    public class WiringMarkSetting : SystemEntity
    {
        /// <summary>
        /// Created in the constructor and afterwards only copied into, never reassigned, so the
        /// database copies and Get always work on this same instance.
        /// </summary>
        ValleLia.Tools.WiringMarkSetting wiringMarkSetting;

        /// <summary>
        /// Stays null unless Read finds the "ElectricSymbolScales.other" key or Copy takes a
        /// non-null record from another entity.
        /// </summary>
        ValleLia.Tools.SingleLinePurposeSymbolSize oldElectricSymbolScales;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WiringMarkSetting() : base()
        {
            wiringMarkSetting = new ValleLia.Tools.WiringMarkSetting();
        }

        /// <summary>
        /// 情報を取得する。
        /// </summary>
        /// <returns></returns>
        public ValleLia.Tools.WiringMarkSetting Get()
        {
            // Returns a clone rather than the field itself, so changes to the result go through
            // Set to reach the database.
            var value = wiringMarkSetting.Clone();
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// 情報を設定します。
        /// </summary>
        /// <param name="setting"></param>
        public void Set(WiringMarkSetting setting)
        {
            // A null argument returns at once, with no backup and no database update.
            if (setting == null) return;

            // Backup runs before the field is overwritten, so it still sees the previous value.
            Backup();

            wiringMarkSetting.Copy(setting.wiringMarkSetting);

            ValleLia.Tools.WiringMarkSetting setting1 = wiringMarkSetting;
            // Pushes the new value into the database's shared setting; SetUpdateDrawEntity follows
            // so drawings pick up the change.
            Database.WiringMarkSetting.Copy(setting1);

            Database.SetUpdateDrawEntity();

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 情報を設定します。
        /// </summary>
        /// <param name="setting"></param>
        public void Set(ValleLia.Tools.WiringMarkSetting setting)
        {
           
            Backup();

            // Same sequence as the entity overload, taking the setting object directly.
            wiringMarkSetting.Copy(setting);

            ValleLia.Tools.WiringMarkSetting setting1 = wiringMarkSetting;
            Database.WiringMarkSetting.Copy(setting1);

            Database.SetUpdateDrawEntity();

            GC.KeepAlive(this);
        }

        public ValleLia.Tools.SingleLinePurposeSymbolSize GetOldElectricSymbolScales()
        {
            return oldElectricSymbolScales;
        }



        #region IValvavanDxfEntity
        /// <summary>
        /// データベースエンティティタイプ
        /// </summary>
        public override string EntityType => "Facility.WiringMarkSetting.WiringMarkSetting";
        #endregion


        #region ValvavanDxfEntity implementation
        /// <summary>
        /// Clone.
        /// </summary>
        /// <returns></returns>
        public override DbEntity Clone()
        {
            var ret = new WiringMarkSetting();
            ret.Copy(this);
            return ret;
        }

        /// <summary>
        /// コピーメソッド
        /// </summary>
        /// <param name="sourceEntity">エンティティ・・</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            if (sourceEntity is WiringMarkSetting entity)
            {
                // Copies into the existing instance instead of sharing the source's reference.
                wiringMarkSetting.Copy(entity.wiringMarkSetting);

                var scales = entity.oldElectricSymbolScales;
                // A null source record clears this one, so a copy never keeps scales left over
                // from before.
                if (scales != null)
                {
                    oldElectricSymbolScales = scales.Clone();
                }
                else
                {
                    oldElectricSymbolScales = null;
                }
            }
        }

        /// <summary>
        /// 読み込み
        /// </summary>
        /// <param name="reader">リーダー</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            wiringMarkSetting.Read(reader, "");
            {
                SingleLinePurposeSymbolSize size;
                double value = 0;
                // The "other" key serves as the presence test; if it is absent,
                // oldElectricSymbolScales keeps whatever value it already had.
                if (reader.ReadDouble("ElectricSymbolScales.other", ref value))
                {
                    size = new SingleLinePurposeSymbolSize();
                    oldElectricSymbolScales = size;

                    // Keys missing from here on leave the defaults of the new
                    // SingleLinePurposeSymbolSize.
                    reader.ReadDouble("ElectricSymbolScales.10", ref size.Scale10);
                    reader.ReadDouble("ElectricSymbolScales.20", ref oldElectricSymbolScales.Scale20);
                    reader.ReadDouble("ElectricSymbolScales.30", ref oldElectricSymbolScales.Scale30);
                    reader.ReadDouble("ElectricSymbolScales.50", ref oldElectricSymbolScales.Scale50);
                    // The result is kept because older data may lack the 60 key.
                    bool hasScale60 = reader.ReadDouble("ElectricSymbolScales.60", ref oldElectricSymbolScales.Scale60);
                    reader.ReadDouble("ElectricSymbolScales.100", ref oldElectricSymbolScales.Scale100);
                    reader.ReadDouble("ElectricSymbolScales.200", ref oldElectricSymbolScales.Scale200);
                    reader.ReadDouble("ElectricSymbolScales.300", ref oldElectricSymbolScales.Scale300);
                    reader.ReadDouble("ElectricSymbolScales.400", ref oldElectricSymbolScales.Scale400);
                    reader.ReadDouble("ElectricSymbolScales.500", ref oldElectricSymbolScales.Scale500);
                    reader.ReadDouble("ElectricSymbolScales.600", ref oldElectricSymbolScales.Scale600);
                    reader.ReadDouble("ElectricSymbolScales.other", ref oldElectricSymbolScales.ScaleOther);
                    // Without a 60 key, Scale60 takes the 100 value; for example, data with 100 =
                    // 1.5 and no 60 entry ends with Scale60 = 1.5.
                    if (hasScale60 == false)
                    {
                        oldElectricSymbolScales.Scale60 = oldElectricSymbolScales.Scale100;
                    }

                }
            }

        }

        /// <summary>
        /// 書き込みメソッド
        /// </summary>
        /// <param name="writer">ライター</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            // Uses the same empty prefix as Read so the keys match on reload.
            wiringMarkSetting.Write(writer, "");
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ取得メソッド
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        /// <returns>成功状態</returns>
        public override bool GetParameter(string name, ref string value)
        {
            var ret = false;

            // Adds no parameters of its own and only delegates to the base.
            ret = base.GetParameter(name, ref value);

            return ret;
        }

        /// <summary>
        /// パラメータ設定メソッド
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="value">値</param>
        /// <returns>設定状態</returns>
        public override bool SetParameter(string name, string value)
        {
            var ret = false;

            // Likewise delegates entirely to the base.
            ret = base.SetParameter(name, value);

            return ret;
        }
        #endregion ValvavanDbEntity implementation


        #region Func

        /// <summary>
        /// データベース追加イベント
        /// </summary>
        /// <param name="arg">引数</param>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            ValleLia.Tools.WiringMarkSetting setting = wiringMarkSetting;
            // Makes the database's shared setting match this entity when the entity is added,
            // without the backup that Set performs.
            Database.WiringMarkSetting.Copy(setting);
            Database.SetUpdateDrawEntity();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データベース復元イベント
        /// </summary>
        /// <param name="arg">引数</param>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            ValleLia.Tools.WiringMarkSetting setting = wiringMarkSetting;
            // Restoring repeats the add step so the shared setting and drawings follow the
            // restored value.
            Database.WiringMarkSetting.Copy(setting);
            Database.SetUpdateDrawEntity();
            GC.KeepAlive(this);
        }

        #endregion


    }
}
