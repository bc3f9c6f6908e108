// Stand-in for the Unity engine (Input, LocationService, Touch, KeyCode, Application, Screen,
// Time, Debug): the phone's device state on simulated time. The host and tests drive it through
// the stand-in extras Input.location.SetFix/SetFailed/SetEnabledByUser, Input.SimulateBackKey,
// Input.SimulateSwipe and Application.SetInternetReachability.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3
    }

    public struct LocationInfo
    {
        internal LocationInfo(double latitude, double longitude, double timestamp)
        {
            this.latitude = (float)latitude;
            this.longitude = (float)longitude;
            this.timestamp = timestamp;
        }

        public float latitude { get; private set; }
        public float longitude { get; private set; }
        public double timestamp { get; private set; }
    }

    public class LocationService
    {
        private bool enabledByUser = true;
        private bool started;
        private bool failed;
        private bool hasFix;
        private LocationInfo data;

        public bool isEnabledByUser
        {
            get { return enabledByUser; }
        }

        public LocationServiceStatus status
        {
            get
            {
                if (!started)
                {
                    return LocationServiceStatus.Stopped;
                }
                if (failed)
                {
                    return LocationServiceStatus.Failed;
                }
                return hasFix ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
            }
        }

        public LocationInfo lastData
        {
            get { return data; }
        }

        public void Start()
        {
            started = true;
            failed = !enabledByUser;
        }

        // Stand-in extra: the user turns location access on or off in the phone's settings.
        public void SetEnabledByUser(bool enabled)
        {
            enabledByUser = enabled;
        }

        // Stand-in extra: the GPS reports a fix, stamped with the simulated clock.
        public void SetFix(double latitude, double longitude)
        {
            double stamp = Time.SimulatedUnixSeconds();
            if (hasFix && stamp <= data.timestamp)
            {
                stamp = data.timestamp + 0.001;
            }
            data = new LocationInfo(latitude, longitude, stamp);
            hasFix = true;
        }

        // Stand-in extra: the location service fails (status Failed once started).
        public void SetFailed()
        {
            failed = true;
        }
    }

    public static class Input
    {
        private static LocationService locationService = new LocationService();
        private static readonly Queue<Touch[]> pendingTouches = new Queue<Touch[]>();
        private static Touch[] frameTouches = new Touch[0];
        private static bool backKeyPending;
        private static bool backKeyThisFrame;

        internal static void ResetState()
        {
            locationService = new LocationService();
            pendingTouches.Clear();
            frameTouches = new Touch[0];
            backKeyPending = false;
            backKeyThisFrame = false;
        }

        // Called by the frame loop at the start of each frame.
        internal static void BeginFrame()
        {
            backKeyThisFrame = backKeyPending;
            backKeyPending = false;
            frameTouches = pendingTouches.Count > 0 ? pendingTouches.Dequeue() : new Touch[0];
        }

        public static LocationService location
        {
            get { return locationService; }
        }

        public static int touchCount
        {
            get { return frameTouches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return frameTouches[index];
        }

        /// <summary>
        /// Only Escape can ever report true here, and only in the frame after SimulateBackKey;
        /// Unity reports any key the user presses.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && backKeyThisFrame;
        }

        // Stand-in extra: the Android back key is pressed during the next frame.
        public static void SimulateBackKey()
        {
            backKeyPending = true;
        }

        // Stand-in extra: one finger swipes horizontally (Began, Moved, Ended over the next 3 frames).
        public static void SimulateSwipe(float fromX, float toX, float y)
        {
            Vector2 from = new Vector2(fromX, y);
            Vector2 to = new Vector2(toX, y);
            pendingTouches.Enqueue(new[] { new Touch { position = from, phase = TouchPhase.Began } });
            pendingTouches.Enqueue(new[] { new Touch { position = to, phase = TouchPhase.Moved } });
            pendingTouches.Enqueue(new[] { new Touch { position = to, phase = TouchPhase.Ended } });
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        private static NetworkReachability reachability;
        private static string dataPath;

        internal static void ResetState()
        {
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            dataPath = Path.Combine(Path.GetTempPath(), "chat-standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
        }

        public static NetworkReachability internetReachability
        {
            get { return reachability; }
        }

        /// <summary>
        /// Each ResetState points this at a fresh empty folder in the system temp directory, so
        /// nothing carries over between resets; Unity keeps one fixed folder per app across
        /// launches.
        /// </summary>
        public static string persistentDataPath
        {
            get { return dataPath; }
        }

        /// <summary>
        /// Always "1.0" here, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version
        {
            get { return "1.0"; }
        }

        // Stand-in extra: the phone's network connection changes.
        public static void SetInternetReachability(NetworkReachability value)
        {
            reachability = value;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at a 1440 by 2560 portrait screen; Unity reports the real screen size.
        /// </summary>
        public static int width
        {
            get { return 1440; }
        }

        public static int height
        {
            get { return 2560; }
        }
    }

    // Simulated time: every frame lasts EngineLoop.FrameTime.
    public static class Time
    {
        private static readonly double clockStart = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

        /// <summary>
        /// Every frame lasts exactly EngineLoop.FrameTime of simulated time, unlike Unity, where
        /// this is the measured time of the last frame.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        public static int frameCount
        {
            get { return World.frameCount; }
        }

        // Seconds since 1970 on the simulated clock (wall clock at start-up plus simulated time).
        internal static double SimulatedUnixSeconds()
        {
            return clockStart + World.time;
        }
    }

    // Console of the player: one line per message on standard output.
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("", string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void LogError(object message)
        {
            Write("ERROR: ", message);
        }

        public static void LogException(Exception exception)
        {
            // Unlike Unity, which logs the exception as given, TargetInvocationException wrappers
            // are peeled off here so the inner exception is logged.
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            string where = "";
            if (exception.StackTrace != null)
            {
                string first = exception.StackTrace.Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            Write("ERROR: ", exception.GetType().FullName + ": " + exception.Message + where);
        }

        private static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
        }
    }
}
