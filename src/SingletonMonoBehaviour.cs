using UnityEngine;

/// <summary>
/// Base for the game's one-of-a-kind managers. Instance is the object that registered in Awake, or
/// the first one found in the scene when none has registered yet.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so it is looked up again.
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	public static bool DoesInstanceExist()
	{
		return Instance != null;
	}

	/// <summary>
	/// The first instance to wake keeps the place; a later one does not replace it.
	/// </summary>
	protected virtual void Awake()
	{
		if (_instance == null)
		{
			_instance = this as T;
		}
	}
}
