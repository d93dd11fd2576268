/*
 * Reads leaderboard definitions from an XML string and registers each one with the leaderboard
 * service obtained from GameServiceHelper. Every leaderboard element under a root leaderboards
 * element becomes one LeaderboardInfo built by ParseLeaderboard, whose expire controller is
 * created by reflection from a type name.
 */
using System;

namespace Fensavex.Framework.Core.Leaderboards
{
    public class LeaderboardsHelper
    {
        #region Fields
        private static readonly string _leaderboards = "leaderboards/leaderboard";
        private static readonly string _id = "id";
        private static readonly string _expController = "expire_controller";
        private static readonly string _numRows = "number_of_rows";
        #endregion

        #region Methods
        public static void InitializeLeaderboards(string xml)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // With no resolver, LoadXml fetches no external resource that the XML refers to.
            document.XmlResolver = null;
            document.LoadXml(xml);

            System.Xml.XmlNodeList nodeList = document.SelectNodes(_leaderboards);

            // With no matching elements the service is never requested.
            if (nodeList.Count == 0)
            {
                return;
            }

            ILeaderboardService leaderboardService = (ILeaderboardService)GameServiceHelper.GetService(typeof(ILeaderboardService));
            foreach (System.Xml.XmlNode node in nodeList)
            {
                leaderboardService.RegisterLeaderboard(LeaderboardsHelper.ParseLeaderboard(node));
            }
        }

        private static LeaderboardInfo ParseLeaderboard(System.Xml.XmlNode xml)
        {
            // The id, expire_controller and number_of_rows children must all be present and the
            // numbers must parse as int, or parsing throws; only the first match of each is read.
            int id = int.Parse(xml.SelectNodes(_id)[0].InnerText);
            string expControllerName = xml.SelectNodes(_expController)[0].InnerText;
            Type expControllerType = TypeHelper.GetPrivateType(expControllerName, true);
            // The named type must implement ILeaderboardExpireController and have a public
            // parameterless constructor; each leaderboard gets its own new instance.
            ILeaderboardExpireController expController = (ILeaderboardExpireController)Activator.CreateInstance(expControllerType);
            int numberOfRows = int.Parse(xml.SelectNodes(_numRows)[0].InnerText);

            return new LeaderboardInfo(id, expController, numberOfRows);
        }
        #endregion
    }
}
