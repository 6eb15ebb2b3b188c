using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera of the course and hole selector scenes. It keeps one of the scene's SceneSelection
/// items in focus and glides to it; a horizontal swipe focuses the next or previous item and a tap
/// opens the focused one. The items are listed in the order MapSelectorView adds their dots, so
/// item i is dot i.
/// </summary>
public class MenuCamera : MonoBehaviour
{
    private static MenuCamera _instance;
    public static MenuCamera Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Seconds for FocusLerp to go from 0 to 1 after a focus change (real time).
    /// </summary>
    public float FocusTime = 0.6f;
    /// <summary>
    /// A release at least this share of the screen width away from the press is a swipe.
    /// </summary>
    public float SwipeScreenFraction = 0.1f;
    /// <summary>
    /// A release at most this share of the screen width away from the press is a tap.
    /// </summary>
    public float TapScreenFraction = 0.02f;

    private Camera _camera;
    public Camera Camera
    {
        get
        {
            return _camera;
        }
    }

    private List<SceneSelection> _selectors = new List<SceneSelection>();
    private int _currentIndex = -1;

    public SceneSelection CurrentSelector
    {
        get
        {
            return _currentIndex >= 0 && _currentIndex < _selectors.Count ? _selectors[_currentIndex] : null;
        }
    }

    private float _focusLerp = 0f;
    public float FocusLerp
    {
        get
        {
            return _focusLerp;
        }
    }

    // Camera position relative to the focused item, taken from the scene's layout for the first.
    private Vector3 _offset;
    private Vector3 _moveFrom;

    private bool _hasControl = true;
    private bool _pressing = false;
    private Vector3 _pressPos;

    // The dot of a newly seen MapSelectorView is marked one frame later, after its Start has
    // added the dots.
    private MapSelectorView _dotView;
    private bool _markDotNextFrame = false;

    void Awake()
    {
        _instance = this;
        _camera = GetComponent<Camera>();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Start()
    {
        Terrain[] terrains = FindObjectsOfType<Terrain>();
        for (int i = 0; i < terrains.Length; ++i)
        {
            SceneSelection selection = terrains[i].GetComponent<SceneSelection>();
            if (selection != null && IsListed(selection))
            {
                _selectors.Add(selection);
            }
        }

        if (_selectors.Count > 0)
        {
            _offset = transform.position - _selectors[0].transform.position;
            Focus(0);
        }
    }

    /// <summary>
    /// The same filter MapSelectorView uses when it adds a dot: a hole that exists and is visible
    /// (or is a found secret), or a course that is not hidden.
    /// </summary>
    static bool IsListed(SceneSelection selection)
    {
        if (selection.Hole != null)
        {
            return selection.Hole.Exists &&
                (selection.Hole.IsVisibleWhenHidden || (selection.Hole.IsSecret && selection.Hole.SecretFound));
        }
        return selection.Course != null && !selection.Course.IsHidden();
    }

    /// <summary>
    /// Focuses item index (a dot of the dot menu) and marks its dot.
    /// </summary>
    public void SelectRestDataItem(int index)
    {
        if (index < 0 || index >= _selectors.Count)
        {
            return;
        }

        Focus(index);
        MapSelectorView view = GetMapSelectorView();
        if (view != null)
        {
            view.SetSelectedDotMenuItem(index);
        }
    }

    /// <summary>
    /// Called when the course panel closes: swipes and taps work again.
    /// </summary>
    public void RestoreControl()
    {
        _hasControl = true;
        _pressing = false;
    }

    void Focus(int index)
    {
        if (index == _currentIndex)
        {
            return;
        }
        _currentIndex = index;
        _moveFrom = transform.position;
        _focusLerp = 0f;
    }

    void Update()
    {
        _focusLerp = FocusTime > 0f ? Mathf.MoveTowards(_focusLerp, 1f, Time.unscaledDeltaTime / FocusTime) : 1f;
        SceneSelection current = CurrentSelector;
        if (current != null)
        {
            Vector3 target = current.transform.position + _offset;
            transform.position = Vector3.Lerp(_moveFrom, target, MathHelper.SmoothLerp(0f, 1f, _focusLerp));
        }

        MapSelectorView view = GetMapSelectorView();
        UpdateDotMark(view);
        UpdateInput(view);
    }

    void UpdateDotMark(MapSelectorView view)
    {
        if (view != _dotView)
        {
            _dotView = view;
            _markDotNextFrame = view != null;
        }
        else if (_markDotNextFrame)
        {
            _markDotNextFrame = false;
            if (view != null && _currentIndex >= 0)
            {
                view.SetSelectedDotMenuItem(_currentIndex);
            }
        }
    }

    /// <summary>
    /// A press and release of the mouse (or a touch, which Unity also reports as the mouse): far
    /// enough sideways it swipes, barely moved it taps. Both need the map screen to allow clicks
    /// on the terrain.
    /// </summary>
    void UpdateInput(MapSelectorView view)
    {
        if (Input.GetMouseButtonDown(0))
        {
            _pressing = true;
            _pressPos = Input.mousePosition;
        }

        if (!_pressing || !Input.GetMouseButtonUp(0))
        {
            return;
        }
        _pressing = false;

        if (!_hasControl || view == null || !view.CanClickOnTerrain() || _selectors.Count == 0)
        {
            return;
        }

        Vector3 delta = Input.mousePosition - _pressPos;
        if (Mathf.Abs(delta.x) >= SwipeScreenFraction * Screen.width)
        {
            // Dragging to the left brings in the item on the right.
            int index = Mathf.Clamp(_currentIndex + (delta.x < 0f ? 1 : -1), 0, _selectors.Count - 1);
            SelectRestDataItem(index);
        }
        else if (delta.magnitude <= TapScreenFraction * Screen.width)
        {
            OpenCurrent(view);
        }
    }

    /// <summary>
    /// A course opens its game-mode panel, and control stays with the panel until RestoreControl;
    /// a hole loads its scene.
    /// </summary>
    void OpenCurrent(MapSelectorView view)
    {
        SceneSelection current = CurrentSelector;
        if (current == null)
        {
            return;
        }

        if (current.Course != null)
        {
            if (view.CanShowMapUI())
            {
                view.OnShowMapUI(current, this);
                // A locked course only shows a prompt and leaves terrain clicks allowed; an open
                // panel hides the options button, which stops them.
                _hasControl = view.CanClickOnTerrain();
            }
        }
        else if (current.Hole != null && GameUI.Instance != null)
        {
            _hasControl = false;
            GameUI.Instance.LoadSceneWithFade(current.Hole.Scene);
        }
    }

    static MapSelectorView GetMapSelectorView()
    {
        return GameUI.Instance != null ? GameUI.Instance.MapSelectorUI : null;
    }
}
