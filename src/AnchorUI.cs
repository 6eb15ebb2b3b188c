/*
 * Keeps this RectTransform's world Y equal to Parent's Y plus VerticalOffset, leaving X alone. It
 * runs in edit mode too, and with RunOnlyOnce set it applies only at Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnchorUI : MonoBehaviour
{
	private RectTransform _transform;

	public RectTransform Parent;
	public float VerticalOffset;
	public bool RunOnlyOnce;
	public SpriteAlignment Alignment;

	void Start ()
	{
		DoAnchor();
	}

	void Update ()
	{
		if (!RunOnlyOnce)
			DoAnchor();
	}

	void DoAnchor ()
	{
		if (Parent != null)
		{
			if (_transform == null)
				_transform = GetComponent<RectTransform>();
			Vector2 pos = _transform.position;
			pos.y = Parent.position.y + VerticalOffset;
			_transform.position = pos;
		}
	}
}
