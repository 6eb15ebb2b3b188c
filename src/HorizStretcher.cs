/*
 * Each frame, sets the rect's width to MaxScreenRatio of the canvas width, divided by the x scales
 * of non-Canvas ancestors and capped at MaxWidth.
 */
using UnityEngine;

public class HorizStretcher : MonoBehaviour {

	public RectTransform Rect;
	public float MaxWidth = 5000f;
	public float MaxScreenRatio = 1f;

	void Update()
	{
		Vector2 size = Rect.sizeDelta;

		RectTransform canvas = GameUI.Instance.Canvas.
			GetComponent<RectTransform>();

		float uirectWidth = canvas.sizeDelta.x;

		float parentScale = 1f;

		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			if (t.GetComponent<Canvas>() == null)
			{
				parentScale *= t.localScale.x;
			}
		}

		// For example, a 1000 canvas, ratio 1 and parent scale 0.5 give min(5000, 2000) = 2000.
		size.x = Mathf.Min(MaxWidth, MaxScreenRatio * uirectWidth / parentScale);

		Rect.sizeDelta = size;
	}
}
