// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Net.NetworkSessionProperties: eight optional ints.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The eight values that describe a session, used to find matching sessions; null means "any".
    /// </summary>
    public class NetworkSessionProperties
    {
        private int?[] values = new int?[8];

        /// <summary>Gets or sets one value (index 0 to 7).</summary>
        public int? this[int index]
        {
            get { return this.values[index]; }
            set { this.values[index] = value; }
        }
    }
}
