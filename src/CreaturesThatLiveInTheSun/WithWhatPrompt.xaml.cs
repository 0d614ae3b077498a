/*
 * Shows a window whose label text the caller sets, then lets the caller read back what was typed
 * in the text box once OK closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace CreaturesThatLiveInTheSun
{
    /// <summary>
    /// Interaction logic for WithWhatPrompt.xaml
    /// </summary>
    public partial class WithWhatPrompt : Window
    {
        public WithWhatPrompt()
        {
            InitializeComponent();

            textBoxResponse.Focus();
        }

        public string Response
        {
            get { return textBoxResponse.Text; }
        }

        public string PromptText
        {
            set { labelWithWhat.Content = value; }
        }


        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing leaves the text box intact, so Response can still be read afterwards.
            Close();
        }
    }
}
