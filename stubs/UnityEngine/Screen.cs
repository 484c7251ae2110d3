// Stand-in for UnityEngine (Unity's engine): Screen and Display keep the resolution, full screen and display the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height;
    }

    public struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Screen
    {
        static readonly Resolution Desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        static Resolution Current = Desktop;
        static readonly DisplayInfo[] Layout = { new DisplayInfo { name = "Display 1", width = 1920, height = 1080 } };

        public static int width => Current.width;
        public static int height => Current.height;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => Current;
        public static DisplayInfo mainWindowDisplayInfo { get; private set; } = Layout[0];

        /// <summary>
        /// This stub gives a fixed list of four; Unity lists the monitor's supported modes.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        /** Back to the desktop's resolution, full screen, on the first display: a new run in the same process (tests). */
        internal static void Reset()
        {
            Current = Desktop;
            fullScreen = true;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            mainWindowDisplayInfo = Layout[0];
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The change applies at once here, with refreshRate 60; Unity applies a resolution
            // change at the end of the frame.
            Current = new Resolution { width = width, height = height, refreshRate = 60 };
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            SetResolution(width, height, mode != FullScreenMode.Windowed);
            fullScreenMode = mode;
        }

        public static void GetDisplayLayout(List<DisplayInfo> displayLayout)
        {
            displayLayout.Clear();
            displayLayout.AddRange(Layout);
        }

        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            // The position is ignored and the operation completes at once in this stub; Unity
            // moves the window asynchronously.
            mainWindowDisplayInfo = display;
            AsyncOperation done = new AsyncOperation();
            done.Complete();
            return done;
        }
    }

    public struct Bounds
    {
        Vector3 Min;
        Vector3 Max;

        public Bounds(Vector3 center, Vector3 size)
        {
            Min = center - size / 2f;
            Max = center + size / 2f;
        }

        public Vector3 center => (Min + Max) / 2f;

        public void Encapsulate(Vector3 point)
        {
            Min = new Vector3(Mathf.Min(Min.x, point.x), Mathf.Min(Min.y, point.y), Mathf.Min(Min.z, point.z));
            Max = new Vector3(Mathf.Max(Max.x, point.x), Mathf.Max(Max.y, point.y), Mathf.Max(Max.z, point.z));
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
    }
}
