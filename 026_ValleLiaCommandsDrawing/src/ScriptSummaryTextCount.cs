/*
 * Counts entities by their type and prints the totals, grouped by display category, as messages.
 * OnSetParameter decides the scope. When "target" is "all", OutputAll walks every entity of this
 * command's database and of each external reference database. Otherwise OutputSelect walks the
 * selection set stored by OnInitialize, including its external part. Both fill one StringCounter
 * keyed by TargetEntityType, with a module counted only through its module-base entity. Output
 * then turns that counter into an EntityTypeInfos list ordered by SortNo and prints a category
 * header followed by indented "name (count)" lines.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// TEXTCOUNTスクリプトコマンドです
	/// </summary>
	public class ScriptSummaryTextCount : Command
	{
		/// <summary>
		/// Stored by OnInitialize and read only by OutputSelect, so OnInitialize must run before
		/// OnEnter when the target is not "all".
		/// </summary>
		private SelectEntity	selectEntity	= null;
		/// <summary>
		/// Stays false unless OnSetParameter receives target "all", so the selection is the default
		/// scope.
		/// </summary>
		private bool			all				= false;

		/// <summary>
		/// 種類ごとの数
		/// </summary>
		public class EntityTypeInfo
		{
			/// <summary>
			/// 分類名
			/// </summary>
			public string Category	= null;
			/// <summary>
			/// 種類名
			/// </summary>
			public string Name		= null;
			/// <summary>
			/// 種類
			/// </summary>
			public string Type		= null;
			/// <summary>
			/// 順番
			/// </summary>
			public int SortNo		= 0;
			/// <summary>
			/// 整理対象の数
			/// </summary>
			public int Count		= 0;
		}
		/// <summary>
		/// 種類ごとの平行整理対象の数のリスト
		/// </summary>
		[System.Reflection.DefaultMemberAttribute("Item")]
		public class EntityTypeInfos : List<EntityTypeInfo>
		{
			/// <summary>
			/// 名前
			/// </summary>
			public string Name			= null;

			/// <summary>
			/// リストに加える
			/// </summary>
			/// <param name="type">種類</param>
			/// <param name="count">個数</param>
			public void Add(string type, int count)
			{
				// 配管標準エンティティ情報
				EntityInfo entityInfo = Application.EntityInfos[type];
				// A type with no entry in Application.EntityInfos is dropped silently, and its
				// count never appears in the output.
				if (null == entityInfo)
				{
					return;
				}
				// 既に追加されているか調べる
				EntityTypeInfo info = FindByName(entityInfo.DisplayCategory, entityInfo.Name);
				// Entries are keyed by display category plus name, not by the type string. Two
				// types that share both values are merged, and their counts add up.
				if (null == info)
				{
					info = new EntityTypeInfo();
			
					info.Category = entityInfo.DisplayCategory;
					info.Name = entityInfo.Name;
					info.SortNo = entityInfo.SortNo;
					info.Count = count;
					// 正しい場所に入れる
					int i = 0;
					// This is an insertion step that keeps the list in ascending SortNo order, and
					// it relies on the list already being sorted. The scan moves past every entry
					// whose SortNo is less than or equal to the new one. Ties therefore keep their
					// arrival order. For example, with SortNos [1,3,3,5], a new 3 stops at index 3
					// and gives [1,3,3,3,5].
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
					// The merged count adds the full per-type count, not 1.
					info.Count += count;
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
				// This is a linear search, so the cost of each Add grows with the number of
				// distinct entries.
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
		/// コンストラクタ
		/// </summary>
		public ScriptSummaryTextCount()
		{
			this.EnabledSelectExternal	= true;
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
			// 全て整理するか?
			if (this.all)
			{
				OutputAll();
			}
			else
			{
				OutputSelect();
			}
			return;
		}
		/// <summary>
		/// 実行可能状態を返します
		/// </summary>
		/// <param name="status">状態</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled		= true;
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
				// The comparison uses lower case, so "ALL" or "All" also selects everything. Any
				// other value falls back to the selection.
				this.all				= (value.ToLower() == ALL);
			}
			return;
		}

		/// <summary>
		/// 選択集合から出力します
		/// </summary>
		private void OutputSelect()
		{
			StringCounter	entityTypeCounter	= new StringCounter();

			// モデルから種類と数を調べる
			foreach (DbEntity entity in this.selectEntity.GetEntities().Values)
			{
				// Within a module, only the module-base entity is counted, so each module adds 1
				// to its base's type.
				if (entity.IsModule)
				{
					if (entity.IsModuleBase)
					{
						entityTypeCounter.Increment(entity.TargetEntityType);
					}
				}
				else
				{
					entityTypeCounter.Increment(entity.TargetEntityType);
				}
			}
			// 外部参照モデルから種類と数を調べる
			foreach (DbEntities entities in this.selectEntity.GetExternalEntities().Values)
			{
				// External entities follow the same module rule as the main selection.
				foreach (DbEntity entity in entities.Values)
				{
					if (entity.IsModule)
					{
						// モジュール
						if (entity.IsModuleBase)
						{
							entityTypeCounter.Increment(entity.TargetEntityType);
						}
					}
					else
					{
						entityTypeCounter.Increment(entity.TargetEntityType);
					}
				}
			}
			// 出力
			Output(entityTypeCounter);
			return;
		}
		/// <summary>
		/// 全て出力します
		/// </summary>
		private void OutputAll()
		{
			StringCounter	entityTypeCounter	= new StringCounter();

			// モデルから種類と数を調べる
			foreach (Entity entity in this.get_Entities(typeof(ValleLia.Entities.Entity)))
			{
				CommonEntity commonEntity = entity as CommonEntity;
				// A CommonEntity whose IsModel is false is skipped. Entities that are not
				// CommonEntity pass this filter.
				if (commonEntity != null && false == commonEntity.IsModel)
				{
					continue ;
				}
				// This is an exact runtime-type test, so subclasses of SingleLine are still
				// counted.
				if (typeof(SingleLine) == entity.GetType())
				{
					continue;
				}
				if (entity.IsModule && !entity.IsModuleBase)
				{
					continue;
				}
				// The cast assumes that every entity passing the filters is a DbEntity. Any other
				// entity would throw InvalidCastException here.
				entityTypeCounter.Increment(((DbEntity)entity).TargetEntityType);
			}
			// 外部参照モデルから種類と数を調べる
			foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
			{
				foreach (Entity entity in item.Database.get_Entities(typeof(ValleLia.Entities.Entity)))
				{
					CommonEntity commonEntity = entity as CommonEntity;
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
					entityTypeCounter.Increment(((DbEntity)entity).TargetEntityType);
				}
			}
			// 出力
			Output(entityTypeCounter);
			return;
		}
		/// <summary>
		/// 出力
		/// </summary>
		/// <param name="entityTypeCounter">整理対象の数</param>
		private void Output(StringCounter entityTypeCounter)
		{
			// 種類ごとの数
			EntityTypeInfos	list1		= new EntityTypeInfos();
			foreach (string type in entityTypeCounter.Keys)
			{
				// Each distinct type is added once with its full count, so the list receives
				// already-summed numbers.
				list1.Add(type, entityTypeCounter[type]);
			}

			// 分類ごとにメッセージ出力する
			string			category1	= null;
			foreach (EntityTypeInfo info in list1)
			{
				// A header prints whenever the category differs from the previous entry. Because
				// the list is ordered by SortNo, a category whose entries are split by another
				// category prints its header again.
				if (category1 != info.Category)
				{
					// The dots in a category become " - ", so "A.B" prints as "A - B".
					Message.Normal("{0}", info.Category.Replace(".", " - "));
					category1			= info.Category;
				}
				// The full-width space indents each type line under its category header.
				Message.Normal("　{0} ({1})", info.Name, info.Count);
			}

			return;
		}
	}
}
