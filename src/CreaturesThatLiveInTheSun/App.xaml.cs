using System.Windows;

namespace CreaturesThatLiveInTheSun
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
