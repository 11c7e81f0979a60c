/*
 * The static Log method forwards any object unchanged to Unity's Debug.Log.
 */
using UnityEngine;


namespace Peldavo
{
    public static class Logger
    {
        public static bool isDebugEnabled = false;

        public static void Log(object o)
        {
            Debug.Log(o);
        }
    }
}
