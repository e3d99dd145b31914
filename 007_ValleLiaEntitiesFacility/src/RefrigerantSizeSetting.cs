/*
 * Wraps a tools-level refrigerant size setting in a serializable database entity and keeps the
 * database's own setting in step with it. SetSetting and Convert2024 call Backup, change the
 * private setting, then copy it into Database.RefrigerantSizeSetting. The add and restore events
 * push the same copy.
 */
using ValleLia.Databases;
using ValleLia.Tools;
using System;

namespace ValleLia.Entities.Facility
{
  [Serializable]
  public class RefrigerantSizeSetting : SystemEntity
  {
    /// <summary>
    /// Owned by this entity and never handed out directly, so outside changes have to go through
    /// SetSetting.
    /// </summary>
    private ValleLia.Tools.RefrigerantSizeSetting refrigerantSizeSetting;

    public RefrigerantSizeSetting() => this.refrigerantSizeSetting = new ValleLia.Tools.RefrigerantSizeSetting();

    /// <summary>
    /// Returns a clone, so editing the result does not change this entity or the database.
    /// </summary>
    public ValleLia.Tools.RefrigerantSizeSetting GetSetting()
    {
      ValleLia.Tools.RefrigerantSizeSetting refrigerantSizeSetting = this.refrigerantSizeSetting.Clone();
      GC.KeepAlive((object) this);
      return refrigerantSizeSetting;
    }

    public void SetSetting(ValleLia.Tools.RefrigerantSizeSetting package)
    {
      // A null package, or one equal to the current setting, does nothing: no backup and no
      // database write.
      if (package != null && !this.refrigerantSizeSetting.Equals((object) package))
      {
        // Backup runs while the old values are still in place, before Copy overwrites them.
        this.Backup();
        this.refrigerantSizeSetting.Copy(package);
        this.Database.RefrigerantSizeSetting.Copy(this.refrigerantSizeSetting);
        GC.KeepAlive((object) this);
      }
      else
        GC.KeepAlive((object) this);
    }

    public void Convert2024()
    {
      this.Backup();
      this.refrigerantSizeSetting.Convert2024();
      this.Database.RefrigerantSizeSetting.Copy(this.refrigerantSizeSetting);
      GC.KeepAlive((object) this);
    }

    public override string EntityType
    {
      get => "Facility.RefrigerantSizeSetting.RefrigerantSizeSetting";
    }

    public override bool IsNeedForEntityTreeRecreate => true;

    public override DbEntity Clone()
    {
      RefrigerantSizeSetting refrigerantSizeSetting = new RefrigerantSizeSetting();
      refrigerantSizeSetting.Copy(this);
      return (DbEntity) refrigerantSizeSetting;
    }

    public override void Copy(DbEntity sourceEntity)
    {
      base.Copy(sourceEntity);
      // If the source is another entity type, only the base fields are copied and the setting is
      // unchanged.
      if (sourceEntity is RefrigerantSizeSetting refrigerantSizeSetting)
        this.refrigerantSizeSetting.Copy(refrigerantSizeSetting.refrigerantSizeSetting);
      GC.KeepAlive((object) this);
    }

    public override void Read(DictionaryReader reader)
    {
      base.Read(reader);
      // The setting is read after the base fields, in the same order that Write uses.
      this.refrigerantSizeSetting.Read(reader, "");
      GC.KeepAlive((object) this);
    }

    public override void Write(DictionaryWriter writer)
    {
      base.Write(writer);
      this.refrigerantSizeSetting.Write(writer, "");
      GC.KeepAlive((object) this);
    }

    public override bool GetParameter(string name, ref string value)
    {
      return base.GetParameter(name, ref value);
    }

    public override bool SetParameter(string name, string value)
    {
      return base.SetParameter(name, value);
    }

    /// <summary>
    /// Adding or restoring the entity copies its setting back into the database.
    /// </summary>
    public override void AddToDatabaseEvent(DbEntity.DatabaseEventArg arg)
    {
      this.Database.RefrigerantSizeSetting.Copy(this.refrigerantSizeSetting);
      GC.KeepAlive((object) this);
    }

    public override void RestoreToDatabaseEvent(DbEntity.DatabaseEventArg arg)
    {
      this.Database.RefrigerantSizeSetting.Copy(this.refrigerantSizeSetting);
      GC.KeepAlive((object) this);
    }
  }
}
