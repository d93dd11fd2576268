/*
 * Carries the settings for hosting a network session: player limits, host migration and
 * join-in-progress flags, game rules and a matchmaking helper. All values are fixed by the
 * constructor and exposed read-only.
 */
namespace Fensavex.Framework.Networking
{
  #region Structure that holds data necessary for session host creation
  public class HostSessionData 
  {
    /// <summary>
    /// The argument order puts host migration before join-in-progress, unlike
    /// SessionMatchmakingParams; swapping them goes unnoticed by the compiler.
    /// </summary>
    public HostSessionData(int maxPlayers, int privateSlots, bool allowHostMigration,
      bool allowJoinInProgress, object rules, IMatchMakingHelper helper)
    {
      _maxPlayers = maxPlayers;
      _privateSlots = privateSlots;
      _allowHostMigration = allowHostMigration;
      _allowJoinInProgress = allowJoinInProgress;
      _rules = rules;
      _helper = helper;
    }

    public int MaxPlayers
    {
      get { return _maxPlayers; }
    }

    /// <summary>
    /// Stored as given; nothing here checks it against MaxPlayers.
    /// </summary>
    public int PrivateSlots
    {
      get { return _privateSlots; }
    }

    public bool AllowHostMigration
    {
      get { return _allowHostMigration; }
    }

    public bool AllowJoinInProgress
    {
      get { return _allowJoinInProgress; }
    }

    /// <summary>
    /// Rules is typed as object, so its contents are not checked here; whatever reads it must cast
    /// it to the type it expects.
    /// </summary>
    public object Rules
    {
      get { return _rules; }
    }

    public IMatchMakingHelper Helper
    {
      get { return _helper; }
    }
  
    #region Fields
    private int _maxPlayers;
    private int _privateSlots;
    private bool _allowHostMigration;
    private bool _allowJoinInProgress;
    private object _rules;
    private IMatchMakingHelper _helper;
    #endregion
  }
  #endregion
}
