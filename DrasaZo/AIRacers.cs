/*
 * Produces steering input for computer drivers and loads their saved neural nets. GetAIInput picks
 * a routine by the player's head index. The double-target routine measures the angle and the
 * squared distance from the kart to the next lap marker and to the one after it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using GameStateManagement;
using BravoDor.AI;

namespace DrasaZo
{
    public class AIRacers
    {

        public static PlayerInput GetAIInput(PlayerObject player)
        {
            switch (player.headIndex)
            {
                // Head indices 0 and 1 share one routine; any other index gets a default
                // PlayerInput.
                case 0: return GetDoubleTarget3OutputNN(player);
                case 1: return GetDoubleTarget3OutputNN(player);
            }
            return new PlayerInput();
        }

        public static NeuralNet LoadNNet(int headIndex)
        {
            // Reads Content\Fighters\NNets\<headIndex>.xml and takes the first net, or the default
            // value when the loaded sequence is empty.
            return Breeder.Load("Content\\Fighters\\NNets\\" + headIndex + ".xml").FirstOrDefault();
        }
        /// <summary>
        /// Double targeting. Different inputs for distance and angle of both targets. 3 Output Neural Net
        /// </summary> 
        private static PlayerInput GetDoubleTarget3OutputNN(PlayerObject player)
        {
            PlayerInput input = new PlayerInput();
            Vector2 pPos = new Vector2(player.x, player.y);
            Vector2 nextLapMarker = new Vector2(player.nextLapMarker.x, player.nextLapMarker.y);
            // Adding one to the marker count looks one marker past the next, which gives the
            // second target.
            int nextNextLapMarkerIndex = ScreenManager.colMan.floors.GetNextLapMarker(player.lapMarkerCount + 1);
            FloorsObject nextMarker = ScreenManager.colMan.floors.lapMarkers[nextNextLapMarkerIndex];
            Vector2 nextNextLapMarker = new Vector2(nextMarker.position.X, nextMarker.position.Y);

            float turnAngle = PooMath.AngleTo(player.rotZ, pPos, nextLapMarker);
            // Squared distance avoids a square root but grows quadratically, so a kart 3 units
            // away gives 9.
            float turnDist = Vector2.DistanceSquared(pPos, nextLapMarker);

            float nextTurnAngle = PooMath.AngleTo(player.rotZ, pPos, nextNextLapMarker);
            float nextTurnDist = Vector2.DistanceSquared(pPos, nextNextLapMarker);

            return input;
        }
    }
}
