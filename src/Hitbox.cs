/*
 * A UI Graphic that draws nothing, because each mesh-filling override clears its output. As a
 * Graphic, it can still receive UI raycasts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hitbox : Graphic
{
    protected override void OnFillVBO(List<UIVertex> vbo)
    {
        vbo.Clear();
    }

    protected override void OnPopulateMesh(Mesh m)
    {
        m.Clear(false);
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
