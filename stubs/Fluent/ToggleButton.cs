// Stand-in for the Fluent.Ribbon library (not served here): the ribbon's ToggleButton with the Header
// that the XAML sets under urn:fluent-ribbon. A plain WPF toggle button that shows its Header as its content.
using System.Windows;

namespace Fluent
{
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ToggleButton), new PropertyMetadata(null, (d, e) => ((ToggleButton)d).Content = e.NewValue));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }
}
