using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour with its own coroutine list. The list is stepped once a frame by UpdateCoroutines,
/// which does not look at Time, so game coroutines also run at Time.timeScale 0.
/// </summary>
public class GameObjectExt : MonoBehaviour
{
    /// <summary>
    /// One running game coroutine: the handle given to the caller and the stack of nested
    /// IEnumerators it is running, innermost on top.
    /// </summary>
    private class GameCoroutine
    {
        public IEnumerator Handle;
        public Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        public bool Stopped;
    }

    // A nested IEnumerator that ends at once resumes its parent in the same step; the cap stops a
    // routine that keeps yielding finished enumerators from holding up the frame.
    private const int MaxStepsPerFrame = 64;

    private List<GameCoroutine> _gameCoroutines = new List<GameCoroutine>();

    /// <summary>
    /// Runs the routine up to its first yield now, like StartCoroutine, then once a frame from
    /// UpdateCoroutines. On an inactive object nothing runs (as with StartCoroutine). The returned
    /// handle is the routine itself, for StopGameCoroutine.
    /// </summary>
    public IEnumerator StartGameCoroutine(IEnumerator routine)
    {
        if (routine == null || !gameObject.activeInHierarchy)
        {
            return routine;
        }

        GameCoroutine coroutine = new GameCoroutine();
        coroutine.Handle = routine;
        coroutine.Stack.Push(routine);
        _gameCoroutines.Add(coroutine);
        Step(coroutine);
        return routine;
    }

    /// <summary>
    /// Null, or a routine that already ended, is ignored.
    /// </summary>
    public void StopGameCoroutine(IEnumerator routine)
    {
        if (routine == null)
        {
            return;
        }

        for (int i = 0; i < _gameCoroutines.Count; ++i)
        {
            if (_gameCoroutines[i].Handle == routine)
            {
                _gameCoroutines[i].Stopped = true;
                _gameCoroutines.RemoveAt(i);
                return;
            }
        }
    }

    public void StopAllGameCoroutines()
    {
        for (int i = 0; i < _gameCoroutines.Count; ++i)
        {
            _gameCoroutines[i].Stopped = true;
        }
        _gameCoroutines.Clear();
    }

    /// <summary>
    /// Steps every running game coroutine once. Routines started during this pass have already
    /// made their first step and wait for the next frame.
    /// </summary>
    protected void UpdateCoroutines()
    {
        if (_gameCoroutines.Count == 0)
        {
            return;
        }

        GameCoroutine[] running = _gameCoroutines.ToArray();
        for (int i = 0; i < running.Length; ++i)
        {
            if (!running[i].Stopped)
            {
                Step(running[i]);
            }
        }
    }

    /// <summary>
    /// Advances the innermost routine once. A yielded IEnumerator (a nested routine, or a custom
    /// yield instruction such as WaitForSecondsRealtime) starts at once and runs to its end before
    /// the parent goes on; any other yielded value, null included, waits one frame.
    /// </summary>
    private void Step(GameCoroutine coroutine)
    {
        for (int steps = 0; steps < MaxStepsPerFrame; ++steps)
        {
            IEnumerator top = coroutine.Stack.Peek();
            bool running = top.MoveNext();

            // The routine may have stopped itself, or all routines, while it ran.
            if (coroutine.Stopped)
            {
                return;
            }

            if (running)
            {
                IEnumerator nested = top.Current as IEnumerator;
                if (nested == null)
                {
                    return;
                }
                coroutine.Stack.Push(nested);
            }
            else
            {
                coroutine.Stack.Pop();
                if (coroutine.Stack.Count == 0)
                {
                    coroutine.Stopped = true;
                    _gameCoroutines.Remove(coroutine);
                    return;
                }
            }
        }
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Subclasses that declare their own Update (View) call UpdateCoroutines themselves.
    /// </summary>
    void Update()
    {
        OnUpdate();
        UpdateCoroutines();
    }
}
