/*
 * An abstract layer over NumberingPipeItem that adds real-line length, unit weight and a note
 * list. These default to zero, and GetNotes returns a new empty list on each call.
 */
#pragma warning disable
using System.Collections.Generic;
                using ValleLia.Databases;
                using ValleLia.Drawing;
                using ValleLia.Entities;
                using ValleLia.Entities.Facility;
                using ValleLia.Math;
                using ValleLia.Shading;
					using ValleLia.Entities.Architecture;
				using ValleLia.Entities.Drawing;
				using ValleLia.Entities.General;
				using ValleLia.Primitives;
				using static ValleLia.Application;
namespace ValleLia.Commands.Fabricate{
public abstract class NumberingPipeRouteBaseItem:NumberingPipeItem{
public virtual double LengthRealLines{get{
return 0.0;
}}
public virtual double UnitWeight{get{
return 0.0;
}}
public virtual List<string> GetNotes(Database database){
return new List<string>();
}
}}
#pragma warning restore
