/*
 * Options for the pipe parts list chart: three flags that turn on side notes for valves, flanges
 * and packings, all off by default. Copy first runs the base copy and then takes the three flags
 * only when the source is also a pipe unit option. For any other source the flags keep their
 * current values.
 */
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>                                       
    /// 配管部材リストオプション
    /// </summary>
    public class PipeUnitChartCreateOption : ChartCreateOption
    {
        /// <summary>
        /// 弁注釈あり
        /// </summary>
        public bool IsValveSideNote = false;

        /// <summary>
        /// フランジ注釈あり
        /// </summary>
        public bool IsFlangeSideNote = false;

        /// <summary>
        /// パッキン注釈あり
        /// </summary>
        public bool IsPackingSideNote = false;


        public override void Copy(ChartCreateOption option)
        {
            base.Copy(option);

            // A source of the base option type or another subclass passes the cast check as null,
            // so only the base fields are copied.
            PipeUnitChartCreateOption unitOption = option as PipeUnitChartCreateOption;
            if (unitOption != null)
            {
                this.IsValveSideNote = unitOption.IsValveSideNote;
                this.IsFlangeSideNote = unitOption.IsFlangeSideNote;
                this.IsPackingSideNote = unitOption.IsPackingSideNote;
            }
        }
    }
}
