// Stand-in for UnityEngine.Renderer (Unity engine): draws nothing; holds its enabled flag and material.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;

        // The copy that Renderer.material made for this renderer; a clone of the renderer makes its own.
        [NonSerialized] private Material _ownMaterial;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set { _sharedMaterial = value; }
        }

        // As in Unity, the first read copies the shared material into one owned by this renderer,
        // which then also becomes its sharedMaterial.
        public Material material
        {
            get
            {
                if (_sharedMaterial != null && !ReferenceEquals(_sharedMaterial, _ownMaterial))
                {
                    _ownMaterial = new Material(_sharedMaterial);
                    _ownMaterial.name = _sharedMaterial.name + " (Instance)";
                    _sharedMaterial = _ownMaterial;
                }
                return _sharedMaterial;
            }
        }
    }
}
