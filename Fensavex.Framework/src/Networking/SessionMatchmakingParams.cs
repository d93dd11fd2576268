/*
 * Holds read-only matchmaking settings for a session: total and private player counts plus
 * join-in-progress and host-migration flags, all set once by the constructor.
 */
namespace Fensavex.Framework.Networking
{
  #region Structure that holds session mathmaking parameters
  public class SessionMatchmakingParams
  {
    /// <summary>
    /// The flags are taken join-in-progress first, then host migration, and both are bool, so
    /// swapped arguments still compile.
    /// </summary>
    public SessionMatchmakingParams(int totalPlayerCount, int privateSlotCount,
      bool allowJoinInProgress, bool allowHostMigration)
    {
      _totalPlayerCount = totalPlayerCount;
      _privateSlotCount = privateSlotCount;
      _allowJoinInProgress = allowJoinInProgress;
      _allowHostMigration = allowHostMigration;
    }

    public int TotalPlayerCount
    {
      get { return _totalPlayerCount; }
    }

    public int PrivateSlotCount
    {
      get { return _privateSlotCount; }
    }

    public bool AllowJoinInProgress
    {
      get { return _allowJoinInProgress; }
    }

    public bool AllowHostMigration
    {
      get { return _allowHostMigration; }
    }
    #region Private members
    private int _totalPlayerCount;
    private int _privateSlotCount;
    private bool _allowJoinInProgress;
    private bool _allowHostMigration;
    #endregion
  }
  #endregion
}
