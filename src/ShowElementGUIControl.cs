using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MetroFramework.Controls;

namespace QuaraRix.Shared
{
    /// <summary>
    /// Base for driver GUIs. Menu buttons are declared as ShowElementDriverGUIButton attributes on
    /// the subclass, and controls and icons are keyed by those attribute objects.
    /// </summary>
    public class ShowElementGUIControl : MetroUserControl
    {
        public delegate void MenuButtonEnableChangedEvent(object sender, MenuButtonEnableChangedEventArgs a);
        // default buttons
        public Dictionary<ShowElementDriverGUIButton, MetroButton> MenuButtonControls { get; set; } = new Dictionary<ShowElementDriverGUIButton, MetroButton>();
        // this can be modified from inside the driver GUI to change the button icons per situation (i.e. active or inactive)
        public Dictionary<ShowElementDriverGUIButton, Image> MenuButtonImages { get; private set; } = new Dictionary<ShowElementDriverGUIButton, Image>();

        // event, raised when OpenGUI() called, can be used to init the GUI
        public virtual void OpenGUI() { }
        // event, raised when CloseGUI() called, can be used to close the GUI
        public virtual void CloseGUI() { }
        // event, raised when any MenuButton is clicked
        public virtual void MenuButtonClicked(string button) { }
        // event, raised when any MenuButton Enable flag is changed
        // will be raised BEFORE property is changed
        // so, you can act base on .Enabled property of
        // button object
        public event MenuButtonEnableChangedEvent MenuButtonEnableChanged;        

        // gets all flags specified by ShowElementDriverGUIButton attributes on the current class
        // it also calls constructors where needed
        public ShowElementDriverGUIButton[] MenuButtons
        {
            get
            {
                // Inherit is true, so buttons declared on base classes are included.
                object[] tmp = GetType().GetCustomAttributes(typeof(ShowElementDriverGUIButton), true);
                if (tmp != null)
                {
                    var buttons = (ShowElementDriverGUIButton[])tmp;
                    var sorted = buttons.ToList();
                    // Ascending by Order. List.Sort is not stable, so buttons with equal Order can
                    // come back in either order.
                    sorted.Sort((ShowElementDriverGUIButton s1, ShowElementDriverGUIButton s2) =>
                    {
                        return s1.Order.CompareTo(s2.Order);
                    });
                    return sorted.ToArray();
                }
                else
                    return null;
            }
        }

        // change button state to enabled
        public void MenuButtonEnable(string text)
        {
            SetMenuButtonEnabled(text, true);
        }

        // change button state to disabled
        public void MenuButtonDisable(string text)
        {
            SetMenuButtonEnabled(text, false);
        }

        // raise the event to toggle the state for the given button
        public void SetMenuButtonEnabled(string text, bool enabled)
        {
            // Only raises the event; no control is touched here. With no subscriber the call does
            // nothing.
            if (MenuButtonEnableChanged != null)
                MenuButtonEnableChanged(this, new MenuButtonEnableChangedEventArgs() { ButtonText = text, Enabled = enabled });
        }

        // find button object raw by "Tag" property
        public ShowElementDriverGUIButton FindMenuButtonByTag(string buttonTag)
        {
            foreach (var b in MenuButtons)
            {
                // Every button needs a non-null Tag, or this throws. The first match in Order
                // wins.
                if (b.Tag.ToString() == buttonTag)
                    return b;
            }
            return null;
        }

        // change MenuButton's Image property dynamically
        // it also checks to see if there's a corresponding control created and modifies it as well immediately
        // It also keeps the value in the MenuButtonImages dictionary so when/if the control is added/removed
        // it will remember the icon for that particular button
        public bool SetMenuButtonIcon(string tag, Image image)
        {
            // invalid image object
            if (image == null) return false;
            // find the button we need to modify
            ShowElementDriverGUIButton button = FindMenuButtonByTag(tag);
            // button not found
            if (button == null) return false;
            // translate dictionary
            MenuButtonImages[button] = image;
            // update button control (if any)
            if (MenuButtonControls.ContainsKey(button))
                MenuButtonControls[button].TileImage = image;
            // raise the event for any changes
            MenuButtonImageChanged?.Invoke(this, EventArgs.Empty);
            // The image is kept even when no control exists yet, so a control created later can
            // pick it up.
            return true;
        }

        /// <summary>
        /// Raised with empty args after the image is stored, so listeners must re-read
        /// MenuButtonImages.
        /// </summary>
        public event EventHandler MenuButtonImageChanged;
    }

    /// <summary>
    /// Enabled is the requested state, not the button's current one.
    /// </summary>
    public class MenuButtonEnableChangedEventArgs
    {
        public string ButtonText = "";
        public bool Enabled;
    }

    public class MenuButtonEventArgs
    {
        public ShowElementDriverGUIButton Button;
    }

}
