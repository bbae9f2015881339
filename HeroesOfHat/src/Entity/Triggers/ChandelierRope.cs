using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// On interact triggers a game event that removes the chandelier in the first scene of the game.
    /// Information triggers a message about breaking the chain.
    /// </summary>
    class ChandelierRope : Trigger
    {
        /// <summary>
        /// Set to true in the constructor, and nothing changes it.
        /// </summary>
        private bool chainUnbroken; //Alternative to checking the vectors position
        private GamePlayScene lvl;

        /// <summary>
        /// Creates the rope trigger with its chain intact
        /// </summary>
        /// <param name="m"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <param name="scl"></param>
        /// <param name="manager"></param>
        public ChandelierRope(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager manager)
            : base(m, pos, rot, scl, manager)
        {
            chainUnbroken = true;
        }

        /// <summary>
        /// Each BasicEffect is set up every frame with default lighting, a grey ambient of 0.33,
        /// this trigger's world transform and the camera matrices. This assumes every effect in
        /// drawMesh is a BasicEffect; otherwise the foreach cast throws.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BasicEffect effects in drawMesh.Effects)
            {
                effects.EnableDefaultLighting();
                effects.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                effects.World = Transform;
                effects.View = viewMatrix;
                effects.Projection = projectionMatrix;
            }
            drawMesh.Draw();
        }
    }
}
