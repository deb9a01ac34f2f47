// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.SendDataOptions.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// How a packet is delivered.
    /// </summary>
    public enum SendDataOptions
    {
        /// <summary>Guaranteed, in the order sent.</summary>
        ReliableInOrder,
    }
}
