using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>
	/// Class to represent a user input roomSpecification IC condition expression item.
	/// </summary>
	public class RoomSpecificationConditionalExpressionItem : RoomSpecificationRoomItem
	{

		/// <summary>
		/// Never assigned in this file, so Copy, Load, Save and Equals all assume it was made
		/// non-null elsewhere before they run.
		/// </summary>
		public List<RoomSpecificationConditionalExpression> expressions;

		#region Overridden methods
		/// <summary>
		/// Get the control can edit.
		/// </summary>
		/// <returns>
		/// true: Control can't editable. Otherwise, false.
		/// </returns>
		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public List<RoomSpecificationConditionalExpression> Expressions
		{
			get { return expressions; }
		}

		/// <summary>
		/// クローンを生成する
		/// </summary>
		/// <returns>クローン RoomSpecificationItemになっているのでキャストして使う</returns>
		public override RoomSpecificationItem Clone()
		{
			RoomSpecificationConditionalExpressionItem item = new RoomSpecificationConditionalExpressionItem();

			// Copy runs the whole base chain, so the clone gets the base fields as well as deep
			// copies of each expression.
			item.Copy(this);

			return item;
		}

		public override void Copy(RoomSpecificationItem source)
		{
			base.Copy(source);

			RoomSpecificationConditionalExpressionItem temp = source as RoomSpecificationConditionalExpressionItem;
			if (temp != null)
			{
				// Cleared before refilling so a copy replaces the list instead of appending; each
				// expression is cloned, so edits to the copy never reach the source.
				this.expressions.Clear();
				for (int i = 0; i < temp.expressions.Count; ++i)
				{
					this.expressions.Add(temp.expressions[i].Clone());
				}
			}
		}

		/// <summary>
		/// 設定データを読み込む
		/// </summary>
		/// <param name="key"></param>
		/// <param name="settings"></param>
		/// <returns></returns>
		public override bool Load(string key, SettingsProvider settings)
		{
			// Expressions live under key + "Expression.Count" and key + "Expression.{i}.", with no
			// valvavan between key and "Expression", unlike the ".Aggregation" keys in the base.
			base.Load(key, settings);

			// 条件判定式のリストをクリア
			this.expressions.Clear();

			// A missing count leaves size at 0, so the list loads empty rather than keeping old
			// entries.
			int size = 0;
			settings.GetValue(key + "Expression.Count", ref size);
			for (int i = 0; i < size; ++i)
			{
				RoomSpecificationConditionalExpression temp = new RoomSpecificationConditionalExpression();
				string new_key = key + "Expression." + i + ".";
				temp.Load(new_key, settings);
				this.expressions.Add(temp);
			}

			return true;
		}	// public override bool Load(string key, SettingsProvider settings)

		/// <summary>
		/// 設定データを書き込む
		/// </summary>
		/// <param name="key"></param>
		/// <param name="settings"></param>
		public override void Save(string key, SettingsProvider settings)
		{
			base.Save(key, settings);

			// 条件判定式リストの件数を保存しておく
			string new_key;
			// The count is written before the entries so Load knows how many indexed keys to read
			// back.
			int size = this.expressions.Count;
			new_key = key + "Expression.Count";
			settings.SetValue(new_key, size);

			for (int i = 0; i < this.expressions.Count; ++i)
			{
				RoomSpecificationConditionalExpression temp = this.expressions[i];
				new_key = key + "Expression." + i + ".";
				temp.Save(new_key, settings);
			}
		}	// public override void Save(string key, SettingsProvider settings)
		#endregion

		/// <summary>
		/// 送られて来た項目と同一かどうかをチェックする
		/// </summary>
		/// <param name="source">比較する相手</param>
		/// <returns>true = 同じ false = 違う</returns>
		public override bool Equals(RoomSpecificationItem source)
		{
			RoomSpecificationConditionalExpressionItem dstsource = source as RoomSpecificationConditionalExpressionItem;
			if (dstsource == null)
			{
				return false;
			}

			// 親クラスの比較
			if (!base.Equals(dstsource))
			{
				return false;
			}

			// リストが一緒かどうか
			int count = dstsource.expressions.Count;
			if (this.expressions.Count != count)
			{
				return false;
			}

			for (int i = 0; i < count; ++i)
			{
				List<RoomSpecificationConditionalExpression> temp = dstsource.expressions;
				if (!this.expressions[i].Equals(temp[i]))
				{
					return false;
				}
			}

			return true;
		}	// bool Equals(RoomSpecificationItem source)
	}	// public class RoomSpecificationConditionalExpressionItem : RoomSpecificationRoomItem
}	// namespace ValleLia.Tools
