/*
 * Simulates a chain of point masses joined by springs, stored in the collection's objects array.
 * CreateString lays the nodes out in a horizontal row, links each node to its neighbours with a
 * rest length, and pins the last node through subType 0 and its anchorPoint. Each Update then runs
 * three steps in order before the base collection's update. AccumulateForces sums the spring
 * forces on each node. ApplyForces adds a constant downward pull into each node's acceleration and
 * scales it by energy_loss. AnchorCheck then moves pinned nodes back to their anchors and clears
 * their acceleration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DrasaZo
{
    public class SpringObject:BaseObject
    {
        /// <summary>
        /// Capacity of the neighbour arrays. A node can link to at most this many other nodes.
        /// </summary>
        const int spring_max_neighbor_count = 128;
        public Vector3 force;
        /// <summary>
        /// Read only for nodes whose subType is 0, which AnchorCheck holds at this position.
        /// </summary>
        public Vector3 anchorPoint;
        public float mass;
        public SpringObject[] neighbor_node;
        /// <summary>
        /// Rest length for each neighbour, at the same index as neighbor_node. The spring force is
        /// zero when the two nodes are this far apart.
        /// </summary>
        public float[] neighbor_x;
        public int neighbor_count;

        const int spring_max_node_count = 4096;
        const int spring_max_anchor_node_count = 256;

        public SpringObject(float size, int subType):base(size, subType)
        {
            neighbor_node = new SpringObject[spring_max_neighbor_count];
            neighbor_x = new float[spring_max_neighbor_count];
            // Each node is given a maxLife and a tSize from the size passed in.
            maxLife = 1;
            tSize = size;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
    }
    public class SpringCollection : BaseCollection
    {
        /// <summary>
        /// Below this distance between two nodes, the spring force is treated as zero, so the code
        /// never divides by a near-zero length.
        /// </summary>
        const float spring_tolerance = 0.0000000000005f;
        /// <summary>
        /// K coeficient.
        /// </summary>
        float k_coef;
        /// <summary>
        /// Multiplier applied to each node's acceleration on every ApplyForces call. For example,
        /// 0.9 removes a tenth of it each time.
        /// </summary>
        float energy_loss;
        float mass;
        public SpringCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, 4, 4, 1, "ffeffect", colMan)
        {
            // The base constructor's array is replaced with one holding SpringObject instances,
            // because the spring methods cast every slot to SpringObject.
            objects = new SpringObject[maxObjects];

            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new SpringObject(0.5f, 1);
            }
        }

        public void New(float x, float y, float z, float vel)
        {
            if (count < maxObjects)
            {
                // The slot at the current count gets a fresh node with no neighbours before the
                // base class places it at x, y, z.
                objects[count] = new SpringObject(0.5f, 1);
                base.New(x, y, z, false);
            }
        }

        public override void Update(float deltaTime, CollectionManager colMan)
        {
            // Anchor pinning runs after forces are applied, so a pinned node's acceleration is
            // zero by the time the base update runs.
            AccumulateForces();
            ApplyForces(deltaTime);
            AnchorCheck();
            base.Update(deltaTime, colMan);

        }

        public override void Reset()
        {
            base.Reset();
            objects = new SpringObject[maxObjects];

            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new SpringObject(0.5f, 1);
            }
        }

        /// <summary>
        /// Create our spring in the 3D world.
        /// </summary>
        public void CreateString(
            float distance,
            int num_nodes,
            float k_coef,
            float energy_loss,
            float mass)
        {
            // A distance below 0.005 or fewer than 3 nodes leaves the collection unchanged.
            // Otherwise objects must hold at least num_nodes entries.
            if (distance < 0.005f || num_nodes < 3) return;

            this.k_coef = k_coef;
            this.energy_loss = energy_loss;
            this.mass = mass;

            // Nodes start at (25,30,0) and step along X by distance. With distance 2 and 4 nodes,
            // they sit at x = 25, 27, 29 and 31.
            Vector3 point = new Vector3(25.0f, 30, 0);

            for (int i = 0; i < num_nodes; ++i)
            {
                SpringObject n = (SpringObject)objects[i];

                n.active = true;
                n.x = point.X;
                n.y = point.Y;
                n.z = point.Z;
                point.X += distance;
                n.active = true;
                n.life = 1;
            }

            // count is what limits the update loops, so only these nodes take part in the
            // simulation.
            count = num_nodes;

            // The first node links only to the second. neighbor_count is incremented rather than
            // set, so the node is expected to start with no neighbours, as fresh SpringObjects do.
            SpringObject p = (SpringObject)objects[0];
            p.neighbor_node[0] = (SpringObject)objects[1];
            p.neighbor_x[0] = distance;
            p.neighbor_count++;

            // Only the last node gets subType 0 here, which makes it the one AnchorCheck holds at
            // its starting position.
            p = (SpringObject)objects[num_nodes - 1];
            p.active = true;
            p.subType = 0;
            p.anchorPoint.X = p.x;
            p.anchorPoint.Y = p.y;
            p.anchorPoint.Z = p.z;
            p.neighbor_node[0] = (SpringObject)objects[num_nodes - 2];
            p.neighbor_x[0] = distance;
            p.neighbor_count++;

            // Each interior node links back to the previous node and forward to the next, both
            // with the same rest length.
            for (int i = 1; i < num_nodes - 1; ++i)
            {
                p = (SpringObject)objects[i];
                p.active = true;
                p.neighbor_node[0] = (SpringObject)objects[i - 1];
                p.neighbor_x[0] = distance;
                p.neighbor_node[1] = (SpringObject)objects[i + 1];
                p.neighbor_x[1] = distance;
                p.neighbor_count += 2;
            }

        }

        /// <summary>
        /// A single node applies a pull on the node it is connected to.
        /// They are connected on both sides except for the ends, which
        /// are fixed so to have the collection to stay where it was drawn.
        /// </summary>
        Vector3 SpringComputeSingleForce(Vector3 pa, Vector3 pb, float k, float delta_distance)
        {
            Vector3 dir;
            float f, d, x;

            // Compute the normal of direction between the 2 points.
            float dx = pb.X - pa.X;
            float dy = pb.Y - pa.Y;
            float dz = pb.Z - pa.Z;
            // d is the straight-line distance from pa to pb. The direction is then divided by d to
            // give a unit vector pointing from pa toward pb.
            d = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (d < spring_tolerance)
            {
                return new Vector3(0.0f);
            }
            dir.X = dx;
            dir.Y = dy;
            dir.Z = dz;

            // Change the direction vector to be normalized.
            dir.X = dir.X / d;
            dir.Y = dir.Y / d;
            dir.Z = dir.Z / d;

            // The total force is k * distance.
            x = d - delta_distance;
            // Hooke's law: f is k times the stretch beyond the rest length, and a negative stretch
            // pushes pa away from pb. For example, pa at the origin, pb at (3,4,0), k 2 and rest
            // length 4 give d 5, x 1 and a force of (1.2,1.6,0).
            f = k * x;

            // Return the final force.
            return new Vector3(dir.X * f, dir.Y * f, dir.Z * f);
        }

        void AccumulateForces()
        {
            int i;

            Vector3 total;
            for (i = 0; i < count; i++)
            {
                int j;
                SpringObject node = (SpringObject)objects[i];

                // The sum restarts at zero for each node, so node.force holds only this call's
                // spring forces.
                total.X = total.Y = total.Z = 0;
                Vector3 pos = new Vector3(node.x, node.y, node.z);

                // For each neighbor, add its force.
                for (j = 0; j < node.neighbor_count; ++j)
                {
                    Vector3 partial;
                    Vector3 pos2 = new Vector3(node.neighbor_node[j].x, node.neighbor_node[j].y, node.neighbor_node[j].z);
                    float offset = node.neighbor_x[j];

                    partial = SpringComputeSingleForce(pos, pos2, k_coef, offset);

                    total += partial;
                }
                // Overwrites the force from the previous call rather than adding to it.
                node.force = total;
            }
        }

        void ApplyForces(float deltaTime)
        {
            // A fixed downward pull, added to every node alongside its spring force.
            Vector3 force = new Vector3(0, -0.5f, 0);
            // A deltaTime of 0.5 or more skips the whole update. deltaTime is not otherwise used
            // to scale the forces.
            if (deltaTime < 0.5)
            {
                for (int i = 0; i < count; i++)
                {
                    SpringObject node = (SpringObject)objects[i];

                    Vector3 result;
                    result.X = node.force.X + force.X;
                    result.Y = node.force.Y + force.Y;
                    result.Z = node.force.Z + force.Z;

                    node.accX += result.X;
                    node.accY += result.Y;
                    node.accZ += result.Z;

                    // Damping is applied after the new force is added. With energy_loss 0.9, zero
                    // starting acceleration and no spring force, accY becomes -0.5 * 0.9 = -0.45.
                    node.accX *= energy_loss;
                    node.accY *= energy_loss;
                    node.accZ *= energy_loss;
                }

            }
        }

        public void AnchorCheck()
        {
            for (int i = 0; i < count; i++)
            {
                SpringObject n = (SpringObject)objects[i];

                // Nodes with subType 0 are moved back to their anchor and lose their acceleration,
                // which holds that end of the chain in place.
                if (n.subType == 0)
                {
                    if (n.x != n.anchorPoint.X)
                    {
                        n.x = n.anchorPoint.X;
                    }
                    if (n.y != n.anchorPoint.Y)
                    {
                        n.y = n.anchorPoint.Y;
                    }
                    if (n.z != n.anchorPoint.Z)
                    {
                        n.z = n.anchorPoint.Z;
                    }
                    n.accX = 0;
                    n.accY = 0;
                    n.accZ = 0;
                }
            }
        }
    }
}
