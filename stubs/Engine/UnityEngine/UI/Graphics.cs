// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic (color, CrossFadeAlpha), MaskableGraphic, Image, Text.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        // Fades color.a to alpha over duration seconds of simulated time, stepped on Host.Tick. At once for a zero
        // duration or an inactive object (the engine can't run the fade there either); deactivation stops a fade.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            s_Fades.RemoveAll(f => f.graphic == this);
            if (duration <= 0f || !gameObject.activeInHierarchy) { SetAlpha(alpha); return; }
            s_Fades.Add(new Fade { graphic = this, from = m_Color.a, to = alpha, duration = duration });
        }
        void SetAlpha(float a) { Color c = color; c.a = a; color = c; }

        class Fade { public Graphic graphic; public float from, to, duration, elapsed; }
        static readonly List<Fade> s_Fades = new List<Fade>();
        static Graphic() { Host.Tick += StepFades; Host.Resetting += s_Fades.Clear; }
        static void StepFades()
        {
            foreach (Fade f in s_Fades.ToArray())
            {
                if (f.graphic == null || !f.graphic.gameObject.activeInHierarchy) { s_Fades.Remove(f); continue; }
                f.elapsed += Time.deltaTime;
                float k = Mathf.Clamp01(f.elapsed / f.duration);
                f.graphic.SetAlpha(Mathf.Lerp(f.from, f.to, k));
                if (k >= 1f) s_Fades.Remove(f);
            }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
