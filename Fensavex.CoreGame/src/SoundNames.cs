namespace Fensavex.Game.Poker
{
    /// <summary>
    /// Cue names of the XACT sound bank (data\sound\soundbank.xsb).
    /// </summary>
    public static class SoundNames
    {
        public const string Music_UI = "Music_UI";
        public const string UI_Press = "UI_Press";
        public const string UI_Focus = "UI_Focus";
        public const string UI_Select = "UI_Select";
    }

    /// <summary>
    /// Category names of the XACT project (data\sound\xnapoker.xgs).
    /// </summary>
    public static class SoundCategory
    {
        public const string Music = "Music";
        public const string Sound = "Sound";
    }
}
