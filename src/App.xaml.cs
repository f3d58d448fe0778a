using System.Windows;

namespace AutoUpdate
{
    public partial class App : Application
    {
    }
}
