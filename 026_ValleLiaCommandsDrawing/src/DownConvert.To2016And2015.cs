/*
 * Runs a set of private cleanup passes on the drawing database, all belonging to one partial
 * command class. Each pass finds entities of some type through the base command's FindEntities or
 * FindEntity. It then either edits them in place or gathers them into a DbEntities list that goes
 * to DeleteEntities in a single call once the scan ends. The passes work on duct fitting insert
 * lengths, reference prefixes in text formats, custom property target keys, wire linkage, route
 * hidden lines, stand-pipe texts, pillar types, PDF images, diffuser list boxes, document property
 * texts and front-drawn entities. The passes share no fields, so each one depends only on what it
 * reads from the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	public partial class DownConvert : Command
	{

		//
		// スパイラルダクトジョイントのダウンコン
		//
		private void ResetParameterForSpiralDuctJoint()
		{
			// DBのEntityリスト
			ValleLia.Databases.DbEntities entities = base.FindEntities(typeof(Joint));
			// Four type queries are merged into one list, and the EntityType string checks below
			// pick out which entities are changed.
			entities.Add(base.FindEntities(typeof(Damper)));
			entities.Add(base.FindEntities(typeof(DuctJoint)));
			entities.Add(base.FindEntities(typeof(AirVolume)));
			foreach(Databases.DbEntity entity in entities)
			{
				// ダクトジョイントかどうか
				FacilityEntity facilityEntity = entity as FacilityEntity;
				// Entities that are not FacilityEntity have no insert-length parameters and are
				// skipped.
				if (facilityEntity == null)
				{
					continue;
				}
				// For these five types the parameter names are read before
				// ResetInsertLengthProperties, and each name is then written back with a value.
				if (facilityEntity.EntityType == "Facility.Joint.SpiralDuctJoint" || 
					 facilityEntity.EntityType == "Facility.Damper.Damper" || 
					 facilityEntity.EntityType == "Facility.DuctJoint.EdgeWovenWire" || 
					 facilityEntity.EntityType == "Facility.AirVolume.CAV" || 
					 facilityEntity.EntityType == "Facility.AirVolume.VAV" )
				{
					// パラメータリストを取得
					ValleLia.Tools.StringCollection paramList = facilityEntity.GetInsertLengthName();

					// 全て入れ替え
					facilityEntity.ResetInsertLengthProperties();

					foreach(string paramName in paramList)
					{
						// パラメータの値
						double paramValue = 50;
						// Every type except the spiral duct joint gets paramValue as text, so each
						// of its insert-length parameters is set to 50.
						string value = paramValue.ToString();
						// The spiral duct joint keeps its own value: it is read after the reset
						// and set again unchanged.
						if (facilityEntity.EntityType == "Facility.Joint.SpiralDuctJoint")
						{
							value = facilityEntity.GetParameter(paramName);
						}
						// 入れ直し
						facilityEntity.SetParameter(paramName, value);
					}
					// Skips the hopper branch, which is only for the two hopper types.
					continue;
				}
				// ホッパが入っているかどうか
				if (facilityEntity.EntityType == "Facility.DuctJoint.CubeCylinderHopper" || facilityEntity.EntityType == "Facility.DuctJoint.CubeCylinderBumpHopper")
				{
					// パラメータリストを取得
					ValleLia.Tools.StringCollection paramList = facilityEntity.GetInsertLengthName();
					// In the hopper branch each parameter is set first, and
					// ResetInsertLengthProperties runs after the loop, the reverse of the order
					// above.
					foreach(string paramName in paramList)
					{
						// パラメータの値
						string value = "0.0"; // デフォルト（ストレートホッパ）
						// A CubeCylinderBumpHopper, and any parameter with no matching chained
						// item, keeps "0.0".
						if (facilityEntity.EntityType == "Facility.DuctJoint.CubeCylinderHopper")
						{
							// 差込み代情報
							ChainedItem chainedItem = null;
							// Only these two parameter names map to chained items 1 and 2, so any
							// other name leaves chainedItem null.
							if (paramName == "差込み代①")
							{
								chainedItem = facilityEntity.GetChainedItem(1);
							}
							else if (paramName == "差込み代②")
							{
								chainedItem = facilityEntity.GetChainedItem(2);
							}
							if (chainedItem != null)
							{
								Size size = chainedItem.Size;
								// The bounds use strict less-than: a Value1 of 120 gives "60.0",
								// 200 gives "80.0", and 325 gives "100.0".
								if (size != null)
								{
									// ～ 150 は 60
									// 150 ～ 325 は 80
									// 325 ～ は 100
									if ( size.Value1 < 150 )
									{
										value = "60.0";
									}
									else if ( chainedItem.Size.Value1 < 325 )
									{
										value = "80.0";
									}
									else
									{
										value = "100.0";
									}
								}
							}
						}
						// 入れ直し
						facilityEntity.SetParameter(paramName, value);
					}
					// 全て入れ替え
					facilityEntity.ResetInsertLengthProperties();
				}
			}
			
			// Keeps the command object reachable up to this point in the method.
			GC.KeepAlive(this);
		}


		// 書式の参照名の先頭文字を付け替える（f→b、g→c、h→d、i→e）
		private void ChangeCommaExpression()
		{
			// 全Entityのリストを取得する
			IEnumerator list1 = base.FindEntities(typeof(RouteInfomationText)).GetEnumerator();

			// ループで回す
			while(list1.MoveNext())
			{
				// 戻り値は強制的にObjectなのでBundeへ戻してやる
				RouteInfomationText entity = list1.Current as RouteInfomationText;
				if (entity != null)
				{
					// strList and idList are parallel lists. Index 0 holds OriginFormat and index
					// 1 holds StringFormat, and their ids are never read. From index 2 on, each
					// entry is a lead-line format with its key in idList.
					List<string> strList = new List<string>();

					List<uint> idList = new List<uint>();
					strList.Add(entity.OriginFormat);
					idList.Add(0);
					strList.Add(entity.StringFormat);
					idList.Add(0);

					if (entity.LeadLineEntIDs != null)
					{
						for(int i=0; i<entity.LeadLineEntIDs.Count; i++)
						{
							// A lead line is added only if it has a stored format, so idList[i] is
							// always a valid key when the result is written back.
							if (entity.OriginFormats != null && entity.OriginFormats.ContainsKey(entity.LeadLineEntIDs[i]))
							{
								idList.Add(entity.LeadLineEntIDs[i]);
								strList.Add(entity.OriginFormats[entity.LeadLineEntIDs[i]]);
							}
						}
					}
					
					// 条件を整える
					for(int i=0; i<strList.Count; i++)
					{
						string str = strList[i];
						StringCollection formatArray = new StringCollection();
						StringCollection editArray = new StringCollection();
						StringCollection valueArray = new StringCollection();
						StringCollection refArray = new StringCollection();
						StringCollection indexArray = new StringCollection();
						// The format is split into five parallel collections, and only the
						// references are rewritten before JoinStringFormat rebuilds the string
						// from the same parts.
						StringConvert.DivStringFormat(str, formatArray, editArray, valueArray, refArray, indexArray);
						
						StringCollection changeArray = new StringCollection();
						foreach(string s in refArray)
						{
							string refStr = s;
							if (!string.IsNullOrEmpty(refStr))
							{
								if (refStr.StartsWith("f"))
								{
									// Replace changes every occurrence of the letter in the
									// reference, not only the first one; for example "f1" becomes
									// "b1".
									refStr = refStr.Replace("f", "b");
								}
								else if (refStr.StartsWith("g"))
								{
									refStr = refStr.Replace("g", "c");
								}
								else if (refStr.StartsWith("h"))
								{
									refStr = refStr.Replace("h", "d");
								}
								else if (refStr.StartsWith("i"))
								{
									refStr = refStr.Replace("i", "e");
								}
							}
							// Null, empty and unmatched references are added unchanged so that
							// changeArray stays aligned with the other four collections.
							changeArray.Add(refStr);
						}
						// The index decides which property receives the rebuilt string, following
						// the layout of strList.
						if (i == 0)
						{
							entity.OriginFormat = StringConvert.JoinStringFormat(formatArray, editArray, valueArray, changeArray, indexArray);
						}
						else if (i == 1)
						{
							entity.StringFormat = StringConvert.JoinStringFormat(formatArray, editArray, valueArray, changeArray, indexArray);
						}
						else
						{
							entity.OriginFormats[idList[i]] = StringConvert.JoinStringFormat(formatArray, editArray, valueArray, changeArray, indexArray);
						}
					}
				}
			}

			GC.KeepAlive(this);
		}


		// カスタムプロパティキーを変更する
		private void ChangeCustomPropertyKey()
		{
			// メンバ用
			ValleLia.Entities.Drawing.CustomPropertySettings entityCustomPropertySettings = base.FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
			// Returns without any change when there is no settings entity or the entity holds no
			// settings.
			if (entityCustomPropertySettings == null)
			{
				GC.KeepAlive(this);
				return ;
			}
			ValleLia.Tools.CustomPropertySettings settings = entityCustomPropertySettings.GetCustomPropertySettings();
			if (settings == null)
			{
				GC.KeepAlive(this);
				return ;
			}
			
			// 変更する
			foreach(ValleLia.Tools.CustomPropertySetting setting in settings)
			{
				ValleLia.Tools.StringCollection list = new ValleLia.Tools.StringCollection();
				// Each key becomes the shortened display name of the first EntityInfo, in
				// enumeration order, whose FullKey starts with that key.
				foreach(string key in setting.TargetList)
				{
					EntityInfo findEntityInfo = null;
					foreach(EntityInfo entityInfo in ValleLia.Application.EntityInfos.Values)
					{
						if (entityInfo.FullKey.StartsWith(key))
						{
							findEntityInfo = entityInfo;
							break;
						}
					}
					// Keys that match no EntityInfo add nothing to list, so they drop out of
					// TargetList.
					if (findEntityInfo != null)
					{
						char[] ckeyary = "." . ToCharArray();
						string[] keyary = key.Split(ckeyary);
						char[] cfullnameary = "." . ToCharArray();
						string[] fullnameary = findEntityInfo.DisplayFullName.Split(cfullnameary);
						string newFullname = "";
						// The display name is cut to as many valvavan-separated parts as the key has.
						// Example: a key "A.B" and a display name "X.Y.Z" give "X.Y".
						for (int i = 0; i < keyary.Length && i < fullnameary.Length; i ++)
						{
							if (! string.IsNullOrEmpty(newFullname))
							{
								newFullname = newFullname + ".";
							}
							newFullname = newFullname + fullnameary[i];
						}
						if(! string.IsNullOrEmpty(newFullname))
						{
							list.Add(newFullname);
						}
					}
				}
				// Clear and AddRange run only after the loop over TargetList has finished.
				setting.TargetList.Clear();
				setting.TargetList.AddRange(list);
			}
			// The edited settings are written back to the settings entity.
			entityCustomPropertySettings.SetCustomPropertySettings(settings);

			GC.KeepAlive(this);
		}


		//
		// 配線機器の配線済み情報が間違っている物を直す
		//
		private void ClearElectricWireConnectInfo()
		{
			// Entityのリストを取得する
			IEnumerator list = base.FindEntities(typeof(ElectricWire)).GetEnumerator();

			// ループで回す
			while(list.MoveNext())
			{
				//　戻り値は強制的にObjectなのでBundeへ戻してやる
				ElectricWire entity = list.Current as ElectricWire;
				if(entity == null)
				{
					continue;
				}

				// n = 0 checks the wire's start linkage and n = 1 checks its end linkage.
				for (int n = 0; n < 2; n++)
				{
					bool isStart = (n == 0);
					DbEntity entity2 = entity.GetLinkageEntity(isStart);
					if (entity2 != null)
					{
						FacilityEntity fentity2 = entity2 as FacilityEntity;
						if (fentity2 != null)
						{
							string partsID =  fentity2.GetSymbolPartsPath();
							// A link to a facility entity with no symbol parts path is removed.
							// Links to entities that are not facility entities are kept.
							if (string.IsNullOrEmpty(partsID))
							{
								entity.DeleteSymbolLinkageItem(isStart);
							}
						}
					}
				}
			}

			// 処理終了なのでおわり
			GC.KeepAlive(this);
		}


		//
		//  機器ラインを範囲内だけになるように修正
		//
		private void DeleteRouteHiddenLine()
		{
			// Entityのリストを取得する
			IEnumerator list = base.FindEntities().GetEnumerator();

			// ループで回す
			while(list.MoveNext())
			{
				//戻り値は強制的にObjectなのでBundeへ戻してやる
				FacilityEntity entity = list.Current as FacilityEntity;
				// FindEntities() is called with no type, so every entity is scanned, and only
				// FacilityEntity ones have their route center-line hidden lines removed.
				if(entity == null)
				{
					continue;
				}
				entity.RemoveHiddenLineOfRouteCenterLine();
			}

			// 処理終了なのでおわり
			GC.KeepAlive(this);
		}


		// スタンドパイプ用の経路情報テキストのうち、サイズ書式を含むものを汎用テキストに変換して削除する
		private void ChangeRouteInformationTextOnStandPipeMark()
		{
			RouteInfomationText info;
			string formatStr;
			DbEntities _changeList = new DbEntities();
			// ループで回す
			IEnumerator list = base.FindEntities(typeof(RouteInfomationText)).GetEnumerator();
			while(list.MoveNext())
			{
				info = list.Current as RouteInfomationText;
				if(info != null && info.ForStandPipe)
				{
					formatStr = null;
					// When lead-line formats exist, only the first key from enumeration is
					// checked; otherwise OriginFormat is used.
					if(info.OriginFormats != null && info.OriginFormats.Keys.Count > 0)
					{
						IEnumerator<uint> iter = info.OriginFormats.Keys.GetEnumerator();
						if(iter.MoveNext())
						{
							uint _key = iter.Current;
							formatStr = info.get_OriginFormat(_key);
						}
					}
					else
					{
						formatStr = info.OriginFormat;
					}

					// Only texts whose format contains one of the two size tokens go on to
					// conversion.
					if(!formatStr.Contains("FormatedString.RefrigerantSizeName") && !formatStr.Contains("FormatedString.FormatedSizeNoUnit") )
					{
						continue;
					}

					ValleLia.Drawing.IDrawingSurface _drain = info.OwnerDrawingSurface;
					// A text with no owning drawing surface is queued for deletion without being
					// converted.
					if(_drain == null)
					{
						_changeList.Add(info);
						continue;
					}

					DbEntities _temp = new DbEntities();
					// The conversion puts the generated general entities into _temp. The original
					// text is deleted only if at least one was produced.
					base.ConvertRouteInfomationTextToGeneral(_drain, info, _temp);
					if(_temp.Count > 0)
					{
						_changeList.Add(info);
					}
				}
				else
				{
					continue;
				}
			}

			// Collected texts are deleted in one call after the enumeration has ended.
			if(_changeList.Count > 0)
			{
				base.DeleteEntities(_changeList);
			}

			// 処理終了なのでおわり
		}


		//
		//  回路番号テキスト削除（高単価は回路番号テキストとお単価を結ぶ線が作られるため。それを取り除く）
		//
		private void DownConvertCircuitNumberTextLink2016()
		{
			// Entityのリストを取得する
			IEnumerator list = base.FindEntities(typeof(RouteInfomationText)).GetEnumerator();

			// ループで回す
			while(list.MoveNext())
			{
				//戻り値は強制的にObjectなのでBundeへ戻してやる
				RouteInfomationText entity = list.Current as RouteInfomationText;
				if(entity == null)
				{
					continue;
				}
				// The actual link removal is done by each text's method of the same name.
				entity.DownConvertCircuitNumberTextLink2016();
			}

			// 処理終了なのでおわり
			GC.KeepAlive(this);
		}


		//
		//	器具番号リンクを削除
		//
		private void DeleteMachinNumberLinked()
		{
			// Every MachineNumberLinked entity found is deleted in one call.
			DbEntities entities = this.FindEntities(typeof(MachineNumberLinked));
			this.DeleteEntities(entities);
		}


		//
		// 柱Oを削除する
		//
		private void ConvertOPillar()
		{
			// List被りを無視してバラす
			IEnumerator rootEnumerator = null;
			rootEnumerator = this.FindEntities(typeof(APillar)).GetEnumerator();
			while (rootEnumerator.MoveNext())
			{
				// The direct cast relies on the APillar query returning only APillar entities.
				APillar _pillar = (APillar)(DbEntity)rootEnumerator.Current;
				
				// 柱 Type Oを削除する
				if (_pillar.Type == APillar.PillarType.TypeO)
				{
					// A TypeO pillar is reset to Default, and then its measure links are removed.
					_pillar.Type = APillar.PillarType.Default;

					// 拘束柱と寸法リンクを修正
					IEnumerator linkItemEnumerator = _pillar.GetMeasureLinkItems().GetEnumerator();
					while(linkItemEnumerator.MoveNext())
					{
						var pair = (MeasureLinkItem)linkItemEnumerator.Current;
						
						// 拘束柱と寸法リンクを削除
						var entity = base.FindEntity(pair.MeasureID);
						// For each link item, the measure entity found by MeasureID has the
						// linkage named pair.Name removed.
						entity.DeleteLinkageItem(pair.Name);
					}
				}
			}

			// ゴミ掃除して終わり
			GC.KeepAlive(this);
		}


		//
		//  ＰＤＦ連結時に作成される画像を削除
		//
		private void DeletePDF()
		{
			IEnumerator enumerator;
			DbEntities temp = new DbEntities();

			// PDF画像を探す
			enumerator = base.FindEntities(typeof(Image)).GetEnumerator();
			while(enumerator.MoveNext())
			{
				Image img = (Image)(DbEntity)enumerator.Current;
				// Only images marked with PDFImageMode are queued; other images are left as they
				// are.
				if(img.PDFImageMode == true)
				{
					temp.Add((DbEntity)img);
				}
			}

			// 削除
			base.DeleteEntities(temp);
		}


		//
		//	スタンドパイプへの紐付けを解除
		//
		private void UnlinkStandPipeLance()
		{
			IEnumerator list = base.FindEntities(typeof(StandPipeLance)).GetEnumerator();
			while (list.MoveNext())
			{
				StandPipeLance lance = (StandPipeLance) list.Current;
				// An EntityID of 0 means the lance is not tied to a stand pipe, so any nonzero id
				// is cleared.
				if (lance.EntityID != 0)
				{
					lance.EntityID = 0;
				}
			}
			GC.KeepAlive(this);
		}


		//
		//  角形結線無しはBoxを削除
		//
		private void DeleteDiffuserList()
		{
			// 間違った「角形結線無し」のBoxを探して記録
			DbEntities _deleteList = new DbEntities();

			// リスト１
			IEnumerator _dbs1 = base.FindEntities(typeof(DiffuserList1)).GetEnumerator();
			DiffuserList1 _diffuser1;
			while(_dbs1.MoveNext())
			{
				//戻り値は強制的にObjectなのでBundeへ戻してやる
				_diffuser1 = (DiffuserList1)(DbEntity)_dbs1.Current;
				// Only lists that have a box are checked. A list is queued if a link whose name
				// has the list's prefix points to a Diffuser with IsManualDiffuserWithBox.
				if(!_diffuser1.NoBox)
				{
					foreach(LinkageItem _linkItem in _diffuser1.GetLinkageItems())
					{
						if(_linkItem.Name == null || !_linkItem.Name.StartsWith("DiffuserList1Link"))
						{
							continue;
						}
						Diffuser _diff = this.FindEntity(_linkItem.ID) as Diffuser;
						if(_diff != null && _diff.IsManualDiffuserWithBox)
						{
							_deleteList.Add(_diffuser1);
						}
					}
				}
			}

			// リスト２
			IEnumerator _dbs2 = base.FindEntities(typeof(DiffuserList2)).GetEnumerator();
			// DiffuserList2 goes through the same check, using its own link-name prefix.
			DiffuserList2 _diffuser2;
			while(_dbs2.MoveNext())
			{
				//戻り値は強制的にObjectなのでBundeへ戻してやる
				_diffuser2 = (DiffuserList2)(DbEntity)_dbs2.Current;
				if(!_diffuser2.NoBox)
				{
					foreach(LinkageItem _linkItem in _diffuser2.GetLinkageItems())
					{
						if(_linkItem.Name == null || !_linkItem.Name.StartsWith("DiffuserList2Link"))
						{
							continue;
						}
						Diffuser _diff = this.FindEntity(_linkItem.ID) as Diffuser;
						if(_diff != null && _diff.IsManualDiffuserWithBox)
						{
							_deleteList.Add(_diffuser2);
						}
					}
				}
			}

			// 削除実行
			this.DeleteEntities(_deleteList);
		}


		//
		//  文書プロパティテキストは、Generalテキストによって実装。
		//
		private void DeleteDocumentPropertyText()
		{
			// 削除するEntity群
			DbEntities _deleteList = new DbEntities();
			
			// 文書プロパティーテキストのIDを求める
			List<uint> propertyTextIDList = this.GetDocumentSettingsEntity().GetLinkedList();
			
			// 文書プロパティーテキストを削除エンティティリストに入れる
			if (propertyTextIDList != null)
			{
				// Ids come from the document settings entity's linked list. Only entities whose
				// exact type is Text, not a subclass, are queued.
				foreach(uint propertyTextID  in propertyTextIDList)
				{
					DbEntity entity = this.FindEntity(propertyTextID);
					if (entity != null && entity.GetType() == typeof(Text))
					{
						_deleteList.Add(entity);
					}
				}
			}

			// Entityのリストを取得する
			IEnumerator list = base.FindEntities(typeof(Layout)).GetEnumerator();

			// ループで回す
			while(list.MoveNext())
			{
				//戻り値は強制的にObjectなのでBundeへ戻してやる
				DbEntity entity = list.Current as Layout;
				// Text children linked from each Layout are queued as well, so one DeleteEntities
				// call removes both sets.
				if(entity == null)
				{
					continue;
				}
				
				// 枠の子を探す
				List<uint> layoutDocumentPropertyTextIDList = entity.GetLinkedList();
				
				// 文書プロパティーテキストを削除エンティティリストに入れる
				if (layoutDocumentPropertyTextIDList != null)
				{
					foreach(uint propertyTextID  in layoutDocumentPropertyTextIDList)
					{
						DbEntity textEntity = this.FindEntity(propertyTextID);
						if (textEntity != null && textEntity.GetType() == typeof(Text))
						{
							_deleteList.Add(textEntity);
						}
					}
				}
			}

			// 削除
			base.DeleteEntities(_deleteList);
		}


		//
		// 前描きされているEntityは削除する
		//
		private void ConvertDesignSymbolList()
		{
			// 削除すべきものを選択する
			IEnumerator list = base.FindEntities().GetEnumerator();
			
			// 削除するかもしれないEntityリスト
			DbEntities _deleteList = new DbEntities();
			while(list.MoveNext())
			{
				DbEntity entity = list.Current as DbEntity;
				CommonEntity entity2 = entity as CommonEntity;
				// Only CommonEntity instances with FrontDraw set are queued, and they are deleted
				// together after the scan.
				if(entity2!=null && entity2.FrontDraw)
				{
					_deleteList.Add(entity);
				}
			}
			
			// 実際に削除する
			base.DeleteEntities(_deleteList);
		}
	}

}
