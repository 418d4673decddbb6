// Stand-in for the lab's STMCommon library (outside code): Strings.cs only imports the namespace,
// so an empty one, compiled with the control, is all it needs.
namespace STMCommon
{
}
