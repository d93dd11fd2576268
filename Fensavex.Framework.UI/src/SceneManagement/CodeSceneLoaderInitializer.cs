using System;
using System.Reflection;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.UI.SceneManagement
{
    public class CodeSceneLoaderInitializer
    {
        private static Assembly _uiAssembly;

        /// <summary>
        /// Create the CodeSceneLoader object
        /// </summary>
        /// <param name="uiAssemblyPath">The path is only used for loading the assembly.  It is not passed anywhere else</param>
        public static CodeSceneLoader CreateLoader(string uiAssemblyPath, string initializerTypeName, string sceneFactoryTypeName)
        {
            // load the UI assembly
            _uiAssembly = Assembly.Load(uiAssemblyPath);
            
            // initialize scene factory types
            Type initializerType = _uiAssembly.GetType(initializerTypeName, true);
            IAssemblyInitializer initializer = (IAssemblyInitializer)Activator.CreateInstance(initializerType);
            // The initializer runs before the factory is created, so the factory can rely on
            // whatever it sets up.
            initializer.Initialize();

            // create scene factory instance
            Type sceneFactoryType = _uiAssembly.GetType(sceneFactoryTypeName, true);
            // Both types need a public parameterless constructor; the casts throw
            // InvalidCastException if they lack the expected interface.
            ISceneFactory sceneFactory = (ISceneFactory)Activator.CreateInstance(sceneFactoryType);
            return new CodeSceneLoader(sceneFactory);
        }
    }
}
