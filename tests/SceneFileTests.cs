/*
 * Loads the test scene files with XmlSceneLoader and checks the tree it builds: child order and
 * types, path lookup, behavior data, navigation links resolved by name, input triggers, timelines,
 * and handles unique across two loads of one file. It also checks that a timeline referenced from
 * a file is copied rather than shared between scenes, and that an unknown tag or a component that
 * is not a behavior stops the load. Loaded scenes are unloaded in finally.
 */
using System.Collections.Generic;
using Fensavex.Framework.Animation;
using Fensavex.Framework.Input;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Behaviors;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// Scene files read by the real XmlSceneLoader with the program's xmlmappings.xml, in the started
    /// game (file service, type mappings, animation bank).
    /// </summary>
    [Collection("Game")]
    public class SceneFileTests
    {
        private readonly XmlSceneLoader _loader;

        /// <summary>
        /// The fixture is not stored; taking it makes xUnit start the game, whose services the
        /// loader uses, before any loader exists.
        /// </summary>
        public SceneFileTests(GameFixture game)
        {
            _loader = new XmlSceneLoader();
        }

        /// <summary>
        /// Walks the tree depth-first, parent before children, adding the root's handle too.
        /// </summary>
        private static void CollectHandles(UIContainer control, List<ulong> handles)
        {
            handles.Add(control.ControlHandle);
            for (int i = 0; i < control.GetChildCount(); i++)
            {
                CollectHandles(control.GetAt(i), handles);
            }
        }

        [Fact]
        public void SceneFileGivesChildrenBehaviorsNavigationLinksTriggersAndUniqueIds()
        {
            UIScene scene = _loader.LoadScene("data\\ui\\testscenes\\controls.xml");
            // A second load of the same file lets the test check that handles stay unique across
            // scenes.
            UIScene again = _loader.LoadScene("data\\ui\\testscenes\\controls.xml");
            try
            {
                Assert.Equal("Controls", scene.Name);
                Assert.Equal(4, scene.GetChildCount());
                Assert.Equal(new[] { "Panel", "Left", "Right", "Bottom" },
                    new[] { scene.GetAt(0).Name, scene.GetAt(1).Name, scene.GetAt(2).Name, scene.GetAt(3).Name });
                UIContainer panel = scene.FindChildByName("Panel");
                Assert.IsType<UIElement>(panel);
                // A backslash path looks up Caption under Panel rather than at the top level.
                TextLabel caption = Assert.IsType<TextLabel>(scene.FindChildByName("Panel\\Caption"));
                Assert.Same(panel, caption.Parent);
                Assert.Equal("Caption", caption.Text);

                UIControl left = (UIControl)scene.FindChildByName("Left");
                UIControl right = (UIControl)scene.FindChildByName("Right");
                UIControl bottom = (UIControl)scene.FindChildByName("Bottom");
                Assert.Equal("LeftButton", left.ControlID);
                ButtonBehavior behavior = Assert.IsType<ButtonBehavior>(left.GetComponentByType(typeof(ButtonBehavior)));
                Assert.Equal("left", behavior.DataTag);

                Assert.Same(right, left.NavRight);
                Assert.Same(bottom, left.NavDown);
                Assert.Same(left, right.NavLeft);
                Assert.Same(left, bottom.NavUp);
                // A link to a name the scene does not hold is left unset.
                Assert.Null(bottom.NavDown);

                // Two triggers in file order: Enter on the keyboard and A on the gamepad.
                Assert.Equal(2, left.Triggers.Length);
                Assert.Equal(InputEvent.Keyboard_ButtonPressed, left.Triggers[0].EventID);
                Assert.Equal(InputActionID.ActionKeyEnter, left.Triggers[0].ActionID);
                Assert.Equal(InputEvent.GamePad_ButtonPressed, left.Triggers[1].EventID);
                Assert.Equal(InputActionID.Gamepad_A, left.Triggers[1].ActionID);

                Assert.Equal(30f, left.Timeline.FramesPerSecond);
                Assert.Equal("NormalEnabled", left.Timeline.Frames[0].Name);
                Assert.Equal(AnimationFrameType.Stop, left.Timeline.Frames[1].FrameType);

                List<ulong> handles = new List<ulong>();
                CollectHandles(scene, handles);
                CollectHandles(again, handles);
                // 14 handles, 7 per load, counting each scene itself and all its descendants.
                Assert.Equal(14, handles.Count);
                Assert.DoesNotContain(SceneConstant.InvalidSceneHandle, handles);
                // If a handle were repeated, the set would be smaller than the list.
                Assert.Equal(handles.Count, new HashSet<ulong>(handles).Count);
            }
            finally
            {
                _loader.UnloadScene(scene);
                _loader.UnloadScene(again);
            }
        }

        [Fact]
        public void ATimelineFromAFileIsLoadedOnceAndClonedForLaterScenes()
        {
            UIScene first = _loader.LoadScene("data\\ui\\testscenes\\shared_timeline.xml");
            UIScene second = _loader.LoadScene("data\\ui\\testscenes\\shared_timeline.xml");
            try
            {
                AnimationTimeline one = first.FindChildByName("Fader").Timeline;
                AnimationTimeline two = second.FindChildByName("Fader").Timeline;
                // Each scene gets its own instance, but the instances hold equal content.
                Assert.NotSame(one, two);
                Assert.Equal(one, two);
                Assert.Equal("FadeIn", two.Frames[0].Name);
                Assert.Equal(15, two.Frames[1].FrameNumber);
            }
            finally
            {
                _loader.UnloadScene(first);
                _loader.UnloadScene(second);
            }
        }

        [Fact]
        public void AnUnknownTagOrAComponentThatIsNoBehaviorStopsTheLoad()
        {
            // An unknown tag fails while its type is resolved; a component that is not a behavior
            // is refused as a child.
            Assert.Throws<XmlTypeResolveException>(() => _loader.LoadScene("data\\ui\\testscenes\\bad_tag.xml"));
            Assert.Throws<InvalidChildException>(() => _loader.LoadScene("data\\ui\\testscenes\\bad_component.xml"));
        }
    }
}
