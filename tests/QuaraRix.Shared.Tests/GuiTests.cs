/*
 * Checks the GUI side of show elements and the settings and layout models. A test GUI declares
 * three menu buttons through attributes, and the tests read their order, look them up by tag, set
 * icons and raise enable requests through events. Elements are checked to build their GUI once and
 * to hand themselves to its constructor. ShowSettings window-state tracking and 2D position change
 * events are checked on fresh objects, so no test shares state with another.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Controls;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    /// <summary>
    /// The first attribute argument sets the order, not the attribute order: the test expects Play,
    /// Stop, Setup. Stop is given no tag, yet FindMenuButtonByTag("Stop") still finds it.
    /// </summary>
    [ShowElementDriverGUIButton(2, "Stop")]
    [ShowElementDriverGUIButton(1, "Play", "play")]
    [ShowElementDriverGUIButton(3, "Setup", "setup")]
    public class TestGUI : ShowElementGUIControl
    {
        /// <summary>
        /// The element handed in is kept so the test can check that an element passes itself when
        /// building its GUI.
        /// </summary>
        public TestGUI(ShowElement element)
        {
            Element = element;
        }

        public ShowElement Element { get; }
    }

    public class GuiTests
    {
        /// <summary>
        /// An element with no GUI attached, used to check that HasGUI is false and GUIControl is
        /// null.
        /// </summary>
        private class PlainElement : ShowElement
        {
            public PlainElement() : base("plain") { }
        }

        [Fact]
        public void AnElementCreatesItsGuiOnceWithItself()
        {
            var e = new TestElement();

            Assert.True(e.HasGUI);
            var gui = Assert.IsType<TestGUI>(e.GUIControl);
            Assert.Same(e, gui.Element);
            // A second read of GUIControl returns the same instance, so the GUI is built once.
            Assert.Same(gui, e.GUIControl);
            Assert.False(new PlainElement().HasGUI);
            Assert.Null(new PlainElement().GUIControl);
        }

        [Fact]
        public void MenuButtonsComeInOrderAndTakeIcons()
        {
            // A null element is enough here, since only the menu-button attributes are used.
            var gui = new TestGUI(null);
            Assert.Equal(new[] { "Play", "Stop", "Setup" }, gui.MenuButtons.Select(b => b.ButtonText));
            Assert.Equal("Stop", gui.FindMenuButtonByTag("Stop").ButtonText);
            Assert.Null(gui.FindMenuButtonByTag("Pause"));

            var button = new MetroButton();
            // Only "play" gets a real button control. "setup" has none, yet setting its icon still
            // succeeds and is stored in MenuButtonImages.
            gui.MenuButtonControls[gui.FindMenuButtonByTag("play")] = button;
            int changes = 0;
            gui.MenuButtonImageChanged += (s, a) => changes++;
            var image = new Bitmap(4, 4);

            // An unknown tag or a null image returns false and raises no event, so changes counts
            // only the two successful calls, giving 2.
            Assert.False(gui.SetMenuButtonIcon("Pause", image));
            Assert.False(gui.SetMenuButtonIcon("play", null));
            Assert.True(gui.SetMenuButtonIcon("play", image));
            Assert.True(gui.SetMenuButtonIcon("setup", image));

            Assert.Same(image, button.TileImage);
            Assert.Same(image, gui.MenuButtonImages[gui.FindMenuButtonByTag("setup")]);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void MenuButtonEnableAndDisableAsk()
        {
            var gui = new TestGUI(null);
            var asked = new System.Collections.Generic.List<string>();
            gui.MenuButtonEnableChanged += (s, a) => asked.Add(a.ButtonText + "=" + a.Enabled);

            // Each call raises MenuButtonEnableChanged once with the button text and the requested
            // state, in call order.
            gui.MenuButtonDisable("Play");
            gui.MenuButtonEnable("Stop");

            Assert.Equal(new[] { "Play=False", "Stop=True" }, asked);
        }

        [Fact]
        public void SettingsResetAndFollowTheWindowState()
        {
            var settings = new ShowSettings { Name = "show", ExternalElements = true, AutoSaveProject = true, AutoSaveIntervalMinutes = 5 };

            // Maximized sets Fullscreen and minimized clears it. It is maximized again before
            // Reset so the test shows Reset clearing it.
            settings.UpdateWindowState(FormWindowState.Maximized);
            Assert.True(settings.Fullscreen);
            settings.UpdateWindowState(FormWindowState.Minimized);
            Assert.False(settings.Fullscreen);
            settings.UpdateWindowState(FormWindowState.Maximized);
            settings.Reset();

            // Reset clears Name, ExternalElements and Fullscreen, while autosave comes out as true
            // and 5, the values set above.
            Assert.Equal((null, false, false), (settings.Name, settings.ExternalElements, settings.Fullscreen));
            Assert.Equal((true, 5u), (settings.AutoSaveProject, settings.AutoSaveIntervalMinutes));
        }

        [Fact]
        public void PositionsRaiseOneEventPerChange()
        {
            var position = new Layout2DOptions().Position;
            // A fresh position is not valid until it is set.
            Assert.False(position.IsValid());
            int events = 0;
            position.PositionChanged += (s, a) => events++;

            // Moving to the same point twice raises one event. Setting a coordinate to its present
            // value raises none: X=2 and Y=3 bring the count to 3, and the repeated X=2 leaves it
            // there. FromPoint to (0,0) is a change and makes 4.
            position.MoveTo(1, 1);
            position.MoveTo(1, 1);
            Assert.Equal(1, events);
            position.X = 2;
            position.Y = 3;
            position.X = 2;
            Assert.Equal(3, events);
            position.FromPoint(new Point(0, 0));

            Assert.Equal(4, events);
            Assert.True(position.IsValid());
            Assert.Equal(new Point(0, 0), position.ToPoint());
            // A position with a negative coordinate is not valid, while (0,0) is.
            Assert.False(new Layout2DOptions.Position2D(new Point(5, -1)).IsValid());
        }
    }
}
