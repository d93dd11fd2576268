namespace Fensavex.Framework.Core.Leaderboards
{
    public partial class LederboardYearExpireController : ILeaderboardExpireController
    {
    }
}
