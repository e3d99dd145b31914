/*
 * Holds one row of a static pressure calculation: a type, name, size, velocity and length, plus a
 * base coefficient and base loss per unit, with optional user overrides for loss, coefficient,
 * length and name. The public getters return an override when its flag is set, and they report 0
 * for velocity, coefficient and loss while the size is unfixed. GetDynamicPressure, GetPressure
 * and GetDuctPressure are built on those getters. The Overwrite methods set a flag only when the
 * new rounded value differs from the base, and KeepUserInput replays an older result's overrides
 * onto a freshly computed one. Load and Save move all 26 fields through a SettingsProvider, under
 * keys that share one prefix.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧計算のための結果情報です。
    /// </summary>
    public class StaticPressureResult
    {
        /// <summary>
        /// Decides which value IsSameType compares: a Duct row compares loss per unit, and every
        /// other type compares the coefficient.
        /// </summary>
        private StaticPressureResult.ResultTypes resultType;
        private string objectName;
        /// <summary>
        /// Base values as last set. They are kept apart from the overwrite values below so that the
        /// Default getters and the Clear methods can return to them.
        /// </summary>
        private double coefficient;
        private double pressureLossUnit;
        /// <summary>
        /// When true, Velocity, Coefficient and PressureLossUnit read as 0, so every computed
        /// pressure is 0. Equals and IsSameType also skip the size comparison.
        /// </summary>
        private bool unfixedSize;
        private double w;
        private double h;
        private double d;
        private string sizeFormattedText;
        private bool withBracketsSizeTextOnExcel;
        private double velocity;
        private double length;
        private string remark;
        /// <summary>
        /// Each overwrite value pairs with a flag. The getters use the value only while the flag is
        /// true, but the value is stored even when the flag ends up false.
        /// </summary>
        private bool isOverwritedPressureLossUnit;
        private double overwritePressureLossUnit;
        private bool isOverwritedCoefficient;
        private double overwriteCoefficient;
        private bool isOverwritedLength;
        private double overwriteLength;
        private bool isOverwritedName;
        private string overwriteName;
        private bool hide;
        /// <summary>
        /// Set to true by the AirVolume setter, so an assigned 0 can be told apart from a value
        /// that was never assigned. Load and Copy restore it directly.
        /// </summary>
        private bool isSetAirVolume;
        private double airVolume;
        /// <summary>
        /// Equals compares these points with Point.IsNear rather than exact equality. Load starts
        /// each one from Point.Empty.
        /// </summary>
        private Point rubberS;
        private Point rubberE;

        public StaticPressureResult()
        {
        }

        /// <summary>
        /// 結果情報の種類を取得または設定します。
        /// </summary>
        public StaticPressureResult.ResultTypes ResultType
        {
            get { return resultType; }
            set { resultType = value; }
        }

        /// <summary>
        /// 静圧計算の係数を取得または設定します。
        /// </summary>
        public double Coefficient
        {
            get
            {
                // The unfixed-size check runs first, so an overwritten coefficient is also
                // reported as 0 while the size is unfixed.
                if (this.unfixedSize) return 0;
                return this.isOverwritedCoefficient ? this.overwriteCoefficient : this.coefficient;
            }
            set
            {
                // Only the base is written, after passing through Calc.Round(value, 2). An active
                // overwrite still wins in the getter.
                this.coefficient = Calc.Round(value, 2);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 圧力損失を取得または設定します。
        /// </summary>
        public double PressureLossUnit
        {
            get
            {
                // Same order as Coefficient: unfixed size gives 0 before the overwrite flag is
                // consulted.
                if (this.unfixedSize) return 0;
                return this.isOverwritedPressureLossUnit ? this.overwritePressureLossUnit : this.pressureLossUnit;
            }
            set
            {
                // Setting the base does not clear an overwrite. Even if the new base equals the
                // overwrite value, the flag stays true until ClearOverwritePressureLossUnit or
                // another OverwritePressureLossUnit call.
                this.pressureLossUnit = Calc.Round(value, 2);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 対象オブジェクト名を取得または設定します。
        /// </summary>
        public string ObjectName
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }

        /// <summary>
        /// 画面表示するための対象オブジェクト名を取得します。
        /// </summary>
        public string DisplayName
        {
            // Falls back to ObjectName unless OverwriteName stored a different name. ObjectName
            // itself is never changed by an overwrite.
            get { return this.isOverwritedName ? this.overwriteName : this.objectName; }
        }

        /// <summary>
        /// 流速を取得または設定します。
        /// </summary>
        public double Velocity
        {
            get
            {
                // Only velocity is zeroed here. Length keeps its value whatever UnfixedSize is.
                return this.unfixedSize ? 0 : this.velocity;
            }
            set
            {
                this.velocity = Calc.Round(value, 2);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 長さを取得または設定します。
        /// </summary>
        public double Length
        {
            // Unlike Coefficient and PressureLossUnit, no unfixed-size rule applies here, and the
            // setter stores its value without rounding.
            get { return this.isOverwritedLength ? this.overwriteLength : this.length; }
            set { this.length = value; }
        }

        /// <summary>
        /// 長さ（初期値）を取得します。
        /// </summary>
        public double DefaultLength
        {
            // The Default getters bypass both the overwrite flag and the unfixed-size rule, and
            // return the raw base.
            get { return this.length; }
        }

        /// <summary>
        /// 係数（初期値）を取得します。
        /// </summary>
        public double DefaultCoefficient
        {
            get { return this.coefficient; }
        }

        /// <summary>
        /// 圧力損失（初期値）を取得します。
        /// </summary>
        public double DefaultPressureLossUnit
        {
            get { return this.pressureLossUnit; }
        }

        /// <summary>
        /// 備考を取得または設定します。
        /// </summary>
        public string Remark
        {
            get { return this.remark; }
            set { this.remark = value; }
        }

        /// <summary>
        /// 寸法未確定かを取得または設定します。
        /// </summary>
        public bool UnfixedSize
        {
            get { return this.unfixedSize; }
            set { this.unfixedSize = value; }
        }

        /// <summary>
        /// 非表示指定かを取得または設定します。
        /// </summary>
        public bool Hide
        {
            get { return this.hide; }
            set { this.hide = value; }
        }

        /// <summary>
        /// Wを取得または設定します。
        /// </summary>
        public double W
        {
            get => w;
            set => w = value;
        }
        /// <summary>
        /// Hを取得または設定します。
        /// </summary>
        public double H
        {
            get => h;
            set => h = value;
        }
        /// <summary>
        /// Dを取得または設定します。
        /// </summary>
        public double D
        {
            get => d;
            set => d = value;
        }

        /// <summary>
        /// サイズ（任意のテキスト）を取得または設定します。
        /// </summary>
        public string SizeFormattedText
        {
            // A null stored text reads as an empty string. Save writes through this getter, so a
            // null text is saved as empty.
            get => (sizeFormattedText ?? "");
            set => sizeFormattedText = value;
        }

        /// <summary>
        /// Excelに出力するサイズがカッコ書きかを取得または設定します。
        /// </summary>
        public bool WithBracketsSizeTextOnExcel
        {
            get => this.withBracketsSizeTextOnExcel;
            set => this.withBracketsSizeTextOnExcel = value;
        }
        public double AirVolume
        {
            get
            {
                return airVolume;
            }

            set
            {
                airVolume = value;
                this.isSetAirVolume = true;
            }
        }

        public bool IsSetAirVolume => isSetAirVolume;
        public Point RubberS
        {
            get => rubberS;
            set => rubberS = value;
        }
        public Point RubberE
        {
            get => rubberE;
            set => rubberE = value;
        }

        /// <summary>
        /// Compares base values, not overwrite values or flags, and leaves out Hide, the size text,
        /// the brackets flag and the air volume. Doubles are compared exactly, except length, which
        /// uses Calc.IsNearValue, and the two points, which use IsNear.
        /// </summary>
        public override bool Equals(object obj)
        {
            StaticPressureResult result = obj as StaticPressureResult;
            if (null == result)
                return false;

            if (this.resultType != result.resultType)
                return false;

            if (this.objectName != result.objectName)
                return false;

            if (this.coefficient != result.coefficient)
                return false;

            if (this.pressureLossUnit != result.pressureLossUnit)
                return false;

            bool unfixedSize = this.unfixedSize;
            if (unfixedSize != result.unfixedSize)
                return false;

            // When both sizes are unfixed, differing W, H and D do not make the results unequal.
            if (false == unfixedSize)
            {
                if (this.w != result.w)
                    return false;

                if (this.h != result.h)
                    return false;

                if (this.d != result.d)
                    return false;
            }

            if (this.velocity != result.velocity)
                return false;

            if (false == Calc.IsNearValue(this.length, result.length))
                return false;

            if (this.remark != result.remark)
                return false;

            if (false == this.rubberS.IsNear(result.rubberS))
                return false;

            if (false == this.rubberE.IsNear(result.rubberE))
                return false;

            return true;
        }

        /// <summary>
        /// ダクト部分かを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsDuct()
        {
            return (this.resultType == StaticPressureResult.ResultTypes.Duct);
        }

        /// <summary>
        /// 分岐部分かを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsDivide()
        {
            return (this.resultType == StaticPressureResult.ResultTypes.Divide);
        }

        /// <summary>
        /// 角型寸法を取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsRectSize()
        {
            // True only when W and H are both nonzero. For example, W 300 with H 0 gives false, so
            // IsSameType then compares D instead.
            return (0 != this.w && 0 != this.h);
        }

        /// <summary>
        /// 寸法なしかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsSizeEmpty()
        {
            // True when W and D are both 0.
            return (0 == this.w && 0 == this.d);
        }

        /// <summary>
        /// 動圧を取得します。
        /// </summary>
        /// <returns></returns>
        public double GetDynamicPressure()
        {
            // Both factors read velocity under the same unfixed-size rule, so the product is
            // velocity squared, or 0 when the size is unfixed.
            double velocity1 = this.unfixedSize ? 0 : this.velocity;
            double velocity2 = this.unfixedSize ? 0 : this.velocity;
            // Worked case: a velocity of 5.0 gives 5 × 5 × 0.5 × 1.2 = 15.0, which Calc.Round(…,
            // 2) returns as 15.00.
            double result = Calc.Round((velocity1 * velocity2 * 0.5 * 1.2), 2);
            // GC.KeepAlive(this) leaves the result unchanged; it only keeps this instance
            // reachable up to this call.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 吐出/吸込口の静圧を取得します。
        /// </summary>
        /// <returns></returns>
        public double GetDuctPressure()
        {
            // Like GetPressure, this reads the length and loss per unit through their properties,
            // so overrides and the unfixed-size rule apply here. For example 12.5 × 1.20
            // gives 15.00.
            double result = Calc.Round(this.Length * this.PressureLossUnit, 2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 静圧を取得します。
        /// </summary>
        /// <returns></returns>
        public double GetPressure()
        {
            // Uses the Coefficient property, so an active overwrite applies and an unfixed size
            // gives 0. Worked case: a dynamic pressure of 15.00 with a coefficient of 0.35 gives
            // 5.25.
            double result = Calc.Round(this.GetDynamicPressure() * this.Coefficient, 2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 各値が同じかを取得します。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsSameType(StaticPressureResult value)
        {
            // value must be non-null, because its fields are read without a check. Unlike Equals,
            // this comparison includes Hide and leaves out Length and the two points.
            if (this.resultType != value.resultType)
                return false;

            if (this.objectName != value.objectName)
                return false;

            if (this.velocity != value.velocity)
                return false;

            if (this.remark != value.remark)
                return false;

            bool unfixedSize = this.unfixedSize;
            if (unfixedSize != value.unfixedSize)
                return false;

            if (this.hide != value.hide)
                return false;

            // Compares only the fields that describe this object's size: W and H when it is
            // rectangular, otherwise D. The choice is made from this object alone.
            if (false == unfixedSize)
            {
                if (this.IsRectSize())
                {
                    if (this.w != value.w)
                        return false;

                    if (this.h != value.h)
                        return false;
                }
                else
                {
                    if (this.d != value.d)
                        return false;
                }
            }

            // Reads through the properties, so an overwritten loss or coefficient takes part in
            // the comparison. Duct rows compare loss per unit, and all other types compare the
            // coefficient.
            if (this.IsDuct())
            {
                if (this.PressureLossUnit != value.PressureLossUnit)
                    return false;
            }
            else
            {
                if (this.Coefficient != value.Coefficient)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// 圧力損失は上書きされているかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsOverwritedPressureLossUnit()
        {
            return this.isOverwritedPressureLossUnit;
        }

        /// <summary>
        /// 圧力損失を上書きします。
        /// </summary>
        /// <param name="pressure"></param>
        public void OverwritePressureLossUnit(double pressure)
        {
            // The input is rounded first and then compared with the base. For example, with a base
            // of 1.20, an input of 1.2 leaves the flag false while 1.35 sets it. The value is
            // stored in both branches.
            double value = Calc.Round(pressure, 2);
            if (Calc.IsNearValue(this.pressureLossUnit, value))
            {
                this.isOverwritedPressureLossUnit = false;
                this.overwritePressureLossUnit = value;
            }
            else
            {
                this.isOverwritedPressureLossUnit = true;
                this.overwritePressureLossUnit = value;
            }
        }

        /// <summary>
        /// 圧力損失の上書きを解除します。
        /// </summary>
        public void ClearOverwritePressureLossUnit()
        {
            this.isOverwritedPressureLossUnit = false;
            // Resetting the stored overwrite to the base means Save writes the base value as the
            // overwrite value.
            this.overwritePressureLossUnit = this.pressureLossUnit;
        }

        /// <summary>
        /// 係数は上書きされているかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsOverwritedCoefficient()
        {
            return this.isOverwritedCoefficient;
        }

        /// <summary>
        /// 係数を上書きします。
        /// </summary>
        /// <param name="coefficient"></param>
        public void OverwriteCoefficient(double coefficient)
        {
            double value = Calc.Round(coefficient, 2);
            // Same rule as loss per unit: an input that rounds to the base leaves the flag false.
            // For example, a base of 0.35 and an input of 0.35 give no overwrite.
            if (Calc.IsNearValue(this.coefficient, value))
            {
                this.isOverwritedCoefficient = false;
                this.overwriteCoefficient = value;
            }
            else
            {
                this.isOverwritedCoefficient = true;
                this.overwriteCoefficient = value;
            }
        }

        /// <summary>
        /// 係数の上書きを解除します。
        /// </summary>
        public void ClearOverwriteCoefficient()
        {
            this.isOverwritedCoefficient = false;
            this.overwriteCoefficient = this.coefficient;
        }

        /// <summary>
        /// 長さは上書きされているかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsOverwritedLength()
        {
            return this.isOverwritedLength;
        }

        /// <summary>
        /// 長さを上書きします。
        /// </summary>
        /// <param name="length"></param>
        public void OverwriteLength(double length)
        {
            // Length is rounded to 3 digits, one more than loss and coefficient, before it is
            // compared with the base length.
            double value = Calc.Round(length, 3);
            if (Calc.IsNearValue(this.length, value))
            {
                this.isOverwritedLength = false;
                this.overwriteLength = value;
            }
            else
            {
                this.isOverwritedLength = true;
                this.overwriteLength = value;
            }
        }

        /// <summary>
        /// 長さの上書きを解除します。
        /// </summary>
        public void ClearOverwriteLength()
        {
            this.isOverwritedLength = false;
            this.overwriteLength = this.length;
        }

        /// <summary>
        /// 計算対象名称は上書きされているかを取得します。
        /// </summary>
        /// <returns></returns>
        public bool IsOverwritedName()
        {
            return this.isOverwritedName;
        }

        /// <summary>
        /// 計算対象名称を上書きします。
        /// </summary>
        /// <param name="name"></param>
        public void OverwriteName(string name)
        {
            // Uses C# string equality, so a null name matches a null ObjectName and clears the
            // flag.
            if (this.objectName == name)
            {
                this.isOverwritedName = false;
                this.overwriteName = name;
            }
            else
            {
                this.isOverwritedName = true;
                this.overwriteName = name;
            }
        }

        /// <summary>
        /// 計算対象名称の上書きを解除します。
        /// </summary>
        public void ClearOverwriteName()
        {
            this.isOverwritedName = false;
            this.overwriteName = this.objectName;
        }


        /// <summary>
        /// 上書きを解除します。
        /// </summary>
        public void ClearOverwrite()
        {
            // Hide is reset too, so after this call the overridable getters fall back to their
            // base values and the row is no longer hidden.
            this.ClearOverwritePressureLossUnit();
            this.ClearOverwriteCoefficient();
            this.ClearOverwriteLength();
            this.ClearOverwriteName();
            this.hide = false;
        }

        /// <summary>
        /// ユーザ入力情報を引き継ぎます。
        /// </summary>
        /// <param name="oldResult"></param>
        public void KeepUserInput(StaticPressureResult oldResult)
        {
            // Reads the old values through properties, so an old row with an unfixed size carries
            // over a loss of 0. Each call re-checks against this object's new base, so an old
            // override that equals the new base does not set the flag.
            if (oldResult.isOverwritedPressureLossUnit)
                this.OverwritePressureLossUnit(oldResult.PressureLossUnit);

            if (oldResult.isOverwritedCoefficient)
                this.OverwriteCoefficient(oldResult.Coefficient);

            if (oldResult.isOverwritedLength)
                this.OverwriteLength(oldResult.Length);

            // Passes the old overwrite name. OverwriteName then sets the flag only if it differs
            // from this object name.
            if (oldResult.isOverwritedName)
                this.OverwriteName(oldResult.overwriteName);

            // Hide is copied whether or not it was set, so an old row that was visible makes this
            // one visible.
            this.hide = oldResult.hide;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複製を作成します。
        /// </summary>
        /// <returns></returns>
        public StaticPressureResult Clone()
        {
            StaticPressureResult result = new StaticPressureResult();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 指定の情報から複製を作ります。
        /// </summary>
        /// <param name="source"></param>
        public void Copy(StaticPressureResult source)
        {
            // A null source leaves this object unchanged, and no exception is raised.
            if (null != source)
            {
                this.resultType = source.resultType;
                this.objectName = source.objectName;
                this.coefficient = source.coefficient;
                this.pressureLossUnit = source.pressureLossUnit;
                this.unfixedSize = source.unfixedSize;
                this.w = source.w;
                this.h = source.h;
                this.d = source.d;
                this.sizeFormattedText = source.sizeFormattedText;
                this.withBracketsSizeTextOnExcel = source.withBracketsSizeTextOnExcel;
                this.velocity = source.velocity;
                this.length = source.length;
                this.remark = source.remark;
                this.isOverwritedPressureLossUnit = source.isOverwritedPressureLossUnit;
                this.overwritePressureLossUnit = source.overwritePressureLossUnit;
                this.isOverwritedCoefficient = source.isOverwritedCoefficient;
                this.overwriteCoefficient = source.overwriteCoefficient;
                this.isOverwritedLength = source.isOverwritedLength;
                this.overwriteLength = source.overwriteLength;
                this.isOverwritedName = source.isOverwritedName;
                this.overwriteName = source.overwriteName;
                this.isSetAirVolume = source.isSetAirVolume;
                this.airVolume = source.airVolume;
                this.rubberS = source.rubberS;
                this.rubberE = source.rubberE;
            }
        }

        /// <summary>
        /// 項目を読み込みます。
        /// </summary>
        /// <param name="baseKey"></param>
        /// <param name="setting"></param>
        public bool Load(string baseKey, SettingsProvider setting)
        {
            // The type falls back to ResultTypes.None through GetEnum. It reads back the int that
            // Save writes.
            resultType = setting.GetEnum(baseKey + "Type", ResultTypes.None);

            // Each local is reset before its read. If GetValue leaves the ref unchanged, the field
            // then gets 0, false, an empty string or Point.Empty rather than the previous key's
            // value.
            double val = 0;
            setting.GetValue(baseKey + "Coe", ref val);
            // Values are written straight into the fields, so none of the property setters'
            // rounding is applied on load.
            this.coefficient = val;

            val = 0;
            setting.GetValue(baseKey + "PLoss", ref val);
            this.pressureLossUnit = val;

            string name = "";
            setting.GetValue(baseKey + "Name", ref name);
            this.objectName = name;

            bool unfixedSize = false;
            setting.GetValue(baseKey + "UnfixedSize", ref unfixedSize);
            this.unfixedSize = unfixedSize;

            val = 0;
            setting.GetValue(baseKey + "W", ref val);
            this.w = val;

            val = 0;
            setting.GetValue(baseKey + "H", ref val);
            this.h = val;

            val = 0;
            setting.GetValue(baseKey + "D", ref val);
            this.d = val;

            string sizeFormattedText = "";
            setting.GetValue(baseKey + "SizeFormattedText", ref sizeFormattedText);
            this.sizeFormattedText = sizeFormattedText;

            bool withBracketsSizeTextOnExcel = false;
            setting.GetValue(baseKey + "WithBracketsSizeTextOnExcel", ref withBracketsSizeTextOnExcel);
            this.withBracketsSizeTextOnExcel = withBracketsSizeTextOnExcel;

            val = 0;
            setting.GetValue(baseKey + "V", ref val);
            this.velocity = val;

            val = 0;
            setting.GetValue(baseKey + "Len", ref val);
            this.length = val;

            string remark = "";
            setting.GetValue(baseKey + "Remark", ref remark);
            this.remark = remark;

            bool isOverwritedPressureLossUnit = false;
            setting.GetValue(baseKey + "IsOverwritedPressureLossUnit", ref isOverwritedPressureLossUnit);
            this.isOverwritedPressureLossUnit = isOverwritedPressureLossUnit;

            val = 0;
            setting.GetValue(baseKey + "OverwritePressureLossUnit", ref val);
            this.overwritePressureLossUnit = val;

            bool isOverwritedCoefficient = false;
            setting.GetValue(baseKey + "IsOverwritedCoefficient", ref isOverwritedCoefficient);
            this.isOverwritedCoefficient = isOverwritedCoefficient;

            val = 0;
            setting.GetValue(baseKey + "OverwriteCoefficient", ref val);
            this.overwriteCoefficient = val;

            bool isOverwritedLength = false;
            setting.GetValue(baseKey + "IsOverwritedLength", ref isOverwritedLength);
            this.isOverwritedLength = isOverwritedLength;

            val = 0;
            setting.GetValue(baseKey + "OverwriteLength", ref val);
            this.overwriteLength = val;

            bool isOverwritedName = false;
            setting.GetValue(baseKey + "IsOverwritedName", ref isOverwritedName);
            this.isOverwritedName = isOverwritedName;

            name = "";
            setting.GetValue(baseKey + "OverwriteName", ref name);
            this.overwriteName = name;

            bool hide = false;
            setting.GetValue(baseKey + "Hide", ref hide);
            this.hide = hide;

            val = 0;
            setting.GetValue(baseKey + "AirVolume", ref val);
            // Assigned to the field rather than through AirVolume, so isSetAirVolume comes only
            // from its own key below.
            this.airVolume = val;

            bool isSetAirVolume = false;
            setting.GetValue(baseKey + "IsSetAirVolume", ref isSetAirVolume);
            this.isSetAirVolume = isSetAirVolume;

            Point point = Point.Empty;
            setting.GetValue(baseKey + "RubberS", ref point);
            this.rubberS = point;

            point = Point.Empty;
            setting.GetValue(baseKey + "RubberE", ref point);
            this.rubberE = point;

            GC.KeepAlive(this);

            // Always returns true, so callers get no failure signal from this method.
            return true;
        }

        /// <summary>
        /// 項目を書き込みます。
        /// </summary>
        /// <param name="baseKey"></param>
        /// <param name="setting"></param>
        public bool Save(string baseKey, SettingsProvider setting)
        {
            // The keys mirror Load one for one and are built as baseKey plus a suffix, so two rows
            // saved to the same provider need distinct prefixes. Raw fields are written rather
            // than property values, so the zeroing for an unfixed size is not stored.
            setting.SetValue(baseKey + "Type", (int)this.resultType);
            setting.SetValue(baseKey + "Coe", this.coefficient);
            setting.SetValue(baseKey + "PLoss", this.pressureLossUnit);
            setting.SetValue(baseKey + "Name", this.objectName);
            setting.SetValue(baseKey + "UnfixedSize", this.unfixedSize);
            setting.SetValue(baseKey + "W", this.w);
            setting.SetValue(baseKey + "H", this.h);
            setting.SetValue(baseKey + "D", this.d);
            setting.SetValue(baseKey + "SizeFormattedText", this.SizeFormattedText);
            setting.SetValue(baseKey + "WithBracketsSizeTextOnExcel", this.withBracketsSizeTextOnExcel);
            setting.SetValue(baseKey + "V", this.velocity);
            setting.SetValue(baseKey + "Len", this.length);
            setting.SetValue(baseKey + "Remark", this.remark);
            setting.SetValue(baseKey + "IsOverwritedPressureLossUnit", this.isOverwritedPressureLossUnit);
            setting.SetValue(baseKey + "OverwritePressureLossUnit", this.overwritePressureLossUnit);
            setting.SetValue(baseKey + "IsOverwritedCoefficient", this.isOverwritedCoefficient);
            setting.SetValue(baseKey + "OverwriteCoefficient", this.overwriteCoefficient);
            setting.SetValue(baseKey + "IsOverwritedLength", this.isOverwritedLength);
            setting.SetValue(baseKey + "OverwriteLength", this.overwriteLength);
            setting.SetValue(baseKey + "IsOverwritedName", this.isOverwritedName);
            setting.SetValue(baseKey + "OverwriteName", this.overwriteName);
            setting.SetValue(baseKey + "Hide", this.hide);
            setting.SetValue(baseKey + "AirVolume", this.airVolume);
            setting.SetValue(baseKey + "IsSetAirVolume", this.isSetAirVolume);
            setting.SetValue(baseKey + "RubberS", this.rubberS);
            setting.SetValue(baseKey + "RubberE", this.rubberE);
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// 結果情報の種類を示します。
        /// </summary>
        public enum ResultTypes
        {
            /// <summary>
            /// 未指定
            /// </summary>
            None,

            /// <summary>
            /// ダクト
            /// </summary>
            Duct,

            /// <summary>
            /// 吐出/吸込口
            /// </summary>
            Node,

            /// <summary>
            /// その他
            /// </summary>
            Etc,

            /// <summary>
            /// 分岐
            /// </summary>
            Divide,
            // 呼び出し側が使う項目
            BentPipe = 5,
            /// <summary>
            /// Values from BentPipe on are numbered explicitly. Save stores the int and Load maps
            /// it back, so changing a number changes the meaning of saved data.
            /// </summary>
            BUILDER_PARTS = 6,
            Fitting = 7,
            Joint = 8,
            Normal = 9,
            Parts = 10,
            PressureLossResult = 11,
            Silencer = 12,
            SiphonOrValve = 13,
            Sudden = 14,
            Wedged = 15,
        }
    }
}
