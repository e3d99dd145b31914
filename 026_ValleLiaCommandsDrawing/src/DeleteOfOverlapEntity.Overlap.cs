using ValleLia.Entities;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
public partial class DeleteOfOverlapEntity
{
/// <summary>
/// Whether an entity is a candidate for the overlap search: an entity in the drawing of a kind
/// the program registers (the answer is kept per kind in calcDataDic). Parts of a module are not
/// candidates by themselves: the search takes them with their module base.
/// </summary>
private bool IsOverLapEntity(Entity entity, Dictionary<string, bool> calcDataDic, Dictionary<string, bool> colorDic, Dictionary<string, bool> strokeOpacityDic)
{
if(entity.IsModule && !entity.IsModuleBase)
return false;
if(!entity.IsStatusNormal)
return false;
string type = entity.TargetEntityType ?? entity.EntityType;
bool known;
if(!calcDataDic.TryGetValue(type, out known))
{
known = ValleLia.Application.EntityInfos[type] != null;
calcDataDic[type] = known;
}
return known;
}
}
}
