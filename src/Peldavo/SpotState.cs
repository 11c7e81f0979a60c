/*
 * Serializable pairing of a node id with an integer state value.
 */
using System;
using UnityEngine;


namespace Peldavo
{
    [Serializable]
    public class SpotState
    {
        public string nodeid; //node id : area-address
        public int state;
    }
}
