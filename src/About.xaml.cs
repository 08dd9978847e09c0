using System.Windows;
using PTest.Properties;

namespace PTest
{
    /// <summary>
    ///     Interaction logic for About.xaml
    /// </summary>
    public partial class About
    {
        /// <summary>
        /// The controls are declared in About.xaml. This window has no logic beyond loading them.
        /// </summary>
        public About()
        {
            InitializeComponent();
        }
    }
}
