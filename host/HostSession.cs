/*
 * Runs the chat app without a player, driven by text commands. The constructor resets the engine
 * loop and each Firebase and Facebook service, applies the simulation and offline switches and
 * runs beforeStart. It then creates the ChatStart object inside an engine frame and lets half a
 * second of frames run. Execute splits each command into a word and an argument: wait and screen
 * are handled directly, and any other word goes to Act inside one engine frame, followed by the
 * same settle time. Tap, Type and Submit find live scene objects by type name through FindTargets
 * and call their handlers or input-field events by reflection, with Convert turning the text
 * argument into the parameter's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using chat.entity;
using chat.manager;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Messaging;
using Firebase.Storage;
using TMPro;
using UnityEngine;

namespace chat.host
{
    /// <summary>
    /// One run of the app: a fresh engine and fresh service stand-ins, the main scene (ChatStart),
    /// and the user's commands. Each command is followed by half a second of frames.
    /// </summary>
    public class HostSession
    {
        /// <summary>
        /// Frames run after startup and after each acted command, so work that the command started
        /// can progress before the output is returned.
        /// </summary>
        private const float settleSeconds = 0.5f;
        // "push /topics/NAME title|body" sends the push to a topic instead of to this device.
        private const string topicPrefix = "/topics/";

        /// <summary>
        /// beforeStart sets up the device (its location service, say) before the scene loads.
        /// </summary>
        public HostSession(bool simulation = false, bool offline = false, Action beforeStart = null)
        {
            // Each shared static service is reset before the scene loads, so a second session in
            // the same process does not start with data left by an earlier one.
            EngineLoop.Reset();
            FirebaseDatabase.Reset();
            FirebaseAuth.Reset();
            FirebaseStorage.Reset();
            FirebaseMessaging.Reset();
            FB.Reset();
            // This is set before the scene is built, so the value is already in place when startup
            // code reads it.
            ChatBuild.enableSimulation = simulation;
            if (offline)
            {
                // Reachability is set before ChatStart runs, so StartApp sees the device offline
                // and shows the no-connection panel instead of initialising the managers.
                Application.SetInternetReachability(NetworkReachability.NotReachable);
            }
            beforeStart?.Invoke();
            // The main object is created inside EngineLoop.Run, and the following half second of
            // frames lets ChatStart.Start and manager startup proceed.
            EngineLoop.Run(() => new GameObject("Main").AddComponent<ChatStart>());
            EngineLoop.RunSeconds(settleSeconds);
        }

        /// <summary>
        /// Runs one command and returns what it prints (the screen dump for "screen").
        /// </summary>
        public string Execute(string line)
        {
            // Only the first space splits, so "type Panel.field hello world" gives the word "type"
            // and the argument "Panel.field hello world". An empty line gives the word "", which
            // reaches Act's unknown-command branch.
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            if (parts[0].Equals("wait"))
            {
                // wait runs frames without acting. The number is parsed with invariant culture, so
                // "1.5" means one and a half seconds on any locale; a missing argument makes
                // float.Parse throw.
                EngineLoop.RunSeconds(ParseFloat(arg));
                return string.Empty;
            }
            if (parts[0].Equals("screen"))
            {
                // screen runs no extra frames, so it reports the state left by the previous
                // command.
                return EngineLoop.DumpScreen();
            }
            string output = string.Empty;
            // The result of Act is carried out of the frame through the captured variable output.
            EngineLoop.Run(() => output = Act(parts[0], arg));
            EngineLoop.RunSeconds(settleSeconds);
            return output;
        }

        /// <summary>
        /// Dispatches one command word. Only verify and unknown words produce text; every other
        /// command returns an empty string, so Execute prints nothing for it.
        /// </summary>
        private string Act(string command, string arg)
        {
            string output = string.Empty;
            switch (command)
            {
                case "tap":
                    Tap(arg);
                    break;
                case "type":
                    Type(arg);
                    break;
                case "submit":
                    Submit(arg);
                    break;
                case "gps":
                    // "gps fail" makes the location service report failure. Otherwise the argument
                    // is latitude and longitude separated by spaces, commas or both, so "48.85,
                    // 2.35" gives 48.85 and 2.35.
                    if (arg.Equals("fail"))
                    {
                        Input.location.SetFailed();
                        break;
                    }
                    string[] latLon = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    Input.location.SetFix(ParseDouble(latLon[0]), ParseDouble(latLon[1]));
                    break;
                // Any argument other than "cancel" clears the flag, so the next login goes ahead.
                case "facebook":
                    // The user will cancel the login dialog that the next Facebook sign-in opens.
                    FB.CancelNextLogin = arg.Equals("cancel");
                    break;
                case "zoom":
                    // This goes through Zoom rather than SetZoom, so the zoom is ignored while
                    // isCameraMovable is false.
                    ChatManagers.Instance.cameraAndMapManager.chatCamera.Zoom(ParseFloat(arg));
                    break;
                case "back":
                    Input.SimulateBackKey();
                    break;
                case "swipe":
                    bool left = arg.Equals("left");
                    // A left swipe runs from x 1200 to 200, and a right swipe from 200 to 1200.
                    Input.SimulateSwipe(left ? 1200 : 200, left ? 200 : 1200, 1280);
                    break;
                case "verify":
                    // True from VerifyEmail prints "verified ADDRESS"; false reports that no
                    // verification mail was sent to that address.
                    output = FirebaseAuth.DefaultInstance.VerifyEmail(arg) ? "verified " + arg : "no verification mail was sent to " + arg;
                    break;
                case "push":
                    // Only the first "|" splits the title from the body, so the body may itself
                    // contain "|". Without any "|", the body is empty.
                    string[] message = arg.Split(new[] { '|' }, 2);
                    string topic = null;
                    // For example, "/topics/news Hello|World" gives topic "news", title "Hello"
                    // and body "World", while "/topics/news" alone gives an empty title.
                    if (message[0].StartsWith(topicPrefix))
                    {
                        string[] topicAndTitle = message[0].Substring(topicPrefix.Length).Split(new[] { ' ' }, 2);
                        topic = topicAndTitle[0];
                        message[0] = topicAndTitle.Length > 1 ? topicAndTitle[1] : string.Empty;
                    }
                    FirebaseMessaging.DeliverMessage(message[0], message.Length > 1 ? message[1] : string.Empty, topic);
                    break;
                case "net":
                    // Any argument other than "off" turns the network back on as a local-area
                    // connection.
                    Application.SetInternetReachability(arg.Equals("off") ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork);
                    break;
                case "db":
                    // The path ends at the first space and the rest is raw JSON, as in "db config
                    // {"photoQuotaLimit":3}". Without JSON, pathAndJson[1] is out of range and
                    // throws. The returned task is not awaited here.
                    string[] pathAndJson = arg.Split(new[] { ' ' }, 2);
                    FirebaseDatabase.DefaultInstance.RootReference.Child(pathAndJson[0]).SetRawJsonValueAsync(pathAndJson[1]);
                    break;
                default:
                    return "unknown command: " + command;
            }
            return output;
        }

        /// <summary>
        /// "Type.Method [arg]": presses the button wired to that handler of the live object of that
        /// type. Where several are live (map objects), an argument that names one picks it.
        /// </summary>
        private void Tap(string arg)
        {
            // For example, "tap MapPin.OnClick pin42 hello" finds live MapPin components and
            // resolves OnClick on the first one's type. It then picks the component whose
            // GameObject is named pin42 and calls OnClick with "hello" converted to its parameter
            // type.
            string[] parts = arg.Split(new[] { ' ' }, 2);
            string[] typeAndMember = parts[0].Split('.');
            string rest = parts.Length > 1 ? parts[1] : string.Empty;
            List<object> targets = FindTargets(typeAndMember[0]);
            // The method is looked up by name alone, public or not, on the first target's type. An
            // overloaded name makes GetMethod throw AmbiguousMatchException.
            MethodInfo method = targets.Count == 0 ? null : targets[0].GetType().GetMethod(typeAndMember[1],
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                Debug.LogError("host: nothing to tap at " + parts[0]);
                return;
            }
            object target = targets[0];
            string[] restParts = rest.Split(new[] { ' ' }, 2);
            // The first word of the rest counts as a target name only if some component's
            // GameObject has that name. Otherwise the whole rest stays the argument and the first
            // target is used.
            object named = targets.FirstOrDefault(candidate => candidate is Component && ((Component)candidate).gameObject.name.Equals(restParts[0]));
            // The length check keeps an empty rest, whose first part is "", from selecting an
            // object named "".
            if (named != null && rest.Length > 0)
            {
                target = named;
                rest = restParts.Length > 1 ? restParts[1] : string.Empty;
            }
            ParameterInfo[] parameters = method.GetParameters();
            // Only the first parameter gets a value, so a handler with two or more parameters
            // makes Invoke throw over the argument count.
            object[] values = parameters.Length == 0 ? new object[0] : new[] { Convert(rest, parameters[0].ParameterType) };
            method.Invoke(target, values);
        }

        private void Type(string arg)
        {
            string[] parts = arg.Split(new[] { ' ' }, 2);
            TMP_InputField inputField = FindInputField(parts[0]);
            string text = parts.Length > 1 ? parts[1] : string.Empty;
            // onSelect fires with the old text before the new text is assigned, so its listeners
            // see the field as it was when focused.
            inputField.onSelect.Invoke(inputField.text);
            inputField.text = text;
        }

        private void Submit(string arg)
        {
            TMP_InputField inputField = FindInputField(arg);
            // onSubmit fires before onDeselect, and both get the text already in the field.
            // Nothing here changes the text, so a "type" command must come first to set it.
            inputField.onSubmit.Invoke(inputField.text);
            inputField.onDeselect.Invoke(inputField.text);
        }

        private TMP_InputField FindInputField(string typeAndField)
        {
            // "Type.field" names a component type and one of its fields, read on the first target.
            // The field must hold a TMP_InputField, or the cast throws.
            string[] parts = typeAndField.Split('.');
            object target = FindTargets(parts[0]).First();
            FieldInfo field = target.GetType().GetField(parts[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return (TMP_InputField)field.GetValue(target);
        }

        /// <summary>
        /// The live, active components of the type; or else the manager of that type.
        /// </summary>
        private static List<object> FindTargets(string typeName)
        {
            // Components are matched by short type name in any namespace, and inactive ones are
            // skipped. Only when none is live is a ChatManagers property of that type tried, which
            // adds at most one manager.
            List<object> targets = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(behaviour => behaviour.GetType().Name.Equals(typeName) && behaviour.gameObject.activeInHierarchy)
                .Cast<object>().ToList();
            if (targets.Count == 0)
            {
                PropertyInfo manager = typeof(ChatManagers).GetProperties().FirstOrDefault(property => property.PropertyType.Name.Equals(typeName));
                if (manager != null && manager.GetValue(ChatManagers.Instance) != null)
                {
                    targets.Add(manager.GetValue(ChatManagers.Instance));
                }
            }
            return targets;
        }

        /// <summary>
        /// Turns a command's text into a handler argument. Strings pass through, GPSPoint reads
        /// "lat lon" as gps does, and Texture2D reads a file path or a Resources path. Any other
        /// type goes through ChangeType with invariant culture, so "3" becomes int 3 and "true"
        /// becomes bool true.
        /// </summary>
        private static object Convert(string value, System.Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(GPSPoint))
            {
                string[] latLon = value.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                return new GPSPoint(ParseDouble(latLon[0]), ParseDouble(latLon[1]));
            }
            if (type == typeof(Texture2D))
            {
                // A photo from the device (a file), or one of the app's resources.
                if (!File.Exists(value))
                {
                    // When no file has that path, the value is taken as a Resources path such as
                    // ChatConstants.Pizza_Photo_1. Resources.Load returns null if nothing is found
                    // there.
                    return Resources.Load<Texture2D>(value);
                }
                // The 2x2 size does not last: LoadImage resizes the texture to the image's own
                // dimensions.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(value));
                return texture;
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static double ParseDouble(string value)
        {
            // Invariant culture makes a decimal point parse the same whatever the machine's
            // locale.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static float ParseFloat(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
