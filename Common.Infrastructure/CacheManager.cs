namespace Common.Infrastructure
{
    /// <summary>
    /// An empty holder that the viewer's code names.
    /// </summary>
    public class CacheManager
    {
        public static CacheManager Instance { get; } = new CacheManager();
    }
}
