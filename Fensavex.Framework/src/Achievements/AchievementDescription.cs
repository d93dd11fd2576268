/*
 * Holds the fixed data for drawing one achievement: its ID, icon path, icon material name, icon
 * size and two description identifiers. Every value is set once in the constructor and only read
 * afterwards, since no setters exist.
 */
using Microsoft.Xna.Framework;
using Fensavex.Framework.Serialization.Xml;

namespace Fensavex.Framework.Achievements
{
  #region Class that represents achievement render description
  public class AchievementDescription
  {
    public AchievementDescription(uint achievementID, string iconPath, string shortDescriptionID,
      string fullDescriptionID, string iconMaterialName, Vector2 iconSize)
    {
      _achievementID = achievementID;
      _iconPath = iconPath;
      _shortDescriptionID = shortDescriptionID;
      _fullDescriptionID = fullDescriptionID;
      _iconMaterialName = iconMaterialName;
      _iconSize = iconSize;
    }

    public uint AchievementID
    {
      get { return _achievementID; }
    }

    public string IconPath
    {
      get { return _iconPath; }
    }

    /// <summary>
    /// Returns the identifier passed as shortDescriptionID unchanged; no display text is looked up
    /// here, and FullDescription works the same way.
    /// </summary>
    public string ShortDescription
    {
      get { return _shortDescriptionID; }
    }

    public string FullDescription
    {
      get { return _fullDescriptionID; }
    }

    public string IconMaterialName
    {
      get { return _iconMaterialName; }
    }

    public Vector2 IconSize
    {
      get { return _iconSize; }
    }

    private uint _achievementID;
    private string _iconPath;
    private string _shortDescriptionID;
    private string _fullDescriptionID;
    private string _iconMaterialName;
    private Vector2 _iconSize;
  }
  #endregion
}
