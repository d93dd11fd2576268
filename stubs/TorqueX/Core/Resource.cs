// Plain stand-in for the Torque X engine (not rebuilt): a handle to a loaded resource, which may
// be empty.

namespace GarageGames.Torque.Core
{
    /// <summary>
    /// Holds one loaded resource.
    /// </summary>
    public class InternalResource<T> where T : class
    {
        private T _instance;

        public InternalResource(T instance)
        {
            _instance = instance;
        }

        public T Instance
        {
            get { return _instance; }
        }
    }

    /// <summary>
    /// Handle to a resource; empty when made from null.
    /// </summary>
    public class Resource<T> where T : class
    {
        private InternalResource<T> _resource;

        public Resource(InternalResource<T> resource)
        {
            _resource = resource;
        }

        public T Instance
        {
            get { return (_resource == null) ? null : _resource.Instance; }
        }

        public bool IsNull
        {
            get { return Instance == null; }
        }
    }
}
