/*
 * Holds four separate property-information settings objects as one database entity and mirrors
 * them into the matching settings objects on the owning Database. Getters hand out clones, so
 * callers can edit them without touching the entity. Setters first call Backup, copy the given
 * values into the entity's own field, then copy that field on to the Database. Adding or restoring
 * the entity pushes all four sets to the Database, and removing it clears all four there. Only the
 * main settings have their target paths refreshed against Application.EntityInfos.
 */
using System;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    /// <summary>
    /// Marked serializable; the four settings fields are part of the serialized state along with
    /// whatever SystemEntity carries.
    /// </summary>
    [Serializable]
    public class CustomPropertySettings : SystemEntity
    {
        /// <summary>
        /// メインの物件情報設定
        /// </summary>
        private ValleLia.Tools.CustomPropertySettings customPropertySettings;
        /// <summary>
        /// 伝達物件情報設定
        /// </summary>
        private ValleLia.Tools.CustomPropertySettings documentInfoPropertySettings;
        /// <summary>
        /// 図面情報配布用物件情報設定
        /// </summary>
        private ValleLia.Tools.CustomPropertySettings drawingInfoPropertySettings;
        /// <summary>
        /// 設計屋外条件物件情報設定
        /// </summary>
        private ValleLia.Tools.CustomPropertySettings designOutdoorConditionSettings;

        /// <summary>
        /// コンストラクタです
        /// </summary>
        public CustomPropertySettings()
        {
            // Each field is created here and never reassigned, so Copy, Read and Write can use the
            // fields without null checks; values change in place through Copy, not by replacing
            // the object.
            this.customPropertySettings = new ValleLia.Tools.CustomPropertySettings();
            this.documentInfoPropertySettings = new ValleLia.Tools.CustomPropertySettings();
            this.drawingInfoPropertySettings = new ValleLia.Tools.CustomPropertySettings();
            this.designOutdoorConditionSettings = new ValleLia.Tools.CustomPropertySettings();
        }

        /// <summary>
        /// 物件情報設定を得る
        /// </summary>
        /// <returns>設定</returns>
        public ValleLia.Tools.CustomPropertySettings GetCustomPropertySettings()
        {
            // The path refresh is applied to the clone, not to the stored field, so the entity
            // keeps the paths it was set or read with; the other three getters return a plain
            // clone without this refresh.
            ValleLia.Tools.CustomPropertySettings clone = this.customPropertySettings.Clone();
            clone.UpdateTargetPath(Application.EntityInfos);
            // GC.KeepAlive keeps this instance reachable up to this point in the method; the same
            // call closes each method below that touches the fields.
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// 伝達物件情報設定を得る
        /// </summary>
        /// <returns>設定</returns>
        public ValleLia.Tools.CustomPropertySettings GetDocumentInfoPropertySettings()
        {
            ValleLia.Tools.CustomPropertySettings clone = this.documentInfoPropertySettings.Clone();
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// 図面情報配布用物件情報設定を得る
        /// </summary>
        /// <returns>設定</returns>
        public ValleLia.Tools.CustomPropertySettings GetDrawingInfoPropertySettings()
        {
            ValleLia.Tools.CustomPropertySettings clone = this.drawingInfoPropertySettings.Clone();
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// 設計屋外条件用物件情報設定を得る
        /// </summary>
        /// <returns>設定</returns>
        public ValleLia.Tools.CustomPropertySettings GetDesignOutdoorConditionSettings()
        {
            ValleLia.Tools.CustomPropertySettings clone = this.designOutdoorConditionSettings.Clone();
            GC.KeepAlive(this);
            return clone;
        }

        /// <summary>
        /// 物件情報設定をセットする
        /// </summary>
        /// <param name="setting">設定</param>
        public void SetCustomPropertySettings(ValleLia.Tools.CustomPropertySettings setting)
        {
            // Backup runs before the field changes, so whatever it records holds the values from
            // before this call.
            this.Backup();
            this.customPropertySettings.Copy(setting);

            // setting1 refers to the entity's own field, not a new object, so the Database
            // receives exactly the values just copied in. The Database object is filled by Copy
            // rather than replaced, so anything holding a reference to it sees the change.
            ValleLia.Tools.CustomPropertySettings setting1 = this.customPropertySettings;
            this.Database.CustomPropertySettings.Copy(setting1);
            // Only the main settings get this refresh on the Database side, as in the getter and
            // the add and restore events.
            this.Database.CustomPropertySettings.UpdateTargetPath(Application.EntityInfos);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 伝達物件情報設定をセットする
        /// </summary>
        /// <param name="setting">設定</param>
        public void SetDocumentInfoPropertySettings(ValleLia.Tools.CustomPropertySettings setting)
        {
            this.Backup();
            this.documentInfoPropertySettings.Copy(setting);

            // Same steps as the main setter, but without a target path refresh.
            ValleLia.Tools.CustomPropertySettings setting1 = this.documentInfoPropertySettings;
            this.Database.DocumentInfoPropertySettings.Copy(setting1);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面情報配布用物件情報設定をセットする
        /// </summary>
        /// <param name="setting">設定</param>
        public void SetDrawingInfoPropertySettings(ValleLia.Tools.CustomPropertySettings setting)
        {
            this.Backup();
            this.drawingInfoPropertySettings.Copy(setting);

            ValleLia.Tools.CustomPropertySettings setting1 = this.drawingInfoPropertySettings;
            this.Database.DrawingInfoPropertySettings.Copy(setting1);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 設計屋外条件用物件情報設定をセットする
        /// </summary>
        /// <param name="setting">設定</param>
        public void SetDesignOutdoorConditionSettings(ValleLia.Tools.CustomPropertySettings setting)
        {
            this.Backup();
            this.designOutdoorConditionSettings.Copy(setting);

            ValleLia.Tools.CustomPropertySettings setting1 = this.designOutdoorConditionSettings;
            this.Database.DesignOutdoorConditionSettings.Copy(setting1);
            GC.KeepAlive(this);
        }


        #region プロパティ ---------------------------------------

        /// <summary>
        /// エンティティ・タイプを取得します。
        /// </summary>
        public override string EntityType
        {
            // Fixed type name reported for every instance, whatever settings it holds.
            get { return "Drawing.CustomPropertySettings.CustomPropertySettings"; }
        }

        /// <summary>
        /// ITreeNodeデータベースからデータベース・ツリービューの再構築を必要とする
        /// プロパティを取得します。
        /// </summary>
        public override bool IsNeedForEntityTreeRecreate { get { return true; } }

        #endregion

        #region 公開メソッド -------------------------------------

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <returns>複製したエンティティ</returns>
        public override DbEntity Clone()
        {
            // A new instance starts with four empty settings objects of its own, and Copy then
            // fills them, so the clone shares no settings object with this one.
            CustomPropertySettings clone = new CustomPropertySettings();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// エンティティ情報をコピーします。
        /// </summary>
        /// <param name="sourceEntity">コピー・エンティティ</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // ITEMDATA部のコピー
            base.Copy(sourceEntity);

            // If sourceEntity is another DbEntity type, the cast yields null and only the base
            // part is copied; the four settings keep their current values.
            CustomPropertySettings source = sourceEntity as CustomPropertySettings;
            if (source != null)
            {
                this.customPropertySettings.Copy(source.customPropertySettings);
                this.documentInfoPropertySettings.Copy(source.documentInfoPropertySettings);
                this.drawingInfoPropertySettings.Copy(source.drawingInfoPropertySettings);
                this.designOutdoorConditionSettings.Copy(source.designOutdoorConditionSettings);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Dictionaryリーダーから自身のエンティティ情報を読み込みます
        /// </summary>
        /// <param name="reader">Dictionaryリーダー</param>
        public override void Read(DictionaryReader reader)
        {
            // ITEMDATAの復帰
            base.Read(reader);

            // The prefix for each set must stay identical to the one Write uses, in the same
            // pairing: an empty prefix for the main settings, and DocumentInfo, DrawingInfo and
            // DesignOutdoorCondition for the other three.
            this.customPropertySettings.Read(reader, "");
            this.documentInfoPropertySettings.Read(reader, "DocumentInfo");
            this.drawingInfoPropertySettings.Read(reader, "DrawingInfo");
            this.designOutdoorConditionSettings.Read(reader, "DesignOutdoorCondition");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Dictionaryライターに自身のエンティティ情報を格納します
        /// </summary>
        /// <param name="writer">Dictionaryライター</param>
        public override void Write(DictionaryWriter writer)
        {
            // ITEMDATAの保存
            base.Write(writer);

            // Written after the base data, in the same order and with the same prefixes that Read
            // uses.
            this.customPropertySettings.Write(writer, "");
            this.documentInfoPropertySettings.Write(writer, "DocumentInfo");
            this.drawingInfoPropertySettings.Write(writer, "DrawingInfo");
            this.designOutdoorConditionSettings.Write(writer, "DesignOutdoorCondition");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した パラメータ 名の値を取得します。
        /// </summary>
        /// <param name="name">パラメータ名</param>
        /// <param name="value">取得した値</param>
        /// <returns>取得できればtrue,もしくはfalse</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // No parameters of its own are handled, so the result is whatever the base class
            // reports: true only when the base recognised the name.
            if (base.GetParameter(name, ref value))
                return true;

            return false;
        }

        /// <summary>
        /// 指定した パラメータ 名に値をセットします。
        /// </summary>
        /// <param name="name">パラメータ 名</param>
        /// <param name="value">設定する値</param>
        /// <returns>設定できればtrue,もしくはfalse</returns>
        public override bool SetParameter(string name, string value)
        {
            // Setting likewise goes only through the base class; a name the base does not accept
            // returns false.
            if (base.SetParameter(name, value))
                return true;

            return false;
        }

        #endregion

        #region クラスイベント処理 -------------------------------

        /// <summary>
        /// データベースに登録後イベント処理
        /// </summary>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Pushes the entity's current values into the Database when the entity is added, so
            // the Database matches the entity from then on; the path refresh follows the Copy so
            // that it works on the values just copied.
            Database.CustomPropertySettings.Copy(this.customPropertySettings);
            Database.CustomPropertySettings.UpdateTargetPath(Application.EntityInfos);
            Database.DocumentInfoPropertySettings.Copy(this.documentInfoPropertySettings);
            Database.DrawingInfoPropertySettings.Copy(this.drawingInfoPropertySettings);
            Database.DesignOutdoorConditionSettings.Copy(this.designOutdoorConditionSettings);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データベース登録を消した場合のイベント処理
        /// </summary>
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Clears the Database copies rather than restoring earlier values; the entity's own
            // fields stay unchanged, so a later restore can push them back.
            Database.CustomPropertySettings.Clear();
            Database.DocumentInfoPropertySettings.Clear();
            Database.DrawingInfoPropertySettings.Clear();
            Database.DesignOutdoorConditionSettings.Clear();
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// アンドゥイベント処理
        /// </summary>
        /// <param name="arg"></param>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Same steps as AddToDatabaseEvent, so when an undo brings this entity back, the
            // Database again holds its four settings, with the main paths refreshed.
            Database.CustomPropertySettings.Copy(this.customPropertySettings);
            Database.CustomPropertySettings.UpdateTargetPath(Application.EntityInfos);
            Database.DocumentInfoPropertySettings.Copy(this.documentInfoPropertySettings);
            Database.DrawingInfoPropertySettings.Copy(this.drawingInfoPropertySettings);
            Database.DesignOutdoorConditionSettings.Copy(this.designOutdoorConditionSettings);
            GC.KeepAlive(this);
        }

        #endregion
    }
}
