/*
 * Shows one course's name, location and lock state on a card bound to a SceneSelection through
 * InitCourse. InitCourse stores localization keys, and OnLanguageChanged resolves them now and
 * again on each Localization.onLocalize event until OnDestroy unsubscribes. RefreshLockedStatus
 * compares the player's star count with the course's requirement. Each frame, Update rescales the
 * card and moves the lock group for portrait screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CourseUI3D : MonoBehaviour
{
    public Text NameText;
    public Text LocationText;

    private string _nameLoc;
    private string _locationLoc;

    public RectTransform RectTransform;
    public GameObject LockedGroup;
    public Text StarsNeededText;

    public float FocusedFontScale = 0.6f;

    [NonSerialized]
    public SceneSelection Selector;
    [NonSerialized]
    public Vector2 CachedScreenPos;
    [NonSerialized]
    public bool HasCachedScreenPos;
    [NonSerialized]
    public int CachedFontSize;
    [NonSerialized]
    public Vector3 Pos;

    private float _lockedY;

    private CourseData _course;

    public void InitCourse(SceneSelection selector)
    {
        // Only the first call binds the selector, stores the lock group's authored height and
        // subscribes; later calls just refresh text and lock state.
        if(Selector == null)
        {
            Selector = selector;
            Pos = selector.transform.position;

            _course = selector.Course;
            _lockedY = LockedGroup.transform.localPosition.y;

            // Removing the handler before adding it keeps it from being attached twice.
            Localization.onLocalize -= OnLanguageChanged;
            Localization.onLocalize += OnLanguageChanged;
        }

        // A course with no holes is shown as an upcoming placeholder with fixed keys and no lock
        // or star count.
        if(_course.Holes.Length == 0)
        {
            _locationLoc = "LOC_ComingSoon";
            _nameLoc = "LOC_NewCourse";
            NameText.text = Localization.Get(_nameLoc);
            LockedGroup.gameObject.SetActive(false);
            StarsNeededText.gameObject.SetActive(false);
            LocationText.text = Localization.Get(_locationLoc);
        }
        else
        {
            _locationLoc = _course.Location;
            _nameLoc = _course.Name;

            RefreshLockedStatus();

            CachedFontSize = NameText.resizeTextMaxSize;

            OnLanguageChanged();
        }
    }

    public void RefreshLockedStatus()
    {
        var stars = GameScene.Instance.GameData.GetNumStars();
        // The group shows only while stars are below StarsRequired and the cheat unlock is off.
        // For example, 12 stars against 15 required shows the lock with "15".
        if (stars < _course.StarsRequired && !GameScene.Instance.GameData.HasUnlockedAllByCheat)
        {
            LockedGroup.gameObject.SetActive(true);
            StarsNeededText.text = string.Format("{0}", _course.StarsRequired);
        }
        else
        {
            LockedGroup.gameObject.SetActive(false);
        }
    }

    public void OnDestroy()
    {
        Localization.onLocalize -= OnLanguageChanged;
    }

    private void OnLanguageChanged()
    {
        NameText.text = Localization.Get(_nameLoc);
        LocationText.text = Localization.Get(_locationLoc);
    }

    void Update()
    {
        bool smallWidth = UnityEngine.Screen.width < UnityEngine.Screen.height;

        float scale = smallWidth ? .7f : 1f;

        transform.localScale = new Vector3(scale, scale, scale);

        Vector3 lockedPos = LockedGroup.transform.localPosition;
        // On portrait screens (width below height) the card shrinks to 70% and the lock group sits
        // 100 units above its stored height.
        lockedPos.y = smallWidth ? _lockedY + 100f : _lockedY;

        LockedGroup.transform.localPosition = lockedPos;
        // Both texts take the name text's colour with alpha forced to 1, so they are drawn fully
        // opaque every frame.
        var color = NameText.color;
        color.a = 1f;
        LocationText.color = color;
        NameText.color = color;
	}
}
