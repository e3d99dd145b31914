using System;
using System.Collections.Specialized;

namespace ValleLia.Commands
{
	/// <summary>
	/// 立体図形作成パネルの共通メンバ。作成ダイアログとコマンドが、作成方法(ProcessType)と
	/// 配置基準位置(ArrBasePosition)を読み書きし、入力値の検査と変更通知を受ける。
	/// </summary>
	public interface ICommandFigurePanel
	{
		/// <summary>
		/// 作成方法(ラジオボタンで選ばれた番号)
		/// </summary>
		int ProcessType { get; }

		/// <summary>
		/// 配置基準位置
		/// </summary>
		int ArrBasePosition { get; set; }

		/// <summary>
		/// 入力値を検査し、誤りがあれば errs に説明を加えて false を返す。
		/// </summary>
		bool CheckParameters(StringCollection errs);

		/// <summary>
		/// 寸法などの入力値が変わった。
		/// </summary>
		event EventHandler ParamChanged;

		/// <summary>
		/// 作成方法のラジオボタンが変わった。
		/// </summary>
		event EventHandler RadioChanged;
	}
}
