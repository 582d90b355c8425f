/*
 * Modal text-input dialog: Show fills in prompt, title and starting text, waits for Ok or Cancel,
 * and returns which one closed it.
 */
using System.Windows.Forms;

namespace VelvoMex.Windows
{
    public partial class PdInput : Form
    {
        public PdInput()
        {
            InitializeComponent();
        }

        public static DialogResult Show(IWin32Window aOwner, string aPrompt, string aTitle, ref string aValue)
        {
            PdInput iput = new PdInput();
            iput.CenterToParent();
            iput.uxPrompt.Text = aPrompt;
            iput.Text = aTitle;
            iput.uxValue.Text = aValue;
            DialogResult ret = iput.ShowDialog(aOwner);
            // aValue receives the box text whichever button closed the dialog, so check the
            // result.
            aValue = iput.uxValue.Text;
            iput.Dispose();
            return ret;
        }
    }
}
