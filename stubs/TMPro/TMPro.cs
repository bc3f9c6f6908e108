// Stand-in for TextMesh Pro (TMPro): text components (TMP_Text, TextMeshProUGUI, TextMeshPro)
// and TMP_InputField with its select/deselect/submit/value-changed events. They hold state and
// raise events; the screen dump (UnityEngine.EngineLoop.DumpScreen) reads them.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class SelectionEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string value = "";

        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        // Setting the text raises onValueChanged when it changes.
        public string text
        {
            get { return value; }
            set
            {
                string newValue = value ?? "";
                if (this.value == newValue)
                {
                    return;
                }
                this.value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }
}
