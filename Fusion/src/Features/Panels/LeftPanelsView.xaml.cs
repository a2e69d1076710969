using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Interaction logic for LeftPanelsView.xaml
    /// </summary>
    partial class LeftPanelsView: UserControl
    {
        public LeftPanelsView()
        {
            InitializeComponent();
        }
    }
}
