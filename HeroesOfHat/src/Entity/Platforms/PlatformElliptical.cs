using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using System;

namespace HeroesOfHat.Entity.Platforms
{
    /// <summary>
    /// A Platform moves back and forth between 2 points, 
    /// defined as angles around a central point.
    /// </summary>
    class PlatformElliptical : Platform
    {
        Vector3 a;
        Vector3 b;
        Vector3 c;

        float omega;
        float phi;

        /// <summary>
        /// Orbits an ellipse with foci f1, f2 once per period seconds; period zero gives infinite
        /// omega.
        /// </summary>
        public PlatformElliptical(Model model, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine,
            Vector3 f1, Vector3 f2, float period) : base(model, pos, rot, scl, engine)
        {
            this.physicsGroup = PhysicsGroup.Platform;
            omega = MathHelper.TwoPi / period;
            c = (f1 + f2) / 2;
            // f1 = c + a*(1, 0)
            // f2 = c + a*(-1, 0)
            // dist(c + a*d1, pos) + dist(c + a*d2, pos) = 2 * a
            // already know: pos = c + a*(sin(wt + phi), cos(wt + phi))
            // a is known
            float semiMajorAxis;
            Vector3 f1relative = f1 - pos;
            Vector3 f2relative = f2 - pos;
            // Half the summed distances to the foci, i.e. the semi-major axis length.
            semiMajorAxis = (f1relative.Length() + f2relative.Length()) / 2.0f;

            Vector3 relpos = pos - c;
            relpos.Normalize();

            a = f1 - c;
            float focalDistance = a.Length();
            a.Normalize();

            phi = (float)Math.Acos(Vector3.Dot(a, relpos));

            // Perpendicular to a in the plane of a and pos, for the minor axis.
            b = Vector3.Cross(a, Vector3.Cross(a, relpos));
            if (b.LengthSquared() > 0) b.Normalize();
            a *= semiMajorAxis;
            // Minor axis = sqrt(major² − focal²), e.g. 5 and 3 give 4.
            b *= (float)Math.Sqrt((semiMajorAxis * semiMajorAxis) - (focalDistance * focalDistance));
        }

        public override void Update(GameTime gameTime)
        {
            Vector3 newPos = 
                        c + a * (float)Math.Sin(omega * gameTime.TotalGameTime.TotalSeconds + phi) +
                            b * (float)Math.Cos(omega * gameTime.TotalGameTime.TotalSeconds + phi);
            // Only velocity is set; the platform is moved elsewhere using it.
            velocity = newPos - this.Position;
        }
    }
}
