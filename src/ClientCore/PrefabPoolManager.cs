using UnityEngine;

namespace ClientCore
{
    // Kinds of pooled prefab.
    public enum PREFAB_TYPE
    {
        EFFECT,
    }

    // Makes instances of named prefabs from Resources (effects sit at the top of Resources).
    public class PrefabPoolManager : TSingleton<PrefabPoolManager>
    {
        public GameObject SpawnObject(string name, PREFAB_TYPE type)
        {
            GameObject go = Object.Instantiate(Resources.Load<GameObject>(name));
            go.name = name;
            return go;
        }
    }
}
