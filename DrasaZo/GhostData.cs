using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;



namespace DrasaZo
{
    public class PlayerGhostPacket
    {
        public Vector3 Position;
        public Vector3 Position0, Position1;
        public Vector3 Rotations;
        public bool IsSliding;
        public bool IsBoosting;

        public float Throttle, Steering;

        private float _heading = 0;
        

        public float Heading
        {
            get
            {
                return _heading;
            }
            set
            {
                _heading = value;
                DoPreCalcs();
            }
        }

        

        private void DoPreCalcs()
        {
            float racingLineOffset = 1.5f;

            float num2 = -Heading + MathHelper.ToRadians(90f);
                    float sin = (float)Math.Sin(num2);
                    float cos = (float)Math.Cos(num2);
            Position0 = Position + new Vector3(sin * -racingLineOffset, cos * -racingLineOffset, 0f);
            Position1 = Position + new Vector3(sin * racingLineOffset, cos * racingLineOffset, 0f);

            
        }

        public Vector3 GetRaceLinePosition(float offsetDelta)
        {
            return Vector3.Lerp(Position0, Position1, offsetDelta);
        }
        
    }

    public class GhostData
    {
        public bool IsReadOnly = false;
        private float stepCount = 0f;
        private const float step = 0.01666666666f;
        public TimeSpan LapTime = TimeSpan.MaxValue;

        public List<PlayerGhostPacket> LapData = new List<PlayerGhostPacket>();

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
            stepCount += deltaTime;
            LapData.Add(ExtractPacketData(player));
            stepCount = 0f;
        }

        public void SetNewBestLapData(GhostData bestGhost)
        {
            LapData = bestGhost.LapData;
            LapTime = bestGhost.LapTime;
            IsActive = true;

            
        }

        private PlayerGhostPacket ExtractPacketData(PlayerObject player)
        {
            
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

        public Matrix GetMatrix(float deltaTime)
        {
            int num = (int)(stepCount / step);
            if (num < 0)
            {
                num = 0;
            }
            
            
            int num2 = num + 1;
            if (num2 > (LapData.Count - 1))
            {
                
                return Matrix.CreateTranslation(LapData.Last().Position);
            }
            float amount = (stepCount - (num * step)) / step; 
            
            PlayerGhostPacket packet = LapData[num];
            PlayerGhostPacket packet2 = LapData[num2];
            
            Vector3 position = Vector3.Lerp(packet.Position, packet2.Position, amount);
            position.Z += 0.2f;
            Vector3 rotations = Vector3.Lerp(packet.Rotations, packet2.Rotations, amount);

            Matrix matrix = Matrix.CreateRotationY(MathHelper.ToRadians(-rotations.X)) * Matrix.CreateRotationX(MathHelper.ToRadians(rotations.Y));
            Matrix matrix2 = Matrix.CreateRotationZ(MathHelper.ToRadians(rotations.Z));

            return (matrix2 * matrix) * Matrix.CreateTranslation(position);
        }


        public PlayerInput GetInputs(float deltaTime, PlayerObject player)
        {
            var playerAIParams = ScreenManager.colMan.players.galdalorAIParams[player.headIndex];
            PlayerInput input;
            input = new PlayerInput();
            if (player.state == GameState.PreRace)
            {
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
                if (player.AIIndex >= LapData.Count)
                {
                    player.AIIndex = 0;
                }
                int num2 = player.AIIndex + 1;
                if (num2 >= LapData.Count)
                {
                    num2 = 0;
                }
                int num3 = 1;
                float num4 = Vector3.DistanceSquared(player.position, LapData[player.AIIndex].GetRaceLinePosition(player.raceLineOffsetDelta));
                float num5 = Vector3.DistanceSquared(player.position, LapData[num2].GetRaceLinePosition(player.raceLineOffsetDelta));
                while (num4 > num5 && num3 < 5)
                {
                    player.AIIndex = num2;
                    num4 = num5;
                    num2++;
                    if (num2 >= LapData.Count)
                    {
                        num2 = 0;
                    }
                    num3++;
                    num5 = Vector3.DistanceSquared(player.position, LapData[num2].GetRaceLinePosition(player.raceLineOffsetDelta));
                }
                PlayerGhostPacket packet = LapData[player.AIIndex];
                Vector3 raceLinePosition = packet.GetRaceLinePosition(player.raceLineOffsetDelta);
                Vector2 vector2 = new Vector2(player.x, player.y);
                Vector2 vector3 = new Vector2(raceLinePosition.X, raceLinePosition.Y);
                float objB = player.rotZ.NormaliseAngle();
                float val = (PooMath.AngleTo(objB, vector3, vector2) + 180f).NormaliseAngle();
                float mAX_VALUE = playerAIParams.AdjDist;
                if (!player.onTrack)
                {
                    player.offTrackTime += deltaTime;
                }
                if (num4 < 1f && !player.onTrack && ScreenManager.colMan.options.GameType != GameType.Drag)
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
                    input.shoot3 = false;
                }
                if (!input.shoot3)
                {
                    float f = MathHelper.ToDegrees(packet.Heading).NormaliseAngle();
                    if (Math.Abs((f - val)) > 180f)
                    {
                        if (f > val)
                        {
                            val += 360f;
                        }
                        else
                        {
                            f += 360f;
                        }
                    }
                    float num10 = (num4 > mAX_VALUE) ? val : MathHelper.Lerp(f, val, num4 / mAX_VALUE).NormaliseAngle();
                    float num11 = player.rotZ.NormaliseAngle();
                    float num12 = Math.Abs(num10 - num11);
                    if (num12 > 180f)
                    {
                        if (num10 > num11)
                        {
                            num11 += 360f;
                        }
                        else
                        {
                            num10 += 360f;
                        }
                        num12 = Math.Abs(num10 - num11);
                    }
                    input.tY = (num12 < 90) ? 1f : 1f - (num12 / 360f);
                    if (num10 > num11)
                    {
                        input.tX = -1f;
                    }
                    else
                    {
                        input.tX = 1f;
                    }
                }
                if (player.state == GameState.Race && player.position.Z == 0f && num4 < playerAIParams.RacingLineBandingDist)
                {
                    player.body.position += (vector3 - vector2) * playerAIParams.RacingLineBandingFactor * deltaTime;
                }
                player.DoAIWeapons();
            }
            if (player.position.Z > 0f)
            {
                input.tX = 0f;
            }
            return input;
            
        }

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
                    player.items[0].subType = 3;
                    player.items[1].subType = 3;
                    return;
                case 1:
                    player.items[0].subType = 6;
                    player.items[2].subType = 3;
                    return;
                case 2:
                    player.items[0].subType = 6;
                    player.items[1].subType = 4;
                    player.items[2].subType = 2;
                    return;
                case 3:
                    player.items[0].subType = 6;
                    player.items[1].subType = 3;
                    return;
                case 4:
                    player.items[0].subType = 3;
                    player.items[1].subType = 6;
                    player.items[2].subType = 3;
                    return;
                case 5:
                    player.items[0].subType = 4;
                    player.items[1].subType = 3;
                    return;
                case 6:
                    player.items[0].subType = 3;
                    player.items[1].subType = 6;
                    return;
                case 7:
                    player.items[0].subType = 2;
                    player.items[1].subType = 3;
                    player.items[2].subType = 3;
                    return;
                default:
                    return;
            }
        }

        public PlayerInput GetGhostBestLineOutputNN(PlayerObject player)
        {
            PlayerInput input;
            input = new PlayerInput();
            int num = player.AIIndex + 1;
            if (num >= LapData.Count)
            {
                num = 0;
            }
            float d = Vector3.DistanceSquared(player.position, LapData[player.AIIndex].Position);
            float num3 = Vector3.DistanceSquared(player.position, LapData[num].Position);
            while (d > num3)
            {
                player.AIIndex = num;
                num++;
                if (num >= LapData.Count)
                {
                    num = 0;
                }
                d = num3;
                num3 = Vector3.DistanceSquared(player.position, LapData[num].Position);
            }
            PlayerGhostPacket packet = LapData[player.AIIndex];
            Vector2 position = new Vector2(player.x, player.y);
            Vector2 vector2 = new Vector2(packet.Position.X, packet.Position.Y);
            float num4 = PooMath.AngleTo(player.rotZ, position, vector2) + 180f;
            float num5 = Vector2.DistanceSquared(position, vector2);
            return input;
        }

        public static void SaveGhost(string ccClass, string level, GhostData data)
        {
            string text = "ghst";
            BinaryWriter writer = new BinaryWriter(File.Open(@"Content/maps/" + ccClass + " - " + level + "." + text, FileMode.Create));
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

        public static void LoadGhost(string ccClass, string level, GhostData data)
        {
            data.LapData.Clear();
            data.LapTime = TimeSpan.MaxValue;
            data.IsActive = false;
            string text = "ghst";
            var fileInfo = new FileInfo(@"Content/maps/" + ccClass + " - " + level + "." + text);
            if (!fileInfo.Exists)
            {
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
                return;
            }
            using BinaryReader reader = new BinaryReader(File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read));
            int num = reader.ReadInt32();
            data.LapTime = new TimeSpan(reader.ReadInt64());
            try
            {
                for (int i = 0; i < num; i++)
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
                    packet.Heading = reader.ReadSingle();
                    data.LapData.Add(packet);
                }
                reader.Close();
            }
            catch
            {
                reader.Close();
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
