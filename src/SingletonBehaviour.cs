using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    static T instance;

    static SingletonAttribute Attribute
    {
        get { return (SingletonAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(SingletonAttribute)); }
    }

    /// <summary>
    /// The live instance, else the one in the scene, else a new one where the attribute allows it.
    /// A destroyed instance compares equal to null, so it is forgotten.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            if (instance == null && Attribute != null && Attribute.CreateInstance)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return instance;
        }
    }

    protected virtual void Awake()
    {
        // A second instance, such as the next scene's own SoundManager, gives way to the live one.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = (T)this;

        if (Attribute != null && Attribute.DontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    protected virtual void Start()
    {
    }
}
