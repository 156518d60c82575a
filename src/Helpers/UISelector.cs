/*
 * Holds lists of option values, plus the chosen index, for settings screens and binds each setting
 * to a UI row. SettingItem carries the shared text and selectedItemIndex. Each subclass stores
 * ints, floats, bools or min-max ranges and returns the item at the selected index, at a random
 * index, or at a given one, logging a warning when the index is past the end. UISelectorItem shows
 * a setting's text, maps a slider's positions to that setting's indexes, and writes the slider
 * value back into selectedItemIndex.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    [System.Serializable]
    public class SettingItem
    {
        public string description;
        public string text;
        public int selectedItemIndex;

        /// <summary>
        /// The base count is 0. Subclasses return the length of their own list, which BindSetting
        /// uses to size the slider.
        /// </summary>
        public virtual int ItemCount()
        {
            return 0;
        }

        public virtual void Debuger(int index, int listCount)
        {
            Debug.LogWarning("Index " + index + " out of list range: " + listCount);
        }
    }

    [Serializable]
    public class SettingInt : SettingItem
    {
        public System.Collections.Generic.List<int> items = new System.Collections.Generic.List<int>();

        /// <summary>
        /// An index at or past the end logs a warning and returns 0 instead of a value.
        /// </summary>
        public virtual int ReturnItem(int index)
        {
            if (index < items.Count)
                return items[index];
            else
                Debuger(index, items.Count);

            return 0;
        }
        public virtual int ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }
        public virtual int ReturnRandom()
        {
            // The int overload of Random.Range excludes the upper bound, so this picks an index
            // from 0 to Count - 1. An empty list gives index 0, which logs a warning and returns
            // 0.
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingIntMinMax : SettingItem
    {
        public System.Collections.Generic.List<IntMinMax> items = new System.Collections.Generic.List<IntMinMax>();

        public int ReturnItem(int index)
        {
            // The int overload excludes max, so a range of 2 to 5 yields 2, 3 or 4.
            if (index < items.Count)
                return UnityEngine.Random.Range(items[index].min, items[index].max);
            else
                Debuger(index, items.Count);

            return 0;
        }
        public virtual int ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }
        public virtual int ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingFloat : SettingItem
    {
        public System.Collections.Generic.List<float> items = new System.Collections.Generic.List<float>();

        public virtual float ReturnItem(int index)
        {
            if (index < items.Count)
                return items[index];
            else
                Debuger(index);

            return 0f;
        }
        public virtual float ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }
        public virtual float ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }
        /// <summary>
        /// Logs the same warning as the base Debuger, taking the count from this list.
        /// </summary>
        public virtual void Debuger(int index)
        {
            Debug.LogWarning("Index " + index + " out of list range: " + items.Count);
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingFloatMinMax : SettingItem
    {
        public System.Collections.Generic.List<FloatMinMax> items = new System.Collections.Generic.List<FloatMinMax>();

        public float ReturnItem(int index)
        {
            // The float overload includes both ends, so a range of 0.5 to 1.5 can return 1.5
            // itself.
            if (index < items.Count)
                return UnityEngine.Random.Range(items[index].min, items[index].max);
            else
                Debuger(index, items.Count);

            return 0f;
        }
        public virtual float ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }
        public virtual float ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingBool : SettingItem
    {
        public System.Collections.Generic.List<bool> items = new System.Collections.Generic.List<bool>();

        public virtual bool ReturnItem(int index)
        {
            if (index < items.Count)
                return items[index];
            else
                Debuger(index, items.Count);

            return false;
        }
        public virtual bool ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }
        public virtual bool ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    /// <summary>
    /// This is UI Selector page wrapper to host selectable UI.
    /// </summary>
    public class UISelectorItem : MonoBehaviour
    {
        public TextMeshProUGUI textMesh;
        public Slider slider;
        public SettingItem settingItem;

        void Awake()
        {
            CheckReferences();
        }
        public void BindSetting(SettingItem settingItem)
        {
            this.settingItem = settingItem;

            UpdateText(settingItem.text);
            // The slider runs up to Count - 1 so that each position is one index: four items give
            // a maximum of 3, and an empty list gives -1.
            UpdateSliderMaxValue(settingItem.ItemCount() - 1);
            UpdateSliderHandleValue(settingItem.selectedItemIndex);
        }
        public void UpdateText(string txt)
        {
            Tools.UpdateText(textMesh, txt);
        }
        void UpdateSliderMaxValue(int max)
        {
            slider.maxValue = max;
        }
        void UpdateSliderHandleValue(int value)
        {
            slider.value = value;
        }
        /// <summary>
        /// The cast truncates the value, so 2.7 stores index 2. With no bound setting, only the log
        /// line runs.
        /// </summary>
        public void UpdateSettingValue(Slider slider)
        {
            Debug.Log(textMesh.text + " set to index:" + slider.value);
            if (settingItem != null)
                settingItem.selectedItemIndex = (int)slider.value;
        }

        void CheckReferences()
        {
            if (textMesh == null)
                textMesh = GetComponentInChildren<TextMeshProUGUI>();

            if (slider == null)
                slider = GetComponentInChildren<Slider>();
        }

        /// <summary>
        /// A Zenject placeholder factory; UISelectorManager calls its Create method to build each
        /// row.
        /// </summary>
        public class Factory : PlaceholderFactory<UISelectorItem> { }
    }
}
