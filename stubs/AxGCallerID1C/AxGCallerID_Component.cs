// Stand-in for the caller-ID ActiveX control (AxGCallerID1C) and its device, with only what
// 005's Form1 uses. A plain WinForms control, not ActiveX. Once the designer ends its
// initialization the "device" listens on the program's standard input: each line
// "serialNo lineNo phoneNo" (the number may hold spaces) is a call (OnCallerID, dated now),
// preceded by OnDeviceConnection when that serial is new; the end of the input is
// OnDeviceDisconnected. Events come on the UI thread.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace AxGCallerID1C
{
    public delegate void IGCallerID_ComponentEvents_OnCallerIDEventHandler(object sender, IGCallerID_ComponentEvents_OnCallerIDEvent e);
    public delegate void IGCallerID_ComponentEvents_OnDeviceConnectionEventHandler(object sender, IGCallerID_ComponentEvents_OnDeviceConnectionEvent e);
    public delegate void IGCallerID_ComponentEvents_OnDeviceDisconnectedEventHandler(object sender, IGCallerID_ComponentEvents_OnDeviceDisconnectedEvent e);

    public class IGCallerID_ComponentEvents_OnCallerIDEvent
    {
        public string devSerialNo, callDate, callTime, lineNo, phoneNo;
    }

    public class IGCallerID_ComponentEvents_OnDeviceConnectionEvent
    {
        public string devSerialNo;
    }

    public class IGCallerID_ComponentEvents_OnDeviceDisconnectedEvent
    {
    }

    public class AxGCallerID_Component : Control, ISupportInitialize
    {
        public event IGCallerID_ComponentEvents_OnCallerIDEventHandler OnCallerID;
        public event IGCallerID_ComponentEvents_OnDeviceConnectionEventHandler OnDeviceConnection;
        public event IGCallerID_ComponentEvents_OnDeviceDisconnectedEventHandler OnDeviceDisconnected;

        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit()
        {
            SynchronizationContext ui = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            string serial = null;
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    string[] f = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length != 3)
                    {
                        Console.Error.WriteLine("expected: serialNo lineNo phoneNo");
                        continue;
                    }
                    // The device makes itself known with its first line; a new serial is another device.
                    if (f[0] != serial)
                    {
                        serial = f[0];
                        var c = new IGCallerID_ComponentEvents_OnDeviceConnectionEvent { devSerialNo = serial };
                        ui.Post(_ => OnDeviceConnection?.Invoke(this, c), null);
                    }
                    DateTime now = DateTime.Now;
                    var e = new IGCallerID_ComponentEvents_OnCallerIDEvent { devSerialNo = f[0], lineNo = f[1], phoneNo = f[2].Trim(),
                        callDate = now.ToString("dd.MM.yyyy"), callTime = now.ToString("HH:mm:ss") };
                    ui.Post(_ => OnCallerID?.Invoke(this, e), null);
                }
                if (serial != null)
                    ui.Post(_ => OnDeviceDisconnected?.Invoke(this, new IGCallerID_ComponentEvents_OnDeviceDisconnectedEvent()), null);
            }) { IsBackground = true }.Start();
        }
    }
}
