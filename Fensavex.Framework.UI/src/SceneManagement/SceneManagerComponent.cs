/*
 * Keeps a stack of UI scenes with an index for the current one, plus a cache of every created
 * scene keyed by its control handle. Input and UI events from the event service are queued and,
 * once per Update, dispatched through the event helper to the delegates registered in the
 * constructor, which hand them to the current scene; queuing and dispatch are held back while a
 * transition or an async load is pending. Navigating forward by path starts an async load, and its
 * Scene_LoadReady event then navigates forward by ID, which builds a TransitionContext that waits
 * for both scenes' transition animations to finish before a ready callback sets focus and
 * visibility and clears the context. Navigating back works the same way and can also discard the
 * scenes it leaves behind. Initialize must run after the event service is registered, and
 * SetSceneLoader must be called before any scene is created, unloaded or cleared.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Fensavex.Framework;
using Fensavex.Framework.Event;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Input;


/// @file SceneManagerComponent.cs 
/// 
/// Contains the SceneManagerComponent component.

namespace Fensavex.Framework.UI.SceneManagement
{	
	// @class SceneManagerComponent
	// Implements the ISceneManager interface. Loads/caches/creates scenes,
	// provides scene navigation methods and manages scene transitions.
	public class SceneManagerComponent : GameComponent, ISceneManager, ISceneManagerSettings, IDelegateProvider
	{        

		/// PUBLIC METHODS
	
        public SceneManagerComponent(Game game)
            : base(game)
        {
			_scenes = new List<UIScene>(32);
			_sceneCache = new Dictionary<ulong, UIScene>(32);
			_cachedEvents = new List<QueuedEvent>(32);

			_sceneLoader = null;
			// Starting at -1 means there is no active scene, so Update, GetActiveScene and
			// ProcessEvent skip all scene work until the first navigation sets an index.
			_currentScene = _InvalidSceneIndex;
			_transitionContext = null;
            
            _delegates = new DelegateStorage();
            _contentHolder = new UIContentHolder(game);
            _contentLoadPending = false;
            _currentContext = null;
            
            // The handlers are private, so GetDelegateByName is the only way to reach them; the
            // event helper gets this component in Initialize, and ProcessQueuedEvents dispatches
            // the queued events through it.
            _delegates.RegisterDelegate("ProcessInputEvent", new EventHandlerDelegate(ProcessInputEvent));
            _delegates.RegisterDelegate("ProcessSceneEvent", new EventHandlerDelegate(ProcessSceneEvent));
            _delegates.RegisterDelegate("OnNavigateBackRequest", new EventHandlerDelegate(OnNavigateBackRequest));
            _delegates.RegisterDelegate("OnNavigateForwardRequest", new EventHandlerDelegate(OnNavigateForwardRequest));
            _eventHelper = new UILibEventHelper();
            
            // One content holder is registered under two service types; the game's service
            // container refuses a second registration of the same type, so a game can hold only
            // one instance of this component.
            game.Services.AddService(typeof(IUIContentHolderService), _contentHolder);
            game.Services.AddService(typeof(IUIFontHolderSettings), _contentHolder);
        }

        public override void Initialize()
        {
			// The event service is fetched here rather than in the constructor, so it only has to
			// be registered by the time Initialize runs; SubscribeToEvents uses it right after.
			_eventService = GameServiceHelper.GetService(typeof(IEventService)) as IEventService;           
            _eventHelper.Add(this);
            SubscribeToEvents();    
            base.Initialize();
        }
		
		public override void Update(GameTime gameTime)
		{	
			// evaluate scenes in the reverse order (topmost scene first, in case
			// the topmost scene doesnt update the background scene not at all or 
			// only minimally, we must ensure that the background scene is always
			// updated until all the input events have been processed).
			// NOTE: as an alternative scenario, we may update only the topmost scene
			// and allow the scenes in the background to generate input events only.
			// as long as we update in the reverse order only the topmost scene 
			// receives these events.
			if (_currentScene != _InvalidSceneIndex)
			{
				// Copies the stack from the current index down to index 0, topmost first; with
				// _currentScene = 2 the array is [scenes[2], scenes[1], scenes[0]]. Scenes above
				// the current index, which a back navigation without discard leaves on the stack,
				// are not updated.
				var sceneArray = new UIScene[_currentScene + 1];
				int dstIndex = 0;
				for (int srcIndex = _currentScene; srcIndex >= 0; --srcIndex)
				{
					sceneArray[dstIndex] = _scenes[srcIndex];
					++dstIndex;
				}
				
				// Scenes receive the total game time, not the frame delta: a TotalMilliseconds of
				// 2500 is passed as 2.5f.
				float relativeTimeInSeconds = (float) gameTime.TotalGameTime.TotalMilliseconds / 1000f;
				for (int scene = 0; scene < sceneArray.Length; ++scene)
				{
					sceneArray[scene].UpdateAnimations(relativeTimeInSeconds);
					sceneArray[scene].UpdateComponents(relativeTimeInSeconds);
				}
			}
            // Queued events are dispatched after every scene has updated and before the render
            // preparation below. Nothing is dispatched while a transition or load is pending.
            ProcessQueuedEvents();
            
			// give the scene components a chance to update/recalc the render data
			// before the rendering pass.
			if (_transitionContext != null && _transitionContext.TransitionReady == false)
			{
				if (_transitionContext.FromScene != null)
				{
					_transitionContext.FromScene.OnBeforeRender();
				}
				if (_transitionContext.ToScene != null)
				{
					_transitionContext.ToScene.OnBeforeRender();
				}
				if (_currentScene != _InvalidSceneIndex)
				{
					UIScene currentScene = _scenes[_currentScene];
					if (currentScene != _transitionContext.FromScene &&
						currentScene != _transitionContext.ToScene)
					{
						currentScene.OnBeforeRender();
					}
				}
			}
			else if (_currentScene != _InvalidSceneIndex) 
			{
				UIScene currentScene = _scenes[_currentScene];
				currentScene.OnBeforeRender();
			}
			
			base.Update(gameTime);
		}
	
		/// <summary>
		/// A null or empty path does nothing. Setting _contentLoadPending first stops input and
		/// navigation requests from queuing until OnSceneLoadReady sees this same context. A second
		/// call before the first load completes replaces _currentContext, so the first load's ready
		/// event is ignored.
		/// </summary>
		public void NavigateForward(string scenePath, bool stayVisible, 
									object initParams)
		{
			if ((scenePath != null) && (scenePath != String.Empty))
			{
			    _contentLoadPending = true;
                
                // execute the async loading process
                var asyncTaskService = GameServices<IAsyncTaskService>.GetService();
                _currentContext = new SceneLoadContext(initParams, scenePath.ToLower(), stayVisible);
                // The same context object is both the worker's argument and the event context;
                // OnSceneLoadReady compares the event context to _currentContext by reference.
                asyncTaskService.AddTask(AsyncSceneLoadWorker, 
                                         _currentContext, UILibEvents.Scene_LoadReady, 
                                         _currentContext);	
            }
		}
		
		public void NavigateForward(UInt64 sceneID, bool stayVisible)
		{
			// Only one transition can run at a time. An ID that is not in the cache is silently
			// ignored.
			if (_transitionContext != null)
			{
				throw new InvalidOperationException();
			}
			
			// fromScene is taken before the current index moves below.
			UIScene fromScene = GetActiveScene();
			UIScene toScene = FindSceneByID(sceneID);
			
			IGameTimeService gameTimeService = GameServices<IGameTimeService>.GetService();
			float relativeTimeInSeconds = gameTimeService.GetCurrentGameTimeFloat();
			
			if (toScene != null)
			{
				if (fromScene != null)
				{
					fromScene.Focused = false;
				}
				// Both scenes lose focus for the length of the transition; only
				// OnForwardTransitionReady gives focus back, to toScene.
				toScene.Focused = false;

				// A scene already on the stack is reselected without removing anything above it,
				// while a new scene is pushed on top. With stack [A, B] and current 1, going to A
				// sets current to 0, and going to a new C gives [A, B, C] with current 2.
				int foundSceneIndex = FindSceneIndex(toScene);
				if (foundSceneIndex != _InvalidSceneIndex)
				{
					_currentScene = foundSceneIndex;
				}
				else
				{
					_scenes.Add(toScene);
					_currentScene = _scenes.Count - 1;
				}
				                     
				// stayVisible becomes the context's Data and is cast back to bool in
				// OnForwardTransitionReady.
				_transitionContext = new TransitionContext(fromScene, toScene, 
				                                           OnForwardTransitionReady, 
				                                           stayVisible);
				if (fromScene != null)
				{
					// With stayVisible the from scene plays no exit animation; its side is marked
					// done at once, so readiness depends only on the to scene's animation.
					if (stayVisible == true)
					{
						_transitionContext.OnFromSceneTransitionCallback(null, Animation.AnimationState.AnimDone, String.Empty);
					}
					else 
					{
						fromScene.PlayTransition(SceneTransitionType.TransFrom,
														_transitionContext.OnFromSceneTransitionCallback, 
														_transitionContext);
						// The transition that just started is evaluated once at the current game
						// time, inside this call rather than on the next Update.
						fromScene.UpdateAnimations(relativeTimeInSeconds);
					}
				}
				toScene.PlayTransition(SceneTransitionType.TransTo,
								          _transitionContext.OnToSceneTransitionCallback,
								          _transitionContext);
				toScene.UpdateAnimations(relativeTimeInSeconds);
				
				if (fromScene != null)
				{
					// Scenes are notified of the navigation only after both transitions have
					// started.
					fromScene.OnNavigateFrom(toScene, stayVisible, NavigationType.NavigationForward);
				}
			    toScene.OnNavigateTo(fromScene, NavigationType.NavigationForward);
			}
		}

		/// <summary>
		/// Returns null when the current index is 0 or -1. Otherwise it goes to the scene just
		/// below the current one and discards the scenes in between; because the indices are
		/// adjacent, only the scene being left is discarded. With current = 2, the target is index
		/// 1, and on ready DiscardScenes(2, 2) unloads scene 2 and removes it from the stack and
		/// the cache.
		/// </summary>
		public UIScene NavigateBack()
		{
			if (_currentScene > 0)
			{
				// HOTFIX: DONT USE GetActiveScene here in order to bypass the repeated navigate
				// to previous scene exception. sometimes the fix will be more complex but for
				// HOTFIX solution no -back-scenes registry/stack is to be introduced.
				int prevIndex = (_currentScene - 1);
				UIScene prevScene = _scenes[prevIndex];
				return NavigateBack(prevScene.ControlHandle, true);
			}
			return null;			
		}
		
		/// <summary>
		/// Throws while a transition is running. The return value is the cache lookup result: it is
		/// null for an unknown ID, and it is returned even when that scene is not on the stack and
		/// no transition starts.
		/// </summary>
		public UIScene NavigateBack(UInt64 sceneID, bool discardScenesInBetween)
		{
			if (_transitionContext != null)
			{
				throw new InvalidOperationException();
			}
			
			UIScene toScene = FindSceneByID(sceneID);
			
			IGameTimeService gameTimeService = GameServices<IGameTimeService>.GetService();
			float relativeTimeInSeconds = gameTimeService.GetCurrentGameTimeFloat();

			if (toScene != null)
			{
				// _currentScene itself stays unchanged until OnBackTransitionReady, so the leaving
				// scene remains current for update and event dispatch during the transition.
				int currentSceneIndex = _currentScene;
				int toSceneIndex = FindSceneIndex(toScene);
				if (toSceneIndex != _InvalidSceneIndex)
				{
					UIScene fromScene = _scenes[currentSceneIndex];
					fromScene.Focused = false;
					toScene.Focused = false;
					
					// The data keeps both indices so that the ready callback can set the new
					// current index and work out the discard range.
					_transitionContext = new TransitionContext(fromScene, toScene, 
															OnBackTransitionReady, 
															new BackTransitionData(currentSceneIndex, toSceneIndex, discardScenesInBetween));

					// alpha blend transition from the fromScene
					fromScene.PlayTransition(SceneTransitionType.TransBackFrom, 
											 _transitionContext.OnFromSceneTransitionCallback, 
											 _transitionContext);
					fromScene.UpdateAnimations(relativeTimeInSeconds);
					
					// A target that is still renderable, such as one kept visible by a stayVisible
					// forward navigation, plays no entry animation and its side is marked done at
					// once.
					if (toScene.Renderable == false)
					{
						// alpha blend transition to the target scene
						toScene.PlayTransition(SceneTransitionType.TransBackTo, 
											   _transitionContext.OnToSceneTransitionCallback,
											   _transitionContext);
						toScene.UpdateAnimations(relativeTimeInSeconds);
					}
					else
					{
						_transitionContext.OnToSceneTransitionCallback(null, Animation.AnimationState.AnimDone, String.Empty);
					}

					fromScene.OnNavigateFrom(toScene, false, NavigationType.NavigationBackward);
					toScene.OnNavigateTo(fromScene, NavigationType.NavigationBackward);
				}
			}
			return toScene;
		}
	
		/// <summary>
		/// Only the cache is searched, not the stack, so a scene made by CreateScene is found
		/// before it is ever navigated to; a miss returns null.
		/// </summary>
		public UIScene FindSceneByID(UInt64 sceneID)
		{
			UIScene scene = null;
			// The async worker adds to the cache under the same lock.
			lock (this)
			{
				_sceneCache.TryGetValue(sceneID, out scene);
			}
			return scene;			
		}		
				
		// Creates a new scene from the input xml file. Calling this method does not add the
		// newly created scene to the scene stack. To navigate to the next/previous scene
		// use the navigation methods.
		public UIScene CreateScene(string scenePath, object initParams)
		{
			// SetSceneLoader must come first. A null path throws, but an empty path is passed on
			// to the loader.
			if (_sceneLoader == null)
			{
				throw new InvalidOperationException();
			}
			if (scenePath == null)
			{
				throw new ArgumentException("scenePath");
			}
			UIScene scene = _sceneLoader.LoadScene(scenePath);
			if (scene != null)
			{
				lock (this)
				{
					// This write is locked because CreateScene also runs on the async worker
					// through AsyncSceneLoadWorker. A scene whose handle is already cached
					// replaces the earlier entry.
					_sceneCache[scene.ControlHandle] = scene;
				}
			}
			return scene;
		}
		
		/// <summary>
		/// Every cached scene is unloaded through the loader, which must therefore be set whenever
		/// the cache is not empty. Resetting _currentContext means the ready event of a load still
		/// in flight no longer matches and is ignored.
		/// </summary>
		public void ClearAll()
		{
            _scenes.Clear();
            lock (this)
            {
                foreach (var scene in _sceneCache)
                {
                    _sceneLoader.UnloadScene(scene.Value);
                }
                _sceneCache.Clear();
            }
			_currentScene = _InvalidSceneIndex;
			_transitionContext = null;
            _contentLoadPending = false;
            _currentContext = null;
		}
			
		public UIScene GetActiveScene()
		{
			if (_currentScene != _InvalidSceneIndex)
			{
				return _scenes[_currentScene];
			}
			return null;
		}
		
		// Returns the number of top level UI scenes currently appended
		// into the scene stack.
		public int GetSceneCount()
		{
			return _scenes.Count;			
		}
		
		// Returns the top-level UI scene descriptor at the input zero-based index. 
		public UIScene GetSceneByIndex(int index)
		{
			// Valid indices run from 0 to Count - 1, including scenes above the current index.
			if ((index < 0) || (index >= _scenes.Count))
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return _scenes[index];			
		}	
		
		// Returns the zero-based index of the input top-level scene inside the
		// scene index 
		public int GetSceneIndex(UIScene scene)
		{
			if (scene == null)
			{
				throw new ArgumentNullException("scene");
			}
			// Returns -1 when the scene is not on the stack.
			return FindSceneIndex(scene);
		}
		
		// Removes the input top-level scene from the scene collection		
		public bool RemoveScene(UIScene scene)
		{
			if (scene == null)
			{
				throw new ArgumentNullException("scene");
			}
			// Only scenes on the stack are unloaded and removed here. The cache entry is left as
			// is. Removing the current scene or one below it moves the current index down by one.
			int index = FindSceneIndex(scene);

			// Example: with stack [A, B, C] and current 2, removing B gives [A, C] with current 1.
			// Removing the only scene at index 0 leaves current at -1, meaning no active scene.
			bool result = !(index == _InvalidSceneIndex);
			if (result)
			{
				_sceneLoader.UnloadScene(scene);
				_scenes.RemoveAt(index);
				if (index <= _currentScene)
				{
					--_currentScene;
				}
			}

			return result;
		}
		
		// Returns the scene found before the input one in the scene stack (if there is one)
		public UIScene GetBackScene(UIScene current)
		{
			// A scene that is not on the stack gives currIndex -1 and backIndex -2, so the result
			// is null, as it is for the bottom scene.
			int currIndex = FindSceneIndex(current);
			int backIndex = currIndex - 1;
            if ((backIndex < 0) || (backIndex >= _scenes.Count))
            {
                return null;
            }
			return _scenes[backIndex];
		}
		
		/// <summary>
		/// The loader is required by CreateScene, RemoveScene, DiscardScenes and, when scenes are
		/// cached, ClearAll.
		/// </summary>
		public void SetSceneLoader(ISceneLoader sceneLoader)
		{
			_sceneLoader = sceneLoader;
		}
		
		
		/// <summary>
		/// True from the moment a navigation method builds a context until its ready callback or
		/// ClearAll clears it. While it is true, input and navigation requests are dropped and
		/// queued events wait.
		/// </summary>
		public bool TransitionPending
		{
			get
			{
				return _transitionContext != null;
			}
		}

        
        /// <summary>
        /// Drops matching events that are queued but not yet dispatched by the next Update; a null
        /// ID does nothing.
        /// </summary>
        public void RemoveCachedEvents(EventID eventID)
        {
            if (eventID != null)
            {
                QueuedEventCondition condition = new QueuedEventCondition(eventID);
                _cachedEvents.RemoveAll(condition.Predicate);
            }
        }
		
		/// IDelegateProvider members
		public Delegate GetDelegateByName(string delegateName)
		{
			return _delegates.GetDelegate(delegateName);
		}
		

		/// PRIVATE METHODS
		
	    private void SubscribeToEvents()
	    {
		    // The load-ready event bypasses the queue, so it is handled even while
		    // _contentLoadPending holds the queue back. The input events below go through
		    // EnqueueInputEvent, and each event ID subscribed here also appears in a
		    // HandleGenericEvent attribute on one of the registered handlers.
		    _eventService.Subscribe(UILibEvents.Scene_LoadReady, this, OnSceneLoadReady);
            
			// subscribe to input events
			_eventService.Subscribe(InputEvent.GamePad_ButtonPressed, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_ButtonPressing, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_ButtonReleased, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_LeftStickDirectionChanged, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_RightStickDirectionChanged, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_LeftStickMoved, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_RightStickMoved, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_LeftStickMoving, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_RightStickMoving, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_LeftTriggerMoved, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.GamePad_RightTriggerMoved, this, EnqueueInputEvent);
			
			_eventService.Subscribe(InputEvent.Keyboard_ButtonPressed, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Keyboard_ButtonPressing, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Keyboard_ButtonReleased, this, EnqueueInputEvent);
			
			_eventService.Subscribe(InputEvent.Mouse_ButtonPressed, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Mouse_ButtonPressing, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Mouse_ButtonReleased, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Mouse_WheelScrolled, this, EnqueueInputEvent);
			_eventService.Subscribe(InputEvent.Mouse_Moved, this, EnqueueInputEvent);

			// UI events are queued in every state, so those raised during a transition wait and
			// are dispatched once it ends.
			_eventService.Subscribe(UILibEvents.Container_Initialize, this, EnqueueEvent);
			_eventService.Subscribe(UILibEvents.Control_UpdateFocus, this, EnqueueEvent);
			_eventService.Subscribe(UILibEvents.Button_Pressed, this, EnqueueEvent);
			_eventService.Subscribe(UILibEvents.ListItem_Pressed, this, EnqueueEvent);
			_eventService.Subscribe(UILibEvents.MessageBox_Result, this, EnqueueEvent);

			// Navigation requests go through their own filter, which keeps at most one in the
			// queue.
			_eventService.Subscribe(UILibEvents.Scene_NavigateForward, this, EnqueueNavigationEvent);
            _eventService.Subscribe(UILibEvents.Scene_NavigateBackward, this, EnqueueNavigationEvent);
            _eventService.Subscribe(UILibEvents.List_SelectionChanged, this, EnqueueEvent);
            _eventService.Subscribe(UILibEvents.Slider_SelectionChanged, this, EnqueueEvent);
	    }

	    /// <summary>
	    /// No state check here, unlike input and navigation requests.
	    /// </summary>
	    private void EnqueueEvent(EventID eventID, object sender, EventComponentArgs args)
	    {
            QueuedEvent queuedEvent = new QueuedEvent(eventID, sender, args);
            _cachedEvents.Add(queuedEvent);
	    }
	    
	    private void EnqueueNavigationEvent(EventID eventID, object sender, EventComponentArgs args)
	    {
	        // A request that arrives while anything is pending, or while another request is
	        // already queued, is dropped, not deferred; only the first request in a frame
	        // survives.
	        if (TransitionPending == false && _contentLoadPending == false && QueueContainsNavigationRequest() == false)
	        {
	            QueuedEvent queuedEvent = new QueuedEvent(eventID, sender, args);
                _cachedEvents.Add(queuedEvent);
	        }
	    }
	    
	    private bool QueueContainsNavigationRequest()
	    {
            bool result = false;
	        for (int i = 0; i < _cachedEvents.Count; ++i)
	        {
	            if ((_cachedEvents[i].ID == UILibEvents.Scene_NavigateBackward) ||
	                (_cachedEvents[i].ID == UILibEvents.Scene_NavigateForward))
	            {
	                result = true;
	                break;
                }
            }
	        return result;
	    }

	    private void EnqueueInputEvent(EventID eventID, object sender, EventComponentArgs args)
	    {
            // Input during a transition or load is discarded rather than held for later.
            if (TransitionPending == false && _contentLoadPending == false) 
            {
                QueuedEvent queuedEvent = new QueuedEvent(eventID, sender, args);
                _cachedEvents.Add(queuedEvent);
            }
	    }
	    
	    private void ProcessQueuedEvents()
	    {
            // Events are dispatched in arrival order, and Count is read again on every pass, so
            // events added during dispatch are handled in the same pass before Clear. A navigation
            // started partway through does not stop the loop; ProcessInputEvent checks the pending
            // state itself.
            if (TransitionPending == false && _contentLoadPending == false)
            {
                for (int i = 0; i < _cachedEvents.Count; ++i)
                {
                    _eventHelper.ProcessEvent(_cachedEvents[i].ID, _cachedEvents[i].Args);
                }
                _cachedEvents.Clear();
            }
	    }
		    
		/// <summary>
		/// Both bounds are inclusive: from = 2, to = 4 unloads scenes 2, 3 and 4 and calls
		/// RemoveRange(2, 3). Unlike RemoveScene, it also removes the cache entries.
		/// </summary>
		private void DiscardScenes(int from, int to)
		{
			if ((from < 0) || (to >= _scenes.Count) || (to < from))
			{
				throw new ArgumentOutOfRangeException();
			}
			for (int i = from; i <= to; ++i)
			{
				_sceneLoader.UnloadScene(_scenes[i]);
				lock (this)
				{
					_sceneCache.Remove(_scenes[i].ControlHandle);
				}
            }
			_scenes.RemoveRange(from, (to - from + 1));
		}

		private int FindSceneIndex(UIScene scene)
		{
			int foundIndex = _scenes.IndexOf(scene);
			if (foundIndex < 0)
			{
				return _InvalidSceneIndex;
			}					
			return foundIndex;
		}

		/// <summary>
		/// Only the current scene receives events; scenes below it are updated but never see input.
		/// With no active scene the result is false.
		/// </summary>
		private bool ProcessEvent(EventID eventID, EventComponentArgs args)
		{
			bool handled = false;
			if (_currentScene != _InvalidSceneIndex)
			{
				var currentScene = _scenes[_currentScene];
				handled = currentScene.ProcessEvent(eventID, args);
			}

			return handled;		
		}

        [HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_RightStickDirectionChanged")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_RightTriggerMoved")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonReleased")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_ButtonPressed")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_ButtonPressing")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_ButtonReleased")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_WheelScrolled")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Mouse_Moved")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressing")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressing")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonReleased")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickDirectionChanged")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_ButtonPressed")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickMoved")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_RightStickMoved")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftStickMoving")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_RightStickMoving")]
		[HandleGenericEvent("Fensavex.Framework.Input.InputEvent.GamePad_LeftTriggerMoved")]
		private bool ProcessInputEvent(EventID eventID, EventComponentArgs args)
		{
            // The state is checked again because an event dispatched earlier in the same pass may
            // have started a navigation or load. In that case input returns false without reaching
            // the scene.
            return (TransitionPending == false && _contentLoadPending == false) && ProcessEvent(eventID, args);
		}
			
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Slider_SelectionChanged")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.ListItem_Pressed")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.List_SelectionChanged")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Container_Initialize")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.MessageBox_Result")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Control_UpdateFocus")]
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Button_Pressed")]
		private bool ProcessSceneEvent(EventID eventID, EventComponentArgs args)
		{            
            // Unlike input, UI events are not checked here; they only reach this point when
            // ProcessQueuedEvents runs, which is never while anything is pending.
            return ProcessEvent(eventID, args);
		}
             
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Scene_NavigateForward")]
        private bool OnNavigateForwardRequest(EventID eventID, EventComponentArgs args)
        {
            // The request is ignored when the args are not SceneNavigateForwardEventArgs or when
            // anything is pending. It returns true either way. With ClearAll set, the stack is
            // emptied first, so the loaded scene becomes index 0 with no from scene; if NextScene
            // is also null or empty, nothing remains active.
            SceneNavigateForwardEventArgs sceneArgs = args as SceneNavigateForwardEventArgs;
            if (sceneArgs != null && TransitionPending == false && _contentLoadPending == false)
            {
                if (sceneArgs.ClearAll == true)
                {
                    ClearAll();
                }
                
                NavigateForward(sceneArgs.NextScene, sceneArgs.StayVisible,
                                sceneArgs.InitParams);
            
            }
            return true;
        }
        
        [HandleGenericEvent("Fensavex.Framework.UI.Base.UILibEvents.Scene_NavigateBackward")]
        private bool OnNavigateBackRequest(EventID eventID, EventComponentArgs args)
        {
            if (TransitionPending == false && _contentLoadPending == false) 
            {
                // Args of any other type, or null args, fall back to the one-step NavigateBack.
                SceneNavigateBackEventArgs sceneArgs = args as SceneNavigateBackEventArgs;
                if (sceneArgs == null)
                {
                    NavigateBack();
                }
                else
                {
                    NavigateBack(sceneArgs.BackSceneID, sceneArgs.DiscardScenesInBetween);
                }
            }
            return true;
        }
		
		private void OnForwardTransitionReady(TransitionContext context)
		{
		    var eventService = GameServices<IEventService>.GetService();
            eventService.PostEvent(UILibEvents.Scene_ForwardTransitionReady, this, null);

			// Data holds the stayVisible bool set in NavigateForward. The from scene stays
			// renderable only when that was requested, and a later back navigation to it then
			// skips its entry animation.
			bool stayVisible = (bool) context.Data;
			// kill the from scene - this halts the update loop and the input processing. 
			if (context.FromScene != null)
			{
				context.FromScene.Renderable = stayVisible;
			}
			// enable the ToScene - this enables the update loop and the input processing.
			context.ToScene.Focused = true;
	
			// Clearing the context lets input and navigation requests queue again and lets queued
			// events be dispatched on the next Update.
			_transitionContext = null;
		}
		
		private void OnBackTransitionReady(TransitionContext context)
		{
	        var eventService = GameServices<IEventService>.GetService();
            eventService.PostEvent(UILibEvents.Scene_BackTransitionReady, this, null);

            BackTransitionData data = (BackTransitionData) context.Data;
			// The current index moves only now. Example: going back from index 3 to 1 with discard
			// sets current to 1 and then DiscardScenes(2, 3). Without discard, scenes 2 and 3 stay
			// on the stack above the current index, neither updated nor given events, and a
			// forward navigation to one of them reselects it.
			_currentScene = data.NextSceneIndex;

			// autoset the fromScene focus to false
			context.FromScene.Focused = false;
			
			// autoset the toScene focus to true
			context.ToScene.Focused = true;
			
			// autoset the FromScene to not renderable	
			context.FromScene.Renderable = false;
			
			// autoset the ToScene to renderable
			context.ToScene.Renderable = true;
			
			if (data.DiscardScenesInBetween == true)
			{
				// Discarding after the index update is safe because the range lies entirely above
				// NextSceneIndex, so the new current index stays valid.
				DiscardScenes(data.NextSceneIndex + 1, data.CurrentSceneIndex);
			}
			
			_transitionContext = null;
		}
        
        /// <summary>
        /// Async Loader
        /// </summary>
        /// <param name="context">The expected context object is a SceneLoadContext.</param>
        /// <returns>Returns a UIScene initialized from the input ccontext xml source file..</returns>
        protected object AsyncSceneLoadWorker(object context)
        {
            // This runs through the async task service, which is why the cache writes in
            // CreateScene take the lock. The cast throws if the context is not a SceneLoadContext.
            SceneLoadContext sceneContext = (SceneLoadContext)context;
            return CreateScene(sceneContext.Path, sceneContext.InitParams);
        }
        
        
        /// <summary>
        /// This handler is called when the async scene load session completes.
        /// </summary>
        /// <param name="eventID">The event id.</param>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">An AsyncTaskEventArgs instance.</param>
        protected void OnSceneLoadReady(EventID eventID, object sender, EventComponentArgs args)
        {
            AsyncTaskEventArgs asyncArgs = (AsyncTaskEventArgs) args;
            // the original creation context instance
            SceneLoadContext sceneContext = (SceneLoadContext) asyncArgs.EventContext;
            // the original creation context instance must equal to the first context, the
            // one that passed to the service that triggered this event.
            if (_currentContext == sceneContext)
            {
                // A null scene skips navigation but still clears the pending state below, so the
                // UI unblocks with the stack unchanged.
                UIScene scene = (UIScene) asyncArgs.Result;
            
                if (scene != null)
                {
                    scene.RegisterWithTorqueDatabase();
                    scene.OnCreate(sceneContext.InitParams);
                    // CreateScene has already cached the scene, so the lookup by ControlHandle in
                    // NavigateForward finds it. _contentLoadPending is still true here, but
                    // NavigateForward does not check it, and the transition it starts keeps
                    // queuing blocked after the flag is cleared.
                    NavigateForward(scene.ControlHandle, sceneContext.StayVisible);
                }
                // this basically unblocks the code that is paused until the
                // async scene is loaded and unloaded
                _contentLoadPending = false;
                _currentContext = null;
            }
        }
		
		/// PRIVATE CLASSES
		private class FindSceneByNameCondition
		{
			private string _sceneID = null;
			
			public FindSceneByNameCondition(string sceneID)
			{
				_sceneID = sceneID;
			}
			
			public bool Predicate(UIControl scene)
			{
				return (scene.ControlID == _sceneID);
			}
		}
        
		/// <summary>
		/// The ready callback receives the finished context, whose Data it casts back to what the
		/// navigation method stored.
		/// </summary>
		private delegate void TransitionReadyDelegate(TransitionContext context);

		/// <summary>
		/// Tracks the two halves of one transition. A side whose scene is null starts out ready,
		/// and the ready callback fires once both sides have reported AnimDone. Animation events
		/// post Scene_TransitionStarted with the frame name, using the context, not the manager, as
		/// the sender.
		/// </summary>
		private class TransitionContext
		{
			public TransitionContext(UIScene fromScene, UIScene toScene, 
										TransitionReadyDelegate readyCallback, 
										object data)
			{
				_fromScene = fromScene;
				_toScene = toScene;
				_readyCallback = readyCallback;
				_data = data;
				
				_fromReady = _fromScene == null;
				_toReady = _toScene == null;
			}
			
			public UIScene FromScene
			{
				get
				{
					return _fromScene;
				}
			}
			
			
			public UIScene ToScene
			{
				get
				{
					return _toScene;
				}
			}
			
			public bool TransitionReady
			{
				get
				{
					return ((_fromReady == true) && (_toReady == true));
				}
			}
			
			public object Data
			{
				get
				{
					return _data;
				}
			}
			
			/// <summary>
			/// The context argument supplied by the animation is ignored. Navigation methods also
			/// call this directly with AnimDone to mark a side that plays no animation.
			/// </summary>
			public void OnFromSceneTransitionCallback(object context, Animation.AnimationState state, string frameName)
			{
				if (state == Animation.AnimationState.AnimDone)
				{
					_fromReady = true;
					EvalReadyState();
				}
				else if (state == Animation.AnimationState.AnimEvent)
				{
					IEventService eventService = GameServices<IEventService>.GetService();
					SceneTransitionEventArgs eventArgs = new SceneTransitionEventArgs(frameName);
					eventService.PostEvent(UI.Base.UILibEvents.Scene_TransitionStarted, this, eventArgs);					
				}
			}
			
			public void OnToSceneTransitionCallback(object context, Animation.AnimationState state, string frameName)
			{
				if (state == Animation.AnimationState.AnimDone)
				{		
					_toReady = true;
					EvalReadyState();
				}
				else if (state == Animation.AnimationState.AnimEvent)
				{
					IEventService eventService = GameServices<IEventService>.GetService();
					SceneTransitionEventArgs eventArgs = new SceneTransitionEventArgs(frameName);
					eventService.PostEvent(UI.Base.UILibEvents.Scene_TransitionStarted, this, eventArgs);
				}
			}
		

			/// <summary>
			/// Both ready callbacks set the manager's _transitionContext to null, which ends
			/// TransitionPending.
			/// </summary>
			private void EvalReadyState()
			{
				if ((TransitionReady == true) &&
					(_readyCallback != null))
				{
					// call the completion callback immediately (this notifies
					// everyone that the help on the source scenes was removed).
					_readyCallback(this);
				}
			}
			
			private UIScene _fromScene;
			private UIScene _toScene;
			private bool _fromReady;
			private bool _toReady;
			private object _data;
			private TransitionReadyDelegate _readyCallback;
		}

		/// <summary>
		/// The struct is boxed into the context's Data object and unboxed in OnBackTransitionReady.
		/// </summary>
		private struct BackTransitionData
		{
			public BackTransitionData(int currentSceneIndex, int nextSceneIndex, bool discardScenesInBetween)
			{
				CurrentSceneIndex = currentSceneIndex;
				NextSceneIndex = nextSceneIndex;
				DiscardScenesInBetween = discardScenesInBetween;
			}

			public int CurrentSceneIndex;
			public int NextSceneIndex;
			public bool DiscardScenesInBetween;
		}
        
        /// <summary>
        /// Holds the navigation arguments across the async load. The instance's reference identity
        /// is the key that matches a load to its ready event.
        /// </summary>
        private class SceneLoadContext
        {
            public SceneLoadContext(object initParams, string path, bool stayVisible)
            {
                _initParams = initParams;
                _path = path;
                _stayVisible = stayVisible;
            }
            
            public object InitParams
            {
                get
                {
                    return _initParams;
                }
            }
            
            public string Path
            {
                get 
                {
                    return _path;
                }
            }
            
            public bool StayVisible
            {
                get
                {
                    return _stayVisible;
                }
            }

            private object _initParams;
            private string _path;
            private bool _stayVisible;
        }
		
		// PRIVATE MEMBERS
        private static readonly int _InvalidSceneIndex = -1;

		/// <summary>
		/// The cache holds every scene created through CreateScene, whether or not it is on the
		/// stack, while _scenes holds only scenes reached by navigation. RemoveScene changes only
		/// the stack; DiscardScenes and ClearAll change both.
		/// </summary>
		private Dictionary<UInt64, UIScene> _sceneCache; 
		private List<UIScene> _scenes; // all allocated scenes	
	      
		private ISceneLoader _sceneLoader;
		
		// current scene index
		private int _currentScene;
	
        private IEventService _eventService;
	    
		/// <summary>
		/// Non-null only while a navigation transition runs.
		/// </summary>
		TransitionContext _transitionContext = null;
		/// <summary>
		/// Holds events between Update calls; the list is cleared only when a dispatch pass runs.
		/// </summary>
		List<QueuedEvent> _cachedEvents = null;
        UILibEventHelper _eventHelper = null;

        DelegateStorage _delegates = null;
        UIContentHolder _contentHolder = null;
        
        /// <summary>
        /// True from NavigateForward(string) until the matching OnSceneLoadReady or ClearAll.
        /// </summary>
        bool _contentLoadPending = false;
        // the context of the current async navigate operation. The asynactionkey is
        // the creation context. This structure is thus only used to extract the key out.
        SceneLoadContext _currentContext = null;
    }
}
