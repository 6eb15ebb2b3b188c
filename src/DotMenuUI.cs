/*
 * Builds a row of dots under this transform, one for each AddButton call, and highlights one of
 * them by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DotMenuUI : MonoBehaviour
{
    public DotMenuButton ButtonPrefab;
    private List<DotMenuButton> Buttons = new List<DotMenuButton>();
    private int _selectedIndex = -1;

    public void AddButton(Action<int> callback)
    {
        var newButton = Instantiate(ButtonPrefab);
        newButton.transform.SetParent(transform, false);
        newButton.transform.localScale = Vector3.one;
        // Passing the count before adding gives indices 0, 1, 2… in creation order, matching
        // positions in Buttons.
        newButton.Init(callback, Buttons.Count);
        Buttons.Add(newButton);
    }

    public void SetSelectedIndex(int index)
    {
        // Repeating the current index does nothing. Because _selectedIndex starts at -1, the first
        // valid index always updates, and an index outside the list deselects every dot.
        if (_selectedIndex != index)
        {
            _selectedIndex = index;
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].SetSelected(index == i);
            }
        }
    }
}
