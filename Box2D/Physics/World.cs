/*
 * Runs a fixed-step 2D rigid-body simulation with extra game rules. Step saves each movable body's
 * previous velocity and position and pushes bodies caught in explosions queued by AddBoom since
 * the last step. It then rebuilds contacts in BroadPhase from the shared collision grid, which
 * also recolours objects touched by players and gives dummy objects their own collision callback.
 * After that come joint and contact pre-steps, a fixed number of impulse iterations and position
 * integration. Arbiters live in a preallocated array of 1000, and only the first ArbiterCount
 * entries are valid for the current step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.Scene_Management;

namespace Box2D.Physics {
    public struct PhysicsBoom {
        public Vector3 Pos;
        public DrasaZo.BaseObject Src;
        public float Size;
        /// <summary>
        /// Keeps the squared radius so the range test in Step can compare it with a squared
        /// distance without taking a square root.
        /// </summary>
        public float SizeSquared;

        public PhysicsBoom(
            float size, Vector3 pos, DrasaZo.BaseObject src) {
            Size = size;
            SizeSquared = Size * Size;
            Pos = pos;
            Src = src;
        }
    }

    public class World {

        #region Physics Objects / Arrays
        public List<RigidBody> bodies;
        public List<Joint> joints;
        /// <summary>
        /// Allocated once in the constructor and refilled from index 0 by every BroadPhase call.
        /// </summary>
        public Arbiter[] arbiters;
        public int ArbiterCount;
        /// <summary>
        /// Holds at most 10 explosions per step; AddBoom ignores any beyond that until Step empties
        /// the queue.
        /// </summary>
        public PhysicsBoom[] Booms = new PhysicsBoom[10];
        private int boomCount = 0;
        public SceneManager sceneManager;
        #endregion
        #region XNA / MonoGame / WP7 Specific
        public ArbiterFuncs arbFuncs = new ArbiterFuncs();
        #endregion
        #region Science Variables!
        private Vector2 gravity;
        private int iterations;
        #endregion

        #region temporary variables
        /// <summary>
        /// A scratch arbiter reused for every pair tested in BroadPhase; Add copies its contents
        /// into the next array slot.
        /// </summary>
        Arbiter testArb = new Arbiter();
        #endregion

        public World(Vector2 _gravity, int _iterations) {
            
            bodies = new List<RigidBody>();
            joints = new List<Joint>();
            arbiters = new Arbiter[1000];
            for (int i = 0; i < 1000; i++) {
                // Each slot gets its own two-contact array up front, which Add later fills element
                // by element.
                arbiters[i].contacts = new Contact[ArbiterFuncs.MAX_POINTS];
            }
            this.testArb.contacts = new Contact[ArbiterFuncs.MAX_POINTS];
            this.sceneManager = new SceneManager(new Point(8, 8), new Vector2(800, 600));

            gravity = _gravity;
            iterations = _iterations;
        }

        public void Add(RigidBody body) {
            bodies.Add(body);
        }

        public void Add(Joint joint) {
            joints.Add(joint);
        }

        public void AddBoom(float size, Vector3 pos, DrasaZo.BaseObject source) {
            if (boomCount < 10)
            {
                Booms[boomCount] = new PhysicsBoom(size, pos, source);
                boomCount ++;
            }
        }

        /// <summary>
        /// Copies the scratch arbiter's bodies, friction, contact count and two contacts into slot
        /// ArbiterCount, writing the contacts into that slot's own array rather than sharing the
        /// scratch array, then advances the count.
        /// </summary>
        private void Add(Arbiter _newArb) {

            for (int i = 0; i < ArbiterCount; ++i) {
                if (_newArb.body1.id < arbiters[i].body1.id) {
                    break;
                }
                if (_newArb.body1.id == arbiters[i].body1.id &&
                    _newArb.body2.id < arbiters[i].body2.id) {
                    break;
                }
            }

            arbiters[ArbiterCount].body1 = _newArb.body1;
            arbiters[ArbiterCount].body2 = _newArb.body2;
            arbiters[ArbiterCount].contacts[0] = _newArb.contacts[0];
            arbiters[ArbiterCount].contacts[1] = _newArb.contacts[1];
            arbiters[ArbiterCount].friction = _newArb.friction;
            arbiters[ArbiterCount].numContacts = _newArb.numContacts;

            ++ArbiterCount;
        }

        #region Clear Method

        public void Clear() {
            bodies.Clear();
            joints.Clear();
            ArbiterCount = 0;
            // Also resets the static RigidBody.guid counter, along with the lists and the arbiter
            // count.
            RigidBody.guid = 0;
        }

        #endregion

        #region Simulation Step Method

        public void Step(float dt) {

            // A zero or negative dt gives an inverse of 0 instead of a division by zero.
            float invDT = dt > 0.0f ? 1.0f / dt : 0.0f;

            // Bodies caught in a boom get pushed away from it
            #region Initialize the world and things
            for (int i = 0; i < bodies.Count; ++i) {

                // no static things allowed
                if (bodies[i].mass == float.MaxValue)
                    continue;

                // Only bodies whose mass is not float.MaxValue reach this point, so static bodies
                // get no saved old state and no explosion push.
                bodies[i].oldVelocity = new Vector2(
                    bodies[i].velocity.X, bodies[i].velocity.Y);
                bodies[i].oldPostion = new Vector2(
                    bodies[i].position.X, bodies[i].position.Y);

                for (int j = 0; j < boomCount; ++j) {
                    DrasaZo.PhysicsObject pObj = bodies[i].baseObject;
                    PhysicsBoom boom = Booms[j];
                    // An explosion never pushes the object that caused it.
                    if (pObj == boom.Src)
                        continue;

                    // The squared distance is compared with SizeSquared, and dist stays squared in
                    // the push formula below.
                    float dist = Vector3.DistanceSquared(boom.Pos, pObj.position);

                    if (dist < boom.SizeSquared) {
                        // Kill the bullet
                        DrasaZo.BulletObject bullet = pObj as DrasaZo.BulletObject;
                        // A bullet within range is killed and receives no push.
                        if (bullet != null) {
                            bullet.kill();
                            continue;
                        }

                        // explode the player!
                        DrasaZo.PlayerObject pl = pObj as DrasaZo.PlayerObject;
                        if (pl != null && !pl.controlType.IsHuman)
                            pl.BreakBestLineSnap();

                        Vector3 vect = Vector3.Zero;
                        // When the positions coincide, the direction stays zero instead of
                        // normalising a zero vector, so that object gets no push.
                        if (pObj.position != boom.Pos) {
                            vect = pObj.position - boom.Pos;
                            vect.Normalize();
                        }

                        // The push grows toward the centre. With Size 10 (SizeSquared 100), an
                        // object 6 units away has dist 36, giving sqrt(64) = 8, which is then
                        // scaled by 1.2 to 9.6.
                        float pushStrength = (float)Math.Sqrt(boom.SizeSquared - dist);
                        if (pushStrength > boom.Size) pushStrength = boom.Size;
                        pushStrength *= 1.2f;

                        vect.X *= pushStrength;
                        vect.Y *= pushStrength;
                        vect.Z *= pushStrength;
                        // Only upward vertical push is kept; a negative Z component is dropped
                        // rather than pulling the object down.
                        if (vect.Z < 0)
                            vect.Z = 0;


                        // The horizontal push goes straight into the body's velocity, and the
                        // vertical push into accZ on the game object.
                        pObj.body.velocity += new Vector2(vect.X, vect.Y);
                        pObj.accZ += vect.Z;
                    }
                }
            } 
            #endregion

            // clear our booms!
            boomCount = 0;

            // rebuild the arbiters from the collision grid
            BroadPhase(dt);
            
            // Biased velocities are reset on movable bodies (those with nonzero invMass) before
            // this step's contact and joint pre-steps.
            for (int i = 0; i < bodies.Count; ++i) {
                RigidBody g = bodies[i];
                // disallow statics
                if (g.invMass == 0.0f) {
                    continue;
                }

                g.biasedVelocity = Vector2.Zero;
                g.biasedAngularVelocity = 0.0f;
            }

            // All pre-steps run with invDT before any impulse is applied; then contacts and joints
            // take turns for the configured number of iterations.
            for (int i = 0; i < ArbiterCount; ++i) {
                ArbiterFuncs.PreStep(ref arbiters[i], invDT);
            }
            foreach (Joint j in joints) {
                j.PreStep(invDT);
            }

            for (int k = 0; k < iterations; ++k) {
                for (int i = 0; i < ArbiterCount; ++i) {
                    ArbiterFuncs.ApplyImpulse(ref arbiters[i]);
                }

                foreach (Joint j in joints) {
                    j.ApplyImpulse();
                }
            }

            // now move the things!
            for (int i = 0; i < bodies.Count; ++i) {
                // Every body is marked moving and integrated, including static ones skipped above,
                // using the solved velocity plus the biased velocity.
                RigidBody g = bodies[i];
                g.moving = true;
                g.position += dt * (g.velocity + g.biasedVelocity);
                g.rotation += dt * (g.angularVelocity + g.biasedAngularVelocity);
            }
        }

        #endregion

        /// <summary>
        /// Check each body against each other body and see if they can 
        /// collide, if so, run the collision detection on them
        /// </summary>
        /// <param name="deltaTime">The amount of time the physics loop is 
        /// taking between each call</param>
        private void BroadPhase(float deltaTime) {

            // Arbiters are rebuilt from scratch each step, and only from objects listed in the
            // collision grid reached through ScreenManager.colMan, so an object is only tested
            // against others in the same cell.
            ArbiterCount = 0;
            int count = 0;
            DrasaZo.CollisionManager col = 
                GameStateManagement.ScreenManager.colMan.collisions;

            for (int x = 0; x < col.maxGridX; ++x)
            {
                for (int y = 0; y < col.maxGridY; ++y)
                {
                    count += col.grid[x, y].Count;
                    for (int o = 0; o < col.grid[x, y].Count; ++o)
                    {
                        // Every grid item must be a ModelObject, because this cast throws
                        // InvalidCastException otherwise.
                        DrasaZo.ModelObject mo = 
                            (DrasaZo.ModelObject)col.grid[x, y].Items[o];

                        // Static objects are never the outer object, but they still appear as the
                        // other object for moving ones.
                        if (mo.isStatic)
                            continue;

                        // Two moving objects in the same cell are tested twice, once with each of
                        // them as mo.
                        for (int a = 0; a < col.grid[x, y].Count; ++a)
                        {
                            DrasaZo.ModelObject other = 
                                (DrasaZo.ModelObject)col.grid[x, y].Items[a];
                            //if a==o then ignore as it is the same!
                            if (mo == other)
                                continue;

                            // When either side is a dummy, that side gets its own collision
                            // callback and no physics contact is built for the pair.
                            if (mo.IsDummyObject)
                            {
                                mo.DoDummyCollision(other, deltaTime);
                                continue;
                            }
                            else if (other.IsDummyObject)
                            {
                                other.DoDummyCollision(mo, deltaTime);
                                continue;
                            }

                            // if dead, skip
                            if (mo.body.hitPoints < 1 || other.body.hitPoints < 1)
                                continue;

                            // The height overlap test passes if mo's bottom lies within other's
                            // span, mo's top lies strictly inside it, or mo spans it. Example:
                            // other at z 0 with height 10 overlaps mo at z 5, mo at z -3 with
                            // height 5, whose top is at 2, and mo at z -1 with height 12.
                            if ((mo.z >= other.z &&
                                 mo.z < other.z + other.height) ||
                                (mo.z + mo.height > other.z &&
                                 mo.z + mo.height < other.z + other.height) ||
                                (mo.z < other.z &&
                                 mo.z + mo.height >= other.z + other.height))
                            {
                                // one is in player form, so attempt to saturate (galdalor only)
                                if (mo.body.bodyType == BodyType.Player && 
                                    other.IsColourable)
                                {
                                    // A player mo colours other here; the else branch lets a
                                    // player other colour mo only when mo is not a player. The cue
                                    // plays at the coloured object, and only for a
                                    // human-controlled player.
                                    other.SetTargetColour(mo.maskColour);
                                    other.DoSaturate = true;
                                    DrasaZo.PlayerObject pl = 
                                        (DrasaZo.PlayerObject)mo;
                                    if (pl.controlType.IsHuman)
                                    {
                                        // sound!
                                        GameStateManagement.ScreenManager
                                            .colMan.audioManager.Play3DCue(
                                            "ColourCount",
                                            other);
                                    }
                                }
                                else if (other.body.bodyType == BodyType.Player &&
                                    mo.IsColourable)
                                {
                                    mo.SetTargetColour(other.maskColour);
                                    mo.DoSaturate = true;
                                    DrasaZo.PlayerObject pl =
                                        (DrasaZo.PlayerObject)other;
                                    if (pl.controlType.IsHuman)
                                    {
                                        // sound!
                                        GameStateManagement.ScreenManager
                                            .colMan.audioManager.Play3DCue(
                                            "ColourCount",
                                            mo);
                                    }
                                }

                                // numContacts is zeroed before NewArbiter so that a pair with no
                                // contacts is not added with a count left over from the previous
                                // pair.
                                testArb.numContacts = 0;
                                this.arbFuncs.NewArbiter(ref testArb,
                                    mo.body, other.body);

                                if(testArb.numContacts > 0)
                                    Add(testArb);
                            }
                        }
                    }
                }
            }

            col.Reset(false);
        }
    }
}
