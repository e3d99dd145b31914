/*
 * Wraps a ValleLia.Tools.ConstructDivisionSetting value as a serializable system entity and
 * mirrors each accepted change into Database.ConstructDivisionSetting. Get returns Clone's result
 * rather than the held instance. Both Set overloads ignore null or equal input; otherwise they
 * call Backup, copy the new value in place and push it to the database. Read and Write run base
 * serialization first and then pass an empty name to the setting. The database add and restore
 * events push the held value again.
 */
using System;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{

    [Serializable]
	public class ConstructDivisionSetting : SystemEntity
    {
		/// <summary>
		/// Assigned only in the constructor and afterwards changed in place through Copy and Read,
		/// so the instance is never replaced.
		/// </summary>
		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;

        public ConstructDivisionSetting()
		{
			constructDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting();
        }

		public ValleLia.Tools.ConstructDivisionSetting Get()
		{
			var v = constructDivisionSetting.Clone();
			GC.KeepAlive(this);
			return v;
		}

		public void Set(ConstructDivisionSetting package)
        {
			// Null or unchanged input returns early, with no Backup call and no database write.
			if (package == null || constructDivisionSetting.Equals(package.constructDivisionSetting))
			{
				GC.KeepAlive(this);
				return;
			}
			// Backup runs before Copy, so it still sees the previous value.
			Backup();
			constructDivisionSetting.Copy(package.constructDivisionSetting);
			var data = constructDivisionSetting;
			Database.ConstructDivisionSetting.Copy(data);
			GC.KeepAlive(this);
		}

		public void Set(ValleLia.Tools.ConstructDivisionSetting package)
		{
			if (package == null || constructDivisionSetting.Equals(package))
			{
				GC.KeepAlive(this);
				return;
			}
			Backup();
			constructDivisionSetting.Copy(package);
			var data = constructDivisionSetting;
			Database.ConstructDivisionSetting.Copy(data);
			GC.KeepAlive(this);
		}

		public override string EntityType => "Facility.ConstructDivisionSetting.ConstructDivisionSetting";


		public override DbEntity Clone()
        {
			var io = new ConstructDivisionSetting();
			io.Copy(this);
			return io;
        }
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            // A source of another entity type contributes only its base state.
            if (sourceEntity is ConstructDivisionSetting item)
            {
				constructDivisionSetting.Copy(item.constructDivisionSetting);
            }
            GC.KeepAlive(this);
        }
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            constructDivisionSetting.Read(reader, "");
            GC.KeepAlive(this);
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            constructDivisionSetting.Write(writer, "");
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Adds no parameters of its own, so the result is whatever the base reports. SetParameter
        /// follows the same pattern.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            bool ret = false;
            if (base.GetParameter(name, ref value))
            {
                ret = true;
            }
            return ret;
        }
        public override bool SetParameter(string name, string value)
        {
            bool ret = false;
            if (base.SetParameter(name, value))
            {
                ret = true;
            }
            return ret;
        }
        public override void AddToDatabaseEvent(DatabaseEventArg arg)
        {
            var data = constructDivisionSetting;
            Database.ConstructDivisionSetting.Copy(data);
			GC.KeepAlive(this);
        }
        /// <summary>
        /// Restore writes the value this entity holds back to the database copy, the same way the
        /// add event does.
        /// </summary>
        public override void RestoreToDatabaseEvent(DatabaseEventArg arg)
        {
            var data = constructDivisionSetting;
            Database.ConstructDivisionSetting.Copy(data);
            GC.KeepAlive(this);
        }
    }
}
