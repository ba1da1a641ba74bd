// Stand-in for Unity Standard Assets' CrossPlatformInput: the namespace only (a using names it; nothing in it is called).
namespace UnityStandardAssets.CrossPlatformInput
{
	static class Namespace { }
}
