/*
 * Runs a UDP command server on port 5111 that drives a soft-control component created from
 * SoftControlFactory. Main configures the component, passing it the handle of a form that is never
 * shown, then starts a background thread that receives datagrams and hands each to
 * HandleIncomingPacket. Commands read or set two double values on the component, and replies go to
 * port 5112 on the sender's address. The listener is shared state: closing it and setting it to
 * null on application exit ends the receive loop.
 */
using IBAKSoftControl;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace pioneer_softcontrols
{
    static class Program
    {
        /// <summary>
        /// Only the listening port; every reply goes to port 5112 on the sender's address, not to
        /// the sender's source port.
        /// </summary>
        private static int LISTEN_PORT = 5111;
        static UdpClient listener = new UdpClient(LISTEN_PORT);
        static IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, LISTEN_PORT);

        private static System.Windows.Forms.Timer t;
        private static ISoftControl sc;
        private static Task<string> readTask;

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registered first, so the listener is closed whenever the message loop exits.
            Application.ApplicationExit += new EventHandler(OnProcessExit);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form1 f = new Form1();

            // All component setup and both Execute calls finish before the receive thread starts,
            // so no command reaches an unprepared component.
            sc = (ISoftControl)SoftControlFactory.Create();
            sc.SetStringValue(7, @"C:\IBAKSoftControl\work");
            sc.SetStringValue(8, @"en-US");
            sc.SetIntValue(4, f.Handle.ToInt32());
            sc.Execute(3);
            sc.Execute(8);

            Thread t = new Thread(() =>
            {
                // Receive blocks, so this null check is only reached after a datagram arrives or
                // Receive throws.
                while (listener != null)
                {
                    try
                    {
                        byte[] bytes = listener.Receive(ref groupEP);
                        HandleIncomingPacket(groupEP, bytes);
                    }
                    catch (Exception inner)
                    {
                        // Any exception from receiving or handling, such as a number that fails to
                        // parse, is sent back as "error:" plus the exception text.
                        try
                        {
                            string errStr = string.Format("error:{0}", inner.ToString());
                            byte[] errBytes = Encoding.ASCII.GetBytes(errStr);
                            // And send it as a reply to the sender of the datagram that we got
                            listener.Send(errBytes, errBytes.Length, new IPEndPoint(groupEP.Address, 5112));
                        }
                        catch (Exception) { }
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Run without a form keeps a message loop going on the main thread while no window is
            // shown.
            Application.Run();
        }

        private static void HandleIncomingPacket(IPEndPoint endPoint, byte[] bytes)
        {
            string str = Encoding.ASCII.GetString(bytes, 0, bytes.Length);

            // Matching uses the exact ASCII text, so "getdist" with a trailing newline gets the
            // nosuchcommand reply; with values 12.5 and 3 the reply reads "getdist:12.50:3.00".
            if(str == "getdist")
            {
                double maindist = 0, satdist = 0;
                sc.GetDoubleValue(7, ref maindist);
                sc.GetDoubleValue(10, ref satdist);
                string reply = string.Format("getdist:{0:F2}:{1:F2}", maindist, satdist);
                byte[] replyBytes = Encoding.ASCII.GetBytes(reply);
                listener.SendAsync(replyBytes, replyBytes.Length, new IPEndPoint(endPoint.Address, 5112));
            }
            else if(str.StartsWith("setmaindist:"))
            {
                // For "setmaindist:4.2", Split(':')[1] is "4.2" and 4.2 is stored; an unparseable
                // value throws into the caller's catch.
                double maindist = double.Parse(str.Split(':')[1]);
                sc.SetDoubleValue(7, maindist);
            }
            else if(str.StartsWith("setsatdist:"))
            {
                double satdist = double.Parse(str.Split(':')[1]);
                sc.SetDoubleValue(10, satdist);
            }
            else
            {
                string replyStr = string.Format("nosuchcommand:{0}.", str);
                byte[] replyBytes = Encoding.ASCII.GetBytes(replyStr);
                listener.SendAsync(replyBytes, replyBytes.Length, new IPEndPoint(endPoint.Address, 5112));
            }
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            Console.WriteLine("Process is exiting...");
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }
    }
}
