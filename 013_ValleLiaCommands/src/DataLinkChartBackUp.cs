using ValleLia.Entities.General;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands
{
	/// <summary>
	/// グラフの更新情報
	/// </summary>
	public class DataLinkChartBackUp
	{
		/// <summary>
		/// グラフ
		/// </summary>
		public Chart Chart;

		/// <summary>
		/// 対象ページ
		/// </summary>
		public ChartForm ChartForm;

		/// <summary>
		/// カテゴリー化
		/// </summary>
		public DataLinkKeyCategorize KeyCategorize;

		/// <summary>
		/// X軸倍率
		/// </summary>
		public double ScaleX;

		/// <summary>
		/// Y軸倍率
		/// </summary>
		public double ScaleY;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DataLinkChartBackUp(Chart chart, ChartForm chartForm, DataLinkKeyCategorize keyCategorize, double scaleX, double scaleY)
		{
			this.Chart = chart;
			this.ChartForm = chartForm;
			this.KeyCategorize = keyCategorize;
			this.ScaleX = scaleX;
			this.ScaleY = scaleY;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DataLinkChartBackUp(Chart chart, ChartForm chartForm, DataLinkKeyCategorize keyCategorize)
		{
			// ScaleX and ScaleY stay 0 with this constructor.
			this.Chart = chart;
			this.ChartForm = chartForm;
			this.KeyCategorize = keyCategorize;
		}
	}
	/// <summary>
	/// グラフの更新情報リスト
	/// </summary>
	public class DataLinkChartBackUpList : List<DataLinkChartBackUp>
	{
	}
}
