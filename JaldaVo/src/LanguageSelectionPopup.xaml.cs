/*
 * A Popup that hosts a LanguageSelection control and exposes the LanguageSelected routed event
 * that the control raises. ShowLanguageSelection works as a toggle: a call while the popup is open
 * only closes it. Otherwise it preselects the language, sets the prompt text and hands itself to
 * the control so that a selection closes it. It then positions and opens itself, and a queued
 * dispatcher callback moves it up by half the control's height. Moving the mouse out closes it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for LanguageSelectionPopup.xaml
    /// </summary>
    public partial class LanguageSelectionPopup : Popup
    {

        // Define custom routed events.
        public static readonly RoutedEvent LanguageSelectedEvent =
            EventManager.RegisterRoutedEvent("LanguageSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LanguageSelectionPopup));

        // Provide CLR accessors for the event.
        public event RoutedEventHandler LanguageSelected
        {
            // Handlers attached here receive the event as it bubbles up from the contained
            // LanguageSelection.
            add { AddHandler(LanguageSelectedEvent, value); }
            remove { RemoveHandler(LanguageSelectedEvent, value); }
        }

        public LanguageSelectionPopup()
        {
            this.InitializeComponent();
        }


        void LanguageSelectionMouseLeave(object sender, MouseEventArgs e)
        {
            this.IsOpen = false;
        }


        public void ShowLanguageSelection(string sLanguage, String sMsgText, UIElement placementtarget, double dPlacementHOffs, double dPlacementVOffset)
        {
            if (this.IsOpen)
            {
                this.IsOpen = false;
                return;
            }
            // The SetLanguage result is ignored, so an unsupported code keeps the previous
            // selection and flags.
            this.m_LanguageSelection.SetLanguage(sLanguage);
            this.m_LanguageSelection.InfoHintText.Text = sMsgText;
            this.m_LanguageSelection.SetPopupToClose(this);
            // BeginInvoke delays this until after the offsets below are set, so half the measured
            // height is taken off the given vertical offset.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback((arg) =>
            {
                try
                {
                    double halfHeight = this.m_LanguageSelection.ActualHeight / 2;
                    this.VerticalOffset -= halfHeight;
                }
                catch (Exception)
                {
                    this.IsOpen = false;
                }
            }), null);


            this.PlacementTarget = placementtarget;
            this.HorizontalOffset = dPlacementHOffs;
            this.VerticalOffset = dPlacementVOffset;
            this.IsOpen = true;
        }
        /// <summary>
        /// Forwards to the hosted control, which defaults to "en".
        /// </summary>
        public string GetSelectedLanguage()
        {
            return this.m_LanguageSelection.GetSelectedLanguage();
        }

    }
}
