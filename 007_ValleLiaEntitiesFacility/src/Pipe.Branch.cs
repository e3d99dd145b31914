using System;
using System.Collections.Generic;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Pipe
    {
        /// <summary>
        /// The openings of the pipe for the CEQ export's branch fields 17 to 23 (the PipeOpening
        /// property set): one entry per chained item besides the two ends, each field a "|"-separated
        /// list in the order opening_length (along the axis from port 1), opening_height (the
        /// opening's size), opening_degree (its direction around the axis from the pipe's vector),
        /// opening_point, opening_vector, connecting_method and connecting_size. Empty when the pipe
        /// has no opening.
        /// </summary>
        private string[] GetCEQExportChainsPipeBranch(CEQExportFile ceqFile)
        {
            ChainedItem start = get_ChainedItem(1);
            ChainedItem end = get_ChainedItem(2);
            List<string>[] fields = new List<string>[7];
            for (int i = 0; i < fields.Length; i++)
                fields[i] = new List<string>();
            if (start == null || end == null)
                return new string[0];
            Point axis = (end.Point - start.Point).UnitVector();
            foreach (ChainedItem item in ChainedItems.Dictionary.Values)
            {
                if (item == null || item.No == 1 || item.No == 2)
                    continue;
                Point offset = item.Point - start.Point;
                double length = Point.Valvavan(offset, axis);
                Point radial = (item.Normal - axis * Point.Valvavan(item.Normal, axis)).UnitVector();
                double degree = System.Math.Atan2(Point.Valvavan(Point.Cross(start.Vector, radial), axis), Point.Valvavan(start.Vector, radial)) * 180.0 / System.Math.PI;
                fields[0].Add(length.ToString());
                fields[1].Add(item.Size.Value1.ToString());
                fields[2].Add(degree.ToString());
                fields[3].Add(item.Point.ToCEQString());
                fields[4].Add(item.Normal.ToCEQString());
                fields[5].Add(item.ConnectTypeName);
                fields[6].Add(item.Size.ToString());
            }
            if (fields[0].Count == 0)
                return new string[0];
            string[] values = new string[7];
            for (int i = 0; i < values.Length; i++)
                values[i] = string.Join("|", fields[i]);
            return values;
        }
    }
}
