/*
 * Positions and fills a VariablesWnd popup that lists variables, either as a one-off list or as an
 * auto-complete list that follows typed input. Both show paths convert the incoming device-pixel
 * coordinates into WPF units using the DPI scale of this view. Both replace any open list through
 * HideVariables, store the new window in the shared wnd field and attach the handlers.
 * IsVariablesListThere and SetFocusToAutoComplete then work on that same wnd field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace JaldaVo
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Builds a new list window every time it is called; x, y, with and height are device
        /// pixels and are scaled below.
        /// </summary>
        public void ShowVariables(int varID, string seperator, string VariableTxt, int x, int y, int with, int height, IntPtr pSelvarCallback)
        {
            // The view may not be connected to a presentation source yet; the scale then stays 1.0
            // and the pixel values are used unchanged.
            PresentationSource source = PresentationSource.FromVisual(this);

            double DPIscaleX = 1.0;
            double DPIscaleY = 1.0;
            if (source != null)
            {
                // M11 and M22 are the device scale factors. At 150% scaling, x = 300 gives Left =
                // 300 / 1.5 - 16 = 184, and with = 200 gives Width = 253 / 1.5 ≈ 168.7.
                DPIscaleX = source.CompositionTarget.TransformToDevice.M11;
                DPIscaleY = source.CompositionTarget.TransformToDevice.M22;
            }


            // Any list still open is hidden before wnd is pointed at the new window; the braced
            // block after this runs in both cases.
            if (wnd != null)
                HideVariables();
            {
                wnd = new VariablesWnd();
                wnd.Left = x/DPIscaleX - 16;
                wnd.Top = y/DPIscaleY;
                wnd.Width = (with + 53)/DPIscaleX;
                wnd.Height = height/DPIscaleY;
                wnd.parentWnd = this;
                SetParentMainWindowHandle(wnd);
                wnd.ShowInTaskbar = false;
                wnd.SetIndexer(ixr);
                // A zero pointer means selections come back through the managed VariableSelected
                // event; any other pointer is handed to the window as its selection callback
                // instead.
                if (pSelvarCallback == new IntPtr(0))
                    wnd.VariableSelected += OnVariableSelected;
                else
                    wnd.m_pSelVarCallback = pSelvarCallback;
                wnd.VariableNotifyEnd += OnVariablesNotifyEnd;
                wnd.ShowVariables(varID, seperator, VariableTxt, null);
            }
        }



        /// <summary>
        /// Rebuilds the window only when the variable ID, separator or filter differs from the
        /// cached values; otherwise the existing wnd is reused and simply refilled.
        /// </summary>
        public void ShowVariablesAutoComplete(int varID, string seperator, string Filter, int x, int y, int with, int height)
        {
            if (varID != _VarID || seperator != _separator || _filter != Filter)
            {
                PresentationSource source = PresentationSource.FromVisual(this);

                double DPIscaleX = 1.0;
                double DPIscaleY = 1.0;
                if (source != null)
                {
                    DPIscaleX = source.CompositionTarget.TransformToDevice.M11;
                    DPIscaleY = source.CompositionTarget.TransformToDevice.M22;
                }


                if (wnd != null)
                    HideVariables();
                wnd = new VariablesWnd();
                wnd.Left = x/DPIscaleX - 16;
                wnd.Top = y/DPIscaleY;
                wnd.Width = (with + 53)/DPIscaleX;
                wnd.Height = height/DPIscaleY;
                wnd.parentWnd = this;
                SetParentMainWindowHandle(wnd);
                wnd.ShowInTaskbar = false;
                wnd.SetIndexer(ixr);
                wnd.VariableSelected += OnVariableSelected;
                wnd.VariableNotifyEnd += OnVariablesNotifyEnd;
                // ShowActivated false keeps the new window from taking activation, so keyboard
                // focus stays where the user is typing.
                wnd.ShowActivated = false;
                wnd.WndClosed += ClosedByControl;
            }
            // The cache is updated on every call so that the next keystroke can be compared
            // against it.
            _VarID = varID;
            _separator = seperator;
            _filter = Filter;
            // The list text is passed empty here; what the window shows comes from the Filter
            // argument.
            wnd.ShowVariables(varID, seperator,"", Filter);
        }

        public bool IsVariablesListThere()
        {
            // A window that exists but reports itself closed counts as absent.
            if (wnd != null && !wnd.IsClosed())
                return true;
            return false;
        }

        public void SetFocusToAutoComplete()
        {
            if (wnd != null)
            {
                wnd.SetFocusAndSelectOne();
            }
        }

    }
}
