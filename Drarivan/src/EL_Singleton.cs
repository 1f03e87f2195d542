/*
 * Keeps the first Awake'd instance of each subclass as a static instance that survives scene
 * loads, and destroys any later duplicates.
 */
using System;
using UnityEngine;

/// <summary>
/// Singleton for GameObject that lives throughout the game
/// </summary>
public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	private static T sInstance = null;
	
	public static T GetInstance()
	{
		return sInstance;
	}
	
	public static T I
	{
		get
		{
			return sInstance;
		}
	}
	
	protected abstract void Initialize();
	
	private void Awake()
	{
		
		// A second copy, such as one reloaded with a scene, destroys its own GameObject and skips
		// Initialize.
		if(sInstance != null && sInstance != (T)this){
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		
		Initialize();
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		sInstance = (T)this;
	}
}
