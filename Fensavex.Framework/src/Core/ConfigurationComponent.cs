using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Load and read config.
    /// </summary>
    public class ConfigurationComponent : GameComponent, IConfigurationService, IConfigurationLoaderService
    {
        /// <summary>
        /// List of all config values.
        /// </summary>
        private Dictionary<string, object> _configValuesList;

        /// <summary>
        /// Component constructor.
        /// </summary>
        /// <param name="game">Current game object.</param>
        public ConfigurationComponent(Game game) : base(game)
        {
            // Create new empty list.
            _configValuesList = new Dictionary<string, object>();
        }

        /// <summary>
        /// Initialize component.
        /// </summary>
        public override void Initialize()
        {
            // Initialize base.
            base.Initialize();
        }

        /// <summary>
        /// Update component.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Update base.
            base.Update(gameTime);
        }

        /// <summary>
        /// XML names the loader reads: each "parameter" element carries "name", "type" and "value"
        /// attributes. Root is not referenced by LoadSettings, which finds parameter elements at
        /// any depth.
        /// </summary>
        private struct PRIVATE_CONFIG_XML_KEYS
        {
            public const string AttrType = "type";
            public const string AttrName = "name";
            public const string AttrValue = "value";
            public const string NodeParam = "parameter";
            public const string Root = "configuration";

        }

        /// <summary>
        /// Accepted values of the "type" attribute. Matching is case-sensitive, so "Int32" or
        /// "Bool" falls through the switch and makes LoadSettings throw.
        /// </summary>
        private struct PRIVATE_TYPE_NAMES
        {
            public const string valInt16 = "int16";
            public const string valInt32 = "int32";
            public const string valInt64 = "int64";
            public const string valBoolean = "bool";
            public const string valString = "string";
            public const string valByte = "byte";
            public const string valFloat = "float";
            public const string valDouble = "double";
        }

        /// <summary>
        /// Get Int16 value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Int16 GetInt16(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                // A missing name yields 0 rather than throwing; a present name stored under
                // another type throws InvalidCastException on the unbox below.
                return 0;
            }

            // The stored object is a boxed Int16 only if the XML type was "int16"; unboxing a
            // boxed Int32 as Int16 throws even when the number fits.
            return ((Int16)_configValuesList[name]);
        }

        /// <summary>
        /// Get Int32 value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Int32 GetInt32(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                return 0;
            }

            // Unboxing requires the exact type: a value declared "int16" or "int64" throws here.
            return ((Int32)_configValuesList[name]);
        }

        /// <summary>
        /// Get Int64 value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Int64 GetInt64(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                return 0;
            }

            // Only values declared "int64" unbox here; no widening from int32 happens.
            return ((Int64)_configValuesList[name]);
        }

        /// <summary>
        /// Get Byte value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Byte GetByte(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                return 0;
            }

            // Only values declared "byte" unbox here.
            return ((Byte)_configValuesList[name]);
        }

        /// <summary>
        /// Get boolean value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Boolean GetBool(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                // A missing name reads as false, so a typo in the name is indistinguishable from a
                // configured false.
                return false;
            }

            // Only values declared "bool" unbox here.
            return ((Boolean)_configValuesList[name]);
        }

        /// <summary>
        /// Get float value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Single GetFloat(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                return 0;
            }

            // Only values declared "float" unbox here; a "double" value throws.
            return ((Single)_configValuesList[name]);
        }

        /// <summary>
        /// Get double value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value or default.</returns>
        public Double GetDouble(string name)
        {
            // Return default value.
            if (!_configValuesList.ContainsKey(name))
            {
                return 0;
            }

            // Only values declared "double" unbox here; a "float" value throws.
            return ((Double)_configValuesList[name]);
        }

        /// <summary>
        /// Get string value from config.
        /// </summary>
        /// <param name="name">Requested name.</param>
        /// <returns>Requested value.</returns>
        public String GetString(string name)
        {
            // Unlike the other getters there is no default: a missing name throws
            // KeyNotFoundException.
            return ((String)_configValuesList[name]);
        }

        /// <summary>
        /// Load config from raw xml data.
        /// </summary>
        /// <param name="settingsData">Config data.</param>
        public void LoadSettings(string settingsData)
        {
            // Clear current config.
            _configValuesList.Clear();

            // Create xml document.
            XmlDocument dataDocument = new XmlDocument();

            // Do not resolve external resources.
            dataDocument.XmlResolver = null;

            // Load xml data.
            dataDocument.LoadXml(settingsData);

            // List config parameters.
            XmlNodeList parameters = dataDocument.GetElementsByTagName(PRIVATE_CONFIG_XML_KEYS.NodeParam);

            // Go through config parameters.
            foreach (XmlNode parameter in parameters)
            {
                // Get name of parameter.
                string parameterName = parameter.Attributes[PRIVATE_CONFIG_XML_KEYS.AttrName].Value;

                // Get type of parameter.
                string parameterType = parameter.Attributes[PRIVATE_CONFIG_XML_KEYS.AttrType].Value;

                // Get value as text.
                string parameterValueText = parameter.Attributes[PRIVATE_CONFIG_XML_KEYS.AttrValue].Value;

                // Value form config.
                object parameterValueData = null;

                // Convert value to approbiate type.
                switch (parameterType)
                {
                    // Convert to bool.
                    case PRIVATE_TYPE_NAMES.valBoolean:
                        // Convert.ToBoolean accepts "True"/"False" in any letter case but not "1"
                        // or "0".
                        parameterValueData = Convert.ToBoolean(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to byte.
                    case PRIVATE_TYPE_NAMES.valByte:
                        // Values outside 0..255 throw OverflowException, aborting the whole load.
                        parameterValueData = Convert.ToByte(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to double.
                    case PRIVATE_TYPE_NAMES.valDouble:
                        // Invariant culture makes "." the decimal separator whatever the machine
                        // locale, so "0.5" parses as 0.5 everywhere.
                        parameterValueData = Convert.ToDouble(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to float.
                    case PRIVATE_TYPE_NAMES.valFloat:
                        parameterValueData = Convert.ToSingle(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to int16.
                    case PRIVATE_TYPE_NAMES.valInt16:
                        // Values outside -32768..32767 throw OverflowException.
                        parameterValueData = Convert.ToInt16(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to int32.
                    case PRIVATE_TYPE_NAMES.valInt32:
                        parameterValueData = Convert.ToInt32(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Convert to int64.
                    case PRIVATE_TYPE_NAMES.valInt64:
                        parameterValueData = Convert.ToInt64(parameterValueText, CultureInfo.InvariantCulture);
                        break;
                    // Keep text as is.
                    case PRIVATE_TYPE_NAMES.valString:
                        // String values are stored as the raw attribute text; an empty value is
                        // stored as an empty string and still passes the null check below.
                        parameterValueData = parameterValueText;
                        break;
                }

                // Convertion didn't work.
                if (parameterValueData == null)
                {
                    // Reached for an unknown type name. Because the dictionary was cleared first,
                    // a throw here or in any conversion leaves only the parameters read before the
                    // failing one.
                    throw new Exception();
                }

                // Add config value to config.
                _configValuesList.Add(parameterName, parameterValueData);
            }
        }
    }
}
