// Stand-in for the Android platform: Google Play services ads and analytics, whose namespaces the code names without using a class of them.
namespace Android.Gms.Ads
{
	internal static class NamespaceMarker
	{
	}
}

namespace Android.Gms.Analytics
{
	internal static class NamespaceMarker
	{
	}
}
