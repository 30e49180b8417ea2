using UnityEngine;

namespace calnoto.Scripts.Utility
{
    /// <summary>
    /// The newest awake object takes over, so a reloaded scene's manager replaces the old one.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = (T)this;
        }
    }
}
