// Stand-in for UnityEngine.LineRenderer (Unity engine): holds the line's points and colours; widths are not kept.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public Color startColor { get; set; }

        public Color endColor { get; set; }

        // Growing keeps the existing points; new ones are zero.
        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, Math.Max(0, value)); }
        }

        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        // An index outside the line is ignored (Unity logs an error and draws nothing there).
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _positions.Length)
            {
                _positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }

        public void SetWidth(float start, float end)
        {
        }
    }
}
