// The scripts name this namespace in using directives; none of its types is among them.
namespace WardrobeExt
{
}
