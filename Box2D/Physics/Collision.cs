/*
 * Box against box collision for two rigid bodies (scale is the full width and height, rotation is
 * in radians). Collide tests the four face axes of the two boxes and returns 0 when any of them
 * separates the boxes. Otherwise the face that overlaps least becomes the reference face, the edge
 * of the other box that faces it most is clipped to the reference face's two sides, and the clipped
 * points behind the reference face become the contacts, at most two. Each contact gets its point on
 * the reference face, the normal from body1 to body2, its separation (negative when overlapping),
 * the edges that formed it (edge1 of body1, edge2 of body2) and zeroed impulses.
 */
using Microsoft.Xna.Framework;

namespace Box2D.Physics
{
    public class Collision
    {
        /// <summary>
        /// The edges of a box in its own frame: EDGE1 is the top (+y), EDGE2 the left (-x), EDGE3
        /// the bottom (-y) and EDGE4 the right (+x). Going anticlockwise, a corner's in edge is the
        /// one before it and its out edge the one after it.
        /// </summary>
        public enum EdgeNumbers
        {
            NO_EDGE = 0,
            EDGE1,
            EDGE2,
            EDGE3,
            EDGE4
        }

        private enum Axis
        {
            FaceX1,
            FaceY1,
            FaceX2,
            FaceY2
        }

        private struct ClipPoint
        {
            public Vector2 position;
            public FeaturePair feature;
        }

        #region temporary variables
        ClipPoint[] incidentEdge = new ClipPoint[2];
        ClipPoint[] clipPoints1 = new ClipPoint[2];
        ClipPoint[] clipPoints2 = new ClipPoint[2];
        #endregion

        public int Collide(ref Contact[] contacts, RigidBody body1, RigidBody body2)
        {
            Vector2 half1 = 0.5f * body1.scale;
            Vector2 half2 = 0.5f * body2.scale;
            Vector2 pos1 = body1.position;
            Vector2 pos2 = body2.position;
            Mat22 rot1 = new Mat22(body1.rotation);
            Mat22 rot2 = new Mat22(body2.rotation);
            Mat22 rot1T = rot1.Transpose();
            Mat22 rot2T = rot2.Transpose();

            // The offset between the centres, seen in each box's frame.
            Vector2 dp = pos2 - pos1;
            Vector2 d1 = rot1T * dp;
            Vector2 d2 = rot2T * dp;

            // Turns box2's frame into box1's. Its absolute value gives how far the other box's half
            // size reaches along each axis.
            Mat22 c = rot1T * rot2;
            Mat22 absC = MathPhysics.Abs(c);
            Mat22 absCT = absC.Transpose();

            // The gap along each face axis. A positive gap is a separating axis.
            Vector2 face1 = MathPhysics.Abs(d1) - half1 - absC * half2;
            if (face1.X > 0.0f || face1.Y > 0.0f)
                return 0;

            Vector2 face2 = MathPhysics.Abs(d2) - absCT * half1 - half2;
            if (face2.X > 0.0f || face2.Y > 0.0f)
                return 0;

            // The axis of least overlap. Box1's faces are preferred, and a later axis wins only when
            // it is clearly better, so nearly equal axes do not swap from step to step.
            const float relativeTol = 0.95f;
            const float absoluteTol = 0.01f;

            Axis axis = Axis.FaceX1;
            float separation = face1.X;
            Vector2 normal = MathPhysics.Sign(d1.X) * rot1.col1;

            if (face1.Y > relativeTol * separation + absoluteTol * half1.Y)
            {
                axis = Axis.FaceY1;
                separation = face1.Y;
                normal = MathPhysics.Sign(d1.Y) * rot1.col2;
            }
            if (face2.X > relativeTol * separation + absoluteTol * half2.X)
            {
                axis = Axis.FaceX2;
                separation = face2.X;
                normal = MathPhysics.Sign(d2.X) * rot2.col1;
            }
            if (face2.Y > relativeTol * separation + absoluteTol * half2.Y)
            {
                axis = Axis.FaceY2;
                separation = face2.Y;
                normal = MathPhysics.Sign(d2.Y) * rot2.col2;
            }

            // The reference face: its outward normal, its offset along it, and the two side lines
            // that bound it with the edges they belong to.
            Vector2 frontNormal, sideNormal;
            float front, negSide, posSide, side;
            EdgeNumbers negEdge, posEdge;

            switch (axis)
            {
                case Axis.FaceX1:
                    frontNormal = normal;
                    front = MathPhysics.Dot(pos1, frontNormal) + half1.X;
                    sideNormal = rot1.col2;
                    side = MathPhysics.Dot(pos1, sideNormal);
                    negSide = -side + half1.Y;
                    posSide = side + half1.Y;
                    negEdge = EdgeNumbers.EDGE3;
                    posEdge = EdgeNumbers.EDGE1;
                    FindIncidentEdge(half2, pos2, rot2, frontNormal);
                    break;
                case Axis.FaceY1:
                    frontNormal = normal;
                    front = MathPhysics.Dot(pos1, frontNormal) + half1.Y;
                    sideNormal = rot1.col1;
                    side = MathPhysics.Dot(pos1, sideNormal);
                    negSide = -side + half1.X;
                    posSide = side + half1.X;
                    negEdge = EdgeNumbers.EDGE2;
                    posEdge = EdgeNumbers.EDGE4;
                    FindIncidentEdge(half2, pos2, rot2, frontNormal);
                    break;
                case Axis.FaceX2:
                    frontNormal = -1.0f * normal;
                    front = MathPhysics.Dot(pos2, frontNormal) + half2.X;
                    sideNormal = rot2.col2;
                    side = MathPhysics.Dot(pos2, sideNormal);
                    negSide = -side + half2.Y;
                    posSide = side + half2.Y;
                    negEdge = EdgeNumbers.EDGE3;
                    posEdge = EdgeNumbers.EDGE1;
                    FindIncidentEdge(half1, pos1, rot1, frontNormal);
                    break;
                default:
                    frontNormal = -1.0f * normal;
                    front = MathPhysics.Dot(pos2, frontNormal) + half2.Y;
                    sideNormal = rot2.col1;
                    side = MathPhysics.Dot(pos2, sideNormal);
                    negSide = -side + half2.X;
                    posSide = side + half2.X;
                    negEdge = EdgeNumbers.EDGE2;
                    posEdge = EdgeNumbers.EDGE4;
                    FindIncidentEdge(half1, pos1, rot1, frontNormal);
                    break;
            }

            // Clip the incident edge to both sides of the reference face. Round-off can leave fewer
            // than two points, and then there is no contact.
            if (ClipToSide(clipPoints1, incidentEdge, -1.0f * sideNormal, negSide, negEdge) < 2)
                return 0;
            if (ClipToSide(clipPoints2, clipPoints1, sideNormal, posSide, posEdge) < 2)
                return 0;

            int numContacts = 0;
            for (int i = 0; i < 2; ++i)
            {
                float depth = MathPhysics.Dot(frontNormal, clipPoints2[i].position) - front;
                if (depth <= 0.0f)
                {
                    contacts[numContacts].separation = depth;
                    contacts[numContacts].normal = normal;
                    // The point is slid back onto the reference face.
                    contacts[numContacts].position = clipPoints2[i].position - depth * frontNormal;
                    contacts[numContacts].feature = clipPoints2[i].feature;
                    if (axis == Axis.FaceX2 || axis == Axis.FaceY2)
                        Flip(ref contacts[numContacts].feature);
                    // World rebuilds its arbiters every step, so impulses left in this slot belong
                    // to another pair.
                    contacts[numContacts].Pn = 0.0f;
                    contacts[numContacts].Pt = 0.0f;
                    contacts[numContacts].Pnb = 0.0f;
                    ++numContacts;
                }
            }

            return numContacts;
        }

        /// <summary>
        /// Fills incidentEdge with the two corners, in world space, of the box edge whose outward
        /// normal points most against the reference normal. Only the box's own edges (edge2) are
        /// named; the reference edges are filled in by clipping.
        /// </summary>
        private void FindIncidentEdge(Vector2 half, Vector2 pos, Mat22 rot, Vector2 normal)
        {
            Vector2 n = -1.0f * (rot.Transpose() * normal);
            Vector2 nAbs = MathPhysics.Abs(n);

            incidentEdge[0].feature = new FeaturePair();
            incidentEdge[1].feature = new FeaturePair();

            if (nAbs.X > nAbs.Y)
            {
                if (MathPhysics.Sign(n.X) > 0.0f)
                {
                    incidentEdge[0].position = new Vector2(half.X, -half.Y);
                    incidentEdge[0].feature.inEdge2 = EdgeNumbers.EDGE3;
                    incidentEdge[0].feature.outEdge2 = EdgeNumbers.EDGE4;
                    incidentEdge[1].position = new Vector2(half.X, half.Y);
                    incidentEdge[1].feature.inEdge2 = EdgeNumbers.EDGE4;
                    incidentEdge[1].feature.outEdge2 = EdgeNumbers.EDGE1;
                }
                else
                {
                    incidentEdge[0].position = new Vector2(-half.X, half.Y);
                    incidentEdge[0].feature.inEdge2 = EdgeNumbers.EDGE1;
                    incidentEdge[0].feature.outEdge2 = EdgeNumbers.EDGE2;
                    incidentEdge[1].position = new Vector2(-half.X, -half.Y);
                    incidentEdge[1].feature.inEdge2 = EdgeNumbers.EDGE2;
                    incidentEdge[1].feature.outEdge2 = EdgeNumbers.EDGE3;
                }
            }
            else
            {
                if (MathPhysics.Sign(n.Y) > 0.0f)
                {
                    incidentEdge[0].position = new Vector2(half.X, half.Y);
                    incidentEdge[0].feature.inEdge2 = EdgeNumbers.EDGE4;
                    incidentEdge[0].feature.outEdge2 = EdgeNumbers.EDGE1;
                    incidentEdge[1].position = new Vector2(-half.X, half.Y);
                    incidentEdge[1].feature.inEdge2 = EdgeNumbers.EDGE1;
                    incidentEdge[1].feature.outEdge2 = EdgeNumbers.EDGE2;
                }
                else
                {
                    incidentEdge[0].position = new Vector2(-half.X, -half.Y);
                    incidentEdge[0].feature.inEdge2 = EdgeNumbers.EDGE2;
                    incidentEdge[0].feature.outEdge2 = EdgeNumbers.EDGE3;
                    incidentEdge[1].position = new Vector2(half.X, -half.Y);
                    incidentEdge[1].feature.inEdge2 = EdgeNumbers.EDGE3;
                    incidentEdge[1].feature.outEdge2 = EdgeNumbers.EDGE4;
                }
            }

            incidentEdge[0].position = pos + rot * incidentEdge[0].position;
            incidentEdge[1].position = pos + rot * incidentEdge[1].position;
        }

        /// <summary>
        /// Keeps the points on or behind the line (dot(sideNormal, p) &lt;= offset). When the two
        /// points lie on either side, the crossing point takes the place of the one outside and
        /// is marked with clipEdge. Returns how many points were written to clipOut.
        /// </summary>
        private int ClipToSide(ClipPoint[] clipOut, ClipPoint[] clipIn, Vector2 sideNormal, float offset, EdgeNumbers clipEdge)
        {
            int numOut = 0;

            float distance0 = MathPhysics.Dot(sideNormal, clipIn[0].position) - offset;
            float distance1 = MathPhysics.Dot(sideNormal, clipIn[1].position) - offset;

            if (distance0 <= 0.0f) clipOut[numOut++] = clipIn[0];
            if (distance1 <= 0.0f) clipOut[numOut++] = clipIn[1];

            if (distance0 * distance1 < 0.0f)
            {
                float interp = distance0 / (distance0 - distance1);
                clipOut[numOut].position = clipIn[0].position + interp * (clipIn[1].position - clipIn[0].position);
                if (distance0 > 0.0f)
                {
                    clipOut[numOut].feature = clipIn[0].feature;
                    clipOut[numOut].feature.inEdge1 = clipEdge;
                    clipOut[numOut].feature.inEdge2 = EdgeNumbers.NO_EDGE;
                }
                else
                {
                    clipOut[numOut].feature = clipIn[1].feature;
                    clipOut[numOut].feature.outEdge1 = clipEdge;
                    clipOut[numOut].feature.outEdge2 = EdgeNumbers.NO_EDGE;
                }
                ++numOut;
            }

            return numOut;
        }

        /// <summary>
        /// Swaps the two boxes' edges, for contacts found on body2's face.
        /// </summary>
        private static void Flip(ref FeaturePair feature)
        {
            EdgeNumbers edge = feature.inEdge1;
            feature.inEdge1 = feature.inEdge2;
            feature.inEdge2 = edge;
            edge = feature.outEdge1;
            feature.outEdge1 = feature.outEdge2;
            feature.outEdge2 = edge;
        }
    }
}
