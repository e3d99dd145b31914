/*
 * Fills the property panel and the select bar for the current selection, and builds the shading
 * view's information tooltip. SetPropertyItem picks its entities either from the explicit
 * entityIDs or from the entry at entityTypeInfosIndex in entityTypeInfos, and sets commandArg to
 * match. The GetPropertyDataInfos overloads then run one fixed pipeline: CreatePropertyDataInfos
 * on a base entity, a parallel CheckState over the other entities, SetSamePropertyDataInfos,
 * SetValuePropertyDataInfos on the base, and a parallel CheckValue. The result goes to panel, and
 * to the select bar with "Cmd.Common.ParameterChange" plus commandArg as its command.
 * OnSetHvacSize turns size arguments into those same parameter-change commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using ValleLia;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Math;

using ValleLia.Entities;
using ValleLia.Entities.Facility;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands
{
	/// <summary>プロパティコマンドクラス</summary>
	public partial class PropertyCommand : Command, IMainFormSelectBarValueListCreator
	{
		/// <summary>セレクトバー用の値の一覧を作成する(IMainFormSelectBarValueListCreator継承)</summary>
		/// <param name="valueListID">プロパティ名</param>
		/// <returns>値の一覧</returns>
		public virtual ValueList CreateValueList(string valueListID)
		{
			// The overload is called with this command's Database and null as its third argument,
			// and its result is returned unchanged.
			ValueList valueList=CreateValueList(this.Database, valueListID, null);
			// GC.KeepAlive(this) keeps this instance reachable up to this point; the same call
			// appears before each return in this class.
			GC.KeepAlive(this);return valueList;
		}

		/// <summary>配管サイズ更新コマンド処理</summary>
		/// <param name="args">引き数</param>
		public override void OnSetHvacSize(string[] args)
		{
			//配管直径
			if (args.Length > 2)
			{
				// args[1] chooses the family and args[2] is the size; e.g. {"x","Pipe","25"} sends
				// the type list for pipes followed by "||PipeSize|25".
				if (args[1] == "Pipe")
				{
					Document.OnCommand("Cmd.Common.ParameterChange" + "|Type|Facility.Pipe.Pipe,Facility.Pipe.FlexiblePipe,Facility.SingleLine.SinglePipe," + "||PipeSize|" + args[2]);
				}
				else if (args[1] == "Duct")
				{
					//ダクト
					if (args.Length > 3)
					{
						//矩形ダクト
						string type = "|Type|Facility.Duct.Duct,Facility.Duct.Neck,Facility.SingleLine.SingleDuct,Facility.Duct.RectCardboardDuct";
						// With four or more arguments the duct is treated as rectangular and two
						// commands go out on the same type list; e.g. {"x","Duct","400","200"}
						// sets Duct_W to 400 and then Duct_H to 200. With exactly three arguments
						// only Duct_Phi is set, on the round-duct type list.
						Document.OnCommand("Cmd.Common.ParameterChange" + type + "||Duct_W|" + args[2]);
						Document.OnCommand("Cmd.Common.ParameterChange" + type + "||Duct_H|" + args[3]);
					}
					else
					{
						//円形ダクト
						Document.OnCommand("Cmd.Common.ParameterChange" + "|Type|Facility.Pipe.SpiralDuct,Facility.Pipe.CircleDuct,Facility.Pipe.PipeDuct,Facility.Pipe.FlexibleDuct,Facility.PipeBend.FlexibleDuctBend,Facility.Pipe.Neck,Facility.SingleLine.SingleDuct,Facility.Pipe.PolygonCardboardDuct" + "||Duct_Phi|" + args[2]);
					}
				}
			}
			// With two or fewer arguments, or with args[1] other than "Pipe" or "Duct", no command
			// is sent.
			GC.KeepAlive(this);
		}

		/// <summary>配管サイズ更新コマンドの状態更新処理</summary>
		/// <param name="args">引き数</param>
		/// <param name="status">状態</param>
		public override void OnSetHvacSizeStatus(string[] args, CommandStatus status)
		{
			// The command is reported as enabled whatever the arguments or selection are.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>プロパティの一覧がフォーカスを持っている状態で、エンターキーを利用して次の行に移動出来る状態かどうかを返す</summary>
		/// <returns>プロパティの一覧がフォーカスを持っていてエンターキーを利用して次の行に移動出来る状態ならtrue</returns>
		public bool IsSelectNextRowOfPropertyPanel()
		{
			// When the panel does not contain focus, the result is false and ToNextRowInEnterKey
			// is not read.
			if (panel.ContainsFocus==true)
			{
				bool v=panel.ToNextRowInEnterKey;
				GC.KeepAlive(this);
				return v;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>概要情報の表示内容を再生成する</summary>
		public void UpdateShadingInfomationItem()
		{
			// Without a shading document nothing happens. Otherwise the old item is cleared first,
			// so every early return leaves the tooltip empty.
			if (ShadingDocument != null)
			{
				ShadingDocument.ClearInfomationItem();
				if (selectEntity.TrackerParam.Entity == null)
				{
					GC.KeepAlive(this);
					return;
				}
				DbEntity entity = selectEntity.TrackerParam.Entity;
				ShadingEntity sentity = ShadingDocument.FindShadingEntity(entity.ExternalID, entity.ID);
				// The shading entity must exist, be visible and have nonzero opacity. A negative
				// opacity is rejected only while AlphaMode is VisibleOnly.
				if (sentity != null && !sentity.Hide && sentity.Opacity != 0 && (ShadingDocument.Settings.AlphaMode != ShadingSettings.AlphaModes.VisibleOnly || sentity.Opacity >= 0))
				{
					// 情報ツールチップを生成する
					Layout layout = new Layout();
					Viewport viewport = new Viewport();
					View view = new View();
					// Elevation is snapped to three values: below 45 gives 0, above 135 gives 180,
					// and anything else gives 90 (e.g. 60 gives 90).
					if (ShadingDocument.View.Elevation < 45f)
					{
						view.Elevation = 0;
					}
					else if (ShadingDocument.View.Elevation > 135f)
					{
						view.Elevation = 180;
					}
					else
					{
						view.Elevation = 90;
					}
					// Direction is snapped to four values: 135 or more, or -135 or less, gives
					// 180; (45,135) gives -90; (-135,-45) gives 90; [-45,45] gives 0. For example,
					// 100 gives -90.
					if ((ShadingDocument.View.Direction >= 135.0f) || (ShadingDocument.View.Direction <= -135.0f))
					{
						view.Direction = 180;
					}
					else if (ShadingDocument.View.Direction > 45.0f)
					{
						view.Direction = -90;
					}
					else if (ShadingDocument.View.Direction < -45.0f)
					{
						view.Direction = 90;
					}
					else
					{
						view.Direction = 0;
					}
					// The measuring viewport uses a new Layout, the snapped view and the scale
					// from the shading settings cast to ShadingCreateSettings.
					viewport.Layout = layout;
					viewport.View = view;
					viewport.Scale = ((ShadingCreateSettings)ShadingDocument.Settings).Scale;
					viewport.EnabledFloorHeightLine = true;
					// The item is initialised before any measure items or text are added to it.
					ShadingDocument.InitializeInfomationItem();
					Point selectPoint = selectEntity.TrackerParam.SelectPoint;
					List<PointArray> pas = CreateShadingMeasureInfos(viewport, entity, selectPoint);
					if (pas != null)
					{
						bool setBaseLine = false;
						// Every returned point array is added as a measure item. The first one
						// whose first two points are not near each other in XY sets the
						// architectural base line from its first point's Z, and later arrays never
						// change it.
						foreach (PointArray lp in pas)
						{
							ShadingDocument.AddInfomationMeasureItem(lp);
							if (!setBaseLine)
							{
								if (!(lp[0].IsNearXY(lp[1])))
								{
									Point s = lp[0];
									ShadingDocument.SetInfomationArchiBaseLine(s.Z);
									setBaseLine = true;
								}
							}
						}
					}
					// Route text is added only when GetRouteInfomationCommand gives a non-empty
					// string for the entity.
					if (!string.IsNullOrEmpty(GetRouteInfomationCommand(entity)))
					{
						Point bp;
						// For an external entity the select point is shifted by the external base
						// point before measuring, and the resulting box is moved back by the same
						// amount.
						if (entity.IsExternal == true)
						{
							bp = entity.ExternalBasePoint;
						}
						else
						{
							bp = Point.Empty;
						}
						Point tp = selectEntity.TrackerParam.SelectPoint - bp;
						Box box = entity.GetBoundingBoxForMeasureTracker(viewport, tp);
						box.Move(bp);
						// The item box is aligned to the viewport's normal and vector, grown to
						// cover the entity box, inflated, and then shifted 200 units against its
						// normal.
						Box itembox = new Box();
						itembox.Center = box.Center;
						itembox.Normal = viewport.Normal;
						itembox.Vector = viewport.Vector;
						itembox.ExpandArea(box);
						itembox.Inflate(500, 500, 400);
						Point bias = itembox.Normal * (200.0);
						itembox.Center = itembox.Center - bias;
						// The template joins linked fields for name, base floor and height
						// (formatted d0). For ElectricWire the first field is the article mark
						// type name instead of the name.
						string t1 = "{#Link#}:{#EntityID/#}:Common.Appellation::名称{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";
						if (entity is ElectricWire)
						{
							t1 = "{#Link#}:{#EntityID/#}:ElWire.ArticleMarkTypeName::条数記号{#/Link#}\r\n{#Link#}:{#EntityID/#}:Route.BaseFloorName::基準フロア{#/Link#}{#Link#}:{#EntityID/#}:Route.Height:d0:高さ{#/Link#}";
						}
						string name = entity.GetPropertyTextByFormat(t1);
						// The label anchor starts at the box centre, offset along the normal by
						// the box depth.
						Point loc = itembox.Center + itembox.Normal * itembox.Depth;
						Point vp = ShadingDocument.View.Position;
						// cv runs from the view position to the item centre. When Point.Valvavan
						// of its unit vector and the box Y vector is above 0.001, the label moves
						// down half the box height; otherwise it moves up half the height plus
						// 600.
						Point cv = itembox.Center - vp;
						// 視点の向きに応じて情報の表示位置をずらす
						if (Point.Valvavan(cv.UnitVector(), itembox.YVector) > 0.001)
						{
							loc = loc - itembox.YVector * (itembox.Height * 0.5);
						}
						else
						{
							loc = loc + itembox.YVector * (itembox.Height * 0.5 + 600);
						}
						// The 3D vectors and location are cast to PointF for SetInfomationItem,
						// which is also passed a fixed 200.
						PointF pn = (PointF)viewport.Normal;
						PointF pv = (PointF)viewport.Vector;
						PointF pl = (PointF)loc;
						ShadingDocument.SetInfomationItem(name, 200, pl, pv, pn);
					}
					// When neither text nor measure items were set, the item is cleared again so
					// that no empty tooltip remains.
					if (ShadingDocument.InfomationItem.TextShadingEntity == null && ShadingDocument.InfomationItem.MeasureItems == null)
					{
						ShadingDocument.ClearInfomationItem();
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the tracked entity's key, or EntityKey.Empty when there is no selectEntity or it
		/// tracks no entity.
		/// </summary>
		public EntityKey GetTrackerParamEntityID()
		{
			if( selectEntity!=null && selectEntity.TrackerParam.Entity!=null )
			{
				var v=selectEntity.TrackerParam.Entity.EntityKey;
				GC.KeepAlive(this);
				return v;
			}
			GC.KeepAlive(this);
			return EntityKey.Empty;
		}

		/// <summary>プロパティの一覧を設定</summary>
		private void SetPropertyItem()
		{
			// exterlanID picks the database the panel shows, and shadingPropertyEnabled switches
			// the custom property button. infos stays null when nothing applies.
			PropertyDataInfos infos = null;
			uint exterlanID = 0;
			bool shadingPropertyEnabled = false;
			// An index that is negative or not below entityTypeInfos.Count empties commandArg and
			// leaves infos null, so the panel is cleared.
			if (entityIDs.Count == 0)
			{
				if (entityTypeInfosIndex >= 0)
				{
					if (entityTypeInfosIndex < entityTypeInfos.Count)
					{
						if (entityTypeInfos[entityTypeInfosIndex].IsCategory)
						{
							//カテゴリの場合
							//commandArgのフォーマットに変更
							commandArg = "|Category|";
							// For a category below the top, commandArg becomes "|Category|" plus
							// an optional "Category." prefix plus Name; e.g. Category "Duct" and
							// Name "Rect" give "|Category|Duct.Rect".
							if (entityTypeInfosIndex > 0)
							{
								//階層構造
								if (!string.IsNullOrEmpty(entityTypeInfos[entityTypeInfosIndex].Category))
								{
									commandArg += entityTypeInfos[entityTypeInfosIndex].Category + ".";
								}
								commandArg += entityTypeInfos[entityTypeInfosIndex].Name;
								exterlanID = entityTypeInfos[entityTypeInfosIndex].ExternalID;
								// A Type of "現在の図面" (current drawing) calls the flag overload with
								// (true, false), and "外部参照図面" (external reference drawing) calls
								// it with (false, true).
								if (entityTypeInfos[entityTypeInfosIndex].Type == "現在の図面")
								{
									infos = GetPropertyDataInfos(true, false);
								}
								else if (entityTypeInfos[entityTypeInfosIndex].Type == "外部参照図面")
								{
									infos = GetPropertyDataInfos(false, true);
								}
								else if (!string.IsNullOrEmpty(entityTypeInfos[entityTypeInfosIndex].Type))
								{
									//1階層レベル
									//ExternalIDしか保持していない場合
									infos = GetPropertyDataInfos(exterlanID);
								}
								else
								{
									//TargetEntityの場合
									//ソート対象となるTargetEntityを取得
									StringCollection entityNames = new StringCollection();
									//指定したカテゴリーの下位階層に存在するTargetEntityを取得
									int next = entityTypeInfosIndex + 1;
									// The types of all following entries with a greater Indent are
									// collected, stopping at the first entry whose Indent is equal
									// or lower, and categories are skipped. E.g. an entry at
									// indent 1, followed by a leaf "A,B" at indent 2, a category
									// at indent 2 and an entry at indent 1, gives {"A","B"}.
									if (next < entityTypeInfos.Count)
									{
										for (; next < entityTypeInfos.Count && entityTypeInfos[entityTypeInfosIndex].Indent < entityTypeInfos[next].Indent; next++)
										{
											//カテゴリは含まれない
											if (!entityTypeInfos[next].IsCategory)
											{
												entityNames.AddRange(entityTypeInfos[next].Type.Split(','));
											}
										}
									}
									infos = GetPropertyDataInfos(exterlanID, entityNames);
								}
							}
							else
							{
								//最上位のカテゴリの場合
								//ExternalIDがすべて一緒かチェックを行う
								if (entityTypeInfos.Count >= 2)
								{
									// For the top category the ExternalID of entry 1 is kept only
									// if every later entry has the same one; otherwise, or with
									// fewer than two entries, it stays 0.
									exterlanID = entityTypeInfos[1].ExternalID;
									for (int i = 2; i < entityTypeInfos.Count; i++)
									{
										if (exterlanID != entityTypeInfos[i].ExternalID)
										{
											exterlanID = 0;
											break;
										}
									}
								}
								infos = GetPropertyDataInfos(true, true);
							}
						}
						else
						{
							//TargetEntityの場合
							commandArg = "|Type|" + entityTypeInfos[entityTypeInfosIndex].Type;
							StringCollection entityNames = new StringCollection();
							entityNames.AddRange(entityTypeInfos[entityTypeInfosIndex].Type.Split(','));
							exterlanID = entityTypeInfos[entityTypeInfosIndex].ExternalID;
							infos = GetPropertyDataInfos(exterlanID, entityNames);
						}
					}
					else
					{
						commandArg = "";
					}
				}
				else
				{
					commandArg = "";
				}
			}
			else
			{
				DbEntities entities = new DbEntities();
				int index = 0;
				// commandArg becomes "|IDs|" followed by the comma-joined IDs, e.g. 5 and 9 give
				// "|IDs|5,9". IDs that FindEntity cannot resolve still appear there but add no
				// entity.
				foreach (uint id in entityIDs)
				{
					if (index == 0)
					{
						commandArg = string.Format("|IDs|{0}", id);
					}
					else
					{
						commandArg += "," + id.ToString();
					}
					DbEntity entity = FindEntity(id);
					if (entity != null)
					{
						entities.Add(entity);
					}
					index++;
				}
				if (entities != null)
				{
					infos = GetPropertyDataInfos(entities, false);
					// The shading property button is enabled only when exactly one entity was
					// found and its runtime type is exactly DocumentSettings.
					if (entities.Count == 1)
					{
						foreach (DbEntity e in entities.Values)
						{
							if (e.GetType() == typeof(ValleLia.Entities.Drawing.DocumentSettings))
							{
								shadingPropertyEnabled = true;
							}
						}
					}
				}
			}
			// The previous database is kept so that a database switch can force a reset of the
			// panel.
			Database curDatabase = panel.CurrentDatabase;
			// A nonzero external ID switches the panel to that external reference's database when
			// it is found; otherwise the panel falls back to this Database.
			if (exterlanID != 0)
			{
				ValleLia.Databases.ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases.Find(exterlanID);
				if (item != null)
				{
					panel.CurrentDatabase = item.Database;
				}
				else
				{
					panel.CurrentDatabase = Database;
				}
			}
			else
			{
				panel.CurrentDatabase = Database;
			}
			// 概要属性タブの表示に使う
			panel.SetCustomPropertyButton(false, shadingPropertyEnabled);
			// With no infos the panel is emptied; the select bar, ResetProperty and
			// SelectPropertyID are left untouched.
			if (infos == null)
			{
				panel.SetPropertyData(null, false, null);
			}
			else
			{
				PropertyDataList propertyDataList = new PropertyDataList();
				foreach (PropertyDataInfo d in infos)
				{
					if (d != null)
					{
						// Entries without a PropertyInfo and disabled entries are dropped. An
						// entry is shown as enabled unless its state is DefaultValue.
						if (d.PropertyInfo != null && !d.Disabled)
						{
							bool propertyInfoEnabled;
							if (d.State == DbEntity.PropertyState.DefaultValue)
							{
								propertyInfoEnabled = false;
							}
							else
							{
								propertyInfoEnabled = true;
							}
							propertyDataList.Add(d.PropertyInfo, d.Value, propertyInfoEnabled, d.PropertyInfoPerEntityKey);
						}
					}
				}
				// The panel is reset when the database changed or when a reset was requested.
				bool resetProperty;
				if (curDatabase == panel.CurrentDatabase && ResetProperty == false)
				{
					resetProperty = false;
				}
				else
				{
					resetProperty = true;
				}
				panel.SetPropertyData(propertyDataList, resetProperty, SelectPropertyID);
				// ResetProperty and SelectPropertyID apply to one refresh only and are cleared
				// after use.
				ResetProperty = false;
				SelectPropertyID = null;
				Application.MainForm.SelectBar.SetProperty(propertyDataList, "Cmd.Common.ParameterChange" + commandArg, this);
			}
		}

		/// <summary>
		/// The IDs are returned unchanged for the exact types listed and for any entity that is not
		/// a PartsEntity. Otherwise the plain IDs keep their order and come first, followed by the
		/// "Parts.", "HyperLink." and "ImageProperty." IDs.
		/// </summary>
		private StringCollection GetPropertySortIDs(ValleLia.Databases.DbEntity entity)
		{
			StringCollection types = entity.GetPropertyIDs();
			if (entity.GetType() == typeof(UserPart) ||
				entity.GetType() == typeof(Machine) ||
				entity.GetType() == typeof(AirVolume) ||
				entity.GetType() == typeof(UBolt) ||
				entity.GetType() == typeof(Support) ||
				(entity as PartsEntity) == null)
			{
				GC.KeepAlive(this);return types;
			}
			StringCollection ids = new StringCollection();
			List<string> partsids = new List<string>();
			List<int> orderlist = new List<int>();
			foreach (string id in types)
			{
				if (id.StartsWith("Parts."))
				{
					// Substring(6) removes the six-character "Parts." prefix before the order is
					// looked up.
					string partsName = id.Substring(6);
					string checkId = PartsEntity.GetParameterNameWithoutUnit(partsName);
					// A negative order means the parameter is not configured; it is reported only
					// under the debug flag and is appended at the end.
					int order = Application.PropertyPartsOrder[checkId];
					if (order < 0)
					{
						if (Application.Debug && Application.get_Debug("SpotCreate作成作業"))
						{
							Application.Message.Error("PropertyPartsOrder.xmlに設定がありません。 = _LANGUAGE( " + id);
						}
						partsids.Add(id);
					}
					else
					{
						// The insert position is the count of recorded orders that are less than
						// or equal to the new one, so equal orders keep their arrival order; e.g.
						// orders 3, 1, 3 give orderlist 1, 3, 3.
						int i = 0;
						while (i < orderlist.Count && order >= orderlist[i])
						{
							i++;
						}
						// Under the PropertyPartsOrder debug flag, a label showing the order is
						// inserted instead of the ID.
						if (Application.Debug && Application.get_Debug("PropertyPartsOrder"))
						{
							partsids.Insert(i, "Parts." + order + ": " + partsName);
						}
						else
						{
							partsids.Insert(i, id);
						}
						orderlist.Insert(i, order);
					}
				}
				else if (id.StartsWith("HyperLink."))
				{
					partsids.Add(id);
				}
				else if (id.StartsWith("ImageProperty."))
				{
					partsids.Add(id);
				}
				else
				{
					ids.Add(id);
				}
			}
			foreach (string partsName in partsids)
			{
				ids.Add(partsName);
			}
			GC.KeepAlive(this);return ids;
		}

		/// <summary>
		/// Each disabled info whose BaseID is in BaseIDsDictionary is re-enabled under that base ID
		/// if the base entity and every other entity hold one of the IDs sharing that base.
		/// </summary>
		private void SetSamePropertyDataInfos(ValleLia.Databases.DbEntity baseEntity, List<ValleLia.Databases.DbEntity> entityList, PropertyDataInfos infos)
		{
			string refPropertyID = null;
			string samePropertyID = null;
			// Unless the base entity is local and in status search, a DefaultValue state found on
			// it is raised to Modified.
			int liveData;
			if (!baseEntity.IsExternal && baseEntity.IsStatusSearch)
			{
				liveData = 0;
			}
			else
			{
				liveData = 1;
			}
			foreach (PropertyDataInfo info in infos)
			{
				//PropertyDataInfos (無効の場合)
				if (info.Disabled)
				{
					if (info.PropertyInfo != null && !string.IsNullOrEmpty(info.PropertyInfo.BaseID))
					{
						if (Application.PropertyInfos.BaseIDsDictionary.ContainsKey(info.PropertyInfo.BaseID))
						{
							StringCollection samePropertyIDs = Application.PropertyInfos.BaseIDsDictionary[info.PropertyInfo.BaseID];
							// 選択した図形で共通の基になったプロパティを参照する
							refPropertyID = null;
							ValleLia.Databases.DbEntity.PropertyState baseState = DbEntity.PropertyState.None;
							GetPropertyData(baseEntity, samePropertyIDs, ref refPropertyID, ref baseState);
							if (baseState != ValleLia.Databases.DbEntity.PropertyState.None)
							{
								if (baseState == ValleLia.Databases.DbEntity.PropertyState.DefaultValue && liveData != 0)
								{
									baseState = ValleLia.Databases.DbEntity.PropertyState.Modified;
								}
								var baseInfo = info.PropertyInfo;
								// The info is rewritten to the base ID. PropertyInfoPerEntityKey
								// records which variant each entity actually has, and
								// SetValuePropertyDataInfos later reads the value through it.
								info.PropertyID = baseInfo.BaseID;
								info.PropertyInfo = Application.PropertyInfos.GetInfo(baseInfo.BaseID);
								info.State = baseState;
								info.Disabled = false;
								info.PropertyInfoPerEntityKey = new Dictionary<EntityKey, PropertyInfo>();
								info.PropertyInfoPerEntityKey.Add(baseEntity.EntityKey, Application.PropertyInfos.GetInfo(refPropertyID));
								// 選択した他の図形を参照する
								foreach (DbEntity entity in entityList)
								{
									// A different ExternalID, or an entity with none of the
									// variants, disables the info again; map entries already added
									// stay in place.
									if (info.ExternalID != entity.ExternalID)
									{
										info.Disabled = true;
										break;
									}
									samePropertyID = null;
									ValleLia.Databases.DbEntity.PropertyState state = DbEntity.PropertyState.None;
									GetPropertyData(entity, samePropertyIDs, ref samePropertyID, ref state);
									if (state == ValleLia.Databases.DbEntity.PropertyState.None)
									{
										info.Disabled = true;
										break;
									}
									else
									{
										// Once any entity reports Modified, a combined
										// DefaultValue state becomes Modified.
										if (state == ValleLia.Databases.DbEntity.PropertyState.Modified && info.State == ValleLia.Databases.DbEntity.PropertyState.DefaultValue)
										{
											info.State = ValleLia.Databases.DbEntity.PropertyState.Modified;
										}
										info.PropertyInfoPerEntityKey.Add(entity.EntityKey, Application.PropertyInfos.GetInfo(samePropertyID));
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The first ID in list order whose state is not None wins. If none matches, propertyID and
		/// state keep the values passed in, which callers set to null and None.
		/// </summary>
		private void GetPropertyData(ValleLia.Databases.DbEntity entity, StringCollection samePropertyIDs, ref string propertyID, ref ValleLia.Databases.DbEntity.PropertyState state)
		{
			foreach (string searchPropertyID in samePropertyIDs)
			{
				DbEntity.PropertyState _state = entity.GetPropertyState(searchPropertyID);
				if (_state != ValleLia.Databases.DbEntity.PropertyState.None)
				{
					propertyID = searchPropertyID;
					state = _state;
					GC.KeepAlive(this);
					break;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Fills Value from the given entity for enabled infos that have a PropertyInfo. A
		/// mismatched ExternalID or a parameter that GetParameter cannot read gives null.
		/// </summary>
		private void SetValuePropertyDataInfos(ValleLia.Databases.DbEntity entity, PropertyDataInfos infos)
		{
			string pv = null;
			foreach (PropertyDataInfo info in infos)
			{
				if (info.Disabled == false)
				{
					if (info.PropertyInfo != null)
					{
						if (info.ExternalID == entity.ExternalID)
						{
							string v = "";
							var propertyInfo = info.PropertyInfo;
							if (info.PropertyInfoPerEntityKey != null)
							{
								if (info.PropertyInfoPerEntityKey.ContainsKey(entity.EntityKey))
								{
									propertyInfo = info.PropertyInfoPerEntityKey[entity.EntityKey];
								}
							}
							if (entity.GetParameter(propertyInfo.ParameterName, ref v))
							{
								if (!string.IsNullOrEmpty(propertyInfo.ID))
								{
									// Only for IDs whose prefix before the first dot is "Chained",
									// with a ParameterName such as "ChainedSize_1Purpose", is the
									// value replaced by its purpose display name; an empty display
									// name keeps the raw value.
									int index = propertyInfo.ID.IndexOf('.');
									if (index != -1)
									{
										if (propertyInfo.ID.Substring(0, index) == "Chained" &&
											!string.IsNullOrEmpty(propertyInfo.ParameterName) &&
											propertyInfo.ParameterName.StartsWith("ChainedSize_") &&
											propertyInfo.ParameterName.EndsWith("Purpose"))
										{
											// チェーン継手で継手用途が別名義の場合
											pv = Application.PurposeList.GetDisplayNameOfPurposeType(v);
											if (!string.IsNullOrEmpty(pv))
											{
												v = pv;
											}
										}
									}
								}
								info.Value = v;
							}
							else
							{
								info.Value = null;
							}
						}
						else
						{
							info.Value = null;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Module members that are not the module base are skipped. The first remaining entity
		/// becomes the base and the rest are compared with it; if none remain, null is returned.
		/// </summary>
		private PropertyDataInfos GetPropertyDataInfos(ValleLia.Databases.DbEntities entities, bool shadingProperty)
		{
			List<ValleLia.Databases.DbEntity> entityList = new List<ValleLia.Databases.DbEntity>();
			ValleLia.Databases.DbEntity baseEntity = null;
			foreach (DbEntity entity in entities)
			{
				if (entity.IsModule == true && entity.IsModuleBase == false)
				{
					continue;
				}
				if (baseEntity == null)
				{
					baseEntity = entity;
				}
				else
				{
					entityList.Add(entity);
				}
			}
			if (baseEntity == null)
			{
				GC.KeepAlive(this);return null;
			}
			// The order matters. SetSamePropertyDataInfos uses the parallel CheckState results and
			// fills PropertyInfoPerEntityKey, which SetValuePropertyDataInfos needs before
			// CheckValue runs over the other entities.
			PropertyDataInfos infos = CreatePropertyDataInfos(baseEntity, shadingProperty);
			if (entityList.Count > 0)
			{
				// 並列計算
				Application.PropertyInfos.BeginParallel();
				// Parallel.ForEach calls infos.CheckState once per other entity, possibly
				// concurrently, between BeginParallel and EndParallel.
				System.Threading.Tasks.Parallel.ForEach(entityList, infos.CheckState);
				Application.PropertyInfos.EndParallel();
				// 並列計算の結果を取り込む
				SetSamePropertyDataInfos(baseEntity, entityList, infos);
			}
			SetValuePropertyDataInfos(baseEntity, infos);
			if (entityList.Count > 0)
			{
				// 並列計算
				Application.PropertyInfos.BeginParallel();
				System.Threading.Tasks.Parallel.ForEach(entityList, infos.CheckValue);
				Application.PropertyInfos.EndParallel();
			}
			GC.KeepAlive(this);return infos;
		}

		/// <summary>
		/// Wraps a single entity in a collection, so only the base steps run and no comparison
		/// takes place.
		/// </summary>
		private PropertyDataInfos GetPropertyDataInfos(ValleLia.Databases.DbEntity entity, bool shadingProperty)
		{
			ValleLia.Databases.DbEntities entities = new DbEntities();
			entities.Add(entity);
			GC.KeepAlive(this);return GetPropertyDataInfos(entities, shadingProperty);
		}

		/// <summary>
		/// An external ID of 0 reads the selection's local items; any other value reads its
		/// external items.
		/// </summary>
		private PropertyDataInfos GetPropertyDataInfos(uint externalID, StringCollection types)
		{
			ValleLia.Databases.DbEntity baseEntity = null;
			List<ValleLia.Databases.DbEntity> entityList = new List<DbEntity>();
			List<SelectedEntity> sedata;
			if (externalID == 0)
			{
				// 図面データ上にある種別プロパティで取得
				sedata = selectEntity.Items;
			}
			else
			{
				// 外部参照図面上にある種別プロパティで取得
				sedata = selectEntity.ExternalItems;
			}
			foreach (SelectedEntity se in sedata)
			{
				// An entity is used only when its ExternalID matches, it is not a non-base module
				// member, and its TargetEntityType is in types.
				if (externalID != se.Entity.ExternalID)
				{
					continue;
				}
				if (se.Entity.IsModule == true && se.Entity.IsModuleBase == false)
				{
					continue;
				}
				if (types.Contains(se.Entity.TargetEntityType))
				{
					if (baseEntity == null)
					{
						baseEntity = se.Entity;
					}
					else
					{
						entityList.Add(se.Entity);
					}
				}
			}
			if (baseEntity == null)
			{
				GC.KeepAlive(this);return null;
			}
			// The same pipeline as the collection overload follows, always with shadingProperty
			// false.
			PropertyDataInfos infos = CreatePropertyDataInfos(baseEntity, false);
			if (entityList.Count > 0)
			{
				// 並列計算
				Application.PropertyInfos.BeginParallel();
				System.Threading.Tasks.Parallel.ForEach(entityList, infos.CheckState);
				Application.PropertyInfos.EndParallel();
				// 並列計算の結果を取り込む
				SetSamePropertyDataInfos(baseEntity, entityList, infos);
			}
			SetValuePropertyDataInfos(baseEntity, infos);
			if (entityList.Count > 0)
			{
				// 並列計算
				Application.PropertyInfos.BeginParallel();
				System.Threading.Tasks.Parallel.ForEach(entityList, infos.CheckValue);
				Application.PropertyInfos.EndParallel();
			}
			GC.KeepAlive(this);return infos;
		}
	}
}
