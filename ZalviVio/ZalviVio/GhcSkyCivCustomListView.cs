/*
 * A ListView that draws through an off-screen buffer to reduce flicker.
 */
using System.Windows.Forms;

namespace ZalviVio
{
    public class GhcSkyCivCustomListView : ListView
    {

        public GhcSkyCivCustomListView() {
            DoubleBuffered = true;
        }

    }

  

}
