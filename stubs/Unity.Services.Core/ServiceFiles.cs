// Stand-in for Unity.Services.Core: the files that hold the shared state of the service stand-ins (Lobby, Relay).
// They live under the folder named by HOLO_SERVICES_DIR (default: the system temp folder + "holo-services"), so that two
// player processes on this machine see the same lobbies and relay allocations. Writers hold an exclusive lock file and
// replace files by atomic rename.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Unity.Services.Core
{
    internal static class ServiceFiles
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        private static string OwnStamp;

        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("HOLO_SERVICES_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "holo-services");
                }

                return folder;
            }
        }

        // This process, as "id:start time", so that the state a dead process left behind can be told apart.
        internal static string ProcessStamp
        {
            get
            {
                if (OwnStamp == null)
                {
                    using (Process self = Process.GetCurrentProcess())
                    {
                        OwnStamp = self.Id + ":" + self.StartTime.Ticks;
                    }
                }

                return OwnStamp;
            }
        }

        internal static bool IsAlive(string stamp)
        {
            if (stamp == ProcessStamp)
            {
                return true;
            }

            string[] parts = (stamp ?? "").Split(':');
            if (parts.Length != 2 || !int.TryParse(parts[0], out int id) || !long.TryParse(parts[1], out long started))
            {
                return false;
            }

            // The start time read from another process can differ by a little; a reused id starts far later.
            try
            {
                using (Process process = Process.GetProcessById(id))
                {
                    return Math.Abs(process.StartTime.Ticks - started) < TimeSpan.TicksPerSecond;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Held around every read-modify-write, across processes.
        internal static IDisposable Lock()
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, ".lock");
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 1000)
                {
                    Thread.Sleep(5);
                }
            }
        }

        internal static T Read<T>(string kind, string name) where T : class
        {
            try
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(kind, name)), Json);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
        }

        internal static void Write<T>(string kind, string name, T value)
        {
            string path = PathOf(kind, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temporary = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(value, Json));
            File.Move(temporary, path, true);
        }

        internal static void Delete(string kind, string name)
        {
            File.Delete(PathOf(kind, name));
        }

        internal static List<string> Names(string kind)
        {
            List<string> names = new List<string>();
            string folder = Path.Combine(Folder, kind);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.json"))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
            }

            return names;
        }

        private static string PathOf(string kind, string name)
        {
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '-')
                {
                    throw new ArgumentException("Not a valid id: " + name);
                }
            }

            return Path.Combine(Folder, kind, name + ".json");
        }
    }
}
