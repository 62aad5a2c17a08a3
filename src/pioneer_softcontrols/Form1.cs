/*
 * Declares a Windows Forms window class with no added members, so it behaves as a plain Form.
 */
using System.Windows.Forms;

namespace pioneer_softcontrols
{
    public class Form1 : Form
    {
    }
}
