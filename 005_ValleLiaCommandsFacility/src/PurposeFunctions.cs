/*
 * Converts a purpose's numeric flow direction to and from its Japanese text labels, and checks
 * whether its category matches one fixed value.
 */
using static ValleLia.Tools.Patterns;

using Application = ValleLia.Application;

using System;
using ValleLia.Databases;
using ValleLia.Commands;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Entities.Architecture;
using ValleLia.Commands.Drawing;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Facility
{
    public class PurposeFunctions
    {
        /// <summary>
        /// Inverse of GetFlowDirectionText: for example, 往き sets 1, and reading it back yields 往き
        /// again.
        /// </summary>
        public static void SetFlowDirection(PurposeInfo purpose, string value)
        {
            if (value == "なし")
            {
                purpose.FlowDirection = -1;
            }
            else if (value == "往き")
            {
                purpose.FlowDirection = 1;
            }
            else if (value == "還り")
            {
                purpose.FlowDirection = 0;
            } // Else do nothing if the value is not recognized
        }
        public static string GetFlowDirectionText(PurposeInfo purpose)
        {
            switch (purpose.FlowDirection)
            {
                case -1: // No Flow
                    return "なし";
                case 0: // Return Flow
                    return "還り";
                case 1: // Outgoing Flow
                    return "往き";
                // Values outside -1 to 1 give an empty string, which SetFlowDirection ignores, so
                // writing this text back keeps the stored value.
                default: // Default
                    return "";
            }
        }
        public static bool IsElectric(PurposeInfo purpose)
        {
            // Exact ordinal string comparison, so a null Category gives false.
            return purpose.Category == "電気";
        }
    }
}
