// Stand-in for MahApps.Metro's MetroWindow: a plain WPF window, so that MainWindow.xaml builds without the Metro styles.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
