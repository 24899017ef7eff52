// Stand-in for the SharpShell shell-extension library's server registration tool (srm.exe),
// which no package source here serves. Where the real tool registers COM servers with the
// Windows shell, this one records per user (HKEY_CURRENT_USER) what the shell reads to find a
// preview handler: the handler's class id under each file extension, the class id's COM server
// entry, and the handler in the list of preview handlers. Only "install" and "uninstall".
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using SharpShell.Attributes;
using SharpShell.SharpPreviewHandler;

namespace srm
{
    /// <summary>
    /// Registers or unregisters the preview handlers of an assembly for the current user.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The shell's key name for a preview handler under a file extension's ShellEx key.
        /// </summary>
        const string previewHandlerKey = "{8895b1c6-b41f-4c1c-a562-0d564250836f}";

        /// <summary>
        /// The list of preview handlers: one value per handler, named by its class id.
        /// </summary>
        const string previewHandlersPath = @"Software\Microsoft\Windows\CurrentVersion\PreviewHandlers";

        /// <summary>
        /// Runs "srm install DLL [-codebase]" or "srm uninstall DLL". A relative DLL path is taken
        /// from the folder of srm.exe. Returns 0 on success and 1 on any failure.
        /// </summary>
        public static int Main(string[] args)
        {
            string[] words = args.Where(a => a.Trim().Length > 0).Select(a => a.Trim()).ToArray();
            if (words.Length < 2 || (words[0] != "install" && words[0] != "uninstall"))
            {
                Console.Error.WriteLine("Usage: srm install <dll> [-codebase]");
                Console.Error.WriteLine("       srm uninstall <dll>");
                return 1;
            }
            bool install = words[0] == "install";
            bool codebase = words.Skip(2).Contains("-codebase");

            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string dll = Path.GetFullPath(Path.Combine(exeDir, words[1]));
            if (!File.Exists(dll))
            {
                Console.Error.WriteLine("File not found: " + dll);
                return 1;
            }

            Type[] handlers;
            try
            {
                handlers = Assembly.LoadFrom(dll).GetExportedTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(SharpPreviewHandler))
                        && t.GetCustomAttribute<COMServerAssociationAttribute>() != null)
                    .ToArray();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Cannot load " + dll + ": " + e.Message);
                return 1;
            }
            if (handlers.Length == 0)
            {
                Console.Error.WriteLine("No preview handler with a COMServerAssociation in " + dll);
                return 1;
            }

            foreach (Type handler in handlers)
            {
                if (install)
                {
                    installHandler(handler, codebase);
                }
                else
                {
                    uninstallHandler(handler);
                }
            }
            return 0;
        }

        /// <summary>
        /// Writes the handler's class id under each associated extension, its COM server entry
        /// and its entry in the preview handler list.
        /// </summary>
        static void installHandler(Type handler, bool codebase)
        {
            string clsid = handler.GUID.ToString("B");
            string[] extensions = handler.GetCustomAttribute<COMServerAssociationAttribute>().Associations;
            RegistryKey user = Registry.CurrentUser;

            foreach (string extension in extensions)
            {
                using (RegistryKey key = user.CreateSubKey(@"Software\Classes\" + extension + @"\ShellEx\" + previewHandlerKey))
                {
                    key.SetValue("", clsid);
                }
            }

            using (RegistryKey key = user.CreateSubKey(@"Software\Classes\CLSID\" + clsid))
            {
                key.SetValue("", handler.FullName);
                using (RegistryKey server = key.CreateSubKey("InprocServer32"))
                {
                    server.SetValue("", "mscoree.dll");
                    server.SetValue("Class", handler.FullName);
                    server.SetValue("Assembly", handler.Assembly.FullName);
                    if (codebase)
                    {
                        server.SetValue("CodeBase", new Uri(handler.Assembly.Location).AbsoluteUri);
                    }
                }
            }

            using (RegistryKey key = user.CreateSubKey(previewHandlersPath))
            {
                key.SetValue(clsid, handler.FullName);
            }

            Console.WriteLine("Registered " + handler.FullName + " " + clsid + " for " + string.Join(", ", extensions));
        }

        /// <summary>
        /// Removes what installHandler writes, skipping entries that are not there. An extension's
        /// preview handler key is removed only while it still names this handler.
        /// </summary>
        static void uninstallHandler(Type handler)
        {
            string clsid = handler.GUID.ToString("B");
            string[] extensions = handler.GetCustomAttribute<COMServerAssociationAttribute>().Associations;
            RegistryKey user = Registry.CurrentUser;
            int removed = 0;

            foreach (string extension in extensions)
            {
                string path = @"Software\Classes\" + extension + @"\ShellEx\" + previewHandlerKey;
                RegistryKey key = user.OpenSubKey(path);
                if (key != null)
                {
                    string value = key.GetValue("") as string;
                    key.Close();
                    if (clsid.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        user.DeleteSubKeyTree(path);
                        Console.WriteLine("Removed " + path);
                        removed++;
                    }
                }
            }

            string clsidPath = @"Software\Classes\CLSID\" + clsid;
            RegistryKey clsidKey = user.OpenSubKey(clsidPath);
            if (clsidKey != null)
            {
                clsidKey.Close();
                user.DeleteSubKeyTree(clsidPath);
                Console.WriteLine("Removed " + clsidPath);
                removed++;
            }

            using (RegistryKey key = user.OpenSubKey(previewHandlersPath, true))
            {
                if (key != null && key.GetValue(clsid) != null)
                {
                    key.DeleteValue(clsid);
                    Console.WriteLine("Removed " + previewHandlersPath + " value " + clsid);
                    removed++;
                }
            }

            if (removed == 0)
            {
                Console.WriteLine("Nothing registered for " + handler.FullName + " " + clsid);
            }
            else
            {
                Console.WriteLine("Unregistered " + handler.FullName + " " + clsid);
            }
        }
    }
}
