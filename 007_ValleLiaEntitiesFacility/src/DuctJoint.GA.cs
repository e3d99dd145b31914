/*
 * Answers yes/no questions about a duct fitting: whether an elbow, hopper or S-curve can be
 * divided or joined, whether two elbows match, and how the fitting lies against a given direction.
 * Each question reads the fitting's two connection ends, fetched with GetChainedItem(1) and
 * GetChainedItem(2). A missing end makes every check return false. The static properties hold
 * shared default lengths in the application settings, so a value set through any instance or
 * command is seen by all.
 */
using System;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Size = ValleLia.Entities.FacilityItems.Size;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// DuctJoint: the default lengths that the piping commands set and the containers read when
    /// they make hoppers, S-curves and cardboard boxes. They are kept in the settings under
    /// "StaticSettings.Facility.DuctParameter_..." as Canvas keeps its default length.
    /// </summary>
    public partial class DuctJoint
    {
        /// <summary>
        /// Each property below appends its own "_Name" suffix to this prefix to build its settings
        /// key.
        /// </summary>
        private const string DuctParameterKey = "StaticSettings.Facility.DuctParameter";

        /// <summary>
        /// エルボを小さなエルボに分割（divide）または隣のエルボと統合できるか:
        /// 角・丸のエルボで、両端があり、曲がっている（角度が0でない）こと。
        /// </summary>
        public bool CanDividAndJoinElbow(bool divide)
        {
            if (!IsElbow() && !IsCircleElbow())
            {
                return false;
            }
            // Dividing or joining works between the two ends, so an elbow with either end
            // unconnected is refused.
            if (this.GetChainedItem(1) == null || this.GetChainedItem(2) == null)
            {
                return false;
            }
            double angle = ElbowAngle;
            // Dividing needs a bend to share out; joining also accepts any bent elbow.
            bool result = !Calc.IsNearZero(angle) && angle > 0.0;
            // Keeps this instance reachable until the result is computed. The same call recurs in
            // the methods below.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// other をこのエルボと一つに統合できるか: 同じ種類・同じ部品フォルダで、口のサイズと曲げの面が同じ。
        /// </summary>
        public bool IsJoinElbow(DuctJoint other)
        {
            // Type and parts folder are checked first, so sizes from different parts catalogues
            // are never compared.
            if (other == null || other.EntityTypeName != this.EntityTypeName || other.PartsFolderFullID != this.PartsFolderFullID)
            {
                return false;
            }
            ChainedItem item = this.GetChainedItem(1);
            ChainedItem otherItem = other.GetChainedItem(1);
            if (item == null || otherItem == null || item.Size == null || otherItem.Size == null)
            {
                return false;
            }
            // Sizes are compared through the document's size table rather than by raw value.
            if (!item.Size.IsEquals(otherItem.Size, Size.GetSizeTable(DocumentSettings)))
            {
                return false;
            }
            // With equal sizes, the elbows still join only when their bend planes match, tested by
            // parallel normals.
            bool result = this.Normal.IsParallel(other.Normal);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ホッパーを分割・統合できるか: ホッパー類（バンプの付くものを除く）で両端があること。
        /// </summary>
        public bool CanDividAndJoinHopper()
        {
            if (!IsHopperCategory() || IsBumpHopper() || IsCubeCylinderBumpHopper())
            {
                return false;
            }
            // Bump hoppers were excluded above, so here only the presence of both ends decides.
            return this.GetChainedItem(1) != null && this.GetChainedItem(2) != null;
        }

        /// <summary>
        /// S 管を分割できるか: S 管で両端があり、両端の中心がずれていること。
        /// </summary>
        public bool CanDividScurve()
        {
            if (!IsScurve() && !IsScurve2())
            {
                return false;
            }
            ChainedItem item1 = this.GetChainedItem(1);
            ChainedItem item2 = this.GetChainedItem(2);
            if (item1 == null || item2 == null)
            {
                return false;
            }
            Point offset = item2.CenterPoint - item1.CenterPoint;
            // Item1's direction, scaled by offset's component along it, is the axial part of
            // offset. With a unit direction along X and offset (100, 50, 0), along is (100, 0, 0),
            // leaving a sideways remainder (0, 50, 0).
            Point along = item1.Vector * item1.Vector.ComponentsOfVector(offset);
            // A near-zero remainder means the ends lie on one axis with no S-shaped shift, so
            // there is nothing to divide.
            bool result = !(offset - along).IsNear();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// vector（経路の向き）に対して継手が逆向きか: 接続口1（上流側）が vector の向きを向いているとき true。
        /// </summary>
        public bool IsReversDirection(Point vector)
        {
            ChainedItem item1 = this.GetChainedItem(1);
            // A zero-length vector has no direction to compare against, so it counts as not
            // reversed.
            if (item1 == null || vector.IsNear())
            {
                return false;
            }
            double component = item1.Vector.ComponentsOfVector(vector);
            // The tolerance check drops near-perpendicular cases. For example, port 1 facing
            // opposite to vector gives a negative component and false, and a perpendicular port
            // gives about 0 and also false.
            bool result = component > 0.0 && !Calc.IsNearZero(component);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 端1と端2が vector の向きで面か中心がそろっている（その向きに直線的な流れがある）か
        /// </summary>
        public bool IsStraight(Point vector)
        {
            ChainedItem item1 = this.GetChainedItem(1);
            ChainedItem item2 = this.GetChainedItem(2);
            if (item1 == null || item2 == null)
            {
                return false;
            }
            // The test itself is IsEqualsSideOrCenter on the two ends along vector.
            bool result = this.IsEqualsSideOrCenter(vector, item1, item2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// While true, the containers build the duct fittings with the default parameters above
        /// (set around a size change and cleared at its end).
        /// </summary>
        public static bool UseDefaultDuctParameter { get; set; }

        /// <summary>ホッパーの既定の長さ</summary>
        public static double DefaultHopperLength
        {
            // When no value is stored yet, the getter returns 300. The setter writes straight back
            // to the shared settings.
            get { return ValleLia.Application.Settings.GetDouble(DuctParameterKey + "_DefaultHopperLength", 300); }
            set { ValleLia.Application.Settings.set_Double(DuctParameterKey + "_DefaultHopperLength", value); }
        }

        /// <summary>ホッパーを長さで決めるか（false なら限界角度で決める）</summary>
        public static bool DefaultHopperLengthMode
        {
            // This flag defaults to true, so hoppers are sized by DefaultHopperLength until it is
            // switched to the limit-angle mode.
            get { return ValleLia.Application.Settings.GetBoolean(DuctParameterKey + "_DefaultHopperLengthMode", true); }
            set { ValleLia.Application.Settings.set_Boolean(DuctParameterKey + "_DefaultHopperLengthMode", value); }
        }

        /// <summary>ホッパーの限界角度（度）</summary>
        public static double DefaultHopperLimitAngle
        {
            // The limit angle defaults to 30 degrees and is read when the length mode above is
            // false.
            get { return ValleLia.Application.Settings.GetDouble(DuctParameterKey + "_DefaultHopperLimitAngle", 30); }
            set { ValleLia.Application.Settings.set_Double(DuctParameterKey + "_DefaultHopperLimitAngle", value); }
        }

        /// <summary>S 管の既定の長さ</summary>
        public static double DefaultScurveLength
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctParameterKey + "_DefaultScurveLength", 300); }
            set { ValleLia.Application.Settings.set_Double(DuctParameterKey + "_DefaultScurveLength", value); }
        }

        /// <summary>段ボール箱の幅の余裕（ダクトの大きさに足す）</summary>
        public static double DefaultCardboardBoxWidth
        {
            // Width and height margins each default to 100 when no value is stored.
            get { return ValleLia.Application.Settings.GetDouble(DuctParameterKey + "_DefaultCardboardBoxWidth", 100); }
            set { ValleLia.Application.Settings.set_Double(DuctParameterKey + "_DefaultCardboardBoxWidth", value); }
        }

        /// <summary>段ボール箱の高さの余裕（ダクトの大きさに足す）</summary>
        public static double DefaultCardboardBoxHeight
        {
            get { return ValleLia.Application.Settings.GetDouble(DuctParameterKey + "_DefaultCardboardBoxHeight", 100); }
            set { ValleLia.Application.Settings.set_Double(DuctParameterKey + "_DefaultCardboardBoxHeight", value); }
        }
    }
}
