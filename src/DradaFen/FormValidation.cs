using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace DradaFen
{
    [System.Serializable]
    public class FormValidation
    {
        public enum Condition { Empty, Email, MinChar }
        public enum Encoding { None, MD5, Base64 }

        public GameObject tooltip;
        public Color errorColor = Color.red;
        public Color validColor = Color.white;

        class Entry
        {
            public InputField input;
            public Dropdown dropdown;
            public string tip;
            public Condition condition;
            public int minChars;
        }

        List<Entry> entries = new List<Entry>();

        public void AddInputField(InputField field, string tip, Condition condition, int minChars = 0)
        {
            entries.Add(new Entry { input = field, tip = tip, condition = condition, minChars = minChars });
        }

        public void AddDropdown(Dropdown dropdown, string tip)
        {
            entries.Add(new Entry { dropdown = dropdown, tip = tip });
        }

        public int Check()
        {
            int errors = 0;
            Entry firstInvalid = null;

            foreach (Entry entry in entries)
            {
                bool valid = IsValid(entry);

                Graphic graphic = GetGraphic(entry);
                if (graphic != null)
                    graphic.color = valid ? validColor : errorColor;

                if (!valid)
                {
                    if (firstInvalid == null)
                        firstInvalid = entry;
                    errors++;
                }
            }

            if (tooltip != null)
            {
                tooltip.SetActive(firstInvalid != null);

                if (firstInvalid != null)
                {
                    Text tipText = tooltip.GetComponentInChildren<Text>();
                    if (tipText != null)
                        tipText.text = firstInvalid.tip;
                }
            }

            return errors;
        }

        static bool IsValid(Entry entry)
        {
            if (entry.dropdown != null)
                return entry.dropdown.value >= 0 && entry.dropdown.captionText != null && entry.dropdown.captionText.text != string.Empty;

            if (entry.input == null)
                return true;

            string text = entry.input.text == null ? string.Empty : entry.input.text;

            switch (entry.condition)
            {
                case Condition.Email:
                    return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
                case Condition.MinChar:
                    return text.Length >= entry.minChars;
                default:
                    return text.Trim() != string.Empty;
            }
        }

        // The field's own Image, else its text.
        static Graphic GetGraphic(Entry entry)
        {
            Component field = entry.dropdown != null ? (Component)entry.dropdown : entry.input;
            if (field == null)
                return null;

            Image image = field.GetComponent<Image>();
            if (image != null)
                return image;
            return entry.dropdown != null ? entry.dropdown.captionText : entry.input.textComponent;
        }
    }
}
