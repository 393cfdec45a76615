// The start (`dotnet run --project play`): does the Unity player's part for the game's scripts.
// It loads scene 0 (PreLoad, which loads scene 1), then reads commands from standard input, one a
// line, until it ends (the README's table of commands):
//   frames N                  runs N frames
//   click Class.Method [args] calls that public method on the first active object carrying a Class
//                             (Class[n].Method: the n-th such object, from 1, e.g. HeroBar[3])
//   mouse X Y, down [B], up [B], key NAME   input for the next frame
//   type Class.field Method TEXT   sets the InputField text of the object in that field to TEXT, then
//                             calls Class.Method, as the field's edit event does in the real scene
//   texts                     prints every shown Text as "name: text", between "== texts" and "--"
// A command that fails prints "error: ..." and the host goes on.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using StandIn;
using UnityEngine;

static class Program
{
    static int Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);

        Player.SetScene(0, Scenes.BuildScene0);
        Player.SetScene(1, Scenes.BuildScene1);
        Player.LoadScene(0);

        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line.Trim());
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message.Replace("\n", " "));
                Console.Error.WriteLine(e);
            }
        }
        Console.Out.Flush();
        return 0;
    }

    static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "frames":
                int count = int.Parse(words[1]);
                for (int i = 0; i < count && !Player.QuitRequested; i++) Player.RunFrame();
                break;
            case "click":
                if (words.Length < 2) throw new ArgumentException("click needs Class.Method");
                Click(words[1], words.Skip(2).ToArray());
                break;
            case "mouse":
                Player.MoveMouse(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "down":
                Player.PressMouse(words.Length > 1 ? int.Parse(words[1]) : 0);
                break;
            case "up":
                Player.ReleaseMouse(words.Length > 1 ? int.Parse(words[1]) : 0);
                break;
            case "key":
                if (!Enum.TryParse(words[1], out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key))
                    throw new ArgumentException("unknown key " + words[1]);
                Player.ReleaseKey(key);
                break;
            case "texts":
                Player.PrintTexts(Console.Out);
                break;
            case "type":
                int dot = words[1].LastIndexOf('.');
                Component script = Scenes.FindComponent(words[1].Substring(0, dot), 1);
                var field = (GameObject)script.GetType().GetField(words[1].Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script);
                field.GetComponent<UnityEngine.UI.InputField>().text = string.Join(" ", words.Skip(3));
                Click(words[1].Substring(0, dot) + "." + words[2], new string[0]);
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    // A button press: the public method on the scene's object carrying that script.
    static void Click(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        if (dot <= 0) throw new ArgumentException("click needs Class.Method");
        string className = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        int index = 1;
        int bracket = className.IndexOf('[');
        if (bracket > 0 && className.EndsWith("]"))
        {
            index = int.Parse(className.Substring(bracket + 1, className.Length - bracket - 2));
            className = className.Substring(0, bracket);
        }

        Component component = Scenes.FindComponent(className, index);
        if (component == null) throw new ArgumentException("no active object carries " + className + (index > 1 ? "[" + index + "]" : ""));

        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null) throw new ArgumentException(className + " has no public method " + methodName + " with " + args.Length + " argument(s)");

        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], parameters[i].ParameterType);
        method.Invoke(component, values);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type.IsEnum) return Enum.Parse(type, text);
        throw new ArgumentException("cannot pass an argument of type " + type.Name);
    }
}
