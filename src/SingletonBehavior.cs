using System.Linq;
using UnityEngine;

/// <summary>
/// Gives the one live component that is a T (an interface or a base class), creating it on first
/// use from the single non-abstract MonoBehaviour of the game that implements T. The created object
/// survives scene loads.
/// </summary>
public static class SingletonBehavior<T> where T : class
{
    private static System.Type implementation;

    public static T Instance
    {
        get
        {
            if (implementation == null)
            {
                implementation = typeof(T).Assembly.GetTypes().Single(t =>
                    !t.IsAbstract && !t.IsGenericTypeDefinition &&
                    typeof(MonoBehaviour).IsAssignableFrom(t) && typeof(T).IsAssignableFrom(t));
            }

            T instance = Object.FindObjectOfType(implementation) as T;
            if (instance == null)
            {
                var gameObject = new GameObject(typeof(T).Name);
                instance = gameObject.AddComponent(implementation) as T;
                Object.DontDestroyOnLoad(gameObject);
            }
            return instance;
        }
    }
}
