// Stand-in for the Unity engine: Gradient, GradientColorKey and GradientAlphaKey.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// No shown member sets these keys, so Evaluate always returns opaque white in this stub,
        /// while a Unity Gradient takes its keys through colorKeys, alphaKeys or SetKeys.
        /// </summary>
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = m_Color.Length == 0 ? Color.white : m_Color[m_Color.Length - 1].color;
            for (int i = 0; i < m_Color.Length; i++)
            {
                if (time > m_Color[i].time) continue;
                c = i == 0 ? m_Color[0].color
                    : Color.Lerp(m_Color[i - 1].color, m_Color[i].color, Mathf.InverseLerp(m_Color[i - 1].time, m_Color[i].time, time));
                break;
            }
            c.a = m_Alpha.Length == 0 ? 1f : m_Alpha[m_Alpha.Length - 1].alpha;
            for (int i = 0; i < m_Alpha.Length; i++)
            {
                if (time > m_Alpha[i].time) continue;
                c.a = i == 0 ? m_Alpha[0].alpha
                    : Mathf.Lerp(m_Alpha[i - 1].alpha, m_Alpha[i].alpha, Mathf.InverseLerp(m_Alpha[i - 1].time, m_Alpha[i].time, time));
                break;
            }
            return c;
        }
    }
}
