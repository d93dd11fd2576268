/*
 * Drives the message box end to end on the running game. ShowBox opens the box over the main menu
 * through MessageBoxController and waits until it is the focused top scene. The tests then check
 * the box's localized texts, a keyboard answer and the MessageBox_Result event it raises, a change
 * of a behavior property after the box is open, presses that must be ignored, and argument checks.
 * Every test that opens the box returns to the main menu in its finally block, so the next test
 * starts again from a single scene.
 */
using System;
using System.Collections.Generic;
using Fensavex.Framework.Core;
using Fensavex.Framework.Event;
using Fensavex.Framework.Input;
using Fensavex.Framework.UI;
using Fensavex.Framework.UI.Base;
using Fensavex.Framework.UI.Behaviors;
using Fensavex.Framework.UI.Elements;
using Fensavex.Framework.UI.SceneManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace Fensavex.Tests
{
    /// <summary>
    /// xUnit runs the classes of the "Game" collection one after another, all sharing one
    /// GameFixture, so each test has to leave the game as it found it.
    /// </summary>
    [Collection("Game")]
    public class MessageBoxTests
    {
        private const string BoxPath = SceneSteps.Folder + "messagebox.xml";
        private readonly GameFixture _game;

        public MessageBoxTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Opens the test's message box over the main menu with the texts of the given ids.
        /// </summary>
        private UIScene ShowBox()
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            SceneSteps.BackToMainMenu(_game);
            // The array gives the button texts in order: the first id goes to YesButton and the
            // second to NoButton, as the first test checks.
            MessageBoxController.ShowMessageBox(BoxPath, "Achievement_FirstWin_Short", "Achievement_FirstWin_Full",
                new string[] { "MainMenu_Help_Tooltip", "MainMenu_Exit_Tooltip" });
            // The box is ready only when two scenes exist, no transition is pending and the top
            // scene has focus; Assert.True fails the test if RunUntil gives up first.
            Assert.True(_game.RunUntil(() => scenes.GetSceneCount() == 2 && !scenes.TransitionPending && scenes.GetActiveScene().Focused));
            return scenes.GetActiveScene();
        }

        [Fact]
        public void BoxOpensOverTheSceneWithLocalizedTextsAndAButtonAnswersAndClosesIt()
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            List<MessageBoxArgs> results = new List<MessageBoxArgs>();
            // The owner object is the subscription's key, so UnsubscribeAll(owner) in finally
            // removes only this handler.
            object owner = new object();
            _game.Service<IEventService>().Subscribe(UILibEvents.MessageBox_Result, owner,
                delegate(EventID id, object sender, EventComponentArgs args) { results.Add((MessageBoxArgs)args); });
            try
            {
                UIScene box = ShowBox();
                Assert.Equal("MessageBox", box.Name);
                // The menu below the box is still rendered, so the box lies over it and does not
                // replace it.
                Assert.True(scenes.GetSceneByIndex(0).Renderable);
                Assert.Equal("First win", box.FindChildByName("Header").Text);
                Assert.Equal("Win your first hand.", box.FindChildByName("Body").Text);
                Assert.Equal("Shows how to use the menus.", box.FindChildByName("YesButton").Text);
                UIContainer noButton = box.FindChildByName("NoButton");
                Assert.Equal("Leaves the game.", noButton.Text);

                // Focus starts on YesButton; Down moves it to NoButton and Enter presses that
                // button, so NoButton is the expected answer.
                SceneSteps.Key(_game, InputActionID.ActionKeyDown);
                SceneSteps.Key(_game, InputActionID.ActionKeyEnter);
                // A single scene again means the box has closed.
                Assert.True(_game.RunUntil(() => scenes.GetSceneCount() == 1 && !scenes.TransitionPending));

                // Exactly one result event is allowed; a second one would mean the press was
                // reported twice.
                MessageBoxArgs result = Assert.Single(results);
                Assert.Same(box, result.Target);
                Assert.Same(noButton, result.ButtonPressed);
                Assert.Equal("MainMenu", scenes.GetActiveScene().Name);
                Assert.True(scenes.GetActiveScene().Focused);
            }
            finally
            {
                _game.Service<IEventService>().UnsubscribeAll(owner);
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void TextControlNamedAfterCreationGetsTheDescriptionsText()
        {
            try
            {
                UIScene box = ShowBox();
                MessageBoxBehavior behavior = (MessageBoxBehavior)box.GetComponentByType(typeof(MessageBoxBehavior));
                // Caption is a control in the box scene other than Header. After the property is
                // set on the open box, the header text is expected there at once, without
                // reopening the box.
                behavior.SetProperty("HeaderTextName", "Caption");
                Assert.Equal("First win", box.FindChildByName("Caption").Text);
            }
            finally
            {
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void PressOfAControlNotAmongItsButtonsIsNoAnswer()
        {
            ISceneManager scenes = _game.Service<ISceneManager>();
            int results = 0;
            object owner = new object();
            _game.Service<IEventService>().Subscribe(UILibEvents.MessageBox_Result, owner,
                delegate(EventID id, object sender, EventComponentArgs args) { ++results; });
            try
            {
                UIScene box = ShowBox();
                // The first press comes from a control that is not a button. The second names
                // YesButton but gives the menu scene as its scene, so neither one matches the box.
                _game.Service<IEventService>().PostEvent(UILibEvents.Button_Pressed, null,
                    new ButtonPressedArgs(box, box.FindChildByName("Caption"), PlayerIndex.One));
                _game.Service<IEventService>().PostEvent(UILibEvents.Button_Pressed, null,
                    new ButtonPressedArgs(scenes.GetSceneByIndex(0), box.FindChildByName("YesButton"), PlayerIndex.One));
                // An expected count of zero cannot be waited for, so the test runs ten frames to
                // give the posted events time to be handled.
                _game.RunFrames(10);

                Assert.Equal(0, results);
                Assert.Same(box, scenes.GetActiveScene());
            }
            finally
            {
                _game.Service<IEventService>().UnsubscribeAll(owner);
                SceneSteps.BackToMainMenu(_game);
            }
        }

        [Fact]
        public void ShowingWithoutPathOrTextIdsIsRefused()
        {
            string[] buttons = new string[] { "MainMenu_Help_Tooltip" };
            // Each call breaks one argument: an empty path, a null header id, an empty body id,
            // and a null button array. Nothing opens, so no cleanup is needed.
            Assert.Throws<ArgumentException>(() => MessageBoxController.ShowMessageBox("", "a", "b", buttons));
            Assert.Throws<ArgumentException>(() => MessageBoxController.ShowMessageBox(BoxPath, null, "b", buttons));
            Assert.Throws<ArgumentException>(() => MessageBoxController.ShowMessageBox(BoxPath, "a", "", buttons));
            Assert.Throws<ArgumentException>(() => MessageBoxController.ShowMessageBox(BoxPath, "a", "b", null));
        }
    }
}
