using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Interaction logic for BottomPanelsView.xaml
    /// </summary>
    partial class BottomPanelsView: UserControl
    {
        public BottomPanelsView()
        {
            InitializeComponent();
        }
    }
}
