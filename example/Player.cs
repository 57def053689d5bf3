using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part: loads the scenes, turns a player's commands into input and game time, and
    /// prints the screen, standing in for a renderer.
    /// </summary>
    public class Player
    {
        public const float FrameSeconds = 1f / 60f;

        public Player()
        {
            GameScenes.Register();
            SceneManager.LoadScene("MainMenu");
            Wait(0.1f);
        }

        public bool Quit { get; private set; }

        /// <summary>Carries out one command; false when it is not understood.</summary>
        public bool Do(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts.FirstOrDefault())
            {
                case "click":
                    Click(argument);
                    break;
                case "swipe" when argument == "left" || argument == "right":
                    Swipe(argument == "left");
                    break;
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    Wait(seconds);
                    return true;
                case "quit":
                    PlayerLoop.SendToAll("OnApplicationFocus", false);
                    PlayerLoop.SendToAll("OnApplicationQuit");
                    Quit = true;
                    return true;
                default:
                    return false;
            }
            PlayerLoop.Step(FrameSeconds);
            return true;
        }

        public void Wait(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += FrameSeconds) PlayerLoop.Step(FrameSeconds);
        }

        /// <summary>The first visible object of that name or path: its interactable button, else its tap handler. A handler's exception is logged, as the event system does.</summary>
        public void Click(string name)
        {
            var target = Visible().FirstOrDefault(o => o.name == name || Path(o) == name || Path(o).EndsWith("/" + name));
            if (target == null)
            {
                Console.WriteLine($"(nothing called {name} to click)");
                return;
            }
            var button = target.GetComponent<Button>();
            try
            {
                if (button != null && Interactable(button)) button.onClick.Invoke();
                else if (button == null) target.GetComponent<IPointerClickHandler>()?.OnPointerClick(new PointerEventData(null));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>A drag across the whole swipe area, right to left for "left".</summary>
        public void Swipe(bool left)
        {
            var area = Visible().Select(o => o.GetComponent<Swipe>()).FirstOrDefault(s => s != null);
            if (area == null) return;
            float half = ((RectTransform)area.transform).rect.width / 2f;
            area.OnBeginDrag(new PointerEventData(null) { position = new Vector2(left ? half : -half, 0f) });
            area.OnEndDrag(new PointerEventData(null) { position = new Vector2(left ? -half : half, 0f) });
        }

        public string Screen()
        {
            var screen = new StringBuilder($"--- screen at {Time.time:0.00}s ---\n");
            foreach (var o in Visible())
            {
                var path = Path(o);
                var scale = Scale(o.transform);
                var scaled = Math.Abs(scale - 1f) > 0.01f ? $" (x{scale:0.00})" : "";
                var text = o.GetComponent<TMP_Text>();
                bool isLabel = o.transform.parent?.GetComponent<Button>() != null && o.transform.parent.GetChild(0) == o.transform;
                if (text != null && !isLabel && text.enabled && text.color.a > 0.01f && text.text.Length > 0) screen.AppendLine($"{path}: {text.text.Replace('\n', ' ')}{scaled}");
                var button = o.GetComponent<Button>();
                if (button != null) screen.AppendLine($"[{path}] \"{button.transform.GetChild(0).GetComponent<TMP_Text>()?.text}\"{(Interactable(button) ? "" : " (disabled)")}{scaled}");
                var image = o.GetComponent<Image>();
                if (image != null && image.enabled)
                {
                    if (image.sprite != null) screen.AppendLine($"{path} <{image.sprite.name}>");
                    if (image.fillAmount < 1f) screen.AppendLine($"{path}: {image.fillAmount:0%} full");
                    if (image.color.a > 0f && image.color.a < 1f) screen.AppendLine($"{path}: fading {image.color.a:0%}");
                }
                if (o.GetComponent<StarManager>() != null)
                    screen.AppendLine($"{path}: {o.transform.GetComponentsInChildren<Image>().Count(h => h.name == "Half" && h.enabled) / 2f} stars");
                if (o.GetComponent<IPointerClickHandler>() != null && image != null && image.raycastTarget) screen.AppendLine($"(tap) {path}");
                var sound = o.GetComponent<AudioSource>();
                if (sound != null && sound.enabled && sound.isPlaying && sound.volume > 0.005f) screen.AppendLine($"(sound) {sound.clip?.name} at volume {sound.volume:0.00}");
            }
            return screen.ToString();
        }

        /// <summary>Active objects that no disabled canvas or transparent canvas group hides, in hierarchy order.</summary>
        public static IEnumerable<GameObject> Visible()
        {
            var found = new List<GameObject>();
            foreach (var root in PlayerLoop.RootObjects) Collect(root.transform, found);
            return found;
        }

        private static void Collect(Transform t, List<GameObject> found)
        {
            var canvas = t.GetComponent<Canvas>();
            var group = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeSelf || canvas != null && !canvas.enabled || group != null && group.alpha <= 0.01f) return;
            found.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), found);
        }

        private static bool Interactable(Button button)
        {
            if (!button.interactable) return false;
            for (var t = button.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g != null && !g.interactable) return false;
            return true;
        }

        private static float Scale(Transform t)
        {
            float scale = 1f;
            for (; t != null; t = t.parent) scale *= t.localScale.x;
            return scale;
        }

        /// <summary>The names from the root; a later sibling of the same name gets #2, #3 and so on.</summary>
        public static string Path(GameObject o)
        {
            var parent = o.transform.parent;
            if (parent == null) return o.name;
            int same = 1;
            for (int i = 0; parent.GetChild(i) != o.transform; i++)
                if (parent.GetChild(i).name == o.name) same++;
            return Path(parent.gameObject) + "/" + o.name + (same > 1 ? "#" + same : "");
        }
    }
}
