/*
 * Holds one game's display data, copied from a GameDataInterface at construction, together with
 * the provider it came from. Id and IsNative stay fixed, while the other fields and the provider
 * can be overwritten when SoftwareConfigurationPanelManager merges entries reported by several
 * providers.
 */
using System;
using NativeGameDataProvider;

namespace SoftwareConfigurationPanel
{
    public class UIGameInfo
    {
        private GameDataAssemblyInterface dataProvider;

        public GameDataAssemblyInterface DataProvider
        {
            get { return dataProvider; }
            set { dataProvider = value; }
        }

        private bool isNative;
        private string publisher;
        private string version;
        private string group;
        private string friendlyName;
        private GameUpdateInfo updateInfo;
        private string id;

        public string Publisher
        {
            get { return publisher; }
            set { publisher = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string Group
        {
            get { return group; }
            set { group = value; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set { friendlyName = value; }
        }

        public string Id
        {
            get { return id; }
        }

        public bool IsNative
        {
            get { return isNative; }
        }

        public GameUpdateInfo UpdateInfo
        {
            get { return updateInfo; }
            set { updateInfo = value; }
        }

        /// <summary>
        /// Fetches a fresh interface from the current provider on every read and, when update info
        /// is stored, writes it onto that object, so update info merged from another provider
        /// reaches the returned interface.
        /// </summary>
        public GameDataInterface GameInterface
        {
            get 
            {
                GameDataInterface dataInterface = dataProvider.GetGameById(id);
                if (updateInfo != null)
                {
                    dataInterface.UpdateInfo = updateInfo;
                }
                return dataInterface; 
            }
        }

        public UIGameInfo(GameDataAssemblyInterface dataProvider, GameDataInterface data)
        {
          this.dataProvider = dataProvider;
          id = data.Id;
          isNative = data.IsNative;
          // The as cast leaves updateInfo null when the source's update info is not a
          // GameUpdateInfo.
          updateInfo = data.UpdateInfo as GameUpdateInfo;
          publisher = data.Publisher;
          version = data.Version;
          group = data.Group;
          friendlyName = data.FriendlyName;
        }
    }
}
