/*
 * Node variant that reports itself as a notch and as able to follow, and keeps MvNode's shape,
 * reverse-flag and persistence behaviour.
 */
using ValleLia.Tools;
using System;

namespace ValleLia.Entities.FacilityItems
{
    [Serializable]
    public class MvNotch : MvNode
    {
        public override bool IsNotch()
        {
            return true;
        }

        public override bool CanFollow()
        {
            return true;
        }

        public override Movement Clone()
        {
            MvNotch mvNotch;
            mvNotch = new MvNotch();
            mvNotch.Copy(this);
            return mvNotch;
        }

        public override string ToString()
        {
            string text;
            text = ")";
            string result = "MvNotch (" + this.OrignPoint + text;
            GC.KeepAlive(this);
            return result;
        }
    }
}
