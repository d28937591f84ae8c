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
                LocalS3.LocalS3Server s3 = new LocalS3.LocalS3Server(Path.Combine(Application.persistentDataPath, "S3"), 0);
                s3.Start();
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
            }
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);

            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double waitUntil = 0;
            long frames = 0;
            while (!StandIn.QuitRequested)
            {
                string command;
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
            string[] parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return 0;
            }
            try
            {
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
                    case "key":
                        StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
                        break;
                    case "wait":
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
                output.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            output.Flush();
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
            return null;
        }

        /// <summary>Calls the public method on the active component of that type, as a button wired to it would.</summary>
        private static void Click(string target, string argument)
        {
            string[] names = target.Split('.');
            Component component = Find(names[0]);
            MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .First(m => m.Name == names[1] && m.GetParameters().Length == (argument == null ? 0 : 1));
            object[] parameters = argument == null ? new object[0]
                : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
            method.Invoke(component, parameters);
        }

        /// <summary>Puts the text into the input field that the component's serialized field holds, firing its events.</summary>
        private static void Type(string target, string text)
        {
            string[] names = target.Split('.');
            Component component = Find(names[0]);
            FieldInfo field = component.GetType().GetField(names[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object input = field.GetValue(component);
            if (input is UnityEngine.UI.InputField inputField)
            {
                inputField.text = text;
                inputField.onEndEdit.Invoke(text);
            }
            else
            {
                TMPro.TMP_InputField tmpInputField = (TMPro.TMP_InputField)input;
                tmpInputField.text = text;
                tmpInputField.onEndEdit.Invoke(text);
            }
        }

        private static Component Find(string typeName)
        {
            foreach (GameObject root in StandIn.RootObjects)
            {
                foreach (Component component in root.GetComponentsInChildren<Component>())
                {
                    if (component.GetType().Name == typeName && component.gameObject.activeInHierarchy)
                    {
                        return component;
                    }
                }
            }
            throw new ArgumentException("no active " + typeName);
        }

        private static object Convert(string value, System.Type type)
        {
            return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
