/*
 * Serializable wrapper that gives an array of SpotState records a named field.
 */
using System;
using UnityEngine;


namespace Peldavo
{
    [Serializable]
    public class GameGlobalStateWrapper
    {
        public SpotState[] savedList;
    }
}
