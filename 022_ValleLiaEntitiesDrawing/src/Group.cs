/*
 * Defines a drawing group entity that stores no data of its own: cloning, copying, reading,
 * writing, parameters and properties all go to SystemEntity, and it adds only a type tag and a
 * member count.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.Drawing{

	[Serializable]
	public class Group : SystemEntity{

		public Group()
		{
		}

		public int EntityCount{
			get{
				// The count comes from a fresh search on every read; nothing is cached.
				var count = this.FindEntities(new FindEntitiesByGroupID(this.ID)).Count;
				// KeepAlive keeps this instance reachable until the search has returned.
				GC.KeepAlive(this);
				return count;
			}
		}

		public override string EntityType{
			get{
				return "Drawing.Group.Group";
			}
		}

		public override DbEntity Clone(){
			// Clone makes an empty Group and fills it through Copy, so the copy keeps the Group
			// type.
			var clone = new Group();
			clone.Copy(this);
			return clone;
		}

		public override void Copy(DbEntity sourceEntity){
			base.Copy(sourceEntity);
		}

		public override void Read(DictionaryReader reader){
			base.Read(reader);
		}

		public override void Write(DictionaryWriter writer){
			base.Write(writer);
		}

		public override bool GetParameter(string name, ref string value){
			return base.GetParameter(name, ref value);
		}

		public override bool SetParameter(string name, string value){
			return base.SetParameter(name, value);
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg){
			return base.GetPropertyIDs(arg);
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID){
			return base.GetPropertyState(propertyID);
		}
	}
}
