// Stand-in for the device's Java storage API (android.os.Environment, java.io.File) on a folder beside the program.
using System;
using System.IO;

namespace android.os
{
    public static class Environment
    {
        /// <summary>The stand-in device's storage folder (setting "externalStorage").</summary>
        public static java.io.File getExternalStorageDirectory()
        {
            return new java.io.File(Path.Combine(AppContext.BaseDirectory, StandIns.Settings.ExternalStorage));
        }
    }
}

namespace java.io
{
    public class File
    {
        readonly string _path;

        public File(string path) { _path = path; }

        public File(File parent, string child)
        {
            _path = parent._path.TrimEnd('/', '\\') + "/" + child.TrimStart('/', '\\');
        }

        public bool exists() { return System.IO.File.Exists(_path) || Directory.Exists(_path); }
        public override string ToString() { return _path; }
    }
}
