using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Cube = ValleLia.Primitives.Cube;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Base of the commands that reproduce the selected entities somewhere else (move, copy, rotate,
    /// reverse, stretch, rearrange, multiple reproduce).
    /// </summary>
    public abstract class Reproduce : CommandCommon
    {
    }
}
