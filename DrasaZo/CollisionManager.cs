/*
 * Keeps a uniform grid of CollisionGridItem cells over the play area so physics objects can be
 * found by location instead of being tested against every other object. Moving objects are
 * registered by their bounding box, and static ones by sampling points over their rotated
 * footprint. Each object keeps the cells it was added to in gridSlots, so ClearObject can take it
 * out again before it is re-registered. World coordinates become cell indices by dividing by _res,
 * rounding with rnd and clamping into the grid. ShootRail walks a straight line through the same
 * cells to find models to hit, and CollisionGridItemArray is a fixed-capacity array of cells with
 * unordered removal.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class CollisionManager
    {
        /// <summary>
        /// Number of cells along X, set in the constructor; NormalMax clamps against it.
        /// </summary>
        public int maxGridX;
        public int maxGridY;
        /// <summary>
        /// World units per cell, stored as a float so dividing coordinates by it does not truncate
        /// before rnd runs.
        /// </summary>
        public float _res;
        public CollisionGridItem[,] grid;
        const float radius = 0.5f;
        const int circleRes = 16;
        /// <summary>
        /// Sixteen points on a half circle of radius 0.5, filled in the constructor; ShootRail uses
        /// only their X (sine) part.
        /// </summary>
        Vector2[] circlePreCalc = new Vector2[circleRes];

        public CollisionManager(int maxX, int maxY, int resolution)
        {
            // Integer division, plus one so the far edge still has a cell: maxX 100 with
            // resolution 8 gives 1 + 12 = 13 columns, indices 0 to 12.
            maxGridX = 1 + maxX / resolution;
            maxGridY = 1 + maxY / resolution;

            grid = new CollisionGridItem[maxGridX, maxGridY];

            // Every cell is created up front, so grid lookups never meet a null cell.
            for (int x = 0; x < maxGridX; x++)
            {
                for (int y = 0; y < maxGridY; y++)
                {
                    grid[x, y] = new CollisionGridItem();
                }
            }
            _res = resolution;

            for (int c = 0; c < circleRes; c++)
            {
                // The angle runs from 0 to 15π/16 in steps of π/16, so the points cover half a
                // circle and never reach π.
                float r = (float)Math.PI * c / (float)circleRes;
                circlePreCalc[c] = new Vector2((float)Math.Sin(r) * radius, (float)Math.Cos(r) * radius);
            }
        }

        public void RegisterObject(PhysicsObject obj)
        {
            // Cell span of the object's box: position minus and plus bb on each axis, converted to
            // cells, rounded and clamped, so indices stay inside the grid even for objects past
            // the edge.
            int minX = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd((obj.body.position.X - obj.body.bb.X) / _res));
            int maxX = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd((obj.body.position.X + obj.body.bb.X) / _res));
            int minY = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd((obj.body.position.Y - obj.body.bb.Y) / _res));
            int maxY = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd((obj.body.position.Y + obj.body.bb.Y) / _res));
            // The previous registration is dropped first; otherwise the object would stay listed
            // in cells it has left and gridSlots would keep growing.
            ClearObject(obj);
            obj.noMansLand = false;
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    grid[x, y].Add(obj);
                    // Recording the cell on the object is what lets ClearObject undo this
                    // registration later.
                    obj.gridSlots.Add(grid[x, y]);
                }
            }
        }

        internal void RegisterStaticObject(PhysicsObject obj)
        {
            float x = obj.position.X;
            float y = obj.position.Y;
            // rotZ is treated as degrees here, while ShootRail passes body.rotation to Sin and Cos
            // directly.
            float rot_sin = (float)Math.Sin(MathHelper.ToRadians(obj.rotZ));
            float rot_cos = (float)Math.Cos(MathHelper.ToRadians(obj.rotZ));
            float w;
            float h;

            ModelObject model = obj as ModelObject;
            // Half extents: dummy models use half their size, other objects size / 1.5, and
            // non-floor objects are then doubled, so a 3-wide non-dummy, non-floor object gets w =
            // 3 / 1.5 × 2 = 4.
            if (model != null && model.IsDummyObject)
            {
                w = obj.sizeX / 2;
                h = obj.sizeY / 2;
            }
            else
            {
                w = obj.sizeX / 1.5f;
                h = obj.sizeY / 1.5f;
            }

            if (!(obj is FloorsObject))
            {
                w *= 2f;
                h *= 2f;
            }

            ClearObject(obj);
            FloorsObject floor = obj as FloorsObject;
            if (floor != null && floor.doScaleY)
            {
                // Floors with doScaleY are registered by their whole axis-aligned bounding box
                // instead of sampled lines.
                AABB BB = PooMath.GetBoundingBox(floor);
                int minX = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd(BB.Min.X / _res));
                int maxX = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd(BB.Max.X / _res));
                int minY = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd(BB.Min.Y / _res));
                int maxY = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd(BB.Max.Y / _res));

                for (int _x = minX; _x <= maxX; _x++)
                {
                    for (int _y = minY; _y <= maxY; _y++)
                    {
                        grid[_x, _y].Add(obj);
                        obj.gridSlots.Add(grid[_x, _y]);
                    }
                }
            }
            else
            {
                for (float yDif = h; yDif > -h; yDif -= 0.2f)
                {
                    // The endpoints are the local points (w, yDif) and (-w, yDif), turned by the
                    // object's rotation and moved to its position.
                    Vector2 start = new Vector2(x + (rot_cos * w + rot_sin * yDif), y + (rot_sin * w + -rot_cos * yDif));
                    Vector2 end = new Vector2(x + ((-rot_cos) * w + rot_sin * yDif), y + ((-rot_sin) * w + -rot_cos * yDif));
                    obj.noMansLand = false;
                    // Samples per line grow with body.scale.X: scale 4 with _res 2 gives 4 / 2 × 2
                    // = 4 samples, and any result below one is raised to one.
                    int length = (int)(obj.body.scale.X / _res * 2);
                    if (length < 1) { length = 1; }
                    for (int i = 0; i < length; i++)
                    {
                        // t runs from 0 to (length-1)/length, so the end point itself is never
                        // sampled.
                        Vector2 point = Vector2.Lerp(start, end, (float)i / (float)length);
                        int xG = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd(point.X / _res));
                        int yG = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd(point.Y / _res));

                        // Neighbouring lines and samples often fall in the same cell, and this
                        // check keeps a cell from holding the object twice.
                        if (!grid[xG, yG].Contains(obj))
                        {
                            grid[xG, yG].Add(obj);
                            obj.gridSlots.Add(grid[xG, yG]);
                        }
                    }

                }
            }
        }

        public void LockStatics()
        {
            for (int x = 0; x < maxGridX; x++)
            {
                for (int y = 0; y < maxGridY; y++)
                {
                    grid[x, y].LockStatics();
                }
            }
        }

        public int rnd(float f)
        {
            // Truncates toward zero and adds one only when the fraction is above 0.5: 2.6 gives 3,
            // 2.5 gives 2, and -1.7 gives -1 because a negative fraction never passes the test.
            int i = (int)f;
            if (f - (float)i > 0.5f)
            {
                return i + 1;
            }
            return i;
        }

        public void ClearObject(PhysicsObject obj)
        {
            // Removes the object from every cell it recorded, then empties the record, so a second
            // call does nothing.
            if (obj.gridSlots.Count > 0)
            {
                for (int a = 0; a < obj.gridSlots.Count; a++)
                {
                    obj.gridSlots.Items[a].Remove(obj);
                }
                obj.gridSlots.Clear();
            }
        }

        /// <summary>
        /// Only the cells are reset; the gridSlots lists held by objects are not touched here.
        /// </summary>
        public void Reset(bool fullClear)
        {
            for (int x = 0; x < maxGridX; x++)
            {
                for (int y = 0; y < maxGridY; y++)
                {
                    grid[x, y].Reset(fullClear);
                }
            }
        }

        public int NormalMin(int val)
        {
            if (val < 0)
            {
                return 0;
            }
            return val;
        }

        public int NormalMax(int val)
        {
            if (val >= maxGridX)
            {
                return maxGridX - 1;
            }
            return val;
        }

        /// <summary>
        /// Upper clamp first, then lower: with 13 columns, 20 gives 12 and -3 gives 0.
        /// </summary>
        public int NormalBoth(int val)
        {
            return NormalMin(NormalMax(val));
        }

        public int NormalBothY(int val)
        {
            return NormalMin(Math.Min(val, maxGridY - 1));
        }

        public void ShootRail(PlayerObject p)
        {
            // Seeded with the shooter so the player never hits itself; each model is added when
            // first met, so it is tested at most once even if it spans several cells.
            List<PhysicsObject> hits = new List<PhysicsObject>();
            hits.Add(p);

            float rot_sin = (float)Math.Sin(p.body.rotation);
            float rot_cos = (float)Math.Cos(p.body.rotation);
            // The rail is 200 world units long and sampled 200 times, one unit per step, in the
            // direction (-sin, cos) of the body rotation.
            int IntSteps = 200;
            float FloatSteps = (float)IntSteps;
            Vector2 start = p.body.position;
            Vector2 end = new Vector2(start.X - rot_sin * FloatSteps, start.Y + rot_cos * FloatSteps);
            for (int i = 0; i < IntSteps; i++)
            {
                Vector2 point = Vector2.Lerp(start, end, (float)i / FloatSteps);
                int xG = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth(rnd(point.X / _res));
                int yG = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY(rnd(point.Y / _res));

                // Sideways offset for the particle along (cos, sin), which is perpendicular to the
                // rail; it rises from 0 to 0.5 and falls back every 16 steps, giving a wavy trail.
                float plusDist = circlePreCalc[i % circleRes].X;
                float x = point.X + plusDist * rot_cos;
                float y = point.Y + plusDist * rot_sin;
                float z = p.z + 0.5f;

            GameStateManagement.ScreenManager.colMan.particles.NewStar(new Vector3(x, y, z));

                CollisionGridItem cell = grid[xG, yG];
                for (int a = 0; a < cell.Count; a++)
                {
                    ModelObject obj = cell.Items[a] as ModelObject;
                    if (obj != null && !hits.Contains(obj))
                    {
                        hits.Add(obj);
                        // A model counts only if the rail height p.z + 0.5 lies between its base
                        // and its base plus the shooter's height; it was already added to hits, so
                        // a miss here is not retried in later cells.
                        if (z >= obj.z && z < obj.z + p.height)
                        {
                            // Distance from the model to the segment running from the shooter to
                            // the rail end at the shooter's height; a hit needs it to be below the
                            // model's size.
                            float distFromHit = PooMath.DistanceFromPointToLineSegment(obj.Position, p.Position, new Vector3(end, p.z));
                            if (distFromHit < obj.size)
                            {
                                obj.HitBullet(p);
                            }
                        }
                    }
                }
            }
        }

    }

    public class CollisionGridItemArray
    {
        public int Count = 0;
        public CollisionGridItem[] Items = new CollisionGridItem[1000];

        internal void Clear()
        {
            // Only the used slots are nulled before Count is reset, so removed cells are no longer
            // referenced.
            for (int a = 0; a < Count; a++)
            {
                Items[a] = null;
            }
            Count = 0;
        }

        public void Add(CollisionGridItem o)
        {
            // Items are dropped without notice once Count reaches 999, so at most 999 are held.
            if (Count < (1000 - 1))
            {
                Items[Count] = o;
                Count++;
            }
        }

        public bool Contains(CollisionGridItem o)
        {
            for (int a = 0; a < Count; a++)
            {
                if (Items[a] == o)
                {
                    return true;
                }
            }

            return false;
        }

        public void Remove(CollisionGridItem o)
        {
            int index = -1;
            // The scan keeps going after a match, so if the item appears more than once the last
            // copy is the one removed.
            for (int a = 0; a < Count; a++)
            {
                if (Items[a] == o)
                {
                    index = a;
                }
            }

            if (index > -1)
            {
                if (Count > 1)
                {
                    // The last item fills the gap, so removal needs no shifting but the order of
                    // items is not kept.
                    Items[index] = Items[Count - 1];
                    Items[Count - 1] = null;
                    Count--;
                }
                else
                {
                    Items[index] = null;
                    Count = 0;
                }
            }
        }
    }

}
