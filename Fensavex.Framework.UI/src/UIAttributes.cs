using System;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.Serialization;

namespace Fensavex.Framework.UI
{
	/// <summary>
	/// This file defines a bunch of UI attributes
	/// </summary>


	#region UIEvent Attribute

	/// <summary>
    /// Base class for UIEvent attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
	public class HandleEventAttribute : Attribute
	{
		protected EventID _eventID;
        protected Type _type;

        /// <summary>
        /// The event category type
        /// </summary>
        public Type CategoryType
		{
			get { return _type; }
		}

        /// <summary>
        /// The eventID object
        /// </summary>
        public EventID EventID
		{
			get { return _eventID; }
		}

        /// <summary>
        /// Create the event category
        /// </summary>
        public virtual IEventCategory CreateCategory()
        {
            // Subclasses override this to supply a matching category. The base class returns null.
            return null;
        }
	}

    /// <summary>
    /// UI generic event attribute. 
    /// It tells UI manager what event a method can handle.
    /// You should always write UIEvent attribute with a handling method on critical path.
    /// The difference of events lies in the event category. It have generic event category and input event category.
    /// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class HandleGenericEventAttribute : HandleEventAttribute
	{
        /// <summary>
        /// Define a named UI generic event attribute
        /// </summary>
        /// <param name="eventID"> The event that UI handling method will be called when the event is raised </param>
        public HandleGenericEventAttribute(string eventID)
		{
			// The name must already be registered in EventIDCache. An unknown name fails at
			// construction, which happens when the attribute is read by reflection.
			_eventID = EventIDCache.GetEventIDByName(eventID);
            _type = typeof(GenericEventCategory);

			if (_eventID == null)
			{
				throw new Exception();
			}
		}

        /// <summary>
        /// Create the generic event category
        /// </summary>
        public override IEventCategory CreateCategory()
        {
            return new GenericEventCategory();
        }
	}

    /// <summary>
    /// UI input event attribute. 
    /// It tells UI manager what event a method can handle.
    /// You should always write UIInputEvent attribute with a handling method on critical path.
    /// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class HandleInputEventAttribute : HandleEventAttribute
    {
        private InputActionID _actionID;

        /// <summary>
        /// Define a named UI input event attribute
        /// </summary>
        /// <param name="eventID"> The event that UI handling method will be called when the event is raised </param>   
        /// <param name="actionID"> Action ID </param>   
        public HandleInputEventAttribute(string eventID,  InputActionID actionID)
		{
			// Input events need a registered event name as well as the action the handler responds
			// to. An unknown name throws in the same way as the generic attribute.
			_eventID = EventIDCache.GetEventIDByName(eventID);
            _actionID = actionID;
            _type = typeof(InputEventCategory);

			if (_eventID == null)
			{
				throw new Exception();
			}
		}

        /// <summary>
        /// Get the action ID
        /// </summary>
        /// <returns>The ActionID object</returns>
        public InputActionID ActionID
        {
            get { return _actionID; }
        }

        /// <summary>
        /// Create the input event category
        /// </summary>
        public override IEventCategory CreateCategory()
        {
            return new InputEventCategory();
        }
    }
	#endregion
}
