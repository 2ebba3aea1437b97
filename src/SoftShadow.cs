/*
 * Draws a soft drop shadow under UI text by stacking nine copies of the glyph mesh, each at a
 * quarter of the shadow alpha: one at effectDistance and eight more around it, spaced by
 * blurSpread. The property setters mark the vertices dirty so that ModifyMesh runs again.
 * ModifyMesh rebuilds the list so the unshadowed glyphs come last and draw on top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/ToJ Effects/Soft Shadow", 3), RequireComponent(typeof(Text))]
public class SoftShadow : Shadow
{
    [SerializeField]
    private float m_BlurSpread = 1f;
    [SerializeField]
    private bool m_OnlyInitialCharactersDropShadow = true;

    protected SoftShadow()
    {
    }

    public float blurSpread
    {
        get
        {
            return this.m_BlurSpread;
        }
        set
        {
            this.m_BlurSpread = value;
            if (base.graphic != null)
            {
                base.graphic.SetVerticesDirty();
            }
        }
    }

    public bool onlyInitialCharactersDropShadow
    {
        get
        {
            return this.m_OnlyInitialCharactersDropShadow;
        }
        set
        {
            m_OnlyInitialCharactersDropShadow = value;
            if (base.graphic != null)
            {
                base.graphic.SetVerticesDirty();
            }
        }
    }   

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive())
        {
            return;
        }
        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        int originalCount = verts.Count;                                
        Text textsource = GetComponent<Text>();

        List<UIVertex> verIn = new List<UIVertex>();

        // Each glyph is 6 triangle-stream verts, and the text's own glyphs sit at the end of the
        // stream, so with 5 visible characters only the last 30 verts are shadowed and verts added
        // earlier by other effects are left untouched.
        if (onlyInitialCharactersDropShadow == true)
        {
            verIn = verts.GetRange(originalCount - textsource.cachedTextGenerator.characterCountVisible * 6, textsource.cachedTextGenerator.characterCountVisible * 6);
        }
        else
        {
            verIn = verts;
        }

        Color effectColor = base.effectColor;
        effectColor.a /= 4f;

        int start = 0;
        int end = verIn.Count;
        // Each ApplyShadowZeroAlloc call shifts and recolors the range [start, end) in place and
        // appends an unshifted copy, so the newest copy always sits at the tail and feeds the next
        // pass; with effectDistance (1, -1) and blurSpread 1 the ring offsets run from (0, -2) to
        // (2, 0).
        this.ApplyShadowZeroAlloc(verIn, effectColor, start, verIn.Count, base.effectDistance.x, base.effectDistance.y);

        for (int x = -1; x <= 1; ++x)
        {
            for (int y = -1; y <= 1; ++y)
            {
                if (x != 0 || y != 0)
                {
                    start = end;
                    end = verIn.Count;
                    this.ApplyShadowZeroAlloc(verIn, effectColor, start, verIn.Count, base.effectDistance.x + x * blurSpread, base.effectDistance.y + y * blurSpread);
                }
            }
        }

        // Drops the tail copy of the shadowed glyphs and appends the whole original stream, so the
        // glyphs and any earlier effects' verts draw above the shadow.
        if (onlyInitialCharactersDropShadow == true)
        {
            verIn.RemoveRange(verIn.Count - textsource.cachedTextGenerator.characterCountVisible * 6, textsource.cachedTextGenerator.characterCountVisible * 6);
            verIn.AddRange(verts);
        }

        // Everything before the last originalCount entries is shadow, which is 9 layers of the shadowed
        // range in either branch, so only shadow verts get uv1 cleared.
        if (textsource.material.shader == Shader.Find("Text Effects/Fancy Text"))
        {             
            for (int c = 0; c < verIn.Count - originalCount; ++c)
            {
                UIVertex pV = verIn[c];
                pV.uv1 = new Vector2(0f, 0f);
                verIn[c] = pV;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verIn);
    }
}
