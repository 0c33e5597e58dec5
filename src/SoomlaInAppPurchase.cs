/*
 * Keeps one store component alive across scenes and, on Start, initializes Soomla's
 * StoreController with MuffinRushAssets, then creates the event handler and local store info.
 */
using UnityEngine;
using com.soomla;
using com.soomla.unity;
using com.soomla.unity.example;

public class SoomlaInAppPurchase : MonoBehaviour 
{
	
	/** Singleton **/
	private static SoomlaInAppPurchase instance = null;
	private static com.soomla.unity.example.ExampleEventHandler handler;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			// Removes only this duplicate component; its GameObject stays.
			Destroy (this);
		}
	}

	void Start () 
	{
		StoreController.Initialize(new MuffinRushAssets());
		handler = new ExampleEventHandler();
		
		ExampleLocalStoreInfo.Init();
	}
}
