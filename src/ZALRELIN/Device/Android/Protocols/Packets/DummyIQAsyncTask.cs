/*
 * An IIQAsyncResult whose Response is built locally instead of parsed from a reply.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets {
  using System;
  using ZALRELIN.Device.Android.Protocols.Packets ;

  public class DummyIQAsyncTask : DummyAsyncTask, IIQAsyncResult
  {
    IQResponseEventArgs args;
    public DummyIQAsyncTask( bool result, AsyncCallback callback, object state ) : base( result, callback, state ){}

    #region IIQAsyncResult 成员

    public IQResponseEventArgs Response
    {
        // Created on first read and then reused. Its state is response with the task's AsyncState
        // and no packet, so its Exception is null and IsFirstPage and IsLastPage are both true.
        get {
            if ( this.args == null ) 
                this.args = new IQResponseEventArgs(IQResponseType.response,this.AsyncState) ;
            return this.args ;
        }
    }

    #endregion
  }

}
