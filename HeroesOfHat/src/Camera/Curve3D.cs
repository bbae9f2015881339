using Microsoft.Xna.Framework;

namespace HeroesOfHat.Camera
{
    /// <summary>
    /// Encapsulates the creation of a cinematic camera movement.
    /// </summary>
    class Curve3D
    {
        public Curve curveX = new Curve(), curveY = new Curve(), curveZ = new Curve();

        /// <summary>
        /// Constructor
        /// </summary>
        public Curve3D()
        {
            // After the last key the path repeats from the start, and before the first key it
            // holds the first value.
            curveX.PostLoop = curveY.PostLoop = curveZ.PostLoop = CurveLoopType.Cycle;
            curveX.PreLoop = curveY.PreLoop = curveZ.PreLoop = CurveLoopType.Constant;
        }

        /// <summary>
        /// Makes the curve tangents' smooth.
        /// </summary>
        public void setTangents()
        {
            curveX.ComputeTangents(CurveTangent.Smooth);
            curveY.ComputeTangents(CurveTangent.Smooth);
            curveZ.ComputeTangents(CurveTangent.Smooth);
        }

        /// <summary>
        /// Adds more information to the curve.
        /// </summary>
        /// <param name="point">point in the 3D space</param>
        /// <param name="time">time in the curve</param>
        public void AddPoint(Vector3 point, float time)
        {
            // Each axis gets its own key at the same time, so all three curves share the same key
            // times.
            curveX.Keys.Add(new CurveKey(time, point.X));
            curveY.Keys.Add(new CurveKey(time, point.Y));
            curveZ.Keys.Add(new CurveKey(time, point.Z));
        }

        /// <summary>
        /// Gets the point 
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public Vector3 GetPointOnCurve(float time)
        {
            return new Vector3() {
                X = curveX.Evaluate(time),
                Y = curveY.Evaluate(time),
                Z = curveZ.Evaluate(time)
            };
        }

        /// <summary>
        /// Clears the curve
        /// </summary>
        public void clearCurves()
        {
            curveX.Keys.Clear();
            curveY.Keys.Clear();
            curveZ.Keys.Clear();
        }

        /// <summary>
        /// Changes the post loop to constant
        /// </summary>
        public void changePostLoopConstant()
        {
            curveX.PostLoop = curveY.PostLoop = curveZ.PostLoop = CurveLoopType.Constant;
        }


        /// <summary>
        /// Changes the post loop to cycle
        /// </summary>
        public void changePostLoopCycle()
        {
            curveX.PostLoop = curveY.PostLoop = curveZ.PostLoop = CurveLoopType.Cycle;
        }
    }
}
