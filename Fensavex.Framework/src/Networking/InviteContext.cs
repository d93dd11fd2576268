using System;

namespace Fensavex.Framework.Networking
{
  /// <summary>
  /// Class that holds data provided by the platform when user accepts an invitation
  /// </summary>
  /// <remarks>
  /// This class only holds actual invitation data. When the actual invite is handled,
  /// we must create game session in managed thread, that's why I create this class,
  /// so it could be handled in game thread.
  /// </remarks>
  public class InviteContext 
  {
    #region Constructors
    /// <summary>
    /// Stores the platform's accepted-invite arguments so the session can be created later on the
    /// game thread.
    /// </summary>
    public InviteContext(UInt32 contextID, Microsoft.Xna.Framework.Net.InviteAcceptedEventArgs args)
    {
      _contextID = contextID;
      _acceptedArgs = args;
    }
    #endregion

    #region Public members
    public UInt32 ContextID
    {
      get { return _contextID; }
    }

    public Microsoft.Xna.Framework.Net.InviteAcceptedEventArgs Args
    {
      get { return _acceptedArgs; }
    }

    /// <summary>
    /// IDs start at 1. The increment is not atomic, so calls from several threads at once can
    /// produce the same ID, and after UInt32.MaxValue the value wraps to 0.
    /// </summary>
    public static UInt32 GenerateContextID()
    {
      CurrentContextID++;

      return CurrentContextID;
    }
    #endregion

    #region Fields
    UInt32 _contextID;
    Microsoft.Xna.Framework.Net.InviteAcceptedEventArgs _acceptedArgs;

    static UInt32 CurrentContextID = 0;
    #endregion
  }
}
