/*
 * Precomputes, for every grid cell taken as a viewpoint, how tall the obstacles are along the line
 * to every other cell, and applies one viewpoint's result to the collision grid.
 * RegisterStaticObject first stamps each static object's height into preFlightGrid.
 * CalculateVisibility then casts lines from each cell to every border cell, carrying the largest
 * height met so far, and stores it in the four-dimensional grid. SetupVisibility maps a world
 * position to a cell and copies that cell's slice into the collision cells' height. Objects must
 * therefore be registered before CalculateVisibility runs, and that must finish before
 * SetupVisibility is used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class VisibilityManager
    {
        int _maxX, _maxY;
        int _maxVisX, _maxVisY;
        /// <summary>
        /// Indexed [viewX, viewY, cellX, cellY]: the running maximum obstacle height on the line
        /// from the viewpoint cell to that cell, truncated to a byte.
        /// </summary>
        public byte[,,,] grid;
        /// <summary>
        /// Height of the tallest registered static object covering each cell; 0 means nothing is
        /// registered there.
        /// </summary>
        public float[,] preFlightGrid;

        public VisibilityManager(int maxX, int maxY)
        {
            _maxX = maxX;
            _maxY = maxY;
            _maxVisX = maxX / 1;
            _maxVisY = maxY / 1;
            // Needs maxX * maxY * maxX * maxY bytes; a 64 by 64 grid takes 16,777,216 bytes.
            grid = new byte[maxX, maxY, _maxVisX, _maxVisY];
            preFlightGrid = new float[maxX, maxY];
            resetGrid();
        }

        public void CalculateVisibility()
        {
            // Cleared first because only the cells a line passes through get written; every other
            // entry must read 0.
            resetGrid();
            for (int i = 0; i < _maxX; i++)
            {
                for (int j = 0; j < _maxY; j++)
                {
                    Vector2 point = new Vector2(i, j);
                    // Lines go to every cell of the bottom and top rows here and of the left and
                    // right columns in the next loop; interior cells get values as those lines
                    // pass over them.
                    for (int x = 0; x < _maxVisX; x++)
                    {
                        int y = 0;
                        Vector2 edgePoint = new Vector2(x, y);
                        float heightSoFar = 0.0f;
                        float distance = Vector2.Distance(point, edgePoint);
                        // Samples are taken one cell length apart, and the end cell itself (k
                        // equal to distance) is never sampled. From (0,0) to (3,4) the distance is
                        // 5, so the samples at 0, 0.2 ... 0.8 of the way round to (0,0), (1,1),
                        // (1,2), (2,2), (2,3). When the viewpoint is the edge cell, the distance
                        // is 0 and nothing is written.
                        for (float k = 0; k < distance; k += 1.0f)
                        {
                            Vector2 calcPoint = Vector2.Lerp(point, edgePoint, k / distance);
                            int calcX = rnd(calcPoint.X, _maxX);
                            int calcY = rnd(calcPoint.Y, _maxY);
                            // heightSoFar never decreases along a line, so every cell beyond a tall
                            // obstacle gets that obstacle's height. Lines overlap, so a cell can
                            // be written by several lines, and the last write wins.
                            if (preFlightGrid[calcX, calcY] > heightSoFar)
                                heightSoFar = preFlightGrid[calcX, calcY];
                            grid[i, j, calcX, calcY] = (byte)heightSoFar;
                        }
                        y = _maxVisY - 1;
                        edgePoint = new Vector2(x, y);
                        heightSoFar = 0.0f;
                        distance = Vector2.Distance(point, edgePoint);
                        for (float k = 0; k < distance; k += 1.0f)
                        {
                            Vector2 calcPoint = Vector2.Lerp(point, edgePoint, k / distance);
                            int calcX = rnd(calcPoint.X, _maxX);
                            int calcY = rnd(calcPoint.Y, _maxY);
                            if (preFlightGrid[calcX, calcY] > heightSoFar)
                                heightSoFar = preFlightGrid[calcX, calcY];
                            grid[i, j, calcX, calcY] = (byte)heightSoFar;
                        }
                    }
                    for (int y = 0; y < _maxVisY; y++)
                    {
                        int x = 0;
                        Vector2 edgePoint = new Vector2(x, y);
                        float heightSoFar = 0.0f;
                        float distance = Vector2.Distance(point, edgePoint);
                        for (float k = 0; k < distance; k += 1.0f)
                        {
                            Vector2 calcPoint = Vector2.Lerp(point, edgePoint, k / distance);
                            int calcX = rnd(calcPoint.X, _maxX);
                            int calcY = rnd(calcPoint.Y, _maxY);
                            if (preFlightGrid[calcX, calcY] > heightSoFar)
                                heightSoFar = preFlightGrid[calcX, calcY];
                            grid[i, j, calcX, calcY] = (byte)heightSoFar;
                        }
                        x = _maxVisX - 1;
                        edgePoint = new Vector2(x, y);
                        heightSoFar = 0.0f;
                        distance = Vector2.Distance(point, edgePoint);
                        for (float k = 0; k < distance; k += 1.0f)
                        {
                            Vector2 calcPoint = Vector2.Lerp(point, edgePoint, k / distance);
                            int calcX = rnd(calcPoint.X, _maxX);
                            int calcY = rnd(calcPoint.Y, _maxY);
                            if (preFlightGrid[calcX, calcY] > heightSoFar)
                                heightSoFar = preFlightGrid[calcX, calcY];
                            grid[i, j, calcX, calcY] = (byte)heightSoFar;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sweeps the object's footprint as a rectangle rotated by its body rotation, with
        /// half-extents of scale / 5 on each axis, in rows 0.2 units apart. Each cell it covers is
        /// raised to obj.height and never lowered.
        /// </summary>
        public void RegisterStaticObject(ModelObject obj)
        {
            //An obect that will not mvoe and be deformed can leave it's footprint in this level
            float centreX = obj.body.position.X;
            float centreY = obj.body.position.Y;
            float sin = (float)Math.Sin(obj.body.rotation);
            float cos = (float)Math.Cos(obj.body.rotation);
            float halfExtentX = obj.body.scale.X/5.0f;
            float halfExtentY = obj.body.scale.Y/5.0f;
            float rowStep = 0.2f; 

            float rowY = halfExtentY;

            while (rowY > -halfExtentY)
            {
                // posA and posB are the two ends of one row, at local x of +halfExtentX and -halfExtentX and
                // local y of rowY, rotated and then offset by the object's position.
                Vector2 posA = new Vector2(centreX + (cos * halfExtentX + sin * rowY), centreY + (sin * halfExtentX - cos * rowY));
                Vector2 posB = new Vector2(centreX + (-cos * halfExtentX + sin * rowY), centreY + (-sin * halfExtentX - cos * rowY));
                obj.noMansLand = false;

                // Samples per row are twice scale.X divided by the collision cell size _res;
                // scale.X 10 with _res 2 gives 10 samples. Dividing positions by _res turns world
                // units into cell indices.
                int sampleCount = (int)(obj.body.scale.X / GameStateManagement.ScreenManager.colMan.collisions._res * 2.0f);
                for (int i = 0; i < sampleCount; i++)
                {
                    // i stops at sampleCount - 1, so posB itself is not sampled.
                    Vector2 calcPos = Vector2.Lerp(posA, posB, i / (float)sampleCount);
                    int calcX = rnd(calcPos.X / GameStateManagement.ScreenManager.colMan.collisions._res, _maxX);
                    int calcY = rnd(calcPos.Y / GameStateManagement.ScreenManager.colMan.collisions._res, _maxY);
                    if (preFlightGrid[calcX, calcY] < obj.height)
                        preFlightGrid[calcX, calcY] = obj.height;
                }
                rowY -= rowStep;
            }
        }

        public void SetupVisibility(Vector3 pos)
        {
            // Here the world position is truncated to a cell index and then passed through
            // NormalBoth, rather than rounded with rnd.
            int x = GameStateManagement.ScreenManager.colMan.collisions.NormalBoth((int)(pos.X / GameStateManagement.ScreenManager.colMan.collisions._res));
            int y = GameStateManagement.ScreenManager.colMan.collisions.NormalBothY((int)(pos.Y / GameStateManagement.ScreenManager.colMan.collisions._res));
            for (int i = 0; i < _maxX; i++)
            {
                for (int j = 0; j < _maxY; j++)
                {
                    // Overwrites the height of every collision cell with the obstacle height seen
                    // from the chosen viewpoint.
                    GameStateManagement.ScreenManager.colMan.collisions.grid[i, j].height = grid[x, y, i, j];
                }
            }
        }

        public void resetGrid()
        {
            for (int i = 0; i < _maxX; i++)
            {
                for (int j = 0; j < _maxY; j++)
                {
                    for (int x = 0; x < _maxX; x++)
                    {
                        for (int y = 0; y < _maxY; y++)
                        {
                            grid[i, j, x, y] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rounds half down and clamps: 2.5 gives 2 and 2.6 gives 3. Negative values truncate
        /// toward zero and are then clamped to 0, and the upper clamp is max - 1 for the axis.
        /// </summary>
        int rnd(float f, int max)
        {
            int i = (int)f;
            if ((f - i > 0.5f))
                i++;

            if (i < 0)
                i = 0;
            else if (i > max - 1)
                i = max - 1;
            return i;
        }
    }
}
