/*
 * Resolves type names to Type objects by searching assemblies taken from a list file that is read
 * once, on first use. Each non-empty line of the file is resolved with Type.GetType, and that
 * type's assembly is kept; the XNA framework assembly is appended last. A lookup tries the cache
 * first, then those assemblies in file order, then Type.GetType on the name itself. Only types
 * found in the listed assemblies are cached. ParseMemberName splits a dotted member path at its
 * last dot.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

namespace Fensavex.Framework.Core
{
    public class TypeHelper
    {
        private static readonly string _AssemblyListPath = @"data\assemblies360.lst";
        private static Dictionary<string, Type> _typeCache = new Dictionary<string, Type>();
        /// <summary>
        /// Null until PopulateAssemblyList runs; both GetPrivateType and PrivateAssemblies fill it
        /// on demand.
        /// </summary>
        private static Assembly[] _assemblies = null;

        static TypeHelper()
        {
        }

        public static Type GetPrivateType(string typeName, bool throwOnError)
        {
            Type type = null;
            if(!_typeCache.TryGetValue(typeName, out type))
            {
                if(_assemblies == null)
                {
                    PopulateAssemblyList();
                }

                // Use reflection to find the type
                for(int i = 0; i < _assemblies.Length; ++i)
                {
                    // Assembly.GetType returns null rather than throwing when the type is absent,
                    // so the search simply moves on.
                    type = _assemblies[i].GetType(typeName);
                    if(type != null)
                    {
                        _typeCache[typeName] = type;
                        break;
                    }
                }

                if(type == null)
                {
                    // A type found by this fallback is not cached, so later lookups of the same
                    // name search the assemblies again.
                    type = Type.GetType(typeName, false);
                }
            }

            // With throwOnError false, an unresolved name returns null.
            if(throwOnError && type == null)
            {
                throw new Exception();
            }

            return type;
        }

        public static Assembly[] PrivateAssemblies
        {
            get
            {
                if(_assemblies == null)
                {
                    PopulateAssemblyList();
                }

                return _assemblies;
            }
        }

        public static void ParseMemberName(string fullName, out string typeName, out string memberName)
        {
            // Example: "Game.Player.Score" gives the type name "Game.Player" and the member name
            // "Score". A name with no dot throws IndexOutOfRangeException.
            int lastIndex = fullName.LastIndexOf(".");
            if(lastIndex < 0)
                throw new IndexOutOfRangeException();

            typeName = fullName.Substring(0, lastIndex);
            memberName = fullName.Substring(lastIndex + 1, fullName.Length - lastIndex - 1);
        }

        private static void PopulateAssemblyList()
        {
            List<string> assembly_name_list = new List<string>(16);
            using(StreamReader sr = new StreamReader(FileServiceComponent.PlatformPath(_AssemblyListPath)))
            {
                string name = null;

                while((name = sr.ReadLine()) != null)
                {
                    if(name == String.Empty)
                        continue;

                    assembly_name_list.Add(name);
                }
            }

            if(assembly_name_list.Count > 0)
            {
                _assemblies = new Assembly[assembly_name_list.Count + 1];
                for(int i = 0; i < _assemblies.Length - 1; ++i)
                {
                    // Each line must name a type that Type.GetType can resolve; a line it cannot
                    // resolve throws.
                    _assemblies[i] = Type.GetType(assembly_name_list[i], true).Assembly;
                }

                // Add the Vector3 assembly part
                _assemblies[_assemblies.Length - 1] = typeof(Microsoft.Xna.Framework.Vector3).Assembly;
            }
            else
            {
                // With no listed assembly only the XNA framework assembly is searched.
                _assemblies = new Assembly[] { typeof(Microsoft.Xna.Framework.Vector3).Assembly };
            }
        }
    }
}
