/*
 * Text box whose context menu offers Cut, Copy and Paste with localized shortcut labels and,
 * optionally, a toggle-case command. The constructor builds the menu only if the markup set none.
 * Toggle case works on the selection or, with no selection, on the whitespace-delimited word at
 * the caret. It cycles lowercase to title case, mixed case to uppercase, and uppercase to
 * lowercase.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for SLTextBox.xaml
    /// </summary>
    public partial class SLTextBox : TextBox
    {
        public SLTextBox()
        {
            // Any exception from loading the markup or building the menu is swallowed, which
            // leaves the box without a generated menu.
            try
            {
                InitializeComponent();
                if (ContextMenu == null)
                {
                    SetContextMenu(true);
                }
            }
            catch (Exception e)
            {

            }
        }
        public void SetContextMenu(bool bAllowToggleCase)
        {
            // Drops the local ContextMenu value first, so a rebuilt menu replaces the old one.
            if (this.ContextMenu != null)
            {
                ClearValue(TextBox.ContextMenuProperty);
            }

            ContextMenu contextMenu = new ContextMenu();
            MenuItem menuCut = new MenuItem();
            menuCut.Command = ApplicationCommands.Cut;
            MenuItem menuCopy = new MenuItem();
            menuCopy.Command = ApplicationCommands.Copy;
            MenuItem menuPaste = new MenuItem();
            menuPaste.Command = ApplicationCommands.Paste;
            String sShiftString = SLLocalizer.GetLocalized("LOC_SHIFT");
            String sCtrlString = SLLocalizer.GetLocalized("LOC_CTRL");

            // These strings only label the items; the shortcuts themselves come from TextBox's own
            // handling of the application commands.
            menuCut.InputGestureText = sCtrlString + "+X";
            menuCopy.InputGestureText = sCtrlString + "+C";
            menuPaste.InputGestureText = sCtrlString + "+V";

            contextMenu.Items.Add(menuCut);
            contextMenu.Items.Add(menuCopy);
            contextMenu.Items.Add(menuPaste);

            if (bAllowToggleCase)
            {
                contextMenu.Items.Add(new Separator());

                String sToggleCommand = sCtrlString + "+" + sShiftString + "+A";
                // The gesture's display string is what the menu item shows as its shortcut text.
                KeyGesture keyToggle = new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift, sToggleCommand);
                InputGestureCollection colToggle = new InputGestureCollection();
                colToggle.Add(keyToggle);
                RoutedCommand cmdToggleCase = new RoutedCommand("ToggleCase", contextMenu.GetType(), colToggle);

                MenuItem menuToggleCase = new MenuItem();
                menuToggleCase.Header = SLLocalizer.GetLocalized("COMMON_TOGGLECASE");  // The menu item header
                menuToggleCase.Command = cmdToggleCase;
                // A context menu lives in a separate popup tree. Setting the target explicitly
                // routes the command to this box, whose CommandBindings hold OnToggleCase.
                menuToggleCase.CommandTarget = this;
                menuToggleCase.InputBindings.Add(new InputBinding(cmdToggleCase, keyToggle));

                contextMenu.Items.Add(menuToggleCase);

                // Each call with true creates a new RoutedCommand and adds another binding to this
                // box.
                this.CommandBindings.Add(new CommandBinding(cmdToggleCase, OnToggleCase));
            }

            this.ContextMenu = contextMenu;
        }
        private void OnToggleCase(object sender, RoutedEventArgs e)
        {
            // This is the text we will convert
            String sWhole = this.Text;
            String sSelectedText = this.SelectedText;

            // Get selection parameters
            int nSelPos = this.SelectionStart;
            int nSelLen = this.SelectionLength;

            // Make sure they're both valid
            nSelLen = Math.Max(this.SelectionLength, 0);
            // Clamps a caret at the end of the text onto the last character. On empty text the
            // result is -1, and the next line raises it back to 0.
            nSelPos = Math.Min(nSelPos, sWhole.Length - 1);
            nSelPos = Math.Max(nSelPos, 0);

            // Not selection - select word
            if (nSelLen < 1 && sWhole.Length > 0)
            {
                // Word expansion: scan back to the nearest whitespace (or past the start), then
                // forward to the next whitespace. In "hello world" with the caret at 7, the back
                // scan stops at 5, giving start 6. The forward scan stops at 11, which selects
                // "world" with length 5. With the caret on a space, the back scan stops at once,
                // so the word after the space is taken.
                int i = nSelPos;
                for (i = nSelPos; i > -1; i--)
                {
                    if (Char.IsWhiteSpace(sWhole[i])) break;
                }
                nSelPos = i;
                nSelPos++;

                for (i = nSelPos; i < sWhole.Length; i++)
                {
                    if (Char.IsWhiteSpace(sWhole[i])) break;
                }
                nSelLen = i - nSelPos;

                // Now we have a word to toggle
                sSelectedText = sWhole.Substring(nSelPos, nSelLen);
            }

            // Now switch the text from upper or lower case
            if (nSelLen > 0 && nSelPos > -1)
            {
                String sSubStr1 = sWhole.Substring(0, nSelPos);
                String sSubStr2 = sSelectedText;
                String sSubStr3 = sWhole.Substring(nSelPos + nSelLen);

                // Toggle cycle: "world" is all lowercase and becomes "World". That is mixed, so
                // the next toggle gives "WORLD". That is all uppercase and goes back to "world".
                // Text with no letters counts as lowercase and passes through ToTitleCase
                // unchanged.
                if (IsLower(sSelectedText))
                    sSubStr2 = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sSelectedText);
                else if (IsUpperCase(sSelectedText))
                    sSubStr2 = sSelectedText.ToLower();
                else
                    sSubStr2 = sSelectedText.ToUpper();

                sWhole = sSubStr1 + sSubStr2 + sSubStr3;
            }


            // Set the text box
            this.Text = sWhole;
            // Restores the toggled range as the selection, so repeated toggles keep working on the
            // same text.
            this.SelectionStart = nSelPos;
            this.SelectionLength = nSelLen;
        }
        /// <summary>
        /// True when lowercasing with the current culture leaves the string unchanged, which also
        /// holds for text without letters.
        /// </summary>
        public bool IsLower(String strText)
        {
            bool bRet = false;
            String strLower = strText.ToLower();
            if (strText == strLower)
                bRet = true;
            return bRet;
        }
        public bool IsUpperCase(String strText)
        {
            bool bRet = false;
            String strLower = strText.ToUpper();
            if (strText == strLower)
                bRet = true;
            return bRet;
        }
    }
}
