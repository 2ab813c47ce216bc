/*
 * Keeps the level's enemy spawn points in a fixed array, and every slot starts as a placeholder
 * SpawnObject. New builds the class matching the SpawnType in slot count before passing the
 * position to the base collection. SaveLevel writes the first count spawns to maps\<level>.spw as
 * fixed 52-byte records. OpenLevel resets the collection and re-adds each record through New, so
 * loading obeys the same capacity limit.
 */
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace DrasaZo
{
    /// <summary>
    /// Spawn collection.
    /// </summary>
    public class SpawnCollection : BaseCollection
    {
        //Constructor
        public SpawnCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan) :
            base(device, textureName, maxObjects, 4, 4, 1, "ffeffect", colMan)
        {
            // The array's runtime type is SpawnObject[], so every object stored in it must be a
            // SpawnObject. ResetSpawns then fills each slot so none is null.
            objects = new SpawnObject[maxObjects];
            ResetSpawns();
        }

        /// <summary>
        /// Resets the spawns.
        /// </summary>
        private void ResetSpawns()
        {
            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new SpawnObject(1f, 0, EnemyType.Buster, 1f, 1, 1f, 0f, 0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Puts in the specified spawn.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">U.</param>
        /// <param name="spawnRate">Spawn rate.</param>
        /// <param name="enemyCount">Enemy count.</param>
        /// <param name="enemyRadius">Enemy radius.</param>
        /// <param name="spawnType">Spawn type.</param>
        /// <param name="enemyType">Enemy type.</param>
        /// <param name="enemyShootRate">Enemy shoot rate.</param>
        /// <param name="enemyRot">Enemy rot.</param>
        /// <param name="enemySize">Enemy size.</param>
        /// <param name="enemyVel">Enemy vel.</param>
        public void New(float x, float y, float z, float spawnRate, int enemyCount, float enemyRadius, SpawnType spawnType, EnemyType enemyType, float enemyShootRate, float enemyRot, float enemySize, float enemyVel)
        {
            // A full collection drops the new spawn without any error.
            if (count < maxObjects)
            {
                // For a SpawnType with no case here, the slot keeps its current object and
                // base.New is still called.
                switch (spawnType)
                {
                    case SpawnType.Basic:
                        objects[count] = new SpawnObject(1f, (int)spawnType, enemyType, spawnRate, enemyCount, enemyRadius, enemyShootRate, enemyRot, enemySize, enemyVel);
                        break;
                    case SpawnType.Player:
                        objects[count] = new SpawnPlayer(1f, (int)spawnType, enemyType, spawnRate, enemyCount, enemyRadius, enemyShootRate, enemyRot, enemySize, enemyVel);
                        break;
                    case SpawnType.Invisible:
                        objects[count] = new SpawnInvisible(1f, (int)spawnType, enemyType, spawnRate, enemyCount, enemyRadius, enemyShootRate, enemyRot, enemySize, enemyVel);
                        break;
                }
                base.New(x, y, z, false);
            }
        }

        /// <summary>
        /// Saves the level.
        /// </summary>
        /// <param name="level">Level.</param>
        public void SaveLevel(int level)
        {
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(System.IO.File.Open("maps\\" + level + ".spw", System.IO.FileMode.Create));
            for (int i = 0; i < this.count; i++)
            {
                var spawnPoint = (SpawnObject)objects[i];
                bw.Write(spawnPoint.x);
                bw.Write(spawnPoint.y);
                bw.Write(spawnPoint.z);
                bw.Write(1f);   //Arbitrary natural number only maintained for file read compatibility
                // subType holds the SpawnType the object was made with and is read back as one.
                bw.Write(spawnPoint.subType);
                bw.Write((int)spawnPoint.enemyType);
                bw.Write(spawnPoint.spawnRate);
                bw.Write(spawnPoint.enemyCount);
                bw.Write(spawnPoint.enemyRadius);
                // Rotation is written before shoot rate, the reverse of New's parameter order.
                // OpenLevel reads them in this written order.
                bw.Write(spawnPoint.enemyRot);
                bw.Write(spawnPoint.enemyShootRate);
                bw.Write(spawnPoint.enemySize);
                bw.Write(spawnPoint.enemyVel);
            }
            bw.Close();
        }

        /// <summary>
        /// Opens the level.
        /// </summary>
        /// <param name="level">Level.</param>
        public void OpenLevel(int level)
        {
            try
            {
                // Reset runs before the file is opened, so a missing file still leaves the
                // collection reset.
                Reset();
                using System.IO.BinaryReader br = new System.IO.BinaryReader(System.IO.File.Open("maps\\" + level + ".spw", System.IO.FileMode.Open));
                // Reads whole records until the stream ends. A short trailing record throws
                // EndOfStreamException, which the empty catch swallows, and the spawns already
                // added are kept.
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    float x = br.ReadSingle();
                    float y = br.ReadSingle();
                    float z = br.ReadSingle();
                    // This value is read only to keep the stream aligned to the record layout.
                    float data = br.ReadSingle();
                    int subType = br.ReadInt32();
                    int enemyType = br.ReadInt32();
                    float spawnRate = br.ReadSingle();
                    int enemyCount = br.ReadInt32();
                    float enemyRadius = br.ReadSingle();
                    float enemyRot = br.ReadSingle();
                    float enemyShootRate = br.ReadSingle();
                    float enemySize = br.ReadSingle();
                    float enemyVel = br.ReadSingle();
                    New(x, y, z, spawnRate, enemyCount, enemyRadius, (SpawnType)subType, (EnemyType)enemyType, enemyShootRate, enemyRot, enemySize, enemyVel);
                }
                br.Close();
            }
            catch
            {
            }
        }
    }
}
