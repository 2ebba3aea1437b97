// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image and Text (+ UnityEngine.TextGenerator): state plus a small vertex stream that mesh effects modify.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Active graphics that change join a static dirty set. RebuildDirty empties that set, builds a
    /// throwaway vertex stream for each graphic in it and runs its mesh effects over the stream.
    /// Nothing is drawn. TextGenerator counts the non-whitespace characters of the current text.
    /// </summary>
    public sealed class TextGenerator
    {
        internal Func<string> m_Source;

        // visible characters = the text's non-whitespace characters (each one quad in the vertex stream)
        public int characterCountVisible
        {
            get
            {
                string s = m_Source?.Invoke();
                int n = 0;
                if (s != null) foreach (char c in s) if (!char.IsWhiteSpace(c)) n++;
                return n;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>();
        static Material s_DefaultMaterial;

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public static Material defaultGraphicMaterial =>
            s_DefaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };

        /// <summary>
        /// Unlike Unity, which marks vertices dirty only when the color changes, this setter
        /// dirties the graphic on every assignment.
        /// </summary>
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set { m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();

        public virtual void SetAllDirty() { SetMaterialDirty(); SetVerticesDirty(); }
        /// <summary>
        /// This body is empty; Unity's version queues a material rebuild.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { if (IsActive()) s_Dirty.Add(this); }

        internal override void OnEngineEnabledChanged(bool activeAndEnabled)
        {
            base.OnEngineEnabledChanged(activeAndEnabled);
            if (activeAndEnabled) SetAllDirty(); else s_Dirty.Remove(this);
        }

        internal override void OnEngineDestroyed() { base.OnEngineDestroyed(); s_Dirty.Remove(this); }

        // Once a frame: rebuild the vertex stream of each dirty graphic and let its mesh effects modify it.
        internal static void RebuildDirty()
        {
            if (s_Dirty.Count == 0) return;
            var list = new List<Graphic>(s_Dirty);
            s_Dirty.Clear();
            foreach (var g in list)
            {
                if (g == null || !g.IsActive()) continue;
                try
                {
                    using (var vh = new VertexHelper())
                    {
                        g.OnPopulateMesh(vh);
                        foreach (var effect in g.GetComponents<BaseMeshEffect>()) effect.ModifyMesh(vh);
                    }
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ResetAll() { s_Dirty.Clear(); }

        // one quad over the element's rect
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            AddQuad(vh, r.min, r.max, color);
        }

        internal static void AddQuad(VertexHelper vh, Vector2 min, Vector2 max, Color32 c)
        {
            int i = vh.currentVertCount;
            vh.AddVert(new Vector3(min.x, min.y), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(min.x, max.y), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(max.x, max.y), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(max.x, min.y), c, new Vector2(1, 0));
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }

        // size of the sprite in pixels (the element keeps its size when there is no sprite)
        public virtual void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            Rect r = m_Sprite.rect;
            rectTransform.sizeDelta = new Vector2(r.width, r.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [NonSerialized] TextGenerator m_Generator; // bound to this Text: not copied by Instantiate

        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public int fontSize { get; set; } = 14;
        public TextGenerator cachedTextGenerator => m_Generator ??= new TextGenerator { m_Source = () => m_Text };

        // one quad per visible character, laid out on a line
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Unlike Unity's font-based layout, each visible character here becomes a fixed-width
            // quad half the font size wide.
            vh.Clear();
            float w = fontSize * 0.5f;
            for (int i = 0; i < m_Text.Length; i++)
                if (!char.IsWhiteSpace(m_Text[i]))
                    AddQuad(vh, new Vector2(i * w, 0), new Vector2(i * w + w, fontSize), color);
        }
    }
}
