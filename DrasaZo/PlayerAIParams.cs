/*
 * Tuning values for one AI driver, picked by headIndex in GhostData.GetInputs. There, AdjDist and
 * RacingLineBandingDist are compared against squared distances, and RacingLineBandingFactor scales
 * the per-second pull toward the racing line.
 */
namespace DrasaZo
{
    public struct PlayerAIParams
    {
        public float AdjDist;
        public float PacketCopyDistance;
        public float RacingLineBandingDist;
        public float RacingLineBandingFactor;

        public PlayerAIParams(float adjDist, float packetCopyDistance, float racingLineBandingDist, float racingLineBandingFactor)
        {
            this.AdjDist = adjDist;
            this.PacketCopyDistance = packetCopyDistance;
            this.RacingLineBandingDist = racingLineBandingDist;
            this.RacingLineBandingFactor = racingLineBandingFactor;
        }
        

    }
}
