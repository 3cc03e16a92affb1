/*
 * Validates a game installation folder and reads its mod name, version, expansion flag and
 * executable path, throwing DirectoryNotFoundException or FileNotFoundException as soon as a
 * required folder or file is missing.
 */
using System;
using System.IO;

namespace BririRel.Model
{
    class InstallDir
    {

        public readonly string directory;
        public readonly string name;
        public readonly string version;
        public readonly bool tss;
        public readonly string exe;

        public InstallDir(string directory)
        {
            this.directory = DirectoryRequireExist(directory);
            string sysDir = DirectoryRequireExist(Path.Combine(directory, "System"));
            var version = new SwatIniFile(FileRequireExist(Path.Combine(sysDir, "Version.ini")));
            // Strips surrounding quote characters first, then whitespace.
            name = version["Version"]["ModName"].Trim('"').Trim();
            // PublicVersion is preferred; ChangeNumber is used when the indexer yields null for
            // it.
            this.version = version["Version"]["PublicVersion"] ?? version["Version"]["ChangeNumber"];
            // A Swat4X.int in System marks the expansion; without it Swat4.int must exist instead.
            tss = File.Exists(Path.Combine(sysDir, "Swat4X.int"));
            if (!tss)
            {
                FileRequireExist(Path.Combine(sysDir, "Swat4.int"));
            }

            exe = Path.Combine(sysDir, tss ? "Swat4X.exe" : "Swat4.exe");
            if (!File.Exists(exe))
            {
                // The fallback looks beside the folder: for directory P\Mod it tries
                // P\ContentExpansion\System\Swat4X.exe or P\Content\System\Swat4.exe.
                exe = Path.Combine(Path.GetDirectoryName(directory), tss ? "ContentExpansion" : "Content", "System", tss ? "Swat4X.exe" : "Swat4.exe");
            }

            FileRequireExist(exe);
        }

        public override string ToString()
        {
            return $"{name} v{version} ({Path.GetFileName(directory)})";
        }

        private string DirectoryRequireExist(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException();
            }

            return path;
        }

        private string FileRequireExist(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            return path;
        }
    }
}
