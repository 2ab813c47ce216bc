/*
 * Buckets rigid bodies into a uniform grid of size.X by size.Y cells covering zero to scale on
 * each axis. Add stores a body in every cell that its box (position plus or minus bb) overlaps.
 * Get gathers the distinct bodies from the cells a query box overlaps, and Clear empties every
 * cell so the grid can be refilled.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Box2D.Physics
{
    public class SpacialGrid
    {
        Vector2 scale;
        Point size;
        Vector2 invScale;
        Vector2 sizeFactor;
        List<RigidBody>[] grids;

        public SpacialGrid(Vector2 _scale, Point _size)
        {
            scale = _scale;
            size = _size;
            invScale = new Vector2(1.0f / scale.X, 1.0f / scale.Y);
            // Cells per world unit. With scale (100, 100) and size (10, 10) it is 0.1, so x = 35
            // maps to column 3.
            sizeFactor = new Vector2(invScale.X * size.X, invScale.Y * size.Y);
            grids = new List<RigidBody>[size.X * _size.Y];
            for (int i = 0; i < _size.X * _size.Y; i++)
                grids[i] = new List<RigidBody>();
        }
        public void Add(RigidBody _body)
        {
            Vector2 min = _body.position - _body.bb;
            Vector2 max = _body.position + _body.bb;
            // Indices are clamped into the grid, so a box that crosses an edge lands in the border
            // cells. A box lying wholly beyond the far edge gets a min index above the max, so it
            // is stored in no cell.
            Point minIndex = new Point((int)Math.Max(min.X * sizeFactor.X, 0),
                                       (int)Math.Max(min.Y * sizeFactor.Y, 0));
            Point maxIndex = new Point((int)Math.Min(max.X * sizeFactor.X, size.X - 1),
                                       (int)Math.Min(max.Y * sizeFactor.Y, size.Y - 1));
            for (int xx = minIndex.X; xx <= maxIndex.X; xx++)
                for (int yy = minIndex.Y; yy <= maxIndex.Y; yy++)
                    grids[yy * size.X + xx].Add(_body);
        }
        public List<RigidBody> Get(Vector2 _position, Vector2 _bb)
        {
            Vector2 min = _position - _bb;
            Vector2 max = _position + _bb;
            List<RigidBody> bodies = new List<RigidBody>();
            // A query box that lies entirely outside the covered area returns an empty list before
            // any index is computed.
            if ((min.X > scale.X) || (min.Y > scale.Y) || (max.X < 0.0f) || (max.Y < 0.0f))
                return bodies;
            Point minIndex = new Point((int)Math.Max(min.X * sizeFactor.X, 0.0f),
                                       (int)Math.Max(min.Y * sizeFactor.Y, 0.0f));
            Point maxIndex = new Point((int)Math.Min(max.X * sizeFactor.X, size.X - 1),
                                       (int)Math.Min(max.Y * sizeFactor.Y, size.Y - 1));
            for (int xx = minIndex.X; xx <= maxIndex.X; xx++)
                for (int yy = minIndex.Y; yy <= maxIndex.Y; yy++)
                    foreach (RigidBody b in grids[yy * size.X + xx])
                        if (!bodies.Contains(b))
                            bodies.Add(b);
            return bodies;
        }

        public void Clear()
        {
            foreach (List<RigidBody> l in grids)
                l.Clear();
        }
    }
}
