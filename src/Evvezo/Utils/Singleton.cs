using UnityEngine;

namespace Evvezo.Utils
{
    /// <summary>
    /// One component of type T, made on first use and kept across scenes. Instance and instance
    /// name the same object; one placed in a scene takes the place of a lazily made one.
    /// </summary>
    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static T instance
        {
            get { return Instance; }
        }
    }

    /// <summary>
    /// One plain object of type T, made on first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }

        public static T instance
        {
            get { return Instance; }
        }
    }
}
