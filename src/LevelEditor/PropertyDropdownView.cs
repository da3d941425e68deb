/*
 * Labelled dropdown row. Awake fills any unassigned reference by scanning direct children in order
 * and taking the first with a Dropdown or a Text, whatever its name. Each SetView overload turns
 * its input into OptionData and ends in the first one, which sets the label, replaces the options
 * and selects an index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class PropertyDropdownView : MonoBehaviour
    {
        [Header("View")]
        [Tooltip("defalut the Dropdown component of the child named 'Dropdown'")]
        public Dropdown dropdown;
        [Tooltip("defalut the Text component of the child named 'Text'")]
        public Text text;

        private void Awake()
        {
            if (this.dropdown == null)
            {
                // Only direct children are checked, so a Dropdown or Text nested deeper is not
                // found.
                for (int n = this.transform.childCount, i = 0; i < n; i++)
                {
                    GameObject go = this.transform.GetChild(i).gameObject;
                    this.dropdown = go.GetComponent<Dropdown>();
                    if (this.dropdown != null)
                    {
                        break;
                    }
                }
            }
            if (this.text == null)
            {
                for (int n = this.transform.childCount, i = 0; i < n; i++)
                {
                    GameObject go = this.transform.GetChild(i).gameObject;
                    this.text = go.GetComponent<Text>();
                    if (this.text != null)
                    {
                        break;
                    }
                }
            }
        }

        public void SetView(string name, System.Collections.Generic.List<Dropdown.OptionData> options, int index, Dropdown.DropdownEvent onValueChanged = null)
        {
            this.text.text = name;

            this.dropdown.ClearOptions();
            this.dropdown.AddOptions(options);
            // When a listener is given, the old event is swapped for an empty one before the value
            // is set, so neither the previous handlers nor the new one run for this initial
            // selection; the new event is installed afterwards. Without a listener, the existing
            // handlers stay attached and may fire on the value change.
            if (onValueChanged != null)
            {
                this.dropdown.onValueChanged = new Dropdown.DropdownEvent();
            }
            // index is a position in the options, not an option's value.
            this.dropdown.value = index;
            if (onValueChanged != null)
            {
                this.dropdown.onValueChanged = onValueChanged;
            }
        }

        public void SetView(string name, System.Collections.Generic.List<string> textOptions, int index, Dropdown.DropdownEvent onValueChanged = null)
        {
            var options = new System.Collections.Generic.List<Dropdown.OptionData>(textOptions.Count);
            for (int i = 0, n = textOptions.Count; i < n; i++)
            {
                options.Add(new Dropdown.OptionData(textOptions[i]));
            }
            this.SetView(name, options, index, onValueChanged);
        }

        public void SetView(string name, string[] textOptions, int index, Dropdown.DropdownEvent onValueChanged = null)
        {
            this.SetView(name, new System.Collections.Generic.List<string>(textOptions), index, onValueChanged);
        }

        public void SetView(string name, System.Collections.Generic.List<Sprite> imageOptions, int index, Dropdown.DropdownEvent onValueChanged = null)
        {
            var options = new System.Collections.Generic.List<Dropdown.OptionData>(imageOptions.Count);
            for (int i = 0, n = imageOptions.Count; i < n; i++)
            {
                options.Add(new Dropdown.OptionData(imageOptions[i]));
            }
            this.SetView(name, options, index, onValueChanged);
        }

        public void SetView(string name, int minValue, int maxValue, int index, Dropdown.DropdownEvent onValueChanged = null)
        {
            // The range is inclusive: 3 to 5 gives "3", "4", "5", and index 0 selects "3".
            var options = new System.Collections.Generic.List<Dropdown.OptionData>(maxValue - minValue + 1);
            for (int i = minValue; i <= maxValue; i++)
            {
                options.Add(new Dropdown.OptionData(i.ToString()));
            }
            this.SetView(name, options, index, onValueChanged);
        }
    }
}
