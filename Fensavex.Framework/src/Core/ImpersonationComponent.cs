/*
 * A game component that serves PersonInfo records loaded from XML. Every query is passed on to a
 * replaceable BasePersonContainer. LoadPersons hands that container the replaceable
 * IPersonXmlHelper, which turns each "person" element into a record. By default it uses a private
 * list-backed container and a BasePersonXmlHelper. Initialize and Update add nothing beyond the
 * base GameComponent behaviour.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml;

namespace Fensavex.Framework.Core
{
    public class ImpersonationComponent : GameComponent, IImpersonationService, IImpersonationLoaderService
    {
        private BasePersonContainer _container;
        private IPersonXmlHelper _xmlHelper;

        public ImpersonationComponent( Game game )
            : base( game )
        {
            _container = new DefaultPersonContainer();
            _xmlHelper = new BasePersonXmlHelper();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );
        }

        /// <summary>
        /// Later counts and lookups read only the new container, so persons already loaded into the
        /// previous one are no longer reachable through this component.
        /// </summary>
        public void SetPersonContainer( BasePersonContainer container )
        {
            _container = container;
        }

        /// <summary>
        /// Takes effect on the next LoadPersons call; records that are already loaded are not
        /// parsed again.
        /// </summary>
        public void SetXmlHelper( IPersonXmlHelper xmlHelper )
        {
            _xmlHelper = xmlHelper;
        }

        public int PersonCount
        {
            get
            {
                return _container.GetPersonCount();
            }
        }

        /// <summary>
        /// Loading appends to what the container already holds. With the default container, loading
        /// the same XML twice gives every person twice.
        /// </summary>
        public void LoadPersons( string valueXml )
        {
            _container.LoadPersons( valueXml, _xmlHelper );
        }

        public PersonInfo GetPersonByIndex( int index )
        {
            return _container.GetPersonByIndex( index );
        }

        public PersonInfo GetPersonByID( ulong id )
        {
            return _container.GetPersonByID( id );
        }

        /// <summary>
        /// Keeps persons in a plain list, in the order they were parsed.
        /// </summary>
        private class DefaultPersonContainer : BasePersonContainer
        {
            protected List<PersonInfo> _persons;

            public DefaultPersonContainer()
            {
                // 32 is only the starting capacity; the list grows past it as needed.
                _persons = new List<PersonInfo>( 32 );
            }

            /// <summary>
            /// The whole string is parsed first, so malformed XML throws from LoadXml before any
            /// person is added. GetElementsByTagName finds "person" elements at any depth, in
            /// document order.
            /// </summary>
            public override void LoadPersons( string xmlPersonsDetailedList, IPersonXmlHelper xmlHelper )
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml( xmlPersonsDetailedList );
                XmlNodeList nodes = doc.GetElementsByTagName( "person" );
                PersonInfo pi = null;

                foreach (XmlNode node in nodes)
                {
                    pi = xmlHelper.ParsePersonNode( node );
                    _persons.Add( pi );
                }
            }

            public override void UnloadPersons()
            {
                _persons.Clear();
            }

            public override int GetPersonCount()
            {
                return _persons.Count;
            }

            /// <summary>
            /// An out-of-range index returns null instead of throwing. For example, with three
            /// persons loaded, index 3 or -1 returns null.
            /// </summary>
            public override PersonInfo GetPersonByIndex( int personIndex )
            {
                if (personIndex >= 0 && personIndex < GetPersonCount())
                {
                    return _persons[personIndex];
                }
                return null;
            }

            /// <summary>
            /// A linear scan from the first loaded person. If two persons share an ID, the earlier
            /// one wins. Returns null when nothing matches.
            /// </summary>
            public override PersonInfo GetPersonByID( ulong id )
            {
                for (int i = 0; i < _persons.Count; i++)
                {
                    if (_persons[i].ID == id)
                    {
                        return _persons[i];
                    }
                }
                return null;
            }
        }
    }
}
