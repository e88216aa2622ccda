// Stand-in for TextMesh Pro's TMP_Dropdown (Unity.TextMeshPro): only what src/ uses.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    // Show builds the option list as a child, as the real one does: a ScrollRect whose content holds one
    // item per option (a Toggle, on for the current value, with a TMP_Text label child). Turning an item's
    // toggle on picks that option and closes the list. Hide destroys the list.
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int current;
        private GameObject list;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public bool IsExpanded => list != null;

        // Clamped to the options; raises onValueChanged when it changes.
        public int value
        {
            get => current;
            set
            {
                var next = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (next == current)
                {
                    return;
                }
                current = next;
                onValueChanged.Invoke(next);
            }
        }

        public void Show()
        {
            if (IsExpanded)
            {
                return;
            }
            list = NewChild("Dropdown List", transform);
            var scrollRect = list.AddComponent<ScrollRect>();
            scrollRect.viewport = NewChild("Viewport", list.transform).transform as RectTransform;
            scrollRect.content = NewChild("Content", scrollRect.viewport).transform as RectTransform;
            for (var i = 0; i < options.Count; i++)
            {
                var index = i;
                var item = NewChild("Item " + i + ": " + options[i].text, scrollRect.content);
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == current);
                toggle.onValueChanged.AddListener(on =>
                {
                    if (on)
                    {
                        value = index;
                        Hide();
                    }
                });
                NewChild("Item Label", item.transform).AddComponent<TextMeshProUGUI>().text = options[i].text;
            }
        }

        public void Hide()
        {
            if (list != null)
            {
                Destroy(list);
                list = null;
            }
        }

        private static GameObject NewChild(string name, Transform parent)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
