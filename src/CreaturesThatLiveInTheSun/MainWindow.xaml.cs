/*
 * Hosts the main window: Save and Load menu commands go to an embedded user control, About opens a
 * modal dialog, and one method enables or disables the first entry of the first menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace CreaturesThatLiveInTheSun
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Hands the embedded control a reference back to this window; it must follow
            // InitializeComponent, which creates the control.
            mainUserControl1.owner = this;
        }

        public void EnableSaveGameMenuItem(bool enable)
        {
            // Looks entries up by position; the as-casts skip silently when either item is not a
            // MenuItem.
            MenuItem item = menu1.Items[0] as MenuItem;
            if (item != null)
            {
                MenuItem subItem = item.Items[0] as MenuItem;
                if (subItem != null)
                {
                    subItem.IsEnabled = enable;
                }
            }
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.SaveGame();
        }

        private void LoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            mainUserControl1.LoadGame();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            AboutBox box = new AboutBox();
            box.ShowDialog();
        }
    }
}
