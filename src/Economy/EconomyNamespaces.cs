// Namespaces that the objective and reward files name in their usings; nothing these files use
// lives in them yet.
namespace OBROFEN.Save
{
}

namespace FullInspector
{
}

namespace Assets.Scripts.Model.Rewards
{
}
