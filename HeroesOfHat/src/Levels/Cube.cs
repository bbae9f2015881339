using System.Collections.Generic;
using HeroesOfHat.Entity;
using Microsoft.Xna.Framework;
using Triangle;

namespace HeroesOfHat.Levels
{
    /// <summary>
    /// A cube structure that that partitions an segment of the game world. It holds all of the objects
    /// and terrain in a segment that has a specified height, width, and length.
    /// </summary>
    public struct Cube
    {
        /// <summary>
        /// The x coordinate of the cube.
        /// </summary>
        public int x;

        /// <summary>
        /// The y coordinate of the cube.
        /// </summary>
        public int y;

        /// <summary>
        /// The z coordinate of the cube.
        /// </summary>
        public int z;

        /// <summary>
        /// The terrain objects contained within the cube will be stored in this container.
        /// </summary>
        public List<Triangle.Triangle> terrainTriangles;

        /// <summary>
        /// The entities contained within the cube will be stored in this container.
        /// </summary>
        public List<WorldEntity> containedEntities;    // entities that should be efficient to findout in time
        

        /// <summary>
        /// The bounding volume of the cube itself.
        /// </summary>
        public BoundingBox BB;
        
        /// <summary>
        /// The constructor of the initializes a cube structure.
        /// </summary>
        /// <param name="x">The x coordinate of the cube in the game world.</param>
        /// <param name="y">The y coordinate of the cube in the game world.</param>
        /// <param name="z">The z coordinate of the cube in the game world.</param>
        /// <param name="b">The bounding volume of the cube.</param>
        public Cube(int x, int y, int z, BoundingBox b) 
        {
            // A default Cube, such as a new array element, has null lists; only this constructor
            // creates them. Cube is a struct, so copies share these lists, and changes through a
            // copy show in the original.
            terrainTriangles = new List<Triangle.Triangle>();
            containedEntities = new List<WorldEntity>();
            this.x = x; 
            this.y = y; 
            this.z = z;
            // The bounding box is stored as given and is never checked against x, y and z.
            BB = b;
        }
    }
}
