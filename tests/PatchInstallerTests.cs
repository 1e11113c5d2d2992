/*
 * Runs the built patch installer end to end and checks what it leaves behind. Each test creates an
 * Install, which registers a fresh temporary install folder for one version and deletes it when
 * the using block ends. The test then lays out files with Add, runs the installer with /Version
 * and /PatchId, and reads files back. Add writes each file's own relative path as its text, so a
 * Read that equals a path shows which source file landed there. A null Read shows that no file
 * exists at that path.
 */
using System.IO;
using Xunit;

namespace BackupPrecompiledFolderAndCurrentDate.Tests
{
    /// <summary>
    /// Tests of the patch installer, one for each thing it does. Each file that a test lays out
    /// holds its own path, so a file read back tells where it came from.
    /// </summary>
    public class PatchInstallerTests
    {
        /// <summary>
        /// The rollback record, relative to the install folder; tests compare its whole text or
        /// look for single elements in it.
        /// </summary>
        const string Rollback = "Backup Assemblies/Rollback.xml";
        /// <summary>
        /// Slashes at both ends let this be joined straight between "References" or "Redist" and a
        /// file name.
        /// </summary>
        const string Neutral = "/CommonConfiguration/neutral/";

        [Fact]
        public void PatchFrom112OnBacksUpTheReleaseAndOverlaysThePrecompiledFolder()
        {
            using (var install = new Install("12.1.0.43"))
            {
                // pre is the precompiled 4.0 folder of the registered version, and patch is the
                // 4.0 folder of patch P1.
                const string pre = "precompiledassemblies/12.1.0.43/4.0/", patch = "Backup Assemblies/Patch/P1/4.0/";
                // "design/" ends with a slash, so Add creates only the empty folder that the
                // design-time assembly is expected to go into.
                install.Add(pre + "A.dll", pre + "design/", patch + "A.dll", patch + "A.VisualStudio.Design.dll", patch + "PatchNotes.txt");

                install.Run("/Version:12.1.0.43", "/PatchId:P1");

                // The Release backup must hold the precompiled file as it was before the patch,
                // which is its own path text.
                Assert.Equal(pre + "A.dll", install.Read("Backup Assemblies/Release/4.0/A.dll"));
                Assert.Equal(patch + "A.dll", install.Read(pre + "A.dll"));
                Assert.Equal(patch + "A.VisualStudio.Design.dll", install.Read(pre + "design/A.VisualStudio.Design.dll"));
                // The design assembly goes only into design/, and PatchNotes.txt is not copied at
                // all.
                Assert.Null(install.Read(pre + "A.VisualStudio.Design.dll"));
                Assert.Null(install.Read(pre + "PatchNotes.txt"));
                // Lines in the record are separated by a bare carriage return, with no line feed.
                Assert.Equal("<CurrentlyInstalled>\r<PrecompiledAssemblies>Release</PrecompiledAssemblies>\r<Patch>P1</Patch>\r</CurrentlyInstalled>", install.Read(Rollback));

                // No P9 folder exists under Backup Assemblies/Patch, so the run must end with exit
                // code 1 and leave P9 out of the record.
                install.Run(1, "/Version:12.1.0.43", "/PatchId:P9");
                Assert.DoesNotContain("P9", install.Read(Rollback));
            }
        }

        [Fact]
        public void LaterPatchKeepsTheReleaseBackupAndIsListedOnce()
        {
            using (var install = new Install("12.1.0.43"))
            {
                const string pre = "precompiledassemblies/12.1.0.43/4.0/";
                install.Add(pre + "A.dll", "Backup Assemblies/Patch/P1/4.0/A.dll", "Backup Assemblies/Patch/P2/4.0/A.dll");

                install.Run("/Version:12.1.0.43", "/PatchId:P1");
                install.Run("/Version:12.1.0.43", "/PatchId:P2");

                // The second patch must not overwrite the Release backup taken by the first.
                Assert.Equal(pre + "A.dll", install.Read("Backup Assemblies/Release/4.0/A.dll"));
                Assert.Equal("Backup Assemblies/Patch/P2/4.0/A.dll", install.Read(pre + "A.dll"));
                string rollback = install.Read(Rollback);
                // Applied patches are listed comma-separated, in the order they were run.
                Assert.Contains("<Patch>P1,P2</Patch>", rollback);

                install.Run("/Version:12.1.0.43", "/PatchId:P2");
                // Running P2 again leaves the record byte-for-byte the same, so a patch is never
                // listed twice.
                Assert.Equal(rollback, install.Read(Rollback));

                install.Add("Backup Assemblies/Patch/P/4.0/A.dll");
                // "P" occurs inside both P1 and P2, yet it must still be appended as an entry of
                // its own.
                install.Run("/Version:12.1.0.43", "/PatchId:P");
                Assert.Contains("<Patch>P1,P2,P</Patch>", install.Read(Rollback));
            }
        }

        [Fact]
        public void MvcAndSilverlightFoldersAreBackedUpOnce()
        {
            using (var install = new Install("12.1.0.43"))
            {
                string[] folders = { "Assemblies for MVC2", "Assemblies for MVC3", "Assemblies for Silverlight4", "Assemblies for Silverlight5" };
                // An empty patch folder is enough for the run to succeed.
                install.Add("Backup Assemblies/Patch/P1/");
                foreach (string folder in folders)
                    install.Add(folder + "/A.dll");

                install.Run("/Version:12.1.0.43", "/PatchId:P1");
                // The originals are changed between runs, so the second run must not refresh the
                // backup.
                foreach (string folder in folders)
                    install.Write(folder + "/A.dll", "changed");
                install.Run("/Version:12.1.0.43", "/PatchId:P1");

                foreach (string folder in folders)
                    Assert.Equal(folder + "/A.dll", install.Read("Backup Assemblies/Release/" + folder + "/A.dll"));
            }
        }

        [Fact]
        public void PatchBefore112SendsMvcAndSilverlightFoldersToTheirInstallFolders()
        {
            using (var install = new Install("10.4.0.71"))
            {
                const string pre = "precompiledassemblies/10.4.0.71/", patch = "Backup Assemblies/Patch/P1/";
                // Both install folders are created empty, and the patch brings files for MVC2,
                // Silverlight4 and 4.0.
                install.Add(pre + "4.0/A.dll", "Assemblies for MVC2/", "Assemblies for Silverlight4/",
                    patch + "Assemblies for MVC2/3.5/M.dll", patch + "Assemblies for Silverlight4/S.dll", patch + "4.0/A.dll");

                install.Run("/Version:10.4.0.71", "/PatchId:P1");

                Assert.Equal(patch + "Assemblies for MVC2/3.5/M.dll", install.Read("Assemblies for MVC2/3.5/M.dll"));
                // M.dll from the patch's MVC2 3.5 subfolder is also expected in the precompiled
                // 3.5 folder.
                Assert.Equal(patch + "Assemblies for MVC2/3.5/M.dll", install.Read(pre + "3.5/M.dll"));
                Assert.Equal(patch + "Assemblies for Silverlight4/S.dll", install.Read("Assemblies for Silverlight4/S.dll"));
                // Silverlight files go only to their install folder; no such folder may appear
                // under precompiled.
                Assert.False(Directory.Exists(Path.Combine(install.Folder, pre + "Assemblies for Silverlight4")));
                Assert.Equal(patch + "4.0/A.dll", install.Read(pre + "4.0/A.dll"));
                Assert.NotNull(install.Read(Rollback));
            }
        }

        [Fact]
        public void WinRTPatchFrom114OnGoesIntoTheFrameworkSdkLayout()
        {
            using (var install = new Install("11.4.0.26"))
            {
                // For 11.4 the SDK and the WinRT assemblies sit under an 8.1 folder.
                const string sdk = "WinRT/8.1/SDK/", patch = "Backup Assemblies/Patch/P1/Assemblies for WinRT/8.1/";
                // The wrapper comes from the patch's DirectX_x86 folder and is expected in
                // precompiled DirectX/8.1/x86.
                const string wrapper = patch + "DirectX_x86/Syncfusion.DirectXWrapper.WinRT.dll";
                install.Add(sdk + "References" + Neutral + "W.dll", sdk + "Redist" + Neutral, "Assemblies for WinRT/8.1/",
                    "precompiledassemblies/11.4.0.26/DirectX/8.1/x86/", patch + "W.dll", patch + "W.winmd", wrapper);

                install.Run("/Version:11.4.0.26", "/PatchId:P1");

                // The backup keeps the SDK layout under Release/Assemblies for WinRT/8.1.
                Assert.Equal(sdk + "References" + Neutral + "W.dll", install.Read("Backup Assemblies/Release/Assemblies for WinRT/8.1/SDK/References" + Neutral + "W.dll"));
                // .winmd files go to Redist and .dll files to References, and both also go to
                // Assemblies for WinRT/8.1.
                Assert.Equal(patch + "W.winmd", install.Read(sdk + "Redist" + Neutral + "W.winmd"));
                Assert.Equal(patch + "W.dll", install.Read(sdk + "References" + Neutral + "W.dll"));
                Assert.Equal(patch + "W.winmd", install.Read("Assemblies for WinRT/8.1/W.winmd"));
                Assert.Equal(patch + "W.dll", install.Read("Assemblies for WinRT/8.1/W.dll"));
                Assert.Equal(wrapper, install.Read("precompiledassemblies/11.4.0.26/DirectX/8.1/x86/Syncfusion.DirectXWrapper.WinRT.dll"));
                Assert.NotNull(install.Read(Rollback));
            }
        }

        /// <summary>
        /// Each version brings a different DirectX assembly name, and both must land in the flat
        /// layout.
        /// </summary>
        [Theory]
        [InlineData("11.1.0.21", "Syncfusion.ChartCPP.WinRT")]
        [InlineData("11.2.0.25", "Syncfusion.DirectXWrapper.WinRT")]
        public void WinRTPatchFrom111To113GoesIntoTheFlatSdkLayout(string version, string directX)
        {
            using (var install = new Install(version))
            {
                const string patch = "Backup Assemblies/Patch/P1/Assemblies for WinRT/";
                // The flat layout has no 8.1 folder, unlike the 11.4 case.
                string dx = "precompiledassemblies/" + version + "/DirectX/x86/";
                install.Add("SDK/References" + Neutral + "W.dll", "SDK/Redist" + Neutral, "Assemblies for WinRT/", dx,
                    patch + "W.dll", patch + "W.winmd", patch + "DirectX_x86/" + directX + ".dll", patch + "DirectX_x86/" + directX + ".winmd");

                install.Run("/Version:" + version, "/PatchId:P1");

                // Here the backup path has no SDK segment, unlike the 8.1 layout.
                Assert.Equal("SDK/References" + Neutral + "W.dll", install.Read("Backup Assemblies/Release/Assemblies for WinRT/References" + Neutral + "W.dll"));
                Assert.Equal(patch + "W.winmd", install.Read("SDK/Redist" + Neutral + "W.winmd"));
                Assert.Equal(patch + "W.dll", install.Read("SDK/References" + Neutral + "W.dll"));
                Assert.Equal(patch + "W.winmd", install.Read("Assemblies for WinRT/W.winmd"));
                Assert.Equal(patch + "W.dll", install.Read("Assemblies for WinRT/W.dll"));
                // Both the .dll and the .winmd of the DirectX assembly go to precompiled
                // DirectX/x86.
                Assert.Equal(patch + "DirectX_x86/" + directX + ".dll", install.Read(dx + directX + ".dll"));
                Assert.Equal(patch + "DirectX_x86/" + directX + ".winmd", install.Read(dx + directX + ".winmd"));
                Assert.NotNull(install.Read(Rollback));
            }
        }

        [Fact]
        public void RunWithoutVersionChangesNothing()
        {
            using (var install = new Install("12.1.0.43"))
            {
                install.Add("precompiledassemblies/12.1.0.43/A.dll", "Backup Assemblies/Patch/P1/A.dll");

                // Without /Version the Version argument stays null, and the run still ends with
                // exit code 0.
                install.Run("/PatchId:P1");

                Assert.Equal("precompiledassemblies/12.1.0.43/A.dll", install.Read("precompiledassemblies/12.1.0.43/A.dll"));
                // No Release backup folder is created and no rollback record is written.
                Assert.False(Directory.Exists(Path.Combine(install.Folder, "Backup Assemblies/Release")));
                Assert.Null(install.Read(Rollback));
            }
        }

        [Fact]
        public void RollbackFileWithoutPatchElementGetsOneBeforeItsClosingTag()
        {
            using (var install = new Install("12.1.0.43"))
            {
                install.Add("Backup Assemblies/Patch/P1/");
                // A record that already exists uses CRLF line ends and has no Patch element.
                install.Write(Rollback, "<CurrentlyInstalled>\r\n<PrecompiledAssemblies>Release</PrecompiledAssemblies>\r\n</CurrentlyInstalled>");

                install.Run("/Version:12.1.0.43", "/PatchId:P1");

                string rollback = install.Read(Rollback);
                Assert.Contains("<PrecompiledAssemblies>Release</PrecompiledAssemblies>", rollback);
                // The new Patch element is placed just before the closing tag and ends with a bare
                // carriage return.
                Assert.Contains("<Patch>P1</Patch>\r</CurrentlyInstalled>", rollback);
            }
        }
    }
}
