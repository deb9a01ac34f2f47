// Stand-in for XNA 3.1 Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: nothing to pump.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Runs the gamer services for the game.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        /// <summary>Creates the component for the game.</summary>
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
