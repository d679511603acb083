/*
 * Wraps a clipboard control obtained from Base.Platform, forwarding string and object writes and
 * string reads to it while tracking two flags. The constructor tries to create the control up to
 * five times, sleeping 100 ms after each failure. If every attempt throws, the control stays null,
 * and each forwarding method then does nothing or returns null or false. The busy flag is set from
 * outside and polled by WaitIfBusy, while the copy-wait flag reports true only until clip text
 * appears.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace DrawTools {
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class ClipboardManager : IDisposable {
     private Base.Clipboard.ClipboardControl ClipSpy;
     protected CommonSettings.CurrentSettings pgmset;
     protected bool busyflag;
     protected bool waitingForCopyFlag;
    //  ----------------------------------
    public ClipboardManager( CommonSettings.CurrentSettings set ) {
      this.pgmset = set;
      // --------
      for ( int i=0; i<5; i++) {
        try {
          this.ClipSpy = Base.Platform.GetNewClipboard();
          this.ClipSpy.ClippingActive = true;
          // Forces the loop to end after the first successful creation.
          i = 99;
        } catch {
          // some machines may have trouble initializing
          Thread.Sleep( 100 );
        }
      }
    }
    // ---------------------------------
    public virtual void Dispose() {
      this.Clear();
      if ( this.ClipSpy != null ) {
        this.ClipSpy.Dispose();
        this.ClipSpy = null;
      }
    }
    // ------------------------
    public virtual void Clear() {
      if ( this.ClipSpy != null ) {
        this.ClipSpy.Clear();
      }
      this.waitingForCopyFlag = false;
    }
    // ---------------------------------
    public bool Busy {
      set {
        this.busyflag = value;
      }
    }
    public bool WaitingForCopyData {
      // Example: with the flag set and the clipboard holding "abc", this returns false, because
      // data has already arrived.
      get { return ( this.waitingForCopyFlag && ( ! this.IsClipDataAvailable ) ); }
      set { this.waitingForCopyFlag = value; }
    }
    public bool IsClipDataAvailable {
      get { return ( ! System.String.IsNullOrEmpty( this.GetClipString() ) ); }
    }
    public void WaitIfBusy() {
      // Polls at most 30 times at 200 ms each (about 6 s), pumping events so the flag can be
      // cleared elsewhere.
      for ( int i=0; this.busyflag && ( i < 30); i++ ) {
        Thread.Sleep( 200 );
        Base.Platform.Execute( Base.Task.DoEvents );
      }
      // Cleared even after a timeout, so the next call does not wait again.
      this.busyflag = false;
    }
    // -----------------------------------
    public virtual void SetClipManagerObject( object data ) {
      if ( ( this.ClipSpy != null ) && ( data != null ) ) {
        this.ClipSpy.SetClipManagerObject( data );
      }
    }
    public virtual void SetClipString( string data ) {
      if ( ( this.ClipSpy != null ) && ( ! System.String.IsNullOrEmpty(data) ) ) {
        this.ClipSpy.SetClipString( data );
      }
    }
    public virtual string GetClipString() {
      if ( this.ClipSpy != null ) {
        return this.ClipSpy.GetClipString();
      }
      return null;
    }
    // --------------------------------------------
    public virtual bool CopyData( string indata ) {
      bool rr = false;
      // Returns false for null or empty input or when no clipboard control exists.
      if ( ( this.ClipSpy != null ) && ( ! System.String.IsNullOrEmpty(indata) ) ) {
        this.ClipSpy.SetClipString( indata );
        rr = true;
      }
      return rr;
    }
  } // end class ClipboardManager
}
