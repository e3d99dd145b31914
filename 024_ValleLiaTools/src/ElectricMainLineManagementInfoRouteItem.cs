/*
 * Holds one routing entry for a power-input wire: three uint identifiers, where 0 means not set,
 * and an optional start point and end point. Copy is the one place that moves all five fields, and
 * each of the three Clone methods builds a new instance and fills it through Copy. Equality
 * compares the same five fields. Read and Write store them through a dictionary reader and writer
 * under names built from a prefix that the caller supplies.
 */
using ValleLia.Math;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
	///<summary>電線管理情報の 電源入力配線のルーティング情報項目を表現します。</summary>
	public sealed class ElectricMainLineManagementInfoRouteItem : IVirtualElectricWireRoute, IEditableVirtualElectricWireRoute, IEquatable<ElectricMainLineManagementInfoRouteItem>
	{
		/// <summary>
		/// The constructor is internal, so code outside the assembly cannot call new; it gets fresh
		/// entries from Clone or from code inside the assembly.
		/// </summary>
		internal ElectricMainLineManagementInfoRouteItem() { }
		private uint constructionID;
		/// <summary>構成単位回路を取得または設定します。</summary>
		///<remarks>値が 0 の場合はその設定がないとみなします。</remarks>
		public uint ConstructionID
		{
			get { return constructionID; }
			set { constructionID = value; }
		}
		private uint externalID;
		/// <summary>構成単位回路に紐づく配管番号を取得または設定します。</summary>
		///<remarks>値が 0 の場合はその設定がないとみなします。</remarks>
		public uint ExternalID
		{
			get { return externalID; }
			set { externalID = value; }
		}
		private uint entityID;
		/// <summary>構成単位回路に紐づく配管番号ごとの個別ID」を取得または設定します。</summary>
		///<remarks>値が 0 の場合はその設定がないとみなします。</remarks>
		public uint EntityID
		{
			get { return entityID; }
			set { entityID = value; }
		}
		/// <summary>構成単位回路から得られたエンティティキーを取得します。</summary>
		///<remarks>値が次に等しい場合はその設定がないとみなします。 ValleLia.Tools.EntityKey.External = 0, ValleLia.Tools.EntityKey.Entity = 0</remarks>
		public EntityKey EntityKey { get { var k = new EntityKey(externalID, entityID); GC.KeepAlive(this); return k; } }
		private Point? startPoint;
		/// <summary>始点を取得または設定します。</summary>
		public Point? StartPoint
		{
			get { return startPoint; }
			set { startPoint = value; }
		}
		private Point? endPoint;
		/// <summary>終点を取得または設定します。</summary>
		public Point? EndPoint
		{
			get { return endPoint; }
			set { endPoint = value; }
		}
		/// <summary>指定されたインスタンスの値を母体にこのインスタンスの値を初期化します。</summary>
		public void Copy(ElectricMainLineManagementInfoRouteItem source)
		{
			// Copies all five fields by assignment, and a null source throws
			// NullReferenceException at the first field access. A field added to the class has to
			// be handled here, in Equals, and in Read and Write so that all four stay consistent.
			constructionID = source.constructionID;
			externalID = source.externalID;
			entityID = source.entityID;
			startPoint = source.startPoint;
			endPoint = source.endPoint;
		}
		/// <summary>このオブジェクトのクローンを作ります。</summary>
		public ElectricMainLineManagementInfoRouteItem Clone()
		{
			// Both explicit interface Clone methods below repeat these steps, so all three return
			// a separate entry with equal field values.
			ElectricMainLineManagementInfoRouteItem c = new ElectricMainLineManagementInfoRouteItem();
			c.Copy(this);
			return c;
		}
		/// <summary>指定されたインスアタンスと等しいかどうかを判定します。</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(IEditableVirtualElectricWireRoute other) { return Equals(other as ElectricMainLineManagementInfoRouteItem); }
		/// <summary>指定されたインスアタンスと等しいかどうかを判定します。</summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(IVirtualElectricWireRoute other) { return Equals(other as ElectricMainLineManagementInfoRouteItem); }
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(ElectricMainLineManagementInfoRouteItem other)
		{
			// A null argument compares unequal. Because the interface overloads above cast with
			// as, any object of another type also compares unequal. The points are compared with
			// Nullable.Equals, so two missing points are equal and a missing point never equals a
			// present one.
			if (other == null) return false;
			if (constructionID != other.constructionID) { return false; }
			if (externalID != other.externalID) { return false; }
			if (entityID != other.entityID) { return false; }
			if (!System.Nullable.Equals(startPoint, other.startPoint)) { return false; }
			if (!System.Nullable.Equals(endPoint, other.endPoint)) { return false; }
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool Equals(object obj) { return Equals(obj as ElectricMainLineManagementInfoRouteItem); }
		/// <summary>
		/// Looks up each value under the prefix joined to a fixed suffix. For example, key "R1"
		/// reads "R1ConstructionID", "R1ExternalID", "R1EntityID", "R1S" and "R1E", so the prefix
		/// must match the one passed to Write.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadUInt32(key + "ConstructionID", ref constructionID);
			reader.ReadUInt32(key + "ExternalID", ref externalID);
			reader.ReadUInt32(key + "EntityID", ref entityID);
			startPoint = Nullable.ReadPoint(reader, key + "S");
			endPoint = Nullable.ReadPoint(reader, key + "E");
		}
		public void Write(DictionaryWriter writer, string key)
		{
			// Writes under exactly the five names that Read looks up, so a Read with the same key
			// finds the values written here.
			var c = constructionID;
			writer.WriteUInt32(key + "ConstructionID", c);
			var ext = externalID;
			writer.WriteUInt32(key + "ExternalID", ext);
			var ent = entityID;
			writer.WriteUInt32(key + "EntityID", ent);
			Nullable.WritePoint(writer, key + "S", startPoint);
			Nullable.WritePoint(writer, key + "E", endPoint);
		}
		/// <summary>
		/// The explicit implementations let a caller that holds only an interface reference get a
		/// copy typed as that interface.
		/// </summary>
		IVirtualElectricWireRoute IVirtualElectricWireRoute.Clone()
		{
			ElectricMainLineManagementInfoRouteItem c = new ElectricMainLineManagementInfoRouteItem();
			c.Copy(this);
			return c;
		}
		IEditableVirtualElectricWireRoute IEditableVirtualElectricWireRoute.Clone()
		{
			ElectricMainLineManagementInfoRouteItem c = new ElectricMainLineManagementInfoRouteItem();
			c.Copy(this);
			return c;
		}
	}
}
