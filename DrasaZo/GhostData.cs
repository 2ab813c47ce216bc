/*
 * Records a driver's lap as one snapshot per frame, replays it as a ghost transform, and serves it
 * as a racing line that AI drivers steer along. StartLap resets the replay clock and, unless
 * IsReadOnly, empties LapData. RecordLapData then appends one packet per call, while Update
 * advances the clock that GetMatrix turns into a packet index, assuming one packet every 1/60 s.
 * GetInputs walks each AI player's AIIndex forward through the same packets, wrapping at the end
 * so the lap loops. SaveGhost and LoadGhost store the list per class and level; when the file is
 * missing or unreadable, LoadGhost falls back to two identical packets at (100, 100, 0) and a
 * ten-minute lap time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;



namespace DrasaZo
{
    /// <summary>
    /// One recorded frame. Position0 and Position1 are derived from Position and Heading, so
    /// Position must be set before Heading. ExtractPacketData and LoadGhost both assign Heading
    /// last for this reason, and changing Position afterwards leaves the two side points stale.
    /// </summary>
    public class PlayerGhostPacket
    {
        public Vector3 Position;
        /// <summary>
        /// Points 1.5 units either side of Position, across the direction of Heading. Only
        /// DoPreCalcs writes them, and they are not saved to file.
        /// </summary>
        public Vector3 Position0, Position1;
        /// <summary>
        /// Degrees, as read by GetMatrix: X and Y are tilt and Z is yaw.
        /// </summary>
        public Vector3 Rotations;
        public bool IsSliding;
        public bool IsBoosting;

        public float Throttle, Steering;

        /// <summary>
        /// Radians: DoPreCalcs mixes it with MathHelper.ToRadians(90), and GetInputs converts it
        /// with ToDegrees.
        /// </summary>
        private float _heading = 0;
        

        public float Heading
        {
            get
            {
                return _heading;
            }
            set
            {
                // Every assignment recomputes the side points, so the setter must run after
                // Position holds its final value.
                _heading = value;
                DoPreCalcs();
            }
        }

        

        private void DoPreCalcs()
        {
            float racingLineOffset = 1.5f;

            // Turning the heading a quarter turn gives the sideways direction in the X/Y plane.
            // Example: Heading 0 gives sideAngle π/2, sin 1 and cos 0, so Position0 = Position +
            // (-1.5, 0, 0) and Position1 = Position + (1.5, 0, 0). Z is never offset.
            float sideAngle = -Heading + MathHelper.ToRadians(90f);
                    float sin = (float)Math.Sin(sideAngle);
                    float cos = (float)Math.Cos(sideAngle);
            Position0 = Position + new Vector3(sin * -racingLineOffset, cos * -racingLineOffset, 0f);
            Position1 = Position + new Vector3(sin * racingLineOffset, cos * racingLineOffset, 0f);

            
        }

        /// <summary>
        /// Slides across the track at this packet: 0 gives Position0, 1 gives Position1 and 0.5
        /// gives Position itself. Vector3.Lerp does not clamp, so values outside 0..1 land beyond
        /// the side points.
        /// </summary>
        public Vector3 GetRaceLinePosition(float offsetDelta)
        {
            return Vector3.Lerp(Position0, Position1, offsetDelta);
        }
        
    }

    public class GhostData
    {
        /// <summary>
        /// When true, StartLap keeps LapData, so a loaded or copied lap survives a new lap start.
        /// </summary>
        public bool IsReadOnly = false;
        /// <summary>
        /// Seconds since StartLap, read by GetMatrix. RecordLapData sets it back to zero after each
        /// packet.
        /// </summary>
        private float stepCount = 0f;
        /// <summary>
        /// One 60 Hz frame; GetMatrix assumes packets were taken exactly this far apart.
        /// </summary>
        private const float step = 0.01666666666f;
        /// <summary>
        /// Stays at MaxValue until a lap time is copied in or loaded.
        /// </summary>
        public TimeSpan LapTime = TimeSpan.MaxValue;

        public List<PlayerGhostPacket> LapData = new List<PlayerGhostPacket>();

        /// <summary>
        /// Set by SetNewBestLapData and cleared at the start of LoadGhost.
        /// </summary>
        public bool IsActive = false;

        public void StartLap()
        {
            stepCount = 0f;
            if (!IsReadOnly)
            {
                LapData.Clear();
            }
        }

        public void Update(float deltaTime)
        {
            stepCount += deltaTime;
        }

        public void RecordLapData(float deltaTime, PlayerObject player)
        {
            // The time added here is discarded once the packet is stored, so recording does not
            // move the replay clock.
            stepCount += deltaTime;
            LapData.Add(ExtractPacketData(player));
            stepCount = 0f;
        }

        public void SetNewBestLapData(GhostData bestGhost)
        {
            // The list is shared, not copied: both objects then hold the same List, and StartLap
            // on a non-read-only owner would clear it for both.
            LapData = bestGhost.LapData;
            LapTime = bestGhost.LapTime;
            IsActive = true;

            
        }

        private PlayerGhostPacket ExtractPacketData(PlayerObject player)
        {
            
            // Heading comes last in the initializer so its setter sees the Position already
            // assigned.
            return new PlayerGhostPacket
            {
                Position = player.Position,
                Rotations = new Vector3(player.rotX, player.rotY, player.rotZ),
                IsSliding = player.movement.sliding,
                IsBoosting = player.movement.IsBoosting,
                Throttle = player.movement.Throttle,
                Steering = player.movement.Steering,
                Heading = player.body.rotation
            };
        }

        /// <summary>
        /// Maps elapsed time to a pair of neighbouring packets and blends them. Example: stepCount
        /// 0.025 gives index 1 (0.025 / 0.016667 = 1.5) and amount 0.5, halfway between packets 1
        /// and 2. LapData needs at least one packet, as Last() throws on an empty list.
        /// </summary>
        public Matrix GetMatrix(float deltaTime)
        {
            int packetIndex = (int)(stepCount / step);
            if (packetIndex < 0)
            {
                packetIndex = 0;
            }
            
            
            int nextIndex = packetIndex + 1;
            // From the last packet onward, the ghost stays at the final position with no rotation
            // and no height lift.
            if (nextIndex > (LapData.Count - 1))
            {
                
                return Matrix.CreateTranslation(LapData.Last().Position);
            }
            float amount = (stepCount - (packetIndex * step)) / step; 
            
            PlayerGhostPacket packet = LapData[packetIndex];
            PlayerGhostPacket nextPacket = LapData[nextIndex];
            
            Vector3 position = Vector3.Lerp(packet.Position, nextPacket.Position, amount);
            // Lifts the ghost 0.2 units on Z.
            position.Z += 0.2f;
            Vector3 rotations = Vector3.Lerp(packet.Rotations, nextPacket.Rotations, amount);

            // Recorded angles are degrees. The X value is negated and applied about the Y axis,
            // and the Y value is applied about the X axis.
            Matrix tiltRotation = Matrix.CreateRotationY(MathHelper.ToRadians(-rotations.X)) * Matrix.CreateRotationX(MathHelper.ToRadians(rotations.Y));
            Matrix headingRotation = Matrix.CreateRotationZ(MathHelper.ToRadians(rotations.Z));

            // With XNA's row-vector order, the model is first turned to its heading about Z, then
            // tilted, then moved to the blended position.
            return (headingRotation * tiltRotation) * Matrix.CreateTranslation(position);
        }


        /// <summary>
        /// Produces one frame of AI input from this lap's packets. As side effects it moves
        /// player.AIIndex, adds to player.offTrackTime, may snap or pull the player toward the
        /// line, and triggers AI weapons. Battle mode sets no inputs here except the airborne
        /// steering reset at the end.
        /// </summary>
        public PlayerInput GetInputs(float deltaTime, PlayerObject player)
        {
            // Looked up by headIndex before any early return.
            var playerAIParams = ScreenManager.colMan.players.galdalorAIParams[player.headIndex];
            PlayerInput input;
            input = new PlayerInput();
            if (player.state == GameState.PreRace)
            {
                // Pre-race revving from grid position: targetPosition 0 gives 0.75, 4 gives 0.375
                // and 8 gives 0.
                input.tY = (1f - player.targetPosition / 8f) * 0.75f;
                return input;
            }
            if (ScreenManager.colMan.options.GameType == GameType.Battle)
            {
            }
            else
            {
                if (LapData.Count == 0)
                {
                    return input;
                }
                // An index at or past the end restarts from the first packet.
                if (player.AIIndex >= LapData.Count)
                {
                    player.AIIndex = 0;
                }
                int nextIndex = player.AIIndex + 1;
                if (nextIndex >= LapData.Count)
                {
                    nextIndex = 0;
                }
                // The search advances at most four packets per call (stepsTaken starts at 1 and
                // stops at 5), so a player far from its index catches up over several frames.
                // Distances are squared and measured to the player's own offset across the line.
                int stepsTaken = 1;
                float distToCurrent = Vector3.DistanceSquared(player.position, LapData[player.AIIndex].GetRaceLinePosition(player.raceLineOffsetDelta));
                float distToNext = Vector3.DistanceSquared(player.position, LapData[nextIndex].GetRaceLinePosition(player.raceLineOffsetDelta));
                // Moves forward while the next packet is strictly closer; indices wrap to 0 so the
                // lap repeats.
                while (distToCurrent > distToNext && stepsTaken < 5)
                {
                    player.AIIndex = nextIndex;
                    distToCurrent = distToNext;
                    nextIndex++;
                    if (nextIndex >= LapData.Count)
                    {
                        nextIndex = 0;
                    }
                    stepsTaken++;
                    distToNext = Vector3.DistanceSquared(player.position, LapData[nextIndex].GetRaceLinePosition(player.raceLineOffsetDelta));
                }
                PlayerGhostPacket packet = LapData[player.AIIndex];
                Vector3 raceLinePosition = packet.GetRaceLinePosition(player.raceLineOffsetDelta);
                Vector2 playerPos = new Vector2(player.x, player.y);
                Vector2 linePos = new Vector2(raceLinePosition.X, raceLinePosition.Y);
                float playerHeading = player.rotZ.NormaliseAngle();
                // Angle from the player toward the chosen line point, turned 180 degrees and
                // normalised. The wrap checks below treat a gap over 180 as crossing the 0/360
                // seam.
                float angleToLine = (PooMath.AngleTo(playerHeading, linePos, playerPos) + 180f).NormaliseAngle();
                float adjustDist = playerAIParams.AdjDist;
                if (!player.onTrack)
                {
                    // Accumulated here; this method does not reset it.
                    player.offTrackTime += deltaTime;
                }
                // Near the line (squared distance under 1) but off the track, outside Drag races,
                // the player replays the recorded slide, throttle and steering. After more than
                // 0.5 s off track, the player is also snapped to the best line.
                if (distToCurrent < 1f && !player.onTrack && ScreenManager.colMan.options.GameType != GameType.Drag)
                {
                    if (player.offTrackTime > 0.5f)
                    {
                        player.SnapToBestLine();
                    }
                    input.shoot3 = packet.IsSliding;
                    input.tY = packet.Throttle;
                    input.tX = packet.Steering;
                }
                else
                {
                    // Clearing shoot3 makes the steering block below run.
                    input.shoot3 = false;
                }
                if (!input.shoot3)
                {
                    float packetHeading = MathHelper.ToDegrees(packet.Heading).NormaliseAngle();
                    // Unwraps the pair so they differ by at most 180. Example: packetHeading 350
                    // and angleToLine 10 differ by 340, so angleToLine becomes 370 and the gap is
                    // 20.
                    if (Math.Abs((packetHeading - angleToLine)) > 180f)
                    {
                        if (packetHeading > angleToLine)
                        {
                            angleToLine += 360f;
                        }
                        else
                        {
                            packetHeading += 360f;
                        }
                    }
                    // adjustDist is compared with a squared distance. Beyond it, the player aims
                    // straight at the line point; inside it, the target moves from the packet's
                    // heading at distance 0 toward angleToLine. Example: adjustDist 4 and
                    // distToCurrent 1 give a target a quarter of the way from packetHeading to
                    // angleToLine.
                    float targetAngle = (distToCurrent > adjustDist) ? angleToLine : MathHelper.Lerp(packetHeading, angleToLine, distToCurrent / adjustDist).NormaliseAngle();
                    float currentAngle = player.rotZ.NormaliseAngle();
                    float angleDiff = Math.Abs(targetAngle - currentAngle);
                    if (angleDiff > 180f)
                    {
                        if (targetAngle > currentAngle)
                        {
                            currentAngle += 360f;
                        }
                        else
                        {
                            targetAngle += 360f;
                        }
                        angleDiff = Math.Abs(targetAngle - currentAngle);
                    }
                    // Full throttle within 90 degrees of the target, otherwise easing off: 135
                    // degrees gives 0.625, and the largest gap, 180, gives 0.5.
                    input.tY = (angleDiff < 90) ? 1f : 1f - (angleDiff / 360f);
                    // Steering is always full lock one way or the other; equal angles steer with
                    // +1.
                    if (targetAngle > currentAngle)
                    {
                        input.tX = -1f;
                    }
                    else
                    {
                        input.tX = 1f;
                    }
                }
                // On the ground during the race and within the banding distance (again squared),
                // the body is pulled toward the line point. Example: a gap of 3 units, factor 2
                // and deltaTime 1/60 move it 0.1 units this frame.
                if (player.state == GameState.Race && player.position.Z == 0f && distToCurrent < playerAIParams.RacingLineBandingDist)
                {
                    player.body.position += (linePos - playerPos) * playerAIParams.RacingLineBandingFactor * deltaTime;
                }
                player.DoAIWeapons();
            }
            // No steering while airborne, in every mode that reaches this point.
            if (player.position.Z > 0f)
            {
                input.tX = 0f;
            }
            return input;
            
        }

        /// <summary>
        /// Gives an AI player three fresh slots and a fixed loadout for headIndex 0 to 7. Slots not
        /// named in a case, and all slots for any other headIndex, keep the subType a new
        /// PlayerItem starts with.
        /// </summary>
        public static void SetAIWeaponDefaults(PlayerObject player)
        {
            player.items = new PlayerItem[3];
            for (int i = 0; i < 3; i++)
            {
                player.items[i] = new PlayerItem();
            }
            switch (player.headIndex)
            {
                case 0:
                    player.items[0].subType = (int)PlayerItemType.RocketSalvo;
                    player.items[1].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                case 1:
                    player.items[0].subType = (int)PlayerItemType.HeatSeeker;
                    player.items[2].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                case 2:
                    player.items[0].subType = (int)PlayerItemType.HeatSeeker;
                    player.items[1].subType = (int)PlayerItemType.Mine;
                    player.items[2].subType = (int)PlayerItemType.Oil;
                    return;
                case 3:
                    player.items[0].subType = (int)PlayerItemType.HeatSeeker;
                    player.items[1].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                case 4:
                    player.items[0].subType = (int)PlayerItemType.RocketSalvo;
                    player.items[1].subType = (int)PlayerItemType.HeatSeeker;
                    player.items[2].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                case 5:
                    player.items[0].subType = (int)PlayerItemType.Mine;
                    player.items[1].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                case 6:
                    player.items[0].subType = (int)PlayerItemType.RocketSalvo;
                    player.items[1].subType = (int)PlayerItemType.HeatSeeker;
                    return;
                case 7:
                    player.items[0].subType = (int)PlayerItemType.Oil;
                    player.items[1].subType = (int)PlayerItemType.RocketSalvo;
                    player.items[2].subType = (int)PlayerItemType.RocketSalvo;
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Advances player.AIIndex to the nearest packet by raw Position, ignoring the race-line
        /// offset and with no step limit. The loop ends because each move needs a strictly smaller
        /// distance, which cannot cycle. It returns a PlayerInput with no fields set. LapData must
        /// be non-empty and AIIndex in range.
        /// </summary>
        public PlayerInput GetGhostBestLineOutputNN(PlayerObject player)
        {
            PlayerInput input;
            input = new PlayerInput();
            int nextIndex = player.AIIndex + 1;
            if (nextIndex >= LapData.Count)
            {
                nextIndex = 0;
            }
            float distToCurrent = Vector3.DistanceSquared(player.position, LapData[player.AIIndex].Position);
            float distToNext = Vector3.DistanceSquared(player.position, LapData[nextIndex].Position);
            while (distToCurrent > distToNext)
            {
                player.AIIndex = nextIndex;
                nextIndex++;
                if (nextIndex >= LapData.Count)
                {
                    nextIndex = 0;
                }
                distToCurrent = distToNext;
                distToNext = Vector3.DistanceSquared(player.position, LapData[nextIndex].Position);
            }
            PlayerGhostPacket packet = LapData[player.AIIndex];
            Vector2 playerPos = new Vector2(player.x, player.y);
            Vector2 packetPos = new Vector2(packet.Position.X, packet.Position.Y);
            float packetAngle = PooMath.AngleTo(player.rotZ, playerPos, packetPos) + 180f;
            float distToPacket = Vector2.DistanceSquared(playerPos, packetPos);
            return input;
        }

        /// <summary>
        /// Overwrites Content/maps/"&lt;class&gt; - &lt;level&gt;.ghst". Layout: Int32 packet
        /// count, Int64 lap-time ticks, then per packet six floats, two one-byte bools and three
        /// floats in the order below, 38 bytes each. For example, 600 packets make 12 + 22,800 =
        /// 22,812 bytes. Position0 and Position1 are not stored.
        /// </summary>
        public static void SaveGhost(string ccClass, string level, GhostData data)
        {
            string fileExtension = "ghst";
            BinaryWriter writer = new BinaryWriter(File.Open(@"Content/maps/" + ccClass + " - " + level + "." + fileExtension, FileMode.Create));
            writer.Write(data.LapData.Count);
            writer.Write(data.LapTime.Ticks);
            foreach (PlayerGhostPacket packet in data.LapData)
            {
                writer.Write(packet.Position.X);
                writer.Write(packet.Position.Y);
                writer.Write(packet.Position.Z);
                writer.Write(packet.Rotations.X);
                writer.Write(packet.Rotations.Y);
                writer.Write(packet.Rotations.Z);
                writer.Write(packet.IsSliding);
                writer.Write(packet.IsBoosting);
                writer.Write(packet.Throttle);
                writer.Write(packet.Steering);
                writer.Write(packet.Heading);

            }
            writer.Close();
        }

        /// <summary>
        /// Resets the target first, so a failed load never leaves an earlier lap behind. Fields
        /// must be read in the same order SaveGhost writes them.
        /// </summary>
        public static void LoadGhost(string ccClass, string level, GhostData data)
        {
            data.LapData.Clear();
            data.LapTime = TimeSpan.MaxValue;
            data.IsActive = false;
            string fileExtension = "ghst";
            var fileInfo = new FileInfo(@"Content/maps/" + ccClass + " - " + level + "." + fileExtension);
            if (!fileInfo.Exists)
            {
                // Two identical packets give GetMatrix and GetInputs a current and a next packet
                // to work with.
                data.LapData.Clear();
                data.LapData.Add(new PlayerGhostPacket
                {
                    Position = new Vector3(100f, 100f, 0f)
                });
                data.LapData.Add(new PlayerGhostPacket
                {
                    Position = new Vector3(100f, 100f, 0f)
                });
                data.LapTime = TimeSpan.FromMinutes(10);
                // Passing data to itself only sets IsActive, since LapData and LapTime are
                // reassigned to their own values.
                data.SetNewBestLapData(data);
                return;
            }
            using BinaryReader reader = new BinaryReader(File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read));
            // The header is read outside the try, so a file shorter than 12 bytes throws out of
            // LoadGhost instead of reaching the fallback.
            int packetCount = reader.ReadInt32();
            data.LapTime = new TimeSpan(reader.ReadInt64());
            try
            {
                for (int i = 0; i < packetCount; i++)
                {
                    PlayerGhostPacket packet = new PlayerGhostPacket();
                    packet.Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    packet.Rotations.X = reader.ReadSingle();
                    packet.Rotations.Y = reader.ReadSingle();
                    packet.Rotations.Z = reader.ReadSingle();
                    packet.IsSliding = reader.ReadBoolean();
                    packet.IsBoosting = reader.ReadBoolean();
                    packet.Throttle = reader.ReadSingle();
                    packet.Steering = reader.ReadSingle();
                    // Heading is read last so the side points use the loaded Position.
                    packet.Heading = reader.ReadSingle();
                    data.LapData.Add(packet);
                }
                reader.Close();
            }
            catch
            {
                reader.Close();
                // Any read failure drops the packets already read and uses the same two-packet
                // fallback as a missing file.
                data.LapData.Clear();
                data.LapData.Add(new PlayerGhostPacket
                {
                    Position = new Vector3(100f, 100f, 0f)
                });
                data.LapData.Add(new PlayerGhostPacket
                {
                    Position = new Vector3(100f, 100f, 0f)
                });
                data.LapTime = TimeSpan.FromMinutes(10);
                data.SetNewBestLapData(data);
            }
        }
    }


}
