// Stand-in for EasyStorage's Language enum.
namespace EasyStorage
{
    /// <summary>
    /// A language EasyStorage can show its messages in.
    /// </summary>
    public enum Language
    {
        /// <summary>English.</summary>
        English,
    }
}
