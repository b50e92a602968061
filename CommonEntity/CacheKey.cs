/*
 * Holds the key strings under which the FCS and TCL tokens are cached.
 */
namespace CommonEntity
{
    /// <summary>
    /// Redis 缓存键
    /// </summary>
    public class CacheKey
    {
        public const string FCSToken = "FCSToken";

        public const string TCLToken = "TCLToken";
    }
}
