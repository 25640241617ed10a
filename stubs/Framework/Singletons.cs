// Stand-in written for this project: the maker's framework singletons (VoSingleton, SingletonManager).
using UnityEngine;

public class VoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T I { get; protected set; }

	public virtual void Awake()
	{
		I = this as T;
	}
}

public class SingletonManager<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T I
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}
}
