// Stand-in for XNA 3.1 Microsoft.Xna.Framework.Input.Mouse: there is no mouse.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The mouse (absent).
    /// </summary>
    public static class Mouse
    {
        /// <summary>Moves the cursor (does nothing).</summary>
        public static void SetPosition(int x, int y)
        {
        }
    }
}
