using UnityEngine;

namespace ClientCore
{
    // The live component of type T in the scene, found once and kept while it is alive.
    public static class TSingletonn<T> where T : Object
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed component compares equal to null, so a reloaded scene finds the new one.
                if (_instance == null)
                {
                    _instance = Object.FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
