using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Zentevik.velbeLio.Incubator.ControlPanel;
using Zentevik.velbeLio.Incubator.ControlPanel.Interfaces;

namespace Zentevik.velbeLio.Incubator.ControlPanel
{
    /// <summary>
    /// Class that enumerates over the plug-ins that exist in the list of supplied paths
    /// </summary>
    public class PanelEnumerator : IEnumerable<PanelInterface>
    {
        private static bool InterfaceFilter(Type typeObj, Object criteriaObj)
        {
            if (typeObj.ToString() == criteriaObj.ToString())
                return true;
            else
                return false;
        }

        // Shared constants 
        private const string FileFilter = "*Panel.dll";

        /// <summary>
        /// For strongly named assemblies, verifies the assembly
        /// matches its strong name used at compilation time.  
        /// </summary>
        /// <remarks>
        /// Verification fails if the assembly was loaded from a   
        /// partial-trust location - it must be full-trust.
        /// </remarks>
        /// <param name="wszFilePath">Path to the assembly to verify</param>
        /// <param name="fForceVerification">
        /// Ignores system-wide registry indicating whether the
        ///  verification should be performed.
        /// </param>
        /// <param name="pfWasVerified" >Indicates whether the 
        /// verification was carried out</param>
        [DllImport("mscoree.dll", CharSet = CharSet.Unicode)]
        private static extern bool StrongNameSignatureVerificationEx(string wszFilePath, bool fForceVerification,
            ref bool pfWasVerified);

        private IEnumerable<string> SearchPath;
        private List<PanelInterface> PanelList;

        /// <summary>
        /// Creates an enumerator over the panels found in the given paths
        /// </summary>
        public PanelEnumerator(IEnumerable<string> searchPath)
        {
            SearchPath = searchPath;
        }

        private static PanelAssemblyInterface loadAssemblyInterface(string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);

            return PanelAssemblyInterface.Create(assembly);
        }

        private void enumerateOverDirectories()
        {
            PanelList = new List<PanelInterface>();
            foreach (string path in SearchPath)
            {
                try
                {
                    string[] dllFiles = Directory.GetFiles(path, FileFilter);
                    foreach (string dllFile in dllFiles)
                    {
                        try
                        {
                            loadPanelsFromAssembly(Path.GetFullPath(dllFile), PanelList);
                        }
                        catch (Exception)
                        { }
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Load panels from the given assembly and adds a verified set to the list
        /// </summary>
        public static void loadPanelsFromAssembly(string dllFile, List<PanelInterface> panels)
        {
            Assembly asm = Assembly.GetAssembly(typeof(Zentevik.velbeLio.Incubator.ControlPanel.rentaTo));
            if (!verifyAssembly(dllFile, asm.GetName().GetPublicKeyToken()))
                return;

            PanelAssemblyInterface panelAssemblyInterface = loadAssemblyInterface(dllFile);

            // Might as well continue, there's nothing we can do anyway
            if (panelAssemblyInterface == null)
                return;

            // Provide the results to the client that initialized us
            panels.AddRange(panelAssemblyInterface.Panels);
        }

        /// <summary>
        /// Verify the validity of a given assembly
        /// </summary>
        /// <remarks>
        /// This function uses a call to unmanaged code so the calling code must have unmanaged
        /// code permissions </remarks>
        public static bool verifyAssembly(string assemblyPath, byte[] expectedToken)
        {
            Assembly pluginAssembly = Assembly.LoadFile(assemblyPath);
            byte[] pluginToken = pluginAssembly.GetName().GetPublicKeyToken();
            if(compareArray(pluginToken, expectedToken))
            {
                bool verified = false;

                return StrongNameSignatureVerificationEx(assemblyPath, true, ref verified);
            }

            return false;
        }

        private static bool compareArray(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
            {
                return false;
            }

            for(int count = 0; count < array1.Length; count++)
            {
                if(array1[count] != array2[count])
                {
                    return false;
                }
            }

            return true;

        }

        #region IEnumerable<PanelInterface> Members

        public IEnumerator<PanelInterface> GetEnumerator()
        {
            enumerateOverDirectories();
            return PanelList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            enumerateOverDirectories();
            return PanelList.GetEnumerator();
        }
        #endregion

    }
}
