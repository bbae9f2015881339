// Stands in for XNA's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent, which ran the
// system's gamer services each frame. Sign-in here completes inside Guide.ShowSignIn, so the
// component has nothing to run.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
