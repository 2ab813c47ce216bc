/*
 * Holds a level's floor pieces as instanced models built from FloorData records. New either adds a
 * piece whole or, outside edit mode and breeding, splits subdivision types into a row of static
 * segments that share one indestructible rigid body. CreateFloorObject applies per-type flags,
 * colour and height, and gives static pieces a fixed world matrix. It also records lap markers and
 * start positions in lists that Reset empties. Update refreshes the colour arrays after the base
 * update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.Physics;
using System.Linq;
using GameStateManagement;


namespace DrasaZo
{
    public class FloorsCollection : InstancedModelCollection
    {
        /// <summary>
        /// Ten level names, paired by index with the ten star ratings in levelStars.
        /// </summary>
        public static string[] levelNames = { "Bump & Grind", "Boggy Marsh", "Lemon & Lime", "Coulrophobia", "Rim It", "Dangerous Curves", "Crack Hack", "City vs Country", "Musty Mountain Hop", "Technicolour Nightmare" };
        public static int[] levelStars = { 1, 1, 1, 2, 2, 2, 2, 3, 3, 3 };

        /// <summary>
        /// Holds the last object built by CreateFloorObject, and is replaced on every call, even
        /// when the call then returns null for a dropped pickup.
        /// </summary>
        public FloorsObject ActiveItem = null;

        /// <summary>
        /// Becomes each new lap marker's itemNumber, so markers are numbered 0, 1, 2 in load order
        /// until Reset sets this back to 0.
        /// </summary>
        public int lapMarkerCount = 0;

        public List<FloorsObject> lapMarkers = new List<FloorsObject>();
        public List<FloorsObject> startPositions = new List<FloorsObject>();

        private float angle = 0f;
        
        public FloorsCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan) :
            base(device, textureName, maxObjects, @"InstancedModelToonNoOutline", 14, colMan) 
        {
            clearInactive = false;
            ProcessInactive = true;

            // techniques and heights are indexed by a floor's subType, the same index
            // CreateFloorObject reads.
            techniques[1] = 1; // StaticSegmanet
            techniques[2] = 1; // JumpPad
            techniques[3] = 1; // SpeedPad
            techniques[4] = 2; // LapMarker
            techniques[7] = 1; // ArrowPad
            techniques[8] = 4; // PitMat
            techniques[9] = 1; // MineMat
            techniques[10] = 2; // Start
            techniques[11] = 1; // Crate
            techniques[12] = 1; // Box
            techniques[13] = 1; // Battle weapons box

            // CreateFloorObject uses a slot as a fixed height, or multiplies it by sizeX for a
            // scaled-Y piece that is not a dummy. So a slot of 2 with sizeX 3 gives 6.
            heights[1] = 0.5f; // StaticSegmanet
            heights[2] = 2f; // Jump Pad
            heights[3] = 2f; // SpeedPad
            heights[4] = 8f; // LapMarker
            heights[7] = 2f; // ArrowPad
            heights[8] = 0.025f; // PitMat
            heights[9] = 5f; // MineMat
            heights[10] = 2; // Start
            heights[11] = 20; // Crate
            heights[12] = 1; // Box
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            // Binds colMan's toon lookup texture to the effect's CelMap parameter after the base
            // load.
            effect.Parameters["CelMap"].SetValue(ScreenManager.colMan.toonLookup);
        }

        /// <summary>
        /// Returns the index after markerIndex, wrapping past the end, so with 4 markers 3 gives 0
        /// and 9 gives 2. It returns -1 when there are no markers. Only the upper end wraps, so an
        /// input of -3 returns -2.
        /// </summary>
        public int GetNextLapMarker(int markerIndex)
        {
            if (lapMarkers.Count == 0)
                return -1;

            int id = markerIndex + 1;
            while (id >= lapMarkers.Count)
                id -= lapMarkers.Count;

            return id;
        }

        #region New
        public void New(FloorData floorData)
        {
            FloorsObject f;

            // A piece is added whole in edit mode, in the breeding state, or when its type is not
            // a subdivision type; otherwise the else branch splits it into segments.
            if (ScreenManager.colMan.InEditMode || !IsSubDivisionType(floorData.type) || ScreenManager.colMan.options.State == GameState.Breeding)
            {
                f = CreateFloorObject(floorData, Color.White.ToVector4(), null);
                if (f != null)
                {
                    objects[count] = f;
                    // The new object is placed at objects[count] before base.New is called with
                    // its position.
                    base.New(floorData.x, floorData.y, 0, false);


                    if (f.isStatic)
                    {
                        ScreenManager.colMan.collisions.RegisterStaticObject(f);
                    }

                    // Arrays are rebuilt after a whole-piece add; the segment branch below adds
                    // objects without this call.
                    RebuildMatrixAndColourArrays();
                }
            }
            else
            {
                // One body covers the whole piece at scaleX by scaleY, and every segment built
                // below is handed this same body.
                RigidBody body = new RigidBody().Set(null, new Vector2(floorData.scaleX, floorData.scaleY), Vector2.Zero, float.MaxValue);
                body.position.X = floorData.x;
                body.position.Y = floorData.y;

                ScreenManager.colMan.physics.Add(body);

                body.friction = 0.2f;
                body.rotation = floorData.rot;
                body.bodyType = BodyType.Indestructable;



                float longth = (int)floorData.scaleX;
                // This sets the segment count. With one human, totalPlayers is 5, so a piece with
                // scaleX 20 gets listSize 4 and five segments, each 20 / 5 * 0.95 = 3.8 long.
                int totalPlayers = 2 + ScreenManager.colMan.players.InPartyHumanPlayers.Length * 3;
                int listSize = (int)Math.Round(floorData.scaleX / (float)totalPlayers);
                float segLong = floorData.scaleX / (listSize + 1) * 0.95f;

                // The angle rot + 90 sets the direction between the two end centres, so at rot 0
                // they lie on either side of x along the X axis.
                float lSin = (float)Math.Sin(MathHelper.ToRadians(floorData.rot + 90));
                float lCos = (float)Math.Cos(MathHelper.ToRadians(floorData.rot + 90));

                // Keeps the end segments inside the piece. With scaleX 20 and segLong 3.8, the end
                // centres sit 10 - 1.9 = 8.1 from the middle.
                float offSetL = floorData.scaleX / 2 - segLong / 2;

                Vector2 pos1 = new Vector2(floorData.x + lSin * offSetL, floorData.y - lCos * offSetL);
                Vector2 pos2 = new Vector2(floorData.x - lSin * offSetL, floorData.y + lCos * offSetL);

                bool alt = false;

                for (int i = 0; i <= listSize; i++)
                {
                    // Centres are spread evenly from pos1 to pos2. When listSize is 0, meaning
                    // scaleX is under half of totalPlayers, the loop runs once and places a single
                    // segment at the midpoint.
                    Vector2 pos = Vector2.Lerp(pos1, pos2, listSize == 0 ? 0.5f : (float) i / (float)listSize);
                    Vector4 col = Color.Gainsboro.ToVector4();

                    // Only type 1 is recoloured. It samples the background at each centre when the
                    // level asks for texture colours, and otherwise alternates starting with Col1,
                    // then Col0, then Col1. Other types stay Gainsboro.
                    if (floorData.type == 1)
                    {
                        if (ScreenManager.colMan.LevelOptions.CurrentLevelDef.DoTextureColours)
                        {
                            col = ScreenManager.colMan.backGround.GetColour(pos).ToVector4();
                        }
                        else
                        {
                            if (alt)
                                col = ScreenManager.colMan.LevelOptions.CurrentLevelDef.Col0;
                            else
                                col = ScreenManager.colMan.LevelOptions.CurrentLevelDef.Col1;

                            alt = !alt;
                        }
                    }


                    FloorData d = new FloorData();


                    d = new FloorData();
                    // Each segment is static and keeps the piece's width, rotation and type, but
                    // takes segLong as its length.
                    d.x = pos.X; d.y = pos.Y; d.scaleX = segLong; d.scaleY = floorData.scaleY; d.rot = floorData.rot; d.isStatic = true; d.type = floorData.type;


                    // A null result just skips this segment, and the loop goes on to the rest.
                    f = CreateFloorObject(d, col, body);
                    if (f != null)
                    {
                        objects[count] = f;
                        base.New(pos.X, pos.Y, 0, false);


                        if (f.isStatic)
                        {
                            ScreenManager.colMan.collisions.RegisterStaticObject(f);
                        }
                    }
                }

            }
        }
        #endregion

        #region CreateFloorObject
        private FloorsObject CreateFloorObject(FloorData floorData, Vector4 colour, RigidBody body)
        {
            // Returns null as soon as the collection is full, before anything is built.
            if (count >= maxObjects)
                return null;

            // Outside the editor, a battle game without a shop turns Pickup records into
            // BattleModeWeaponsPickup before the object is built.
            if (!ScreenManager.colMan.InEditMode)
            {
                if (ScreenManager.colMan.options.GameType == GameType.Battle)
                {
                    if (!ScreenManager.colMan.options.ShopEnabled)
                    {
                        if (floorData.type == (int)FloorType.Pickup)
                        {
                            floorData.type = (int)FloorType.BattleModeWeaponsPickup;
                        }
                    }
                }
            }
            
           
            ActiveItem = new FloorsObject(
                new Vector2(floorData.scaleX, floorData.scaleY)
                , floorData.rot, floorData.type, null, true, body);

            ActiveItem.position.X = floorData.x;
            ActiveItem.position.Y = floorData.y;

            // These fields store the placement the piece was built with.
            ActiveItem.OriginalPos = new Vector2(floorData.x, floorData.y);
            ActiveItem.OriginalRot = ActiveItem.body.rotation;
            ActiveItem.saturation = 0;

            // Types without a case keep the constructor's flags and the colour passed in.
            switch ((DrasaZo.FloorType)floorData.type)
            {
                case DrasaZo.FloorType.Free:
                    ActiveItem.IsDummyVisible = false;
                    break;

                case DrasaZo.FloorType.Static:
                    ActiveItem.DoSaturate = false;
                    ActiveItem.IsColourable = true;
                    break;

                case DrasaZo.FloorType.ArrowL:
                case DrasaZo.FloorType.ArrowR:
                    // Arrows ignore the colour passed in and always use this fixed colour at full
                    // saturation.
                    colour = new Vector4(1, 0.85f, 0, 1);
                    ActiveItem.saturation = 1;
                    ActiveItem.DoSaturate = false;
                    ActiveItem.IsColourable = true;
                    break;

                case DrasaZo.FloorType.House:
                    ActiveItem.doScaleY = true;
                    ActiveItem.DoSaturate = false;
                    ActiveItem.IsColourable = true;
                    break;

                case FloorType.LapMarker:
                    ActiveItem.IsDummyObject = true;
                    ActiveItem.IsDummyVisible = false;
                    ActiveItem.itemNumber = lapMarkerCount;
                    lapMarkers.Add(ActiveItem);
                    lapMarkerCount++;
                    break;

                case FloorType.StartPosition:
                    ActiveItem.doScaleY = true;
                    ActiveItem.IsDummyObject = true;
                    ActiveItem.IsDummyVisible = false;
                    startPositions.Add(ActiveItem);
                    break;

                case FloorType.Jump:
                    ActiveItem.IsDummyObject = true;
                    break;

                case FloorType.Boost:
                    ActiveItem.doScaleY = true;
                    ActiveItem.IsDummyObject = true;
                    break;

                case FloorType.Container:
                    ActiveItem.doScaleY = false;
                    ActiveItem.DoSaturate = false;
                    ActiveItem.IsColourable = true;
                    break;

                case FloorType.Mine:
                    ActiveItem.doScaleY = true;
                    ActiveItem.IsDummyObject = true;
                    break;

                case FloorType.Pits:
                    ActiveItem.IsDummyObject = true;
                    ActiveItem.IsDummyVisible = true;
                    break;

                case FloorType.BattleModeWeaponsPickup:
                case FloorType.Pickup:
                  
                    // Outside the editor, pickups are dropped when the shop is on or the game is a
                    // time trial. The null return leaves ActiveItem holding the discarded object.
                    if (!ScreenManager.colMan.InEditMode)
                    {
                        if (ScreenManager.colMan.options.ShopEnabled || ScreenManager.colMan.options.GameType == GameType.TimeTrial)
                        {
                            return null;// dont instantiate item boxes if we have a shop, unless we are in editor mode;
                        }
                    }
                    ActiveItem.IsDummyObject = true;
                    ActiveItem.doScaleY = true;
                    break;
            }


            ActiveItem.targetMaskColour = colour;
            ActiveItem.maskColour = colour;

            // Dummies and pieces without doScaleY use the height slot as it stands; the rest scale
            // it by sizeX.
            if (!ActiveItem.doScaleY || ActiveItem.IsDummyObject)
            {
                ActiveItem.height = heights[ActiveItem.subType];
            }
            else
            {
                ActiveItem.height = heights[ActiveItem.subType] * ActiveItem.sizeX;
            }             

            ActiveItem.InitBones();


            // Static pieces get their world matrix once, here: rotate 90 degrees about X, scale by
            // size / 2.55, rotate by rotY degrees and then by the body's rotation, then translate.
            // For example, sizeX 5.1 scales by 2. Pieces with doScaleY scale uniformly by sizeX
            // instead, and bones is cleared afterwards.
            if (ActiveItem.isStatic)
            {
                float scaleFactor = 2.55f;

                if (!ActiveItem.doScaleY)
                {
                    ActiveItem.worldMatrix =
                           Matrix.CreateRotationX(MathHelper.ToRadians(90))
                            * Matrix.CreateScale(ActiveItem.sizeX / scaleFactor, ActiveItem.sizeY / scaleFactor, 1)
                            * Matrix.CreateRotationY(MathHelper.ToRadians(ActiveItem.rotY))
                            * Matrix.CreateRotationZ(ActiveItem.body.rotation)
                            * Matrix.CreateTranslation(ActiveItem.position);
                }
                else
                {
                    ActiveItem.worldMatrix =
                           Matrix.CreateRotationX(MathHelper.ToRadians(90))
                            * Matrix.CreateScale(ActiveItem.sizeX / scaleFactor)
                            * Matrix.CreateRotationY(MathHelper.ToRadians(ActiveItem.rotY))
                            * Matrix.CreateRotationZ(ActiveItem.body.rotation)
                            * Matrix.CreateTranslation(ActiveItem.position);
                }
                ActiveItem.bones = null;
            }

            return ActiveItem;
        }
        #endregion

        #region ResetLevelColours
        /// <summary>
        /// Every active object whose target colour exactly equals colour is sent back toward white
        /// and set to desaturate.
        /// </summary>
        public void ResetLevelColours(Vector4 colour)
        {
            for (int i = 0; i < count; i++)
            {
                FloorsObject f = objects[i] as FloorsObject;
                if (f.active && f.targetMaskColour == colour)
                {
                    f.SetTargetColour(Color.White.ToVector4());
                    f.DoDesaturate = true;
                }
            }
        }
        #endregion
        #region Reset
        /// <summary>
        /// Refills all maxObjects slots with new zero-sized objects and clears the lap-marker and
        /// start-position records before the base reset.
        /// </summary>
        public override void Reset()
        {
            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new FloorsObject(Vector2.Zero, 0, 0, null, false, null);
            }
            lapMarkerCount = 0;
            lapMarkers.Clear();
            startPositions.Clear();
            base.Reset();
        }
        #endregion

        #region Update
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);            

            UpdateColourArrays();
        }
        #endregion

        /// <summary>
        /// True only for types strictly between Free and LapMarker, which are the types New splits
        /// into segments.
        /// </summary>
        public static bool IsSubDivisionType(int subType)
        {
            if (subType > (int)FloorType.Free 
                && subType < (int)FloorType.LapMarker)
            {
                return true;
            }
            return false;
        }
    }
}
