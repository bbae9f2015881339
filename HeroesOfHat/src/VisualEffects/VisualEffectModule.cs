/*
 * Keeps a fixed pool of 25 short-lived smoke and spark effects for the gameplay scene and draws
 * them. AddEffect claims a free slot and sets its start values by type. Draw both ages each active
 * slot by the frame's elapsed time and renders it, so effects only advance while Draw is being
 * called. The meshes come from PreLoad, which the constructor runs once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Scenes;

namespace HeroesOfHat.VisualEffects
{
    public class VisualEffectModule
    {
        static int COUNT = 25;
        VisualEffect[] effectCollection;
        GamePlayScene scene;
        ModelMesh[] meshes;

        public VisualEffectModule(GamePlayScene scene)
        {
            this.scene = scene;
            effectCollection = new VisualEffect[COUNT];
            for (int i = 0; i < COUNT; i++)
                effectCollection[i] = VisualEffect.EmptyEffect();
            PreLoad();
        }

        /// <summary>
        /// Takes the first disabled slot; when all 25 are busy the request is dropped without
        /// notice.
        /// </summary>
        public void AddEffect(VisualEffectType type, Vector3 loc)
        {
            for (int i = 0; i < COUNT; i++)
            {
                if (!effectCollection[i].isEnabled)
                {
                    effectCollection[i].type = type;
                    effectCollection[i].pos = loc;
                    effectCollection[i].isEnabled = true;
                    effectCollection[i].alpha = 1;
                    switch (type)
                    {
                        // A spark starts small with a lifetime of .125, already under the .25 fade
                        // point, so it fades from its first frame: by the time it expires its
                        // alpha is about 1 - 2×.125 = .75 and its scale about .1 + 4×.125 = .6.
                        case VisualEffectType.Spark:
                            effectCollection[i].scale = .1f;
                            effectCollection[i].alpha = 1.0f;
                            effectCollection[i].lifeTime = .125f;
                            effectCollection[i].transitionMod = new Vector2(2, 4);
                            break;
                        // Other types live .5 s, grow from a scale of 1 to about 3, and fade at 4
                        // per second over their last .25 s, reaching about 0.
                        default:
                            effectCollection[i].scale = 1f;
                            effectCollection[i].alpha = 1f;
                            effectCollection[i].lifeTime = .5f;
                            effectCollection[i].transitionMod = new Vector2(4, 4);
                            break;
                    }


                    break;
                }
            }
        }
        public void PreLoad()
        {
            // The slot order must match the VisualEffectType values, since Draw picks
            // meshes[(int)type]: value 0 draws smoke and value 1 draws spark.
            meshes = new ModelMesh[2];
            Model m = scene.Content.Load<Model>("Models/Smoke");
            meshes[0] = m.Meshes[0];
            m = scene.Content.Load<Model>("Models/Spark");
            meshes[1] = m.Meshes[0];
        }
        public void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // The device blend state is saved and restored at the end, so the non-premultiplied
            // blending used for fading alpha does not carry over into later draws.
            BlendState temp = scene.SceneManager.GraphicsDevice.BlendState;
            scene.SceneManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            for (int i = 0; i < COUNT; i++)
            {
                if (effectCollection[i].isEnabled)
                {
                    effectCollection[i].lifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (effectCollection[i].lifeTime <= 0)
                    {
                        effectCollection[i].isEnabled = false;
                        effectCollection[i].alpha = 1f;
                        // An expired slot is freed without being drawn and is ready for AddEffect.
                        continue;
                    }
                    else if (effectCollection[i].lifeTime <= .25)
                    {
                        effectCollection[i].alpha -= (float)gameTime.ElapsedGameTime.TotalSeconds * effectCollection[i].transitionMod.X;
                    }
                    effectCollection[i].scale += (float)gameTime.ElapsedGameTime.TotalSeconds * effectCollection[i].transitionMod.Y;
                    int index = (int)effectCollection[i].type;
                    foreach (BasicEffect e in meshes[index].Effects)
                    {
                        e.Alpha = effectCollection[i].alpha;
                        e.AmbientLightColor = new Vector3(.33f, .33f, .33f);
                        e.World = Matrix.CreateScale(effectCollection[i].scale) * Matrix.CreateTranslation(effectCollection[i].pos);
                        e.View = viewMatrix;
                        e.Projection = projectionMatrix;
                        e.DiffuseColor = effectCollection[i].diffuse / e.Alpha;
                        e.EnableDefaultLighting();
                    }
                    meshes[index].Draw();
                }
            }

            scene.SceneManager.GraphicsDevice.BlendState = temp;
        }
    }
}
