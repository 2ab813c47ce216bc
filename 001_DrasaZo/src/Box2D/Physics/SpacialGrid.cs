using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public class SpacialGrid
    {
        private Vector2 scale;
        private Point size;
        private Vector2 invScale;
        private Vector2 sizeFactor;

        List<RigidBody>[] grids;

        public SpacialGrid(Vector2 _scale, Point _size)
        {
            // Scale = world size
            // Size = grid size
            scale = _scale;
            size = _size;

            // Initialize grids
            invScale = new Vector2(1 / scale.X, 1 / scale.Y);
            sizeFactor = new Vector2(invScale.X * size.X, invScale.Y * size.Y);
            grids = new List<RigidBody>[size.X * _size.Y];
            for (int i = 0; i < _size.X * _size.Y; i++)
            {
                grids[i] = new List<RigidBody>();
            }
        }

        public void Add(RigidBody _body)
        {
            Vector2 min = _body.position - _body.bb;
            Vector2 max = _body.position + _body.bb;

            Point start = new Point((int)Math.Max(min.X * sizeFactor.X, 0), (int)Math.Max(min.Y * sizeFactor.Y, 0));
            Point end = new Point((int)Math.Min(max.X * sizeFactor.X, size.X - 1), (int)Math.Min(max.Y * sizeFactor.Y, size.Y - 1));

            for (int x = start.X; x <= end.X; x++)
            {
                for (int y = start.Y; y <= end.Y; y++)
                {
                    grids[y * size.X + x].Add(_body);
                }
            }
        }

        public List<RigidBody> Get(Vector2 _position, Vector2 _bb)
        {
            Vector2 min = _position - _bb;
            Vector2 max = _position + _bb;

            List<RigidBody> bodys = new List<RigidBody>();
            if (min.X > scale.X || min.Y > scale.Y || max.X < 0 || max.Y < 0) return bodys;

            Point start = new Point((int)Math.Max(min.X * sizeFactor.X, 0), (int)Math.Max(min.Y * sizeFactor.Y, 0));
            Point end = new Point((int)Math.Min(max.X * sizeFactor.X, size.X - 1), (int)Math.Min(max.Y * sizeFactor.Y, size.Y - 1));

            for (int x = start.X; x <= end.X; x++)
            {
                for (int y = start.Y; y <= end.Y; y++)
                {
                    foreach (RigidBody b in grids[y * size.X + x])
                    {
                        if(!bodys.Contains(b)) bodys.Add(b);
                    }
                }
            }

            return bodys;
        }

        public void Clear()
        {
            foreach(List<RigidBody> body in grids)
                body.Clear();
        }
    }
}
