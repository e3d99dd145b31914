/*
 * Stores a zone setting as a database entity and mirrors it into the database's shared
 * ZoneSetting. A change first goes into the private field and then into Database.ZoneSetting.
 * External-reference settings and drawing sort IDs are then refreshed, and redraw flags are raised
 * unless the caller passes false. Add and restore push the stored setting to the database, while
 * remove clears the database copy. Get returns a clone, so changes must go through Set to reach
 * the database.
 */
namespace ValleLia.Entities.General
{
	using System;
    using System.Runtime.InteropServices;
    using ValleLia.Tools;
    using ValleLia.Entities;
    using ValleLia.Databases;

    [Serializable]
	public class ZoneSetting : SystemEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneSetting() 
        {
            // The field is created here so that Copy and Read always have an object to fill.
            this.zoneSetting = new ValleLia.Tools.ZoneSetting();
        }

        private ValleLia.Tools.ZoneSetting zoneSetting;

        /// <summary>
        /// ゾーン設定を取得する。
        /// </summary>
        public ValleLia.Tools.ZoneSetting Get()
        {
            // A clone is returned so caller edits do not bypass Set and its database update.
            ValleLia.Tools.ZoneSetting value = this.zoneSetting.Clone();
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// ゾーン設定を設定する。
        /// </summary>
        public void Set(ZoneSetting setting)
        {
            // A null setting is ignored: no backup is taken and the database stays unchanged.
            if (setting != null)
            {
                base.Backup();
                // The value is copied from the other entity's private field. The database then
                // copies from this field, so both hold the same values.
                this.zoneSetting.Copy(setting.zoneSetting);
                ValleLia.Tools.ZoneSetting temp = this.zoneSetting;
                base.Database.ZoneSetting.Copy(temp);
                base.Database.UpdateZoneSettingWithExternal();
                base.Database.UpdateDrawingZonesSortID();
                base.Database.SetUpdateDrawEntity();
                base.Database.SetUpdateShadingEntity();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ゾーン設定を設定する。
        /// </summary>
        public void Set(ValleLia.Tools.ZoneSetting setting, [MarshalAs(UnmanagedType.U1)] bool redraw)
        {
            // This overload has no null check. When redraw is false, the draw and shading update
            // flags are not raised.
            base.Backup();
            this.zoneSetting.Copy(setting);
            ValleLia.Tools.ZoneSetting temp = this.zoneSetting;
            base.Database.ZoneSetting.Copy(temp);
            base.Database.UpdateZoneSettingWithExternal();
            base.Database.UpdateDrawingZonesSortID();
            if (redraw)
            {
                base.Database.SetUpdateDrawEntity();
                base.Database.SetUpdateShadingEntity();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ゾーン設定を設定する。
        /// </summary>
        public void Set(ValleLia.Tools.ZoneSetting setting)
        {
            // Defaults to redrawing.
            this.Set(setting, true);
        }

        /// <summary>
        /// ゾーン設定を設定する。［バックアップ無し］
        /// </summary>
        public void SetNoBackup(ValleLia.Tools.ZoneSetting setting)
        {
            // Changes only the local field: no backup is taken and Database.ZoneSetting is not
            // updated.
            this.zoneSetting.Copy(setting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ クラ名を返す。
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "General.ZoneSetting.ZoneSetting";
            }
        }

        /// <summary>
        /// エンティティ ツリー作成要求調査
        /// </summary>
        public override bool IsNeedForEntityTreeRecreate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Always reports that the entity tree needs rebuilding.
                return true;
            }
        }

        /// <summary>
        /// 複写を作成する。
        /// </summary>
        public override DbEntity Clone()
        {
            ZoneSetting setting = new ZoneSetting();
            // Clone builds a new entity and fills it through Copy.
            setting.Copy(this);
            return setting;
        }

        /// <summary>
        /// 指定したオブジェクトの状態をこのオブジェクトに複写する。
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // Base state is always copied; the zone setting is copied only when the source is a
            // ZoneSetting.
            ZoneSetting setting = sourceEntity as ZoneSetting;
            if (setting != null)
            {
                this.zoneSetting.Copy(setting.zoneSetting);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 読み込み処理
        /// </summary>
        /// <param name="reader">ディクショナリ読み込み</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            // Reads after the base class, in the same order that Write uses, so the stream lines
            // up.
            this.zoneSetting.Read(reader);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 書き込み処理
        /// </summary>
        /// <param name="writer">ディクショナリ書き込み</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.zoneSetting.Write(writer);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定した名前の値をバインドするために使用します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            return base.GetParameter(name, ref value);
        }

        /// <summary>
        /// 指定した名前の値を設定するために使用します。
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            return base.SetParameter(name, value);
        }

        /// <summary>
        /// 属性表を作成する。
        /// </summary>
        public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Adding pushes the setting and refreshes sort IDs without raising redraw flags;
            // restore does the same and also raises them.
            ValleLia.Tools.ZoneSetting temp = this.zoneSetting;
            base.Database.ZoneSetting.Copy(temp);
            base.Database.UpdateZoneSettingWithExternal();
            base.Database.UpdateDrawingZonesSortID();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性表を解除する。
        /// </summary>
        public override void RemoveToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            // Removal clears the database copy and then refreshes the dependent data from the
            // empty setting.
            base.Database.ZoneSetting.Clear();
            base.Database.UpdateZoneSettingWithExternal();
            base.Database.UpdateDrawingZonesSortID();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 属性表を復活する。
        /// </summary>
        public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
        {
            ValleLia.Tools.ZoneSetting temp = this.zoneSetting;
            base.Database.ZoneSetting.Copy(temp);
            base.Database.UpdateZoneSettingWithExternal();
            base.Database.UpdateDrawingZonesSortID();
            base.Database.SetUpdateDrawEntity();
            base.Database.SetUpdateShadingEntity();
            GC.KeepAlive(this);
        }
	}
}
