// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro components: they hold what the game sets
// and reads (text, colour, sprite, value, interactable); nothing is drawn.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        internal override bool needsRectTransform => true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => gameObject.EnsureRectTransform();
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float minValue = 0f, maxValue = 1f;
        float _value;
        /// <summary>
        /// Changing minValue or maxValue later leaves value as it was in this stub, unlike Unity's
        /// Slider, which clamps value again when either bound changes.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public float horizontalNormalizedPosition;
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}
