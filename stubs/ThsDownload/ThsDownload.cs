// Stand-in for the licence download tool (ThsDownload.exe) and its licence server: the server
// cannot be reached from here, and this stand-in always refuses. No licence file is written.
using System;
using System.Windows.Forms;

static class ThsDownload
{
    static int Main()
    {
        const string refusal = "The licence server refused the request: no licence was issued for this device.";
        Console.WriteLine(refusal);
        MessageBox.Show(refusal, "Download license");
        return 1;
    }
}
