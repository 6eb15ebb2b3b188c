/*
 * Once the scene starts, waits one frame, then destroys the objects holding any InGameView and
 * MapSelectorView it finds.
 */
using UnityEngine;
using System.Collections;

public class DisableUIInScene : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		StartCoroutine(DestroyView());
	}

	IEnumerator DestroyView()
	{
		// Yielding null resumes the coroutine on the next frame.
		yield return null;

		// Disable the view
		InGameView view = FindObjectOfType<InGameView>();
		if(view != null)
			Destroy(view.gameObject);

		MapSelectorView mapView = FindObjectOfType<MapSelectorView>();
		if(mapView != null)
			Destroy(mapView.gameObject);
	}
}
