/*
 * Holds one beam-depth band's rule for the largest sleeve hole through a beam: a ratio that
 * divides the beam height, a fixed numeric size, both, or neither. GetSleeveMaxDiameter applies
 * the enabled rules to a beam height, and MaxSleeveDiameterText describes the same choice as
 * display text.
 */
namespace ValleLia.Tools
{
	/// <summary>
	/// 梁貫通スリーブ 孔径 区間パラメータを保持します。
	/// </summary>
	public class BeamPenetrationSleeveSetting
	{
		/// <summary>
		/// 梁の梁成/巾
		/// </summary>
		public double BeamDepthSize = 0.0;

		/// <summary>
		/// 梁の梁成に対する孔径割合の採用 を取得します。
		/// </summary>
		public bool EnabledRatio = false;

		/// <summary>
		/// 梁の梁成に対する孔径割合を取得します。
		/// </summary>
		public double RatioValue = 1;

		/// <summary>
		/// 直値 の採用 を取得します。
		/// </summary>
		public bool EnabledNumeric = false;

		/// <summary>
		/// 孔径の直値を取得します。
		/// </summary>
		public double NumericValue = 0;

		/// <summary>
		/// BeamPenetrationSleeveSetting クラスのインスタンスを初期化します。
		/// </summary>
		public BeamPenetrationSleeveSetting()
		{

		}

		/// <summary>
		/// 最大孔径(αで梁成を割る：l mmまで)言語依存 を取得します。
		/// </summary>
		public string MaxSleeveDiameterText
		{
			get
			{
				string returnText = "0";
                // The text follows the same four cases as GetSleeveMaxDiameter. With neither rule
                // enabled it shows "0", while the calculation then returns the beam height.
                if (EnabledRatio && EnabledNumeric)
                    returnText = "[梁成] ／ " + RatioValue.ToString() + " かつ " + NumericValue.ToString();
                else if (EnabledRatio)
                    returnText = "[梁成] ／ " + RatioValue.ToString();
                else if (EnabledNumeric)
                    returnText = NumericValue.ToString();             
				return returnText;
			}
		}
		/// <summary>
		/// copy
		/// </summary>
		public void Copy(BeamPenetrationSleeveSetting setting)
		{
			BeamDepthSize = setting.BeamDepthSize;
			EnabledRatio = setting.EnabledRatio;
			RatioValue = setting.RatioValue;
			EnabledNumeric = setting.EnabledNumeric;
			NumericValue = setting.NumericValue;
		}

		public double GetSleeveMaxDiameter(double beamHeight)
		{
			// With both rules enabled the smaller result wins: for beamHeight 600, RatioValue 3
			// and NumericValue 150 the result is Min(200, 150) = 150. With neither enabled, the
			// beam height is returned unchanged.
			if (EnabledRatio && EnabledNumeric)
			{
				return System.Math.Min(GetSleeveMaxDiameterFromRatio(beamHeight), GetSleeveMaxDiameterFromNumeric(beamHeight));
			}
			else if (EnabledRatio)
			{
				return GetSleeveMaxDiameterFromRatio(beamHeight);
			}
			else if (EnabledNumeric)
			{
				return GetSleeveMaxDiameterFromNumeric(beamHeight);
			}
			return beamHeight;

		}

		private double GetSleeveMaxDiameterFromRatio(double beamHeight)
		{
			double returnValue = beamHeight;
			if (EnabledRatio)
			{
				double ratio = RatioValue;
				// A ratio of 0 or less is ignored and the beam height is returned, which also
				// avoids dividing by zero.
				if (ratio > 0)
				{
					returnValue = beamHeight / ratio;

				}
			}
			return returnValue;
		}

		private double GetSleeveMaxDiameterFromNumeric(double beamHeight)
		{
			double returnValue = beamHeight;
			if (EnabledNumeric)
			{
				double numeric = NumericValue;
				// A negative numeric value is ignored and the beam height is returned; a value of
				// 0 is accepted and gives 0.
				if (numeric >= 0)
				{
					returnValue = numeric;
				}
			}
			return returnValue;
		}

	}
}
