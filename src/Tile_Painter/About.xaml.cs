/*
 * A phone page whose constructor does nothing but call InitializeComponent.
 */
using Microsoft.Phone.Controls;

namespace Tile_Painter
{
    public partial class About : PhoneApplicationPage
    {
        // Constructor
        public About()
        {
            InitializeComponent();
        }
    }
}
