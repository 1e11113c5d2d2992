using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BackupPrecompiledFolderAndCurrentDate.Tests
{
    /// <summary>
    /// An install folder in a temporary folder, registered for one version with the installer's
    /// stand-in, on which the built patch installer is run under Mono as a user runs it.
    /// </summary>
    class Install : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Folder;

        public Install(string version)
        {
            Folder = Path.Combine(root, "install");
            Directory.CreateDirectory(Folder);
            Start("sh", "\"" + Path.Combine(Bin, "register-install.sh") + "\" " + version + " \"" + Folder + "\"");
        }

        /// <summary>Creates a file (and its folders) under the install folder; "path/" makes a folder.</summary>
        public void Add(params string[] paths)
        {
            foreach (string path in paths)
            {
                string full = Path.Combine(Folder, path);
                Directory.CreateDirectory(path.EndsWith("/") ? full : Path.GetDirectoryName(full));
                if (!path.EndsWith("/"))
                    File.WriteAllText(full, path);
            }
        }

        public void Write(string path, string text) => File.WriteAllText(Path.Combine(Folder, path), text);

        /// <summary>The text of a file under the install folder, null where there is none.</summary>
        public string Read(string path)
        {
            string full = Path.Combine(Folder, path);
            return File.Exists(full) ? File.ReadAllText(full) : null;
        }

        public void Run(params string[] args) => Run(0, args);

        /// <summary>Runs the patch installer and checks that it ends with this exit code.</summary>
        public void Run(int exitCode, params string[] args) =>
            Start("mono", "\"" + Path.Combine(Bin, "BackupPrecompiledFolderAndCurrentDate.exe") + "\" " + string.Join(" ", args), exitCode);

        void Start(string program, string arguments, int exitCode = 0)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = root };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            using (Process process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000), program + " did not end");
                Assert.Equal(exitCode, process.ExitCode);
            }
        }

        public void Dispose() => Directory.Delete(root, true);
    }
}
