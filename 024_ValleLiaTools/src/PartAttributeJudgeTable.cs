/*
 * Wraps two helpers that answer questions about joining-method ("connect type") names: one judges
 * whether a name belongs to a category, and one supplies value lists by domain. Both are filled by
 * Load from the root's SpecListID children whose ID attribute is "接合工法タイプ", so Load should run
 * before the predicates or lists are used. The remaining methods edit connect type name strings,
 * removing the packing markers or removing and re-adding the canvas markers, and map a name to a
 * canvas state of "あり", "なし", "未設定" or an empty string.
 */
namespace ValleLia.Tools
{
    using System.Windows.Forms;
    using System.Xml;

    public class PartAttributeJudgeTable
    {
        /// <summary>
        /// Receives the JudgeKey elements in Load and backs every Is... predicate, plus the canvas
        /// checks in the name-editing methods below.
        /// </summary>
        private JudgeConnectType judgeConnectType;
        /// <summary>
        /// Receives the ListID elements in Load and backs the four Get...ConnectTypeList methods.
        /// </summary>
        private ListConnectType listConnectType;

        /// <summary>
        /// Both helpers are created here, and Load is the only member of this class that passes
        /// them XML.
        /// </summary>
        public PartAttributeJudgeTable()
        {
            this.judgeConnectType = new JudgeConnectType();
            this.listConnectType = new ListConnectType();
        }

        /// <summary>
        /// Each Is... method from here on passes the value straight to the matching predicate on
        /// judgeConnectType and returns its answer unchanged, so this class adds no matching rules
        /// of its own.
        /// </summary>
        public bool IsRectDuctFlangeConnectType(string value)
        {
            return this.judgeConnectType.IsRectDuctFlangeConnectType(value);
        }

        public bool IsCircleDuctFlangeConnectType(string value)
        {
            return this.judgeConnectType.IsCircleDuctFlangeConnectType(value);
        }

        public bool IsRectNeckConnectType(string value)
        {
            return this.judgeConnectType.IsRectNeckConnectType(value);
        }

        public bool IsCircleNeckConnectType(string value)
        {
            return this.judgeConnectType.IsCircleNeckConnectType(value);
        }

        public bool IsSpiralDuctConnectType(string value)
        {
            return this.judgeConnectType.IsSpiralDuctConnectType(value);
        }

        public bool IsDuctNotchFlangeConnectType(string value)
        {
            return this.judgeConnectType.IsDuctNotchFlangeConnectType(value);
        }

        public bool IsFlangeConnectType(string value)
        {
            return this.judgeConnectType.IsFlangeConnectType(value);
        }

        public bool IsFlareConnectType(string value)
        {
            return this.judgeConnectType.IsFlareConnectType(value);
        }

        public bool IsFlangePureWaterConnectType(string value)
        {
            return this.judgeConnectType.IsFlangePureWaterConnectType(value);
        }

        public bool IsFlangeUnionConnectType(string value)
        {
            return this.judgeConnectType.IsFlangeUnionConnectType(value);
        }

        public bool IsFlangeCFConnectType(string value)
        {
            return this.judgeConnectType.IsFlangeCFConnectType(value);
        }

        public bool IsFlangeConnectType_JoiningMethod(string value)
        {
            return this.judgeConnectType.IsFlangeConnectType_JoiningMethod(value);
        }

        public bool IsWeldConnectType_JoiningMethod(string value)
        {
            return this.judgeConnectType.IsWeldConnectType_JoiningMethod(value);
        }

        public bool IsNejiConnectType_JoiningMethod(string value)
        {
            return this.judgeConnectType.IsNejiConnectType_JoiningMethod(value);
        }

        public bool IsRubberbandConnectType(string value)
        {
            return this.judgeConnectType.IsRubberbandConnectType(value);
        }

        public bool IsMechanicalConnectType(string value)
        {
            return this.judgeConnectType.IsMechanicalConnectType(value);
        }

        public bool IsMechanicalGJConnectType(string value)
        {
            return this.judgeConnectType.IsMechanicalGJConnectType(value);
        }

        public bool IsDelWeldConnectType(string value)
        {
            return this.judgeConnectType.IsDelWeldConnectType(value);
        }

        public bool IsWeldConnectType(string value)
        {
            return this.judgeConnectType.IsWeldConnectType(value);
        }

        public bool IsInnerWeldConnectType(string value)
        {
            return this.judgeConnectType.IsInnerWeldConnectType(value);
        }

        public bool IsHousingConnectType(string value)
        {
            return this.judgeConnectType.IsHousingConnectType(value);
        }

        public bool IsGBStandardClampConnectType(string value)
        {
            return this.judgeConnectType.IsGBStandardClampConnectType(value);
        }

        public bool IsClampConnectType(string value)
        {
            return this.judgeConnectType.IsClampConnectType(value);
        }

        public bool IsConstrictionConnectType(string value)
        {
            return this.judgeConnectType.IsConstrictionConnectType(value);
        }

        public bool IsSUSmateHousingType(string value)
        {
            return this.judgeConnectType.IsSUSmateHousingType(value);
        }

        public bool IsExpansionPipeConvexConnectType(string value)
        {
            return this.judgeConnectType.IsExpansionPipeConvexConnectType(value);
        }

        public bool IsDuctileCastIronPipeTExpansionType(string value)
        {
            return this.judgeConnectType.IsDuctileCastIronPipeTExpansionType(value);
        }

        public bool IsDuctileCastIronPipeGXExpansionType(string value)
        {
            return this.judgeConnectType.IsDuctileCastIronPipeGXExpansionType(value);
        }

        public bool IsDuctileCastIronPipeNSExpansionType(string value)
        {
            return this.judgeConnectType.IsDuctileCastIronPipeNSExpansionType(value);
        }

        public bool IsElRackFittingConnectType(string value)
        {
            return this.judgeConnectType.IsElRackFittingConnectType(value);
        }

        public bool IsDuctCanvasRelatedConnectType(string value)  // キャンバス必要 or キャンバス不要 なコード か
        {
            return this.judgeConnectType.IsDuctCanvasRelatedConnectType(value);
        }

        public bool IsDuctCanvasNecessaryConnectType(string value)  // キャンバス必要なコード か
        {
            return this.judgeConnectType.IsDuctCanvasNecessaryConnectType(value);
        }

        public bool IsDuctCanvasUnnecessaryConnectType(string value)  // キャンバス不要なコード か
        {
            return this.judgeConnectType.IsDuctCanvasUnnecessaryConnectType(value);
        }

        public bool IsBusDuctSSTEdgeFlangeType(string value)
        {
            return this.judgeConnectType.IsBusDuctSSTEdgeFlangeType(value);
        }


        /// <summary>
        /// The list getters pass straight through to listConnectType, returning whatever it built
        /// from the ListID elements.
        /// </summary>
        public ValueList GetPipeConnectTypeList()
        {
            return this.listConnectType.GetPipeConnectTypeList();
        }

        public ValueList GetDuctConnectTypeList()
        {
            return this.listConnectType.GetDuctConnectTypeList();
        }

        public ValueList GetElRackConnectTypeList()
        {
            return this.listConnectType.GetElRackConnectTypeList();
        }

        public ValueList GetElPipeConnectTypeList()
        {
            return this.listConnectType.GetElPipeConnectTypeList();
        }


        public bool Load(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // With the resolver set to null, XmlDocument does not fetch external resources such as
            // DTDs or entities named in the file while loading.
            xmlDocument.XmlResolver = null;
            // A missing file or malformed XML raises an exception here; it is not turned into a
            // false result.
            xmlDocument.Load(fileName);
            XmlElement documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                return false;
            }
            // Only direct children of the root are examined, and every matching SpecListID element
            // is processed, so two matches both feed their contents to the helpers.
            foreach (XmlNode xmlNode in documentElement.ChildNodes)
            {
                XmlElement xmlElement = xmlNode as XmlElement;
                if (xmlElement != null && xmlElement.Name == "SpecListID" && xmlElement.GetAttribute("ID") == "接合工法タイプ")
                {
                    foreach (XmlNode node in xmlElement.ChildNodes)
                    {
                        XmlElement element2 = node as XmlElement;
                        if (element2 != null)
                        {
                            // Children with any other element name inside the matching SpecListID
                            // are ignored.
                            if (element2.Name == "ListID")
                            {
                                this.listConnectType.Load(element2);
                            }
                            else if (element2.Name == "JudgeKey")
                            {
                                this.judgeConnectType.Load(element2);
                            }
                        }
                    }
                }
            }
            // True means only that the root element existed; it is returned even when no matching
            // SpecListID was found and the helpers received nothing.
            return true;
        }


        // パッキン改定対応
        public string GetConnectTypeNameWithoutPackingModify(string connectTypeName)
        {
            // 判定と置換を分ける。
            if (string.IsNullOrEmpty(connectTypeName))
            {
                // A null or empty name is returned as it is, so the Replace calls below never run
                // on null.
                return connectTypeName;
            }

            string empty = "";
            string str2 = "(内パッキン)";
            // Every occurrence of both markers is removed, and the judge helper is not consulted.
            // For example, "フランジ(パッキン不要)" becomes "フランジ".
            string connectTypeNameWithoutPackingModify = connectTypeName.Replace("(パッキン不要)", empty).Replace(str2, empty);

            return connectTypeNameWithoutPackingModify;
        }

        public string GetCanvasTypeName(string connectTypeName)
        {
            // The necessary check comes before the unnecessary one, so a name both checks accept
            // yields "あり". A name that is canvas-related but passes neither check yields "未設定". A
            // name that is not canvas-related yields an empty string.
            if (this.judgeConnectType.IsDuctCanvasRelatedConnectType(connectTypeName))
            { 
                if (this.judgeConnectType.IsDuctCanvasNecessaryConnectType(connectTypeName))
                {
                    return "あり";
                }

                if (this.judgeConnectType.IsDuctCanvasUnnecessaryConnectType(connectTypeName))
                {
                    return "なし";
                }

                return "未設定";
            }
            else
            {
                return "";
            }
        }

        public string GetConnectTypeNameWithoutCanvasModify(string connectTypeName)
        {
            // 判定と置換を分ける。
            if (!this.judgeConnectType.IsDuctCanvasNecessaryConnectType(connectTypeName) 
                && !this.judgeConnectType.IsDuctCanvasUnnecessaryConnectType(connectTypeName))
            {
                return connectTypeName;
            }

            string empty = "";
            string str1 = "キャンバス";
            string str2 = "キャンバス不要";
            string str3 = "(キャンバス)";
            // The order matters. The parenthesised forms go first so no empty brackets are left
            // behind, and "キャンバス不要" is removed before "キャンバス" so that no stray "不要" remains. For
            // example, "フランジ(キャンバス不要)" becomes "フランジ", and "フランジ(溶接キャンバス不要)" becomes "フランジ(溶接)".
            string connectTypeNameWithoutCanvasModify = connectTypeName.Replace("(キャンバス不要)", empty).Replace(str3, empty).Replace(str2, empty).Replace(str1, empty);

            return connectTypeNameWithoutCanvasModify;
        }

        /// <summary>
        /// Reverses GetCanvasTypeName. The name's existing canvas marker is first stripped, then
        /// the marker matching the chosen state is added.
        /// </summary>
        public string GetConnectTypeNameByCanvasTypeName(string connectTypeName, string canvasTypeName)
        {
            // "未設定" leaves the name with no canvas marker at all.
            if (canvasTypeName == "未設定")
            {
                return GetConnectTypeNameWithoutCanvasModify(connectTypeName);
            }
            else if (canvasTypeName == "あり")
            {
                string connectTypeNameWithoutCanvasModify = GetConnectTypeNameWithoutCanvasModify(connectTypeName);

                // If the stripped name already has a bracket, the marker is placed inside it.
                // Replace acts on every ")", so a name with two bracketed groups gets the marker
                // in both. For example, "フランジ(溶接)" becomes "フランジ(溶接キャンバス)", while "フランジ" becomes
                // "フランジ(キャンバス)".
                if (connectTypeNameWithoutCanvasModify.Contains(")"))
                {
                    return connectTypeNameWithoutCanvasModify.Replace(")", "キャンバス)");
                }
                else
                {
                    return connectTypeNameWithoutCanvasModify + "(キャンバス)";
                }
            }
            else if (canvasTypeName == "なし")
            {
                string connectTypeNameWithoutCanvasModify = GetConnectTypeNameWithoutCanvasModify(connectTypeName);

                if (connectTypeNameWithoutCanvasModify.Contains(")"))
                {
                    // The "なし" branch works like the "あり" branch, using "キャンバス不要". For example,
                    // "フランジ(溶接)" becomes "フランジ(溶接キャンバス不要)".
                    return connectTypeNameWithoutCanvasModify.Replace(")", "キャンバス不要)");
                }
                else
                {
                    return connectTypeNameWithoutCanvasModify + "(キャンバス不要)";
                }

            }
            else
            {
                // Any other canvasTypeName, including an empty string, returns the name unchanged
                // and does not strip any marker.
                return connectTypeName;
            }
        }
    }
}
