/*
 * Every frame, in edit mode too, sets the grid's cell width to the RectTransform's current width
 * and keeps the cell height, looking both components up lazily.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GridWidthStretcher : MonoBehaviour {

	RectTransform _rect;
	GridLayoutGroup _grid;

	void Start () {
	
	}

	void Update () {
	
		if (_rect == null)
		{
			_rect = gameObject.GetComponent<RectTransform>();
		}

		float width = _rect.rect.width;

		if (_grid == null)
		{
			_grid = gameObject.GetComponent<GridLayoutGroup>();
		}

		Vector2 newCell = _grid.cellSize;
		newCell.x = width;

		_grid.cellSize = newCell;

	}
}
