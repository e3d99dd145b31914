/*
 * Wraps one ValleLia.Tools.ArticleMarkSetting instance as a database entity. Each of the three Set
 * overloads does nothing when its input is null or equal to the held data. Otherwise it calls
 * Backup, updates the held setting in place, and then copies it into Database.ArticleMarkSetting.
 * The add and restore event handlers make that same copy without any check. Clone and Copy move
 * the held setting between entities of this type, and Read and Write handle base state first and
 * the held setting second.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 物品符号設定クラスを表す。
    /// </summary>
    [Serializable]
    public class ArticleMarkSetting : SystemEntity
    {
        /// <summary>
        /// <see cref="ArticleMarkSetting"/> のための内部データ
        /// </summary>
        private ValleLia.Tools.ArticleMarkSetting articleMarkSetting;

        /// <summary>
        /// インスタンスを初期化
        /// </summary>
        public ArticleMarkSetting()
        {
            // The field is assigned only here, so Set, Copy and Read all change this same instance
            // in place.
            articleMarkSetting = new ValleLia.Tools.ArticleMarkSetting();
        }
        /// <summary>
        /// 物品符号設定を取得する。
        /// </summary>
        /// <returns>物品符号設定</returns>
        public ValleLia.Tools.ArticleMarkSetting Get()
        {
            // Callers receive the result of Clone, not the field itself.
            var retval = articleMarkSetting.Clone();
            // GC.KeepAlive(this) keeps the entity reachable until the clone has been taken, and
            // every method in the class ends the same way.
            GC.KeepAlive(this);
            return retval;
        }
        /// <summary>
        /// 物品符号設定の材料候補を設定する。
        /// </summary>
        /// <param name="setting">材料候補</param>
        public void Set(ValleLia.Tools.WiringMaterialInfos setting)
        {
            // Only the material candidate part is compared. For example, passing an equal
            // candidate twice calls Backup and updates the database only on the first call.
            if (setting != null && !articleMarkSetting.MaterialCandidate.Equals(setting))
            {
                // Backup runs before MaterialCandidateCopy, so it is called while the setting
                // still holds its previous values.
                Backup();
                articleMarkSetting.MaterialCandidateCopy(setting);

                var S = articleMarkSetting;
                // Pushes the whole updated setting, not just the candidate, into
                // Database.ArticleMarkSetting.
                Database.ArticleMarkSetting.Copy(S);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 物品符号設定を設定する。
        /// </summary>
        /// <param name="setting">物品符号設定</param>
        public void Set(ArticleMarkSetting setting)
        {
            // The comparison is against the other entity's inner setting, so two entities holding
            // equal settings make this call a no-op.
            if (setting != null && !articleMarkSetting.Equals(setting.articleMarkSetting))
            {
                Backup();
                articleMarkSetting.Copy(setting.articleMarkSetting);

                var S = articleMarkSetting;
                Database.ArticleMarkSetting.Copy(S);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 物品符号設定を設定する。
        /// </summary>
        /// <param name="setting">物品符号設定</param>
        public void Set(ValleLia.Tools.ArticleMarkSetting setting)
        {
            // This uses the same guard, backup, copy and push order as the entity overload, but
            // for a raw tools setting.
            if (setting != null && !articleMarkSetting.Equals(setting))
            {
                Backup();
                articleMarkSetting.Copy(setting);

                var S = articleMarkSetting;
                Database.ArticleMarkSetting.Copy(S);
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// エンティティの型名を取得する。
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "Facility.ArticleMarkSetting.ArticleMarkSetting";
            }
        }

        /// <summary>
        /// データベースへの追加イベントを処理する。
        /// </summary>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            var S = articleMarkSetting;
            // With no equality check, every add overwrites Database.ArticleMarkSetting with this
            // entity's setting.
            Database.ArticleMarkSetting.Copy(S);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// データベースへの復元イベントを処理する。
        /// </summary>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            var S = articleMarkSetting;
            // A restore pushes exactly as an add does, so afterwards the database copy holds this
            // entity's setting.
            Database.ArticleMarkSetting.Copy(S);

            GC.KeepAlive(this);
        }
        /// <summary>
        /// エンティティの複製を作成する。
        /// </summary>
        /// <returns>エンティティの複製</returns>
        public override Databases.DbEntity Clone()
        {
            ArticleMarkSetting repl = new ArticleMarkSetting();
            // Copy fills the new entity's own inner instance, the one created by its constructor.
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

            // For a source of any other entity type only base state is copied, and the inner
            // setting keeps its values.
            if (sourceEntity is ArticleMarkSetting source)
            {
                this.articleMarkSetting.Copy(source.articleMarkSetting);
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

            // Base fields are read before the inner setting, matching the order in Write, and both
            // methods must keep that order.
            articleMarkSetting.Read(reader, "");

            GC.KeepAlive(this);
        }
        /// <summary>
        /// データを書き込む。
        /// </summary>
        /// <param name="writer">辞書ライタ</param>
        public override void Write(ValleLia.Tools.DictionaryWriter writer)
        {
            base.Write(writer);

            // This writes in the same sequence Read expects: base first, then the inner setting.
            articleMarkSetting.Write(writer, "");

            GC.KeepAlive(this);
        }
        /// <summary>
        /// パラメータを取得する。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">プロパティ値</param>
        /// <returns>成功した場合は「TRUE」、それ以外の場合は、「false」を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            // No parameter names are handled here, so every name goes to the base class.
            return base.GetParameter(name, ref value);
        }
        /// <summary>
        /// パラメータを設定する。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">プロパティ値</param>
        /// <returns>成功した場合は「TRUE」、それ以外の場合は、「false」を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            // Setting parameters is also left entirely to the base class.
            return base.SetParameter(name, value);
        }
    }
}
