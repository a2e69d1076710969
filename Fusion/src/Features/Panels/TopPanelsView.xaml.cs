using System.Windows;
using System.Windows.Controls;

namespace Fusion.Features.Panels
{
    /// <summary>
    /// Interaction logic for TopPanelsView.xaml
    /// </summary>
    partial class TopPanelsView: UserControl
    {
        public TopPanelsView()
        {
            InitializeComponent();
        }
    }
}
