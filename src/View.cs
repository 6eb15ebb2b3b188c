/*
 * Base for screen views. Each frame it runs the subclass's UpdateView, calls UpdateCoroutines and
 * adds unscaled time to _activeTime. While enabled, it follows resolution changes by moving each
 * OrientationItem under its landscape or portrait parent. Hiding runs the base deactivation and
 * then turns the object off one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class View : GameObjectExt {
  protected float _activeTime = 0.0f;

  [System.Serializable]
  public class OrientationItem {
    public RectTransform Item;
    public RectTransform LandscapeParent;
    public RectTransform PortraitParent;
  }
  public List<OrientationItem> OrientationItems = new List<OrientationItem>();

  protected virtual void UpdateView() {}

  void Update() {
    UpdateView();
    UpdateCoroutines();
    _activeTime += Time.unscaledDeltaTime;
  }

  protected virtual void OnViewResolutionChanged(Vector2 resolution) {
    // A square screen counts as portrait. SetParent with false keeps the item's local values, so
    // its layout comes from the new parent.
    if (resolution.x > resolution.y) {
      for (int i = 0; i < OrientationItems.Count; ++i) {
        OrientationItem item = OrientationItems[i];
        if (item != null && item.Item != null) {
          item.Item.SetParent(item.LandscapeParent, false);
        }
      }
    } else {
      for (int i = 0; i < OrientationItems.Count; ++i) {
        OrientationItem item = OrientationItems[i];
        if (item != null && item.Item != null) {
          item.Item.SetParent(item.PortraitParent, false);
        }
      }
    }
  }

  protected virtual void OnEnable() {
    DeviceChange.OnResolutionChange += OnViewResolutionChanged;
    // Applied at once, so a view enabled after a resolution change still starts in the right
    // layout.
    OnViewResolutionChanged(new Vector2(Screen.width, Screen.height));
  }

  protected virtual void OnDisable() {
    DeviceChange.OnResolutionChange -= OnViewResolutionChanged;
  }

  protected virtual void OnDestroy() {
    DeviceChange.OnResolutionChange -= OnViewResolutionChanged;
  }

  public void Hide() {
    if (gameObject.activeSelf) {
      // Hide does not call StopAllGameCoroutines, which Deactivate does before taking the same
      // steps.
      base.Deactivate();
      StartGameCoroutine(BlendOut());
    }
  }

  public override void Deactivate() {
    if (gameObject.activeSelf) {
      StopAllGameCoroutines();
      base.Deactivate();
      StartGameCoroutine(BlendOut());
    }
  }

  IEnumerator BlendOut() {
    yield return null;
    gameObject.SetActive(false);
  }

  public static void DeselectAllButtons() {
    // Looks the object up by the name "EventSystem", so an object with that name must exist.
    GameObject eventSystem = GameObject.Find("EventSystem");
    eventSystem.GetComponent<EventSystem>().SetSelectedGameObject(null);
  }

  public static void PressCurrentButton() {
    GameObject currentButtonObject = EventSystem.current.currentSelectedGameObject;
    AxisEventData data = new AxisEventData(EventSystem.current);
    ExecuteEvents.Execute(currentButtonObject, data, ExecuteEvents.submitHandler);
  }

  public static bool PressAnyCurrentButton() {
    GameObject currentButtonObject = EventSystem.current.currentSelectedGameObject;

    // Unlike PressCurrentButton, this sends submit only to a selected object that is active in the
    // hierarchy, and the result tells the caller whether it was sent.
    if (currentButtonObject != null && currentButtonObject.activeInHierarchy) {
      AxisEventData data = new AxisEventData(EventSystem.current);
      ExecuteEvents.Execute(currentButtonObject, data, ExecuteEvents.submitHandler);
      return true;
    }
    return false;
  }
}
