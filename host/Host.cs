// Does Unity's part for the game's scripts: the scenes' root objects (there are no scene files),
// the frame loop, the user's clicks and typing, and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    // The root object of each scene after the logo scene, by the Scene table's sceneName.
    private static readonly Dictionary<string, Type> s_sceneMasters = new Dictionary<string, Type>
    {
        { "Game", typeof(GameSceneMaster) },
        { "ChangeData", typeof(ChangeDataSceneMaster) },
        { "RefreshGame", typeof(RefreshGameScene) },
    };

    public static void Start()
    {
        PlayerLoop.SceneLoader = loadScene;
        PlayerLoop.BuildScene(() =>
        {
            buildUIRoot();
            Placeholder.CreateSceneObject<UIIndicator>("UIIndicator");
            Placeholder.CreateSceneObject<DeeplinkReceiver>("DeeplinkReceiver");
            Placeholder.CreateSceneObject<UnityDeeplinks>("UnityDeeplinks");
            Placeholder.CreateSceneObject<ApplicationMain>("ApplicationMain");
        });
    }

    private static void loadScene(string sceneName)
    {
        GameObject root = buildUIRoot();
        if (sceneName == "Game")
        {
            // The ranking screen is hidden in the scene until UIManager.Open shows it.
            Placeholder.CreateSceneObject("UIRanking", root.transform).SetActive(false);
        }
        Type master;
        if (s_sceneMasters.TryGetValue(sceneName, out master))
        {
            Placeholder.CreateSceneObject("SceneMaster").AddComponent(master);
        }
    }

    private static GameObject buildUIRoot()
    {
        Placeholder.CreateSceneObject<Camera>("Main Camera");
        GameObject root = Placeholder.CreateSceneObject("UI Root");
        root.AddComponent<CanvasAutoSetResolution>();
        Placeholder.CreateSceneObject("PopupCanvas", root.transform);
        Placeholder.CreateSceneObject<TooltipTextComponent>("TooltipTextComponent", root.transform);
        Placeholder.CreateSceneObject("UIEffectParent", root.transform);
        return root;
    }

    // Runs one command: frames N | seconds S | click Type[#N].Method [arg] | type Type[#N] text | screen.
    // Returns false on quit.
    public static bool Execute(string line, Action<string> output)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "frames": PlayerLoop.RunFrames(int.Parse(rest)); break;
            case "seconds": PlayerLoop.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "click": output(Click(rest)); break;
            case "type": output(Type(rest)); break;
            case "screen": output(Screen()); break;
            case "quit": PlayerLoop.SendApplicationQuit(); return false;
            default: output("unknown command: " + words[0]); break;
        }
        return !Application.QuitRequested;
    }

    // A button press: calls the handler on the active component of that type, as the scene's button would.
    public static string Click(string target)
    {
        string[] parts = target.Split(new[] { ' ' }, 2);
        int dot = parts[0].LastIndexOf('.');
        Component component = Find(parts[0].Substring(0, dot));
        if (component == null) return "no active " + parts[0].Substring(0, dot);
        string name = parts[0].Substring(dot + 1);
        MethodInfo method = null;
        for (Type t = component.GetType(); t != null && method == null; t = t.BaseType)
        {
            method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
        }
        if (method == null) return "no method " + parts[0];
        object[] args = parts.Length > 1 ? new[] { convert(parts[1], method.GetParameters()[0].ParameterType) } : null;
        object result;
        try
        {
            result = method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            // As Unity's event system does: the exception is logged and the game goes on.
            Debug.LogException(e.InnerException);
            return "exception in " + parts[0];
        }
        if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)component).StartCoroutine(routine);
        return "clicked " + parts[0];
    }

    // Typing: the text goes into the first active input field under the component of that type.
    public static string Type(string target)
    {
        string[] parts = target.Split(new[] { ' ' }, 2);
        Component component = Find(parts[0]);
        InputField field = component == null ? null : component.GetComponentsInChildren<InputField>(false).FirstOrDefault();
        if (field == null) return "no input field in " + parts[0];
        field.text = parts.Length > 1 ? parts[1] : string.Empty;
        return "typed into " + parts[0];
    }

    // What is visible: each active, non-empty text by its path, then the open popups and their texts.
    public static string Screen()
    {
        var lines = new List<KeyValuePair<bool, string>>();
        foreach (Graphic graphic in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            string text = graphic is Text ? ((Text)graphic).text : graphic is TMPro.TextMeshProUGUI ? ((TMPro.TextMeshProUGUI)graphic).text : null;
            if (string.IsNullOrEmpty(text) || !graphic.gameObject.activeInHierarchy) continue;
            string path = pathOf(graphic.transform);
            lines.Add(new KeyValuePair<bool, string>(path.Contains("/PopupCanvas/"), path + ": " + text.Replace("\n", "\\n")));
        }
        foreach (UIPopupBase popup in UnityEngine.Object.FindObjectsOfType<UIPopupBase>())
        {
            lines.Add(new KeyValuePair<bool, string>(true, "popup " + popup.GetType().Name));
        }
        var sb = new StringBuilder();
        foreach (var l in lines.Where(l => !l.Key).Concat(lines.Where(l => l.Key))) sb.AppendLine(l.Value);
        return sb.ToString().TrimEnd();
    }

    // The active component of that type (the one opened last), or with "Type#N" the Nth from 0 in list order; or null.
    public static Component Find(string typeName)
    {
        string[] parts = typeName.Split('#');
        var found = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == parts[0] && c.gameObject.activeInHierarchy);
        return parts.Length > 1 ? found.ElementAtOrDefault(int.Parse(parts[1])) : found.LastOrDefault();
    }

    private static object convert(string value, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, value);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    private static string pathOf(Transform t)
    {
        return t.parent == null ? t.name : pathOf(t.parent) + "/" + t.name;
    }
}
