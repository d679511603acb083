/*
 * Wraps a platform clipboard control that is created in the constructor and keeps two flags beside
 * it. Each clipboard call goes to that control only when it exists, and the setters also need
 * non-null or non-empty data. The waiting-for-copy flag stays set until Clear runs, and it is
 * reported only while the clipboard holds no string. The busy flag is set from outside and polled
 * by WaitIfBusy.
 */
using System;
using System.Threading;
using JaltaRa;

namespace DrawTools {
    public class ClipboardManager : IDisposable {
        Base.Clipboard.ClipboardControl ClipSpy;
        protected CommonSettings.CurrentSettings pgmset;
        protected bool busyflag;
        protected bool waitingForCopyFlag;

        public ClipboardManager(CommonSettings.CurrentSettings set) {
            pgmset = set;
            // Tries up to five times, 100 ms apart; a = 99 ends the loop. If every attempt throws,
            // ClipSpy can stay null, and the methods then do nothing or return null or false.
            int a = 0;
            while (a < 5) {
                try {
                    ClipSpy = Base.Platform.GetNewClipboard();
                    ClipSpy.ClippingActive = true;
                    a = 99; // end
                } catch {
                    Thread.Sleep(100);
                    a++;
                }
            }
        }
        public virtual void Dispose() {
            Clear();
            if (ClipSpy != null) {
                ClipSpy.Dispose();
                ClipSpy = null;
            }
        }
        public virtual void Clear() {
            if (ClipSpy != null) {
                ClipSpy.Clear();
            }
            waitingForCopyFlag = false;
        }

        public bool Busy {
            set {
                busyflag = value;
            }
        }
        public bool WaitingForCopyData {
            get {
                // With the flag set, this becomes false as soon as a non-empty string appears on
                // the clipboard.
                return (waitingForCopyFlag && (!IsClipDataAvailable));
            }
            set {
                waitingForCopyFlag = value;
            }
        }
        public bool IsClipDataAvailable {
            get {
                return (!string.IsNullOrEmpty(GetClipString()));
            }
        }
        public void WaitIfBusy() {
            // wait for busy flag to reset
            for (int a = 0; busyflag && a < 30; a++) {
                Thread.Sleep(200); Base.Platform.Execute(Base.Task.REFRESH_DISPLAY);
            }
            busyflag = false;
        }
        public virtual void SetClipManagerObject(Object data) {
            if (ClipSpy != null && data != null) {
                ClipSpy.SetClipManagerObject(data);
            }
        }
        public virtual void SetClipString(string data) {
            if (ClipSpy != null && (!string.IsNullOrEmpty(data))) {
                ClipSpy.SetClipString(data);
            }
        }
        public virtual string GetClipString() {
            if (ClipSpy != null) {
                return ClipSpy.GetClipString();
            }
            return null;
        }
        public virtual bool CopyData(string indata) {
            bool res = false;
            // Returns true only when a non-empty string was passed to an existing control.
            if (ClipSpy != null && (!string.IsNullOrEmpty(indata))) {
                ClipSpy.SetClipString(indata);
                res = true;
            }
            return res;
        }
    }
}
