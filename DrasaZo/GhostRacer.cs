/*
 * Replays a recorded ghost car. While GhostData is active, each Update advances its playback and
 * takes its world matrix. Otherwise the car is parked at the first lap marker. Both Draw overloads
 * render the shared player model at that matrix.
 */
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class GhostRacer
    {
        public GhostData data = new GhostData();
        Matrix _world;
        public GhostRacer()
        {
            data.IsReadOnly = true;
        }

        public void Update(float deltaTime)
        {
            // While inactive, the world matrix is rebuilt every frame from lapMarkers[0], so the
            // parked ghost follows that marker's current position.
            if (data.IsActive)
            {
                data.Update(deltaTime);
                _world = data.GetMatrix(deltaTime);
            }
            else _world = Matrix.CreateTranslation(GameStateManagement.ScreenManager.colMan.floors.lapMarkers[0].position);
        }

        public void Draw(Matrix viewProj)
        {
            GameStateManagement.ScreenManager.colMan.players.DrawModel(
                GameStateManagement.ScreenManager.colMan.device, viewProj, _world, 0, 0, new Vector4(1, 1, 1, 1), true, 1f);
        }

        public void Draw()
        {
            GameStateManagement.ScreenManager.colMan.players.DrawModel(
                GameStateManagement.ScreenManager.colMan.device, _world, 0, 0, new Vector4(1, 1, 1, 1), true, 1f);
        }
    }
}
