using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Shared helpers of the toolkit: text and sprite updates, child lists and placement, JSON
    /// copies and loading from Resources, input and platform checks.
    /// </summary>
    public static class Tools
    {
        #region Strings
        public static bool IsNullOrEmpty(this string txt)
        {
            return string.IsNullOrEmpty(txt);
        }

        /// <summary>
        /// The value, or defaultValue when the value is null or empty.
        /// </summary>
        public static string OrDefault(string value, string defaultValue)
        {
            return !IsNullOrEmpty(value) ? value : defaultValue;
        }

        /// <summary>
        /// The name part of an email address, before the '@'; text without '@' is returned whole.
        /// </summary>
        public static string ReturnMailPart(string mail)
        {
            if (IsNullOrEmpty(mail))
            {
                return mail;
            }
            int index = mail.IndexOf('@');
            return index >= 0 ? mail.Substring(0, index) : mail;
        }
        #endregion

        #region UI
        /// <summary>
        /// Sets the text; a missing text component is skipped.
        /// </summary>
        public static void UpdateText(this TMP_Text textMesh, string txt)
        {
            if (textMesh != null)
            {
                textMesh.text = txt;
            }
        }

        /// <summary>
        /// Sets the sprite; a missing image is skipped.
        /// </summary>
        public static void UpdateSprite(this Image image, Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        public static void SetMaterial(this Image image, Material material)
        {
            if (image != null)
            {
                image.material = material;
            }
        }

        /// <summary>
        /// Sets a bool variable of the image's material, stored as 1 or 0 as shaders keep it.
        /// </summary>
        public static void SetImageMaterialVariable(this Image image, string variable, bool value, bool debugOn = false)
        {
            if (image == null || image.material == null)
            {
                Debug.LogWarning("Missing image material for variable: " + variable);
                return;
            }
            image.material.SetFloat(variable, value ? 1f : 0f);
            if (debugOn) Debug.Log(image.name + " material " + variable + ": " + value);
        }

        /// <summary>
        /// CrossFadeAlpha that also works on a graphic whose colour alpha is below 1: that alpha is
        /// moved into the renderer alpha first, since the fade only drives the renderer alpha and
        /// the two multiply.
        /// </summary>
        public static void CrossFadeAlphaFixed(this Graphic graphic, float alpha, float duration, bool ignoreTimeScale = false)
        {
            if (graphic == null)
            {
                return;
            }
            Color color = graphic.color;
            if (color.a < 1f)
            {
                float visibleAlpha = color.a * graphic.canvasRenderer.GetAlpha();
                color.a = 1f;
                graphic.color = color;
                graphic.canvasRenderer.SetAlpha(visibleAlpha);
            }
            graphic.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }

        /// <summary>
        /// Sizes the image to the largest rect with its texture's aspect ratio that fits its parent
        /// less padding on each side (a fraction of the parent size), and returns that size.
        /// </summary>
        public static Vector2 SizeToParent(this RawImage image, float padding = 0f)
        {
            RectTransform parent = image.transform.parent as RectTransform;
            RectTransform imageTransform = image.rectTransform;
            if (parent == null || image.texture == null)
            {
                return imageTransform.sizeDelta;
            }

            // Padding is the share of the parent left free on each side, e.g. 0.1 keeps 80%.
            padding = 1f - padding;
            float width = parent.rect.width * padding;
            float height = parent.rect.height * padding;
            float ratio = image.texture.height > 0 ? (float)image.texture.width / image.texture.height : 1f;

            if (width / height > ratio)
            {
                width = height * ratio;
            }
            else
            {
                height = width / ratio;
            }

            // Centred in the parent with a fixed size.
            imageTransform.anchorMin = new Vector2(0.5f, 0.5f);
            imageTransform.anchorMax = new Vector2(0.5f, 0.5f);
            imageTransform.anchoredPosition = Vector2.zero;
            imageTransform.sizeDelta = new Vector2(width, height);
            return imageTransform.sizeDelta;
        }

        public static void ScrollToTop(this ScrollRect scrollRect)
        {
            if (scrollRect != null)
            {
                scrollRect.normalizedPosition = new Vector2(0f, 1f);
            }
        }

        public static void ScrollToBottom(this ScrollRect scrollRect)
        {
            if (scrollRect != null)
            {
                scrollRect.normalizedPosition = new Vector2(0f, 0f);
            }
        }
        #endregion

        #region Transforms
        /// <summary>
        /// Components T of the direct children of parent, in sibling order, inactive children
        /// included; children without T are left out.
        /// </summary>
        public static List<T> ReturnChildListMonoBehaviour<T>(this Transform parent) where T : Component
        {
            List<T> list = new List<T>();
            if (parent == null)
            {
                return list;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                T component = parent.GetChild(i).GetComponent<T>();
                if (component != null)
                {
                    list.Add(component);
                }
            }
            return list;
        }

        /// <summary>
        /// Components T of the children of each parent, parent by parent in list order.
        /// </summary>
        public static List<T> ChildListMonoBehaviours<T>(List<Transform> parents) where T : Component
        {
            List<T> list = new List<T>();
            foreach (Transform parent in parents)
            {
                list.AddRange(ReturnChildListMonoBehaviour<T>(parent));
            }
            return list;
        }

        /// <summary>
        /// Places child under parent, at the parent's origin, unrotated, at uniform scale.
        /// </summary>
        public static void PositionToParent(this Transform child, Transform parent, float scale = 1f)
        {
            child.SetParent(parent, false);
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            child.localScale = Vector3.one * scale;
        }

        /// <summary>
        /// Gives the transforms their own sibling positions in a random order.
        /// </summary>
        public static void ShuffleSiblings(List<Transform> transforms)
        {
            List<int> indexes = transforms.Select(item => item.GetSiblingIndex()).ToList();
            indexes.Shuffle();
            // Lowest target first, so each move leaves the positions already set in place.
            List<KeyValuePair<Transform, int>> moves = transforms.Select((item, i) => new KeyValuePair<Transform, int>(item, indexes[i])).OrderBy(item => item.Value).ToList();
            foreach (var move in moves)
            {
                move.Key.SetSiblingIndex(move.Value);
            }
        }

        /// <summary>
        /// Mirrors the transform on an axis by negating its local scale there.
        /// </summary>
        public static void FlipTransform(Transform transform, Orientation orientation)
        {
            Vector3 scale = transform.localScale;
            if (orientation == Orientation.horizontal || orientation == Orientation.both)
            {
                scale.x = -scale.x;
            }
            if (orientation == Orientation.vertical || orientation == Orientation.both)
            {
                scale.y = -scale.y;
            }
            transform.localScale = scale;
        }

        /// <summary>
        /// Turns the transform about z to face the direction: right 0, up 90, left 180, down 270
        /// degrees.
        /// </summary>
        public static void RotateByDirection(Transform transform, Direction direction)
        {
            float angle;
            switch (direction)
            {
                case Direction.up: angle = 90f; break;
                case Direction.left: angle = 180f; break;
                case Direction.down: angle = 270f; break;
                default: angle = 0f; break;
            }
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }

        /// <summary>
        /// Side of origin where other is, on the orientation's axis: left or right, up or down.
        /// </summary>
        public static Direction RelativeDirection(Transform origin, Transform other, Orientation orientation)
        {
            Vector3 delta = other.position - origin.position;
            switch (orientation)
            {
                case Orientation.horizontal:
                    return delta.x < 0f ? Direction.left : Direction.right;
                case Orientation.vertical:
                    return delta.y < 0f ? Direction.down : Direction.up;
                case Orientation.both:
                    if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                    {
                        return delta.x < 0f ? Direction.left : Direction.right;
                    }
                    return delta.y < 0f ? Direction.down : Direction.up;
                default:
                    return Direction.none;
            }
        }
        #endregion

        #region Collections
        public static bool EqualCount<T>(this ICollection<T> list, ICollection<T> other)
        {
            return list != null && other != null && list.Count == other.Count;
        }

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates) with Unity's Random.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        /// <summary>
        /// A random item of the list, by default taken out of it so that repeated draws give each
        /// item once; default(T) when the list is empty.
        /// </summary>
        public static T GetRandomItem<T>(this List<T> list, bool removeItem = true)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            int index = UnityEngine.Random.Range(0, list.Count);
            T item = list[index];
            if (removeItem)
            {
                list.RemoveAt(index);
            }
            return item;
        }
        #endregion

        #region JSON
        /// <summary>
        /// Deep copy through JSON; only what Newtonsoft serializes is copied.
        /// </summary>
        public static T CloneJson<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }

        /// <summary>
        /// Equal when both serialize to the same JSON.
        /// </summary>
        public static bool IsEqualWith<T>(T first, T second)
        {
            return JsonConvert.SerializeObject(first) == JsonConvert.SerializeObject(second);
        }

        /// <summary>
        /// Parses json as T. On a parse error debugError holds the message and default(T) is
        /// returned; otherwise debugError is null. The first argument only names the type.
        /// </summary>
        public static T TryJsonConvertDeserialize<T>(T dataType, string json, out string debugError)
        {
            debugError = null;
            if (json == null)
            {
                debugError = "Missing json for " + typeof(T).Name;
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                debugError = typeof(T).Name + " json error: " + e.Message;
                return default(T);
            }
        }
        #endregion

        #region Resources
        /// <summary>
        /// Text of a TextAsset in Resources (path without extension), or null when it is missing.
        /// </summary>
        public static string LoadResourceTextAsset(string filePath, bool debugOn = false, bool showWarning = true)
        {
            TextAsset textAsset = Resources.Load<TextAsset>(filePath);
            if (textAsset == null)
            {
                if (showWarning) Debug.LogWarning("Missing resource text: " + filePath);
                return null;
            }
            if (debugOn) Debug.Log("Loaded resource text: " + filePath + "\n" + textAsset.text);
            return textAsset.text;
        }

        public static Sprite LoadResourceSprite(string filePath)
        {
            Sprite sprite = Resources.Load<Sprite>(filePath);
            if (sprite == null)
            {
                Debug.LogWarning("Missing resource sprite: " + filePath);
            }
            return sprite;
        }

        /// <summary>
        /// Data model read from a JSON TextAsset in Resources. When the file is missing or does not
        /// parse, dataModel is returned unchanged; a missing file logs an error with
        /// errorIfMissing, else a warning.
        /// </summary>
        public static T LoadDataModelFromJsonFile<T>(T dataModel, string filePath, bool debugOn = false, bool errorIfMissing = false)
        {
            string json = LoadResourceTextAsset(filePath, debugOn, false);
            if (json == null)
            {
                if (errorIfMissing)
                {
                    Debug.LogError("Missing data model file: " + filePath);
                }
                else
                {
                    Debug.LogWarning("Missing data model file: " + filePath);
                }
                return dataModel;
            }
            string debugError;
            T loaded = TryJsonConvertDeserialize(dataModel, json, out debugError);
            if (debugError != null)
            {
                Debug.LogError(filePath + ": " + debugError);
                return dataModel;
            }
            return loaded != null ? loaded : dataModel;
        }

        /// <summary>
        /// Writes the data model as JSON into the Resources folder at filePath (without
        /// extension), where LoadDataModelFromJsonFile reads it back.
        /// </summary>
        public static bool SaveDataModelToJsonFile<T>(T dataModel, string filePath, bool indented = true, bool debugOn = false)
        {
            string json = JsonConvert.SerializeObject(dataModel, indented ? Formatting.Indented : Formatting.None);
            string path = Path.Combine(Application.dataPath, "Resources", filePath + ".json");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, json);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
            if (debugOn) Debug.Log("Saved " + path + "\n" + json);
            return true;
        }
        #endregion

        #region Input and platform
        public static bool IsMobilePlatform(RuntimePlatform platform)
        {
            return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        /// True when any of the keys went down this frame.
        /// </summary>
        public static bool AnyKeyCodeDown(KeyCode[] keyCodes, bool debugOn = false)
        {
            if (keyCodes == null)
            {
                return false;
            }
            foreach (KeyCode keyCode in keyCodes)
            {
                if (Input.GetKeyDown(keyCode))
                {
                    if (debugOn) Debug.Log("Key down: " + keyCode);
                    return true;
                }
            }
            return false;
        }

        public static bool RandomBool(bool debugOn = false)
        {
            bool value = UnityEngine.Random.value < 0.5f;
            if (debugOn) Debug.Log("RandomBool: " + value);
            return value;
        }
        #endregion
    }
}
