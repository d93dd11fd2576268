using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Fensavex.Framework.Core
{
    #region Content
    /// <summary>
    /// Delegate provider for extended XML
    /// </summary>
    public interface IDelegateProvider
    {
        /// <summary>
        /// Returns an untyped delegate, so callers must cast it to the signature they expect.
        /// </summary>
        System.Delegate GetDelegateByName(String delegateName);
    }

    /// <summary>
    /// Configuration loader, used to initialize services library
    /// </summary>
    public interface IConfigurationLoaderService
    {
        /// <summary>
        /// Load settings to resolve dependency
        /// </summary>
        /// <param name="settingsData">Data with sttings</param>
        void LoadSettings(String settingsData);
    }
    #endregion
}
