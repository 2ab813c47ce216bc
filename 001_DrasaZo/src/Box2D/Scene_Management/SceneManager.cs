/*
 * Buckets physics bodies into a uniform grid covering world coordinates 0 to scale, so collision
 * checks only need to compare bodies that share a cell. Moving bodies go into one array of
 * per-cell lists and stationary bodies into a parallel array. The constructor allocates every cell
 * list once, and Add puts a body into every cell its bounding box overlaps. Clear empties all
 * lists but keeps them allocated, so the grid can be refilled each pass without new lists.
 */
using DrasaZo;
using System;
using Box2D.Physics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Box2D.Scene_Management
{
    public class SceneManager
    {

        Point size;
        Vector2 scale;
        Vector2 scaleFactor;

        public List<RigidBody>[] active;
        public List<RigidBody>[] inactive;

        public SceneManager(Point _size, Vector2 _scale)
        {
            size = _size;
            scale = _scale;
            // Cells per world unit on each axis; with size 10x10 and scale 100x100 it is 0.1, so a
            // world X of 25 falls in cell column 2.
            scaleFactor = new Vector2(_size.X/_scale.X, _size.Y/_scale.Y);
            active = new List<RigidBody>[_size.X * _size.Y];
            inactive = new List<RigidBody>[_size.X * _size.Y];
            for (int i = 0; i < _size.X * _size.Y; i++)
            {
                active[i] = new List<RigidBody>();
                inactive[i] = new List<RigidBody>();
            }
        }

        public void Add(RigidBody _body)
        {
            Vector2 tp1 = _body.position - _body.bb;
            Vector2 tp2 = _body.position + _body.bb;
            // A body lying entirely outside the world rectangle is not stored in any cell.
            if (tp1.X > scale.X || tp1.Y > scale.Y || tp2.X < 0 || tp2.Y < 0)
                return;
            // Clamping to the grid keeps a body that is partly outside in the edge cells; a body
            // at (25,35) with bb (5,5) spans (20,30)-(30,40), which at factor 0.1 covers cells
            // 2..3 by 3..4.
            Point point1 = new Point((int)Math.Max(0,tp1.X * scaleFactor.X),(int)Math.Max(0,tp1.Y * scaleFactor.Y));
            Point point2 = new Point((int)Math.Min(size.X-1,tp2.X * scaleFactor.X),(int)Math.Min(size.Y-1,tp2.Y * scaleFactor.Y));
            if (_body.moving)
            {
                for (int i = point1.X; i <= point2.X; i++ )
                {
                    for (int j = point1.Y; j <= point2.Y; j++)
                    {
                        active[i * size.X + j].Add(_body);
                    }
                }
            }
            else
            {
                for (int i = point1.X; i <= point2.X; i++)
                {
                    for (int j = point1.Y; j <= point2.Y; j++)
                    {
                        inactive[i * size.X + j].Add(_body);
                    }
                }
            }
        }

        public void Clear()
        {
            foreach (List<RigidBody> b in active)
            {
                b.Clear();
            }
            foreach (List<RigidBody> b in inactive)
            {
                b.Clear();
            }
        }

    }
}
