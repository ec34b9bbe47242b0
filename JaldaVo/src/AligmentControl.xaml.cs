/*
 * Lets the user pick an alignment with radio buttons: the Alignment string holds the Name of the
 * RadioButton that is checked. Setting the CLR property calls HandleAligment directly. WPF
 * bindings and SetValue bypass that setter, so Loaded also subscribes to the property's
 * value-changed notification. Clicking a button stores its Name as Alignment, then raises the
 * bubbling AlignmentSelected event.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldaVo {
  /// <summary>
  /// Interaction logic for AligmentControl.xaml
  /// </summary>
  public partial class AligmentControl : UserControl {

    public static readonly DependencyProperty AlignmentProperty =
      DependencyProperty.Register("Alignment",
                                  typeof(string),
                                  typeof(AligmentControl),
                                  new FrameworkPropertyMetadata());

    public static readonly RoutedEvent AlignmentSelectedEvent =
      EventManager.RegisterRoutedEvent("AlignmentSelected",
                                       RoutingStrategy.Bubble,
                                       typeof(RoutedEventHandler),
                                       typeof(AligmentControl));

    public string Alignment {
      get { return (string)GetValue(AlignmentProperty); }
      set { SetValue(AlignmentProperty, value); HandleAligment(); }
    }

    public void HandleAligment() {
      // Assigning the default goes through the setter, which calls this method again; the nested
      // call sees "br" and does not recurse further.
      if (string.IsNullOrEmpty(Alignment)) {
        Alignment = "br";
      }
      // Alignment must match the Name of a RadioButton in this control's XAML, because the result
      // is used without a null check.
      RadioButton r = FindName(Alignment) as RadioButton;
      r.IsChecked = true;
    }

    public AligmentControl() {
      InitializeComponent();
      Loaded += Alingment_Loaded;
    }


    private void Alingment_Loaded(object sender, RoutedEventArgs e) {
      HandleAligment();
      System.ComponentModel.DependencyPropertyDescriptor dpd =
          System.ComponentModel.DependencyPropertyDescriptor.FromProperty(AlignmentProperty, typeof(AligmentControl));

      if (dpd != null) {
        dpd.AddValueChanged(this, delegate {
          HandleAligment();
        });
      }
    }


    public event RoutedEventHandler AlignmentSelected {
      add { AddHandler(AlignmentSelectedEvent, value); }
      remove { RemoveHandler(AlignmentSelectedEvent, value); }
    }

    private void RaiseAlignmentSelectedEvent() {
      RoutedEventArgs newEventArgs = new RoutedEventArgs(AlignmentSelectedEvent);
      RaiseEvent(newEventArgs);

    }

    public void OnAlignmentButtonClicked(object sender, RoutedEventArgs e) {
      if (sender is RadioButton) {
        string sButton = (sender as RadioButton).Name;
        Alignment = sButton;
        // The event is raised after Alignment is updated, so handlers read the new value.
        RaiseAlignmentSelectedEvent();
      }
    }
  }
}
