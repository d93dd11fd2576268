/*
 * Base event argument type that adds an IsUsable flag, which starts true and can be changed by
 * callers or by subclasses through the protected field.
 */
using System;

namespace Fensavex.Framework.Event
{
  #region Base class for core components arguments
  public class EventComponentArgs : EventArgs
  {
    #region Constructors
    public EventComponentArgs()
    {
    }
    #endregion

    #region Public members
    public bool IsUsable
    {
      get { return _isUsable; }
      set { _isUsable = value; }
    }
    #endregion

    #region Fields
    protected bool _isUsable = true;
    #endregion
  }
  #endregion
}
