using System;
using System.Windows.Forms;
using Prog3;

namespace Prog3Example
{
    // A host program's part: one form holding the control, linked once the form is shown.
    // The LED's right-click menu switches the frequency.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "Prog3";
            USBProg prog = new USBProg();
            form.Controls.Add(prog);
            form.Shown += delegate
            {
                prog.LinkUSB();
                Console.WriteLine(prog.DevInfo);
            };
            Application.Run(form);
        }
    }
}
