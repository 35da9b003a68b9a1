// Stand-in for the Easy Performant Outline plug-in (namespace EPOOutline): a plain replacement for this project's
// tests, not that plug-in. Nothing is drawn; the outline settings are kept and read back.
using System.Collections.Generic;
using UnityEngine;

namespace EPOOutline
{
    public enum RenderStyle { Single = 1, FrontBack = 2 }
    public enum RenderersAddingMode { All }

    public class FillPass
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader Shader;
        public void SetColor(string name, Color color) => colors[name] = color;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class OutlineParameters
    {
        public Color Color = Color.yellow;
        public bool Enabled = true;
        public FillPass FillPass = new FillPass();
    }

    public class OutlineTarget { public Renderer Renderer; }

    public class Outlinable : MonoBehaviour
    {
        public RenderStyle RenderStyle = RenderStyle.Single;
        public OutlineParameters OutlineParameters = new OutlineParameters();
        public OutlineParameters FrontParameters = new OutlineParameters();
        public OutlineParameters BackParameters = new OutlineParameters();
        public List<OutlineTarget> OutlineTargets = new List<OutlineTarget>();

        public void AddAllChildRenderersToRenderingList(RenderersAddingMode mode = RenderersAddingMode.All)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
                if (!OutlineTargets.Exists(t => t.Renderer == r)) OutlineTargets.Add(new OutlineTarget { Renderer = r });
        }
    }

    /// <summary>
    /// Empty here; the plug-in's Outliner is the camera component that renders the outlines.
    /// </summary>
    public class Outliner : MonoBehaviour { }
}
