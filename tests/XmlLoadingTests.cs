/*
 * Feeds XML strings through GenericNodeLoader and checks the objects it builds. The root's type
 * attribute names XmlSample, each child element sets the property of the same name, and the text
 * is parsed by that property's type. Comments are skipped, and a type attribute on a child chooses
 * how that child is read. Unknown tags or properties throw XmlTypeResolveException, and the read
 * helpers reject malformed strings with ArgumentException.
 */
using System;
using System.Xml;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.Serialization.Xml;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Target of the XML loading tests: one property of each kind the program's mappings load.
    /// </summary>
    public class XmlSample
    {
        public int Count { get; set; }
        public float FontSize { get; set; }
        public bool Enabled { get; set; }
        public string Text { get; set; }
        public Vector2 Position { get; set; }
        public Color Color { get; set; }
        public InputActionID ActionID { get; set; }
        public EventID EventID { get; set; }
        public string[] Names { get; set; }
        public object Value { get; set; }
    }

    [Collection("Game")]
    public class XmlLoadingTests
    {
        /// <summary>
        /// Assembly-qualified "type, assembly" form, as the type attribute expects.
        /// </summary>
        private const string SampleType = "Fensavex.Tests.XmlSample, Fensavex.Tests";

        public XmlLoadingTests(GameFixture game)
        {
        }

        private static object Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Each load uses a fresh NodeLoadingContext and no parent object.
            return new GenericNodeLoader().LoadNode(null, doc.DocumentElement, new NodeLoadingContext());
        }

        [Fact]
        public void ElementTreeBecomesObjectWithItsPropertiesSet()
        {
            // The vector and color values are space-separated. The enum and event are written as
            // namespace, type and member, and each Name child becomes one array entry.
            XmlSample sample = (XmlSample)Load(
                "<Sample type='" + SampleType + "'>" +
                "<Count>-42</Count><FontSize>24.5</FontSize><Enabled>true</Enabled><Text>Deal</Text>" +
                "<Position>1.5 -2</Position><Color>10 20 30</Color>" +
                "<ActionID>Fensavex.Framework.Input.InputActionID.ActionKeyEnter</ActionID>" +
                "<EventID>Fensavex.Framework.Input.InputEvent.Keyboard_ButtonPressed</EventID>" +
                "<Names><Name>Ann</Name><!-- skipped --><Name>Bob</Name></Names>" +
                "</Sample>");

            Assert.Equal(-42, sample.Count);
            Assert.Equal(24.5f, sample.FontSize);
            Assert.True(sample.Enabled);
            Assert.Equal("Deal", sample.Text);
            Assert.Equal(new Vector2(1.5f, -2f), sample.Position);
            Assert.Equal(new Color(10, 20, 30), sample.Color);
            Assert.Equal(InputActionID.ActionKeyEnter, sample.ActionID);
            // Assert.Same: the loader must return the existing static event instance, not an equal
            // copy.
            Assert.Same(InputEvent.Keyboard_ButtonPressed, sample.EventID);
            Assert.Equal(new[] { "Ann", "Bob" }, sample.Names);
        }

        [Fact]
        public void TypeAttributeOnChildPicksItsLoaderAndCommentsAreSkipped()
        {
            XmlSample sample = (XmlSample)Load(
                "<Sample type='" + SampleType + "'><!-- note --><Value type='System.Int32'>7</Value></Sample>");

            // Value is typed object, so only the type attribute tells the loader to read "7" as a
            // boxed Int32.
            Assert.Equal(7, sample.Value);
        }

        [Fact]
        public void UnknownTagsAndMalformedValuesThrow()
        {
            Assert.Throws<XmlTypeResolveException>(() => Load("<NoSuchTag/>"));
            Assert.Throws<XmlTypeResolveException>(() => Load("<Sample type='" + SampleType + "'><NoSuchProperty>1</NoSuchProperty></Sample>"));
            // These cases are rejected: a double space, a color with two parts, an enum member
            // with no namespace or type, and an unknown member.
            Assert.Throws<ArgumentException>(() => VectorReadHelper.CreateVector2FromString("1  2"));
            Assert.Throws<ArgumentException>(() => ColorReadHelper.CreateColorFromString("1 2"));
            Assert.Throws<ArgumentException>(() => EnumReadHelper.GetEnumMemberValue("ActionKeyEnter"));
            Assert.Throws<ArgumentException>(() => EnumReadHelper.GetEnumMemberValue("Fensavex.Framework.Input.InputActionID.NoSuchAction"));
        }
    }
}
