/*
 * Builds the rectangular parts-duct chart and writes it to XML and CSV. The utility creates a
 * document initialized for the Fabricate classification, and the document creates one block per
 * numbering key. Each block merges the numbering items of all its numbering blocks into a single
 * chart item that carries the total count. That item copies its attributes from the first
 * rectangular duct item and collects the wedge branch connections as entity keys or as rectangle
 * and circle figures. Item fields round-trip through SaveToXml and LoadFromXml using the element
 * layout given below. CSV output goes from document to blocks to items and writes one row per item
 * under a header built from a template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using System.Xml;
using ValleLia.Forms.Controls;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Fabricate
{
	//================================================================================
	/// <summary>
	/// 部品ダクトチャート作成項目
	/// </summary>
	public class RectDuctPartChartCreateItem : ChartCreateItem
	{
		/// <summary>
		/// Number of numbering items the chart item stands for; the block sets it before
		/// Initialize, and it is not derived from the items passed in.
		/// </summary>
		private int count;
		private string name;
		private string baseFloorName;
		private string sizeText;
		private string purposeName;
		private string pressure;
		private string method;
		private string material;
		private double thickness;
		private double flangeSize;
		private double lengthRealLines;

		/// <summary>
		/// Keys of non-route entities reached through branch wedge connections; EntityKeySet adds
		/// them to the base keys.
		/// </summary>
		private EntityKeySet wedgeEntityKeySet;
		/// <summary>
		/// Connection figures for wedge branches joined to rectangular duct routes, one rectangle
		/// for each such connection.
		/// </summary>
		private List<Rectangle> wedgeRectangleList;
		/// <summary>
		/// Connection figures for wedge branches joined to non-rectangular routes, one circle for
		/// each.
		/// </summary>
		private List<Circle> wedgeCircleList;
		//スパイラルダクトとの接続位置が出力対象の場合にスパイラルダクトの中心線の情報を出力する
		private List<Circle> wedgeCylinderForSpiralList;

		//================================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RectDuctPartChartCreateItem( ChartCreateBlock parentChartCreateBlock )
			: base( parentChartCreateBlock )
		{
			// All four collections start empty, so the getters and SaveToXml work even when
			// Initialize or LoadFromXml has added nothing.
			this.wedgeEntityKeySet = new EntityKeySet();
			this.wedgeRectangleList = new List<Rectangle>();
			this.wedgeCircleList = new List<Circle>();
			this.wedgeCylinderForSpiralList = new List<Circle>();
		}

		public int Count
		{
			get { return this.count; }
			set { this.count = value; }
		}
		public string Name
		{
			get { return this.name; }
		}
		public string BaseFloorName
		{
			get { return this.baseFloorName; }
		}
		public string SizeText
		{
			get { return this.sizeText; }
		}
		public string PurposeName
		{
			get { return this.purposeName; }
		}
		public string Pressure
		{
			get { return this.pressure; }
		}
		public string Method
		{
			get { return this.method; }
		}
		public string Material
		{
			get { return this.material; }
		}
		public double Thickness
		{
			get { return this.thickness; }
		}
		public double FlangeSize
		{
			get { return this.flangeSize; }
		}
		public double LengthRealLines
		{
			get { return this.lengthRealLines; }
		}
		public List<Rectangle> WedgeRectangleList
		{
			get { return this.wedgeRectangleList; }
		}
		public List<Circle> WedgeCircleList
		{
			get { return this.wedgeCircleList; }
		}
		public List<Circle> WedgeCylinderForSpiralList
		{
			get { return this.wedgeCylinderForSpiralList; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// エンティティのキー一覧
		/// </summary>
		public override EntityKeySet EntityKeySet
		{
			get
			{
				// Builds a new set on each call from the base keys plus the wedge keys, so changes
				// a caller makes to the result never reach the item's own set.
				EntityKeySet entityKeySet = new EntityKeySet();
				entityKeySet.AddRange( base.EntityKeySet );
				entityKeySet.AddRange( this.wedgeEntityKeySet );
				GC.KeepAlive( this );
				return entityKeySet;
			}
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public override bool Initialize( Database database, List<NumberingItem> numberingItems, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes )
		{
			// The base class must initialize first; if it fails, no fields here are set.
			if( !base.Initialize( database, numberingItems, propertyKeys, entityTreeNodes ) )
				return false;

			//--------------------------------------------------
			// 先頭の番号付け項目のチェック
			NumberingRectDuctItem numberingRectDuctItem = numberingItems[0] as NumberingRectDuctItem;
			// Only the first numbering item is read. If it is not a rectangular duct item,
			// initialization fails, and the caller then drops the chart item.
			if( numberingRectDuctItem == null )
			{
				GC.KeepAlive( this );
				return false;
			}

			// Copies the display attributes once, so later changes to the numbering item do not
			// show up in the chart item.
			this.name = numberingRectDuctItem.Name;
			this.baseFloorName = numberingRectDuctItem.BaseFloorName;
			this.sizeText = numberingRectDuctItem.SizeText;
			this.purposeName = numberingRectDuctItem.PurposeName;
			this.pressure = numberingRectDuctItem.Pressure;
			this.method = numberingRectDuctItem.Method;
			this.material = numberingRectDuctItem.Material;
			this.thickness = numberingRectDuctItem.Thickness;
			this.flangeSize = numberingRectDuctItem.FlangeSize;

			//--------------------------------------------------
			// 長さの実線分
			NumberingRectDuctRouteItem numberingRectDuctRouteItem = numberingItems[0] as NumberingRectDuctRouteItem;
			// Only route items supply a real-line length; for part items lengthRealLines stays at
			// its default of 0.
			if( numberingRectDuctRouteItem != null )
			{
				this.lengthRealLines = numberingRectDuctRouteItem.LengthRealLines;
			}

			//--------------------------------------------------
			// 分岐ウエッジ接続部を示す図形の取得
			if( typeof( INumberingRouteWithWedge ).IsInstanceOfType( numberingRectDuctItem ) )
			{
				// Wedge figures are gathered only for items that implement this interface; the
				// indexer gives the connection info for each branch wedge connection.
				INumberingRouteWithWedge numberingTeeItemWithWedge = (INumberingRouteWithWedge)numberingRectDuctItem;
				for( int i = 0; i < numberingTeeItemWithWedge.BranchWedgeConnectCount; i++ )
				{
					NumberingConnectInfo numberingConnectInfo = numberingTeeItemWithWedge[i];
					EntityKey nextEntityKey = numberingConnectInfo.NextEntityKey;
					FacilityEntity wedgeFe;

					// A connection whose next entity is missing or is not a facility entity adds
					// nothing.
					wedgeFe = database.FindEntity( nextEntityKey ) as FacilityEntity;
					if( wedgeFe != null )
					{
						if( wedgeFe.IsRoute() )
						{
							// Route connections add only a figure; their entity keys are not
							// recorded.
							if( wedgeFe.IsRectDuct() )
							{
								//--------------------------------------------------
								// 矩形ダクト(Route)接続部
								Rectangle wedgeRectangle = new Rectangle();
								wedgeRectangle.Center = numberingConnectInfo.ConnectPoint;
								Point vector = numberingConnectInfo.ConnectVector;
								// The rectangle's in-plane axis is the unit cross product of the
								// connection normal and the connection direction, so it lies at
								// right angles to both. The connection direction becomes the
								// rectangle's normal.
								wedgeRectangle.Vector = Point.Cross( numberingConnectInfo.ConnectNormal, vector ).UnitVector();
								wedgeRectangle.Normal = numberingConnectInfo.ConnectVector;
								wedgeRectangle.Width = numberingConnectInfo.ConnectSize.W;
								wedgeRectangle.Height = numberingConnectInfo.ConnectSize.H;

								this.wedgeRectangleList.Add( wedgeRectangle );
							}
							else
							{
								//--------------------------------------------------
								// 矩形ダクト以外(Route)接続部
								Circle wedgeCircle = new Circle();
								wedgeCircle.Center = numberingConnectInfo.ConnectPoint;
								wedgeCircle.Vector = numberingConnectInfo.ConnectNormal;
								wedgeCircle.Normal = numberingConnectInfo.ConnectVector;
								// Value1 is used as a diameter and halved, so a connect size of
								// 200 gives a circle of radius 100.
								wedgeCircle.Radius = numberingConnectInfo.ConnectSize.Value1 * 0.5;

								this.wedgeCircleList.Add( wedgeCircle );
							}
						}
						else
						{
							//--------------------------------------------------
							// エンティティ(Route以外)接続部
							EntityKey entityKey = wedgeFe.EntityKey;
							// Non-route entities, such as chained parts, are recorded by key so
							// they are included with this item's entities.
							this.wedgeEntityKeySet.Add( entityKey );

							//--------------------------------------------------
							// チェインしている部品の最後がスパイラルダクトだった場合
							// スパイラルダクトの中心線を出力する
							// 矩形ダクトを末尾に接続した構成の場合は矩形ダクトで出力を行うためスパイラルダクトの情報は不要
							if( wedgeFe.get_ChainedItem( (short)FacilityChainedItemKeyType.RearHead ) != null &&
								!wedgeFe.get_ChainedItem( (short)FacilityChainedItemKeyType.RearHead ).Size.IsRectDuctType() )
							{
								// The rear-head chained item is fetched once more after the check;
								// its point, normal, direction and halved Value1 describe the
								// spiral duct end. Because of the IsRectDuctType check, a
								// rectangular end adds no circle.
								ChainedItem chainedItem = wedgeFe.get_ChainedItem( (short)FacilityChainedItemKeyType.RearHead );
								Circle wedgeCircleForSpiral = new Circle();
								wedgeCircleForSpiral.Center = chainedItem.Point;
								wedgeCircleForSpiral.Vector = chainedItem.Normal;
								wedgeCircleForSpiral.Normal = chainedItem.Vector;
								wedgeCircleForSpiral.Radius = chainedItem.Size.Value1 * 0.5;
								this.wedgeCylinderForSpiralList.Add( wedgeCircleForSpiral );
							}
						}
					}
				}
			}

			GC.KeepAlive( this );
			return true;
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// XML要素から項目を読み込む
		/// </summary>
		public override bool LoadFromXml( XmlElement xmlElement )
		{
			// Base data is read first, and a failure there stops loading before any field here
			// changes.
			if( !base.LoadFromXml( xmlElement ) )
				return false;

			// Each child is matched by element name; names that are not known are ignored, and
			// non-element nodes such as text or comments are skipped.
			foreach( XmlNode xmlNode in xmlElement.ChildNodes )
			{
				XmlElement xmlElemnt1 = xmlNode as XmlElement;
				if( xmlElemnt1 == null )
					continue;

				if( xmlElemnt1.Name == "Count" )
				{
					// Count and the numeric fields are converted with StringConvert, while the
					// text fields are taken verbatim from InnerText.
					this.count = StringConvert.ToInt32( xmlElemnt1.InnerText );
				}
				else
					if( xmlElemnt1.Name == "Name" )
					{
						this.name = xmlElemnt1.InnerText;
					}
					else
						if( xmlElemnt1.Name == "BaseFloorName" )
						{
							this.baseFloorName = xmlElemnt1.InnerText;
						}
						else
							if( xmlElemnt1.Name == "SizeText" )
							{
								this.sizeText = xmlElemnt1.InnerText;
							}
							else
								if( xmlElemnt1.Name == "PurposeName" )
								{
									this.purposeName = xmlElemnt1.InnerText;
								}
								else
									if( xmlElemnt1.Name == "Pressure" )
									{
										this.pressure = xmlElemnt1.InnerText;
									}
									else
										if( xmlElemnt1.Name == "Method" )
										{
											this.method = xmlElemnt1.InnerText;
										}
										else
											if( xmlElemnt1.Name == "Material" )
											{
												this.material = xmlElemnt1.InnerText;
											}
											else
												if( xmlElemnt1.Name == "Thickness" )
												{
													this.thickness = StringConvert.ToDouble( xmlElemnt1.InnerText );
												}
												else
													if( xmlElemnt1.Name == "FlangeSize" )
													{
														this.flangeSize = StringConvert.ToDouble( xmlElemnt1.InnerText );
													}
													else
														if( xmlElemnt1.Name == "WedgeEntities" )
														{
															foreach( XmlNode xmlNode2 in xmlElemnt1.ChildNodes )
															{
																XmlElement xmlElemnt2 = xmlNode2 as XmlElement;
																if( xmlElemnt2 == null )
																	continue;

																if( xmlElemnt2.Name == "WedgeEntity" )
																{
																	// Each wedge entity is rebuilt from its ExternalID
																	// and ID attributes, the pair that SaveToXml writes.
																	uint externalID = StringConvert.ToUInt32( xmlElemnt2.GetAttribute( "ExternalID" ) );
																	uint id = StringConvert.ToUInt32( xmlElemnt2.GetAttribute( "ID" ) );
																	EntityKey entityKey = new EntityKey( externalID, id );
																	this.wedgeEntityKeySet.Add( entityKey );
																}
															}
														}
														else
															if( xmlElemnt1.Name == "WedgeFigures" )
															{
																foreach( XmlNode xmlNode2 in xmlElemnt1.ChildNodes )
																{
																	XmlElement xmlElemnt2 = xmlNode2 as XmlElement;
																	if( xmlElemnt2 == null )
																		continue;

																	// Figures are appended to the existing lists in
																	// document order and sorted into three lists by
																	// element name; the attribute names match those
																	// written by SaveToXml and are read with
																	// Point.Parse.
																	if( xmlElemnt2.Name == "WedgeRectangle" )
																	{
																		Rectangle wedgeRectangle = new Rectangle();
																		wedgeRectangle.Center = Point.Parse( xmlElemnt2.GetAttribute( "Center" ) );
																		wedgeRectangle.Normal = Point.Parse( xmlElemnt2.GetAttribute( "Normal" ) );
																		wedgeRectangle.Vector = Point.Parse( xmlElemnt2.GetAttribute( "Vector" ) );
																		wedgeRectangle.Width = StringConvert.ToDouble( xmlElemnt2.GetAttribute( "Width" ) );
																		wedgeRectangle.Height = StringConvert.ToDouble( xmlElemnt2.GetAttribute( "Height" ) );
																		this.wedgeRectangleList.Add( wedgeRectangle );
																	}
																	else
																		if( xmlElemnt2.Name == "WedgeCircle" )
																		{
																			Circle wedgeCircle = new Circle();
																			wedgeCircle.Center = Point.Parse( xmlElemnt2.GetAttribute( "Center" ) );
																			wedgeCircle.Normal = Point.Parse( xmlElemnt2.GetAttribute( "Normal" ) );
																			wedgeCircle.Vector = Point.Parse( xmlElemnt2.GetAttribute( "Vector" ) );
																			wedgeCircle.Radius = StringConvert.ToDouble( xmlElemnt2.GetAttribute( "Radius" ) );
																			this.wedgeCircleList.Add( wedgeCircle );
																		}
																		else
																			if( xmlElemnt2.Name == "WedgeCylinderForSpiralDuct" )
																			{
																				Circle wedgeCircle = new Circle();
																				wedgeCircle.Center = Point.Parse( xmlElemnt2.GetAttribute( "Center" ) );
																				wedgeCircle.Normal = Point.Parse( xmlElemnt2.GetAttribute( "Normal" ) );
																				wedgeCircle.Vector = Point.Parse( xmlElemnt2.GetAttribute( "Vector" ) );
																				wedgeCircle.Radius = StringConvert.ToDouble( xmlElemnt2.GetAttribute( "Radius" ) );
																				this.wedgeCylinderForSpiralList.Add( wedgeCircle );
																			}
																}
															}
			}

			GC.KeepAlive( this );
			return true;
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// XML要素にデータを保存する
		/// </summary>
		public override void SaveToXml( XmlDocument doc, XmlElement xmlElement )
		{
			// Base data is written first, then the fields in the order shown in the layout below.
			base.SaveToXml( doc, xmlElement );

			SaveToXml_AddElement( doc, xmlElement, "Count", count.ToString() );
			SaveToXml_AddElement( doc, xmlElement, "Name", this.name );
			SaveToXml_AddElement( doc, xmlElement, "BaseFloorName", this.baseFloorName );
			SaveToXml_AddElement( doc, xmlElement, "SizeText", this.sizeText );
			SaveToXml_AddElement( doc, xmlElement, "PurposeName", this.purposeName );
			SaveToXml_AddElement( doc, xmlElement, "Pressure", this.pressure );
			SaveToXml_AddElement( doc, xmlElement, "Method", this.method );
			SaveToXml_AddElement( doc, xmlElement, "Material", this.material );
			// lengthRealLines is not among the elements written here.
			SaveToXml_AddElement( doc, xmlElement, "Thickness", this.thickness.ToString() );
			SaveToXml_AddElement( doc, xmlElement, "FlangeSize", this.flangeSize.ToString() );

			// The WedgeEntities and WedgeFigures group elements are always written, even when
			// empty, so a load always finds the groups.
			XmlElement xmlElementGroup =
				doc.CreateElement( "WedgeEntities", xmlElement.NamespaceURI );
			xmlElement.AppendChild( xmlElementGroup );
			foreach( EntityKey entityKey in this.wedgeEntityKeySet )
			{
				XmlElement xmlElementGroup1 =
					doc.CreateElement( "WedgeEntity", xmlElementGroup.NamespaceURI );
				xmlElementGroup.AppendChild( xmlElementGroup1 );

				// Writes the two parts of EntityKey under the attribute names that LoadFromXml
				// reads back.
				xmlElementGroup1.SetAttribute( "ExternalID", entityKey.ExternalID.ToString() );
				xmlElementGroup1.SetAttribute( "ID", entityKey.EntityID.ToString() );
			}

			XmlElement xmlElementFigures =
				doc.CreateElement( "WedgeFigures", xmlElement.NamespaceURI );
			xmlElement.AppendChild( xmlElementFigures );

			foreach( Rectangle rectangle in this.wedgeRectangleList )
			{
				XmlElement xmlElementRectangle =
					doc.CreateElement( "WedgeRectangle", xmlElementFigures.NamespaceURI );
				xmlElementFigures.AppendChild( xmlElementRectangle );

				// Points are written with their ToString form, which LoadFromXml reads back with
				// Point.Parse.
				xmlElementRectangle.SetAttribute( "Center", rectangle.Center.ToString() );
				xmlElementRectangle.SetAttribute( "Normal", rectangle.Normal.ToString() );
				xmlElementRectangle.SetAttribute( "Vector", rectangle.Vector.ToString() );
				xmlElementRectangle.SetAttribute( "Width", rectangle.Width.ToString() );
				xmlElementRectangle.SetAttribute( "Height", rectangle.Height.ToString() );
			}
			foreach( Circle circle in this.wedgeCircleList )
			{
				XmlElement xmlElementCircle =
					doc.CreateElement( "WedgeCircle", xmlElementFigures.NamespaceURI );
				xmlElementFigures.AppendChild( xmlElementCircle );

				xmlElementCircle.SetAttribute( "Center", circle.Center.ToString() );
				xmlElementCircle.SetAttribute( "Normal", circle.Normal.ToString() );
				xmlElementCircle.SetAttribute( "Vector", circle.Vector.ToString() );
				xmlElementCircle.SetAttribute( "Radius", circle.Radius.ToString() );
			}
			foreach( Circle circle in this.wedgeCylinderForSpiralList )
			{
				XmlElement xmlElementCircle =
					doc.CreateElement( "WedgeCylinderForSpiralDuct", xmlElementFigures.NamespaceURI );
				xmlElementFigures.AppendChild( xmlElementCircle );

				xmlElementCircle.SetAttribute( "Center", circle.Center.ToString() );
				xmlElementCircle.SetAttribute( "Normal", circle.Normal.ToString() );
				xmlElementCircle.SetAttribute( "Vector", circle.Vector.ToString() );
				xmlElementCircle.SetAttribute( "Radius", circle.Radius.ToString() );
			}

			GC.KeepAlive( this );
		}
		//================================================================================
		//
		// XML要素
		//
		//		<Count>...</Count>
		//		<Name>...</Name>
		//		<BaseFloorName>...</BaseFloorName>
		//		<SizeText>...</SizeText>
		//		<PurposeName>...</PurposeName>
		//		<Pressure>...</Pressure>
		//		<Method>...</Method>
		//		<Material>...</Material>
		//		<Thickness>...</Thickness>
		//		<FlangeSize>...</FlangeSize>
		//		<WedgeEntities>
		//			<WedgeEntity ExternalID="..." ID="..." />
		//		</WedgeEntities>
		//		<WedgeFigures>
		//			<WedgeRectangle Center="..." Normal="..." Vector="..." Width="..." Height="..."/>
		//			<WedgeCircle Center="..." Normal="..." Vector="..." Radius="..."/>
		//			<WedgeCylinderForSpiralDuct Center="..." Normal="..." Vector="..." Radius="..."/>
		//		</WedgeFigures>

		//--------------------------------------------------------------------------------
		/// <summary>
		/// XML要素に値を追加する
		/// </summary>
		static internal void SaveToXml_AddElement( XmlDocument doc, XmlElement xmlElement, string name, string value )
		{
			// Creates the child element in the parent's namespace, so the saved elements share one
			// namespace and match by name on load.
			XmlElement xmlElementValue = doc.CreateElement( name, xmlElement.NamespaceURI );
			xmlElement.AppendChild( xmlElementValue );
			xmlElementValue.InnerText = value;
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 部品ダクトチャート作成/CSVファイルに保存する
		/// </summary>
		public void SaveToCsv( CSVDocument doc, IList<string> propertyKeys )
		{
			// Row layout: block name, block number, count, base floor, name, size, then one column
			// per property key.
			List<string> strings = new List<string>();

			strings.Add( this.ParentChartCreateBlock.BlockKey.Name );
			strings.Add( this.ParentChartCreateBlock.BlockKey.Number.ToString() );
			strings.Add( this.count.ToString() );
			strings.Add( this.baseFloorName );
			strings.Add( this.name );
			strings.Add( this.sizeText );

			foreach( string propertyKey in propertyKeys )
			{
				string value = null;
				// A property with no value still gets an empty cell, so every row has the same
				// number of columns for a given key list.
				if( this.TryGetPropertyValue( propertyKey, ref value ) )
					strings.Add( value );
				else
					strings.Add( "" );
			}

			doc.AddLine( strings );

			GC.KeepAlive( this );
		}
	}

	//================================================================================
	/// <summary>
	/// 部品ダクトチャート作成ブロック
	/// </summary>
	public class RectDuctPartChartCreateBlock : ChartCreateBlock
	{
		//--------------------------------------------------
		// コンストラクタ
		public RectDuctPartChartCreateBlock( NumberingKey numberingKey )
			: base( numberingKey )
		{
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// ChartCreateItemの新規作成
		/// </summary>
		public override ChartCreateItem NewChartCreateItem()
		{
			// Every item this block creates is a RectDuctPartChartCreateItem, which makes the cast
			// in Initialize valid.
			return new RectDuctPartChartCreateItem( this );
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		public override bool Initialize(
			Database database,
			List<NumberingKey> numberingKeys, List<NumberingBlock> numberingBlocks,
			IList<string> propertyKeys, EntityTreeNodes entityTreeNodes, ChartCreateOption option )
		{
			if( !base.Initialize( database, numberingKeys, numberingBlocks, propertyKeys, entityTreeNodes, option ) )
				return false;

			RectDuctPartChartCreateItem rectDuctPartChartCreateItem;

			//--------------------------------------------------------------------------------
			// InchargeRoot直下の部品ダクトチャート作成項目の数の取得
			List<NumberingItem> numberingItems = new List<NumberingItem>();
			NumberingItem numberingItemForSize = null;
			// Flattens the sorted items of all numbering blocks in order; the very first item
			// becomes the one whose attributes describe the whole chart row.
			foreach( NumberingBlock numberingBlock in numberingBlocks )
			{
				foreach( NumberingItem numberingItem in numberingBlock.GetSortedNumberingItems() )
				{
					if( numberingItemForSize == null )
					{
						numberingItemForSize = numberingItem;
					}
					numberingItems.Add( numberingItem );
				}
			}
			// With no numbering items at all, the block fails and has no chart item.
			if( numberingItems.Count == 0 )
			{
				GC.KeepAlive( this );
				return false;
			}

			List<NumberingItem> newNumberingItems = new List<NumberingItem>();
			// Only the first item is passed on, so the chart item reads its attributes while Count
			// carries the total.
			newNumberingItems.Add( numberingItemForSize );

			rectDuctPartChartCreateItem = (RectDuctPartChartCreateItem)this.NewChartCreateItem();
			// Count is the total over all numbering blocks; for example, blocks with 3 and 4 items
			// give a single chart item with Count 7.
			rectDuctPartChartCreateItem.Count = numberingItems.Count;
			if( !rectDuctPartChartCreateItem.Initialize( database, newNumberingItems, propertyKeys, entityTreeNodes ) )
			{
				GC.KeepAlive( this );
				return false;
			}
			// The item is added only after it has initialized successfully, so each block holds at
			// most one item.
			this.chartCreateItems.Add( rectDuctPartChartCreateItem );

			GC.KeepAlive( this );
			return true;
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 部品ダクトチャート作成/CSVファイルに保存する
		/// </summary>
		public void SaveToCsv( CSVDocument doc, IList<string> propertyKeys )
		{
			// Items of any other type are skipped, so only rectangular part items become rows.
			foreach( ChartCreateItem obj in this )
			{
				RectDuctPartChartCreateItem chartCreateItem = obj as RectDuctPartChartCreateItem;
				if( chartCreateItem != null )
				{
					chartCreateItem.SaveToCsv( doc, propertyKeys );
				}
			}
			GC.KeepAlive( this );
		}
	}

	//================================================================================
	/// <summary>
	/// 部品ダクトチャート作成ドキュメント
	/// </summary>
	public class RectDuctPartChartCreateDocument : ChartCreateDocument
	{
		//--------------------------------------------------
		// コンストラクタ
		public RectDuctPartChartCreateDocument()
		{
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// ChartCreateBlockの新規作成
		/// </summary>
		public override ChartCreateBlock NewChartCreateBlock( NumberingKey numberingKey )
		{
			return new RectDuctPartChartCreateBlock( numberingKey );
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 部品ダクトチャート作成/CSVファイルに保存する
		/// </summary>
		public void SaveToCsv( string fileName, Encoding encoding, IList<string> propertyKeys, bool isAppendMode )
		{
			CSVDocument doc = new CSVDocument();
			// 指定CSVが存在する場合は、指定CSVに出力。
			// 指定CSVがなく、テンプレートも存在しない場合は、指定CSVは作らず処理終了。
			// テンプレートがある場合はテンプレートの見出し＋指定見出しで、見出し作成。
			if( isAppendMode && doc.Load( fileName, false ) ) {} // 追加モードで存在すれば開く。
			else
			{
				// Starts again from an empty document, so anything left by a failed append load is
				// discarded.
				doc = new CSVDocument();
				string[] sa;
				string templatePath = Directories.Templates + @"CSVTemplateRectDucUnit.csv";
				CSVDocument doc2 = new CSVDocument();
				// Without the template file nothing is written and no CSV file is created.
				if( !doc2.Load( templatePath, false ) )
				{
					GC.KeepAlive( this );
					return;
				}
				// The template's first line is the header base; extra column titles are appended
				// to it.
				List<string> csvLine = doc2[0];
				foreach( string propertyKey in propertyKeys )
				{
					sa = null;
					if( TemplateUtility.TryGetPropertyNameFormat( propertyKey, ref sa ) == true )
					{
						// Takes the third element of the format that TemplateUtility resolves;
						// keys it cannot resolve add no header column.
						csvLine.Add( sa[2] );
					}
				}
				doc.AddLine( csvLine );//見出し。
			}

			// Rows are added after the header, or after the existing content in append mode, and
			// the whole document is then written to fileName.
			this.SaveToCsv( doc, propertyKeys );
			doc.Save( fileName, encoding );

			GC.KeepAlive( this );
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 部品ダクトチャート作成/CSVファイルに保存する
		/// </summary>
		public void SaveToCsv( CSVDocument doc, IList<string> propertyKeys )
		{
			// Blocks are written in enumeration order; blocks of any other type add nothing.
			foreach( ChartCreateBlock chartCreateBlock in this )
			{
				RectDuctPartChartCreateBlock rectDuctPartChartCreateBlock =
					chartCreateBlock as RectDuctPartChartCreateBlock;
				if( rectDuctPartChartCreateBlock != null )
				{
					rectDuctPartChartCreateBlock.SaveToCsv( doc, propertyKeys );
				}
			}
			GC.KeepAlive( this );
		}
	}

	//================================================================================
	//================================================================================
	/// <summary>
	/// 部品ダクトチャート作成ユーティリティ
	/// </summary>
	public class RectDuctPartChartCreateUtility : ChartCreateUtility
	{
		//--------------------------------------------------
		// コンストラクタ
		public RectDuctPartChartCreateUtility()
		{
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// 文書の作成
		/// </summary>
		public override ChartCreateDocument NewChartCreateDocument(
			Database database,
			NumberingDictionary numberingDictionary,
			TemplateDocumentInfo templateDocumentInfo,
			Dictionary<string, string> documentAttributes,
			ChartCreateOption option )
		{
			// Initializes the document for the Fabricate classification; if that fails, null is
			// returned instead of a partly built document.
			ChartCreateDocument chartCreateDocument = new RectDuctPartChartCreateDocument();

			if( !chartCreateDocument.Initialize( database, NumberingClassification.Fabricate, numberingDictionary,
				templateDocumentInfo, documentAttributes, option ) )
			{
				GC.KeepAlive( this );
				return null;
			}
			return chartCreateDocument;
		}
	}
}
