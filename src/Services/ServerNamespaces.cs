// Namespaces that files name in their usings for the server's data types; nothing these files use
// lives in them yet.
namespace OBROFEN.Server
{
}

namespace RestDataStructures
{
}
