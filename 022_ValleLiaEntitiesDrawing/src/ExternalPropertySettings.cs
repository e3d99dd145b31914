/*
 * Keeps one external-reference settings object and one saved-data object as a database entity, and
 * mirrors both into the matching objects on Database. Readers get clones, so outside edits never
 * touch the stored copies. The setters and the down-convert methods call Backup before changing
 * anything, then copy the new state into Database. The add and restore notifications copy both
 * objects into Database again, and removal clears them there. Both objects are persisted through
 * the reader and writer under the key prefixes EPS. and EPD., alongside the base entity data.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing
{
    //============================================================================
    /// <summary>
    /// 外部参照データーベースの設定をもっているオブジェクトです。
    /// </summary>
    [Serializable]
    public class ExternalPropertySettings : SystemEntity
    {
        /// <summary>
        /// 外部参照の属性設定です。
        /// </summary>
        private ValleLia.Tools.ExternalPropertySettings externalPropertySettings;

        /// <summary>
        /// 外部参照の属性保存データです。
        /// </summary>
        private ValleLia.Tools.ExternalPropertyData externalPropertyData;

        #region ExternalPropertySettings 生成関数

        /// <summary>
        /// 初期化します。
        /// </summary>
        public ExternalPropertySettings()
        {
            // Both fields are created here and never reassigned, so the other members use them
            // without null checks.
            this.externalPropertySettings = new ValleLia.Tools.ExternalPropertySettings();
            this.externalPropertyData = new ExternalPropertyData();
        }
        #endregion //#region ExternalPropertySettings 生成関数

        #region ExternalPropertySettings メソッド

        /// <summary>
        /// 格納されている外部参照の属性設定の複製を取得します。
        /// </summary>
        public ValleLia.Tools.ExternalPropertySettings GetExternalPropertySettings()
        {
            // Clone returns a separate object; edits to it are stored only when it is passed back
            // through SetExternalPropertySettings.
            ValleLia.Tools.ExternalPropertySettings result = externalPropertySettings.Clone();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 格納されている外部参照の属性保存データの複製を取得します。
        /// </summary>
        public ExternalPropertyData GetExternalPropertyData()
        {
            ExternalPropertyData result = externalPropertyData.Clone();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 外部参照の属性設定を格納します。
        /// </summary>
        public void SetExternalPropertySettings(ValleLia.Tools.ExternalPropertySettings setting)
        {
            // Backup is called while the field still holds the old value.
            this.Backup();
            externalPropertySettings.Copy(setting);
            // Database is filled from the updated field, not from the argument.
            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部参照の属性保存データを格納します。
        /// </summary>
        public void SetExternalPropertyData(ExternalPropertyData data)
        {
            this.Backup();
            externalPropertyData.Copy(data);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }

        public void ConvertExternalPropertySettings08010000()
        {
            // Runs only for settings with Version below 2 that hold at least one entry, so already
            // converted or empty settings are left alone and no Backup is made. It updates only
            // this entity's field, not Database.
            if (externalPropertySettings.Version < 2 && externalPropertySettings.GetCount(null) > 0)
            {
                this.Backup();
                externalPropertySettings.Convert_AddNameGUIDasInitialKey();
            }

            GC.KeepAlive(this);
        }

        public void DownConvertExternalPropertySettingsTo2023()
        {
            // Each down-convert follows the same order: Backup, change the stored settings, then
            // copy both settings and data into Database, although only the settings were changed.
            this.Backup();
            externalPropertySettings.DownConvert_UnReferencePartsInfoSetting();

            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }

        public void DownConvertExternalPropertySettingsTo2024()
        {
            this.Backup();
            externalPropertySettings.DownConvert_DeleteDropboxFiles();

            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }

        public void DownConvertExternalPropertySettingsTo2025()
        {
            this.Backup();
            externalPropertySettings.DownConvert_ConvertCustomProperty();

            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }

        #endregion //#region ExternalPropertySettings メソッド

        #region DbEntity の仮想関数

        /// <summary>
        /// 固有のタイプをデーターベース内で出力します。
        /// </summary>
        public override String EntityType
        {
            get
            {
                return "Drawing.ExternalPropertySettings.ExternalPropertySettings";
            }
        }

        /// <summary>
        /// 生成するためのメソッドです。
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone builds a fresh instance, whose constructor creates both fields, and then Copy
            // fills them.
            ExternalPropertySettings clone = new ExternalPropertySettings();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// コピーするメソッドです。
        /// </summary>
        /// <param name="sourceEntity">コピー元のデーターベースのオブジェクトです。</param>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // For a source of another type only the base state is copied, and the two fields keep
            // their values.
            ExternalPropertySettings settings = sourceEntity as ExternalPropertySettings;
            if (settings != null)
            {
                this.externalPropertySettings.Copy(settings.externalPropertySettings);
                this.externalPropertyData.Copy(settings.externalPropertyData);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースから読み込みます。
        /// </summary>
        /// <param name="reader">読み込むリーダーオブジェクトです。</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // The EPS. and EPD. prefixes must match the ones Write uses, so that each object reads
            // back what it wrote.
            this.externalPropertySettings.Read(reader, "EPS.");
            this.externalPropertyData.Read(reader, "EPD.");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースに書き込みます。
        /// </summary>
        /// <param name="writer">書き込むライターオブジェクトです。</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.externalPropertySettings.Write(writer, "EPS.");
            this.externalPropertyData.Write(writer, "EPD.");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字列から数値を取り出すオブジェクトを返すメソッドです。
        /// </summary>
        /// <param name="name">數値を取り出す文字列です。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean GetParameter(String name, ref String value)
        {
            // No parameter names of its own: the result is true only when the base entity handled
            // the name.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文字列から数値を取り出すメソッドです。
        /// </summary>
        /// <param name="name">文字列から数値を取り出すメソッドです。</param>
        /// <param name="value">取りだした数値です。</param>
        /// <returns>成功すれば true を返します。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean SetParameter(String name, String value)
        {
            // As with GetParameter, only names the base entity accepts return true.
            if (base.SetParameter(name, value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// データーベースに書き込まれた時に通知されるでメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            base.AddToDatabaseEvent(arg);

            // Adding the entity to the database publishes both stored objects to Database.
            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// データーベースから削除される時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RemoveToDatabaseEvent(DatabaseEventArg arg)
        {
            base.RemoveToDatabaseEvent(arg);

            // After removal Database holds no external settings or data until an add or restore
            // copies them back.
            this.Database.ExternalPropertySettings.Clear();
            this.Database.ExternalPropertyData.Clear();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更が取消されて復帰する時に通知されるメソッドです。
        /// </summary>
        /// <param name="arg">通知される事由です。</param>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            base.RestoreToDatabaseEvent(arg);
            // Restore copies the stored objects back, the same as an add.
            this.Database.ExternalPropertySettings.Copy(externalPropertySettings);
            this.Database.ExternalPropertyData.Copy(externalPropertyData);

            GC.KeepAlive(this);
        }
        #endregion // #region DbEntity の仮想関数
    }
}
