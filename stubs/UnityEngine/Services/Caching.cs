// Stand-in for UnityEngine's Caching (Unity is not available here): WWW.LoadFromCacheOrDownload
// always downloads and keeps no bundle cache, so cleaning finds nothing to remove.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
