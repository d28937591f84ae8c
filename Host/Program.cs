/*
 * Runs the game headless. Unless an S3 endpoint is configured, it starts one locally. It then
 * registers and loads scene 0 and runs a frame loop paced by StandIn.FrameSeconds, while a
 * background thread queues the lines of standard input. Run carries out each line as one command
 * between frames; a wait returns a delay during which frames keep running but no further command
 * is taken. The commands reach their targets by reflection over the active objects under
 * StandIn.RootObjects, in the order that show prints them. The loop ends on a quit request, or
 * once input has closed and any pending wait has passed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does Unity's part: loads scene 0 (the command line is the launch data, read by BaseNativeCall), runs about
    /// 30 frames a second until Application.Quit or the end of the input, and is the screen and the user's hands:
    /// one command a line on standard input (show, click, type, key, wait, quit).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The S3 bucket can't be had here: its local replacement, unless a setting points the client elsewhere.
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") == null)
            {
                // The server keeps its data under persistentDataPath/S3; publishing its Endpoint
                // in the variable is what points S3 clients created later at it.
                LocalS3.LocalS3Server s3 = new LocalS3.LocalS3Server(Path.Combine(Application.persistentDataPath, "S3"), 0);
                s3.Start();
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
            }
            // Register must come before LoadScene, because it fills StandIn.BuildScenes, whose
            // entry 0 builds the scene loaded here.
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);

            // Reading the console blocks, so a background thread reads it and hands each line over
            // through this queue, leaving the frame loop free to keep running.
            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                // Marking the queue complete at end of input lets the loop tell a finished input
                // from one that is merely empty for now.
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double waitUntil = 0;
            long frames = 0;
            while (!StandIn.QuitRequested)
            {
                string command;
                // At most one command is taken per frame, and only after the previous command's
                // wait has passed.
                if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out command))
                {
                    waitUntil = clock.Elapsed.TotalSeconds + Run(command, Console.Out);
                }
                else if (commands.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    break;
                }
                StandIn.RunFrame();
                frames++;
                // The sleep is measured against total elapsed time, not per frame, so a slow frame
                // is made up by shorter sleeps later. For example, with FrameSeconds 0.04, frame
                // 10 aims at 400 ms; at 380 ms elapsed it sleeps 20 ms, and at 410 ms it does not
                // sleep.
                int sleep = (int)(frames * StandIn.FrameSeconds * 1000 - clock.ElapsedMilliseconds);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
            }
            StandIn.RunFrame();
            Environment.Exit(0);
        }

        /// <summary>Carries out one command; answers the seconds to let the frames run before the next one.</summary>
        public static double Run(string command, TextWriter output)
        {
            // Splitting into at most three parts keeps spaces inside the last argument, so "type
            // Panel.input hello world" passes "hello world" as the text.
            string[] parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing and sets no wait.
            if (parts.Length == 0)
            {
                return 0;
            }
            try
            {
                // A command with too few arguments throws IndexOutOfRangeException, which is
                // reported below like any other error.
                switch (parts[0])
                {
                    case "show":
                        output.Write(Show());
                        break;
                    case "click":
                        Click(parts[1], parts.Length > 2 ? parts[2] : null);
                        break;
                    case "type":
                        Type(parts[1], parts.Length > 2 ? parts[2] : "");
                        break;
                    case "tick":
                        Tick(parts[1]);
                        break;
                    case "scroll":
                        Scroll(parts[1], (Vector2)Convert(parts[2], typeof(Vector2)));
                        break;
                    case "key":
                        StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
                        break;
                    case "wait":
                        // The invariant culture makes "0.5" half a second whatever the machine's
                        // locale. This return also skips the flush below, since wait writes
                        // nothing.
                        return double.Parse(parts[1], CultureInfo.InvariantCulture);
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        output.WriteLine("unknown command: " + parts[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Reflection wraps an exception thrown by an invoked method in
                // TargetInvocationException, so the inner message is reported when there is one.
                output.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            output.Flush();
            // Zero seconds lets the next command run on the next frame.
            return 0;
        }

        /// <summary>The active objects of the scene and its popups as an indented tree, with the texts they show.</summary>
        public static string Show()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in StandIn.RootObjects)
            {
                Show(root.transform, 0, screen);
            }
            return screen.ToString();
        }

        private static void Show(Transform node, int depth, StringBuilder screen)
        {
            // An inactive object hides its whole subtree, which matches Nodes, where
            // activeInHierarchy drops the children of an inactive parent too.
            if (!node.gameObject.activeSelf)
            {
                return;
            }
            screen.Append(new string(' ', depth * 2)).Append(node.name);
            foreach (Component component in node.GetComponents<Component>())
            {
                string text = TextOf(component);
                if (text != null)
                {
                    // For example, a line reads: Title [Text: "Hello"].
                    screen.Append(" [").Append(component.GetType().Name).Append(": \"").Append(text).Append("\"]");
                }
            }
            screen.AppendLine();
            for (int i = 0; i < node.childCount; i++)
            {
                Show(node.GetChild(i), depth + 1, screen);
            }
        }

        private static string TextOf(Component component)
        {
            if (component is UnityEngine.UI.InputField inputField) return inputField.text;
            if (component is TMPro.TMP_InputField tmpInputField) return tmpInputField.text;
            if (component is UnityEngine.UI.Text text) return text.text;
            if (component is TMPro.TMP_Text tmpText) return tmpText.text;
            // An Image shows as its sprite's name; one without a sprite, or with an unnamed
            // sprite, adds nothing to the line.
            if (component is UnityEngine.UI.Image image && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name)) return image.sprite.name;
            return null;
        }

        /// <summary>Calls the public method on the named component or object, as a button wired to it would.</summary>
        private static void Click(string target, string argument)
        {
            // The target splits at its last dot: "Canvas/OK.OnClick" gives the object path
            // "Canvas/OK" and the method "OnClick". Without a dot, dot is -1 and Substring(0, -1)
            // throws.
            int dot = target.LastIndexOf('.');
            string name = target.Substring(dot + 1);
            int given = argument == null ? 0 : 1;
            // A method fits when its name matches, it takes at least the given number of
            // arguments, and every parameter beyond them is optional, so "click X.Open" can call
            // Open(bool animate = true).
            Func<MethodInfo, bool> fits = m => m.Name == name && m.GetParameters().Length >= given
                && m.GetParameters().Skip(given).All(p => p.IsOptional);
            Component component = Find(target.Substring(0, dot), c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Any(fits));
            Exception failed = null;
            // Each fitting overload is tried in turn. One whose first parameter the argument can't
            // be converted to is skipped, and if none takes it, the last conversion error is
            // thrown. With no argument, the first fitting overload is called.
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(fits))
            {
                // Optional parameters get their declared defaults, and slot 0 is overwritten when
                // an argument is given.
                object[] values = method.GetParameters().Select(p => p.DefaultValue).ToArray();
                try
                {
                    if (given == 1) values[0] = Convert(argument, method.GetParameters()[0].ParameterType);
                }
                catch (Exception e)
                {
                    failed = e;
                    continue;
                }
                // Only conversion errors are caught above, so an exception from the invoked method
                // itself ends the call without trying another overload.
                method.Invoke(component, values);
                return;
            }
            throw failed ?? new MissingMethodException(component.GetType().Name, name);
        }

        /// <summary>Puts the text into the input field that the component's serialized field holds (or that holds the field's
        /// Text), firing its events.</summary>
        private static void Type(string target, string text)
        {
            int dot = target.LastIndexOf('.');
            string name = target.Substring(dot + 1);
            // "LoginView.userName" finds the active component named LoginView, or the object at
            // that path, that has a field userName.
            Component component = Find(target.Substring(0, dot), c => FieldOf(c, name) != null);
            object input = FieldOf(component, name).GetValue(component);
            // A field holding a legacy Text is resolved to the active InputField whose
            // textComponent is that same Text.
            if (input is UnityEngine.UI.Text label)
            {
                input = Nodes().SelectMany(n => n.GetComponents<UnityEngine.UI.InputField>()).FirstOrDefault(f => f.textComponent == label)
                    ?? throw new ArgumentException("no input field holds " + name);
            }
            if (input is UnityEngine.UI.InputField inputField)
            {
                inputField.text = text;
                // onEndEdit is invoked by hand after setting text, so listeners that react only at
                // the end of an edit see the value as they would after typing.
                inputField.onEndEdit.Invoke(text);
            }
            else
            {
                // Any other field type fails this cast with InvalidCastException.
                TMPro.TMP_InputField tmpInputField = (TMPro.TMP_InputField)input;
                tmpInputField.text = text;
                tmpInputField.onEndEdit.Invoke(text);
            }
        }

        /// <summary>Taps the toggle of the named object (or the first in it), as a user does.</summary>
        private static void Tick(string target)
        {
            // The first Toggle on or under the object that Find returns is used. OnPointerClick
            // flips it as a tap would, with pointer data tied to EventSystem.current, which Scenes
            // places under scene 0.
            UnityEngine.UI.Toggle toggle = Find(target, c => c.GetComponentInChildren<UnityEngine.UI.Toggle>() != null).GetComponentInChildren<UnityEngine.UI.Toggle>();
            toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        }

        /// <summary>Drags the content of the named object's scroll view (or the first in it) by the offset, as a user does.</summary>
        private static void Scroll(string target, Vector2 offset)
        {
            UnityEngine.UI.ScrollRect scrollRect = Find(target, c => c.GetComponentInChildren<UnityEngine.UI.ScrollRect>() != null).GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            // The content moves directly, without going through the ScrollRect's drag handling:
            // "scroll List 0,-200" shifts it by (0, -200).
            scrollRect.content.localPosition += (Vector3)offset;
        }

        private static FieldInfo FieldOf(Component component, string name)
        {
            // Non-public fields count, so private serialized fields can be named. Like any
            // GetField lookup, it finds private fields declared on the component's own type but
            // not those of its base classes.
            return component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>The active objects in show's order.</summary>
        private static IEnumerable<Transform> Nodes()
        {
            // GetComponentsInChildren returns each root and then its descendants depth first,
            // which is the order Show prints.
            return StandIn.RootObjects.SelectMany(root => root.GetComponentsInChildren<Transform>()).Where(n => n.gameObject.activeInHierarchy);
        }

        /// <summary>The component that the target names: a component type, or an object by its name or the end of its path
        /// ("a/b/c") with the component that fits; "[i]" picks the i-th (from 0) in show's order where they repeat.</summary>
        private static Component Find(string target, Func<Component, bool> fits)
        {
            // A "[i]" suffix is cut off: "Canvas/Row[2]" gives index 2 and target "Canvas/Row".
            // Text between the brackets that isn't a number makes int.Parse throw.
            int index = 0;
            if (target.EndsWith("]"))
            {
                int bracket = target.LastIndexOf('[');
                index = int.Parse(target.Substring(bracket + 1, target.Length - bracket - 2));
                target = target.Substring(0, bracket);
            }
            List<Component> found = new List<Component>();
            foreach (Transform node in Nodes())
            {
                Component[] components = node.GetComponents<Component>();
                // A component whose type name equals the target matches on its own, whatever its
                // path and whether or not it fits.
                Component byType = components.FirstOrDefault(c => c.GetType().Name == target);
                string path = node.name;
                // The path is built up to the root, for example "Canvas/Panel/OK".
                for (Transform parent = node.parent; parent != null; parent = parent.parent)
                {
                    path = parent.name + "/" + path;
                }
                // A path match needs whole names: "OK" matches "Canvas/Panel/OK" but not
                // "Canvas/NotOK". The object then gives its first fitting component, and an object
                // with none adds nothing.
                if (byType == null && (path == target || path.EndsWith("/" + target)))
                {
                    byType = components.FirstOrDefault(fits);
                }
                if (byType != null)
                {
                    found.Add(byType);
                }
            }
            if (index >= found.Count)
            {
                throw new ArgumentException("no active " + target + (index > 0 ? "[" + index + "]" : ""));
            }
            return found[index];
        }

        private static object Convert(string value, System.Type type)
        {
            if (type == typeof(Vector2))
            {
                // "1.5,-2" becomes (1.5, -2); fewer than two numbers throws.
                float[] xy = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                return new Vector2(xy[0], xy[1]);
            }
            // Classes other than string and object are read as JSON.
            if (type.IsClass && type != typeof(string) && type != typeof(object))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject(value, type);
            }
            // Enums parse without regard to case. An object parameter gets the raw string, since
            // ChangeType to object returns the value unchanged.
            return type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
