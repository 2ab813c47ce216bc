using System;

namespace DrasaZo
{
    /// <summary>
    /// Race and competition figures of one player. ClearRaceStats runs at every race start and
    /// after the results; LastRacePosition, CompPosition, compRacePoints and penaltyCount last until
    /// ClearAllStats starts a new party.
    /// </summary>
    public class PlayerStats
    {
        /// <summary>
        /// 0 for first to 7 for eighth, 8 for did not finish. Sets the grid order of the next race.
        /// </summary>
        public int LastRacePosition = 0;
        /// <summary>
        /// Standing on party points after the last race, 0 for the leader.
        /// </summary>
        public int CompPosition = 0;

        public int racePoints = 0;
        public int compRacePoints = 0;
        public int totalColours = 0;
        public string awardString = string.Empty;
        public int awardTotal = 0;
        public int penaltyCount = 0;
        public int racePenaltyCount = 0;

        public int shotsFiredForward = 0;
        public int shotsFiredBackwards = 0;
        /// <summary>
        /// Sum of the squared distance moved each frame.
        /// </summary>
        public float raceDistanceSquared = 0f;
        public int hits = 0;
        public float boostTime = 0f;
        public float totalTime = 0f;
        public float totalVelocity = 0f;

        public int ShotsFired
        {
            get { return shotsFiredForward + shotsFiredBackwards; }
        }

        public float RaceDistance
        {
            get { return (float)Math.Sqrt(raceDistanceSquared); }
        }

        /// <summary>
        /// The trophy the competition standing earns: gold, silver and bronze for the top three.
        /// </summary>
        public Award CurrentAward
        {
            get
            {
                switch (CompPosition)
                {
                    case 0:
                        return Award.Gold;
                    case 1:
                        return Award.Silver;
                    case 2:
                        return Award.Bronze;
                    default:
                        return Award.None;
                }
            }
        }

        public void ClearRaceStats()
        {
            racePoints = 0;
            totalColours = 0;
            awardString = string.Empty;
            awardTotal = 0;
            racePenaltyCount = 0;
            shotsFiredForward = 0;
            shotsFiredBackwards = 0;
            raceDistanceSquared = 0f;
            hits = 0;
            boostTime = 0f;
            totalTime = 0f;
            totalVelocity = 0f;
        }

        public void ClearAllStats()
        {
            ClearRaceStats();
            LastRacePosition = 0;
            CompPosition = 0;
            compRacePoints = 0;
            penaltyCount = 0;
        }
    }
}
