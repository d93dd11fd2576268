/*
 * Declares one method, Load, through which implementers receive their settings as a single string.
 */
using System;

namespace Fensavex.Framework.Achievements
{
    public interface IAchievementBankSettings
    {
        void Load(String xml);
    }
}
