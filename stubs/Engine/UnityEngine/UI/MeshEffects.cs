// Stand-in for Unity's UI mesh effects (UnityEngine.UI): UIVertex, VertexHelper, BaseMeshEffect, Shadow, Outline.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    // A plain list of vertices (no triangles). The host fills it with AddVert, runs effects on it and reads it back
    // with PopulateUIVertex or GetVertices.
    public class VertexHelper : IDisposable
    {
        internal readonly List<UIVertex> verts = new List<UIVertex>();
        public int currentVertCount { get { return verts.Count; } }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { verts.Add(new UIVertex { position = position, color = color }); }
        public List<UIVertex> GetVertices() { return new List<UIVertex>(verts); } // host helper (not Unity's)
        public void Dispose() { }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Puts a copy of the vertices, moved by effectDistance and tinted with effectColor, before (under) them.
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] bool m_UseGraphicAlpha = true;
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            vh.verts.InsertRange(0, Copy(vh.verts, m_EffectDistance.x, m_EffectDistance.y));
        }
        protected List<UIVertex> Copy(List<UIVertex> source, float dx, float dy)
        {
            List<UIVertex> copy = new List<UIVertex>(source.Count);
            foreach (UIVertex v in source)
            {
                UIVertex c = v;
                c.position.x += dx; c.position.y += dy;
                Color32 col = m_EffectColor;
                if (m_UseGraphicAlpha) col.a = (byte)(col.a * v.color.a / 255);
                c.color = col;
                copy.Add(c);
            }
            return copy;
        }
    }

    // Four shadows, one towards each diagonal.
    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            float x = effectDistance.x, y = effectDistance.y;
            List<UIVertex> all = new List<UIVertex>();
            all.AddRange(Copy(vh.verts, x, y)); all.AddRange(Copy(vh.verts, x, -y));
            all.AddRange(Copy(vh.verts, -x, y)); all.AddRange(Copy(vh.verts, -x, -y));
            vh.verts.InsertRange(0, all);
        }
    }
}
