/*
 * Checks that the impersonation service holds three persons, finds them by zero-based index and by
 * ID, and returns null for an index out of range or an unknown ID.
 */
using Fensavex.Framework.Core;
using Xunit;

namespace Fensavex.Tests
{
    [Collection("Game")]
    public class PersonaTests
    {
        private readonly GameFixture _game;

        public PersonaTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void PersonsOfImpersonationXmlAreFoundByIndexAndByID()
        {
            IImpersonationService persons = _game.Service<IImpersonationService>();
            Assert.Equal(3, persons.PersonCount);

            PersonInfo second = persons.GetPersonByIndex(1);
            Assert.Equal(2UL, second.ID);
            Assert.Equal(Gender.Female, second.Sex);
            Assert.Equal((byte)70, second.Skill);
            Assert.Equal((byte)2, second.Behaviour);
            // In this data, the person at index 2 has ID 3, and both lookups return the same
            // instance.
            Assert.Same(persons.GetPersonByIndex(2), persons.GetPersonByID(3));

            // Index 3 is one past the end; it gives null, like -1, instead of throwing.
            Assert.Null(persons.GetPersonByIndex(3));
            Assert.Null(persons.GetPersonByIndex(-1));
            Assert.Null(persons.GetPersonByID(4));
        }
    }
}
