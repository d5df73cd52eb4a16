// Stand-in for the TextMesh Pro package (not its code): text fields, the dropdown and the input
// field keep their values and raise their events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A dropdown stores whatever value it is given, unlike Unity's TMP_Dropdown, which clamps it
    /// to the option list, and only a changed value raises onValueChanged.
    /// </summary>
    public class TMP_FontAsset : Object { }

    public enum TextAlignmentOptions { Center }
    public enum FontStyles { Normal = 0, UpperCase = 16 }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public TMP_FontAsset font;
        public FontStyles fontStyle;
        public float characterSpacing;
        public TextAlignmentOptions alignment;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int current;
        public int value { get => current; set { if (current == value) return; current = value; onValueChanged.Invoke(value); } }

        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
        public void RefreshShownValue() { }
    }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public string text = "";
    }
}
