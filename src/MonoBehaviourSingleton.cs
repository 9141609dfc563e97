/*
 * Lazily resolves one component of type T. The first access searches the scene, keeps the first
 * match and destroys the other components. If there is no match, it creates a new GameObject
 * holding T.
 */
using UnityEngine;
public class MonoBehaviourSingleton<T> : MonoBehaviour
where T : MonoBehaviour
{
	private static T mInstance;
	private static readonly object mLock = new object();
	public static T Instance
	{
		get
		{
			lock (mLock)
			{
				// Unity's null check treats a destroyed instance as null, so the search runs again
				// after destruction.
				if (mInstance == null)
				{
					T[] instances = FindObjectsOfType(typeof(T)) as T[];
					if ((instances == null) || (instances.Length == 0))
					{
						GameObject obj = new GameObject("(Singleton) " + typeof(T));
						mInstance = obj.AddComponent < T > ();					
					}
					else
					{
						if (instances.Length > 1)
						{
							Debug.LogWarning("[Singleton]: There is more than one instance of `" + typeof(T) + "` in your scene. Destroying all, keeping only one...");
							for (int i = 1, imax = instances.Length; i < imax; ++i)
							{
								Destroy(instances[i]);
							}
						}
						mInstance = instances[0];
					}
				}
				return mInstance;
			}
		}
	}
}
