/*
 * Caches windows by name. ShowWindow instantiates and caches a window the first time its name is
 * asked for, or after its object was destroyed, and then always activates and returns it.
 * DestroyWindow removes the entry and destroys any live object. GetWindowActive answers from the
 * cache alone, so a window that was never shown reads as inactive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClientCore
{
    // Opens windows from prefabs "UI/<name>", one live instance per name.
    public class UIManagerT : TSingleton<UIManagerT>
    {
        private Dictionary<string, WWindow> _windows = new Dictionary<string, WWindow>();

        public WWindow ShowWindow(string name, params Object[] args)
        {
            WWindow window;
            // A window destroyed with its scene compares equal to null and is made again.
            if (!_windows.TryGetValue(name, out window) || window == null)
            {
                GameObject go = Object.Instantiate(Resources.Load<GameObject>("UI/" + name));
                go.name = name;
                window = go.GetComponent<WWindow>();
                // A prefab that has no WWindow gets one added, so every cached entry holds a
                // WWindow.
                if (window == null)
                {
                    window = go.AddComponent<WWindow>();
                }
                _windows[name] = window;
            }
            window.gameObject.SetActive(true);
            return window;
        }

        public void DestroyWindow(string name)
        {
            WWindow window;
            if (_windows.TryGetValue(name, out window))
            {
                _windows.Remove(name);
                if (window != null)
                {
                    Object.Destroy(window.gameObject);
                }
            }
        }

        public bool GetWindowActive(string name)
        {
            WWindow window;
            return _windows.TryGetValue(name, out window) && window != null && window.gameObject.activeSelf;
        }
    }
}
