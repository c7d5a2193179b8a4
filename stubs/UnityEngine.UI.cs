// Stand-in for the part of Unity's UI package (UnityEngine.UI) that the scripts call.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        float fill = 1;

        // Clamped to 0..1, as in Unity, so draining past zero leaves exactly 0.
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public bool interactable = true;

        public bool IsInteractable()
        {
            return interactable;
        }
    }
}
