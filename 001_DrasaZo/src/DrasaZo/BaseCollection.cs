/*
 * Holds a fixed pool of game objects and runs their per-frame update, collision, damage and
 * drawing. Slots 0 to count-1 are the live part of the pool: New reuses the slot at count, and
 * after each Update inactive objects are swapped past count. Update moves every active object,
 * rebuilds the spatial hit list from their new positions, and only then lets each object test
 * collisions through IsHit, which reads that list. LoadContent must run before Draw, since it
 * loads the texture and effect and builds one quad per cell of the texture atlas; Draw then picks
 * each object's quad from its subType and frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class BaseCollection
    {
        

        /// <summary>
        /// The array starts empty; subclasses supply every slot through SetObject before New or
        /// Update touches it.
        /// </summary>
        public BaseObject[] objects;
        public int count, maxObjects;

        protected VertexBuffer vb;


        protected GraphicsDevice device;
      
        protected Effect effect;


        protected EffectParameter worldParam;
        protected EffectParameter diffuseTexParam;
        protected EffectParameter texWidthParam;
        protected EffectParameter viewProjParam;

        string textureName;
        public Texture2D texture;
        protected float textureWidth;
        protected Random rand;

        /// <summary>
        /// texWX and texWY are the atlas grid's columns and rows; frameCount is how many cells each
        /// subType uses.
        /// </summary>
        protected int texWX, texWY, frameCount;
      
        protected bool clearInactive = true;

        /// <summary>
        /// Texture coordinates per atlas cell, indexed as [corner, cell] and filled by
        /// PreCalcTexOff.
        /// </summary>
        private Vector2[,] texOff;

        protected VertexDeclaration decl = null;

        protected VertexPositionColorTexture[] vpc = null;

        VertexBuffer[] vba;
        /// <summary>
        /// One vertex buffer with four vertices per atlas cell, bound by Draw for every object.
        /// </summary>
        public VertexBuffer vbb;

        protected string effectName;

        /// <summary>
        /// Spatial lookup rebuilt on every Update from the active objects; IsHit only sees objects
        /// present at the last rebuild.
        /// </summary>
        HitList hitList;

        protected CollectionManager colMan;

        /// <summary>
        /// Only records settings and allocates the pool and hit list; graphics resources wait for
        /// LoadContent.
        /// </summary>
        public BaseCollection(GraphicsDevice device, string textureName, int maxObjects, int texWX, int texWY, int frameCount, string effectName,CollectionManager colMan)
        {

            this.effectName = effectName;
            this.frameCount = frameCount;
            
            this.texWX = texWX;
            this.texWY = texWY;
            count = 0;
            this.maxObjects = maxObjects;
            this.textureName = textureName;
            SetDevice(device);
            rand = new Random();

            hitList = new HitList(maxObjects); 

            objects = new BaseObject[maxObjects];

            this.colMan = colMan;
        }


        public virtual void New(float x, float y, float z, bool fullReset)
        {
            // Revives the first slot past the live range, passing a random value in [0, 1) to the
            // object's Reset.
            objects[count].Reset(x,y,z, fullReset, (float)rand.NextDouble());
            count++;
            if (count > maxObjects)
                count = maxObjects;
        }


        /// <summary>
        /// The whole frame is skipped when nothing is live or when a step of half a second or more
        /// arrives.
        /// </summary>
        public virtual void Update(float deltaTime,CollectionManager colMan)
        {
            //I'm trying to fix this crash
            //EntryPointNotFoundException was unhandled
            //I don't know if this is the right fix!
            if (count > 0 && deltaTime < 0.5f)
            {
                if (count > maxObjects)
                    count = maxObjects;

                // All movement happens before the hit list is rebuilt, so collision tests use this
                // frame's positions.
                for (int i = 0; i < count; i++)
                    if (objects[i].active) objects[i].Update(deltaTime, ref colMan, 0.75f, i);

                // Old entries are dropped so only objects still active after this frame's updates
                // get indexed, each under its pool index.
                hitList.ClearHitList();

                for (int i = 0; i < count; i++)
                    if (objects[i].active) hitList.SetItem(objects[i], i);

                // Collisions run as a separate pass after the rebuild, so every object tests
                // against the same set of candidates.
                for (int i = 0; i < count; i++)
                    if (objects[i].active) objects[i].DoObjectCollisions(ref colMan, i);

                if (clearInactive)
                {
                    ClearInactiveObjects();
                }
            }
        }

        public void ClearInactiveObjects()
        {
            // An inactive object at i trades places with the one at the end of the live range, and
            // count shrinks by one so the dead object sits past it.
            for (int i = 0; i < count; i++)
            {
                if (!objects[i].active)
                {
                    count--;
                    BaseObject tmp = objects[i];
                    objects[i] = objects[count];
                    //Swapping
                    objects[count] = tmp;
                }
            }
        }

        /// <summary>
        /// Kills every live object and empties the live range; the objects stay in their slots for
        /// reuse by New.
        /// </summary>
        public virtual void Reset()
        {
            for (int i = 0; i < count; i++)
            {
                objects[i].kill();
            }

            count = 0;
        }

        /// <summary>
        /// Returns the pool index of a matching active object other than exclude, or -1 if none.
        /// Only candidates from the hit list are tested, scanned from the last one back, and the
        /// first match ends the scan because setting i to 0 lets the decrement finish the loop.
        /// </summary>
        public int IsHit(float hitX, float hitY, float hitSizeX, float hitSizeY, int exclude)
        {
            int hit = -1;

            int[] candidates = hitList.GetItems(hitX, hitY, hitSizeX, hitSizeY);

            for (int i = candidates.Length - 1; i >= 0; i--)
            {
                int index = candidates[i];

                if (objects[index].active && index != exclude && objects[index].IsHit(hitX, hitY, hitSizeX, hitSizeY))
                {
                    hit = index;
                    i = 0;
                };
            }

            return hit;
        }
        /// <summary>
        /// Square-area form of the method above, using hitSize for both width and height.
        /// </summary>
        public int IsHit(float hitX, float hitY, float hitSize, int exclude)
        {
            int hit = -1;

            int[] candidates = hitList.GetItems(hitX, hitY, hitSize, hitSize);

            for (int i = candidates.Length - 1; i >= 0; i--)
            {
                int index = candidates[i];

                if (objects[index].active && index != exclude && objects[index].IsHit(hitX, hitY, hitSize, hitSize))
                {
                    hit = index;
                    i = 0;
                };
            }

            return hit;
        }

        public virtual void Draw(Matrix viewProj)
        {
            device.VertexDeclaration = decl;

            device.RenderState.AlphaBlendEnable = true;

        
            diffuseTexParam.SetValue(texture);
            // The shader receives the reciprocal of the texture width, not the width itself.
            texWidthParam.SetValue(1.0f / textureWidth);
            viewProjParam.SetValue(viewProj);

            // All objects share the atlas buffer; each draw call only changes the starting vertex.
            device.Vertices[0].SetSource(vbb, 0, VertexPositionColorTexture.SizeInBytes);

            effect.Begin();

            Matrix worldMatrix;

            EffectPass pass = effect.CurrentTechnique.Passes[0];

            for (int i = 0; i < count; i++)
            {
                if (objects[i].active == true)
                {
                    worldMatrix = objects[i].Transform();

                    worldParam.SetValue(worldMatrix);
                    pass.Begin();
                    // Each atlas cell owns four vertices, and cells run frameCount per subType:
                    // with frameCount 4, subType 1 and frame 2 the cell is 6 and drawing starts at
                    // vertex 24.
                    device.DrawPrimitives(PrimitiveType.TriangleList, (objects[i].subType * frameCount + objects[i].frame) * 4, 2);
                    effect.CommitChanges();
                    pass.End();
                }
            }
            effect.End();
        }


        public void SetObject(BaseObject obj, int index)
        {
            objects[index] = obj;
        }

        public void SetDevice(GraphicsDevice device)
        {
            this.device = device;
        }

        public virtual void LoadContent(ContentManager content)
        {
            // ModelCollection instances, and collections with no texture name, leave texture unset
            // here.
            if (textureName != "" && !(this is ModelCollection))
            {
                texture = content.Load<Texture2D>(textureName);
                textureWidth = texture.Width;
            }
            // Parameters and the technique are looked up by name, so the shader must define World,
            // diffuseTexture, TextureWidth, ViewProj and a textured technique.
            effect = content.Load<Effect>(@"content\Shaders\"+effectName);

            worldParam = effect.Parameters["World"];
            diffuseTexParam = effect.Parameters["diffuseTexture"];
            texWidthParam = effect.Parameters["TextureWidth"];
            viewProjParam = effect.Parameters["ViewProj"];


            effect.CurrentTechnique = effect.Techniques["textured"];

            InitVertexBuffers();
        }

        /// <summary>
        /// Builds a single quad in vb, a four-vertex buffer per atlas cell in vba, and the combined
        /// buffer vbb that Draw uses. Every quad has the same corners, at plus or minus width and
        /// depth; only the texture coordinates differ per cell.
        /// </summary>
        public void InitVertexBuffers()
        {

            decl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);


            vb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4, BufferUsage.None);

            vba = new VertexBuffer[texWX * texWY];

            vpc = new VertexPositionColorTexture[4];

            float width = texWY / texWX;
            float depth = 1.0f;


            // Corners go top-right, bottom-right, bottom-left, top-left, the same order as the
            // texOff corners.
            vpc[0].Position = new Vector3(width, depth, 0);
            vpc[1].Position = new Vector3(width, -depth, 0);
            vpc[2].Position = new Vector3(-width, -depth, 0);
            vpc[3].Position = new Vector3(-width, depth, 0);

            vpc[0].Color = Color.Blue;
            vpc[1].Color = Color.Blue;
            vpc[2].Color = Color.Blue;
            vpc[3].Color = Color.Blue;

            vpc[0].TextureCoordinate = new Vector2(1, 1);
            vpc[1].TextureCoordinate = new Vector2(0, 0);
            vpc[2].TextureCoordinate = new Vector2(1, 0);
            vpc[3].TextureCoordinate = new Vector2(0, 1);


            vb.SetData<VertexPositionColorTexture>(vpc);



            // texOff must exist before the loop below reads it, both through SetTexture and
            // directly.
            PreCalcTexOff();

            vbb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4 * texWX * texWY, BufferUsage.None);

            VertexPositionColorTexture[] vpctmp = new VertexPositionColorTexture[4 * texWX * texWY];

            for (int i = 0; i < texWX * texWY; i++)
            {
                vba[i] = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4, BufferUsage.None);

                // vpc is refilled with this cell's coordinates before being written to vba[i].
                SetTexture(i);

                vba[i].SetData<VertexPositionColorTexture>(vpc);

                // Vertices 4i to 4i+3 of vbb belong to cell i, the numbering Draw relies on.
                int v1 = i * 4;
                int v2 = i * 4 + 1;
                int v3 = i * 4 + 2;
                int v4 = i * 4 + 3;

                vpctmp[v1].Position = new Vector3(width, depth, 0);
                vpctmp[v2].Position = new Vector3(width, -depth, 0);
                vpctmp[v3].Position = new Vector3(-width, -depth, 0);
                vpctmp[v4].Position = new Vector3(-width, depth, 0);

                vpctmp[v1].Color = Color.Blue;
                vpctmp[v2].Color = Color.Blue;
                vpctmp[v3].Color = Color.Blue;
                vpctmp[v4].Color = Color.Blue;

                vpctmp[v1].TextureCoordinate = texOff[0, i];
                vpctmp[v2].TextureCoordinate = texOff[1, i];
                vpctmp[v3].TextureCoordinate = texOff[2, i];
                vpctmp[v4].TextureCoordinate = texOff[3, i];

            }

            vbb.SetData<VertexPositionColorTexture>(vpctmp);

        }

        void SetTexture(int frame)
        {
            vpc[0].TextureCoordinate = texOff[0, frame];
            vpc[1].TextureCoordinate = texOff[1, frame];
            vpc[2].TextureCoordinate = texOff[2, frame];
            vpc[3].TextureCoordinate = texOff[3, frame];

            vb.SetData<VertexPositionColorTexture>(vpc);
        }
        //This is a support function, it needs to find the closest object to the position it finds.

        public int FindClosest(float x, float y)
        {
            

            // Returns the index of the active object nearest to (x, y) by squared distance, or -1
            // if there is none. The start value means an object more than 10000 units away is
            // never chosen, and on a tie the lower index wins because the test is strict.
            int closest = -1;

            float closestDist = 100000000;
            float tmpDist;
            float distTmp1,distTmp2;

            for (int i = 0; i < count; i++)
            {
                if (objects[i].active)
                {
                    distTmp1 = Math.Abs(objects[i].x - x);
                    distTmp2 = Math.Abs(objects[i].y - y);
                    tmpDist = distTmp1*distTmp1 +distTmp2*distTmp2;
                    

                    if (tmpDist < closestDist)
                    {
                        closest = i;
                        closestDist = tmpDist;

                    }
                }
            }
            return closest;
        }


        /// <summary>
        /// Hits each object within damageDist of (x, y), with damage falling off linearly in
        /// squared distance. Example: damageDist 10, strength 50 and an object 6 units away give
        /// tmp 100, dist 36 and (100 - 36) / 100 * 50 = 32 damage, truncated to an int.
        /// </summary>
        public void SplashDamage(ref CollectionManager colMan, float x, float y, float strength, float damageDist,int source)
        {
            float dist;
            float tmp = damageDist * damageDist;
            float distTmp1, distTmp2;

            for (int i = 0; i < count; i++)
            {
                distTmp1 = Math.Abs(objects[i].x - x);
                distTmp2 = Math.Abs(objects[i].y - y);
                dist = distTmp1*distTmp1 +distTmp2*distTmp2;

                if (dist < tmp)
                {

                    objects[i].HitBullet(ref colMan, (int)((tmp - dist) / tmp * strength),source);
                }
            }
        }

        /// <summary>
        /// Cell i sits at column i % texWX and row i / texWX, so frames run left to right, then top
        /// to bottom. Example: texWX 4 and texWY 2 give cells 0.25 by 0.5; cell 5 is column 1, row
        /// 1, spanning u 0.25 to 0.5 and v 0.5 to 1.
        /// </summary>
        private void PreCalcTexOff()
        {
            float x, y;
            float xtmp = 1.0f / (float)texWX;
            float ytmp = 1.0f / (float)(texWY);

            texOff = new Vector2[4, texWX * texWY];

            for (int i = 0; i < texWX * texWY; i++)
            {
                x = (i % texWX) * xtmp;
                y = (i / texWX) * ytmp;

                texOff[0, i] = new Vector2(x + xtmp, y);
                texOff[1, i] = new Vector2(x + xtmp, y + ytmp);
                texOff[2, i] = new Vector2(x, y + ytmp);
                texOff[3, i] = new Vector2(x, y);

            }
        }

    }
}
