/*
 * One dot in a dot menu. It reports its own index through the callback given to Init, and shows
 * whether it is selected by swapping sprites and changing opacity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DotMenuButton : MonoBehaviour
{
    public Button Button;
    private Action<int> _callback;
    private int _itemIndex;
    public Sprite SelectedSprite;
    public Sprite DeselectedSprite;
    public Image Image;
    public float DeselectedAlpha = 0.5f;

    public void Init(Action<int> callback, int index)
    {
        _callback = callback;
        _itemIndex = index;
        SetSelected(false);
    }

    public void OnButtonPressed()
    {
        _callback(_itemIndex);
    }

    public void SetSelected(bool selected)
    {
        Image.sprite = selected ? SelectedSprite : DeselectedSprite;
        // Deselected dots keep a white tint but use DeselectedAlpha, which defaults to 0.5.
        Image.color = new Color(1f, 1f, 1f, selected ? 1f : DeselectedAlpha);
    }
}
