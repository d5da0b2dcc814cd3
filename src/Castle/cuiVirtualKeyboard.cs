/*
 * Provides a static, obsolete keyboard facade for text controls whose members hold no input: show
 * does nothing, Text reads as empty, Done reads as true and the keyboard handle is null. State
 * lives in static fields, so all callers share one owner and one context area. Apart from the
 * Owner setter, only ContextWindowArea has effects: it builds a named button on first access and
 * returns that same window afterwards.
 */
using System;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    [Obsolete("This class is deprecated by a better cross platform feature. Use cuiMobileKeyboard.")]
    public class cuiVirtualKeyboard
    {
        public delegate void onKeyboardCloseDelegate();

        public enum KeyboardType
        {
            Default = 0,
            ASCIICapable = 1,
            NumbersAndPunction = 2,
            URL = 3,
            NumberPad = 4,
            PhonePad = 5,
            NamePhonePad = 6,
            EmailAddress = 7
        }

        private static cuiWindow owner;
        private static bool active;
        private static cuiWindow contextWindowArea;
        private static cuiWindow contextWindow;
        private string mobileKeyBoardtemp = string.Empty;

        /// <summary>
        /// Instances cannot be created outside the class, so callers go through the static members.
        /// </summary>
        private cuiVirtualKeyboard()
        {
        }

        /// <summary>
        /// Gets or sets the owner of the virtualKeyboard.
        /// </summary>
        public static cuiWindow Owner
        {
            get { return owner; }
            // The cast throws InvalidCastException for any window that is not a
            // cuiTextControlDynamic; null passes the cast and clears the owner.
            set { owner = (cuiTextControlDynamic)value; }
        }

        /// <summary>
        /// Registers a delegate that will be executed on the closing event of the virtual keyboard
        /// </summary>
        public static event onKeyboardCloseDelegate onKeyboardCloseEvent;

        private static TouchScreenKeyboard Keyboard
        {
            // Always null, so no platform keyboard is exposed through this property.
            get { return null; }
        }

        /// <summary>
        /// The body is empty, so a call shows nothing, changes no static state and ignores every
        /// argument.
        /// </summary>
        public static void show(bool active, cuiTextControlDynamic mOwner, KeyboardType type = KeyboardType.Default,
            string startValue = "", cuiWindow _contextWindow = null, bool multiLine = true, bool show_Input = true,
            bool secure = false)
        {
        }

        private static void update(cuiWindow sender = null)
        {
        }

        private static void CloseKeyboard()
        {
        }

        public static string Text
        {
            get { return string.Empty; }

            // Assignments are discarded; the getter keeps returning an empty string.
            set
            {
            }
        }

        public static bool ShowInput
        {
            get { return false; }

            set
            {
            }
        }

        public static bool Done
        {
            get { return true; }
        }

        public static cuiWindow ContextWindowArea
        {
            get
            {
                if (contextWindowArea == null)
                {
                    // Built only while the cached field is null, so later reads return this same
                    // button.
                    contextWindowArea = cuiButton.makeButton(null);
                    contextWindowArea.Name = "MobileContextWindowArea";
                    // Parent is fixed at creation time, so a later change of top window does not
                    // move it.
                    contextWindowArea.Parent = cuiWindowManager_Unity.get().getTopWindow();
                    cuiStylerScreenRelative stylerScreenRelative = new cuiStylerScreenRelative();
                    stylerScreenRelative.Target = contextWindowArea;
                    stylerScreenRelative.setPos(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,
                        new Vector2f(0, 0));
                    stylerScreenRelative.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,
                        new Vector2f(1, 1));
                }

                return contextWindowArea;
            }
        }
    }
}
