/*
 * Backs a small dialog window: the constructor loads its XAML layout, and the OK handler closes
 * it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CreaturesThatLiveInTheSun
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
