using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// The data folder is resolved once by the static constructor. Only Set_isRadomnetApp reruns
    /// Init, so later changes to the settings are not picked up otherwise.
    /// </summary>
    public static class DataDirectoryPath
    {
        private static string dataDirectoryPath;
        private static string defaultPath;
        private static bool isRadomnetApp = false;
        private static string nonRadomnetSystemId = "SIRIUScfg";


        /// <summary>
        /// Checks characters only. An empty string passes, and a null path throws when enumerated.
        /// </summary>
        public static bool IsPathValid(string path)
        {
            // path is, for example, ProgramData

            char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();

            foreach (char currChar in path)
            {
                foreach (char badChar in invalidPathChars)
                {
                    if (currChar == badChar)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static bool IsFileNameValid(string fileName)
        {
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();

            foreach (char currChar in fileName)
            {
                foreach (char badChar in invalidFileNameChars)
                {
                    if (currChar == badChar)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Drops invalid characters instead of replacing them: "a:b?.cfg" becomes "ab.cfg". A name
        /// made only of invalid characters becomes empty.
        /// </summary>
        public static string RemoveInvalidFileNameChars(string fileName)
        {
            StringBuilder sb = new StringBuilder();

            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();

            foreach (char currChar in fileName)
            {
                if (!invalidFileNameChars.Contains(currChar))
                {
                    sb.Append(currChar); // vše OK, zachová se
                }

            }
            return sb.ToString();
        }

        static DataDirectoryPath()
        {
            Init();
        }

        private static void Init()
        {
            // specify the name 

            string assemblyName;
            // GetEntryAssembly is null when no managed executable started the process, hence the
            // fallback to the calling assembly.
            if (Assembly.GetEntryAssembly() != null)
            {
                assemblyName = Assembly.GetEntryAssembly().GetName().Name;
            }
            else
            {
                assemblyName = Assembly.GetCallingAssembly().GetName().Name;
            }

            // let's specify a default

            defaultPath = GetDataDirectoryProject() + assemblyName;

            try
            {
                // A null setting makes Trim throw inside the try, which falls back to the default
                // path.
                string dir = Properties.Settings.Default.DataDirectory;

                // is path empty?

                if (!string.IsNullOrEmpty(dir.Trim()))
                {
                    if (IsPathValid(dir))
                    {
                        // combine path with name of the app

                        dataDirectoryPath = System.IO.Path.Combine(dir, assemblyName);
                    }
                    else
                    {
                        // no valid path characters, so let's use a default

                        dataDirectoryPath = defaultPath;
                    }

                }
                else
                {
                    // no path specified, so let's use a default

                    dataDirectoryPath = defaultPath;
                }
            }
            catch
            {
                dataDirectoryPath = defaultPath;
            }
        }

        /// <summary>
        /// returns path to diestination directory with the name of the app as subdir 
        /// </summary>
        /// <returns></returns>
        public static string GetDataDirectory()
        {

            return dataDirectoryPath;
        }

        /// <summary>
        ///returns root of the destination directory, without the name of the app as subdir 
        /// </summary>
        /// <returns></returns>
        public static string GetDataDirectoryProject()
        {
            string rootFolder;

            if (isRadomnetApp)
            {
                // Gives CommonApplicationData plus two fixed folders, each with a trailing
                // separator. The trailing separator is needed because Init appends the assembly
                // name without Path.Combine.
                rootFolder = string.Format("{1}{0}{2}{0}{3}{0}", System.IO.Path.DirectorySeparatorChar, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "MIVIRO", "RADOMNET");
            }
            else
            {
                // nonRadomnetSystemId adds a third folder level only when it is not empty.
                rootFolder = string.Format("{1}{0}{2}{0}", System.IO.Path.DirectorySeparatorChar, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "MIVIRO") + (!string.IsNullOrEmpty(nonRadomnetSystemId) ? nonRadomnetSystemId + System.IO.Path.DirectorySeparatorChar : "");                  
            }

            return rootFolder;
        }

        /// <summary>
        /// is it a radomnet app?
        /// </summary>
        public static void Set_isRadomnetApp(bool isRadomnetAppIn = true, string nonRadomnetSystemIdIn = "")
        {
            isRadomnetApp = isRadomnetAppIn;
            // Init reruns either way, so the stored paths take the new root. Passing false with no
            // id removes the third folder level.
            if (!isRadomnetApp)
            {
                nonRadomnetSystemId = nonRadomnetSystemIdIn;
            }
            Init();
        }

    }
}
