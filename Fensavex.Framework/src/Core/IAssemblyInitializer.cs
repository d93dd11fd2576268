namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Generic interface for assembly initializer worker
    /// </summary>
    public interface IAssemblyInitializer
    {
        /// <summary>
        /// Initialize of assembly
        /// </summary>
        void Initialize();
    }
}
