/*
 * Wraps an object of any type that has the expected members and reaches them by reflection. The
 * constructor looks up every member once, and each accessor then reads or invokes the stored
 * lookup on the target. Profile objects returned by the target are wrapped in GameProfileInterface
 * the same way. IsNative and UpdateInfo are optional, so their lookups may be null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NativeGameDataProvider
{
	public class GameDataInterface : InterfaceBase
    {
        PropertyInfo friendlyName;
        PropertyInfo selectedProfile;
        PropertyInfo gameId;
        PropertyInfo tooltip;
        PropertyInfo date;
        PropertyInfo group;
        MethodInfo iconIndex;
        PropertyInfo publisher;
        PropertyInfo version;
        PropertyInfo icon;
        MethodInfo enumerateProfiles;
        PropertyInfo isNative;
        PropertyInfo gameUpdateInfo;

        public GameDataInterface(Object target) : base(target)
        {          
            this.friendlyName = FindProperty("FriendlyName", typeof(string));
            // SelectedProfile is looked up directly with no type check, and a target without it
            // fails construction with NotImplementedException.
            this.selectedProfile = target.GetType().GetProperty("SelectedProfile");
            if (selectedProfile == null)
                throw new NotImplementedException("SelectedProfile");
            this.gameId = FindProperty("Id", typeof(string));
            this.tooltip = FindProperty("Tooltip", typeof(string));
            this.date = FindProperty("Date", typeof(DateTime));
            this.group = FindProperty("Group", typeof(string));
            this.iconIndex = FindMethod("IconIndex", new Type[] { typeof(ImageList) });
            this.publisher = FindProperty("Publisher", typeof(string));
            this.version = FindProperty("Version", typeof(string));
            this.icon = FindProperty("Icon", typeof(Icon));
            this.enumerateProfiles = FindMethod("EnumerateProfiles", Type.EmptyTypes);
            // These two may be absent, so their getters and setter test for null before use.
            this.isNative = FindPropertyIfExists("IsNative", typeof(bool));
            this.gameUpdateInfo = FindPropertyIfExists("UpdateInfo", typeof(object));
        }

        public string FriendlyName
        {
            get { return (string)friendlyName.GetValue(target, null); }
        }
        
        /// <summary>
        /// A null profile on the target stays null instead of being wrapped.
        /// </summary>
        public GameProfileInterface SelectedProfile
        {
            get 
            {
                var profile = selectedProfile.GetValue(target, null);
                if (profile != null)
                    return new GameProfileInterface(profile); 
                else
                    return null;
            }

            // The setter reads the wrapped object out of the given wrapper, so it needs a non-null
            // profile.
            set
            {
                selectedProfile.SetValue(target, value.target, null);
            }
        }

        public string Id
        {
            // Ids are lower-cased so that comparisons with other ids ignore case.
            get { return gameId.GetValue(target, null).ToString().ToLower(); }
        }

        public string Tooltip
        {
            get { return (string)tooltip.GetValue(target, null); }
        }

        public DateTime Date
        {
            get { return (DateTime)date.GetValue(target, null); }
        }


        public string Group
        { 
            get 
            {
                // A null group is shown as "Unknown".
                string group = (string)this.group.GetValue(target, null);
                if (group == null)
                    group = "Unknown";
                return group;
            } 
        }

        public int IconIndex(ImageList imageList)
        {
            return (int)iconIndex.Invoke(target, new object[] { imageList });
        }

        public string Publisher
        {
            get { return (string)publisher.GetValue(target, null); }
        }

        public string Version
        {
            get { return (string)version.GetValue(target, null); }
        }

        public Icon Icon
        {
            get { return (Icon)icon.GetValue(target, null); }
        }

        public IEnumerable<GameProfileInterface> EnumerateProfiles()
        {
            // The target method is invoked only when enumeration starts, and its result must be
            // castable to IEnumerable<object>.
            foreach(var profile in (IEnumerable<object>)enumerateProfiles.Invoke(this.target, null))
            {
                yield return new GameProfileInterface(profile);
            }
        }

        public bool IsNative
        {
            // A target without IsNative counts as not native.
            get { return isNative != null && (bool)isNative.GetValue(target, null); }          
        }

        public object UpdateInfo
        {
            get 
            {
                return gameUpdateInfo != null ? gameUpdateInfo.GetValue(target, null) : null;
            }
            set
            {
                // Writes are skipped without error if the property is missing or read-only.
                if (gameUpdateInfo != null && gameUpdateInfo.CanWrite)                
                    gameUpdateInfo.SetValue(target, value, null);               
            }
        }
    }
}
