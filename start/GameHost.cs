// Start program: does the engine's part. Boots the Unity and Naninovel stand-ins, registers the
// scenes, builds the UIs, shows the title, and turns typed lines into input and frames.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Naninovel;
using Naninovel.UI;
using Peldavo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    public class GameHost
    {
        public const float FrameTime = 1f / 30f;

        public GameHost(string resourcesRoot, string scriptsRoot, string playerPrefsPath, bool developmentConsole = false)
        {
            UnityHost.ResourcesRoot = resourcesRoot;
            UnityHost.PlayerPrefsPath = playerPrefsPath;
            HostSettings.ScriptsRoot = scriptsRoot;
            HostSettings.EnableDevelopmentConsole = developmentConsole;
        }

        public void Boot()
        {
            UnityHost.RegisterScene("MainScene", Scenes.MainScene);
            UnityHost.RegisterScene("TripScene", Scenes.TripScene);
            UnityHost.Boot(typeof(TripSingleton).Assembly);
            Engine.InitializeAsync().Forget();
            UnityHost.Create(Uis.Create);
            Uis.Register();
            SceneManager.LoadScene("MainScene");
            Wait(1f);
            Engine.GetService<IUIManager>().GetUI<ITitleUI>().Show();
            Wait(0.1f);
        }

        public void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameTime)
            {
                UnityHost.Frame(FrameTime);
            }
        }

        // Runs one typed line; false once the game has quit.
        public bool Execute(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "up": UnityHost.PressKey(KeyCode.UpArrow); break;
                case "down": UnityHost.PressKey(KeyCode.DownArrow); break;
                case "left": UnityHost.PressKey(KeyCode.LeftArrow); break;
                case "right": UnityHost.PressKey(KeyCode.RightArrow); break;
                case "key": UnityHost.PressKey(Enum.Parse<KeyCode>(arg, true)); break;
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "hover": Hover(arg); break;
                case "locale": ((LocalizationManager)Engine.GetService<ILocalizationManager>()).SelectLocaleAsync(arg).Forget(); break;
                case "enter": Enter(words[1], words.Length > 2 ? words[2] : ""); break;
                case "select": Select(words[1], words.Length > 2 ? words[2] : ""); break;
                case "show": Show(arg); break;
                case "quit":
                    UnityHost.Quit();
                    return false;
                default:
                    if (line.TrimStart().StartsWith("@"))
                    {
                        new ScriptPlaylist(Script.FromScriptText("console", line.Trim())).ExecuteAsync().Forget();
                    }
                    else
                    {
                        Debug.Log("Unknown line: " + line);
                    }
                    break;
            }
            Wait(0.1f);
            return true;
        }

        // An active object by name (NAME#N: the Nth active one), else a button whose label text is that name.
        static GameObject Find(string name)
        {
            var hash = name.LastIndexOf('#');
            var go = hash > 0 && int.TryParse(name.Substring(hash + 1), out var n)
                ? UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                    .Where(g => g.name == name.Substring(0, hash)).ElementAtOrDefault(n - 1)
                : GameObject.Find(name);
            if (go == null)
            {
                var label = UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == name);
                go = label?.GetComponentInParent<Button>()?.gameObject;
            }
            if (go == null) Debug.Log("No object " + name);
            return go;
        }

        // Null, logged, while no camera shows the map (a menu hides it): the mouse reaches nothing.
        static Vector3? ScreenPoint(GameObject go)
        {
            if (Camera.main == null) Debug.Log("No main camera: the mouse reaches nothing");
            return Camera.main?.WorldToScreenPoint(go.transform.position);
        }

        static void Click(string name)
        {
            var go = Find(name);
            if (go == null) return;
            if (go.GetComponent<Collider2D>() != null && go.GetComponent<Button>() == null)
            {
                if (ScreenPoint(go) is Vector3 point) UnityHost.ClickMouse(point);
            }
            else if (!UnityHost.ClickUI(go))
            {
                Debug.Log("Not clickable: " + name);
            }
        }

        static void Hover(string name)
        {
            var go = Find(name);
            if (go != null && ScreenPoint(go) is Vector3 point) UnityHost.MoveMouse(point);
        }

        static void Enter(string field, string text)
        {
            var input = Find(field)?.GetComponent<InputField>();
            if (input != null) input.text = text + "\n";
        }

        // Picks a dropdown's option by its text, as a player opens the list and clicks the option.
        static void Select(string field, string option)
        {
            var dropdown = Find(field)?.GetComponent<Dropdown>();
            var index = dropdown?.options.FindIndex(o => o.text == option) ?? -1;
            if (index < 0) Debug.Log("No option " + option);
            else dropdown.value = index;
        }

        // Prints what a player would see of an object.
        static void Show(string name)
        {
            var go = Find(name);
            if (go == null) return;
            var sprite = go.GetComponent<SpriteRenderer>();
            var image = go.GetComponent<Image>();
            var raw = go.GetComponentInChildren<RawImage>();
            var text = go.GetComponentInChildren<Text>()?.text ?? go.GetComponentInChildren<TMPro.TMP_Text>()?.text;
            var ui = go.GetComponent<CustomUI>();
            var bar = go.GetComponent<ProgressBarPro>();
            var scroll = go.GetComponent<ScrollRect>();
            Console.WriteLine($"[show] {name} active={go.activeInHierarchy} pos={go.transform.position}"
                + (sprite != null ? $" sprite={sprite.sprite?.name} shown={sprite.enabled} alpha={sprite.material.color.a:0.##} tint={sprite.color.r:0.##}" : "")
                + (image != null ? $" image={image.sprite?.name}" : "")
                + (raw != null ? $" texture={raw.texture?.name}" : "")
                + (ui != null ? $" visible={ui.Visible}" : "")
                + (ui is ISaveLoadUI saveLoad ? $" mode={saveLoad.PresentationMode}" : "")
                + (bar != null ? $" value={bar.Value:0.##}" : "")
                + (scroll != null ? $" scroll={scroll.verticalNormalizedPosition:0.##}" : "")
                + (text != null ? $" text=\"{text}\"" : ""));
        }
    }
}
