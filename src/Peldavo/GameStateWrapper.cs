/*
 * Serializable snapshot of the mode (trip or novel), player level, last road node, date as Unix
 * seconds and car position. ToString formats it for logs, turning the timestamp into a date
 * through TripSingleton.convertToDatetime.
 */
using System;
using UnityEngine;


namespace Peldavo
{
    [Serializable]
    public class GameStateWrapper
    {
        public bool isInTripMode;
        public Level playerLevel;
        public string roadNodeId = "";
        public long dateTimeUnixTimestampSecond;

        public Vector3 carPosition = Vector3.zero;

        public override string ToString()
        {
            return (isInTripMode ? "[Trip mode]" : "[Novel mode]")
                + " Level: " + playerLevel + ", Date : "
                + TripSingleton.convertToDatetime(dateTimeUnixTimestampSecond) + ", LastNode: " + roadNodeId
                + ", Pos : " + carPosition;
        }
    }
}
