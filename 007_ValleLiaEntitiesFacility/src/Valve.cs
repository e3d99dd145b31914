/*
 * Models a facility part placed on a pipe or duct route (valves, gauges, meters, sprinklers,
 * dampers and similar) as a drawing entity. It keeps three things of its own: an aggregation flag,
 * a systematic name and number, and an optional SprinklerSetting that is only created when a
 * spray-circle value is first changed. It also works out derived values from its alignment and
 * ports, such as the formatted size, the facing angle and the option lists. Every mutating setter
 * calls Backup before it changes state. Readers and writers reach the data by name through
 * GetParameter, SetParameter, Read and Write, and the CEQ export, primitive building and
 * aggregation paths pick a layout from the shape type, entity type and port count.
 */
namespace ValleLia.Entities.Facility
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Runtime.CompilerServices;
	using Databases;
	using Drawing;
	using ValleLia.Drawing;
	using Layer = ValleLia.Drawing.Layer;
	using Entities;
	using Entities.FacilityItems;
	using Math;
	using Primitives;
	using Tools;
	using Point = ValleLia.Math.Point;

	/// <summary>
	/// 弁類エンティティのクラスです。
	/// </summary>
	[Serializable]
	public class Valve : FacilityEntity, IMeasure, IYFabricateListUpForValveJoint
	{
		/// <summary>集計時の付属品を取得しない。</summary>
		private bool nonAggregateOption = false;

		/// <summary>撒水エリアの設定</summary>
		private SprinklerSetting? sprinklerSetting = null;

		/// <summary>艤装トラバース用 系統名</summary>
		private string systematicNameValveJoint = string.Empty;
		/// <summary>艤装トラバース用 系統番号</summary>
		private short systematicNumValveJoint = -1;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Valve()
		{
			// 初期設定
			this.systematicNameValveJoint = string.Empty;
			// Starts with no systematic code: an empty name and -1 as the number, which
			// IsExistSystematicValue and GetParameter both treat as not entered.
			this.systematicNumValveJoint = -1;
		}

		/// <summary>整形サイズを取得します。</summary>
		public string FormatedSize
		{
			get
			{
				// The template comes from settings and falls back to one link whose body splits on
				// ':' into "{#Link#}", "0", "PartsSubSet.PartsSubSetCode", "" and "材料の略号". Field 2
				// picks the property info and field 3 is the extra argument to GetPropertyText.
				string exp = Application.Settings.GetString("StaticSettings.Facility.SizeFormatValve", string.Concat("{#Link#}:0:PartsSubSet.PartsSubSetCode::", "材料の略号", "{#/Link#}"));

				// Output is built by appending literal text and resolved link values in template
				// order.
				string result = string.Empty;

				int i;
				// Each pass consumes the template up to and including the first closing marker, so
				// the loop ends once no opening marker remains.
				for (i = exp.IndexOf("{#Link#}"); i >= 0; i = exp.IndexOf("{#Link#}"))
				{
					// Copies the literal text that sits before the link unchanged.
					result += exp.Substring(0, i);


					// The link body runs from the opening marker to the first closing marker. That
					// closing marker has to come after the opening one, or Substring gets a
					// negative length.
					string shiki = exp.Substring(i, exp.IndexOf("{#/Link#}") - i);

					// The body needs at least four colon-separated fields, because indexes 2 and 3
					// are read without a length check.
					string[] shikiFormat = shiki.Split(':');
					
					string sec = shikiFormat[2];
					string fir = shikiFormat[3];

					// Resolves the link by looking up the property info named in field 2 and
					// passing field 3 to GetPropertyText. For the default template that is
					// "PartsSubSet.PartsSubSetCode" with an empty second argument.
					string value = GetPropertyText(Application.PropertyInfos[sec],fir);

					// 9 is the length of "{#/Link#}", so the remaining template starts right after
					// the closing marker.
					exp = exp.Substring(exp.IndexOf("{#/Link#}") + 9);
					// A design symbol with a fifth field "品番" drops the "[サイズ未定]" text that
					// PartsItemName returns for an unfixed size, leaving nothing in its place.
					if (this.IsDesignSymbol() && shikiFormat.Length > 4 && shikiFormat[4] == "品番" && value == "[サイズ未定]")
					{
					}
					else
					{
						result += value;
					}
				}
				// Text after the last link is appended as is.
				if (!string.IsNullOrEmpty(exp))
				{
					result += exp;
				}
				// GC.KeepAlive(this) only keeps this instance reachable until this point. The same
				// call recurs throughout the class before returns.
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>整形サイズを取得します。</summary>
		public string FormatedSizeOld
		{
			get
			{
				// Builds the abbreviation "略号" plus a size. For example, "略号" of "GV" and an item
				// name of "50A  " give "GV50A".
				string partsItemName = this.PartsItemName;
				string size;
				if (!string.IsNullOrEmpty(partsItemName))
				{
					partsItemName = partsItemName.TrimEnd();
					// TrimEnd removes only trailing whitespace from the item name before it is
					// appended.
					size = this.GetPropertyValue("略号") + partsItemName;
				}
				else
				{
					// Without an item name, the Value1 of port 1 stands in as the size, converted
					// with ToString.
					ChainedItem chainedItem = this.get_ChainedItem(1);
					if (this.get_ChainedItem(1) != null)
					{
						double dimension;
						dimension = chainedItem.Size.Value1;
						size = this.GetPropertyValue("略号") + dimension.ToString();
					}
					else
					{
						// With no item name and no port 1, only the abbreviation is returned.
						size = this.GetPropertyValue("略号");
					}
				}

				return size;
			}
		}

		/// <summary>
		/// 弁の正面の角度
		/// </summary>
		public double AngleOfValve
		{
			get
			{
				double angle;

				// Two cases: when IsNearXY holds for Vector the angle is measured directly in XY,
				// otherwise YVector is projected into a plane built around Vector.
				Point ps = this.Vector;

				if (ps.IsNearXY())
				{
					Point v1 = Point.XVector;
					// Point.Angle gives the angle between YVector and the X axis. The sign is
					// added afterwards from the Y component.
					angle = Point.Angle(this.YVector, v1);

					Point ds = this.YVector;

					// A negative Y turns the angle negative. For example, a YVector pointing along
					// -Y gives -90 rather than 90.
					if (ds.Y < 0.0)
					{
						angle *= -1.0;
					}
				}
				else
				{
					Point v1 = this.Vector;
					// Z × Vector gives a direction perpendicular to both Vector and Z. It is
					// normalised before the second cross product.
					Point v2 = Point.Cross(Point.ZVector, v1);
					Point unitVector = v2.UnitVector();

					// Vector × that unit vector gives an axis perpendicular to Vector, and
					// normalising it makes it the second axis of the projection plane.
					Point v11 = Point.Cross(this.Vector, unitVector);
					unitVector = v11.UnitVector();

					// ToPlane maps onto the plane built from -Vector and that axis, so AngleXY of
					// the mapped YVector measures the rotation about Vector.
					Matrix to = Matrix.ToPlane(-this.Vector, unitVector);

					Point point = this.YVector * to;
					angle = point.AngleXY();

				}
				GC.KeepAlive(this);

				return angle;
			}
			set
			{
				// Backup runs before any change so that the previous alignment can be restored.
				this.Backup();
				// The requested angle is normalised with Angle.Revise360 before use.
				value = Angle.Revise360(value);
				PartsAlignmentInfo information = this.PartsAlignmentInfo;

				Point ss = this.Vector;

				// In the IsNearXY case the normal is rebuilt from scratch: the X axis rotated
				// about Z by value + 90 degrees.
				if (ss.IsNearXY())
				{
					Matrix to = Matrix.RotationV(Point.ZVector, value + 90.0);
					Point point = Point.XVector * to;
					information.Normal = point;
				}
				else
				{
					// Otherwise the existing normal is rotated about Vector by the difference from
					// the current angle. For example, a current angle of 30 and a requested 120
					// rotate it by 90. AngleOfValve still reads the old alignment here, because
					// the new one is only assigned afterwards.
					Matrix to = Matrix.RotationV(this.Vector, value - this.AngleOfValve);
					Point point = information.Normal * to;

					information.Normal = point;
				}

				// The modified copy has to be assigned back through the property for the new
				// normal to take effect.
				this.PartsAlignmentInfo = information;

				// 自身がコンテナの場合は子エンティティも動かす
				DbEntities containers = new DbEntities();
				// The collection holds only this entity, so GetContainerEntities returns just the
				// containers tied to this valve.
				containers.Add(this.FindEntity(this.ID));

				// Each returned container rotates its own child entities about the axis to the new
				// angle value.
				Dictionary<uint, DbEntities> containerEntities = Container.GetContainerEntities(containers);
				foreach (uint key in containerEntities.Keys)
				{
					Container? con = this.FindEntity(key) as Container;
					if(con != null)
					{
						con.AxisRotationContainer(containerEntities[key], value);
					}

				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 集計時の付属品を取得しない。
		/// </summary>
		public override bool NonAggregateOption
		{
			get
			{
				// Without the option flag on Application.Info the getter reports true whatever the
				// stored field holds. The setter still stores its value.
				if(!Application.Info.PolykanOption)
				{
					GC.KeepAlive(this);
					return true;
				}
				return this.nonAggregateOption;
			}
			set
			{
				// Backup and assignment happen only on a real change, so setting the same value
				// leaves the undo history untouched.
				if (this.nonAggregateOption != value)
				{
					this.Backup();
					this.nonAggregateOption = value;
				}
			}
		}

		/// <summary>
		/// パーツIDを設定取得します。
		/// </summary>
		public override PartsID PartsID
		{
			set
			{
				// After the base assignment, a part that IsPipe_Sprinkler no longer accepts loses
				// its spray settings entirely.
				base.PartsID = value;

				// Clearing the settings makes every spray-circle getter fall back to the
				// SprinklerSetting defaults again.
				if (!this.IsPipe_Sprinkler())
				{
					this.sprinklerSetting = null;
				}
			}
		}

		/// <summary>
		/// スプリンクラーの散水エリア半径
		/// </summary>
		public int SprayWaterCircleRadius
		{
			get
			{
				// With no settings object the default radius is returned, so a valve that was
				// never edited still reports a radius.
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return SprinklerSetting.defaultRadius;
				}
				int radius = sprinklerSetting.Radius;

				GC.KeepAlive(this);
				return radius;
			}
			set
			{
				// Negative radii are ignored. The comparison uses the getter, so assigning the
				// default radius to a valve without settings creates nothing.
				if (value >= 0 && this.SprayWaterCircleRadius != value)
				{
					this.Backup();
					// The settings object is created lazily on the first real change. The color,
					// width, pattern, paint and visibility setters below follow the same pattern.
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting.Radius = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// スプリンクラーの散水エリア線色
		/// </summary>
		public short SprayWaterCircleColor
		{
			get
			{
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return SprinklerSetting.defaultColor;
				}
				short color = sprinklerSetting.Color;

				GC.KeepAlive(this);
				return color;
			}
			set
			{
				// No range check applies here, unlike the radius: any short value that differs
				// from the current or default color is stored.
				if (this.SprayWaterCircleColor != value)
				{
					this.Backup();
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting.Color = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// スプリンクラーの散水エリア線幅
		/// </summary>
		public short SprayWaterCircleWidth
		{
			get
			{
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return SprinklerSetting.defaultWidth;
				}
				short width = sprinklerSetting.Width;

				GC.KeepAlive(this);
				return width;
			}
			set
			{
				if (this.SprayWaterCircleWidth != value)
				{
					this.Backup();
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting.Width = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// スプリンクラーの散水エリア線種
		/// </summary>
		public short SprayWaterCirclePattern
		{
			get
			{
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return SprinklerSetting.defaultPattern;
				}
				short pattern = sprinklerSetting.Pattern;

				GC.KeepAlive(this);
				return pattern;
			}
			set
			{
				if (this.SprayWaterCirclePattern != value)
				{
					this.Backup();
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting.Pattern = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// スプリンクラーの散水エリアペイント
		/// </summary>
		public PaintFlags SprayWaterCirclePaint
		{
			get
			{
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return SprinklerSetting.defaultPaint;
				}
				PaintFlags paint = sprinklerSetting.Paint;


				GC.KeepAlive(this);
				return paint;
			}
			set
			{
				if (this.SprayWaterCirclePaint != value)
				{
					this.Backup();
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting.Paint = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 散水エリアを表示するか
		/// </summary>
		[IndexerName("ShowSprayWaterCircle")]
		public bool this[uint viewID]
		{
			get
			{
				// Visibility is kept per view ID in the settings, and a valve without settings is
				// hidden in every view.
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return false;
				}
				bool result = sprinklerSetting[viewID];

				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Comparing through the getter means that setting false on a valve without
				// settings creates nothing.
				if (this[viewID] != value)
				{
					this.Backup();
					if (this.sprinklerSetting == null)
					{
						this.sprinklerSetting = new SprinklerSetting();
					}
					this.sprinklerSetting[viewID] = value;


					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// 散水エリアのデータ
		/// </summary>
		public SprinklerSetting? SprayWaterCircleData
		{
			get
			{
				// Returns null when no settings exist. This lets callers tell "never set" apart
				// from default values.
				SprinklerSetting? sprinklerSetting = this.sprinklerSetting;

				if (sprinklerSetting == null)
				{
					return null;
				}
				// A clone is handed out, so changes made by the caller do not reach this valve.
				// SetSprayWaterCircleData is the way to write data back.
				SprinklerSetting result = sprinklerSetting.Clone();


				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 構造物情報を設定
		/// </summary>
		/// <param name="name">情報名</param>
		/// <param name="value">設定値</param>
		/// <returns>true:制御済み</returns>
		private bool SetContainerParameter(string name, string value)
		{
			// Handles container-level names. The result is true when the name was consumed, which
			// stops SetParameter from trying anything else.
			if (this.FindEntity(this.ContainerID) is not Container container)
			{
				// Without a container, "Valve" is still reported as handled but nothing changes.
				switch (name)
				{
					case "Valve":
						GC.KeepAlive(this);
						return true;

				}
			}
			else
			{
				switch (name)
				{
					case "Valve":
						{
							string value2 = "";
							// The value is used as a parts folder path. Its "形状タイプ" property, or
							// an empty string when the folder is not found, goes along with it to
							// the container.
							PartsFolder partsFolder = this.GetPartsSheets().GetPartsFolder(value);

							if (partsFolder != null)
							{
								value2 = partsFolder.GetPropertyValue("形状タイプ");
							}
							// The container, not this entity, applies the new work path, and it is
							// given this entity's ID.
							container.SetWorkPath(value, value2, this.ID);
							GC.KeepAlive(this);
							return true;
						}
				}
			}
			// Any other name, with or without a container, returns false so the caller can treat
			// it as unhandled.
			return false;
		}

		/// <summary>
		/// ノードのパーツサイズ種類を取得します。
		/// </summary>
		/// <returns>パーツサイズ種類</returns>
		private string? GetNearRouteSizeKind()
		{
			// Finds the size kind "サイズ種類" of a neighbouring route part. It returns null when there
			// is no node, no neighbour, or the neighbour is not a FacilityEntity.
			ContainerNode? myNode = this.GetContainerNode();
			if (myNode != null)
			{
				// The parent-side node is preferred, and branch 0 is only tried when there is no
				// parent-side node.
				ContainerNode? nearNode = myNode.GetRouteNodeOfParentSide();
				if (nearNode == null)
				{
					nearNode = myNode.GetRouteNodeOfBranchSide(0);
				}
				if (nearNode != null && this.FindEntity(nearNode.ID) is FacilityEntity entity)
				{
					string kindName = entity.GetPropertyValue("サイズ種類");
					GC.KeepAlive(this);
					return kindName;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// プロパティのSize値を取得します。
		/// </summary>
		/// <returns>プロパティのSize値</returns>
		private string GetPropertySize()
		{
			ContainerNode? containerNode = this.GetContainerNode();
			// The size shown is port 1's Value1. For example, 50.0 becomes "50" through ToString.
			if(this.ChainedItems != null && this.ChainedItems.ContainsKey(1))
			{
				// On a wedge node that also has port 2, port 2's size is reported instead of port
				// 1's.
				if(containerNode != null && containerNode.IsWedgeNode() && this.ChainedItems.ContainsKey(2))
				{
					double dimension2;
					dimension2 = this.get_ChainedItem(2).Size.Value1;
					string value2 = dimension2.ToString();
					GC.KeepAlive(this);
					return value2;
				}
				double dimension;
				dimension = this.get_ChainedItem(1).Size.Value1;
				string value = dimension.ToString();
				GC.KeepAlive(this);
				return value;
			}
			GC.KeepAlive(this);
			// Without port 1 the result is an empty string, which SetParameter treats as "no
			// current size".
			return "";
		}

		/// <summary>散水エリアのデータを設定</summary>
		/// <param name="source">散水エリアデータ</param>
		public void SetSprayWaterCircleData(SprinklerSetting? source)
		{
			// A null source is ignored rather than clearing the existing settings.
			if (source != null)
			{
				this.Backup();
				if (this.sprinklerSetting == null)
				{
					this.sprinklerSetting = new SprinklerSetting();
				}
				// Copy fills the existing or freshly created settings from the source, so this
				// valve keeps its own object.
				this.sprinklerSetting.Copy(source);

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		///艤装トラバース用 系統名を取得または設定する
		/// </summary>
		public virtual string YSystematicNameForValveJoint
		{
			get
			{
				return this.systematicNameValveJoint;
			}
			set
			{
				// Unchanged values return early so that no Backup is taken.
				if (this.systematicNameValveJoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.systematicNameValveJoint = value;
			}
		}

		/// <summary>
		/// 艤装トラバース用 系統番号を取得または設定する
		/// </summary>
		public virtual short YSystematicNumberForValveJoint
		{
			get
			{
				return this.systematicNumValveJoint;
			}
			set
			{
				if (this.systematicNumValveJoint == value)
				{
					return;
				}
				this.Backup();
				this.systematicNumValveJoint = value;
			}
		}

		/// <summary>
		/// 艤装トラバース用 系統コードが入力されているか
		/// </summary>
		/// <returns>true:入力済み</returns>
		public virtual bool IsExistSystematicValue()
		{
			// Both parts must be set: a non-empty name and a number above zero. The default of -1
			// and a number of 0 both count as not entered.
			return !string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0;
		}

		/// <summary>
		/// 付属品属性をオプション名として取得します。
		/// </summary>
		public override string OptionNames
		{
			get
			{
				// The comma-joined result is kept aligned with Options: every block is padded with
				// empty names until it is as long as the longer of the names and options lists.
				List<string> list = new();

				ExchangeNameSettings exchangeNameSettings = new ExchangeNameSettings();
				exchangeNameSettings.LoadValve(this.DocumentSettings);

				// The exchange-name settings are loaded from the document each time the property
				// is read. They are then searched by the part's full ID.
				ExchangeNameSetting? data = exchangeNameSettings.GetValveExchangeName(this.PartsID.FullID);
				if(data != null)
				{
					if(1 <= data.NamesOfOption.Count)
					{
						list.AddRange(data.NamesOfOption);
					}
					// Padding example: one name "A" and three options give "A", "", "", which
					// joins to "A,,".
					int add = data.Options.Count - data.NamesOfOption.Count;
					if (0 < add)
					{
						do
						{
							list.Add("");
						}
						while (0 < --add);
					}
				}

				// Destination options add a second block after the exchange-name block, padded in
				// the same way.
				if (this.IsDestinationOptionsEnable())
				{
					DestinationData? destData = this.GetDestinationData();
					if (destData != null)
					{
						IList<string> optionNames = destData.OptionNames;
						IList<string> names = destData.Options;

						if (1 <= optionNames.Count)
						{
							list.AddRange(optionNames);
						}
						int addOptions = names.Count - optionNames.Count;
						if (0 < addOptions)
						{
							do
							{
								list.Add("");
							}
							while (0 < --addOptions);
						}
					}
				}
				// Items are joined with commas and no escaping, so a name that itself contains a
				// comma would shift later positions.
				string result = string.Join(",", list);

				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// 付属品属性をオプションとして取得します。
		/// </summary>
		public override string Options
		{
			// Mirrors OptionNames but pads the options to the names' length, so position i in both
			// strings refers to the same option.
			get
			{
				List<string> list = new();

				ExchangeNameSettings exchangeNameSettings = new ExchangeNameSettings();
				exchangeNameSettings.LoadValve(this.DocumentSettings);

				ExchangeNameSetting? data = exchangeNameSettings.GetValveExchangeName(this.PartsID.FullID);
				if (data != null)
				{
					if (1 <= data.Options.Count)
					{
						list.AddRange(data.Options);
					}
					// For example, two names and one option "x" give "x", "".
					int add = data.NamesOfOption.Count - data.Options.Count;
					if (0 < add)
					{
						do
						{
							list.Add("");
						}
						while (0 < --add);
					}
				}
				if (this.IsDestinationOptionsEnable())
				{
					DestinationData? destData = this.GetDestinationData();
					if (destData != null)
					{
						IList<string> optionNames = destData.OptionNames;
						IList<string> names = destData.Options;
						if (1 <= names.Count)
						{
							list.AddRange(names);
						}
						int addOptions = optionNames.Count - names.Count;
						if (0 < addOptions)
						{
							do
							{
								list.Add("");
							}
							while (0 < --addOptions);
						}
					}
				}

				string result = string.Join(",", list);

				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>センターラインを表示するか</summary>
		/// <returns>true:表示する</returns>
		public override bool IsShowCenterLine()
		{
			return true;
		}

		/// <summary>工事区に関する処理情報を取得します。</summary>
		/// <param name="name">属性名</param>
		/// <returns>処理情報</returns>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// A "Height" change asks the container for no work at all.
			if(name == "Height")
			{
				GC.KeepAlive(this);
				return ContainerNode.WorkFlag.None;
			}
			ContainerNode.WorkFlag result = base.GetContainerNodeWorkFlag(name);

			// When the base would demand an unconditional remake, "Valve" is downgraded to an
			// attribute remake, and other names keep the base result.
			if (result == ContainerNode.WorkFlag.RemakeUnconditional)
			{
				result = name switch
				{
					"Valve" => ContainerNode.WorkFlag.RemakeAttribute,
					_ => result,
				};
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>CEQフォーマット情報を取得します。</summary>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>CEQフォーマット情報(nullの時は出力しない)</returns>
		public override string[]? GetCEQFormat(CEQExportFile ceqFile)
		{
			// The base builds the common row. A null from it means this entity is not exported.
			string[]? format = this.GetCEQFormatBase(ceqFile);

			if (format == null)
			{
				return null;
			}
			string shapeType = this.GetPropertyValue("形状タイプ");
			
			
			if (this.IsPipe())
			{
				// For pipes the shape type chooses the layout. "C" must match exactly, while the
				// other letters are matched only as prefixes.
				if (shapeType == "C")
				{
					GC.KeepAlive(this);
					return this.GetCEQFormat1Port(format, ceqFile);
				}
				// Shape types starting with L, B or S go to the two-port layout, for example
				// "L-90".
				if (shapeType.StartsWith("L") || shapeType.StartsWith("B") || shapeType.StartsWith("S"))
				{
					GC.KeepAlive(this);
					return this.GetCEQFormat2Port(format, ceqFile);
				}
				if (shapeType.StartsWith("T") || shapeType.StartsWith("Y"))
				{
					GC.KeepAlive(this);
					return this.GetCEQFormat3Port(format, ceqFile);
				}
				// Any other pipe shape gets the layout that carries no port data.
				return this.GetCEQFormatOther(format, ceqFile);
			}

			// Ducts are only exported when their shape type starts with S, and they use the damper
			// layout.
			if (this.IsDuct() && shapeType.StartsWith("S"))
			{
				GC.KeepAlive(this);
				return this.GetCEQFormatDamper(format, ceqFile);
			}
			
			// Entities that are neither pipes nor ducts produce no row.
			return null;
		}

		/// <summary>CEQファイル用のNode要素を取得します。</summary>
		/// <param name="node">先行Node要素(先行パーツがない時はnull)</param>
		/// <param name="isParent">親要素か</param>
		/// <param name="nodeBefore">CEQViewのノード</param>
		/// <param name="reverse">正逆判定</param>
		/// <returns>Node要素情報</returns>
		public override ContainerNode?[] GetCEQNodes(ContainerNode? node, bool isParent, ContainerNode? nodeBefore, ref bool reverse)
		{
			// Ports 1 to 4 are read from the chain array, so it must have at least five entries.
			var chains = this.GetCEQNodeChains();

			// Direction is only examined for shape type "S" when a preceding node is known. The
			// reverse flag is passed by reference and is only ever set to true here.
			if (nodeBefore != null && this.GetPropertyValue("形状タイプ") == "S")
			{
				ContainerNode? nodeBranch1 = chains[1].Node;
				if (nodeBranch1 != null && nodeBranch1.ID == nodeBefore.ID)
				{
					// The preceding node being port 1's node counts as reversed only when this
					// entity is the parent.
					if (isParent)
					{
						reverse = true;
					}
				}
				else
				{
					ContainerNode? node2 = chains[2].Node;
					// The preceding node being port 2's node counts as reversed only when this
					// entity is not the parent.
					if (node2 != null && (node2.ID == nodeBefore.ID && !isParent))
					{
						reverse = true;
					}
				}
			}

			// Slots 0 and 1 hold ports 1 and 2, swapped when reversed. Slots 2 and 3 always hold
			// ports 3 and 4.
			ContainerNode?[] result = new ContainerNode?[4];
			if (reverse)
			{
				result[0] = chains[2].Node;
				result[1] = chains[1].Node;
			}
			else
			{
				result[0] = chains[1].Node;
				result[1] = chains[2].Node;
			}
			result[2] = chains[3].Node;
			result[3] = chains[4].Node;

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 姿図化などが必要なパーツか
		/// 戻り値がtrueの場合、親工事区がある場合はスナップ候補が存在する場合のみ
		/// 親工事区がない場合はチェックせず（機器類は該当しない）
		/// </summary>
		/// <returns>true:必要</returns>
		public override bool IsQuestionParts()
		{
			// Returns true for question-display parts IDs, for a missing parts item, and for a
			// parts item that has neither parts nor property data.
			if (this.PartsID.IsQuestionDispPartsID())
			{
				GC.KeepAlive(this);
				return true;
			}
			PartsItem partsItem = this.GetPartsItem();
			if (partsItem != null)
			{
				// Having any parts or any property data is enough to make this a normal part.
				if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
				{
					return false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>IFCの形状IDを取得します。</summary>
		/// <returns>IFCの形状ID</returns>
		public override string GetIfcShapeID()
		{
			// The key is the full ID, then "|" plus the name and value of each parametric entry,
			// then "|[ReverseX]" and the flag. For example, "X|D50|[ReverseX]False".
			string ifcShapeID = null;
			string shapeID = "";

			PartsItem partsItem = this.GetPartsItem();
			if (partsItem != null)
			{
				shapeID = this.PartsID.FullID;

				if (partsItem.IsParametric)
				{
					foreach (string id in partsItem.ParametricValues.Keys)
					{
						// ifcShapeID is reset before each lookup so that a failed lookup appends
						// only the name, not the previous value.
						ifcShapeID = null;
						this.TryGetParametricValue(id, ref ifcShapeID);
						shapeID += "|" + id + ifcShapeID;
					}
				}

				PartsAlignmentInfo data = this.PartsAlignmentInfo;
				// Without a parts item the result stays empty, because this suffix is only added
				// inside that branch.
				shapeID += "|" + "[ReverseX]" + data.ReverseX;
			}
			GC.KeepAlive(this);
			return shapeID;
		}

		/// <summary>対比図形のビューポート情報をコピーする</summary>
		/// <param name="sourceViewportID">コピー元のビューポートID</param>
		/// <param name="copyViewportID">コピー先のビューポートID</param>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			// The backup is taken with BackupHiddenLinesMode.DeleteAll after the base copy. The
			// per-viewport spray visibility is then copied too.
			this.Backup(BackupHiddenLinesMode.DeleteAll);
			if (this.sprinklerSetting != null)
			{
				this.sprinklerSetting.CopyViewportInfo(sourceViewportID, copyViewportID);
			}

			GC.KeepAlive(this);
		}

		/// <summary>補間が行われた際に、原点側に▲マークを付けるか</summary>
		/// <returns>true:付けない</returns>
		public override bool IsAutoInterpolateMark()
		{
			return true;
		}

		/// <summary>
		/// 付属品の移動操作が行えるか
		/// </summary>
		/// <returns>true:行える</returns>
		public override bool IsDestinationOptionsEnable()
		{
			// Reports whether destination options apply. Both the option flag on Application.Info
			// and EnablePropertyDestination are required.
			if(!Application.Info.PolykanOption)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (!this.EnablePropertyDestination)
			{
				return false;
			}
			int portCount = 0;
			// Counts the ports whose ConnectEnd is false.
			foreach (ChainedItem chain in this.ChainedItems.Values)
			{
				if (!chain.ConnectEnd)
				{
					portCount++;
				}
			}
			// More than one such port disables the feature. For example, a two-port valve with
			// both ends free returns false, and one with a single free end returns true.
			if (portCount > 1)
			{
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 常にムービング中も表として描画を行うプリミティブ
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>ムービング中も表として描画を行うプリミティブか</returns>
		public override bool IsAlwaysPaintPrimitiveSolid(string key)
		{
			// The spray-circle key matches the one added by GetSprayWaterCirclePrimitives, so that
			// circle is the only primitive not always painted solid.
			if(key == "sprinklerSprayWaterCircle")
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>1ポートのフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		private string[] GetCEQFormat1Port(string[] format, CEQExportFile ceqFile)
		{
			// The export chain array is indexed from 1, so port 1 is chains[1].
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

			var ceqCode = this.GetCEQBeCode(ceqFile);
			// Fields 4 to 6 take the three parts of the code from GetCEQBeCode. Later branches
			// also test these parts, such as "D21", "04" or "C10".
			format[4] = ceqCode[0];
			format[5] = ceqCode[1];
			format[6] = ceqCode[2];

			uint viewportID = ceqFile.ViewportID;
			
			format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);

			format[8] = "0";
			// The inside size is written with a trailing comma.
			format[9] = chains[1].Item.Size.MillimeterInside + ",";
			format[10] = "0";
			// From file version 7, sprinklers put their spray radius in field 13 and leave field
			// 12 empty.
			if (ceqFile.FileVersion >= 7 && this.IsPipe_Sprinkler())
			{
				format[11] = "0";
				format[12] = "";
				int radius = this.SprayWaterCircleRadius;
				format[13] = radius.ToString();
			}
			else
			{

				format[11] = "0";
				format[12] = "0";
				format[13] = "0";
			}
			// Fields 14 to 23 default to "0". Field 23 can still be replaced by the block below.
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = "0";
			format[23] = "0";

			// IFC搬入時に容器群に属性情報を追加
			if (ceqFile.IFCPsetVersion >= 2.1 && ceqCode[0] == "D21" && ceqCode[1] == "09" )
			{
				// For this code pair, with an IFC property set version of at least 2.1, field 11
				// becomes "1" and field 23 may get a value picked by parts folder.
				format[11] = "1";
				string? saki = null;
				// Folder IDs map in pairs: "100" and "109" give "50", "101" and "110" give "65",
				// and so on up to "107" and "116" giving "250". "108" alone gives "300".
				if (this.PartsFolderID == "100")
				{
					saki = "50";
				}else if(this.PartsFolderID == "109")
				{
					saki = "50";
				}
				else if (this.PartsFolderID == "101")
				{
					saki = "65";
				}
				else if (this.PartsFolderID == "110")
				{
					saki = "65";
				}
				else if (this.PartsFolderID == "102")
				{
					saki = "80";
				}
				else if (this.PartsFolderID == "111")
				{
					saki = "80";
				}
				else if (this.PartsFolderID == "103")
				{
					saki = "100";
				}
				else if (this.PartsFolderID == "112")
				{
					saki = "100";
				}
				else if (this.PartsFolderID == "104")
				{
					saki = "125";
				}
				else if (this.PartsFolderID == "113")
				{
					saki = "125";
				}
				else if (this.PartsFolderID == "105")
				{
					saki = "150";
				}
				else if (this.PartsFolderID == "114")
				{
					saki = "150";
				}
				else if (this.PartsFolderID == "106")
				{
					saki = "200";
				}
				else if (this.PartsFolderID == "115")
				{
					saki = "200";
				}
				else if (this.PartsFolderID == "107")
				{
					saki = "250";
				}
				else if (this.PartsFolderID == "116")
				{
					saki = "250";
				}
				else if (this.PartsFolderID == "108")
				{
					saki = "300";
				}
				// An unlisted folder leaves field 23 at "0".
				if (saki != null)
				{
					format[23] = saki;
				}
				
			}
			// Files before version 7 get "0" in field 24, and newer files get an empty string.
			// Field 36 follows the same rule below.
			if (ceqFile.FileVersion < 7)
			{
				format[24] = "0";
			}
			else
			{
				format[24] = "";
			}

			// Gauges and metal fittings take their directions from the code instead of writing
			// Vector and YVector directly.
			if (this.IsPipe_Gauge() || this.IsPipe_MetalFitting())
			{
				bool reverseVector = false;
				bool wotter = false;

				// With code "D21" "04", third parts "01" or "02" set reverseVector. Any other
				// third part sets wotter.
				if (ceqCode[0] == "D21" &&
					ceqCode[1] == "04")
				{
					if (ceqCode[2] == "01" ||
						ceqCode[2] == "02")
					{
						reverseVector = true;
					}
					else
					{
						wotter = true;
					}
				}
				// reverseVector writes Normal to field 25. Every other case writes the negated
				// Vector.
				if (reverseVector)
				{
					format[25] = (this.Normal).ToCEQString();
				}
				else
				{
					format[25] = (this.Vector * -1).ToCEQString();
				}

				Point v;
				// For "D01" with the listed second and third parts, field 26 starts from Normal,
				// whatever the flags say.
				if (ceqCode[0] == "D01" &&
					((ceqCode[1] == "01" && ceqCode[2] == "02") ||
					   (ceqCode[1] == "02" && (
					   ceqCode[2] == "03" ||
					   ceqCode[2] == "04" ||
					   ceqCode[2] == "05" ||
					   ceqCode[2] == "06"))))
				{
					v = this.Normal;
					// For an L-stem gauge, the copy in v is rotated by -90 degrees about Vector
					// before it is written.
					if (this.PartsID.IsGaugeLStem())
					{
						v = this.Normal;
						v.RotateV(this.Vector, -90);
					}
				}
				else
				{
					// Otherwise field 26 is Vector for reverseVector, YVector for wotter, and
					// Vector × YVector in every other case.
					if (reverseVector)
					{
						v = this.Vector;
					}
					else if (wotter)
					{
						v = this.YVector;
					}
					else
					{
						v = Point.Cross(this.Vector, this.YVector);
					}
				}
				format[26] = (v).ToCEQString();

				Point p;
				// Gauges are located at port 1's point. Metal fittings use the base point.
				if (this.IsPipe_Gauge())
				{
					p = chains[1].Item.Point;
					format[27] = this.GetCEQPoint(ceqFile, p);
				}
				else
				{
					p = this.BasePoint;
					format[27] = this.GetCEQPoint(ceqFile, p);
				}

			}
			else
			{
				// All other one-port parts write Vector and YVector unchanged.
				format[25] = (this.Vector).ToCEQString();
				format[26] = (this.YVector).ToCEQString();

				Point p;
				if (ceqCode[0] == "C10" || ceqCode[0] == "C15")
				{
					// T-CON
					Point c1Add = chains[1].Item.Vector * 10;
					// For codes "C10" and "C15", the location is port 1's point moved back 10
					// units along port 1's vector.
					Point c1Point = chains[1].Item.Point - c1Add;
					format[27] = this.GetCEQPoint(ceqFile, c1Point);
				}
				else if(this.IsPipe_Sprinkler())
				{
					// Sprinklers are located at port 1's point rather than at the base point.
					format[27] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
				}
				else
				{
					p = this.BasePoint;
					format[27] = this.GetCEQPoint(ceqFile, p);
				}
			}
			// Only port 1 gets a chain record. Fields 29 to 31 stay "0".
			format[28] = this.GetCEQFormatChains(ceqFile, chains[1]);
			format[29] = "0";
			format[30] = "0";
			format[31] = "0";
			// The construction field always has four slots, and the unused ones are filled with
			// -1.
			format[32] = chains[1].Construction + ",-1,-1,-1";
			format[33] = "0";

			format[34] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
			format[35] = this.GetCEQFlowVolume();
			if (ceqFile.FileVersion < 7)
			{
				format[36] = "0";
			}
			else
			{
				format[36] = "";
			}

			GC.KeepAlive(this);
			return format;
		}

		/// <summary>2ポートのフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		private string[] GetCEQFormat2Port(string[] format, CEQExportFile ceqFile)
		{
			// The shape type is read again here, because "L-90" changes both the port order and
			// the directions.
			string shapeType = this.GetPropertyValue("形状タイプ");
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);
			// For "L-90" ports 1 and 2 are swapped in the local chain array. Every later field in
			// this row uses the swapped order.
			if (shapeType == "L-90")
			{
				CEQExportChain chain = chains[1];
				chains[1] = chains[2];
				chains[2] = chain;
			}

			var ceqCode = this.GetCEQBeCode(ceqFile);
			format[4] = ceqCode[0];
			format[5] = ceqCode[1];
			format[6] = ceqCode[2];

			uint viewportID = ceqFile.ViewportID;
			
			format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);

			format[8] = "0";
			format[9] = chains[1].Item.Size.MillimeterInside + ",";
			format[10] = chains[2].Item.Size.MillimeterInside + ",";
			// Field 11 takes a property value from the part, or "0" when the property is absent.
			format[11] = this.GetPropertyValue("BE-Bridge弁の向き", "0");
			format[12] = "0";
			format[13] = "0";
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = "0";
			format[23] = "0";
			if (ceqFile.FileVersion < 7)
			{
				format[24] = "0";
			}
			else
			{
				format[24] = "";
			}

			// Fields 25 and 26 get the two directions, chosen by shape and code.
			if(shapeType == "L-90")
			{
				// In
				if (this.PartsID.IsSafetyValve())
				{
					// Safety valves write both port vectors negated, taken after the swap.
					format[25] = (chains[1].Item.Vector * -1).ToCEQString();
					format[26] = (chains[2].Item.Vector * -1).ToCEQString();
				}
				else
				{
					// Other "L-90" parts write Vector and the negated YVector.
					format[25] = (this.Vector).ToCEQString();
					format[26] = (this.YVector * -1).ToCEQString();
				}
			}
			else if (ceqCode[0] == "D21" &&
				ceqCode[1] == "06") // V[90]では座標を逆から参照する為
			{
				// Code "D21" "06" also writes Vector and the negated YVector.
				format[25] = (this.Vector).ToCEQString();
				format[26] = (this.YVector * -1).ToCEQString();
			}
			else
			{
				// The default is port 1's negated vector and the unmodified YVector.
				format[25] = (chains[1].Item.Vector * -1).ToCEQString();
				format[26] = (this.YVector).ToCEQString();
			}

			Point p = this.BasePoint;
			format[27] = this.GetCEQPoint(ceqFile, p);
			format[28] = this.GetCEQFormatChains(ceqFile, chains[1]);
			format[29] = this.GetCEQFormatChains(ceqFile, chains[2]);
			format[30] = "0";
			format[31] = "0";
			// Two construction slots are used, and the remaining two are -1.
			format[32] = chains[1].Construction + "," + chains[2].Construction + ",-1,-1";

			format[33] = "0";

			format[34] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
			format[35] = this.GetCEQFlowVolume();
			if (ceqFile.FileVersion < 7)
			{
				format[36] = "0";
			}
			else
			{
				format[36] = "";
			}

			GC.KeepAlive(this);
			return format;
		}

		/// <summary>3ポートのフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		/// <remarks>不備があった場合、null</remarks>
		private string[]? GetCEQFormat3Port(string[] format, CEQExportFile ceqFile)
		{
			// Needs port items 1, 2 and 3. If any is missing, null is returned, and the caller
			// then writes no row.
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

			if (chains[1].Item != null && chains[2].Item != null && chains[3].Item != null)
			{
				var ceqCode = this.GetCEQBeCode(ceqFile);
				format[4] = ceqCode[0];
				format[5] = ceqCode[1];
				format[6] = ceqCode[2];

				uint viewportID = ceqFile.ViewportID;
				
				format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);

				format[8] = "0";
				// Ports are written in the order 1, 3, 2, here and again in the chain and
				// construction fields.
				format[9] = chains[1].Item.Size.MillimeterInside + ",";
				format[10] = chains[3].Item.Size.MillimeterInside + ",";
				format[11] = chains[2].Item.Size.MillimeterInside + ",";
				format[12] = "0";
				format[13] = "0";
				format[14] = "0";
				format[15] = "0";
				format[16] = "0";
				format[17] = "0";
				format[18] = "0";
				format[19] = "0";
				format[20] = "0";
				format[21] = "0";
				format[22] = "0";
				format[23] = "0";
				if (ceqFile.FileVersion < 7)
				{
					format[24] = "0";
				}
				else
				{
					format[24] = "";
				}

				format[25] = (this.Vector).ToCEQString();
				format[26] = (this.YVector * -1).ToCEQString();

				Point p = this.BasePoint;
				format[27] = this.GetCEQPoint(ceqFile, p);
				format[28] = this.GetCEQFormatChains(ceqFile, chains[1]);
				format[29] = this.GetCEQFormatChains(ceqFile, chains[3]);
				format[30] = this.GetCEQFormatChains(ceqFile, chains[2]);

				format[31] = "0";
				// The fourth construction slot is -1 because there is no fourth port.
				format[32] = chains[1].Construction + "," + chains[3].Construction + "," + chains[2].Construction + ",-1";

				format[33] = "0";

				format[34] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
				format[35] = this.GetCEQFlowVolume();
				if (ceqFile.FileVersion < 7)
				{
					format[36] = "0";
				}
				else
				{
					format[36] = "";
				}

				GC.KeepAlive(this);
				return format;
			}
			return null;
		}

		/// <summary>4ポートのフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		/// <remarks>不備があった場合、null</remarks>
		private string[]? GetCEQFormat4Port(string[] format, CEQExportFile ceqFile)
		{
			// Needs all four port items, otherwise it returns null.
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

			if (chains[1].Item != null && chains[2].Item != null && chains[3].Item != null && chains[4].Item != null)
			{
				var ceqCode = this.GetCEQBeCode(ceqFile);
				format[4] = ceqCode[0];
				format[5] = ceqCode[1];
				format[6] = ceqCode[2];

				uint viewportID = ceqFile.ViewportID;

				format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);
				format[8] = "0";
				// Sizes, chains and constructions use the port order 1, 3, 2, 4.
				format[9] = chains[1].Item.Size.MillimeterInside + ",";
				format[10] = chains[3].Item.Size.MillimeterInside + ",";
				format[11] = chains[2].Item.Size.MillimeterInside + ",";
				format[12] = chains[4].Item.Size.MillimeterInside + ",";
				format[13] = "0";
				format[14] = "0";
				format[15] = "0";
				format[16] = "0";
				format[17] = "0";
				format[18] = "0";
				format[19] = "0";
				format[20] = "0";
				format[21] = "0";
				format[22] = "0";
				format[23] = "0";
				// Fields 24 and 36 are "0" whatever the file version, unlike the other layouts.
				format[24] = "0";

				format[25] = (this.Vector).ToCEQString();
				format[26] = (this.YVector).ToCEQString();

				Point p = this.BasePoint;
				format[27] = this.GetCEQPoint(ceqFile, p);
				format[28] = this.GetCEQFormatChains(ceqFile, chains[1]);
				format[29] = this.GetCEQFormatChains(ceqFile, chains[3]);
				format[30] = this.GetCEQFormatChains(ceqFile, chains[2]);
				format[31] = this.GetCEQFormatChains(ceqFile, chains[4]);

				format[32] = chains[1].Construction + "," + chains[3].Construction + "," + chains[2].Construction + "," + chains[4].Construction;

				format[33] = "0";

				format[34] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
				format[35] = this.GetCEQFlowVolume();
				format[36] = "0";
				return format;
			}
			return null;
		}

		/// <summary>その他のフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		private string[] GetCEQFormatOther(string[] format, CEQExportFile ceqFile)
		{
			// Used for pipe shapes outside the C, L, B, S, T and Y groups. It writes no port sizes
			// or chains.
			var ceqCode = this.GetCEQBeCode(ceqFile);
			format[4] = ceqCode[0];
			format[5] = ceqCode[1];
			format[6] = ceqCode[2];

			uint viewportID = ceqFile.ViewportID;
			
			format[7] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);

			format[8] = "0";
			// Size fields 9 to 23 are all "0".
			format[9] = "0";
			format[10] = "0";
			format[11] = "0";
			format[12] = "0";
			format[13] = "0";
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = "0";
			format[23] = "0";
			if (ceqFile.FileVersion < 7)
			{
				format[24] = "0";
			}
			else
			{
				format[24] = "";
			}

			format[25] = (this.Vector).ToCEQString();
			format[26] = (this.YVector).ToCEQString();

			Point p = this.BasePoint;
			format[27] = this.GetCEQPoint(ceqFile, p);
			format[28] = "0";
			format[29] = "0";
			format[30] = "0";
			format[31] = "0";
			// The construction field has four zeros rather than the -1 placeholders the port
			// layouts use.
			format[32] = "0,0,0,0";

			format[33] = "0";

			format[34] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
			format[35] = this.GetCEQFlowVolume();
			if (ceqFile.FileVersion < 7)
			{
				format[36] = "0";
			}
			else
			{
				format[36] = "";
			}

			GC.KeepAlive(this);
			return format;
		}

		/// <summary>ダンパーのフォーマット内容を取得します。</summary>
		/// <param name="format">変更前のフォーマット内容</param>
		/// <param name="ceqFile">CEQファイル情報</param>
		/// <returns>フォーマット内容(配管/ダクト)</returns>
		private string[] GetCEQFormatDamper(string[] format, CEQExportFile ceqFile)
		{
			// Dampers use their own field layout. Codes, points and volumes sit in different
			// positions from the pipe layouts.
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

			// The reverse flag is looked up by this entity's ExternalID and ID in the export
			// file's entity info. A set flag swaps ports 1 and 2 locally.
			if (ceqFile.EntityInfoDict[this.ExternalID].Items[this.ID].Reverse)
			{
				CEQExportChain chain = chains[1];
				chains[1] = chains[2];
				chains[2] = chain;
			}

			// Fields 4 to 8 are fixed texts, except that field 6 embeds port 1's inside size after
			// "DA=".
			format[4] = "16";
			format[5] = "1";
			format[6] = "DA=" + chains[1].Item.Size.Inside;
			format[7] = "FG=1";
			format[8] = "FGH=0";
			format[9] = "0";
			format[10] = "0";
			format[11] = "0";
			format[11] = "0";
			format[12] = "0";
			format[13] = "0";
			format[14] = "0";
			format[15] = "0";
			format[16] = "0";
			format[17] = "0";
			format[18] = "0";
			format[19] = "0";
			format[20] = "0";
			format[21] = "0";
			format[22] = this.GetCEQFormatDuctIntegratedInfo(ceqFile);
			format[23] = this.GetCEQFormatDuctMaterial(ceqFile);
			format[24] = "";

			uint viewportID = ceqFile.ViewportID;
			
			// The single code goes in field 25 here, not field 7 as in the pipe layouts.
			format[25] = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);

			// Version 2 files locate the damper at the midpoint of ports 1 and 2. Other versions
			// use port 1's point.
			if (ceqFile.FileVersion == 2)
			{
				Point p = (chains[1].Item.Point + chains[2].Item.Point) / 2;
				format[26] = this.GetCEQPoint(ceqFile, p);
			}
			else
			{
				format[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
			}
			format[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
			format[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
			format[29] = "0";
			format[30] = "0";
			// The unit vector from port 1 to port 2 is written as the direction. It follows the
			// swapped order when the entity is reversed.
			Point direction = chains[2].Item.Point - chains[1].Item.Point;
			format[31] = (direction.UnitVector()).ToCEQString();
			format[32] = (chains[1].Item.YVector).ToCEQString();

			format[33] = this.GetCEQPurposeCode(ceqFile);	// 工事区から目的を取得
			format[34] = this.GetCEQAirVolume();
			format[35] = chains[1].Construction + "," + chains[2].Construction + ",-1,-1";
			// The duct thickness is followed by two zero fields.
			format[36] = this.GetDuctThickness() + ",0,0";

			GC.KeepAlive(this);
			return format;
		}

		/// <summary>
		/// エンティティ表示名
		/// プロパティ表に表示する。
		/// </summary>
		public override string EntityTypeName
		{
			get
			{
				return base.EntityTypeName;
			}
			set
			{
				// The symbol parts path depends on the type name, so it is read before and after
				// the base assignment.
				string originalName = this.GetSymbolPartsPath();
				base.EntityTypeName = value;
				
				string resetName = this.GetSymbolPartsPath();
				if(originalName != resetName)
				{
					// Port single lengths are only refreshed when the type change actually changes
					// the symbol path.
					this.UpdateChainedItem_SingleLength();
				}
			}
		}

		/// <summary>
		/// プリミティブデータのリストを取得します。
		/// </summary>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		/// <param name="thisNode">WC用容器</param>
		/// <returns>基本図形群(プリミティブコレクション)</returns>
		public override Primitives? GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode? thisNode)
		{
			bool isMarkCenter;
			Primitive prim;
			Primitives? prims;
			ValleLia.Primitives.Text? text;
			LineArrowed? arrow;
			PartsItem? partsItem; // パーツアイテム

			// Builds the drawing for one surface. It can return a dummy point, question
			// primitives, null or full primitives. thisNode is passed on to the mark-placement
			// helpers.
			partsItem = this.GetPartsItem();

			// Question-display parts IDs are drawn with question primitives only.
			if (this.PartsID.IsQuestionDispPartsID())
			{
				GC.KeepAlive(this);
				return this.GetQuestionPrimitives(drawingSurface);
			}
			if (partsItem != null)
			{
				// Parts items with no parts and no property data fall through to the question
				// primitives at the end.
				if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
				{
					// 詳図記号を反映した位置決め情報
					PartsAlignmentInfo info = this.PartsAlignmentInfo;
					isMarkCenter = false;
					// Single-line depiction replaces the shape with a symbol placed and scaled for
					// the view.
					if (this.canSingleDepiction(drawingSurface))
					{
						// Hidden in this viewport, the entity returns only a dummy point at
						// BasePoint.
						if (this.get_SingleHide(drawingSurface.ViewportID))
						{
							Primitives dummyPrimitive = new Primitives();
							Point sp = this.BasePoint;
							dummyPrimitive.Add("DummyPoint", this.GetDummyPointPrimitive(sp));

							GC.KeepAlive(this);
							return dummyPrimitive;
						}

						// シンボルを詳図記号として利用
						partsItem = this.GetSymbolPartsItem();
						// With no symbol item, only junction or "J" shapes and entities without a
						// container fall back to the real parts item with a center mark. Any other
						// case returns null.
						if (partsItem == null)
						{
							// さや管、スリーブ
							if (this.IsEqualsPartsData("動作タイプ", "Junction") ||
								this.IsEqualsPartsData("形状タイプ", "J"))
							{
								isMarkCenter = true;
							}

							// 工事区無しか
							if (this.ContainerID == 0)
							{
								isMarkCenter = true;
							}
							if (isMarkCenter)
							{
								partsItem = this.GetPartsItem();
							}
							if (partsItem == null)
							{
								return null;
							}
						}
						else
						{
							// 詳図記号の位置の強制修正（工事区内で個別位置調整可能）
							Container? markContainer = null;
							bool isCenter = false;
							// A symbol's position can be adjusted inside the container.
							// GetMarkPoint supplies it and reports through isCenter whether it is
							// centered.
							Point singlePoint = this.GetMarkPoint(drawingSurface, ref markContainer, ref thisNode, ref isCenter);

							info.Point = singlePoint;
							double interpolate = 1.0;
							// Centered marks keep an interpolation factor of 1. Otherwise the
							// factor comes from GetMarkInterpolater.
							if (!isCenter)
							{
								interpolate = this.GetMarkInterpolater(drawingSurface, ref markContainer, ref thisNode);
							}

							// 各パーツ一括で、ペーパースペースの尺度で表示
							if (this.SinglePaperMode)
							{
								// In paper mode, a symbol that IsHideMarkScale rejects at this
								// factor is replaced by a dummy point at the mark position.
								if (this.IsHideMarkScale(drawingSurface, interpolate))
								{
									Primitives dummyPrimitive = new Primitives();
									Point sp = info.Point;
									dummyPrimitive.Add("DummyPoint", this.GetDummyPointPrimitive(sp));

									GC.KeepAlive(this);
									return dummyPrimitive;
								}

								// Dividing by TransformScale keeps the symbol at paper size. For
								// example, TransformScale 50, mark scale 1 and factor 1 give a
								// scale of 0.02.
								double scaleForSingle = 1.0 / drawingSurface.TransformScale;

								info.Scale = this.GetMarkScale(drawingSurface) * scaleForSingle * interpolate;
								info.ScaleX = this.SingleScaleX;
								info.ScaleY = this.SingleScaleY;
								info.ScaleZ = this.SingleScaleZ;
							}
						}
					}

					// Primitives are built from the adjusted alignment, so the mark position and
					// scale set above take effect here.
					prims = partsItem.GetPrimitives(info, this.ValueParameter, drawingSurface);
					if (this.canSingleDepiction(drawingSurface))
					{
						// Pipe valves are passed to CorrectSymbolByVerticalPipe, which may flip
						// the symbol for vertical pipes.
						if (this.IsPipe_Valve())
						{
							// 配管の一部パーツ以外で垂直配管に対応するパーツのみ反転する
							this.CorrectSymbolByVerticalPipe(prims, drawingSurface, true);
						}
						if (isMarkCenter)
						{
							// Center-marked fallbacks get a cube cross from GetCubeCross added.
							prims = this.GetCubeCross(prims, drawingSurface);
						}

						// 線形状は点のみの図形だと姿図が表示されない為、ダミー点のを無理矢理作る
						if (prims != null)
						{
							// dummy stays true only if every key starts with "Pipe_". In that case
							// a point is added so that the symbol still shows.
							bool dummy = true;
							foreach (string scaleKey in prims.Keys)
							{
								if (!scaleKey.StartsWith("Pipe_"))
								{
									dummy = false;
								}
								// The loop does not stop early, so the solid-line setting reaches
								// every primitive.
								if (this.SingleLineSetting.UseSolidLineValve)
								{
									prims[scaleKey].SetPenPattern((short)PenPatterns.SolidLine);
								}
							}

							if (dummy)
							{
								Point sp = this.BasePoint;
								prims.Add("point", this.GetDummyPointPrimitive(sp));
							}
						}
					}
					// 3次元形状の場合は、3次元形状を上から見た時の路線情報を考慮して、寸法線、文字を描く。
					else if (prims != null && drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.ThreeDimension3DFaceToXy)
					{
						// In this 3D mode a direction label is added, but only when YVector has a
						// non-zero Z after the view transform.
						Matrix transform = drawingSurface.TransformMatrix;

						Point normalZ = this.YVector * transform;
						double z = normalZ.Z;
						if (!Calc.IsNearZero(z))
						{
							bool flug = true;

							Box flatBox = default;
							flatBox.Normal = this.Normal;
							flatBox.Vector = this.Vector;

							// All primitive boxes are merged into one box aligned with the
							// entity's Normal and Vector. The first box supplies its center.
							foreach (Primitive prim2 in prims.Values)
							{
								Box primBox = prim2.GetBoundingBox();
								if (flug)
								{
									flatBox.Center = primBox.Center;
									flug = false;
								}

								for (int i = 0; i < 8; i++)
								{
									Point p = primBox.get_Edge(i);
									flatBox.ExpandArea(p);
								}
							}

							// The label anchor is the merged-box corner with the largest X + Y
							// after the view transform.
							double edg = double.MinValue;
							Point pps = default;

							for (int i = 0; i < 8; i++)
							{
								Matrix toXY = drawingSurface.TransformMatrix;

								Point pp = flatBox.get_Edge(i) * toXY;

								double edg2 = pp.Y + pp.X;

								if (edg < edg2)
								{
									edg = edg2;
									pps = flatBox.get_Edge(i);
								}
							}

							// The text size comes from the drawing settings and defaults to 100. A
							// size of 0 or less adds no label.
							double size = this.DrawingSettings.GetDouble("StaticSettings.Facility.DuctPartsTextSize", 100);

							if (size > 0.0)
							{
								text = new ValleLia.Primitives.Text();

								// The text's normal and direction are the view's Z and X axes
								// taken back to model space, so it reads flat in the view.
								Matrix fromXY = drawingSurface.TransformReverseMatrix;
								Point no = Point.ZVector * fromXY;

								text.Normal = no;

								Matrix fx = drawingSurface.TransformReverseMatrix;
								Point x2 = Point.XVector * fx;

								text.Vector = x2;
								text.Point = pps;

								text.TypeOfText = ValleLia.Primitives.Text.DrawingType.ShapeFont;
								text.Decoration = ValleLia.Primitives.Text.DecorationType.None;

								ValleLia.Drawing.Text.Setting setting2 = default;
								setting2.FamilyName = "ＭＳ ゴシック";
								setting2.Fitting = ValleLia.Drawing.Text.Alignment.Center;
								setting2.Position = ValleLia.Drawing.Text.Alignment.LeftTop;
								setting2.Scaling = false;
								setting2.Size = size;

								// Up or down labels apply when the view normal passes IsNearXY
								// with a positive Z. Otherwise front or back is used, and the sign
								// of z picks between each pair.
								if (text.Normal.IsNearXY() && text.Normal.Z > 0.0)
								{
									if (z > 0.0)
									{
										setting2.String = "上向き";
									}
									else
									{
										setting2.String = "下向き";
									}
								}
								else if (z > 0.0)
								{
									setting2.String = "手前";
								}
								else
								{
									setting2.String = "奥";
								}
								setting2.Magnification = 1;

								text.Setting = setting2;

								text.HideShowPart = true;

								prims.Add($"SubText", text);
							}
						}
					}

					// 図面そのままの場合は？コネクタ以外の表示
					if (!this.canSingleDepiction(drawingSurface))
					{
						// 平面用の方向表示ライン
						this.GetCenterLinePrimitives(prims, drawingSurface);


						// 流体の種類を表示するか
						// 平面用のみで表示する。
						if (drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.ThreeDimension3DBox &&
							drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.ThreeDimension3DFace &&
							drawingSurface.Type != DrawingSurfaceType.Window &&
							drawingSurface.Type != DrawingSurfaceType.MirrorBit &&
							drawingSurface.Type != DrawingSurfaceType.Viewport &&
							this.IsFlowDisp())
						{
							// 背面圧力調整弁のルーツ方向に矢印を表示
							string location = this.GetPropertyValue("ルーツ位置", "");
							// Flow arrows are drawn for every port except the one named in
							// "ルーツ位置". They are skipped entirely when that property is "不定" or
							// empty.
							if (location != "不定" && !string.IsNullOrEmpty(location))
							{
								// Index 0 is a placeholder, so index i gives the circled digit for
								// port i. The loop runs from 1 to 19, so marks ① to ⑲.
								const string nums = "0①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
								for (int i = 1; i < 20; i++)
								{
									char n = nums[i];
									string mark = n.ToString();

									if (location != mark)
									{
										// The arrow length is the port's "接続口" value, and ports
										// whose value is 0 or less get no arrow.
										double val = StringConvert.ToDouble(this.GetPropertyValue("接続口" + mark, "0"));
										if (val > 0)
										{
											arrow = new LineArrowed();
											arrow.PenColor = 0;
											arrow.PenWidth = 0;
											arrow.PenPattern = 0;
											short no = (short)i;
											// Each arrow runs from the port point along the port
											// vector, scaled by that value.
											arrow.Shape.S = this.items[no].Point;
											Point vl = this.items[no].Vector * val;
											Point p = this.items[no].Point + vl;
											arrow.Shape.E = p;
											arrow.MarkTypeE = ValleLia.Drawing.EdgeMark.Type.None;
											// Mark sizes grow with both the value and the view
											// scale. For example, value 100 at TransformScale 1
											// gives width 20 and length about 33.3.
											arrow.MarkSize.Width = (float)(drawingSurface.TransformScale * (val / 5));
											arrow.MarkSize.Length = (float)(drawingSurface.TransformScale * (val / 3));

											prims.Add("FlowDispArrow" + i.ToString(), arrow);
										}
									}
								}
							}

						}
						// 円弧が閉じる問題が発生する為
						// 平面以外で、図面そのままの場合は？コネクタ以外の表示
						bool hasSolid = false;
						// The scan stops at the first solid primitive. Any solid suppresses the
						// insulation primitives below.
						foreach (string pk in prims.Keys)
						{
							prim = prims[pk];
							if (prim.GetType() == typeof(ValleLia.Primitives.Cube) ||
								prim.GetType() == typeof(ValleLia.Primitives.CubeBend) ||
								prim.GetType() == typeof(ValleLia.Primitives.CubeVarious) ||
								prim.GetType() == typeof(ValleLia.Primitives.CubeLean) ||
								prim.GetType() == typeof(ValleLia.Primitives.Cylinder) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderBend) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderSwell) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderVarious) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderPenne) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderLean) ||
								prim.GetType() == typeof(ValleLia.Primitives.CubeCylinder) ||
								prim.GetType() == typeof(ValleLia.Primitives.PolyfaceSolid) ||
								prim.GetType() == typeof(ValleLia.Primitives.EllipticCylinder) ||
								prim.GetType() == typeof(ValleLia.Primitives.RegularPolygon) ||
								prim.GetType() == typeof(ValleLia.Primitives.CylinderBarrel) ||
								prim.GetType() == typeof(ValleLia.Primitives.Lens) ||
								prim.GetType() == typeof(ValleLia.Primitives.RegularPrism) ||
								prim.GetType() == typeof(ValleLia.Primitives.EllipsoidHalf)
								)
							{
								hasSolid = true;
								break;
							}
						}

						// 保温画像を取得
						// 図面そのままの場合は？コネクタ以外の表示(保温材のみ3次元平面の場合も)
						if (!hasSolid && this.InsulationThickness > 0 && this.IsInsulationDisp(drawingSurface))
						{
							// Insulation is only added when the part has no solid, the thickness
							// is above zero and IsInsulationDisp allows it, and only its
							// solid-type primitives are kept.
							Primitives insulationPrims = partsItem.GetPrimitives(info, Part.ViewMaskFlags.ShowInsulation, this.ValueParameter);

							foreach (string key in insulationPrims.Keys)
							{
								prim = insulationPrims[key];
								// Each insulation primitive is flagged NoneShowPart before it is
								// considered.
								prim.NoneShowPart = true;

								if (prim.GetType() == typeof(ValleLia.Primitives.Cube) ||
									prim.GetType() == typeof(ValleLia.Primitives.CubeBend) ||
									prim.GetType() == typeof(ValleLia.Primitives.CubeVarious) ||
									prim.GetType() == typeof(ValleLia.Primitives.CubeLean) ||
									prim.GetType() == typeof(ValleLia.Primitives.Cylinder) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderBend) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderSwell) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderVarious) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderPenne) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderLean) ||
									prim.GetType() == typeof(ValleLia.Primitives.CubeCylinder) ||
									prim.GetType() == typeof(ValleLia.Primitives.PolyfaceSolid) ||
									prim.GetType() == typeof(ValleLia.Primitives.EllipticCylinder) ||
									prim.GetType() == typeof(ValleLia.Primitives.RegularPolygon) ||
									prim.GetType() == typeof(ValleLia.Primitives.CylinderBarrel) ||
									prim.GetType() == typeof(ValleLia.Primitives.Lens) ||
									prim.GetType() == typeof(ValleLia.Primitives.RegularPrism) ||
									prim.GetType() == typeof(ValleLia.Primitives.EllipsoidHalf)
									)
								{
									prims.Add(key, prim);
								}
							}
						}
					}

					// 特殊項目を描画
					this.AddChainedItemQuestionPrimitives(prims, drawingSurface);
					// Ports that need a question mark and the spray circle are added last, after
					// every other primitive.
					this.GetSprayWaterCirclePrimitives(prims, drawingSurface);

					return prims;
				}
			}
			GC.KeepAlive(this);
			// Reached when there is no parts item or the item has neither parts nor property data.
			return this.GetQuestionPrimitives(drawingSurface);
		}

		/// <summary>プリミティブデータのリストを取得します。</summary>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		/// <returns>基本図形群(プリミティブコレクション)</returns>
		public override Primitives? GetPrimitives(IDrawingSurface drawingSurface)
		{
			// Calls the full overload with no container node.
			ContainerNode? node = null;

			return this.GetPrimitives(drawingSurface, ref node);
		}

		/// <summary>
		/// 記号パーツのパスを取得します。
		/// </summary>
		/// <returns>記号パーツパス</returns>
		public override string GetSymbolPartsPath()
		{
			// Design symbols keep the base path. Other parts derive it from the "記号" property.
			if(this.IsDesignSymbol())
			{
				return base.GetSymbolPartsPath();
			}

			PartsID partsID;
			string value = this.GetPropertyValue("記号");
			// Empty values and "―" mean no symbol, and the result is an empty path.
			if (!string.IsNullOrEmpty(value) && value != "―")
			{
				partsID = new PartsID(value);
				// A value that does not parse as a parts ID is looked up by entity type name and
				// symbol. If that also fails, the result is empty.
				if (partsID.IsEmpty())
				{
					partsID = PartsID.GetSymbolPartsID(this.EntityTypeName, value);
					if (partsID.IsEmpty())
					{
						GC.KeepAlive(this);
						return "";
					}
				}
				// The found ID is turned into the path for the parts language.
				string result = this.GetPartsLanguageSymbolPartsPath(partsID.FullID);

				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return "";
		}

		/// <summary>市場品拡張用のシンボル尺度キーを取得します。</summary>
		/// <returns>シンボルのキー尺度キー</returns>
		public override string GetSymbolScaleKey()
		{
			return "弁類";
		}

		/// <summary>
		/// パーツ形式名の取得・設定を行います。
		/// </summary>
		public override string PartsItemName
		{
			get
			{
				// Unfixed sizes show "[サイズ未定]" instead of the item name, and FormatedSize and
				// AggregateSize pass that text on.
				if (this.UnfixedSize)
				{
					return "[サイズ未定]";
				}
				return base.PartsItemName;
			}
		}

		/// <summary>柔軟な操作を行う場合は新規追加を行う</summary>
		/// <param name="point">設置予定座標</param>
		/// <param name="vector">ベクトル向き</param>
		/// <returns>更新・新規追加した項目の先番号</returns>
		public override short FindAndCreateChainedItem(Point point, Point vector)
		{
			// Always goes through UpdateExtendChainedItem and returns the port number it gives
			// back.
			return this.UpdateExtendChainedItem(point, vector);
		}

		/// <summary>
		/// 接続口を伸ばせるか
		/// </summary>
		/// <returns>true:伸ばせる</returns>
		public override bool CanExtendChainedItem()
		{
			// Only the parts for which IsInpreMachine or IsPipe_Sprinkler holds can extend their
			// ports.
			if (this.IsInpreMachine() || this.IsPipe_Sprinkler())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 接続口を伸ばせるか
		/// </summary>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		/// <returns>true:伸ばせる</returns>
		public override bool CanExtendChainedItem(IDrawingSurface drawingSurface)
		{
			// A null surface allows extension. Otherwise the part must also be drawn single-line
			// in that viewport.
			if (drawingSurface != null)
			{
				bool isHit = false;

				if (this.IsInpreMachine() || this.IsPipe_Sprinkler())
				{
					if (this.IsSingle(drawingSurface.ViewportID))
					{
						isHit = true;
					}
				}
				GC.KeepAlive(this);
				return isHit;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// マウスオーバー時表示用のツールチップメッセージを取得します。
		/// </summary>
		/// <returns>ツールチップ</returns>
		public override string ToolTipMessage
		{
			get
			{
				// 図面の基準階
				string str = "";

				// Outside plan mode the tip shows the base floor name followed by the signed
				// height with "mm" removed.
				if (!Application.PlanMode)
				{
					str = this.GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
					string hs = this.GetPropertyText(Application.PropertyInfos["Route.Height"], "a").Replace("mm", "");
					// Zero and positive heights get an explicit "+", for example "+2500". Negative
					// text keeps its own minus sign.
					if (StringConvert.ToDouble(hs) >= 0)
					{
						str += "+" + hs;
					}
					else
					{
						str += hs;
					}

					str += this.GetFabricateToolTipText();
					str += this.GetAddToolTipMessage();
				}
				// Debug text is appended whenever extended tooltips are on, plan mode or not.
				if (Application.PartsOptionSettings.ExtendedInfoToolTip)
				{
					str += this.GetDebugToolTipMessage();
				}
				GC.KeepAlive(this);

				return str;
			}
		}

		/// <summary>
		/// 出力先の並び順
		/// </summary>
		public override int PaintSortNoForExport2D
		{
			get
			{
				int sort = base.PaintSortNoForExport2D;

				// Sprinklers take the circle's paint into account. A base order of 1 or Front
				// paint gives 1, a base of 2 or Back paint gives 2, and anything else gives -1.
				if (this.IsPipe_Sprinkler())
				{
					PaintFlags circlePaint = this.SprayWaterCirclePaint;
					// The checks run in order, so a base order of 1 wins even when the circle's
					// paint is Back.
					if (sort == 1 || circlePaint == PaintFlags.Front)
					{
						return 1;
					}
					if (sort == 2 || circlePaint == PaintFlags.Back)
					{
						return 2;
					}
					return -1;
				}
				return sort;
			}
		}

		/// <summary>集計プロパティを取得するか</summary>
		/// <returns>true:取得する</returns>
		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}

		/// <summary>拾えるエリアの種類を取得します。</summary>
		public override SelectBarType SelectBarType
		{
			get
			{
				return SelectBarType.LineSelectHighPriority;
			}
		}

		/// <summary>
		/// 集計分類を取得します。
		/// </summary>
		/// <remarks>
		/// 本図一覧表で使われます。
		/// 分類名とグループ名は一緒で構いません。
		/// </remarks>
		public override string AggregateBunruiKey
		{
			get
			{
				// Only this type is grouped as a machine. Every other type counts as pipe or duct.
				if (this.EntityType == "Facility.Valve.GasMeter2")
				{
					GC.KeepAlive(this);
					return "Machine";
				}
				else
				{
					return "PipeOrDuct";
				}

			}
		}

		/// <summary>
		/// 集計グループ名を取得します。
		/// </summary>
		/// <remarks>
		/// 本図一覧表で使われます。
		/// 分類名とグループ名は一緒で構いません。
		/// </remarks>
		public override string AggregateGroupKey
		{
			get
			{
				string groupKey = "";
				// Maps known entity types to group keys. Unlisted types, including
				// "Facility.Valve.GasMeter2", get an empty key.
				if (this.EntityType == "Facility.Valve.Valve")
				{
					groupKey = "Valve";
				}
				else if (this.EntityType == "Facility.Valve.SpecialJoint")
				{
					groupKey = "SpecialJoint";
				}
				else if (this.EntityType == "Facility.Valve.Gauge")
				{
					groupKey = "Gauge";
				}
				else if (this.EntityType == "Facility.Valve.MetalFitting")
				{
					groupKey = "MetalFitting";
				}
				else if (this.EntityType == "Facility.Valve.WaterMeter")
				{
					groupKey = "WaterMeter";
				}
				else if (this.EntityType == "Facility.Valve.Sprinkler")
				{
					groupKey = "Sprinkler";
				}
				else if (this.EntityType == "Facility.Valve.PipeDuctDamper")
				{
					groupKey = "PipeDuctDamper";
				}
				GC.KeepAlive(this);
				return groupKey;
			}
		}

		///	<summary>呼び名を取得します。</summary>
		/// <remarks>
		/// 集計の名称として利用されます。
		/// </remarks>
		public override string AggregateItem
		{
			get
			{
				// A non-empty base name wins. Metal fittings fall back to the abbreviation, a
				// space and the parts name, and the rest to the parts name.
				string result = base.AggregateItem;
				if (!string.IsNullOrEmpty(result))
				{
					GC.KeepAlive(this);
					return result;
				}

				if (this.EntityType == "Facility.Valve.MetalFitting")
				{
					string value = this.GetPropertyValue("略号") + " " + this.PartsName;
					GC.KeepAlive(this);
					return value;
				}

				GC.KeepAlive(this);
				return this.PartsName;
			}
		}
		/// <summary>呼び径を取得します。</summary>
		/// <remarks>
		/// 集計の呼び径として利用されます。
		/// </remarks>
		public override string AggregateSize
		{
			get
			{
				// Falls back to PartsItemName, which may be the unfixed-size text.
				string result = base.AggregateSize;
				if (!string.IsNullOrEmpty(result))
				{
					GC.KeepAlive(this);
					return result;
				}

				return this.PartsItemName;
			}
		}


		/// <summary>
		/// 集計データを作成します
		/// </summary>
		/// <param name="arg">集計引数</param>
		/// <param name="aggregateFile">集計ファイル(出力先が指定されていない場合はnull)</param>
		/// <returns>集計データ群</returns>
		public override AggregateData[]? GetAggregateData(AggregateArg arg, AggregateFile? aggregateFile)
		{
			// 集計除外パーツはヌルを返す。
			string groupKey;
			// Gas meters are filtered under "GasMeter". Every other type uses AggregateGroupKey.
			if (this.EntityType == "Facility.Valve.GasMeter2")
			{
				groupKey = "GasMeter";
			}
			else
			{
				groupKey = this.AggregateGroupKey;
			}
			// When an output file is given and has no such group, nothing is aggregated and null
			// is returned.
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey(groupKey))
			{
				GC.KeepAlive(this);
				return null;
			}

			List<AggregateData> items = new List<AggregateData>();

			// Gas meters produce one machine record, plus one record per exchange-name option and
			// per destination option, each copied from the machine record.
			if (this.EntityType == "Facility.Valve.GasMeter2")
			{
				// 機器類の場合
				AggregateDataMachine machine = new AggregateDataMachine();
				items.Add(machine);

				// グループのキーに系統を使うとその系統数表示されてしまう。
				machine.GroupKey = "GasMeter";
				// AssortGroup is built from the bunrui key "Machine" and AggregateGroupKey.
				// GroupKey itself stays "GasMeter".
				machine.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);

				Layer? layer = this.FindLayer(this.LayerID);
				machine.Layer = layer == null ? "" : layer.Name;

				machine.Floor = this.BaseFloorAggregate;
				machine.Group1 = this.AggregateGroup1;
				machine.Group2 = this.AggregateGroup2;
				machine.Group3 = this.AggregateGroup3;
				if (this.IsDesignSymbol())
				{
					machine.MachineName = this.DesignSymbolName;
				}
				else
				{
					machine.MachineName = this.AggregateMachineName;
				}

				if (!this.IsDesignSymbol())
				{
					machine.ModelNumber = this.AggregateModelNumber;
				}
				else
				{
					machine.ModelNumber = "";
				}
				
				// - XDataを元に集計属性を拡張 ----------
				this.SetAggregateCustomPropertyZoneData(arg, machine);

				// - プロパティシートを元に集計属性を拡張 ----------
				if (this.IsMachineAggregate())
				{
					this.SetAggregatePartsInformationData(arg, machine);
				}

				// Every main record counts as one unit. Option records also count one each.
				machine.Value = 1;

				// The parts language decides which localised option name is used for rows without
				// their own name.
				var lang = this.PartsID.GetPartsLanguage();
				// 伝票名称の付属品を元にした集計
				if (!this.NonAggregateOption && arg.ExchangeNameSettings != null && !this.IsDesignSymbol())
				{
					ExchangeNameSetting? data = null;
					// Option rows are only added when the settings contain this part's full ID.
					if (this.PartsID != null && arg.ExchangeNameSettings.ContainsValve(this.PartsID.FullID))
					{
						data = arg.ExchangeNameSettings.Valves[this.PartsID.FullID];
					}
					if (data != null && data.Options != null)
					{
						var opName = Application.get_ValueLists(lang)["AggregateOptionName"].get_NameOfValue("弁類付属品");

						// Each option becomes its own record, with the localised option name as
						// model number and the option as size.
						for (int i = 0; i < data.Options.Count; i++)
						{
							AggregateDataPipeDuct agg = new AggregateDataPipeDuct();
							items.Add(agg);
							agg.Copy(machine);
							agg.ModelNumber = opName;
							agg.Size = data.Options[i];
							agg.FullID = this.PartsID.FullID;
							agg.Insulation = this.GetAggregateInsulation();
							agg.Value = 1;
						}
					}
				}
				// 集計付属品を元にした集計
				if (!this.NonAggregateOption && this.IsDestinationOptionsEnable())
				{
					var destData = this.GetDestinationData();
					if (destData != null)
					{
						IList<string> optionNames = destData.OptionNames;
						IList<string> options = destData.Options;

						// Rows are produced up to the longer list. For example, names ["A"] and
						// options ["x","y"] give ("A","x") and (option name,"y").
						int reachCount = Math.Max(optionNames.Count, options.Count);
						var opName = Application.get_ValueLists(lang)["AggregateOptionName"].get_NameOfValue("弁類付属品");

						for (int i = 0; i < reachCount; i++)
						{
							AggregateDataPipeDuct agg = new AggregateDataPipeDuct();
							agg.Copy(machine);
							agg.GroupKey = "JointOption";
							// A missing or empty name falls back to the localised option name.
							if (i < optionNames.Count && !string.IsNullOrEmpty(optionNames[i]))
							{
								agg.Item = optionNames[i];
							}
							else
							{
								agg.Item = opName;
							}
							// Options beyond the end of the list are written as empty sizes.
							if (i < options.Count)
							{
								agg.Size = options[i];
							}
							else
							{
								agg.Size = "";
							}
							agg.Insulation = this.GetAggregateInsulation();
							agg.Value = 1;
							agg.FullID = this.PartsID.FullID;
							agg.Insulation = this.GetAggregateInsulation();
							items.Add(agg);
						}
					}
				}
			}
			else
			{
				// Every non-machine type produces one pipe-or-duct record with purpose, size,
				// weight and destination.
				AggregateDataPipeDuct duct = new AggregateDataPipeDuct();
				items.Add(duct);

				duct.GroupKey = this.AggregateGroupKey;
				duct.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);

				Layer? layer = this.FindLayer(this.LayerID);
				duct.Layer = layer == null ? "" : layer.Name;
				duct.Floor = this.BaseFloorAggregate;

				// Without a purpose, the texts read "未設定", the key is empty and the order is 0.
				Purpose? myPurpose = this.GetPurpose();
				duct.SystemPurpose = myPurpose == null ? "未設定" : myPurpose.DisplayPurposeType;
				duct.Purpose = myPurpose == null ? "未設定" : myPurpose.Name;
				duct.PurposeKey = myPurpose == null ? "" : myPurpose.Category + "|" + myPurpose.PurposeType;
				duct.PurposeOrder = myPurpose == null ? 0 : Application.PurposeList.GetOrderIndex(myPurpose.Category, myPurpose.PurposeType);

				duct.Item = this.AggregateItem;
				duct.Size = this.AggregateSize;

				this.SetAggregateCustomPropertyZoneData(arg, duct);

				duct.FullID = this.PartsID.FullID;
				duct.Insulation = this.GetAggregateInsulation();
				duct.Value = 1;
				duct.Destination = this.Destination;
				// The unit weight is only written when GetWeight returns a value.
				double? unitWeight = this.GetWeight();
				if (unitWeight != null)
				{
					duct.UnitWeight = unitWeight.Value.ToString();
				}

				// 伝票名称の付属品を元にした集計
				if (!this.NonAggregateOption && arg.ExchangeNameSettings != null && !this.IsDesignSymbol())
				{
					ExchangeNameSetting? data = null;
					if (this.PartsID != null && arg.ExchangeNameSettings.ContainsValve(this.PartsID.FullID))
					{
						data = arg.ExchangeNameSettings.Valves[this.PartsID.FullID];
					}
					if (data != null && data.Options != null)
					{
						// Exchange-name options become records under "ValveOption" with an empty
						// item name. This path does not add destination options.
						for (int i = 0; i < data.Options.Count; i++)
						{
							AggregateDataPipeDuct agg = new AggregateDataPipeDuct();
							items.Add(agg);
							agg.Copy(duct);
							agg.GroupKey = "ValveOption";
							agg.Item = "";
							agg.Size = data.Options[i];
							agg.Value = 1;
						}
					}
				}
			}

			GC.KeepAlive(this);
			return items.ToArray();
		}

		/// <summary>
		/// 集計用のキーをコレクションで取得します。
		/// </summary>
		/// <returns>集計用のキー</returns>
		public override ValleLia.Tools.StringCollection? GetAggregateKeys()
		{
			ValleLia.Tools.StringCollection keys;

			// Gas meters group by the three group fields plus machine name and model number. Other
			// types use the base keys.
			if(this.EntityType == "Facility.Valve.GasMeter2")
			{
				keys = new ValleLia.Tools.StringCollection();
				keys.Add("Group1");
				keys.Add("Group2");
				keys.Add("Group3");
				keys.Add("MachineName");
				keys.Add("ModelNumber");

				GC.KeepAlive(this);
				return keys;
			}
			return base.GetAggregateKeys();
		} 

		/// <summary>IFCエンティティクラスを取得します。</summary>
		/// <param name="representationType">形状表現種類</param>
		/// <param name="schemaVersion">IFCスキーマバージョン</param>
		/// <returns>IFCエンティティクラス情報</returns>
		public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
		{
			IfcEntityClass ifcEntityClass;
			PartsID partsID = this.PartsID;
			// Strainers become filters. Schema 2X uses the treatment-device class, and every
			// schema uses the filter type class.
			if (partsID != null && partsID.IsStrainer())
			{
				ifcEntityClass = new IfcEntityClass(schemaVersion);
				if (schemaVersion == IfcSchemaVersionInfo.Versions.Version2X)
				{
					ifcEntityClass.EntityClass = "IfcFlowTreatmentDevice";
				}
				else
				{
					ifcEntityClass.EntityClass = "IfcFilter";
				}
				ifcEntityClass.TypeClass = "IfcFilterType";
				ifcEntityClass.InitIfcEntityInfos();
			}
			else if (this.IsUnitChart())
			{
				// Unit-chart parts ask the base for the class of their origin entity type name.
				ifcEntityClass = base.GetIfcEntityClass(this.OriginEntityTypeName, representationType, schemaVersion);
			}
			else
			{
				ifcEntityClass = base.GetIfcEntityClass(representationType, schemaVersion);
			}
			
			return ifcEntityClass;
		}

		/// <summary>
		/// エンティティ複製メソッド
		/// </summary>
		/// <returns>複製されたエンティティ</returns>
		public override DbEntity Clone()
		{
			// A new instance is filled through Copy, so clones get the same deep copy of the spray
			// settings.
			Valve entity = new Valve();
			entity.Copy(this);
			return entity;
		}
		/// <summary>
		/// エンティティを複製するメソッド
		/// </summary>
		/// <param name="sourceEntity">複製元エンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// The base copy runs first. The valve's own fields are only copied when the source is
			// also a Valve.
			base.Copy(sourceEntity);
			if (sourceEntity is Valve valve)
			{
				this.nonAggregateOption = valve.nonAggregateOption;

				// 艤装トラバース用 系統コード
				this.systematicNameValveJoint = valve.systematicNameValveJoint;
				this.systematicNumValveJoint = valve.systematicNumValveJoint;

				// 撒水範囲
				if(valve.sprinklerSetting == null)
				{
					// A source without settings clears this valve's settings too.
					this.sprinklerSetting = null;
				}
				else
				{
					// A new SprinklerSetting is filled by Copy, so the two valves do not share one
					// settings object.
					this.sprinklerSetting = new SprinklerSetting();
					this.sprinklerSetting.Copy(valve.sprinklerSetting);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Dictionaryからの読み取りメソッド
		/// </summary>
		/// <param name="reader">DictionaryReaderクラス</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The key names read here must match those written by Write.
			reader.ReadBoolean("NonAggregateOption", ref this.nonAggregateOption);

			// 艤装トラバース用 系統コード
			this.systematicNameValveJoint = string.Empty;
			// The name was reset to empty just before this read.
			reader.ReadString("SystematicNameForValveJoint", ref this.systematicNameValveJoint);

			// The number is reset to -1 before its read, in the same way as the name.
			this.systematicNumValveJoint = -1;
			reader.ReadInt16("SystematicNumberForValveJoint", ref this.systematicNumValveJoint);

			// 撒水範囲
			bool exist = false;
			// The flag written by Write decides whether a "SprinklerSetting" block follows.
			reader.ReadBoolean("ExistSprinklerSetting", ref exist);
			// When the flag is false, existing settings are left as they are rather than cleared.
			if(exist)
			{
				this.sprinklerSetting = new SprinklerSetting();
				this.sprinklerSetting.Read(reader, "SprinklerSetting");
			}
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Dictionaryへの書き出しメソッド
		/// </summary>
		/// <param name="writer">DictionaryWriterクラス</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// Keys and order match Read: aggregation flag, systematic name, number, then the
			// settings flag.
			writer.WriteBoolean("NonAggregateOption", this.nonAggregateOption);

			// 艤装トラバース用 系統コード
			writer.WriteString("SystematicNameForValveJoint", this.systematicNameValveJoint);
			writer.WriteInt16("SystematicNumberForValveJoint", this.systematicNumValveJoint);

			// 撒水範囲
			bool exist = this.sprinklerSetting != null;
			// Writing the flag first lets Read skip the settings block when none exists.
			writer.WriteBoolean("ExistSprinklerSetting", exist);
			if(exist)
			{
				string name = "SprinklerSetting";
				// The settings are written together with the database viewports, which the
				// per-view visibility needs.
				this.sprinklerSetting.Write(writer, this.Database.Viewports, name);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメーター取得
		/// </summary>
		/// <param name="name">取得するパラメーターが記述された文字列</param>
		/// <param name="value">取得したパラメーター</param>
		/// <returns>成否</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Names are checked in a fixed order: weight, metal-fitting name, purpose and
			// systematic code first, then the base, then this class's remaining names.
			string parameter = StringConvert.GetParameterName(name);

			string tempName = PartsEntity.GetParameterNameWithoutUnit(name);
			// The weight name is compared with its unit stripped.
			if (tempName == "重量")
			{
				// Only when the property data lacks "重量" is the weight computed from the stored
				// value and the full ID by the weight settings.
				if (!this.ContainsPropertyDatas(tempName))
				{
					double weight = StringConvert.ToDouble(this.GetPropertyValue("重量"));
					double value2 = Application.WeightSettings.GetValveWeight(PartsID.FullID, weight);
					value = value2.ToString();

					GC.KeepAlive(this);
					return true;
				}
			}

			string name2 = "Facility.Valve.MetalFitting";
			// For metal fittings the name joins name, abbreviation and port ① with "A". For
			// example, "X", "Y" and "50" give "X Y 50A".
			if (this.EntityTypeName == name2 && name == "Appellation")
			{
				if(this.IsDesignSymbol())
				{
					value = this.DesignSymbolName;
				}
				else
				{
					value = this.GetPropertyValue("名称") + " " + this.GetPropertyValue("略号") + " " + this.GetPropertyValue("接続口①") + "A";
				}
				GC.KeepAlive(this);
				return true;
			}

			if (name == "PurposeCode")
			{
				value = this.GetPurposeCode();
				return true;
			}
			if (name == "SystematicName")
			{
				// The systematic name is only answered when both name and number are entered.
				// Otherwise the base gets the request.
				if(!string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0)
				{
					value = this.systematicNameValveJoint;
					return true;
				}
			}
			if (name == "SystematicNumber")
			{
				if (!string.IsNullOrEmpty(this.systematicNameValveJoint))
				{
					short systematicNo = this.systematicNumValveJoint;
					if (systematicNo > 0)
					{
						value = systematicNo.ToString();
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			// Names the base answers never reach the valve-specific names below.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			if (name == "Valve")
			{
				value = this.GetPropertyValue("名称");
			}
			else if (name == "OldFormatedSize")
			{
				// "OldFormatedSize" and "FormatedSize" both return the template-based size.
				value = this.FormatedSize;
			}
			else if (name == "FormatedSize")
			{
				value = this.FormatedSize;
			}
			else if (name == "AngleOfValve")
			{
				// The angle is rounded to two decimals before it is converted to text.
				double angle = Calc.Round(this.AngleOfValve, 2);
				value = angle.ToString();
			}
			else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
			{
				// Every size-table property name answers with the port size. An unfixed size
				// answers UnfixedSizeText instead.
				if (this.UnfixedSize)
				{
					value = UnfixedSizeText;
				}
				else
				{
					value = this.GetPropertySize();
				}
			}
			else if (name == "NonAggregateOption")
			{
				bool result = this.NonAggregateOption;
				value = result.ToString();
			}
			else if (name == "OptionNames")
			{
				value = this.OptionNames;
			}
			else if (name == "Options")
			{
				value = this.Options;
			}
			else if (name == "PartsSubSetCode")
			{
				value = this.GetPropertyValue("略号");
			}
			else if (name == "PartsReverse")
			{
				PartsAlignmentInfo align = this.PartsAlignmentInfo;
				bool reverse = align.ReverseX;
				value = reverse.ToString();
			}
			else if (name == "SprayWaterCircleRadius")
			{
				int radius = this.SprayWaterCircleRadius;
				value = radius.ToString();
			}
			else if (name == "ShowSprayWaterCircle")
			{
				// Visibility is reported for the current viewport only.
				bool isShow = this[this.CurrentViewportID];
				value = isShow.ToString();
			}
			else if (name == "SprayWaterCircleColor")
			{
				short color = this.SprayWaterCircleColor;
				value = color.ToString();
			}
			else if (name == "SprayWaterCircleWidth")
			{
				short width = this.SprayWaterCircleWidth;
				value = width.ToString();
			}
			else if (name == "SprayWaterCirclePattern")
			{
				short kind = this.SprayWaterCirclePattern;
				value = kind.ToString();
			}
			else if (name == "SprayWaterCirclePaint")
			{
				PaintFlags paint = this.SprayWaterCirclePaint;
				value = paint.ToString();
			}
			else if (this.IsPipe_Sprinkler() && parameter == "OnLineSprinklerCircle")
			{
				ValleLia.Math.Circle circle = default;
				// The parameter name can carry a bracketed value, which picks a point on the spray
				// circle's circumference. The point is returned as text.
				if (this.sprinklerSetting != null)
				{
					Point basePoint = this.BasePoint;
					if (this.sprinklerSetting.TryGetShape(basePoint, ref circle))
					{
						double pr = StringConvert.GetParameterBracketToDouble(name, 0);
						Point p = circle.GetPointInCircumference(pr);

						value = p.ToString();

						GC.KeepAlive(this);
						return true;
					}
				}
				return false;
			}
			else
			{
				// Names no branch handles return false.
				return false;
			}

			// Every handled branch in the chain above falls through to this true.
			return true;
		}

		/// <summary>
		/// パラメーター設定
		/// </summary>
		/// <param name="name">設定するパラメーターが記述された文字列</param>
		/// <param name="value">設定するパラメーター</param>
		/// <returns>成否</returns>
		public override bool SetParameter(string name, string value)
		{
			double v;
			// A height change moves the entity so that its base point lies at the given height
			// above its floor level.
			if (name == "Height")
			{
				// Inside a container, when IsNearXY does not hold for Vector, the request is
				// accepted without moving anything.
				if (this.ContainerID != 0u && !this.Vector.IsNearXY())
				{
					GC.KeepAlive(this);
					return true;
				}
				// Without a floor name, GetReviceHeight finds one from the base point's Z.
				string floorName = this.BaseFloorName;
				if (string.IsNullOrEmpty(floorName))
				{
					double h = 0;
					Point fp = this.BasePoint;
					this.GetReviceHeight(fp.Z, ref floorName, ref h);
				}
				double fh = 0;
				this.FloorHeightSetting.GetFloorLevel(floorName, ref fh);

				// The move is value + floor level - current Z. For example, 3000 + 10000 - 12000
				// moves up by 1000.
				Point dz = Point.ZVector * (StringConvert.ToDouble(value) + fh - this.BasePoint.Z);
				MoveArg arg = new MoveArg();
				arg.MoveVector = dz;
				DbEntities containers = new DbEntities();
				// The entity is looked up again by its own ID and moved through IMove.
				containers.Add(this.FindEntity(this.ID));

				foreach (DbEntity entity in containers.Values)
				{
					if (entity is IMove move)
					{
						move.Move(arg);
					}
				}

				// Containers tied to this entity then move their child entities by the same
				// offset.
				Dictionary<uint, DbEntities> containerEntities = ValleLia.Entities.Facility.Container.GetContainerEntities(containers);
				foreach (uint key in containerEntities.Keys)
				{
					ValleLia.Entities.Facility.Container? con = this.FindEntity(key) as ValleLia.Entities.Facility.Container;
					if (con != null)
					{
						con.MoveContainer(containerEntities[key], dz);
					}
				}
				GC.KeepAlive(this);
				return true;
			}
			else if (name == "SprayWaterCircleRadius")
			{
				// The radius is rounded down, so "12.9" becomes 12. The property setter still
				// ignores negative results.
				v = StringConvert.ToDouble(value);
				this.SprayWaterCircleRadius = (int)Calc.RoundDown(v, 0);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "ShowSprayWaterCircle")
			{
				this[this.CurrentViewportID] = StringConvert.ToBoolean(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "SprayWaterCircleColor")
			{
				this.SprayWaterCircleColor = StringConvert.ToInt16(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "SprayWaterCircleWidth")
			{
				this.SprayWaterCircleWidth = StringConvert.ToInt16(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "SprayWaterCirclePattern")
			{
				this.SprayWaterCirclePattern = StringConvert.ToInt16(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "SprayWaterCirclePaint")
			{
				this.SprayWaterCirclePaint = StringConvert.ToEnum<PaintFlags>(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (base.SetParameter(name, value))
			{
				// Names the base handles stop here. The names below are only tried after the base
				// declines.
				return true;
			}

			// result only turns true on the size path once a new parts ID or a container handles
			// the size.
			bool result = false;
			if (name == "AngleOfValve")
			{
				this.AngleOfValve = StringConvert.ToDouble(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "NonAggregateOption")
			{
				this.NonAggregateOption = StringConvert.ToBoolean(value);

				GC.KeepAlive(this);
				return true;
			}
			else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
			{
				// The value is parsed as a facility size. A size of 0 marks the size unfixed in
				// plan mode and changes nothing else.
				double size = StringConvert.ToDoubleFacilitySize(value);
				if (size == 0)
				{
					if (Application.PlanMode)
					{
						this.UnfixedSize = true;
					}
					return true;
				}

				// Without ports, or when the current size is empty or 0, the request is accepted
				// without any change.
				if (this.ChainedItems != null && this.ChainedItems.Count != 0)
				{
					string curSize = this.GetPropertySize();
					if (!string.IsNullOrEmpty(curSize))
					{
						double cs = StringConvert.ToDouble(curSize);
						if (cs != 0)
						{
							ChainedItems items = new ChainedItems();
							// The ports are copied into a separate ChainedItems used to search for
							// a matching part.
							items.Copy(this.ChainedItems);

							string shapeType = this.PartsShapeType;
							List<short> removeList = new List<short>();
							List<short> connectList = new List<short>();

							foreach (ChainedItem item in items.Dictionary.Values)
							{
								if (!string.IsNullOrEmpty(shapeType))
								{
									// Ports that do not fit the shape type are left out of the
									// search.
									if (!Movement.IsMatchPortNoForShapeType(shapeType, item.No))
									{
										removeList.Add(item.No);
										continue;
									}
								}

								Size size3 = item.Size;
								if (size3 != null)
								{
									// Only ports whose size exactly equals the current size
									// change. For example, with ports 50, 50 and 25, a change from
									// 50 to 65 updates ports 1 and 2 only.
									if (size3.Value1 == cs)
									{
										if (!connectList.Contains(item.No))
										{
											connectList.Add(item.No);

											item.Size.Value1 = size;
										}
									}
								}
							}

							foreach (short key2 in removeList)
							{
								items.Remove(key2);
							}

							// A parts ID matching the new port sizes is looked up in the size
							// table.
							PartsID value3 = PartsSubSet.FindByPath(Size.GetSizeTable(this.DocumentSettings), this.PartsID, items, this.GetPartsSheets());
							if (value3 != null && !value3.IsEmpty())
							{
								result = true;
								// The part is only switched when the found ID has an item ID.
								if (!string.IsNullOrEmpty(value3.ItemID))
								{
									ChainedItems? ii = null;
									if (this.ChainedItems != null)
									{
										// Extended ports are saved before PartsID changes and
										// reapplied afterwards. Assigning PartsID can also clear
										// the spray settings.
										ii = this.ChainedItems.GetExtendChainedItems();
									}
									this.PartsID = value3;
									// Only entities without a container clear the unfixed flag
									// here.
									if (this.ContainerID == 0)
									{
										this.UnfixedSize = false;
									}
									if (ii != null && ii.Count > 0)
									{
										foreach (ChainedItem item in ii.Values)
										{
											this.UpdateChainedItem(item);
										}
									}
								}
							}

							// The container gets the name, the value and the numbers of the
							// changed ports.
							if (this.FindEntity(this.ContainerID) is Container container)
							{
								// 容器にサイズを通知する。
								container.ChangeRouteSizeContainer(this, name, value, connectList.ToArray());
								result = true;
							}
						}
						else
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					else
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (name == "PartsReverse")
			{
				// The alignment is read, ReverseX is changed, and the alignment is assigned back.
				PartsAlignmentInfo align = this.PartsAlignmentInfo;
				align.ReverseX = StringConvert.ToBoolean(value);

				this.PartsAlignmentInfo = align;
			}
			else if (this.SetContainerParameter(name, value))
			{
				return true;
			}

			return result;
		}

		/// <summary>ベースプロパティのプロパティIDを返す</summary>
		/// <param name="arg">IDの取得引数</param>
		/// <returns>ベースプロパティのプロパティID群</returns>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Adds the valve's IDs to the base list. The last step merges in the external parts
			// IDs.
			System.Collections.Specialized.StringCollection result = base.GetPropertyIDs(arg);

			// The container-level "PartsSubSet.Valve" ID is only offered inside a container.
			if (this.ContainerID > 0)
			{
				result.Add("PartsSubSet.Valve");
			}

			result.Add("FormatedString.FormatedSize");
			result.Add("Route.AngleOfValve");
			result.Add("Geometry.PartsReverse");

			// Option IDs need the option flag on Application.Info, aggregation enabled, and a part
			// that is neither electric nor a design symbol. Non-aggregate parts only qualify when
			// arg ignores that flag.
			if (Application.Info.PolykanOption && this.EnableAggregate)
			{
				if (!this.NonAggregate || arg.IgnoreNonAggregate)
				{
					if (!this.IsElectric() && !this.IsDesignSymbol())
					{
						result.Add("Aggregate.NonAggregateOption");
						result.Add("Aggregate.OptionNames");
						result.Add("Aggregate.Options");
					}
				}		
			}

			// The size ID is "Route." plus the size list's first property name, or
			// "Route.PipeSize" without a category. GetPropertyState builds the same ID.
			SizeList? slist = null;
			string categoryName = this.GetSizeCategory();
			if (!string.IsNullOrEmpty(categoryName))
			{
				slist = Application.SizeTable.get_SizeLists(categoryName);
			}

			if (slist != null)
			{
				result.Add("Route." + slist.PropertyName1);
			}
			else
			{
				result.Add("Route.PipeSize");
			}
			// Spray-circle properties are offered for sprinklers only.
			if (this.IsPipe_Sprinkler())
			{
				result.Add("SprayWaterCircle.SprayWaterCircleRadius");
				result.Add("SprayWaterCircle.ShowSprayWaterCircle");
				result.Add("SprayWaterCircle.SprayWaterCircleColor");
				result.Add("SprayWaterCircle.SprayWaterCircleWidth");
				result.Add("SprayWaterCircle.SprayWaterCirclePattern");
				result.Add("SprayWaterCircle.SprayWaterCirclePaint");
			}
			if(this.IsDuct())
			{
				result.Add("Calculation.AirVolume");
				result.Add("Calculation.FlowVolumeDistribution");
				// More than two ports adds the automatic distribution ID for the relevant volume.
				if(this.ChainedItems.Count > 2)
				{
					result.Add("Calculation.AutoDistributeAirVolume");
				}
			}
			else if(this.IsPipe())
			{
				result.Add("Calculation.FlowVolume");
				result.Add("Calculation.FlowVolumeDistribution");
				if (this.ChainedItems.Count > 2)
				{
					result.Add("Calculation.AutoDistributeFlowVolume");
				}
			}
			// 艤装トラバース用 系統コードが存在する場合
			if (!String.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0)
			{
				// The systematic IDs are only added when a full code exists, and each is checked
				// first so it is not listed twice.
				if (!result.Contains("Fabricate.SystematicNumberingTypeName"))
				{
					result.Add("Fabricate.SystematicNumberingTypeName");
				}
				if (!result.Contains("Fabricate.SystematicName"))
				{
					result.Add("Fabricate.SystematicName");
				}
				if (!result.Contains("Fabricate.SystematicNumber"))
				{
					result.Add("Fabricate.SystematicNumber");
				}
			}

			GC.KeepAlive(this);
			return base.UnionExternalPartsPropertyIDs(result);
		}

		/// <summary>プロパティ状態を取得します。</summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティ状態</returns>
		public override PropertyState GetPropertyState(string propertyID)
		{
			// States are only adjusted when the base reports Normal. Any other base state is kept.
			PropertyState state = base.GetPropertyState(propertyID);

			if (state == PropertyState.Normal)
			{
				SizeList? slist = null;
				string categoryName = this.GetSizeCategory();
				if (!string.IsNullOrEmpty(categoryName))
				{
					slist = Application.SizeTable.get_SizeLists(categoryName);
				}

				// The size ID is rebuilt in the same way as in GetPropertyIDs so that the two
				// match.
				string routeSizeId;
				if (slist != null)
				{
					routeSizeId = "Route." + slist.PropertyName1;
				}
				else
				{
					routeSizeId = "Route.PipeSize";
				}

				if (propertyID == routeSizeId)
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.PartsReverse")
				{
					if (this.ContainerID == 0)
					{
						state = PropertyState.Normal;
					}
					else
					{
						state = PropertyState.Normal;
					}
				}
				else if (propertyID == "PartsSubSet.Valve")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					// Derived values such as the formatted size, option lists, volumes and
					// numbering fields are read-only.
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.AngleOfValve")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.NonAggregateOption")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.OptionNames")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Aggregate.Options")
				{
					state = PropertyState.ReadOnly;
				}
				else if (this.IsPipe_Sprinkler() && propertyID == "Calculation.FlowVolume")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Calculation.FlowVolume")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Calculation.AirVolume")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Calculation.FlowVolumeDistribution")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.SprayWaterCircleRadius")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.ShowSprayWaterCircle")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.SprayWaterCircleColor")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.SprayWaterCircleWidth")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.SprayWaterCirclePattern")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "SprayWaterCircle.SprayWaterCirclePaint")
				{
					state = PropertyState.Normal;
				}
				else if (propertyID == "Fabricate.NumberingIndividualName")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.NumberingIndividualNumber")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.NumberingFabricateName")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.NumberingFabricateNumber")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.NumberingUnitName")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.NumberingUnitNumber")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Fabricate.SystematicNumberingTypeName" ||
					propertyID == "Fabricate.SystematicName" ||
					propertyID == "Fabricate.SystematicNumber")
				{
					// The systematic IDs become read-only once a full code is entered.
					if (!string.IsNullOrEmpty(this.systematicNameValveJoint) && this.systematicNumValveJoint > 0)
					{
						state = PropertyState.ReadOnly;
					}
					else
					{
						state = PropertyState.Normal;
					}
				}

			}
			// Normal states of "Parts." IDs are finally passed through the external parts state.
			if (state == PropertyState.Normal && propertyID.StartsWith("Parts."))
			{
				state = this.GetExternalPartsPropertyState(propertyID, PropertyState.Normal);
			}
			
			GC.KeepAlive(this);
			return state;
		}

		/// <summary>
		/// 配置情報内のエンティティIDを置き換える場合の処理
		/// </summary>
		/// <param name="info">置換情報</param>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			// Sprinkler settings hold entity IDs of their own and are updated after the base.
			base.ReplacedEntityID(info);
			if (this.IsPipe_Sprinkler())
			{
				if (this.sprinklerSetting != null)
				{
					this.sprinklerSetting.ReplacedEntityID(info);
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 操作対象を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		/// <returns>検索結果</returns>
		public override SearchPoints? CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Search points are only created on paper surfaces. Every other surface type gets
			// null.
			if (drawingSurface.Type!= DrawingSurfaceType.Paper)
			{
				GC.KeepAlive(this);
				return null;
			}
			SearchPoints result = base.CreateSearchPoints(drawingSurface);

			// The circle is only offered when the sprinkler is shown in the base viewport.
			if (this.IsPipe_Sprinkler() && this[drawingSurface.BaseViewportID])
			{
				ValleLia.Math.Circle circle = default;
				if (this.sprinklerSetting != null)
				{
					Point basePoint = this.BasePoint;
					if (this.sprinklerSetting.TryGetShape(basePoint, ref circle))
					{
						// The on-line key matches the GetParameter name, so MeasureMove can read
						// points on the circle back by name.
						result.AddOnLine("OnLineSprinklerCircle", circle, drawingSurface);
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 点の位置と線の向きを反転してプロパティの反転の有無を反対にします。
		/// </summary>
		/// <param name="arg">反転引数</param>
		public override void Reverse(ReverseArg arg)
		{
			// Parts inside a container leave reversal to the base.
			if(this.ContainerID != 0)
			{
				base.Reverse(arg);
				return;
			}
			this.Backup();
			// The base point is shifted so that arg.BasePoint becomes the origin, the alignment is
			// reversed there, and the point is shifted back. For example, (100,0,0) with a base of
			// (40,0,0) is handled as (60,0,0).
			Point p = this.BasePoint - arg.BasePoint;
			this.BasePoint = p;
			PartsAlignmentInfo align = this.PartsAlignmentInfo;

			// IsValveNormalReverseParts decides between full reversal and the XY variant.
			if(this.IsValveNormalReverseParts())
			{
				align.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			}
			else
			{
				align.ReverseByXY(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			}
			

			this.PartsAlignmentInfo = align;
			p = this.BasePoint + arg.BasePoint;
			this.BasePoint = p;

			GC.KeepAlive(this);
		}

		/// <summary>方向計測処理による変形</summary>
		/// <param name="arg">距離計測引数</param>
		/// <returns>true:変形成功</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			string result = null;
			// Identical base and move names cannot define a measurement, so the method returns
			// false.
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Only sprinklers with a spray circle are changed. Every other part returns false.
			if (this.IsPipe_Sprinkler())
			{
				ValleLia.Math.Circle circle = default;
				if (this.sprinklerSetting != null)
				{
					Point sp = this.BasePoint;
					if (this.sprinklerSetting.TryGetShape(sp, ref circle))
					{
						// Both named points are read through GetParameter, for example on-line
						// circle points, and parsed back into points.
						if(!this.GetParameter(arg.BasePointName, ref result))
						{
							GC.KeepAlive(this);
							return false;
						}
						Point b = ValleLia.Math.Point.Parse(result);
						if (!this.GetParameter(arg.MovePointName, ref result))
						{
							GC.KeepAlive(this);
							return false;
						}
						Point e = ValleLia.Math.Point.Parse(result);
						// MeasureMoveCircle changes the circle. A refusal leaves the entity
						// untouched.
						if (!arg.MeasureMoveCircle(ref circle, b, e))
						{
							GC.KeepAlive(this);
							return false;
						}
						this.Backup();
						this.BasePoint = circle.Center;
						// The radius is rounded to a whole number, so 1234.6 becomes 1235. The
						// radius setter may take another Backup.
						this.SprayWaterCircleRadius = (int)(Calc.Round(circle.Radius, 0));

						GC.KeepAlive(this);
						return true;
					}
				}

				GC.KeepAlive(this);
				return false;
			}
			return false;
		}

		/// <summary>エンティティの形状が近いか</summary>
		/// <param name="entity">確認エンティティ</param>
		/// <returns>true:近い</returns>
		public override bool IsNearShape(Entity entity)
		{
			if (!(entity is Valve valve))
			{
				return false;
			}
			if (!base.IsNearShape(entity))
			{
				return false;
			}
			// Valves whose angles differ count as different shapes even when the base says they
			// are near.
			if (!Calc.IsNearValue(this.AngleOfValve, valve.AngleOfValve))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>位置決め用の範囲を取得します。</summary>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		/// <returns>この位置に表示される範囲</returns>
		public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
		{
			// The box starts at BasePoint, aligned with Normal and Vector, and is grown by each
			// primitive's box.
			Box box = default;
			box.Normal = this.Normal;
			box.Vector = this.Vector;
			box.Center = this.BasePoint;


			// Uses the drawing for this surface, so hidden or dummy drawings give a smaller box.
			Primitives? prims = this.GetPrimitives(drawingSurface);
			if (prims != null)
			{
				bool flug = true;

				foreach (string id in prims.Keys)
				{
					Primitive prim = prims[id];
					// Text is skipped unless its key starts with "NotSubScriptText".
					if (typeof(ValleLia.Primitives.Text).IsInstanceOfType(prim) && !id.StartsWith("NotSubScriptText"))
					{
						continue;
					}
					// Center lines never count toward the box.
					if (id.StartsWith("centerline"))
					{
						continue;
					}
					Box primBox = prim.GetBoundingBox(box.Normal, box.Vector);
					// The first counted primitive moves the box center, and all eight corners of
					// each box expand it.
					if (flug)
					{
						box.Center = primBox.Center;
						flug = false;
					}
					for (int i = 0; i < 8; i++)
					{
						Point p = primBox.get_Edge(i);
						box.ExpandArea(p);
					}
				}
			}


			GC.KeepAlive(this);
			return box;
		}

		/// <summary>散水エリアの円を図形データに追加します</summary>
		/// <param name="prims">図形主データ一式</param>
		/// <param name="drawingSurface">描画要求を行うドローイングサーフェースインターフェース</param>
		private void GetSprayWaterCirclePrimitives(Primitives prims, IDrawingSurface drawingSurface)
		{
			// Only sprinklers shown in the surface's base viewport get a circle.
			if(this.IsPipe_Sprinkler())
			{
				if (!this[drawingSurface.BaseViewportID])
				{
					GC.KeepAlive(this);
					return;
				}
				ValleLia.Math.Circle circle = default;
				if (this.sprinklerSetting != null)
				{
					Point basePoint = this.BasePoint;
					// TryGetShape builds the circle around the base point. No circle is added when
					// it fails.
					if (this.sprinklerSetting.TryGetShape(basePoint, ref circle))
					{
						ValleLia.Primitives.Circle prim = new ValleLia.Primitives.Circle();
						prim.Shape = circle;
						prim.PenColor = this.SprayWaterCircleColor;
						prim.PenWidth = this.SprayWaterCircleWidth;
						prim.PenPattern = this.SprayWaterCirclePattern;
						prim.Paint = this.SprayWaterCirclePaint;
						// These flags keep the circle out of the hidden-line mesh processing.
						prim.HL_NoneHideMesh = true;
						prim.HL_NoneGapHideMesh = true;
						prim.HL_NoneCrossLineMesh = true;
						prim.HL_NoneHideMeshInEntity = true;
						prim.HL_NoneCrossLineMeshInEntity = true;

						// The key must match the one tested in IsAlwaysPaintPrimitiveSolid.
						prims.Add("sprinklerSprayWaterCircle", prim);
						GC.KeepAlive(this);
						return;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>エアカットバルブの接続口の単線長さを更新する</summary>
		/// <param name="isDown">true:逆止め弁の値を使用する</param>
		/// <returns>true:変換あり</returns>
		public bool ConvertSingleLength(bool isDown)
		{
			// エアカットバルブの図番
			string origin = this.GetSymbolPartsPath();
			// The symbol path is compared with a fixed parts ID built from a literal path.
			// Non-matching parts return false without changes.
			PartsID originalPartsID = new PartsID(origin);
			PartsID aircutPartsID = new PartsID("GUID\\2-07-01-03-001\\100\\エアカットバルブ");

			string symbol;
			if (originalPartsID == null || aircutPartsID == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// IsEqual_Original does the comparison between the two IDs.
			if (!(aircutPartsID.IsEqual_Original(originalPartsID)))
			{
				GC.KeepAlive(this);
				return false;
			}

			PartsItem partsItem;  
			// isDown takes lengths from the language-specific form of a second literal parts ID.
			// Otherwise the symbol path's own item is used.
			if (isDown)
			{
				PartsID result = new PartsID("GUID\\2-07-01-03-001\\100\\逆止め弁");
				if (result == null)
				{
					GC.KeepAlive(this);
					return false;
				}

				PartsID? checkItemPartsID = result.GetPartsIDByLanguage();
				partsItem = this.GetPartsItem(checkItemPartsID.FullID);
			}
			else
			{
				partsItem = this.GetPartsItem(origin);
			}


			if (partsItem != null)
			{
				this.Backup();
				ChainedItems? current = this.items;
				if (current != null && current.Count > 0)
				{
					// Each port with a number from 0 to 19 gets a single length from the item.
					foreach (ChainedItem item in current.Dictionary.Values)
					{
						short itemNo = item.No;
						if (itemNo >= 0 && itemNo < 20)
						{
							// A property named for the port is tried first. The plain SingleLength
							// property is the fallback, and an empty result leaves the length
							// unchanged.
							string chainedSymbol = SingleLength + ChainNumbers[itemNo - 1];
							symbol = partsItem.GetPropertyValue(chainedSymbol);
							
							if (string.IsNullOrEmpty(symbol))
							{
								chainedSymbol = SingleLength;
								symbol = partsItem.GetPropertyValue(chainedSymbol);
							}

							if (!string.IsNullOrEmpty(symbol))
							{
								item.SingleLength = StringConvert.ToDouble(symbol);
							}
						}
					}
				}
			}
			else
			{
				// Without a parts item every port's single length is reset to 0. The method still
				// returns true.
				this.Backup();
				ChainedItems? current = this.items;
				if (current != null && current.Count > 0)
				{
					foreach (ChainedItem item in current.Dictionary.Values)
					{
						item.SingleLength = 0;
					}
				} 
			}
			GC.KeepAlive(this);
			return true;
		}

	}
}
