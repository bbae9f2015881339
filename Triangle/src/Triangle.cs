/*
 * Holds three corner points and, when built from them, a unit-length face normal.
 */
using Microsoft.Xna.Framework;

namespace Triangle
{

    public class Triangle
    {
        public Vector3 zero, one, two;
        public Vector3 normal;

        public Triangle() { }

        public Triangle(Vector3 z, Vector3 o, Vector3 t)
        {
            zero = z;
            one = o;
            two = t;
            // Operand order sets which side the normal faces; swapping them flips it.
            normal = Vector3.Cross(two - zero, one - zero);
            normal.Normalize();
        }
    }
}
