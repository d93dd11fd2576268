using System.Collections.Generic;
using System.Xml;
using Fensavex.Framework.Core;

namespace Fensavex.Game.Poker.GameLogic.Rules
{
    /// <summary>
    /// Reads the registry of the games that can be played (data\rules\games_registry.xml): each
    /// Game element names a game.
    /// </summary>
    public static class RulesLoader
    {
        private static List<string> _games = new List<string>();

        public static void LoadRules(string path, IFileService fileService)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(fileService.ReadAsString(path));

            _games.Clear();
            foreach (XmlNode node in document.DocumentElement.SelectNodes("Game"))
            {
                _games.Add(node.Attributes["Name"].Value);
            }
        }
    }
}
