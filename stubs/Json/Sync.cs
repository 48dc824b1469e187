// Replacement for Microsoft.WindowsAzure.MobileServices.Sync (not served by any registry); the code only imports the namespace.
namespace Microsoft.WindowsAzure.MobileServices.Sync
{
	/// <summary>
	/// An empty namespace is not written into the assembly, so this one type keeps the namespace
	/// visible to the projects that import it.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
