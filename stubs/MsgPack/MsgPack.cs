// Stand-in for MsgPack-CLI: the API files import its namespaces but call none of its members.
namespace MsgPack
{
}

namespace MsgPack.Serialization
{
}
