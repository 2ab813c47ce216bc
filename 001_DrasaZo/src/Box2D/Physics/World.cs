/*
 * Advances a set of rigid bodies by one time step and keeps a sorted list of contact pairs
 * (arbiters) for bodies that touch. Step first snapshots each body's velocity and position, then
 * BroadPhase rebuilds the scene manager's cells and finds overlapping pairs. Gravity is then
 * applied to every body with nonzero invMass, and each arbiter and joint gets one PreStep before
 * the set number of impulse passes. Positions and rotations are integrated last. The body, joint
 * and arbiter lists are public and shared with whatever code holds the world, and Clear empties
 * all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Box2D.Scene_Management;

namespace Box2D.Physics
{
    public class World
    {
        public List<RigidBody> bodies;
        public List<Joint> joints;
        /// <summary>
        /// Contact pairs that are currently touching, kept in ascending order of body1.id and then
        /// body2.id by the private Add. BroadPhase updates, inserts or drops entries on every step.
        /// </summary>
        public List<Arbiter> arbiters;
        /// <summary>
        /// Emptied and refilled from bodies at the start of every BroadPhase; Step also adds each
        /// body to it again after moving it.
        /// </summary>
        public SceneManager sceneManager;

        private Vector2 gravity;
        /// <summary>
        /// Number of times per Step that every arbiter and then every joint applies its impulse.
        /// </summary>
        private int iterations;
        /// <summary>
        /// World to store all the in game bodies and their scene manager
        /// </summary>
        /// <param name="_gravity">overall gravity for the world</param>
        /// <param name="_iterations">how many times the collisions recalculate</param>
        public World(Vector2 _gravity, int _iterations)
        {
            bodies = new List<RigidBody>();
            joints = new List<Joint>();
            arbiters = new List<Arbiter>();
            sceneManager = new SceneManager
                (
                new Point(8, 8), new Vector2(800, 600)
                );
            gravity = _gravity;
            iterations = _iterations;
        }

        /// <summary>
        /// Adds a body directly into the world collection
        /// </summary>
        public void Add(RigidBody body)
        {
            bodies.Add(body);
        }

        public void Add(Joint joint)
        {
            joints.Add(joint);
        }

        /// <summary>
        /// Adds a pair of bodies that are in collision.
        /// Arbiter class is used to apply forces to resolve the collision
        /// </summary>
        private void Add(Arbiter _newArb)
        {

            // Linear scan for the first arbiter whose (body1.id, body2.id) sorts after the new
            // one. For example, with existing pairs (1,3),(2,1), a new pair (1,5) passes index 0
            // because 5 > 3 and stops at index 1, giving (1,3),(1,5),(2,1). If the new pair sorts
            // after every existing pair, i ends at Count and the pair is appended.
            int i = 0;
            // go through each contact and find the sorted position
            while (i < arbiters.Count)
            {
                // Used for sorting. so we can have a bodies arrangement.
                if (_newArb.body1.id < arbiters[i].body1.id || (_newArb.body1.id == arbiters[i].body1.id && _newArb.body2.id < arbiters[i].body2.id))
                {
                    // breaks out of while loop
                    break;
                }
                i++;
            }
            // Inserts the new contact
            // using i so we add at the proper location.
            arbiters.Insert(i, _newArb);
        }
        /// <summary>
        /// Clears all bodies and removes all collisions
        /// </summary>
        public void Clear()
        {
            bodies.Clear();
            joints.Clear();
            arbiters.Clear();
            // Resets the static RigidBody.guid to zero together with the emptied lists.
            RigidBody.guid = 0;
        }
        /// <summary>
        /// Moves all the bodies in the scene based on their velocity and acceleration
        /// </summary>
        public void Step(float dt)
        {
            // Arbiters and joints receive the inverse time step. A dt of 1/60 gives 60, and a zero
            // or negative dt gives 0 so that nothing is divided by zero.
            float inv_dt = dt > 0.0f ? 1.0f / dt : 0.0f;

            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].contactFeet = false;
                bodies[i].contactHead = false;
                // These snapshots are taken before any forces act, so the gForce computed at the
                // end of Step measures the change over this step alone.
                bodies[i].oldVelocity = new Vector2(bodies[i].velocity.X, bodies[i].velocity.Y);
                bodies[i].oldPostion = new Vector2(bodies[i].position.X, bodies[i].position.Y);
                bodies[i].gForce = Vector2.Zero;
            }

            // Determine overlapping bodies and update contact points.
            BroadPhase();

            // Integrate forces.... aka acceleration
            for (int i = 0; i < bodies.Count; i++)
            {
                RigidBody b = bodies[i];

                // A body with zero invMass gets no gravity, and its biased velocities are not
                // reset here.
                if (b.invMass == 0.0f)
                    continue;

                if (b.doesGravity)
                {
                    // Gravity changes velocity only, by dt times gravity, and only for bodies
                    // whose doesGravity is set.
                    b.velocity += dt * (gravity );
                }

                // Biased velocities are cleared before the arbiter and joint passes that may set
                // them. They are added into the position update below and do not carry over to the
                // next step.
                b.biasedVelocity = Vector2.Zero;
                b.biasedAngularVelocity = 0.0f;

            }

            // Every arbiter and joint gets its PreStep before any impulse pass runs, so every
            // impulse pass works from values prepared in the same step.
            foreach (Arbiter arbiter in arbiters)
            {
                arbiter.PreStep(inv_dt);
            }

            foreach (Joint joint in joints)
            {
                joint.PreStep(inv_dt);
            }

            // running the sim several iterations per frame to increase stability
            for (int j = 0; j < iterations; ++j)
            {
                // Arbiters are solved before joints in each pass. Because later passes start from
                // the velocities earlier passes left, more iterations let the contacts and joints
                // settle against each other.
                foreach (Arbiter arbiter in arbiters)
                {
                    arbiter.ApplyImpulse();
                }

                foreach (Joint joint in joints)
                {
                    joint.ApplyImpulse();
                }
            }

            for (int i = 0; i < bodies.Count; i++)
            {
                RigidBody b = bodies[i];

                // Every body is flagged as moving here. The arbiter cleanup in BroadPhase drops a
                // pair only when neither of its bodies is moving.
                b.moving = true;

                // Integrate Velocities.... once position is calculated
                b.position += dt * (b.velocity + b.biasedVelocity );
                // Rotation is advanced the same way as position, using the angular velocity plus
                // the biased angular velocity.
                b.rotation += dt * (b.angularVelocity + b.biasedAngularVelocity );

                // gForce is the raw velocity change for the step and is not divided by dt. For
                // example, a velocity going from (0,0) to (0,5) gives (0,5).
                Vector2 temp = b.velocity - b.oldVelocity;
                b.gForce = temp;

                // Each body is added to the scene manager at its new position. The next BroadPhase
                // clears the manager before adding all bodies again.
                sceneManager.Add(b);
            }

        }
        /// <summary>
        /// Broad phase collisions. Checks for overlaps in x asis and y axis to
        /// calculate collisions really fast to save cpu cycles
        /// </summary>
        private void BroadPhase()
        {
            // reset the scene manager
            sceneManager.Clear();

            // iterate through all the bodies in the world
            foreach (RigidBody body in bodies)
            {
                // Every body is filed into the scene manager's active and inactive cell lists
                // before any pair tests run.
                sceneManager.Add(body);
            }
            // check the active grid cell to find out about 2 body collision
            for (int j = 0; j < sceneManager.active.Length; j++)
            {
                // Within each cell, every active body is tested against every inactive body in the
                // same cell. Unlike the active-active loop below, this loop does not skip pairs by
                // invMass or id.
                foreach (RigidBody a in sceneManager.active[j])
                    foreach (RigidBody b in sceneManager.inactive[j])
                    {
                        // Axis-aligned box test, with bb taken as half-extents around position.
                        // Edges that only touch count as separate: with a at x=0 and b at x=2,
                        // both with bb.X=1, 0+1 <= 2-1 holds, so no Arbiter is built.
                        if (!(a.position.X + a.bb.X <= b.position.X - b.bb.X ||
                            a.position.X - a.bb.X >= b.position.X + b.bb.X ||
                            a.position.Y + a.bb.Y <= b.position.Y - b.bb.Y ||
                            a.position.Y - a.bb.Y >= b.position.Y + b.bb.Y))
                        {
                            Arbiter newArb = new Arbiter(a, b);
                            // When the boxes overlap but Arbiter finds no contacts, any stored
                            // arbiter for the pair is removed instead.
                            if (newArb.numContacts > 0)
                            {
                                bool found = false;
                                foreach (Arbiter arb in arbiters)
                                {
                                    // A stored arbiter is matched by body references in the same
                                    // order. If one is found, its contacts are refreshed and no
                                    // duplicate is inserted.
                                    if (arb.body1 == newArb.body1 && arb.body2 == newArb.body2)
                                    {
                                        arb.Update(newArb.contacts, newArb.numContacts);
                                        found = true;
                                        break;
                                    }
                                }
                                // A new pair goes through the sorted insert, so the arbiters list
                                // stays ordered.
                                if (!found) Add(newArb);
                            }
                            else
                            {
                                foreach (Arbiter arb in arbiters)
                                {
                                    if (arb.body1 == newArb.body1 && arb.body2 == newArb.body2)
                                    {
                                        arbiters.Remove(arb);
                                        break;
                                    }
                                }
                            }
                        }
                    }
            }
            // check the active cell collisions
            for (int j = 0; j < sceneManager.active.Length; j++)
            {
                // Each unordered pair of active bodies in a cell is visited once, because k starts
                // just after i.
                for (int i = 0; i < sceneManager.active[j].Count - 1; i++)
                {
                    RigidBody a = sceneManager.active[j][i];

                    for (int k = i + 1; k < sceneManager.active[j].Count; k++)
                    {
                        RigidBody b = sceneManager.active[j][k];

                        // Two bodies that both have zero invMass never get an arbiter from this
                        // loop.
                        if (a.invMass == 0.0f && b.invMass == 0.0f)
                            continue;

                        // Skips a pair that has the same id.
                        if (a.id == b.id)
                            continue;

                        if (a.position.X + a.bb.X <= b.position.X - b.bb.X ||
                            a.position.X - a.bb.X >= b.position.X + b.bb.X ||
                            a.position.Y + a.bb.Y <= b.position.Y - b.bb.Y ||
                            a.position.Y - a.bb.Y >= b.position.Y + b.bb.Y)
                        {
                            continue;
                        }

                        Arbiter newArb = new Arbiter(a, b);

                        if (newArb.numContacts > 0)
                        {
                            bool found = false;
                            foreach (Arbiter arb in arbiters)
                            {
                                if (arb.body1 == newArb.body1 && arb.body2 == newArb.body2)
                                {
                                    arb.Update(newArb.contacts, newArb.numContacts);
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) Add(newArb);
                        }
                        else
                        {
                            foreach (Arbiter arb in arbiters)
                            {
                                if (arb.body1 == newArb.body1 && arb.body2 == newArb.body2)
                                {
                                    arbiters.Remove(arb);
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            // remove old arbiters
            for (int i = 0; i < arbiters.Count; i++)
            {
                // After both passes, each arbiter is checked again. It is dropped when its bodies'
                // boxes no longer overlap, or when neither body is marked as moving.
                RigidBody a = arbiters[i].body1;
                RigidBody b = arbiters[i].body2;

                if (a.position.X + a.bb.X <= b.position.X - b.bb.X ||
                    a.position.X - a.bb.X >= b.position.X + b.bb.X ||
                    a.position.Y + a.bb.Y <= b.position.Y - b.bb.Y ||
                    a.position.Y - a.bb.Y >= b.position.Y + b.bb.Y
                    || (!a.moving && !b.moving))
                {
                    // body no longer overlapping, use this index again
                    arbiters.Remove(arbiters[i]);
                    // Removing an entry shifts the next arbiter into index i, so i steps back to
                    // make sure that arbiter is still checked.
                    i--;
                }
            }
        }
    }
}
