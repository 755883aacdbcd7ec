/*
 * Runs the document scanning form for WebSocket requests and returns its outcome as text built by
 * SelnoTraCommon.GetResult, or fetches scanned data by file name. Scan blocks its caller until the
 * MainForm dialog, shown on its own STA thread, closes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PrivoRio;
using PrivoRio.Common;
using PrivoRio.Signatures;
using SelnoTra;
using WebSockets.Server;

namespace WebSocketsCmd.Server
{
    public class ScanProcessing
    {
        public string Scan(JArray jArray)
        {
            string options = null;
            List<String> args = DocumentSigner.JArrayToArray(jArray);
            try
            {
                // If there is no first argument, the error is swallowed and options stays null, so
                // the form's own save setting is left as it is.
                options = args[0];
            }
            catch(Exception ex) { }
            
            //Core scan
            try
            {
                var process = Process.GetCurrentProcess();

                // Runs after a 2-second delay and is never joined, so Scan does not wait for it;
                // the catch below keeps its errors inside this thread.
                var thread = new Thread(delegate ()
                {
                    Thread.CurrentThread.IsBackground = true;
                    Thread.Sleep(2000);
                    // User32 is not there under Mono; an exception here would end the whole process.
                    try
                    {
                        ProcessManager.SetProcessAlwaysTop(process);
                    }
                    catch (Exception ex)
                    {
                        SelnoTraCommon.LOG("SetProcessAlwaysTop: ", ex.Message);
                    }
                });
                thread.Start();
                MainForm form = null;

                var threads = new List<Thread>();

                thread = new Thread(delegate(object param) {
                    form = new MainForm();
                    form.WindowState = FormWindowState.Minimized;
                    if (form.init)
                    {
                        if (!string.IsNullOrEmpty(options))
                        {
                            // "1" turns saving after the scan on, and any other non-empty value
                            // turns it off.
                            form.saveFileAfterScan = (options == "1") ? true : false;
                        }
                        form.ShowDialog();
                    }
                });
                // Windows Forms dialogs need a single-threaded apartment thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                threads.Add(thread);
                // Blocks until ShowDialog returns, or until the thread ends at once because
                // form.init was false and no dialog opened.
                foreach (var t in threads)
                    t.Join();

                // Read after Join, so the form's fields hold the values left when the dialog
                // closed.
                SCAN_RESULT result = form.scResult;
                String base64Data = form.scanFileSave;
                form.Dispose();
                return SelnoTraCommon.GetResult(result, null, "ALL_OK", base64Data);
            }
            catch (Exception ex)
            {
                SelnoTraCommon.LOG("scanThread: ", ex.Message);
                // Any exception from starting the threads or reading the form is logged and
                // reported as SCAN_EXCEPTION with a fixed message.
                return SelnoTraCommon.GetResult(SCAN_RESULT.SCAN_EXCEPTION, null, "ALL_OK", "Hệ thống đang tải hoặc chưa được khởi tạo. Liên hệ quản trị viên hệ thống");
            }
        }

        public string GetDataScanned(JArray jArray)
        {
            string fileName = null;
            List<String> args = DocumentSigner.JArrayToArray(jArray);
            try
            {
                // If there is no first argument, the error is swallowed and fileName stays null,
                // which is passed on unchanged.
                fileName = args[0];
            }
            catch(Exception ex) {
            }
            
            return SelnoTraCommon.GetDataScanned(fileName);
        }
    }
}
