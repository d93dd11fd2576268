using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Fensavex.Framework.Core;
using Fensavex.Framework.Animation;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI
{
    /// <summary>
    /// UIContainer class
    /// </summary>
    public class UIContainer : T2DSceneObject, IFensavexDisposable, IEventHandler, ITorqueComponentHost, IDelegateProvider, IUnique, IPropertyProvider
    {
        protected Dictionary<string, Delegate> _delegates;
        protected List<UIContainer> _children;
        protected UILibEventHelper _eventHelper;
        protected ulong _controlHandle = 0;
        protected bool _torqueRegistered;
        protected IEventService _eventService;
        protected bool _renderable;
        protected Vector4 _baseColor;

        public UIContainer Parent;
        public String Text;
        public String ControlID;
        public AnimationTimeline Timeline;
        public Vector2 Scale;

        public UIContainer()
            : base()
        {
            _delegates = new Dictionary<string, Delegate>();
            _children = new List<UIContainer>(8);

            Text = String.Empty;
            Parent = null;
            ControlID = String.Empty;
            _controlHandle = 0;
            Timeline = null;
            _torqueRegistered = false;
            // This may be null if the service is not registered, because the lookup uses "as".
            _eventService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;
            Scale = new Vector2(1.0f, 1.0f);
            _renderable = true;

            // This runs before _eventHelper is assigned and before _baseColor is set. An override
            // that touches those fields sees null or the default value. RegisterDelegate is safe
            // here because _delegates already exists.
            OnRegisterDelegates();
            _eventHelper = new UILibEventHelper();
            // The helper holds this control, and ProcessEvent falls back to it last.
            _eventHelper.Add(this);

            _baseColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        }

        protected List<UIContainer> Children
        {
            get { return _children; }
        }


        /// <summary>
        /// Add child UIContainer to parent's scene graph
        /// </summary>
        /// <param name="child">Child UIContainer to be added.</param>
        public virtual void AddChild(UIContainer child)
        {
            // The child is not removed from any earlier parent's list. Adding a child that is
            // already attached elsewhere leaves it in both lists, with Parent pointing only at the
            // new one.
            child.Parent = this;
            _children.Add(child);
        }


        /// <summary>
        /// Remove given UIContainer from parent's scene graph
        /// </summary>
        /// <param name="name">Name of UIContainer to be removed.</param>
        public virtual void RemoveChild(String name)
        {
            _children.RemoveAll(new ChildRemoveByNameCondition(name).Predicate);
        }


        protected class ChildRemoveByNameCondition
        {
            private String _childName;

            public ChildRemoveByNameCondition(String childName)
            {
                _childName = childName;
            }

            public bool Predicate(UIContainer child)
            {
                // Side effect inside the predicate: every child that matches is detached here,
                // because RemoveAll calls this once for each element. All children sharing the
                // name are removed, not just the first.
                bool bRet = (child.Name == _childName);
                if (bRet)
                {
                    child.Parent = null;
                }
                return bRet;
            }
        }


        /// <summary>
        /// Get UIContainer by index
        /// </summary>
        /// <param name="childIndex">Named index of UIContainer</param>
        public virtual UIContainer GetAt(int childIndex)
        {
            if (childIndex < 0 || childIndex >= _children.Count)
            {
                throw new ArgumentOutOfRangeException("childIndex");
            }

            return _children[childIndex];
        }


        /// <summary>
        /// Get count of child UIContainer
        /// </summary>
        /// <returns>Count of child UIContainer</returns>
        public virtual int GetChildCount()
        {
            return _children.Count;
        }


        /// <summary>
        /// Find child UIContainer by name provided
        /// </summary>
        /// <param name="name">Name of UIContainer.</param>
        /// <returns>UIContainer found.</returns>
        public virtual UIContainer FindChildByName(String name)
        {
            UIContainer child = null;
            if (name != null)
            {
                // Names are a backslash-separated path walked one level at a time, e.g.
                // "Menu\\Buttons\\Ok" looks up Menu, then Buttons under it, then Ok. An empty
                // segment is searched for as a child with an empty name.
                string[] parts = name.Split('\\');
                child = this;
                for (int i = 0; i < parts.Length; i++)
                {
                    child = child.GetChild(parts[i]);
                    if (child == null)
                    {
                        // A missing segment stops the walk and the method returns null. A null
                        // name also returns null, so callers must check the result.
                        break;
                    }
                }
            }

            return child;
        }


        protected class ChildLookupByNameCondition
        {
            private String _childName;

            public ChildLookupByNameCondition(String childName)
            {
                _childName = childName;
            }

            public bool Predicate(UIContainer child)
            {
                return (child.Name == _childName);
            }
        }

        protected UIContainer GetChild(String childName)
        {
            // Returns the first child with a matching name. Later siblings with the same name
            // cannot be reached by name lookup.
            return _children.Find(new ChildLookupByNameCondition(childName).Predicate);
        }




        /// <summary>
        /// Given a delegate name, find the defined delegate implementation
        /// </summary>
        /// <param name="delegateName">Name of delegate to lookup</param>
        /// <returns>Delegate from the provided name</returns>
        public Delegate GetDelegateByName(String delegateName)
        {
            Delegate del = null;
            // An unknown name returns null. A null name makes the dictionary lookup throw.
            _delegates.TryGetValue(delegateName, out del);
            return del;
        }


        #region IEventHandler implementation

        /// <summary>
        /// Process event for our UIContainer - pass it on to the owned components,
        /// and then if this UIContainer and its components are not interested in it,
        /// pass it on to any children
        /// </summary>
        /// <param name="eventID">EventID of the event being processed</param>
        /// <param name="eventArgs">Event arguments for the event being processed</param>
        /// <returns>Whether or not the event was handled</returns>
        public virtual bool ProcessEvent(EventID eventID, EventComponentArgs eventArgs)
        {
            // Order of precedence: this control's components first, then the children in list
            // order, and this control's own event helper last. The first one to report the event
            // as handled stops the search, so a child can consume an event before its parent's own
            // handler sees it.
            bool handled = TryProcessEventWithComponents(eventID, eventArgs);
            if (!handled)
            {
                handled = TryProcessEventWithChildren(eventID, eventArgs);
            }
            if (!handled)
            {
                // The helper was given this control at construction, so this is where the
                // control's own handling happens.
                handled = _eventHelper.ProcessEvent(eventID, eventArgs);
            }

            return handled;
        } // ProcessEvent

        #endregion


        /// <summary>
        /// Update any animation timelines for this control and its descendents
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game</param>
        public virtual void UpdateAnimations(float gameTime)
        {
            if (Timeline != null)
            {
                // Timelines are advanced parent first, then children in list order. A control with
                // no timeline still updates its children.
                AnimPlayer.Update(gameTime, Timeline, this);
            }

            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].UpdateAnimations(gameTime);
            }
        }


        /// <summary>
        /// Update each component that is attached to this control
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game</param>
        public virtual void UpdateComponents(float gameTime)
        {
            // Only components that implement ITickHandler are updated. Children are not visited
            // here.
            foreach (TorqueComponent component in Components)
            {
                ITickHandler tickHandler = component as ITickHandler;
                if (tickHandler != null)
                {
                    tickHandler.Update(gameTime);
                }
            }
        }


        /// <summary>
        /// Called before rendering occurs - passes the call on
        /// to each child.
        /// </summary>
        public virtual void OnBeforeRender()
        {
            // The null check never trips after construction, since the constructor always creates
            // the list. Children are visited in list order.
            if (_children != null)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    _children[i].OnBeforeRender();
                }
            }
        }


        #region - PlayAnimation overloaded methods -

        /// <summary>
        /// Plays the animation using a given gametime.
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game.</param>
        /// <param name="startFrameName">StartFrame name.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        public void PlayAnimation(float gameTime, string startFrameName, bool recursive)
        {
            // Timeline is passed even when it is null. Whether that is accepted is up to
            // AnimPlayer.
            AnimPlayer.PlayAnimation(gameTime, Timeline, startFrameName, null, null);
            if (recursive)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    // When recursing, every descendant is started at the same gameTime and start
                    // frame. Each one plays its own Timeline.
                    _children[i].PlayAnimation(gameTime, startFrameName, recursive);
                }
            }
        }


        /// <summary>
        /// Plays the animation using a given gametime.
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game.</param>
        /// <param name="startFrameName">StartFrame name.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        /// <param name="callback">Animation finished callback.</param>
        /// <param name="callbackContext">Animation callback context.</param>
        public void PlayAnimation(
            float gameTime,
            string startFrameName,
            bool recursive,
            AnimationStateChangedDelegate callback,
            Object callbackContext)
        {
            AnimPlayer.PlayAnimation(gameTime, Timeline, startFrameName, callback, callbackContext);
            if (recursive)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    // The same callback and context are handed to every descendant, so the
                    // callback may fire once for each control in the subtree.
                    _children[i].PlayAnimation(gameTime, startFrameName, recursive, callback, callbackContext);
                }
            }
        }


        /// <summary>
        /// Plays the specified animation from the start frame.
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game.</param>
        /// <param name="frameNumber">Start frame number.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        public void PlayAnimation(float gameTime, int frameNumber, bool recursive)
        {
            AnimPlayer.PlayAnimation(gameTime, Timeline, frameNumber, null, null);
            if (recursive)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    _children[i].PlayAnimation(gameTime, frameNumber, recursive);
                }
            }
        }


        /// <summary>
        /// Plays the specified animation from the start frame.
        /// </summary>
        /// <param name="gameTime">Current time completely elapsed (in seconds) for the game.</param>
        /// <param name="frameNumber">Start frame number.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        /// <param name="callback">Animation finished callback.</param>
        /// <param name="callbackContext">Animation callback context.</param>
        public void PlayAnimation(float gameTime,
            int frameNumber,
            bool recursive,
            AnimationStateChangedDelegate callback,
            Object callbackContext)
        {
            AnimPlayer.PlayAnimation(gameTime, Timeline, frameNumber, callback, callbackContext);
            if (recursive)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    _children[i].PlayAnimation(gameTime, frameNumber, recursive, callback, callbackContext);
                }
            }
        }


        /// <summary>
        /// Plays the animation, getting the current gametime
        /// from the game.
        /// </summary>
        /// <param name="startFrameName">StartFrame name.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        public void PlayAnimation(string startFrameName, bool recursive)
        {
            IGameTimeService gameTime = GameServiceHelper.GetService(typeof(IGameTimeService)) as IGameTimeService;
            // The time is converted from milliseconds to seconds. For example, 2500 ms gives 2.5
            // seconds. This assumes IGameTimeService is registered; a null result throws here.
            float gameSeconds =
                (float)gameTime.GetCurrentGameTime().TotalGameTime.TotalMilliseconds / 1000.0f;
            PlayAnimation(gameSeconds, startFrameName, recursive);
        }


        /// <summary>
        /// Plays the animation, getting the current gametime
        /// from the game.
        /// </summary>
        /// <param name="startFrameName">StartFrame name.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        /// <param name="callback">Animation finished callback.</param>
        /// <param name="callbackContext">Animation callback context.</param>
        public void PlayAnimation(
            string startFrameName,
            bool recursive,
            AnimationStateChangedDelegate callback,
            Object callbackContext
            )
        {
            IGameTimeService gameTime = GameServiceHelper.GetService(typeof(IGameTimeService)) as IGameTimeService;
            float gameSeconds = (float)gameTime.GetCurrentGameTime().TotalGameTime.TotalMilliseconds / 1000.0f;
            PlayAnimation(gameSeconds, startFrameName, recursive, callback, callbackContext);
        }


        /// <summary>
        /// Plays the animation, getting the current gametime
        /// from the game.
        /// </summary>
        /// <param name="frameNumber">Start frame number.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        public void PlayAnimation(int frameNumber, bool recursive)
        {
            IGameTimeService gameTime = GameServiceHelper.GetService(typeof(IGameTimeService)) as IGameTimeService;
            float gameSeconds =
                (float)gameTime.GetCurrentGameTime().TotalGameTime.TotalMilliseconds / 1000.0f;
            PlayAnimation(gameSeconds, frameNumber, recursive);
        }


        /// <summary>
        /// Plays the animation, getting the current gametime
        /// from the game.
        /// </summary>
        /// <param name="frameNumber">Start frame number.</param>
        /// <param name="recursive">Whether to recurse through children.</param>
        /// <param name="callback">Animation finished callback.</param>
        /// <param name="callbackContext">Animation callback context.</param>
        public void PlayAnimation(
            int frameNumber,
            bool recursive,
            AnimationStateChangedDelegate callback,
            Object callbackContext
            )
        {
            IGameTimeService gameTime = GameServiceHelper.GetService(typeof(IGameTimeService)) as IGameTimeService;
            float gameSeconds = (float)gameTime.GetCurrentGameTime().TotalGameTime.TotalMilliseconds / 1000.0f;
            PlayAnimation(gameSeconds, frameNumber, recursive, callback, callbackContext);
        }


        #endregion

        /// <summary>
        /// Causes the animations of this control as well as
        /// recursively those of all children to immidiately
        /// finish and set their properties so that they
        /// are at the final state that the animation as written
        /// prescribes.
        /// </summary>
        public void FastForwardAnimation()
        {
            if (Timeline != null)
            {
                // Descendants are fast-forwarded whether or not this control has a timeline.
                Timeline.FastForwardToEnd();
            }

            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].FastForwardAnimation();
            }
        }



        #region IFensavexDisposable members

        /// <summary>
        /// Dispose of this control's resources
        /// </summary>
        public virtual void FensavexDispose()
        {
            // Children and components are disposed before this control's own helper and lists are
            // cleared. After this, the control has no children and no timeline, and it is
            // unregistered.
            for (int i = 0; i < _children.Count; i++)
            {
                IFensavexDisposable child = _children[i] as IFensavexDisposable;
                if (child != null)
                {
                    child.FensavexDispose();
                }
            }

            foreach (TorqueComponent component in Components)
            {
                IFensavexDisposable fensavexComponent = component as IFensavexDisposable;
                if (fensavexComponent != null)
                {
                    fensavexComponent.FensavexDispose();
                }
            }

            _eventHelper.Dispose();

            _delegates.Clear();
            // Children are dropped from the list, but their Parent field still points here.
            _children.Clear();

            Timeline = null;

            UnregisterFromTorqueDatabase();
        }
        #endregion


        #region Torque Helpers

        /// <summary>
        /// Explicitly perform registration of this object
        /// (and any children) with the Torque database.
        /// </summary>
        public void RegisterWithTorqueDatabase()
        {
            // This guard makes registration happen at most once per registered state. Children are
            // visited only on the first call, so children added after registration are not
            // registered by a later call.
            if (!_torqueRegistered)
            {
                TorqueObjectDatabase.Instance.Register(this);

                if (_children != null)
                {
                    int childCount = _children.Count;
                    for (int index = 0; index < childCount; index++)
                    {
                        _children[index].RegisterWithTorqueDatabase();
                    }
                }
                // The flag is set after the children are registered. If registration throws
                // partway through, a later call retries it.
                _torqueRegistered = true;
            }
        }


        /// <summary>
        /// Explicitly unregister this UI container from the
        /// Torque object database.
        /// </summary>
        public void UnregisterFromTorqueDatabase()
        {
            if (_torqueRegistered)
            {
                // Unregistration does not recurse into children, although FensavexDispose reaches
                // each child on its own.
                TorqueObjectDatabase.Instance.Unregister(this);
                _torqueRegistered = false;
            }
        }

        #endregion


        /// <summary>
        /// Fetch the code behind component with the specified type
        /// </summary>
        /// <returns>Matching CodeBehindComponent if found, otherwise null</returns>
        public CodeBehindComponent GetComponentByType(Type componentType)
        {
            foreach (TorqueComponent component in Components)
            {
                if (component.GetType() == componentType)
                {
                    return component as CodeBehindComponent;
                }
            }

            // Only an exact type match counts: a subclass of componentType is not returned. A
            // component whose type matches but is not a CodeBehindComponent yields null even when
            // a later component would have matched.
            return null;
        }


        /// <summary>
        /// Called when a new component is added to this object
        /// </summary>
        /// <param name="component"></param>
        public virtual void OnComponentAdded(TorqueComponent component)
        {
        }


        /// <summary>
        /// Called when a component is removed to this object
        /// </summary>
        /// <param name="component"></param>
        public virtual void OnComponentRemoved(TorqueComponent component)
        {
        }


        /// <summary>
        /// Called when an object is created in the database.
        /// </summary>
        /// <param name="initParams">Parameters passed in during create</param>
        /// <returns>Returns 'true' if the object should be pooled, false otherwise</returns>
        public virtual bool OnCreate(object initParams)
        {
            // Children are always created first, whatever their results. The return value reflects
            // only this control's components: the first IControlHandler that returns true ends the
            // loop, and later components are not called.
            for (int i = 0; i < _children.Count; i++)
            {
                _children[i].OnCreate(initParams);
            }

            foreach (TorqueComponent component in Components)
            {
                IControlHandler controlHandler = component as IControlHandler;
                if (controlHandler != null && controlHandler.OnCreate(initParams))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// UniqueID and ControlHandle share one field. Assigning through IUnique is the only way to
        /// change the handle shown here.
        /// </summary>
        ulong IUnique.UniqueID
        {
            get { return _controlHandle; }
            set { _controlHandle = value; }
        }


        /// <summary>
        /// Get the control handle for this control (convenience property)
        /// </summary>
        public ulong ControlHandle
        {
            get { return _controlHandle; }
        }


        /// <summary>
        /// Register a delegate with our control by name
        /// </summary>
        /// <param name="name">String name of delegate</param>
        /// <param name="handler">The delegate implementation</param>
        protected void RegisterDelegate(String name, Delegate handler)
        {
            // Registering the same name again replaces the earlier delegate without raising an
            // error.
            _delegates[name] = handler;
        }


        /// <summary>
        /// Unregister a delegate from our control by name
        /// </summary>
        /// <param name="name">String name of delegate</param>
        /// <param name="handler">The delegate implementation</param>
        protected void UnregisterDelegate(String name, Delegate handler)
        {
            // Removal is by name only. The handler argument is not compared.
            if (_delegates.ContainsKey(name))
            {
                _delegates.Remove(name);
            }
        }


        /// <summary>
        /// Called when the derived control should register its
        /// delegates
        /// </summary>
        protected virtual void OnRegisterDelegates()
        {
        }


        /// <summary>
        /// Use this control's list of assigned components to process a specific event.  Should be
        /// called early because any component we have that is interested in this event will get
        /// first crack (prior to the control itself)
        /// </summary>
        /// <param name="eventID">ID of the event to process.</param>
        /// <param name="eventArgs">Arguments specific to the event.</param>
        /// <returns>Whether the event was handled by a component.</returns>
        protected virtual bool TryProcessEventWithComponents(EventID eventID, EventComponentArgs eventArgs)
        {
            if (HasComponents)
            {
                foreach (TorqueComponent component in Components)
                {
                    IEventHandler componentAsHandler = component as IEventHandler;
                    // Components that do not implement IEventHandler are skipped. The first one to
                    // return true ends the loop.
                    if (componentAsHandler != null && componentAsHandler.ProcessEvent(eventID, eventArgs))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Use this control's list of assigned children to process a specific event.  Should be
        /// called after any components have processed the event, because each child will process
        /// it prior to considering it unhandled
        /// </summary>
        /// <param name="eventID">ID of the event to process.</param>
        /// <param name="eventArgs">Arguments specific to the event.</param>
        /// <returns>Whether the event was handled by a child.</returns>
        protected virtual bool TryProcessEventWithChildren(EventID eventID, EventComponentArgs eventArgs)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                // Depth-first: each child runs its whole chain (components, its own children, its
                // helper) before the next sibling is tried. An earlier child therefore has
                // priority over later siblings.
                if (_children[i].ProcessEvent(eventID, eventArgs))
                {
                    return true;
                }
            }

            return false;
        }


        #region IUIPropertyProvider methods

        /// <summary>
        /// The location that this control resides at within its parent.
        /// This is very similar to Position, although position is
        /// specified within this container's frame of reference.
        /// ActualPosition is specified within the root parent's
        /// frame of reference.
        /// </summary>
        public Vector2 ActualPosition
        {
            get
            {
                if (Parent != null)
                {
                    // Offsets are summed along the parent chain only. Parent rotation and scale do
                    // not affect the child's position. For example, a parent at (100,50) with a
                    // child Position of (10,5) gives (110,55).
                    return Parent.ActualPosition + Position;
                }
                else
                {
                    return Position;
                }
            }

            // The setter writes the local Position, so reading the value back after a set returns
            // the value plus the parents' offset, unless this is a root.
            set
            {
                Position = value;
            }
        }


        /// <summary>
        /// The rotation applied to this Container, while taking into
        /// account rotation factors of its parents.  This value is
        /// immutable - to change the rotation, adjust the Rotation
        /// property.
        /// </summary>
        public float ActualRotation
        {
            get
            {
                if (Parent != null)
                {
                    // Rotations add up along the chain. For example, a parent at 30 and a child at
                    // 15 give 45.
                    return Parent.ActualRotation + Rotation;
                }
                else
                {
                    return Rotation;
                }
            }

            // As with ActualPosition, this sets only the local Rotation.
            set
            {
                Rotation = value;
            }
        }


        /// <summary>
        /// Size property
        /// </summary>
        public Vector2 ActualSize
        {
            get
            {
                return Size;
            }

            set
            {
                Size = value;
            }
        }


        /// <summary>
        /// The opacity applied to this Container, while taking
        /// into account opacity factors of its parents.  This
        /// value is immutable - to change the opacity, adjust
        /// the Opacity property.
        /// </summary>
        public float ActualOpacity
        {
            get
            {
                if (Parent != null)
                {
                    // Opacity multiplies down the chain. For example, a parent at 0.5 and a child
                    // at 0.5 give 0.25, and any ancestor at 0 hides the whole subtree.
                    return Parent.ActualOpacity * base.VisibilityLevel;
                }
                else
                {
                    return base.VisibilityLevel;
                }
            }

            // Sets only this control's own VisibilityLevel. The value read back is still
            // multiplied by the parents' opacity.
            set
            {
                base.VisibilityLevel = value;
            }
        }


        /// <summary>
        /// The Scale applied to this Container, while taking
        /// into account the scale factors of its parents.
        /// </summary>
        public Vector2 ActualScale
        {
            get
            {
                if (Parent != null)
                {
                    // The multiplication is per component. For example, a parent at (2,1) and a
                    // child at (0.5,3) give (1,3).
                    return Parent.ActualScale * Scale;
                }
                else
                {
                    return Scale;
                }
            }

            set
            {
                Scale = value;
            }
        }


        /// <summary>
        /// Return this control renderable state, which is governed
        /// by its parents and its own state.  If a parent is
        /// not rendering, then this is considered not renderable.
        /// </summary>
        public bool Renderable
        {
            get
            {
                if (Parent == null)
                {
                    return _renderable;
                }
                else
                {
                    // Any ancestor with _renderable false makes the whole subtree report false,
                    // whatever the child's own flag says.
                    return Parent.Renderable && _renderable;
                }
            }

            // Sets only the local flag, so a child set to true still reads false while a parent is
            // off.
            set
            {
                _renderable = value;
            }
        }


        /// <summary>
        /// Returns the base color of this UIContainer.
        /// </summary>
        public Vector4 BaseColor
        {
            get
            {
                return _baseColor;
            }

            set
            {
                // Setting the colour pushes the same value down the whole subtree, overwriting any
                // colour a descendant had set. Setting a child's colour later does not affect its
                // parent.
                _baseColor = value;
                int childCount = GetChildCount();
                for (int index = 0; index < childCount; index++)
                {
                    UIContainer child = GetAt(index);
                    child.BaseColor = _baseColor;
                }
            }
        }


        #endregion


        #region IPropertyProvider Members

        /// <summary>
        /// Set a property on the control
        /// </summary>
        /// <param name="propName">Name of property to set</param>
        /// <param name="propValue">Value to set</param>
        public virtual void SetProperty(string propName, object propValue)
        {
            // The names are case-sensitive. Any name not listed throws InvalidOperationException,
            // and a value of the wrong type throws on the cast. The settable set is smaller than
            // the readable set.
            switch (propName)
            {
                case "Text":
                    // A null propValue is accepted for reference-typed properties. Unboxing null
                    // for a value-typed one throws.
                    Text = (string)propValue;
                    break;

                case "ControlID":
                    ControlID = (string)propValue;
                    break;

                case "Timeline":
                    Timeline = (AnimationTimeline)propValue;
                    break;

                case "ActualPosition":
                    ActualPosition = (Vector2)propValue;
                    break;

                case "ActualRotation":
                    ActualRotation = (float)propValue;
                    break;

                case "ActualSize":
                    ActualSize = (Vector2)propValue;
                    break;

                case "ActualOpacity":
                    ActualOpacity = (float)propValue;
                    break;

                case "ActualScale":
                    ActualScale = (Vector2)propValue;
                    break;

                case "Scale":
                    Scale = (Vector2)propValue;
                    break;

                case "Renderable":
                    Renderable = (bool)propValue;
                    break;

                case "BaseColor":
                    BaseColor = (Vector4)propValue;
                    break;

                case "Layer":
                    Layer = (int)propValue;
                    break;

                case "LayerDepth":
                    LayerDepth = (float)propValue;
                    break;

                case "Size":
                    Size = (Vector2)propValue;
                    break;

                case "Position":
                    Position = (Vector2)propValue;
                    break;

                case "Rotation":
                    Rotation = (float)propValue;
                    break;

                case "Visible":
                    Visible = (bool)propValue;
                    break;

                case "VisibilityLevel":
                    VisibilityLevel = (float)propValue;
                    break;

                case "FlipX":
                    FlipX = (bool)propValue;
                    break;

                case "FlipY":
                    FlipY = (bool)propValue;
                    break;

                case "Name":
                    Name = (string)propValue;
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }


        /// <summary>
        /// Get a property to check
        /// </summary>
        /// <param name="propName">Name of property to check</param>
        /// <returns>Current value of assigned member</returns>
        public virtual object GetProperty(string propName)
        {
            // Read-only entries such as Parent and ControlHandle appear here but not in
            // SetProperty. An unknown name throws rather than returning null.
            switch (propName)
            {
                case "Text":
                    return Text;

                case "Parent":
                    return Parent;

                case "ControlID":
                    return ControlID;

                case "ControlHandle":
                    return ControlHandle;

                case "Timeline":
                    return Timeline;

                case "ActualPosition":
                    return ActualPosition;

                case "ActualRotation":
                    return ActualRotation;

                case "ActualSize":
                    return ActualSize;

                case "ActualOpacity":
                    return ActualOpacity;

                case "ActualScale":
                    return ActualScale;

                case "Scale":
                    return Scale;

                case "Renderable":
                    return Renderable;

                case "BaseColor":
                    return BaseColor;

                // Properties from T2DSceneObject
                case "SceneGraph":
                    return SceneGraph;

                case "Layer":
                    return Layer;

                case "LayerDepth":
                    return LayerDepth;

                case "LayerMask":
                    return LayerMask;

                case "LayerOrder":
                    return LayerOrder;

                case "Size":
                    return Size;

                case "Transform":
                    return Transform;

                case "Position":
                    return Position;

                case "Rotation":
                    return Rotation;

                case "SortPoint":
                    return SortPoint;

                case "Physics":
                    return Physics;

                case "Collision":
                    return Collision;

                case "WorldLimit":
                    return WorldLimit;

                case "LinkPoints":
                    return LinkPoints;

                case "IsMounted":
                    return IsMounted;

                case "IsOwnedByMount":
                    return IsOwnedByMount;

                case "TrackMountRotation":
                    return TrackMountRotation;

                case "InheritMountFlip":
                    return InheritMountFlip;

                case "InheritMountVisibility":
                    return InheritMountVisibility;

                case "MountForce":
                    return MountForce;

                case "UseMountForce":
                    return UseMountForce;

                case "MountedTo":
                    return MountedTo;

                case "CollisionsEnabled":
                    return CollisionsEnabled;

                case "Visible":
                    return Visible;

                case "VisibilityLevel":
                    return VisibilityLevel;

                case "TickStarted":
                    return TickStarted;

                case "TickInProgress":
                    return TickInProgress;

                case "InSceneContainer":
                    return InSceneContainer;

                case "PickingAllowed":
                    return PickingAllowed;

                case "FlipX":
                    return FlipX;

                case "FlipY":
                    return FlipY;

                case "WorldClipRectangle":
                    return WorldClipRectangle;

                case "WorldCollisionClipRectangle":
                    return WorldCollisionClipRectangle;

                case "SceneContainerData":
                    return SceneContainerData;

                case "IsSpatialDirty":
                    return IsSpatialDirty;

                case "CreateWithPhysics":
                    return CreateWithPhysics;

                case "CreateWithCollision":
                    return CreateWithCollision;

                case "CreateWithWorldLimit":
                    return CreateWithWorldLimit;

                case "CreateWithLinkPoints":
                    return CreateWithLinkPoints;

                case "HasComponents":
                    return HasComponents;

                case "Components":
                    return Components;

                // Properties from TorqueBase
                case "Folder":
                    return Folder;

                case "Manager":
                    return Manager;

                case "ObjectType":
                    return ObjectType;

                case "ObjectId":
                    return ObjectId;

                case "IsRegistered":
                    return IsRegistered;

                case "IsUnregistered":
                    return IsUnregistered;

                case "Pool":
                    return Pool;

                case "PoolWithComponents":
                    return PoolWithComponents;

                case "IsTemplate":
                    return IsTemplate;

                case "IsPersistent":
                    return IsPersistent;

                case "Notched":
                    return Notched;

                case "MarkForDelete":
                    return MarkForDelete;

                case "OnRegistered":
                    return OnRegistered;

                case "Name":
                    return Name;

                case "AutoName":
                    return AutoName;

                default:
                    // Callers that probe for a property must catch this exception, because there
                    // is no "not found" return value.
                    throw new InvalidOperationException();
            }
        }
        #endregion
    } // UIContainer
} // Fensavex.Framework.UI
