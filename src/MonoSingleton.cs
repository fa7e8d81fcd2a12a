using UnityEngine;

/// <summary>
/// A script that exists once. instance is the one in the loaded scenes, found when first asked;
/// Init runs once when the object wakes.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();

            if (_instance == null && typeof(T) == typeof(SollaVik.CoroutineHelper))
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();

            return _instance;
        }
    }

    public static bool HasInstance { get { return instance != null; } }

    protected virtual void Awake()
    {
        _instance = (T)this;
        Init();
    }

    /// <summary>
    /// The base keeps the object when its scene unloads; overrides that don't call it stay with their scene.
    /// </summary>
    public virtual void Init()
    {
        DontDestroyOnLoad(gameObject);
    }
}
