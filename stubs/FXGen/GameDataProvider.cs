// Stand-in for the game data provider of FXGen, the outside effects program, which these machines
// lack. It answers the members that the software panel looks up by name (GameDataAssemblyInterface,
// GameDataInterface, GameProfileInterface). Its games come from FXGenGames.txt beside it, a line per
// game: executable path|name|publisher|version|group|selected profile. Each game has the profiles
// "Disabled", "First-person Shooter" (light, fan, rumble), "Racer" (light, fan) and "Ambient"
// (light); setting a game's SelectedProfile writes it back to the file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FXGen
{
    public class Profile
    {
        readonly string[] effects;

        public Profile(string name, params string[] effects)
        {
            Name = name;
            this.effects = effects;
        }

        public string Name { get; private set; }

        public bool SupportsEffect(string effect)
        {
            return effects.Contains(effect);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class Game
    {
        internal static readonly Profile[] Profiles =
        {
            new Profile("Disabled"),
            new Profile("First-person Shooter", "light", "fan", "rumble"),
            new Profile("Racer", "light", "fan"),
            new Profile("Ambient", "light"),
        };

        readonly GameDataProvider provider;
        internal string[] Fields;

        internal Game(GameDataProvider provider, string[] fields)
        {
            this.provider = provider;
            Fields = fields;
        }

        public string Id { get { return Fields[0].ToLower(); } }
        public string FriendlyName { get { return Fields[1]; } }
        public string Publisher { get { return Fields[2]; } }
        public string Version { get { return Fields[3]; } }
        public string Group { get { return Fields[4]; } }
        public string Tooltip { get { return Fields[0]; } }
        public DateTime Date { get { return File.GetLastWriteTime(Fields[0]); } }
        public Icon Icon { get { return Icon.ExtractAssociatedIcon(Fields[0]); } }

        public object SelectedProfile
        {
            get { return Profiles.FirstOrDefault(p => p.Name == Fields[5]) ?? Profiles[0]; }
            set
            {
                Fields[5] = ((Profile)value).Name;
                provider.Save();
            }
        }

        public IEnumerable<object> EnumerateProfiles()
        {
            return Profiles;
        }

        public int IconIndex(ImageList imageList)
        {
            return -1;
        }
    }

    public class GameDataProvider
    {
        readonly string file = Path.Combine(Path.GetDirectoryName(typeof(GameDataProvider).Assembly.Location), "FXGenGames.txt");
        readonly List<Game> games = new List<Game>();

        public GameDataProvider()
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split('|');
                if (fields.Length == 6 && !line.StartsWith("#"))
                    games.Add(new Game(this, fields));
            }
        }

        internal void Save()
        {
            File.WriteAllLines(file, new[] { "# executable path|name|publisher|version|group|selected profile" }
                .Concat(games.Select(g => string.Join("|", g.Fields))));
        }

        public IEnumerable<object> Enumerate()
        {
            return games.Where(g => File.Exists(g.Fields[0])).Cast<object>().ToList();
        }

        public void StartMonitoring(EventHandler gameDataChangedHandler)
        {
        }

        public void StopMonitoring()
        {
        }

        public object GetGameById(string id)
        {
            return games.FirstOrDefault(g => g.Id == id);
        }

        public bool IsAvailable(string id)
        {
            return GetGameById(id) != null;
        }
    }
}
