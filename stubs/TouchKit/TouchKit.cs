// Stand-in for TouchKit (gesture library): a kept object named "TouchKit" steps the added recognizers every frame.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
    private static TouchKit _instance;

    // Recognizers belong to the live TouchKit object, so they go when it is destroyed.
    private readonly List<TKPinchRecognizer> _recognizers = new List<TKPinchRecognizer>();

    public static void addGestureRecognizer(TKPinchRecognizer recognizer)
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("TouchKit");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<TouchKit>();
        }
        if (!_instance._recognizers.Contains(recognizer))
        {
            _instance._recognizers.Add(recognizer);
        }
    }

    public static void removeGestureRecognizer(TKPinchRecognizer recognizer)
    {
        if (_instance != null)
        {
            _instance._recognizers.Remove(recognizer);
        }
    }

    void Update()
    {
        // A copy, since handlers may add or remove recognizers.
        foreach (TKPinchRecognizer recognizer in _recognizers.ToArray())
        {
            if (_recognizers.Contains(recognizer))
            {
                recognizer.Step();
            }
        }
    }
}
