/*
 * Sizes pipes and ducts and derives related flow quantities: Reynolds numbers, Colebrook friction
 * factors, pressure loss per metre, diameters, velocities, flow or air volumes and rectangular
 * duct sides. Lookup tables come from files under the three folders given to the constructor. The
 * water-property table is loaded eagerly. Roughness-correction tables, pressure-loss coefficient
 * sheets and lifting-height settings are loaded on first use and cached; SetSettings can supply
 * the last two instead of loading them. The inverse solvers call the closed-form helpers in loops
 * capped at 10000 passes, catch any exception and return 0 on failure. When debug mode is on,
 * iteration counts and limit messages are appended to DebugStack.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// 各種計算で使用するテーブル値を取得するクラスです。
	/// </summary>
	public class CalculationTables
	{
		/// <summary>
		/// 絶対的粗度最大
		/// </summary>
		const double MaxAbsoluteRoughness = 3.0;
		/// <summary>
		/// 絶対的粗度最小
		/// </summary>
		const double MinAbsoluteRoughness = 0.03;
		/// <summary>
		/// 空気の動粘性率
		/// </summary>
		public const double AirKineticViscosity = 1.5E-5;
		/// <summary>
		/// 空気密度
		/// </summary>
		public const double AirDensity = 1.2;
		/// <summary>
		/// 管径デフォルトサイズ
		/// </summary>
		public const double DefaultPipeSize = 0.1;
		/// <summary>
		/// ダクト円相当径デフォルトサイズ
		/// </summary>
		public const double DefaultCircleDuctSize = 0.1;

		/// <summary>
		/// The three folder strings are joined to file names by plain concatenation, so each must
		/// already end with a path separator.
		/// </summary>
		string fileFolder;
		string localDataFileFolder;
		string filesFolder;

		/// <summary>
		/// Stays null when Calculation.xml fails to load; GetReynoldsNumberPipe and
		/// GetPressureLossUnitPipe try loading it again in that case.
		/// </summary>
		WaterTable water = null;

		/// <summary>
		/// The absolute roughness values for which correction tables are loaded; these are the only
		/// keys the roughnessDegrees cache can hold.
		/// </summary>
		List<double> roughnessDegreeList = null;
		/// <summary>
		/// Built on the first read of RoughnessDegrees and then kept, even if it is empty.
		/// </summary>
		Dictionary<double, RoughnessDegreeTable> roughnessDegrees = null;
		/// <summary>
		/// Null until first use or SetSettings; get_LiftingHeightLength and
		/// LiftingHeightShapeTypeAllocation share it and both fill it.
		/// </summary>
		LiftingHeightSetting liftingHeightLengths = null;
		/// <summary>
		/// Null until PressureLossCoefficients is first read or SetSettings is called.
		/// </summary>
		PressureLossCoefficientsSetting pressureLossCoefficients = null;

		public CalculationTables(string fileFolder, string localDataFileFolder, string filesFolder)
		{
			this.fileFolder = fileFolder;
			this.localDataFileFolder = localDataFileFolder;
			this.filesFolder = filesFolder;

			// The order of this list is the load order only; the interpolation in
			// GetRoughnessDegreeRevice uses its own ascending array.
			roughnessDegreeList = new List<double>(new double[] { MaxAbsoluteRoughness, 0.9, 0.09, MinAbsoluteRoughness });
			water = new WaterTable();
			// A failed load is not an error here; Water simply returns null until a later pipe
			// calculation reloads it successfully.
			if (!water.Load(fileFolder + "Calculation.xml")) water = null;
		}

		/// <summary>
		/// 粗度係数テーブル
		/// </summary>
		Dictionary<double, RoughnessDegreeTable> RoughnessDegrees
		{
			get
			{
				// The dictionary is created before any load is attempted, so tables that fail are
				// not retried on later reads.
				if (roughnessDegrees == null)
				{
					roughnessDegrees = new Dictionary<double, RoughnessDegreeTable>();
					RoughnessDegreeTable roughnessDegree;
					if (this.roughnessDegreeList != null)
						foreach (double degree in this.roughnessDegreeList)
						{
							roughnessDegree = new RoughnessDegreeTable(degree);
							// Only tables whose Load succeeds are stored, so ContainsKey is the
							// way callers check availability.
							if (roughnessDegree.Load(fileFolder + "Calculation.xml")) roughnessDegrees[degree] = roughnessDegree;
						}
				}
				// GC.KeepAlive keeps this instance reachable until this point; the same call
				// precedes many returns below.
				GC.KeepAlive(this);
				return roughnessDegrees;
			}
		}

		/// <summary>
		/// Writing this public field directly skips the DebugStack clearing done by the DebugMode
		/// setter.
		/// </summary>
		public bool debugMode = false;
		/// <summary>
		/// デバック用モード
		/// </summary>
		public bool DebugMode
		{
			get { return debugMode; }
			set
			{
				// Switching the mode either way discards all messages collected so far.
				DebugStack.Clear();
				debugMode = value;
			}
		}

		StringCollection debugStack = null;
		/// <summary>
		/// デバック用情報格納
		/// </summary>
		public StringCollection DebugStack
		{
			get
			{
				// Created on first access so that callers never receive null.
				if (debugStack == null) debugStack = new StringCollection();
				return debugStack;
			}
		}

		/// <summary>
		/// 水の各種テーブル値
		/// </summary>
		public WaterTable Water { get { return water; } }

		/// <summary>
		/// 圧力損失係数テーブル
		/// </summary>
		public PressureLossCoefficientsSetting PressureLossCoefficients
		{
			get
			{
				// The base file from filesFolder is loaded first and the local file second, each
				// with its own flag. The list's current setting becomes the cache; if that is
				// null, the next read loads both files again.
				if (pressureLossCoefficients == null)
				{
					PressureLossCoefficientsSettingList pressureLossCoefficientss = new PressureLossCoefficientsSettingList();
					pressureLossCoefficientss.Load(filesFolder + "PressureLossCoefficientsSetting.dat", true);
					pressureLossCoefficientss.Load(localDataFileFolder + "PressureLossCoefficientsSetting.dat", false);
					pressureLossCoefficients = pressureLossCoefficientss.CurrentPressureLossCoefficientsSetting;
				}
				GC.KeepAlive(this);
				return pressureLossCoefficients;
			}
		}

		/// <summary>
		/// 規定長さ
		/// </summary>
		public LiftingHeightTable get_LiftingHeightLength(LiftingHeightInterval.PipeKinds kind)
		{
			// Same two-file load as LiftingHeightShapeTypeAllocation. The result is cached for
			// both members.
			if (liftingHeightLengths == null)
			{
				LiftingHeightSettingList liftingHeightLengthss = new LiftingHeightSettingList();
				liftingHeightLengthss.Load(filesFolder + "LiftingHeightSetting.dat", true);
				liftingHeightLengthss.Load(localDataFileFolder + "LiftingHeightSetting.dat", false);
				liftingHeightLengths = liftingHeightLengthss.CurrentLiftingHeightSetting;
			}
			// Returns null when no setting could be loaded or when it has no table for this pipe
			// kind.
			if (liftingHeightLengths != null && liftingHeightLengths.ContainsKey(kind))
			{
				LiftingHeightTable table = liftingHeightLengths[kind];
				GC.KeepAlive(this);
				return table;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 圧力損失係数テーブル
		/// </summary>
		public PressureLossCoefficientTable get_PressureLossCoefficient(string sheetName) { return this[sheetName]; }
		/// <summary>
		/// Same as get_PressureLossCoefficient; both go through the indexer.
		/// </summary>
		public PressureLossCoefficientTable GetPressureLossCoefficient(string sheetName) { return this[sheetName]; }

		public PressureLossCoefficientTable this[string sheetName]
		{
			get
			{
				// A sheet name that is not present yields null instead of a lookup exception.
				if (!PressureLossCoefficients.ContainsKey(sheetName))
				{
					GC.KeepAlive(this);
					return null;
				}
				PressureLossCoefficientTable table = PressureLossCoefficients[sheetName];
				GC.KeepAlive(this);
				return table;
			}
		}

		/// <summary>
		/// Exposes the shape-type allocation of the lifting-height setting, loading the setting
		/// first if needed; null when none could be loaded.
		/// </summary>
		public Dictionary<string,LiftingHeightResult.ResultKinds> LiftingHeightShapeTypeAllocation
		{
			get
			{
				if (liftingHeightLengths == null)
				{
					LiftingHeightSettingList liftingHeightLengthss = new LiftingHeightSettingList();
					liftingHeightLengthss.Load(filesFolder + "LiftingHeightSetting.dat", true);
					liftingHeightLengthss.Load(localDataFileFolder+"LiftingHeightSetting.dat", false);
					liftingHeightLengths = liftingHeightLengthss.CurrentLiftingHeightSetting;
				}
				if (liftingHeightLengths != null)
				{
					Dictionary<string,LiftingHeightResult.ResultKinds> shapeTypeAllocations=liftingHeightLengths.ShapeTypeAllocation;
					GC.KeepAlive(this);
					return shapeTypeAllocations;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		/// <summary>
		/// ダクト円相当径を求める
		/// </summary>
		/// <param name="airVolume">風量</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <returns>ダクト円相当径</returns>
		public double GetCircleDuctSize(double airVolume, double pressureLossUnit,  double roughnessDegree)
		{
			// Zero air volume returns 0 without iterating. Because of the division by 3600, the
			// volume is per hour.
			if (airVolume == 0) return 0;
			// Trial diameter in metres. It starts at 0.1 and is refined as a fixed point of the
			// Darcy–Weisbach relation.
			double circleDuctSize = DefaultCircleDuctSize;
			double velocity = 0;
			int loopCount = 0;
			try
			{
				double nextCircleDuctSize = 0;
				bool check = false;
				double lastCheckCircleDuctSize = 0;
				// Stops when the trial size drops to zero or below, or after 10000 passes; both
				// cases fall through to return 0.
				while (circleDuctSize > 0 && loopCount < 10000)
				{
					double sectionalArea = circleDuctSize * circleDuctSize / 4 * System.Math.PI;
					// Velocity in m/s from m³/h. Example: 3600 m³/h through 0.1 m gives 1 /
					// 0.007854 ≈ 127.3 m/s.
					velocity = sectionalArea == 0 ? 0 : (airVolume / 3600 / sectionalArea);
					double reynoldsNumber = velocity * circleDuctSize / AirKineticViscosity;
					double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, circleDuctSize, reynoldsNumber);
					// The correction table is looked up with the diameter in millimetres.
					double roughnessDegreeRevice = GetRoughnessDegreeRevice(roughnessDegree, velocity, circleDuctSize * 1000);
					// A zero correction would force the new diameter to zero and end the loop, so
					// it is treated as 1.
					if (roughnessDegreeRevice == 0) roughnessDegreeRevice = 1;
					// Solves R = k·λ/D·ρv²/2 for D using the current velocity and friction factor.
					// The next pass recomputes velocity from this D.
					double resultCircleDuctSize = velocity * frictionCoefficient * velocity * AirDensity / 2 / pressureLossUnit * roughnessDegreeRevice;

					double error = resultCircleDuctSize - circleDuctSize;

					// A result is accepted only when it lies above the trial size by less than
					// 0.0001 m; a negative error never ends the search here.
					if (error > 0 && error < 0.0001)
					{
						if (this.debugMode) this.DebugStack.Add("GetCircleDuctSize::LoopCount=" + loopCount);
						return resultCircleDuctSize;
					}

					// Once the error grows in magnitude compared with the previous pass, the flag
					// stays set for all later passes.
					if (loopCount != 0 && System.Math.Abs(error) > System.Math.Abs(lastCheckCircleDuctSize)) check = true;
					lastCheckCircleDuctSize = error;

					// After divergence has been seen, the next positive error is accepted even
					// though it is larger than 0.0001.
					if (check && error > 0)
					{
						if (this.debugMode) this.DebugStack.Add("0.0001以内の近似値が取れなかったので" + error + "の差ですが採用しました。");
						return resultCircleDuctSize;
					}

					// Moves only a third of the way toward the computed size, which damps
					// oscillation between passes.
					nextCircleDuctSize = error / 3 + circleDuctSize;
					circleDuctSize = nextCircleDuctSize;

					loopCount++;
				}
			}
			catch { }
			// Any exception thrown inside the loop lands here too, also returning 0.
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetCircleDuctSizeでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// ダクト相当径A
		/// </summary>
		/// <param name="w">横</param>
		/// <param name="h">高</param>
		/// <returns></returns>
		public static double GetCircleDuctSize(double w, double h)
		{
			// Equivalent diameter 1.3·(wh)^0.625/(w+h)^0.25, in the same unit as w and h. Example:
			// w = h = 1 gives 1.3·0.25^0.125 ≈ 1.093. Non-positive sides give 0.
			if (w > 0 && h > 0)
				return System.Math.Pow(System.Math.Pow(w * h, 5) / (System.Math.Pow(w + h, 2)), 0.125) * 1.3;
			return 0;
		}

		/// <summary>
		/// レイノルズ数
		/// </summary>
		/// <param name="Velocity">流速</param>
		/// <param name="diameter">管径</param>
		/// <param name="temperature">温度</param>
		/// <returns>レイノルズ数</returns>
		public double GetReynoldsNumberPipe(double Velocity, double diameter, double temperature)
		{
			// Retries loading the water table. If loading fails, the field goes back to null and
			// the Reynolds number is 0.
			if (water == null)
			{
				water = new WaterTable();
				if (!water.Load(fileFolder + "Calculation.xml"))
				{
					water = null;
					return 0;
				}
			}
			double kinematicViscosity;
			double kinematicViscosity2 = 0;
			// Reads column 2 of the water table at this temperature, with row interpolation, and
			// scales it by 1.0E-6. A failed lookup returns 0.
			if (water.GetValueWithRowRate(temperature, 2, ref kinematicViscosity2))
				kinematicViscosity = kinematicViscosity2 * 1.0E-6;
			else
			{ GC.KeepAlive(this); return 0; }
			if (kinematicViscosity == 0) { GC.KeepAlive(this); return 0; }
			return Velocity * diameter / kinematicViscosity;
		}

		/// <summary>
		/// レイノルズ数
		/// </summary>
		/// <param name="Velocity">流速</param>
		/// <param name="diameter">管径</param>
		/// <returns>レイノルズ数</returns>
		public double GetReynoldsNumberDuct(double Velocity, double diameter)
		{
			// Uses the fixed air viscosity. Example: 10 m/s in a 0.5 m duct gives 10·0.5/1.5E-5 ≈
			// 333,333.
			return Velocity * diameter /  AirKineticViscosity;
		}


		/// <summary>
		/// 摩擦係数
		/// </summary>
		/// <param name="roughnessDegree"></param>
		/// <param name="diameter"></param>
		/// <param name="reynoldsNumber"></param>
		/// <returns></returns>
		public double GetFrictionCoefficient(double roughnessDegree, double diameter, double reynoldsNumber)
		{
			// Thin wrapper; every friction factor in this class comes from the Colebrook routine.
			return GetFrictionCoefficientColebrook(roughnessDegree, diameter, reynoldsNumber);
		}

		/// <summary>
		/// コールブルック式による摩擦係数の推定
		/// </summary>
		/// <param name="roughnessDegree">絶対粗度</param>
		/// <param name="diameter">管径</param>
		/// <param name="reynoldsNumber">レイノルズ数</param>
		/// <returns>摩擦係数</returns>
		public double GetFrictionCoefficientColebrook(double roughnessDegree, double diameter, double reynoldsNumber)
		{
			// Zero diameter or zero Reynolds number gives 0. Below 2000 the laminar value 64/Re is
			// used, so Re = 1000 gives 0.064. Exactly 2000 takes the turbulent branch.
			if (!(diameter == 0 || reynoldsNumber == 0))
				if (reynoldsNumber < 2000)
					return 64 / reynoldsNumber;
				else
				{
					int i;
					double fake;
					// Relative roughness ε/D, with the roughness scaled by 0.001 against a
					// diameter in metres.
					double esD = roughnessDegree * 0.001 / diameter;
					// Starting guess from the explicit Moody approximation λ ≈ 0.0055·(1 +
					// (20000·ε/D + 10⁶/Re)^(1/3)). Here roughness·20/diameter equals 20000 times
					// esD.
					double eDeed = roughnessDegree * 20 / diameter + 1.0E+6 / reynoldsNumber;
					double right = (System.Math.Pow(eDeed, 1d / 3d) + 1) * 0.0055;

					// Exactly five fixed-point passes of the Colebrook equation 1/√λ =
					// −2·log10(ε/3.7D + 2.51/(Re·√λ)), with no convergence test.
					for (i = 5; i != 0; i--)
					{
						fake = esD / 3.7 + 2.51 / (System.Math.Pow(right, 0.5) * reynoldsNumber);
						right = 1 / (System.Math.Pow(System.Math.Log10(fake) * -2, 2));
					}
					GC.KeepAlive(this);
					return right;
				}
			return 0;
		}

		/// <summary>
		/// 圧力損失係数
		/// </summary>
		/// <param name="frictionCoefficient"></param>
		/// <param name="diameter"></param>
		/// <param name="velocity"></param>
		/// <param name="temperature"></param>
		/// <returns></returns>
		public double GetPressureLossUnitPipe(double frictionCoefficient, double diameter, double velocity, double temperature)
		{
			// Zero diameter returns 0 before any table access.
			if (diameter == 0) return 0;

			if (water == null)
			{
				water = new WaterTable();
				if (!water.Load(fileFolder + "Calculation.xml"))
				{
					water = null;
					return 0;
				}
			}

			double density;
			double density2 = 0;
			// Column 0 of the water table is used as density. A failed lookup sets density to 0,
			// which makes the returned loss 0.
			if (water.GetValueWithRowRate(temperature, 0, ref density2))
				density = density2;
			else
				density = 0;
			GC.KeepAlive(this);
			// Darcy–Weisbach loss per metre: λ/D·ρv²/2.
			return frictionCoefficient / diameter * velocity * velocity / 2 * density;
		}


		/// <summary>
		/// Air form of Darcy–Weisbach, multiplied by the roughness correction looked up with the
		/// diameter in millimetres.
		/// </summary>
		public double GetPressureLossUnitDuct(double frictionCoefficient, double diameter, double velocity, double roughnessDegree)
		{
			if (diameter == 0) return 0;
			return GetRoughnessDegreeRevice(roughnessDegree, velocity, diameter * 1000) * (frictionCoefficient / diameter * velocity * velocity / 2 * AirDensity);
		}

		/// <summary>
		/// Hazen–Williams form. The first argument is used as the C coefficient. Flow is divided by
		/// 1000 and 60, as for L/min to m³/s, and the result is multiplied by 1000. The exponents
		/// are 1.85 on C and flow, and 4.87 on diameter.
		/// </summary>
		public double GetPressureLossUnitPipeHW(double frictionCoefficient,double diameter,double flowVolume)
		{
			double c = System.Math.Pow(frictionCoefficient,-1.85)*104.598;
			double tmp = System.Math.Pow(diameter,-4.87) * c;
			double result=System.Math.Pow(flowVolume/1000/60,1.85) *  tmp * 1000;
			GC.KeepAlive(this);
			return result;
		}


		// 管圧力損失
		public double GetPressureLossUnitPipe2(double diameter, double velocity, double roughnessDegree, double temperature)
		{
			// Chains Reynolds number, Colebrook friction and Darcy–Weisbach for water. Each step
			// yields 0 when its inputs or the table are missing.
			double reynoldsNumber = GetReynoldsNumberPipe(velocity, diameter, temperature);
			double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, diameter, reynoldsNumber);
			return GetPressureLossUnitPipe(frictionCoefficient, diameter, velocity, temperature);
		}

		public double GetPressureLossUnitDuct2(double diameter, double velocity, double roughnessDegree)
		{
			// Same Reynolds number as GetReynoldsNumberDuct, computed inline.
			double reynoldsNumber = diameter * velocity / AirKineticViscosity;
			double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, diameter, reynoldsNumber);
			// The zero-diameter guard is applied only here; the friction call above already
			// returns 0 in that case.
			return diameter==0?0:GetRoughnessDegreeRevice(roughnessDegree, velocity, diameter * 1000) * (frictionCoefficient / diameter * velocity * velocity / 2 * AirDensity);
		}


		/// <summary>
		/// ダクト円相当径をダクト流速から算定
		/// </summary>
		/// <param name="airVolume">風量</param>
		/// <param name="velocity">ダクト流速</param>
		/// <returns>ダクト円相当径</returns>
		public double GetCircleDuctSizeByVelocity(double airVolume, double velocity)
		{
			if (velocity == 0) return 0;
			// Cross-section in m² from m³/h and m/s. Non-positive areas return 0.
			double s = airVolume / (velocity * 3600);
			if (s <= 0) return 0;
			// Diameter returned in millimetres. Example: 3600 m³/h at 10 m/s gives 0.1 m² and
			// √(0.1·4/π) ≈ 0.357 m, so about 357 mm.
			double result = (System.Math.Sqrt(s / System.Math.PI * 4)) * 1000;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 管を流量から逆算
		/// </summary>
		/// <param name="flowVolume">流量 (L/min)</param>
		/// <param name="velocity">流速(m/s)</param>
		/// <returns>管径(m)</returns>
		public double GetPipeSize(double flowVolume, double velocity)
		{
			if (velocity > 0 && flowVolume > 0)
			{
				// Example: 60 L/min at 1 m/s gives √(60/47124) ≈ 0.0357 m. Non-positive inputs
				// return 0.
				double result = System.Math.Sqrt(flowVolume / (velocity * System.Math.PI / 4 * 60 * 1000));
				GC.KeepAlive(this);
				return result;
			}
			return 0;
		}

		/// <summary>
		/// 管径を求める
		/// </summary>
		/// <param name="flowVolume">流量</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <param name="temperature">温度</param>
		/// <returns>管径</returns>
		public double GetPipeSize(double flowVolume, double pressureLossUnit, double roughnessDegree, double temperature)
		{
			// Same damped fixed-point scheme as the duct solver, without the divergence check and
			// without a roughness correction. Zero flow returns 0 at once.
			if (flowVolume == 0) return 0;
			double pipeSize = DefaultPipeSize;
			double velocity;
			int loopCount = 0;
			try
			{
				while (pipeSize > 0 && loopCount < 10000)
				{
					double sectionalArea = pipeSize * pipeSize / 4 * System.Math.PI;
					// Velocity in m/s, converting L/min to m³/s by dividing by 1000 and 60.
					velocity = sectionalArea == 0 ? 0 : (flowVolume * 0.001 / 60 / sectionalArea);
					double reynoldsNumber = GetReynoldsNumberPipe(velocity, pipeSize, temperature);
					double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, pipeSize, reynoldsNumber);
					double density;
					double density2 = 0;
					// Density comes from column 0, as in GetPressureLossUnitPipe; if the lookup
					// fails, the density is 0.
					if (water.GetValueWithRowRate(temperature, 0, ref density2))
						density = density2;
					else
						density = 0;
					double resultPipeSize = velocity * frictionCoefficient * velocity * density / 2 / pressureLossUnit;
					double error = resultPipeSize - pipeSize;

					// As in GetCircleDuctSize, only a small positive error ends the search;
					// otherwise the trial moves a third of the error.
					if (error > 0 && error < 0.0001)
					{
						if (this.debugMode) this.DebugStack.Add("GetPipeSize::LoopCount=" + loopCount);
						return resultPipeSize;
					}
					double nextPipeSize = error / 3 + pipeSize;
					pipeSize = nextPipeSize;

					loopCount++;
				}
			}
			catch { }
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetPipeSizeでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		public double GetPipeSizeHW(double flowVolume,double pressureLossUnit,double c)
		{
			if(flowVolume<=0) return 0;
			// Inverts GetPressureLossUnitPipeHW. The exponent −0.2053388… is −1/4.87, which undoes
			// the diameter power used there.
			double tmp = System.Math.Pow(c, -1.85)*104.598;
			double result = System.Math.Pow(pressureLossUnit / 1000 / 
				(System.Math.Pow(flowVolume / 1000 / 60, 1.85) * tmp),-0.2053388090349076);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 管径から流速を求める
		/// </summary>
		/// <param name="airVolume">風量（m3/h）</param>
		/// <param name="pipeSize">管径(mm)</param>
		/// <returns>流速(m/s)</returns>
		public static double GetPipeVelocity(double airVolume, double pipeSize)
		{
			// Scales the volume by 0.001/60, the same way GetPipeSize does. A zero size returns 0
			// rather than dividing by zero.
			double sectionalArea = pipeSize * pipeSize / 4 * System.Math.PI;
			return sectionalArea == 0 ? 0 : (airVolume * 0.001 / 60 / sectionalArea);
		}

		/// <summary>
		/// ダクト円相当径から流速を求める
		/// </summary>
		/// <param name="airVolume">風量（m3/h）</param>
		/// <param name="w">ダクト幅(mm)</param>
		/// <param name="h">ダクト高(mm)</param>
		/// <returns>ダクト流速(m/s)</returns>
		public static double GetDuctVelocity(double airVolume, double w,double h)
		{
			double area = w * h;
			// Rectangle area w·h is used directly; with the volume per hour, sides in metres give
			// m/s. Zero area returns 0.
			return area == 0 ? 0 : (airVolume / 3600 / area);
		}
		/// <summary>
		/// ダクト円相当径から流速を求める
		/// </summary>
		/// <param name="airVolume">風量（m3/h）</param>
		/// <param name="circleDuctSize">ダクト円相当径(mm)</param>
		/// <returns>ダクト流速(m/s)</returns>
		public static double GetDuctVelocity(double airVolume, double circleDuctSize)
		{
			// Circular area from the diameter; a zero diameter returns 0.
			double sectionalArea = circleDuctSize * circleDuctSize / 4 * System.Math.PI;
			return sectionalArea == 0 ? 0 : (airVolume / 3600 / sectionalArea);

		}

		/// <summary>
		/// ダクト円相当径から流速を求める
		/// </summary>
		/// <param name="airVolume">風量（m3/h）</param>
		/// <param name="area">断面積(m2)</param>
		/// <returns>ダクト流速(m/s)</returns>
		public static double GetDuctVelocityFromArea(double airVolume, double area)
		{
			if (area == 0) return 0;
			return airVolume / 3600 / area;
		}

		/// <summary>
		/// 矩形サイズを求める
		/// </summary>
		/// <param name="circleDuctSize">円相当径</param>
		/// <param name="aspectRatio">アスペクト比</param>
		/// <param name="rounding">丸めるか</param>
		/// <param name="w">W</param>
		/// <param name="h">H</param>
		/// <returns></returns>
		public static bool GetRectDuctSize(double circleDuctSize, double aspectRatio, bool rounding, ref double w, ref double h)
		{
			if (aspectRatio == 0) return false;

			// Inverts the 1.3·(wh)^0.625/(w+h)^0.25 formula with h = w/aspectRatio. This gives w =
			// D/1.3·aspect^0.625·(1+1/aspect)^0.25.
			double a = System.Math.Pow(1 / aspectRatio + 1, 2) * System.Math.Pow(aspectRatio, 5);
			// Multiplied by 1000, so a diameter in metres yields sides in millimetres. Example: D
			// = 0.5 and aspect 2 give w ≈ 656 mm and h ≈ 328 mm. With rounding these become 700
			// and 350.
			double b = System.Math.Pow(System.Math.Pow(circleDuctSize / 1.3, 8) * a, 0.125) * 1000;
			w = b;
			h = b / aspectRatio;
			if (rounding)
			{
				// Rounding always goes up to the next multiple of 50 mm, so the duct never
				// shrinks.
				w = System.Math.Ceiling(w / 50) * 50;
				h = System.Math.Ceiling(h / 50) * 50;
			}
			return true;
		}

		/// <summary>
		/// 指定した幅になるようにHを調整
		/// </summary>
		/// <param name="circleDuctSize">円相当径</param>
		/// <param name="w">幅</param>
		/// <param name="rounding">丸めるか</param>
		/// <param name="roundPitch">丸めピッチ</param>
		/// <param name="h">高さ</param>
		/// <returns></returns>
		public static bool GetRectDuctSizeWithWidth(double circleDuctSize, double w, bool rounding, double roundPitch, ref double h)
		{
			if (w <= 0) return false;
			// A non-positive pitch falls back to 50 mm; the pitch and the width are then converted
			// to metres.
			if (roundPitch <= 0) roundPitch = 50;
			roundPitch = roundPitch * 0.001;
			w = w / 1000;
			// Starting height in metres gives the same area as the circle, πD²/4 divided by the
			// width. With rounding it is first cut down to the pitch.
			h = circleDuctSize * System.Math.PI * circleDuctSize / (w * 4);
			if (rounding) h = System.Math.Floor(h / roundPitch) * roundPitch;
			double ww = w * 1000;
			// Raises h in steps until the rectangle's equivalent diameter reaches the target.
			// Steps are one pitch with rounding, otherwise 1 mm.
			if(GetCircleDuctSize(ww,h*1000)*0.001<circleDuctSize)
			{
				do
				{
					if (rounding) h += roundPitch;
					else h += 0.001;
				} while (GetCircleDuctSize(ww, h * 1000) * 0.001 < circleDuctSize);
			}
			// Height is returned in millimetres. The width parameter is not passed by ref, so the
			// caller's value is unchanged.
			h = h * 1000;
			return true;
		}

		/// <summary>
		/// 指定した幅になるようにHを調整(丸めは50mm)
		/// </summary>
		/// <param name="circleDuctSize">円相当径</param>
		/// <param name="w">幅</param>
		/// <param name="rounding">丸めるか</param>
		/// <param name="h">高さ</param>
		/// <returns></returns>
		public static bool GetRectDuctSizeWithWidth(double circleDuctSize, double w, bool rounding, ref double h)
		{
			// Fixes the rounding pitch at 50 mm.
			return GetRectDuctSizeWithWidth(circleDuctSize, w, rounding, 50, ref h);
		}


		/// <summary>
		/// ダクト円相当径から必要風量を求める
		/// </summary>
		/// <param name="circleDuctSize">ダクト円相当径</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <returns>風量</returns>
		public double GetAirVolumeBySize(double circleDuctSize, double pressureLossUnit, double roughnessDegree)
		{
			// Searches velocity from 6 m/s with an initial step of 3 m/s until the duct loss at
			// this diameter matches the target.
			double velocity = 6;
			double increase = 3;
			int loopCount = 0;
			double resultPressureLossUnit;
			double error;
			double nextAirVelocity = 0;
			double lastError=0;

			try
			{

				while (velocity>0 && loopCount < 10000)
				{
					resultPressureLossUnit = GetPressureLossUnitDuct2(circleDuctSize, velocity, roughnessDegree);
					// Stops on a near match or when the step falls below 0.01; velocity keeps its
					// last trial value.
					if (Calc.IsNearValue(pressureLossUnit, resultPressureLossUnit) || increase < 0.01) break;
					error = resultPressureLossUnit - pressureLossUnit;
					// A sign change in the error means the target was crossed, so the step shrinks
					// to 30%. When the loss is too high and the step would reach zero or below, it
					// is halved instead.
					if (error * lastError < 0) increase = increase * 0.3;
					else if (error > 0 && velocity<=increase) increase = increase * 0.5;
					lastError = error;
					// Too much loss lowers the velocity and too little raises it.
					nextAirVelocity = velocity + (error >= 0 ? -increase : increase);
					velocity = nextAirVelocity;
					loopCount++;
				}
				if (this.debugMode) this.DebugStack.Add("GetAirVolumeBySize::LoopCount=" + loopCount);
				// Volume in m³/h from a diameter in metres and the found velocity.
				return (circleDuctSize * System.Math.PI) * circleDuctSize / 4 * velocity * 3600;
			}
			catch { }
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetAirVolumeBySizeでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// ダクト流速から必要風量を求める
		/// </summary>
		/// <param name="velocity">流速</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <returns>風量</returns>
		public double GetAirVolumeByVelocity(double velocity, double pressureLossUnit, double roughnessDegree)
		{
			// Here airVolume holds the trial duct diameter passed to GetPressureLossUnitDuct2. It
			// starts at 100 with a step of 20.
			double airVolume = 100;
			double increase = 20;
			int loopCount = 0;
			double resultPressureLossUnit;
			double error;
			double nextAirVelocity = 0;
			double lastError = 0;

			try
			{

				while (velocity>0 && loopCount < 10000)
				{
					resultPressureLossUnit = GetPressureLossUnitDuct2(airVolume, velocity, roughnessDegree);
					// Uses a tighter tolerance and a smaller step limit than GetAirVolumeBySize.
					if (Calc.IsNearValue(pressureLossUnit, resultPressureLossUnit, 0.0001) || increase < 0.0001) break;

					error = resultPressureLossUnit - pressureLossUnit;
					if (error * lastError < 0) increase = increase * 0.3;
					else if (error < 0 && airVolume <= increase) increase = increase * 0.5;

					lastError = error;
					// Too much loss enlarges the trial diameter and too little shrinks it. When
					// the loss is too low and the step would reach zero or below, the step is
					// halved.
					nextAirVelocity = airVolume + (error >= 0 ? increase : -increase);
					airVolume = nextAirVelocity;
					loopCount++;
				}
				if (this.debugMode) this.DebugStack.Add("GetAirVolumeByVelocity::LoopCount=" + loopCount);
				// Volume from the found diameter and the given velocity, as in GetAirVolume.
				return airVolume * System.Math.PI * airVolume / 4 * velocity * 3600;
			}
			catch { }
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetAirVolumeByVelocityでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// 粗度係数を絶対的粗度と流速、管径から補正計算
		/// </summary>
		/// <param name="roughnessDegree">絶対的粗度</param>
		/// <param name="velocity">流速</param>
		/// <param name="diameter">管径</param>
		/// <returns>粗度係数</returns>
		public double GetRoughnessDegreeRevice(double roughnessDegree, double velocity, double diameter)
		{
			try
			{


				double result;
				// A roughness close to 0.18 returns a factor of 1 without any table lookup.
				if (Calc.IsNearValue(roughnessDegree, 0.18))
				{
					GC.KeepAlive(this);
					return 1.0;
				}
				// Clamps roughness into 0.03–3.0, so values outside the tables use the nearest end
				// table.
				if (roughnessDegree < CalculationTables.MinAbsoluteRoughness)
					roughnessDegree = CalculationTables.MinAbsoluteRoughness;
				else if (roughnessDegree > CalculationTables.MaxAbsoluteRoughness)
					roughnessDegree = CalculationTables.MaxAbsoluteRoughness;

				// An exact match with a loaded table is read with velocity and diameter
				// interpolation; if the read fails, the factor is 1.
				if (RoughnessDegrees.ContainsKey(roughnessDegree))
				{
					RoughnessDegreeTable tmpRoughnessDegree = RoughnessDegrees[roughnessDegree];
					double result2 = 0;
					if(tmpRoughnessDegree.GetValueWithRate(velocity, diameter, ref result2))
						result= result2;
					else result= 1;
					GC.KeepAlive(this);
					return result;
				}

				int upperIndex = 0;
				int lowerIndex = 0;
				double rate = 0;
				// Ascending bracket points. 1.5 has no loaded table, so the code uses a fixed 1.0
				// wherever index 3 is selected.
				double[] roughnessDegrees = { 
				CalculationTables.MinAbsoluteRoughness,/*0.03*/
				0.09,
				0.9,
				1.5,
				CalculationTables.MaxAbsoluteRoughness/*3*/};

				List<double> roughnessDegreesList = new List<double>(roughnessDegrees);
				// The entry at upperIndex feeds lowerResult and the entry at lowerIndex feeds
				// upperResult. They are blended as lowerResult + (upperResult − lowerResult)·rate.
				if (XmlTable.GetListValueRetio(roughnessDegreesList, roughnessDegree, ref upperIndex, ref lowerIndex, ref rate))
				{
					double lowerResult;
					if (upperIndex == 3)
						lowerResult= 1.0;
					else
					{
						// If this table failed to load, the dictionary indexer throws. The catch
						// below then makes the factor 1.
						RoughnessDegreeTable lowerTmpRoughnessDegree = RoughnessDegrees[roughnessDegreesList[upperIndex]];
						double tmpResult=0;
						if(lowerTmpRoughnessDegree.GetValueWithRate(velocity, diameter, ref tmpResult))
							lowerResult= tmpResult;
						else
							lowerResult=1;
					}

					double upperResult;
					if (lowerIndex == 3)
						upperResult= 1.0;
					else
					{
						RoughnessDegreeTable upperTmpRoughnessDegree = RoughnessDegrees[roughnessDegreesList[lowerIndex]];
						double tmpResult=0;
						if(upperTmpRoughnessDegree.GetValueWithRate(velocity, diameter, ref tmpResult))
							upperResult= tmpResult;
						else
							upperResult=1;

					}
					result = (upperResult - lowerResult) * rate + lowerResult;
					GC.KeepAlive(this);
					return result;
				}
			}
			catch { }
			GC.KeepAlive(this);
			// Reached when no bracket is found or an exception occurs; the neutral factor 1 leaves
			// losses uncorrected.
			return 1;
		}


		/// <summary>
		/// ダクト円相当径サイズと流速から風量を求める
		/// </summary>
		/// <param name="circleDuctSize">ダクト円相当径サイズmm</param>
		/// <param name="velocity">流速m/s</param>
		/// <returns>風量m3/h</returns>
		public double GetAirVolume(double circleDuctSize, double velocity)
		{
			// Diameter in metres gives m³/h. Example: 0.5 m at 5 m/s gives 0.19635·5·3600 ≈ 3534
			// m³/h.
			return circleDuctSize * circleDuctSize / 4 * System.Math.PI * velocity * 3600;
		}

		/// <summary>
		/// 管径と圧力損失量から流量を求める
		/// </summary>
		/// <param name="pipeSize">管径</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <param name="temperature">温度</param>
		/// <returns>流量（L/min）</returns>
		public double GetFlowVolumeBySize(double pipeSize, double pressureLossUnit, double roughnessDegree, double temperature)
		{
			// Same velocity search as GetAirVolumeBySize, but for a water pipe at the given
			// temperature.
			double velocity = 6;
			double increase = 3;
			int loopCount = 0;
			double resultPressureLossUnit;
			double error;
			double nextAirVelocity = 0;
			double lastError = 0;

			try
			{
				while (velocity>0 && loopCount < 10000)
				{
					double retynoldsNumber = GetReynoldsNumberPipe(velocity, pipeSize, temperature);
					double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, pipeSize, retynoldsNumber);
					resultPressureLossUnit = GetPressureLossUnitPipe(frictionCoefficient, pipeSize, velocity, temperature);
					if (Calc.IsNearValue(pressureLossUnit, resultPressureLossUnit) || increase < 0.01) break;
					error = resultPressureLossUnit - pressureLossUnit;
					if (error * lastError < 0) increase = increase * 0.3;
					else if (error > 0 && velocity<=increase) increase = increase * 0.5;
					lastError = error;
					nextAirVelocity = velocity + (error >= 0 ? -increase : increase);
					velocity = nextAirVelocity;
					loopCount++;
				}
				if (this.debugMode) this.DebugStack.Add("GetFlowVolumeBySize::LoopCount=" + loopCount);
				// Flow in L/min from the pipe area and the found velocity.
				double result= pipeSize * pipeSize / 4 * System.Math.PI * velocity * 60 * 1000;
				GC.KeepAlive(this);
				return result;
			}
			catch { }
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetFlowVolumeBySizeでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// 流速から流量を求める
		/// </summary>
		/// <param name="velocity">流速</param>
		/// <param name="pressureLossUnit">圧力損失量</param>
		/// <param name="roughnessDegree">粗度係数</param>
		/// <param name="temperature">温度</param>
		/// <returns>流量（L/min）</returns>
		public double GetFlowVolumeByVelocity(double velocity, double pressureLossUnit, double roughnessDegree, double temperature)
		{
			// As in GetAirVolumeByVelocity, airVolume holds the trial pipe diameter searched at
			// the fixed velocity.
			double airVolume = 100;
			double increase = 20;
			int loopCount = 0;
			double resultPressureLossUnit;
			double error;
			double nextAirVelocity = 0;
			double lastError = 0;

			try
			{

				while (velocity>0 && loopCount < 10000)
				{
					double retynoldsNumber = GetReynoldsNumberPipe(velocity, airVolume, temperature);
					double frictionCoefficient = GetFrictionCoefficientColebrook(roughnessDegree, airVolume, retynoldsNumber);
					resultPressureLossUnit = GetPressureLossUnitPipe(frictionCoefficient, airVolume, velocity, temperature);
					if (Calc.IsNearValue(pressureLossUnit, resultPressureLossUnit, 0.0001) || increase < 0.0001) break;

					error = resultPressureLossUnit - pressureLossUnit;
					if (error * lastError < 0) increase = increase * 0.3;
					else if (error < 0 && airVolume <= increase) increase = increase * 0.5;

					lastError = error;
					nextAirVelocity = airVolume + (error >= 0 ? increase : -increase);
					airVolume = nextAirVelocity;
					loopCount++;
				}
				if (this.debugMode) this.DebugStack.Add("GetAirVolumeByVelocity::LoopCount=" + loopCount);
				// Flow in L/min from the found diameter.
				double result= airVolume * airVolume / 4 * System.Math.PI * velocity * 60 * 1000;
				GC.KeepAlive(this);
				return result;
			}
			catch { }
			if (this.debugMode && loopCount == 10000) this.DebugStack.Add("GetFlowVolumeByVelocityでループの上限に到達。");
			GC.KeepAlive(this);
			return 0;
		}

		/// <summary>
		/// 管径と流速から流量を求める
		/// </summary>
		/// <param name="diameter">管径サイズ(m)</param>
		/// <param name="velocity">流速(m/s)</param>
		/// <returns>流量(L/min)</returns>
		public double GetFlowVolume(double diameter, double velocity)
		{
			// Example: 0.05 m at 1 m/s gives 0.0019635·60000 ≈ 117.8 L/min.
			return diameter * diameter / 4 * System.Math.PI * velocity * 60 * 1000;
		}

		/// <summary>
		/// 各種長さを取得
		/// </summary>
		/// <param name="pipeType">管種</param>
		/// <param name="size">管径</param>
		/// <param name="jointType">継ぎ手種</param>
		/// <returns>長さ(m)</returns>
		public double GetJointLength(LiftingHeightInterval.PipeKinds pipeType, double size, LiftingHeightResult.ResultKinds jointType)
		{
			// Returns 0 when no lifting-height table exists for this pipe kind.
			LiftingHeightTable table = this.get_LiftingHeightLength(pipeType);
			if (table == null) return 0;
			double result=table.GetLength(size, jointType);
			GC.KeepAlive(this);
			return result;
		}

		public void SetSettings(PressureLossCoefficientsSetting pressureLossCoefficients)
		{
			// Replaces the cached coefficients, so the files are not read while this value is
			// non-null. Passing null makes the next read load the files again.
			this.pressureLossCoefficients = pressureLossCoefficients;
		}
		public void SetSettings(LiftingHeightSetting liftingHeightLengths)
		{
			// Replaces the cached lifting-height setting used by get_LiftingHeightLength and
			// LiftingHeightShapeTypeAllocation. Null causes a reload on next use.
			this.liftingHeightLengths = liftingHeightLengths;
		}
	}
}
