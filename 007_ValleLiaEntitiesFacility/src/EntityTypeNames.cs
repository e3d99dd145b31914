/*
 * Groups the entity type name strings by class, so callers can write
 * EntityTypeNames.Facility.Chamber.Box instead of the literal. Every string has three
 * dot-separated parts: "Facility", then the class, then the kind. The class part always equals the
 * name of the group that holds it; for example, "Facility.DuctJoint.CircleElbow" sits in
 * DuctJointNames. Each group is a sealed class with readonly instance fields, reached through one
 * static readonly instance per group on Facility.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// エンティティタイプ名（"Facility.クラス.種類"、EntityTypeName が持つ文字列）
    /// </summary>
    public static class EntityTypeNames
    {
        /// <summary>
        /// Holds one shared instance of each group class. Each static field name matches the class
        /// part of the strings inside it, so Facility.Pipe.SpiralDuct yields
        /// "Facility.Pipe.SpiralDuct".
        /// </summary>
        public static class Facility
        {
            /// <summary>
            /// The instances are created once and never reassigned, so the strings act as
            /// constants. Because they are readonly fields rather than const, they cannot be used
            /// as case labels in a switch, so compare them with == or string.Equals instead.
            /// </summary>
            public static readonly CanvasNames Canvas = new CanvasNames();
            public static readonly ChamberNames Chamber = new ChamberNames();
            public static readonly DiffuserNames Diffuser = new DiffuserNames();
            public static readonly DodgeBeamNames DodgeBeam = new DodgeBeamNames();
            public static readonly DuctJointNames DuctJoint = new DuctJointNames();
            public static readonly ElRackBendNames ElRackBend = new ElRackBendNames();
            public static readonly ElRackSpBranchNames ElRackSpBranch = new ElRackSpBranchNames();
            public static readonly ElectricWireNames ElectricWire = new ElectricWireNames();
            public static readonly JointNames Joint = new JointNames();
            public static readonly MachineNames Machine = new MachineNames();
            public static readonly PipeNames Pipe = new PipeNames();
            public static readonly RectJointNames RectJoint = new RectJointNames();
            public static readonly SilencerNames Silencer = new SilencerNames();
            public static readonly SilentElbowNames SilentElbow = new SilentElbowNames();

            /// <summary>
            /// A group may hold a kind with the same name as its class, which repeats a segment as
            /// in "Facility.Canvas.Canvas". DodgeBeam, ElectricWire, Silencer and SilentElbow
            /// follow the same pattern.
            /// </summary>
            public sealed class CanvasNames
            {
                public readonly string Canvas = "Facility.Canvas.Canvas";
            }

            public sealed class ChamberNames
            {
                public readonly string Box = "Facility.Chamber.Box";
                public readonly string CardboardBox = "Facility.Chamber.CardboardBox";
                public readonly string CardboardChamber = "Facility.Chamber.CardboardChamber";
                public readonly string Chamber = "Facility.Chamber.Chamber";
                public readonly string ConnectingDuct = "Facility.Chamber.ConnectingDuct";
            }

            public sealed class DiffuserNames
            {
                public readonly string Hood = "Facility.Diffuser.Hood";
            }

            public sealed class DodgeBeamNames
            {
                public readonly string DodgeBeam = "Facility.DodgeBeam.DodgeBeam";
            }

            /// <summary>
            /// In every group the field name equals the last segment of its string. A new kind is
            /// therefore one field whose name and final segment agree.
            /// </summary>
            public sealed class DuctJointNames
            {
                public readonly string CardboardCollar = "Facility.DuctJoint.CardboardCollar";
                public readonly string CardboardRectBranch = "Facility.DuctJoint.CardboardRectBranch";
                public readonly string CardboardRectEdgeFlange = "Facility.DuctJoint.CardboardRectEdgeFlange";
                public readonly string CardboardRectElbow = "Facility.DuctJoint.CardboardRectElbow";
                public readonly string CardboardRectFlange = "Facility.DuctJoint.CardboardRectFlange";
                public readonly string CardboardRectHopper = "Facility.DuctJoint.CardboardRectHopper";
                public readonly string CardboardRectPolygonHopper = "Facility.DuctJoint.CardboardRectPolygonHopper";
                public readonly string CircleBranch = "Facility.DuctJoint.CircleBranch";
                public readonly string CircleElbow = "Facility.DuctJoint.CircleElbow";
                public readonly string CircleHopper = "Facility.DuctJoint.CircleHopper";
                public readonly string EdgeFlange = "Facility.DuctJoint.EdgeFlange";
                public readonly string EdgeWovenWire = "Facility.DuctJoint.EdgeWovenWire";
                /// <summary>
                /// The strings carry the spelling Separater exactly as written here; any other
                /// spelling is a different type name and will not match.
                /// </summary>
                public readonly string Separater2 = "Facility.DuctJoint.Separater2";
                public readonly string Separater3 = "Facility.DuctJoint.Separater3";
                public readonly string Separater4 = "Facility.DuctJoint.Separater4";
                public readonly string Splitter2 = "Facility.DuctJoint.Splitter2";
            }

            public sealed class ElRackBendNames
            {
                public readonly string RackElbow = "Facility.ElRackBend.RackElbow";
                public readonly string RackFittingElbow = "Facility.ElRackBend.RackFittingElbow";
            }

            public sealed class ElRackSpBranchNames
            {
                public readonly string RackSpBranch = "Facility.ElRackSpBranch.RackSpBranch";
            }

            public sealed class ElectricWireNames
            {
                public readonly string ElectricWire = "Facility.ElectricWire.ElectricWire";
            }

            public sealed class JointNames
            {
                public readonly string AirVolumeMeasurementPort = "Facility.Joint.AirVolumeMeasurementPort";
                public readonly string PolyHeaderParts = "Facility.Joint.PolyHeaderParts";
                public readonly string SpiralDuctJoint = "Facility.Joint.SpiralDuctJoint";
            }

            /// <summary>
            /// ElectricWireSymbol belongs to the Machine class segment, not to ElectricWireNames,
            /// so selecting by class segment finds it among machines.
            /// </summary>
            public sealed class MachineNames
            {
                public readonly string ElectricWireSymbol = "Facility.Machine.ElectricWireSymbol";
                public readonly string EndOfUse = "Facility.Machine.EndOfUse";
            }

            public sealed class PipeNames
            {
                public readonly string SpiralDuct = "Facility.Pipe.SpiralDuct";
            }

            /// <summary>
            /// Both busduct kinds live under the RectJoint class segment.
            /// </summary>
            public sealed class RectJointNames
            {
                public readonly string BusductBox = "Facility.RectJoint.BusductBox";
                public readonly string BusductJoint = "Facility.RectJoint.BusductJoint";
            }

            public sealed class SilencerNames
            {
                public readonly string Silencer = "Facility.Silencer.Silencer";
            }

            public sealed class SilentElbowNames
            {
                public readonly string SilentElbow = "Facility.SilentElbow.SilentElbow";
            }
        }
    }
}
