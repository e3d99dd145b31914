using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// One property row of the property panel while it is worked out for the selected entities:
	/// the property, its state and value on the base entity, and whether the row is left out
	/// (Disabled) because not every entity has it. A row merged from a base property keeps each
	/// entity's own property in PropertyInfoPerEntityKey.
	/// </summary>
	public class PropertyDataInfo
	{
		public string PropertyID;
		public PropertyInfo PropertyInfo;
		public DbEntity.PropertyState State;
		public bool Disabled;
		public uint ExternalID;
		/// <summary>The shown value; null where the entities' values differ or cannot be read.</summary>
		public string Value;
		public Dictionary<EntityKey, PropertyInfo> PropertyInfoPerEntityKey;
	}

	/// <summary>
	/// The property rows of the base entity. CheckState and CheckValue compare another selected
	/// entity with the rows; they run for all the other entities at once (Parallel.ForEach), so
	/// they only ever switch a row off or raise it, under a lock.
	/// </summary>
	public class PropertyDataInfos : List<PropertyDataInfo>
	{
		private readonly object sync = new object();

		/// <summary>
		/// Leaves out the rows the entity does not have, or that stand in another drawing; a row
		/// that the entity has modified is shown as modified.
		/// </summary>
		public void CheckState(DbEntity entity)
		{
			foreach (PropertyDataInfo info in this)
			{
				if (info.Disabled || info.PropertyInfoPerEntityKey != null)
					continue;
				DbEntity.PropertyState state = entity.GetPropertyState(info.PropertyID);
				lock (this.sync)
				{
					if (info.ExternalID != entity.ExternalID || state == DbEntity.PropertyState.None)
						info.Disabled = true;
					else if (state == DbEntity.PropertyState.Modified && info.State == DbEntity.PropertyState.DefaultValue)
						info.State = DbEntity.PropertyState.Modified;
				}
			}
		}

		/// <summary>Clears the value of each row where the entity's value differs from the base entity's.</summary>
		public void CheckValue(DbEntity entity)
		{
			foreach (PropertyDataInfo info in this)
			{
				if (info.Disabled || info.PropertyInfo == null || info.Value == null)
					continue;
				PropertyInfo propertyInfo = info.PropertyInfo;
				if (info.PropertyInfoPerEntityKey != null && info.PropertyInfoPerEntityKey.ContainsKey(entity.EntityKey))
					propertyInfo = info.PropertyInfoPerEntityKey[entity.EntityKey];
				string value = "";
				bool read = entity.GetParameter(propertyInfo.ParameterName, ref value);
				if (!read || value != info.Value)
				{
					lock (this.sync)
					{
						info.Value = null;
					}
				}
			}
		}
	}

	public partial class PropertyCommand
	{
		/// <summary>
		/// The rows of the base entity's properties: the shading properties ("Shading.") for the
		/// shading view, the others otherwise. A property nothing registers is left out.
		/// </summary>
		private PropertyDataInfos CreatePropertyDataInfos(DbEntity entity, bool shadingProperty)
		{
			PropertyDataInfos infos = new PropertyDataInfos();
			foreach (string id in entity.GetPropertyIDs())
			{
				if (id.StartsWith("Shading.") != shadingProperty)
					continue;
				PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos.GetInfo(id);
				if (propertyInfo == null)
					continue;
				PropertyDataInfo info = new PropertyDataInfo();
				info.PropertyID = id;
				info.PropertyInfo = propertyInfo;
				info.State = entity.GetPropertyState(id);
				info.Disabled = info.State == DbEntity.PropertyState.None;
				info.ExternalID = entity.ExternalID;
				infos.Add(info);
			}
			GC.KeepAlive(this);
			return infos;
		}
	}
}
