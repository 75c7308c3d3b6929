/*
 * Loads a list of known programs from an XML file next to the assembly, and uses it to answer
 * whether a running executable drives the effects natively. The constructor deserializes the list
 * into data. Each entry's GameData element carries a "type" attribute, so NativeGameDataSerializer
 * can rebuild the right BaseData subclass. GetAvailableGames rebuilds knownGames, keyed by each
 * opened game's Id, from the NotInstalledProperly records and the XML entries. GetGameById and
 * IsAvailable read only that dictionary, so they find nothing until GetAvailableGames or IsNative
 * has run. IsNative can also store a new NotInstalledProperly record.
 */
using System;
using System.Collections.Generic;
using NativeGameDataProvider.XMLData;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.InteropServices;
using System.Reflection;

namespace NativeGameDataProvider
{
    [ComVisible(true)]
    [Guid("7C899DA6-19B4-409b-8AD2-D4A57E31401E")]
    public class NativeGameScanner : INativeSoftwareDetector
    {
        #region Xml Format Class
        public class NativeSoftwareInformation
        {
            public string FriendlyName;
            public string ExeName;
            public string WindowTitle;

            /// <summary>
            /// The serializer type lets this field hold any BaseData subclass, not just one fixed
            /// type.
            /// </summary>
            [XmlElement(Type = typeof(NativeGameDataSerializer))]
            public BaseData GameData;
        }
        #endregion

        public static string GetXmlFileLocation()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(NativeGameScanner).Assembly.Location), "NativeSoftwareInformation.xml");
        }

        #region Xml file parsing

        /// <summary>
        /// Bridges IXmlSerializable and the polymorphic BaseData. The implicit conversions let
        /// XmlSerializer move between the field type and this wrapper, and both map null to null.
        /// </summary>
        public class NativeGameDataSerializer : IXmlSerializable
        {
            BaseData parameters;
            public static implicit operator NativeGameDataSerializer(BaseData p)
            {
                if (p != null)
                    return new NativeGameDataSerializer(p);
                return null;
            }
            public static implicit operator BaseData(NativeGameDataSerializer p)
            {
                if (p != null)
                    return p.Parameters;
                return null;
            }

            public BaseData Parameters
            {
                get { return parameters; }
            }

            public NativeGameDataSerializer()
            {
            }
            public NativeGameDataSerializer(BaseData parameters)
            {
                this.parameters = parameters;
            }
            public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(XmlReader reader)
            {
                // The type name in the attribute must resolve through Type.GetType, which means an
                // assembly-qualified name unless the type is in this assembly or mscorlib.
                // ReadStartElement and ReadEndElement then step into and out of the wrapper
                // element around the inner object.
                Type type = Type.GetType(reader.GetAttribute("type"));
                reader.ReadStartElement();
                parameters = (BaseData)new XmlSerializer(type).Deserialize(reader);
                reader.ReadEndElement();
            }

            public void WriteXml(XmlWriter writer)
            {
                // ToString gives the full type name without the assembly, so ReadXml can only
                // resolve it for types that Type.GetType finds by that name alone.
                writer.WriteAttributeString("type", parameters.GetType().ToString());
                new XmlSerializer(parameters.GetType()).Serialize(writer, parameters);
            }
        }
        NativeSoftwareInformation[] data;

        public NativeGameScanner()
        {
            string loc = GetXmlFileLocation();
            // The file is required: without it construction fails, and there is no empty list to
            // fall back on.
            if (!File.Exists(loc))
                throw new FileNotFoundException("Content file not found", loc);
            using (StreamReader reader = new StreamReader(loc))
            {
                XmlSerializer x = new XmlSerializer(typeof(NativeSoftwareInformation[]));
                data = (NativeSoftwareInformation[])x.Deserialize(reader);
            }
        }

        #endregion

        /// <summary>
        /// Filled only by GetAvailableGames, and cleared at the start of each call.
        /// </summary>
        Dictionary<string, BaseData> knownGames = new Dictionary<string, BaseData>();
        public Dictionary<string, BaseData> GetAvailableGames()
        {
            knownGames.Clear();
            foreach (BaseData gd in NotInstalledProperly.Enumerate())
            {
                try
                {
                    // Any exception from Open is swallowed, so one broken entry does not stop the
                    // scan. The XML loop below runs second, so its entry overwrites a stored
                    // record that has the same Id.
                    IGameData egd = gd.Open();
                    if (egd != null)
                        knownGames[egd.Id] = gd;
                }
                catch (System.Exception)
                {
                }
            }
            IGameData gameData;
            foreach (NativeSoftwareInformation inf in data)
            {
                try
                {
                    if (inf.GameData == null)
                        continue;
                    gameData = inf.GameData.Open();
                    if (gameData != null)
                        knownGames[gameData.Id] = inf.GameData;
                }
                catch (System.Exception)
                {
                }
            }

            return knownGames;
        }

        /// <summary>
        /// Reopens the stored entry on every call, so each call returns a new object. Returns null
        /// for an id not seen by the last scan.
        /// </summary>
        public object GetGameById(string id)
        {
            BaseData gd = null;
            if(knownGames.TryGetValue(id, out gd))
                return gd.Open();
            return null;
        }

        public bool IsAvailable(string id)
        {
            return knownGames.ContainsKey(id);
        }

        public bool IsNative(string fullExePath, string windowTitle)
        {
            // Refreshes knownGames first, so IsNative always works on the current registry state.
            GetAvailableGames();
            foreach (BaseData baseGameData in knownGames.Values)
            {
                GameDataInterface iGameData = new GameDataInterface(baseGameData.Open());
                // Both sides are lowercased, so the path comparison ignores case. StandardGameData
                // ids are already lowercase.
                if (iGameData.Id.ToLower() != fullExePath.ToLower())
                    continue;

                // A native match returns true. A non-native match that has update info returns
                // false. A non-native match without update info falls through to the name check
                // below.
                if (iGameData.IsNative)
                    return true;
                if (iGameData.UpdateInfo != null)
                    return false;
            }

            // Fallback match on the file name alone, ignoring case. It is used when no known game
            // claimed the path.
            string exeName = System.IO.Path.GetFileName(fullExePath);
            foreach (NativeSoftwareInformation nsi in data)
            {
                if (exeName.Equals(nsi.ExeName, StringComparison.OrdinalIgnoreCase))
                {
                    // A null or empty WindowTitle matches any window. Otherwise it must appear
                    // anywhere in windowTitle, ignoring case, so "Game" matches "My Game v1.2".
                    if (nsi.WindowTitle == null
                        || string.Empty.Equals(nsi.WindowTitle)
                        || windowTitle.IndexOf(nsi.WindowTitle, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Records the path and friendly name through Store before reporting the
                        // program as native.
                        NotInstalledProperly niip = new NotInstalledProperly();
                        niip.FullExePath = fullExePath;
                        niip.FriendlyName = nsi.FriendlyName;
                        niip.Store();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The version argument is not used. Only the first entry with a matching friendly name is
        /// checked. Open returning null, or any exception (including a null GameData), gives false.
        /// </summary>
        public bool IsInstalled(string friendlyName, string version)
        {
            foreach (NativeSoftwareInformation gi in data)
            {
                if (friendlyName.Equals(gi.FriendlyName, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        return gi.GameData.Open() != null;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            return false;
        }
    }
}
