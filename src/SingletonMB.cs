using UnityEngine;

/// <summary>
/// MonoBehaviour base that gives static access to the live instance of <typeparamref name="T"/> in the scene.
/// </summary>
public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// The live instance of <typeparamref name="T"/> in the scene.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (!instance)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }
}
