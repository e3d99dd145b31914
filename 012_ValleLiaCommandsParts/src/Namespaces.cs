// Namespaces that SpotPartsCreate.14.cs imports (using BimInformation; using ConstructionTools;)
// and that no part of the tree holds: nothing of them is used, so they stand here empty.
namespace BimInformation { }
namespace ConstructionTools { }
