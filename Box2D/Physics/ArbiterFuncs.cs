/*
 * Contact handling for one pair of rigid bodies in a sequential-impulse solver, plus the game
 * rules that contact triggers. NewArbiter orders the pair by id and runs collision detection. When
 * contacts exist, it sets the mixed friction and fires the bullet, player, wall, truffle, touch
 * and bump callbacks. PreStep then computes each contact's effective masses and position bias and
 * re-applies the impulses already stored in the contacts. ApplyImpulse applies clamped normal,
 * bias and friction impulses. It changes both the contacts' stored totals (Pn, Pnb, Pt) and the
 * bodies' velocities, so its results build up over repeated calls on the same arbiter. The truffle
 * rule reads and writes shared player state on ScreenManager.colMan.players.
 */
using System;
using Microsoft.Xna.Framework;
using DrasaZo;
using GameStateManagement;

namespace Box2D.Physics
{
    public class ArbiterFuncs
    {
        public const int MAX_POINTS = 2;
        Collision collision = new Collision();

        /// <summary>
        /// Copies the fields into a new arbiter. The contacts array is shared, not copied, so
        /// impulses stored through one arbiter are seen through the other.
        /// </summary>
        public static Arbiter NewArbiter(Arbiter _arb)
        {
            Arbiter arbCopy = new Arbiter();
            arbCopy.contacts = _arb.contacts;
            arbCopy.numContacts = _arb.numContacts;
            arbCopy.body1 = _arb.body1;
            arbCopy.body2 = _arb.body2;
            arbCopy.friction = _arb.friction;
            return arbCopy;
        }

        /// <summary>
        /// Putting the lower id in body1 gives a pair the same orientation whichever order the
        /// bodies arrive in, so Collide's contacts always refer to the same body1/body2.
        /// </summary>
        public Arbiter NewArbiter(ref Arbiter arb, RigidBody b1, RigidBody b2)
        {
            if (b1.id < b2.id)
            {
                arb.body1 = b1;
                arb.body2 = b2;
            }
            else
            {
                arb.body1 = b2;
                arb.body2 = b1;
            }

            // A result of zero means the bodies are not touching. The arbiter then comes back with
            // its bodies set, and none of the rules below run.
            arb.numContacts = this.collision.Collide(ref arb.contacts, arb.body1, arb.body2);
            
            if (arb.numContacts > 0)
            {
                // Geometric mean of the two friction values. 0.25 and 1.0 give 0.5, and a zero on
                // either side makes the contact frictionless.
                arb.friction = (float)Math.Sqrt(arb.body1.friction * arb.body2.friction);

                PhysicsObject baseObj1 = arb.body1.baseObject;
                PhysicsObject baseObj2 = arb.body2.baseObject;

                PlayerObject p1 = arb.body1.baseObject as PlayerObject;
                PlayerObject p2 = arb.body2.baseObject as PlayerObject;

                // If both bodies are bullets, only this branch runs, so only body1's bullet is
                // used up.
                if (arb.body1.bodyType == BodyType.Bullet)
                {
                    BulletObject b = arb.body1.baseObject as BulletObject;
                    if (baseObj2 != null)
                    {
                        // For the first 1.25 ticks of tickCount, a bullet touching the object that
                        // fired it returns early. Every rule below is skipped, but the contacts
                        // and friction are already set, so the solver still pushes the two apart.
                        if (b.tickCount < 1.25f && baseObj2 == b.source)
                        {
                            return arb;
                        }
                    }
                    // Any other contact, including one with a body that has no baseObject, sets
                    // the bullet's hitPoints to -1, and the object hit is told who fired.
                    arb.body1.hitPoints = -1;
                    if (baseObj2 != null)
                    {
                        baseObj2.HitBullet(b.source);
                    }
                }
                else if (arb.body2.bodyType == BodyType.Bullet)
                {
                    BulletObject b = arb.body2.baseObject as BulletObject;
                    if(baseObj1 != null)
                    {
                        if (b.tickCount < 1.25f && baseObj1 == b.source)
                        {
                            return arb;
                        }
                    }
                    arb.body2.hitPoints = -1;
                    if (baseObj1 != null)
                    {
                        baseObj1.HitBullet(b.source);
                    }
                }
                // The non-player side is told which player hit it. Player against player fires in
                // both directions.
                if (arb.body1.bodyType == BodyType.Player && baseObj2 != null)
                {
                    baseObj2.HitPlayer(p1);
                }
                if (arb.body2.bodyType == BodyType.Player && baseObj1 != null)
                {
                    baseObj1.HitPlayer(p2);
                }
                // Sticky bodies act as walls: the object touching one is told it hit a wall.
                if (arb.body1.bodyType == BodyType.Sticky && baseObj2 != null)
                {
                    baseObj2.HitWall();
                }
                if (arb.body2.bodyType == BodyType.Sticky && baseObj1 != null)
                {
                    baseObj1.HitWall();
                }
                // A pass needs two players and a cooldown count above 1. Each pass resets the
                // count to 0, so the truffle cannot bounce straight back to the giver on the next
                // contact, and it passes only once the count has climbed above 1 again.
                if (p1 != null && p2 != null && ScreenManager.colMan.players.TrufflePassTickCount > 1)
                {
                    // Only a carrier that has not finished can hand over the truffle. p1 is
                    // checked first, so at most one pass happens per contact.
                    if (p1.pNumber == ScreenManager.colMan.players.PlayerWithTruffle && p1.state != GameState.Finished)
                    {
                        ScreenManager.colMan.players.PlayerWithTruffle = p2.pNumber;
                        p2.SetMessage("You have the truffle, piggy wants you!");
                        ScreenManager.colMan.players.TrufflePassTickCount = 0;
                        // The pickup cue plays at each active truffle hunter's position.
                        foreach (EnemyObject e in ScreenManager.colMan.enemies.ActiveTruffleHunters)
                        {
                            ScreenManager.colMan.audioManager.Play3DCue("PickupTruffle", e);
                        }
                    }
                    else if (p2.pNumber == ScreenManager.colMan.players.PlayerWithTruffle && p2.state != GameState.Finished)
                    {
                        ScreenManager.colMan.players.PlayerWithTruffle = p1.pNumber;
                        p1.SetMessage("You have the truffle, piggy wants you!");
                        ScreenManager.colMan.players.TrufflePassTickCount = 0;
                        foreach (EnemyObject e in ScreenManager.colMan.enemies.ActiveTruffleHunters)
                        {
                            ScreenManager.colMan.audioManager.Play3DCue("PickupTruffle", e);
                        }
                    }
                }

                // Set on every contact that got this far, which includes a bullet hitting
                // something.
                if (baseObj1 != null)
                {
                    baseObj1.isTouching = true;
                }
                if (baseObj2 != null)
                {
                    baseObj2.isTouching = true;
                }
                // No bumps when either body is Collectible. Each side's DoBump receives the other
                // object, which may be null for a plain body.
                if ((baseObj1 != null || baseObj2 != null) &&
                    (arb.body1.bodyType != BodyType.Collectible && arb.body2.bodyType != BodyType.Collectible))
                {
                    if (baseObj1 != null)
                    {
                        baseObj1.DoBump(baseObj2);
                    } if(baseObj2 != null)
                    {
                        baseObj2.DoBump(baseObj1);
                    }
                }
            }

            return arb;
        }

        /// <summary>
        /// When neither body is moving, the stored contact impulses are left unused for this step.
        /// </summary>
        public unsafe static void PreStep(ref Arbiter arb, float inv_dt)
        {
            if (!arb.body1.moving && !arb.body2.moving)
                return;

            // This factor sets how quickly overlap is pushed out, and 0.01 of overlap is allowed
            // before any bias appears. With separation -0.05 and inv_dt 60, min(0, -0.04) gives a
            // bias of 0.8 × 60 × 0.04 = 1.92.
            const float k_allowedPenetration = 0.8f;
            for (int i = 0; i < arb.numContacts; ++i)
            {
                // Pinning the array element lets the pointer write massNormal, bias and the
                // impulses straight into the stored contact. A struct copy would throw those
                // writes away.
                fixed (Contact* c = &arb.contacts[i])
                {
                    Vector2 r1 = c->position - arb.body1.position;
                    Vector2 r2 = c->position - arb.body2.position;

                    // Precompute normal mass, tangent mass, and bias.
                    float rn1 = MathPhysics.Dot(r1, c->normal);
                    float rn2 = MathPhysics.Dot(r2, c->normal);
                    // Effective mass along the normal: the sum of inverse masses plus invI × (|r|²
                    // − (r·n)²) for each body, which is the squared lever arm across the normal.
                    // Bodies with zero inverse mass and inertia add nothing.
                    float kNormal = arb.body1.invMass + arb.body2.invMass;
                    kNormal += arb.body1.invI * (MathPhysics.Dot(r1, r1) - rn1 * rn1) + arb.body2.invI * (MathPhysics.Dot(r2, r2) - rn2 * rn2);
                    c->massNormal = 1.0f / kNormal;

                    // Friction works along this direction, which is perpendicular to the normal.
                    Vector2 tangent = MathPhysics.Cross(c->normal, 1.0f);
                    float rt1 = MathPhysics.Dot(r1, tangent);
                    float rt2 = MathPhysics.Dot(r2, tangent);
                    float kTangent = arb.body1.invMass + arb.body2.invMass;
                    kTangent += arb.body1.invI * (MathPhysics.Dot(r1, r1) - rt1 * rt1) + arb.body2.invI * (MathPhysics.Dot(r2, r2) - rt2 * rt2);
                    c->massTangent = 1.0f / kTangent;

                    c->bias = -k_allowedPenetration * inv_dt * Math.Min(0.0f, c->separation + 0.01f);

                    // Apply normal + friction impulse
                    Vector2 P = c->Pn * c->normal + c->Pt * tangent;
                    arb.body1.velocity -= arb.body1.invMass * P;
                    arb.body1.angularVelocity -= arb.body1.invI * MathPhysics.Cross(r1, P);

                    arb.body2.velocity += arb.body2.invMass * P;
                    arb.body2.angularVelocity += arb.body2.invI * MathPhysics.Cross(r2, P);
                }
            }
        }

        /// <summary>
        /// One pass over the contacts that applies three impulses per contact. The normal and
        /// friction impulses change the real velocities. The bias impulse changes only the biased
        /// velocities, so pushing overlap apart adds no lasting momentum.
        /// </summary>
        public unsafe static void ApplyImpulse(ref Arbiter arb)
        {
            RigidBody b1 = arb.body1;
            RigidBody b2 = arb.body2;

            for (int i = 0; i < arb.numContacts; ++i)
            {
                fixed (Contact* c = &arb.contacts[i])
                {
                    c->r1 = c->position - b1.position;
                    c->r2 = c->position - b2.position;

                    // Velocity of body2 relative to body1 at the contact point, counting the spin
                    // of each body.
                    Vector2 dv = b2.velocity + MathPhysics.Cross(b2.angularVelocity, c->r2) - b1.velocity - MathPhysics.Cross(b1.angularVelocity, c->r1);

                    // Compute normal impulse
                    float vn = MathPhysics.Dot(dv, c->normal);

                    float dPn = c->massNormal * (-vn);

                    float Pn0 = c->Pn;
                    // The stored normal total is clamped so it never goes below zero, because a
                    // contact can only push. A single step may still be negative to undo an
                    // overshoot: with Pn0 = 3 and dPn = -5, Pn becomes 0 and -3 is applied.
                    c->Pn = Math.Max(Pn0 + dPn, 0.0f);
                    dPn = c->Pn - Pn0;

                    Vector2 Pn = dPn * c->normal;

                    b1.velocity -= b1.invMass * Pn;
                    b1.angularVelocity -= b1.invI * MathPhysics.Cross(c->r1, Pn);

                    b2.velocity += b2.invMass * Pn;
                    b2.angularVelocity += b2.invI * MathPhysics.Cross(c->r2, Pn);

                    // Compute bias impulse
                    dv = b2.biasedVelocity + MathPhysics.Cross(b2.biasedAngularVelocity, c->r2) - b1.biasedVelocity - MathPhysics.Cross(b1.biasedAngularVelocity, c->r1);
                    float vnb = MathPhysics.Dot(dv, c->normal);
                    // Aims the biased relative normal velocity at c->bias, which pushes out
                    // overlap beyond the 0.01 allowance. It uses the same clamp-at-zero total as
                    // the normal impulse.
                    float dPnb = c->massNormal * (-vnb + c->bias);

                    float Pnb0 = c->Pnb;
                    c->Pnb = Math.Max(Pnb0 + dPnb, 0.0f);
                    dPnb = c->Pnb - Pnb0;

                    Vector2 Pnb = dPnb * c->normal;

                    b1.biasedVelocity -= b1.invMass * Pnb;
                    b1.biasedAngularVelocity -= b1.invI * MathPhysics.Cross(c->r1, Pnb);

                    b2.biasedVelocity += b2.invMass * Pnb;
                    b2.biasedAngularVelocity += b2.invI * MathPhysics.Cross(c->r2, Pnb);

                    // Relative velocity at contact
                    dv = b2.velocity + MathPhysics.Cross(b2.angularVelocity, c->r2) - b1.velocity - MathPhysics.Cross(b1.angularVelocity, c->r1);

                    Vector2 tangent = MathPhysics.Cross(c->normal, 1.0f);
                    float vt = MathPhysics.Dot(dv, tangent);
                    float dPt = c->massTangent * (-vt);

                    // Coulomb limit: with friction 0.5 and Pn 4, the stored tangent total stays
                    // within -2 to 2. A contact with no normal impulse gets no friction.
                    float maxPt = arb.friction * c->Pn;

                    // Clamp friction
                    float oldTangentImpulse = c->Pt;
                    c->Pt = MathPhysics.Clamp(oldTangentImpulse + dPt, -maxPt, maxPt);
                    dPt = c->Pt - oldTangentImpulse;

                    Vector2 Pt = dPt * tangent;

                    b1.velocity -= b1.invMass * Pt;
                    b1.angularVelocity -= b1.invI * MathPhysics.Cross(c->r1, Pt);

                    b2.velocity += b2.invMass * Pt;
                    b2.angularVelocity += b2.invI * MathPhysics.Cross(c->r2, Pt);
                }
            }
        }
    }

}
