// The scripts name these namespaces in using directives; none of their types is among them.
namespace Assets.Events
{
}

namespace WardrobeExt
{
}
