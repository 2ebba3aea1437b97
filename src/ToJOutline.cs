/*
 * Outlines a UI graphic by drawing four copies of its mesh in the effect color, at the diagonal
 * offsets (±x, ±y) of effectDistance, and then the original on top.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/ToJ Effects/ToJ Outline", 15)]
public class ToJOutline : Shadow
{
    protected ToJOutline()
    { }


    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive())
        {
            return;
        }

        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);
        int originalCount = verts.Count;

        // Each of the four passes appends one copy of the n original verts, so the list ends at
        // 5n; reserving that up front avoids regrowing during the passes.
        int neededCpacity = verts.Count * 5;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        int start = 0;
        int end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
        
        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
        
        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);


        // If FancyText shader, clear TEXCOORD1 of the outline verts
        Text text = GetComponent<Text>();

        // The outline verts are the first 4n entries because each pass shifts the front range and
        // moves the unshifted copy to the tail; GetComponent can return null since no Text is
        // required here.
        if(text != null && text.material.shader == Shader.Find("Text Effects/Fancy Text"))
        {
            for (int i = 0; i < verts.Count - originalCount; i++) // Modify currently added outline verts
            {
                UIVertex vert = verts[i];
                vert.uv1 = new Vector2(0, 0);

                verts[i] = vert;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }

}
