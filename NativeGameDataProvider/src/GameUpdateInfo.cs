/*
 * Holds update details for a modded game. The installed flag is fixed when the object is built,
 * while Description, Url and UseUpdater are read on each access from the parent data, viewed as a
 * ModInfoInterface.
 */
using System;
using NativeGameDataProvider.XMLData;

namespace NativeGameDataProvider
{
    public class GameUpdateInfo : IGameData
    {
        BaseData parent;
        ModInfoInterface parentInterface;
        bool installed;

        public GameUpdateInfo(BaseData moddedGameData, bool isInstalled)
        {
            parent = moddedGameData;
            // The "as" cast gives null when moddedGameData is not a ModInfoInterface, and the
            // three pass-through properties then throw NullReferenceException.
            parentInterface = parent as ModInfoInterface;
            installed = isInstalled;
        }

        public bool Installed
        {
            get { return installed; }
        }
        
        public string Description
        {
            get { return parentInterface.DescriptionProperty; }
        }

        public string Url
        {
            get { return parentInterface.UrlProperty; }
        }

        public bool UseUpdater
        {
            get { return parentInterface.UseUpdaterProperty; }
        }
        #region IGameData Members

        public string Id
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion
    }
}
