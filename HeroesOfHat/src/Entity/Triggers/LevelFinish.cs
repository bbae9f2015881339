/*
 * Ends the level after a delay once a hero reaches it. The first Hero to enter, while the level
 * does not yet report hasBegunFinish, is recorded as the winner, starts a wall-clock stopwatch and
 * calls PreFinish. Update then calls Finished once the level reports that it has begun finishing
 * and the stopwatch has passed 8000 milliseconds.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Users;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// LevelFinish trigger
    /// </summary>
    class LevelFinish : Trigger, ITriggerTarget
    {
        private Stopwatch finishDelay;
          public LevelFinish(Model m, Vector3 pos, Quaternion rot,
                    Vector3 scl, WorldManager engine)
              : base(m, pos, rot, scl, engine)
          {

              this.AddLink(this);
              this.finishDelay = new Stopwatch();
          }

          public void OnTriggerEnter(Trigger trigger, WorldEntity cause,GameTime gameTime)
          {

              // If the level already reports hasBegunFinish, a later entry leaves the winner and
              // the running delay untouched.
              if (cause is Hero  && !this.WorldManager.level.hasBegunFinish){
                  // Reset followed by Start clears any earlier reading, so the delay counts from
                  // this entry.
                  this.finishDelay.Reset();
                  this.finishDelay.Start();
                  this.WorldManager.level.winner = cause;
                 this.WorldManager.level.PreFinish();
              }
        }

          public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime gameTime)
          {

          }

          /// <summary>
          /// Update the LevelFinish if level is done
          /// </summary>
          /// <param name="time">Time passed since the last call to Update</param>
          public override void Update(GameTime  time)
          {
              base.Update(time);
               // Stopwatch measures real elapsed time rather than game time, so the wait is 8
               // seconds on the wall clock. The stopwatch is not checked until hasBegunFinish is
               // true.
               if(this.WorldManager.level.hasBegunFinish)
                   if (this.finishDelay.ElapsedMilliseconds > 8000)
                  this.WorldManager.level.Finished();
          }

          /// <summary>
          /// Draws the <see cref="LevelFinish"/>.
          /// </summary>
          /// <param name="viewMatrix">The view matrix.</param>
          /// <param name="projectionMatrix">The projection matrix.</param>
          /// <param name="gameTime">Time passed since the last call to Draw.</param>
          public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
          {
              foreach (BasicEffect effect in this.drawMesh.Effects)
              {
                  effect.EnableDefaultLighting();
                  effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                  effect.World = this.Transform;
                  effect.View = viewMatrix;
                  effect.Projection = projectionMatrix;
              }

              this.drawMesh.Draw();

          }
    }
}
