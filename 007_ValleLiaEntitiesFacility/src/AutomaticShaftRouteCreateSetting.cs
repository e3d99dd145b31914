/*
 * Holds one ValleLia.Tools.AutomaticShaftRouteCreateSetting as a database entity. Get returns a
 * clone of it, and Set calls Backup before copying the argument into the held instance. Copy,
 * Clone, Read and Write process base state first and then the held setting.
 */
using System;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// シャフトルート自動作成設定クラスを表す。
    /// </summary>
    [Serializable]
    public class AutomaticShaftRouteCreateSetting : SystemEntity
    {
        /// <summary>
        /// <see cref="AutomaticShaftRouteCreateSetting"/> のための内部データ
        /// </summary>
        private ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting;

        /// <summary>
        /// インスタンスを初期化
        /// </summary>
        public AutomaticShaftRouteCreateSetting()
        {
            // Created once here, so later Set, Copy and Read calls write into this same instance.
            automaticShaftRouteCreateSetting = new ValleLia.Tools.AutomaticShaftRouteCreateSetting();
        }
        /// <summary>
        /// シャフトルート自動作成設定を取得する。
        /// </summary>
        /// <returns>シャフトルート自動作成設定</returns>
        public ValleLia.Tools.AutomaticShaftRouteCreateSetting Get()
        {
            var retval = automaticShaftRouteCreateSetting.Clone();
            GC.KeepAlive(this);
            return retval;
        }
        /// <summary>
        /// シャフトルート自動作成設定を設定する。
        /// </summary>
        /// <param name="setting">シャフトルート自動作成設定</param>
        public void Set(ValleLia.Tools.AutomaticShaftRouteCreateSetting setting)
        {
            // There is no null or equality check first, so Backup runs on every call, even when
            // the new setting matches the current one.
            this.Backup();
            // Copy writes into the existing instance, and nothing here pushes the setting to a
            // database-side copy.
            automaticShaftRouteCreateSetting.Copy(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティの型名を取得する。
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Facility.AutomaticShaftRouteCreateSetting.AutomaticShaftRouteCreateSetting";
            }
        }

        /// <summary>
        /// エンティティの複製を作成する。
        /// </summary>
        /// <returns>エンティティの複製</returns>
        public override Databases.DbEntity Clone()
        {
            AutomaticShaftRouteCreateSetting repl = new AutomaticShaftRouteCreateSetting();
            // The new entity already has its own inner instance from the constructor, which Copy
            // then fills.
            repl.Copy(this);

            return repl;
        }
        /// <summary>
        /// エンティティをコピーする。
        /// </summary>
        /// <param name="sourceEntity">コピー元のエンティティ</param>
        public override void Copy(Databases.DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);

            // When the source is another entity type, only base.Copy takes effect.
            if (sourceEntity is AutomaticShaftRouteCreateSetting source)
            {
                this.automaticShaftRouteCreateSetting.Copy(source.automaticShaftRouteCreateSetting);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// データを読み込む。
        /// </summary>
        /// <param name="reader">辞書リーダ</param>
        public override void Read(ValleLia.Tools.DictionaryReader reader)
        {
            base.Read(reader);

            // The inner setting is read after the base fields, the same order Write uses.
            automaticShaftRouteCreateSetting.Read(reader, "");

            GC.KeepAlive(this);
        }
        /// <summary>
        /// データを書き込む。
        /// </summary>
        /// <param name="writer">辞書ライタ</param>
        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);

            // The write order mirrors Read, so the two must change together.
            automaticShaftRouteCreateSetting.Write(writer, "");

            GC.KeepAlive(this);
        }
    }
}
