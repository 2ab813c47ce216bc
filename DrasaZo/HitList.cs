/*
 * Buckets object indexes by grid cell so that overlap queries only look at nearby objects. Each
 * cell has maxObjects slots for item numbers, and one extra slot at index maxObjects holds how
 * many are in use. SetItem files an object under every cell its square bounds cover, and GetItems
 * collects the numbers from the cells a square covers. ClearHitList resets all the counts between
 * passes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DrasaZo
{
    class HitList
    {
        private int[, ,] hitList;
        private int maxObjects;
        
public HitList(int maxObjects)
{
    this.maxObjects = maxObjects;
    // The last slot on the third axis is the cell's count, not an item.
    hitList = new int[Grid.gridX, Grid.gridY, maxObjects + 1];
    ClearHitList();

}
public void ClearHitList()
{
    for (int x = 0; x < Grid.gridX; x++)
    {
        for (int y = 0; y < Grid.gridY; y++)
        {
            // Only the counts are zeroed. Old item numbers stay in the array but are never read,
            // because reads stop at the count.
            hitList[x, y, maxObjects] = 0;
        }
    }
}

public void SetItem(BaseObject obj, int itemNumber)
{
    int fromX = Grid.WorldXToGrid(obj.x - obj.size);
    int toX = Grid.WorldXToGrid(obj.x + obj.size);
    int fromY = Grid.WorldYToGrid(obj.y - obj.size);
    int toY = Grid.WorldYToGrid(obj.y + obj.size);

    // The upper grid index is inclusive, so with fromX = 2 and toX = 4 columns 2, 3 and 4 are
    // filled. Between clears, a cell can take at most maxObjects entries.
    for (int x = fromX; x <= toX; x++)
    {
        for (int y = fromY; y <= toY; y++)
        {
            hitList[x,y,hitList[x,y,maxObjects]] = itemNumber;
            hitList[x, y, maxObjects]+=1;
        }
    }
}

public int[] GetItems(BaseObject obj)
{
    int fromX = Grid.WorldXToGrid(obj.x - obj.size);
    int toX = Grid.WorldXToGrid(obj.x + obj.size);
    int fromY = Grid.WorldYToGrid(obj.y - obj.size);
    int toY = Grid.WorldYToGrid(obj.y + obj.size);

    return buildList(fromX, toX, fromY, toY);
}

public int[] GetItems(float x, float y, float sizeX, float sizeY)
{
    int fromX = Grid.WorldXToGrid(x - sizeX);
    int toX = Grid.WorldXToGrid(x  + sizeX);
    int fromY = Grid.WorldYToGrid(y  - sizeY);
    int toY = Grid.WorldYToGrid(y  + sizeY);

    return buildList(fromX, toX, fromY, toY);
}

private int[] buildList(int fromX, int toX, int fromY, int toY)
{
    int count = 0;
    // The first pass sums the counts so that the result array is sized exactly. The second pass
    // copies the items.
    for (int x = fromX; x <= toX; x++)
    {
        for (int y = fromY; y <= toY; y++)
        {
            count += hitList[x, y, maxObjects];
        }
    }
    int[] result = new int[count];   
    count = 0;
    for (int x = fromX; x <= toX; x++)
    {
        for (int y = fromY; y <= toY; y++)
        {
            for (int item = 0; item < hitList[x, y, maxObjects]; item++)
            {
                // An object filed under several cells in the range appears once for each of those
                // cells, so the result can hold repeats.
                result[count] = hitList[x, y, item];
                count++;
            }
        }
    }
    return result;
}
}
}
