/*
 * Tests box collision and the physics world in two ways. The first two tests build bodies directly
 * and pass one pair through ArbiterFuncs.NewArbiter, checking contact count, normal direction,
 * separation and position for overlapping boxes, a box on its corner and boxes apart. The other
 * three start the game at its main menu, empty its shared physics world and collision grid, add a
 * wall, karts or a bullet, and call Step with a 60th of a second for a fixed number of frames. In
 * those tests each moving object is registered with the collision grid again before every Step.
 */
using System;
using Box2D.Physics;
using DrasaZo;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace BelbeTro.Tests
{
    public class PhysicsTests
    {
        /// <summary>
        /// One 60th of a second per Step, so 60 steps make one second of simulated time.
        /// </summary>
        const float Dt = 1f / 60f;

        /// <summary>
        /// Width and height are full sizes, not half sizes: boxes of width 2 at x 0 and 1.5 overlap
        /// by 0.5, as the first test expects.
        /// </summary>
        static RigidBody Box(float x, float y, float w, float h, float mass)
        {
            return new RigidBody().Set(new Vector2(w, h), new Vector2(x, y), mass);
        }

        /// <summary>Collides the pair as World's BroadPhase does, through the game's ArbiterFuncs.</summary>
        static Arbiter Collide(RigidBody a, RigidBody b)
        {
            // The contacts array is supplied before the call, with room for the two contacts a
            // face-to-face box pair yields in these tests, and NewArbiter fills arb through the
            // ref.
            Arbiter arb = new Arbiter();
            arb.contacts = new Contact[2];
            new ArbiterFuncs().NewArbiter(ref arb, a, b);
            return arb;
        }

        static void Near(float expected, float actual)
        {
            // Floats are compared with a tolerance of 0.001 either side.
            Assert.InRange(actual, expected - 0.001f, expected + 0.001f);
        }

        /// <summary>Plays the game to its main menu, then empties its physics world and collision grid.</summary>
        static CollectionManager GameAtMainMenu()
        {
            // The collection manager is read from the static ScreenManager after Play, so every
            // world test works on the same shared game state.
            GameDriver.Play(GameDriver.ToMainMenu);
            CollectionManager colMan = ScreenManager.colMan;
            // Clearing the world and resetting the grid leaves only what each test adds, so
            // objects from the menu take no part in its collisions.
            colMan.physics.Clear();
            colMan.collisions.Reset(true);
            return colMan;
        }

        /// <summary>Puts the first karts in the game and gives them bodies, as a level load does.</summary>
        static PlayerObject[] Karts(CollectionManager colMan, int count)
        {
            PlayerObject[] karts = new PlayerObject[count];
            // Takes the first count entries of the player pool.
            Array.Copy(colMan.players.objects, karts, count);
            colMan.players.InGamePlayers = karts;
            colMan.players.ResetPhysics();
            return karts;
        }

        [Fact]
        public void OverlappingBoxesTouchAlongTheLeastOverlapWithTheNormalFromBody1ToBody2()
        {
            RigidBody left = Box(0, 0, 2, 2, 1);
            RigidBody right = Box(1.5f, 0, 2, 2, 1);

            // The arguments go right then left, yet body1 comes out as left: the arbiter sets its
            // own order, and the normal is checked against that order. Left spans x -1 to 1 and
            // right 0.5 to 2.5, an overlap of 0.5 against 2 in y, so x is the axis of least
            // overlap: separation -0.5, both contacts on left's face at x 1, placed symmetrically
            // about y 0.
            Arbiter arb = Collide(right, left);

            Assert.Same(left, arb.body1);
            Assert.Equal(2, arb.numContacts);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(new Vector2(1, 0), arb.contacts[i].normal);
                Near(-0.5f, arb.contacts[i].separation);
                Near(1, arb.contacts[i].position.X);
            }
            Near(0, arb.contacts[0].position.Y + arb.contacts[1].position.Y);

            // These overlap 0.2 in y (high spans -1 to 1, low -2.8 to -0.8), so the normal points
            // down from high to low.
            RigidBody high = Box(0, 0, 2, 2, 1);
            RigidBody low = Box(0, -1.8f, 2, 2, 1);
            Arbiter below = Collide(high, low);
            Assert.Equal(2, below.numContacts);
            Assert.Equal(new Vector2(0, -1), below.contacts[0].normal);
            Near(-0.2f, below.contacts[0].separation);

            // The box at 2.1 leaves a 0.1 gap in x; the box at (1.9, 2.1) overlaps 0.1 in x but
            // leaves 0.1 in y, and a gap on one axis alone means no contacts.
            Assert.Equal(0, Collide(left, Box(2.1f, 0, 2, 2, 1)).numContacts);
            Assert.Equal(0, Collide(left, Box(1.9f, 2.1f, 2, 2, 1)).numContacts);
        }

        [Fact]
        public void ARotatedBoxTouchesAFaceAtItsCorner()
        {
            // A square turned 45 degrees stands on its corner 0.2 into the top face of a square.
            float reach = (float)Math.Sqrt(2);
            // The diamond's half diagonal is sqrt 2, so its lowest corner is at 0.8, 0.2 under the
            // floor's top face at y 1; the floor is shifted 0.3 so that the corner at x 0 falls
            // inside the face rather than over its centre.
            RigidBody floor = Box(0.3f, 0, 2, 2, 1);
            RigidBody diamond = Box(0, 1 + reach - 0.2f, 2, 2, 1);
            diamond.rotation = MathHelper.PiOver4;

            // A corner on a face gives one contact, reported at the corner's x on the face line y
            // 1.
            Arbiter arb = Collide(floor, diamond);
            Assert.Equal(1, arb.numContacts);
            Assert.Equal(0, arb.contacts[0].normal.X, 4);
            Assert.Equal(1, arb.contacts[0].normal.Y, 4);
            Near(-0.2f, arb.contacts[0].separation);
            Near(0, arb.contacts[0].position.X);
            Near(1, arb.contacts[0].position.Y);

            // The same pair the other way round: the face is now body2's, the normal still points
            // from body1 to body2.
            RigidBody diamondFirst = Box(0, 1 + reach - 0.2f, 2, 2, 1);
            diamondFirst.rotation = MathHelper.PiOver4;
            RigidBody floorSecond = Box(0.3f, 0, 2, 2, 1);

            arb = Collide(floorSecond, diamondFirst);
            Assert.Same(diamondFirst, arb.body1);
            Assert.Equal(1, arb.numContacts);
            Assert.Equal(0, arb.contacts[0].normal.X, 4);
            Assert.Equal(-1, arb.contacts[0].normal.Y, 4);
            Near(-0.2f, arb.contacts[0].separation);
            Near(0, arb.contacts[0].position.X);
        }

        [Theory]
        [InlineData(0f, 0f)]
        // A kerb lower than the kart and off the ground: the kart spans its height.
        [InlineData(0.2f, 0.5f)]
        public void ABodyDrivenIntoAWallStopsAtIt(float wallZ, float wallHeight)
        {
            CollectionManager colMan = GameAtMainMenu();
            FloorData container = new FloorData();
            // Scale 2 by 10 at (100, 100) makes the wall span x 99 to 101.
            container.x = 100; container.y = 100; container.scaleX = 2; container.scaleY = 10;
            container.type = (int)FloorType.Container;
            colMan.floors.New(container);
            // LockStatics is called only after the wall has been added.
            colMan.collisions.LockStatics();
            FloorsObject wall = (FloorsObject)colMan.floors.objects[colMan.floors.count - 1];
            // With no height the wall keeps its defaults; the second case makes it a kerb from z
            // 0.2 to 0.7.
            if (wallHeight > 0)
            {
                wall.z = wallZ;
                wall.height = wallHeight;
            }
            PlayerObject kart = Karts(colMan, 1)[0];
            kart.SetPosition(95, 100, 0);
            // At 30 a second the kart's centre reaches 98.5, touching the face at 99, after about
            // 0.117 s, some seven frames, well inside the 60 steps.
            kart.body.velocity = new Vector2(30, 0);

            for (int i = 0; i < 60; i++)
            {
                // The kart is registered with the grid before every step, not once.
                colMan.collisions.RegisterObject(kart);
                colMan.physics.Step(Dt);
                // The wall's near face is at 99, the kart's half width 0.5.
                Assert.True(kart.body.position.X < 98.6f, "frame " + i + ": kart at " + kart.body.position.X);
            }

            // Afterwards the kart rests within 0.2 of contact with no forward speed, and the
            // static wall has not moved.
            Assert.True(kart.body.position.X > 98.3f);
            Assert.True(kart.body.velocity.X <= 0.01f);
            Assert.Equal(new Vector2(100, 100), wall.body.position);
        }

        [Fact]
        public void TwoKartsMeetingHeadOnStopTogether()
        {
            // Both karts are moving, so World tests the pair from each side and in every cell they
            // share: the duplicate arbiters must not add up to a bounce.
            CollectionManager colMan = GameAtMainMenu();
            // Centres 2.2 apart with half widths of 0.5 leave a gap of 1.2; closing at 20 a second
            // they meet after 0.06 s, about four frames. Equal and opposite momenta sum to zero,
            // so without a bounce they rest side by side with centres 0.95 to 1 apart.
            PlayerObject[] karts = Karts(colMan, 2);
            karts[0].SetPosition(96, 102.5f, 0);
            karts[1].SetPosition(98.2f, 102.5f, 0);
            karts[0].body.velocity = new Vector2(10, 0);
            karts[1].body.velocity = new Vector2(-10, 0);

            for (int i = 0; i < 10; i++)
            {
                colMan.collisions.RegisterObject(karts[0]);
                colMan.collisions.RegisterObject(karts[1]);
                colMan.physics.Step(Dt);
            }

            // More than one arbiter shows the duplicate pairs were made.
            Assert.True(colMan.physics.ArbiterCount > 1);
            Near(0, karts[0].body.velocity.X);
            Near(0, karts[1].body.velocity.X);
            Assert.InRange(karts[1].body.position.X - karts[0].body.position.X, 0.95f, 1.0f);
        }

        [Fact]
        public void ABulletReachingAKartHitsIt()
        {
            CollectionManager colMan = GameAtMainMenu();
            PlayerObject[] karts = Karts(colMan, 2);
            PlayerObject shooter = karts[0];
            PlayerObject target = karts[1];
            shooter.SetPosition(100, 90, 0);
            target.SetPosition(100, 100, 0);
            // Counts are read before firing so the asserts compare against them.
            int hitsBefore = target.movement.carDet.hitCount;
            int shooterHits = shooter.stats.hits;

            // Fired along +Y from the shooter towards the target.
            colMan.bullets.New(100, 90, 0, 0, 0, 0, 60, 2, BulletType.Rocket, shooter, Vector4.One, -1);
            BulletObject bullet = (BulletObject)colMan.bullets.objects[colMan.bullets.count - 1];

            // Stops early once the bullet's hit points reach zero or below, within half a second.
            for (int i = 0; i < 30 && bullet.body.hitPoints > 0; i++)
            {
                colMan.collisions.RegisterObject(shooter);
                colMan.collisions.RegisterObject(target);
                colMan.collisions.RegisterObject(bullet);
                colMan.physics.Step(Dt);
            }

            // A hit leaves the bullet at -1 hit points, damages the target once, credits the
            // shooter's stats and leaves the shooter's own car undamaged.
            Assert.Equal(-1, bullet.body.hitPoints);
            Assert.Equal(hitsBefore + 1, target.movement.carDet.hitCount);
            Assert.Equal(shooterHits + 1, shooter.stats.hits);
            Assert.Equal(0, shooter.movement.carDet.hitCount);
        }
    }
}
