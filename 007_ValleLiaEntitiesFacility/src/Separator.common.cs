/*
 * Defines the shared behaviour of a refrigerant pipe separator, which takes one of two forms. When
 * EntityTypeName, or OriginEntityTypeName for unit charts, is "Facility.Separator.Separator2", it
 * is a flexible node. Otherwise it is a fixed junction whose four connectors are placed from the
 * width held in data[0]. Drawing, connector building and property visibility pick between the two
 * forms through IsFlexibleNodeType. Property reads and writes go to the base class first and then
 * map names such as "Pipe_Gas" onto the sizes of connection 1; size writes are copied onto
 * matching connections and then passed to the owning container. The width and the valve joint
 * systematic name and number are saved and loaded with the dictionary reader and writer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// セパレータ
	/// </summary>
	public partial  class Separator
	{
		//=== 共通コード ===
		public override string Appellation
		{
			get
			{
				// The display name is looked up under the same key string that IsJunctionType
				// compares the entity type name against.
				return this.GetPartsIDLanguageTranslateText("Facility.Separator.Separator");
			}
		}

		
		/// <summary>
		/// 描画用プリミティブ取得
		/// </summary>
		/// <param name="drawingSurface">出力先</param>
		/// <returns></returns>
		public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Parts IDs marked for question display get placeholder primitives; every other
			// separator is drawn by the flexible-node routine, which yields null when connection 1
			// or 3 is missing or fewer than three connections exist.
			if (this.PartsID.IsQuestionDispPartsID() == true) {
				GC.KeepAlive(this);
				return GetQuestionPrimitives(drawingSurface);
			}
			return GetPrimitivesFlexibleNode(drawingSurface);
			
		}
		
		/// <summary>
		/// 接続者を新規作成
		/// </summary>
		public override void CreateChainedItem()
		{
			// Flexible nodes use the base connector creation; the junction form builds four fixed
			// connectors around the origin and links them at the end.
			if (this.IsFlexibleNodeType() == true) {
				base.CreateChainedItem();
			} else {
				// Each connector's Length and SingleLength are half the width in data[0]; with the
				// default width 250 both are 125, so connector 1 sits at -X times 125 and faces
				// -X.
				ValleLia.Entities.FacilityItems.ChainedItem item = new ValleLia.Entities.FacilityItems.ChainedItem();
				if (item != null) {
					item.Point.Set(0,0,0);
					item.Length = (double)this.data[0] * 0.5;
					item.SingleLength = (double)this.data[0] * 0.5;
					item.Point -= Point.XVector * item.Length;
					item.Vector = -Point.XVector;
					item.Normal = Point.ZVector;
					item.No = 1;
					item.Size = new FacilityItems.Size();
					item.Size.Category = "冷媒ペア管系";
					item.ConnectEnd = true;
					this.items.Add(item);
					
					
					// Connector 2 mirrors connector 1 on the +X side and faces +X.
					item = new ValleLia.Entities.FacilityItems.ChainedItem();
					if (item != null) {
						item.Point.Set(0,0,0);
						item.Length = (double)this.data[0] * 0.5;
						item.SingleLength = (double)this.data[0] * 0.5;
						item.Point += Point.XVector * item.Length;
						item.Vector = Point.XVector;
						item.Normal = Point.ZVector;
						item.No = 2;
						item.Size = new FacilityItems.Size();
						item.Size.Category = "冷媒ペア管系";
						item.ConnectEnd = true;
						this.items.Add(item);
						
						
						// Connectors 3 and 4 start at the +X point and are shifted sideways along
						// XVector.Vertical() by Length / 2.5 (125 / 2.5 = 50 for width 250),
						// connector 3 to the negative side and connector 4 to the positive side,
						// both facing +X.
						item = new ValleLia.Entities.FacilityItems.ChainedItem();
						if (item != null) {
							item.Point.Set(0,0,0);
							item.Length = (double)this.data[0] * 0.5;
							item.SingleLength = (double)this.data[0] * 0.5;
							item.Point += Point.XVector * item.Length;
							item.Point -= Point.XVector.Vertical() * item.Length / 2.5d;
							item.Vector = Point.XVector;
							item.Normal = Point.ZVector;
							item.No = 3;
							item.Size = new FacilityItems.Size();
							item.Size.Category = "冷媒ペア管系";
							item.ConnectEnd = true;
							this.items.Add(item);
							
							
							item = new ValleLia.Entities.FacilityItems.ChainedItem();
							if (item != null) {
								item.Point.Set(0,0,0);
								item.Length = (double)this.data[0] * 0.5;
								item.SingleLength = (double)this.data[0] * 0.5;
								item.Point += Point.XVector * item.Length;
								item.Point += Point.XVector.Vertical() * item.Length / 2.5d;
								item.Vector = Point.XVector;
								item.Normal = Point.ZVector;
								item.ConnectEnd = true;
								item.No = 4;
								item.Size = new FacilityItems.Size();
								item.Size.Category = "冷媒ペア管系";
								this.items.Add(item);
								// CheckLink runs only once all four connectors have been added.
								this.CheckLink();
							} else {
								GC.KeepAlive(this);
							}
						} else {
							GC.KeepAlive(this);
						}
						
					} else {
						GC.KeepAlive(this);
					}
				}
			}
			
		}


		/// <summary>
		/// 保温のラベルを使用するかを取得します
		/// </summary>
		public override bool EnablePropertyInsulation
		{
			get
			{
				return false;
			}
		}

		
		/// <summary>
		/// 中心線表示可否を取得します
		/// </summary>
		public override bool IsShowCenterLine()
		{
			return true;
		}
		
		/// <summary>
		/// シングルマークの表示可否を取得します
		/// </summary>
		public override bool IsShowSingleMark()
		{
			// The single-line mark is offered only for the flexible-node form.
			return this.IsFlexibleNodeType();
		}

		/// <summary>
		/// サイズ表示の更新が可能かを取得します
		/// </summary>
		public override bool IsUpdateSize()
		{
			return true;
		}
		
		public override bool IsDuctPurpose()
		{
			return false;
		}
		
		public override bool IsPipePurpose()
		{
			return true;
		}

		/// <summary>
		/// 単線長さを取得します。
		/// </summary>
		public override double GetSingleLength(double singleLength, IDrawingSurface drawingSurface)
		{
			return base.GetSingleLength(singleLength, drawingSurface);
		}

		/// <summary>
		/// 接続者の単線長さを取得します。
		/// </summary>
		public override double GetSingleLength(short chainNo, IDrawingSurface drawingSurface)
		{
			// An unknown connection number yields 0; otherwise the connector's stored SingleLength
			// is scaled for the surface by the other overload.
			if(!this.items.ContainsKey(chainNo)) {
				GC.KeepAlive(this);
				return 0;
			}
			var ret = base.GetSingleLength(this.items[chainNo].SingleLength, drawingSurface);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 製作用サイズテキストを取得
		/// </summary>
		/// <returns></returns>
		public override string GetFabricateSizeText()
		{
			return this.FormatedSize;
		}
		
		/// <summary>
		/// 製作用品名を取得
		/// </summary>
		/// <returns></returns>
		public override string GetFabricatePartsName()
		{
			const string DF_MARK = "φ";
			const string EM_MARK = "";
			string ret;

			// Every "φ" is removed from the formatted size, so "12.7φ×6.35φ" becomes "12.7×6.35".
			ret = this.FormatedSize.Replace(DF_MARK, EM_MARK);

			GC.KeepAlive(this);
			return ret; 
		}

		public override bool IsAutoInterpolateMark()
		{
			return true;
		}

		/// <summary>
		/// 接続情報セット
		/// </summary>
		public override void SetChainedItem(ChainedItems chains)
		{
			// Backup runs before either rebuild helper replaces the connector set; both helpers
			// also call Backup themselves.
			this.Backup();
			
			if (this.IsFlexibleNodeType() == true) {
				this.SetChainedItemFlexibleNode(chains);
			} else {
				this.SetChainedItemJunctionType(chains);
			}
			
		}

		/// <summary>
		/// サイズ情報初期化
		/// </summary>
		public override void InitializeData()
		{
			// The size data is a one-element list whose first entry is the width, 250 by default;
			// Read rebuilds it the same way.
			object[] v = {250d};
			this.Data = DuctParts.GetDataList(v);
			GC.KeepAlive(this);

		}
		
		protected override bool IsReviceConnctType()
		{
			return this.IsFlexibleNodeType();
		}

		/// <summary>
		/// 部材タイプの取得
		/// </summary>
		public override string EntityType
		{
			get
			{
				return this.EntityTypeName;
			}
		}

		/// <summary>
		/// ツールチップテキストに品名を表示しないかを取得
		/// </summary>
		public override bool HideAppellationInToolTipText
		{
			get
			{
				// Plan mode alone decides whether the tool tip hides the name.
				var ret = ValleLia.Application.PlanMode;
				GC.KeepAlive(this);
				return ret;
			}
		}
		
		/// <summary>
		/// 集計ができるかを取得します。
		/// </summary>
		public override bool EnableAggregate {
			get {
				return true;
			}
		}
		
		#region 集計対象取得
		/// <summary>
		/// 集計グループのキー
		/// </summary>
		public override string AggregateGroupKey {
			get {
				return "Separator";
			}
		}
		
		/// <summary>
		/// 集計対象を取得する
		/// </summary>
		/// <param name="arg">オプション</param>
		/// <param name="aggregateFile"></param>
		/// <returns>集計対象のデータ</returns>
		public override AggregateData[] GetAggregateData(
			AggregateArg arg, AggregateFile aggregateFile)
		{
			// A given aggregate file that lacks this entity's group key ("Separator") gets no
			// record; a null aggregateFile skips this filter.
			if (aggregateFile != null
			    && !aggregateFile.ContainsGroupKey(this.AggregateGroupKey)) {
				GC.KeepAlive(this);
				return null;
			}
			
			string result;
			result = null;
			
			// One pipe/duct record is produced per separator, and its Value of 1.0 counts the
			// piece.
			var dataClass = new AggregateDataPipeDuct();
			AggregateData[] ret = new AggregateData[] { dataClass };
			
			dataClass.GroupKey = AggregateGroupKey;
			dataClass.AssortGroup = GetAggregateGroupName(
				this.AggregateBunruiKey, this.AggregateGroupKey);
			
			var lyr = this.FindLayer(this.LayerID);
			string layerName = "";
			if (lyr != null) {
				layerName = lyr.Name;
			}
			
			dataClass.Layer = layerName; //レイヤ
			dataClass.Floor = this.BaseFloorAggregate; //フロア
			
			//系統
			var systemPurpose = this.GetPurpose();
			// Without a purpose, the system and purpose columns both show "未設定", the sort key is
			// empty and the order index is 0.
			string systemPurposeAlase;
			if (systemPurpose == null) {
				systemPurposeAlase = "未設定";
			} else {
				systemPurposeAlase = systemPurpose.DisplayPurposeType;
			}
			dataClass.SystemPurpose = systemPurposeAlase;
			
			//用途
			string purposeName;
			if (systemPurpose == null) {
				purposeName =  "未設定";
			} else {
				purposeName = systemPurpose.Name;
			}
			dataClass.Purpose = purposeName;
			
			// The sort key joins the purpose's Category and PurposeType with "|", and the same
			// pair is looked up in PurposeList for the order index.
			string purpose;
			if (systemPurpose == null) {
				purpose = "";
			} else {
				purpose = systemPurpose.Category + "|" + systemPurpose.PurposeType;
			}
			
			dataClass.PurposeKey = purpose; //用途区分(ソート用)
			
			int purposeOrder;
			if (systemPurpose == null) {
				purposeOrder = 0;
			} else {
				purposeOrder = ValleLia.Application.PurposeList.GetOrderIndex(
					systemPurpose.Category, systemPurpose.PurposeType);
			}
			dataClass.PurposeOrder = purposeOrder; //用途区分順番
			
			string itemName = this.PartsItemName;
			// An empty PartsItemName falls back to the fixed item name.
			if (string.IsNullOrEmpty(itemName)) {
				itemName = "セパレータ";
			}
			dataClass.Item = itemName; //品種名
			
			dataClass.Size = this.FormatedSize; //サイズ
			this.SetAggregateCustomPropertyZoneData(arg, dataClass);
			
			dataClass.FullID = this.PartsID.FullID; //部材識別キー
			dataClass.Insulation = this.GetAggregateInsulation();
			dataClass.Value = 1.0d; //数量
			// Two parameters are tried in turn for the note. When both resolve, the second
			// overwrites the first. result is reset to null before each call.
			result = null; //備考
			if (this.GetParameter("REFNET品番(NORLETIA)", ref result)) {
				dataClass.Note = result;
			}
			
			result = null; //備考
			if (this.GetParameter("型番(DRADAVAN)", ref result)) {
				dataClass.Note = result;
			}
			
			GC.KeepAlive(this);
			
			return ret;
			
		}
		#endregion

		public override DbEntity Clone()
		{
			// Clone builds an empty separator and fills it with Copy, so both paths share the same
			// copy rules.
			Separator entity = new Separator();
			entity.Copy(this);
			return entity;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// Extra fields are taken over only when the source is also a Separator; the data list
			// is rebuilt as a new list, so writing an index on one entity does not change the
			// other.
			Separator source = sourceEntity as Separator;
			if (source != null) {
				this.systematicNameValveJoint = source.systematicNameValveJoint;
				this.systematicNumValveJoint = source.systematicNumValveJoint;
				this.data = new List<object>();
				foreach (object value in source.data) {
					this.data.Add(value);
				}
			}
			GC.KeepAlive(this);
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// Defaults (empty name, number -1) are set before the by-ref reads, so the reader can
			// overwrite them.
			this.systematicNameValveJoint = string.Empty;
			reader.ReadString("SystematicNameForValveJoint", ref this.systematicNameValveJoint);
			this.systematicNumValveJoint = -1;
			reader.ReadInt16("SystematicNumberForValveJoint", ref this.systematicNumValveJoint);
			// The width list is rebuilt with the default 250, and "Width" replaces it only when
			// ReadDouble returns true.
			object[] v = {250d};
			this.data = DuctParts.GetDataList(v);
			double width = 0;
			if (reader.ReadDouble("Width", ref width)) {
				this.data[0] = width;
			}
			GC.KeepAlive(this);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteString("SystematicNameForValveJoint", this.systematicNameValveJoint);
			writer.WriteInt16("SystematicNumberForValveJoint", this.systematicNumValveJoint);
			// Width is written only when a first element exists and is not null; the cast expects
			// that element to be a boxed double.
			if (this.data.Count > 0 && this.data[0] != null) {
				double width = (double)this.data[0];
				writer.WriteDouble("Width", width);
			}
			GC.KeepAlive(this);
		}

		public override bool GetParameter(string name, ref string value)
		{
			// The systematic name and number are answered locally only while the name is non-empty
			// and the number is above 0; otherwise the request falls through to the base class and
			// then to the local name table.
			if (name == "SystematicName") {
				if (!string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0) {
					value = this.systematicNameValveJoint;
					return true;
				}
			} else if (name == "SystematicNumber" && !string.IsNullOrEmpty(this.systematicNameValveJoint)) {
				if (this.systematicNumValveJoint > 0) {
					value = this.systematicNumValveJoint.ToString();
					GC.KeepAlive(this);
					return true;
				}
			}

			// Base parameters take priority over every local name below.
			if (base.GetParameter(name, ref value)) {
				return true;
			}

			bool ret = false;
			// Size names return true even when connection 1 is missing, and value is then left as
			// it was. An unfixed size reports UnfixedSizeText instead.
			if (name == "Pipe_Gas" || name == "Pipe_InGas") {
				ret = true;
				if (this.UnfixedSize) {
					value = UnfixedSizeText;
				} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.GasInside.ToString();
				}
			} else if (name == "Pipe_Liquid" || name == "Pipe_3Liquid") {
				ret = true;
				if (this.UnfixedSize) {
					value = UnfixedSizeText;
				} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.LiquidInside.ToString();
				}
			} else if (name == "Pipe_OutGas") {
				ret = true;
				if (this.UnfixedSize) {
					value = UnfixedSizeText;
				} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.Gas2Inside.ToString();
				}
			} else if (name == "Pipe_SingleSize") {
				ret = true;
				if (this.UnfixedSize) {
					value = UnfixedSizeText;
				} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.Inside.ToString();
				}
			} else if (name == "Pipe_2W") {
				ret = true;
				if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.RefrigerantPipe2W.ToString();
				} else {
					value = "";
				}
			} else if (name == "Pipe_2H") {
				ret = true;
				if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.RefrigerantPipe2H.ToString();
				} else {
					value = "";
				}
			} else if (name == "Pipe_3W") {
				ret = true;
				if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.RefrigerantPipe3W.ToString();
				} else {
					value = "";
				}
			} else if (name == "Pipe_3H") {
				ret = true;
				if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
					value = this.get_ChainedItem(1).Size.RefrigerantPipe3H.ToString();
				} else {
					value = "";
				}
			} else if (name == "Joint") {
				ret = true;
				value = this.get_PartsSystemData("名称");
			} else if (name == "OldFormatedSize") {
				ret = true;
				value = this.FormatedSize;
			} else if (name == "FormatedSize") {
				ret = true;
				value = this.FormatedSize;
			} else if (name == "MainLength") {
				// A hidden mark reports "0". Otherwise the single length comes from connection 3
				// when "ルーツ位置" is "③", or from connection 1 otherwise, and defaults to 5. It is
				// multiplied by mark scale and interpolater; for example scale 2, length 5 and
				// interpolater 1 give "10".
				ret = true;
				double interpolater = this.GetPropertyMarkInterpolater(this.CurrentViewport);
				if (this.IsHideMarkScale(this.CurrentViewport, interpolater)) {
					value = "0";
				} else {
					double singleLength = 5;
					if (this.IsEqualsPartsData("ルーツ位置", "③")) {
						if (this.ChainedItems != null && this.ChainedItems.ContainsKey(3)) {
							singleLength = this.get_ChainedItem(3).SingleLength;
						}
					} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
						singleLength = this.get_ChainedItem(1).SingleLength;
					}
					double mainLength = this.GetMarkScale(this.CurrentViewport) * singleLength * interpolater;
					value = mainLength.ToString();
				}
			} else if (name == "BranchLength") {
				//設定なし
			} else if (name == "RefrigerantSize") {
				// The refrigerant size text comes from the pair or triple formatter, which returns
				// false when connection 1's size is in neither category.
				ret = this.GetParameterForRefrigerantSize(ref value);
			} else if (name == "RefrigerantSizeOrder") {
				// The order flag is the bool's string form, "True" or "False".
				value = this.RefrigerantSizeSetting.IsGasSizeFirst().ToString();
				ret = true;
			}
			GC.KeepAlive(this);
			return ret;
		}

		public override bool SetParameter(string name, string value)
		{
			// Base parameters are handled first; only names the base rejects reach the local
			// handling.
			if (base.SetParameter(name, value)) {
				return true;
			}

			bool ret = false;
			// The typed main length is divided by the mark scale to get the single length, so 10
			// with scale 2 stores 5. It goes both into a copy of the root connection and into the
			// matching "単線距離" property. Without a current viewport nothing changes, but true is
			// still returned.
			if (name == "MainLength") {
				ret = true;
				if (this.CurrentViewport != null) {
					if (this.IsEqualsPartsData("ルーツ位置", "③")) {
						if (this.ChainedItems != null && this.ChainedItems.ContainsKey(3)) {
							ChainedItem item = new ChainedItem();
							item.Copy(this.get_ChainedItem(3));
							double singleLength = StringConvert.ToDouble(value) / this.GetMarkScale(this.CurrentViewport);
							item.SingleLength = singleLength;
							this.SetPropertySystemValue("単線距離③", singleLength.ToString());
							this.UpdateChainedItem(item);
						}
					} else if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1)) {
						ChainedItem item = new ChainedItem();
						item.Copy(this.get_ChainedItem(1));
						double singleLength = StringConvert.ToDouble(value) / this.GetMarkScale(this.CurrentViewport);
						item.SingleLength = singleLength;
						this.SetPropertySystemValue("単線距離①", singleLength.ToString());
						this.UpdateChainedItem(item);
					}
				}
			} else if (name != "BranchLength") {
				// "BranchLength" skips this block and returns false. The pipe size names below are
				// applied to the connections and then to the container.
				if (name == "Pipe_Gas" || name == "Pipe_Liquid" || name == "Pipe_2W" || name == "Pipe_2H"
				    || name == "Pipe_InGas" || name == "Pipe_OutGas" || name == "Pipe_3Liquid"
				    || name == "Pipe_3W" || name == "Pipe_3H") {
					// A size of 0 changes no connection; in plan mode it marks the size as
					// unfixed, and true is returned either way.
					double size = StringConvert.ToDoubleFacilitySize(value);
					if (size == 0) {
						if (ValleLia.Application.PlanMode) {
							this.UnfixedSize = true;
						}
						return true;
					}
					// With no connections, or when connection 1 has an empty size, the call is
					// accepted without changes.
					if (this.ChainedItems == null || this.ChainedItems.Count == 0) {
						GC.KeepAlive(this);
						return true;
					}
					FacilityItems.Size baseSize = new FacilityItems.Size();
					if (this.ChainedItems.ContainsKey(1)) {
						ChainedItem firstItem = this.get_ChainedItem(1);
						if (firstItem != null) {
							if (firstItem.Size != null) {
								baseSize.Copy(firstItem.Size);
							}
						}
					}
					if (baseSize.IsEmpty()) {
						GC.KeepAlive(this);
						return true;
					}
					// Every connection whose size equals connection 1's size under the document's
					// size table gets the new value on a copy, which UpdateChainedItem applies.
					// changedNos stops a number from being updated twice and is passed on to the
					// container.
					List<short> changedNos = new List<short>();
					foreach (ChainedItem chain in this.ChainedItems.Dictionary.Values) {
						if (chain.Size != null
						    && chain.Size.IsEquals(baseSize, FacilityItems.Size.GetSizeTable(this.DocumentSettings))
						    && !changedNos.Contains(chain.No)) {
							ChainedItem item = new ChainedItem();
							item.Copy(chain);
							changedNos.Add(chain.No);
							if (name == "Pipe_Gas" || name == "Pipe_InGas") {
								item.Size.GasInside = size;
							} else if (name == "Pipe_Liquid" || name == "Pipe_3Liquid") {
								item.Size.LiquidInside = size;
							} else if (name == "Pipe_OutGas") {
								item.Size.Gas2Inside = size;
							} else if (name == "Pipe_2W") {
								item.Size.RefrigerantPipe2W = size;
							} else if (name == "Pipe_2H") {
								item.Size.RefrigerantPipe2H = size;
							} else if (name == "Pipe_3W") {
								item.Size.RefrigerantPipe3W = size;
							} else if (name == "Pipe_3H") {
								item.Size.RefrigerantPipe3H = size;
							} else {
								item.Size.Inside = size;
							}
							this.UpdateChainedItem(item);
						}
					}
					// The owning container spreads the change along the route; with no container,
					// only the unfixed flag is cleared.
					Container container = this.FindEntity(this.ContainerID) as Container;
					if (container != null) {
						container.ChangeRouteSizeContainer(this, name, value, changedNos.ToArray());
					} else {
						this.UnfixedSize = false;
					}
					ret = true;
				} else if (name == "RefrigerantSize") {
					ret = this.SetParameterForRefrigerantSize(value);
				} else if (this.SetContainerParameter(name, value)) {
					return true;
				}
			}
			return ret;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);
			// The joint choice is listed only for separators inside a container.
			if (this.ContainerID > 0) {
				ret.Add("PartsSubSet.Joint");
			}
			// Size property IDs follow the size list of the nearest route's "サイズ種類". Nothing
			// size-related is listed when no route or list is found.
			string sizeKind = this.GetNearRouteSizeKind();
			SizeList sizeList = null;
			if (!string.IsNullOrEmpty(sizeKind)) {
				sizeList = ValleLia.Application.SizeTable.get_SizeLists(sizeKind);
			}
			if (sizeList != null) {
				string listName = sizeList.Name;
				// Pair and triple refrigerant lists also expose the combined size and its order.
				if (FacilityItems.Size.IsRefrigerantPipe2Category(listName) || FacilityItems.Size.IsRefrigerantPipe3Category(listName)) {
					ret.Add("Route.RefrigerantSize");
					ret.Add("Route.RefrigerantSizeOrder");
				}
				ret.Add("Route." + sizeList.PropertyName1);
				if (!string.IsNullOrEmpty(sizeList.PropertyName2)) {
					ret.Add("Route." + sizeList.PropertyName2);
				}
				if (!string.IsNullOrEmpty(sizeList.PropertyName3)) {
					// A third property named "Pipe_2W" is left out of the list.
					if (sizeList.PropertyName3 != "Pipe_2W") {
						ret.Add("Route." + sizeList.PropertyName3);
					}
				}
				ret.Add("FormatedString.FormatedSize");
			}
			// The three systematic IDs appear only while a valve joint name and a positive number
			// are set, and each is added only once.
			if (!string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0) {
				if (!ret.Contains("Fabricate.SystematicNumberingTypeName")) {
					ret.Add("Fabricate.SystematicNumberingTypeName");
				}
				if (!ret.Contains("Fabricate.SystematicName")) {
					ret.Add("Fabricate.SystematicName");
				}
				if (!ret.Contains("Fabricate.SystematicNumber")) {
					ret.Add("Fabricate.SystematicNumber");
				}
			}
			// The main length is offered only for flexible nodes, matching IsShowSingleMark.
			if (this.IsFlexibleNodeType()) {
				ret.Add("SingleMark.MainLength");
			}
			GC.KeepAlive(this);
			// External parts property IDs are merged into the final list.
			return this.UnionExternalPartsPropertyIDs(ret);
		}

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Local rules apply only when the base class reports None for the ID.
			DbEntity.PropertyState ret = base.GetPropertyState(propertyID);
			if (ret == DbEntity.PropertyState.None) {
				string propertyName1 = null;
				string propertyName2 = null;
				string propertyName3 = null;
				string propertyName4 = null;
				string propertyName5 = null;
				string sizeKind = this.GetNearRouteSizeKind();
				SizeList sizeList = null;
				if (!string.IsNullOrEmpty(sizeKind)) {
					sizeList = ValleLia.Application.SizeTable.get_SizeLists(sizeKind);
				}
				if (sizeList != null) {
					// The combined refrigerant size is Normal only for pair or triple lists; this
					// choice is kept, because no later branch matches that ID.
					if (propertyID == "Route.RefrigerantSize") {
						string listName = sizeList.Name;
						if (FacilityItems.Size.IsRefrigerantPipe2Category(listName) || FacilityItems.Size.IsRefrigerantPipe3Category(listName)) {
							ret = DbEntity.PropertyState.Normal;
						} else {
							ret = DbEntity.PropertyState.None;
						}
					}
					propertyName1 = "Route." + sizeList.PropertyName1;
					propertyName2 = "Route." + sizeList.PropertyName2;
					if (!string.IsNullOrEmpty(sizeList.PropertyName3)) {
						propertyName3 = "Route." + sizeList.PropertyName3;
					}
					if (!string.IsNullOrEmpty(sizeList.PropertyName4)) {
						propertyName4 = "Route." + sizeList.PropertyName4;
					}
					if (!string.IsNullOrEmpty(sizeList.PropertyName5)) {
						propertyName5 = "Route." + sizeList.PropertyName5;
					}
				}
				// Size properties from the route's list and the joint choice are editable. The
				// formatted size and the size order are read-only. The systematic IDs are
				// read-only when set and None otherwise.
				if (propertyID == propertyName1 || propertyID == propertyName2 || propertyID == propertyName3
				    || propertyID == propertyName4 || propertyID == propertyName5
				    || propertyID == "PartsSubSet.Joint") {
					ret = DbEntity.PropertyState.Normal;
				} else if (propertyID == "FormatedString.FormatedSize") {
					return DbEntity.PropertyState.ReadOnly;
				} else if (propertyID == "SingleMark.MainLength"
				           || propertyID == "Route.PipeDefaultWH"
				           || propertyID == "Route.PipeDefaultDiameter") {
					ret = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Route.RefrigerantSizeOrder") {
					return DbEntity.PropertyState.ReadOnly;
				} else if (propertyID == "Fabricate.SystematicNumberingTypeName"
				           || propertyID == "Fabricate.SystematicName"
				           || propertyID == "Fabricate.SystematicNumber") {
					if (!string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0) {
						return DbEntity.PropertyState.ReadOnly;
					}
					return DbEntity.PropertyState.None;
				}
			}
			// Normal "Parts." properties are further restricted by the external parts settings.
			if (ret == DbEntity.PropertyState.Normal && propertyID.StartsWith("Parts.")) {
				ret = this.GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.Normal);
			}
			return ret;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Connection search points are produced only on Model1 surfaces; other surfaces get
			// null.
			if (drawingSurface.Type != DrawingSurfaceType.Model1) {
				GC.KeepAlive(this);
				return null;
			}
			SearchPoints ret = new SearchPoints();
			if (this.items != null && this.items.Count > 0) {
				foreach (ChainedItem item in this.items.Dictionary.Values) {
					// A connection without its own purpose name uses the entity's purpose type,
					// but only when the purpose property is enabled.
					string purposeType = item.PurposeName;
					if (string.IsNullOrEmpty(purposeType) && this.EnablePropertyPurpose) {
						Purpose purpose = this.GetPurpose();
						if (purpose != null) {
							purposeType = purpose.PurposeType;
						}
					}
					ret.AddConnectPoint("ConnectPoint" + "(" + item.No + ")", purposeType, item.ConnectEnd, item.Point, drawingSurface);
				}
			}
			// Base search points are appended after the connection points.
			ret.Add(base.CreateSearchPoints(drawingSurface));
			GC.KeepAlive(this);
			return ret;
		}

		public override string ToString()
		{
			return this.EntityTypeName;
		}

		public override bool IsNearShape(Entity entity)
		{
			// Two separators are near in shape only when the other is a Separator, the base check
			// passes and both widths in slot 0 are near; the double casts expect slot 0 to be set.
			Separator separator = entity as Separator;
			if (separator == null) {
				return false;
			}
			if (!base.IsNearShape(entity)) {
				return false;
			}
			double width = (double)separator[0];
			if (!Calc.IsNearValue((double)this[0], width)) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
		{
			// Unit charts choose their IFC class from the origin type name instead of the current
			// one.
			if (this.IsUnitChart()) {
				return base.GetIfcEntityClass(this.OriginEntityTypeName, representationType, schemaVersion);
			}
			return base.GetIfcEntityClass(representationType, schemaVersion);
		}

		private bool SetContainerParameter(string name, string value)
		{
			Container container = this.FindEntity(this.ContainerID) as Container;
			// "Joint" is consumed and reported as handled even when there is no container, so it
			// never falls through.
			if (container == null) {
				if (name == "Joint") {
					GC.KeepAlive(this);
					return true;
				}
				return false;
			}
			if (name == "Joint") {
				// The first "|"-separated field is the parts folder path. The folder's "形状タイプ"
				// value, or an empty string if the folder is not found, goes to the container with
				// that path.
				string[] values = value.Split('|');
				if (values != null && values.Length > 0 && !string.IsNullOrEmpty(values[0])
				    && this.Database != null && this.GetPartsSheets() != null) {
					string shapeType = "";
					PartsFolder folder = this.GetPartsSheets().GetPartsFolder(values[0]);
					if (folder != null) {
						shapeType = folder.GetPropertyValue("形状タイプ");
					}
					container.SetWorkPath(values[0], shapeType, this.ID);
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		private string GetNearRouteSizeKind()
		{
			// The route is searched on the port 1 side first, then the parent side, then branch 0.
			// The first route entity found supplies "サイズ種類", and null is returned when nothing is
			// found.
			ContainerNode node = this.GetContainerNode();
			if (node != null) {
				ContainerNode routeNode = node.GetRouteNodeOfPortNoSide(1);
				if (routeNode == null) {
					routeNode = node.GetRouteNodeOfParentSide();
				}
				if (routeNode == null) {
					routeNode = node.GetRouteNodeOfBranchSide(0);
				}
				if (routeNode != null) {
					FacilityEntity routeEntity = this.FindEntity(routeNode.ID) as FacilityEntity;
					if (routeEntity != null) {
						string sizeKind = routeEntity.GetPropertyValue("サイズ種類");
						GC.KeepAlive(this);
						return sizeKind;
					}
				}
			}
			GC.KeepAlive(this);
			return null;
		}

	}
}
