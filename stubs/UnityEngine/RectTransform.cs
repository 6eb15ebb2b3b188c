// Stand-in for UnityEngine.RectTransform (Unity engine): a UI transform; its rectangle comes from the anchors, sizeDelta and pivot.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 _anchoredPosition;
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get { return _anchoredPosition; } set { _anchoredPosition = value; } }
        // A root canvas (screen space) takes the screen's size.
        public Vector2 sizeDelta { get { return parent == null && GetComponent<Canvas>() != null ? new Vector2(Screen.width, Screen.height) : _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        // In the object's own space, with the pivot at the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                RectTransform p = parent as RectTransform;
                if (p != null)
                {
                    Rect pr = p.rect;
                    size.x += pr.width * (_anchorMax.x - _anchorMin.x);
                    size.y += pr.height * (_anchorMax.y - _anchorMin.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        // Where anchoredPosition is measured from, in the parent's space: the anchors' point
        // picked by the pivot.
        Vector2 AnchorReference()
        {
            RectTransform p = parent as RectTransform;
            if (p == null) return new Vector2(0f, 0f);
            Rect pr = p.rect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
        }

        // localPosition is the pivot's place in the parent: anchoredPosition from the anchor point.
        internal override Vector3 GetLocalPosition()
        {
            Vector2 r = AnchorReference();
            return new Vector3(_anchoredPosition.x + r.x, _anchoredPosition.y + r.y, _localPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 r = AnchorReference();
            _anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
            _localPosition.z = value.z;
        }
    }
}
