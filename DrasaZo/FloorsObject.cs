/*
 * Drives track floor pieces that sit on a supplied physics body and react when another object
 * touches them at ground level. Update runs the base physics, counts a pickup's cooldown down into
 * its saturation, and kills the piece once its hit points fall below zero. DoDummyCollision
 * branches on the sub-type to run lap markers, jump pads, boost pads, mines, repair pits and item
 * pickups, reading shared game state through ScreenManager.colMan. The pickup branch sets
 * inactiveTimer to 1 and Update drains it, so the two methods together form the pickup cooldown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.Physics;
using GameStateManagement;

namespace DrasaZo
{
    public partial class FloorsObject : ModelObject
    {
        public const float defaultScaleY = 0.25f;

        public bool doScaleY = false;
        public Vector2 OriginalPos;
        public float OriginalRot;
        public int itemNumber = 0;
        /// <summary>
        /// Pickup cooldown in seconds. A pickup sets it to 1, Update lowers it and clamps it at 0,
        /// and a pickup is granted only while it is exactly 0.
        /// </summary>
        public float inactiveTimer = 0;


        PivotState pivotState;

        /// <summary>
        /// The caller supplies the body. Rotation arrives in degrees and is converted for the body,
        /// so a rotation of 90 becomes about 1.571 radians.
        /// </summary>
        public FloorsObject(Vector2 size, float rotation, int subType, Matrix[] bones, bool isStatic, RigidBody body)
            : base(size, subType, bones, isStatic, true, body)
        {
            maxLife = 1;
            hasDeathSound = false;
            doRotation = true;
            bumpable = true;
            rotZ = rotation;

            this.body.rotation = MathHelper.ToRadians(rotZ);
            this.body.hitPoints = 2;

            updateLev = UpdateLevel.physics;

            DoesGravity = false;
            isMasked = false;

            maskColour = Color.White.ToVector4();

            InitBones();
            saturation = 0;
            DoSaturate = true;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);

            // Only the two pickup sub-types have per-frame behaviour here; the effects of the
            // other types happen in DoDummyCollision.
            switch ((DrasaZo.FloorType)subType)
            {
                //visual only
                case DrasaZo.FloorType.Free: break;
                case DrasaZo.FloorType.Static: break;
                case DrasaZo.FloorType.ArrowL: break;
                case DrasaZo.FloorType.ArrowR: break;
                case DrasaZo.FloorType.House: break;
                case FloorType.LapMarker: break;
                case FloorType.StartPosition: break;
                case FloorType.Jump: break;
                case FloorType.Boost: break;
                case FloorType.Container: break;
                case FloorType.Mine: break;

                case FloorType.BattleModeWeaponsPickup:
                case FloorType.Pickup:
                    // With inactiveTimer at 1 and 0.016 s frames, the cooldown reaches 0 after
                    // about 63 updates. The clamp makes it land on exactly 0, which the pickup
                    // test in DoDummyCollision needs.
                    inactiveTimer -= deltaTime;
                    if (inactiveTimer < 0)
                        inactiveTimer = 0;
                    saturation = inactiveTimer;
                    break;

            }

            // Hit points start at 2 and the test is strict, so a piece at exactly 0 stays alive
            // and only a negative value kills it.
            if (body.hitPoints < 0)
                kill(0);
        }

        public void InitBones()
        {
        }

        /// <summary>
        /// Only a shot from a player recolours the piece, and only when IsColourable is true; the
        /// piece takes the shooter's mask colour and turns saturation back on.
        /// </summary>
        public override void HitBullet(BaseObject source)
        {
            if (source is PlayerObject && IsColourable)
            {
                PlayerObject p = (PlayerObject)source;
                SetTargetColour(p.maskColour);
                DoSaturate = true;
            }
        }

        public bool IsSubDivitionType
        {
            get { return FloorsCollection.IsSubDivisionType(this.subType); }
        }
        
        /// <summary>
        /// Inactive pieces ignore every contact, and effects fire only when the other object is
        /// exactly at Z 0. p is null for non-players, which limits most branches to players.
        /// </summary>
        public override void DoDummyCollision(ModelObject obj, float deltaTime)
        {
            if (!active)
                return;

            PlayerObject p = obj as PlayerObject;

            if (obj.position.Z == 0)
            {
                switch ((DrasaZo.FloorType)subType)
                {
                    case DrasaZo.FloorType.Free: break;
                    case DrasaZo.FloorType.Static: break;
                    case DrasaZo.FloorType.ArrowL: break;
                    case DrasaZo.FloorType.ArrowR: break;
                    case DrasaZo.FloorType.House: break;
                    #region LapMarker
                    case FloorType.LapMarker:
                        if (p != null)
                        {
                            if (ScreenManager.colMan.floors.lapMarkerCount > 0)
                            {
                                // The next marker index wraps around. With 4 markers, touching
                                // marker 3 gives id 4, which becomes 0, so the player receives the
                                // current index and the marker it must reach next.
                                int id = itemNumber + 1;
                                if (id >= ScreenManager.colMan.floors.lapMarkerCount)
                                    id = 0;
                                
                                
                                p.IncrementLapCounter(itemNumber, ScreenManager.colMan.floors.lapMarkers[id]);
                            }
                        }
                        break;
                    #endregion
                    #region Start
                    case FloorType.StartPosition:
                        //it's only dummy, do nowt the now
                        break;
                    #endregion
                    #region Jump
                    case FloorType.Jump:
                        if (obj.DoesGravity)
                        {
                            // Jump pads also need the bounding boxes to overlap. An accZ below 10
                            // is raised to 11, while an object already at 10 or more keeps its
                            // value. The cue plays on every overlapping call.
                            if (Collide(obj))
                            {
                                if (obj.accZ < 10)
                                    obj.accZ = 11;

                                ScreenManager.colMan.audioManager.Play3DCue("JumpPad", this);
                            }
                        }
                        break;
                    #endregion
                    #region Boost
                    case FloorType.Boost:
                        // Boost pads do nothing in the Breeding state. The cue plays only when the
                        // charge is exactly 0, so a player who is already boosting is recharged to
                        // 2 without a sound.
                        if (ScreenManager.colMan.options.State != GameState.Breeding)
                        {
                            if (p != null)
                            {
                                if (p.movement.boostCharge == 0)
                                {
                                    ScreenManager.colMan.audioManager.Play3DCue("BoostPad", this);
                                }
                                p.movement.boostCharge = 2f;
                            }

                        }
                        break;
                    #endregion
                    #region Mines
                    case FloorType.Mine:
                        if (obj.DoesGravity)
                        {
                            // Invincible players are skipped. Next(10) - 5 gives a velocity nudge
                            // from -5 to 4 on each axis and Next(20) - 10 a spin from -10 to 9, on
                            // top of an upward kick and one point of damage.
                            if (p != null && !p.IsInvincible)
                            {
                                ScreenManager.colMan.booms.New(2, obj.position.X, obj.position.Y, 0);
                                obj.accZ = 20;
                                obj.body.velocity.X += ScreenManager.colMan.rand.Next(10) - 5;
                                obj.body.velocity.Y += ScreenManager.colMan.rand.Next(10) - 5;
                                obj.body.angularVelocity += ScreenManager.colMan.rand.Next(20) - 10;
                                obj.Hit(1, null);
                            }
                        }
                        break;
                    #endregion

                    #region Pits
                    case FloorType.Pits:

                        // Repair runs only while PitWaitCount is negative and then sets it to 3.
                        // Healing and undoing the pod are skipped in Battle games, and items are
                        // reset only when the shop is enabled.
                        if (p != null && p.PitWaitCount < 0)
                        {
                            if (ScreenManager.colMan.options.GameType != GameType.Battle)
                            {
                                p.Heal();
                                p.UndoPod();
                            }

                            if (ScreenManager.colMan.options.ShopEnabled)
                                p.ResetItems();

                            p.PitWaitCount = 3;
                            
                            ScreenManager.colMan.audioManager.Play3DCue("PitRepair", p);

                            
                        }
                        break;
                    #endregion

                    #region Item Pickup
                    case FloorType.BattleModeWeaponsPickup:
                    case FloorType.Pickup:
                        if (p != null)
                        {
                            if (inactiveTimer == 0)
                            {
                                // Fills the first empty slot (subType 0), then sets i to Length to
                                // leave the loop, so one pickup gives at most one item. A full
                                // inventory gets nothing and the cooldown is not started.
                                for (int i = 0; i < p.items.Length; i++)
                                {
                                    PlayerItem item = p.items[i];
                                    if (item.subType == 0)
                                    {
                                        if (ScreenManager.colMan.options.GameType == GameType.Battle)
                                        {
                                            // Next(n) returns 0 to n-1. With 8 item definitions, a
                                            // Battle game picks a type from 3 to 7 and other games
                                            // from 1 to 7; type 0 marks an empty slot and is never
                                            // chosen.
                                            item.subType = 3 + ScreenManager.colMan.rand.Next(ScreenManager.colMan.playerItems.ItemDefs.Length - 3);
                                        }
                                        else
                                        {
                                            item.subType = 1 + ScreenManager.colMan.rand.Next(ScreenManager.colMan.playerItems.ItemDefs.Length - 1);
                                        }

                                        // The player switches to the new item only if the
                                        // currently selected slot is empty.
                                        if (p.items[p.currentWeapon].subType == 0)
                                        {
                                            p.currentWeapon = i;
                                        }

                                        item.Charge = item.Rechargable ? item.Def.RechargeRate : 1;
                                        i = p.items.Length;

                                        inactiveTimer = 1;
                                        ScreenManager.colMan.particles.NewQuestionPoof(p.position);
                                        ScreenManager.colMan.audioManager.Play3DCue("ItemPickup", p);
                                    }
                                }
                            }

                        }
                        break;
                    #endregion
                }
            }
        }

        /// <summary>
        /// Axis-aligned overlap test with strict comparisons on each edge. Boxes that merely touch
        /// do not overlap, and two boxes with identical edges on an axis also return false, because
        /// neither has an edge strictly inside the other.
        /// </summary>
        private bool Collide(ModelObject obj)
        {
            AABB aabb1 = PooMath.GetBoundingBox(this);
            AABB aabb2 = PooMath.GetBoundingBox(obj);

            bool overlapX = (aabb1.Min.X > aabb2.Min.X && aabb1.Min.X < aabb2.Max.X)
                 || (aabb1.Max.X > aabb2.Min.X && aabb1.Max.X < aabb2.Max.X)
                 || (aabb2.Min.X > aabb1.Min.X && aabb2.Min.X < aabb1.Max.X)
                 || (aabb2.Max.X > aabb1.Min.X && aabb2.Max.X < aabb1.Max.X);

            bool overlapY = (aabb1.Min.Y > aabb2.Min.Y && aabb1.Min.Y < aabb2.Max.Y)
                 || (aabb1.Max.Y > aabb2.Min.Y && aabb1.Max.Y < aabb2.Max.Y)
                 || (aabb2.Min.Y > aabb1.Min.Y && aabb2.Min.Y < aabb1.Max.Y)
                 || (aabb2.Max.Y > aabb1.Min.Y && aabb2.Max.Y < aabb1.Max.Y);

            return overlapX && overlapY;
        }

        public override Matrix Transform()
        {
            return worldMatrix;
        }
    }
}
