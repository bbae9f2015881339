using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Triangle;
using Microsoft.Xna.Framework;

namespace HeroesOfHat.Levels
{
    /// <summary>
    /// Ray picking against triangle lists using Möller–Trumbore. Every hit is a distance along the
    /// ray direction, and NaN means no hit.
    /// </summary>
    static class RayIntersection
    {
        /// <summary>
        /// Takes a ray and a model and determines if the ray collides with any part
        /// of the model, returning the parametric value (0::1) for the collision
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static float RayIntersectsModel(Ray ray, Model model, Matrix modelTransform,
            Triangle.Triangle triangle)
        {
            // The ray is moved into model space so that the stored untransformed triangles can be
            // tested directly. This requires modelTransform to be invertible.
            Matrix inverseTrans = Matrix.Invert(modelTransform);
            ray.Position = Vector3.Transform(ray.Position, inverseTrans);
            ray.Direction = Vector3.TransformNormal(ray.Direction, inverseTrans);

            float result = float.NaN; // parametric value of distance traveled
            bool triangleFound = false;

            // Casts off the unbox operation
            Triangle.Triangle[] trianglesInLevel = (Triangle.Triangle[])((Dictionary<string, object>)model.Tag)["Triangles"];

            for (int i=0; i< trianglesInLevel.Length; ++i)
            {
                
                float value;
                RayIntersectsTriangle(ref ray,
                    ref trianglesInLevel[i].zero,
                    ref trianglesInLevel[i].one,
                    ref trianglesInLevel[i].two,
                    out value);

                // If the distance is less than the previous closest distance, set it to the element below...
                if (!(float.IsNaN(value)))
                {
                    // Keeps only the nearest hit. NaN means no hit yet, and NaN never compares
                    // less than any value.
                    if (float.IsNaN(result) || value < result)
                    {
                        result = value;
                        triangle.zero = trianglesInLevel[i].zero;
                        triangle.one = trianglesInLevel[i].one;
                        triangle.two = trianglesInLevel[i].two;
                        // The normal uses (two - zero) x (one - zero). Swapping these operands
                        // flips its direction.
                        triangle.normal = Vector3.Cross(triangle.two - triangle.zero, triangle.one - triangle.zero);
                        triangle.normal.Normalize();
                        triangleFound = true;
                    }
                }
            }

            // The chosen triangle is mapped back to world space. The distance stays in model space
            // units, which differ from world units when the transform scales.
            if (triangleFound)
            {
                triangle.zero = Vector3.Transform(triangle.zero, modelTransform);
                triangle.one = Vector3.Transform(triangle.one, modelTransform);
                triangle.two = Vector3.Transform(triangle.two, modelTransform);
                triangle.normal = Vector3.Cross(triangle.two - triangle.zero, triangle.one - triangle.zero);
                triangle.normal.Normalize();
            }
            // Return the distance to the model
            return result;
        }

        /// <summary>
        /// Takes a ray and a list of triangles and determines if the ray collides with any
        /// of them, returning the parametric value (0::1) for the collision
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="triangles"></param>
        /// <returns></returns>
        public static float RayIntersectsTriangles(Ray ray, List<Triangle.Triangle> triangles,
            Triangle.Triangle triangle)
        {
            // Triangles here are tested as given, with no transform. The out triangle is left
            // untouched when nothing is hit.
            float result = float.NaN; // parametric value of distance traveled

            for(int i=0; i<triangles.Count; ++i)
            {
                float value;
                RayIntersectsTriangle(ref ray, ref triangles[i].zero, ref
                    triangles[i].one, ref triangles[i].two, out value);

                // If the distance is less than the previous closest distance, set it to the element below...
                if (!(float.IsNaN(value)))
                {
                    if (float.IsNaN(result) || value < result)
                    {
                        result = value; // Result is the parametric value, similar to the slope value (such as m)
                        triangle.zero = triangles[i].zero;
                        triangle.one = triangles[i].one;
                        triangle.two = triangles[i].two;
                        triangle.normal = Vector3.Cross(triangle.two - triangle.zero, triangle.one - triangle.zero);
                        triangle.normal.Normalize();
                    }
                }
            }

            // Return the distance to the model
            return result;
        }

        /// <summary>
        /// Determines of the ray has intersected a triangle
        /// </summary>
        /// <param name="ray">Ray to check for an intersection</param>
        /// <param name="vertex1">First vertex of the triangle</param>
        /// <param name="vertex2">Second vertex of the triangle</param>
        /// <param name="vertex3">Third vertex of the triangle</param>
        /// <param name="result">returns the distance, parametric value of the intersection</param>
        private static void RayIntersectsTriangle(ref Ray ray,
                                ref Vector3 vertex1, ref Vector3 vertex2, ref Vector3 vertex3,
                                out float result)
        {
            Vector3 edge1;
            Vector3.Subtract(ref vertex2, ref vertex1, out edge1);

            Vector3 edge2;
            Vector3.Subtract(ref vertex3, ref vertex1, out edge2);

            Vector3 directionCrossEdge2;
            Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);

            float determinant;
            Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);

            // A near-zero determinant means the ray is parallel to the triangle plane. Hits from
            // either side count, because the sign is not checked.
            if (determinant > -Single.Epsilon && determinant < Single.Epsilon)
            {
                result = float.NaN;
                return;
            }

            float inverseDeterminant = 1f / determinant;

            Vector3 distanceVector;
            Vector3.Subtract(ref ray.Position, ref vertex1, out distanceVector);

            float triangleU;
            Vector3.Dot(ref distanceVector, ref directionCrossEdge2, out triangleU);
            triangleU *= inverseDeterminant;

            // u and v are barycentric coordinates. A hit needs u >= 0, v >= 0 and u + v <= 1.
            if (triangleU < 0f || triangleU > 1f)
            {
                result = float.NaN;
                return;
            }

            Vector3 distanceCrossEdge1;
            Vector3.Cross(ref distanceVector, ref edge1, out distanceCrossEdge1);

            float triangleV;
            Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);

            triangleV *= inverseDeterminant;

            if (triangleV < 0f || triangleU + triangleV > 1f)
            {
                result = float.NaN;
                return;
            }

            float distance;
            Vector3.Dot(ref edge2, ref distanceCrossEdge1, out distance);
            distance *= inverseDeterminant;

            // Hits behind the ray origin are rejected. A distance of 0, at the origin itself,
            // counts as a hit.
            if (distance < 0f)
            {
                result = float.NaN;
                return;
            }

            result = distance;
        }

        private static void RemakeTriangle(Triangle.Triangle tri, Vector3 z, Vector3 o, Vector3 t)
        {
            tri.zero = z;
            tri.one = o;
            tri.two = t;
            // Writes into the triangle passed in. The caller sees the change only if Triangle is a
            // reference type.
            tri.normal = Vector3.Cross(tri.two - tri.zero, tri.one - tri.zero);
            tri.normal.Normalize();
        }
        public static void RemakeTriangle(Triangle.Triangle tri, Triangle.Triangle toCopy)
        {
            tri.zero = toCopy.zero;
            tri.one = toCopy.one;
            tri.two = toCopy.two;
            tri.normal = Vector3.Cross(tri.two - tri.zero, tri.one - tri.zero);
            tri.normal.Normalize();
        }
    }    
}
