/*
 * Stores one wire route: a construction ID, an entity given by an external ID and an entity ID,
 * and optional start and end points, with dictionary read and write under a key prefix the caller
 * gives. How the points are stored depends on the reader's or writer's Version. Below the
 * threshold, both points are always written as plain points, with Point.Empty standing for a
 * missing one, and Read turns a pair of empty points back into nulls. At or above it, the Nullable
 * helpers store and restore the nulls themselves. Copy, every Clone and every Equals overload go
 * through the same field-by-field copy and comparison.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// Почти ничего не умеем. Только: указывать путь. Чтение-запись.
	/// </summary>
	[Serializable]
	public sealed class ElectricWireManagementInfoRoute : IVirtualElectricWireRoute, IEditableVirtualElectricWireRoute, IEquatable<ElectricWireManagementInfoRoute>
	{
		uint constructionID;
		public uint ConstructionID
		{
			get
			{
				return constructionID;
			}
			set
			{
				constructionID=value;
			}
		}
		uint externalID;
		public uint ExternalID
		{
			get
			{
				return externalID;
			}
			set
			{
				externalID=value;
			}
		}
		uint entityID;
		public uint EntityID
		{
			get
			{
				return entityID;
			}
			set
			{
				entityID=value;
			}
		}
		public EntityKey EntityKey
		{
			get
			{
				// Built anew on each get from externalID and entityID; constructionID is not part
				// of the key.
				EntityKey result=new EntityKey(externalID,entityID);
				GC.KeepAlive(this);
				return result;
			}
		}
		private Point? startPoint;
		public Point? StartPoint
		{
			get
			{
				return this.startPoint;
			}
			set
			{
				this.startPoint=value;
			}
		}
		private Point? endPoint;
		public Point? EndPoint
		{
			get
			{
				return this.endPoint;
			}
			set
			{
				this.endPoint=value;
			}
		}
		/// <summary>
		/// Only code in this assembly can create routes; Clone and the interface Clones use this
		/// constructor and then fill the fields with Copy.
		/// </summary>
		internal ElectricWireManagementInfoRoute()
		{
			
		}
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadUInt32(key+"Constr",ref constructionID);
			reader.ReadUInt32(key+"EntityEx",ref externalID);
			reader.ReadUInt32(key+"Entity",ref entityID);

			this.startPoint=Nullable.ReadPoint(reader, key+"S");
			this.endPoint=Nullable.ReadPoint(reader, key+"E");

			// Nulls are restored only when both points are empty. If only one is, for example an
			// empty start and a set end, both stay as read.
			if(reader.Version<167837696u)
			{
				// older versions stored empty points where no point was set
				if(startPoint!=null && startPoint.Value.IsEmpty() && endPoint!=null && endPoint.Value.IsEmpty())
				{
					startPoint=null;
					endPoint=null;
				}
			}
		}
		public void Write(DictionaryWriter writer, string key)
		{
			uint constructionIDToWrite=this.constructionID;
			writer.WriteUInt32(key+"Constr",constructionIDToWrite);

			uint externalIDToWrite=this.externalID;
			writer.WriteUInt32(key+"EntityEx",externalIDToWrite);

			uint entityIDToWrite=this.entityID;
			writer.WriteUInt32(key+"Entity",entityIDToWrite);

			#region startPoint/endPoint
			// Picks the same layout that Read expects for the same version number, so the old form
			// always writes both keys with a concrete point.
			if(writer.Version<167837696u)
			{
				Point? startPointToWrite=this.startPoint;
				writer.WritePoint(key+"S",startPointToWrite!=null ? startPointToWrite.Value : Point.Empty);
				Point? endPointToWrite=this.endPoint;
				writer.WritePoint(key+"E",endPointToWrite!=null ? endPointToWrite.Value : Point.Empty);
			}
			else
			{
				Nullable.WritePoint(writer,key+"S",this.startPoint);
				Nullable.WritePoint(writer,key+"E",this.endPoint);
			}
			#endregion startPoint/endPoint
		}
		#region Equals
		/// <summary>
		/// All five fields are value types, including Point?, since Nullable needs a struct, so the
		/// copy shares no state with the source.
		/// </summary>
		public void Copy(ElectricWireManagementInfoRoute source)
		{
			this.constructionID=source.constructionID;
			this.externalID=source.externalID;
			this.entityID=source.entityID;
			this.startPoint=source.startPoint;
			this.endPoint=source.endPoint;
		}
		public ElectricWireManagementInfoRoute Clone()
		{
			ElectricWireManagementInfoRoute result=new ElectricWireManagementInfoRoute();
			result.Copy(this);
			return result;
		}
		/// <summary>
		/// Same result as the public Clone, returned through the interface type.
		/// </summary>
		IVirtualElectricWireRoute IVirtualElectricWireRoute.Clone()
		{
			ElectricWireManagementInfoRoute result=new ElectricWireManagementInfoRoute();
			result.Copy(this);
			return result;
		}
		IEditableVirtualElectricWireRoute IEditableVirtualElectricWireRoute.Clone()
		{
			ElectricWireManagementInfoRoute result=new ElectricWireManagementInfoRoute();
			result.Copy(this);
			return result;
		}
		/// <summary>
		/// A route of another implementing type becomes null under the as cast and so compares
		/// unequal.
		/// </summary>
		public bool Equals(IEditableVirtualElectricWireRoute other)
		{
			return this.Equals(other as ElectricWireManagementInfoRoute);
		}
		public bool Equals(IVirtualElectricWireRoute other)
		{
			return this.Equals(other as ElectricWireManagementInfoRoute);
		}
		public bool Equals(ElectricWireManagementInfoRoute other)
		{
			if(other==null)
				return false;
			if(this.constructionID  !=other.constructionID )
				return false;
			if(this.externalID  !=other.externalID )
				return false;
			if(this.entityID  !=other.entityID )
				return false;
			// Two nulls are equal, a null and a value are not, and two values are compared with
			// Point's own Equals.
			if(!System.Nullable.Equals(this.startPoint,other.startPoint))
				return false;
			if(!System.Nullable.Equals(this.endPoint,other.endPoint))
				return false;
			return true;
		}
		/// <summary>
		/// Any object that is not this route type becomes null and yields false.
		/// </summary>
		public sealed override bool Equals(object obj)
		{
			return this.Equals(obj as ElectricWireManagementInfoRoute);
		}
		#endregion Equals
	}
}
