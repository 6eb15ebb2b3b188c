/*
 * One row of a stats list, showing a localized name beside a value. The raw name key is kept so
 * UpdateLocalization can translate it again, and Update resizes the name column each frame by
 * orientation.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsEntryUI : MonoBehaviour {
  public Text StatName;
  public Text StatValue;
  public int LandscapeNameWidth = 350;
  public int PortraitNameWidth = 200;

  private string _statName;

  public void Init(string name, string value) {
    _statName = name;
    StatName.text = Localization.Get(name);
    StatValue.text = value;
  }

  public void UpdateLocalization() {
    StatName.text = Localization.Get(_statName);
  }

  public void Update() {
    Vector2 size = StatName.rectTransform.sizeDelta;
    size.x = Screen.width > Screen.height ? LandscapeNameWidth : PortraitNameWidth;
    StatName.rectTransform.sizeDelta = size;
  }
}
