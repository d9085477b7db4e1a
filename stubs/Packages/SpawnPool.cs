// Stand-in for the pooling package's SpawnPool: spawns prefab instances under the pool and keeps
// despawned (deactivated) instances for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>A pool of prefab instances keyed by the prefab's Resources path.</summary>
    public class SpawnPool : MonoBehaviour
    {
        readonly Dictionary<string, List<Transform>> _free = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> _prefabOf = new Dictionary<Transform, string>();

        /// <summary>Reuses a despawned instance of the prefab, else instantiates a new one.</summary>
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform inst = null;
            if (_free.TryGetValue(prefabName, out List<Transform> free))
            {
                free.RemoveAll(t => t == null);
                if (free.Count > 0)
                {
                    inst = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                }
            }
            if (inst == null)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(prefabName));
                inst = go.transform;
                inst.SetParent(transform);
                _prefabOf[inst] = prefabName;
            }
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>Deactivates an instance this pool spawned and keeps it for reuse.</summary>
        public void Despawn(Transform instance)
        {
            if (!_prefabOf.TryGetValue(instance, out string prefabName))
                return;
            instance.gameObject.SetActive(false);
            if (!_free.TryGetValue(prefabName, out List<Transform> free))
                _free[prefabName] = free = new List<Transform>();
            if (!free.Contains(instance))
                free.Add(instance);
        }
    }
}
