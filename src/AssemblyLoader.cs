using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Loads assemblies embedded as resources and keeps them by full name so GetLoadedAssembly can
/// return them later.
/// </summary>
public class AssemblyLoader
{
    /// <summary>   
    /// Loads an assembly that has been compiled into the main executable   
    /// file as an embedded resource. If it cannot be loaded from memory,   
    /// it is saved to a temporary file whose name is specified by   
    /// targetFilename and loaded from there.  
    /// </summary>   
    /// <param name="resourceName">The name of the embedded   
    /// assembly/library.</param>   
    /// <param name="targetFilename">The file name of the target   
    /// file to save the resource to.</param>   
    public static void LoadEmbeddedAssembly(string resourceName, string targetFilename)
    {

        // The map is created on first use, so GetLoadedAssembly must cope with it being null.
        if (_loadedAssemblies == null)
        {
            _loadedAssemblies = new Dictionary<string, Assembly>();
        }
        byte[] ba = null;
        Assembly loadedAssembly = null;
        Assembly curAsm = Assembly.GetExecutingAssembly();
        using (Stream stm = curAsm.GetManifestResourceStream(resourceName))
        {
            // Either the file does not exist or it is not marked as embedded resource   
            if (stm == null)
                throw new Exception(resourceName + " is not found in Embedded Resources.");

            // Get byte[] from the file from embedded resource   
            ba = new byte[(int)stm.Length];
            stm.Read(ba, 0, (int)stm.Length);
            // Loading from memory is tried first; any failure falls through to the temp file path
            // below.
            try
            {
                loadedAssembly = Assembly.Load(ba);
                _loadedAssemblies.Add(loadedAssembly.FullName, loadedAssembly);
                return;
            }
            catch
            {

            }
        }
        bool fileOk = false;
        string tempFile = "";

        using (var sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider())
        {
            // The hash is uppercase hex without separators, e.g. "AB-CD-EF" becomes "ABCDEF".
            string fileHash = BitConverter.ToString(sha1.ComputeHash(ba)).Replace("-", string.Empty);

            tempFile = Path.GetTempPath() + targetFilename;
            // An existing temp file is reused only when its hash matches the embedded bytes;
            // otherwise it is written again.
            if (File.Exists(tempFile))
            {
                byte[] bb = File.ReadAllBytes(tempFile);
                string fileHash2 = BitConverter.ToString(sha1.ComputeHash(bb)).Replace("-", string.Empty);

                if (fileHash == fileHash2)
                {
                    fileOk = true;
                }
                else
                {
                    fileOk = false;
                }
            }
            else
            {
                fileOk = false;
            }
        }

        if (!fileOk)
        {
            System.IO.File.WriteAllBytes(tempFile, ba);
        }
        loadedAssembly = Assembly.LoadFile(tempFile);
        _loadedAssemblies.Add(loadedAssembly.FullName, loadedAssembly);
    }

    private static Dictionary<String, Assembly> _loadedAssemblies;
    /// <summary>
    /// Returns null when nothing has been loaded or no assembly has this full name.
    /// </summary>
    public static Assembly GetLoadedAssembly(string fullName)
    {
        if (_loadedAssemblies == null || _loadedAssemblies.Count == 0)
        {
            return null;
        }
        if (_loadedAssemblies.ContainsKey(fullName))
        {
            return _loadedAssemblies[fullName];
        }
        return null;
    }
}
