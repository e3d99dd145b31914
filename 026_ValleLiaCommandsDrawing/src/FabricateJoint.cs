/*
 * Turns one facility entity into a drawing record of a fitting, and through the list form of Set
 * builds a small tree of such records: this one plus follow joints and overlapping joints.
 * SetFabricateJoint does the work: it clears the fields, refuses types that are not collected,
 * then derives the code, Name, short shape code, weight, names, parts IDs and processing-method
 * IDs. The pipe-aware form also finds the port facing the pipe, that port's size and connect type,
 * the wedge flag, the processing method and, through GetAngle, the angle. The Set overloads
 * forward to it, and the forms taking userPartsDisplay set that flag for one call only and reset
 * it in finally. Because Clear drops both child lists, the list form fills this instance before it
 * builds them, and Clone and Equals walk those lists recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.Facility;


namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 加工図のジョイントを集計するクラス
    /// </summary>
    public class FabricateJoint
    {
        //============================================================================
        // メンバ変数
        //============================================================================
        public string Name;
        /// <summary>
        /// Part code: the PartsSubSetCode parameter when present, else the 略号 parts data. A packing
        /// gets its LongName here instead.
        /// </summary>
        public string Code;
        /// <summary>
        /// Fabrication parts name from GetFabricatePartsName, joined after Code to form Name.
        /// </summary>
        public string Size;
        /// <summary>
        /// Short shape code mapped in SetFabricateJoint: YS, CV or V for non-joint fittings, and F,
        /// RS, Ni, P, L45, ZMS, U or a first letter for joints.
        /// </summary>
        public string ShapeType;
        /// <summary>
        /// Taken from the 重量 parameter, else from the weight settings by full parts ID with 0
        /// passed as the second argument.
        /// </summary>
        public double Weight;
        /// <summary>
        /// Entity ID. ClearFollowJoints(UInt32) keeps follow joints by it, while Equals ignores it.
        /// </summary>
        public UInt32 ID;

        private List<FabricateJoint> followJoints; // 後工程のジョイントリスト
        private List<FabricateJoint> overJoints;   // 上に重なったジョイントリスト

        /// <summary>
        /// Joining method from jMethod, or for a packing the connect type of its first chained
        /// item. Clear does not reset it.
        /// </summary>
        public string Method;
        /// <summary>
        /// 加工法 切放し、つば出し、溝、ねじ切り、拡管
        /// </summary>
        public string ProcessingMethod;
        public double Angle;                     // L型、V型の時の接続の角度
        public string JointName;                 // 通称名
        public string LongName;                  // 長い名称
        public string PartsSheetID;           // 図面種別
        public string PartsFolderID;          // 分類フォルダ
        public string PartsItemID;            // アイテム番号
        public Int16 PortNo = 0;                 // ポートNo、接続ポートの位置
        public bool HideUnitChart = false;       // チャートを表示しない
        public double PortSize;                  // 接続ポートの径
        public string ConnectTypeName;           // 接続タイプ
        public string SizeWithUnit;              // サイズ(すべて単位付)
        public bool IsUserPart;                  // 任意部品かどうか (collected only when user parts are displayed)
        private bool userPartsDisplay = false;   // user parts are collected as joints while this is set
        public bool Wedge;                       // ウエッジ継手かどうか
        public bool Flange;                      // フランジかどうか
        public bool Valve;                       // 仕切り弁
        /// <summary>
        /// Set only by GetAngle, as the direction of the measured port's chained item after it is
        /// transformed by the pipe matrix.
        /// </summary>
        public Point Vector;                      // ベクトル
        private bool packing = false;            // パッキンであるかどうか
        /// <summary>
        /// Only the SetFabricateJoint overloads set this, and only to true; Clear leaves it as it
        /// was, so a refilled instance can keep true from an earlier fill.
        /// </summary>
        private bool jointType = false;          // 継手タイプのもので 略号によるものは false

        /// <summary>
        /// These are copied from the entity's MethodDB values at the end of each successful fill.
        /// Clear sets them to null, and Equals compares every one.
        /// </summary>
        public string MethodWeld;                /* 加工⽅法ID 溶接 */
        public string MethodFlare;               /* 加工⽅法ID つば出し */
        public string MethodGrooving;            /* 加工⽅法ID 溝 */
        public string MethodExpansion;           /* 加工⽅法ID 拡管 */
        public string MethodClincher;            /* 加工⽅法ID ねじ切り */
        public string MethodBend;                /* 加工⽅法ID 曲げ */
        public string MethodBurring;             /* 加工⽅法ID バーリング */

        //============================================================================
        // プロパティ
        //============================================================================
        public List<FabricateJoint> FollowJoints
        {
            get { return followJoints; }
            set { followJoints = value; }
        }
        public List<FabricateJoint> OverJoints
        {
            get { return overJoints; }
            set { overJoints = value; }
        }

        /// <summary>
        /// フランジ前のjointを返す 存在しない場合は自分を返す
        /// </summary>
        public FabricateJoint JointPriorFlange
        {
            // Scans followJoints in list order and returns the first whose Flange is set. For [A,
            // B(flange), C(flange)] it returns B; with no flange or no list it returns this.
            get
            {
                if (followJoints != null && followJoints.Count > 0)
                {
                    for (int i = 0; i < followJoints.Count; i++)
                    {
                        if (followJoints[i].Flange)
                        {
                            return followJoints[i];
                        }
                    }
                }
                return this;
            }
        }

        /// <summary>
        /// フランジ前のjointの名前を返す 存在しない場合は自分の名前を返す
        /// </summary>
        public string JointPriorFlangeWithJointName
        {
            // Same scan as JointPriorFlange, but yields the Name, falling back to this joint's own
            // Name.
            get
            {
                if (followJoints != null && followJoints.Count > 0)
                {
                    for (int i = 0; i < followJoints.Count; i++)
                    {
                        if (followJoints[i].Flange)
                        {
                            return followJoints[i].Name;
                        }
                    }
                }
                return Name;
            }
        }
        public bool JointType
        {
            get { return jointType; }
            set { jointType = value; }
        }
        //============================================================================
        // メソッド
        //============================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FabricateJoint()
        {
            // A new instance starts in the same state Clear gives a refilled one, including
            // ProcessingMethod 切放し.
            Clear();
        }

        /// <summary>
        /// Resets the fields the fills produce, with ProcessingMethod set to 切放し rather than empty.
        /// jointType, Method, ConnectTypeName, SizeWithUnit, Vector, the parts IDs and
        /// HideUnitChart are left as they were until a later fill overwrites them.
        /// </summary>
        public virtual void Clear()
        {
            Code = "";
            IsUserPart = false;
            Size = "";
            ShapeType = "";
            Weight = 0;
            Name = "";
            ID = 0;
            Angle = 0;
            ProcessingMethod = "切放し";
            PortNo = 0;
            JointName = "";
            LongName = "";
            // Dropping both child lists here is why the list form of Set must fill this instance
            // before it builds them.
            followJoints = null;
            overJoints = null;
            packing = false;
            PortSize = 0;
            Wedge = false;
            Flange = false;
            Valve = false;

            MethodWeld = null;
            MethodFlare = null;
            MethodGrooving = null;
            MethodExpansion = null;
            MethodClincher = null;
            MethodBend = null;
            MethodBurring = null;
        }

        /// <summary>
        /// Fills this joint from one entity without pipe context. It returns false for a null
        /// entity or a refused type, after Clear has already emptied the fields.
        /// </summary>
        public bool SetFabricateJoint(FacilityEntity fEnt)
        {
            string dataBuf;

            // Clearing first means a refused entity still leaves this instance emptied, not
            // holding its previous data.
            Clear();
            if (fEnt == null)
            {
                return false;
            }
            // These are exact type comparisons, so a subclass of Packing, Machine or the other
            // types does not match these branches.
            if (fEnt.GetType() == typeof(Packing))
            {
                packing = true;
                // packing stays true only when the Packing entity reports IsPacking; otherwise it
                // is filled like any other fitting.
                if (!((Packing)fEnt).IsPacking())
                {
                    packing = false;
                }
            }
            else if (fEnt.GetType() == typeof(Machine) ||
                     fEnt.GetType() == typeof(Stem) ||
                     (fEnt.GetType() == typeof(UserPart) && !this.userPartsDisplay) ||
                     fEnt.GetType() == typeof(Header))
            {
                // Machine, Stem and Header are not collected, and neither is UserPart unless
                // userPartsDisplay is set for this call.
                return false;
            }
            else
            {
                if (fEnt.IsPipe())
                {
                    // A pipe whose exact type is Cell or Chamber is refused; other pipes go on to
                    // be filled.
                    if (fEnt.GetType() == typeof(Cell) ||
                        fEnt.GetType() == typeof(Chamber))
                    {
                        return false;
                    }
                }
            }

            dataBuf = null;
            // PartsSubSetCode takes priority, with 略号 from the parts data as the fallback. Code
            // stays empty when neither read succeeds.
            if (fEnt.GetParameter("PartsSubSetCode", ref dataBuf))
            {
                Code = dataBuf;
            }
            else if (fEnt.GetPartsData("略号", ref dataBuf))
            {
                Code = dataBuf;
            }
            Size = fEnt.GetFabricatePartsName();

            ContainerNode node = fEnt.GetContainerNode();

            // Non-joint fittings take their shape from the 加工タイプ property and their Name from the
            // large classification. Joints use the container node's movement shape and Code +
            // Size.
            if (!(fEnt is Joint))
            {
                string largeGroup;
                string type = fEnt.GetPropertyValue("加工タイプ");
                ShapeType = type;
                // Only two property values get their own codes; every other value, including empty
                // or missing, becomes V.
                if (type == "Yスト")
                {
                    ShapeType = "YS";
                }
                else if (ShapeType == "逆止め弁")
                {
                    ShapeType = "CV";
                }
                else
                {
                    ShapeType = "V";
                }

                // Name falls back in order: the large classification; Size when that is empty and
                // Code equals Size; Code + Size; then 名称. For example, an empty classification
                // with Code GV and Size 50A gives GV50A.
                largeGroup = fEnt.LargeClassification;
                Name = largeGroup;
                if (string.IsNullOrEmpty(largeGroup) &&
                    Code == Size)
                {
                    Name = Size;
                }
                else if (string.IsNullOrEmpty(Name) &&  !string.IsNullOrEmpty(Code))
                {
                    Name = Code + Size;
                }
                else if (string.IsNullOrEmpty(Name) && fEnt.GetPartsData("名称", ref dataBuf))
                {
                    Name = dataBuf;
                }
            }
            else
            {
                // Without a container node, a joint's ShapeType stays empty from Clear.
                if (node != null)
                {
                    dataBuf = node.Movement.ShapeType;
                    ShapeType = dataBuf;
                    // An S movement that can follow becomes F and skips every other mapping below.
                    if (dataBuf == "S" && node.Movement.CanFollow())
                    {
                        ShapeType = "F";
                    }
                    else
                    {
                        // A shape starting with S whose chained items on ports 1 and 2 differ in
                        // Size.Value1 is coded RS. For example, 50 on port 1 and 40 on port 2
                        // gives RS.
                        if (ShapeType.StartsWith("S") && fEnt.get_ChainedItem(1) != null && fEnt.get_ChainedItem(2) != null &&
                            fEnt.get_ChainedItem(1).Size.Value1 != fEnt.get_ChainedItem(2).Size.Value1)
                        {
                            ShapeType = "RS";
                        }
                        else if (fEnt.IsNipple())
                        {
                            ShapeType = "Ni";
                        }
                        else if (fEnt.IsPlug())
                        {
                            ShapeType = "P";
                        }
                        else if (ShapeType == "L-45")
                        {
                            ShapeType = "L45";
                        }
                        else if (fEnt.IsZMS())
                        {
                            ShapeType = "ZMS";
                        }
                        else if (fEnt.IsUnion())
                        {
                            ShapeType = "U";
                        }
                        else
                        {
                            // Any shape not caught above is cut to its first letter, so a shape
                            // T-90 would become T.
                            ShapeType = ShapeType.Substring(0, 1);
                        }
                    }
                }

                // A joint gets Code + Size as its Name only when it has a code; otherwise Name
                // stays empty in this form.
                if (!string.IsNullOrEmpty(Code))
                {
                    Name = Code + Size;
                }
            }

            // The 重量 parameter wins. Without it, an entity whose exact type is Valve uses the
            // valve weight lookup and every other entity uses the joint weight lookup.
            if (fEnt.GetParameter("重量", ref dataBuf))
            {
                Weight = StringConvert.ToDouble(dataBuf);
            }
            else if( fEnt.GetType() == typeof( ValleLia.Entities.Facility.Valve))
            {
                Weight = ValleLia.Application.WeightSettings.GetValveWeight(fEnt.PartsID.FullID, 0);
            }

            else
            {
                Weight = ValleLia.Application.WeightSettings.GetJointWeight(fEnt.PartsID.FullID, 0);
            }

            // The same IsFlange result also keeps jointType from turning true below.
            Flange = fEnt.IsFlange();

            // 通称 gives JointName, and 名称 gives LongName, which also fills JointName when 通称 was
            // missing or empty.
            if (fEnt.GetPartsData("通称"
                                , ref dataBuf))
            {
                JointName = dataBuf;
            }
            if (fEnt.GetPartsData("名称"
                                , ref dataBuf))
            {
                LongName = dataBuf;
                if (string.IsNullOrEmpty(JointName))
                {
                    JointName = LongName;
                }
            }

            PartsSheetID = fEnt.PartsSheetID;
            PartsFolderID = fEnt.PartsFolderID;
            PartsItemID = fEnt.PartsItemID;
            ID = fEnt.ID;

            SizeWithUnit = fEnt.GetFabricateSizeText();

            // A packing is labelled by its long name plus width, and that label also becomes Code
            // and JointName. For example, LongName X with Width 3 becomes X 3mm.
            if (packing)
            {
                Packing packingEnt = fEnt as Packing;
                if (packingEnt != null)
                {
                    double distance = packingEnt.Width;
                    LongName += " " + distance.ToString() + "mm";
                }
                dataBuf = LongName;
                Code = dataBuf;
                JointName = dataBuf;
            }

            // jointType turns true for anything that is not a packing, chip, flange, wedge or
            // exact Valve.
            if (!packing &&
                !fEnt.IsChip() &&
                !fEnt.IsFlange() &&
                !fEnt.IsWedge() &&
                !(fEnt.GetType() == typeof(ValleLia.Entities.Facility.Valve)))
            {
                jointType = true;
            }
            // 加工方法
            MethodWeld = fEnt.MethodDBWeld;
            MethodFlare = fEnt.MethodDBFlare;
            MethodGrooving = fEnt.MethodDBGrooving;
            MethodExpansion = fEnt.MethodDBExpansion;
            MethodClincher = fEnt.MethodDBClincher;
            MethodBend = fEnt.MethodDBBend;
            MethodBurring = fEnt.MethodDBBurring;

            return true;
        }

        /// <summary>
        /// Pipe-aware fill. On top of the one-argument data, it finds the port of fEnt that leads
        /// to pipe, that port's size and connect type, the wedge flag and the processing method
        /// from jMethod. For a Joint it also takes the angle in the plane given by pipeMat.
        /// </summary>
        public bool SetFabricateJoint(FacilityEntity fEnt, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat)
        {
            string dataBuf;

            Clear();
            if (fEnt == null)
            {
                return false;
            }
            // Kept so the packing block near the end can read the packing's parts item.
            Packing packingItem = null;
            if (fEnt.GetType() == typeof(Packing))
            {
                packing = true;
                packingItem = (Packing)fEnt;
                if (!packingItem.IsPacking())
                {
                    packing = false;
                }
            }
            else if (fEnt.GetType() == typeof(Machine) ||
                     fEnt.GetType() == typeof(Stem) ||
                     (fEnt.GetType() == typeof(UserPart) && !this.userPartsDisplay) ||
                     fEnt.GetType() == typeof(Header))
            {
                return false;
            }
            else
            {
                if (fEnt.IsPipe())
                {
                    if (fEnt.GetType() == typeof(Cell) ||
                        fEnt.GetType() == typeof(Chamber))
                    {
                        return false;
                    }
                }
            }

            dataBuf = null;
            if (fEnt.GetParameter("PartsSubSetCode", ref dataBuf))
            {
                Code = dataBuf;
            }
            else if (fEnt.GetPartsData("略号", ref dataBuf))
            {
                Code = dataBuf;
            }
            Size = fEnt.GetFabricatePartsName();
            // PortNo stays 0 unless a port whose node list ends at pipe is found. Every
            // port-dependent value below keys off this.
            PortNo = 0;

            ContainerNode node = fEnt.ContainerNode;
            if (node != null)
            {
                if (pipe != null)
                {
                    // The parent port is tried first. It is taken when its node list holds more
                    // than one node and the last node has pipe's ID.
                    if (node.PortNo.Parent != 0)
                    {
                        List<ContainerNode> nodeList;
                        nodeList = node.GetPortNoNodes(node.PortNo.Parent);
                        if (nodeList != null)
                        {
                            if (nodeList.Count > 1 && (nodeList[(nodeList.Count - 1)].ID == pipe.ID))
                            {
                                PortNo = node.PortNo.Parent;
                            }
                        }
                    }
                    // Branch ports are tried in order, and the loop stops at the first match, so a
                    // parent match always wins. For example, with no parent match and branch ports
                    // 2 and 3 both ending at the pipe, PortNo becomes 2.
                    for (int i = 0; i < node.PortNo.Branches.Count; i++)
                    {
                        if (PortNo != 0)
                        {
                            // ポートが決まったので終了
                            break;
                        }
                        if (node.PortNo[i] != 0)
                        {
                            List<ContainerNode> nodeList = node.GetPortNoNodes(node.PortNo[i]);
                            if (nodeList != null)
                            {
                                if (nodeList.Count> 1 && (nodeList[(nodeList.Count - 1)].ID == pipe.ID))
                                {
                                    PortNo = node.PortNo[i];
                                }
                            }
                        }
                    }
                    // Wedge is set only when both a node and a pipe exist; otherwise it stays
                    // false from Clear.
                    Wedge = node.IsWedgeNode();
                }
            }

            short port = PortNo;

            // With port 0 or no chained item on that port, PortSize stays 0 and ConnectTypeName is
            // left untouched.
            if (port != 0 && fEnt.get_ChainedItem(port) != null)
            {
                PortSize = fEnt.get_ChainedItem(PortNo).Size.Value1;
                ConnectTypeName = fEnt.get_ChainedItem(PortNo).ConnectTypeName;
            }

            // 名称を入れる
            if (!(fEnt is Joint))
            {
                string largeGroup;
                string type = fEnt.GetPropertyValue("加工タイプ");
                ShapeType = type;
                if (type == "Yスト")
                {
                    ShapeType = "YS";
                }
                else if (ShapeType == "逆止め弁")
                {
                    ShapeType = "CV";
                }
                else
                {
                    ShapeType = "V";
                }

                largeGroup = fEnt.LargeClassification;
                Name = largeGroup;
                if (string.IsNullOrEmpty(largeGroup) &&
                    Code == Size)
                {
                    Name = Size;
                }
                else if ( string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Code) )
                {
                    Name = Code + Size;
                }
                else if ( string.IsNullOrEmpty(Name) && fEnt.GetPartsData("名称", ref dataBuf))
                {
                    Name = dataBuf;
                }
            }
            else
            {
                if (node!=null)
                {
                    dataBuf = node.Movement.ShapeType;
                    ShapeType = dataBuf;
                    if (dataBuf == "S" && node.Movement.CanFollow())
                    {
                        ShapeType = "F";
                    }
                    else
                    {
                        if (ShapeType.StartsWith("S") && fEnt.get_ChainedItem(1) != null && fEnt.get_ChainedItem(2) != null &&
                            fEnt.get_ChainedItem(1).Size.Value1 != fEnt.get_ChainedItem(2).Size.Value1)
                        {
                            ShapeType = "RS";
                        }
                        else if (fEnt.IsNipple())
                        {
                            ShapeType = "Ni";
                        }
                        else if (fEnt.IsPlug())
                        {
                            ShapeType = "P";
                        }
                        else if (ShapeType == "L-45")
                        {
                            ShapeType = "L45";
                        }
                        else if (fEnt.IsZMS())
                        {
                            ShapeType = "ZMS";
                        }
                        else if (fEnt.IsUnion())
                        {
                            ShapeType = "U";
                        }
                        else
                        {
                            ShapeType= ShapeType.Substring(0, 1); 
                        }
                    }
                }

                // Unlike the one-argument form, a joint without a code takes Size alone as its
                // Name.
                if (!string.IsNullOrEmpty(Code))
                {
                    Name = Code + Size;
                }
                else
                {
                    Name = Size;
                }
            }

            if (fEnt.GetParameter("重量", ref dataBuf))
            {
                Weight = StringConvert.ToDouble(dataBuf);
            }
            else if (fEnt.GetType() == typeof(ValleLia.Entities.Facility.Valve))
            {
                Weight = ValleLia.Application.WeightSettings.GetValveWeight(fEnt.PartsID.FullID, 0);
            }
            else
            {
                Weight = ValleLia.Application.WeightSettings.GetJointWeight(fEnt.PartsID.FullID, 0);
            }
            if (fEnt.GetPartsData("通称"
                                , ref dataBuf))
            {
                JointName = dataBuf;
            }
            if (fEnt.GetPartsData("名称"
                                , ref dataBuf))
            {
                LongName = dataBuf;
                if (string.IsNullOrEmpty(JointName))
                {
                    JointName = LongName;
                }
            }
            Flange = fEnt.IsFlange();
            // Valve is set only by this form; the one-argument form leaves it false.
            Valve = fEnt.GetType() == typeof(ValleLia.Entities.Facility.Valve);

            PartsSheetID = fEnt.PartsSheetID;
            PartsFolderID = fEnt.PartsFolderID;
            PartsItemID = fEnt.PartsItemID;
            ID = fEnt.ID;
            // A missing jMethod, or an empty processing method from it, falls back to 切放し, the
            // same value Clear sets.
            if (jMethod != null)
            {
                ProcessingMethod = jMethod.ProcessingMethod;
                Method = jMethod.Method;            // 接続方法
                if (string.IsNullOrEmpty(ProcessingMethod))
                {
                    ProcessingMethod = "切放し";
                }
            }
            else
            {
                ProcessingMethod = "切放し";
            }
            // The raw movement shape is passed, not the mapped ShapeType, so a shape L-45 still
            // starts with L inside GetAngle.
            if (fEnt.GetType() == typeof(Joint) && pipe!=null && node != null)
            {
                // The angle is taken only for fittings whose exact type is Joint and that have a
                // pipe and a container node. All other fittings keep Angle at 0.
                Angle = GetAngle(fEnt, pipeMat, PortNo, node.Movement.ShapeType);
            }
            SizeWithUnit = fEnt.GetFabricateSizeText();

            if (packing)
            {
                Packing packingEnt = fEnt as Packing;
                if (packingEnt != null)
                {
                    double distance = packingEnt.Width;
                    LongName += " " + distance.ToString() + "mm";
                }
                dataBuf = LongName;
                Code = dataBuf;
                JointName = dataBuf;
                // For a real packing, the first chained item's connect type replaces the Method
                // copied from jMethod above.
                if (packingItem != null && packingItem.IsPacking())
                {
                    PartsItem item;
                    item = packingItem.GetPartsItem();
                    if (item != null)
                    {
                        if (item.ChainedItems != null && item.ChainedItems.Count > 0)
                        {
                            Method = item.ChainedItems[0].ConnectTypeName;
                        }
                    }
                }
            }

            if (!packing &&
                !fEnt.IsChip() &&
                !fEnt.IsFlange() &&
                !fEnt.IsWedge() &&
                !(fEnt.GetType() == typeof(ValleLia.Entities.Facility.Valve)))
            {
                jointType = true;
            }
            // 加工方法
            MethodWeld = fEnt.MethodDBWeld;
            MethodFlare = fEnt.MethodDBFlare;
            MethodGrooving = fEnt.MethodDBGrooving;
            MethodExpansion = fEnt.MethodDBExpansion;
            MethodClincher = fEnt.MethodDBClincher;
            MethodBend = fEnt.MethodDBBend;
            MethodBurring = fEnt.MethodDBBurring;

            return true;
        }

        /// <summary>
        /// 対象ジョイントを順番に積み上げていく
        /// </summary>
        /// <param name="fEnts"></param>
        /// <param name="pipe"></param>
        /// <param name="jMethod"></param>
        /// <param name="pipeMat"></param>
        /// <param name="overJoints"></param>
        public virtual void Set(List<FacilityEntity> fEnts, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat, List<FacilityEntity> overJoints)
        {
            // A null list leaves this instance untouched.
            if (fEnts != null)
            {
                if (jMethod != null)
                {
                    Method = jMethod.Method;
                    // An empty list with a joining method records the connection as 突合せ溶接, and no
                    // fitting data is filled.
                    if (fEnts.Count == 0)
                    {
                        ConnectTypeName = "突合せ溶接";
                    }
                }
                // movementFlag decides what fills this instance. If false, the last entity fills
                // it and the rest become follow joints; if true, every entity becomes a follow
                // joint. With [a, b, c], false gives this = c and follow [a, b]; true gives follow
                // [a, b, c].
                bool movementFlag = false;
                if (fEnts.Count>0)
                {
                    ContainerNode node;
                    FacilityEntity fEnt;
                    fEnt = fEnts[fEnts.Count - 1];
                    node = fEnt.GetContainerNode();
                    // movementFlag turns true when the last entity has no node or its node is not
                    // its own parent node. It stays false if the pipe is a nipple or the last
                    // entity is a nipple notch.
                    if (node == null || node != node.ParentNode)
                    {
                        if (!pipe.IsNipple() && !fEnt.IsNippleNotch())
                        {
                            movementFlag = true;
                        }
                    }
                    if (!movementFlag)
                    {
                        // This call runs Clear, which empties followJoints and overJoints, so it
                        // must come before those lists are built below.
                        Set(fEnts[fEnts.Count - 1], pipe, jMethod, pipeMat);
                    }
                }

                // The list is created before each child is tried, so it can exist yet stay empty.
                // Entities whose fill returns false are dropped.
                for (int i = 0; i < fEnts.Count; i++)
                {
                    if (i == (fEnts.Count - 1) && !movementFlag)
                    {
                        break;
                    }
                    if (followJoints == null)
                    {
                        followJoints = new List<FabricateJoint>();
                    }
                    // Each child is a plain FabricateJoint, not a subclass, and starts with
                    // userPartsDisplay false.
                    FabricateJoint joint = new FabricateJoint();
                    if (joint.Set(fEnts[i], pipe, jMethod, pipeMat))
                    {
                        followJoints.Add(joint);
                    }
                }
                // Here overJoints is the parameter. The built list is this.overJoints, filled one
                // child at a time with the same pipe, method and matrix.
                if (overJoints != null)
                {
                    for (int i = 0; i < overJoints.Count; i++)
                    {
                        if (this.overJoints == null)
                        {
                            this.overJoints = new List<FabricateJoint>();
                        }
                        FabricateJoint joint = new FabricateJoint();
                        if (joint.Set(overJoints[i], pipe, jMethod, pipeMat))
                        {
                            this.overJoints.Add(joint);
                        }
                    }
                }
                // The inner test reads the overJoints parameter, not the list built above.
                if (followJoints == null || followJoints.Count==0)
                {
                    if (overJoints == null || overJoints.Count==0)
                    {
                        // 設備機器や任意部品に接続する場合は、接続方法から加工方法を判定する
                        if (fEnts.Count > 0)
                        {
                            // When the run ends at a Machine or UserPart, the joining method and
                            // any non-empty processing method are taken straight from jMethod. A
                            // Machine fill is refused after Clear, which leaves only defaults.
                            if (fEnts[fEnts.Count - 1].GetType() == typeof(Machine) ||
                                fEnts[fEnts.Count - 1].GetType() == typeof(UserPart))
                            {
                                if (jMethod != null)
                                {
                                    Method = jMethod.Method;
                                    if (!string.IsNullOrEmpty(jMethod.ProcessingMethod))
                                    {
                                        ProcessingMethod = jMethod.ProcessingMethod;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        public virtual bool Set(FacilityEntity fEnt)
        {
            return SetFabricateJoint(fEnt);
        }

        /// <summary>
        /// The list form of Set calls this overload for this instance, so an override here changes
        /// how the last entity fills it.
        /// </summary>
        public virtual bool Set(FacilityEntity fEnt, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat)
        {
            return SetFabricateJoint(fEnt, pipe, jMethod, pipeMat);
        }

        /// <summary>
        /// The forms of Set and SetFabricateJoint that the spiral duct commands call: with
        /// userPartsDisplay a user part is collected as a joint (IsUserPart set) instead of being
        /// refused; otherwise they act as the forms without it.
        /// </summary>
        public virtual void Set(List<FacilityEntity> fEnts, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat, List<FacilityEntity> overJoints, bool userPartsDisplay)
        {
            // The flag holds for this instance only while the list is filled, and finally resets
            // it even on an exception. The child joints built inside are new instances and start
            // with it false.
            this.userPartsDisplay = userPartsDisplay;
            try
            {
                Set(fEnts, pipe, jMethod, pipeMat, overJoints);
            }
            finally
            {
                this.userPartsDisplay = false;
            }
        }

        public virtual bool Set(FacilityEntity fEnt, bool userPartsDisplay)
        {
            return SetFabricateJoint(fEnt, userPartsDisplay);
        }

        public virtual bool Set(FacilityEntity fEnt, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat, bool userPartsDisplay)
        {
            return SetFabricateJoint(fEnt, pipe, jMethod, pipeMat, userPartsDisplay);
        }

        public bool SetFabricateJoint(FacilityEntity fEnt, bool userPartsDisplay)
        {
            this.userPartsDisplay = userPartsDisplay;
            try
            {
                bool result = SetFabricateJoint(fEnt);
                // IsUserPart is set after the fill because the fill's Clear resets it. It is true
                // only for a successful fill of an entity whose exact type is UserPart.
                IsUserPart = result && fEnt.GetType() == typeof(UserPart);
                return result;
            }
            finally
            {
                this.userPartsDisplay = false;
            }
        }

        public bool SetFabricateJoint(FacilityEntity fEnt, FacilityEntity pipe, PartsSubSetPipeJoiningMethod jMethod, Matrix pipeMat, bool userPartsDisplay)
        {
            // Same flag handling and IsUserPart rule as the one-entity form, wrapped around the
            // pipe-aware fill.
            this.userPartsDisplay = userPartsDisplay;
            try
            {
                bool result = SetFabricateJoint(fEnt, pipe, jMethod, pipeMat);
                IsUserPart = result && fEnt.GetType() == typeof(UserPart);
                return result;
            }
            finally
            {
                this.userPartsDisplay = false;
            }
        }

        public string GetFollowJointsNames()
        {
            // Joins the names of follow joints that are neither packings nor welds with the 、
            // separator. For example, [E50A, packing, T40A] gives E50A、T40A, and a null list gives
            // an empty string.
            StringBuilder stb = new StringBuilder();
            if (followJoints == null)
            {
                return stb.ToString();
            }

            for (int i = 0; i < followJoints.Count; i++)
            {
                // IsWeld decides by the follow joint's sheet and folder IDs.
                if (!followJoints[i].packing && !followJoints[i].IsWeld())
                {
                    if (stb.Length > 0)
                    {
                        stb.Append("、");
                    }
                    stb.Append(followJoints[i].Name);
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// 継手の角度を求める
        /// </summary>
        /// <param name="fEnt"></param>
        /// <param name="toPlane"></param>
        /// <param name="portNo"></param>
        /// <param name="shapeType"></param>
        /// <returns></returns>
        public double GetAngle(FacilityEntity fEnt, Matrix toPlane, Int16 portNo, string shapeType)
        {
            // 座標系に注意
            if (fEnt != null &&
                !string.IsNullOrEmpty(shapeType) &&
                portNo!=0)
            {
                // Reached only with an entity, a non-empty shape and a non-zero port; otherwise
                // the method returns 0.
                double angle;
                // port2 is the port whose direction is measured, chosen by the shape's first
                // letter and the port facing the pipe. L and Y pair ports 1 and 2; T measures port
                // 3 unless the pipe is on 3; X and Z measure port 3 from ports 1 and 2, and port 1
                // otherwise.
                Int16 port2 = 0;
                if (shapeType.StartsWith("L"))
                {
                    if (portNo == 1)
                    {
                        port2 = 2;
                    }
                    else
                    {
                        port2 = 1;
                    }
                }
                else if (shapeType.StartsWith("T"))
                {
                    if (portNo == 3)
                    {
                        port2 = 1;
                    }
                    else
                    {
                        port2 = 3;
                    }
                }
                else if (shapeType.StartsWith("X"))
                {
                    switch (portNo)
                    {
                        case 1:
                        case 2:
                            {
                                port2 = 3;
                                break;
                            }
                        default:
                            {
                                port2 = 1;
                                break;
                            }
                    }
                }
                else if (shapeType.StartsWith("Y"))
                {
                    if (portNo == 1)
                    {
                        port2 = 2;
                    }
                    else
                    {
                        port2 = 1;
                    }
                }
                else if (shapeType.StartsWith("Z"))
                {
                    switch (portNo)
                    {
                        case 1:
                        case 2:
                            {
                                port2 = 3;
                                break;
                            }
                        default:
                            {
                                port2 = 1;
                                break;
                            }
                    }
                }
                else
                {
                    return 0;
                }

                if (port2 != 0)
                {
                    // A port2 missing from ChainedItems gives 0 and leaves Vector unchanged.
                    if (fEnt.ChainedItems.ContainsKey(port2))
                    {
                        // The direction is transformed by toPlane and stored in Vector, so reading
                        // the angle also changes this field.
                        Vector = fEnt.get_ChainedItem(port2).Vector * toPlane;
                        angle = Vector.AngleXY();
                        // A result near 0 becomes exactly 0, and one near -180 becomes 180, so it
                        // matches a joint measured at 180 when Equals compares Angle.
                        if (Calc.IsNearZero(angle))
                        {
                            return 0;
                        }
                        else if (Calc.IsNearValue(angle, -180))
                        {
                            return 180;
                        }
                        return angle;
                    }
                    return 0;
                }
                return 0;

            }
            return 0;
        }

        /// <summary>
        /// 指定したID以外の後工程のジョイントを削除する
        /// </summary>
        /// <param name="noDeleteID"></param>
        public void ClearFollowJoints(UInt32 noDeleteID)
        {
            if (followJoints!=null)
            {
                // Walks backwards so RemoveAt does not shift items not yet visited. Every joint
                // with the kept ID stays: IDs [5, 7, 5] with 5 kept leave [5, 5].
                for (int i = followJoints.Count-1; i >=0; i--)
                {
                    if (followJoints[i].ID != noDeleteID)
                    {
                        followJoints.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 継手を全て削除
        /// </summary>
        public void ClearFollowJoints()
        {
            // Sets the list to null rather than emptying it, which Equals treats differently from
            // an empty list.
            followJoints = null;
        }
        /// <summary>
        /// 重なったジョイントを全て削除
        /// </summary>
        public void ClearOverJoints()
        {
            overJoints = null;
        }

        /// <summary>
        /// パッキンかどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsPacking()
        {
            return packing;
        }

        /// <summary>
        /// 溶接の場合は true を返す
        /// </summary>
        /// <returns></returns>
        public bool IsWeld()
        {
            // Only the sheet and folder IDs are used; PartsItemID plays no part.
            return PartsID.IsWeld(new PartsID(PartsSheetID, PartsFolderID));
        }

        /// <summary>
        /// ﾊﾞｰﾘﾝｸﾞの場合は true を返す
        /// </summary>
        /// <returns></returns>
        public bool IsBurring()
        {
            // Burring is also decided by the sheet and folder IDs alone.
            PartsID pID = new PartsID(PartsSheetID, PartsFolderID);
            return pID.IsBurringSheet();
        }
        /// <summary>
        /// つば出し加工かどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsProcessingMethodFlare()
        {
            // Exact string comparisons against the processing method taken from jMethod. The
            // default 切放し matches none of these four tests.
            return ProcessingMethod == "管端つば出し加工";
        }

        /// <summary>
        /// 溝加工かどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsProcessingMethodGroovings()
        {
            return ProcessingMethod == "溝加工";
        }

        /// <summary>
        /// 拡管加工かどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsProcessingMethodExpansions()
        {
            return ProcessingMethod == "拡管加工";
        }

        /// <summary>
        /// ねじ切り加工かどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsProcessingMethodClinchers()
        {
            return ProcessingMethod == "ねじ切り加工";
        }

        /// <summary>
        /// 継手であるかどうかを返す
        /// </summary>
        /// <returns></returns>
        public bool IsJoint()
        {
            return jointType;
        }

        /// <summary>
        /// クローンを返す。内容以外は触らない
        /// </summary>
        /// <returns></returns>
        public virtual FabricateJoint Clone()
        {
            // Fields are copied one by one; PartsItemID and HideUnitChart are not, so the copy
            // keeps their defaults.
            FabricateJoint retv = new FabricateJoint();
            retv.Name = Name;
            retv.Code = Code;
            retv.Size = Size;
            retv.ShapeType = ShapeType;
            retv.Weight = Weight;
            retv.ID = ID;
            retv.IsUserPart = IsUserPart;
            retv.ProcessingMethod = ProcessingMethod;
            retv.Angle = Angle;
            retv.PortNo = PortNo;
            retv.ConnectTypeName = ConnectTypeName;
            retv.JointName = JointName;
            retv.LongName = LongName;
            retv.packing= packing;
            retv.SizeWithUnit= SizeWithUnit;
            retv.Method = Method;
            retv.jointType = jointType;
            retv.Wedge = Wedge;
            retv.Flange = Flange;
            retv.Vector = Vector;
            retv.PartsSheetID = PartsSheetID;
            retv.PartsFolderID = PartsFolderID;
            retv.Valve = Valve;
            retv.PortSize = PortSize;
            // Child lists are rebuilt from recursive clones, so the copy shares no joint object
            // with the original. A null list stays null.
            if (followJoints != null)
            {
                retv.followJoints = new List<FabricateJoint>();
                for (int i=0; i < followJoints.Count; i++)
                {
                    retv.followJoints.Add(followJoints[i].Clone());
                }
            }
            if (overJoints != null)
            {
                retv.overJoints = new List<FabricateJoint>();
                for (int i = 0; i < overJoints.Count; i++)
                {
                    retv.overJoints.Add(overJoints[i].Clone());
                }
            }

            retv.MethodWeld = MethodWeld;
            retv.MethodFlare = MethodFlare;
            retv.MethodGrooving = MethodGrooving;
            retv.MethodExpansion = MethodExpansion;
            retv.MethodClincher = MethodClincher;
            retv.MethodBend = MethodBend;
            retv.MethodBurring = MethodBurring;

            return retv;
        }

        /// <summary>
        /// 一致しているかどうかを返す
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // nullだったら一致しない
            if (obj == null)
            {
                return false;
            }
            FabricateJoint wkJoint = obj as FabricateJoint;
            // objがFabricateJointでなかったらfalse
            if (wkJoint == null)
            {
                return false;
            }

            // 継手サイズと重量と略号の一致チェック
            if (Size != wkJoint.Size)
            {
                return false;
            }
            // 継手サイズと重量と略号の一致チェック
            if (!Calc.IsNearValue(Weight, wkJoint.Weight))
            {
                return false;
            }
            // 継手サイズと重量と略号の一致チェック
            if (Code != wkJoint.Code)
            {
                return false;
            }

            // Name, ID, PortNo, PortSize, ConnectTypeName, Method, Flange, Valve and SizeWithUnit
            // are not compared, so joints from different entities with the same fitting data are
            // equal.
            if (ShapeType != wkJoint.ShapeType)
            {
                return false;
            }

            // Weight and Angle use Calc.IsNearValue, so tiny floating differences do not split
            // joints that are otherwise equal.
            if (!Calc.IsNearValue(Angle, wkJoint.Angle))
            {
                return false;
            }
            if (ProcessingMethod != wkJoint.ProcessingMethod)
            {
                return false;
            }

            if (JointName != wkJoint.JointName)
            {
                return false;
            }

            if (LongName != wkJoint.LongName)
            {
                return false;
            }

            if (packing!= wkJoint.packing)
            {
                return false;
            }
            if (Wedge != wkJoint.Wedge)
            {
                return false;
            }
            // Both child lists must be null, or both non-null with the same count and pairwise
            // equal items in the same order. An empty list never equals a null one.
            if (followJoints != null)
            {
                if (wkJoint.followJoints != null)
                {
                    if (followJoints.Count != wkJoint.followJoints.Count)
                    {
                        return false;
                    }
                    for (int i = 0; i < followJoints.Count; i++)
                    {
                        if (!followJoints[i].Equals(wkJoint.followJoints[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (wkJoint.followJoints != null)
                {
                    return false;
                }
            }
            if (overJoints != null)
            {
                if (wkJoint.overJoints != null)
                {
                    if (overJoints.Count != wkJoint.overJoints.Count)
                    {
                        return false;
                    }
                    for (int i = 0; i < overJoints.Count; i++)
                    {
                        if (!overJoints[i].Equals(wkJoint.overJoints[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (wkJoint.overJoints != null)
                {
                    return false;
                }
            }
            if (MethodWeld != wkJoint.MethodWeld)
            {
                return false;
            }
            if (MethodFlare != wkJoint.MethodFlare)
            {
                return false;
            }
            if (MethodGrooving != wkJoint.MethodGrooving)
            {
                return false;
            }
            if (MethodExpansion != wkJoint.MethodExpansion)
            {
                return false;
            }
            if (MethodClincher != wkJoint.MethodClincher)
            {
                return false;
            }
            if (MethodBend != wkJoint.MethodBend)
            {
                return false;
            }
            if (MethodBurring != wkJoint.MethodBurring)
            {
                return false;
            }
            return true;
        }

        public string GetGUID()
        {
            // Builds a key of LongName, Name and Size joined by a backslash: X, Y and Z give
            // X\Y\Z.
            string delim = "\\";
            return LongName + delim + Name + delim + Size;
        }
    }// class FabricateJoint
}// namespace ValleLia.Commands.Drawing
