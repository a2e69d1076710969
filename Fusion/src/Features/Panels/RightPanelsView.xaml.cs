using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Interaction logic for RightPanelsView.xaml
    /// </summary>
    partial class RightPanelsView: UserControl
    {
        public RightPanelsView()
        {
            InitializeComponent();
        }
    }
}
