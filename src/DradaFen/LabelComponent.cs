/*
 * Shows a localized string on the UI Text of a plain text, input field, button or dropdown. While
 * enabled, the component sits in LabelManager's static list, so a language switch calls Refresh.
 * Refresh looks up labelManagerId through LabelManager.GetLabel and writes the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DradaFen {
    public class LabelComponent : MonoBehaviour {
        public enum ComponentType { InputField, Button, Dropdown, Text }
        public ComponentType type;
        /// <summary>
        /// Matched against ActionMessage.id in the label data; an id with no match yields an empty
        /// string.
        /// </summary>
        public string labelManagerId = string.Empty;
        public bool upperCase;

        Text field;
        Dropdown dropdown;

        void Start()
        {
            Refresh();
        }

        public void ChangeLabel(string newLabelId)
        {
            labelManagerId = newLabelId;
            Refresh();
        }

        /// <summary>
        /// The target Text is found again on every call: input fields use the child "Placeholder",
        /// buttons the child "Text", dropdowns the child "Label".
        /// </summary>
        public void Refresh()
        {
            switch (type) {
                case ComponentType.Text:
                    field = GetComponent<Text>();
                    break;
                case ComponentType.InputField:
                    field = transform.Find("Placeholder").GetComponent<Text>();
                    break;
                case ComponentType.Button:
                    field = transform.Find("Text").GetComponent<Text>();
                    break;
                case ComponentType.Dropdown:
                    field = transform.Find("Label").GetComponent<Text>();
                    dropdown = GetComponent<Dropdown>();
                    // The dropdown's value is set to -1 on every refresh, language switches
                    // included.
                    dropdown.value = -1;
                    break;
            }

            // Upper-casing is applied after the lookup, to whichever language text was chosen.
            if (upperCase) {
                field.text = LabelManager.GetLabel(labelManagerId).ToUpper();
            } else {
                field.text = LabelManager.GetLabel(labelManagerId);
            }
        }

        void OnEnable()
        {
            LabelManager.AddLabelComponent(this);
        }

        void OnDisable()
        {
            LabelManager.RemoveLabelComponent(this);
        }
    }
}
