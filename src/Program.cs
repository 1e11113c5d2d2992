/*
 * Looks up an installed product folder in the local-machine registry for the version given on the
 * command line, snapshots the installed assemblies into "Backup Assemblies\Release" on the first
 * run, overlays the files of one patch folder onto the installation, and records the patch id in
 * Rollback.xml. Main runs these steps in that order, so the snapshot is taken before
 * ReplacePatchAssemblies overwrites anything. Copying goes through CopyFolder, which hands any
 * "Assemblies for WinRT" subfolder to CopyWinRTPatchAssembliesToInstalLocation. That routine
 * spreads files over the WinRT SDK and per-architecture DirectX folders, then calls
 * ReplaceWinRTPatchReferenceAssemblies to mirror the SDK back into "Assemblies for WinRT". All
 * helpers read the static studioPath and _arg, which Main must set first, and several re-derive a
 * three-digit code from the version string to choose a layout.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using BackupAssemblies;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace BackupPrecompiledFolderAndCurrentDate
{
    class Program
    {
        /// <summary>
        /// Root of the installation, read from the registry key's default value in Main. It stays
        /// empty when the version key or the patch id is missing, and then every path built from it
        /// is relative to the working directory. Several helpers append names to it without a
        /// separator, so those paths land inside the root only when the registry value ends with a
        /// backslash.
        /// </summary>
        public static string studioPath = string.Empty;
        /// <summary>
        /// Parsed command line, assigned once at the start of Main. Every helper reads its Version
        /// and PatchId directly, so none of them may run before Main assigns it.
        /// </summary>
        private static Arguments _arg;

        [STAThread]
        static void Main(string[] args)
        {
            _arg = new Arguments(args);

            // Without a version the program does nothing and exits with code 0.
            if (_arg.Version != null)
            {
                string version = _arg.Version;
                string versionKeyPath = string.Empty;

                // A 64-bit process (pointer size 8) or a 32-bit process under WOW64, where
                // PROCESSOR_ARCHITEW6432 is set, reads the key under Wow6432Node; only a 32-bit
                // process on a 32-bit system uses the plain path.
                if (8 == IntPtr.Size
                    || (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
                {
                    versionKeyPath = @"SOFTWARE\Wow6432Node\Syncfusion\Essential Suite\InstalledVersions\" + version;
                }
                else
                {
                    versionKeyPath = @"SOFTWARE\Syncfusion\Essential Suite\InstalledVersions\" + version;
                }

                // OpenSubKey returns null when the key is absent; that is not treated as an error
                // and only leaves studioPath empty.
                RegistryKey rKey = Registry.LocalMachine.OpenSubKey(versionKeyPath);


                if (rKey != null && _arg.PatchId != null)
                {
                    // The empty name reads the key's default value. A key without a default value
                    // yields null here, and Path.Combine below then throws; the handler reports
                    // that with exit code 1.
                    studioPath = (string)rKey.GetValue("");
                }

                // Every failure from here on, including one while writing the rollback file, ends
                // the run with its message on standard error and exit code 1.
                try
                {
                    string backupAssembliesFolder = Path.Combine(studioPath, "Backup Assemblies");
                    string sourceFolder = Path.Combine(studioPath, @"Backup Assemblies\Release");
                    string precompiledFolder = @"precompiledassemblies\" + version;
                    string destFolder = Path.Combine(studioPath, precompiledFolder);
                    string mvc2Folder = Path.Combine(studioPath, "Assemblies for MVC2");
                    string mvc3Folder = Path.Combine(studioPath, "Assemblies for MVC3");
                    string silverlight4Folder = Path.Combine(studioPath, "Assemblies for Silverlight4");
                    string silverlight5Folder = Path.Combine(studioPath, "Assemblies for Silverlight5");
                    string winrtFolder = string.Empty;

                    // The Release snapshot is made only once: an existing one is kept as is, so
                    // later runs never overwrite the state captured before the first patch. When
                    // neither folder exists, nothing is snapshotted.
                    if (!Directory.Exists(sourceFolder))
                    {
                        if (Directory.Exists(destFolder))
                        {
                            // WriteRollbackXml later opens a file in this folder and throws if the
                            // folder is missing; CopyFolder creates only the Release folder
                            // itself.
                            Directory.CreateDirectory(backupAssembliesFolder);
                            CopyFolder(destFolder, sourceFolder, false);
                        }
                    }

                    // Checked apart from the Release folder, so a WinRT copy missing from an
                    // existing snapshot is added on a later run.
                    if (!Directory.Exists(sourceFolder + @"\Assemblies for WinRT"))
                    {
                        // Any failure while reading or copying the WinRT backup is reported here,
                        // with exit code 1, and the MVC, Silverlight and patch steps below still run.
                        try
                        {
                            if (_arg.Version[1].ToString() != ".")
                            {
                                if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 114)
                                {
                                    winrtFolder = Path.Combine(studioPath, "WinRT");
                                    if (Directory.Exists(winrtFolder))
                                    {
                                        Directory.CreateDirectory(sourceFolder + @"\Assemblies for WinRT");
                                        CopyFolder(winrtFolder, sourceFolder + @"\Assemblies for WinRT", false);
                                    }
                                }
                                else if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 111
                                    && (int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3]) <= 113))
                                {
                                    winrtFolder = Path.Combine(studioPath, "SDK");
                                    if (Directory.Exists(winrtFolder))
                                    {
                                        Directory.CreateDirectory(sourceFolder + @"\Assemblies for WinRT");
                                        CopyFolder(winrtFolder, sourceFolder + @"\Assemblies for WinRT", false);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.Error.WriteLine(ex.Message);
                            Environment.ExitCode = 1;
                        }
                    }

                    // The MVC and Silverlight folders are snapshotted the same way: only when
                    // their copy under Release is missing and the installed folder exists.
                    if (!Directory.Exists(sourceFolder + @"\Assemblies for MVC2"))
                    {
                        if (Directory.Exists(mvc2Folder))
                        {
                            Directory.CreateDirectory(sourceFolder + @"\Assemblies for MVC2");
                            CopyFolder(mvc2Folder, sourceFolder + @"\Assemblies for MVC2", false);
                        }
                    }

                    if (!Directory.Exists(sourceFolder + @"\Assemblies for MVC3"))
                    {
                        if (Directory.Exists(mvc3Folder))
                        {

                            Directory.CreateDirectory(sourceFolder + @"\Assemblies for MVC3");
                            CopyFolder(mvc3Folder, sourceFolder + @"\Assemblies for MVC3", false);
                        }
                    }

                    if (!Directory.Exists(sourceFolder + @"\Assemblies for Silverlight5"))
                    {
                        if (Directory.Exists(silverlight5Folder))
                        {

                            Directory.CreateDirectory(sourceFolder + @"\Assemblies for Silverlight5");
                            CopyFolder(silverlight5Folder, sourceFolder + @"\Assemblies for Silverlight5", false);
                        }
                    }

                    if (!Directory.Exists(sourceFolder + @"\Assemblies for Silverlight4"))
                    {
                        if (Directory.Exists(silverlight4Folder))
                        {
                            Directory.CreateDirectory(sourceFolder + @"\Assemblies for Silverlight4");
                            CopyFolder(silverlight4Folder, sourceFolder + @"\Assemblies for Silverlight4", false);
                        }
                    }


                    // Runs even when no snapshot was taken. If the patch folder does not exist,
                    // Directory.GetDirectories throws and the rollback file is not written.
                    ReplacePatchAssemblies(studioPath, _arg.PatchId);

                    // Written last, so the patch id is recorded only after the overlay finishes
                    // without an exception.
                    WriteRollbackXml(backupAssembliesFolder);

                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    Environment.ExitCode = 1;
                }
            }
        }

        /// <summary>
        /// To copy the folder
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="destFolder"></param>
        private static void CopyFolder(string sourceFolder, string destFolder, bool isPatchDesign)
        {
            // Recursively copies sourceFolder into destFolder, overwriting existing files. When
            // isPatchDesign is set, files whose lower-cased full path contains
            // "visualstudio.design", "expression.design" or "dll.design" are sent to a design
            // subfolder of destFolder instead of beside the other files.
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);

            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = string.Empty;

                if (isPatchDesign && (file.ToLower().Contains("visualstudio.design") || file.ToLower().Contains("expression.design") || file.ToLower().Contains("dll.design")))
                    dest = Path.Combine(destFolder + @"\design", name);
                else
                    dest = Path.Combine(destFolder, name);

                // Files whose names start with "Patch" (case-sensitive) are left out of every copy
                // made through this method, including the patch overlay and the snapshot.
                if (!name.StartsWith("Patch"))
                    File.Copy(file, dest, true);
            }
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = string.Empty;

                // An "Assemblies for WinRT" subfolder is never mirrored into destFolder. On every
                // call, including Main's snapshot copies, it is handed to the WinRT routine, which
                // writes under the installation root instead. If the version has a '.' at index 1,
                // or its code is below 111, the subfolder is skipped altogether.
                if (name == "Assemblies for WinRT")
                {
                    if (_arg.Version[1].ToString() != ".")
                    {
                        // For codes of 114 and up, the routine runs once for each framework
                        // subfolder that exists, "8.0" then "8.1". A WinRT folder with neither
                        // subfolder copies nothing.
                        if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 114)
                        {
                            if (Directory.Exists(folder + @"\8.0"))
                            {
                                CopyWinRTPatchAssembliesToInstalLocation(studioPath, folder, "8.0");
                            }
                            if (Directory.Exists(folder + @"\8.1"))
                            {
                                CopyWinRTPatchAssembliesToInstalLocation(studioPath, folder, "8.1");
                            }
                        }
                        // For codes 111 to 113 there are no framework subfolders, so the routine
                        // runs once with an empty name and reads the WinRT folder itself. The two
                        // ranges do not overlap, so at most one branch runs.
                        if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 111
                            && (int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3]) <= 113))
                        {

                            CopyWinRTPatchAssembliesToInstalLocation(studioPath, folder, string.Empty);
                        }
                    }
                    
                }
                else
                {
                    // Every other subfolder recurses with the same isPatchDesign flag and keeps
                    // its name.
                    dest = Path.Combine(destFolder, name);
                    CopyFolder(folder, dest,isPatchDesign);
                }
            }
        }

        private static void CopyWinRTPatchAssembliesToInstalLocation(string studiopath, string folder, string winrtframeworkfolder)
        {
            // For codes of 114 and up, the framework subfolder is walked recursively. Each file's
            // target keeps its path relative to dir: dir.FullName is replaced in the file's
            // directory by the SDK Redist path, so folder\8.1\A\B maps to
            // studiopath\WinRT\8.1\SDK\Redist\CommonConfiguration\neutral\A\B.
            if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 114)
            {

                DirectoryInfo dir = new DirectoryInfo(folder + "\\" + winrtframeworkfolder);
                FileInfo[] files = dir.GetFiles("*.*", SearchOption.AllDirectories);
                foreach (FileInfo file in files)
                {
                    string destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "\\WinRT\\" + winrtframeworkfolder + "\\SDK\\Redist\\CommonConfiguration\\neutral");

                    // The test looks at the whole path, so any file or folder name containing
                    // ".dll" counts as a library and goes to the References branch below.
                    // Everything else goes to Redist.
                    if (!file.FullName.Contains(".dll"))
                    {
                        // No SDK folder is created for paths containing
                        // "sfchartdirectxextensions", "sfpdfviewer" or "directxwrapper"; the
                        // matching files of those components are copied to per-architecture
                        // DirectX folders instead.
                        if (!Directory.Exists(destPath) && !destPath.ToLower().Contains("sfchartdirectxextensions") && !destPath.ToLower().Contains("sfpdfviewer") && !destPath.ToLower().Contains("directxwrapper"))
                            Directory.CreateDirectory(destPath);

                        if (winrtframeworkfolder == "8.1")
                        {

                            // Under 8.1 only the wrapper's .winmd is diverted. The architecture
                            // comes from "_arm", "_x64" or "_x86" anywhere in the full path; a
                            // diverted file that matches none of them is not copied at all.
                            if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt.winmd"))
                            {
                                if (file.FullName.ToLower().Contains("_arm"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\ARM\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x64"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\x64\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x86"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\x86\\" + file.Name, true);
                            }
                            else
                                File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                        }

                        if (winrtframeworkfolder == "8.0")
                        {

                            // Under 8.0 every non-library file of the three components is diverted
                            // by architecture. Other files whose target folder names the PDF
                            // viewer component are not copied to the SDK; its Themes folders are
                            // handled next.
                            if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt") || file.Name.ToLower().Contains("syncfusion.sfpdfviewer.winrt") || file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt"))
                            {
                                if (file.FullName.ToLower().Contains("_arm"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\ARM\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x64"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x64\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x86"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x86\\" + file.Name, true);
                            }
                            else if (!(destPath.ToLower().Contains("syncfusion.sfpdfviewer.winrt")))
                                File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                            // For a file inside a PDF viewer Themes folder, CopyFolder copies the
                            // whole folder to the Themes target of the matching architecture. This
                            // runs for each file found there. The architecture tokens are checked
                            // on destPath, which keeps the source's relative folders.
                            if ((destPath.ToLower().Contains("syncfusion.sfpdfviewer.winrt")) && destPath.ToLower().Contains("themes"))
                            {
                                if (destPath.ToLower().Contains("_arm"))
                                    CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\ARM\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                                if (destPath.ToLower().Contains("_x64"))
                                    CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x64\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                                if (destPath.ToLower().Contains("_x86"))
                                    CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x86\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                            }
                        }
                    }

                    if (file.FullName.Contains(".dll"))
                    {
                        // Libraries use the same relative-path mapping, but into the SDK
                        // References tree.
                        destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "\\WinRT\\" + winrtframeworkfolder + "\\SDK\\References\\CommonConfiguration\\neutral");
                        if (!Directory.Exists(destPath) && !destPath.ToLower().Contains("sfchartdirectxextensions") && !destPath.ToLower().Contains("sfpdfviewer") && !destPath.ToLower().Contains("directxwrapper"))
                            Directory.CreateDirectory(destPath);

                        if (winrtframeworkfolder == "8.0")
                        {

                            // Under 8.0, libraries of all three components are diverted by
                            // architecture. Under 8.1, only those of the wrapper and the chart
                            // DirectX extension are diverted.
                            if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt") || file.Name.ToLower().Contains("syncfusion.sfpdfviewer.winrt") || file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt"))
                            {
                                if (file.FullName.ToLower().Contains("_arm"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\ARM\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x64"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x64\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x86"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.0\\x86\\" + file.Name, true);
                            }
                            else
                                File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                        }
                        if (winrtframeworkfolder == "8.1")
                        {
                            if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt") || (file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt")))
                            {
                                if (file.FullName.ToLower().Contains("_arm"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\ARM\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x64"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\x64\\" + file.Name, true);
                                if (file.FullName.ToLower().Contains("_x86"))
                                    File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\8.1\\x86\\" + file.Name, true);
                            }
                            else
                                File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                        }
                    }
                }

                // Runs once for each framework folder after its files are placed, so the SDK trees
                // just filled are mirrored into "Assemblies for WinRT".
                ReplaceWinRTPatchReferenceAssemblies(studiopath, winrtframeworkfolder);
            }
            
            // For codes 111 to 113, the WinRT folder itself is walked and mapped onto
            // studiopath\SDK rather than a framework-specific tree. Which files move depends on
            // the exact version string. A version in this range other than the three tested ones
            // copies no files in this loop but still runs the mirroring step below.
            if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 111
                && (int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3]) <= 113))
            {
                    DirectoryInfo dir = new DirectoryInfo(folder);
                    FileInfo[] files = dir.GetFiles("*.*", SearchOption.AllDirectories);
                    foreach (FileInfo file in files)
                    {
                        string destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "\\SDK\\Redist\\CommonConfiguration\\neutral");

                        if (!file.FullName.Contains(".dll") && !file.Name.ToLower().Contains("syncfusion.chartcpp.winrt.winmd"))
                        {
                            if (!Directory.Exists(destPath) && !destPath.ToLower().Contains("chartcpp") && !destPath.ToLower().Contains("sfchartdirectxextensions") && !destPath.ToLower().Contains("sfpdfviewer") && !destPath.ToLower().Contains("directxwrapper"))
                                Directory.CreateDirectory(destPath);

                            if (_arg.Version == "11.1.0.21")
                            {
                                  File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                            }

                            if (_arg.Version == "11.2.0.25" || _arg.Version == "11.3.0.30")
                            {
                                if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt") || file.Name.ToLower().Contains("syncfusion.sfpdfviewer.winrt") || file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt"))
                                {
                                    if (file.FullName.ToLower().Contains("_arm"))
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\" + file.Name, true);
                                    if (file.FullName.ToLower().Contains("_x64"))
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\" + file.Name, true);
                                    if (file.FullName.ToLower().Contains("_x86"))
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\" + file.Name, true);
                                }
                                else if (!(destPath.ToLower().Contains("syncfusion.sfpdfviewer.winrt")))
                                    File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                                if ((destPath.ToLower().Contains("syncfusion.sfpdfviewer.winrt")) && destPath.ToLower().Contains("themes"))
                                {
                                    if (destPath.ToLower().Contains("_arm"))
                                        CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                                    if (destPath.ToLower().Contains("_x64"))
                                        CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                                    if (destPath.ToLower().Contains("_x86"))
                                        CopyFolder(file.DirectoryName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\Syncfusion.SfPdfViewer.WinRT\\Themes", false);
                                }
                            }
                        }

                        if (file.FullName.Contains(".dll"))
                        {
                            destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "\\SDK\\References\\CommonConfiguration\\neutral");

                            if (!Directory.Exists(destPath) && !destPath.ToLower().Contains("chartcpp") && !destPath.ToLower().Contains("sfchartdirectxextensions") && !destPath.ToLower().Contains("sfpdfviewer") && !destPath.ToLower().Contains("directxwrapper"))
                                Directory.CreateDirectory(destPath);

                            if (_arg.Version == "11.1.0.21")
                            {
                                if (file.Name.ToLower().Contains("syncfusion.chartcpp.winrt.dll") || file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt.dll"))
                                {
                                    if (file.FullName.ToLower().Contains("_arm"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("chartcpp"))
                                            File.Copy(file.Directory + "\\Syncfusion.ChartCPP.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\Syncfusion.ChartCPP.WinRT.winmd", true);
                                    }
                                    if (file.FullName.ToLower().Contains("_x64"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("chartcpp"))
                                            File.Copy(file.Directory + "\\Syncfusion.ChartCPP.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\Syncfusion.ChartCPP.WinRT.winmd", true);
                                    }
                                    if (file.FullName.ToLower().Contains("_x86"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("chartcpp"))
                                            File.Copy(file.Directory + "\\Syncfusion.ChartCPP.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\Syncfusion.ChartCPP.WinRT.winmd", true);
                                    }
                                }
                                else
                                    File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                            }
                            if (_arg.Version == "11.2.0.25" || _arg.Version == "11.3.0.30")
                            {
                                // For the two later version strings, the three components are
                                // diverted by architecture. The wrapper library also brings its
                                // .winmd from the same folder, which the non-library pass may
                                // already have copied.
                                if (file.Name.ToLower().Contains("syncfusion.directxwrapper.winrt") || file.Name.ToLower().Contains("syncfusion.sfpdfviewer.winrt") || file.Name.ToLower().Contains("syncfusion.sfchartdirectxextensions.winrt"))
                                {
                                    if (file.FullName.ToLower().Contains("_arm"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("directxwrapper"))
                                            File.Copy(file.Directory + "\\Syncfusion.DirectXWrapper.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\ARM\\Syncfusion.DirectXWrapper.WinRT.winmd", true);
                                    }
                                    if (file.FullName.ToLower().Contains("_x64"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("directxwrapper"))
                                            File.Copy(file.Directory + "\\Syncfusion.DirectXWrapper.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x64\\Syncfusion.DirectXWrapper.WinRT.winmd", true);
                                    }
                                    if (file.FullName.ToLower().Contains("_x86"))
                                    {
                                        File.Copy(file.FullName, studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\" + file.Name, true);
                                        if (file.FullName.ToLower().Contains("directxwrapper"))
                                            File.Copy(file.Directory + "\\Syncfusion.DirectXWrapper.WinRT.winmd", studiopath + "\\precompiledassemblies\\" + _arg.Version + "\\DirectX\\x86\\Syncfusion.DirectXWrapper.WinRT.winmd", true);
                                    }
                                }
                                else
                                    File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                            }
                        }
                    }

                    ReplaceWinRTPatchReferenceAssemblies(studiopath, winrtframeworkfolder);
            }
            
        }

        /// <summary>
        /// To copy the WinRT SDK assemblies into the Assemblies for WinRT folder
        /// </summary>
        /// <param name="studiopath"></param>
        /// <param name="winrtframeworkfolder"></param>
        private static void ReplaceWinRTPatchReferenceAssemblies(string studiopath, string winrtframeworkfolder)
        {
            // For codes of 114 and up, the framework's SDK Redist tree is copied recursively into
            // studiopath + "Assemblies for WinRT\<framework>", keeping subfolders. Then only the
            // top-level files of its References folder are copied, flat, into that same folder.
            if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 114)
            {
                if (Directory.Exists(studiopath + "WinRT\\" + winrtframeworkfolder + "\\SDK\\Redist\\CommonConfiguration\\neutral"))
                {
                    DirectoryInfo dir = new DirectoryInfo(studiopath + "WinRT\\" + winrtframeworkfolder + "\\SDK\\Redist\\CommonConfiguration\\neutral");
                    FileInfo[] files = dir.GetFiles("*.*", SearchOption.AllDirectories);
                    foreach (FileInfo file in files)
                    {
                        string destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "Assemblies for WinRT\\" + winrtframeworkfolder);

                        // Target folders are created as needed, so a missing "Assemblies for
                        // WinRT" tree is built here.
                        if (!Directory.Exists(destPath))
                            Directory.CreateDirectory(destPath);

                        File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                    }

                }

                if (Directory.Exists(studiopath + "WinRT\\" + winrtframeworkfolder + "\\SDK\\References\\CommonConfiguration\\neutral"))
                {
                    DirectoryInfo dir = new DirectoryInfo(studiopath + "WinRT\\" + winrtframeworkfolder + "\\SDK\\References\\CommonConfiguration\\neutral");
                    FileInfo[] files = dir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        File.Copy(file.FullName, studiopath + "Assemblies for WinRT\\" + winrtframeworkfolder + "\\\\" + file.Name, true);
                    }
                }
            }
                

           // For codes 111 to 113, the same two copies run from studiopath\SDK straight into
           // "Assemblies for WinRT", and the framework name is not used. A missing SDK folder
           // simply skips its copy.
           if ((int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 111
                && (int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3]) <= 113))
            {
                    if (Directory.Exists(studiopath + "\\SDK\\Redist\\CommonConfiguration\\neutral"))
                    {
                        DirectoryInfo dir = new DirectoryInfo(studiopath + "\\SDK\\Redist\\CommonConfiguration\\neutral");
                        FileInfo[] files = dir.GetFiles("*.*", SearchOption.AllDirectories);
                        foreach (FileInfo file in files)
                        {
                            string destPath = file.Directory.ToString().Replace(dir.FullName, studiopath + "Assemblies for WinRT");

                            if (!Directory.Exists(destPath))
                                Directory.CreateDirectory(destPath);

                            File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                        }

                    }

                    if (Directory.Exists(studiopath + "\\SDK\\References\\CommonConfiguration\\neutral"))
                    {
                        DirectoryInfo dir = new DirectoryInfo(studiopath + "\\SDK\\References\\CommonConfiguration\\neutral");
                        FileInfo[] files = dir.GetFiles();
                        foreach (FileInfo file in files)
                        {
                            File.Copy(file.FullName, (studiopath + "Assemblies for WinRT\\" + file.Name), true);
                        }
                    }
            }
        }
        private static void ReplacePatchAssemblies(string studioPath, string patchId)
        {
            // The patch is read from "Backup Assemblies\Patch\<patchId>" under the root; a null
            // patch id concatenates as an empty segment.
            string fullPatchFolder = Path.Combine(studioPath, @"Backup Assemblies\Patch\" + patchId);
            string destination = studioPath + @"precompiledassemblies\" + _arg.Version;

            // Throws DirectoryNotFoundException when the patch folder is missing, which Main
            // reports before any file is copied.
            string[] folders = Directory.GetDirectories(fullPatchFolder);
            if ((_arg.Version[1].ToString() != ".") && (int.Parse(_arg.Version[0].ToString() + _arg.Version[1].ToString() + _arg.Version[3])) >= 112)
            {
                CopyFolder(fullPatchFolder, destination, true);
            }
            else
            {
                foreach (string folder in folders)
                {
                    string name = Path.GetFileName(folder);

                    // A folder whose name contains "mvc2" also has its 3.5 subfolder copied into
                    // the precompiled 3.5 folder; a missing 3.5 subfolder throws. Then, like every
                    // folder containing "mvc", it is copied whole to a same-named folder under the
                    // root.
                    if (name.ToLower().Contains("mvc2"))
                        CopyFolder(fullPatchFolder + @"\" + name + @"\3.5", destination + @"\3.5", false);

                    if (name.ToLower().Contains("mvc"))
                        CopyFolder(fullPatchFolder + @"\" + name, studioPath + name, false);
                    else
                    {
                        // Silverlight folders also go to a same-named folder under the root, but
                        // with design files diverted.
                        if (name.ToLower().Contains("silverlight"))
                            CopyFolder(fullPatchFolder + @"\" + name, studioPath + name, true);
                        else
                        {
                            // A WinRT folder triggers a copy of the entire patch folder into the
                            // precompiled folder. That copy sends the WinRT folder through the
                            // WinRT routine and also copies the top-level files and every other
                            // subfolder there. Any remaining name is copied into the same-named
                            // folder under the precompiled folder.
                            if (name.ToLower().Contains("assemblies for winrt"))
                                CopyFolder(fullPatchFolder, destination, true);
                            else
                                CopyFolder(fullPatchFolder + @"\" + name, destination + @"\" + name, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To write rollback xml
        /// </summary>
        /// <param name="backupAssembliesFolder"></param>
        private static void WriteRollbackXml(string backupAssembliesFolder)
        {
            // Holds a CurrentlyInstalled element with a comma-separated list of patch ids. It is
            // created on the first run and extended on later runs.
            string rollbackXmlFile = backupAssembliesFolder + @"\Rollback.xml";

            if (!File.Exists(rollbackXmlFile))
            {
                // The StreamWriter throws if backupAssembliesFolder does not exist, and the
                // exception reaches Main's handler.
                TextWriter writingFile = new StreamWriter(rollbackXmlFile);

                string xmlContent = string.Empty;
                // Lines are separated by a bare "\r". The Release marker is written only if the
                // snapshot folder exists at this moment. For patch "P1" without a snapshot, the
                // file holds <CurrentlyInstalled>, <Patch>P1</Patch> and </CurrentlyInstalled> on
                // three lines.
                if (Directory.Exists(backupAssembliesFolder + @"\Release"))
                    xmlContent = "<CurrentlyInstalled>\r" +
                        "<PrecompiledAssemblies>Release</PrecompiledAssemblies>\r" +
                        "<Patch>" + _arg.PatchId + "</Patch>\r" +
                        "</CurrentlyInstalled>";
                else
                    xmlContent = "<CurrentlyInstalled>\r" +
                            "<Patch>" + _arg.PatchId + "</Patch>\r" +
                            "</CurrentlyInstalled>";

                writingFile.Write(xmlContent);
                writingFile.Close();
            }
            else
            {


                string newXmlContent = string.Empty;
                string line = string.Empty;

                string text = File.ReadAllText(rollbackXmlFile);

                string SearchText = _arg.PatchId;
                // The patch id counts as present only as a whole entry of the Patch element's
                // comma-separated list, compared case-insensitively.
                Match Found = Regex.Match(text, "<Patch>(.*,)?" + Regex.Escape(SearchText) + "(,.*)?</Patch>", RegexOptions.IgnoreCase);

                // For example, with <Patch>A,B</Patch> in the file, id "A" or "B" matches and
                // nothing is written, while "AB" does not match and is appended. Because "." does
                // not cross line breaks, the list must sit on one line together with its tags.
                if (!Found.Success)
                {
                    bool writeContent = false;
                    // ReadLine splits on "\r", "\n" or both, so the bare-"\r" files written above
                    // come back as separate lines.
                    StreamReader reader = new StreamReader(rollbackXmlFile, Encoding.Default);
                    try
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            // The id is inserted before the last '<' on the line, so
                            // "<Patch>P1</Patch>" with id "P2" becomes "<Patch>P1,P2</Patch>".
                            // Every line containing "</Patch>" is extended.
                            if (line.Contains("</Patch>"))
                            {
                                int i = line.LastIndexOf('<');
                                line = line.Insert(i, "," + _arg.PatchId);
                                writeContent = true;
                            }

                            // The closing tag is replaced by a new Patch element plus the closing
                            // tag only when no Patch element was seen before it, so a file without
                            // one gets it as its last entry.
                            if (!writeContent && line.Contains("</CurrentlyInstalled>"))
                            {
                                line = "\r" +
                                    "<Patch>" + _arg.PatchId + "</Patch>\r" +
                                    "</CurrentlyInstalled>";
                            }

                            // Empty lines are dropped and each kept line is prefixed with "\r", so
                            // the rebuilt text starts with "\r" and uses the same bare separators
                            // as a new file.
                            if (line != "")
                            {
                                newXmlContent = newXmlContent + "\r" + line;
                            }
                        }

                        // The reader is closed before the delete, because the still-open stream
                        // would make the delete fail. The finally disposes it if reading fails
                        // part-way.
                        reader.Close();

                        // The file is deleted and recreated rather than overwritten in place;
                        // WriteLine adds a trailing newline after the content.
                        File.Delete(rollbackXmlFile);
                        StreamWriter writeFile = File.CreateText(rollbackXmlFile);
                        writeFile.WriteLine(newXmlContent);
                        writeFile.Close();

                    }
                    finally
                    {
                        if (reader != null) reader.Dispose();
                    }
                }
            }
        }
    }
}
