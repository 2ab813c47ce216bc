/*
 * Vertex layout for instanced particles, packed into 32 bytes: position (12), velocity (12), a
 * random Color (4) and a time float (4). The offsets in VertexElements follow this order, so
 * reordering the fields means moving the offsets with them.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrasaZo;

namespace DrasaZo
{
    /// <summary>
    /// Custom vertex structure for drawing instanced particles.
    /// </summary>
    struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        /// <summary>
        /// Sum of the element sizes, 12 + 12 + 4 + 4; this value must follow any change to the
        /// fields.
        /// </summary>
        public const int SizeInBytes = 32;

        /// <summary>
        /// Velocity and Time are bound to the Normal and TextureCoordinate usages, so a shader
        /// reads them under those semantics.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            // Element 0: Position
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),

            // Element 1: Velocity
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),

            // Element 2: Random
            new VertexElement(0, 24, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),

            // Element 3: Time
            new VertexElement(0, 28, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }
}
