using System;
using System.Collections.Generic;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.Event;

namespace Fensavex.Framework.UI.SceneManagement
{
    /// <summary>
    /// The primary service that programmers should use.
    /// 
    /// This interface exists so that Programmers can interact intelligently with scenes, such as
    /// specifying data to pass along a navigation path and retrieve it at the end.
    /// </summary>
    public interface ISceneManager
    {
        /// <summary>
        /// This version takes no 'Init Params', so it can only be used for existing scenes.
        /// This method should be treated as the standard for UIManager.  It can be safely
        /// called from both scene handlers and control handlers.
        /// </summary>
        /// <param name="sceneID"></param>
        /// <param name="stayVisible"></param>
        void NavigateForward(UInt64 sceneID, bool stayVisible);

        /// <summary>
        /// Takes a scene path and init params, so it can open a scene that does not yet exist.
        /// </summary>
        void NavigateForward(string scenePath, bool stayVisible, object initParams);

        /// <summary>
        /// Requests that the UIManager go back the previous in the navigation
        /// stack.  If there are no scenes left to pop, then this request can't
        /// work.
        /// </summary>
        UIScene NavigateBack();

        /// <summary>
        /// Goes back to the scene with the given ID; the flag controls whether scenes in between
        /// are dropped.
        /// </summary>
        UIScene NavigateBack(UInt64 sceneID, bool discardScenesInBetween);

        /// <summary>
        /// Looks up a scene by its unique ID.
        /// </summary>
        UIScene FindSceneByID(UInt64 sceneID);

        /// <summary>
        /// Unlikely that this will even get called, but it's here for flexibility
        /// </summary>
        /// <param name="scenePath"></param>
        /// <param name="initParams"></param>
        /// <returns></returns>
        UIScene CreateScene(string scenePath, object initParams);

        /// <summary>
        /// Clears all forms from the navigation stack.  This does not include the current form.
        /// </summary>
        void ClearAll();

        /// <summary>
        /// Gets the active scene at a given moment.  Does not consider the timing of when
        /// the request is made.  There may be cases where during a transition, a scene
        /// is not on the stack.
        /// </summary>
        /// <returns></returns>
        UIScene GetActiveScene();

        #region Scene List Related Methods
        /// <summary>
        /// Count is the number of scenes currently in the stack.
        /// </summary>
        /// <returns></returns>
        int GetSceneCount();

        /// <summary>
        /// Gets a scene by index.  The scene at location 0 is the base scene, which never appears.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        UIScene GetSceneByIndex(int index);

        /// <summary>
        /// The inverse operation of GetSceneByIndex.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        int GetSceneIndex(UIScene scene);
        
        /// <summary>
        /// Removes a scene from the scene list, if it exists.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        bool RemoveScene(UIScene scene);

        /// <summary>
        /// Returns the scene before the passed in scene, if it exists.
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        UIScene GetBackScene(UIScene current);
        #endregion

        /// <summary>
        /// Are we transitioning?
        /// </summary>
        bool TransitionPending
        {
            // True while a scene transition is in progress.
            get;
        }
        /// <summary>
        /// Remove a collection of cached events.  Useful for restarting a game from a menu event while others are potentially in the queue.
        /// </summary>
        /// <param name="eventID"></param>
        void RemoveCachedEvents(EventID eventID);
    }

    /// <summary>
    /// Configuration side of the scene manager, kept apart from the navigation interface.
    /// </summary>
    public interface ISceneManagerSettings
    {
        /// <summary>
        /// Sets the loader the manager uses to create scenes from paths.
        /// </summary>
        void SetSceneLoader(ISceneLoader sceneLoader);
    }
}
