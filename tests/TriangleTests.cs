/*
 * Checks that a triangle's normal is unit length and flips from up to down when two vertices swap
 * order.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace HeroesOfHat.Tests
{
    public class TriangleTests
    {
        [Fact]
        public void NormalIsUnitLengthAndItsSideFollowsTheVertexOrder()
        {
            var zero = Vector3.Zero;
            var one = new Vector3(2, 0, 0);
            var two = new Vector3(0, 0, 3);

            var up = new Triangle.Triangle(zero, one, two);
            // Edges of lengths 2 and 3 at right angles have a cross product of length 6, so this
            // confirms normalization.
            Assert.Equal(1f, up.normal.Length(), 5);
            Assert.Equal(Vector3.Up, up.normal);

            var down = new Triangle.Triangle(zero, two, one);
            Assert.Equal(Vector3.Down, down.normal);
        }
    }
}
