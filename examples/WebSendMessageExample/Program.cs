/*
 * Command-line client that reads MultiWinWeb's parameter XML for the main window handle and sends
 * one MultiWinMode command built from the arguments. For query commands it waits for the reply in
 * a RetuenMessageMultiWinMode window. Every answer event prints its data and closes that window,
 * which ends Application.Run; otherwise a 30-second timer prints "timeout" and closes it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using WebSendMessage;
using WebWindow;

namespace WebSendMessageExample {
    /// <summary>
    /// Sends one MultiWin command to a running MultiWinWeb and prints the answer.
    /// usage: WebSendMessageExample MultiWinWeb.xml MultiWinGetTitle 1
    /// </summary>
    static class Program {
        [STAThread]
        static int Main(string[] args) {
            if (args.Length < 2) {
                Console.WriteLine("usage: WebSendMessageExample <MultiWinWeb.xml> <MultiWinMode> [field ...]");
                return 1;
            }
            parameter parm;
            using (FileStream fs = File.OpenRead(args[0])) {
                parm = (parameter)new XmlSerializer(typeof(parameter)).Deserialize(fs);
            }

            RetuenMessageMultiWinMode answer = new RetuenMessageMultiWinMode();
            stringEventHandler print = (s, e) => { Console.WriteLine(e.Data); answer.Close(); };
            answer.URL += print;
            answer.Html += print;
            answer.Title += print;
            answer.PageComp += print;
            answer.JavaScript += print;
            answer.StartupComp += print;
            answer.ChildWebHandle += print;

            // The MultiWinGet… and MultiWinSend… commands take the answer handle as their first field.
            bool asks = args[1].StartsWith("MultiWinGet") || args[1].StartsWith("MultiWinSend");
            string msg = args[1];
            // Reading Handle creates the window before the send, so the reply has a target. With
            // the args MultiWinGetTitle 1, the text is "MultiWinGetTitle\n<handle>\n1".
            if (asks) { msg += "\n" + ((uint)answer.Handle).ToString(); }
            for (int i = 2; i < args.Length; i++) { msg += "\n" + args[i]; }
            new WebSendMessage.WebSendMessage().Send(new IntPtr(parm.HandleMain), msg);

            if (asks) {
                // A Forms timer ticks only while Application.Run pumps messages on this thread, so
                // it starts counting once the wait begins.
                Timer timeout = new Timer() { Interval = 30000 };
                timeout.Tick += (s, e) => { Console.WriteLine("timeout"); answer.Close(); };
                timeout.Start();
                Application.Run(answer);
            }
            // The exit code is 0 whether an answer came or the wait timed out.
            return 0;
        }
    }
}
