/*
 * Holds fixed Japanese UI text (tooltips, error messages and part names) as constants grouped by
 * screen or part in nested classes. It also defines two small data holders: a name/value pair and
 * a range record whose corner points can be shifted by the external base point of the entity it
 * belongs to.
 */
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    /// Because these members are const, their values are copied into every assembly that references
    /// them, so changing a string requires rebuilding those callers as well.
    /// </summary>
    public class LanguageText
    {
        /// <summary>
        /// 長さ０の文字列
        /// </summary>
        public class Sample
        {
            public const string Message01 = "空文字は設定できません/";
        }

        /// <summary>
        /// ValleLia.Architectureで使用される文言一覧
        /// </summary>
		public class ArchitectureEntity
        {
            #region 共通
            /// <summary>
            /// 用途不明
            /// </summary>
            public const string PurposeUnknown = "未定";
            /// <summary>
            /// 読点
            /// </summary>
            public const string PurposeComma = "、";
            #endregion
        }

        /// <summary>
        /// 梁画面
        /// </summary>
        public class ABeam
        {

            #region ToolTipMessage

            /// <summary>
            /// This is a composite format string with two placeholders, so it must be formatted
            /// with at least two arguments.
            /// </summary>
            public const string ToolTipMessage01 = "(梁下{0}{1})";

            /// <summary>
            /// This has three placeholders, and the third value is shown in millimetres; formatting
            /// it with fewer than three arguments throws a FormatException.
            /// </summary>
            public const string ToolTipMessage02 = "(梁下{0}{1} 耐火被覆{2}mm含む)";

            #endregion

            #region ErrorText

            public const string ErrorText01 = "端部のハンチ直部長さに0未満の数値は指定できません";
            /// <summary>
            /// Taken together, messages 01 to 05 describe one ordering for the end haunch: haunch
            /// length ≥ horizontal haunch length ≥ straight haunch length ≥ 0.
            /// </summary>
            public const string ErrorText02 = "端部のハンチ長さと端部のハンチ直部長さの関係は、端部のハンチ長さが端部のハンチ直部長さ以上である必要があります";
            public const string ErrorText03 = "端部の水平ハンチ長さに0未満の数値は指定できません";
            public const string ErrorText04 = "端部のハンチ長さと端部の水平ハンチ長さの関係は、端部のハンチ長さが端部の水平ハンチ長さ以上である必要があります";
            public const string ErrorText05 = "端部の水平ハンチ長さと端部のハンチ直部長さの関係は、端部の水平ハンチ長さが端部のハンチ直部長さ以上である必要があります";
            public const string ErrorTextMaxTheta85 = "傾き角度に85より大きい数値は指定できません";
            public const string ErrorTextMinTheta85 = "傾き角度に-85より小さい数値は指定できません";


            #endregion

            #region ファイル関連名称

            public const string BeamText01 = "梁";

            public const string BeamText02 = "H鋼梁";

            public const string BeamText03 = "円弧梁";

            public const string BeamText04 = "RC梁";

            #endregion
        }

        /// <summary>
        /// 角形スリーブ
        /// </summary>
        public class SleeveCube
        {
            #region SleeveTypeName
            /// <summary>
            /// スリーブ種類
            /// </summary>
            public class SleeveTypeName
            {
                public const string Text01 = "箱入れ";

                public const string Text02 = "実管(ダクト用)";

                public const string Text03 = "スリーブ";
            }
            #endregion

        }

        public class SleeveCylinder
        {
            #region SleeveTypeName
            /// <summary>
            /// スリーブ種類
            /// </summary>
            public class SleeveTypeName
            {
                public const string Text01 = "ボイド";

                public const string Text02 = "実管";
                public const string Text03 = "ツバ付実管";
                public const string Text04 = "VU管";
                public const string Text05 = "鉄骨スリーブ";
                public const string Text06 = "スリーブ";
            }
            #endregion
        }

        public class Insert
        {
            #region なし

            public const string Name01 = "インサート";
            public const string Name02 = "アンカーボルト";
            public const string Text01 = "上向き";
            public const string Text02 = "下向き";
            public const string Text03 = "手前";
            public const string Text04 = "奥";


            #endregion
        }

        /// <summary>
        /// 軽鉄
        /// </summary>
        public class LightGaugeSteel
        {
            #region ファイル関連名称

            public const string Name01 = "シングルバー";

            public const string Name02 = "ダブルバー";

            public const string Name03 = "チャンネル";

            public const string Name04 = "ランナー";

            public const string Name05 = "スタッド";

            public const string Name06 = "角形スタッド";

            public const string Name07 = "振止め";


            #endregion

            #region ToolTipText
            /// <summary>
            /// 端部の角度を変更ボタンのツールチップ
            /// </summary>
            public const string ToolTipText01 = "端部の角度を変更します。";
            #endregion

            #region ErrorText

            public const string ErrMin0SizeC = "サイズCに0以下の数値は指定できません";

            /// <summary>
            /// For example, a size C of 25 requires a size H of at least 50.
            /// </summary>
            public const string ErrRelationSizeHTo2SizeC = "サイズHとサイズCの関係は、サイズHがサイズCの二倍以上である必要があります";

            public const string ErrRelationSizeCToSizeT = "サイズCとサイズtの関係は、サイズCがサイズt以上である必要があります";
            #endregion
        }

        public class FireCompartment
        {
            public const string Error01 = "２点未満の防火・防煙区画を作成することはできません。";
            public const string Error02 = "高さに1未満の数値は指定できません。";
        }

        public class FireCompartmentParts
        {
            public const string Text01 = "箇所";

            public const string Text02 = "範囲";
        }

    }

    public class ModifyTiltArg
	{
		public string Name;
		public double Value;
	}

	/// <summary>
	/// Holds a bounding box given by Minimum and Maximum, plus the entity it was taken from, which
	/// is either an architecture entity or a machine foundation entity.
	/// </summary>
	public class AutoEnvelopeRangeInfo
	{
		public Point Minimum;
		public Point Maximum;
		public ArchitectureEntity Entity;
		public DbEntity MachineFoundationEntity;

		/// <summary>
		/// Adds the owner's external base point to both corners, so the box moves without changing
		/// its size. It is not idempotent: each call shifts the box again.
		/// </summary>
		public void ToExternalPosition()
		{
			var entity = Entity;
			Point point;
			if (entity != null)
			{
				// When Entity is set but is not external, the method returns here, and
				// MachineFoundationEntity is never consulted.
				if (!entity.IsExternal)
				{
					return;
				}
				Point externalBasePoint = Entity.ExternalBasePoint;
				Minimum += externalBasePoint;
				point = Entity.ExternalBasePoint;
				Maximum += point;
			}
			else
			{
				// The machine foundation entity is used only when Entity is null; if both are
				// null, the box stays unchanged.
				DbEntity machineFoundationEntity = MachineFoundationEntity;
				if (machineFoundationEntity != null)
				{
					if (!machineFoundationEntity.IsExternal)
					{
						return;
					}
					point = MachineFoundationEntity.ExternalBasePoint;
					// Example: Minimum (1,2) and Maximum (5,6) with a base point of (10,0) become
					// (11,2) and (15,6).
					Minimum += point;
					point = MachineFoundationEntity.ExternalBasePoint;
					Maximum += point;
				}
			}
		}
	}
}
