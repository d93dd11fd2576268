namespace Fensavex.Framework.UI
{
    /// <summary>
    /// An interface used by UI objects that require a unique ID.
    /// </summary>
    public interface IUnique
    {
        /// <summary>
        /// The ID has to stay unique among UI objects.
        /// </summary>
        ulong UniqueID
        {
            get;
            set;
        }
    }
}
