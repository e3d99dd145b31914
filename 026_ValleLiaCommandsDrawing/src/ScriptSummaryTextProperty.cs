/*
 * Prints, per entity type, either the distinct texts of one chosen property or the numeric sum of
 * that property, grouped by display category. OnSetParameter collects the property's category and
 * name, the "target" scope and the "type" mode. OnEnter then gathers entities from the selection
 * or from all databases, applying the same module and model filters as TEXTCOUNT. AddInfo resolves
 * the property IDs through Application.PropertyInfos.GetIDs and feeds at most one value per entity
 * into EntityTypeInfos. That list keeps one SortNo-ordered entry per category and name. Output
 * prints a header from category and name, then each type's count followed by its sorted distinct
 * values or its rounded total.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Commands;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// PROPERTYスクリプトコマンドです
	/// </summary>
	public class ScriptSummaryTextProperty : Command
	{
		private SelectEntity	selectEntity	= null;
		/// <summary>
		/// Passed to PropertyInfos.GetIDs and printed in the header. It stays null unless a
		/// "category" parameter is set.
		/// </summary>
		private string			category		= null;
		/// <summary>
		/// This is the property name used together with category to look up the property IDs and to
		/// print the header.
		/// </summary>
		private string			name			= null;
		/// <summary>
		/// When true, values are read as numbers and summed per type. Otherwise their display texts
		/// are collected.
		/// </summary>
		private bool			total			= false;
		private StringCounter	entityTypeCounter;
		private bool			all				= false;

		/// <summary>
		/// 種類ごとの数
		/// </summary>
		public class EntityTypeInfo
		{
			/// <summary>
			/// 分類名
			/// </summary>
			public string Category;
			/// <summary>
			/// 種類名
			/// </summary>
			public string Name;
			/// <summary>
			/// 順番
			/// </summary>
			public int SortNo;
			/// <summary>
			/// 個数
			/// </summary>
			public int Count;
			/// <summary>
			/// プロパティ値
			/// </summary>
			public StringCounter Values;
			/// <summary>
			/// プロパティ値合計
			/// </summary>
			public double TotalValue;
			/// <summary>
			/// 書式
			/// </summary>
			public string Format;
			public EntityTypeInfo()
			{
				// Values is created eagerly so that Add(string) can increment it without a null
				// check.
				Values	= new StringCounter();
			}
		}
		/// <summary>
		/// 種類ごとの整理対象の数のリスト
		/// </summary>
		[System.Reflection.DefaultMemberAttribute("Item")]
		public class EntityTypeInfos : List<EntityTypeInfo>
		{
			/// <summary>
			/// 名前
			/// </summary>
			public string Name		= null;

			/// <summary>
			/// リストに加える
			/// </summary>
			/// <param name="type">種類</param>
			/// <param name="value">プロパティ値</param>
			/// <param name="formatID">書式ID</param>
			public void Add(string type, double value, string formatID)
			{
				// 配管標準エンティティ情報
				EntityInfo entityInfo			= Application.EntityInfos[type];
				// An unknown type is dropped, so its entity adds neither to Count nor to the
				// value.
				if (null == entityInfo)
				{
					return;
				}
				// 既に追加されているか調べる
				EntityTypeInfo info				= FindByName(entityInfo.DisplayCategory, entityInfo.Name);
				// As in TEXTCOUNT, entries are keyed by display category plus name. Different
				// types sharing both values merge into one total.
				if (null == info)
				{
					info						= new EntityTypeInfo();
					
					info.Category				= entityInfo.DisplayCategory;
					info.Name					= entityInfo.Name;
					info.SortNo					= entityInfo.SortNo;
					info.Count					= 1;
					info.TotalValue				= value;
					// The format is resolved only when the entry is first created, from the first
					// item of the named value list. formatIDs passed by later entities for the
					// same entry are ignored.
					if (false == string.IsNullOrEmpty(formatID))
					{
						ValueList				valueList	= ValleLia.Application.ValueLists[formatID];
						if (null != valueList)
						{
							info.Format			= valueList.get_ValueOfIndex(0);
						}
					}

					// 正しい場所に入れる
					int	i						= 0;
					// This insertion keeps the list in ascending SortNo order, placing a new entry
					// after any existing ones with an equal SortNo.
					if (0 < this.Count)
					{
						// SortNo < scriptParam.SortNo となる所を探す
						while (this[i].SortNo <= info.SortNo)
						{
							++i;
							if (this.Count <= i)
							{
								break;
							}
						}
					}
					this.Insert(i, info);
				}
				else
				{
					// Count counts contributing entities, while TotalValue accumulates their
					// numeric values.
					info.Count				+= 1;
					info.TotalValue			+= value;
				}

				return;
			}

			/// <summary>
			/// リストに加える
			/// </summary>
			/// <param name="type">種類</param>
			/// <param name="value">プロパティ値(文字列)</param>
			public void Add(string type, string value)
			{
				// 配管標準エンティティ情報
				EntityInfo entityInfo	= Application.EntityInfos[type];
				if (null == entityInfo)
				{
					return;
				}
				// 既に追加されているか調べる
				EntityTypeInfo info		= FindByName(entityInfo.DisplayCategory, entityInfo.Name);
				if (null == info)
				{
					info				= new EntityTypeInfo();

					info.Category		= entityInfo.DisplayCategory;
					info.Name			= entityInfo.Name;
					info.SortNo			= entityInfo.SortNo;
					info.Count			= 1;
					// The StringCounter gathers distinct texts. Output prints only its keys, so
					// how often each text occurs is not shown.
					info.Values.Increment(value);
					// 正しい場所に入れる
					int	i				= 0;
					if (0 < this.Count)
					{
						// SortNo < entityTypeInfo.SortNo となる所を探す
						while (this[i].SortNo <= info.SortNo)
						{
							++i;
							if (this.Count <= i)
							{
								break;
							}
						}
					}
					this.Insert(i, info);
				}
				else
				{
					// Count still rises for a repeated text, so it reports entities, not distinct
					// values.
					info.Count			+= 1;
					info.Values.Increment(value);
				}

				return;
			}

			/// <summary>
			/// 名前で探す
			/// </summary>
			/// <param name="name"></param>
			/// <returns></returns>
			private EntityTypeInfo FindByName(string category, string name)
			{
				foreach (EntityTypeInfo item in this)
				{
					if (item.Name == name && item.Category == category)
					{
						return item;
					}
				}

				return	null;
			}
		}

		/// <summary>
		/// 配管標準集計文字列コマンド
		/// </summary>
		public ScriptSummaryTextProperty()
		{
			this.EnabledSelectExternal	= true;

			entityTypeCounter			= new StringCounter();
		}
		/// <summary>
		/// コマンドの初期化を行います
		/// </summary>
		/// <param name="cmd">コマンド引数</param>
		/// <param name="args">コマンド引数</param>
		/// <param name="selectEntity">選択集合</param>
		/// <returns>true=成功/false=失敗</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity			= selectEntity;
			this.ReSelectOnEnd			= true;
			return	true;
		}
		/// <summary>
		/// コマンドの起動を行います
		/// </summary>
		public override void OnStart()
		{
			return;
		}
		/// <summary>
		/// コマンドの終了を行います
		/// </summary>
		public override void OnEnd()
		{
			return;
		}
		/// <summary>
		/// コマンドを実行します
		/// </summary>
		public override void OnEnter()
		{
			if (this.all)
			{
				OutputAll();
			}
			else
			{
				OutputSelectEntity();
			}

			return;
		}
		/// <summary>
		/// 実行可能状態を返します
		/// </summary>
		/// <param name="status">状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled					= true;
			return;
		}
		/// <summary>
		/// パラメータを入力します
		/// </summary>
		/// <param name="paramID">パラメータID</param>
		/// <param name="value">入力値</param>
		public override void OnSetParameter(string paramID, string value)
		{
			// 対象ダイアログ
			if (paramID == "target")
			{
				const string	ALL		= "all";
				// The match uses lower case. Anything but "all" uses the selection set.
				this.all				= (value.ToLower() == ALL);
			}
				// 分類
			else if (paramID == "category")
			{
				this.category			= value;
			}
				// プロパティ名
			else if (paramID == "name")
			{
				this.name				= value;
			}
				// 種類
			else if (paramID == "type")
			{
				const string	TOTAL	= "total";
				// Any value other than "total" in any case selects text-listing mode.
				this.total				= (value.ToLower() == TOTAL);
			}

			return;
		}

		/// <summary>
		/// 整理対象エンティティの属性
		/// </summary>
		/// <param name="infos">種類ごとの属性数の合計</param>
		/// <param name="entity">整理対象エンティティ</param>
		/// <param name="ids">プロパティのID</param>
		private void AddInfo(EntityTypeInfos infos, DbEntity entity, StringCollection ids)
		{
			// Only IDs that this entity actually carries are considered, checked in the order that
			// GetIDs returned them.
			StringCollection	propertyIDs		= entity.GetPropertyIDs();

			// プロパティのIDを取得する
			foreach (string propertyID in ids)
			{
				if (false == propertyIDs.Contains(propertyID))
				{
					continue;
				}
				// 属性
				if (DbEntity.PropertyState.None == entity.GetPropertyState(propertyID))
				{
					// An ID whose state is None is skipped, and the next candidate ID is tried.
					continue;
				}
				string			type;
				// In total mode, the raw parameter named by the PropertyInfo is read rather than
				// the display text.
				if (this.total)
				{
					PropertyInfo propertyInfo	= Application.PropertyInfos[propertyID];
					if (null == propertyInfo)
					{
						// A missing PropertyInfo or a failed GetParameter ends the call for this
						// entity without trying the remaining IDs.
						return;
					}

					string value				= null;
					if (false == entity.GetParameter(propertyInfo.ParameterName, ref value))
					{
						return;
					}

					string format				= propertyInfo.FormatID;

					type						= entity.TargetEntityType;
					infos.Add(type, ValleLia.Math.StringConvert.ToDouble(value), format);
				}
				else
				{
					type						= entity.TargetEntityType;
					// In text mode, the property's display text is stored as given.
					infos.Add(type, entity.GetPropertyText(propertyID));
				}
				// After the first ID that produces a value, the loop stops, so an entity
				// contributes at most once even when several IDs match.
				break;
			}
			return;
		}
		/// <summary>
		/// 選択エンティティの属性を出力する
		/// </summary>
		private void OutputSelectEntity()
		{
			// IDs are looked up once per run and shared by every AddInfo call.
			StringCollection	ids					= Application.PropertyInfos.GetIDs(this.category, this.name);
			// 種類ごとの集計
			EntityTypeInfos		entityTypeInfos		= new EntityTypeInfos();

			// モデル
			foreach (DbEntity entity in this.selectEntity.GetEntities().Values)
			{
				// Non-module entities and module bases pass this check, so other members of a
				// module are skipped.
				if (false == entity.IsModule || entity.IsModuleBase)
				{
					AddInfo(entityTypeInfos, entity, ids);
				}
			}
			// 外部参照モデル
			foreach (DbEntities entities in this.selectEntity.GetExternalEntities().Values)
			{
				foreach (DbEntity entity in entities.Values)
				{
					// Entities from external references follow the same module rule.
					if (false == entity.IsModule || entity.IsModuleBase)
					{
						AddInfo(entityTypeInfos, entity, ids);
					}
				}
			}
			// 出力
			Output(entityTypeInfos);

			return ;
		}
		/// <summary>
		/// 全てを出力します
		/// </summary>
		private void OutputAll()
		{
			StringCollection ids					= Application.PropertyInfos.GetIDs(this.category, this.name);
			// 種類ごとの集計
			EntityTypeInfos entityTypeInfos			= new EntityTypeInfos();

			// モデル
			foreach (Entity entity in this.get_Entities(typeof(ValleLia.Entities.Entity)))
			{
				CommonEntity commonEntity			= entity as CommonEntity;
				// A CommonEntity with IsModel false is skipped. Non-CommonEntity entities pass
				// this check.
				if (commonEntity != null && false == commonEntity.IsModel)
				{
					continue ;
				}

				// This exact type test skips only SingleLine itself, not its subclasses.
				if (typeof(SingleLine) == entity.GetType())
				{
					continue;
				}
				// After these filters, the entity is handed to AddInfo as a DbEntity through an
				// implicit cast.
				if (entity.IsModule && !entity.IsModuleBase)
				{
					continue;
				}
				AddInfo(entityTypeInfos, entity, ids);
			}
			// 外部参照モデル
			foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
			{
				foreach (Entity entity in item.Database.get_Entities(typeof(ValleLia.Entities.Entity)))
				{
					CommonEntity commonEntity		= entity as CommonEntity;
					if (commonEntity != null && false == commonEntity.IsModel)
					{
						continue;
					}

					if (typeof(SingleLine) == entity.GetType())
					{
						continue;
					}
					if (entity.IsModule && !entity.IsModuleBase)
					{
						continue;
					}
					AddInfo(entityTypeInfos, entity, ids);
				}
			}
			// 出力
			Output(entityTypeInfos);
			return;
		}
		/// <summary>
		/// 整理対象の文字列を比較して数を出力します
		/// </summary>
		/// <param name="infos">種類ごとの集計情報</param>
		private void Output(EntityTypeInfos infos)
		{
			// ヘッダー
			Message.Normal("{0} {1}", this.category, this.name);

			// 分類ごとにメッセージ出力する
			string			category	= "";
			// The tracker starts as "", so an entry whose Category is "" gets no header line.
			foreach (EntityTypeInfo info in infos)
			{
				if (category != info.Category)
				{
					Message.Normal("{0}", info.Category.Replace(".", " - "));
					category		= info.Category;
				}

				Message.Normal("　{0} ({1})", info.Name, info.Count);
				if (this.total)
				{
					// 合計
					double total				= Calc.Round(info.TotalValue, 2);
					// Without a format, the rounded total prints with default number formatting.
					if (string.IsNullOrEmpty(info.Format))
					{
						Message.Normal("　　Total = {0}", total);
					}
					else
					{
						// Format is used as a composite format string, with the rounded total as
						// argument {0}.
						string format			= string.Format(info.Format, total);
						Message.Normal("　　Total = {0}", format);
					}
				}
				else
				{
					List<string> keys			= new List<string>();
					keys.AddRange(info.Values.Keys);
					// The keys are sorted with the default string comparer before printing, so the
					// order does not depend on insertion order.
					keys.Sort();

					// 値
					foreach (string value1 in keys)
					{
						Message.Normal("　　{0}", value1);
					}
				}
			}
			return;
		}
	}
}
