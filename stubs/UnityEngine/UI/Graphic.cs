// Stand-in for Unity's Graphic and MaskableGraphic: colour, material, raycast flag, and colour/alpha cross-fades.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private Coroutine m_Tween;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        /// <summary>
        /// These bodies are empty in this stub, where Unity's Graphic queues a canvas rebuild, so a
        /// colour or material change here only updates the stored field.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        // Fades color.a to alpha over duration (at once when the duration is 0 or the object is not running).
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var target = color;
            target.a = alpha;
            StartTween(target, duration, ignoreTimeScale, false, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            StartTween(targetColor, duration, ignoreTimeScale, useRGB, useAlpha);
        }

        /// <summary>
        /// Unity cross-fades the CanvasRenderer's colour and leaves the color property unchanged;
        /// this stub writes each blended value into color itself, so reading color returns the
        /// faded value.
        /// </summary>
        private void StartTween(Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
        {
            if (m_Tween != null)
            {
                StopCoroutine(m_Tween);
                m_Tween = null;
            }
            if (!useRGB && !useAlpha)
                return;

            var start = color;
            if (duration <= 0f || !isActiveAndEnabled)
            {
                color = Blend(start, target, 1f, useRGB, useAlpha);
                return;
            }
            m_Tween = StartCoroutine(Tween(start, target, duration, ignoreTimeScale, useRGB, useAlpha));
        }

        private IEnumerator Tween(Color start, Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                color = Blend(start, target, Mathf.Clamp01(elapsed / duration), useRGB, useAlpha);
                yield return null;
            }
            m_Tween = null;
        }

        private static Color Blend(Color start, Color target, float t, bool useRGB, bool useAlpha)
        {
            var c = start;
            if (useRGB)
            {
                c.r = Mathf.Lerp(start.r, target.r, t);
                c.g = Mathf.Lerp(start.g, target.g, t);
                c.b = Mathf.Lerp(start.b, target.b, t);
            }
            if (useAlpha)
                c.a = Mathf.Lerp(start.a, target.a, t);
            return c;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; }
        }
    }
}
