/*
 * Serializable holder for the skip-trip setting, and ToString gives a bracketed label for the
 * current mode.
 */
using System;
using UnityEngine;


namespace Peldavo
{
    [Serializable]
    public class GameSettingWrapper
    {
        public bool skipTripMode;

        public override string ToString()
        {
            return this.skipTripMode ? "[Trip mode skip]" : "[Trip mode On]";
        }
    }
}
