using System;
using System.IO;

namespace com.rentalia.Utils
{
    public static class Util
    {
        /// <summary>
        /// The folder of the running program, without a trailing separator.
        /// </summary>
        public static string AppPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        }
    }
}
