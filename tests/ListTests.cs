/*
 * Drives a list scene in the running game and checks what its visual items, selection, scroller
 * and events show. The constructor opens the scene and records every selection-changed and
 * item-pressed event into two lists. It then fills the list with ten strings and empties the
 * selection record, so each test sees only the events its own steps cause. xUnit builds a new
 * instance for each test, and Dispose drops the handlers and returns to the main menu, so every
 * test starts from a freshly opened scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Behaviors;
using Fensavex.Framework.UI.Elements;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// The list of data/ui/testscenes/list.xml in the started game: three visual items over a data source of
    /// ten set as a screen's code sets it, a scroller of three frames, a tooltip per item.
    /// </summary>
    [Collection("Game")]
    public class ListTests : IDisposable
    {
        private readonly GameFixture _game;
        private readonly UIScene _scene;
        private readonly UIList _list;
        private readonly List<SelectionChangedEventArgs> _selections = new List<SelectionChangedEventArgs>();
        private readonly List<ListItemPressedArgs> _pressed = new List<ListItemPressedArgs>();

        public ListTests(GameFixture game)
        {
            _game = game;
            _scene = SceneSteps.Open(game, "list.xml", false);
            _list = (UIList)_scene.FindChildByName("Items");
            IEventService events = GameServices<IEventService>.GetService();
            // Both handlers are registered with this instance as owner, which is what lets Dispose
            // remove them with one UnsubscribeAll call.
            events.Subscribe(UILibEvents.List_SelectionChanged, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _selections.Add((SelectionChangedEventArgs)args); });
            events.Subscribe(UILibEvents.ListItem_Pressed, this,
                delegate(EventID id, object sender, EventComponentArgs args) { _pressed.Add((ListItemPressedArgs)args); });
            _game.RunFrames(1);

            ArrayList cards = new ArrayList();
            for (int i = 0; i < 10; i++)
            {
                cards.Add("Card " + i);
            }
            // Ten strings over three visual items means only cards 0 to 2 show at first, which is
            // the window the first test scrolls.
            _list.SetDataSource(cards);
            _game.RunFrames(2);
            // Setting the data source may post selection changes of its own; clearing here keeps
            // them out of every test's records.
            _selections.Clear();
        }

        public void Dispose()
        {
            GameServices<IEventService>.GetService().UnsubscribeAll(this);
            SceneSteps.BackToMainMenu(_game);
        }

        /// <summary>
        /// Visual items are named Item0, Item1 and so on by their place in the window, not by data
        /// index: once the window starts at 1, Item(2) shows card 3.
        /// </summary>
        private UIListItem Item(int index)
        {
            return (UIListItem)_list.FindChildByName("Item" + index);
        }

        /// <summary>
        /// Reads the expected tooltip text through the same localization service the game uses, so
        /// the asserts don't depend on the wording of the strings.
        /// </summary>
        private static string Localized(string id)
        {
            return GameServices<ILocalizationService>.GetService().GetStringByID(id);
        }

        [Fact]
        public void KeysMoveAndScrollTheSelectionThroughTheWindowAndEnterPressesTheItem()
        {
            Assert.Equal("Card 0", Item(0).Text);
            Assert.Equal("Card 2", Item(2).Text);
            Assert.True(Item(0).Focused);
            Assert.Equal(Localized("MainMenu_Help_Tooltip"), _scene.FindChildByName("Tooltip").Text);

            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            Assert.True(Item(1).Focused);
            Assert.False(Item(0).Focused);
            Assert.Equal(Localized("MainMenu_Exit_Tooltip"), _scene.FindChildByName("Tooltip").Text);
            // The gamepad D-pad moves the selection as the keyboard does: keys and pad together
            // take it from 1 to 3 below.
            SceneSteps.Press(_game, InputEvent.GamePad_ButtonPressed, InputActionID.ActionDPadDown);
            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            // Past the last visual item the window scrolls: the items show cards 1 to 3.
            Assert.Equal(3, _list.CurrentSelection);
            Assert.Equal(1, _list.WindowIndexStart);
            Assert.Equal(3, _list.WindowIndexEnd);
            Assert.Equal("Card 1", Item(0).Text);
            Assert.Equal("Card 3", Item(2).Text);
            Assert.True(Item(2).Focused);
            // Three moves gave exactly three events in order, so scrolling the window posts no
            // extra selection change.
            Assert.Equal(new long[] { 1, 2, 3 }, _selections.ConvertAll(s => s.CurrentSelection).ToArray());
            Assert.Equal(2, _selections[2].PrevSelection);
            Assert.Same(_list, _selections[2].Target);

            // Enter presses the focused visual item, Item2, which shows card 3.
            SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
            Assert.Single(_pressed);
            Assert.Same(Item(2), _pressed[0].SourceItem);
            Assert.Same(_list, _pressed[0].List);

            // Three ups go 3, 2, 1, 0; the move from 1 to 0 scrolls the window back, so Item0
            // shows card 0 again.
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            SceneSteps.Key(_game, InputActionID.ActionKeyUp);
            Assert.Equal(0, _list.CurrentSelection);
            Assert.Equal("Card 0", Item(0).Text);
            Assert.True(Item(0).Focused);
        }

        [Fact]
        public void TheSelectionStopsAtTheEndsOfTheDataAndTheScrollerReachesItsLastFrame()
        {
            _list.CurrentSelection = 9;
            _game.RunFrames(2);
            // With the selection on the last card, the scroller sits on its last frame, at x 100.
            Assert.Equal(new Vector2(100f, 0f), _list.FindChildByName("Scroller").Position);
            Assert.Equal("Card 9", Item(2).Text);
            _selections.Clear();

            // At the end of the data a down key does nothing: there is no wrap to card 0 and no
            // event.
            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            Assert.Equal(9, _list.CurrentSelection);
            Assert.True(Item(2).Focused);
            Assert.Empty(_selections);

            // Three cards on three frames: one frame a card.
            _list.SetDataSource(new ArrayList(new[] { "Ace", "King", "Queen" }));
            _list.CurrentSelection = 2;
            _game.RunFrames(2);
            // With frames 50 apart, card 2 lands on x 100 and card 1 on x 50.
            Assert.Equal(new Vector2(100f, 0f), _list.FindChildByName("Scroller").Position);
            _list.CurrentSelection = 1;
            _game.RunFrames(2);
            Assert.Equal(new Vector2(50f, 0f), _list.FindChildByName("Scroller").Position);
        }

        [Fact]
        public void ClearingTheDataOfAReversedListLeavesItsItemsToSelectAndTheScrollerOnItsFirstFrame()
        {
            ((ListBehavior)_list.GetComponentByType(typeof(ListBehavior))).Reverse = true;
            // With Reverse set on the list's behavior, a selection at 9 followed by null data
            // still resets the selection to 0 and the scroller to its first frame.
            _list.CurrentSelection = 9;
            _list.SetDataSource(null);
            _game.RunFrames(2);
            Assert.Equal(0, _list.CurrentSelection);
            Assert.Equal(Vector2.Zero, _list.FindChildByName("Scroller").Position);

            // Without data the three visual items stay selectable: down moves to 1 and focuses
            // Item1.
            SceneSteps.Key(_game, InputActionID.ActionKeyDown);
            Assert.Equal(1, _list.CurrentSelection);
            Assert.True(Item(1).Focused);
        }

        [Fact]
        public void AListWithoutDataOrFocusHasNoWindow()
        {
            // This second list in the scene gets no data source and no focus, so it reports -1 for
            // its selection and both window ends.
            UIList empty = (UIList)_scene.FindChildByName("Empty");
            Assert.Equal(-1, empty.CurrentSelection);
            Assert.Equal(-1, empty.WindowIndexStart);
            Assert.Equal(-1, empty.WindowIndexEnd);
        }
    }
}
