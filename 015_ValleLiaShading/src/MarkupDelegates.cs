using ValleLia.Tools;

namespace ValleLia.Shading
{
	/// <summary>A markup sub panel reports that a parameter of the edited items changed.</summary>
	public delegate void MarkupItemParameterChangedEventHandler(string key, string value);

	/// <summary>Gives the entities (external ID, entity ID) that an IFC GUID of a BCF file names.</summary>
	public delegate SceneCommentTargetEntityIDsDictionary GetEntityIDCallback(string guid);

	/// <summary>Gives the IFC GUID of an entity for a BCF file; false when it has none.</summary>
	public delegate bool GetEntityGuidCallback(uint externalID, uint entityID, ref string guid);

	/// <summary>The entity selection in the shading panel ended; null when it was cancelled.</summary>
	public delegate void EndSelectEntityEventHandler(EntityKeys selectedEntityKeys);
}
