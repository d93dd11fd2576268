using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Platform;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.XNA;
using GarageGames.Torque.Serialization;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using Fensavex.Framework.Core;
using Fensavex.Framework.Serialization;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Elements;
using System.Xml;

namespace Fensavex.Framework.UI.SceneManagement
{
	/// <summary>
	/// Xml scene loader.
	/// Use xml to save ui scene data. Load UI Scene in runtime. 
	/// </summary>
	public class XmlSceneLoader : ISceneLoader
	{
        private IFileService _fileService;
        private GenericNodeLoader _genericNodeLoader;
        
        /// <summary>
        /// The counter starts one above the invalid handle, and PatchControlID pre-increments it,
        /// so the first ID handed out is the invalid handle plus two and no control ever receives
        /// the invalid value. It is static, so IDs keep rising across every scene this process
        /// loads.
        /// </summary>
        private static ulong _sceneUniqueID = SceneConstant.InvalidSceneHandle + 1;

        #region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public XmlSceneLoader()
		{
            _fileService = (IFileService)GameServiceHelper.GetService(typeof(IFileService));
            _genericNodeLoader = new GenericNodeLoader();
		}
		#endregion
        #region ISceneLoader

        /// <summary>
        /// Load a scene
        /// </summary>
        /// <param name="path">scene file path</param>
        /// <returns>the root node of the loaded scene </returns>
        public UIScene LoadScene(string path)
		{
            string sTextBuf = _fileService.ReadAsString(path);

            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(sTextBuf);

            NodeLoadingContext entireContext = new NodeLoadingContext();
            // LastChild is taken as the scene root, so the root element must be the last node of
            // the document. The cast throws if that root does not load as a UIScene.
            UIScene uiScene = (UIScene)_genericNodeLoader.LoadNode(null, xDoc.LastChild, entireContext);

            // patch the control id to ui scene and all its child controls
            PatchControlID(uiScene);

            // patch the navigation information
            PatchNavigationInfo(uiScene, entireContext);

            return uiScene;
		}

        /// <summary>
        /// Unload a scene
        /// </summary>
        /// <param name="scene">the root node of a scene to unload </param>
        /// <returns>true: success</returns>
        public bool UnloadScene(UIScene scene)
		{
			// A null scene is ignored, and the method returns true in every case.
			if (scene != null)
			{
                IFensavexDisposable disposableScene = scene as IFensavexDisposable;
                if (disposableScene != null)
                {
                    // The framework dispose runs before IDisposable.Dispose, so a scene
                    // implementing both gets both calls in that order.
                    disposableScene.FensavexDispose();
                }

                IDisposable systemScene = scene as IDisposable;
                if (systemScene != null)
                {
                    systemScene.Dispose();
                }
			}

			return true;
		}

        #endregion
        #region Patching (private method)

        /// <summary>
        /// Patch control id to ui scene and all its child controls
        /// </summary>
        /// <param name="parent">parent control</param>
        private void PatchControlID(UIContainer parent)
        {
            // Only controls that implement IUnique are numbered, but their children are still
            // walked either way. IDs are assigned depth first, so for example a scene with two
            // children gets n, n+1 and n+2 in that order.
            IUnique parentUnique = parent as IUnique;
            if (parentUnique != null)
            {
                parentUnique.UniqueID = ++_sceneUniqueID;
            }

            int childCount = parent.GetChildCount();
            for (int i = 0; i < childCount; ++i)
            {
                UIContainer child = parent.GetAt(i);
                PatchControlID(child);
            }
        }

        private void PatchNavigationInfo(UIScene scene, NodeLoadingContext context)
        {
            // The loader fills this list while parsing. It is absent when the file declares no
            // navigation, and the null check covers that case.
            List<NavigationLoadItem> navigationDataList = (List<NavigationLoadItem>)context[SceneLoadingContextProperties.NavigationData];
            if (navigationDataList != null)
            {
                for (int i = 0; i < navigationDataList.Count; i++)
                {
                    // Entries whose source control cannot be found by name, or is not a UIControl,
                    // are skipped without any error.
                    UIControl control = scene.FindChildByName(navigationDataList[i].SourceControlID) as UIControl;
                    if (control != null)
                    {
                        PropertyHelper.SetProperty(navigationDataList[i].PropertyName, control, navigationDataList[i].TargetControl);
                    }
                }
            }
        }

        #endregion
	}
}
