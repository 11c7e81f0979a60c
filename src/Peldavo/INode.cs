/*
 * Plain data types for map nodes: an id-holding base class, empty Road and Spot subclasses, and a
 * serializable record of a node's type, level, id, map coordinates and area.
 */
using System;
using UnityEngine;


namespace Peldavo
{
    public class INode
    {
        public string nodeId;
    }

    // To match json
    [Serializable]
    public class NodeInfoRaw
    {
        public NodeType type;
        public Level level;
        public string id;
        public float x;
        public float y;
        public string area;
    }



    public class Road : INode
    {

    }



    public class Spot : INode
    {

    }
}
