// Stands in for the XNAnimation library's light settings: the EnabledLights choice and the point
// light whose colour and position the game sets on a SkinnedModel.
using Microsoft.Xna.Framework;

namespace XNAnimation.Effects
{
    /// <summary>
    /// How many lights shade a SkinnedModel. The callers spell "no light" as None or Zero and "light 0
    /// on" as One, PointLight0 or Directional0.
    /// </summary>
    public enum EnabledLights
    {
        One = 0,
        PointLight0 = One,
        Directional0 = One,
        None = 1,
        Zero = None
    }

    /// <summary>
    /// A light's colour and position.
    /// </summary>
    public class PointLight
    {
        public Vector3 Color { get; set; }

        public Vector3 Position { get; set; }
    }
}
