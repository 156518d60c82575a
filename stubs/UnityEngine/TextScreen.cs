// Stand-in for the display and the input devices: the text screen prints the active UI, one line an element, and
// typed commands act on it (pointer events as Unity's input module sends them, keys, waiting).
// Each element's path is its GameObject names from the root, joined with '/'; a name shared by active siblings gets
// #n (its place among them, from 1). A command's PATH may be any tail of whole segments that only one object has.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TextScreen
    {
        static GameObject hovered;

        const string Help = "commands: click PATH | type PATH TEXT | slide PATH VALUE | drag PATH PATH | hover PATH | key KEYCODE | wait SECONDS | quit";

        #region Screen

        /// <summary>The active objects with their paths, in hierarchy order.</summary>
        static List<(string path, GameObject go)> ActiveObjects()
        {
            List<(string, GameObject)> all = new List<(string, GameObject)>();
            Collect(PlayerLoop.RootObjects().Where(g => g.activeInHierarchy).ToList(), "", all);
            return all;
        }

        static void Collect(List<GameObject> siblings, string prefix, List<(string, GameObject)> all)
        {
            foreach (GameObject go in siblings)
            {
                List<GameObject> sameName = siblings.Where(s => s.name == go.name).ToList();
                string segment = sameName.Count > 1 ? go.name + "#" + (sameName.IndexOf(go) + 1) : go.name;
                string path = prefix + segment;
                all.Add((path, go));
                List<GameObject> children = go.transform.children.Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
                Collect(children, path + "/", all);
            }
        }

        static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static string Number(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>Prints the active UI: texts, buttons, toggles, sliders, input fields and images with a sprite.</summary>
        public static void Print(TextWriter output)
        {
            foreach ((string path, GameObject go) in ActiveObjects())
            {
                foreach (Component component in go.GetComponents<Component>())
                {
                    if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                    switch (component)
                    {
                        case TMP_Text text:
                            if (!string.IsNullOrEmpty(text.text)) output.WriteLine(path + ": " + Quote(text.text));
                            break;
                        case Button button:
                            output.WriteLine(path + (button.IsInteractable() ? " [button]" : " [button, disabled]"));
                            break;
                        case Toggle toggle:
                            output.WriteLine(path + " [toggle " + (toggle.isOn ? "on" : "off") + (toggle.IsInteractable() ? "" : ", disabled") + "]");
                            break;
                        case Slider slider:
                            output.WriteLine(path + " [slider " + Number(slider.value) + (slider.IsInteractable() ? "" : ", disabled") + "]");
                            break;
                        case TMP_InputField input:
                            output.WriteLine(path + " [input " + Quote(input.contentType == TMP_InputField.ContentType.Password ? new string('*', input.text.Length) : input.text) + (input.IsInteractable() ? "" : ", disabled") + "]");
                            break;
                        case Image image:
                            if (image.sprite != null) output.WriteLine(path + " [image " + image.sprite.name + "]");
                            break;
                    }
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>Prints the screen, then reads commands until quit, the end of input or Application.Quit().</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Print(output);
            while (!PlayerLoop.quitRequested)
            {
                string line = input.ReadLine();
                if (line == null) break;
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line == "quit") break;
                output.WriteLine("> " + line);
                string error = Execute(line);
                if (error != null)
                {
                    output.WriteLine("error: " + error);
                    continue;
                }
                if (!PlayerLoop.quitRequested) PlayerLoop.Frame();
                if (PlayerLoop.quitRequested) break;
                Print(output);
            }
        }

        /// <summary>Runs one command; returns an error message, or null when done.</summary>
        public static string Execute(string line)
        {
            List<string> args = Split(line, out string rest);
            if (args.Count == 0) return Help;
            switch (args[0])
            {
                case "click":
                    if (args.Count != 2) return "usage: click PATH";
                    return Click(args[1]);
                case "type":
                    if (args.Count < 2) return "usage: type PATH TEXT";
                    return Type(args[1], rest);
                case "slide":
                    if (args.Count != 3 || !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return "usage: slide PATH VALUE";
                    return Slide(args[1], value);
                case "drag":
                    if (args.Count != 3) return "usage: drag PATH PATH";
                    return Drag(args[1], args[2]);
                case "hover":
                    if (args.Count != 2) return "usage: hover PATH";
                    return Hover(args[1]);
                case "key":
                    if (args.Count != 2 || !Enum.TryParse(args[1], true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key)) return "usage: key KEYCODE (a KeyCode name)";
                    Input.PressKey(key);
                    return null;
                case "wait":
                    if (args.Count != 2 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0f) return "usage: wait SECONDS";
                    PlayerLoop.Run(seconds);
                    return null;
                default:
                    return "unknown command; " + Help;
            }
        }

        /// <summary>Words, or "quoted text"; rest is what follows the command and its first argument (type's TEXT).</summary>
        static List<string> Split(string line, out string rest)
        {
            List<string> words = new List<string>();
            rest = "";
            int i = 0;
            while (i < line.Length)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) break;
                if (words.Count == 2) rest = line.Substring(i);
                int start;
                if (line[i] == '"')
                {
                    start = ++i;
                    while (i < line.Length && line[i] != '"') i++;
                    words.Add(line.Substring(start, i - start));
                    i++;
                }
                else
                {
                    start = i;
                    while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
                    words.Add(line.Substring(start, i - start));
                }
            }
            if (rest.Length > 1 && rest[0] == '"' && rest[rest.Length - 1] == '"') rest = rest.Substring(1, rest.Length - 2);
            return words;
        }

        /// <summary>The one active object whose path ends with the given whole segments.</summary>
        static GameObject Find(string path, out string error)
        {
            error = null;
            string tail = path.Trim('/');
            List<(string path, GameObject go)> matches = ActiveObjects().Where(o => o.path == tail || o.path.EndsWith("/" + tail, StringComparison.Ordinal)).ToList();
            if (matches.Count == 1) return matches[0].go;
            error = matches.Count == 0 ? "no active object at " + path : "ambiguous path " + path + ": " + string.Join(", ", matches.Select(m => m.path));
            return null;
        }

        /// <summary>
        /// The pointer position is the object's transform position, and pointerCurrentRaycast stays
        /// unset because no raycast picks the object under the pointer, unlike Unity's input
        /// module.
        /// </summary>
        static PointerEventData Pointer(GameObject over)
        {
            return new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = over.transform.position,
                pressPosition = over.transform.position,
                pointerEnter = over,
                eligibleForClick = true,
                clickCount = 1
            };
        }

        /// <summary>A Selectable on the object, or on the object that handles the click, that is not interactable.</summary>
        static bool Disabled(GameObject go, GameObject handler)
        {
            Selectable selectable = go.GetComponent<Selectable>() ?? (handler != null ? handler.GetComponent<Selectable>() : null);
            return selectable != null && selectable.isActiveAndEnabled && !selectable.IsInteractable();
        }

        /// <summary>Pointer down, up and click as Unity's input module sends them (handlers found up the parents).</summary>
        static string Click(string path)
        {
            GameObject go = Find(path, out string error);
            if (go == null) return error;
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // Returns an error here when the control is not interactable, whereas Unity's input
            // module would still send the pointer events and leave each control to ignore them.
            if (Disabled(go, clickHandler)) return path + " is not interactable";
            PointerEventData pointer = Pointer(go);
            // The event order and the fallback to the click handler follow StandaloneInputModule,
            // but the old selection is not cleared when the pressed object differs from it, and no
            // initializePotentialDrag is sent.
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, pointer, ExecuteEvents.pointerDownHandler) ?? clickHandler;
            pointer.pointerPress = pressed;
            pointer.rawPointerPress = go;
            pointer.pointerClick = clickHandler;
            ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerUpHandler);
            if (clickHandler != null && ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) == clickHandler)
                ExecuteEvents.Execute(clickHandler, pointer, ExecuteEvents.pointerClickHandler);
            return null;
        }

        static string Type(string path, string text)
        {
            GameObject go = Find(path, out string error);
            if (go == null) return error;
            TMP_InputField field = go.GetComponent<TMP_InputField>() ?? go.GetComponentInParent<TMP_InputField>();
            if (field == null) return path + " is not an input field";
            if (!field.IsInteractable()) return path + " is not interactable";
            field.EnterText(text);
            return null;
        }

        static string Slide(string path, float value)
        {
            GameObject go = Find(path, out string error);
            if (go == null) return error;
            Slider slider = go.GetComponent<Slider>() ?? go.GetComponentInParent<Slider>();
            if (slider == null) return path + " is not a slider";
            if (!slider.IsInteractable()) return path + " is not interactable";
            // Sets the value at once and fires onValueChanged, with no pointer press, selection or
            // drag such as a real pointer on Unity's Slider would bring.
            slider.value = value;
            return null;
        }

        /// <summary>Begin drag on the source, one drag to the target's position, drop on the target (up its parents), end drag.</summary>
        static string Drag(string fromPath, string toPath)
        {
            GameObject from = Find(fromPath, out string error);
            if (from == null) return error;
            GameObject to = Find(toPath, out error);
            if (to == null) return error;
            GameObject dragged = ExecuteEvents.GetEventHandler<IDragHandler>(from) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(from);
            if (dragged == null) return fromPath + " cannot be dragged";
            if (Disabled(from, dragged)) return fromPath + " is not interactable";
            Vector2 start = from.transform.position;
            Vector2 end = to.transform.position;
            PointerEventData pointer = Pointer(from);
            pointer.pointerPress = ExecuteEvents.ExecuteHierarchy(from, pointer, ExecuteEvents.pointerDownHandler);
            pointer.rawPointerPress = from;
            pointer.pointerDrag = dragged;
            ExecuteEvents.Execute(dragged, pointer, ExecuteEvents.initializePotentialDrag);
            pointer.eligibleForClick = false;
            pointer.dragging = true;
            // Begins the drag at once, while Unity's input module waits until the pointer has
            // moved past the EventSystem's drag threshold.
            ExecuteEvents.Execute(dragged, pointer, ExecuteEvents.beginDragHandler);
            pointer.position = end;
            pointer.delta = end - start;
            // Only the field changes: no pointer exit or enter events are sent for the move, and
            // the hover state that the hover command keeps stays as it was.
            pointer.pointerEnter = to;
            ExecuteEvents.Execute(dragged, pointer, ExecuteEvents.dragHandler);
            pointer.delta = Vector2.zero;
            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(to, pointer, ExecuteEvents.dropHandler);
            pointer.dragging = false;
            ExecuteEvents.Execute(dragged, pointer, ExecuteEvents.endDragHandler);
            return null;
        }

        /// <summary>Pointer exit on the objects left (from the old one up to the shared parent), then enter on the new ones, deepest first as in Unity.</summary>
        static string Hover(string path)
        {
            GameObject go = Find(path, out string error);
            if (go == null) return error;
            List<GameObject> oldChain = hovered != null && SceneMembership.InScene(hovered.transform) ? Chain(hovered) : new List<GameObject>();
            List<GameObject> newChain = Chain(go);
            PointerEventData pointer = Pointer(go);
            foreach (GameObject left in oldChain.Where(o => !newChain.Contains(o)))
                ExecuteEvents.Execute(left, pointer, ExecuteEvents.pointerExitHandler);
            foreach (GameObject entered in newChain.Where(o => !oldChain.Contains(o)))
                ExecuteEvents.Execute(entered, pointer, ExecuteEvents.pointerEnterHandler);
            hovered = go;
            return null;
        }

        static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        #endregion
    }
}
