/*
 * Builds a fixed quadtree over a rectangle so that rigid bodies can be filed by their bounding
 * boxes and later found by overlap. The tree is built once in the constructor. Add, Get and Clear
 * walk down to the depth-zero leaves, and only the leaves hold bodies. The tree stays in place
 * from frame to frame, and Clear empties only the leaf lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    class GridPiece
    {
        Vector2 xy, wh;
        int subs;
        List<RigidBody> bodies;
        GridPiece[] leaves;
        public GridPiece(Vector2 _xy, Vector2 _wh, int _subs)
        {
            xy = _xy;
            wh = _wh;
            subs = _subs;
            // A negative depth gets no list, so Add, Get and Clear need a tree built with depth
            // zero or more.
            if (_subs < 0) return;
            bodies = new List<RigidBody>();
            if (_subs == 0) return;
            // Each child covers half the width and half the height, so a depth of 2 yields 16
            // leaves. The children are ordered: minimum corner, +X, +Y, then both.
            _wh *= 0.5f;
            leaves = new GridPiece[4];
            leaves[0] = new GridPiece(new Vector2(_xy.X, _xy.Y), _wh, _subs - 1);
            leaves[1] = new GridPiece(new Vector2(_xy.X + _wh.X, _xy.Y), _wh, _subs - 1);
            leaves[2] = new GridPiece(new Vector2(_xy.X, _xy.Y+_wh.Y), _wh, _subs - 1);
            leaves[3] = new GridPiece(new Vector2(_xy.X + _wh.X, _xy.Y+_wh.Y), _wh, _subs - 1);
        }
        public void Add(RigidBody _body, Vector2 _min, Vector2 _max)
        {
            if (subs > 0)
            {
                foreach (GridPiece i in leaves) i.Add(_body, _min, _max);
            }
            else
            {
                // The overlap test includes touching edges, so a body on a shared border goes into
                // both leaves. A body can therefore sit in many leaves.
                if (_min.X > xy.X + wh.X || _min.Y > xy.Y + wh.Y || _max.X < xy.X || _max.Y < xy.Y) return;
                bodies.Add(_body);
            }            
        }
        public void Get(List<RigidBody> _list, Vector2 _min, Vector2 _max)
        {
            if (subs > 0)
            {
                foreach (GridPiece i in leaves) i.Get(_list, _min, _max);
            }
            else
            {
                if (_min.X > xy.X + wh.X || _min.Y > xy.Y + wh.Y || _max.X < xy.X || _max.Y < xy.Y) return;
                // The Contains check removes duplicates from bodies stored in several leaves, at
                // linear cost per body.
                foreach (RigidBody i in bodies)
                    if (!_list.Contains(i)) _list.Add(i);                
            }
        }
        public void Clear()
        {
            if (subs > 0)
            {
                foreach (GridPiece i in leaves) i.Clear();
            }
            else
            {
                // Only the lists are emptied, and the subdivision is kept for reuse.
                bodies.Clear();
            }
        }
    }
}
