/*
 * Builds a quadtree of fixed depth, in which each node with subs above zero splits its rectangle
 * into four equal children and only the depth-zero leaves hold bodies. Add sends a body's bounding
 * box down the tree, and every leaf it overlaps keeps a reference. Get walks the tree the same way
 * and gathers the bodies of the overlapping leaves into the caller's list. Clear empties every
 * leaf, so the tree can be refilled each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Box2D.Physics {
	class GridPiece {
		private Vector2 xy, wh;
		private int subs;
		private List<RigidBody> bodies;
		private GridPiece[] children;
		public GridPiece(Vector2 _xy, Vector2 _wh, int _subs) {
			xy = _xy;
			wh = _wh;
			subs = _subs;
			// subs must be zero or more. A negative value leaves bodies null, and the leaf
			// branches of Add, Get and Clear use that list.
			if(_subs < 0) return;
			bodies = new List<RigidBody>();
			if(_subs == 0) return;
			// Children get half the width and height. For example, wh (100,100) with subs 2 gives
			// four 50x50 children and sixteen 25x25 leaves.
			_wh *= 0.5f;
			children = new GridPiece[4];
			children[0] = new GridPiece(new Vector2(_xy.X, _xy.Y), _wh, _subs - 1);
			children[1] = new GridPiece(new Vector2(_xy.X + _wh.X, _xy.Y), _wh, _subs - 1);
			children[2] = new GridPiece(new Vector2(_xy.X, _xy.Y + _wh.Y), _wh, _subs - 1);
			children[3] = new GridPiece(new Vector2(_xy.X + _wh.X, _xy.Y + _wh.Y), _wh, _subs - 1);
		}
		public void Add(RigidBody _body, Vector2 _min, Vector2 _max) {
			if(subs > 0) {
				#pragma warning disable 168
				foreach(GridPiece g in children) g.Add(_body, _min, _max);
				#pragma warning restore 168
			} else {
				// The overlap test includes the edges, so a box touching a shared border is stored
				// in both leaves.
				if(_min.X > xy.X + wh.X || _min.Y > xy.Y + wh.Y || _max.X < xy.X || _max.Y < xy.Y) return;
				bodies.Add(_body);
			}
		}
		public void Get(List<RigidBody> _list, Vector2 _min, Vector2 _max) {
			if(subs > 0) {
				foreach(GridPiece g in children) g.Get(_list, _min, _max);
			} else {
				if(_min.X > xy.X + wh.X || _min.Y > xy.Y + wh.Y || _max.X < xy.X || _max.Y < xy.Y) return;
				foreach(RigidBody r in bodies) {
					// A body that spans several leaves would otherwise be added once per leaf. The
					// Contains check keeps each body in the list once, at the cost of a linear
					// scan.
					if(!_list.Contains(r)) _list.Add(r);
				}
			}
		}
		public void Clear() {
			if(subs > 0) {
				#pragma warning disable 168
				foreach(GridPiece g in children) g.Clear();
				#pragma warning restore 168
			} else {
				bodies.Clear();
			}
		}
	}
}
