/*
 * Sorts rigid bodies into a fixed grid of cells covering world space from zero to scale, so later
 * checks only need to compare bodies that share a cell. Moving bodies go to the active lists and
 * all others go to the inactive lists. Add never removes anything, so Clear must run before bodies
 * are re-added, or the cells collect duplicates.
 */
using Box2D.Physics;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Box2D.Scene_Management {
	public class SceneManager {
		private Point size;
		private Vector2 scale;
		private Vector2 scaleFactor;
	
		public List<RigidBody>[] active;
		public List<RigidBody>[] inactive;
		public SceneManager(Point _size, Vector2 _scale) {
			size = _size;
			scale = _scale;
			// Cells per world unit on each axis. For example, size (10,10) and scale (100,50) give
			// (0.1,0.2).
			scaleFactor = new Vector2(_size.X / _scale.X, _size.Y / _scale.Y);
			active = new List<RigidBody>[_size.X * _size.Y];
			inactive = new List<RigidBody>[_size.X * _size.Y];
			for(int i = 0; i < _size.X * _size.Y; i++) {
				active[i] = new List<RigidBody>();
				inactive[i] = new List<RigidBody>();
			}
		}
		public void Add(RigidBody _body) {
			// bb is treated as a half-extent, so the body's box runs from position minus bb to
			// position plus bb.
			Vector2 min = _body.position - _body.bb, max = _body.position + _body.bb;
			// A box lying wholly outside the area from zero to scale is dropped and reaches no
			// cell.
			if(min.X > scale.X || min.Y > scale.Y || max.X < 0 || max.Y < 0) return;
			// The cell range is clamped to the grid. With scaleFactor (0.1,0.2), a box from
			// (-5,12) to (25,30) covers cells x 0..2 and y 2..6.
			Point minG = new Point((int)Math.Max(0, min.X * scaleFactor.X), (int)Math.Max(0, min.Y * scaleFactor.Y)),
			      maxG = new Point((int)Math.Min(size.X - 1, max.X * scaleFactor.X), (int)Math.Min(size.Y - 1, max.Y * scaleFactor.Y));
			if(_body.moving) {
				for(int x = minG.X; x <= maxG.X; x++) {
					for(int y = minG.Y; y <= maxG.Y; y++) {
						active[x * size.Y + y].Add(_body);
					}
				}
			} else {
				for(int x = minG.X; x <= maxG.X; x++) {
					for(int y = minG.Y; y <= maxG.Y; y++) {
						inactive[x * size.Y + y].Add(_body);
					}
				}
			}
		}
		public void Clear() {
			#pragma warning disable 168
			foreach(List<RigidBody> l in active) l.Clear();
			foreach(List<RigidBody> l in inactive) l.Clear();
			#pragma warning restore 168
		}
	}
}
