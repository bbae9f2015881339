/*
 * Drives the menu camera along two keyframed 3D curves, one for its position and one for its
 * look-at point, both keyed in milliseconds of the camera's own clock. The curve builders clear
 * both curves, choose a post-loop mode, add keyframes starting at the current clock value and
 * finish with setTangents. Update samples both curves at the clock, rebuilds the view and
 * projection matrices and only then advances the clock by the frame's elapsed time. The transition
 * builders start from the camera's current position and target, so a move begun mid-flight
 * continues from the pose already on screen.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Camera
{
    public class MenuCamera : CameraBase
    {
        private static float FOV = MathHelper.PiOver4;
        private static float nearClip = .01f;
        private static float farClip = 1000f;

        /// <summary>
        /// Camera clock in milliseconds; only Update advances it, and the curve builders read it as
        /// the key of their first keyframe, so new curves start at the current moment rather than
        /// at zero.
        /// </summary>
        double time;
        private Curve3D cameraCurvePosition = new Curve3D();
        private Curve3D cameraCurveLookat = new Curve3D();
        /// <summary>
        /// These are static, so constructing any MenuCamera overwrites the values captured by
        /// earlier instances.
        /// </summary>
        private static int screenWidth;
        private static int screenHeight;
        private static float aspectRatio;

        public MenuCamera(GraphicsDevice graphics) : base(graphics)
        {
            screenWidth = graphics.Viewport.Width;
            screenHeight = graphics.Viewport.Height;
            aspectRatio = graphics.Viewport.AspectRatio;

            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                                            FOV,
                                            graphics.Viewport.AspectRatio,
                                            nearClip,
                                            farClip);


            time = 0;
        }

        /// <summary>
        /// Holds the camera still with a single keyframe per curve at the current clock: the
        /// level-select position looking at (6, 5, 0), the same pose that initSelectPlayCurve ends
        /// on.
        /// </summary>
        public void initCameraFromGameplay()
        {
            cameraCurveLookat.clearCurves();
            cameraCurvePosition.clearCurves();

            cameraCurveLookat.changePostLoopConstant();
            cameraCurvePosition.changePostLoopConstant();

            float t = (float)time;
            cameraCurvePosition.AddPoint(HoHConstants.CameraConstants.LEVEL_SELECT_CAMERA_POS, t);
            cameraCurveLookat.AddPoint(new Vector3(6,5,0), t);

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }

        /// <summary>
        /// Sampling happens before the clock advances, so the first Update after a builder samples
        /// exactly that builder's first keyframe.
        /// </summary>
        public override void  Update(GameTime gameTime)
        {
            cameraPosition = cameraCurvePosition.GetPointOnCurve((float)time);
             LocationToWatch = cameraCurveLookat.GetPointOnCurve((float)time);

            viewMatrix = Matrix.CreateLookAt(cameraPosition,cameraTarget,Vector3.Up);

            // Rebuilt each frame from the aspect ratio captured at construction, so it matches the
            // constructor's matrix unless a later instance has replaced the shared static value.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                FOV,
                aspectRatio,
                nearClip,
                farClip);

            // Milliseconds, the same unit as the keyframe offsets such as 1000, 1750 and 10000
            // below.
            time += gameTime.ElapsedGameTime.TotalMilliseconds;
        }
       
        /// <summary>
        /// Idle loop for the start screen: at clock T the position keys fall at T, T+1000, T+11000,
        /// T+21000, T+31000 and T+41000. The first two are equal, which holds the camera still for
        /// one second. The last equals the first, so the path returns to its starting pose after
        /// each pass.
        /// </summary>
        public void initStartScreenCurve()
        {
            cameraCurvePosition.clearCurves();
            cameraCurveLookat.clearCurves();

            cameraCurvePosition.changePostLoopCycle();
            cameraCurveLookat.changePostLoopCycle();

            float t = (float)time;
            float t2 = (float)time; ;

            cameraCurvePosition.AddPoint(new Vector3(10, 20, 160), t);
            cameraCurveLookat.AddPoint(new Vector3(0, 10, 0), t);

            t2 += 1000;
            cameraCurvePosition.AddPoint(new Vector3(10, 20, 160), t2);
            cameraCurveLookat.AddPoint(new Vector3(0, 10, 0), t2);


            t2 += 10000;
            cameraCurvePosition.AddPoint(new Vector3(25, 20, 165), t2);
            cameraCurveLookat.AddPoint(new Vector3(0, 10, 0), t2);

            t2 += 10000;
            cameraCurvePosition.AddPoint(new Vector3(15, 15, 155), t2);
            cameraCurveLookat.AddPoint(new Vector3(10, 20, 0), t2);

            t2 += 10000;
            cameraCurvePosition.AddPoint(new Vector3(25, 20, 165), t2);
            cameraCurveLookat.AddPoint(new Vector3(0, 10, 0), t2);

            t2 += 10000;
            cameraCurvePosition.AddPoint(new Vector3(10, 20, 160), t2);
            cameraCurveLookat.AddPoint(new Vector3(0, 10, 0), t2);

            t2 += 10000;

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }

        /// <summary>
        /// Transition from the current pose toward the level-select position; for example, at clock
        /// 5000 the keys fall at 5000, 6750 and 8250. The look-at curve's last key is at 6750, so
        /// the target settles there while the position keeps travelling for another 1500 ms.
        /// </summary>
        public void initSelectPlayCurve()
        {
            cameraCurveLookat.clearCurves();
            cameraCurvePosition.clearCurves();

            cameraCurveLookat.changePostLoopConstant();
            cameraCurvePosition.changePostLoopConstant();

            float t = (float)time;
            // Starting from the current pose keeps the camera from jumping when the transition
            // begins.
            cameraCurvePosition.AddPoint(cameraPosition, t);
            cameraCurveLookat.AddPoint(cameraTarget, t);

            t += 1750;
            cameraCurvePosition.AddPoint(new Vector3(35, 4, 60), t);
            cameraCurveLookat.AddPoint(new Vector3(35, 5, 00), t);
            
            cameraCurvePosition.AddPoint(new Vector3(22, 10, 45), t);
            cameraCurveLookat.AddPoint(new Vector3(35, 5, 00), t);


            cameraCurvePosition.AddPoint(new Vector3(00, 8 ,20), t);
            cameraCurveLookat.AddPoint(new Vector3(6, 5, 0), t);

            t += 1500;
            cameraCurvePosition.AddPoint(HoHConstants.CameraConstants.LEVEL_SELECT_CAMERA_POS, t);

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }

        /// <summary>
        /// Follows the same route as initSelectPlayCurve with 500 ms steps, ending at (6, 8, 2) one
        /// second after the current clock instead of at the level-select position.
        /// </summary>
        public void initSpeedUpPlayCurve()
        {
            cameraCurveLookat.clearCurves();
            cameraCurvePosition.clearCurves();

            cameraCurveLookat.changePostLoopConstant();
            cameraCurvePosition.changePostLoopConstant();

            float t = (float)time;
            cameraCurvePosition.AddPoint(cameraPosition, t);
            cameraCurveLookat.AddPoint(cameraTarget, t);

            t += 500;
            cameraCurvePosition.AddPoint(new Vector3(35, 4, 60), t);
            cameraCurveLookat.AddPoint(new Vector3(35, 5, 00), t);

            cameraCurvePosition.AddPoint(new Vector3(22, 10, 45), t);
            cameraCurveLookat.AddPoint(new Vector3(35, 5, 00), t);

            cameraCurvePosition.AddPoint(new Vector3(00, 8, 20), t);
            cameraCurveLookat.AddPoint(new Vector3(6, 5, 0), t);

            t += 500;
            cameraCurvePosition.AddPoint(new Vector3(6, 8, 2), t);

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }

        /// <summary>
        /// Shortest variant: the position moves to (6, 8, 2) over 500 ms, while the look-at curve
        /// keeps only its starting key, the current target.
        /// </summary>
        public void initSpeedUpPlayCurveInHouse()
        {
            cameraCurveLookat.clearCurves();
            cameraCurvePosition.clearCurves();

            cameraCurveLookat.changePostLoopConstant();
            cameraCurvePosition.changePostLoopConstant();

            float t = (float)time;
            cameraCurvePosition.AddPoint(cameraPosition, t);
            cameraCurveLookat.AddPoint(cameraTarget, t);

            t += 500;
            cameraCurvePosition.AddPoint(new Vector3(6, 8, 2), t);

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }


        public void initSelectSettingsCurve()
        {
        }

        /// <summary>
        /// Runs the play route in reverse, back to the start-screen position (10, 20, 160) over
        /// 3000 ms, looking at (6, 5, 0) at the end.
        /// </summary>
        public void initLevelScreenExitCurve()
        {
            cameraCurveLookat.clearCurves();
            cameraCurvePosition.clearCurves();

            cameraCurveLookat.changePostLoopConstant();
            cameraCurvePosition.changePostLoopConstant();

            float t = (float)time;
            cameraCurvePosition.AddPoint(cameraPosition, t);
            cameraCurveLookat.AddPoint(cameraTarget, t);

            t += 1500;
            cameraCurvePosition.AddPoint(new Vector3(00, 8, 20), t);
            cameraCurveLookat.AddPoint(new Vector3(6, 5, 0), t);

            cameraCurvePosition.AddPoint(new Vector3(35, 4, 60), t);
            cameraCurveLookat.AddPoint(new Vector3(35, 5, 00), t);

            t += 1500;
            cameraCurvePosition.AddPoint(new Vector3(10, 20, 160), t);
            cameraCurveLookat.AddPoint(new Vector3(6, 5, 0), t);

            cameraCurvePosition.setTangents();
            cameraCurveLookat.setTangents();
        }
    }
}
