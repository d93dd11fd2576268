/*
 * Registers an object's attributed handler methods into event categories and dispatches events
 * through them. Add reads the attributed methods from a cache shared by every helper, takes the
 * delegate the object has registered under each method name, and places it in one category per
 * attribute category type, creating categories on first use. ProcessEvent tries the categories in
 * creation order and stops at the first one that handles the event. Dispose only clears the
 * category list.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    public class UILibEventHelper : IDisposable
    {
        /// <summary>
        /// List of registered event categories
        /// </summary>
        private List<EventCategoryEntry> _categories;

        /// <summary>
        /// Storage of attributed methods
        /// </summary>
        private static TypeMethodStorage _methodStorage;

        /// <summary>
        /// One storage for the whole process, so each type is scanned once across all helpers.
        /// </summary>
        static UILibEventHelper()
        {
            _methodStorage = new TypeMethodStorage();
        }

        public UILibEventHelper()
        {
            _categories = new List<EventCategoryEntry>(4);
        }

        #region IDisposable Members

        public void Dispose()
        {
            _categories.Clear();
        }

        #endregion IDisposable Members

        /// <summary>
        /// Objects that aren't IDelegateProvider, or have no attributed methods, add nothing.
        /// CodeBehindComponent calls OnRegisterDelegates before Add, so the names can resolve; a
        /// name with no registered delegate gives null, which is still passed to the category.
        /// </summary>
        public void Add(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // Get method infos
            Type type = obj.GetType();
            MethodInfoItem[] methods = _methodStorage.GetMethods(type);
            if (methods != null)
            {
                var delegateProvider = obj as IDelegateProvider;
                if (delegateProvider != null)
                {
                    for (int i = 0; i < methods.Length; i++)
                    {
                        var methodInfo = methods[i];
                        var eventHandler = (EventHandlerDelegate)delegateProvider.GetDelegateByName(methodInfo.MethodName);
                        // Register this event handler in the correct event category
                        for (int j = 0; j < methodInfo.Attributes.Length; j++)
                        {
                            var atrb = methodInfo.Attributes[j];
                            var categoryType = atrb.CategoryType;
                            var condition = new CategoryFindCondition(categoryType);
                            // Categories are keyed by type, so two attributes of the same category
                            // type add the handler twice to one category.
                            EventCategoryEntry entry = _categories.Find(condition.Predicate);
                            if (entry == null)
                            {
                                entry = new EventCategoryEntry(categoryType, atrb.CreateCategory());
                                _categories.Add(entry);
                            }

                            entry.Category.AddEventHandler(eventHandler, atrb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With categories A then B, if A's InvokeHandler returns true, B is never asked. Returns
        /// false when no category handles the event, which includes every call after Dispose.
        /// </summary>
        public bool ProcessEvent(EventID eventID, EventComponentArgs args)
        {
            for (int i = 0; i < _categories.Count; i++)
            {
                if (_categories[i].Category.InvokeHandler(eventID, args))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pairs a category instance with the attribute category type used as its lookup key.
        /// </summary>
        private class EventCategoryEntry
        {
            private Type _type;
            private IEventCategory _category;

            public EventCategoryEntry(Type type, IEventCategory category)
            {
                _type = type;
                _category = category;
            }
            
            public Type CategoryType { get { return _type; } }
            public IEventCategory Category { get { return _category; } }
        }

        /// <summary>
        /// Holds the wanted type so Predicate can serve as the match for List.Find.
        /// </summary>
        private class CategoryFindCondition
        {
            private Type _type;

            public CategoryFindCondition(Type type)
            {
                _type = type;
            }

            public bool Predicate(EventCategoryEntry category)
            {
                return category.CategoryType == _type;
            }
        }
    }
}
