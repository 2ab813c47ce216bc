/*
 * Keeps a fixed pool of game objects and draws each one as a textured quad cut from a grid of
 * frames on one texture. Objects in use stay packed in slots below count: New reuses the next
 * slot, and Update runs the active objects and then swaps inactive ones past count. LoadContent
 * must run after construction and before Draw, because it loads the texture and effect and builds
 * the vertex buffers that Draw reads. Hit tests and FindClosest look only at slots below count.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public partial class BaseCollection
    {
        /// <summary>
        /// Slots below count are in use; objects past count are kept for New to reuse, so slots are
        /// filled through SetObject rather than created here.
        /// </summary>
        public BaseObject[] objects;
        public int count = 0;
        public int maxObjects;
        protected VertexDeclaration decl = null; //Do we need more than one of these? I don't think so...
        protected VertexPositionColorTexture[] vpc = null;
        private string textureName;
        protected VertexBuffer vb;
        protected GraphicsDevice device;
        protected Effect effect;
        protected EffectParameter worldParam;
        protected EffectParameter diffuseTexParam;
        protected EffectParameter texWidthParam;
        protected EffectParameter viewProjParam;
        public Texture2D texture;
        protected float textureWidth;
        protected Random rand;
        /// <summary>
        /// Number of frame columns (texWX) and rows (texWY) in the texture; their product is the
        /// number of quads built.
        /// </summary>
        protected int texWX;
        protected int texWY;
        /// <summary>
        /// Draw multiplies subType by this to find where an object's run of frames starts.
        /// </summary>
        protected int frameCount; //For rotation, size, color, etc.

        /// <summary>
        /// UV corners indexed [corner 0..3, frame], filled by PreCalcTexOff.
        /// </summary>
        private Vector2[,] texOff;
        /// <summary>
        /// One 4-vertex buffer per frame; Draw uses vbb instead.
        /// </summary>
        private VertexBuffer[] vba;
        /// <summary>
        /// Holds every frame's quad back to back, with frame i at vertices 4i to 4i+3.
        /// </summary>
        public VertexBuffer vbb;

        /// <summary>
        /// When true, Update packs inactive objects past count after each pass.
        /// </summary>
        protected bool clearInactive = true;
        /// <summary>
        /// When true, Update also calls Update on inactive objects.
        /// </summary>
        public bool ProcessInactive = false;

        protected string effectName;
        protected CollectionManager colMan;

        public BaseCollection(GraphicsDevice device, string textureName, int maxObjects,
                                int texWX, int texWY, int frameCount, string effectName, CollectionManager colMan)
        {
            this.effectName = effectName;
            this.frameCount = frameCount;
            this.texWX = texWX;
            this.texWY = texWY;
            count = 0;
            this.maxObjects = maxObjects;
            this.textureName = textureName;

            // Only stores the device; no GPU resources exist until LoadContent.
            SetDevice(device);
            rand = new Random();
            objects = new BaseObject[maxObjects];
            this.colMan = colMan;
        }

        /// <summary>
        /// When the pool is full the call does nothing. A null slot is not reset but still counted.
        /// The last Reset argument is a random value in [0, 1).
        /// </summary>
        public virtual void New(float x, float y, float z, bool fullReset)
        {
            if (count < maxObjects)
            {
                if (objects[count] != null)
                {
                    objects[count].Reset(x, y, z, fullReset, (float)rand.NextDouble());
                }
                count++;
            }
        }

        public virtual void Update(float deltaTime)
        {
            // A frame time of 0.5 s or more skips the whole update, so a long stall does not move
            // objects in one large step.
            if (count > 0 && deltaTime < .5f)
            {
                //This borks every so often if count > maxObjects
                //There's some race condition/trade off that makes that unavoidable at times.
                // for the sake of performance anyway
                if (count > maxObjects)
                {
                    count = maxObjects;
                }
                for (int i = 0; i < count; i++)
                {
                    if (ProcessInactive || objects[i].active)
                    {
                        objects[i].Update(deltaTime, ref colMan, .75f, i);
                    }
                }
                if (clearInactive)
                {
                    ClearInactiveObjects();
                }
            }
        }
        
        /// <summary>
        /// Swap-with-last removal: an inactive object trades places with the last one in use, and
        /// i-- rechecks the object swapped in. Example: count 3 with [A, B inactive, C] gives count
        /// 2 and [A, C, B], then C is checked at index 1. Order is not kept, so indices found
        /// earlier (for example by IsHit) can point at other objects afterwards.
        /// </summary>
        public void ClearInactiveObjects()
        {
            bool clearedSomething = false;

            for (int i = 0; i < count; i++)
            {
                if (!objects[i].active)
                {
                    count--;
                    BaseObject t = objects[i];
                    objects[i] = objects[count];
                    objects[count] = t;
                    clearedSomething = true;
                    i--;
                }
            }
            if (clearedSomething)
            {
                ObjectArraySizeChanged();
            }
        }

        /// <summary>
        /// Hook that subclasses can override; it runs only when ClearInactiveObjects moved
        /// something.
        /// </summary>
        public virtual void ObjectArraySizeChanged()
        {

        }

        /// <summary>
        /// Marks every object in use inactive and empties the pool; the objects stay in their slots
        /// for New to reuse.
        /// </summary>
        public virtual void Reset()
        {
            for (int i = 0; i < count; i++)
            {
                objects[i].active = false;
            }
            count = 0;
        }

        /// <summary>
        /// Scans from the highest index down and returns the first active hit, or -1. Setting i to
        /// 0 ends the loop after the decrement. An exclude value outside 0..count-1 skips nothing.
        /// </summary>
        public int IsHit(float hitX, float hitY, float hitSizeX, float hitSizeY, int exclude)
        {
            int result = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                if (objects[i].active && i != exclude)
                {
                    if (objects[i].IsHit(hitX, hitY, hitSizeX, hitSizeY))
                    {
                        result = i;
                        i = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan as the overload above, with a square hit area of hitSize on both axes.
        /// </summary>
        public int IsHit(float hitX, float hitY, float hitSize, int exclude)
        {
            int result = -1;
            for (int i = count - 1; i >= 0; i--)
            {
                if (objects[i].active && i != exclude)
                {
                    if (objects[i].IsHit(hitX, hitY, hitSize, hitSize))
                    {
                        result = i;
                        i = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Needs LoadContent first. The effect gets the reciprocal of the texture width in pixels
        /// and the view-projection matrix once, then a world matrix for each visible active object.
        /// </summary>
        public virtual void Draw(Matrix viewProj)
        {
            device.VertexDeclaration = decl;
            diffuseTexParam.SetValue(texture);
            texWidthParam.SetValue(1f / textureWidth);
            viewProjParam.SetValue(viewProj);
            device.Vertices[0].SetSource(vbb, 0, VertexPositionColorTexture.SizeInBytes);
            effect.Begin();
            EffectPass pass = effect.CurrentTechnique.Passes[0];
            for (int i = 0; i < count; i++)
            {
                if (objects[i].active && objects[i].IsVisible)
                {
                    //Setup everything for drawing
                    worldParam.SetValue(objects[i].worldMatrix);
                    pass.Begin();
                    // Start vertex is (subType * frameCount + frame) * 4; for example subType 2,
                    // frameCount 8 and frame 3 give quad 19, vertex 76. A fan of two triangles
                    // covers the four corners.
                    device.DrawPrimitives(PrimitiveType.TriangleFan, (objects[i].subType * frameCount + objects[i].frame) * 4, 2);
                    effect.CommitChanges();
                    //Ok, we're done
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

        /// <summary>
        /// An empty textureName skips the texture. Model collections look for a "Select" texture
        /// under that name, and if loading fails the texture stays as it was.
        /// </summary>
        public virtual void LoadContent(ContentManager content)
        {
            if (textureName != "")
            {
                if (!(this is ModelCollection || this is InstancedModelCollection))
                {
                    texture = content.Load<Texture2D>(textureName);
                    textureWidth = texture.Width;
                }
                else
                {
                    try
                    {
                        texture = content.Load<Texture2D>(textureName + @"\" + "Select");
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The effect must define World, diffuseTexture, TextureWidth and ViewProj, since Draw
            // sets all four; its first technique is used.
            effect = content.Load<Effect>(@"content\Shaders\" + effectName);
            worldParam = effect.Parameters["World"];
            diffuseTexParam = effect.Parameters["diffuseTexture"];
            texWidthParam = effect.Parameters["TextureWidth"];
            viewProjParam = effect.Parameters["ViewProj"];
            effect.CurrentTechnique = effect.Techniques[0];

            InitVertexBuffers();
        }

        public void InitVertexBuffers()
        {

            // Uses device, so SetDevice must have been called first.
            decl = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
            vb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4, BufferUsage.None);

            vba = new VertexBuffer[texWX * texWY];

            vpc = new VertexPositionColorTexture[4]; //Vertices for a single square
            // Quad half-extents: sizeX is texWY / texWX against a half-height of 1. With 4 columns
            // and 2 rows the quad spans -0.5..0.5 by -1..1.
            float sizeX = (float)texWY / texWX;
            float sizeY = 1f;
            vpc[0].Position = new Vector3(sizeX, sizeY, 0);
            vpc[1].Position = new Vector3(sizeX, -sizeY, 0);
            vpc[2].Position = new Vector3(-sizeX, -sizeY, 0);
            vpc[3].Position = new Vector3(-sizeX, sizeY, 0);
            vpc[0].Color = Color.Blue;
            vpc[1].Color = Color.Blue;
            vpc[2].Color = Color.Blue;
            vpc[3].Color = Color.Blue;
            vpc[0].TextureCoordinate = new Vector2(1, 1);
            vpc[1].TextureCoordinate = new Vector2(0, 0);
            vpc[2].TextureCoordinate = new Vector2(1, 0);
            vpc[3].TextureCoordinate = new Vector2(0, 1);

            // vb's UVs are placeholders; SetTexture writes over them for each frame below.
            vb.SetData<VertexPositionColorTexture>(vpc);

            // Must come before the loop, because SetTexture and the combined array both read
            // texOff.
            PreCalcTexOff();

            //Make one vertex buffer that holds a square for every frame
            vbb = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4 * texWX * texWY, BufferUsage.None);
            VertexPositionColorTexture[] tvpc = new VertexPositionColorTexture[4 * texWX * texWY]; //Everything for every square
            // Builds the per-frame buffer and the matching 4 vertices in tvpc with the same
            // positions and frame UVs.
            for (int i = 0; i < texWX * texWY; i++)
            {
                vba[i] = new VertexBuffer(device, typeof(VertexPositionColorTexture), 4, BufferUsage.None);
                //Set one of the textures
                SetTexture(i);
                vba[i].SetData<VertexPositionColorTexture>(vpc);
                int index = i * 4;
                int index1 = i * 4 + 1;
                int index2 = i * 4 + 2;
                int index3 = i * 4 + 3;
                tvpc[index].Position = new Vector3(sizeX, sizeY, 0);
                tvpc[index1].Position = new Vector3(sizeX, -sizeY, 0);
                tvpc[index2].Position = new Vector3(-sizeX, -sizeY, 0);
                tvpc[index3].Position = new Vector3(-sizeX, sizeY, 0);
                tvpc[index].Color = Color.Blue;
                tvpc[index1].Color = Color.Blue;
                tvpc[index2].Color = Color.Blue;
                tvpc[index3].Color = Color.Blue;
                tvpc[index].TextureCoordinate = texOff[0, i];
                tvpc[index1].TextureCoordinate = texOff[1, i];
                tvpc[index2].TextureCoordinate = texOff[2, i];
                tvpc[index3].TextureCoordinate = texOff[3, i];
            }
            vbb.SetData<VertexPositionColorTexture>(tvpc);
        }

        /// <summary>
        /// Copies one frame's corner UVs into the shared vpc array and uploads it to vb; the caller
        /// then copies vpc into that frame's own buffer.
        /// </summary>
        private void SetTexture(int frame)
        {
            vpc[0].TextureCoordinate = texOff[0, frame];
            vpc[1].TextureCoordinate = texOff[1, frame];
            vpc[2].TextureCoordinate = texOff[2, frame];
            vpc[3].TextureCoordinate = texOff[3, frame];
            vb.SetData<VertexPositionColorTexture>(vpc);
        }

        /// <summary>
        /// Compares squared distances, so no square root is needed. The starting bound of 1e8
        /// ignores objects 10000 units or more away. A strict &lt; keeps the lower index on ties.
        /// Returns -1 if nothing is found.
        /// </summary>
        public virtual int FindClosest(float x, float y, BaseObject ignore)
        {
            int result = -1;
            float distance = 100000000;
            float d, d1, d2;
            for (int i = 0; i < count; i++)
            {
                if ((ignore == null || objects[i] != ignore) && objects[i].active)
                {
                    d1 = Math.Abs(objects[i].x - x);
                    d2 = Math.Abs(objects[i].y - y);
                    d = d1 * d1 + d2 * d2;

                    if (d < distance)
                    {
                        result = i;
                        distance = d;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Frames are numbered row by row. Corners 0 to 3 are right-top, right-bottom, left-bottom
        /// and left-top in UV space, matching the vertex order. Example with texWX 4, texWY 2 and
        /// frame 5: px 0.25 and py 0.5 give (0.5,0.5), (0.5,1), (0.25,1) and (0.25,0.5).
        /// </summary>
        private void PreCalcTexOff()
        {
            float px, py;
            float texWXInv = 1f / texWX;
            float texWYInv = 1f / texWY;
            //Just allocates the D2 array of vectors
            texOff = new Vector2[4, texWX * texWY];

            for (int i = 0; i < texWX * texWY; i++)
            {
                px = (i % texWX) * texWXInv;
                py = (i / texWX) * texWYInv;
                texOff[0, i] = new Vector2(px + texWXInv, py);
                texOff[1, i] = new Vector2(px + texWXInv, py + texWYInv);
                texOff[2, i] = new Vector2(px, py + texWYInv);
                texOff[3, i] = new Vector2(px, py);
            }
        }
    }
}
