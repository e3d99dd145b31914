/*
 * Reads an XML file whose root holds Over elements, each with CategoryType, Gap and Half
 * attributes and optional Target children with the same attributes, into a list of HiddenOver
 * entries. Both levels skip non-element nodes and elements with other names. GetHiddenOver later
 * picks an entry by category. HiddenOver.GetHiddenState then resolves the gap and half flags for a
 * given target category, and a matching Target overrides the Over's own flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
	/// <summary>
	/// XMLからロードした、カテゴリごとの隠れ状態（隠す側と隠される対象）を保持するクラス
	/// </summary>
    public	class	HiddenStates
	{
        /// <summary>
        /// Only Load fills this list and nothing clears it, so repeated loads append, and earlier
        /// entries shadow later ones in GetHiddenOver.
        /// </summary>
        private List<HiddenOver> overs;

        public	HiddenStates()
		{
            overs = new List<HiddenOver>();
        }

        private List<HiddenTarget> LoadHiddenTargets(XmlElement xmlElement)
        {
            // Stays null when no Target child exists, so callers get null rather than an empty
            // list; GetHiddenState checks for that.
            List<HiddenTarget> hiddenTargets = null;
            foreach (var node in xmlElement.ChildNodes)
            {
	            if (!(node is XmlElement element))
                {
                    continue;
                }
	            if (element.Name != "Target")
                {
                    continue;
                }
	            HiddenTarget	t = new HiddenTarget();
	            t.CategoryType = StringConvert.ToEnum<CategoryTypes>(element.GetAttribute("CategoryType"));
	            // Only the exact string "True" sets a flag; "true", "1" or a missing attribute
	            // (GetAttribute gives an empty string) all give false.
	            t.Gap = (element.GetAttribute("Gap") == "True");
	            t.Half= (element.GetAttribute("Half") == "True");
                if (hiddenTargets == null)
                {
                    hiddenTargets = new List<HiddenTarget>();
				}
                hiddenTargets.Add(t);
            }

            return hiddenTargets;
        }

        public	bool	Load(string fileName)
		{
            XmlDocument    dom = new XmlDocument();

            // XmlDocument.Load throws on an unreadable file or malformed XML instead of returning
            // false.
            dom.Load(fileName);

            XmlElement     rootElement = dom.DocumentElement;
            if (rootElement == null)
            {
                return false;
            }

            foreach (var node in rootElement.ChildNodes)
            {
	            if (!(node is XmlElement element))
                {
                    continue;
                }
	            if (element.Name != "Over")
                {
                    continue;
                }

	            HiddenOver over = new HiddenOver();
	            over.CategoryType = StringConvert.ToEnum<CategoryTypes>(element.GetAttribute("CategoryType"));
	            over.Gap = (element.GetAttribute("Gap") == "True");
	            over.Half = (element.GetAttribute("Half") == "True");

	            // Targets may be null here when this Over has no Target children.
	            over.Targets = LoadHiddenTargets(element);

	            overs.Add(over);
            }

            return true;
        }

        public	HiddenOver	GetHiddenOver(CategoryTypes overType)
		{
	        // Returns the first loaded entry for the category, or null when none matches, so
	        // callers must check before calling GetHiddenState.
	        return (from over in overs where over.CategoryType == overType select over).FirstOrDefault();
        }

        public enum CategoryTypes
        {
	        None,
	        Pipe,
	        SinglePipe,
	        Duct,
	        SingleDuct,
	        General2D,
	        General3D,
	        Steel,
	        Architecture,
	        Machine,
	        Electric,
	        UnitChartShape,
	        // 呼び出し側が使う項目
	        CommonPlumbing = 12,
	        CommonText = 13,
	        DuctBox = 14,
	        ElectricalEquipment = 15,
	        ElectricalLight = 16,
	        General = 17,
	        HeatPipe = 18,
	        LifeEquipment = 19,
	        Permit = 20,
	        Piping = 21,
	        ThreeD = 22,
	        ThreeDObject = 23,
	        TwoD = 24,
	        SingleModel = 25,
	        SingleWire = 26,
	        Wire = 27,
	        その他 = 28,
        };

        public class HiddenTarget
        {
            internal CategoryTypes	CategoryType;
            internal bool	Gap;
            internal bool	Half;
		}
        public class HiddenOver
        {
            internal CategoryTypes	CategoryType;
            internal bool	Gap;
            internal bool	Half;
            internal List<HiddenTarget> Targets;

            public void GetHiddenState(CategoryTypes target, ref bool gap, ref bool half)
            {
	            // The Over's own flags are the defaults. Example: Over Gap=True, Half=False with a
	            // Target Pipe Gap=False, Half=True gives false/true for Pipe but true/false for
	            // Duct.
	            gap = Gap;
	            half = Half;

	            List<HiddenTarget> targets = Targets;
	            if (targets == null)
	            {
		            return;
	            }

	            HiddenTarget found = (from ht in targets where ht.CategoryType == target select ht).FirstOrDefault();
	            if (found == null)
                {
	                return;
                }

	            gap = found.Gap;
	            half = found.Half;
            }
		}
    }
}
