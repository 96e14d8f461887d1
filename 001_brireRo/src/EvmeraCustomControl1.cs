/*
 * Provides a ContentControl with a string Header dependency property that defaults to an empty
 * string. The static constructor overrides DefaultStyleKey, so WPF looks up a default style keyed
 * by this type instead of by ContentControl.
 */
using System.Windows.Controls;
using System.Windows;

namespace brireRo
{
    public class EvmeraCustomControl1 : System.Windows.Controls.ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(EvmeraCustomControl1), new PropertyMetadata(string.Empty));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        static EvmeraCustomControl1()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EvmeraCustomControl1), new FrameworkPropertyMetadata(typeof(EvmeraCustomControl1)));
        }
    }
}
