using System;
using System.Xml;

namespace Fensavex.Framework.Core
{
    /// <summary>
    /// Person record; ID, sex and behaviour are fixed after construction, while name and skill can
    /// change.
    /// </summary>
    [System.Serializable]
    public class PersonInfo
    {
        private ulong _id;
        private string _name;
        private Gender _sex;
        private byte _skill;
        private byte _behaviour;

        //A few constructors
        public PersonInfo(ulong id, Gender sex, byte skill, byte behaviour)
        {
            _id = id;
            // This constructor leaves the name empty for a caller to set later.
            _name = String.Empty;
            _sex = sex;
            _skill = skill;
            _behaviour = behaviour;
        }

        public PersonInfo(ulong id, string name, Gender sex, byte skill, byte behaviour)
        {
            _id = id;
            _name = name;
            _sex = sex;
            _skill = skill;
            _behaviour = behaviour;
        }

        //Some functions for reading the person info so we don't have to do all that 
        //"value = personInfoInstance.Value" every time we find a value when doing pairing...

        public ulong ID
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public Gender Sex
        {
            get
            {
                return _sex;
            }
        }

        //Readonly Behaviour
        public byte Behaviour
        {
            get
            {
                return _behaviour;
            }
        }

        //We may want to change the skill when we game...
        public byte Skill
        {
            get
            {
                return _skill;
            }

            set
            {
                _skill = value;
            }
        }
    }

    /// <summary>
    /// Builds PersonInfo from a person XML node; subclasses can hook in localization.
    /// </summary>
    public class BasePersonXmlHelper : IPersonXmlHelper
    {
        //Some string constants for the tags and attribnames of our XML files...
        private struct PRIVATE_IMPERSONATION_XML_KEYS
        {
            public const string AttrID = "id";
            public const string AttrSex = "sex";
            public const string AttrSkill = "skill";
            public const string AttrBehaviour = "behaviour";
        }

        public virtual string GetLocalizedAttributeValue(XmlNode node, string attributeName)
        {
            // Throws if the attribute is missing.
            return LocalizeString(node.Attributes[attributeName].Value);
        }

        public virtual string LocalizeString(string strToLocalize)
        {
            // The base version returns the text unchanged.
            return strToLocalize;
        }

        public virtual PersonInfo ParsePersonNode(XmlNode node)
        {
            // All four attributes are required: a missing one throws, sex matches the Gender names
            // case-insensitively, and skill and behaviour must fit 0 to 255. The name is not read.
            return new PersonInfo(System.Convert.ToUInt64(node.Attributes["id"].Value),
                (Gender)Enum.Parse(typeof(Gender), node.Attributes["sex"].Value, true),
                System.Convert.ToByte(node.Attributes["skill"].Value),
                System.Convert.ToByte(node.Attributes["behaviour"].Value));
        }
    }

    /// <summary>
    /// Storage for persons loaded from a "persons" root with "person" child nodes; subclasses
    /// choose the storage and the lookup.
    /// </summary>
    public abstract class BasePersonContainer
    {
        //Some string constants for the tags and attribnames of our XML files...
        protected struct GLOBAL_IMPERSONATION_XML_KEYS
        {
            public const string RootPersons = "persons";
            public const string NodePerson = "person";
        }

        //Fundemental functions which should operate on the container in whatever game you do...
        public abstract void LoadPersons(string xmlPersonsDetailedList, IPersonXmlHelper xmlHelper);
        public abstract void UnloadPersons();
        public abstract int GetPersonCount();
        public abstract PersonInfo GetPersonByIndex(int index);
        public abstract PersonInfo GetPersonByID(ulong id);
    }
}
