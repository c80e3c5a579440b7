// Namespaces that the game's files import. OBROFEN and OBROFEN.Save hold the game's own
// framework; ExtensionMethods its extension methods.
namespace OBROFEN
{
}

namespace OBROFEN.Save
{
}

namespace ExtensionMethods
{
}
