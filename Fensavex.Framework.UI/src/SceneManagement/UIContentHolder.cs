/*
 * Loads font descriptions from XML and keeps the loaded fonts in a table keyed by font name;
 * GetFont returns the stored font, or null for an unknown name. Both members are explicit
 * interface implementations, reachable only through IUIFontHolderSettings and
 * IUIContentHolderService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Fensavex.Framework;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Base;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Util;
using GarageGames.Torque.SceneGraph;

namespace Fensavex.Framework.UI.SceneManagement
{
    public class UIContentHolder : IUIContentHolderService, IUIFontHolderSettings
    {
        List<UIFontDescription> _fontBank;
        Hashtable _fonts;
        Rectangle _clientBounds;

        public UIContentHolder(Game game)
        {
            _fontBank = new List<UIFontDescription>();
            _fonts = new Hashtable();
            // The window bounds are copied once here and are not refreshed afterwards.
            _clientBounds = game.Window.ClientBounds;
        }
        /// <summary>
        /// Each call replaces the description list but adds to the existing font table, so a name
        /// already present, from this XML or an earlier call, makes Hashtable.Add throw.
        /// </summary>
        void IUIFontHolderSettings.Load(string xml)
        {
            UIContentLoader loader = new UIContentLoader();
            _fontBank = loader.Load(xml);
            for (int i = 0; i < _fontBank.Count; ++i)
            {
                _fonts.Add(
                    _fontBank[i].FontName,
                    loader.LoadFont(_fontBank[i].FontType, _fontBank[i].FontPath));
            }
        }

        object IUIContentHolderService.GetFont(string FontName)
        {
            // A null FontName makes Hashtable.Contains throw rather than return null.
            object returnValue = null;
            if (_fonts.Contains(FontName))
            {
                returnValue = _fonts[FontName];
            }
            return returnValue;
        }

    }

}
