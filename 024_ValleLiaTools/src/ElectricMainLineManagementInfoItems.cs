/*
 * Holds electric main line management data as a tree: a main line item, named by a board ID and a
 * main line ID, owns an ordered list of branch items, and each branch owns an ordered list of
 * route items. Both lists are exposed only as ReadOnlyCollection views over the same list, so
 * edits go through AddBranch, InsertBranch, AddRoute, InsertRoute and the Remove methods and show
 * in the views at once. Branch items also act as IVirtualElectricWire and
 * IEditableVirtualElectricWire by forwarding to their own route methods. Copy and Clone copy
 * fields and clone every child, Equals compares fields and then children in order, and Read and
 * Write flatten the tree into dictionary keys under the caller's key prefix.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValleLia.Tools
{
	/// <summary>
	/// 電気主線管理情報の枝アイテムを提供します。
	/// </summary>
	public sealed class ElectricMainLineManagementInfoBranchItem : IVirtualElectricWire, IEditableVirtualElectricWire, IEquatable<ElectricMainLineManagementInfoBranchItem>
	{
		#region Fields

		/// <summary>
		/// Zero counts as unset for IsEmptyForCombineBoardRow.
		/// </summary>
		private uint layerID;

		/// <summary>
		/// Backs both Number and PreviewText.
		/// </summary>
		private string number;
		private string material;
		private string size;
		private string pipe;

		/// <summary>
		/// The start and end each have an external ID and an entity ID, which the EntityKey
		/// properties pair up; IsEmptyForCombineBoardRow looks only at the two entity IDs.
		/// </summary>
		private uint startExternalID;
		private uint startEntityID;
		private uint endExternalID;
		private uint endEntityID;

		/// <summary>
		/// Null means no point is set; Read and Write store these through the Nullable helpers
		/// rather than as plain points.
		/// </summary>
		private Point? startPoint;
		private Point? endPoint;

		private string extraLengthExpression;
		private string remark;
		/// <summary>
		/// Backs both Color and PreviewColor.
		/// </summary>
		private short color;

		/// <summary>
		/// This item owns the route list. readOnlyRoutes wraps this same list, is made once in the
		/// constructor and is never replaced, so Copy, CopyRoutes and Read refill the list in
		/// place.
		/// </summary>
		private List<ElectricMainLineManagementInfoRouteItem> routes;
		private ReadOnlyCollection<ElectricMainLineManagementInfoRouteItem>? readOnlyRoutes;
		#endregion

		#region Internals
		/// <summary>
		/// Internal, so code outside this assembly gets a branch from Create, Clone, or a main line
		/// item's AddBranch and InsertBranch.
		/// </summary>
		internal ElectricMainLineManagementInfoBranchItem()
		{
			this.routes = new List<ElectricMainLineManagementInfoRouteItem>();
			this.readOnlyRoutes = new ReadOnlyCollection<ElectricMainLineManagementInfoRouteItem>(this.routes);
		}

		#endregion
		#region Properties

		/// <summary>
		/// 図層IDを取得または設定します。
		/// </summary>
		public uint LayerID
		{
			get => this.layerID;
			set => this.layerID = value;
		}

		/// <summary>
		/// 番号を取得または設定します。
		/// </summary>
		public string? PreviewText
		{
			get => this.number;
			// The ! only silences the nullable warning; a null value is stored as it is.
			set => this.number = value!;
		}

		/// <summary>
		/// 材料を取得または設定します。
		/// </summary>
		public string? Material
		{
			get => this.material;
			set => this.material = value!;
		}

		/// <summary>
		/// サイズを取得または設定します。
		/// </summary>
		public string? Size
		{
			get => this.size;
			set => this.size = value!;
		}

		/// <summary>
		/// 配管を取得または設定します。
		/// </summary>
		public string? Pipe
		{
			get => this.pipe;
			set => this.pipe = value!;
		}

		/// <summary>
		/// 工事検索情報IDを取得します。
		/// </summary>
		public uint ConstructionID
		{
			// Gives the first nonzero ConstructionID in route order, or 0 when there are no routes
			// or every route has 0. Example: routes holding 0, 7 and 3 give 7.
			get
			{
				{
					var count = this.routes.Count;
					for (var i = 0; i < count; i++)
					{
						var route = this.routes[i];
						if (0u < route.ConstructionID)
						{
							var result = route.ConstructionID;
							// GC.KeepAlive(this) only keeps this instance reachable up to this
							// point and does not change the result.
							GC.KeepAlive(this);
							return result;
						}
					}
				}
				GC.KeepAlive(this);
				return 0u;
			}
		}

		/// <summary>
		/// 始点外部使用者IDを取得または設定します。
		/// </summary>
		public uint StartExternalID
		{
			get => this.startExternalID;
			set => this.startExternalID = value;
		}

		/// <summary>
		/// 始点エンティティIDを取得または設定します。
		/// </summary>
		public uint StartEntityID
		{
			get => this.startEntityID;
			set => this.startEntityID = value;
		}

		/// <summary>
		/// 始点エンティティキーを取得します。
		/// </summary>
		public EntityKey StartEntityKey
		{
			get
			{
				// Built anew on each read from the two start IDs; to change it, set
				// StartExternalID and StartEntityID.
				var result = new EntityKey(this.startExternalID, this.startEntityID);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 終点外部使用者IDを取得または設定します。
		/// </summary>
		public uint EndExternalID
		{
			get => this.endExternalID;
			set => this.endExternalID = value;
		}

		/// <summary>
		/// 終点エンティティIDを取得または設定します。
		/// </summary>
		public uint EndEntityID
		{
			get => this.endEntityID;
			set => this.endEntityID = value;
		}

		/// <summary>
		/// 終点エンティティキーを取得します。
		/// </summary>
		public EntityKey EndEntityKey
		{
			get
			{
				var result = new EntityKey(this.endExternalID, this.endEntityID);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 始点座標を取得または設定します。
		/// </summary>
		public Point? StartPoint
		{
			get => this.startPoint;
			set => this.startPoint = value;
		}

		/// <summary>
		/// 終点座標を取得または設定します。
		/// </summary>
		public Point? EndPoint
		{
			get => this.endPoint;
			set => this.endPoint = value;
		}

		/// <summary>
		/// 余長式を取得または設定します。
		/// </summary>
		public string? ExtraLengthExpression
		{
			get => this.extraLengthExpression;
			set => this.extraLengthExpression = value!;
		}

		/// <summary>
		/// 余長式から余長を計算した値を取得します。
		/// </summary>
		public double ExtraLength
		{
			get
			{
				// Worked out again from the expression on every read and never cached, so a
				// changed expression takes effect at once.
				var result = StringConvert.Calculate(this.ExtraLengthExpression);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 備考を取得または設定します。
		/// </summary>
		public string? Remark
		{
			get => this.remark;
			set => this.remark = value!;
		}

		/// <summary>番号（PreviewText と同じ）</summary>
		public string? Number
		{
			get => this.number;
			set => this.number = value!;
		}

		/// <summary>色（PreviewColor と同じ）</summary>
		public short Color
		{
			get => this.color;
			set => this.color = value;
		}

		/// <summary>
		/// プレビュー色を取得または設定します。
		/// </summary>
		public short PreviewColor
		{
			get => this.color;
			set => this.color = value;
		}

		/// <summary>
		/// 電気主線管理情報の経路アイテム配列を取得します。
		/// </summary>
		public ReadOnlyCollection<ElectricMainLineManagementInfoRouteItem> Routes
		{
			// Never null once the constructor has run, hence the !.
			get => this.readOnlyRoutes!;
		}
		#endregion

		#region IVirtualElectricWire & IEditableVirtualElectricWire Members
		/// <summary>
		/// The explicit interface members below hand out the same route objects as Routes, typed as
		/// interface views.
		/// </summary>
		int IVirtualElectricWire.RouteCount
		{
			get
			{
				var result = this.routes.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		IVirtualElectricWireRoute IVirtualElectricWire.this[int index]
		{
			get
			{
				// An index outside 0 to RouteCount - 1 throws ArgumentOutOfRangeException from the
				// list.
				var result = this.routes[index];
				GC.KeepAlive(this);
				return result;
			}
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.this[int index]
		{
			get
			{
				var result = this.routes[index];
				GC.KeepAlive(this);
				return result;
			}
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, Point s, Point e)
		{
			return this.AddRoute(constructionID, s, e);
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, EntityKey entityKey)
		{
			var result = this.AddRoute(constructionID, entityKey.ExternalID, entityKey.EntityID);
			GC.KeepAlive(this);
			return result;
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, uint externalID, uint entityID)
		{
			return this.AddRoute(constructionID, externalID, entityID);
		}

		/// <summary>
		/// Same effect as the public AddRoute(uint): an empty route is appended with only its
		/// ConstructionID set.
		/// </summary>
		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID)
		{
			var result = this.AddRoute();
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			return result;
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute()
		{
			return this.AddRoute();
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, Point s, Point e)
		{
			return this.InsertRoute(index, constructionID, s, e);
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, EntityKey entityKey)
		{
			var result = this.InsertRoute(index, constructionID, entityKey.ExternalID, entityKey.EntityID);
			GC.KeepAlive(this);
			return result;
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, uint externalID, uint entityID)
		{
			return this.InsertRoute(index, constructionID, externalID, entityID);
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID)
		{
			var result = this.InsertRoute(index);
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			return result;
		}

		IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index)
		{
			return this.InsertRoute(index);
		}

		/// <summary>
		/// Makes a full copy through Copy, so the clone's routes come from each route's Clone
		/// rather than being the same references.
		/// </summary>
		IVirtualElectricWire IVirtualElectricWire.Clone()
		{
			var result = new ElectricMainLineManagementInfoBranchItem();
			result.Copy(this);
			return result;
		}

		IEditableVirtualElectricWire IEditableVirtualElectricWire.Clone()
		{
			var result = new ElectricMainLineManagementInfoBranchItem();
			result.Copy(this);
			return result;
		}
		#endregion

		#region Routes Modifing
		/// <summary>
		/// 経路を追加します。
		/// </summary>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="s">経路始点</param>
		/// <param name="e">経路終点</param>
		public ElectricMainLineManagementInfoRouteItem AddRoute(uint constructionID, Point s, Point e)
		{
			// Builds on AddRoute(), so the route goes at the end. The returned route is the one
			// now held in the list, so later changes to it show through Routes.
			var result = this.AddRoute();
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			result.StartPoint = s;
			result.EndPoint = e;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路を追加します。
		/// </summary>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="entityKey">配管・線ケーブルのエンティティキー</param>
		public ElectricMainLineManagementInfoRouteItem AddRoute(uint constructionID, EntityKey entityKey)
		{
			var result = this.AddRoute(constructionID, entityKey.ExternalID, entityKey.EntityID);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路を追加します。
		/// </summary>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="externalID">配管・線ケーブルの外部使用者ID</param>
		/// <param name="entityID">配管・線ケーブルのエンティティID</param>
		public ElectricMainLineManagementInfoRouteItem AddRoute(uint constructionID, uint externalID, uint entityID)
		{
			// Sets the route's ExternalID and EntityID instead of points; the overload that takes
			// an EntityKey splits the key into these two.
			var result = this.AddRoute();
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			result.ExternalID = externalID;
			result.EntityID = entityID;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路を追加します。
		/// </summary>
		/// <param name="constructionID">工事検索情報ID</param>
		public ElectricMainLineManagementInfoRouteItem AddRoute(uint constructionID)
		{
			var result = this.AddRoute();
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路を追加します。
		/// </summary>
		public ElectricMainLineManagementInfoRouteItem AddRoute()
		{
			// Every AddRoute overload ends here: a new empty route is appended and returned.
			var result = new ElectricMainLineManagementInfoRouteItem();
			this.routes.Add(result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列にアイテムを挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="s">経路始点</param>
		/// <param name="e">経路終点</param>
		public ElectricMainLineManagementInfoRouteItem InsertRoute(int index, uint constructionID, Point s, Point e)
		{
			// Builds on InsertRoute(index), so the same index rules apply before any value is set.
			var result = this.InsertRoute(index);
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			result.StartPoint = s;
			result.EndPoint = e;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列にアイテムを挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="entityKey">配管・線ケーブルのエンティティキー</param>
		public ElectricMainLineManagementInfoRouteItem InsertRoute(int index, uint constructionID, EntityKey entityKey)
		{
			var result = this.InsertRoute(index, constructionID, entityKey.ExternalID, entityKey.EntityID);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列にアイテムを挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="constructionID">工事検索情報ID</param>
		/// <param name="externalID">配管・線ケーブルの外部使用者ID</param>
		/// <param name="entityID">配管・線ケーブルのエンティティID</param>
		public ElectricMainLineManagementInfoRouteItem InsertRoute(int index, uint constructionID, uint externalID, uint entityID)
		{
			var result = this.InsertRoute(index);
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			result.ExternalID = externalID;
			result.EntityID = entityID;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列にアイテムを挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="constructionID">工事検索情報ID</param>
		public ElectricMainLineManagementInfoRouteItem InsertRoute(int index, uint constructionID)
		{
			var result = this.InsertRoute(index);
			result.ConstructionID = constructionID;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列にアイテムを挿入します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		public ElectricMainLineManagementInfoRouteItem InsertRoute(int index)
		{
			// Index may equal the route count to append. An index below 0 or above the count makes
			// List.Insert throw ArgumentOutOfRangeException, and no route is added.
			var result = new ElectricMainLineManagementInfoRouteItem();
			this.routes.Insert(index, result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 経路配列内のアイテムを入れ替えます。
		/// </summary>
		/// <param name="index1">入れ替え位置1</param>
		/// <param name="index2">入れ替え位置2</param>
		public void SwapRoute(int index1, int index2)
		{
			// Neither index is checked here; an index out of range throws from the list indexer
			// before anything is stored, so nothing is swapped. Equal indexes leave the order
			// unchanged.
			var temp = this.routes[index1];
			this.routes[index1] = this.routes[index2];
			this.routes[index2] = temp;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定位置の経路アイテムを削除します。 
		/// </summary>
		/// <param name="index">削除対象位置</param>
		public void RemoveRoute(int index)
		{
			// An index out of range throws from the list, unlike RemoveBranch on the main line
			// item, which returns false.
			this.routes.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// すべての経路を削除します。
		/// </summary>
		public void ClearRoutes()
		{
			this.routes.Clear();
			GC.KeepAlive(this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// 電気主線管理情報を結合する際、
		/// 電気主線の枝要素が空かどうかを判定します。
		/// </summary>
		/// <param name="isIgnoreStartEntityID">
		/// 始点エンティティIDを無視する場合は true、
		/// そうでない場合は false を指定してください。
		/// </param>
		public bool IsEmptyForCombineBoardRow(bool isIgnoreStartEntityID)
		{
			// Every field must hold its empty value: zero layer, entity IDs and color, null or
			// empty strings, and null points. The external IDs are not checked, and
			// isIgnoreStartEntityID skips only the start entity ID check.
			if (!(this.layerID == 0u))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(this.number))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(this.material))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(this.size))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(this.pipe))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!isIgnoreStartEntityID && !(this.startEntityID == 0u))
			{
				return false;
			}
			if (!(this.endEntityID == 0u))
			{
				return false;
			}
			if (this.startPoint != null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.endPoint != null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(this.extraLengthExpression))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(this.remark))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.color != 0)
			{
				return false;
			}
			// Any route makes the branch non-empty, with one exception when the start entity ID is
			// ignored. In that case a single route counts as empty if its entity key is empty and
			// it has neither point, whatever its ConstructionID. Example: one route holding only
			// ConstructionID 5 gives true with isIgnoreStartEntityID and false without it.
			if (0 != this.routes.Count)
			{
				if (isIgnoreStartEntityID)
				{
					if (1 == this.routes.Count)
					{
						var route = this.routes[0];
						if (route.EntityKey.IsEmpty &&
							route.StartPoint is null &&
							route.EndPoint is null)
						{
							return true;
						}
						GC.KeepAlive(this);
						return false;
					}
				}
				return false;
			}
			return true;
		}
		#endregion

		#region ICopyable Members
		/// <summary>
		/// コピーして、このインスタンスを初期化します。
		/// </summary>
		public void Copy(ElectricMainLineManagementInfoBranchItem source)
		{
			// Strings are immutable and the points are nullable value types, so none of the fields
			// copied here can be changed through the other item. Routes are rebuilt through
			// CopyRoutes.
			this.layerID = source.layerID;
			this.number = source.number;
			this.material = source.material;
			this.size = source.size;
			this.pipe = source.pipe;
			this.startExternalID = source.startExternalID;
			this.startEntityID = source.startEntityID;
			this.endExternalID = source.endExternalID;
			this.endEntityID = source.endEntityID;
			this.startPoint = source.startPoint;
			this.endPoint = source.endPoint;
			this.extraLengthExpression = source.extraLengthExpression;
			this.remark = source.remark;
			this.color = source.color;
			this.CopyRoutes(source);
		}

		/// <summary>
		/// コピーして、経路情報だけを初期化します。
		/// </summary>
		/// <param name="source">経路情報</param>
		public void CopyRoutes(ElectricMainLineManagementInfoBranchItem source)
		{
			// The list is cleared and refilled in place so readOnlyRoutes keeps wrapping it, and
			// its Capacity only grows. Each route is added through its Clone rather than by
			// reference.
			this.routes.Clear();
			this.routes.Capacity = System.Math.Max(source.routes.Count, this.routes.Capacity);
			foreach (var route in source.routes)
			{
				this.routes.Add(route.Clone());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 複製します。
		/// </summary>
		public ElectricMainLineManagementInfoBranchItem Clone()
		{
			var result = new ElectricMainLineManagementInfoBranchItem();
			result.Copy(this);
			return result;
		}

		/// <summary>
		/// 生成します。
		/// </summary>
		public static ElectricMainLineManagementInfoBranchItem Create()
		{
			// The public way to build a new, empty branch that belongs to no main line.
			var result = new ElectricMainLineManagementInfoBranchItem();
			return result;
		}
		#endregion

		#region IEquatable Members

		/// <summary>
		/// 比較します。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool Equals(IEditableVirtualElectricWire other)
		{
			// A wire of any other type becomes null through as, so the result is false.
			return this.Equals(other as ElectricMainLineManagementInfoBranchItem);
		}

		/// <summary>
		/// 比較します。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool Equals(IVirtualElectricWire other)
		{
			return this.Equals(other as ElectricMainLineManagementInfoBranchItem);
		}

		/// <summary>
		/// 比較します。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool Equals(ElectricMainLineManagementInfoBranchItem other)
		{
			// Compares fields in the order listed and stops at the first difference. Strings
			// compare by value; two null points are equal, while a null point and a set point are
			// not. Routes are compared last, position by position.
			if (other is null)
			{
				return false;
			}
			if (this.layerID != other.layerID)
			{
				return false;
			}
			if (this.number != other.number)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.material != other.material)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.size != other.size)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.pipe != other.pipe)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.startExternalID != other.startExternalID)
			{
				return false;
			}
			if (this.startEntityID != other.startEntityID)
			{
				return false;
			}
			if (this.endExternalID != other.endExternalID)
			{
				return false;
			}
			if (this.endEntityID != other.endEntityID)
			{
				return false;
			}
			if (!System.Nullable.Equals(this.startPoint, other.startPoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!System.Nullable.Equals(this.endPoint, other.endPoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.extraLengthExpression != other.extraLengthExpression)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.remark != other.remark)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.color != other.color)
			{
				return false;
			}
			return this.EqualsRoutes(other);
		}

		/// <summary>
		/// 比較します。
		/// </summary>
		/// <param name="obj">比較対象</param>
		public sealed override bool Equals(object? obj)
		{
			return this.Equals(obj as ElectricMainLineManagementInfoBranchItem);
		}

		/// <summary>
		/// 経路情報の比較を行います。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool EqualsRoutes(IEditableVirtualElectricWire other)
		{
			// Compares only the route lists: the counts must match and each pair must be equal by
			// position, so the same routes in another order are not equal.
			return this.EqualsRoutes(other as ElectricMainLineManagementInfoBranchItem);
		}

		/// <summary>
		/// 経路情報の比較を行います。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool EqualsRoutes(IVirtualElectricWire other)
		{
			return this.EqualsRoutes(other as ElectricMainLineManagementInfoBranchItem);
		}

		/// <summary>
		/// 経路情報の比較を行います。
		/// </summary>
		/// <param name="other">比較対象</param>
		public bool EqualsRoutes(ElectricMainLineManagementInfoBranchItem other)
		{
			// A null or non-branch argument gives false.
			if (other is null)
			{
				return false;
			}
			var count = other.routes.Count;
			if (this.routes.Count != count)
			{
				GC.KeepAlive(this);
				return false;
			}

			for (var i = 0; i < this.routes.Count; i++)
			{
				if (!this.routes[i].Equals(other.routes[i]))
				{
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		#endregion

		#region IDictionaryReadable & IDictionaryWritable Members

		/// <summary>
		/// 辞書から読み込みます。
		/// </summary>
		/// <param name="reader">辞書読み込み機構</param>
		/// <param name="key">キー</param>
		public void Read(DictionaryReader reader, string key)
		{
			// Each key is the caller's prefix plus a fixed name and must match Write; the start
			// and end IDs use the short names StartEx, Start, EndEx and End. Example: prefix
			// M.Branch.0. gives M.Branch.0.LayerID, with routes under M.Branch.0.Route.0.
			reader.ReadUInt32(key + "LayerID", ref this.layerID);
			reader.ReadString(key + "Number", ref this.number);
			reader.ReadString(key + "Material", ref this.material);
			reader.ReadString(key + "Size", ref this.size);
			reader.ReadString(key + "Pipe", ref this.pipe);
			reader.ReadUInt32(key + "StartEx", ref this.startExternalID);
			reader.ReadUInt32(key + "Start", ref this.startEntityID);
			reader.ReadUInt32(key + "EndEx", ref this.endExternalID);
			reader.ReadUInt32(key + "End", ref this.endEntityID);
			this.startPoint = ValleLia.Tools.Nullable.ReadPoint(reader, key + "S");
			this.endPoint = ValleLia.Tools.Nullable.ReadPoint(reader, key + "E");
			reader.ReadString(key + "ExtraLength", ref this.extraLengthExpression);
			reader.ReadString(key + "Remark", ref this.remark);
			reader.ReadInt16(key + "Color", ref this.color);
			var count = 0;
			// The route count is read first, and the list is then refilled in place so
			// readOnlyRoutes stays valid.
			reader.ReadInt32(key + "Route.Count", ref count);
			this.routes.Clear();
			this.routes.Capacity = System.Math.Max(count, this.routes.Capacity);
			for (var i = 0; i < count; i++)
			{
				var route = new ElectricMainLineManagementInfoRouteItem();
				route.Read(reader, key + "Route." + i + ".");
				this.routes.Add(route);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 辞書へ書き込みます。
		/// </summary>
		/// <param name="writer">辞書書き込み機構</param>
		/// <param name="key">キー</param>
		public void Write(DictionaryWriter writer, string key)
		{
			// Writes the same keys as Read, with the route count before the routes.
			writer.WriteUInt32(key + "LayerID", this.layerID);
			writer.WriteString(key + "Number", this.number);
			writer.WriteString(key + "Material", this.material);
			writer.WriteString(key + "Size", this.size);
			writer.WriteString(key + "Pipe", this.pipe);
			writer.WriteUInt32(key + "StartEx", this.startExternalID);
			writer.WriteUInt32(key + "Start", this.startEntityID);
			writer.WriteUInt32(key + "EndEx", this.endExternalID);
			writer.WriteUInt32(key + "End", this.endEntityID);
			ValleLia.Tools.Nullable.WritePoint(writer, key + "S", this.startPoint);
			ValleLia.Tools.Nullable.WritePoint(writer, key + "E", this.endPoint);
			writer.WriteString(key + "ExtraLength", this.extraLengthExpression);
			writer.WriteString(key + "Remark", this.remark);
			writer.WriteInt16(key + "Color", this.color);
			writer.WriteInt32(key + "Route.Count", this.routes.Count);
			for (var i = 0; i < this.routes.Count; i++)
			{
				this.routes[i].Write(writer, key + "Route." + i + ".");
			}
			GC.KeepAlive(this);
		}
		#endregion
	}

	/// <summary>
	/// 電気主線管理情報の主線アイテムを提供します。
	/// </summary>
	public sealed class ElectricMainLineManagementInfoMainLineItem : IEquatable<ElectricMainLineManagementInfoMainLineItem>
	{
		#region Fields

		/// <summary>
		/// Set by the constructor and otherwise changed only by Copy and Read; neither has a
		/// setter.
		/// </summary>
		private uint boardID;
		private uint mainLineID;

		/// <summary>
		/// This item owns the branch list. readOnlyBranches wraps this same list and is never
		/// replaced, so every change is made in place.
		/// </summary>
		private List<ElectricMainLineManagementInfoBranchItem> branches;
		private ReadOnlyCollection<ElectricMainLineManagementInfoBranchItem>? readOnlyBranches;
		#endregion

		#region Internals
		/// <summary>
		/// Internal, so code outside this assembly cannot build a main line item directly.
		/// </summary>
		internal ElectricMainLineManagementInfoMainLineItem(
			uint boardID,
			uint mainLineID)
		{
			this.branches = new List<ElectricMainLineManagementInfoBranchItem>();
			this.readOnlyBranches = new ReadOnlyCollection<ElectricMainLineManagementInfoBranchItem>(this.branches);
			this.boardID = boardID;
			this.mainLineID = mainLineID;
		}
		#endregion

		#region IReadOnly Properties

		/// <summary>
		/// 盤IDを取得します。
		/// </summary>
		public uint BoardID => this.boardID;

		/// <summary>
		/// 主線IDを取得します。
		/// </summary>
		public uint MainLineID => this.mainLineID;

		/// <summary>
		/// 枝情報配列を取得します。
		/// </summary>
		public ReadOnlyCollection<ElectricMainLineManagementInfoBranchItem> Branches => this.readOnlyBranches!;
		#endregion

		#region Branches Modifing
		/// <summary>
		/// 枝を追加します。
		/// </summary>
		public ElectricMainLineManagementInfoBranchItem AddBranch()
		{
			// The new branch is empty and appended. The returned object is the one held in the
			// list, so filling it in fills this main line.
			var result = new ElectricMainLineManagementInfoBranchItem();
			this.branches.Add(result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 枝配列にアイテムを追加します。
		/// </summary>
		/// <param name="index">挿入位置</param>
		public ElectricMainLineManagementInfoBranchItem InsertBranch(int index)
		{
			// Index may equal the branch count to append; any other index out of range throws from
			// List.Insert.
			var result = new ElectricMainLineManagementInfoBranchItem();
			this.branches.Insert(index, result);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		///情報を削除します。 
		/// </summary>
		/// <param name="index">削除対象位置</param>
		public bool RemoveBranch(int index)
		{
			// An index outside the list returns false instead of throwing.
			if (0 <= index && index < this.branches.Count)
			{
				this.branches.RemoveAt(index);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 枝情報の配列を削除します。 
		/// </summary>
		/// <param name="startIndex">削除開始位置</param>
		/// <param name="count">削除個数</param>
		public bool RemoveBranches(int startIndex, int count)
		{
			// Removes only when the whole range lies inside the list; otherwise nothing is removed
			// and false is returned. Example: with 5 branches, start 3 and count 2 removes two,
			// while count 3 reaches 6 and is refused.
			if (0 <= startIndex && startIndex < this.branches.Count)
			{
				if (count <= 0)
				{
					return false;
				}
				if (startIndex + count > this.branches.Count)
				{
					GC.KeepAlive(this);
					return false;
				}
				this.branches.RemoveRange(startIndex, count);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 枝情報の配列を削除します。 
		/// </summary>
		/// <param name="startIndex">削除開始位置</param>
		public bool RemoveBranches(int startIndex)
		{
			// Removes everything from startIndex to the end. Example: with 5 branches, start 2
			// removes 3 of them.
			if (0 <= startIndex && startIndex < this.branches.Count)
			{
				var count = this.branches.Count - startIndex;
				this.branches.RemoveRange(startIndex, count);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// すべての枝情報を削除します。
		/// </summary>
		public void ClearBranches()
		{
			this.branches.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 電気主線管理情報を結合する際、
		/// 枝要素が空かどうかを判定します。
		/// </summary>
		/// <param name="index">枝情報の配列位置</param>
		/// <param name="isIgnoreStartEntityID">
		/// 始点エンティティIDを無視する場合は true、
		/// そうでない場合は false を指定してください。
		/// </param>
		public bool IsEmptyBranchForCombineBoardRow(int index, bool isIgnoreStartEntityID)
		{
			// An index outside the list counts as an empty branch, so a missing row is reported
			// the same way as an empty one.
			if(0 <= index && index < this.branches.Count)
			{
				var result = this.branches[index].IsEmptyForCombineBoardRow(isIgnoreStartEntityID);
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return true;
		}
		#endregion

		#region ICopyable Members
		/// <summary>
		/// 複製します。
		/// </summary>
		/// <param name="source">複製元の主線アイテム</param>
		public void Copy(ElectricMainLineManagementInfoMainLineItem source)
		{
			// Copies both IDs and refills the branch list in place with a Clone of each source
			// branch, which in turn clones its routes.
			this.boardID = source.boardID;
			this.mainLineID = source.mainLineID;
			this.branches.Clear();
			this.branches.Capacity = System.Math.Max(source.branches.Count, this.branches.Capacity);
			foreach (var branch in source.branches)
			{
				this.branches.Add(branch.Clone());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 現在のオブジェクトのコピーである新しいオブジェクトを作成します。 
		/// </summary>
		public ElectricMainLineManagementInfoMainLineItem Clone()
		{
			// Copy overwrites both IDs right away.
			var result = new ElectricMainLineManagementInfoMainLineItem(0u, 0u);
			result.Copy(this);
			return result;
		}
		#endregion


		#region IEquatable Members
		/// <summary>
		/// 比較を行います。
		/// </summary>
		/// <param name="other">比較オブジェクト</param>
		public bool Equals(ElectricMainLineManagementInfoMainLineItem other)
		{
			if (other is null)
			{
				return false;
			}
			// Equal only when both IDs match and the branches are equal pair by pair in the same
			// order.
			if (this.boardID != other.boardID)
			{
				return false;
			}
			if (this.mainLineID != other.mainLineID)
			{
				return false;
			}
			var count = other.branches.Count;
			if (this.branches.Count != count)
			{
				GC.KeepAlive(this);
				return false;
			}
			for (var i = 0; i < this.branches.Count; i++)
			{
				if (!this.branches[i].Equals(other.branches[i]))
				{
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 比較を行います。
		/// </summary>
		/// <param name="obj">比較オブジェクト</param>
		public sealed override bool Equals(object? obj)
		{
			return this.Equals(obj as ElectricMainLineManagementInfoMainLineItem);
		}
		#endregion


		#region IDicrionaryReadable & IDictionaryWritable
		/// <summary>
		/// 辞書から読み込みます。
		/// </summary>
		/// <param name="reader">辞書読み込み機構</param>
		/// <param name="key">キー</param>
		public void Read(DictionaryReader reader, string key)
		{
			// Keys are the prefix plus BoardID, MainLineID and Branch.Count, then each branch
			// under Branch.i., and they must stay in step with Write. The list is refilled in
			// place so readOnlyBranches stays valid.
			reader.ReadUInt32(key + "BoardID", ref this.boardID);
			reader.ReadUInt32(key + "MainLineID", ref this.mainLineID);
			var count = 0;
			reader.ReadInt32(key + "Branch.Count", ref count);
			this.branches.Clear();
			this.branches.Capacity = System.Math.Max(count, this.branches.Capacity);
			for (var i = 0; i < count; i++)
			{
				var branch = new ElectricMainLineManagementInfoBranchItem();
				branch.Read(reader, key + "Branch." + i + ".");
				this.branches.Add(branch);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 辞書に書き込みます。
		/// </summary>
		/// <param name="writer">辞書書き込み機構</param>
		/// <param name="key">キー</param>
		public void Write(DictionaryWriter writer, string key)
		{
			// Writes the same keys as Read, with the branch count before the branches.
			writer.WriteUInt32(key + "BoardID", this.boardID);
			writer.WriteUInt32(key + "MainLineID", this.mainLineID);
			writer.WriteInt32(key + "Branch.Count", this.branches.Count);
			for (var i = 0; i < this.branches.Count; i++)
			{
				this.branches[i].Write(writer, key + "Branch." + i + ".");
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
