using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    /// <summary>
    /// Represent data incapsulated data of moment and place of player's movement
    /// </summary>
    internal struct MovementData
    {
        public readonly Vector3 OldPos, NewPos;
        public readonly double OldTime, NewTime;

        public MovementData(Vector3 oldPos, Vector3 newPos, double oldTime, double newTime)
        {
            OldPos = oldPos;
            NewPos = newPos;
            OldTime = oldTime;
            NewTime = newTime;
        }
    }
}
