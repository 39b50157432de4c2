using Microsoft.Win32; // Required for Registry access
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvnoBex.Core.Utils
{
    /// <summary>
    /// FileAssociation is a class to create file assosiation for files.
    /// </summary>
    public sealed class FileAssociation
    {
        // extention(s)

        /// <summary>
        /// Default .csl extention.
        /// </summary>
        public const string EXTENSION_CSL = "csl";

        // Win32 Function Imports
        [DllImport("Kernel32.dll")]
        private static extern uint GetShortPathName(string lpszLongPath,
            [Out] StringBuilder lpszShortPath, uint cchBuffer);

        /// <summary>
        /// Gets the product name.
        /// </summary>
        public string ProductName { get; }

        // Get the path to the executable
        // Must get the short file name due to a bug in Windows XP:
        // http://support.microsoft.com/default.aspx?scid=kb;en-us;263269
        /// <summary>
        /// Gets the executable path.
        /// </summary>
        public string ExecutablePath { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileAssociation"/>
        /// </summary>
        /// <param name="productName">Product name.</param>
        /// <param name="executablePath">Executable path.</param>
        public FileAssociation(string productName, string executablePath)
        {
            // Neither value is checked here; an empty ProductName later makes Associate write only
            // the bare extension key.
            this.ProductName = productName;
            this.ExecutablePath = executablePath;
        }

        /// <summary>
        /// Associate file extention with program.
        /// </summary>
        /// <param name="extension">Extension.</param>
        /// <param name="description">Description.</param>
        /// <param name="icon">Icon.</param>
        public void Associate(string extension, string description, string icon)
        {
            if (!string.IsNullOrEmpty(extension))
            {
                // The default value of the extension key names the ProgID, so it is written first;
                // with an empty ProductName it is still written, but no ProgID key is made.
                using RegistryKey extensionKey = Registry.ClassesRoot.CreateSubKey(extension);
                extensionKey.SetValue("", ProductName);

                if (!string.IsNullOrEmpty(ProductName))
                {
                    using RegistryKey key = Registry.ClassesRoot.CreateSubKey(ProductName);
                    if (!string.IsNullOrEmpty(description))
                    {
                        key.SetValue("", description);
                    }
                    if (!string.IsNullOrEmpty(icon))
                    {
                        // The icon path is shortened so that paths with spaces do not need quoting
                        // in the registry value.
                        using RegistryKey iconKey = key.CreateSubKey("DefaultIcon");
                        iconKey.SetValue("", this.ToShortPathName(icon));
                    }

                    // The executable is shortened, but "%1" stays quoted, so a document path with
                    // spaces still arrives as one argument.
                    using RegistryKey commandKey = key.CreateSubKey("Shell\\Open\\Command");
                    commandKey.SetValue("", ToShortPathName(ExecutablePath) + " \"%1\"");
                }
            }
        }

        /// <summary>
        /// Check is file extension is associated with this program.
        /// </summary>
        /// <param name="extension">Extension.</param>
        /// <returns>Boolean value.</returns>
        public bool IsAssociated(string extension)
        {
            // Only tests whether the extension key exists, not whether it points at ProductName.
            using RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension, false);
            return (key != null);
        }

        /// <summary>
        /// Removes association for a given extension.
        /// </summary>
        /// <param name="extension">Extension.</param>
        public void Remove(string extension)
        {
            // Remove association; a key that is missing is passed over.
            Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
            // Deletes the ProgID key as well as the extension key, so any other extension mapped
            // to the same ProductName loses its open command too. An empty ProductName has no
            // ProgID key, as in Associate.
            if (!string.IsNullOrEmpty(ProductName))
            {
                Registry.ClassesRoot.DeleteSubKeyTree(ProductName, false);
            }
        }

        private string ToShortPathName(string longName)
        {
            // 1024 characters are reserved for the result; the return value of GetShortPathName is
            // ignored, so a failed or too-long lookup yields an empty string.
            var shortNameBuffer = new StringBuilder(1024);
            var bufferSize = (uint)shortNameBuffer.Capacity;
            _ = GetShortPathName(longName, shortNameBuffer, bufferSize);
            return shortNameBuffer.ToString();
        }
    }
}
